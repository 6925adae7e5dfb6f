// Stand-in for the Unity engine: UI Text, keeping its string; its preferred height counts wrapped lines.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        // Unity's default font size, used as line height; glyphs are taken as half as wide.
        private const float kFontSize = 14f;
        private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public float preferredHeight
        {
            get
            {
                if (m_Text.Length == 0)
                {
                    return 0f;
                }
                RectTransform rectTransform = transform as RectTransform;
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int lines = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    float lineWidth = line.Length * kFontSize * 0.5f;
                    lines += width > 0f ? System.Math.Max(1, (int)System.Math.Ceiling(lineWidth / width)) : 1;
                }
                return lines * kFontSize;
            }
        }
    }
}
