// Stand-in for the Unity engine: MeshCollider, tested as the box of its mesh's bounds (a unit box without a mesh).
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        private Mesh m_sharedMesh;

        // Like Unity, a MeshCollider takes the MeshFilter's mesh unless one is set.
        public Mesh sharedMesh
        {
            get
            {
                if (m_sharedMesh == null)
                {
                    MeshFilter filter = GetComponent<MeshFilter>();
                    m_sharedMesh = filter != null ? filter.sharedMesh : null;
                }
                return m_sharedMesh;
            }
            set { m_sharedMesh = value; }
        }

        internal override ColliderShape Shape
        {
            get
            {
                Mesh mesh = sharedMesh;
                return mesh != null ? ColliderShape.Box(transform, mesh.bounds.center, mesh.bounds.size) : ColliderShape.Box(transform, Vector3.zero, Vector3.one);
            }
        }
    }
}
