using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//this behavior drives forward critical play activities, especially related to the Final Build state.  The Final build state has a period where the player can experiment with the game, a "playtest" mode in other words, but there is a delicate state
//at this time where pro is watching to see how intensly you engage with the playthrough.  This is a secondary directive for the Final Build state only.  Most other states move control to the finite state machine defined in the shipping game state machine itself.

public class TMCFinalShippingGame : MonoBehaviour, TMCBrainEventListener
{
    public bool m_codaIsPlayingGame;
    public BodyComponentNPC m_demoHero;                 //the hero that's used in the demo so we can work with the camera, gui, and sounds.
    public Camera m_heroCamera;                        //part of the intro cutsenes.
    public Renderer m_exitTunnel;
    [HideInInspector]
    public LayoutControl m_LevelLayoutControl;
    public TMCProExcitementHolder m_ExcitementValues = new TMCProExcitementHolder();

    private GameObject m_currentEditUI;

    public GameObject m_startMarker;
    public GameObject m_endMarker;
    private float m_proMaxHealth;
    private float m_accumulatedDamageDealt;             //number of health the player has taken off Pro since the last round of feedback.

    public TMCNarrativeThread m_scriptedReduxThread;
    public TMCNarrativeThread m_codaStreamIntro;
    [SerializeField]
    private GameStream_ScreenCover m_streamingScript;

    public TMCNarrativeActionVO m_proWelcomeVO;
    public TMCNarrativeActionVO m_proSampleExperienceVO;
    public TMCNarrativeActionVO m_proShippingVO;
    public TMCNarrativeThread m_proRefuseShippingVO;
    public TMCNarrativeActionVO m_mazeCallVO;
    public TMCNarrativeActionVO m_teamCallVO;
    public TMCNarrativeActionVO m_proReview0;
    public TMCNarrativeActionVO m_proReview1;
    public TMCNarrativeActionVO m_proReview2;
    public TMCNarrativeActionVO m_proReview3;
    public TMCNarrativeActionVO m_proReview4;
    public TMCNarrativeActionVO m_proReview5;
    public TMCNarrativeActionVO m_proReview6;
    public TMCNarrativeActionVO m_proReview7;
    public TMCNarrativeActionVO m_proReview8;
    public TMCNarrativeActionVO m_proReview9;
    public TMCNarrativeActionVO m_proReview10;
    public TMCNarrativeActionVO m_proPositiveShip;
    public TMCNarrativeActionVO m_proNegativeShip;
    private bool m_proEditVOReady = false;
    public float m_editVODelay = 10.0f;
    private float m_proEditVOTimer = 5.0f;
    public TMCNarrativeThread m_proFailureVO;
    public TMCNarrativeThread m_proSuccessVO;
    public TMCNarrativeThread m_proBoredVO;
    public TMCNarrativeThread m_proFunVO;
    public TMCNarrativeThread m_proNotBoredAnymoreVO;
    public TMCNarrativeThread m_codaBoredVO;
    public TMCNarrativeThread m_codaFunVO;
    public TMCNarrativeThread m_codaNotBoredAnymoreVO;
    public TMCNarrativeThread m_proEditVO;

    public GameObject m_UserContentButton;
    [NonSerialized] private UserContentButton m_UserContentButtonCom = null;

    [SerializeField, Tooltip("The button that shows up when Maze leaves a voicemail message for you")]
    private GameObject m_incomingCall;
    [SerializeField, Tooltip("The window that shows up when you are listening to Maze's voicemail message")]
    private GameObject m_mazeVideoCall;
    [SerializeField, Tooltip("The end credits")]
    private Canvas m_credits;
    [SerializeField] private Animator m_creditsAnimator;
    
    public SECTR_AudioCue m_creditsMusic = null;

    public SECTR_AudioCue m_mazeCallRing;
    private SECTR_AudioCueInstance m_mazeRingInstance;
    public Animator m_teamCallAnimator;                                               //animation for team call
    public Canvas m_teamCallCanvas;
    public Canvas m_distortCanvas;
    public Animator m_distortAnimator;                                                //animation for desktop starting before team call
    public UnityEngine.UI.Button[] m_desktopButtonArray;                                    //necessary for desktop navigation

    [HideInInspector]
    public float m_proCurrentPatience;                             //Pro's current patience level (hit 0 and Pro gets bored)
    const int INITIAL_PACING = 50;                                  //where pacing meter starts.  50 is neutral.
    /// <summary>
    /// This starts Falling and is recomputed every unfrozen frame from the excitement gathered in
    /// that frame.
    /// </summary>
    private TMCFinalShippingGame.PaceState m_curPaceState = PaceState.Falling;      //how fast the pacing meter is dropping due to Pro consuming a successful stim.
    private float m_CurrentPacingValue = INITIAL_PACING;                             //this value controls the pacing meter the player can see. When pacing is 0, Pro gets bored, 100 Pro has found it exciting.
    private int m_proPreviousHealth = 0;                                             //the previous health of Pro (calculated each frame from Pro's current health.  Used to tell if Pro has been damaged.
    private float m_totalPlayTime = 0;                                               //how long the encounter has been running (updates every frame)
    private float m_emotionalPlayTime = 0;                                           //when the game is admitting playtime at the moment (either Pro's patience low or pro's fun level high)
    bool m_jeopardyBonusAwarded = false;                                             //has Pro gotten the 'recovered from jeopardy' bonus.  Resets at the start of a new run.
    bool m_proHealthInJeopardy = false;                                              //is pro's health low enough that he might give a jeopardy bonus if he survives

    public Slider m_proHealthUI;
    public Slider m_pacingUI;
    public Image m_pacingFill;
    public Slider m_patienceUI;
    public Text[] m_StimText;
    public Text m_boredText;
    public Text m_failureText;

    public Animator m_proFaceAnimator;
    public RawImage m_desktopTransition;
    public Text m_playerNameCredits;            //Text box that will display player's name for credits

    //Story bonus stims; indicator whether associated story-level stim has been seen already.
    private bool m_proSawFlight = false;
    private bool m_proSawFloat = false;
    private bool m_proSawRailgun = false;
    private bool m_proSawFireburst = false;
    private bool m_proSawGroupthink = false;
    private bool m_proSawParasite = false;
    private bool m_proSawMindswap = false;
    private bool m_proSawShieldAlly = false;
    private bool m_proSawFireproof = false;
    private bool m_proSawTeleport = false;
    [SerializeField]
    private SpecialDataGroupThink m_exoticGroupThink;
    [SerializeField] 
    private SpecialDataParasite m_exoticParasite;
    [SerializeField]
    private SpecialDataFireProof m_exoticFireproof;
    [SerializeField]
    private SpecialDataTeleportOther m_exoticTeleport;

    [SerializeField, Tooltip("The desktop canvas")]
    private GameObject m_desktopCanvas;

    private int m_stimTextCount = 0;
    private float m_excitementThisFrame;                               //base excitement (after general modifications)for this frame.

    [HideInInspector]
    public int m_ExploredAreas = 0;

    public AnimationCurve m_pacingFalloffSpeed;                        //the speed that the pacing meter decreases.
    public AnimationCurve m_pacingIncreaseSpeed;                        //the speed that the pacing meter accelerates up when something exciting is seen (poorly handled by all other code that modifies pacing).

    private float m_pacingTimer = 0;                                 //at what level of the pacing curve are we?
    private float m_timeLastDamageTaken;                            //calculated at game time, not real time, since this is a cumulative tally of all damage Pro took recently.  Not per-frame.
    private float m_pacePaceMaker;                                     //holds small amounts of elapsed time until pacing meter changes (.1f reset) 
    /// <summary>
    /// Seconds during which banked excitement suspends the pacing falloff. It is capped at 7 and
    /// drains with frame time.
    /// </summary>
    private float m_excitementAccumulatedHoldTime;                    //holds excitement values for disappearing and reappearing friends. 7 seconds max. 
    /// <summary>
    /// While above zero, the meter neither falls nor takes new excitement.
    /// </summary>
    private float m_excitementFreezeTime;                               //Freezes the current pacing meter for this much time (basically the no-resets, or reset when they no longer control the meter)
    private float m_excitementFeedbackTimer;                            //controls the timing of on-screen alerts.
    private int m_stimRepetitionCount;                                  //how many of the same stim you've exhibited in a row.
	private ExcitementStimType m_previousStimType;						//used to add repeated stim excitement once it's multiple repetitions (same as stimperiodcount now, but created for future flexibility and clarity).
    private float m_proReadyToTalkTimer;
    private bool m_proCurrentlyBored;																

    [HideInInspector]												//used to track event feedback
    public bool m_proInjuredSinceLastTreasure;
    private List<LevelTileTrigger>.Enumerator m_levelTriggersIterator;
    private bool m_proReadyToTalk = true;
    /// <summary>
    /// 0.98 accepts only targets within roughly 11 degrees of straight ahead.
    /// </summary>
    private const float m_targetTargetingDotMinimum = 0.98f;                                        //dot product of player's facing to the direction to the player.  Close to 1 means player is looking directly at the target, 0 is 90' left or right, -1 is behind the player.
    private const float m_targetTargetingDistance = 100.0f;                                               //how close the creature has to be to the target before being deemed targeted.

    [SerializeField] private TMCShippingGameStateTitleScreen m_gameStateTitleScreen = new TMCShippingGameStateTitleScreen();
    [SerializeField] private TMCShippingGameStatePlacingCreatures m_gameStatePlacingCreature = new TMCShippingGameStatePlacingCreatures();
    [SerializeField] private TMCShippingGameStatePlacingPatrols m_gameStatePlacingPatrols = new TMCShippingGameStatePlacingPatrols();
    [SerializeField] private TMCShippingGameStatePlacingHealth m_gameStatePlacingHealth = new TMCShippingGameStatePlacingHealth();
    [SerializeField] private TMCShippingGameStatePlacingTiles m_gameStatePlacingTile = new TMCShippingGameStatePlacingTiles();
    [SerializeField] private TMCShippingGameStatePlacingTreasures m_gameStatePlacingTreasure = new TMCShippingGameStatePlacingTreasures();
    [SerializeField] private TMCShippingGameStatePlacingStory m_gameStatePlacingStory = new TMCShippingGameStatePlacingStory();
    [SerializeField] private TMCShippingGameStatePlacingMusicTrigger m_gameStatePlacingMusicTrigger = new TMCShippingGameStatePlacingMusicTrigger();
    [SerializeField] private TMCShippingGameStateSpectating m_gameStateSpectating = new TMCShippingGameStateSpectating();
    [SerializeField] private TMCShippingGameStateGameOver m_gameStateGameOver = new TMCShippingGameStateGameOver();
    [SerializeField] private TMCShippingGameStateSuccess m_gameStateSuccess = new TMCShippingGameStateSuccess();
    [SerializeField] private TMCShippingGameStateLifeTally m_gameStateLifeTally = new TMCShippingGameStateLifeTally();
    [SerializeField] private TMCShippingGameStateDesktop m_gameStateDesktop = new TMCShippingGameStateDesktop();
    [HideInInspector]
    public TMCShippingGameFSM m_shippingGameFSM = new TMCShippingGameFSM(new TMCShippingGameStateTitleScreen.Request());

    [HideInInspector]
    public List<LevelTileTrigger> m_levelTriggers = new List<LevelTileTrigger>(16);

    [SerializeField, TooltipAttribute("Set this to have the game treat this ID as the hero for faction colors")]
    public GroupID m_demoHeroID = null;

    [SerializeField] private SECTR_AudioCue m_editingMusic;
    [SerializeField] private SECTR_AudioCue m_desktopAmbientAudioLoop;
    [NonSerialized] private SECTR_AudioCueInstance m_desktopAmbientAudioInstance = null;

    [SerializeField] private AstarPath m_astar = null;
    [HideInInspector]
    public bool m_needToBuildPaths = false;

    const float RESET_PACING_TIMER = .1f;
    /// <summary>
    /// Damage dealt is totalled in m_accumulatedDamageDealt as a running sum.
    /// </summary>
    public float m_targetCumulativeDamageTaken = 200f;                               //mini-added-feedback system that reports the player's progress with a hit *every time player hits this much, cumulatively*
    private string m_numb = string.Empty;       //switches out interest levels through the feedback pool to make sure we don't run multiple
    private string m_old = string.Empty;
    private string m_exciting = string.Empty;
    public float m_proPatienceTimer = 20;
    public float m_proResponseDelayTime = 10;
    public float m_codaResponseDelayTime = 10;
    private List<UnityEngine.UI.Text> m_textFeedbackQueue = new List<Text>(8);
    public float m_jeopardyBonusHealthPercentage  = 0.2f;    //health bonus for Pro if he survived jeopardy.
    [HideInInspector]
    public List<ExcitementStimType> m_stimTypesEncountered = new List<ExcitementStimType>(8);

    [Tooltip("Alternate Modal dialog for changing a creature's name")]
    public TMCModalTextInputScreen m_editCreatureNameScreen = new TMCModalTextInputScreen();

    //---------- begin code for shipping game -----------------

    public void PlayEditingMusic()
    {
        GlobalManagers.GetInstance().m_VOManager.PlayMusic(m_editingMusic);
    }

    public float GetTargetingDotMinimum()
    {
        return m_targetTargetingDotMinimum;
    }

    public float GetTargetingDistance()
    {
        return m_targetTargetingDistance;
    }

    void Awake()
    {
        List<IFSMStateInterface> allowedShippingStates = new List<IFSMStateInterface>();
        allowedShippingStates.Add(m_gameStateTitleScreen);
        allowedShippingStates.Add(m_gameStatePlacingCreature);
        allowedShippingStates.Add(m_gameStatePlacingPatrols);
        allowedShippingStates.Add(m_gameStatePlacingHealth);
        allowedShippingStates.Add(m_gameStatePlacingTile);
        allowedShippingStates.Add(m_gameStatePlacingTreasure);
        allowedShippingStates.Add(m_gameStatePlacingStory);
        allowedShippingStates.Add(m_gameStatePlacingMusicTrigger);
        allowedShippingStates.Add(m_gameStateSpectating);
        allowedShippingStates.Add(m_gameStateGameOver);
        allowedShippingStates.Add(m_gameStateSuccess);
        allowedShippingStates.Add(m_gameStateLifeTally);
        allowedShippingStates.Add(m_gameStateDesktop);
        // The FSM receives every state object it may enter, and starts ticking from the title
        // screen request.
        m_shippingGameFSM.InitAndStartGameFSM(this, allowedShippingStates);

        // Max health is read once here. Health ratios assume it does not change afterwards.
        m_proMaxHealth = m_demoHero.GetMaxHealth();
        m_proPreviousHealth = m_demoHero.GetCurrentHealth();

        m_UserContentButton.SetActive(false);
        m_LevelLayoutControl = FindObjectOfType<LayoutControl>();
        m_UserContentButtonCom = m_UserContentButton.GetComponent<UserContentButton>();
    }

    void Start()
    {
        m_demoHero.m_bodySockets.AllowCameraStyleRotations();

        //set up the creature renaming screen.
        m_editCreatureNameScreen.InitScreen(GlobalManagers.GetInstance().m_screenManager);

        //listen for load completion and localization changes.
        GlobalManagers subManagers = GlobalManagers.GetInstance();
        subManagers.m_eventsManager.RegisterDelegatePostLoadEvents(OnPostLoad);
        SetLocalizedText();
        subManagers.m_eventsManager.RegisterDelegateLocalizationChanged(SetLocalizedText);
    }

    private void SetLocalizedText()
    {
        m_LevelLayoutControl.UpdateToolsLocalization();
        m_LevelLayoutControl.UpdateBuildLocalization();
        m_ExcitementValues.UpdateLocalizedLabels();
        m_LevelLayoutControl.UpdateDesktopLocalization();
        m_numb = UtilityMethods.GetLocalizedString("NUMB");
        m_old = UtilityMethods.GetLocalizedString("GETTING_OLD");
        m_exciting = UtilityMethods.GetLocalizedString("EXCITING");
    }

    void OnPostLoad(TMCPostLoadEvent notedEvent)
    {
        switch (notedEvent)
        {
            case TMCPostLoadEvent.EverythingFullyLoaded:
                // Set hero group id override on shipping game start
                GroupID.s_overrideHeroID = m_demoHeroID;
                //get the hero armed and loaded.
                WorldManager.s_playerInventory.AddGroupIDToInventory(m_demoHeroID);
                
                GlobalManagers subManagers = GlobalManagers.GetInstance();
                subManagers.m_SaveLoadManager.InitiateSave();
                // A save is started before the inhibitor is added, so it is queued while saving is
                // still allowed.
                subManagers.m_SaveLoadManager.AddSaveInhibitor(this);

                PlayerArrivalInMap();
                break;
            default:
                break;
        }
    }

    private void OnDisable()
    {
        // The hero colour override is cleared whenever this object is disabled, so it does not
        // leak into other scenes.
        GroupID.s_overrideHeroID = null;
        //if we are shutting down the app, we might as well let the manager clean itself up.
        if (GlobalManagers.AreShuttingDown())
        {
            return;
        }
    }

    public void UpdateFinalShippingGame(float deltaSeconds)
    {
        m_shippingGameFSM.TickFSM(deltaSeconds);

        UpdateUI(deltaSeconds);

        // Once the countdown reaches zero, Pro may talk again. The timer is not clamped, so it can
        // sit slightly below zero.
        if (m_proReadyToTalkTimer <= 0)
        {
            m_proReadyToTalk = true;
        }
        else
        {
            m_proReadyToTalkTimer -= deltaSeconds;
        }

        m_LevelLayoutControl.UpdateLayoutControl(deltaSeconds);

        // Pro's editing commentary waits for its countdown and plays once. The ready flag is then
        // cleared until it is armed again.
        if (m_proEditVOReady)
        {
            if (m_proEditVOTimer < 0)
            {
                GlobalManagers gm = GlobalManagers.GetInstance();
                TMCNarrativeThreadManager narrativeThreadManager = gm.m_narrativeThreadManager;
				narrativeThreadManager.PlayNarrativeAction(m_proEditVO, narrativeThreadManager.GetNextUnplayedActionPrefab(m_proEditVO), null, null, null);
                m_proEditVOReady = false;
            }
            else
            {
                m_proEditVOTimer -= deltaSeconds;
            }
        }
        UpdateDesktop();
    }

    public void UpdateDesktop()
    {
        // Desktop input is handled only while the desktop canvas is shown.
        if (!m_desktopCanvas.activeSelf)
        {
            return;
        }
        //Incoming call from Maze
        if (m_incomingCall.activeSelf)
        {
            if (TMCInputManager.IsAttemptingMenuSelect())
            {
                PlayTeamCallVO();
                m_incomingCall.SetActive(false);                    //turn off the button
                m_mazeVideoCall.SetActive(true);                    //show the video call
            }
            return;
        }

        // Keyboard and pad navigation is skipped while a modal is open, so it does not fight the
        // dialog for input. It defaults to the first desktop button.
        if (!GlobalManagers.GetInstance().m_screenManager.IsAnyModalActive())
        {
            TMCInputManager.UpdateNavigationInputForUI(m_desktopButtonArray[0], null);          //default
        }
    }

    void UpdateUI(float deltaSeconds)
    {
        m_excitementFeedbackTimer -= deltaSeconds;
        // On-screen stim alerts are released one at a time, with at least 0.25 s between them, so
        // a burst of stims plays as a staggered sequence.
        if (m_excitementFeedbackTimer <= 0 && m_textFeedbackQueue.Count > 0)
        {
            Text feedBack = m_textFeedbackQueue[0];
            feedBack.transform.animation.Play();
            m_textFeedbackQueue.Remove(feedBack);
            m_excitementFeedbackTimer = 0.25f;
        }

        int currentHealth = m_demoHero.GetCurrentHealth();
        // This is a ratio from 0 to 1, so the slider must use a 0..1 range. The jeopardy
        // comparisons below read this slider value as a health fraction.
        m_proHealthUI.value = currentHealth / m_proMaxHealth;

        // Health lost since the last frame. Healing gives a negative number and triggers nothing.
        int damageTaken = m_proPreviousHealth - currentHealth;
        const float DAMAGE_COOLDOWN = 1f;
        float currentTime = GlobalManagers.s_appSimTimeSinceStartup;
        // Damage excitement is rate-limited to once per DAMAGE_COOLDOWN (1 s) of app sim time. A
        // burst of hits within a second counts once, and every further hit in that second is
        // dropped rather than queued.
        if ((damageTaken > 0) && (currentTime - m_timeLastDamageTaken > DAMAGE_COOLDOWN))
        {
            PassInExcitement(m_ExcitementValues.m_damageTaken);
            m_proInjuredSinceLastTreasure = true;
            m_timeLastDamageTaken = currentTime;
        }

        // The jeopardy bonus pays once per run. It is awarded only after health first dropped
        // below the threshold (0.2 of max by default) and then climbed back above it.
        if (!m_jeopardyBonusAwarded && m_proHealthInJeopardy && (m_proHealthUI.value > m_jeopardyBonusHealthPercentage))
        {
            PassInExcitement(m_ExcitementValues.m_jeopardyBonus);
            m_jeopardyBonusAwarded = true;
            m_proHealthInJeopardy = false;
        }

        // This check runs after the bonus test above, so a frame that dips below the threshold can
        // only arm the bonus. It cannot also pay it out in the same frame.
        if (m_proHealthUI.value < m_jeopardyBonusHealthPercentage)
        {
            m_proHealthInJeopardy = true;
        }
        m_proPreviousHealth = currentHealth;

        if (m_demoHero.gameObject.activeInHierarchy)
        {
            //this three-statement begin is additive in the sense that it does not reduce the time if the player isn't playing the game (desktop or edit mode)
            m_totalPlayTime += deltaSeconds;

            m_excitementFreezeTime = Mathf.Max(0, m_excitementFreezeTime - deltaSeconds);

            //if we are frozen in time, continue to the next frame.
            if (m_excitementFreezeTime > 0)
            {
                //when frozen in time, there generally should not be any excitement anyway.
                m_excitementThisFrame = 0;
                return;
            }

            //clamp accumulated excitement to 7 seconds, subtract the time this frame.
            m_excitementAccumulatedHoldTime = Mathf.Clamp(m_excitementAccumulatedHoldTime - deltaSeconds, 0, 7.0f);

            //this all starts with an optimistic setting of the pace state being the first one (Rising)
            m_curPaceState = (m_excitementThisFrame > 0) ? PaceState.Rising : PaceState.Falling;
            m_pacePaceMaker += deltaSeconds;
            // Pacing only moves in steps of RESET_PACING_TIMER (0.1 s). For example, 0.25 s of
            // stored time gives 2.5 ticks. Two whole ticks are applied and the 0.05 s remainder
            // carries over to the next frame.
            float numOfPacingTicks = m_pacePaceMaker / RESET_PACING_TIMER;
            // While excitement is still being held, the curve position stays pinned at 0, so the
            // falloff restarts from the start of the curve once the hold runs out. Otherwise it
            // keeps advancing with play time, so longer stretches without excitement read further
            // along the falloff curve.
            m_pacingTimer = m_excitementAccumulatedHoldTime > 0 ? 0 : m_pacingTimer += deltaSeconds;  //when there's leftover excitement, use this resetting timer to don't increment the pacing curve until we're out of the pause state.
            if (numOfPacingTicks >= 1.0f)
            {
                // The leftover is taken from the fractional tick count, while the loop below
                // applies only whole ticks. This keeps the sub-tick remainder out of the applied
                // falloff for this frame.
                m_pacePaceMaker = m_pacePaceMaker - numOfPacingTicks * RESET_PACING_TIMER;
                //if the last frame had no positive excitement, then we are just falling back to neutral
                if (m_curPaceState == PaceState.Falling)
                {
                    // Each whole tick adds one evaluation of the falloff curve at the current
                    // curve position. The result is clamped to 0..100 (INITIAL_PACING * 2), so a
                    // negative curve value pulls the meter toward 0 and never below it.
                    for (int curTick = 0; curTick < Mathf.FloorToInt(numOfPacingTicks); ++curTick)
                    {
                        AnimationCurve curve = m_pacingFalloffSpeed;
                        float newValue = curve.Evaluate(m_pacingTimer);
                        m_CurrentPacingValue = Mathf.Clamp(m_CurrentPacingValue + newValue, 0, INITIAL_PACING * 2);
                    }
                }
            }
            m_pacingUI.value = m_CurrentPacingValue;
            m_pacingFill.color = Color.Lerp(Color.red, Color.green, m_CurrentPacingValue / 100.0f);

            // An empty meter drains patience at 1.5 per second and counts the time against the
            // emotional score. A full meter below restores patience at the same rate and counts
            // the time in favour.
            if (m_CurrentPacingValue <= 0)
            {
                m_emotionalPlayTime -= Time.deltaTime;
                m_proCurrentPatience -= (deltaSeconds * 1.50f);
                m_patienceUI.value = m_proCurrentPatience;
                m_proFaceAnimator.SetFloat("Patience", m_proCurrentPatience);
                m_boredText.animation[m_boredText.animation.clip.name].speed = 1;
                m_boredText.animation.Play();
            }
            else if (m_CurrentPacingValue >= 100)
            {
                m_emotionalPlayTime += deltaSeconds;
                m_proCurrentPatience += (deltaSeconds * 1.50f);
                m_patienceUI.value = m_proCurrentPatience;
                m_proFaceAnimator.SetFloat("Patience", m_proCurrentPatience);
            }
            else
            {
                // Between the two extremes, the bored text animation is rewound and paused, so it
                // restarts from its first frame the next time the meter empties.
                m_boredText.animation[m_boredText.animation.clip.name].time = 0;
                m_boredText.animation[m_boredText.animation.clip.name].speed = 0;
            }

            PlayProPacingResponse();

            //reset this frame's excitement to 0
            m_CurrentPacingValue = m_CurrentPacingValue + m_excitementThisFrame;
            m_excitementThisFrame = 0f;
        }
    }

    public void PassInDamage(BodyComponentNPC perpetrator, int damageAmount)
    {
        if (perpetrator == m_demoHero)
        {
            m_accumulatedDamageDealt = m_accumulatedDamageDealt + damageAmount;
            PassInExcitement(m_ExcitementValues.m_damageDealt);
        }
    }

    public bool CheckInjuryForTreasure()
    {
        if (m_proInjuredSinceLastTreasure)
        {
            m_proInjuredSinceLastTreasure = false;
            return true;
        }
        return false;
    }

    public void PassInExcitement(TMCProExcitementVal excitement)
    {
        TrackEncounteredStims(excitement);
        int excitementBonus = 0;

        if (excitement.m_changeOfPace)
        {
			// A change-of-pace stim of the same type as the previous one grows the repetition
			// count, which becomes the bonus passed to the excitement value. A different type
			// resets the count to 0. For example, three identical stims in a row pass bonuses of 1
			// and then 2 after the first.
			m_stimRepetitionCount = (excitement.m_excitementType == m_previousStimType) ? m_stimRepetitionCount + 1 : 0;
			excitementBonus = m_stimRepetitionCount;
        }

        float pauseTime, interestLevel;
        float curExcitement = excitement.GetProExcitement(excitementBonus, m_demoHero, m_previousStimType, out pauseTime, out interestLevel);

        // Normal stims are banked into this frame's excitement and extend the hold time. A reset
        // stim instead overwrites the meter directly, clears any hold and adds to the freeze time.
        if (!excitement.m_resetExcitement)
        {
            //addition to held pacing, but they don't react yet (until pause timer).
            m_excitementThisFrame += curExcitement;
            m_excitementAccumulatedHoldTime += pauseTime;
        }
        else
        {
            //set it at this level no matter what.
            m_CurrentPacingValue = excitement.m_excitementAmount;
            m_excitementAccumulatedHoldTime = 0;
            m_excitementFreezeTime += excitement.m_timeBuffer;
        }

        // The slot is taken before the queue is updated. If the queue holds more entries than
        // there are slots, a slot still waiting to play gets its text overwritten.
        Text stimText = m_StimText[m_stimTextCount];

        // An interest level of exactly 0 is Numb, any value above 0 up to 0.5 is Old, and anything
        // above 0.5 is Excited. Each level picks the colour and suffix of the feedback text.
        ProInterestLevel proInterest = (interestLevel <= .5f) ? (interestLevel == 0 ? ProInterestLevel.Numb : ProInterestLevel.Old) : ProInterestLevel.Excited;

        string message = excitement.m_localizedLabel;
        string displayMessage = proInterest == ProInterestLevel.Numb ? "<color=red>" + message + m_numb + "</color>" :
                                proInterest == ProInterestLevel.Old ? "<color=yellow>" + message + m_old + "</color>" : "<color=green>" + message + m_exciting + "</color>";

        // Pro only reacts when not already waiting out a response delay. If he does speak, talking
        // is blocked for the Coda or Pro delay time. If he stays silent, the existing timer is
        // kept.
        if (m_proReadyToTalk)
        {
            m_proReadyToTalk = excitement.ProResponseToExcitement(proInterest, m_previousStimType, m_demoHero, m_codaIsPlayingGame) ? false : true;
            float responseTime = m_codaIsPlayingGame ? m_codaResponseDelayTime : m_proResponseDelayTime;
            m_proReadyToTalkTimer = m_proReadyToTalk ? m_proReadyToTalkTimer : responseTime;
        }

		// Only change-of-pace stims become the previous type. Other stims leave the repetition
		// chain untouched.
		m_previousStimType = excitement.m_changeOfPace ? excitement.m_excitementType : m_previousStimType;
        stimText.text = displayMessage;
        // During Coda's playthrough the text is still written, but it is neither queued nor
        // advanced. The same text slot is reused each time.
        if (!m_codaIsPlayingGame)
        {
            m_textFeedbackQueue.Add(stimText);
            // The stim text slots are used round-robin. With four slots, the index cycles 0, 1, 2,
            // 3, 0.
            m_stimTextCount = m_stimTextCount + 1 >= m_StimText.Length ? 0 : m_stimTextCount + 1;
        }
    }

    private bool GetProReadyToTalk()
    {
        // Pro can talk only once his own delay has passed and no voice line is currently playing.
        bool allVOSilent = !GlobalManagers.GetInstance().m_VOManager.IsAnyVOInProgress(true);
        return m_proReadyToTalk && allVOSilent; 
    }

    private bool PlayGenericProResponse(bool isPositive)
    {
        bool messageSent = false;

        GlobalManagers gm = GlobalManagers.GetInstance();
        TMCNarrativeThreadManager narrativeThreadManager = gm.m_narrativeThreadManager;
        TMCNarrativeThread responseNarrativeThread = null;
        if (isPositive)
        {
            responseNarrativeThread = m_codaIsPlayingGame ? m_codaFunVO : m_proFunVO;
        }
        else
        {
            responseNarrativeThread = m_codaIsPlayingGame ? m_codaBoredVO : m_proBoredVO;
        }

        TMCNarrativeAction nextAction = narrativeThreadManager.GetNextUnplayedActionPrefab(responseNarrativeThread);
        messageSent = narrativeThreadManager.PlayNarrativeAction(responseNarrativeThread, nextAction);

        return messageSent;
    }

    private void PlayProPacingResponse()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        TMCNarrativeThreadManager narrativeThreadManager = gm.m_narrativeThreadManager;

        //Speechfest hasn't happened before at this pacing point
        if (m_CurrentPacingValue <= 0 && !m_proCurrentlyBored)
        {
            if (GetProReadyToTalk() && !m_demoHero.GetBrain().IsInCombat())
            {
                // A line that played blocks talking for the response delay. A line that failed
                // leaves Pro free to try again next frame.
                m_proReadyToTalk = PlayGenericProResponse(false) ? false : true;               //if this succeeded, don't currently talk.
                float responseTime = m_codaIsPlayingGame ? m_codaResponseDelayTime : m_proResponseDelayTime;
                m_proReadyToTalkTimer = m_proReadyToTalk ? m_proReadyToTalkTimer : responseTime;

                m_proCurrentlyBored = true;
            }

        }
        //speechfest hasn't happened before at this pacing point
        else if (m_CurrentPacingValue >= 100)
        {
            if (GetProReadyToTalk())                    
            {
                m_proReadyToTalk = PlayGenericProResponse(true) ? false : true;           //if this succeeded, don't currently talk.
                float responseTime = m_codaIsPlayingGame ? m_codaResponseDelayTime : m_proResponseDelayTime;
                m_proReadyToTalkTimer = m_proReadyToTalk ? m_proReadyToTalkTimer : responseTime;

                // Hitting full pacing while bored clears the bored state without the recovery line
                // playing.
                m_proCurrentlyBored = false;                                                  //change which category of message gets played when pacing falls to 0.  Doesn't affect recording whether pro has mentioned this response.
            }
        }
        //Pro was bored and no longer is.
        else if (m_proCurrentlyBored && m_CurrentPacingValue > 0 && GetProReadyToTalk())
        {
            TMCNarrativeThread proLossThread = m_codaIsPlayingGame ? m_codaNotBoredAnymoreVO : m_proNotBoredAnymoreVO;

            m_proReadyToTalk = narrativeThreadManager.PlayNarrativeAction(proLossThread, narrativeThreadManager.GetNextUnplayedActionPrefab(proLossThread)) ? false : true;
            float responseTime = m_codaIsPlayingGame ? m_codaResponseDelayTime : m_proResponseDelayTime;
            m_proReadyToTalkTimer = m_proReadyToTalk ? m_proReadyToTalkTimer : responseTime;

            m_proCurrentlyBored = false;
        }
    }

    //this is used to provide a score on the teamcall as well as be the basis of gold, silver, bronze results, therefore curve is designed to have weight and be forgiving to different play styles. 
    public int EvaluatePlaythrough()
    {
        int result = 0;
        // m_totalPlayTime only grows while the hero is active in the hierarchy.
        float value = m_emotionalPlayTime / m_totalPlayTime;
        if (value > .7f)
        {
            result = 9;
        }
        else if (value >= .5f)
        {
            result = 8;
        }
        else if (value >= .2f)
        {
            result = 7;
        }
        else if (value >= 0.0f)
        {
            result = 6;
        }
        else if (value >= -.1f)
        {
            result = 5;
        }
        else if (value >= -.3f)
        {
            result = 4;
        }
        else if (value >= -.4f)
        {
            result = 3;
        }
        else if (value >= -.5f)
        {
            result = 2;
        }
        else if (value >= -.65f)
        {
            result = 1;
        }
        else if (value >= -.8f)
        {
            result = 0;
        }
        return result;
    }

    public void EnsureThatPathsAreBuilt()
    {
        // The pathfinding graph is rescanned only when a change has flagged it, and the flag is
        // cleared first.
        if(m_needToBuildPaths)
        {
            m_needToBuildPaths = false;
            m_astar.Scan();
        }
    }

    //remove all artifacts of the last playthrough
    public void ResetGame()
    {
        // 50 is the neutral starting point of the pacing meter.
        m_CurrentPacingValue = 50;
        m_ExploredAreas = 0;
        m_jeopardyBonusAwarded = false;
        m_proHealthInJeopardy = false;
        // Patience, its slider maximum and the face animator all restart at the full patience
        // timer.
        m_patienceUI.maxValue = m_proPatienceTimer;
        m_proCurrentPatience = m_proPatienceTimer;
        m_patienceUI.value = m_proPatienceTimer;
        m_excitementAccumulatedHoldTime = 0;

    	m_previousStimType = ExcitementStimType.None;

        m_proFaceAnimator.SetFloat("Patience", m_proPatienceTimer);
        m_stimTypesEncountered.Clear();
        m_pacingTimer = 0;
        m_emotionalPlayTime = 0;
        m_totalPlayTime = 0;
        m_stimRepetitionCount = 0;
        m_proCurrentlyBored = false;

        m_proSawFlight = false;
        m_proSawFloat = false;
        m_proSawRailgun = false;
        m_proSawFireburst = false;

        m_proSawGroupthink = false;
        m_proSawParasite = false;
        m_proSawMindswap = false;
        m_proSawShieldAlly = false;

        m_proSawFireproof = false;
        m_proSawTeleport = false;

        m_proReadyToTalkTimer = 0;
        // Every trigger is re-armed before the list is emptied. Triggers register themselves again
        // for the next run.
        m_levelTriggersIterator = m_levelTriggers.GetEnumerator();
        while (m_levelTriggersIterator.MoveNext())
        {
            m_levelTriggersIterator.Current.m_triggered = false;
        }
        m_levelTriggers.Clear();
    }

    public string GetDebugInfoForShippingGame()
    {
        string debugText = "=== FinalShippingGame ===\n";
        debugText += m_LevelLayoutControl.GetLayoutControlDebugInfo();
        debugText += "\tExploredAreas: " + m_ExploredAreas.ToString() + "\n";
        debugText += m_shippingGameFSM.DoGameFSMDebugInfo();
        return debugText;
    }

    public bool IsGameInProgress()
    {
        return m_gameStateSpectating == m_shippingGameFSM.GetCurrentGameState();
    }

    public bool IsPlacementInProgress()
    {
        TMCShippingGameState currentGameState = m_shippingGameFSM.GetCurrentGameState();
        return ((m_gameStatePlacingCreature == currentGameState) || (m_gameStatePlacingTile == currentGameState) || (m_gameStatePlacingPatrols == currentGameState) || (m_gameStatePlacingHealth == currentGameState) ||
            (m_gameStatePlacingTreasure == currentGameState) || (m_gameStatePlacingStory == currentGameState) || (m_gameStatePlacingMusicTrigger == currentGameState));
    }

    private void TrackEncounteredStims(TMCProExcitementVal excitementStim)
    {
        if (m_stimTypesEncountered.Contains(excitementStim.m_excitementType) == false)
        {
            m_stimTypesEncountered.Add(excitementStim.m_excitementType);
        }
    }

    public void SetCurrentUI(GameObject currentUI)
    {
        if (m_currentEditUI)
        {
            m_currentEditUI.SetActive(false);
        }

        m_currentEditUI = currentUI;
        if (currentUI)
        {
            currentUI.SetActive(true);
        }
    }

    public void ToggleCurrentUI(bool on)
    {
        if (m_currentEditUI)
        {
            m_currentEditUI.SetActive(on);
        }
    }

    //Pro refuses to ship the game; send the player back to creature placement.
    public void RefuseSuccess()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        TMCNarrativeThreadManager narrativeThreadManager = gm.m_narrativeThreadManager;

		narrativeThreadManager.PlayNarrativeAction(
			m_proRefuseShippingVO,
			narrativeThreadManager.GetNextUnplayedActionPrefab(
				m_proRefuseShippingVO
			), 
			null, 
			null, 
			GetEditVOReady
		);
        m_LevelLayoutControl.ForceCreaturePlacement();
    }

    private void GetEditVOReady(TMCNarrativeAction actionFinished)
    {
        m_proEditVOReady = true;
        m_proEditVOTimer = 5.0f;
    }

    //queue Pro's editing commentary to play almost immediately.
    public void GetEditVOReadyImmediate()
    {
        m_proEditVOReady = true;
        m_proEditVOTimer = .1f;
    }

    //---------- begin shipping stuff -------------------
    public void OnShipItButtonPressed()
    {
        // An empty title falls back to the localized default before the naming dialog opens.
        if (m_LevelLayoutControl.m_layoutGameTitle.Length == 0)
        {
            m_LevelLayoutControl.m_layoutGameTitle = UtilityMethods.GetLocalizedString("GameTitle");
        }

        GlobalManagers.GetInstance().m_screenManager.ShowTextInputDialogue(m_LevelLayoutControl.m_nameLayoutScreen,
            m_LevelLayoutControl.m_layoutGameTitle, string.Empty, TMCStrings.GAME_TITLE, UtilityMethods.GetLocalizedString("EPISODE_1"), AfterGameNameInputFinished);

        m_LevelLayoutControl.SetPlacementMode(PlacementMode.Desktop);
    }

    void AfterGameNameInputFinished(TMCModalTextInputScreen finishedTextInput, bool wasCanceled, string harvestedText)
    {
        // The layout is saved under whatever text comes back, whether or not the dialog was
        // cancelled.
        m_LevelLayoutControl.SaveDefaultLayout(harvestedText);
        m_LevelLayoutControl.SetControlsUIActive(false);
        TMCVOManager voManager = GlobalManagers.GetInstance().m_VOManager;
        voManager.MuteNonSequenceBusses(false);
        voManager.StopMusic();
        StartCoroutine("DesktopTransition");
    }

    public void ExitCodaPlaythrough()
    {
        m_LevelLayoutControl.SetPlacementMode(PlacementMode.Desktop);
        m_LevelLayoutControl.SetControlsUIActive(false);
        TMCVOManager voManager = GlobalManagers.GetInstance().m_VOManager;
        voManager.MuteNonSequenceBusses(false);
        voManager.StopMusic();
        m_streamingScript.ExitStream();

        StartCoroutine("DesktopTransition");        
        m_codaIsPlayingGame = false;
    }
         
    //this routine seems more like a series of actions the shipping game controller should be doing, not a weird delegate chain that you attach by referencing a local object.
    private IEnumerator DesktopTransition()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        m_LevelLayoutControl.m_gameSuccessCanvas.SetActive(false);

        //if it's the first time playing, then do the vid + out, then do the wipe
        bool firstTime = WorldManager.s_playerInventory.m_playerHasFinishedGame ? false : true;
        if (firstTime)
        {
            // Desktop buttons stay disabled until the wipe animation calls EnableDesktopButtons.
            for (int i = 0; i < m_desktopButtonArray.Length; ++i)
            {
                m_desktopButtonArray[i].interactable = false;
            }
            WorldManager.s_playerInventory.m_playerHasFinishedGame = true;
            gm.m_SaveLoadManager.InitiateSave();
            m_LevelLayoutControl.MaximizeProFaceView();

            float unused;
            // The layout is cleared only after the save completes, so the saved data is not
            // changed while it is being written.
            while (gm.m_SaveLoadManager.IsSaveLoadInProgress(out unused))
            {
                yield return null;
            }

            m_LevelLayoutControl.ClearLayout();
            m_exitTunnel.transform.parent.animation.Play();

            SECTR_AudioCue cue = m_proShippingVO.m_audioCue;
            gm.m_narrativeThreadManager.PlayNarrativeAction(m_scriptedReduxThread, m_proShippingVO);
            // The tunnel fades over the last 3 of these 8 real-time seconds, and is held white
            // until then. Real time is used so that a paused or scaled timescale cannot stall the
            // fade.
            float timer = 8;
            while (timer > 0)
            {
                m_exitTunnel.materials[0].SetColor("_Color", Color.Lerp(Color.white, Color.black, Mathf.Clamp01(timer / 3)));
                timer -= UtilityMethods.GetSafeDeltaRealTime();
                yield return null;
            }

            // The coroutine waits until Pro's shipping line has finished before moving on.
            while (TMCVOManager.IsCueInProgress(cue))
            {
                yield return null;
            }


            float foo;
            while (gm.m_SaveLoadManager.IsSaveLoadInProgress(out foo))
            {
                yield return null;
            }
        }
        else
        {
            float foo;
            while (gm.m_SaveLoadManager.IsSaveLoadInProgress(out foo))
            {
                yield return null;
            }
            m_LevelLayoutControl.ClearLayout();
        }

        // ReadPixels must run after rendering has finished, so the capture waits for the end of
        // the frame. The captured screen then becomes the image the desktop wipe animates away.
        yield return new WaitForEndOfFrame();

        //transition to desktop for Pro alone
        Texture2D newTex = new Texture2D(Screen.width, Screen.height);
        newTex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        newTex.Apply();

        m_desktopTransition.texture = newTex;
        m_LevelLayoutControl.EndProFaceView();
        m_LevelLayoutControl.m_playerCamera.targetTexture = null;

        m_LevelLayoutControl.m_playerWindow.enabled = false;
        m_LevelLayoutControl.m_windowCamera.enabled = false;

        SetCurrentUI(m_desktopCanvas);
        StartDesktopAmbientAudio();

        m_desktopTransition.gameObject.SetActive(true);

        Animator anim = m_desktopTransition.GetComponent<Animator>();
        // Unscaled time lets the wipe play even if game time is paused.
        anim.updateMode = AnimatorUpdateMode.UnscaledTime;
        anim.SetTrigger("TransitionOut");
        UtilityMethods.LockPlayerCursorToMouseLook(false);   //release the mouse cursor for this part of the transition.

        // The ring starts 4 real seconds after the wipe, and only until the player has listened to
        // the voicemail. That flag is saved after the call.
        if (!WorldManager.s_playerInventory.m_playerHasCheckedMazeVoicemail)
        {
            yield return UtilityMethods.WaitForRealtimeSeconds(this, 4.0f);
            m_mazeRingInstance = SECTR_AudioSystem.Play(m_mazeCallRing, Vector3.zero, false);
            m_incomingCall.SetActive(true);
        }
        gm.m_steamManager.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_THEMAGICCIRCLE);
    }

    //this happens after the desktop wipe animation has competely executed.
    public void EnableDesktopButtons()
    {
        for (int i = 0; i < m_desktopButtonArray.Length; ++i)
        {
            m_desktopButtonArray[i].interactable = true;
        }
    }

    public void StartDesktopAmbientAudio()
    {
        // This guard keeps a second ambient loop from starting if one is already playing.
        if (!m_desktopAmbientAudioInstance)
        {
            m_desktopAmbientAudioInstance = SECTR_AudioSystem.Play(m_desktopAmbientAudioLoop, WorldManager.s_PlayerObject.transform,Vector3.zero, true);
        }
    }

    public void StopDesktopAmbientAudio()
    {
        if (m_desktopAmbientAudioInstance)
        {
            m_desktopAmbientAudioInstance.Stop(false);
        }
    }

    public void PlaySuccessVO()
    {
    }

    //answering Maze's call plays the voicemail
    public void PlayTeamCallVO()
    {
        // The ring instance is stopped here. It is only created when the call button is shown.
        m_mazeRingInstance.Stop(true);
        GlobalManagers gm = GlobalManagers.GetInstance();
        gm.m_narrativeThreadManager.PlayNarrativeAction(m_scriptedReduxThread, m_mazeCallVO, null, null, AfterMazeVoicemail);
    }

    void AfterMazeVoicemail(TMCNarrativeAction actionThatJustGotCompleted)
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        // The voicemail chains into the team call, and the team call chains into the finale pause
        // and then the credits.
        gm.m_narrativeThreadManager.PlayNarrativeAction(m_scriptedReduxThread, m_teamCallVO, null, null, AfterTeamCall);
        m_teamCallCanvas.enabled = true;
        m_teamCallAnimator.SetTrigger("TeamCall");
        m_distortCanvas.enabled = true;
        m_distortAnimator.SetTrigger("DesktopDistort");
        WorldManager.s_playerInventory.m_playerHasCheckedMazeVoicemail = true;
        gm.m_SaveLoadManager.InitiateSave();
}

    void AfterTeamCall(TMCNarrativeAction actionThatJustGotCompleted)
    {
        StopDesktopAmbientAudio();
        // The credits start 3 real seconds later, through FinalePause.
        StartCoroutine("FinalePause");   //allow the camera fade to
    }

    void Credits()
    {
        m_distortCanvas.enabled = false;
        m_mazeVideoCall.SetActive(false);
        m_teamCallCanvas.enabled = false;
        m_credits.enabled = true;
        m_playerNameCredits.text = GlobalManagers.GetInstance().m_steamManager.GetPersonaName();                                //set player's name for credits
        m_creditsAnimator.SetTrigger("RollCredits");
        GlobalManagers.GetInstance().m_VOManager.PlayMusic(m_creditsMusic);
        StopDesktopAmbientAudio();
    }

    private void PlayerArrivalInMap()
    {
        // A returning player who has already finished goes straight to the desktop. A new player
        // hears the welcome line first, and the content button appears only after it.
        if (WorldManager.s_playerInventory.m_playerHasFinishedGame)
        {
            DoUserContentPreparation(false);
            SetCurrentUI(m_desktopCanvas);
            StartDesktopAmbientAudio();
            m_LevelLayoutControl.SetPlacementMode(PlacementMode.Desktop);                       
        }
        else
        {
            SetCurrentUI(null);
            StopDesktopAmbientAudio();

            GlobalManagers gm = GlobalManagers.GetInstance();
            gm.m_narrativeThreadManager.PlayNarrativeAction(m_scriptedReduxThread, m_proWelcomeVO, null, null, AfterWelcomeCompleted);
		}
	}

	private void AfterWelcomeCompleted(TMCNarrativeAction actionThatJustGotCompleted)
	{
		m_UserContentButton.SetActive(true);

		MenuInput.s_instance.SetupNavigationMap();
	}

    private void StartedEditing()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        TMCNarrativeThreadManager narrativeThreadManager = gm.m_narrativeThreadManager;
        narrativeThreadManager.PlayNarrativeAction(m_scriptedReduxThread, m_proSampleExperienceVO);

		// If a saved layout exists, the player is asked whether to load it. Declining keeps the
		// current layout.
		m_LevelLayoutControl.CheckForLayoutFile(ref m_LevelLayoutControl.m_layoutFileToLoad, TMCStrings.LAYOUT_FILEDETECTED, OnLayoutFileConfirmedUponStart, true);
	}

	private void OnLayoutFileConfirmedUponStart(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
	{
		if (!wasCanceled)
		{
			GlobalManagers.GetInstance().m_SaveLoadManager.LoadLayout(m_LevelLayoutControl.m_layoutFileToLoad);
		}
    }

    private void OnLoadLayoutConfirmed(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
    {
        // Declining the load on the desktop path restarts the editor only for a player who has
        // finished the game.
        if (wasCanceled)
        {
            if (WorldManager.s_playerInventory.m_playerHasFinishedGame)
            {
                ReplayLevelEditor();
            }
        }
        else
        {
            GlobalManagers.GetInstance().m_SaveLoadManager.LoadLayout(m_LevelLayoutControl.m_layoutFileToLoad);
        }
    }

    public void StartProPlaythrough()
    {
    }

    public void SaveUserGeneratedLayout(ES2Writer activeWriter, string savedInstanceID)
    {
        m_LevelLayoutControl.SaveComponent(activeWriter, savedInstanceID);
    }

    public void PreLoadUserGeneratedLayout()
    {
        m_LevelLayoutControl.PreLoadComponent();
    }

    public void LoadUserGeneratedLayout(ES2Reader activeReader, string savedInstanceID)
    {
        m_LevelLayoutControl.LoadComponent(activeReader, savedInstanceID);
    }

    public void PostLoadUserGeneratedLayout()
    {
        m_LevelLayoutControl.PostLoadComponent();
    }

	public void OnDesktopClickOverworld()
	{
        GlobalManagers.GetInstance().m_screenManager.ShowModalDialogue(TMCStrings.DESKTOP_OVERWORLDCONFIRMATION, 
			TMCModalDialogueScreen.Purpose.Query, OnOverworldConfirmed);
    }

	private void OnOverworldConfirmed(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
	{
		if (!wasCanceled)
		{
			GlobalManagers.GetInstance().LoadLevelWithPROgress("Utility-ContinueHoldingPen", true, false);
		}
    }

	public void OnDesktopClickLevelEditor()
	{
		StopDesktopAmbientAudio();
        SetCurrentUI(null);  
		m_LevelLayoutControl.ExitWindowedMode();
		// With no layout file present, no dialog is shown and the editor starts at once.
		if (!m_LevelLayoutControl.CheckForLayoutFile(ref m_LevelLayoutControl.m_layoutFileToLoad, TMCStrings.LAYOUT_FILEDETECTED, OnLoadLayoutConfirmed, true))
        {
	        ReplayLevelEditor();
		}
    }

    //codadesktop button
    public void OnDesktopClickCodaStreaming()
    {
        // Coda streaming requires an existing layout. Without one, the click does nothing.
        if (m_LevelLayoutControl.CheckForLayoutFile(ref m_LevelLayoutControl.m_layoutFileToLoad, TMCStrings.LAYOUT_FILEDETECTED, null, false))
        {
            StopDesktopAmbientAudio();
            m_codaIsPlayingGame = true;
            // Stopping the transition keeps a pending desktop wipe or incoming call from firing
            // during the stream.
            StopCoroutine("DesktopTransition");
            m_LevelLayoutControl.ClearLayout();

            GlobalManagers gm = GlobalManagers.GetInstance();
            gm.m_SaveLoadManager.LoadLayout(m_LevelLayoutControl.m_layoutFileToLoad);
            m_streamingScript.IconClicked();
        }
    }
	
	private void ReplayLevelEditor()
	{
		StopCoroutine("DesktopTransition");
		m_LevelLayoutControl.ClearLayout();
		m_LevelLayoutControl.SetPlacementMode(PlacementMode.Tiles);
	}

	//calls the stream setup only after pathfinding has been run, the game is fully placed, and prelims set by the stream script.
	public void CodaStreamIntroFinished(TMCNarrativeAction finishedAction)
	{
		// Paths are built before the stream cover fades, so creatures can move when play becomes
		// visible.
		EnsureThatPathsAreBuilt();
		m_streamingScript.FadeCover();
	}

    public void CodaStreamIntro()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        TMCNarrativeThreadManager narrativeThreadManager = gm.m_narrativeThreadManager;
        SetCurrentUI(null);
		narrativeThreadManager.PlayNarrativeAction(m_codaStreamIntro, narrativeThreadManager.GetNextUnplayedActionPrefab(m_codaStreamIntro), null, null, CodaStreamIntroFinished);
    }

    //from the coda streaming screen, this is what turns on he tiles again.
    public void CodaStreamLevel()
    {
        m_LevelLayoutControl.FinalizeLevel();
    }

    public void OnDesktopClickNewGame()
    {
        GlobalManagers.GetInstance().m_screenManager.ShowModalDialogue(
            TMCStrings.CONFIRM_NEWGAME, 
			TMCModalDialogueScreen.Purpose.Query, OnNewGameConfirmed);
    }

	/// <summary>
	/// Starting a new game takes two confirmations, because the next step deletes progress and
	/// scene files.
	/// </summary>
	private void OnNewGameConfirmed(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
	{
		if (!wasCanceled)
		{
			GlobalManagers.GetInstance().m_screenManager.ShowModalDialogue(
				TMCStrings.CONFIRM_NEWGAMEAFTERDESKTOP, 
				TMCModalDialogueScreen.Purpose.Query, OnNewGameConfirmedForReals);
		}
	}

	private void OnNewGameConfirmedForReals(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
	{
		if (!wasCanceled)
		{
			GlobalManagers gm = GlobalManagers.GetInstance();
			gm.m_steamManager.UnlockAchievement(TMCAchievementEnum.TMC_ACHIEVEMENT_RESTART);
			SaveLoadManager.RemoveCurrentProgressAndSceneFiles();
			gm.LoadLevelWithPROgress("0-TitleScreen", false, false);
		}
	}

    public void OnDesktopClickOptions()
    {
        GlobalManagers.GetInstance().m_screenManager.ShowOptions();
    }

    public void OnDesktopClickInventory()
    {
        WorldManager.s_PlayerFunctionsScript.EnterInventory();
    }

    public void OnDesktopClickQuitApplication()
    {
        UtilityMethods.ExitApplication();
    }

    public void DoUserContentPreparation(bool startPlacingTiles)
    {
        // The menu background, title walk, grid fade and UI run on every preparation. Cursor lock
        // and tile placement are added only when editing should start.
        m_UserContentButtonCom.m_MenuAnim.Play();           //set background animation set
        WorldManager.s_PlayerObject.GetComponent<MainMenuSequence>().StartTitleWalk();      //starts player moving
        StartCoroutine("FadeGrid");                                 //animation of grid
        WorldManager.s_PlayerBrain.SetUseGameplayFOV(true);
        m_UserContentButtonCom.m_UI.SetActive(true);                //turns on UI (Game Mode buttons?)
        if (startPlacingTiles)
        {
            MenuInput.bTakingInput = false;                         //makes mouse interact with scene
            Screen.lockCursor = true;
            WorldManager.m_PlayerCursorLocked = true;
            m_LevelLayoutControl.ToggleTilePlacement(true);
            StartedEditing();
        }
    }

    //player free control is OFF at this point
    private IEnumerator FadeGrid()
    {
        float timer = 5;
        // The grid fades over 5 real-time seconds and is then set to its final values explicitly.
        while (timer > 0)
        {
            m_UserContentButtonCom.m_GridWalls.material.SetFloat("_Expression", Mathf.Lerp(1, 0, timer / 5));
            m_UserContentButtonCom.m_FloatingGrid.material.SetColor("_TintColor", Color.Lerp(new Color(1, 1, 1, .3f),new Color(1, 1, 1, 0), timer / 5));
            timer -= UtilityMethods.GetSafeDeltaRealTime();
            yield return null;
        }
        m_UserContentButtonCom.m_GridWalls.material.SetFloat("_Expression", 1);
        m_UserContentButtonCom.m_FloatingGrid.material.SetColor("_Color", new Color(1, 1, 1, .3f));
    }

    //short pause after the team call before the credits roll.
    private IEnumerator FinalePause()
    {
        float timer = 3;
        while (timer > 0)
        {
            timer -= UtilityMethods.GetSafeDeltaRealTime();
            yield return null;
        }
        Credits();
    }

    public void OnBodyPerceived(BodyComponentNPC selfBody, BodyComponent perceivedBody)
    {
        //is player.  Nothing else gets to use these callbacks.
        if (selfBody == m_demoHero)
        {
            BodyComponentNPC npcBody = perceivedBody as BodyComponentNPC;
            if (npcBody)
            {
                //check the seen NPC body for exotic abilities
                CheckForExoticReward(npcBody);
            }
        }
    }
    public void OnAllyGreet(BodyComponentNPC selfBody, BodyComponent freshAlly)
    {
        //Handle Pro's awesomeness capture
        if (selfBody == m_demoHero && freshAlly)
        {
            PassInExcitement(m_ExcitementValues.m_allyMeet);
        }
    }
    
    public void OnAllyKilledAnEnemy(BodyComponentNPC selfBody, BodyComponent victoriousAlly, BodyComponent allyVictim)
    {
        //Handle Pro's awesomeness capture
        if (selfBody == m_demoHero && victoriousAlly)
        {
            PassInExcitement(m_ExcitementValues.m_allyKill);
        }
    }

    public void OnAllyDeath(BodyComponentNPC selfBody, BodyComponent deadAlly, BodyComponentNPC allyKiller)
    {
        //Handle Pro's awesomeness capture
        if (selfBody == m_demoHero && deadAlly)
        {
            PassInExcitement(m_ExcitementValues.m_allyDeath);
        }
    }

    private void CheckForExoticReward(BodyComponentNPC body)
    {
        BehaviorComCreature capabilities = body.GetBehaviorCapabilities() as BehaviorComCreature;

        // Each exotic ability pays excitement at most once per run, and the flags are reset in
        // ResetGame. A single creature that has several unseen abilities pays out for each one.
        if (!m_proSawFireburst)
        {
            ActionDataFireSpurt fireSpurtData = capabilities.m_actionData as ActionDataFireSpurt;
            
            if (null != fireSpurtData)
            {
                m_proSawFireburst = true;
                PassInExcitement(m_ExcitementValues.m_exoticBehavior);
            }
        }

        if (!m_proSawMindswap)
        {
            ActionDataMindSwap mindSwapData = capabilities.m_actionData as ActionDataMindSwap;
            
            if (null != mindSwapData)
            {
                m_proSawMindswap = true;
                PassInExcitement(m_ExcitementValues.m_exoticBehavior);
            }
        }
        if (!m_proSawRailgun)
        {
            ActionDataRailgun railgunData = capabilities.m_actionData as ActionDataRailgun;
            
            if (null != railgunData)
            {
                m_proSawRailgun = true;
                PassInExcitement(m_ExcitementValues.m_exoticBehavior);
            }
        }
        if (!m_proSawShieldAlly)
        {
            ActionDataShieldAlly shieldAllyData = capabilities.m_actionData as ActionDataShieldAlly;
            
            if (null != shieldAllyData)
            {
                m_proSawShieldAlly = true;
                PassInExcitement(m_ExcitementValues.m_exoticBehavior);
            }
        }
        if (!m_proSawFloat)
        {
            MovementDataHover hoverData = capabilities.m_movementData as MovementDataHover;
            
            if (null != hoverData)
            {
                m_proSawFloat = true;
                PassInExcitement(m_ExcitementValues.m_exoticBehavior);
            }
        }
        if (!m_proSawFlight)
        {

            MovementDataFlight flightData = capabilities.m_movementData as MovementDataFlight;
            
            if (null != flightData)
            {
                m_proSawFlight = true;
                PassInExcitement(m_ExcitementValues.m_exoticBehavior);
            }
        }
        if (!m_proSawGroupthink)
        {
            bool result = capabilities.HasSpecial(m_exoticGroupThink);
            if (result)
            {
                m_proSawGroupthink = true;
                PassInExcitement(m_ExcitementValues.m_exoticBehavior);
            }
        }
        if (!m_proSawFireproof)
        {
            bool result = capabilities.HasSpecial(m_exoticFireproof);
            if (result)
            {
                m_proSawFireproof = true;
                PassInExcitement(m_ExcitementValues.m_exoticBehavior);
            }
        }
        if (!m_proSawParasite)
        {
            bool result = capabilities.HasSpecial(m_exoticParasite);
            if (result)
            {
                m_proSawParasite = true;
                PassInExcitement(m_ExcitementValues.m_exoticBehavior);
            }
        }
        if (!m_proSawTeleport)
        {
            bool result = capabilities.HasSpecial(m_exoticTeleport);
            if (result)
            {
                m_proSawTeleport = true;
                PassInExcitement(m_ExcitementValues.m_exoticBehavior);
            }
        }
    }

    private enum PaceState
    {
        Rising,
        Falling
    }
}
