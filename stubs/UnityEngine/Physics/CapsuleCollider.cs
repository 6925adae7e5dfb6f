// Stand-in for the Unity engine: CapsuleCollider (direction 0 = X, 1 = Y, 2 = Z).
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override ColliderShape Shape { get { return ColliderShape.Capsule(transform, center, radius, height, direction); } }
    }
}
