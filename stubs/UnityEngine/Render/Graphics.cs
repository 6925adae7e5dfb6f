// Stand-in for the Unity engine: Graphics; nothing is drawn, so the calls do nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
        {
        }

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex)
        {
        }

        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera, int submeshIndex)
        {
        }
    }
}
