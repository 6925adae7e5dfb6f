// Stand-in for the Unity engine: TextMesh keeping its text and look (nothing is drawn).
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public Font font { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public TextAlignment alignment { get; set; }
    }
}
