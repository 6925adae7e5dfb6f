// Stand-in for SECTR Audio: SECTR_AudioCueInstance, a value handle on one silent playback of a cue.
using UnityEngine;

/// <summary>
/// The default (or null) instance is inactive. Copies share one Playback, so stopping any copy
/// stops them all.
/// </summary>
public struct SECTR_AudioCueInstance
{
    private Playback m_playback;

    public bool Active
    {
        get { return m_playback != null && m_playback.IsActive(); }
    }

    public AudioSource GetSource()
    {
        return m_playback != null ? m_playback.GetSource() : null;
    }

    // No fade-out is simulated: both forms stop at once.
    public void Stop(bool immediate = false)
    {
        if (m_playback != null)
        {
            m_playback.Stop();
        }
    }

    public static implicit operator bool(SECTR_AudioCueInstance instance)
    {
        return instance.Active;
    }

    // SECTR_AudioSystem hands out Playbacks this way; a null one (as in `= null`) is the inactive instance.
    public static implicit operator SECTR_AudioCueInstance(Playback playback)
    {
        SECTR_AudioCueInstance instance;
        instance.m_playback = playback;
        return instance;
    }

    /// <summary>
    /// One play of a clip: active until the clip's length has run by Time.unscaledTime (audio ignores
    /// the time scale; time while its bus or a parent bus is paused does not count), looped ones until
    /// stopped; it also ends when the transform it was played on is destroyed.
    /// </summary>
    public sealed class Playback
    {
        private readonly AudioClip m_clip;
        private readonly SECTR_AudioBus m_bus;
        private readonly Transform m_parent;
        private readonly bool m_hasParent;
        private readonly Vector3 m_localPosition;
        private readonly bool m_loop;
        private float m_elapsed;
        private float m_lastSync;
        private bool m_stopped;
        private AudioSource m_source;

        internal Playback(SECTR_AudioCue cue, AudioClip clip, Transform parent, Vector3 localPosition, bool loop)
        {
            m_clip = clip;
            m_bus = cue.Bus;
            m_parent = parent;
            m_hasParent = parent != null;
            m_localPosition = localPosition;
            m_loop = loop;
            m_lastSync = Time.unscaledTime;
        }

        internal void Sync()
        {
            float now = Time.unscaledTime;
            bool paused = false;
            for (SECTR_AudioBus bus = m_bus; bus != null && !paused; bus = bus.Parent)
            {
                paused = bus.Paused;
            }
            if (!paused)
            {
                m_elapsed += Mathf.Max(0f, now - m_lastSync);
            }
            m_lastSync = now;
        }

        internal bool IsActive()
        {
            if (!m_stopped)
            {
                Sync();
                if ((m_hasParent && m_parent == null) || (!m_loop && m_elapsed >= m_clip.length))
                {
                    Stop();
                }
            }
            return !m_stopped;
        }

        internal void Stop()
        {
            m_stopped = true;
            if (m_source != null)
            {
                m_source.Stop();
                Object.Destroy(m_source.gameObject);
            }
            m_source = null;
        }

        // Made on first request: an AudioSource on its own object at the play position, playing the clip.
        internal AudioSource GetSource()
        {
            if (m_source == null && IsActive())
            {
                GameObject go = new GameObject("SECTR Audio Source");
                go.transform.position = m_hasParent ? m_parent.TransformPoint(m_localPosition) : m_localPosition;
                m_source = go.AddComponent<AudioSource>();
                m_source.clip = m_clip;
                m_source.loop = m_loop;
                m_source.Play();
            }
            return m_source;
        }
    }
}
