/*
 * Runs a scripted chat-and-voice exchange when the player inspects this creature's mindspace, and
 * reacts with voice lines when it or its guard bodies fight. BuildMindspaceText starts IntroAudio.
 * On the first visit, IntroAudio alternates narrative VO with typed chat on m_itChatScript and
 * ends on a modal travel query; later visits go straight to the query. OnDemoTravelConfirmed
 * either closes the chat and exits the mindspace or runs DemoTravelInitiate, which ends with
 * LevelTranstionToDemo. StartBehaviorDerived registers this as listener on its own body and every
 * guard, whose damage and attack callbacks interrupt m_IshCodaRingScene or play response lines.
 * ChangeVideoFeed, OnFeedEnded and OutroAudio form a separate mocap chain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BehaviorComSkyBastard : BehaviorComCreature, TMCBodyEventListener
{
    public GameObject[] m_DemoSceneActors;
    public MocapSceneNotifies m_mocapScene;
    public Material m_MocapMaterial;
    public Material m_EditMaterial;

    public Material m_WhiteRoom;
    public Material m_BlackRoom;

    public SECTR_AudioCue m_ProFinalSpeech;
    public SECTR_AudioCue m_ProIntroSpeech;
    public string m_DemoLevel;
    public TMCNarrativeActionVO m_narrativeShotenedDemoAction;
    public TMCNarrativeThread m_narrativeThread;
    public TMCNarrativeThread m_proNarrativeThread;
    public TMCNarrativeActionVO m_codaReboot;
    public TMCNarrativeActionVO m_codaReboot0;
    public TMCNarrativeActionVO m_codaReboot1;
    public TMCNarrativeActionVO m_codaReboot2;
    public TMCNarrativeActionVO m_codaReboot3;
    public TMCNarrativeActionVO m_codaReboot4;
    public TMCNarrativeActionVO m_codaReboot5;
    public TMCNarrativeActionVO m_proWarningVO;

    public SECTR_AudioCue m_typing1;
    public SECTR_AudioCue m_typing2;
    public SECTR_AudioCue m_typing3;
    public SECTR_AudioCue m_typing4;
    public SECTR_AudioCue m_typing5;


    public CodaBastardITCallScript m_itChatScript;
    public Animator m_chatWindowAnimator;
    public GameObject m_choicePrompt;
    public Canvas m_codaBastardCanvas;

    /// <summary>
    /// Reused enumerator that StartBehaviorDerived and WakeUpBodyguards rebuild from
    /// m_guardWhirlies before each walk; it is not serialized.
    /// </summary>
    [System.NonSerialized]
    private List<BodyComponent>.Enumerator m_guardWhirliesIterator;

    [Tooltip("Narrative thread for Coda's responses to player actions")]
    [SerializeField] private TMCNarrativeThread m_codaResponseToCombatThread;
    [Tooltip("Occurs when the whirly does anything")]
    [SerializeField] private TMCNarrativeActionVO m_codaResponseToWhirlyCombat;
    [Tooltip("Occurs when the SB feels pull of tractorbeam")]
    [SerializeField] private TMCNarrativeActionVO[] m_codaResponseToTractorBeam;
    /// <summary>
    /// Position in m_codaResponseToTractorBeam. Each entry plays at most once, in order, and the
    /// index resets to 0 on start because it is not saved.
    /// </summary>
    [System.NonSerialized] private int m_codaResponseToTractorBeamIndex;
    /// <summary>
    /// Updated on every tractor-beam hit, even when no line plays. Example: hits at 10 s, 12 s, 14
    /// s and 20 s play a line at 10 s and 20 s only. The gaps at 12 s and 14 s are 2 s, which is
    /// not over 2.5.
    /// </summary>
    [System.NonSerialized] private float m_lastTractorBeamPullTime = 0f;

    /// <summary>
    /// Lets OnCombatReaction clear all VO only once per session; Awake resets it and it is not
    /// saved.
    /// </summary>
    [System.NonSerialized] private bool m_hasReactedToCombat;

    [Tooltip("Scripted Sequence that is interrupted by combat")]
    [SerializeField] private ScriptedSequenceTrigger m_IshCodaRingScene;
    [Tooltip("The whirlybirds guarding this SB that Coda will respond to")]
    [SerializeField] private List<BodyComponent> m_guardWhirlies = new List<BodyComponent>();


    protected override void AwakeBehaviorDerived()
    {
        m_hasReactedToCombat = false;
    }

    protected override void StartBehaviorDerived()
    {
        // Registers on every guard and on the owning body; the damage and attack callbacks below
        // only arrive from these bodies.
        m_guardWhirliesIterator = m_guardWhirlies.GetEnumerator();
        while (m_guardWhirliesIterator.MoveNext()) {
            m_guardWhirliesIterator.Current.RegisterBodyEventListener(this);
        }
        m_owningBody.RegisterBodyEventListener(this);

        m_codaResponseToTractorBeamIndex = 0;

        GlobalManagers globMan = GlobalManagers.GetInstance();
        // After a load finishes, OnPostLoad reruns the finished-game check, because loaded state
        // can change m_playerHasFinishedGame.
        globMan.m_eventsManager.RegisterDelegatePostLoadEvents(OnPostLoad);

        HideMeIfPlayerHasFinishedGame();
    }

    void OnPostLoad(TMCPostLoadEvent notedEvent)
    {


        // Only EverythingFullyLoaded is handled; every other post-load event is ignored.
        switch (notedEvent)
        {
            case TMCPostLoadEvent.EverythingFullyLoaded:
                HideMeIfPlayerHasFinishedGame();
                break;
        }
    }

    /// <summary>
    /// Also runs on re-enable, so reactivating the object after the game is finished deactivates it
    /// again at once.
    /// </summary>
    private void OnEnable()
    {
        HideMeIfPlayerHasFinishedGame();
    }

    private void HideMeIfPlayerHasFinishedGame()
    {
        // The activeSelf check keeps the spray and inventory flags from being reset again once the
        // object is already inactive.
        if (WorldManager.s_playerInventory.m_playerHasFinishedGame && this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(false);
            WorldManager.s_playerInventory.m_playerCanSpray = true;
            WorldManager.s_playerInventory.m_playerInventoryEnabled = true;
        }
    }

    public override void BuildMindspaceStats(bool bBehaviorComesFromRemoteTarget)
    {
    }

    public override void RemoveAllToPlayerInventory(BehaviorInventoryPlayer playerInventory)
    {
    }

    /// <summary>
    /// Nothing is saved, so the combat-reaction flag and the tractor-beam index start fresh every
    /// session.
    /// </summary>
    protected override void LoadBehaviorsDerived(ES2Reader activeReader, string savedInstanceID)
    {
    }

    protected override void PostLoadBehaviorsDerived()
    {
    }

    protected override void PreLoadBehaviorsDerived()
    {
    }

    protected override void SaveBehaviorsDerived(ES2Writer activeWriter, string savedInstanceID)
    {
    }

    public override bool HasGameplayValue()
    {
        return true;
    }

    /// <summary>
    /// StartCoroutine runs IntroAudio up to its first yield at once. On the repeat-visit path the
    /// modal dialogue is therefore shown before ClearMindspaceText runs.
    /// </summary>
    public override void BuildMindspaceText(bool bBehaviorComesFromRemoteTarget)
    {
        MindSpaceUIManager.SetCorruptMindspace(false);
        MC_GUIInput.bLockMindspaceInput = true;
        StartCoroutine(IntroAudio());
        MindSpaceUIManager.ClearMindspaceText(true);
    }

    /// <summary>
    /// HasBeenMarkedByPlayer chooses between the full first-visit sequence and going straight to
    /// the travel query. The body is marked before the first wait, so the mark is in place even if
    /// the sequence is cut short.
    /// </summary>
    private IEnumerator IntroAudio()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        TMCVOManager voMan = gm.m_VOManager;

        TMCNarrativeThreadManager narMan = gm.m_narrativeThreadManager;
        BodyComponentNPC npcBody = m_owningBody as BodyComponentNPC;

        m_codaBastardCanvas.enabled = true;
        m_itChatScript.enabled = true;

        if (!npcBody.HasBeenMarkedByPlayer())
        {
            npcBody.MarkAsOwnedByPlayer(false);

            // Pro audi0o line
            gm.m_narrativeThreadManager.PlayNarrativeAction(m_narrativeThread, m_codaReboot, null);

            // Waits for the clip length minus 3.5 s so the chat window opens while the line still
            // plays. For example, a 10 s clip opens the window at 6.5 s and starts typing at 7.5
            // s.
            float secs = m_codaReboot.m_audioCue.MaxClipLength() - 3.5f;

            // Open chat window 
            yield return UtilityMethods.WaitForRealtimeSeconds(this, secs);
            m_chatWindowAnimator.SetTrigger("ChatOpen");

            // Pro dialag 
            yield return UtilityMethods.WaitForRealtimeSeconds(this, 1f);
            m_itChatScript.EnterText(UtilityMethods.GetLocalizedString("PROCHAT1"), true);
            // Polls m_enteringText each frame, so the next line only starts after the chat script
            // finishes typing this text.
            while (m_itChatScript.m_enteringText)
            {
                yield return null;
            }

            // Coda audi0o line 1 
            gm.m_narrativeThreadManager.PlayNarrativeAction(m_narrativeThread, m_codaReboot0, null);

            // Each later Coda line is timed the same way, with its own offset before the clip
            // ends: 1.5 s here and 1 s for m_codaReboot1.
            secs = m_codaReboot0.m_audioCue.MaxClipLength() - 1.5f;
            yield return UtilityMethods.WaitForRealtimeSeconds(this, secs);

            // Coda dialog
            m_itChatScript.EnterText(UtilityMethods.GetLocalizedString("CODACHAT1"), false);
            SECTR_AudioSystem.Play(m_typing1, Vector3.zero, false);
            while (m_itChatScript.m_enteringText)
            {
                yield return null;
            }

            // IT dialog
            yield return UtilityMethods.WaitForRealtimeSeconds(this, 1f);
            m_itChatScript.EnterText(UtilityMethods.GetLocalizedString("PROCHAT2"), true);
            while (m_itChatScript.m_enteringText)
            {
                yield return null;
            }

            // audio line number 2
            gm.m_narrativeThreadManager.PlayNarrativeAction(m_narrativeThread, m_codaReboot1, null);

            secs = m_codaReboot1.m_audioCue.MaxClipLength() - 1f;
            yield return UtilityMethods.WaitForRealtimeSeconds(this, secs);

            // Coda dialog
            m_itChatScript.EnterText(UtilityMethods.GetLocalizedString("CODACHAT2"), false);
            SECTR_AudioSystem.Play(m_typing2, Vector3.zero, false);
            while (m_itChatScript.m_enteringText)
            {
                yield return null;
            }

            // IT dialog
            yield return UtilityMethods.WaitForRealtimeSeconds(this, 1f);
            m_itChatScript.EnterText(UtilityMethods.GetLocalizedString("PROCHAT3"), true);
            while (m_itChatScript.m_enteringText)
            {
                yield return null;
            }

            // Pro audio line 3

            gm.m_narrativeThreadManager.PlayNarrativeAction(m_narrativeThread, m_codaReboot2, null);

            // Waits until the VO manager reports no VO in progress before showing the query.
            // OnDemoTravelConfirmed then decides what follows.
            while (voMan.IsAnyVOInProgress(true))
            {
                yield return null;
            }

            gm.m_screenManager.ShowModalDialogue(UtilityMethods.GetLocalizedString("E4TRAVEL_CONFIRMATION"), TMCModalDialogueScreen.Purpose.Query, OnDemoTravelConfirmed);
            UtilityMethods.LockPlayerCursorToMouseLook(true);

            // While the warning VO plays, input is inhibited for 0.5 s on every frame, so the
            // block keeps renewing until the VO ends. The cursor lock is held for the same span.
            narMan.PlayNarrativeAction(m_proNarrativeThread, m_proWarningVO);
            while (voMan.IsAnyVOInProgress(false))
            {
                TMCInputManager.InhibitInput(0.5f);
                yield return null;
            }

            UtilityMethods.LockPlayerCursorToMouseLook(false);

        }
        else
        {
            gm.m_screenManager.ShowModalDialogue(UtilityMethods.GetLocalizedString("E4TRAVEL_CONFIRMATION"), TMCModalDialogueScreen.Purpose.Query, OnDemoTravelConfirmed);
        }

    }

    /// <summary>
    /// Started by name from OnDemoTravelConfirmed. It first waits out any VO still playing, such as
    /// the warning line, then continues the exchange with offsets of 1 s, 2 s and 1 s before each
    /// clip ends.
    /// </summary>
    private IEnumerator DemoTravelInitiate()
    {
        GlobalManagers gm = GlobalManagers.GetInstance();
        TMCVOManager voMan = gm.m_VOManager;

        while (voMan.IsAnyVOInProgress(false))
        {
            yield return null;
        }
        yield return UtilityMethods.WaitForRealtimeSeconds(this, 1f);
        m_itChatScript.EnterText(UtilityMethods.GetLocalizedString("PROCHAT4"), true);
        while (m_itChatScript.m_enteringText)
        {
            yield return null;
        }


        // Audio line for last request from pro
        gm.m_narrativeThreadManager.PlayNarrativeAction(m_narrativeThread, m_codaReboot3, null);
        float secs = m_codaReboot3.m_audioCue.MaxClipLength() - 1f;
        yield return UtilityMethods.WaitForRealtimeSeconds(this, secs);

        // Coda dialog
        m_itChatScript.EnterText(UtilityMethods.GetLocalizedString("CODACHAT3"), false);
        SECTR_AudioSystem.Play(m_typing3, Vector3.zero, false);
        while (m_itChatScript.m_enteringText)
        {
            yield return null;
        }

        // IT dialog
        yield return UtilityMethods.WaitForRealtimeSeconds(this, 1f);
        m_itChatScript.EnterText(UtilityMethods.GetLocalizedString("PROCHAT5"), true);
        while (m_itChatScript.m_enteringText)
        {
            yield return null;
        }

        // Coda audio line 
        gm.m_narrativeThreadManager.PlayNarrativeAction(m_narrativeThread, m_codaReboot4, null);
        secs = m_codaReboot4.m_audioCue.MaxClipLength() - 2f;
        yield return UtilityMethods.WaitForRealtimeSeconds(this, secs);

        m_itChatScript.EnterText(UtilityMethods.GetLocalizedString("CODACHAT4"), false);
        SECTR_AudioSystem.Play(m_typing4, Vector3.zero, false);
        while (m_itChatScript.m_enteringText)
        {
            yield return null;
        }

        yield return UtilityMethods.WaitForRealtimeSeconds(this, 1f);
        m_itChatScript.EnterText(UtilityMethods.GetLocalizedString("PROCHAT6"), true);
        while (m_itChatScript.m_enteringText)
        {
            yield return null;
        }

        gm.m_narrativeThreadManager.PlayNarrativeAction(m_narrativeThread, m_codaReboot5, null);
        secs = m_codaReboot5.m_audioCue.MaxClipLength() - 1f;
        yield return UtilityMethods.WaitForRealtimeSeconds(this, secs);

        m_itChatScript.EnterText(UtilityMethods.GetLocalizedString("CODACHAT5"), false);
        SECTR_AudioSystem.Play(m_typing5, Vector3.zero, false);
        while (m_itChatScript.m_enteringText)
        {
            yield return null;
        }

        // Input is disabled and UI hidden for 2 s before the hand-off. m_InCutscene, set in
        // OnDemoTravelConfirmed, is cleared just before LevelTranstionToDemo.
        PlayerInput.InputEnabled = false;
        TMCScreenManager.s_hideUI = true;
        yield return UtilityMethods.WaitForRealtimeSeconds(this, 2f);

        WorldManager.s_PlayerBody.m_InCutscene = false;
        m_codaBastardCanvas.enabled = false;
        m_itChatScript.LevelTranstionToDemo(this.gameObject);

    }

    private void OnDemoTravelConfirmed(TMCModalDialogueScreen finishedModalDialog, bool wasCanceled)
    {
        // A cancel hides the canvas and chat script that IntroAudio enabled and leaves the
        // mindspace. A confirm locks the cursor and marks the player body as in a cutscene for
        // DemoTravelInitiate.
        if (wasCanceled)
        {
            m_codaBastardCanvas.enabled = false;
            m_itChatScript.enabled = false;

            MindSpaceUIManager.ExitMindspaceWithTransition();
        }
        else
        {
            UtilityMethods.LockPlayerCursorToMouseLook(true);
            WorldManager.s_PlayerBody.m_InCutscene = true;
            StartCoroutine("DemoTravelInitiate");
        }
    }

    /// <summary>
    /// Counts down the final speech length plus 1 s, subtracting GetSafeDeltaRealTime after each
    /// frame. A 12 s clip ends after about 13 s, then the input and cursor locks are released.
    /// </summary>
    private IEnumerator OutroAudio()
    {
        float timer = m_ProFinalSpeech.MaxClipLength() + 1f;
        while (timer > 0f)
        {
            yield return null;
            timer -= UtilityMethods.GetSafeDeltaRealTime();
        }

        MC_GUIInput.bLockMindspaceInput = false;
        Screen.lockCursor = false;
        UtilityMethods.LockPlayerCursorToMouseLook(false);
        // Exit is released at the end of the outro.
        MC_GUIInput.bLockMindspaceExit = false;
        MindSpaceUIManager.ClearMindspaceText(true);
        MindSpaceUIManager.RegistrationReset();
        MindSpaceUIManager.LineReturn(1.5f);
    }

    private void EnableDemoSceneActors()
    {
        int length = m_DemoSceneActors.Length;
        for (int i = 0; i < length; i++)
        {
            m_DemoSceneActors[i].SetActive(true);
        }
    }

    /// <summary>
    /// Shows the mocap feed on the render screen in the white room, locks mindspace input and
    /// starts m_mocapScene with OnFeedEnded as its completion callback.
    /// </summary>
    public void ChangeVideoFeed()
    {
        MindSpaceUIManager.ClearMindspaceText(true);
        MindSpaceUIManager.m_RenderScreen.enabled = true;
        MindSpaceUIManager.m_RoomRenderer.material = m_WhiteRoom;
        MindSpaceUIManager.m_RenderScreen.material = m_MocapMaterial;
        MC_GUIInput.bLockMindspaceInput = true;

        m_mocapScene.gameObject.SetActive(true);
        m_mocapScene.StartScene(OnFeedEnded, false, false, false);
    }

    /// <summary>
    /// Runs the same way whether the feed was skipped or not. It restores the black room, hides the
    /// screen, and plays the final speech. OutroAudio's timer is sized from that speech.
    /// </summary>
    public void OnFeedEnded(MocapSceneNotifies mocapScene, bool wasSkipped)
    {
        MindSpaceUIManager.RegistrationReset();
        MindSpaceUIManager.m_RoomRenderer.material = m_BlackRoom;
        MindSpaceUIManager.m_RenderScreen.enabled = false;
        MindSpaceUIManager.LineReturn(1.5f);

        MC_GUIText.SpawnGUIText("Camera Powered Down", MindSpaceUIManager.kMindspaceRegistration);
        TMCVOManager.PlayAudioCueImmediate(m_ProFinalSpeech, this.transform, 0f, GlowAudio.OldPro);
        StartCoroutine(OutroAudio());
    }

    #region TMCBodyEventListener  
    public void OnBodyBeginInspection(BodyComponent bodyThatGotInspected)
    {
    }
    public void OnBodyEndInspection(BodyComponent bodyThatGotInspected)
    {
    }
    // Coda responses
    private void OnCombatReaction()
    {
        // Clearing happens before the caller plays its response, so the first response is not cut
        // off by this clear.
        if (m_hasReactedToCombat == false)
        {
            m_hasReactedToCombat = true;
            GlobalManagers gm = GlobalManagers.GetInstance();
            gm.m_VOManager.ClearAllVO();
        }
    }
    public void OnBodyDamageTaken(BodyComponent bodyThatGotDamaged, BodyComponentNPC perpetrator, DamageType damageType, float damageAmount)
    {
        // Runs for every damage event, even when no line plays.
        WakeUpBodyguards();
        GlobalManagers gm = GlobalManagers.GetInstance();
        

        /// Coda responds to attempted theft
        if (m_IshCodaRingScene.IsSceneActive())
        {
            m_IshCodaRingScene.InterruptScene();
        }
        else if (bodyThatGotDamaged == m_owningBody)
        {
            if (damageType == DamageType.TractorBeam)
            {
                float currentTime = GlobalManagers.s_appSimTimeSinceStartup;
                // Needs more than 2.5 s since the previous pull and an unused entry left. Once
                // every entry has played, pulls only update the timestamp.
                if ((currentTime - m_lastTractorBeamPullTime) > 2.5f && m_codaResponseToTractorBeamIndex < m_codaResponseToTractorBeam.Length)
                {
                    OnCombatReaction();

                    gm.m_narrativeThreadManager.PlayNarrativeAction(m_codaResponseToCombatThread, m_codaResponseToTractorBeam[m_codaResponseToTractorBeamIndex], null);
                    m_codaResponseToTractorBeamIndex++;
                }
                m_lastTractorBeamPullTime = currentTime;
            }
        }
        // Various kinds of damage done to the whirlies
        else if (damageAmount > 0f && m_guardWhirlies.Contains(bodyThatGotDamaged))
        {
            OnCombatReaction();

            gm.m_narrativeThreadManager.PlayNarrativeAction(m_codaResponseToCombatThread, m_codaResponseToWhirlyCombat, null);
        }
    }
    /// <summary>
    /// Called for attacks by any registered body. Only a guard's attack keeps the owning body out
    /// of dormancy and plays the whirly response; an attack by the owning body itself only wakes
    /// the guards and may interrupt the scene.
    /// </summary>
    public void OnBodyDoAttack(BodyComponent bodyThatIsAttacking, BodyComponent bodyThatIsBeingAttacked)
    {
        WakeUpBodyguards();

        /// Coda responds to attempted theft
        if (m_IshCodaRingScene.IsSceneActive())
        {
            m_IshCodaRingScene.InterruptScene();
        } 
        else if (m_guardWhirlies.Contains(bodyThatIsAttacking))
        {
            (m_owningBody as BodyComponentNPC).m_creatureLOD.DelayDormancy();

            OnCombatReaction();

            GlobalManagers gm = GlobalManagers.GetInstance();
            gm.m_narrativeThreadManager.PlayNarrativeAction(m_codaResponseToCombatThread, m_codaResponseToWhirlyCombat, null);
        }
    }

    private void WakeUpBodyguards()
    {
        // Every entry is cast to BodyComponentNPC before its m_creatureLOD is used, so each guard
        // must be that type.
        m_guardWhirliesIterator = m_guardWhirlies.GetEnumerator();
        while (m_guardWhirliesIterator.MoveNext()) {
            BodyComponentNPC creature = m_guardWhirliesIterator.Current as BodyComponentNPC;
            creature.m_creatureLOD.DelayDormancy();
        }
    }

    #endregion
}
