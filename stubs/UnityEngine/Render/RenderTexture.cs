// Stand-in for the Unity engine: RenderTexture (size and format kept, no GPU surface).
using System.Collections.Generic;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> s_pool = new List<RenderTexture>();

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
            m_depth = depth;
            this.format = format;
        }

        private readonly int m_depth;

        public RenderTextureFormat format { get; set; }

        /// <summary>
        /// Hands back a texture put in by ReleaseTemporary only when width, height, depth and
        /// format all match; otherwise makes a new one.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            RenderTexture found = s_pool.Find(t => t.width == width && t.height == height && t.m_depth == depthBuffer && t.format == format);
            if (found == null)
            {
                return new RenderTexture(width, height, depthBuffer, format);
            }
            s_pool.Remove(found);
            return found;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null && !s_pool.Contains(temp))
            {
                s_pool.Add(temp);
            }
        }

        public void Release()
        {
        }

        public void SetGlobalShaderProperty(string propertyName)
        {
            Shader.SetGlobalTexture(propertyName, this);
        }
    }
}
