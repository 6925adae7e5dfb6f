// Stand-in for the Unity engine: MovieTexture playing (silently, without frames) for its duration by real time.
namespace UnityEngine
{
    public class MovieTexture : Texture
    {
        private readonly PlayClock m_clock = new PlayClock(true);

        // Unity reads these from the movie file; here whoever builds the scene sets them.
        public float duration { get; set; }

        public AudioClip audioClip { get; set; }

        public bool loop { get; set; }

        public bool isReadyToPlay
        {
            get { return true; }
        }

        public bool isPlaying
        {
            get { return m_clock.IsPlaying(duration, loop); }
        }

        public void Play()
        {
            m_clock.Play(!isPlaying);
        }

        public void Pause()
        {
            m_clock.Pause();
        }

        public void Stop()
        {
            m_clock.Stop();
        }
    }
}
