/*
 * Runs a scripted in-game presentation scene. It owns the scene's cameras, UI, NPCs, countdown
 * timers and audio hooks, and hands the moment-to-moment flow to a DemoSceneFSM. It creates that
 * FSM, starts it in Start and ticks it from Update once loading has completed. The FSM and other
 * scene scripts call back into the public methods here to query guard and baby state, steer who
 * fights whom, lock or unlock editing, and switch the screen between full view, a three-window
 * layout and a mocap view. Several static flags and the hero ID override are set for the scene and
 * reset in OnDisable, and KillFeed ends the scene by saving and then loading the next level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VR;
using UnityEngine.SceneManagement;

/// <summary>
/// A single scene controller, published through s_instance. It also receives body events for the
/// baby, which Start registers it for.
/// </summary>
public class DemoSceneControl : MonoBehaviour , TMCBodyEventListener{
    /// <summary>
    /// Assigned in Awake, so other scripts can reach the controller only after this object has
    /// awakened.
    /// </summary>
    public static DemoSceneControl s_instance;

    //====
    public Camera m_playerCamera;
    public Camera m_demoCamera;

    /// <summary>
    /// The player and demo textures come from RenderTexture.GetTemporary and are handed back with
    /// ReleaseTemporary. The mocap texture below is built with new and is freed with Release
    /// instead.
    /// </summary>
    RenderTexture m_playerCamTexture;
    RenderTexture m_demoCamTexture;
    RenderTexture m_mocapCamTexture;
    public Camera m_preMocapCam;
    public Camera m_postMocapCam;

    /// <summary>
    /// Its Animator receives the EnterWindow, ExitWindow and EnterMocap triggers. Each window-mode
    /// method sets one of them after resetting the other two.
    /// </summary>
    public Canvas m_windowedModeCanvas;
    public Camera m_windowedModeCamera;

    public RawImage m_playerWindow;
    public RawImage m_demoWindow;
    public RawImage m_mocapWindow;

    public DemoDoorsOpen m_door1;
    public DemoDoorsOpen m_door2;

    [SerializeField]
    [Tooltip("Displays header for time to demo")]
    Text m_timerLabelTop;
    [SerializeField]
    [Tooltip("Displays actual time to demo")]
    Text m_timerLabelBottom;

    public Button m_WaitButton;
    public Button m_exitButton;
    public Button m_controlButton;

    public GameObject m_feedButton;

    public GameObject m_spaceWorld;
    public GameObject m_demoWorld;

    [SerializeField]
    private Canvas m_BastardCanvas;
    
    [Tooltip("This is the text at the top of the SB UI that changes based on what's controlling the camera")]
    public Text m_BastardHeaderText;
    
    /// <summary>
    /// Filled in Start and used by ToggleSpace. The demo list holds MeshRenderers only, while the
    /// space list holds every Renderer under the space world.
    /// </summary>
    Renderer[] m_spaceRenderers;
    Renderer[] m_demoRenderers;
    Light[] m_demoLights;
    /// <summary>
    /// Gathered including inactive bodies, so ToggleSpace also reaches bodies that started hidden.
    /// </summary>
    BodyComponentNPC[] m_demoBodies;

    //====

    public ScriptedSequenceTrigger m_codaPlanSequence;

    public DemoRebootSequence m_rebootSequence;
    /// <summary>
    /// Built with the opening-sequences request as its first state, but it does nothing until Start
    /// calls InitAndStartDemoScene.
    /// </summary>
    public DemoSceneFSM m_demoSceneFSM = new DemoSceneFSM(new DemoSceneStateOpeningSequences.Request());

    public float m_demoBuildTime;
    public float m_waitTime;
    public float m_clockStartValue;
    public float m_clockPostBuild;
    public float m_clockAtFinish;
    public float m_timeTillKillFeed;
    /// <summary>
    /// Read every frame in Update; while true, the menu-exit input ends the scene through KillFeed.
    /// </summary>
    public bool m_killFeedActive;
    /// <summary>
    /// Seconds left on the on-screen countdown. It starts at m_clockStartValue, is reduced by
    /// DemoTimerNormal, and BuildCountdown leaves it at the last value it displayed.
    /// </summary>
    float m_curClockVal;

    public E4CrowdControl m_crowdController;

    // mocap
    public Transform m_postMocapPlacement;
    public MocapSceneNotifies m_mocapSceneScript;
    public MocapSceneNotifies m_mocapScenePostDemo;
    public MocapSceneNotifies m_mocapSceneIntroIntoCharacter;
    public MocapSceneNotifies m_mocapSceneIshReactsToFail;
    public MocapSceneNotifies m_mocapSceneOutsideChamber;
    public MocapSceneNotifies m_mocapSceneReactToCombat;
    public MocapSceneNotifies m_mocapSceneIshResumeDemo;
    public MocapSceneNotifies m_mocapSceneIshCombatAftermath;

    [Tooltip( "shows during mocap where you can use arrow keys or dpad to move the motion control camera" )]
    public GameObject m_mocapUI;
    [NonSerialized]
    private Text m_mocapUIText;
    
    /// <summary>
    /// EnterMocapWindowMode turns m_playerControlled on for one of these. ExitWindowedMode clears
    /// both, while EnterWindowedMode clears only the post one.
    /// </summary>
    public MocapCameraControl m_PreE4CameraControl;
    public MocapCameraControl m_PostE4CameraControl;

    public GameObject m_mocapScene;
    //====

    public TMCNarrativeThread m_scriptedThread;
    public TMCNarrativeThread m_IshVampThread;

    public SECTR_AudioCue[] m_ishVampBackground;
    public SECTR_AudioCue m_ishReactsToPartialFailBacking;
    public SECTR_AudioCue m_ishSuperCutOutroBacking;

    public SECTR_AudioCue m_crowdIntro;
    public SECTR_AudioCue m_crowdWaitLoop;
    public SECTR_AudioCue m_crowdListenLoop;
    public SECTR_AudioCue m_crowdStartLaugh;
    public SECTR_AudioCue m_crowdLaughLoop;
    public SECTR_AudioCueInstance m_currentCrowdBase;

    public TMCNarrativeActionVO m_proTimeLineAction;
    public TMCNarrativeAction m_WaitForDemoAction;
    public TMCNarrativeAction m_IshStartDemoAction;
    public TMCNarrativeActionVO m_proBabyDemoScript;
    public TMCNarrativeActionVO m_proBabyVO;
    public TMCNarrativeActionVO m_proThinkBigger;
    public TMCNarrativeActionVO m_IshReactsToPartialFail;
    public TMCNarrativeActionVO m_IshReactsToCombat;
    public TMCNarrativeActionVO m_IshSuperCutOutro;
    public TMCNarrativeActionVO m_IshResumesDemo;
    public TMCNarrativeActionVO m_IshReactsToFail;
    public TMCNarrativeActionVO m_proAfterFail;
    public TMCNarrativeActionVO m_pauseBeforeBedchamber;
    public SECTR_AudioCue m_proLaughs;

	//Sfx
	[Tooltip("Played during the first edit window after first taking over Coda's skybastard and before ish begins the presentation")]
	public SECTR_AudioCue m_preDemoMusic;
	[Tooltip("Played while the demo is live and everything is going as planned")]
	public SECTR_AudioCue m_demoMusic;
	[Tooltip("Played while entering the baby's room")]
	public SECTR_AudioCue m_babyMusic;
	[Tooltip("Played during the second edit window after Maze is done fixing the demo from your first attempt")]
	public SECTR_AudioCue m_safetyMontageMusic;

    [Tooltip( "Maze goes here before the baby chaos ensues" )]
    public GameObject m_babyTrigger;
    [Tooltip( "Maze goes here first" )]
    public GameObject m_chamberPause;
    [Tooltip( "Maze Evelyn" )]
    public BodyComponentNPC m_demoHero;
    [Tooltip( "Ish Gilder" )]
    public BodyComponentNPC m_demoStarfather;
    [NonSerialized]
    GroupIDCreature m_guardID;
    [Tooltip( "The guards. Messing with them is optional" )]
    public List<BodyComponentNPC> m_demoGuards = new List<BodyComponentNPC>();
    [Tooltip( "The baby that you are required to mess with" )]
    public BodyComponentNPC m_babyBody;
    /// <summary>
    /// Lets the baby taunt play once. It is set only when the line actually starts playing.
    /// </summary>
    [NonSerialized]
    bool m_babyVOTriggered;
    [Tooltip( "These guards become active when the baby finally engages in combat" )]
    public List<BodyComponentNPC> m_guardsSpawnedToFightTheBaby = new List<BodyComponentNPC>();
    
    [SerializeField]
    [Tooltip("For the baby chamber")]
    private Animation m_leftCurtain;
    [Tooltip("For the baby chamber")]
    [SerializeField]
    private Animation m_rightCurtain;

    [NonSerialized]
    List<BodyComponentNPC>.Enumerator m_guardsIterator;

    [Tooltip("This text shows up after Old Pro delivers the objective")]
    public Image m_goalUI;
    [NonSerialized]
    Text m_goalText;
    [Tooltip("This text shows up after the objective has been satisfied")]
    [SerializeField]
    Text m_liveLockdownText;
    [Tooltip("This text shows up after the objective has been satisfied")]
    [SerializeField]
    Text m_editLockdownText;
    [SerializeField]
    [Tooltip( "Set this to have the game treat this ID as the hero for faction colors" )]
    private GroupID m_demoHeroID = null;
    /// <summary>
    /// Cached from the bodies in Start; the combat queries and the mocap sync read the hero's brain
    /// every frame.
    /// </summary>
    [HideInInspector]
    public BrainComponentAI m_mazeEvelynBrain;
    [HideInInspector]
    public BrainComponentAI m_ishGuilderBrain;
    /// <summary>
    /// Cleared in Awake and set by OnChamberPause.
    /// </summary>
    [HideInInspector]
    public bool m_hasReachedTheChamber;

    [SerializeField]
    private GameObject m_playerE4Reticle;
    [SerializeField]
    private GameObject m_UIControls;
    [SerializeField]
    private GameObject m_UIControlsGamepad;
    [SerializeField]
    private Text m_UIControlHelpUp;
    [SerializeField]
    private Text m_UIControlHelpUpGamepad;
    [SerializeField]
    private Text m_UIControlHelpDown;
    [SerializeField]
    private Text m_UIControlHelpDownGamepad;    
    [SerializeField]
    private Text m_UIControlHelpWalkFly;     
    [SerializeField]
    private Text m_UIControlHelpWalkFlyGamepad;     
    
    [NonSerialized]
    MocapSceneNotifies m_mocapToSynchronize;
        
    // Used to prevent inspection from occurring.  Inspecting ruins demos!  Dang dogwatts...
    public static bool s_inspectionIsAllowed = true;
    /// <summary>
    /// Set false in Awake for this scene and restored to true in OnDisable.
    /// </summary>
    public static bool s_npcsAvoidObstacles = true;

    [SerializeField]
    private SECTR_AudioSystem m_audioListener;
    [NonSerialized]
    Transform m_audioListenerOriginalParent;

    [NonSerialized]
    bool m_feedKilled = false;

    // the achievement that activates shortly after 'the next stage of human evolution is social media!' succeeds
    [NonSerialized]
    public bool m_starfatherHasCompletedHisEntireSpeech = false;

    /// <summary>
    /// Sets the scene's statics and hides the starting UI before any Start runs. The header text is
    /// cleared here and filled in once loading finishes.
    /// </summary>
    void Awake() {
        s_instance = this;
        s_npcsAvoidObstacles = false;
        m_babyTrigger.SetActive( false );
        m_hasReachedTheChamber = false;
        SetControlsUIActive( false );

        // Must be read before DoEditLockdown ever reparents the listener, or the saved parent
        // would be wrong.
        m_audioListenerOriginalParent = m_audioListener.transform.parent;

        m_BastardCanvas.enabled = false;
        m_BastardHeaderText.text = string.Empty;

        // Finds the Text among the mocap UI's direct children; RefreshControlsUI and
        // EnterMocapWindowMode write the camera-control hint into it.
        m_mocapUIText = UtilityMethods.GetComponentAmongstFirstLevelChildren<UnityEngine.UI.Text>( m_mocapUI.transform );
    }

    /// <summary>
    /// Caches brains and world contents, then hides the buttons, the space world, the mocap scenes,
    /// the baby-fighting guards and the goal UI. It then registers the load and localization
    /// handlers, and only after that starts the FSM and the idle countdown, so both begin against
    /// the prepared scene.
    /// </summary>
    private void Start() {
        GlobalManagers globalManagers = GlobalManagers.GetInstance();

        m_mazeEvelynBrain = m_demoHero.GetBrain();
        m_mazeEvelynBrain.SetFollowAlly( false );
        m_ishGuilderBrain = m_demoStarfather.GetBrain();

        m_demoHero.m_bodySockets.AllowCameraStyleRotations();
        m_demoHero.m_immortal = true;
        m_demoStarfather.m_immortal = true;

        m_spaceRenderers = m_spaceWorld.GetComponentsInChildren<Renderer>();
        m_demoRenderers = m_demoWorld.GetComponentsInChildren<MeshRenderer>();
        m_demoLights = m_demoWorld.GetComponentsInChildren<Light>();
        m_demoBodies = m_demoWorld.GetComponentsInChildren<BodyComponentNPC>( true );

        m_curClockVal = m_clockStartValue;
        
        // Demo flow related configurations
        m_exitButton.gameObject.SetActive( false );
        m_WaitButton.gameObject.SetActive( false );
        m_controlButton.gameObject.SetActive( false );

        // Moves the space world onto the demo world, so ToggleSpace can swap one for the other in
        // the same place.
        m_spaceWorld.transform.position = m_demoWorld.transform.position;
        for( int i = 0; i < ( m_spaceRenderers.Length ); i++ ) {
            m_spaceRenderers[i].enabled = false;
        }
        m_mocapScene.SetActive( false );
        m_mocapScenePostDemo.gameObject.SetActive( false );

        m_feedButton.SetActive( false );

        // The baby's brain stays off until OnBabyTrigger turns it on. AggroTheBaby does nothing
        // while it is off.
        m_babyBody.GetBrain().enabled = false;
        m_babyBody.RegisterBodyEventListener( this );
        m_babyVOTriggered = false;

        m_windowedModeCamera.enabled = false;
        m_windowedModeCanvas.enabled = false;

        m_demoCamera.enabled = false;

        m_goalText = m_goalUI.GetComponentInChildren<Text>();
        m_goalUI.gameObject.SetActive( false );
        m_liveLockdownText.enabled = false;
        m_editLockdownText.enabled = false;

        WorldManager.s_PlayerBody.m_InCutscene = true;

        // Deactivates every guard kept for the baby fight; SpawnBabyFightingGuards turns them back
        // on.
        m_guardsIterator = m_guardsSpawnedToFightTheBaby.GetEnumerator();
        while( m_guardsIterator.MoveNext() ) {
            m_guardsIterator.Current.gameObject.SetActive( false );
        }
        // Needs at least one baby-fighting guard, or this index throws.
        m_guardID = m_guardsSpawnedToFightTheBaby[0].GetSelfIdentifierFromBody() as GroupIDCreature;
        
        globalManagers.m_eventsManager.RegisterDelegatePostLoadEvents( OnPostLoad );
        globalManagers.m_eventsManager.RegisterDelegateLocalizationChanged( SetLocalizedText );

        m_demoSceneFSM.InitAndStartDemoScene( this );
        // Started by name so that DemoAssembleSequence, AdvanceToDemo and FastForwardToDemo can
        // stop it by the same name.
        StartCoroutine( "DemoTimerNormal" );

        m_feedKilled = false;
    }

    /// <summary>
    /// Reacts only to EverythingFullyLoaded; every other post-load event falls through to the empty
    /// default.
    /// </summary>
    void OnPostLoad( TMCPostLoadEvent notedEvent ) {
        switch( notedEvent ) {
            case TMCPostLoadEvent.EverythingFullyLoaded: {
                m_rebootSequence.StartSequence();

                WorldManager.s_PlayerBody.m_InCutscene = true;

                // The hero ID override lasts until OnDisable clears it.
                GroupID.s_overrideHeroID = m_demoHeroID;
                WorldManager.s_playerInventory.AddGroupIDToInventory( m_demoHeroID );

                SaveLoadManager saveLoadManager = GlobalManagers.GetInstance().m_SaveLoadManager;
                // The save is requested before this controller registers itself as a save
                // inhibitor.
                saveLoadManager.InitiateSave( false , false , null );
                saveLoadManager.AddSaveInhibitor( this );

                m_goalText.text = UtilityMethods.GetLocalizedString( "E4DEMO_GOAL" );
                // After loading, the header shows a fixed name in yellow. SetLocalizedText and
                // ExitWindowedMode later replace it with the player's persona name in cyan.
                m_BastardHeaderText.text = UtilityMethods.GetLocalizedString( "DEMO_EMPLOYEE" ) + ": <color=yellow>Coda Soliz</color>";
                break;
            }
            default: {
                break;
            }
        }
    }

    /// <summary>
    /// Localization-change handler. It reapplies the goal text and rewrites the header with the
    /// persona name from the steam manager.
    /// </summary>
    void SetLocalizedText() {
        m_goalText.text = UtilityMethods.GetLocalizedString( "E4DEMO_GOAL" );
        m_BastardHeaderText.text = UtilityMethods.GetLocalizedString( "DEMO_EMPLOYEE" ) + ": <color=cyan>" + GlobalManagers.GetInstance().m_steamManager.GetPersonaName() + "</color>";
    }

    /// <summary>
    /// Swaps the idle countdown for BuildCountdown, which eases the clock toward 600 seconds over
    /// m_demoBuildTime.
    /// </summary>
    public void DemoAssembleSequence() {
        StopCoroutine( "DemoTimerNormal" );
        StartCoroutine( "BuildCountdown" );
    }

    /// <summary>
    /// Restores the static flags and clears the hero ID override, so scenes loaded afterward don't
    /// inherit them.
    /// </summary>
    void OnDisable() {
        s_inspectionIsAllowed = true;
        s_npcsAvoidObstacles = true;

        GroupID.s_overrideHeroID = null;
    }

    /// <summary>
    /// Builds a text dump from a header line and the FSM's info. It appends the synced mocap
    /// scene's info when one is set.
    /// </summary>
    public string GetDemoSceneDebugInfo() {
        string demoSceneDebugInfo = "=== DemoSceneControl ===\n";
        demoSceneDebugInfo += m_demoSceneFSM.DoDemoSceneFSMDebugInfo();
        if ( null != m_mocapToSynchronize ) {
            demoSceneDebugInfo += m_mocapToSynchronize.GetMocapSceneDebugInfo();
        }
        return demoSceneDebugInfo;
    }

    /// <summary>
    /// Does nothing until load completion. After that, each frame sets canvas visibility, ticks the
    /// FSM on the safe real-time delta, refreshes the control hints and makes the mocap animations
    /// follow the hero. Only then does it check the menu-exit input.
    /// </summary>
    void Update() {
        if( !SaveLoadManager.s_hasTriggeredLoadCompletionEvent ) {
            return;
        }

        float deltaTime = UtilityMethods.GetSafeDeltaRealTime();

        UpdateBastardCanvasVisibility();

        m_demoSceneFSM.TickFSM( deltaTime );
        
        RefreshControlsUI();

        SynchronizeSystemicMocapAnimations();

        if ( m_killFeedActive && TMCInputManager.IsAttemptingMenuExit() ) {
            KillFeed();
        }
    }

    /// <summary>
    /// Hides the canvas while inside mind space and shows it otherwise. It writes enabled only when
    /// the value changes.
    /// </summary>
    private void UpdateBastardCanvasVisibility() {
        bool ishMindSpace;
        bool isInsideMindSpace = MindSpaceUIManager.IsInsideMindSpace( out ishMindSpace );
        if( isInsideMindSpace ) {
            if( m_BastardCanvas.enabled ) {
                m_BastardCanvas.enabled = false;
            }
        } else {
            if( !m_BastardCanvas.enabled ) {
                m_BastardCanvas.enabled = true;
            }
        }
    }

	/// <summary>
	/// Hides the wait and exit buttons and replaces the idle countdown with FastForwardToDemo.
	/// </summary>
	public void AdvanceToDemo() {
		m_WaitButton.gameObject.SetActive( false );
		m_exitButton.gameObject.SetActive( false );

		StopCoroutine( "DemoTimerNormal" );
		StartCoroutine( "FastForwardToDemo" );
	}

	/// <summary>
	/// Passing true shows the space renderers, hides the demo renderers and lights, and deactivates
	/// the demo bodies; false reverses each of these.
	/// </summary>
	public void ToggleSpace( bool On ) {
		for( int i = 0; i < m_demoRenderers.Length; i++ ) {
			m_demoRenderers[i].enabled = !On;
		}
		for( int i = 0; i < m_demoLights.Length; i++ ) {
			m_demoLights[i].enabled = !On;
		}
		for( int i = 0; i < m_demoBodies.Length; i++ ) {
			m_demoBodies[i].gameObject.SetActive( !On );
		}
		for( int i = 0; i < m_spaceRenderers.Length; i++ ) {
			m_spaceRenderers[i].enabled = On;
		}
	}
    
    /// <summary>
    /// Ends the scene once. It unlocks one of two achievements depending on whether the full speech
    /// finished, then requests a save whose callback is OnSaveComplete.
    /// </summary>
    public void KillFeed() {
        if ( m_feedKilled ) {
            return;
        }
        m_feedKilled = true;

        GlobalManagers globalManagers = GlobalManagers.GetInstance();
        if ( m_starfatherHasCompletedHisEntireSpeech ) {
            globalManagers.m_steamManager.UnlockAchievement( TMCAchievementEnum.TMC_ACHIEVEMENT_STARFATHER );
        } else {
            globalManagers.m_steamManager.UnlockAchievement( TMCAchievementEnum.TMC_ACHIEVEMENT_STARWHATEVER );
        }
        
        globalManagers.m_SaveLoadManager.InitiateSave( false, false, OnSaveComplete );
    }
    
    /// <summary>
    /// Runs after the save: it leaves the cutscene state, then loads the next level.
    /// </summary>
    void OnSaveComplete() {
        WorldManager.s_PlayerBody.m_InCutscene = false;
        GlobalManagers.GetInstance().LoadLevelWithPROgress( "4-TheVoid" , true , false );
    }

    /// <summary>
    /// Passes true, so the baby counts as ready even when its only enemy is the guard group.
    /// </summary>
    public bool IsBabyCombatReady() {
        return IsCombatReady( m_babyBody, true );
    }

    /// <summary>
    /// Returns true as soon as one demo guard passes IsCombatReady, and false for an empty list.
    /// </summary>
    public bool IsAnyGuardCombatReady( bool readyIfHatesGuards ) {
        m_guardsIterator = m_demoGuards.GetEnumerator();
        while( m_guardsIterator.MoveNext() ) {
            if( IsCombatReady( m_guardsIterator.Current, readyIfHatesGuards ) ) {
                return true;
            }
        }
        return false;
    }

    // non-combat-oriented branch for normal EM guards that have been set aside to not fight the baby
    public bool IsAnyGuardWeirdOrDead() {
        m_guardsIterator = m_demoGuards.GetEnumerator();
        while( m_guardsIterator.MoveNext() ) {
            BodyComponentNPC candidate = m_guardsIterator.Current;
            // Unlike the combat checks, this counts a dead guard as a hit.
            if( !candidate.WasAliveAndWellLastFrame() ) {
                return true;
            }
            if( candidate.IsE4GuardWeird() ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each living, combat-ready demo guard gets a personal enemy, chosen in priority order: the
    /// starfather, then the first other guard that was a suitable target last frame, then the hero.
    /// The method returns true when any guard qualified, even one left without a target because no
    /// other guard was suitable.
    /// </summary>
    public bool ActivateCombatReadyGuards() {
        bool anyActivated = false;
        m_guardsIterator = m_demoGuards.GetEnumerator();
        while( m_guardsIterator.MoveNext() ) {
            BodyComponentNPC candidate = m_guardsIterator.Current;
            
            if( !candidate.WasAliveAndWellLastFrame() ) {
                continue;
            }
            if( IsCombatReady( candidate, true ) ) {
                BehaviorComCreature candidateBehavior = candidate.GetBehaviorCapabilities( true ) as BehaviorComCreature;
                bool temp;
                if( candidateBehavior.IsEnemy( m_demoStarfather.GetSelfIdentifierFromBody(), out temp ) ) {
                    candidate.GetBrain().SetPersonalEnemy( m_demoStarfather );
                } else if( candidateBehavior.IsEnemy( m_guardID, out temp ) ) {
                    // Uses foreach rather than the shared enumerator, so the outer loop keeps its
                    // position.
                    foreach( BodyComponentNPC potentialFriendlyFire in m_demoGuards ) {
                        if( potentialFriendlyFire == candidate ) {
                            continue;
                        }
                        if( potentialFriendlyFire.WasSuitableTargetLastFrame() ) {
                            candidate.GetBrain().SetPersonalEnemy( potentialFriendlyFire );
                            break;
                        }
                    }
                } else if( candidateBehavior.IsEnemy( m_demoHero.GetSelfIdentifierFromBody(), out temp ) ) {
                    candidate.GetBrain().SetPersonalEnemy( m_demoHero );
                }

                anyActivated = true;
            }
        }
        return anyActivated;
    }
    
    /// <summary>
    /// Checks the hero's and the starfather's brains first, then the brain of each living demo
    /// guard.
    /// </summary>
    public bool IsAnyGuardInCombat() {
        if ( m_mazeEvelynBrain.IsInCombat() ) {
            return true;
        }
        if ( m_ishGuilderBrain.IsInCombat() ) {
            return true;
        }

        m_guardsIterator = m_demoGuards.GetEnumerator();
        while( m_guardsIterator.MoveNext() ) {
            BodyComponentNPC candidate = m_guardsIterator.Current;
            if( !candidate.WasAliveAndWellLastFrame() ) {
                continue;
            }
            if( candidate.GetBrain().IsInCombat() ) {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Among guards that are dead, weird or in combat, picks the nearest one within 8 units of the
    /// hero that the hero's brain can see. Returns null when none qualify.
    /// </summary>
    public BodyComponentNPC GetMostInterestingGuardForMazeToStareAt() {
        m_guardsIterator = m_demoGuards.GetEnumerator();
        float bestDist = float.PositiveInfinity;
        bool isWorthStaringAt;
        BodyComponentNPC mostInteresting = null;
        while ( m_guardsIterator.MoveNext() ) {
            BodyComponentNPC candidate = m_guardsIterator.Current;

            isWorthStaringAt = !candidate.WasAliveAndWellLastFrame();
            isWorthStaringAt = isWorthStaringAt || candidate.IsE4GuardWeird();
            isWorthStaringAt = isWorthStaringAt || candidate.GetBrain().IsInCombat();
            // Only a guard that is dead, weird or in combat is worth staring at; calm guards are
            // skipped.
            if( !isWorthStaringAt ) {
                continue;
            }
            
            // The squared distance is compared with 64, that is 8 units. A guard 6 units away
            // gives 36 and passes; one 9 units away gives 81 and is skipped.
            float dist = ( candidate.GetColliderCenter() - m_demoHero.GetColliderCenter() ).sqrMagnitude;
            if ( dist > 64 ) {
                continue;
            }
            // The second argument is true only until a first candidate has been chosen.
            if ( !m_mazeEvelynBrain.CanSeeBody( candidate, mostInteresting == null )) {
                continue;
            }
            if ( dist < bestDist ) {
                bestDist = dist;
                mostInteresting = candidate;
            }
        }

        return mostInteresting;
    }

    /// <summary>
    /// Before the chamber entrance, a guard counts only when it is within 5 units of the hero (25
    /// squared) and in the hero's sight. Once the entrance is reached, any guard that is dead,
    /// combat-ready, fighting or weird counts, whatever its distance.
    /// </summary>
    public bool IsAnyGuardBreakingTheDemoThatIshCanSee( bool hasReachedChamberEntrance ) {
        m_guardsIterator = m_demoGuards.GetEnumerator();
        while( m_guardsIterator.MoveNext() ) {
            BodyComponentNPC candidate = m_guardsIterator.Current;

            if( !hasReachedChamberEntrance ) {
                if( ( candidate.GetColliderCenter() - m_demoHero.GetColliderCenter() ).sqrMagnitude > 25f ) {
                    continue;
                }
            }

            bool isInCombatBranch = false;

            if( !candidate.WasAliveAndWellLastFrame() ) {
                isInCombatBranch = true;
            } else if( IsCombatReady( candidate, true ) ) {
                isInCombatBranch = true;
            } else if( candidate.GetBrain().IsInCombat() ) {
                isInCombatBranch = true;
            } else if( candidate.IsE4GuardWeird() ) {
                isInCombatBranch = true;
            }

            if( isInCombatBranch ) {
                if( hasReachedChamberEntrance || m_mazeEvelynBrain.CanSeeBody( candidate, false ) ) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Dead bodies are never ready. A living body is ready when it hates the hero or the
    /// starfather, or the guard group when readyIfHatesGuards is set, and it can also both do
    /// damage and navigate.
    /// </summary>
    bool IsCombatReady( BodyComponentNPC candidateBody, bool readyIfHatesGuards ) {
        if( !candidateBody.WasAliveAndWellLastFrame() ) {
            return false;
        }

        bool temp;
        BehaviorComCreature candidateBehavior = candidateBody.GetBehaviorCapabilities( true ) as BehaviorComCreature;
        bool isEnemy =  candidateBehavior.IsEnemy( m_demoHero.GetSelfIdentifierFromBody(), out temp )||
                        candidateBehavior.IsEnemy( m_demoStarfather.GetSelfIdentifierFromBody(), out temp );
        if( !isEnemy && readyIfHatesGuards ) {
            isEnemy =   candidateBehavior.IsEnemy( m_guardID, out temp );
        }

        bool canFightBack =         isEnemy && 
                                    candidateBody.CanDoDamage() &&
                                    candidateBody.CanNavigate();
	    return canFightBack;
    }

    /// <summary>
    /// Passes false, so a dead baby is not treated as breaking the demo; a living one breaks it
    /// while its brain is in combat.
    /// </summary>
    public bool IsBabyBreakingTheDemo() {
        return IsBreakingTheDemo( m_babyBody, false );
    }

    /// <summary>
    /// Activates every guard held back in Start, whether or not it was already active.
    /// </summary>
    public void SpawnBabyFightingGuards() {
        m_guardsIterator = m_guardsSpawnedToFightTheBaby.GetEnumerator();
        while( m_guardsIterator.MoveNext() ) {
            BodyComponentNPC candidate = m_guardsIterator.Current;
            candidate.gameObject.SetActive( true );
        }
    }

    /// <summary>
    /// Spawns the baby-fighting guards, then sets one enemy relation in priority order. The first
    /// spawned guard that was a suitable target last frame is aimed at the baby. Failing that, and
    /// if the baby is not already fighting, the baby targets the starfather, then a suitable demo
    /// guard if it hates guards, then the hero. The closing loop can then replace the hero with a
    /// suitable spawned guard.
    /// </summary>
    public void AggroTheBaby() {
        BrainComponentAI babyBrain = m_babyBody.GetBrain();
        // Nothing happens until OnBabyTrigger has enabled the brain.
        if( !babyBrain.enabled ) {
            return;
        }

        SpawnBabyFightingGuards();

        m_guardsIterator = m_guardsSpawnedToFightTheBaby.GetEnumerator();
        BodyComponentNPC guard;
        while( m_guardsIterator.MoveNext() ) {
            guard = m_guardsIterator.Current;
            if( guard.WasSuitableTargetLastFrame() ) {
                guard.GetBrain().SetPersonalEnemy( m_babyBody );
                return;
            }
        }

        if ( babyBrain.IsInCombat() ) {
            // forget it; the baby tracks things down on its own
            return;
        }

        bool temp = false;
        BehaviorComCreature babyBehavior = m_babyBody.GetBehaviorCapabilities( false ) as BehaviorComCreature;
        if( babyBehavior.IsEnemy( m_demoStarfather.GetSelfIdentifierFromBody(), out temp ) ) {
            babyBrain.SetPersonalEnemy( m_demoStarfather );
            return;
        }
        bool youShouldAggroTheDefaultEnemyIndicator = babyBehavior.IsEnemy( m_guardID, out temp );
        if( youShouldAggroTheDefaultEnemyIndicator ) {
            m_guardsIterator = m_demoGuards.GetEnumerator();
            while ( m_guardsIterator.MoveNext() ) {
                guard = m_guardsIterator.Current;
                if ( guard.WasSuitableTargetLastFrame() ) {
                    babyBrain.SetPersonalEnemy( guard );
                    return;
                }
            }
        }
        if( babyBehavior.IsEnemy( m_demoHero.GetSelfIdentifierFromBody(), out temp ) ) {
            babyBrain.SetPersonalEnemy( m_demoHero );
        }

        // defience
        m_guardsIterator = m_guardsSpawnedToFightTheBaby.GetEnumerator();
        while( m_guardsIterator.MoveNext() ) {
            guard = m_guardsIterator.Current;
            if ( guard.WasSuitableTargetLastFrame() ) {
                babyBrain.SetPersonalEnemy( guard );
                return;
            }
        }
    }

    // return whether he's currently fighting a guard
    public bool UpdateMazeFixingTheDemo() {
        if ( m_mazeEvelynBrain.IsInCombat() ) {
            return true;
        }

        // stop trying to get out of the arena, go fight!
        bool anyEnemyAlive = false;
        // Guards more than 10 units below the hero are killed outright. The first remaining living
        // guard is set to target the hero and becomes the hero's target, and the loop stops there.
        // Returns true when the hero is already in combat or such a guard was found.
        m_guardsIterator = m_demoGuards.GetEnumerator();
        BehaviorComCreature mazeFixerBehavior = m_demoHero.GetBehaviorCapabilities( false ) as BehaviorComCreature;
        BodyComponentNPC candidateTarget;
        BodyComponentNPC closestInternalCandidate = null;
        float closestInternalDist = float.PositiveInfinity;
        Vector3 diff;
        while ( m_guardsIterator.MoveNext() ) {
            candidateTarget = m_guardsIterator.Current;
            if ( !candidateTarget.WasAliveAndWellLastFrame() ) {
                continue;
            }
            diff = candidateTarget.GetColliderCenter() - m_demoHero.GetColliderCenter();
            // Example: a guard whose center is 12 units below the hero has a diff.y of -12 and is
            // removed with damage equal to its maximum health.
            if( diff.y < -10 ) {
                candidateTarget.TakeDamage( candidateTarget.GetMaxHealth(), null, DamageType.Scripted, Vector3.zero, 0 );
                continue;
            }
            float dist = diff.sqrMagnitude;
            if ( dist < closestInternalDist ) {
                closestInternalCandidate = candidateTarget;
                closestInternalDist = dist;
            }
            candidateTarget.GetBrain().SetPersonalEnemy( m_demoHero );
            anyEnemyAlive = true;
            break;
        }

        if( anyEnemyAlive && closestInternalCandidate ) {
            mazeFixerBehavior.AddEnemy( closestInternalCandidate.GetSelfIdentifierFromBody() );
            m_mazeEvelynBrain.SetPersonalEnemy( closestInternalCandidate );
        } else {
            m_mazeEvelynBrain.SetPersonalEnemy( null );
            // Clearing uses the identity of the first demo guard, so the list must not be empty
            // here.
            mazeFixerBehavior.RemoveEnemy( m_demoGuards[0].GetSelfIdentifierFromBody() );
        }
        return anyEnemyAlive;
    }

    /// <summary>
    /// Returns the given flag for a dead body and the brain's combat state for a living one.
    /// </summary>
    bool IsBreakingTheDemo( BodyComponentNPC candidateBody, bool deadBodiesConsideredDemoBreaking ) {
        if( !candidateBody.WasAliveAndWellLastFrame() ) {
            return deadBodiesConsideredDemoBreaking;
        }

        return candidateBody.GetBrain().IsInCombat();
    }



    /// <summary>
    /// Plays the wait-for-demo action on the scripted thread, with AfterWaitForDemoAction as its
    /// completion callback; FastForwardToDemo ends on the same path.
    /// </summary>
    public void PlayProTimeStatement() {
        GlobalManagers.GetInstance().m_narrativeThreadManager.PlayNarrativeAction(
            m_scriptedThread, m_WaitForDemoAction , null, null, AfterWaitForDemoAction );
    }
    
    /// <summary>
    /// Plays the baby taunt once, and only while no VO is in progress. If VO is busy nothing is
    /// marked, so a later inspection of the baby tries again.
    /// </summary>
    void CheckProBabyVOTaunt() {
        if( m_babyVOTriggered ) {
            return;
        }
        GlobalManagers globalManagers = GlobalManagers.GetInstance();
        if( !globalManagers.m_VOManager.IsAnyVOInProgress ( true ) ) {
            globalManagers.m_narrativeThreadManager.PlayNarrativeAction(
                m_scriptedThread, m_proBabyVO , null, null, ProVOFinished );
            m_rebootSequence.ITProSpeaking();
            m_babyVOTriggered = true;
        }
    }

    void ProVOFinished( TMCNarrativeAction narrativeActionThatJustGotCompleted ) {
        m_rebootSequence.ITProSilent();
    }

    public void OnChamberPause() {
        m_hasReachedTheChamber = true;
    }

    public void OnBabyTrigger() {
        m_babyBody.GetBrain().enabled = true;
    }

    /// <summary>
    /// Waits 2 seconds of unpaused real time, then shows the control, exit and wait buttons, with
    /// the control button left non-interactable.
    /// </summary>
    IEnumerator TurnOnButtons() {
        float timer = 2f;

        while( timer > 0 ) {
            if( GlobalManagers.s_isAppExecutionPaused ) {
                yield return null;
                continue;
            }

            yield return null;
            timer -= UtilityMethods.GetSafeDeltaRealTime();
        }
        m_controlButton.gameObject.SetActive( true );
        m_exitButton.gameObject.SetActive( true );
        m_WaitButton.gameObject.SetActive( true );
        m_controlButton.interactable = false;
    }

    public void TurnOnControlButton() {
    }

    public void StartHackSequence() {
        TMCNarrativeActionVO waitForDemoActionVO = m_WaitForDemoAction as TMCNarrativeActionVO;
        // Example: a 12-second cue and a 20-second sequence give 12 + 20 - 2 = 30 seconds for the
        // password hack. The cast expects the wait action to be a VO action.
        float hackSequenceDuration = waitForDemoActionVO.m_audioCue.MaxClipLength() + m_codaPlanSequence.SceneLength - 2;
        
        m_rebootSequence.HackPassword( hackSequenceDuration );
        m_rebootSequence.ITProSpeaking();
    }

    //====
    IEnumerator BuildCountdown() {
        // The clock eases from its current value toward 600 seconds as the timer falls. With a
        // build time of 10 and a clock of 900, at timer 5 the lerp factor is 0.5 and the display
        // shows 750.
        float timer = m_demoBuildTime;
		float displayedTime = 0f;
        m_timerLabelTop.text = UtilityMethods.GetLocalizedString( "E4_TIME_TO_DEMO" );
        while( timer > 0 ) {
            // Paused frames skip both display and countdown, so pausing lengthens the build.
            if( GlobalManagers.s_isAppExecutionPaused ) {
                yield return null;
                continue;
            }

            displayedTime = Mathf.Lerp( 600, m_curClockVal, timer / m_demoBuildTime );
            m_timerLabelBottom.text = ConvertFloatToTimer( displayedTime );

            yield return null;
            timer -= UtilityMethods.GetSafeDeltaRealTime();
        }
        //time to build this bucket is over. don't let the timer reset to 10 minutes.
        m_curClockVal = displayedTime;
        // Started by name so it runs alongside anything else, and hides the timer when it
        // finishes.
        StartCoroutine( "FlashTimer" );
    }

    public void TakeControl() {
        m_demoSceneFSM.m_openingSequencesState.TakeSkybastardControlAwayFromCoda();
    }

    public void PlayerControlOverride() {
        m_demoSceneFSM.m_openingSequencesState.GrantPlayerOverride();
    }

    /// <summary>
    /// Uses the same easing toward 600 seconds as BuildCountdown, but over m_waitTime. It then
    /// flashes the clock and plays the wait-for-demo action. Unlike BuildCountdown, it does not
    /// write its last shown value back into m_curClockVal.
    /// </summary>
    IEnumerator FastForwardToDemo() { 
        StopCoroutine( "DemoTimerNormal" );
        float timer = m_waitTime;
        m_timerLabelTop.text = UtilityMethods.GetLocalizedString( "E4_TIME_TO_DEMO" );

        while ( timer > 0 ) {
            if( GlobalManagers.s_isAppExecutionPaused ) {
                yield return null;
                continue;
            }

            float displayedTime = Mathf.Lerp( 600, m_curClockVal, timer / m_waitTime );
            m_timerLabelBottom.text = ConvertFloatToTimer( displayedTime );

            yield return null;
            timer -= UtilityMethods.GetSafeDeltaRealTime();
        }

        StartCoroutine( "FlashTimer" );
        GlobalManagers.GetInstance().m_narrativeThreadManager.PlayNarrativeAction(
            m_scriptedThread , m_WaitForDemoAction , null , null , AfterWaitForDemoAction );
    }

    /// <summary>
    /// Completion callback of the wait-for-demo action. It starts the crowd intro, marks the
    /// speaker as silent and schedules the plan sequence.
    /// </summary>
    void AfterWaitForDemoAction( TMCNarrativeAction finishedAction ) {
		// fake out: who's to say wasn't already playing?
		SECTR_AudioSystem.Play( m_crowdIntro , Vector3.zero , false );
		m_rebootSequence.ITProSilent();
        StartCoroutine( "CrowdIntroDelay" );
    }

    /// <summary>
    /// Waits 6 seconds of real time without checking the app pause flag, then runs the plan
    /// sequence.
    /// </summary>
    IEnumerator CrowdIntroDelay() {
        float timer = 6f;

        while( timer > 0 ) {
            yield return null;
            timer -= UtilityMethods.GetSafeDeltaRealTime();
        }

        m_codaPlanSequence.RunSequence( false );
    }

    /// <summary>
    /// Toggles the bottom label between red and white every half second for 10 seconds of unpaused
    /// time. It then hides the parent object of the timer labels.
    /// </summary>
    IEnumerator FlashTimer() {
        float displayTime = 10f;
        float colorTimer = 0.5f;
        m_timerLabelTop.text = UtilityMethods.GetLocalizedString( "E4_TIME_TO_DEMO" );

        while( displayTime > 0 ) {
            if( GlobalManagers.s_isAppExecutionPaused ) {
                yield return null;
                continue;
            }

            if( colorTimer <= 0 ) {
                m_timerLabelBottom.color = ( m_timerLabelBottom.color == Color.red ) ? Color.white : Color.red;
                colorTimer = 0.5f;
            }

            float deltaTime = UtilityMethods.GetSafeDeltaRealTime();
            colorTimer -= deltaTime;
            displayTime -= deltaTime;

            yield return null;
        }

        m_timerLabelTop.transform.parent.gameObject.SetActive( false );
    }

    /// <summary>
    /// Idle countdown that subtracts each frame's real delta from m_curClockVal and shows the
    /// result. It loops until stopped by name.
    /// </summary>
    IEnumerator DemoTimerNormal() {
        float colorTimer = 0.5f;
        m_timerLabelTop.text = UtilityMethods.GetLocalizedString( "E4_TIME_TO_DEMO" );

        while( true ) {
            if( GlobalManagers.s_isAppExecutionPaused ) {
                yield return null;
                continue;
            }

            float displayedTime = m_curClockVal - UtilityMethods.GetSafeDeltaRealTime();
            m_timerLabelBottom.text = ConvertFloatToTimer( displayedTime );
            m_curClockVal = displayedTime;
            yield return null;
            colorTimer -= UtilityMethods.GetSafeDeltaRealTime();
            if( colorTimer <= 0 ) {
                colorTimer = 0.5f;
            }
        }
    }

    /// <summary>
    /// Splits seconds into hours, minutes and seconds with two-digit padding. For example, 3725
    /// gives 1, 2 and 5, shown as 01:02:05. Any field at zero or below prints 00.
    /// </summary>
    string ConvertFloatToTimer( float displayedTime ) {
        float elapsedHours = Mathf.Floor( displayedTime / 3600 );
        float elapsedMinutes = Mathf.Floor( ( displayedTime - ( elapsedHours * 3600 ) ) / 60 );
        float elapsedSeconds = Mathf.Floor( displayedTime - ( elapsedHours * 3600 ) - ( elapsedMinutes * 60 ) );

        string hours = ( elapsedHours < 10 ) ? ( elapsedHours <= 0 ? "00" : "0" + elapsedHours.ToString() ) : elapsedHours.ToString();
        string minutes = ( elapsedMinutes < 10 ) ? ( elapsedMinutes <= 0 ? "00" : "0" + elapsedMinutes.ToString() ) : elapsedMinutes.ToString();
        string seconds = ( elapsedSeconds < 10 ) ? ( elapsedSeconds <= 0 ? "00" : "0" + elapsedSeconds.ToString() ) : elapsedSeconds.ToString();

        string completeTimeString = hours + ":" + minutes + ":" + seconds;
        return completeTimeString;
    }

    /// <summary>
    /// Locking down disallows inspection, hides the goal UI when asked, shows the live and lockdown
    /// texts, removes this as a time stopper and moves the audio listener onto the hero. Unlocking
    /// does the reverse: it adds the time stopper and returns the listener to its saved parent. The
    /// given music replaces the current track, or the music stops when none is given, and the
    /// control hints follow whether inspection is allowed.
    /// </summary>
    public void DoEditLockdown( bool wantLockdown, SECTR_AudioCue lockdownMusic = null, bool setGoalUI = false ) {        
        s_inspectionIsAllowed = !wantLockdown;

        if( setGoalUI ) {
            m_goalUI.gameObject.SetActive( !wantLockdown );
        }

        if( wantLockdown ) {
            m_liveLockdownText.text = TMCStrings.E4_STATUS_LIVE;
            m_editLockdownText.text = TMCStrings.E4_STATUS_LOCKDOWN;
        }
        m_liveLockdownText.enabled = wantLockdown;
        m_editLockdownText.enabled = wantLockdown;

        GlobalManagers globalManagers = GlobalManagers.GetInstance();
        if( s_inspectionIsAllowed ) {
            globalManagers.AddTimeStopper( this );

            // TURN AUDIO LISTENER ON POSSESS
            // Unparent the audio listener
            m_audioListener.transform.SetParent( null );
            // Set the listener's position to the player's position
            m_audioListener.transform.position = m_audioListenerOriginalParent.position;
            // Position and rotation are copied while the listener is unparented, so it sits
            // exactly on its new parent before being reattached.
            m_audioListener.transform.rotation = m_audioListenerOriginalParent.rotation;
            // Place the audio listener back into the player
            m_audioListener.transform.SetParent( m_audioListenerOriginalParent );
        } else {
            globalManagers.RemoveTimeStopper( this );

            // TURN AUDIO LISTENER OFF POSSESS
            // Unparent the audio listener
            m_audioListener.transform.SetParent( null );
            // Set the listener's position to Coda's position
            m_audioListener.transform.position = m_demoHero.transform.position;
            m_audioListener.transform.rotation = m_demoHero.transform.rotation;
            // Place the audio listener into Coda
            m_audioListener.transform.SetParent( m_demoHero.transform );
        }

        if( null == lockdownMusic ) {
            globalManagers.m_VOManager.StopMusic();
        } else {
            globalManagers.m_VOManager.PlayMusic( lockdownMusic );
        }

        SetControlsUIActive( !wantLockdown );
    }

    /// <summary>
    /// Frees the previous textures with the call that matches how each was made. The post mocap,
    /// demo and player cameras then each get a half-screen texture, for example 960x540 on a
    /// 1920x1080 screen. Mind space stays blocked until ExitWindowedMode removes the blocker.
    /// </summary>
    public void EnterWindowedMode() {
        m_mocapScenePostDemo.gameObject.SetActive( true );
        m_mocapUI.SetActive( false );
        m_PostE4CameraControl.m_playerControlled = false;
        if( m_demoCamTexture ) {
            RenderTexture.ReleaseTemporary( m_demoCamTexture );
        }
        if( m_playerCamTexture ) {
            RenderTexture.ReleaseTemporary( m_playerCamTexture );
        }
        if( m_mocapCamTexture ) {
            m_mocapCamTexture.Release();
        }

        m_mocapCamTexture = new RenderTexture( Screen.width / 2, Screen.height / 2, 1, RenderTextureFormat.Default );
        m_postMocapCam.targetTexture = m_mocapCamTexture;
        m_mocapWindow.texture = m_mocapCamTexture;
        m_preMocapCam.enabled = false;
        m_postMocapCam.enabled = true;

        m_demoCamTexture = RenderTexture.GetTemporary( Screen.width / 2, Screen.height / 2 );
        // The demo camera's aspect is fixed at 1.6 rather than following the texture's shape.
        m_demoCamera.aspect = 1.6f;
        m_demoCamera.targetTexture = m_demoCamTexture;
        m_demoWindow.texture = m_demoCamTexture;
        m_demoCamera.enabled = true;

        m_playerCamTexture = RenderTexture.GetTemporary( Screen.width / 2, Screen.height / 2 );
        m_playerCamera.targetTexture = m_playerCamTexture;
        m_playerWindow.texture = m_playerCamTexture;
        m_playerCamera.enabled = true;

        Animator animator = m_windowedModeCanvas.GetComponent<Animator>();
        animator.ResetTrigger( "ExitWindow" );
        animator.ResetTrigger( "EnterMocap" );
        animator.SetTrigger( "EnterWindow" );

        m_windowedModeCanvas.enabled = true;
        m_windowedModeCamera.enabled = true;

        GlobalManagers.GetInstance().m_MindSpaceUIManager.AddMindspaceBlocker( this );
    }

    /// <summary>
    /// Returns to full view. The player camera renders into a full-screen, point-filtered texture
    /// at the screen's aspect, while the demo camera keeps a quarter-size texture but is switched
    /// off. The header goes back to the persona name, and the mind-space blocker added by
    /// EnterWindowedMode is removed.
    /// </summary>
    public void ExitWindowedMode() {
        m_mocapUI.SetActive(false);
        m_PreE4CameraControl.m_playerControlled = false;
        m_PostE4CameraControl.m_playerControlled = false;
        if( m_demoCamTexture ) {
            RenderTexture.ReleaseTemporary( m_demoCamTexture );
        }
        if( m_playerCamTexture ) {
            RenderTexture.ReleaseTemporary( m_playerCamTexture );
        }

        m_postMocapCam.enabled = false;
        
        m_demoCamTexture = RenderTexture.GetTemporary( Screen.width / 4, Screen.height / 4 );
        m_demoCamera.targetTexture = m_demoCamTexture;
        m_demoWindow.texture = m_demoCamTexture;
        m_demoCamera.enabled = false;
        
        m_playerCamera.aspect = (((float) Screen.width) / ((float) Screen.height));
        m_playerCamTexture = RenderTexture.GetTemporary( Screen.width, Screen.height );
        m_playerCamTexture.filterMode = FilterMode.Point;
        m_playerCamera.targetTexture = m_playerCamTexture;
        m_playerWindow.texture = m_playerCamTexture;
        m_playerCamera.enabled = true;
        
        Animator animator = m_windowedModeCanvas.GetComponent<Animator>();

        m_BastardHeaderText.text = UtilityMethods.GetLocalizedString( "DEMO_EMPLOYEE" ) + ": <color=cyan>" + GlobalManagers.GetInstance().m_steamManager.GetPersonaName() + "</color>";

        animator.ResetTrigger( "EnterWindow" );
        animator.ResetTrigger( "EnterMocap" );
        animator.SetTrigger( "ExitWindow" );

        m_mocapScenePostDemo.gameObject.SetActive( false );

        GlobalManagers.GetInstance().m_MindSpaceUIManager.RemoveMindspaceBlocker( this );
    }

    /// <summary>
    /// PreE4 picks the backstage camera and camera control, otherwise the onstage ones. The mocap
    /// view gets a full-screen texture and the demo and player cameras get quarter-size ones,
    /// 480x270 on a 1920x1080 screen. The hint text matches the current input device.
    /// </summary>
    public void EnterMocapWindowMode( bool PreE4 ) {
        bool usingKeyboard = TMCInputManager.IsUsingMouseAndKeyboard();

        string mocapText = PreE4 ? UtilityMethods.GetLocalizedString( "DEMO_BACKSTAGE" ) : UtilityMethods.GetLocalizedString( "DEMO_ONSTAGE" );
        m_BastardHeaderText.text = UtilityMethods.GetLocalizedString( "DEMO_EMOTION" ) + ": <color=cyan>" + mocapText + "</color>";

        if ( PreE4 ) {
            m_PreE4CameraControl.m_playerControlled = true;
        }
        else{
            m_PostE4CameraControl.m_playerControlled = true;
        }

        if( usingKeyboard ) {
            m_mocapUIText.text = TMCStrings.E4_CAMCONTROL_ARROWS;
        } else {
            m_mocapUIText.text = TMCStrings.E4_CAMCONTROL_DPAD;
        }
        m_mocapUI.SetActive( true );

        if( m_demoCamTexture ) {
            RenderTexture.ReleaseTemporary( m_demoCamTexture );
        }
        if( m_playerCamTexture ) {
            RenderTexture.ReleaseTemporary( m_playerCamTexture );
        }
        if ( m_mocapCamTexture ) {
            m_mocapCamTexture.Release();
        }

        m_mocapCamTexture = new RenderTexture( Screen.width, Screen.height, 1, RenderTextureFormat.Default );
        if ( PreE4 ) {
            m_preMocapCam.targetTexture = m_mocapCamTexture;
            m_preMocapCam.enabled = true;
        }
        else{
            m_postMocapCam.targetTexture = m_mocapCamTexture;
            m_postMocapCam.enabled = true;
        }
        m_mocapWindow.texture = m_mocapCamTexture;

        m_windowedModeCanvas.enabled = true;
        m_windowedModeCamera.enabled = true;

        m_demoCamTexture = RenderTexture.GetTemporary( Screen.width / 4, Screen.height / 4 );
        m_demoCamera.targetTexture = m_demoCamTexture;
        m_demoWindow.texture = m_demoCamTexture;
        m_demoCamera.enabled = true;

        m_playerCamTexture = RenderTexture.GetTemporary( Screen.width / 4, Screen.height / 4 );
        m_playerCamera.targetTexture = m_playerCamTexture;
        m_playerWindow.texture = m_playerCamTexture;
        m_playerCamera.enabled = true;

        Animator animator = m_windowedModeCanvas.GetComponent<Animator>();
        animator.ResetTrigger( "ExitWindow" );
        animator.ResetTrigger( "EnterWindow" );
        animator.SetTrigger( "EnterMocap" );
    }
    
    /// <summary>
    /// Called every frame from Update. It keeps the mocap hint on the current input device and,
    /// while the reticle is shown, shows keyboard or gamepad help. The up and down lines appear
    /// only once the player can fly.
    /// </summary>
    public void RefreshControlsUI() {
        bool usingKeyboard = TMCInputManager.IsUsingMouseAndKeyboard();
        if( m_mocapUI.activeSelf ) {
            m_mocapUIText.text = usingKeyboard ? TMCStrings.E4_CAMCONTROL_ARROWS : TMCStrings.E4_CAMCONTROL_DPAD;
        }

        if( !m_playerE4Reticle.activeSelf ) {
            return;
        }

        bool hasReachedFlight = WorldManager.s_PlayerBody.CanFly();

        m_UIControlsGamepad.SetActive( !usingKeyboard );
        m_UIControls.SetActive( usingKeyboard );

        if( usingKeyboard ) {
            m_UIControlHelpUp.gameObject.SetActive( hasReachedFlight );
            m_UIControlHelpDown.gameObject.SetActive( hasReachedFlight );
            if( hasReachedFlight ) {
                m_UIControlHelpUp.text = TMCStrings.SPACE + ":" + TMCStrings.UP;
                m_UIControlHelpDown.text = "C:" + TMCStrings.DOWN;
                m_UIControlHelpWalkFly.text = "R:" + TMCStrings.HELPTEXT_WALKMODE;
            } else {
                m_UIControlHelpWalkFly.text = "R:" + TMCStrings.HELPTEXT_FLYMODE;
            }
        } else {
            m_UIControlHelpUpGamepad.gameObject.SetActive( hasReachedFlight );
            m_UIControlHelpDownGamepad.gameObject.SetActive( hasReachedFlight );
            if( hasReachedFlight ) {
                m_UIControlHelpUpGamepad.text = ":" + TMCStrings.UP;
                m_UIControlHelpDownGamepad.text = ":" + TMCStrings.DOWN;
                m_UIControlHelpWalkFlyGamepad.text = ":" + TMCStrings.HELPTEXT_WALKMODE;
            } else {
                m_UIControlHelpWalkFlyGamepad.text = ":" + TMCStrings.HELPTEXT_FLYMODE;
            }
        }
    }

    /// <summary>
    /// The reticle's active state also decides whether RefreshControlsUI updates the control help.
    /// </summary>
    public void SetControlsUIActive( bool on ) {
        m_playerE4Reticle.SetActive( on );
    }
    
    /// <summary>
    /// Passing null stops syncing and disallows systemic animations on the previous scene with
    /// startingSystemicLayerWeight. Passing a scene allows them on that scene. Switching straight
    /// from one scene to another does not call disallow on the old one.
    /// </summary>
    public void SetMocapToSynchronize( MocapSceneNotifies mocapToSynchronize, float startingSystemicLayerWeight, float desiredSystemicWeight ) {
        bool isMocapStarting = null != mocapToSynchronize;
        if( null != m_mocapToSynchronize && !isMocapStarting ) {
            m_mocapToSynchronize.SystemicAnimationsDisallow( startingSystemicLayerWeight );
        }
        if( isMocapStarting ) {
            mocapToSynchronize.SystemicAnimationsAllow( startingSystemicLayerWeight, desiredSystemicWeight );
        }
        m_mocapToSynchronize = mocapToSynchronize;
    }


    /// <summary>
    /// While the hero is alive, it counts as moving above 1 unit per second (squared speed over 1).
    /// Its sword is drawn while its brain is in combat, except during the conclusion state. A dead
    /// hero sheathes the sword and clears the movement and sword-up flags.
    /// </summary>
    private void SynchronizeSystemicMocapAnimations() {
        if( null == m_mocapToSynchronize ) {
            return;
        }

        if( m_demoHero.WasAliveAndWellLastFrame() ) {
            m_mocapToSynchronize.SystemicAnimationsSetMovement( m_demoHero.GetCurrentVelocity().sqrMagnitude > 1 );
            bool isInCombat = m_mazeEvelynBrain.IsInCombat() && m_demoSceneFSM.m_conclusionState != m_demoSceneFSM.GetCurrentDemoState();
            m_demoHero.GetAnimDriver().SetSwordSheathed( !isInCombat );
            m_mocapToSynchronize.SystemicAnimationsSetSwordUp( isInCombat );
            if( m_demoHero.IsPerformingMeleeAction() ) {
                m_mocapToSynchronize.SystemicAnimationsSwingSword();
            }
        } else {
            m_demoHero.GetAnimDriver().SetSwordSheathed( true );
            m_mocapToSynchronize.SystemicAnimationsSetMovement( false );
            m_mocapToSynchronize.SystemicAnimationsSetSwordUp( false );
        }
    }

    //====
    public void OnBodyBeginInspection( BodyComponent bodyThatGotInspected ) {
        // Only inspecting the baby matters here; the other listener callbacks have empty bodies.
        if( bodyThatGotInspected == m_babyBody ) {
            CheckProBabyVOTaunt();
        }
    }

    public void OnBodyEndInspection( BodyComponent bodyThatGotInspected ) {
    }

    public void OnBodyDamageTaken( BodyComponent bodyThatGotDamaged, BodyComponentNPC perpetrator, DamageType damageType, float damageAmount ) {
    }

    public void OnBodyDoAttack( BodyComponent bodyThatIsAttacking, BodyComponent bodyThatIsBeingAttacked ) {
    }
}
