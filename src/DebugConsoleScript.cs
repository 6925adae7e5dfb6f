/*
 * Runs a developer console and debug overlay for a Unity scene, along with build-label helpers and
 * a per-scene exit rule for demo builds. Update runs the dev update (framerate tracking and
 * hotkeys), the demo exit check and a hidden key-sequence check. OnGUI draws the overlay, the
 * fading status message, any pending screenshot and the console panel. Typed or clicked commands
 * go through AttemptConsoleCommand, which calls a matching all-caps public method or passes the
 * text to the DebugScripts components. Public static flags carry the cheat and debug state to
 * other systems.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;

public class DebugConsoleScript : MonoBehaviour
{
    /// <summary>
    /// Key bindings polled in HandleKeyInput; the console key is also matched in PresentConsole.
    /// </summary>
    const KeyCode kKeyCodeConsole = KeyCode.BackQuote;
    const KeyCode kKeyCodeScreenshot = KeyCode.L;
    const KeyCode kKeyCodeScreenshotDecreaseScale = KeyCode.LeftBracket;
    const KeyCode kKeyCodeScreenshotIncreaseScale = KeyCode.RightBracket;

    const KeyCode kKeyCodeNoClip = KeyCode.R;
    const KeyCode kKeyCodeDebugBody = KeyCode.RightShift;

    const KeyCode kKeyCodeBeginStepMode = KeyCode.Comma;
    const KeyCode kKeyCodeEndStepMode = KeyCode.Period;

    const KeyCode kKeyCodeTimeDouble = KeyCode.KeypadPlus;
    const KeyCode kKeyCodeTimeHalf = KeyCode.KeypadMinus;
    const KeyCode kKeyCodeTimeNormal = KeyCode.KeypadEnter;

    const KeyCode kKeyCodeSlap = KeyCode.J;
    const KeyCode kKeyCodeFart = KeyCode.K;

    /// <summary>
    /// KeypadPeriod and Period both feed the same voice-over branch in HandleKeyInput, and Period
    /// is also kKeyCodeEndStepMode, so one press can match both checks.
    /// </summary>
    public const KeyCode kKeyCodeKillVO = KeyCode.KeypadPeriod;
    public const KeyCode kKeyCodeKillVOAlt = KeyCode.Period;

    /// <summary>
    /// Thresholds for DisplayDebugText: below 30 the framerate line shows even with no body
    /// targeted, and its colour blends toward pure red, reaching it at 25 or lower. The value 25 is
    /// also reused as a screen x offset in DisplayStatusMsg and as a numeric factor in SLAP and
    /// FART.
    /// </summary>
    const float kAcceptableFramerate = 30.0f;
    const float kUnacceptableFramerate = 25.0f;

    /// <summary>
    /// Lists filled in the inspector that FULLINVENTORY walks to grant every listed group,
    /// movement, action and special; empty slots are skipped.
    /// </summary>
    [SerializeField]
    private List<GroupID> m_knownGroupIDs = new List<GroupID>();
    [SerializeField]
    private List<MovementData> m_knownMovements = new List<MovementData>();
    [SerializeField]
    private List<ActionData> m_knownActions = new List<ActionData>();
    [SerializeField]
    private List<SpecialData> m_knownSpecials = new List<SpecialData>();

    /// <summary>
    /// Console field text; SetConsole fills it from history on open and clears it on close.
    /// </summary>
    private string m_ConsoleText = string.Empty;
    /// <summary>
    /// SetDebugMsg sets duration and timer together; DisplayStatusMsg counts the timer down and
    /// derives fade and strobe from timer divided by duration.
    /// </summary>
    private float m_statusMsgDuration = 10.0f;
    private float m_statusMsgTimer = 0.0f;
    private string m_statusMsg = string.Empty;
    /// <summary>
    /// Supersampling factor passed to Application.CaptureScreenshot; DECREASESCREENSHOTSCALE keeps
    /// it at 0 or above, and INCREASESCREENSHOTSCALE has no upper bound.
    /// </summary>
    public int m_ScreenshotScale = 2;

    /// <summary>
    /// Each command is stored once with the newest last; m_commandHistoryIndex is checked against
    /// Count before it is used as an index.
    /// </summary>
    private List<string> m_commandHistory = new List<string>();
    private int m_commandHistoryIndex = 0;

    // Fahrenheit Sequence
    private static bool s_fahrenheitSequenceHasBeenEntered = false;
    /// <summary>
    /// Progress through the 0-4-5-1 key sequence in CheckFahrenheitSequence; being static, it and
    /// the entered flag outlive this component and any scene change.
    /// </summary>
    private static int s_fahrenheitSequenceCounter = 0;

    // public members
    public static DebugConsoleScript s_instance = null;

    /// <summary>
    /// Static switches read by the overlay here and by other systems; PresentButtonOptions and the
    /// console commands write them directly, and nothing here resets them when the component is
    /// destroyed.
    /// </summary>
    public static bool s_ConsoleOn = false;  // true prevents Player input

    public static bool s_playerIsANinja = false;

    public static bool s_noClip = false; // deprecated

    public static bool s_GodPlayerMode = false;  // Player is invincible
    public static bool s_GodCreaturesMode = false; // All AI are invincible

    public static bool s_AIDontAttack = false;      // AI are ok with being next to the player

    public static bool s_drainEnabled = false;
    public static bool s_singleTrap = true;

    public static bool s_debugManagerInfo = false;
    public static bool s_debugBodyBrainInfo = true;

    public static bool s_debugBodyStates = false;
    public static bool s_debugMentalStates = false;
    public static bool s_debugSteering = false;

    /// <summary>
    /// BEGINSTEPMODE sets s_wantsStepMode and s_stepRequested, ENDSTEPMODE clears the wish,
    /// HandleKeyInput refreshes the player-moving flag each frame while the wish stands, and
    /// DisplayDebugText reads s_isInStepMode to show the step banner.
    /// </summary>
    public static bool s_wantsStepMode = false;
    public static bool s_isInStepMode = false;
    public static bool s_stepRequested = false;
    public static bool s_playerIsMovingAroundDuringStepMode = false;

    /// <summary>
    /// DebugScripts components on this GameObject, gathered in Start; AttemptConsoleCommand offers
    /// every unmatched command to each of them, so Start must run before any command is attempted.
    /// </summary>
    private DebugScripts[] DebugScriptstoRun;

    /// <summary>
    /// Skinned renderer under the "HandsBase" object, used by TOGGLEHANDS; it stays null if Start
    /// finds no such object.
    /// </summary>
    private Renderer m_HandsRender;

    /// <summary>
    /// Body whose debug text is shown; DEBUGTARGETEDBODY and DEBUGPLAYER set it, and
    /// CLEARDEBUGDISPLAY or DESTROYSELECTEDBODY clear it.
    /// </summary>
    private BodyComponent m_BodyComponentTargetedForDebugging = null;
    /// <summary>
    /// Smoothed framerate; starting at the acceptable value keeps the readout from opening in red
    /// before enough frames have been averaged.
    /// </summary>
    private float m_trackedFramerate = kAcceptableFramerate;

    /// <summary>
    /// Time scale to restore when the console closes; SetConsole copies Time.timeScale here on
    /// open, and the TIMESCALE commands edit this copy, so their effect appears only after closing.
    /// </summary>
    private float m_gameTimeScale = 1.0f;

    /// <summary>
    /// TAKESCREENSHOT sets the request, OnGUI captures it once the console is closed and numbers
    /// the file from m_screenshotCount, then skips the next 25 OnGUI calls.
    /// </summary>
    private bool m_screenshotRequested = false;
    private int m_screenshotCount = 0;
    private int m_screenshotFrameDelay = 0;

    /// <summary>
    /// Found in Awake only in the "2-OverWorld" scene and null elsewhere; UpdateDemoBuild uses it
    /// to decide whether to test for the outro.
    /// </summary>
    private DemoEndScript m_demoEndScript = null;

    /// <summary>
    /// Tint shared by the save-related labels and the save-file info.
    /// </summary>
    private static Color s_sexyOrange = new Color(1f, .42f, 0f, 1f);

    public static string GetBuildLabel()
    {
        return "[CL#4796] Release Build (July 8th, 2015)";
    }

    /// <summary>
    /// Returns an empty string when debugging is disabled or a final shipping game object exists;
    /// otherwise it returns the build label, a newline and the status text from m_steamManager.
    /// </summary>
    public static string GetBuildTitleLabel()
    {
        // Appears in all external builds
        if (IsDebuggingEnabled() == false)
        {
            return string.Empty;
        }

        if (GlobalManagers.GetInstance().GetFinalShippingGame())
        {
            // used for taking screenshots for release
            return string.Empty;
        }

        string buildLabel = DebugConsoleScript.GetBuildLabel() + "\n";
        buildLabel += GlobalManagers.GetInstance().m_steamManager.GetSteamStatus();
        // Append any other build information here
        return buildLabel;
    }

  public static bool IsInDEVMode()
  {
    // normal build shipping configs
    // Normally, keep this to false to cleanly generate end-user builds to test
    return false;
  }

  public static bool IsDEMOBuild()
  {
    return false;
  }

  /// <summary>
  /// UpdateDevBuild and OnGUI return at once while this is false, and GetBuildTitleLabel then
  /// returns an empty string.
  /// </summary>
  public static bool IsDebuggingEnabled()
  {
    // normal build shipping configs
    // Normally, keep this to false to cleanly generate end-user builds to test
    return false; 
  }


  /// <summary>
  /// Returns Unity's Debug.isDebugBuild, which is true in the editor and in development players and
  /// false in release players.
  /// </summary>
  public static bool AllowSteamAppIDTxtOverride()
  {
        return UnityEngine.Debug.isDebugBuild; // allows default settings to be overridden
  }

    /// <summary>
    /// Registers this component as s_instance, so the most recently awakened instance wins. Only in
    /// "2-OverWorld" does it look up the "Frontsberger" object's DemoEndScript and deactivate that
    /// object.
    /// </summary>
    void Awake()
    {
        s_instance = this;

        m_demoEndScript = Application.loadedLevelName == "2-OverWorld" ? GameObject.Find("Frontsberger").GetComponent<DemoEndScript>() : null;
        if (m_demoEndScript) m_demoEndScript.gameObject.SetActive(false); // just in case
    }

    void OnDestroy()
    {
        // Clears the static reference so nothing reaches this component after it is destroyed.
        s_instance = null;
    }

    //Use this for initialization
    [Conditional("TMC_DEV_BUILD")]
    void Start()
    {
        // Gathers the DebugScripts used by AttemptConsoleCommand, clears the debug target, locks
        // the cursor for mouse look and looks up the hands renderer.
        DebugScriptstoRun = GetComponents<DebugScripts>();

        m_BodyComponentTargetedForDebugging = null;

        Screen.lockCursor = true;
        UtilityMethods.LockPlayerCursorToMouseLook(true);

        GameObject handsbaseObj = GameObject.Find("HandsBase");

        if (handsbaseObj)
        {
            m_HandsRender = handsbaseObj.GetComponentInChildren<SkinnedMeshRenderer>();
        }
    }

    /// <summary>
    /// Matches the keys 0, 4, 5, 1 (top row or keypad) one step per frame. A wrong key at steps 1
    /// to 3 resets the counter to 0, and at step 0 other keys are ignored. The final 1 toggles the
    /// entered flag and unlocks the achievement when the flag becomes true. The counter stays at 3,
    /// so each further 1 toggles the flag again.
    /// </summary>
    private void CheckFahrenheitSequence()
    {
        switch (s_fahrenheitSequenceCounter)
        {
            case 0:
                if (Input.GetKeyDown(KeyCode.Keypad0) || Input.GetKeyDown(KeyCode.Alpha0)) { s_fahrenheitSequenceCounter++; } break;
            case 1:
                if (Input.GetKeyDown(KeyCode.Keypad4) || Input.GetKeyDown(KeyCode.Alpha4)) { s_fahrenheitSequenceCounter++; }
                else if (Input.anyKeyDown) { s_fahrenheitSequenceCounter = 0; } break;
            case 2:
                if (Input.GetKeyDown(KeyCode.Keypad5) || Input.GetKeyDown(KeyCode.Alpha5)) { s_fahrenheitSequenceCounter++; }
                else if (Input.anyKeyDown) { s_fahrenheitSequenceCounter = 0; } break;
            case 3:
                if (Input.GetKeyDown(KeyCode.Keypad1) || Input.GetKeyDown(KeyCode.Alpha1))
                {
                    s_fahrenheitSequenceHasBeenEntered = !s_fahrenheitSequenceHasBeenEntered;
                    if (s_fahrenheitSequenceHasBeenEntered == true)
                    {
                        GlobalManagers.GetInstance().m_steamManager.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_0451);
                    }
                }
                else if (Input.anyKeyDown) { s_fahrenheitSequenceCounter = 0; } break;
            // Any counter value outside 0 to 3 starts the sequence over.
            default:
                s_fahrenheitSequenceCounter = 0; break;
        }
    }
    
    //Update is called once per frame
	void Update ()
    {
        // The dev and demo updates are dropped from builds lacking their Conditional symbols;
        // CheckFahrenheitSequence runs in every build.
        UpdateDevBuild();
        UpdateDemoBuild();
        CheckFahrenheitSequence();
    }

    [Conditional("TMC_DEMO_BUILD")]
    void UpdateDemoBuild()
    {
        // Decides per scene whether the demo quits: the three later scenes always exit, the
        // overworld exits when the end script was not found or its object is inactive, and any
        // other scene keeps running.
        bool exitNow = false;

        switch (Application.loadedLevelName)
        {
            case "2-OverWorld":
                if (m_demoEndScript)
                {
                    exitNow = !m_demoEndScript.gameObject.activeSelf;
                }
                else
                {
                    exitNow = true; // if were in the overworld and have not initialized m_demoEndScript, exit
                }
                
                break;
            case "3-DemoScene":
            case "4-TheVoid":
            case "5-MenuScreenRedux":
                exitNow = true;
                break;
        }

        // If the demo does not exit and the end script exists, it plays the outro once the
        // player's fill/drain target is an NPC that can fly or has a ranged action and whose brain
        // names the player body as its ally. This test repeats every frame while those conditions
        // hold.
        if (exitNow)
        {
            UtilityMethods.ExitApplication();
        }
        else if (m_demoEndScript)
        {
            BodyComponentNPC llc = WorldManager.s_PlayerBrain.GetFillDrainTarget() as BodyComponentNPC;

            if (llc)
            {
                BrainComponentAI llcBrain = llc.GetBrain();

                if (llcBrain)
                {
                    // test for alliance
                    if (WorldManager.s_PlayerBody == llcBrain.GetAllyBody())
                    {
                        if (llc.CanFly() || llc.HasRangedAction())
                        {
                            m_demoEndScript.DoDemoOutro();
                        }
                    }
                }
            }
        }
    }

    //Update is called once per frame
    [Conditional("TMC_DEV_BUILD")]
    void UpdateDevBuild()
    {
        if (IsDebuggingEnabled() == false)
        {
            return;
        }

        // Update tracked framerate estimation
        if (Time.unscaledDeltaTime > 0.01f)
        {
            // Frames under 10 ms (above 100 fps) are ignored; others move the estimate 1% toward
            // the instant rate, e.g. tracked 30 with a 20 ms frame gives 30 + 0.01 × (50 − 30) =
            // 30.2. Unscaled time keeps time-scale changes out of the estimate.
            m_trackedFramerate = Mathf.Lerp(m_trackedFramerate, 1.0f / Time.unscaledDeltaTime, 0.01f);
        }

        HandleKeyInput();
    }

    [Conditional("TMC_DEV_BUILD")]
    private void HandleKeyInput()
    {
        // Read once so both dev-only blocks agree within a frame.
        bool bIsInDevMode = IsInDEVMode();

        if (bIsInDevMode)
        {
            if (Input.GetKeyDown(kKeyCodeDebugBody))
            {
                if (m_BodyComponentTargetedForDebugging)
                {
                }
            }

            // The hotkey toggles s_noClip only while IsSkyBastard is false, whereas the NOCLIP
            // command toggles it unconditionally.
            if (Input.GetKeyDown(kKeyCodeNoClip))
            {
                if (!WorldManager.s_PlayerBody.IsSkyBastard())
                {
                    s_noClip = !s_noClip;
                }
            }

            // Faster input test
            if (Input.GetKeyDown(kKeyCodeTimeDouble))
            {
                // The time keys form one else-if chain, so at most one acts per frame, and none
                // acts while GlobalManagers reports time stopped. Doubling is capped at 100, so 64
                // becomes 100; halving has no floor, and Enter restores 1.
                if (GlobalManagers.GetInstance().IsTimeStopped() == false)
                {
                    Time.timeScale = Mathf.Min(100.0f, Time.timeScale * 2.0f);
                }
            }
            else if (Input.GetKeyUp(kKeyCodeTimeHalf))
            {
                if (GlobalManagers.GetInstance().IsTimeStopped() == false)
                {
                    Time.timeScale *= 0.5f;
                }
            }
            else if (Input.GetKeyUp(kKeyCodeTimeNormal))
            {
                if (GlobalManagers.GetInstance().IsTimeStopped() == false)
                {
                    Time.timeScale = 1.0f;
                }
            }

            else if (Input.GetKeyDown(kKeyCodeKillVO) || Input.GetKeyDown(kKeyCodeKillVOAlt))
            {
            }

            // Returns at once so no other input is handled on the frame the console opens or
            // closes.
            if (Input.GetKeyUp(kKeyCodeConsole))
            {
                SetConsole(!s_ConsoleOn);
                return;
            }
        }

        // Console Mode receives no input other than Alt-# presses and Escape
        if (s_ConsoleOn)
        {
            return;
        }

        // Test inputs - removed in m279 since it was annoying
        if (bIsInDevMode)
        {
            if ((TMCInputManager.IsLookAndMovementInhibited() == false) && (
                Input.GetKeyUp(kKeyCodeScreenshot) ||
                Input.GetKeyUp(kKeyCodeScreenshotDecreaseScale) ||
                Input.GetKeyUp(kKeyCodeScreenshotIncreaseScale) ||
                Input.GetKeyDown(kKeyCodeSlap) ||
                Input.GetKeyDown(kKeyCodeFart)))
            {
            }

            if (Input.GetKeyDown(kKeyCodeBeginStepMode) == true ||
                Input.GetKeyDown(kKeyCodeEndStepMode) == true)
            {
            }
            else if (s_wantsStepMode == true)
            {
                // While step mode is wanted and neither step key went down this frame, records
                // whether the player is giving any movement, look, jump or crouch input;
                // DisplayDebugText uses this to say whether the player is excluded from stepping.
                s_playerIsMovingAroundDuringStepMode = (TMCInputManager.GetMovementInput().sqrMagnitude > 0)
                    || (TMCInputManager.GetLookInput().sqrMagnitude > 0)
                    || TMCInputManager.IsAttemptingJump(true)
                    || TMCInputManager.IsAttemptingCrouch();
            }
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    void OnGUI()
    {
        if (IsDebuggingEnabled() == false)
        {
            return;
        }

        // After a capture, the next 25 OnGUI calls draw nothing at all, including the console.
        // Unity can call OnGUI more than once per frame, so the pause may last fewer than 25
        // frames.
        if (m_screenshotFrameDelay > 0)
        {
            m_screenshotFrameDelay--;
            return;
        }
        else if (s_ConsoleOn == false && m_screenshotRequested == true)
        {
            // Files are numbered in sequence, e.g. TMC_Screen0.png and then TMC_Screen1.png; a
            // pending request waits while the console is open.
            string screenshotFilename = "TMC_Screen" + m_screenshotCount + ".png";

            Application.CaptureScreenshot(screenshotFilename, m_ScreenshotScale);

            string screenshotMsg = "Screenshot saved to " + screenshotFilename + " with scale of " + m_ScreenshotScale;
            if (TMCScreenManager.s_hideUI == false)
            {
                screenshotMsg += ". HideUI if you don't want to see the HUD in that screenshot.";
            }

            m_screenshotCount++;
            m_screenshotFrameDelay = 25;
            m_screenshotRequested = false;
            return;
        }
        else if (TMCScreenManager.s_hideUI == false)
        {
            // The overlay text is drawn only while TMCScreenManager.s_hideUI is false, which is
            // the flag the Hide UI toggle sets.
            DisplayDebugText();
            DisplayStatusMsg();
        }

        if (s_ConsoleOn)
        {
            // Full-screen black box behind the console; the button and console column starts 300
            // pixels from the left edge and fills the rest of the screen.
            GUI.backgroundColor = Color.black;
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty);

            Vector2 debugScreenStartCorner = new Vector2(300, 0);
            Rect debugScreenRect = new Rect(debugScreenStartCorner.x, debugScreenStartCorner.y, Screen.width - debugScreenStartCorner.x, Screen.height - debugScreenStartCorner.y);

            GUILayout.BeginArea(debugScreenRect);
            // Input.mousePosition has y = 0 at the bottom, so the ratio is 0 with the mouse at the
            // top (labels white) and 1 at the bottom (labels fade to black).
            float colorRatio = 1.0f - Mathf.Clamp01(Input.mousePosition.y / Screen.height);
            PresentButtonOptions(colorRatio);
            PresentConsole();

            GUI.color = Color.white;
            GUILayout.EndArea();
        }

        // Resets the tint so GUI drawn later in the frame is not coloured by the last label.
        GUI.color = Color.white;
    }

    [Conditional("TMC_DEV_BUILD")]
    void DisplayDebugText()
    {
        // If main camera is null, all hell will break lose
        if (null == Camera.main)
        {
            return;
        }

        GlobalManagers gm = GlobalManagers.GetInstance();
        string debugInfo = string.Empty;

        bool bIsPlayer = (m_BodyComponentTargetedForDebugging == WorldManager.s_PlayerBody);

        // Cyan marks the player as the target, yellow any other body.
        Color frameDebugColor = (bIsPlayer) ? Color.cyan : Color.yellow;
        // The framerate line appears when a body is targeted, manager info is on, or the rate is
        // below 30.
        if (m_BodyComponentTargetedForDebugging || s_debugManagerInfo || m_trackedFramerate < kAcceptableFramerate)
        {
            // Unity objects convert to bool, so this branch runs when no body is targeted or the
            // target was destroyed; only then does the colour shift toward red. At 27.5 fps,
            // InverseLerp(25, 30, 27.5) is 0.5, halfway from red to the base colour.
            if (false == m_BodyComponentTargetedForDebugging)
            {
                // Set color red if framerate is bad
                float colorTransition = Mathf.InverseLerp(kUnacceptableFramerate, kAcceptableFramerate, m_trackedFramerate);
                frameDebugColor = Color.Lerp(Color.red, frameDebugColor, Mathf.Clamp01(colorTransition));
            }

            debugInfo = "Framerate: " + m_trackedFramerate.ToString("0.0") + "\n";
        }

        if (m_BodyComponentTargetedForDebugging || s_debugManagerInfo)
        {
            if (s_debugManagerInfo)
                debugInfo += gm.DoDebugInfo();

            if (s_debugBodyBrainInfo)
            {
                if (null == m_BodyComponentTargetedForDebugging)
                {
                    debugInfo += "Ain't got noBODY to debug\n";
                }
                else
                {
                    debugInfo += m_BodyComponentTargetedForDebugging.DoDebugInfo();
                }
            }
        }

        // Draws the text twice: first in black at (3, 3) as a drop shadow, then in colour one
        // pixel up and left, on top of it.
        if (debugInfo.Length > 0)
        {
            Vector2 debugInfoCorner = new Vector2(3, 3);
            GUI.color = Color.black;
            Rect debugRect = UtilityMethods.CovertScreenPositionToRect(debugInfoCorner, false);
            GUI.Label(debugRect, debugInfo);

            GUI.color = frameDebugColor;
            debugInfoCorner.x -= 1;
            debugInfoCorner.y -= 1;
            debugRect = UtilityMethods.CovertScreenPositionToRect(debugInfoCorner, false);
            GUI.Label(debugRect, debugInfo);
        }

        string universalDebugInfo = string.Empty;
        // In step mode the banner shows the frame number and the step instructions instead of the
        // mode tags; otherwise it lists each active cheat as a |Tag|, and the time scale only when
        // it is above 1.
        if (s_isInStepMode)
        {
            universalDebugInfo = "Step mode activated for frame #" + gm.GetFrameCount() + "\n";
            universalDebugInfo += "Press ',' (comma) to advance by one frame\n";
            universalDebugInfo += "Press '.' (period) to resume normal gamerate\n";
            if (s_playerIsMovingAroundDuringStepMode)
            {
                universalDebugInfo += "The player is currently excluded from Step Mode\n";
            }
            else
            {
                universalDebugInfo += "Any attempt to move will exclude the player from Step Mode\n";
            }
        }
        else
        {
            if (Time.timeScale > 1.0f)
            {
                universalDebugInfo += "|TimeScale: " + Time.timeScale + "|";
            }

            if (s_playerIsANinja)
            {
                universalDebugInfo += "|NinjaMode|";
            }

            if (s_noClip)
            {
                universalDebugInfo += "|NoClip|";
            }

            if (s_GodPlayerMode)
            {
                universalDebugInfo += "|God|";
            }

            if (s_GodCreaturesMode)
            {
                universalDebugInfo += "|GodCreatures|";
            }

            if (s_AIDontAttack)
            {
                universalDebugInfo += "|AIDontAttack|";
            }
        }

            if (universalDebugInfo.Length > 0)
        {
            // The colour pulses between magenta and yellow with the absolute cosine of real time;
            // the banner starts two-fifths of the way across the screen, 100 pixels above the
            // bottom.
            float cosTime = Mathf.Abs(Mathf.Cos(Time.realtimeSinceStartup));
            GUI.color = Color.Lerp(Color.magenta, Color.yellow, cosTime);
            Vector2 debugInfoCorner = new Vector2(Screen.width * 2 / 5, Screen.height - 100);
            Rect debugRect = new Rect(debugInfoCorner.x, debugInfoCorner.y, Screen.width - debugInfoCorner.x, Screen.height - debugInfoCorner.y);
            GUI.Label(debugRect, universalDebugInfo);
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    void DisplaySystemAndSaveInfo(float colorRatio)
    {
        // Shows system info and save-file info side by side, each fading toward black as
        // colorRatio rises.
        GUILayout.BeginHorizontal();
        GUI.color = Color.Lerp(Color.green, Color.black, colorRatio);
        GUILayout.Label(UtilityMethods.GetSystemInfo());

        GUI.color = Color.Lerp(s_sexyOrange, Color.black, colorRatio);
        GUILayout.Label(UtilityMethods.GetSaveFileInfo());
        GUILayout.EndHorizontal();
    }

    [Conditional("TMC_DEV_BUILD")]
    public void SetDebugMsg(string statusMsg)
    {
        // Duration is the larger of 10 s and 0.25 s per character, so 20 characters give 10 s and
        // 60 give 15 s. The timer restarts at full, replacing any message still showing, and a
        // sound effect plays.
        m_statusMsg = statusMsg;
        m_statusMsgDuration = Mathf.Max(10.0f, statusMsg.Length * 0.25f);
        m_statusMsgTimer = m_statusMsgDuration;

        FXManager.PlayEffect(gameObject, TMC_UtilityFX.MINDSPACE_SWITCH_SFX);
    }

    [Conditional("TMC_DEV_BUILD")]
    void DisplayStatusMsg()
    {
        // Counts down in unscaled time, so messages still fade while the console has time stopped;
        // once the timer reaches 0 nothing is drawn.
        if (m_statusMsgTimer > 0.0f)
        {
            m_statusMsgTimer -= Time.unscaledDeltaTime;
        }
        else
        {
            return;
        }

        // framePerc rises from 0 to 1 over the message's life, so the shadow brightens from black
        // to white while the front text shifts from yellow to blue. The shadow sits at x = 25, 30
        // pixels above the bottom.
        float framePerc = 1.0f - m_statusMsgTimer / m_statusMsgDuration;
        Vector2 debug_start = new Vector2(kUnacceptableFramerate, Screen.height - 30.0f);
        GUI.color = new Color(framePerc, framePerc, framePerc);
        Rect debugRect = UtilityMethods.CovertScreenPositionToRect(debug_start, false);
        GUI.Label(debugRect, m_statusMsg);

        // This should appear in front of prior label
        debug_start.x -= 1.0f;
        debug_start.y -= 1.0f;
        GUI.color = Color.Lerp(Color.yellow, Color.blue, framePerc);
        debugRect = UtilityMethods.CovertScreenPositionToRect(debug_start, false);
        GUI.Label(debugRect, m_statusMsg);

        // Strobe under previous message
        float strobePerc = m_statusMsgTimer / m_statusMsgDuration;
        // The underline shrinks with the square of the time left: 80 underscores at the start, and
        // at half the duration 0.5² × 80 = 20.
        strobePerc *= strobePerc;
        int strobeAmt = (int)(80 * strobePerc);

        string strobeStr = string.Empty.PadRight(strobeAmt, '_');
        debug_start.y -= 15.0f;
        debugRect = UtilityMethods.CovertScreenPositionToRect(debug_start, false);
        GUI.Label(debugRect, strobeStr);
    }

    [Conditional("TMC_DEV_BUILD")]
    void PresentButton(string buttonCommand, KeyCode hotKey = KeyCode.None)
    {
        // Adds the hotkey on a second line; a click runs the same path as a typed command.
        string buttonLabel = buttonCommand;
        if (hotKey != KeyCode.None)
        {
            buttonLabel += "\n(" + hotKey + ")";
        }
        if (GUILayout.Button(buttonLabel))
        {
            AttemptConsoleCommand(buttonCommand);
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    void PresentButtonOptions(float colorRatio)
    {
        // The toggles write straight into the static flags. The state-detail toggles appear only
        // while Body/Brain Info is on, and the dev-only rows only when IsInDEVMode is true.
        GUI.backgroundColor = Color.white;

        Color ratioWhite = Color.Lerp(Color.white, Color.black, colorRatio);

        bool bWantDevMode = IsInDEVMode();

        GUILayout.BeginHorizontal();
        GUI.color = Color.cyan;
        s_debugManagerInfo = GUILayout.Toggle(s_debugManagerInfo, "Manager Info");
        s_debugBodyBrainInfo = GUILayout.Toggle(s_debugBodyBrainInfo, "Body/Brain Info");
        if (s_debugBodyBrainInfo)
        {
            s_debugBodyStates = GUILayout.Toggle(s_debugBodyStates, "Body State Info");
            s_debugMentalStates = GUILayout.Toggle(s_debugMentalStates, "Mental State Info");
            s_debugSteering = GUILayout.Toggle(s_debugSteering, "Steering Info");
        }
        GUILayout.EndHorizontal();

        if (bWantDevMode)
        {
            GUILayout.BeginHorizontal();
            GUI.color = ratioWhite;
            GUILayout.Label("Player:");

            GUI.color = Color.yellow;
            if (!WorldManager.s_PlayerBody.IsSkyBastard())
            {
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUI.color = ratioWhite;
            GUILayout.Label("Systems:");
            GUI.color = Color.green;
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.EndHorizontal();
        }

        GUILayout.BeginHorizontal();
        GUI.color = ratioWhite;
        GUILayout.Label("Debug Info:");
        GUI.color = Color.cyan;
        GUILayout.EndHorizontal();

        if (bWantDevMode)
        {
            GUILayout.BeginHorizontal();
            GUI.color = ratioWhite;
            GUILayout.Label("Debug Isolate:");
            GUI.color = new Color(0f, .8f, 1f, 1f);
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUI.color = ratioWhite;
            GUILayout.Label("Combat:");
            GUI.color = new Color(1f, .25f, 0f, 1f);
            s_AIDontAttack = GUILayout.Toggle(s_AIDontAttack, "AIDontAttack");
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUI.color = ratioWhite;
            GUILayout.Label("Time:");
            GUI.color = Color.magenta;
            GUILayout.EndHorizontal();
        }

        GUILayout.BeginHorizontal();
        GUI.color = ratioWhite;
        GUILayout.Label("Save/Load:");
        GUI.color = s_sexyOrange;
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUI.color = ratioWhite;
        GUILayout.Label("Screenshots:");
        GUI.color = Color.magenta;
        GUILayout.EndHorizontal();

        if (bWantDevMode)
        {
            // These toggles edit the player inventory held by WorldManager directly, so changes
            // apply at once.
            BehaviorInventoryPlayer savScript = WorldManager.s_playerInventory;
            GUILayout.BeginHorizontal();
            GUI.color = Color.yellow;
            savScript.m_playerInventoryEnabled = GUILayout.Toggle(savScript.m_playerInventoryEnabled, "InventoryEnabled");
            savScript.m_playerCanInspect = GUILayout.Toggle(savScript.m_playerCanInspect, "CanInspect");
            savScript.m_playerHasWaypointTool = GUILayout.Toggle(savScript.m_playerHasWaypointTool, "HasWaypointTool");
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            savScript.m_playerCanSpray = GUILayout.Toggle(savScript.m_playerCanSpray, "CanSpray");
            savScript.m_playerCanSeeGhosts = GUILayout.Toggle(savScript.m_playerCanSeeGhosts, "CanSeeGhosts");
            savScript.m_playerHasFinishedGame = GUILayout.Toggle(savScript.m_playerHasFinishedGame, "FinishedGame");
            GUILayout.EndHorizontal();
        }

        GUILayout.BeginHorizontal();
        GUI.color = ratioWhite;
        GUILayout.Label("Presentations:");
        GUI.color = Color.green;
        TMCScreenManager.s_hideUI = GUILayout.Toggle(TMCScreenManager.s_hideUI, "Hide UI");

        if (bWantDevMode)
        {
            s_drainEnabled = GUILayout.Toggle(s_drainEnabled, "Enable Drain");
            s_singleTrap = GUILayout.Toggle(s_singleTrap, "Only One Trap");
        }
        GUILayout.EndHorizontal();

        if (bWantDevMode)
        {
            GUILayout.BeginHorizontal();
            GUI.color = ratioWhite;
            GUILayout.Label("NewGame+:");
            GUI.color = Color.yellow;
            GUILayout.EndHorizontal();
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    void PresentConsole()
    {
        // exit early if Dev Mode isn't enabled
        if (false == IsInDEVMode())
        {
            return;
        }

        GUILayout.BeginHorizontal();
        GUILayout.Label("Enter a Console or Script Command:");
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        // Naming the field and focusing it on every call keeps keyboard input in the text box
        // while the console is open.
        GUI.SetNextControlName("InputField");
        m_ConsoleText = GUILayout.TextField(m_ConsoleText);
        GUI.FocusControl("InputField");
        GUILayout.EndHorizontal();

        // Return runs the text as a command and clears the field; the console key returns without
        // further handling; the arrow keys do nothing here.
        if (Event.current.type == EventType.KeyDown)
        {
            switch (Event.current.keyCode)
            {
                case KeyCode.Return:
                    AttemptConsoleCommand(m_ConsoleText);
                    m_ConsoleText = string.Empty;
                    break;
                case kKeyCodeConsole:
                    // exit immediately to avoid polluting the console or unnecessarily exiting/reentering
                    return;
                case KeyCode.UpArrow:
                    break;
                case KeyCode.DownArrow:
                    break;
            }
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    void CycleConsoleHistory(bool bForward)
    {
        // Checking the index against Count also covers an empty history, where the modulo would
        // divide by zero. Forward wraps from the last entry to the first (index 2 of 3 becomes 0),
        // and backward wraps from 0 to Count − 1.
        if (m_commandHistoryIndex < m_commandHistory.Count)
        {
            if (bForward)
            {
                m_commandHistoryIndex = (1 + m_commandHistoryIndex) % m_commandHistory.Count;
            }
            else
            {
                m_commandHistoryIndex--;
                if (m_commandHistoryIndex < 0)
                {
                    m_commandHistoryIndex = m_commandHistory.Count - 1;
                }
            }

            m_ConsoleText = m_commandHistory[m_commandHistoryIndex];
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    void AddCommandToHistory(string consoleCommand)
    {
        // Empty commands are not stored. Removing any existing copy first keeps each command once
        // and moves a repeated one to the end, so [A, B, C] plus A becomes [B, C, A], with the
        // index on A.
        if (consoleCommand.Length > 0)
        {
            m_commandHistory.Remove(consoleCommand);
            m_commandHistory.Add(consoleCommand);   // add most recent
            m_commandHistoryIndex = m_commandHistory.Count - 1;
        }
    }

    /// <summary>
    /// Runs one console command; both return paths give true, and an empty command does nothing.
    /// </summary>
    bool AttemptConsoleCommand(string consoleCommand)
    {
        if (0 == consoleCommand.Length)
        {
            // Console is empty
            return true;
        }

        // Look for a public method matching the command, otherwise ask the debug scripts
        MethodInfo actionFuncInfo;
        // GetMethod compares names case-sensitively and finds public members only, so after
        // ToUpper the text can match only public methods named in capitals, such as GOD or TITLE.
        // A match must take no parameters, because Invoke passes no arguments.
        actionFuncInfo = this.GetType().GetMethod(consoleCommand.ToUpper());

        bool bCommandExecuted = false;

        if (actionFuncInfo == null)
        {
            string scriptsRun = string.Empty;

            // With no match, the original text, not upper-cased, goes to every DebugScripts
            // component; each one whose Trigger returns true runs it, so several can respond to
            // one command.
            foreach (DebugScripts DS in DebugScriptstoRun)
            {
                // Found a debug script with a command that matches
                if (DS.Trigger(consoleCommand) == true)
                {
                    if (scriptsRun.Length > 0)
                    {
                        scriptsRun += "|";
                    }
                    scriptsRun += DS.ToString();
                    bCommandExecuted = true;
                }
            }
        }
        else
        {
            // Reflection calls are not removed by Conditional, so these commands run even in
            // builds where direct C# calls to them are dropped.
            actionFuncInfo.Invoke(this, null);
            bCommandExecuted = true;
        }

        return true;
    }

    [Conditional("TMC_DEV_BUILD")]
    void SetConsole(bool bWantConsole)
    {
        // Opening shows and frees the cursor, turns off player input and mouse look, saves the
        // time scale and registers this component as a time stopper. Closing reverses each step
        // and writes back m_gameTimeScale, which a TIMESCALE command may have changed in the
        // meantime.
        Screen.showCursor = bWantConsole;
        Screen.lockCursor = !bWantConsole;
        UtilityMethods.LockPlayerCursorToMouseLook(!bWantConsole);
        s_ConsoleOn = bWantConsole;
        PlayerInput.InputEnabled = !bWantConsole;

        if (bWantConsole)
        {
            m_gameTimeScale = Time.timeScale;

            // Fills the field with the history entry at the current index, which
            // AddCommandToHistory leaves on the newest command.
            if (m_commandHistoryIndex < m_commandHistory.Count)
            {
                m_ConsoleText = m_commandHistory[m_commandHistoryIndex];
            }

            GlobalManagers.GetInstance().AddTimeStopper(this);
        }
        else
        {
            m_ConsoleText = string.Empty;
            GlobalManagers.GetInstance().RemoveTimeStopper(this);

            // Make sure timescale is reset to player's intention
            Time.timeScale = m_gameTimeScale;
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    public void CLEARDEBUGDISPLAY()
    {
        // With no target, the body lines disappear, and the whole top-left readout goes too when
        // manager info is off and the framerate is fine.
        m_BodyComponentTargetedForDebugging = null;
    }

    [Conditional("TMC_DEV_BUILD")]
    public void DEBUGTARGETEDBODY()
    {
        BodyComponent bodyTargetForDirectFrob;
        FrobbableInterface FIFrobTarget;

        // Takes the body the player is aiming at, passing ghost state to the scan. With none, it
        // falls back to the demo hero while a final shipping game is in progress, and otherwise to
        // the player body.
        GlobalManagers.GetInstance().m_WorldManager.ScanForPlayerTargetedBodiesOrFrobbables(WorldManager.s_PlayerBrain, WorldManager.s_PlayerBody.IsGhosted(), out bodyTargetForDirectFrob, out FIFrobTarget);
        if (null == bodyTargetForDirectFrob)
        {
            TMCFinalShippingGame currentGame = GlobalManagers.GetInstance().GetFinalShippingGame();

            if (null != currentGame && currentGame.IsGameInProgress())
            {
                m_BodyComponentTargetedForDebugging = currentGame.m_demoHero;
            }
            else
            {
                m_BodyComponentTargetedForDebugging = WorldManager.s_PlayerBody;
            }
        }
        else
        {
            m_BodyComponentTargetedForDebugging = bodyTargetForDirectFrob;
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    public void DEBUGPLAYER()
    {
        m_BodyComponentTargetedForDebugging = WorldManager.s_PlayerBody;
    }

    [Conditional("TMC_DEV_BUILD")]
    public void GOD()
    {
        // Turning god mode on also sends "PlayerFullAbilities" through AttemptConsoleCommand, so
        // it reaches a matching capitalised method or the DebugScripts components; turning it off
        // does nothing further.
        s_GodPlayerMode = !s_GodPlayerMode;
        if (s_GodPlayerMode)
        {
            AttemptConsoleCommand("PlayerFullAbilities");
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    public void GODCREATURES()
    {
        s_GodCreaturesMode = !s_GodCreaturesMode;
    }

    [Conditional("TMC_DEV_BUILD")]
    public void TIMESCALEHALF()
    {
        // These three edit the saved console time scale rather than Time.timeScale, so they take
        // effect when SetConsole closes the console; doubling is capped at 100, as with the
        // hotkey.
        m_gameTimeScale *= 0.5f;
    }

    [Conditional("TMC_DEV_BUILD")]
    public void TIMESCALENORMAL()
    {
        m_gameTimeScale = 1.0f;
    }

    [Conditional("TMC_DEV_BUILD")]
    public void TIMESCALEDOUBLE()
    {
        m_gameTimeScale = Mathf.Min(100.0f, m_gameTimeScale * 2.0f);
    }

    [Conditional("TMC_DEV_BUILD")]
    public void NOCLIP()
    {
        // Unlike the hotkey, toggles without checking IsSkyBastard.
        s_noClip = !s_noClip;
    }

    [Conditional("TMC_DEV_BUILD")]
    public void TOGGLEHANDS()
    {
        // Needs Start to have found the hands renderer.
        m_HandsRender.enabled = (!m_HandsRender.enabled);
    }

    [Conditional("TMC_DEV_BUILD")]
    public void TITLE()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        // Each scene command loads a named scene through LoadLevelWithPROgress; of these, only
        // INTRO passes false as the second argument.
        gm.LoadLevelWithPROgress("0-TitleScreen", true, false);
    }

    [Conditional("TMC_DEV_BUILD")]
    public void INTRO()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        gm.LoadLevelWithPROgress("1-IntroScene", false, false);
    }

    [Conditional("TMC_DEV_BUILD")]
    public void OVERWORLD()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        gm.LoadLevelWithPROgress("2-OverWorld", true, false);
    }

    [Conditional("TMC_DEV_BUILD")]
    public void E4DEMO()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        gm.LoadLevelWithPROgress("3-DemoScene", true, false);
    }

    [Conditional("TMC_DEV_BUILD")]
    public void THEVOID()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        gm.LoadLevelWithPROgress("4-TheVoid", true, false);
    }

    [Conditional("TMC_DEV_BUILD")]
    public void REDUX()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        gm.LoadLevelWithPROgress("5-MenuScreenRedux", true, false);
    }

    [Conditional("TMC_DEV_BUILD")]
    public void MAXLIFE()
    {
        // During placement it frees life on the level layout. Otherwise it restores the demo hero,
        // or the player when there is no final shipping game, to full health; for the player it
        // also re-runs CheckLife.
        TMCFinalShippingGame currentGame = GlobalManagers.GetInstance().GetFinalShippingGame();

        // Max life
        if (currentGame)
        {
            if (currentGame.IsPlacementInProgress())
            {
                currentGame.m_LevelLayoutControl.LifeFree(88888888);
            }
            else
            {
                currentGame.m_demoHero.SetCurrentHealth(currentGame.m_demoHero.GetMaxHealth());
            }
        }
        else
        {
            WorldManager.s_PlayerBody.SetCurrentHealth(WorldManager.s_PlayerBody.GetMaxHealth());
            WorldManager.s_PlayerObjectScript.CheckLife();
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    public void ADDTOMAXLIFE()
    {
        // Raises the player's max health by 10, re-runs CheckLife, then reports the new maximum as
        // the integer stat "LIFE" through m_steamManager.
        WorldManager.s_PlayerBody.IncreaseMaxHealth(10);
        WorldManager.s_PlayerObjectScript.CheckLife();

        GlobalManagers.GetInstance().m_steamManager.SetIntStat("LIFE", WorldManager.s_PlayerBody.GetMaxHealth());
    }

    [Conditional("TMC_DEV_BUILD")]
    public void SUICIDE()
    {
        TMCFinalShippingGame currentGame = GlobalManagers.GetInstance().GetFinalShippingGame();

        if (currentGame)
        {
            if (currentGame.IsPlacementInProgress())
            {
                currentGame.m_LevelLayoutControl.SetAvailableLife(0);
            }
            else
            {
                currentGame.m_demoHero.Suicide();
            }
        }
        else
        {
            // Player god mode is off only for the Suicide call and then set back to its previous
            // value.
            bool bOldState = s_GodPlayerMode;
            s_GodPlayerMode = false;
            WorldManager.s_PlayerBody.Suicide();
            s_GodPlayerMode = bOldState;
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    public void SLAP()
    {
        TMCFinalShippingGame currentGame = GlobalManagers.GetInstance().GetFinalShippingGame();

        // During placement it calls LifeMalloc(100) on the layout instead of damaging a body.
        if (currentGame && currentGame.IsPlacementInProgress())
        {
            currentGame.m_LevelLayoutControl.LifeMalloc(100);
        }
        else
        {
            // Uses the debug target first, else the player's frob target when that is a body, and
            // returns if there is neither.
            BodyComponent bcTarget = m_BodyComponentTargetedForDebugging;

            if (null == bcTarget)
            {
                FrobbableInterface FIPlayerTarget = WorldManager.s_PlayerBrain.GetFrobTarget();
                bcTarget = (FIPlayerTarget as BodyComponent);
            }

            if (null == bcTarget)
            {
                return; // Ain't got noBODY to debug
            }

            // Both god flags are cleared only around the damage call and restored afterwards, so
            // neither is set while the damage is applied.
            bool bOldPlayerState = s_GodPlayerMode;
            s_GodPlayerMode = false;

            bool bOldCreatureState = s_GodCreaturesMode;
            s_GodCreaturesMode = false;

            // Damage leaves the target at 1 health where it can: a target with 50 health takes 49,
            // and one with 1 still takes the minimum of 1. The push follows the camera's forward
            // direction, scaled by 25.
            int slapDamage = Mathf.Max(1, bcTarget.GetCurrentHealth() - 1);
            bcTarget.TakeDamage(slapDamage, null, DamageType.Melee, kUnacceptableFramerate * WorldManager.s_worldCamera.transform.forward, 0.5f);

            s_GodPlayerMode = bOldPlayerState;
            s_GodCreaturesMode = bOldCreatureState;
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    public void FART()
    {
        // Saves and restores the god flags as SLAP does, around damage to every body within a
        // radius of the player body, and then shows a dialogue line.
        bool bOldState = s_GodPlayerMode;
        s_GodPlayerMode = false;
        bool bOldCreatureState = s_GodCreaturesMode;
        s_GodCreaturesMode = false;

        GlobalManagers.GetInstance().m_WorldManager.DamageAllBodiesWithinRadius(WorldManager.s_PlayerBody, kUnacceptableFramerate, 10, DamageType.Melee, 12.0f, 0.5f);

        s_GodPlayerMode = bOldState;
        s_GodCreaturesMode = bOldCreatureState;

        GlobalManagers.GetInstance().m_screenManager.DisplayStoryDialogue("Nice one, Boss.", 1.0f);
    }

    [Conditional("TMC_DEV_BUILD")]
    public void FULLINVENTORY()
    {
        BehaviorInventoryPlayer savScript = WorldManager.s_playerInventory;

        // Each of the four loops skips empty slots, then both adds the item and marks it
        // scavenged.
        foreach (GroupID GIDtoAdd in m_knownGroupIDs)
        {
            if (null == GIDtoAdd)
            {
                continue;
            }
            else
            {
                savScript.AddGroupIDToInventory(GIDtoAdd);
                savScript.EnsureScavengedID(GIDtoAdd);
            }
        }

        foreach (MovementData MovementDataToAdd in m_knownMovements)
        {
            if (null == MovementDataToAdd)
            {
                continue;
            }
            else
            {
                savScript.AddMovementToInventory(MovementDataToAdd);
                savScript.EnsureScavengedMovement(MovementDataToAdd);
            }
        }

        foreach (ActionData actionDataToAdd in m_knownActions)
        {
            if (null == actionDataToAdd)
            {
                continue;
            }
            else
            {
                savScript.AddActionToInventory(actionDataToAdd);
                savScript.EnsureScavengedAction(actionDataToAdd);
            }
        }

        foreach (SpecialData specialDataToAdd in m_knownSpecials)
        {
            if (null == specialDataToAdd)
            {
                continue;
            }
            else
            {
                savScript.AddSpecialToInventory(specialDataToAdd);
                savScript.EnsureScavengedSpecial(specialDataToAdd);
            }
        }

        // Also switches on every ability flag, including m_playerCanAccessCL, which has no toggle
        // in PresentButtonOptions.
        savScript.m_playerInventoryEnabled = true;
        savScript.m_playerCanAccessCL = true;
        savScript.m_playerCanInspect = true;
        savScript.m_playerHasWaypointTool = true;
        savScript.m_playerCanSpray = true;
        savScript.m_playerCanSeeGhosts = true;
    }

    [Conditional("TMC_DEV_BUILD")]
    public void RESETINVENTORY()
    {
        WorldManager.s_playerInventory.ResetInventory();
    }

    [Conditional("TMC_DEV_BUILD")]
    public void ADDSTATUPGRADE()
    {
        WorldManager.s_playerInventory.AddCreatureStatToInventory();
    }

    [Conditional("TMC_DEV_BUILD")]
    public void DESTROYOFFSCREENAI()
    {
        GlobalManagers.GetInstance().m_NPCManager.DestroyOffscreenAI();
    }

    [Conditional("TMC_DEV_BUILD")]
    public void DESTROYNONSELECTEDAI()
    {
        // Does nothing unless a body is selected.
        if (null == m_BodyComponentTargetedForDebugging)
        {
            return;
        }

        GlobalManagers.GetInstance().m_NPCManager.DestroyNonSelectedAI(m_BodyComponentTargetedForDebugging);
    }

    [Conditional("TMC_DEV_BUILD")]
    public void DESTROYSELECTEDBODY()
    {
        if (null == m_BodyComponentTargetedForDebugging)
        {
            return;
        }

        // Never destroys the player body. The object is pruned from the save manager before
        // Destroy, and the reference is then cleared so the overlay stops reading it.
        if (WorldManager.s_PlayerBody != m_BodyComponentTargetedForDebugging)
        {
            GlobalManagers.GetInstance().m_SaveLoadManager.PruneGameObject(m_BodyComponentTargetedForDebugging.gameObject);
            GameObject.Destroy(m_BodyComponentTargetedForDebugging.gameObject);
            m_BodyComponentTargetedForDebugging = null;
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    public void NINJAMODE()
    {
        // Enabling broadcasts a player-teleported stimulus at the player's collider centre to all
        // NPCs; disabling sends nothing.
        s_playerIsANinja = !s_playerIsANinja;

        // setting is enabled, so send out a ninja dart to all of the NPCs
        if (s_playerIsANinja == true)
        {
            GlobalManagers.GetInstance().m_NPCManager.BroadcastBrainStimToAllNPCs(null, new BrainStimPlayerTeleported(WorldManager.s_PlayerBody.GetColliderCenter()), Vector3.zero);
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    public void ACTIVATEALLWELLS()
    {
        GlobalManagers.GetInstance().m_LifePoolManager.ActivateAllWells();
    }

    [Conditional("TMC_DEV_BUILD")]
    public void UNLOCKALLTUTORIALS()
    {
        GlobalManagers.GetInstance().m_TutorialManager.UnlockAllTutorials();
    }

    [Conditional("TMC_DEV_BUILD")]
    public void UNLOCKALLNARRATIVES()
    {
        GlobalManagers.GetInstance().m_narrativeThreadManager.UnlockAllNarratives();
    }

    [Conditional("TMC_DEV_BUILD")]
    public void RESETNARRATIVESANDTUTORIALS()
    {
        var gm = GlobalManagers.GetInstance();
        gm.m_narrativeThreadManager.ResetAllNarratives();
        gm.m_TutorialManager.ResetAllTutorials();
    }

    [Conditional("TMC_DEV_BUILD")]
    public void TESTSAVE()
    {
        // only used inside the caverns overworld area
        if (null == GlobalManagers.GetInstance().GetFinalShippingGame())
        {
            // Runs only when GetFinalShippingGame returns null; TESTLOAD below has the same guard.
            GlobalManagers.GetInstance().m_SaveLoadManager.InitiateSave(true, false);
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    public void TESTLOAD()
    {
        // only used inside the caverns overworld area
        if (null == GlobalManagers.GetInstance().GetFinalShippingGame())
        {
            GlobalManagers.GetInstance().m_SaveLoadManager.InitiateLoad(true);
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    public void DELETESAVEFOLDER()
    {
        // Deletes the ES2 default folder, then resets narratives and tutorials. DELETESAVEPROGRESS
        // resets them the same way after removing only the current progress and scene files.
        ES2.DeleteDefaultFolder();
        var gm = GlobalManagers.GetInstance();
        gm.m_narrativeThreadManager.ResetAllNarratives();
        gm.m_TutorialManager.ResetAllTutorials();
    }

    [Conditional("TMC_DEV_BUILD")]
    public void DELETESAVEPROGRESS()
    {
        SaveLoadManager.RemoveCurrentProgressAndSceneFiles();
        var gm = GlobalManagers.GetInstance();
        gm.m_narrativeThreadManager.ResetAllNarratives();
        gm.m_TutorialManager.ResetAllTutorials();
    }

		[Conditional("TMC_DEV_BUILD")]
		public void CLEARSTATSANDACHIEVEMENTS()
		{
				GlobalManagers.GetInstance().m_steamManager.ClearStatsAndAchievements();
		} 

    [Conditional("TMC_DEV_BUILD")]
    public void TAKESCREENSHOT()
    {
        // Only sets the request; OnGUI performs the capture once the console is closed.
        m_screenshotRequested = true;
    }

    [Conditional("TMC_DEV_BUILD")]
    public void DECREASESCREENSHOTSCALE()
    {
        // Never goes below 0.
        m_ScreenshotScale = Mathf.Max(m_ScreenshotScale - 1, 0);
    }

    [Conditional("TMC_DEV_BUILD")]
    public void INCREASESCREENSHOTSCALE()
    {
        m_ScreenshotScale = m_ScreenshotScale + 1;
    }

    [Conditional("TMC_DEV_BUILD")]
    public void BEGINSTEPMODE()
    {
        // Each call also clears the movement flag and sets s_stepRequested, so calling it again
        // while step mode is on asks for another step.
        if (s_wantsStepMode == false)
        {
            s_wantsStepMode = true;
        }
        s_playerIsMovingAroundDuringStepMode = false;
        s_stepRequested = true;
    }

    [Conditional("TMC_DEV_BUILD")]
    public void ENDSTEPMODE()
    {
        // Clears the flags only if step mode was wanted; s_stepRequested is left unchanged.
        if (s_wantsStepMode == true)
        {
            s_wantsStepMode = false;
            s_playerIsMovingAroundDuringStepMode = false;
        }
    }

    [Conditional("TMC_DEV_BUILD")]
    public void KILLVO()
    {
        GlobalManagers.GetInstance().m_VOManager.ClearCurrentlyPlayingVO();
    }

    [Conditional("TMC_DEV_BUILD")]
    public void TOGGLESAVELOADIDS()
    {
        SaveLoadManager.s_showSaveLoadIDs = !SaveLoadManager.s_showSaveLoadIDs;
    }

    [Conditional("TMC_DEV_BUILD")]
    public void QUIT()
    {
        // QUIT and EXIT both call ExitApplication, so either word closes the application from the
        // console.
        UtilityMethods.ExitApplication();
    }

    [Conditional("TMC_DEV_BUILD")]
    public void EXIT()
    {
        UtilityMethods.ExitApplication();
    }
}
