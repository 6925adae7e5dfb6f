// Stand-in for the Unity engine: ControllerColliderHit, passed to OnControllerColliderHit by CharacterController.Move.
namespace UnityEngine
{
    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 moveDirection { get; internal set; }
        public float moveLength { get; internal set; }
    }
}
