using System;
using UnityEngine;

/// <summary>
/// this class catches unity messages and updates the Global Managers and the world
/// </summary>
public class GlobalInfoComponent : MonoBehaviour
{

	/// <summary>
	/// Lower bound, in seconds, for timeslices: 1/100 = 0.01 s. A smoothed delta below this is
	/// replaced by the raw delta, and the physics target never drops below it.
	/// </summary>
	public const float kMinTimeslice = 1.0f / 100.0f;

    [Tooltip("This is where the one Player Hero ID is defined")]
    public GroupID m_playerID;
    public TMCConfigAudio m_audioConfigPrefab;
    public TMCConfigAbilities m_abilitiesConfigPrefab;
    public TMCConfigWorld m_worldConfigPrefab;
    [SerializeField]
    private I2.Loc.LanguageSource m_localizationPrefab;
    [SerializeField]
    private GlobalManagers m_globalManagers = new GlobalManagers();

    // NotSerialized Debug Vars

    [NonSerialized]
    private bool   m_isAppPaused = false;
    [NonSerialized]
    private bool   m_isAppFocused = true;

    // This is the phyics timeslice we run at, adjusting down as low as needed to be as high
    // as possible and as low as possible.
    [NonSerialized]
    private float  m_adjustedPhysicsTimeslice = kMinTimeslice;

	// Timeslice Accumulator (web will sometimes send an upate without an fixed update in between)
	[NonSerialized]
	private float  m_accumulatedRealTimeSlice = 0;
	[NonSerialized]
	private float  m_accumulatedScaledTimeSlice = 0;

	// The problem that the accumulator code resolves.
	[NonSerialized]
	bool m_wasAppExecutionPausedLastFrame = false;


    /// <summary>
    /// This is how the game will get its initial information. At this point in the game's loading process, 
    /// only the GlobalInfoComponent's Awake() will have been called, so do not expect any other GlobalInfoComponents to have 
    /// completed their Start() methods, nor can any Awake() method call for any of the GlobalManagers be expected to have been called.
    /// </summary>
    void Awake()
    {
        UtilityMethods.Log("=== LOADED " + Application.loadedLevelName + " ===", gameObject);
        UtilityMethods.Log(UtilityMethods.GetSystemInfo(), gameObject);

        // Set before any manager wakes, so code that runs during the awake calls can compare
        // against the player ID.
        GroupID.ThePlayerID = m_playerID;

        Instantiate(m_localizationPrefab);

        // Must run before ResetGlobalManagers, because managers woken there may call
        // GlobalManagers.GetInstance().
        GlobalManagers.SetGlobalManagerInstance(m_globalManagers, this);

        m_globalManagers.ResetGlobalManagers();
        m_globalManagers.RegisterFinalShippingGame(FindObjectOfType<TMCFinalShippingGame>());

		// Clear leftover time in both accumulators so the first FixedUpdateGlobalManagers call
		// does not receive time from before this component woke.
		m_accumulatedRealTimeSlice = 0;
		m_accumulatedScaledTimeSlice = 0;

    }

    /// <summary>
    /// starts all the managers. This is called after all the GlobalManagers' Awake() calls have been completed
    /// </summary>
    void Start ()
    {
        m_globalManagers.StartGlobalManagers();
        UtilityMethods.Log("=== GLOBAL MANAGERS STARTED ===", gameObject);
        UtilityMethods.Log(UtilityMethods.GetSaveFileInfo(), gameObject);
        // Collects garbage once after startup allocation, so that work is not left to fall in the
        // middle of gameplay.
        GC.Collect();
    }

    /// <summary>
    /// This is called by the Unity Engine when the game shuts down. It resets the singleton instance, allowing the game code to identify
    /// whether the instance is active or not.
    /// </summary>
    void OnApplicationQuit()
    {
        GlobalManagers.OnApplicationQuit();
    }

    /// <summary>
    /// This is called by the Unity Engine when a scene is changing, allowing this Global Manager to detect each time a new scene has been loaded.
    /// </summary>
    /// <param name="level">the index of the new level that has been loaded.</param>
    void OnLevelWasLoaded(int level)
    {
    }

    /// <summary>
    /// Respond to Unity's Loss and Gain of Focus
    /// </summary>
    void OnApplicationFocus(bool focusStatus)
    {
        m_isAppFocused = focusStatus;
    }

    /// <summary>
    /// Respond to Unity's pause commands.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        m_isAppPaused = pauseStatus;
    }

    /// <summary>
    /// In step mode each frame lasts a fixed 1/30 s. The world stays stopped by a time stopper held
    /// for the player body, and one frame of scaled time is let through per step request. When
    /// updateIntercepted comes back true, the caller must skip the normal update for that frame.
    /// </summary>
    private void UpdateStepMode(bool isWorldpaused, float unscaledTime, ref float scaledTime, ref bool updateIntercepted)
    {

        if (DebugConsoleScript.s_wantsStepMode)
        {
            unscaledTime = 1.0f / 30.0f;
            DebugConsoleScript.s_isInStepMode = true;

            if (DebugConsoleScript.s_stepRequested)
            {
                GlobalManagers.GetInstance().RemoveTimeStopper(WorldManager.s_PlayerBody);
                DebugConsoleScript.s_stepRequested = false;
                // Only a stepped frame gets nonzero scaled time. It equals the fixed 1/30 s and is
                // written back to the caller's simTime.
                scaledTime = unscaledTime;
            }
            else
            {
                if (DebugConsoleScript.s_playerIsMovingAroundDuringStepMode)
                {
                    m_globalManagers.UpdateGlobalManagersForOnlyThePlayer(isWorldpaused, unscaledTime);
                }
                else
                {
                    TMCInputManager.UpdateInputManager(unscaledTime);
                    TMCInputManager.FixedUpdateInputManager(unscaledTime);
                }
                GlobalManagers.GetInstance().AddTimeStopper(WorldManager.s_PlayerBody);
                // The input or player-only update above has already run, so the caller has to
                // return and not run the full manager update as well.
                updateIntercepted = true;

                return;
            }

        }
        else
        {
            // Leaving step mode drops the player-body time stopper only if step mode was active,
            // so a stopper added by another system is not removed.
            if (DebugConsoleScript.s_isInStepMode)
            {
                DebugConsoleScript.s_isInStepMode = false;
                GlobalManagers.GetInstance().RemoveTimeStopper(WorldManager.s_PlayerBody);
            }
        }
        updateIntercepted = false;
    }

    /// <summary>
    /// The primary update method. All managers must be updated in a way that adheres to the 
    /// delta values used in here.
    /// </summary>
    void Update()
    {
        // Runs before the pause checks, so Steam is serviced even on frames where the rest of the
        // loop returns early.
        m_globalManagers.m_steamManager.UpdateSteamManager();
        bool appExecutionPaused = m_isAppPaused || Application.isLoadingLevel || DebugConsoleScript.s_ConsoleOn;
        float loadingPercentage;
        if (m_globalManagers.m_SaveLoadManager != null && 
            !m_globalManagers.m_SaveLoadManager.IsSaveLoadInProgress(out loadingPercentage))
        {
			// Focus loss and the Steam overlay pause the game only when no save or load is
			// running. A load in progress keeps going in the background.
			appExecutionPaused = appExecutionPaused || !m_isAppFocused || TMCSteamManager.s_isOverlayActive;
        }

		// The web build will occasionally (along with the desktop) give us an update frame 
		// after the app focus change notification. so we need a bit of extra "pauseness"
		bool tempPaused = m_wasAppExecutionPausedLastFrame || appExecutionPaused;
		// The pause state is held for one extra frame. A single unpaused frame right after a pause
		// therefore still counts as paused.
		m_wasAppExecutionPausedLastFrame = appExecutionPaused;

        if (GlobalManagers.s_isAppExecutionPaused != tempPaused)
        {
			// Going into app pause also pauses the world simulation, so listeners get the
			// sim-pause event before the app-pause event.
			if (tempPaused && !WorldManager.s_isWorldSimulationPaused)
            {
                WorldManager.s_isWorldSimulationPaused = true;
                m_globalManagers.m_eventsManager.TriggerSimPauseNotification(true);
            }
			GlobalManagers.s_isAppExecutionPaused = tempPaused;
            m_globalManagers.OnAppPaused(tempPaused);
            // Collects garbage on every pause transition, while the frame cost is hidden.
            GC.Collect();
        }

        if (tempPaused)
        {
            GlobalManagers.s_appDeltaScaledTime = 0.0f;
            GlobalManagers.s_appDeltaRealTime = 0.0f;
            // While paused the deltas are zeroed and no manager updates run. LateUpdate still
            // reads these zeroed values.
            return;
        }

        bool isLoading = !SaveLoadManager.s_hasTriggeredLoadCompletionEvent;
        bool timePausedByUI;
        // isTimePausedByUI is also true while a load is in progress. In that case the sim time
        // stays zero, but real time still moves forward.
        bool isTimePausedByUI = UtilityMethods.IsTimePausedByUI(out timePausedByUI) || isLoading;
        bool worldIsPaused = isTimePausedByUI || timePausedByUI;
        
        if (worldIsPaused != WorldManager.s_isWorldSimulationPaused)
        {
            WorldManager.s_isWorldSimulationPaused = worldIsPaused;
            m_globalManagers.m_eventsManager.TriggerSimPauseNotification(worldIsPaused);
        }

        // Assume timescale is not zero, so we've paused the simulation while the app is running.
        float realTime = 0f;
        float simTime = 0f;
        float smoothDeltaTime = 0f;

        // have to do this capture here, the create the state for the rest of the execution.
        float timescale = Time.timeScale;
        float frameDeltaTime = Time.deltaTime;

        // This is to allow the main menu to animate while you are in the settings.
        if (!isTimePausedByUI)
        {
            simTime = Time.deltaTime;
            smoothDeltaTime = Time.smoothDeltaTime;

            // Despite their name, unity's smooth delta time is quite spiky, 
            // This prevents it from acting insanely when alt-tabbing etc. - using the raw delta time here instead
            if (smoothDeltaTime < kMinTimeslice)
            {
                // Example: when smoothDeltaTime falls to 0.002, below 0.01, this frame's raw delta
                // is used.
                smoothDeltaTime = frameDeltaTime;
            }
        }

		// We only want to recalibrate the realtime when it is needed (something bad is going on,
		// such as framerate drop for no apparant reason, or garbage collect...)
		if (timescale > 0.99F)
        {
			// At normal timescale, deltaTime already equals real time. Below 0.99 the scaled delta
			// would shrink, so the unscaled one is read instead.
			realTime = frameDeltaTime;
		}
		else
		{
			realTime = Time.unscaledDeltaTime;
		}
        
        
        GlobalManagers.s_appDeltaScaledTime = simTime;
        GlobalManagers.s_appDeltaRealTime = realTime;

        if (DebugConsoleScript.IsInDEVMode())
        {
            bool updateIntercepted = false;

            // Passes realTime, not simTime, as the step duration, and may overwrite simTime with
            // the stepped value.
            UpdateStepMode(worldIsPaused, realTime, ref simTime, ref updateIntercepted);

            if(updateIntercepted)
            {
                return;
            }
        }

        // The goal is to reduce fixed update calls when 
        // we have a lot of time to execute.
        float targetTimeslice = Mathf.Max(kMinTimeslice, 0.5f * realTime);
        
        // a very slow adjustment towards the target time slice
        m_adjustedPhysicsTimeslice = Mathf.Lerp(m_adjustedPhysicsTimeslice, targetTimeslice, 0.25F);

		// Physics runs at most once per frame, and only after the accumulated time passes the
		// adjusted slice. It then uses all the accumulated time at once. Example: at 60 fps the
		// target is max(0.01, 0.5*0.0167) = 0.01, so physics runs about every frame.
		if (m_accumulatedRealTimeSlice > m_adjustedPhysicsTimeslice)
		{
			// good chance we are a web build, and needed to accumulate an integrated timeslice.
			// we never call fixed update before and after a normal update...

			m_globalManagers.FixedUpdateGlobalManagers(m_accumulatedScaledTimeSlice, m_accumulatedRealTimeSlice, worldIsPaused);
			m_accumulatedRealTimeSlice = 0;
			m_accumulatedScaledTimeSlice = 0;
		}

		m_accumulatedRealTimeSlice += realTime;
		// Scaled time accumulates the smoothed delta, not the raw simTime. Physics and Update can
		// therefore see different scaled totals.
		m_accumulatedScaledTimeSlice += (isTimePausedByUI) ? 0 : smoothDeltaTime;

		m_globalManagers.UpdateGlobalManagers(simTime, realTime, worldIsPaused);
        
    }

    /// <summary>
    /// This is the late update method. It may not be necessary, but it does offer a late update capabliity
    /// to specific managers in the game. This is where the Render Optimization Manager is notified that rendering
    /// has finished for this frame.
    /// </summary>
    void LateUpdate()
    {
        // Uses the values stored in Update. On paused frames both deltas are zero.
        m_globalManagers.LateUpdateGlobalManagers(GlobalManagers.s_appDeltaScaledTime, GlobalManagers.s_appDeltaRealTime, WorldManager.s_isWorldSimulationPaused);
    }

    /// <summary>
    /// IMGUI (Immediate Mode GUI) setup and runtime method from Unity
    /// </summary>
    void OnGUI()
    {
        if (Application.isLoadingLevel)
        {
            return;
        }

        // Runs before the check on s_hideUI, so save and load info shows even when the UI is
        // hidden.
        m_globalManagers.m_SaveLoadManager.DisplaySaveLoadInfo();

        if ( !TMCScreenManager.s_hideUI )
        {
            m_globalManagers.m_screenManager.OnGUIScreenManager();
        }

    }
	
	
	/// <summary>
	/// Convert the globalInfo component's state into an easily parsed string.
	/// </summary>
	public string GetGlobalDebugInfo()
	{
		// One line of text per group, joined with " | ". GlobalManagers.DoDebugInfo adds this text
		// first.
		string globalInfo = string.Empty;
		
		// output the time information
		globalInfo += "Timescale: " + Time.timeScale.ToString();
		globalInfo += " | DeltaScaledTime: " + GlobalManagers.s_appDeltaScaledTime.ToString("0.00000");
		globalInfo += " | DeltaRealTime: " + GlobalManagers.s_appDeltaRealTime.ToString("0.00000") + "\n";
		globalInfo += "AdjustedPhysicsTimeslice: " + m_adjustedPhysicsTimeslice.ToString() + "\n";
		globalInfo += "AppRealTimeSinceStartup: " + GlobalManagers.s_appRealTimeSinceStartup.ToString("0.00");
        globalInfo += " | RealtimeSinceStartup: " + Time.realtimeSinceStartup.ToString("0.00") + "\n";
        globalInfo += "IsAppPaused: " + m_isAppPaused.ToString();
        globalInfo += " | IsAppFocused: " + m_isAppFocused.ToString();
        globalInfo += " | IsSteamOverlayActive: " + TMCSteamManager.s_isOverlayActive.ToString();
		globalInfo += " | IsLoadingLevel: " + Application.isLoadingLevel.ToString();
		globalInfo += " | IsDebugConsoleOn: " + DebugConsoleScript.s_ConsoleOn.ToString() + "\n";
		
		return globalInfo;
	}
}
