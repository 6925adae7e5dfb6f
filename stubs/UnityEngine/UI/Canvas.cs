// Stand-in for the Unity engine: Canvas, the root of a UI tree (shown while enabled; nothing is drawn).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }
}
