// Stand-in for the Unity engine: Navigation, the explicit neighbours of a Selectable.
namespace UnityEngine.UI
{
    public struct Navigation
    {
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }
}
