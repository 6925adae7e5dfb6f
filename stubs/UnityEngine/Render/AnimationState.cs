// Stand-in for the Unity engine: AnimationState, one clip of an Animation, playing once for its length by game time.
namespace UnityEngine
{
    public class AnimationState
    {
        internal readonly PlayClock clock = new PlayClock(false);
        private readonly AnimationClip m_clip;

        internal AnimationState(AnimationClip clip)
        {
            m_clip = clip;
        }

        public float speed
        {
            get { return clock.Speed; }
            set { clock.Speed = value; }
        }

        public float time
        {
            get { return clock.Elapsed; }
            set { clock.Elapsed = value; }
        }

        internal bool playing
        {
            get { return clock.IsPlaying(m_clip.length, false); }
        }
    }
}
