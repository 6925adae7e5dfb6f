using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// <para>The TMCVOManager handles the audio playback system of The Mind's Castle.</para>
/// <para>It uses the SECTR audio library to play back music and dialog cues. The audio busses below the master bus are collected
/// for music, sound effects, ambience, dialog and Old Pro, so that their volumes can be set and they can be muted or paused.</para>
/// <para>TMCVOManager also maintains dialog channels inside and outside the mind space, each with its own Old Pro channel.
/// Dialog on a channel plays in sequence. Regardless of the channel, the GlowAudio flags of a cue are respected -
/// for example, an Old Pro dialog sequence will still cause Old Pro's eyes to glow if necessary.</para>
/// <para>While dialog plays, music, sound effects and ambience are dampened. The dialog busses are paused and resumed
/// together, and the music bus is paused while the player is inside the mind space.</para>
/// </summary>
public class TMCVOManager
{
    private const float kDampingValue = 0.3f;
    private const float kDampingValueForMusic = 0.1f;
    private OldProEyeGlowScript     m_glowEyesScript        = null;

    // busses for easy access by other classes 
    private SECTR_AudioBus m_oldProBus;
    private List<SECTR_AudioBus>.Enumerator m_audioBusIterator;
    private SECTR_AudioBus m_masterBus;
    private SECTR_AudioBus m_scriptedAudioBus;
    private SECTR_AudioBus m_voParentBus;
    private SECTR_AudioBus m_musicBus;
    private SECTR_AudioBus m_fxBus;
    private SECTR_AudioBus m_ambienceBus;

    // busses for pausing/unpausing ranges of audio
    private List<SECTR_AudioBus> m_VOBussesToPause      = new List<SECTR_AudioBus>();
    private List<SECTR_AudioBus> m_nonSequenceBusses    = new List<SECTR_AudioBus>();

    private float m_curDampeningVolume = 1.0f;
    private float m_curDampeningMusicVolume = 1.0f;

    // for managing audio in the mind space
    private bool m_insideMindspace;
    private SECTR_AudioCueInstance m_musicInstance;
    private SECTR_AudioCue m_musicalCue;


    /// <summary>
    /// <para>List of running AudioSources due to Synesthesia callbacks</para>
    /// <para>Each AudioSource must have a Synesthesia state supplied</para>
    /// </summary>
    private List<AudioSource> m_sourcesOfEyeGlowSynesthesia     = new List<AudioSource>();

    /// <summary>Outside-mind audio, dialog channel</summary>
    private TMCManagedVOChannel m_outsideVOChannel              = new TMCManagedVOChannel();

    /// <summary>Outside-mind audio, Old Pro channel</summary>
    private TMCManagedVOChannel m_outsideVOChannelOldPro        = new TMCManagedVOChannel();

    /// <summary>In-mind audio, dialog channel</summary>
    private TMCManagedVOChannel m_mindspaceVOChannel            = new TMCManagedVOChannel();

    /// <summary>In-mind audio, Old Pro channel</summary>
    private TMCManagedVOChannel m_mindspaceVOChannelOldPro      = new TMCManagedVOChannel();

    [NonSerialized]
    private bool m_isOldProBusPaused = false;

    [NonSerialized]
    private List<System.Object> m_audioDuckers = new List<System.Object>();

    #region Initialization
    /// <summary>
    /// Default TMCVOManager Constructor. Finds the OldProGlowObject, or instantiates it from its prefab, and keeps its OldProEyeGlowScript.
    /// </summary>
    public TMCVOManager()
    {
        // find the oldpro glow script
        GameObject oldProGlowScriptObject = GameObject.Find("OldProGlowObject");
        if (null == oldProGlowScriptObject)
        {
            oldProGlowScriptObject = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/OldProGlowObject")) as GameObject;
        }
        this.m_glowEyesScript = oldProGlowScriptObject.GetComponent<OldProEyeGlowScript>() as OldProEyeGlowScript;

        // assume the player is outside of the mind if they were able to instantiate a TMCVOManager
        this.m_insideMindspace = false;
    }
    
    /// <summary>
    /// Plays a cue representative of music, tracking in case the cue is already playing, in which case the music will not be stopped and replayed.
    /// </summary>
    /// <param name="musicCue">Music cue.</param>
    public void PlayMusic(SECTR_AudioCue musicCue)
    {
        // Until a first music cue is played, m_musicInstance is the struct default, and Active is
        // expected to be false there, so the first call always goes on to start playback.
        if (this.m_musicInstance.Active)
        {
            // Asking for the cue that is already active returns early, so callers can call
            // PlayMusic every frame or on every area change without restarting the track.
            if(this.m_musicalCue == musicCue)
            {
                return; // do not stop-and-replay any music running. let it run.
            }
            else
            {
                this.m_musicInstance.Stop(false);
            }
        }
        this.m_musicalCue = musicCue;
        // The music follows the player object with no offset, and it loops only if the cue itself
        // is marked to loop.
        this.m_musicInstance = SECTR_AudioSystem.Play(musicCue, WorldManager.s_PlayerObject.transform, Vector3.zero, musicCue.Loops);
    }

    /// <summary>
    /// Determines whether <see cref="TMCVOManager"/> would consider a supplied <see cref="SECTR_AudioCue"/> to currently be playing on its music track.
    /// </summary>
    /// <returns><c>true</c> if a supplied <see cref="SECTR_AudioCue"/> is currently playing on its music track; otherwise, <c>false</c>.</returns>
    public bool IsMusicCueInProgress(SECTR_AudioCue musicCue)
    {
        // these situations always return TRUE, do not track state
        if (GlobalManagers.s_isAppExecutionPaused || this.m_insideMindspace)
        {
            return true;
        }
        return (this.m_musicInstance.Active && this.m_musicalCue == musicCue);
    }

    /// <summary>
    /// Stops the music.
    /// </summary>
    public void StopMusic()
    {
        // Clearing the cue first means a later PlayMusic with the same cue starts it again instead
        // of returning early.
        this.m_musicalCue = null;
        this.m_musicInstance.Stop(false);
    }
    #endregion Initialization

    #region Audio sequencing
    /// <summary>
    /// Initalizes the TMCVOManager for proper Audio playback, including finding the MasterBus which controls all audio in Unity and is muted until after everything is initially loaded, the OldPro bus, and the specific audiobusses for refreshing values.
    /// </summary>
    public void StartAudioManager()
    {
        this.m_masterBus = SECTR_AudioSystem.System.MasterBus;
        // The master bus stays muted from here until OnPostLoad gets EverythingFullyLoaded, so
        // nothing can be heard while the level loads.
        this.m_masterBus.Muted = true;

        // enumerate the audio bus structure recursively
        RecursivelyCollectKnownAudioBusses(this.m_masterBus);

        // unpause the OldPro quieting Bus
        SECTR_AudioSystem.PauseBus(this.m_oldProBus, false);
        // This flag has to match the real bus state, because PauseOldProBus and ResumeOldProBus
        // skip their call when the flag says there is nothing to do.
        m_isOldProBusPaused = false;

        // attach to post-load events from the TMCGenericEventsManager
        GlobalManagers gm = GlobalManagers.GetInstance();
        gm.m_eventsManager.RegisterDelegatePostLoadEvents(OnPostLoad);
    }

    public bool IsCueOnTheOldProBus( SECTR_AudioCue cueToTest)
    {
        // A Unity-object truth test, so a null or destroyed cue gives false instead of throwing.
        return (cueToTest && cueToTest.Bus == this.m_oldProBus);
    }

    private void PauseOldProBus()
    {
        // Repeated waveform starts pause the bus only once, so one resume is enough to undo them.
        if(m_isOldProBusPaused)
        {
            return;
        }
        m_isOldProBusPaused = true;
        SECTR_AudioSystem.PauseBus(this.m_oldProBus, true);
    }

    private void ResumeOldProBus()
    {
        if (!m_isOldProBusPaused)
        {
            return;
        }
        m_isOldProBusPaused = false;
        SECTR_AudioSystem.PauseBus(this.m_oldProBus, false);
    }

    /// <summary>
    /// Handles events emitted by the TMCGenericEventsManager signalling the game progressing to various stages.
    /// </summary>
    /// <param name="notedEvent">Noted TMCEvent.</param>
    private void OnPostLoad(TMCPostLoadEvent notedEvent)
    {
        switch (notedEvent)
        {
            case TMCPostLoadEvent.EverythingFullyLoaded:
                // once everything is loaded, unmute the master bus and all busses not used in sequential audio playback
                this.m_masterBus.Muted = false;
                // Non-sequence busses are only ever unmuted here; this method never mutes them at
                // load, so this covers any muting done elsewhere before loading finished.
                this.MuteNonSequenceBusses(false);
                break;
        }
    }

    /// <summary>
    /// Recursively collects the known audio busses.
    /// </summary>
    /// <param name="rootBus">Root bus.</param>
    private void RecursivelyCollectKnownAudioBusses(SECTR_AudioBus rootBus)
    {
        // Children are matched by name at every depth. A name seen twice keeps the last bus
        // visited for the named field, and both are added to the list.
        foreach (SECTR_AudioBus bussBoy in rootBus.Children)
        {
            // if we don't find a "special case" for this bus, it is a non-sequence bus
            switch(bussBoy.name)
            {
                case "FX":
                    this.m_nonSequenceBusses.Add(bussBoy);
                    this.m_fxBus = bussBoy;
                    break;
                case "Ambience":
                    this.m_nonSequenceBusses.Add(bussBoy);
                    this.m_ambienceBus = bussBoy;
                    break;
                case "TMCMusic":
                    this.m_nonSequenceBusses.Add(bussBoy);
                    this.m_musicBus = bussBoy;
                    break;
                // VO and ScriptedAudio go into the pause list but not the non-sequence list.
                // Muting the non-sequence busses therefore never silences dialog, and pausing
                // dialog never touches FX, ambience or music.
                case "VO":
                    this.m_VOBussesToPause.Add(bussBoy);
                    break;
                // OldPro goes into neither list. It is paused and resumed only through
                // PauseOldProBus and ResumeOldProBus, and leaving the mind space resumes it.
                case "OldPro":
                    this.m_oldProBus = bussBoy;
                    break;
                case "ScriptedAudio":
                    this.m_VOBussesToPause.Add(bussBoy);
                    this.m_scriptedAudioBus = bussBoy;
                    break;
                // VO_Parent goes into neither list; it is kept only so the voice volume option can
                // be applied to it.
                case "VO_Parent":
                    this.m_voParentBus = bussBoy;
                    break;
                default:
                    // Any bus whose name isn't recognised counts as a non-sequence bus, so it is
                    // muted and unmuted together with FX, ambience and music.
                    this.m_nonSequenceBusses.Add(bussBoy);
                    break;
            }

            // recursive call
            RecursivelyCollectKnownAudioBusses(bussBoy);
        }
    }

    /// <summary>
    /// Refreshes the bus volumes from the TMCOptions menu option manager.
    /// </summary>
    /// <param name="globalOptions">Global options.</param>
    public void RefreshFromAudioOptions(TMCOptions globalOptions)
    {
        // master gets volume
        this.m_masterBus.UserVolume = globalOptions.m_masterVolume;

        // scriptedAudio gets the sound effects volume
        if(null != this.m_scriptedAudioBus)
        {
            // ScriptedAudio uses the sound-effects volume and is never dampened, so scripted
            // sounds stay at full volume while someone talks.
            this.m_scriptedAudioBus.UserVolume = globalOptions.m_soundFXVolume;
        }

        // VO_Parent gets voice volume
        if(null != this.m_voParentBus)
        {
            this.m_voParentBus.UserVolume = globalOptions.m_VOVolume;
        }

        // TMCMusic gets music
        // FX gets sound effects
        // Ambience gets ambience
        if (null != this.m_musicBus)
        {
            // The dampening factor acts as a cap, not a multiplier. For example, with dampening at
            // 0.3 and a music option of 0.8, the bus is set to 0.3; with an option of 0.2, the bus
            // stays at 0.2.
            this.m_musicBus.UserVolume = Mathf.Min(m_curDampeningVolume, globalOptions.m_musicVolume);
        }
        if (null != this.m_fxBus)
        {
            this.m_fxBus.UserVolume = Mathf.Min(m_curDampeningVolume, globalOptions.m_soundFXVolume);
        }
        if (null != this.m_ambienceBus)
        {
            this.m_ambienceBus.UserVolume = Mathf.Min(m_curDampeningVolume, globalOptions.m_ambientVolume);
        }
    }

    /// <summary>
    /// Mutes or unmutes the FX / Ambience / Music busses.
    /// </summary>
    /// <param name="wantMute">If set to <c>true</c> mutes all busses not used in sequential audio playback.  If <c>false</c>, unmutes them.</param>
    public void MuteNonSequenceBusses(bool wantMute)
    {
        // The enumerator is a struct stored in a field that other methods reuse, so this loop must
        // not be interleaved with another loop over m_audioBusIterator.
        this.m_audioBusIterator = this.m_nonSequenceBusses.GetEnumerator();
        while (this.m_audioBusIterator.MoveNext())
        {
            this.m_audioBusIterator.Current.Muted = wantMute;
        }
    }

    #endregion Audio sequencing


    #region External user playback
    /// <summary>
    /// <para>Plays back the supplied AudioSource.</para>
    /// <para>No related coros are tracked, Synesthesia is not handled. DO NOT USE - CAN BE DELETED.</para>
    /// </summary>
    /// <param name="passedSource">Passed audio source.</param>
    public static void PlayAudioSourceCAN_WE_DELETE_THIS(AudioSource passedSource, float startDelay)
    {
        if (null == passedSource)
        {
            Debug.LogError("Some sucka is trying to play a null AudioSource. Bad use of TMCPlayAudio, maybe?");
            return;
        }

        // standard Dialog callback coro
        TMCVOManager voManager = GlobalManagers.GetInstance().m_VOManager;
        // Sources queued this way have no transform, no glow and no subtitles. They are never put
        // on an Old Pro channel, whatever bus they use.
        TMCManagedVOAudioSource managedVOAudioSource = new TMCManagedVOAudioSource(passedSource, startDelay, null, GlowAudio.None, null, null);

        // add it to the appropriate VOChannel. it should play within a frame
        if(voManager.m_insideMindspace)
        {
            voManager.m_mindspaceVOChannel.AddManagedVO(managedVOAudioSource);
        }
        else
        {
            voManager.m_outsideVOChannel.AddManagedVO(managedVOAudioSource);
        }
    }

    /// <summary>
    /// Stops dialog playing on the current VO channel (Dialog or Old Pro) that is not contingent upon an insert.
    /// </summary>
    public void ClearCurrentlyPlayingVO()
    {
        // if time is playing back any dialog, it's in the mind space and needs to be stopped
        if(m_mindspaceVOChannel.ClearCurrentVO())
        {
            return;
        }

        // if time is playing back any Old Pro dialog, it's in the mind space and needs to be stopped
        if (m_mindspaceVOChannelOldPro.ClearCurrentVO())
        {
            return;
        }

        // lastly check to see if this is a "time is called" situation
        if(m_outsideVOChannel.ClearCurrentVO())
        {
            return;
        }

        // Old Pro outside during a "time is called' situation - highly unlikely
        if(m_outsideVOChannelOldPro.ClearCurrentVO())
        {
            return;
        }
    }

    /// <summary>
    /// Clears all Old Pro dialog playing back from a sequence accompanying the currently-playing dialog bus.
    /// </summary>
    public void ClearOldProMindspaceVO()
    {
        m_mindspaceVOChannelOldPro.ClearCurrentVO();
    }

    /// <summary>
    /// Clears all dialog sequences on all channels
    /// </summary>
    /// <remarks>
    /// occurs when inserts start, or when a manual "End/Prev/Next Dialog/Location" dev menu option is chosen
    /// </remarks>
    public void ClearAllVO()
    {
        m_outsideVOChannel.ClearAllVO();
        m_outsideVOChannelOldPro.ClearAllVO();
        m_mindspaceVOChannel.ClearAllVO();
        m_mindspaceVOChannelOldPro.ClearAllVO();
    }

    /// <summary>
    /// Plays the wave form.
    /// </summary>
    /// <param name="PassedCue">Passed cue.</param>
    public static void PlayWaveForm(SECTR_AudioCue PassedCue, List<TMCSubtitleEntry> subtitleEntries, EffectiveStartDelegate onPlayDelegate)
    {
        if (null == PassedCue)
        {
            Debug.LogError("Some sucka is trying to play a null SECTR_AudioCue. Bad use of TMCPlayAudioCue, maybe?");
            return;
        }
        // Waveform playback goes through the normal queue, attached to the player's body with no
        // delay. Its glow type pauses the OldPro bus once the cue starts.
        PlayAudioCue(PassedCue, WorldManager.s_PlayerBody.transform, 0, GlowAudio.Waveform, subtitleEntries, onPlayDelegate);
    }

    /// <summary>
    /// Plays an audio cue immediately, stopping any dialogue sequences playing at the time, and relative to a transform.
    /// </summary>
    /// <remarks>
    /// occurs on initial playback from inserts
    /// </remarks>
    /// <param name="PassedCue">Specific <see cref="SECTR_AudioCue"/>to be played back</param>
    /// <param name="parentTransform">Transform to attach the audio to (for positional and animationary concerns)</param>
    /// <param name="startDelay">Play audio after a supplied <typeparamref name="float"/> value has elapsed</param>
    /// <param name="GlowType">Controls the condition for a supplied <see cref="SECTR_AudioCue"/>glowing Old Pro's eyes in time with the playback.</param>
    public static void PlayAudioCueImmediate(SECTR_AudioCue PassedCue, Transform parentTransform, float startDelay, GlowAudio GlowType, List<TMCSubtitleEntry> subtitleEntries = null, EffectiveStartDelegate onPlayDelegate = null)
    {
        // verify the inputs
        if (null == PassedCue)
        {
            Debug.LogError("Some sucka is trying to play a null SECTR_AudioCue. Bad use of TMCPlayAudioCue, maybe?", parentTransform);
            return;
        }

        // clear all currently running playback in the TMCVOManager
        TMCVOManager voManager = GlobalManagers.GetInstance().m_VOManager;
        // Every channel is cleared before queueing, so this cue plays next instead of waiting
        // behind earlier dialog.
        voManager.ClearAllVO();

        PlayAudioCue(PassedCue, parentTransform, startDelay, GlowType, subtitleEntries, onPlayDelegate);
    }
    /// <summary>
    /// Plays an audio cue immediately, alongside any dialogue sequences playing at the time, and relative to a transform.
    /// </summary>
    /// <remarks>
    /// occurs when OldPro plays concurrently with story-dialog, such as his diatribe in the "PT94 [p2p: 2054]" insert
    /// </remarks>
    /// <param name="PassedCue">Specific <see cref="SECTR_AudioCue"/>to be played back</param>
    /// <param name="parentTransform">Transform to attach the audio to (for positional and animationary concerns)</param>
    /// <param name="GlowType">Controls the condition for a supplied <see cref="SECTR_AudioCue"/>glowing Old Pro's eyes in time with the playback.</param>
    public static void PlayAudioCueConcurrent(SECTR_AudioCue PassedCue, Transform parentTransform, GlowAudio GlowType)
    {
        // verify the inputs
        if (null == PassedCue)
        {
            Debug.LogError("Some sucka is trying to play a null SECTR_AudioCue. Bad use of TMCPlayAudioCue, maybe?", parentTransform);
            return;
        }

        // play the cue and get the instance pointer
        SECTR_AudioCueInstance callBackInstance = SECTR_AudioSystem.Play(PassedCue, parentTransform, Vector3.zero, false);

        // handle Old Pro's emission state
        if ( GlowType != GlowAudio.None)
        {
            // glow the eyes
            GlobalManagers.GetInstance().m_VOManager.StartSynesthesia(callBackInstance.GetSource(), GlowType);
        }
    }

    /// <summary>
    /// Queues an audio cue on the dialog or Old Pro channel, inside or outside the mind space, relative to a transform.
    /// </summary>
    /// <param name="passedCue">Specific <see cref="SECTR_AudioCue"/>to be played back</param>
    /// <param name="parentTransform">Transform to attach the audio to (for positional and animationary concerns)</param>
    /// <param name="startDelay">Play audio after a supplied <typeparamref name="float"/> value has elapsed</param>
    /// <param name="GlowType">Controls the condition for a supplied <see cref="SECTR_AudioCue"/>glowing Old Pro's eyes in time with the playback.</param>
    public static void PlayAudioCue(SECTR_AudioCue passedCue, Transform parentTransform, float startDelay, GlowAudio GlowType, List<TMCSubtitleEntry> subtitleEntries = null, EffectiveStartDelegate onPlayDelegate = null)
    {
        // verify the inputs
        if (null == passedCue)
        {
            Debug.LogError("Some sucka is trying to play a null SECTR_AudioCue. Bad use of TMCPlayAudioCue, maybe?", parentTransform);
            return;
        }

        // standard Dialog callback coro
        TMCVOManager voManager = GlobalManagers.GetInstance().m_VOManager;
        TMCManagedVOAudioCue managedVOInfo = new TMCManagedVOAudioCue(passedCue, startDelay, parentTransform, GlowType, subtitleEntries, onPlayDelegate);
        // The channel is chosen by the cue's bus, not by its GlowType, so an Old Pro glow can play
        // on the dialog channel and the reverse.
        bool isOldProVO = (passedCue.Bus == voManager.m_oldProBus);

        // add it to the appropriate VOChannel. it should play within a frame
        if (voManager.m_insideMindspace)
        {
            if(isOldProVO)
            {
                voManager.m_mindspaceVOChannelOldPro.AddManagedVO(managedVOInfo);
            }
            else
            {
                voManager.m_mindspaceVOChannel.AddManagedVO(managedVOInfo);
            }
        }
        else
        {
            if (isOldProVO)
            {
                voManager.m_outsideVOChannelOldPro.AddManagedVO(managedVOInfo);
            }
            else
            {
                voManager.m_outsideVOChannel.AddManagedVO(managedVOInfo);
            }
        }
    }

    /// <summary>
    /// Determines whether any of the four <see cref="TMCManagedVOChannel"/> objects contain inprogress vo.
    /// </summary>
    /// <returns><c>true</c> if any of the <see cref="TMCManagedVOChannel"/> objects contain inprogress vo; otherwise, <c>false</c>.</returns>
    /// <param name="pausedCountsAsInprogress">If set to <c>true</c>, paused counts as inprogress.</param>
    public bool IsAnyVOInProgress(bool pausedCountsAsInprogress = true)
    {
        // While the app is paused, this reports VO in progress so waiting callers don't go on
        // during the pause.
        if (GlobalManagers.s_isAppExecutionPaused)
        {
            return true;
        }

        bool retVal;

        // if this is requested, we wait until all audio has properly ticked all the way to the end, without pausing
        if (pausedCountsAsInprogress)
        {
            retVal = (this.m_mindspaceVOChannel.IsCurrentlyPlayingVO() ||
                this.m_mindspaceVOChannel.HasPendingVO() ||
                this.m_mindspaceVOChannelOldPro.IsCurrentlyPlayingVO() ||
                this.m_mindspaceVOChannelOldPro.HasPendingVO() ||
                this.m_outsideVOChannel.IsCurrentlyPlayingVO() ||
                this.m_outsideVOChannel.HasPendingVO() ||
                this.m_outsideVOChannelOldPro.IsCurrentlyPlayingVO() ||
                this.m_outsideVOChannelOldPro.HasPendingVO());
        }
        // otherwise it's business as usual
        else
        {
            // Old Pro channels are checked in both places, but only mind-space Old Pro pending VO
            // is counted in this first group. Outside Old Pro pending VO counts only when the
            // player is outside.
            retVal = (this.m_mindspaceVOChannelOldPro.IsCurrentlyPlayingVO() ||
                this.m_mindspaceVOChannelOldPro.HasPendingVO() ||
                this.m_outsideVOChannelOldPro.IsCurrentlyPlayingVO());
            if(this.m_insideMindspace)
            {
                retVal = retVal || (this.m_mindspaceVOChannel.IsCurrentlyPlayingVO() ||
                    this.m_mindspaceVOChannel.HasPendingVO());

            }
            else
            {
                retVal = retVal || (this.m_outsideVOChannel.IsCurrentlyPlayingVO() ||
                    this.m_outsideVOChannel.HasPendingVO() ||
                    this.m_outsideVOChannelOldPro.HasPendingVO());
            }
        }
        return retVal;
    }

    /// <summary>
    /// Determines whether any of the four <see cref="TMCManagedVOChannel"/> objects are playing a supplied <see cref="SECTR_AudioCue"/>.
    /// </summary>
    /// <returns><c>true</c> if the supplied cue is playing; otherwise, <c>false</c>.</returns>
    /// <param name="testedCue">Tested cue.</param>
    public static bool IsCueInProgress(SECTR_AudioCue testedCue)
    {
        // if the app is paused, the testedCue is paused too
        if (GlobalManagers.s_isAppExecutionPaused)
        {
            return true;
        }
        TMCVOManager voManager = GlobalManagers.GetInstance().m_VOManager;
        bool retVal =
            (
                voManager.m_mindspaceVOChannel.IsCueInProgress(testedCue) ||
                voManager.m_mindspaceVOChannelOldPro.IsCueInProgress(testedCue) ||
                voManager.m_outsideVOChannel.IsCueInProgress(testedCue) ||
                voManager.m_outsideVOChannelOldPro.IsCueInProgress(testedCue)
            );
        return retVal;
    }

    public void StartSynesthesia(AudioSource audioSource, GlowAudio synesthesia)
    {
        if(null == this.m_glowEyesScript)
        {
            return;
        }
        switch (synesthesia)
        {
            case GlowAudio.OldPro:
                // A source is added only once. The most recently added source drives the glow, and
                // StopSynesthesia falls back to the previous one when a source ends.
                if (!this.m_sourcesOfEyeGlowSynesthesia.Contains(audioSource))
                {
                    this.m_sourcesOfEyeGlowSynesthesia.Add(audioSource);
                    this.m_glowEyesScript.StartGlowing(audioSource);
                }
                break;
            case GlowAudio.Waveform:
                // Waveform pauses the OldPro bus, so Old Pro dialog can't overlap the waveform. It
                // is matched by ResumeOldProBus in StopSynesthesia, or by leaving the mind space.
                this.PauseOldProBus();
                this.m_glowEyesScript.StartWaveForm(audioSource);
                break;
        }
    }

    public void StopSynesthesia(AudioSource audioSource, GlowAudio synesthesia)
    {
        if (null == this.m_glowEyesScript)
        {
            return;
        }
        switch (synesthesia)
        {
            case GlowAudio.OldPro:
                if (this.m_sourcesOfEyeGlowSynesthesia.Contains(audioSource))
                {
                    this.m_sourcesOfEyeGlowSynesthesia.Remove(audioSource);
                }
                // Several glowing sources nest like a stack. Stopping any source hands the glow to
                // the last one still listed, and the eyes go dark only when none are left.
                if (this.m_sourcesOfEyeGlowSynesthesia.Count > 0)
                {
                    this.m_glowEyesScript.StartGlowing(this.m_sourcesOfEyeGlowSynesthesia[this.m_sourcesOfEyeGlowSynesthesia.Count - 1]);
                }
                else
                {
                    this.m_glowEyesScript.StopGlowingEyes();
                }
                break;
            case GlowAudio.Waveform:
                this.m_glowEyesScript.StopWaveform();
                this.ResumeOldProBus();
                break;
        }
    }
    #endregion External user playback


    #region Audio Update
    /// <summary>
    /// Only one channel moves forward per frame, in this priority order. Lower channels wait until
    /// the higher ones are idle, so dialog never overlaps across channels.
    /// </summary>
    private void UpdateMindspaceVO(float fDeltaSeconds, ref bool somebodyIsTalking)
    {
        // each VO channel updates as appropriate
        if (this.m_mindspaceVOChannel.HasPendingVO())
        {
            this.m_mindspaceVOChannel.ProgressPendingVO();
            somebodyIsTalking = true;
        }
        else if (this.m_mindspaceVOChannel.IsCurrentlyPlayingVO())
        {
            this.m_mindspaceVOChannel.ProgressCurrentVO(fDeltaSeconds);
            somebodyIsTalking = true;
        }
        else if(this.m_outsideVOChannelOldPro.IsCurrentlyPlayingVO())
        {
            this.m_outsideVOChannelOldPro.ProgressCurrentVO(fDeltaSeconds);
            somebodyIsTalking = true;
        }
        else if (this.m_mindspaceVOChannelOldPro.IsCurrentlyPlayingVO())
        {
            this.m_mindspaceVOChannelOldPro.ProgressCurrentVO(fDeltaSeconds);
            somebodyIsTalking = true;
        }
        else if (this.m_mindspaceVOChannelOldPro.HasPendingVO())
        {
            this.m_mindspaceVOChannelOldPro.ProgressPendingVO();
            somebodyIsTalking = true;
        }
    }

    private void UpdateOutsideVO(float fDeltaSeconds, ref bool somebodyIsTalking)
    {
        // ensure any dialog inside the mind has been cleared
        m_mindspaceVOChannel.ClearAllVO();

        // each VO channel updates as appropriate
        if (this.m_outsideVOChannel.IsCurrentlyPlayingVO())
        {
            // ensure any Old Pro dialog inside the mind has been stopped
            m_mindspaceVOChannelOldPro.ClearCurrentVO();
            this.m_outsideVOChannel.ProgressCurrentVO(fDeltaSeconds);
            somebodyIsTalking = true;
        }
        else if (this.m_mindspaceVOChannelOldPro.IsCurrentlyPlayingVO())
        {
            this.m_mindspaceVOChannelOldPro.ProgressCurrentVO(fDeltaSeconds);
            somebodyIsTalking = true;
        }
        else if (this.m_outsideVOChannelOldPro.IsCurrentlyPlayingVO())
        {
            this.m_outsideVOChannelOldPro.ProgressCurrentVO(fDeltaSeconds);
            somebodyIsTalking = true;
        }
        else if (this.m_mindspaceVOChannelOldPro.HasPendingVO())
        {
            this.m_mindspaceVOChannelOldPro.ProgressPendingVO();
            somebodyIsTalking = true;
        }
        else if (this.m_outsideVOChannelOldPro.HasPendingVO())
        {
            this.m_outsideVOChannelOldPro.ProgressPendingVO();
            somebodyIsTalking = true;
        }
        else
        {
            // Pending outside dialog starts only when every other channel is idle. This branch
            // doesn't set somebodyIsTalking, so dampening begins a frame later, once the line is
            // playing.
            this.m_outsideVOChannel.ProgressPendingVO();
        }
    }

    /// <summary>
    /// Updates the Managed VO objects of <see cref="TMCVOManager"/>
    /// </summary>
    /// <param name="fDeltaSeconds">Delta seconds.</param>
    public void UpdateAudioVOManager(float fDeltaSeconds)
    {
        bool somebodyIsTalking = false;
        if (this.m_insideMindspace)
        {
            // inside-mind VO only process this particular update if the player
            // IS inside the mind
            UpdateMindspaceVO(fDeltaSeconds, ref somebodyIsTalking);
        }
        else
        {
            // outside-mind VO only process this particular update if the player
            // is NOT inside the mind
            UpdateOutsideVO(fDeltaSeconds, ref somebodyIsTalking);
        }

        // adjust the bus volumes accordingly
        if (somebodyIsTalking || m_audioDuckers.Count > 0)
        {
            DampenAudio();
        }
        else
        {
            ReleaseAudioDampening();
        }
    }

    public void AddAudioDucker(System.Object audioDucker)
    {
        // Duplicates are ignored, so a single Remove always releases a given ducker however many
        // times it was added.
        if(!m_audioDuckers.Contains(audioDucker))
        {
            m_audioDuckers.Add(audioDucker);
        }
    }

    public void RemoveAudioDucker(System.Object audioDucker)
    {
        m_audioDuckers.Remove(audioDucker);
    }

    /// <summary>
    /// If there is VO playing in progress or an audio ducker is registered, this method dampens the music, FX and ambience busses.
    /// </summary>
    private void DampenAudio()
    {
        TMCOptions options = GlobalManagers.GetInstance().m_options;
        // Dampening drops to its level at once and writes to the bus only on the first frame it
        // applies, not every frame.
        if(this.m_curDampeningMusicVolume > kDampingValueForMusic)
        {
            this.m_curDampeningMusicVolume = kDampingValueForMusic;
            if (null != this.m_musicBus)
            {
                this.m_musicBus.UserVolume = Mathf.Min(kDampingValueForMusic, options.m_musicVolume);
            }
        }
        if (this.m_curDampeningVolume > kDampingValue)
        {
            this.m_curDampeningVolume = kDampingValue;
            if (null != this.m_fxBus)
            {
                this.m_fxBus.UserVolume = Mathf.Min(m_curDampeningVolume, options.m_soundFXVolume);
            }
            if (null != this.m_ambienceBus)
            {
                this.m_ambienceBus.UserVolume = Mathf.Min(m_curDampeningVolume, options.m_ambientVolume);
            }
        }
    }

    /// <summary>
    /// If no VO is in progress, this method gradually releases the dampening of the music, FX and ambience busses.
    /// </summary>
    private void ReleaseAudioDampening()
    {
        TMCOptions options = GlobalManagers.GetInstance().m_options;
        // Release is based on real time, so it keeps going even when game time is scaled or
        // stopped.
        float realDelta = UtilityMethods.GetSafeDeltaRealTime();

        // handle music separately
        if (this.m_curDampeningMusicVolume < 1)
        {
            // Volume comes back at 2 per second. From 0.1, music is full after about 0.45 s; from
            // 0.3, effects are full after about 0.35 s.
            this.m_curDampeningMusicVolume += realDelta * 2.0f;
            if (this.m_curDampeningMusicVolume > 1)
            {
                this.m_curDampeningMusicVolume = 1f;
            }
            if (null != this.m_musicBus)
            {
                this.m_musicBus.UserVolume = Mathf.Min(m_curDampeningMusicVolume, options.m_musicVolume);
            }
        }

        if (this.m_curDampeningVolume < 1)
        {
            this.m_curDampeningVolume += realDelta * 2.0f;
            if (this.m_curDampeningVolume > 1)
            {
                this.m_curDampeningVolume = 1f;
            }
            if (null != this.m_fxBus)
            {
                this.m_fxBus.UserVolume = Mathf.Min(m_curDampeningVolume, options.m_soundFXVolume);
            }
            if (null != this.m_ambienceBus)
            {
                this.m_ambienceBus.UserVolume = Mathf.Min(m_curDampeningVolume, options.m_ambientVolume);
            }
        }
    }
    #endregion Audio Update
    #region Appexecution pauses


    /// <summary>
    /// Handles the OnAudioManagerPause callback from GameplayManager
    /// </summary>
    /// <param name="enteringMindspace">Entering mindspace.</param>
    public void OnAudioManagerPause(bool enteringMindspace)
    {
        if (enteringMindspace)
        {
            if (!this.m_insideMindspace)
            {
                // Music pauses only on the first move into the mind space, so entering again does
                // not pause it twice.
                SECTR_AudioSystem.PauseBus(this.m_musicBus, true);
                this.m_insideMindspace = true;
            }
        }
        else
        {
            if (this.m_insideMindspace)
            {
                // Pausing outside the mind space while the player is already inside does nothing,
                // since the dialog busses were already paused on entry.
                return; // all audio is already paused inside the mindspace
            }
        }

        // do pause audio No matter what
        this.m_audioBusIterator = this.m_VOBussesToPause.GetEnumerator();
        while (this.m_audioBusIterator.MoveNext())
        {
            SECTR_AudioSystem.PauseBus(this.m_audioBusIterator.Current, true); // this is a confirmed AudioBus
        }
    }

    /// <summary>
    /// Handles the OnAudioManagerResume callback from GameplayManager.
    /// </summary>
    /// <param name="exitingMindspace">Exiting mindspace.</param>
    public void OnAudioManagerResume(bool exitingMindspace)
    {
        if (exitingMindspace)
        {
            if (this.m_insideMindspace)
            {
                SECTR_AudioSystem.PauseBus(this.m_musicBus, false);
                // Leaving the mind space also resumes the OldPro bus, even if a waveform paused
                // it.
                ResumeOldProBus();
                this.m_insideMindspace = false;
            }
        }
        else
        {
            if (this.m_insideMindspace)
            {
                // A plain resume while inside the mind space leaves the dialog busses paused. Only
                // exitingMindspace unpauses them.
                return; // leave paused, they're still inside the mindspace
            }   
        }

        // unpause everything in specific
        this.m_audioBusIterator = this.m_VOBussesToPause.GetEnumerator();
        while (this.m_audioBusIterator.MoveNext())
        {
            SECTR_AudioSystem.PauseBus(this.m_audioBusIterator.Current, false); // this is a confirmed AudioBus
        }
    }

    public string GetDebugInfoForVOManager()
    {
        string debugString = "=== TMCVOManager ===\n";

        debugString += "\t[MINDSPACE OLDPRO] " + this.m_mindspaceVOChannelOldPro.GetDebugInfoForVOChannel() + "\n";
        debugString += "\t[MINDSPACE] " + this.m_mindspaceVOChannel.GetDebugInfoForVOChannel() + "\n";
        debugString += "\t[OUTSIDE OLDPRO] " + this.m_outsideVOChannelOldPro.GetDebugInfoForVOChannel() + "\n";
        debugString += "\t[OUTSIDE] " + this.m_outsideVOChannel.GetDebugInfoForVOChannel() + "\n";

        if (this.m_glowEyesScript)
        {
            debugString += this.m_glowEyesScript.GetGlowingDebugInfo();
        }

        return debugString;
    }

    #endregion
}
