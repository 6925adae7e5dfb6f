// Stand-in for the Unity engine: Texture (size and sampling settings kept).
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }

        public int height { get; set; }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public TextureWrapMode wrapMode { get; set; }
    }
}
