// Stand-in for the Unity engine: TerrainCollider, tested as a box of the transform's space (a flat slab by default).
namespace UnityEngine
{
    public class TerrainCollider : Collider
    {
        internal Vector3 m_center = new Vector3(0f, -0.5f, 0f);
        internal Vector3 m_size = new Vector3(1000f, 1f, 1000f);

        internal override ColliderShape Shape { get { return ColliderShape.Box(transform, m_center, m_size); } }
    }
}
