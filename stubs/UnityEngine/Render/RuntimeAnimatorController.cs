// Stand-in for the Unity engine: RuntimeAnimatorController holding its clips (set by whoever builds the scene).
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        // The clip a state of that name plays (states are named after their original clips).
        internal virtual AnimationClip ClipFor(string name)
        {
            return System.Array.Find(animationClips ?? new AnimationClip[0], c => c != null && c.name == name);
        }
    }
}
