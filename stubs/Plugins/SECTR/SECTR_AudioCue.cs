// Stand-in for SECTR Audio: SECTR_AudioCue, an asset naming its clips, bus and looping.
using System.Collections.Generic;
using UnityEngine;

public class SECTR_AudioCue : ScriptableObject
{
    public SECTR_AudioBus Bus;
    public bool Loops;
    // SECTR keeps ClipData entries; here the clips themselves.
    public List<AudioClip> AudioClips = new List<AudioClip>();

    private int m_nextClip;

    public float MaxClipLength()
    {
        float max = 0f;
        foreach (AudioClip clip in AudioClips)
        {
            if (clip != null)
            {
                max = Mathf.Max(max, clip.length);
            }
        }
        return max;
    }

    // The clips take turns in list order; null when the cue has none.
    internal AudioClip NextClip()
    {
        for (int tries = 0; tries < AudioClips.Count; ++tries)
        {
            AudioClip clip = AudioClips[m_nextClip++ % AudioClips.Count];
            if (clip != null)
            {
                return clip;
            }
        }
        return null;
    }
}
