// Stand-in for the Unity engine: ColorBlock, the state colours of a Selectable.
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }

        // Unity's default colours: highlighted (245, 245, 245), pressed (200, 200, 200).
        public static ColorBlock defaultColorBlock
        {
            get
            {
                ColorBlock block = new ColorBlock();
                block.highlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f);
                block.pressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f);
                return block;
            }
        }
    }
}
