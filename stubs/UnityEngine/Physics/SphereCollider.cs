// Stand-in for the Unity engine: SphereCollider.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override ColliderShape Shape { get { return ColliderShape.Capsule(transform, center, radius, 0f, 1); } }
    }
}
