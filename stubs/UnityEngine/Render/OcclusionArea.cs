// Stand-in for the Unity engine: OcclusionArea (no members are used).
namespace UnityEngine
{
    public class OcclusionArea : Component
    {
    }
}
