// Stand-in for the Unity engine: SkinnedMeshRenderer; no skinning, so the baked mesh is the shared mesh.
namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }

        internal override Mesh BoundsMesh
        {
            get { return sharedMesh; }
        }

        public void BakeMesh(Mesh mesh)
        {
            mesh.Clear();
            if (sharedMesh != null)
            {
                mesh.vertices = sharedMesh.vertices;
                mesh.normals = sharedMesh.normals;
                mesh.uv = sharedMesh.uv;
                mesh.uv2 = sharedMesh.uv2;
                mesh.colors = sharedMesh.colors;
                mesh.triangles = sharedMesh.triangles;
            }
        }
    }
}
