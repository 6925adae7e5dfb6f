// Stand-in for the Unity engine: Rigidbody, a data holder (no simulation).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
    }
}
