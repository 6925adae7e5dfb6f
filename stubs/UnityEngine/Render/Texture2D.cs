// Stand-in for the Unity engine: Texture2D backed by a Color array.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        private Color[] m_pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_pixels = new Color[width * height];
        }

        public void SetPixels(Color[] colors)
        {
            colors.CopyTo(m_pixels, 0);
        }

        // Nothing is drawn, so there are no screen pixels to read: the texture keeps its own.
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }
    }
}
