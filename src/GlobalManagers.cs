using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serialized on the component, so the inspector can set the managers created with new here. Fields
/// marked NonSerialized are built in AwakenGlobalManagers.
/// </summary>
[Serializable]
public class GlobalManagers : IDebuggable
{
    public static float                     s_appDeltaScaledTime;
    public static float                     s_appDeltaRealTime;
    public static float                     s_appRealTimeSinceStartup = 0.0f;
    public static float                     s_appSimTimeSinceStartup = 0.0f;
    /// <summary>
    /// Set only by GlobalInfoComponent.Update. It already includes the extra frame of pause.
    /// </summary>
    public static bool s_isAppExecutionPaused = false;
    // Singleton copy for backward compatibility
    private static GlobalManagers           m_rSingletonInstance = null;

    // Options support
    public TMCOptions                       m_options = new TMCOptions();
    // Handles all the tutorial tooltips.
    public TutorialManager                  m_TutorialManager = new TutorialManager();

    public TMCNarrativeThreadManager        m_narrativeThreadManager = new TMCNarrativeThreadManager();

    // The Save and load manager contains everything in regards to saving the game, and keeping
    // track of game state.
    public SaveLoadManager                  m_SaveLoadManager = new SaveLoadManager();

    // The World Manager is for background stuff that the player cannot see
    public WorldManager                     m_WorldManager = new WorldManager();

    // Alarms and Life Pool Management
    public LifePoolManager                  m_LifePoolManager = new LifePoolManager();

    // Manages Game Screen, System messages and input responses
    public TMCScreenManager                 m_screenManager = new TMCScreenManager();
    
    // Manages NPC information
    public NPCManager                       m_NPCManager = new NPCManager();

    // This is the map manager
    [NonSerialized]
    public MapManager                       m_MapManager = null;

    // This is the VO manager
    [NonSerialized]
    public TMCVOManager                     m_VOManager = null;

    // This is the Steam Manager for Achievements.
    [NonSerialized]
    public TMCSteamManager                  m_steamManager = null;
    
    // Override any rendering settings so we can get prober visual optimization performance.
    public RenderOptimizationManager        m_RenderingOptimizationManager = new RenderOptimizationManager();

    // Handles and manages FX between any number of components.
    public FXManager                        m_FXManager = new FXManager();

    // Manages desk computers in the game, handles spawning and behavior
    public MindSpaceUIManager               m_MindSpaceUIManager = new MindSpaceUIManager();

    // This manages all the patrolling.
    [NonSerialized]
    public PatrolRouteManager				m_PatrolRouteManager = null;
    [NonSerialized]
    public GlobalInfoComponent              m_globalInfoComponent;

    [NonSerialized]
    public TMCGenericEventsManager          m_eventsManager = new TMCGenericEventsManager();
    
	private ulong							m_frameCounter = 0;

    /// <summary>
    /// These hold object references. Time is stopped while any stopper is present. Adding the same
    /// reference twice is ignored.
    /// </summary>
    private List<System.Object>				m_timeStoppers = new List<System.Object>();
    private List<System.Object>				m_simPausers = new List<System.Object>();
    /// <summary>
    /// A shared enumerator that DoDebugInfo uses for both lists. It must not be used in a nested
    /// way.
    /// </summary>
    private List<System.Object>.Enumerator  m_objectListIterator;

    private TMCFinalShippingGame			m_finalShippingGame = null;

    private bool                            m_updateTheSimulation = false;
    private string                          m_lastKnownlanguageID = string.Empty;
    private SupportedLanguage               m_lastKnownlanguageEnum;

    private static bool                     s_framerateWasBad = false;

	// Sets the managers singleton style reference and stores the last instance of the 
	// global info component for notifying the app when a new level is loading.
	public static void SetGlobalManagerInstance(GlobalManagers instance, GlobalInfoComponent owningGlobalInfoComponent)
	{
		m_rSingletonInstance = instance;
		// Stored on the instance, so DoDebugInfo can reach the component's timing text.
		m_rSingletonInstance.m_globalInfoComponent = owningGlobalInfoComponent;
	}

    public AsyncOperation LoadLevelAsynchWithPROgress(string loadedLevelName, bool loadSceneUponStart)
    {
        bool mindSpaceActive;
        if (MindSpaceUIManager.IsInsideMindSpace(out mindSpaceActive))
        {
            MindSpaceUIManager.ExitMindSpace();
        }

        m_VOManager.ClearAllVO();

        // Always restores progress, unlike the synchronous loader, which takes a flag for this.
        SaveLoadManager.RestorePROgressUponStart(true, loadSceneUponStart);
        GC.Collect();
        AsyncOperation Result = Application.LoadLevelAsync(loadedLevelName);

        return Result;
    }

    // This is how you switch levels. You feed it a name, that name must match a scene in the build
    public void LoadLevelWithPROgress(string loadedLevelName, bool loadPROgressUponStart = true, bool loadSceneUponStart = false)
    {
        bool mindSpaceActive;

        if (MindSpaceUIManager.IsInsideMindSpace(out mindSpaceActive))
        {
            MindSpaceUIManager.ExitMindSpace();
        }

        // Voice-over is cleared before the scene change, so no lines keep playing into the next
        // level.
        m_VOManager.ClearAllVO();

        SaveLoadManager.RestorePROgressUponStart(loadPROgressUponStart, loadSceneUponStart);
        GC.Collect();
        // Loads synchronously. The caller only returns after Unity has queued the scene.
        Application.LoadLevel(loadedLevelName);
    }

    /// <summary>
    /// This is called by the Unity Engine when the application is unloading due to normal shutdown. Not all OSes call this reliably
    /// so, to be certain cleanup happened, it checks for a null m_instance before using it as success case.
    /// </summary>
    public static void OnApplicationQuit()
    {
        if(null != m_rSingletonInstance)
        {
            // Run only while the instance still exists. After that the reference is cleared, so a
            // second call does nothing.
            m_rSingletonInstance.m_steamManager.ShutDownSteamManager();
        }
        m_rSingletonInstance = null;
    }

    // returns the singleton instance of the global managers
    public static GlobalManagers GetInstance()
    {
        return m_rSingletonInstance;
    }

    public static bool AreShuttingDown()
    {
        // Also true during a level load, so callers treat a scene change as shutdown.
        return null == m_rSingletonInstance || Application.isLoadingLevel;
    }

	public ulong GetFrameCount()
	{
		return m_frameCounter;
	}

    /// <summary>
    /// From Unity's Documentation: Suspends the game without fully stopping it. Many games use timeScale=0 instead of pausing.
    /// </summary>
    /// <param name="appExecutionPaused">the status of app pause.</param>
    public void OnAppPaused(bool appExecutionPaused)
    {
        // On resume, timeScale goes back to 1 only when no stopper is active. Inside mind space,
        // it also requires that mind space reports no UI pause.
        AudioListener.pause = appExecutionPaused;
        m_eventsManager.TriggerAppPauseNotification(appExecutionPaused);
        
        if(appExecutionPaused)
        {
            //set time to zero. This is inefficent, but ensures that all calls to gameObject.SetActive() inside of an OnPause() method will work correctly.
            Time.timeScale = 0;
        }
        else
        {
			// Only allow a resume if there are no time stoppers.
            bool isTimeStopped = m_timeStoppers.Count > 0;
            
			bool timePausedByUI;
            if (MindSpaceUIManager.IsInsideMindSpace(out timePausedByUI))
            {
                if (!isTimeStopped && !timePausedByUI)
                {
                    Time.timeScale = 1;
                }
            } 
            else if(!isTimeStopped)
            {
                Time.timeScale = 1;
            }
        }
    }

    /// <summary>
    /// Allows any object to say "I want PAUSE" by providing an object reference.
    /// </summary>
    /// <param name="timeStopper">Any object reference.</param>
    public void AddTimeStopper(System.Object timeStopper)
    {
        // Reference equality through List.Contains. A duplicate add does nothing, so one remove is
        // enough to release it.
        var stopperExist = m_timeStoppers.Contains(timeStopper);
        if(!stopperExist)
        {
            var hasTimeStoppers = m_timeStoppers.Count > 0;
            m_timeStoppers.Add(timeStopper);
            
            // Only the first stopper freezes time and pauses voice-over. Later stoppers just join
            // the list.
            if (!hasTimeStoppers)
            {
                Time.timeScale = 0.0f;

                // we want this to be overrideable when out of mindspace
                m_VOManager.OnAudioManagerPause(false);
            }
        }
    }
    /// <summary>
    /// Allows any object to say "I want PLAY" by providing an object reference.
    /// </summary>
    /// <param name="timeStopper">Any object reference.</param>
    public void RemoveTimeStopper(System.Object timeStopper)
    {
        var timeStopperRemoved = m_timeStoppers.Remove(timeStopper);
        // Time resumes only when the last stopper goes. Removing an object that was never added
        // changes nothing.
        if(timeStopperRemoved && (m_timeStoppers.Count == 0))
        {
            Time.timeScale = 1.0f;

            // we want this to be overrideable when out of mindspace
            m_VOManager.OnAudioManagerResume(false);
        }
    }

    /// <summary>
    /// This method gets if the time has been stopped or not.
    /// </summary>
    /// <returns>returns true if there are delegates on the time stop occurring.</returns>
    public bool IsTimeStopped()
    {
        // App pause counts as time being stopped even when the stopper list is empty.
        return s_isAppExecutionPaused || m_timeStoppers.Count > 0;
    }

    /// <summary>
    /// This method allows objects to pause the simulation.
    /// </summary>
    /// <param name="simPauser">Any object that wants to call pause.</param>
    public void AddSimPauser(System.Object simPauser)
    {
        if (!m_simPausers.Contains(simPauser))
        {
            m_simPausers.Add(simPauser);
        }
    }

    /// <summary>
    /// This method removes objects from the sim pauser list.
    /// </summary>
    /// <param name="simPauser">any object that is in the list</param>
    public void RemoveSimPauser(System.Object simPauser)
    {
        m_simPausers.Remove(simPauser);
    }

    /// <summary>
    /// This method gets if the simulation has been paused or not.
    /// </summary>
    /// <returns>returns true if there are delegates on the simulation pause occurring.</returns>
    public bool IsSimPaused()
    {
        // Only tracked here; nothing shown in these files reads it to change the update.
        return (m_simPausers.Count > 0);
    }

    /// <summary>
    /// Resets all the global mangers to the correct state. The mangers may not all be available so constant checking will be neccessary
    /// through each of their update functions for orientating them in the game as a whole.
	/// 
	///	PUBLIC API Called by the GlobalInfoComponent during Awake().
    /// </summary>
    public void ResetGlobalManagers()
    {
         // Stoppers left over from a previous scene are dropped, and time is set back to normal
         // before the managers wake.
         m_timeStoppers.Clear();         
         m_simPausers.Clear();
        Time.timeScale = 1.0f;

        // actually do the awake calls
        AwakenGlobalManagers();
    }

    /// <summary>
    /// Called by ResetGlobalManagers().
    /// </summary>
    private void AwakenGlobalManagers()
    {
        m_frameCounter = 0;
        s_appRealTimeSinceStartup = 0.0f;
        s_appSimTimeSinceStartup = 0.0f;
                
        // Setup the controlls.
        TMCInputManager.AwakenInputManager();

        // This runs first, and it may call the NPC and screen managers before their own awake
        // calls.
        m_MindSpaceUIManager.AwakenMindSpaceUIManager();    // THIS calls NPC Manager in it always, which triggers screen manager in some cases.

        // These first ones are the core of interfacing with the technology
        m_SaveLoadManager.AwakenSaveLoadManager();
        m_WorldManager.AwakenWorldManager();

        // NPCs instantiate themselves and hte the render optimizer
		m_NPCManager.AwakenNPCManager();

		// Map gets initialized here.
        m_MapManager = new MapManager();

        m_RenderingOptimizationManager.SetupRenderOptimizationManager();

        m_LifePoolManager.AwakenLifePools();
        
        // this will never be null, and it works this way because it references a level and asset bundle element.
        m_PatrolRouteManager = new PatrolRouteManager();

        // Created here, so level-load methods and AddTimeStopper call it only after
        // ResetGlobalManagers has run.
        m_VOManager= new TMCVOManager();

        m_TutorialManager.SetupTutorials();
        
        m_narrativeThreadManager.SetupNarrativeThreads();

        m_steamManager = TMCSteamManager.EnsureInstance();
        m_FXManager.AwakenFXManager();

        // Don't let any input through this frame.
        TMCInputManager.InhibitInput(duration:0.25F, allowLookAndMovement:false);
    }

    /// <summary>
    /// START functions should only be called after all globalmanagers have completed their Awake() calls.
	/// 
	///	PUBLIC API Called by the GlobalInfoComponent during Start().
    /// </summary>
    public void StartGlobalManagers()
    {
        // Set before the managers start, so their text is built in the detected language.
        SetLocalizedLanguage(UtilityMethods.DetectDefaultLanguage());

        m_MindSpaceUIManager.OnMindspaceStart();

        m_SaveLoadManager.OnSaveLoadManagerStart();

        m_VOManager.StartAudioManager();

        m_FXManager.StartFXManager();

        m_screenManager.StartScreenManager();

        m_LifePoolManager.StartLifePools();
    }

    public bool SetLocalizedLanguage(SupportedLanguage languageEnum)
    {
        // The enum is stored even for unsupported values, which return false.
        // GetCurrentLanguageEnum then returns that value anyway.
        m_lastKnownlanguageEnum = languageEnum;

        switch (languageEnum)
        {
            case SupportedLanguage.English:
                return SetLocalizedLanguageInternal("English");

            case SupportedLanguage.French:
                return SetLocalizedLanguageInternal("French");

            case SupportedLanguage.Italian:
                return SetLocalizedLanguageInternal("Italian");

            case SupportedLanguage.German:
                return SetLocalizedLanguageInternal("German");

            case SupportedLanguage.Spanish:
                return SetLocalizedLanguageInternal("Spanish");

            default:
                return false;
        }
    }

    public SupportedLanguage GetCurrentLanguageEnum()
    {
        return m_lastKnownlanguageEnum;
    }

    private bool SetLocalizedLanguageInternal(string languageID)
    {
        // Setting the same language again does nothing and returns false, so strings are not
        // rebuilt.
        if (m_lastKnownlanguageID == languageID)
        {
            return false;
        }

        m_lastKnownlanguageID = languageID;
        I2.Loc.LocalizationManager.CurrentLanguage = languageID;

        TMCStrings.DoStringTableLocalization();

		// Wait to do this until strings and screens are doing localization
		m_eventsManager.TriggerLocalizationChanged();

        return true;
    }

    /// <summary>
    /// This method tells you whether or not the app is ready.
    /// </summary>
    /// <returns>returns true if all main systems are loaded and ready, false otherwise.</returns>
    public bool IsFinishedLoading()
    {
		// True from the second update on. Frame 0 fires the FirstUpdate event, so this waits one
		// frame past it.
		return m_frameCounter > 1;
    }


    /// <summary>
    /// This method updates only the managers needed to let the player act.
    /// </summary>
    /// <param name="unscaledDeltaSeconds">This is the first integrative time. used by almost everything.</param>
    public void  UpdateGlobalManagersForOnlyThePlayer(bool isWorldPaused, float unscaledDeltaSeconds)
    {
        // make sure all updates happen in the input manager prior to expecting queries
        TMCInputManager.UpdateInputManager(unscaledDeltaSeconds);

        // Input, update, fixed and late update all run here with the same unscaled delta, because
        // time is stopped.
        TMCInputManager.FixedUpdateInputManager(unscaledDeltaSeconds);

        //update the save and load manager
        m_SaveLoadManager.UpdateSaveLoadManager(unscaledDeltaSeconds);

        // Only the returned bool is used; the out value is ignored.
        float timePassedInSecondsOHLord;	
        bool isSaveLoadInProgress = m_SaveLoadManager.IsSaveLoadInProgress(out timePassedInSecondsOHLord);

        if (!isSaveLoadInProgress)
        {
            if (!isWorldPaused)
            {
                // turn off all the lights that are far away from the player.
                // This MUST BE DONE even if the individual object is off. unity light rendering is too expensive for this.
                m_RenderingOptimizationManager.TurnOffFarLights(unscaledDeltaSeconds);

                // Manages the life pools in every level
                m_LifePoolManager.UpdateLifePoolManager(unscaledDeltaSeconds);
            }

            // update the player so you can move
            WorldManager.s_PlayerBody.UpdateBody(unscaledDeltaSeconds, unscaledDeltaSeconds, isWorldPaused);
            // The player body gets every phase from this one call, so it can move without the
            // world loop.
            WorldManager.s_PlayerBody.FixedUpdateBody(unscaledDeltaSeconds, unscaledDeltaSeconds, isWorldPaused);
            WorldManager.s_PlayerBody.LateUpdateBody(unscaledDeltaSeconds, unscaledDeltaSeconds, isWorldPaused);

            m_MindSpaceUIManager.UpdateMindSpaceManager(unscaledDeltaSeconds);

            m_VOManager.UpdateAudioVOManager(unscaledDeltaSeconds);

        }

        m_FXManager.UpdateFXManager(unscaledDeltaSeconds);
        
        //update the screen manager - screens need to still work even when paused.
        m_screenManager.UpdateScreenManager(unscaledDeltaSeconds);
    }

    public void RegisterFinalShippingGame(TMCFinalShippingGame finalShippingGame)
    {
        m_finalShippingGame = finalShippingGame;
    }

    public TMCFinalShippingGame GetFinalShippingGame()
    {
        return m_finalShippingGame;
    }

    public void UpdateGlobalManagers(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused)
    {
        if( m_frameCounter == 0 )
        {
            m_eventsManager.TriggerPostLoadEvent(TMCPostLoadEvent.FirstUpdate);
        }
        // Timers
        s_appRealTimeSinceStartup += unscaledDeltaSeconds;
        s_appSimTimeSinceStartup += scaledDeltaSeconds;
        
        // Exposes the accumulated real time to shaders as _RealTime. It keeps growing while the
        // world is paused.
        Shader.SetGlobalFloat("_RealTime", s_appRealTimeSinceStartup);

		if (SaveLoadManager.s_hasTriggeredLoadCompletionEvent)
		{
            TMCInputManager.UpdateInputManager(unscaledDeltaSeconds);

            float timePasedInSeconds;
			bool isSaveLoadInProgress = m_SaveLoadManager.IsSaveLoadInProgress(out timePasedInSeconds);
			
			// this gets used in an inner if, because the value gets stolen back into the 
			// world manager update later.
            m_updateTheSimulation = !isSaveLoadInProgress;
			if (!isSaveLoadInProgress)
			{
                if (m_updateTheSimulation && null != m_finalShippingGame)
                {
                    m_finalShippingGame.UpdateFinalShippingGame(scaledDeltaSeconds);
                }

				if( !isWorldPaused )
				{
					// Logical Update methods
					// NPC Manager may want to wait until world manager is updated.
					m_NPCManager.UpdateNPCManager(scaledDeltaSeconds);

					// Manages the life pools in every level
					m_LifePoolManager.UpdateLifePoolManager(scaledDeltaSeconds);

					// manages patrol states for hostile NPCs.
					m_PatrolRouteManager.UpdatePatrolRouteManager();

					// turn off all the lights that are far away from the player.
					// This MUST BE DONE even if the object is off. unity light rendering is too expensive for this.
					m_RenderingOptimizationManager.TurnOffFarLights(unscaledDeltaSeconds);

                    // Checked only while the world runs, so slow paused frames do not lower
                    // quality.
                    AdjustQualityBasedOnFramerate(unscaledDeltaSeconds);
				}

                m_narrativeThreadManager.UpdateNarrativeThreads(unscaledDeltaSeconds);
				m_WorldManager.UpdateWorldManager(scaledDeltaSeconds, unscaledDeltaSeconds, isWorldPaused);

                m_MindSpaceUIManager.UpdateMindSpaceManager(unscaledDeltaSeconds);

                m_VOManager.UpdateAudioVOManager(unscaledDeltaSeconds);

            }
        }

        //update the save and load manager
        m_SaveLoadManager.UpdateSaveLoadManager(unscaledDeltaSeconds);
        
        //update the screen manager - screens need to still work even when paused.
        m_screenManager.UpdateScreenManager(unscaledDeltaSeconds);

        // Update FX Manager
        m_FXManager.UpdateFXManager(unscaledDeltaSeconds);

        m_frameCounter++;
    }

	public void  FixedUpdateGlobalManagers(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused)
	{
        TMCInputManager.FixedUpdateInputManager(unscaledDeltaSeconds);

        // Input fixed update runs even before the simulation is enabled.
        if (m_updateTheSimulation)
        {
            m_WorldManager.FixedUpdateWorldManager(scaledDeltaSeconds, unscaledDeltaSeconds, isWorldPaused);
            
            if (!isWorldPaused)
            {
                CheckForAltEnter();
            }
        }
    }

    private void CheckForAltEnter()
    {
        // Tracks the fullscreen state every physics step and saves options only when the mode
        // flips.
        bool windowedMode = !Screen.fullScreen;

        if (m_options.m_windowedMode != windowedMode)
        {
            m_options.m_windowedMode = windowedMode;
            m_options.AdjustVideoSettingsUponAltEnter();
            m_SaveLoadManager.SaveOptions();
        }
    }

    public void LateUpdateGlobalManagers(float scaledDeltaSeconds, float unscaledDeltaSeconds, bool isWorldPaused)
    {
        if (m_updateTheSimulation)
        {
            m_WorldManager.LateUpdateWorldManager(scaledDeltaSeconds, unscaledDeltaSeconds, isWorldPaused);
        }

        m_RenderingOptimizationManager.LateUpdateRenderOptimizationManager(unscaledDeltaSeconds);
    }

    private void AdjustQualityBasedOnFramerate(float unscaledDeltaSeconds)
    {
        // These should be potentially addressed with some stealth GPU capability detection but given the amount of surface area in this app
        // its not a good decision for continued interactivity.
        bool framerateIsLow = unscaledDeltaSeconds > 0.33f;
        if (s_framerateWasBad != framerateIsLow)
        {
            s_framerateWasBad = framerateIsLow;
            
            if (framerateIsLow)
            {
                QualitySettings.blendWeights = BlendWeights.OneBone;
                QualitySettings.particleRaycastBudget = 1;
            }
            else
            {
                QualitySettings.blendWeights = BlendWeights.TwoBones;
                QualitySettings.particleRaycastBudget = 128;   // What used to be the default in this title. 
            }
        }
    }
    
    public string DoDebugInfo()
    {
		string debugInfo = m_globalInfoComponent.GetGlobalDebugInfo();
		debugInfo += m_WorldManager.GetDebugInfoForWorldManager();
		debugInfo += m_NPCManager.GetDebugInfoForNPCManager();
		debugInfo += m_LifePoolManager.GetDebugInfoForLifePoolManager();
		debugInfo += m_SaveLoadManager.GetDebugInfoForSaveLoadManager();
        debugInfo += m_screenManager.GetDebugInfoForScreenManager();
        debugInfo += m_VOManager.GetDebugInfoForVOManager();

        // Uses Unity's object bool check, so a destroyed shipping-game object is skipped.
        if(m_finalShippingGame)
        {
            debugInfo += m_finalShippingGame.GetDebugInfoForShippingGame();
        }
        else if (DemoSceneControl.s_instance)
        {
            debugInfo += DemoSceneControl.s_instance.GetDemoSceneDebugInfo();
        }
        

        if(m_timeStoppers.Count > 0)
        {
            debugInfo += "\tTimeStoppers: ";
            m_objectListIterator = m_timeStoppers.GetEnumerator();
            while (m_objectListIterator.MoveNext())
            {
                debugInfo += m_objectListIterator.Current.GetType() + " ";
            }
            debugInfo += "\n";
        }

        if (m_simPausers.Count > 0)
        {
            debugInfo += "\tSimPausers: ";
            m_objectListIterator = m_simPausers.GetEnumerator();
            while (m_objectListIterator.MoveNext())
            {
                debugInfo += m_objectListIterator.Current.GetType() + " ";
            }
            debugInfo += "\n";
        }

		return debugInfo;
    }
}
