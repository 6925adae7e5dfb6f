// Stand-in for the Unity engine: Collider, the base of the shapes that Physics queries test.
namespace UnityEngine
{
    public abstract class Collider : Component
    {
        private bool m_enabled = true;
        private PhysicMaterial m_sharedMaterial;
        private PhysicMaterial m_materialInstance;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public bool isTrigger { get; set; }
        public Bounds bounds { get { return Shape.bounds; } }

        // Like Unity, reading material makes (once) an own copy of the shared one, named "... (Instance)".
        public PhysicMaterial material
        {
            get
            {
                if (m_materialInstance == null && m_sharedMaterial != null)
                {
                    m_materialInstance = new PhysicMaterial(m_sharedMaterial.name + " (Instance)");
                }
                return m_materialInstance;
            }
            set
            {
                m_sharedMaterial = value;
                m_materialInstance = null;
            }
        }

        internal abstract ColliderShape Shape { get; }

        // Takes part in physics: enabled, on an active GameObject, not destroyed.
        internal bool IsLive { get { return m_enabled && this && gameObject.activeInHierarchy; } }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }
    }
}
