/*
 * Shows queued story dialogue in an animated box and types each text out a character at a time.
 * DisplayStoryDialogue appends to a list, and CheckDialogQueue starts the first entry only when no
 * box is running. UpdateScreenDerived then steps a state machine from Idle through LerpingIn (the
 * up animation), Presenting (typing, then holding for the entry's display time) and LerpingOut
 * (the down animation) back to Idle, which pulls the next entry. The screen reports finished once
 * no box is running.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;


class TMCStoryDialogueScreen : TMCScreen
{
    private class QueuedDialogText
    {
        public string m_text = string.Empty;
        public float m_displayTime = 0f;
    };

    private TMCReticleScreen m_reticleScreen = new TMCReticleScreen(TMCReticleScreen.ReticleType.Outside);

    private enum LerpState {Idle, LerpingIn, Presenting, LerpingOut}

    private const float kLerpTime = 0.3f;
    private LerpState m_lerpState = LerpState.Idle;
    private Canvas m_dialogueCanvas;
    private Animation m_dialogueImageAnim;
    private Text m_dialogueText;
    private float m_timeCounter = 0.0f;
    private int m_curCharacter = 0;

	private string m_textToWrite = string.Empty;

    private float kTimeBetweenChars = 0.05f;

    private List<QueuedDialogText> m_DialogueList = new List<QueuedDialogText>(16);

    private bool m_TextFinished = true;
    private bool m_boxRunning = false;

    private float m_displayTime = 5.0f;

    public TMCStoryDialogueScreen() : base(TMCScreenPriority.StoryDialogue)
    { }

    protected override void InitScreenDerived()
    {
        RegisterSubscreen(m_reticleScreen);
        // The canvas prefab is chosen by the name of the loaded level.
        bool isFinalShippingBuild = UnityEngine.Application.loadedLevelName == "5-MenuScreenRedux";

        GameObject dialogueCanvasObject = isFinalShippingBuild
            ? Resources.Load("Prefabs/UI/DialogueCanvasFinalShipping") as GameObject
            : Resources.Load("Prefabs/UI/DialogueCanvas") as GameObject;

        dialogueCanvasObject = Object.Instantiate(dialogueCanvasObject) as GameObject;
        
        m_dialogueCanvas = dialogueCanvasObject.GetComponent<Canvas>();

        GameObject dialogueImageObj = dialogueCanvasObject.transform.FindChild("DialogueImage").gameObject;
        // The canvas and both child objects get this tag so the save/load system leaves them out.
        dialogueImageObj.tag = SaveLoadManager.kExcludeFromSaveLoadTag;
        m_dialogueImageAnim = dialogueImageObj.GetComponent<Animation>();

        m_dialogueText = dialogueImageObj.transform.FindChild("DialogueText").GetComponent<Text>();
        m_dialogueText.gameObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;

        dialogueCanvasObject.tag = SaveLoadManager.kExcludeFromSaveLoadTag;

        m_dialogueCanvas.enabled = true;
        // The canvas stays hidden until the screen is resumed; PauseScreenDerived hides it again.
        m_dialogueCanvas.gameObject.SetActive(false);
    }

    public void DisplayStoryDialogue(string dialogueText, float displayTime)
    {
        // This can run while an entry is holding its finished text: Presenting then finds every
        // character written and resets the hold to the full display time.
        m_TextFinished = false;

        QueuedDialogText newEntry = new QueuedDialogText();
        newEntry.m_text = dialogueText;
        newEntry.m_displayTime = displayTime;
        
        m_DialogueList.Add(newEntry);

        CheckDialogQueue();
    }

    protected override void StartScreenDerived() {}

    protected override void ResumeScreenDerived(TMCScreen previousScreen)
    {
        m_dialogueCanvas.gameObject.SetActive(true);
    }

    protected override void PauseScreenDerived()
    {
        m_dialogueCanvas.gameObject.SetActive(false);
    }

    protected override void StopScreenDerived() {}

    protected override void UpdateScreenDerived(float deltaSeconds)
    {
        switch (m_lerpState)
        {
        case LerpState.Idle:
            break;

        case LerpState.LerpingIn:
            UpdateLerpingIn(deltaSeconds);
            break;

        case LerpState.Presenting:
            UpdateLerpingPresenting(deltaSeconds);
            break;

        case LerpState.LerpingOut:
            UpdateLerpingOut(deltaSeconds);
            break;
        }
    }

    private void UpdateLerpingIn(float deltaSeconds)
    {
        // Waits on the animation rather than a timer; the counter is zeroed for typing.
        if (m_dialogueImageAnim.isPlaying)
        {
            return;
        }

        m_timeCounter = 0.0f;
        m_lerpState = LerpState.Presenting;
    }

    private void UpdateLerpingPresenting(float deltaSeconds)
    {
        if (m_TextFinished)
        {
            // The counter now holds the remaining hold time, set when typing finished.
            m_timeCounter -= deltaSeconds;

            if (m_timeCounter < 0.0f)
            {
				m_TextFinished = false;
                m_timeCounter = 0.0f;

                m_dialogueText.text = string.Empty;
                m_textToWrite = string.Empty;

                m_lerpState = LerpState.LerpingOut;
                
                // The text is cleared before the down animation plays, so the box leaves empty.
                m_dialogueImageAnim.Play("DialogueDown");
            }
            return;
        }

        int textToWriteCount = m_textToWrite.Length;
        if (m_curCharacter >= textToWriteCount)
        {
            // All characters are written, so the state switches to holding for the entry's display
            // time.
            m_timeCounter = m_displayTime;
            m_TextFinished = true;
            return;
        }

        m_timeCounter += deltaSeconds;

        // Typing keeps fractional progress: with kTimeBetweenChars at 0.05 and 0.12 seconds built
        // up, charactersFloat is 2.4, so two characters are written and whatever
        // ExtractIntFromFloat leaves in charactersFloat is turned back into seconds and kept for
        // the next call.
        float charactersFloat = m_timeCounter / kTimeBetweenChars;
        int charactersInt = UtilityMethods.ExtractIntFromFloat(ref charactersFloat);

        if (charactersInt <= 0)
        {
            return;
        }

        m_timeCounter = charactersFloat * kTimeBetweenChars;
        
        int remainingCharacters = textToWriteCount - m_curCharacter;
        // A long frame cannot write past the end of the text.
        charactersInt = Mathf.Min(remainingCharacters, charactersInt);

        m_dialogueText.text += m_textToWrite.Substring(m_curCharacter, charactersInt);
        m_curCharacter += charactersInt;
    }

    private void UpdateLerpingOut(float deltaSeconds)
    {
        if (m_dialogueImageAnim.isPlaying)
        {
            return;
        }

        m_timeCounter = 0.0f;
        m_lerpState = LerpState.Idle;

        // Clearing this before CheckDialogQueue lets the next queued entry start straight away.
        m_boxRunning = false;


        CheckDialogQueue();
    }

	private void CheckDialogQueue()
	{
		if (m_boxRunning)
		{
			return;
		}

		if (m_DialogueList.Count > 0)
		{
			QueuedDialogText nextDialogEntry = m_DialogueList[0];
			
			m_textToWrite = nextDialogEntry.m_text;
			
			m_displayTime = nextDialogEntry.m_displayTime;
			
			m_lerpState = LerpState.LerpingIn;
			m_timeCounter = kLerpTime;
			
			// Entries are taken first in, first out.
			m_DialogueList.Remove(nextDialogEntry);
			
			m_boxRunning = true;

            m_curCharacter = 0;

            m_dialogueImageAnim.Play("DialogueUp");
		}
	}

    protected override void OnGUIScreenDerived() {}

    public override bool IsScreenFinished()
    {
        return !m_boxRunning;
    }
}
