// Stand-in for the Unity engine: internal play/pause/stop timekeeping shared by audio, movies, particles and animations.
namespace UnityEngine
{
    internal class PlayClock
    {
        private readonly bool m_unscaled;
        private float m_start;
        private float m_base;
        private float m_speed = 1f;

        public bool Running;
        public bool Paused;

        public PlayClock(bool unscaled)
        {
            m_unscaled = unscaled;
        }

        private float Now
        {
            get { return m_unscaled ? Time.unscaledTime : Time.time; }
        }

        // Seconds played (times speed) since Play, frozen while paused, 0 when stopped.
        public float Elapsed
        {
            get { return !Running ? 0f : Paused ? m_base : m_base + (Now - m_start) * m_speed; }
            set { m_base = value; m_start = Now; }
        }

        public float Speed
        {
            get { return m_speed; }
            set { Elapsed = Elapsed; m_speed = value; }
        }

        // Resumes when paused; otherwise starts from 0 unless already running and not restarting.
        public void Play(bool restart)
        {
            if (Paused && Running)
            {
                m_start = Now;
            }
            else if (restart || !Running)
            {
                m_base = 0f;
                m_start = Now;
            }
            Running = true;
            Paused = false;
        }

        public void Pause()
        {
            if (Running && !Paused)
            {
                m_base = Elapsed;
                Paused = true;
            }
        }

        public void Stop()
        {
            Running = false;
            Paused = false;
        }

        // Running, not paused, and (looping or not yet past length).
        public bool IsPlaying(float length, bool loop)
        {
            return Running && !Paused && (loop || Elapsed < length);
        }
    }
}
