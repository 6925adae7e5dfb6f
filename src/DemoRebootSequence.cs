/*
 * Drives the demo's on-screen reboot readout, an IT chat panel and a password-cracking display,
 * each started by an outside caller. StartSequence runs BootSequence, which types status lines and
 * dot animations timed against narrative VO, fades a welcome message, then runs
 * m_assembleSequence. HackPassword shows a password that Update reveals as m_hackProgress drains.
 * Once the reveal is done and m_sswitchSequence's scene is no longer active, AccessGranted plays
 * VO, shows movement prompts and waits for the player to move; the VO that follows ends in
 * m_demoScript.TakeControl. Update shifts the colours of the hack, chat and prompt texts while
 * m_colorCycle is set, and BootSequence and KillFeedChat both count down the one m_charInterval
 * field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DemoRebootSequence : MonoBehaviour
{
    /// <summary>
    /// m_assembleSequence is run at the end of the boot sequence. While m_sswitchSequence reports
    /// its scene active, the password keeps scrambling and AccessGranted waits.
    /// </summary>
    public ScriptedSequenceTrigger m_assembleSequence;
    public ScriptedSequenceTrigger m_sswitchSequence;

    public SECTR_AudioCue m_bootAudio;

    /// <summary>
    /// The narrative actions are all played on this thread. m_atE4 plays after the audio line,
    /// m_codaMotionCamera during camera calibration and m_codaSoSlow during map loading.
    /// m_codaReactsToOverride plays after access is granted, and m_codaReactsToMovement after the
    /// player first moves.
    /// </summary>
    public TMCNarrativeThread m_narativeThread;
    public TMCNarrativeActionVO m_codaReactsToOverride;
    public TMCNarrativeActionVO m_codaMotionCamera;
    public TMCNarrativeActionVO m_codaSoSlow;
    public TMCNarrativeActionVO m_atE4;
    public TMCNarrativeActionVO m_codaReactsToMovement;

    /// <summary>
    /// Holds the crowd loop handle and takes the control handover through PlayerControlOverride and
    /// TakeControl.
    /// </summary>
    public DemoSceneControl m_demoScript;

    //Canvas for rebooting screen
    public Canvas m_rebootCanvas;
    //Text fields
    public Text m_RebootText;
    public Text m_NetworkText;
    public Text m_EnvironmentText;
    public Text m_AudioText;
    public Text m_CameraText;
    public Text m_EmployeeID;
    public Text m_Password;
    /// <summary>
    /// Only one of each keyboard/gamepad pair is shown, picked by
    /// TMCInputManager.IsUsingMouseAndKeyboard at the moment the prompt comes up.
    /// </summary>
    public Text m_keyboardMovePrompt;
    public Text m_gamepadMovePrompt;
    public Text m_LoadingMap;
    public Text m_welcomeText;
    //Intervals
    private float m_charInterval;

    /// <summary>
    /// Black backing behind the boot text. It fades out with the welcome message and is turned off
    /// by HackPassword and EndSequence.
    /// </summary>
    public Image m_backingImage;

    /// <summary>
    /// Appended once per tick of every dot animation.
    /// </summary>
    private string m_dots = ".";
    /// <summary>
    /// The mask is typed one character per tick, so its 12 characters set the number of ticks.
    /// </summary>
    private string m_passwordString = "************";
    /// <summary>
    /// Typed a character at a time after the employee label.
    /// </summary>
    private string m_name = "Coda Soliz";

    /// <summary>
    /// Seconds between dots. The environment, camera and map lines also start with this wait.
    /// </summary>
    public float m_delayTime = 2.0f;

    /// <summary>
    /// Turned on by HackPassword. m_accessGranted stays hidden until AccessGranted shows it.
    /// </summary>
    public Text m_hackRequest;
    public Text m_hackPassword;
    public Text m_accessGranted;

    public Text m_ITProLabel;
    public Text m_ITProChat;

    public Text m_killFeedKeyboardText;
    public Text m_killFeedGamepadText;
    public Text m_killFeedGamepadLabel;

    /// <summary>
    /// The kill prompts shown by KillFeedColor, one per input device. DisableText hides them
    /// together with m_interruptButton.
    /// </summary>
    public GameObject m_keyboardKill;
    public GameObject m_gamepadKill;

    public GameObject m_interruptButton;

    public Image m_ITProSpeaker;
    public Image m_ITChatWindow;

    public Color[] m_colorTargets;
    public Animator m_chatWindowAnimator;

    public float m_colorShiftTime;
    /// <summary>
    /// Counts down from m_colorShiftTime. It starts at 0, so the first Update with m_colorCycle set
    /// picks a new target at once.
    /// </summary>
    float m_colorTimer;

    /// <summary>
    /// Starts at 0, so the first advance selects index 1. On that first switch the previous target
    /// is the default Color (0,0,0,0), so the first shift fades in from transparent.
    /// </summary>
    int m_curColorTargetIndex;
    Color m_prevColorTarget;
    Color m_currentColorTarget;

    /// <summary>
    /// Revealed a prefix at a time by GetScrambledPass and shown whole once the hack finishes.
    /// </summary>
    private string m_revealedPass = "RememberLimina";

    /// <summary>
    /// Set from HackPassword until the full password is shown. Clearing it keeps AccessGranted from
    /// being started again.
    /// </summary>
    public bool m_hacking;
    /// <summary>
    /// Gates both the colour shifting and the password updates in Update, so the password only
    /// changes while this is set.
    /// </summary>
    private bool m_colorCycle;
    private bool m_proChatOpen;

    /// <summary>
    /// m_hackCountdown is the full hack length and m_hackProgress the time left. Their ratio sets
    /// how much of the password is revealed.
    /// </summary>
    private float m_hackCountdown;
    private float m_hackProgress;

    // Use this for initialization
    void Start ()
    {
        // Hides the status lines and kill prompts so nothing shows until a phase is started.
        DisableText();
    }

    //----------------------- External play calling things ------------------------------

    public void ProChat()
    {
        StartCoroutine("KillFeedChat");
    }

    /// <summary>
    /// Setting both timers to hackTime makes the reveal fraction start at 0.
    /// </summary>
    public void HackPassword(float hackTime)
    {
        m_backingImage.enabled = false;
        m_rebootCanvas.enabled = true;
        m_hacking = true;
        m_colorCycle = true;
        m_hackCountdown = hackTime;
        m_hackProgress = hackTime;
        m_hackRequest.enabled = true;
        m_hackPassword.enabled = true;
        m_hackPassword.text = UtilityMethods.GetLocalizedString("DEMO_PASSWORD") + ": ";
        m_hackRequest.text = UtilityMethods.GetLocalizedString("DEMO_REMOTEREQUEST");
        m_accessGranted.text = UtilityMethods.GetLocalizedString("DEMO_ACCESSGRANTED");
    }

    // Update is called once per frame
    void Update ()
    {
        float deltaTime = UtilityMethods.GetSafeDeltaRealTime();

        if(m_proChatOpen)
        {
            bool mindSpaceState;
            bool insideMinSpace = MindSpaceUIManager.IsInsideMindSpace(out mindSpaceState);
            // Hides the chat while inside mind space and brings it back on exit. The reopen branch
            // enables m_ITChatWindow itself, so it fires once per exit.
            if (insideMinSpace && m_ITChatWindow.enabled)
            {
                m_ITProLabel.enabled = false;
                m_ITProSpeaker.enabled = false;

                m_chatWindowAnimator.SetTrigger("ChatClose");
            }
            else if(!insideMinSpace && !m_ITChatWindow.enabled)
            {
                m_rebootCanvas.enabled = true;
                m_ITChatWindow.enabled = true;
                m_chatWindowAnimator.ResetTrigger("ChatClose");
                m_chatWindowAnimator.SetTrigger("SpeakerOpen");
            }
        }

        if(m_colorCycle)
        {
            // Advances to the next target and wraps to index 0. With 3 targets, index 2 goes to 3
            // and wraps to 0.
            if (m_colorTimer <= 0.0f)
            {
                //Check if we need to loop back to start.
                m_curColorTargetIndex++;

                m_curColorTargetIndex = (m_curColorTargetIndex < m_colorTargets.Length) ? m_curColorTargetIndex : 0;

                m_prevColorTarget = m_currentColorTarget;
                m_currentColorTarget = m_colorTargets[m_curColorTargetIndex];

                m_colorTimer = m_colorShiftTime;
            }

            // The fraction falls from 1 to 0, so the colour moves from the previous target to the
            // current one. With a shift time of 2 and 0.5 s left it is 75% of the way there.
            Color shiftCol = Color.Lerp(m_currentColorTarget, m_prevColorTarget, m_colorTimer / m_colorShiftTime);
            m_hackRequest.color = shiftCol;
            m_hackPassword.color = shiftCol;
            m_accessGranted.color = shiftCol;
            m_ITProLabel.color = shiftCol;
            m_ITProSpeaker.color = shiftCol;
            m_ITProChat.color = shiftCol;
            m_keyboardMovePrompt.color = shiftCol;
            m_gamepadMovePrompt.color = shiftCol;
            m_killFeedKeyboardText.color = shiftCol;
            m_killFeedGamepadText.color = shiftCol;
            m_killFeedGamepadLabel.color = shiftCol;
            m_colorTimer -= deltaTime;

            // Rescrambles every frame while hack time remains or the switch scene is active.
            // m_hackProgress may go below 0 here, but GetScrambledPass clamps the fraction to 1,
            // so the full password then shows.
            if ( (m_hackProgress > 0.0f || m_sswitchSequence.IsSceneActive() ) )
            {
                m_hackPassword.text = UtilityMethods.GetLocalizedString("DEMO_PASSWORD") + ": " + GetScrambledPass();
                m_hackProgress -= deltaTime;
            }
            else if (m_hacking && !m_sswitchSequence.IsSceneActive() )
            {
                // Shown once: clearing m_hacking right after starting AccessGranted keeps this
                // branch from repeating.
                m_hackPassword.text = UtilityMethods.GetLocalizedString("DEMO_PASSWORD") + ": " + m_revealedPass;
                StartCoroutine("AccessGranted");
                m_hacking = false;
            }
        }
	}

    /// <summary>
    /// Steps in order: wait for the switch scene to end, start the crowd loop (stored on
    /// m_demoScript), wait 1 s, show the granted text, wait 0.25 s, play VO and wait for it. Then
    /// it swaps in the movement prompt, hands control to the player, waits for movement, plays the
    /// follow-up VO and hides the panel.
    /// </summary>
    IEnumerator AccessGranted()
    {
        //Wait until hack is done...
        while(m_sswitchSequence.IsSceneActive() )
        {
            yield return null;
        }

        //Play some background crowd racket.
        m_demoScript.m_currentCrowdBase = SECTR_AudioSystem.Play(m_demoScript.m_crowdWaitLoop, Vector3.zero, false);

        TMCNarrativeThreadManager narMan = GlobalManagers.GetInstance().m_narrativeThreadManager;

        TMCVOManager vo = GlobalManagers.GetInstance().m_VOManager;

        float timer = 1.0f;
        while(timer > 0.0f)
        {
            yield return null;
            timer -= UtilityMethods.GetSafeDeltaRealTime();
        }

        //Show the text
        m_accessGranted.enabled = true;

        //VO Time!!!!
        timer = 0.25f;
        while(timer > 0.0f)
        {
            yield return null;
            timer -= UtilityMethods.GetSafeDeltaRealTime();
        }

        //Play convo with Coda
        narMan.PlayNarrativeAction(m_narativeThread, m_codaReactsToOverride );


        while(vo.IsAnyVOInProgress(true) )
        {
            yield return null;
        }

        m_accessGranted.enabled = false;
        //Bring up controls
        if (TMCInputManager.IsUsingMouseAndKeyboard())
        {
            m_keyboardMovePrompt.text = UtilityMethods.GetLocalizedString("DEMO_KEYBOARDMOVEHELP");
            m_keyboardMovePrompt.enabled = true;
        }
        else
        {
            m_gamepadMovePrompt.text = UtilityMethods.GetLocalizedString("DEMO_GAMEPADMOVEHELP");
            m_gamepadMovePrompt.enabled = true;
        }

        m_demoScript.PlayerControlOverride();

        //Player moves or rotates camera on own.
        Vector3 playerPos = WorldManager.s_PlayerBody.transform.position;
        Quaternion playercamRot = WorldManager.s_worldCamera.transform.rotation;
        // Unity's == on these types allows tiny float differences, so only a real move or camera
        // turn ends this wait.
        while(WorldManager.s_PlayerBody.transform.position == playerPos && WorldManager.s_worldCamera.transform.rotation == playercamRot)
        {
            yield return null;
        }

        //Time for more VO with the rebooted and free Coda
        narMan.PlayNarrativeAction(m_narativeThread, m_codaReactsToMovement, null, null, CodaMazeConvoFinished);

        //Hide prompts
        m_accessGranted.enabled = false;
        m_hackPassword.enabled = false;
        m_hackRequest.enabled = false;

        m_rebootCanvas.enabled = false;
        m_gamepadMovePrompt.enabled = false;
        m_keyboardMovePrompt.enabled = false;
    }

    /// <summary>
    /// Passed as the completion callback for m_codaReactsToMovement. It hands control back to
    /// m_demoScript.
    /// </summary>
    public void CodaMazeConvoFinished(TMCNarrativeAction narrativeActionThatJustGotCompleted)
    {
        m_demoScript.TakeControl();
    }

    /// <summary>
    /// Shows the interrupt button and the localized kill prompt for the current input device, then
    /// starts colour cycling.
    /// </summary>
    public void KillFeedColor()
    {
        m_rebootCanvas.enabled = true;
        m_interruptButton.SetActive(true);
        string skipText = UtilityMethods.GetLocalizedString("KILL_FEED");
        if (TMCInputManager.IsUsingMouseAndKeyboard())
        {
            m_keyboardKill.GetComponent<Text>().text = skipText;
            m_keyboardKill.SetActive(true);
        }
        else
        {
            // The gamepad prompt's text sits on a descendant looked up by the name "KillText".
            UtilityMethods.FindInChildren(m_gamepadKill.transform, "KillText").GetComponent<Text>().text = skipText;
            m_gamepadKill.SetActive(true);
        }
        m_colorCycle = true;
    }

    //---------------------------- Text stuff ---------------------------------

    /// <summary>
    /// Turns off all text fields.
    /// </summary>
    public void DisableText()
    {
        // Only the boot status lines and kill prompts are hidden here. The welcome, hack, chat and
        // move texts are handled by their own phases.
        m_RebootText.enabled = false;
        m_NetworkText.enabled = false;
        m_Password.enabled = false;
        m_EnvironmentText.enabled = false;
        m_AudioText.enabled = false;
        m_CameraText.enabled = false;
        m_EmployeeID.enabled = false;
        m_LoadingMap.enabled = false;

        m_keyboardKill.SetActive(false);
        m_gamepadKill.SetActive(false);

        m_interruptButton.SetActive(false);
    }

    /// <summary>
    /// Begins the sequence from the start.
    /// </summary>
    public void StartSequence()
    {
        // The canvas is turned on before BootSequence starts writing to it.
        m_rebootCanvas.enabled = true;
        //Run the boot sequence...
        StartCoroutine("BootSequence");
        
    }

    /// <summary>
    /// Works up an animation for IT Pro chatting
    /// </summary>
    public void ITProSpeaking()
    {
        m_rebootCanvas.enabled = true;
        m_ITChatWindow.enabled = true;
        m_chatWindowAnimator.SetTrigger("SpeakerOpen");

        m_colorCycle = true;
        // Lets Update hide and reopen the chat around mind space.
        m_proChatOpen = true;

    }

    public void ITProSilent()
    {
        m_ITProLabel.enabled = false;
        m_ITProSpeaker.enabled = false;

        m_chatWindowAnimator.SetTrigger("ChatClose");

        // Cleared so Update stops reopening the chat after mind space.
        m_proChatOpen = false;
    }

    /// <summary>
    /// Gets a string of fake pass slowly getting decrypted...
    /// </summary>
    string GetScrambledPass()
    {
        //Set of characters to pull from...
        string setOfChars = ";alsdkfiuwaenfl;askdjfkjsdJH:LHL:KAJSDFIJO:Ijfsdlskfjaosdfjie89457-q3947509q8uer98&(A*E&R()*R^&*(^(*YR(*ER&_(&*_()&ERUIHfklsadfio";

        // A revealed prefix plus random filler of the same total length. With 14 characters,
        // hackTime 10 and 4 s left, the fraction is 0.6, so floor(8.4) = 8 characters are revealed
        // and 6 are random.
        string scrambled = string.Empty;

        int realChar = m_revealedPass.Length;

        //Get % of chars to show at this percentage.
        float percent = Mathf.Clamp01(1.0f - m_hackProgress/m_hackCountdown);
        int numCharToShow = Mathf.FloorToInt(realChar * percent);

        //Add the revealed ones...
        for(int i = 0; i < numCharToShow; ++i)
        {
            scrambled += m_revealedPass[i];
        }

        //Pull from set o fmore scrambled options.
        int numScrambled = realChar - numCharToShow;
        for(int i = 0; i < numScrambled; ++i)
        {
            // New filler is picked on each call, so the unrevealed tail changes every frame.
            scrambled += setOfChars[UnityEngine.Random.Range(0, setOfChars.Length-1)];
        }

        return scrambled;
    }

    /// <summary>
    /// Coroutine for Coda's IT thing....
    /// </summary>
    IEnumerator KillFeedChat()
    {
        // Opens the chat, waits 0.2 s, types the first localized line, pauses 1 s, types the
        // second line over it, lingers 2 s, then closes.
        m_rebootCanvas.enabled = true;
        m_ITChatWindow.enabled = true;
        m_chatWindowAnimator.SetTrigger("ChatOpen");
        m_colorCycle = true;

        m_charInterval = 0.2f;
        while (m_charInterval > 0.0f)
        {
            yield return null;
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }

        int typeCounter = 0;
        string writtenText = string.Empty;
        string sourceText = UtilityMethods.GetLocalizedString("DEMO_GONNASPEECH");

        //Type out first line...
        while(typeCounter < sourceText.Length)
        {
            writtenText += sourceText[typeCounter];
            ++typeCounter;

            //Delay between type chars.
            m_charInterval = 0.05f;
            m_ITProChat.text = writtenText;
            while(m_charInterval > 0.0f)
            {
                m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
                yield return null;
            }
        }

        //Quick delay between text entries.
        m_charInterval = 1.0f;
        while (m_charInterval > 0.0f)
        {
            yield return null;
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }

        //Type out second line...
        typeCounter = 0;
        // Resetting writtenText makes the second line replace the first rather than follow it.
        writtenText = string.Empty;
        sourceText = UtilityMethods.GetLocalizedString("DEMO_KILLSWITCH");

        while (typeCounter < sourceText.Length)
        {
            writtenText += sourceText[typeCounter];
            ++typeCounter;

            //Delay between type chars.
            m_charInterval = 0.05f;
            m_ITProChat.text = writtenText;
            while (m_charInterval > 0.0f)
            {
                m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
                yield return null;
            }
        }

        //Linger on last panel text...
        m_charInterval = 2.0f;
        while (m_charInterval > 0.0f)
        {
            yield return null;
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }

        m_ITProChat.enabled = false;
        m_ITProLabel.enabled = false;

        //Close.
        m_colorCycle = false;
        // Colour cycling is switched off here, which also stops the password updates in Update.
        m_chatWindowAnimator.SetTrigger("ChatClose");

        m_charInterval = 0.2f;
        while (m_charInterval > 0.0f)
        {
            yield return null;
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }

        // The canvas goes off last, after the close animation has had 0.2 s.
        m_rebootCanvas.enabled = false;
    }


    /// <summary>
    /// Coroutine for walking through the entire reboot sequence....
    /// </summary>
    IEnumerator BootSequence()
    {
        // Types the reboot, audio, network, environment, camera, employee, password and map lines
        // in turn. VO is started at set points, and the camera and map steps wait for earlier VO
        // to finish. It then clears the text, fades in the welcome message and calls EndSequence.
        GlobalManagers GM = GlobalManagers.GetInstance();
        TMCNarrativeThreadManager narMan = GM.m_narrativeThreadManager;
        TMCVOManager vo = GM.m_VOManager;

        // Started without keeping a handle, so nothing here stops it.
        SECTR_AudioSystem.Play(m_bootAudio, Vector3.zero, false);

        //Turn on reboot line
        m_RebootText.enabled = true;
        m_RebootText.text = UtilityMethods.GetLocalizedString("DEMO_REBOOT");

        int dotcount = 0;
        //Animate dots
        while (dotcount < 5)
        {

            // The first pass uses whatever m_charInterval already holds, so a dot can appear at
            // once. Later dots each wait m_delayTime, so with 2 s the five dots take about 8 s.
            while (m_charInterval > 0)
            {
                yield return null;
                m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
            }
            //Delay between every dot
            m_charInterval = m_delayTime;
            m_RebootText.text += m_dots;
            ++dotcount;
        }

        m_charInterval = 1.0f;
        while(m_charInterval > 0.0f)
        {
            yield return null;
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }
        //reireve audio line
        m_AudioText.enabled = true;
        m_AudioText.text = UtilityMethods.GetLocalizedString("DEMO_AUDIO") + ": ";
        string isOn = UtilityMethods.GetLocalizedString("DEMO_ON");

        //dash
        dotcount = 0;
        // Waits 2 s before appending the localized "on" word.
        m_charInterval = 2.0f;
        while(m_charInterval > 0.0f)
        {
            yield return null;
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }

        m_AudioText.text += isOn;

        // The VO is started without waiting, so the network line types over it.
        narMan.PlayNarrativeAction(m_narativeThread, m_atE4);

        m_charInterval = 2.0f;
        while (m_charInterval > 0.0f)
        {
            yield return null;
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }
        //Network line part 1
        m_NetworkText.enabled = true;
        m_NetworkText.text = UtilityMethods.GetLocalizedString("DEMO_NETWORK");

        dotcount = 0;
        // The previous countdown has run out, so the first network dot appears at once.
        while (dotcount < 7)
        {
            while (m_charInterval > 0)
            {
                yield return null;
                m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
            }
            m_charInterval = m_delayTime;

            m_NetworkText.text += m_dots;
            ++dotcount;
        }

        //Network 2
        m_NetworkText.text = UtilityMethods.GetLocalizedString("DEMO_NETWORKE4");

        m_charInterval = 2.0f;
        while (m_charInterval > 0.0f)
        {
            yield return null;
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }

        //Environment line
        m_charInterval = m_delayTime;
        // m_charInterval was preset to m_delayTime, so the first environment dot also waits.
        m_EnvironmentText.enabled = true;
        m_EnvironmentText.text = UtilityMethods.GetLocalizedString("DEMO_ENVIRONMENT");
        dotcount = 0;
        while (dotcount < 7)
        {
            while (m_charInterval > 0)
            {
                yield return null;
                m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
            }
            m_charInterval = m_delayTime;
            m_EnvironmentText.text += m_dots;
            ++dotcount;
        }

        //Pause before Mindspace thing...
        m_charInterval = 1.0f;
        while(m_charInterval > 0.0f)
        {
            yield return null;
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }

        //Camera grid
        m_charInterval = m_delayTime;
        m_CameraText.enabled = true;
        m_CameraText.text = UtilityMethods.GetLocalizedString("DEMO_MOTIONCALIBRATE");

        // Waits for the m_atE4 VO to end so the camera VO doesn't overlap it.
        while (vo.IsAnyVOInProgress(true) )
        {
            yield return null;
        }

        narMan.PlayNarrativeAction(m_narativeThread, m_codaMotionCamera);

        dotcount = 0;
        // Nine dots, and the first one waits the m_delayTime set above.
        while (dotcount < 9)
        {
            while (m_charInterval > 0)
            {
                yield return null;
                m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
            }
            m_charInterval = m_delayTime;

            m_CameraText.text += m_dots;
            ++dotcount;
        }

        //CameraDone
        m_CameraText.text = UtilityMethods.GetLocalizedString("DEMO_MOTIONDISABLE");

        m_charInterval = 2.0f;
        while (m_charInterval > 0)
        {
            yield return null;
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }

        //EmployeeID
        m_EmployeeID.enabled = true;
        m_EmployeeID.text = UtilityMethods.GetLocalizedString("DEMO_EMPLOYEE") + ": ";

        m_charInterval = 2.0f;
        while (m_charInterval > 0)
        {
            yield return null;
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }

        dotcount = 0;
        while (dotcount < m_name.Length)
        {
            while (m_charInterval > 0)
            {
                yield return null;
                m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
            }
            // Random gaps of 0.01 to 0.2 s between characters.
            m_charInterval = UnityEngine.Random.Range(0.01f, 0.2f);

            m_EmployeeID.text += m_name[dotcount];
            ++dotcount;
        }

        m_charInterval = 1.0f;
        while (m_charInterval > 0)
        {
            yield return null;
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }

        //Password
        m_Password.enabled = true;
        m_Password.text = UtilityMethods.GetLocalizedString("DEMO_PASSWORD") + ": ";
        dotcount = 0;
        m_charInterval = 1.0f;
        while (m_charInterval > 0)
        {
            yield return null;
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }
        // The mask is typed with the same random pacing as the name.
        while (dotcount < m_passwordString.Length)
        {
            while (m_charInterval > 0)
            {
                yield return null;
                m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
            }
            m_charInterval = UnityEngine.Random.Range(0.01f, 0.2f);

            m_Password.text += m_passwordString[dotcount];
            ++dotcount;
        }

        m_charInterval = 1.0f;
        while (m_charInterval > 0)
        {
            yield return null;
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }

        //LoadingMap
        m_charInterval = m_delayTime;
        m_LoadingMap.enabled = true;
        m_LoadingMap.text = UtilityMethods.GetLocalizedString("DEMO_LOADMAP");
        dotcount = 0;

        //Wait between lines...
        while (vo.IsAnyVOInProgress(true))
        {
            yield return null;
        }

        //Soooooo slooooow
        narMan.PlayNarrativeAction(m_narativeThread, m_codaSoSlow);

        // Keeps adding dots past nine while VO is playing, so the row grows until m_codaSoSlow
        // ends.
        while (dotcount < 9 || vo.IsAnyVOInProgress(true))
        {
            while (m_charInterval > 0)
            {
                yield return null;
                m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
            }
            m_charInterval = m_delayTime;

            m_LoadingMap.text += m_dots;
            ++dotcount;
        }

        // Clears every status line before the welcome message.
        DisableText();

        m_charInterval = 1.0f;
        while (m_charInterval > 0)
        {
            yield return null;
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }

        //Welcome message!!!!
        m_welcomeText.enabled = true;
        m_welcomeText.text = UtilityMethods.GetLocalizedString("DEMO_WELCOME");
        m_charInterval = 3.0f;

        while (m_charInterval > 0.0f)
        {
            yield return null;
            // Mathf.Clamp01(interval / 2) stays at 1 for the first second of the 3 s, then falls
            // over the last 2 s. With 1 s left, the backing and text are at half alpha.
            m_backingImage.color = Color.Lerp(new Color(0, 0, 0, 0), Color.black, Mathf.Clamp01(m_charInterval / 2.0f));
            m_welcomeText.color = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, 0.0f), Color.white, Mathf.Clamp01(m_charInterval / 2.0f));
            m_charInterval -= UtilityMethods.GetSafeDeltaRealTime();
        }

        //Fade out and end...
        EndSequence();
    }

    /// <summary>
    /// Hides the canvas, backing and welcome text, then runs the assemble sequence with false.
    /// </summary>
    void EndSequence()
    {
        //Turn off canvases and kick off crowd sound effects and world changes....
        m_rebootCanvas.enabled = false;
        m_backingImage.enabled = false;
        m_welcomeText.enabled = false;

        m_assembleSequence.RunSequence(false);
    }
}
