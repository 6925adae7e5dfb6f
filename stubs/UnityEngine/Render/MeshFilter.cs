// Stand-in for the Unity engine: MeshFilter; mesh hands out an own copy of the shared mesh on first use, as Unity does.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        private Mesh m_mesh;
        // Not kept by Instantiate, so a copy makes its own mesh too.
        [System.NonSerialized]
        private bool m_ownsMesh;

        public Mesh sharedMesh
        {
            get { return m_mesh; }
            set { m_mesh = value; m_ownsMesh = false; }
        }

        public Mesh mesh
        {
            get
            {
                if (m_mesh != null && !m_ownsMesh)
                {
                    m_mesh = m_mesh.Clone(" Instance");
                    m_ownsMesh = true;
                }
                return m_mesh;
            }
            set { m_mesh = value; m_ownsMesh = true; }
        }
    }
}
