// Stand-in for the Unity engine: CanvasRenderer (draws nothing here).
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
    }
}
