// Stand-in for the Unity engine: AnimationClip with a length (set by whoever builds the scene).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }
}
