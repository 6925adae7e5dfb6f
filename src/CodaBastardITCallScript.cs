using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
///  Kills Coda's IT Pro convo script for the last level and does a level transition. 
/// </summary>
public class CodaBastardITCallScript : MonoBehaviour
{
    //Text that scrolls upwards as things are typed out.
    public Text[] m_textFields;
    //Text for contacting..
    public Text m_contactText;
    [Tooltip("Header text at top of Coda's SB UI")]
    [SerializeField]
    Text m_BastardHeaderText;
    //Flag paused when it's finishing setting itself.
    public bool m_enteringText = false;

    private List<Text> m_proTextFields = new List<Text>(8);

    //Time between key entries.
    private float m_entryDelay = 0.25f;

    //Typing out string that will be displayed.
    private string m_currentEntry = "";

    //Color shifting stuff
    //targets 
    public Color[] m_colorTargets;
    //Time colors shift between.
    public float m_colorShiftTime;
    //Current time color is shifting.
    private float m_colorTimer;
    private int m_curColorTargetIndex;
    //Last color it was shifting to.
    private Color m_prevColorTarget;
    //Current one.
    private Color m_currentColorTarget;

    private Color m_orange;

	// Use this for initialization
	void Start ()
    {
        m_curColorTargetIndex = 1;
        m_currentColorTarget = m_colorTargets[1];
        m_prevColorTarget = m_colorTargets[0];
        m_colorTimer = m_colorShiftTime;

        m_orange = new Color(1.0f, 0.6f, 0.0f);

        SetLocalizedText();

        GlobalManagers GM = GlobalManagers.GetInstance();
        GM.m_eventsManager.RegisterDelegateLocalizationChanged(SetLocalizedText);
    }

    /// <summary>
    /// Sets the contact and header text based on the currently selected language.
    /// </summary>
    private void SetLocalizedText()
    {
        // Set the "Contacting..." text
        m_contactText.text = UtilityMethods.GetLocalizedString("CHAT_CONTACTING");

        // Set the main header text with Coda's color and name
        m_BastardHeaderText.text = UtilityMethods.GetLocalizedString("DEMO_EMPLOYEE") + ": <color=yellow>Coda Soliz</color>";
    }

    // Update is called once per frame
    void Update ()
    {
        //Typing out strings char by char....
        if(m_enteringText)
        {
            //Delay between letters being added 
            if(m_entryDelay <= 0.0f)
            {
                // Once the queued line is empty the flag drops here, one delay tick after the last
                // character, so callers polling m_enteringText see it false only after the whole
                // line is shown.
                if(m_currentEntry.Length > 0)
                {
                    //Adding first letter...
                    
                    m_textFields[2].text += m_currentEntry[0];
                    //Remove it from the string.
                    m_currentEntry = m_currentEntry.Remove(0, 1);
                }
                else
                {
                    m_enteringText = false;
                }
                
                // Each character waits a random 0.01 to 0.1 seconds, so typing speed varies; only
                // the first character waits the initial 0.25.
                m_entryDelay = UnityEngine.Random.Range(0.01f, 0.1f);
            }
            else
            {
                m_entryDelay -= UtilityMethods.GetSafeDeltaRealTime();
            }
        }

        //Color changing...
        //Time to cycle to a new target.
        if( m_colorTimer <= 0.0f)
        {
            //Check if we need to loop back to start.
            m_curColorTargetIndex++;

            // Wraps back to zero past the last target, so with three colours the index runs 1, 2,
            // 0, 1 and so on.
            m_curColorTargetIndex = (m_curColorTargetIndex < m_colorTargets.Length) ? m_curColorTargetIndex : 0;

            // The old target becomes the start of the next blend, so colours always shift from
            // where the last blend ended.
            m_prevColorTarget = m_currentColorTarget;
            m_currentColorTarget = m_colorTargets[m_curColorTargetIndex];

            m_colorTimer = m_colorShiftTime;
        }

        //Process for every textfield.
        for(int i = 0; i < m_textFields.Length; ++i)
        {
            Text curTextfield = m_textFields[i];

            if(m_proTextFields.Contains(curTextfield))
            {
                // The timer runs down from m_colorShiftTime to zero, so the ratio goes 1 to 0 and
                // the colour moves from the previous target to the current one.
                m_textFields[i].color = Color.Lerp(m_currentColorTarget, m_prevColorTarget, m_colorTimer / m_colorShiftTime);
            }
            else
            {
                // Lines not tracked as pro lines are forced to orange every frame, which overrides
                // any colour set elsewhere.
                m_textFields[i].color = m_orange;
            }

            m_contactText.color = Color.Lerp(m_currentColorTarget, m_prevColorTarget, m_colorTimer / m_colorShiftTime);
            // This decrement sits inside the loop, so the timer drops once per text field each
            // frame; with three fields a shift runs three times faster than m_colorShiftTime.
            m_colorTimer -= UtilityMethods.GetSafeDeltaRealTime();
        }
	}

    /// <summary>
    /// Enter a line of text in the CallAPro thing.
    /// </summary>
    /// <param name="text"></param>
    public void EnterText(string text, bool proLine )
    {
        //Shift the text up. 
        //Bottom to middle...
        if(m_proTextFields.Contains(m_textFields[0]))
        {
            // Fields never move, only their text does; m_proTextFields tracks which slot holds a
            // pro line, so the membership has to follow the text upward.
            m_proTextFields.Remove(m_textFields[0]);
        }
        m_textFields[0].text = m_textFields[1].text;
        //Track what text fields are pro lines and which aren't.
        if (m_proTextFields.Contains(m_textFields[1]))
        {
            m_proTextFields.Remove(m_textFields[1]);
            // The middle line's pro status moves to the top slot along with its text.
            m_proTextFields.Add(m_textFields[0]);
        }
        //Middle to top...
        m_textFields[1].text = m_textFields[2].text;
        //Track what text fields are pro lines and which aren't.
        if (m_proTextFields.Contains(m_textFields[2]))
        {
            // The bottom slot is cleared here; the new line decides below whether it is pro again.
            m_proTextFields.Remove(m_textFields[2]);
            //Don' add known pro lines.
            if(!m_proTextFields.Contains(m_textFields[1]))
            {
                m_proTextFields.Add(m_textFields[1]);
            }
        }

        //Setting up the text name.
        //Avoid repeating ourselves.
        //Is this the Pro calling?
        if(proLine)
        {
            if (!m_proTextFields.Contains(m_textFields[2]))
            {
                m_proTextFields.Add(m_textFields[2]);
            }
            // Replacing the text drops whatever was left of the previous line; typing then appends
            // to this speaker prefix.
            m_textFields[2].text = "IT_PRO: ";
        }
        else
        {
            m_textFields[2].text = "Coda Soliz: ";
            // Coda's lines stay orange because Update recolours every non-pro field orange anyway.
            m_textFields[2].color = m_orange;
        }

        //Now we start typing out the line.
        m_currentEntry = text;
        // Setting a new entry while one is still typing drops the untyped rest of the earlier
        // line.
        m_enteringText = true;
    }

    /// <summary>
    /// Level transition to the demo scene...
    /// </summary>
    public void LevelTranstionToDemo(GameObject bastard)
    {
        // Clear the intent string so the HUD can freak out leaving the level.
        WorldManager.SetGoal(string.Empty);

        GlobalManagers GM = GlobalManagers.GetInstance();
        GM.m_steamManager.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_SKYBASTARD);
        GM.m_VOManager.MuteNonSequenceBusses(true);
        GM.m_FXManager.PlayEntryEffect();
        MindSpaceUIManager.ExitMindSpace();

        //Lock input so the player can't do anything.
        PlayerInput.InputEnabled = false;
        bastard.SetActive(false);

        // Input stays locked until the save callback runs; if the save never completes, input is
        // not restored and no level load happens.
        GM.m_SaveLoadManager.InitiateSave(true, false, OnSaveCompletion);
    }

    private void OnSaveCompletion()
    {
        // Re-enabled just before the load so the next scene starts with input and mind space
        // controls unlocked.
        PlayerInput.InputEnabled = true;

        //Unlock MC/mind space input.
        MC_GUIInput.bLockMindspaceInput = false;
        MC_GUIInput.bLockMindspaceExit = false;

        //Yeah level load baby.
        GlobalManagers GM = GlobalManagers.GetInstance();
        // The level load runs only from the save completion callback, so progress is written
        // before the scene changes.
        GM.LoadLevelWithPROgress("3-DemoScene", true, false);
    }
}
