// Stand-in for SECTR Audio: SECTR_AudioSystem, silent playback of cues with instance lifetimes and bus pausing.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Play works with or without a SECTR_AudioSystem in the scene; System is the enabled one, if any.
/// No sound is made.
/// </summary>
public class SECTR_AudioSystem : MonoBehaviour
{
    public SECTR_AudioBus MasterBus;

    private static readonly List<SECTR_AudioCueInstance.Playback> s_playing = new List<SECTR_AudioCueInstance.Playback>();
    private static SECTR_AudioCueInstance s_music;

    public static SECTR_AudioSystem System { get; private set; }

    void OnEnable()
    {
        System = this;
    }

    void OnDisable()
    {
        if (System == this)
        {
            System = null;
        }
    }

    void Update()
    {
        s_playing.RemoveAll(p => !p.IsActive());
    }

    public static SECTR_AudioCueInstance Play(SECTR_AudioCue audioCue, Vector3 position, bool loop = false)
    {
        return Play(audioCue, null, position, loop);
    }

    // localPosition is relative to parent when one is given.
    public static SECTR_AudioCueInstance Play(SECTR_AudioCue audioCue, Transform parent, Vector3 localPosition, bool loop = false)
    {
        s_playing.RemoveAll(p => !p.IsActive());
        AudioClip clip = audioCue != null ? audioCue.NextClip() : null;
        if (clip == null)
        {
            return null;
        }
        SECTR_AudioCueInstance.Playback playback = new SECTR_AudioCueInstance.Playback(audioCue, clip, parent, localPosition, loop);
        s_playing.Add(playback);
        return playback;
    }

    // The music cue replaces any music playing; it loops if the cue Loops.
    public static void PlayMusic(SECTR_AudioCue musicCue)
    {
        StopMusic(true);
        s_music = Play(musicCue, null, Vector3.zero, musicCue != null && musicCue.Loops);
    }

    public static void StopMusic(bool stopImmediately = false)
    {
        s_music.Stop(stopImmediately);
        s_music = default(SECTR_AudioCueInstance);
    }

    public static void PauseBus(SECTR_AudioBus bus, bool paused)
    {
        if (bus != null)
        {
            bus.Paused = paused;
        }
    }

    // Brings every playing instance's elapsed time up to now before a bus's pause state changes.
    internal static void SyncPlaying()
    {
        s_playing.ForEach(p => p.Sync());
    }
}
