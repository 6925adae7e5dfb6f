// Stand-in for the Unity engine: CharacterController, a Y capsule whose Move sweeps against the blocking colliders, slides, steps up and reports OnControllerColliderHit.
namespace UnityEngine
{
    [System.Flags]
    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Unity's controller has a settable skinWidth and a minMoveDistance. Here the skin is
        /// fixed at 0.01, and no minimum move distance is applied.
        /// </summary>
        private const float kSkin = 0.01f;

        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public CollisionFlags collisionFlags { get; private set; }
        public bool isGrounded { get { return (collisionFlags & CollisionFlags.Below) != 0; } }

        /// <summary>
        /// Here the capsule turns with the transform's rotation, while Unity keeps a
        /// CharacterController's capsule upright whatever the rotation.
        /// </summary>
        internal override ColliderShape Shape { get { return ColliderShape.Capsule(transform, center, radius, height, 1); } }

        public CollisionFlags Move(Vector3 motion)
        {
            // Unity reports Move on an inactive controller as an error. This stub just returns
            // None and leaves collisionFlags unchanged.
            if (!IsLive)
            {
                return CollisionFlags.None;
            }
            CollisionFlags flags = CollisionFlags.None;
            Vector3 remaining = motion;
            float minSlopeNormalY = Mathf.Cos(slopeLimit * Mathf.Deg2Rad);
            for (int i = 0; i < 5 && remaining.sqrMagnitude > 1e-12f; i++)
            {
                float length = remaining.magnitude;
                Vector3 dir = remaining / length;
                RaycastHit hit;
                if (!Sweep(dir, length + kSkin, out hit))
                {
                    transform.position += remaining;
                    break;
                }
                float travel = Mathf.Max(0f, hit.distance - kSkin);
                transform.position += dir * travel;
                remaining -= dir * travel;
                CollisionFlags hitFlag = Classify(hit.point);
                if (hitFlag == CollisionFlags.Sides && TryStep(remaining, hit.point))
                {
                    remaining = Vector3.zero;
                    hitFlag = CollisionFlags.Below;
                }
                flags |= hitFlag;
                ControllerColliderHit report = new ControllerColliderHit();
                report.collider = hit.collider;
                report.point = hit.point;
                report.normal = hit.normal;
                report.moveDirection = dir;
                report.moveLength = travel;
                gameObject.SendMessage("OnControllerColliderHit", report, SendMessageOptions.DontRequireReceiver);
                // Slide along the surface; a slope steeper than slopeLimit acts as a wall.
                Vector3 slideNormal = hit.normal;
                if (slideNormal.y > 0f && slideNormal.y < minSlopeNormalY && hitFlag != CollisionFlags.Below)
                {
                    slideNormal = new Vector3(slideNormal.x, 0f, slideNormal.z).normalized;
                }
                remaining = Vector3.ProjectOnPlane(remaining, slideNormal);
            }
            collisionFlags = flags;
            return flags;
        }

        private CollisionFlags Classify(Vector3 point)
        {
            ColliderShape shape = Shape;
            float eps = shape.radius * 0.01f;
            return point.y < shape.a.y - eps ? CollisionFlags.Below : point.y > shape.b.y + eps ? CollisionFlags.Above : CollisionFlags.Sides;
        }

        // Climbs an obstacle no higher than stepOffset: up, across, then down onto it.
        private bool TryStep(Vector3 remaining, Vector3 obstaclePoint)
        {
            Vector3 across = new Vector3(remaining.x, 0f, remaining.z);
            float feet = Shape.a.y - Shape.radius;
            if (stepOffset <= 0f || across.sqrMagnitude < 1e-10f || obstaclePoint.y - feet > stepOffset)
            {
                return false;
            }
            Vector3 start = transform.position;
            RaycastHit hit;
            float up = Sweep(Vector3.up, stepOffset + kSkin, out hit) ? Mathf.Max(0f, hit.distance - kSkin) : stepOffset;
            transform.position += Vector3.up * up;
            float length = across.magnitude;
            if (Sweep(across / length, length + kSkin, out hit) && hit.distance - kSkin < length * 0.5f)
            {
                transform.position = start;
                return false;
            }
            transform.position += across;
            if (Sweep(Vector3.down, up + kSkin, out hit))
            {
                transform.position += Vector3.down * Mathf.Max(0f, hit.distance - kSkin);
                return true;
            }
            transform.position = start;
            return false;
        }

        // Sweeps the capsule as spheres spaced along its axis; the nearest blocking hit wins.
        private bool Sweep(Vector3 dir, float distance, out RaycastHit nearest)
        {
            ColliderShape self = Shape;
            nearest = new RaycastHit();
            bool found = false;
            float axis = (self.b - self.a).magnitude;
            int steps = Mathf.Max(1, Mathf.CeilToInt(axis / Mathf.Max(self.radius, 0.01f)));
            foreach (Collider other in Object.FindObjectsOfType<Collider>())
            {
                if (other.gameObject == gameObject || other.isTrigger || !other.IsLive || !Physics.CanCollide(this, other))
                {
                    continue;
                }
                ColliderShape shape = other.Shape;
                for (int s = 0; s <= steps; s++)
                {
                    Vector3 origin = Vector3.Lerp(self.a, self.b, s / (float)steps);
                    float d;
                    Vector3 point, normal;
                    // A surface the capsule only touches while moving along or away from it does not block.
                    if (shape.Cast(origin, dir, self.radius, distance, out d, out point, out normal) && Vector3.Dot(normal, dir) < 0f && (!found || d < nearest.distance))
                    {
                        found = true;
                        nearest.distance = d;
                        nearest.point = point;
                        nearest.normal = normal;
                        nearest.collider = other;
                    }
                }
            }
            return found;
        }
    }
}
