// Stand-in for the Unity engine: AnimationInfo (a clip an Animator state plays, with its weight).
namespace UnityEngine
{
    public struct AnimationInfo
    {
        internal AnimationInfo(AnimationClip clip, float weight)
        {
            this.clip = clip;
            this.weight = weight;
        }

        public AnimationClip clip { get; }

        public float weight { get; }
    }
}
