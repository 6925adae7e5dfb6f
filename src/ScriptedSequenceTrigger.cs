/*
 * Plays a scripted sequence. RunSequence is called directly or from a player collision; it swaps
 * object visibility, plays hand, world and camera animations, post FX, audio and narrative
 * actions, fires custom scripts, then starts SequenceRunning. That coroutine ticks FX each frame
 * until SceneLength elapses and locks input once the ease curve reaches 1. At the end it restores
 * input according to m_endCondition, ends the custom scripts, reverts visibility and calls
 * TriggerSequenceFinished. InterruptScene replaces SequenceRunning with SequenceInterrupt, which
 * plays interrupt narrative and animations and does the same visibility cleanup after
 * m_sceneInterruptTime. TriggerSequenceStarted and TriggerSequenceFinished pair global
 * registrations (save inhibitor, audio ducker, hand animation blocker, FOV) and notify subscribed
 * delegates; only enabled and m_canBeenTriggered are persisted.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ScriptedSequenceTrigger : MonoBehaviour, SaveLoadComponentInterface {

    /// <summary>
    /// Both delegate lists reject a delegate already registered, so each subscriber is invoked once
    /// per start or finish.
    /// </summary>
    public delegate void SequenceFinishedDelegate();
    public delegate void SequenceStartedDelegate();

    public bool m_forceDefaultFOV = false;
    public bool m_forceAudioDucking = false;
    public bool m_usePlayerEndPosition = false;
    public bool PlayerInputDisabled = false;
    public bool m_stopMusic = false;
    public bool AutoDisable = false;
    public bool m_disablebodyImmediate = false;
    /// <summary>
    /// Read when SequenceRunning reaches SceneLength. FullInput and CursorLock restore input; any
    /// other value leaves input and the cutscene flags as they are.
    /// </summary>
    public ScriptedSequenceEndCondition m_endCondition;

    private PlayerCameraAnimator PlayerAnim;
    public AnimationClip MyAnim;
    public Animation MyAnimator;
    public AnimationCurve EaseInandOut;
    public GameObject[] ActiveDuringSequence;
    public GameObject[] HiddenDuringSequence;
    public PostAnimationFX[] PostFXToPlay;
    /// <summary>
    /// Seconds SequenceInterrupt waits before its cleanup, also passed to each custom script's
    /// ScriptInterrupt.
    /// </summary>
    public float m_sceneInterruptTime = 0.0f;
    /// <summary>
    /// Elapsed seconds of whichever coroutine is running. It is reset to 0 at the start and end of
    /// each phase.
    /// </summary>
    private float CurSceneTime;
    /// <summary>
    /// True from TriggerSequenceStarted until TriggerSequenceFinished. OnDisable and OnDestroy use
    /// it to decide whether cleanup is still owed.
    /// </summary>
    private bool ScenePlaying;
    public AnimationCurve[] LightCurves;
    public FXBase[] FXAnimations;
    
    private GameObject MainCam;

    public AnimationClip[] HandAnimations;

    public CustomTriggerScript[] CustomScriptsToRun;

    protected BodyComponentPlayer m_playerBody;
    private Animation m_handAnimator;

    public WorldAnimations[] WorldObjectAnimation;
    public WorldAnimations[] m_interruptAnims;

    /// <summary>
    /// Set by InterruptScene and never cleared in this class, so a sequence can be interrupted once
    /// per component lifetime.
    /// </summary>
    private bool m_isBeingInterrupted = false;

    [Serializable]
    public class WorldAnimations
    {
        public Animation AnimatedObject = null;
        public AnimationClip WorldClip = null;
    }

    [Serializable]
    public class AudioCalls
    {
        public AudioClip SoundClip = null;
        public AudioSource SoundSource = null;
        public GlowAudio GlowEyes = GlowAudio.OldPro;
        public SECTR_AudioCue AudioCue = null;
        public SECTR_AudioCueInstance m_playedCue = null;
        public TMCNarrativeThread m_narrativeThread = null;
        public TMCNarrativeAction m_narrativeAction = null;
        public Transform AudioLoc = null;
        public bool m_requiresStop = false;
    }

    public AudioCalls[] ScriptedAudio;

    public AudioCalls[] m_interruptAudio;

    /// <summary>
    /// Set on every RunSequence call. It makes both coroutines advance by GetSafeDeltaRealTime
    /// instead of GetSafeDeltaScaledTime.
    /// </summary>
    private bool m_useRealtime = false;

    private GameObject m_camR;
    private GameObject m_handsBase;
    private Transform m_rootCam;
    private Transform m_offsetCam;

    /// <summary>
    /// Cleared by RunSequence when AutoDisable is set, after which RunSequence and collisions
    /// return early. It is saved and loaded.
    /// </summary>
    public bool m_canBeenTriggered = true;

    private List<SequenceFinishedDelegate> m_ScriptedSequenceFinishedDelegates = new List<SequenceFinishedDelegate>();

    private List<SequenceFinishedDelegate>.Enumerator m_ScriptedSequenceFinishedDelegatesIterator;

    private List<SequenceStartedDelegate> m_ScriptedSequenceStartedDelegates = new List<SequenceStartedDelegate>();

    private List<SequenceStartedDelegate>.Enumerator m_ScriptedSequenceStartedDelegatesIterator;

	/// <summary>
	/// When false, OnTriggerEnter ignores collisions and the sequence starts only through
	/// RunSequence.
	/// </summary>
	public bool m_CollisionTrigger = true;


    /// <summary>
    /// Duration in seconds of SequenceRunning, also given to PlayerAnim.StartAnim as the camera
    /// clip's length.
    /// </summary>
    public float SceneLength = 1.0f;
    
    void Awake()
    {
        // May be null; RunSequence plays post FX on it only when found.
        m_camR = GameObject.FindGameObjectWithTag("CamR");

        m_handsBase = GameObject.Find("HandsBase");
        if (m_handsBase != null)
        {
            m_handAnimator = m_handsBase.GetComponent<Animation>();
        }

        // Custom scripts on this GameObject replace the inspector array; when there are none, the
        // inspector list is kept.
        CustomTriggerScript[] arrayOfCustomScripts = gameObject.GetComponents<CustomTriggerScript>();
        if (arrayOfCustomScripts.Length > 0)
        {
            CustomScriptsToRun = arrayOfCustomScripts;
        }

        m_rootCam = UtilityMethods.FindInChildren(transform, "RootCam");
        
        if (m_rootCam != null)
        {
            // OffsetCam must be a direct child of RootCam.
            m_offsetCam = m_rootCam.FindChild("OffsetCam");

            if (MyAnim != null)
            {
                // When a camera clip is assigned, the Animation on RootCam's parent overwrites any
                // MyAnimator set in the inspector.
                MyAnimator = m_rootCam.parent.gameObject.GetComponent<Animation>();
            }
        }


    }
	// Use this for initialization
	void Start () 
    {
        MainCam = WorldManager.s_worldCamera.gameObject;
        // The player root is the world camera's parent. PlayerAnim and m_playerBody come from it
        // and are used without null checks later.
        GameObject playerR = MainCam.transform.parent.gameObject;
        PlayerAnim = playerR.GetComponent<PlayerCameraAnimator>();
        m_playerBody = playerR.GetComponent<BodyComponentPlayer>();


        if (MyAnim != null && MyAnimator != null)
        {
            // Registering the clip under its own name and making it the default lets
            // MyAnimator.Play() in RunSequence start it.
            MyAnimator.AddClip(MyAnim, MyAnim.name);
            MyAnimator.clip = MyAnim;
        }
	}


    public bool IsSceneActive()
    {
        return ScenePlaying;
    }



    public void InterruptScene()
    {
        if (!m_isBeingInterrupted)
        {
            // A coroutine started by string can be stopped by the same string. Stopping it here
            // skips SequenceRunning's end-condition input restore and its TriggerSequenceFinished
            // call.
            StopCoroutine("SequenceRunning");
            // SequenceInterrupt counts from 0 up to m_sceneInterruptTime.
            CurSceneTime = 0.0f;

            int numberOfInterruptAudios = m_interruptAudio.Length;

            for (int i = 0; i < numberOfInterruptAudios; i++)
            {
                // Only the narrative actions of m_interruptAudio are played here; their clips and
                // cues are not used.
                if (m_interruptAudio[i].m_narrativeThread != null)
                {
                    GlobalManagers GM = GlobalManagers.GetInstance();

                    TMCNarrativeAction narrativeActionToPlay = m_interruptAudio[i].m_narrativeAction;

                    if (narrativeActionToPlay != null)
                    {
                        GM.m_narrativeThreadManager.PlayNarrativeAction(m_interruptAudio[i].m_narrativeThread, narrativeActionToPlay, gameObject);
                    }
                }
            }

            int numberOfInterruptAnims = m_interruptAnims.Length;

            for (int i = 0; i < numberOfInterruptAnims; i++)
            {
                Animation animObject = m_interruptAnims[i].AnimatedObject;
                AnimationClip clip = m_interruptAnims[i].WorldClip;

                animObject.AddClip(clip, clip.name);
                // Each interrupt clip cross-fades in over 2 seconds and stops every other clip on
                // that object.
                animObject.CrossFade(clip.name, 2.0f, PlayMode.StopAll);
            }


            int arrayOfCustomScriptsLength = CustomScriptsToRun.Length;

            for (int i = 0; i < arrayOfCustomScriptsLength; i++)
            {
                CustomScriptsToRun[i].ScriptInterrupt(m_sceneInterruptTime);//start the end of the script at the end of the interrupt so we get a clean break into the new shot
            }

            // SequenceInterrupt calls TriggerSequenceFinished itself, so finished delegates still
            // fire after an interrupt.
            StartCoroutine("SequenceInterrupt");
            m_isBeingInterrupted = true;
        }
    }

    IEnumerator SequenceInterrupt()
    {
        // With m_sceneInterruptTime 0 the loop body is skipped, and the cleanup runs inside the
        // StartCoroutine call, before m_isBeingInterrupted is set.
        while (CurSceneTime < m_sceneInterruptTime)
        {
            // Paused frames add no time.
            if (GlobalManagers.s_isAppExecutionPaused) { yield return null; continue; }	// App is paused, so we can safely wait for next frame

            CurSceneTime += m_useRealtime == true ? UtilityMethods.GetSafeDeltaRealTime() : UtilityMethods.GetSafeDeltaScaledTime();

            yield return null;
        }

        CurSceneTime = 0.0f;

        int numberOfThings = CustomScriptsToRun.Length;

        for (var i = 0; i < numberOfThings; i++)
        {
            CustomScriptsToRun[i].ScriptEnd();
        }

        // Visibility is reverted as at the end of SequenceRunning. Input and cutscene flags are
        // not changed on this path.
        numberOfThings = ActiveDuringSequence.Length;

        for (var i = 0; i < numberOfThings; i++)
        {
            GameObject SceneObject = ActiveDuringSequence[i];
            if (null != SceneObject)
            {
                SceneObject.SetActive(false);
            }
        }

        numberOfThings = HiddenDuringSequence.Length;

        for (var i = 0; i < numberOfThings; i++)
        {
            GameObject SceneObject = HiddenDuringSequence[i];
            if (null != SceneObject)
            {
                SceneObject.SetActive(true);
            }
        }

        TriggerSequenceFinished();
    }

    IEnumerator SequenceRunning()
	{
        // StartCoroutine runs this first step immediately, so the start bookkeeping happens inside
        // RunSequence.
        TriggerSequenceStarted();

        // m_disablebodyImmediate marks a full cutscene at once. Otherwise a sequence with
        // PlayerInputDisabled starts as a partial cutscene and turns into a full one when the ease
        // curve reaches 1.
        if (m_disablebodyImmediate == true)
        {
            m_playerBody.m_InCutscene = true;
        }

		if(PlayerInputDisabled && m_disablebodyImmediate == false)
        {
            m_playerBody.m_InPartialCutscene = true;
        }

        while (CurSceneTime < SceneLength)
        {
            if (GlobalManagers.s_isAppExecutionPaused) { yield return null; continue; }	// App is paused, so we can safely wait for next frame

            //
            // Handle the custom FX animations, like the background clouds
            //

            var numberOfFXs = FXAnimations.Length;

            for(var i = 0; i < numberOfFXs; i++)
            {
                // Each FX receives elapsed seconds, not a normalized fraction.
                FXAnimations[i].TickFX(CurSceneTime);
            }

            // Input is locked only once the ease curve reaches 1 at the current time, so a
            // curve that stays below 1 never locks input.
            if(PlayerInputDisabled && EaseInandOut.Evaluate(CurSceneTime) >= 1.0f)
            {
                PlayerInput.InputEnabled = false;
                m_playerBody.m_InCutscene = true;
            }

            // For example, SceneLength 1 at a steady 60 frames per second ends after about 60
            // frames; paused frames do not count.
            CurSceneTime += m_useRealtime == true ? UtilityMethods.GetSafeDeltaRealTime() : UtilityMethods.GetSafeDeltaScaledTime();

            yield return null;
        }

        CurSceneTime = 0.0f;

        switch(m_endCondition)
        {
            case ScriptedSequenceEndCondition.FullInput:
                PlayerInput.InputEnabled = true;
                m_playerBody.m_InCutscene = false;
                m_playerBody.m_InPartialCutscene = false;
                break;
            case ScriptedSequenceEndCondition.CursorLock:
                PlayerInput.InputEnabled = true;
                m_playerBody.m_InCutscene = true;
                m_playerBody.m_InPartialCutscene = false;
                UtilityMethods.LockPlayerCursorToMouseLook(false);
                break;
        }

        // Input is inhibited for 0.25 seconds after every ending, whatever the end condition.
        TMCInputManager.InhibitInput(0.25f);

        int numberOfThings = CustomScriptsToRun.Length;

        for (var i = 0; i < numberOfThings; i++)
        {
            CustomScriptsToRun[i].ScriptEnd();
        }

        numberOfThings = ActiveDuringSequence.Length;

        for (var i = 0; i < numberOfThings; i++)
        {
            GameObject SceneObject = ActiveDuringSequence[i];
            if (null != SceneObject)
            {
                SceneObject.SetActive(false);
            }
        }

        numberOfThings = HiddenDuringSequence.Length;

        for (var i = 0; i < numberOfThings; i++)
        {
            GameObject SceneObject = HiddenDuringSequence[i];
            if (null != SceneObject)
            {
                SceneObject.SetActive(true);
            }
        }


        TriggerSequenceFinished();
	}

    public void OnDisable()
    {
        // During shutdown nothing is restored.
        if (GlobalManagers.AreShuttingDown() == true)
            return;

        // Full input is restored and the cutscene flags are cleared regardless of m_endCondition,
        // then the finished path releases the inhibitor, the ducker and the blocker and notifies
        // delegates.
        if (ScenePlaying == true)
        {
            CurSceneTime = 0.0f;
            PlayerInput.InputEnabled = true;
            m_playerBody.m_InCutscene = false;
            TMCInputManager.InhibitInput(0.25f);
            m_playerBody.m_InPartialCutscene = false;
            TriggerSequenceFinished(); // For safety, ensure we clean up if this goes missing half way through
        }
    }

    public void OnDestroy()
    {
        if (GlobalManagers.AreShuttingDown() == true)
            return;

        // When OnDisable has already run, ScenePlaying is false and this block is skipped.
        if (ScenePlaying == true)
        {
            CurSceneTime = 0.0f;
            PlayerInput.InputEnabled = true;
            m_playerBody.m_InCutscene = false;
            TMCInputManager.InhibitInput(0.25f);
            m_playerBody.m_InPartialCutscene = false;
            TriggerSequenceFinished();
        }
    }

    public void RunSequence(bool useRealtime = false)
    {
        // The realtime choice is stored even when the call is rejected below.
        m_useRealtime = useRealtime;
        if (m_canBeenTriggered == false)
            return;

        // The flag is cleared before anything plays, so with AutoDisable the sequence runs once.
        if (AutoDisable == true)
            m_canBeenTriggered = false;

        int numberActive = ActiveDuringSequence.Length;//hide and activate any objects around during the scene
        for (var i = 0; i < numberActive; i++)
        {
            GameObject SceneObject = ActiveDuringSequence[i];
            if ((null != SceneObject) && (SceneObject.activeSelf == false))
            {
                SceneObject.SetActive(true);
            }
        }

        numberActive = HiddenDuringSequence.Length;

        for (var i = 0; i < numberActive; i++)
        {
            GameObject SceneObject = HiddenDuringSequence[i];
            if (null != SceneObject)
            {
                SceneObject.SetActive(false);
            }
        }
        if (m_handAnimator != null)
        {
            // Each clip is added, set as default and played in turn, so with several clips the
            // last one assigned is the one left playing.
            numberActive = HandAnimations.Length;//if there are hand animations - play them - one assumes that there will actually be one
            for (var i = 0; i < numberActive; i++)
            {
                AnimationClip hand = HandAnimations[i];
                m_handAnimator.AddClip(hand, hand.name);
                m_handAnimator.clip = hand;
                m_handAnimator.Play();
            }
        }
        numberActive = WorldObjectAnimation.Length;//if there are world object animations that need running, this does so
        for (var i = 0; i < numberActive; i++)
        {
            Animation AnimObj = WorldObjectAnimation[i].AnimatedObject;
            AnimationClip worldClip = WorldObjectAnimation[i].WorldClip;
            AnimObj.AddClip(worldClip, worldClip.name);
            // PlayMode.StopAll stops any other clip already running on that object.
            AnimObj.Play(worldClip.name, PlayMode.StopAll);
        }

        numberActive = PostFXToPlay.Length;//a post FX - like a bloom flare or depth of field
        if (numberActive > 0)
        {
            for (var i = 0; i < numberActive; i++)
            {
                // Each post FX plays on the main camera, and again on CamR when that object
                // exists.
                PostFXToPlay[i].PlayFX(MainCam);
                if (m_camR != null)
                {
                    PostFXToPlay[i].PlayFX(m_camR);
                }
            }
        }

        numberActive = ScriptedAudio.Length;//play unity audio and sectr audio
        for (var i = 0; i < numberActive; i++)
        {
            //work out what audio source we are after..

            if (null != ScriptedAudio[i].SoundSource)
            {
                // A Unity AudioSource takes precedence; a SECTR cue is played only when no source
                // is set.
                ScriptedAudio[i].SoundSource.clip = ScriptedAudio[i].SoundClip;
                ScriptedAudio[i].SoundSource.Play();
            }
            else if (null != ScriptedAudio[i].AudioCue)
            {
                //special case for setup cinematic - as the player movement is all over the place
                if (i == 0)
                {
                    // Only the first entry is placed at AudioLoc, or at the world origin when
                    // AudioLoc is null. Later cues play at this trigger's position.
                    if (null == ScriptedAudio[i].AudioLoc)
                    {
                        ScriptedAudio[i].m_playedCue = SECTR_AudioSystem.Play(ScriptedAudio[i].AudioCue, Vector3.zero, false);
                    }
                    else
                    {
                        ScriptedAudio[i].m_playedCue = SECTR_AudioSystem.Play(ScriptedAudio[i].AudioCue, ScriptedAudio[i].AudioLoc.position, false);
                    }
                }
                else
                {
                    ScriptedAudio[i].m_playedCue = SECTR_AudioSystem.Play(ScriptedAudio[i].AudioCue, transform.position, false);
                }//end special case
            }

            // Narrative actions play whichever audio branch ran, including neither.
            if (ScriptedAudio[i].m_narrativeThread != null)
            {
                GlobalManagers GM = GlobalManagers.GetInstance();

                TMCNarrativeAction narrativeActionToPlay = ScriptedAudio[i].m_narrativeAction;

                if(narrativeActionToPlay != null)
                {
                    GM.m_narrativeThreadManager.PlayNarrativeAction(ScriptedAudio[i].m_narrativeThread, narrativeActionToPlay, gameObject);
                }
            }
        }
        int numberOfThings = CustomScriptsToRun.Length;//custom scripts - like turning a light on and off - or to sectr audio thats doing more than just being summoned

        for (var i = 0; i < numberOfThings; i++)
        {
            CustomScriptsToRun[i].Trigger();
        }

        var numberOfFXs = FXAnimations.Length;

        for (var i = 0; i < numberOfFXs; i++)
        {
            FXAnimations[i].PlayFX();
        }


        // Started by name so that InterruptScene can stop it by name.
        StartCoroutine("SequenceRunning");
        // PlayerCameraAnimator receives the ease curve even when no camera clip is assigned.
        PlayerAnim.Curve = EaseInandOut;
        //singular camanimation being played if there is one
        if (MyAnim != null)
        {

            PlayerAnim.RootCam = m_rootCam;
            PlayerAnim.OffsetCam = m_offsetCam;
            MyAnimator.Play();
            // Passing SceneLength makes the camera animation span the same time as
            // SequenceRunning.
            PlayerAnim.StartAnim(MyAnim, SceneLength, this);
        }
    }

    void OnTriggerEnter(Collider other)
    {
		// Matches the collider's GameObject name "Player", not its tag.
		if (m_canBeenTriggered == false || !other.name.Equals("Player") || !m_CollisionTrigger) return;


        RunSequence(false);

    }

    //
    // SaveLoadComponentInterface
    //
    public bool ShouldSaveLoadTheTransform()
    {
        return false;
    }

    public string CreateSaveTag(string savedInstanceID, string propertyName)
    {
        string tag = savedInstanceID + ".ScriptedSequenceTrigger." + propertyName;
        return tag;
    }

    public void SaveComponent(ES2Writer activeWriter, string savedInstanceID)
    {
        // enabled and m_canBeenTriggered each get their own tag and are read back in the same
        // order.
        activeWriter.Write<bool>(enabled, CreateSaveTag(savedInstanceID, "enabled"));
        activeWriter.Write<bool>(m_canBeenTriggered, CreateSaveTag(savedInstanceID, "m_canBeenTriggered"));

    }

    public void PreLoadComponent()
    {

    }

    public void LoadComponent(ES2Reader activeReader, string savedInstanceID)
    {
        bool enabled = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "enabled"));
        // enabled is set only when it differs. Setting it to false runs OnDisable, which cleans up
        // only if a scene is playing.
        if(enabled != this.enabled)
            this.enabled = enabled;
        m_canBeenTriggered = activeReader.Read<bool>(CreateSaveTag(savedInstanceID, "m_canBeenTriggered"));
    }

    public void PostLoadComponent()
    {

    }


    public void RegisterDelegateSequenceFinished(SequenceFinishedDelegate delegateToInsert)
    {
        if (!m_ScriptedSequenceFinishedDelegates.Contains(delegateToInsert))
        {
            m_ScriptedSequenceFinishedDelegates.Add(delegateToInsert);
        }
    }

    private void TriggerSequenceFinished()
    {
        // Mirrors the condition in TriggerSequenceStarted, so each blocker added there is removed
        // here.
        if(m_handAnimator != null && HandAnimations.Length > 0)
        {
            WorldManager.s_PlayerFunctionsScript.BloodLine.RemoveAnimationBlocker(this);
        }

        GlobalManagers GM = GlobalManagers.GetInstance();
        ScenePlaying = false;
        //turn off any audio..
        int scriptedAudioLen = ScriptedAudio.Length;
        if (m_forceAudioDucking == true)
        {
            GM.m_VOManager.RemoveAudioDucker(this);
        }
        for (var i = 0; i < scriptedAudioLen; i++)
        {
            if (null != ScriptedAudio[i].AudioCue)
            {
                // Stopping relies on RunSequence having stored m_playedCue, which it does only
                // when the entry has an AudioCue and no SoundSource.
                if(ScriptedAudio[i].m_requiresStop == true)
                {
                    ScriptedAudio[i].m_playedCue.Stop(false);
                }
            }
        }

        // Releases the save inhibitor added in TriggerSequenceStarted, so saving is blocked only
        // while a scene plays.
        GM.m_SaveLoadManager.RemoveSaveInhibitor(this);

        if (m_forceDefaultFOV == true)
        {
            WorldManager.s_PlayerBrain.SetUseGameplayFOV(true);
        }

        m_ScriptedSequenceFinishedDelegatesIterator = m_ScriptedSequenceFinishedDelegates.GetEnumerator();
        // A delegate that registers another finished delegate during this loop modifies the list
        // under its enumerator, and List throws InvalidOperationException on the next MoveNext.
        while (m_ScriptedSequenceFinishedDelegatesIterator.MoveNext())
        {
            m_ScriptedSequenceFinishedDelegatesIterator.Current.Invoke();
        }
    }

    public void RegisterDelegateSequenceStarted(SequenceStartedDelegate delegateToInsert)
    {
        if (!m_ScriptedSequenceStartedDelegates.Contains(delegateToInsert))
        {
            m_ScriptedSequenceStartedDelegates.Add(delegateToInsert);
        }
    }

    public void TriggerSequenceStarted()
    {
        if (m_handAnimator != null && HandAnimations.Length > 0)
        {
            WorldManager.s_PlayerFunctionsScript.BloodLine.AddAnimationBlocker(this);
        }

        GlobalManagers GM = GlobalManagers.GetInstance();

        if (m_stopMusic == true)
        {
            GM.m_VOManager.StopMusic();

        }
        // Restarting the time here also covers a RunSequence issued while a previous run is still
        // counting.
        CurSceneTime = 0.0f;
        if (m_forceAudioDucking == true)
        {
            GM.m_VOManager.AddAudioDucker(this);
        }

        // Paired with RemoveSaveInhibitor in TriggerSequenceFinished.
        GM.m_SaveLoadManager.AddSaveInhibitor(this);

        ScenePlaying = true;

        if (m_forceDefaultFOV == true)
        {
            WorldManager.s_PlayerBrain.SetUseGameplayFOV(false);
        }

        m_ScriptedSequenceStartedDelegatesIterator = m_ScriptedSequenceStartedDelegates.GetEnumerator();
        while (m_ScriptedSequenceStartedDelegatesIterator.MoveNext())
        {
            m_ScriptedSequenceStartedDelegatesIterator.Current.Invoke();
        }
    }
}
