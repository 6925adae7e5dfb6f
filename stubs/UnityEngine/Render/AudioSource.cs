// Stand-in for the Unity engine: AudioSource, silent, playing for its clip's length by real time.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private readonly PlayClock m_clock = new PlayClock(true);
        private float m_oneShotEnd = -1f;

        public AudioClip clip { get; set; }

        public bool loop { get; set; }

        // Playback speed: a higher pitch ends the clip sooner.
        public float pitch
        {
            get { return m_clock.Speed; }
            set { m_clock.Speed = value; }
        }

        private float ClipLength
        {
            get { return clip != null ? clip.length : 0f; }
        }

        public bool isPlaying
        {
            get { return clip != null && m_clock.IsPlaying(ClipLength, loop) || Time.unscaledTime < m_oneShotEnd; }
        }

        public float time
        {
            get { float t = Mathf.Max(m_clock.Elapsed, 0f); return loop && ClipLength > 0f ? t % ClipLength : Mathf.Min(t, ClipLength); }
        }

        public int timeSamples
        {
            get { return clip != null ? (int)(time * AudioClip.Frequency) : 0; }
        }

        public void Play()
        {
            m_clock.Play(true);
        }

        // Counts as playing from the call; the clip's time starts after the delay.
        public void PlayDelayed(float delay)
        {
            m_clock.Play(true);
            m_clock.Elapsed = -delay * m_clock.Speed;
        }

        public void Stop()
        {
            m_clock.Stop();
            m_oneShotEnd = -1f;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null)
            {
                m_oneShotEnd = Mathf.Max(m_oneShotEnd, Time.unscaledTime + clip.length);
            }
        }

        // No sound is made: the output is silence.
        public void GetOutputData(float[] samples, int channel)
        {
            System.Array.Clear(samples, 0, samples.Length);
        }
    }
}
