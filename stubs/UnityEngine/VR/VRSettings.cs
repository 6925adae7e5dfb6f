// Stand-in for the Unity engine: the UnityEngine.VR namespace (no headset; nothing of it is called).
namespace UnityEngine.VR
{
    public static class VRSettings
    {
    }
}
