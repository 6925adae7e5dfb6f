// Stand-in for the Unity engine: GUIStyle, a data holder whose CalcSize estimates text size from length and font size.
namespace UnityEngine
{
    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public RectOffset border { get; set; } = new RectOffset();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public float fixedWidth { get; set; }

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background };
            border = Copy(other.border);
            padding = Copy(other.padding);
            margin = Copy(other.margin);
            alignment = other.alignment;
            fontSize = other.fontSize;
            fixedWidth = other.fixedWidth;
        }

        // Half the font size per character of the longest line, 1.2 font sizes per line (default font size 13), plus padding.
        public Vector2 CalcSize(GUIContent content)
        {
            float size = fontSize > 0 ? fontSize : 13f;
            string[] lines = (content.text ?? string.Empty).Split('\n');
            int longest = 0;
            foreach (string line in lines)
            {
                longest = System.Math.Max(longest, line.Length);
            }
            return CalcScreenSize(new Vector2(longest * size * 0.5f, lines.Length * size * 1.2f));
        }

        public Vector2 CalcScreenSize(Vector2 contentSize)
        {
            float w = fixedWidth != 0f ? fixedWidth : contentSize.x + padding.left + padding.right;
            return new Vector2(w, contentSize.y + padding.top + padding.bottom);
        }

        static RectOffset Copy(RectOffset r)
        {
            return new RectOffset(r.left, r.right, r.top, r.bottom);
        }
    }
}
