// Stand-in for the Unity engine: BoxCollider, an oriented box in the transform's space.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override ColliderShape Shape { get { return ColliderShape.Box(transform, center, size); } }
    }
}
