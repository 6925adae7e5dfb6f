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

        // The text's flat box in its own space, placed by the anchor: a line is characterSize high and
        // a character half as wide (no glyphs are measured).
        internal Bounds LocalBounds
        {
            get
            {
                string[] lines = (text ?? "").Split('\n');
                int longest = 0;
                foreach (string line in lines)
                {
                    longest = System.Math.Max(longest, line.Length);
                }
                Vector3 size = new Vector3(longest * characterSize * 0.5f, lines.Length * characterSize, 0f);
                int a = (int)anchor;
                Vector3 center = new Vector3((1 - a % 3) * size.x * 0.5f, (a / 3 - 1) * size.y * 0.5f, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
