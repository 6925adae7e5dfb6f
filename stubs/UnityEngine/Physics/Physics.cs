// Stand-in for the Unity engine: Physics queries over the live colliders (layer masks, ignored layer pairs and collider pairs) and the trigger messages.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        internal const int DefaultRaycastLayers = ~(1 << 2);

        private static readonly int[] s_ignoredLayers = new int[32];
        private static readonly HashSet<long> s_ignoredPairs = new HashSet<long>();
        private static HashSet<long> s_triggerPairs = new HashSet<long>();
        private static readonly Dictionary<long, Collider[]> s_pairColliders = new Dictionary<long, Collider[]>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // Called by EngineHost.Reset: forgets ignored pairs and layers, trigger pairs and a changed gravity.
        internal static void Reset()
        {
            System.Array.Clear(s_ignoredLayers, 0, s_ignoredLayers.Length);
            s_ignoredPairs.Clear();
            s_triggerPairs.Clear();
            s_pairColliders.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        /// <summary>
        /// Unity rejects layers outside 0 to 31 with an error. Here there is no check, and such a
        /// layer throws IndexOutOfRangeException from the array.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            SetBit(ref s_ignoredLayers[layer1], layer2, ignore);
            SetBit(ref s_ignoredLayers[layer2], layer1, ignore);
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null)
            {
                return;
            }
            if (ignore)
            {
                s_ignoredPairs.Add(PairKey(collider1, collider2));
            }
            else
            {
                s_ignoredPairs.Remove(PairKey(collider1, collider2));
            }
        }

        private static void SetBit(ref int mask, int bit, bool on)
        {
            mask = on ? mask | (1 << bit) : mask & ~(1 << bit);
        }

        private static long PairKey(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        internal static bool CanCollide(Collider a, Collider b)
        {
            return (s_ignoredLayers[a.gameObject.layer] & (1 << b.gameObject.layer)) == 0 && !s_ignoredPairs.Contains(PairKey(a, b));
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hitInfo;
            return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCast(ray.origin, 0f, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return SphereCastAll(origin, 0f, direction, maxDistance, layerMask);
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hitInfo;
            return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (RaycastHit hit in Cast(origin, radius, direction, maxDistance, layerMask))
            {
                if (!found || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            // Unity leaves the order unspecified; here the nearest comes first.
            List<RaycastHit> hits = Cast(origin, radius, direction, maxDistance, layerMask);
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Every live collider in layerMask that the sphere (radius 0: the ray) meets, triggers included (Unity 5's default).
        private static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                return hits;
            }
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                float distance;
                Vector3 point, normal;
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.IsLive && c.Shape.Cast(origin, dir, radius, maxDistance, out distance, out point, out normal))
                {
                    RaycastHit hit = new RaycastHit();
                    hit.point = point;
                    hit.normal = normal;
                    hit.distance = distance;
                    hit.collider = c;
                    hits.Add(hit);
                }
            }
            return hits;
        }

        // Called by the frame loop: Enter/Stay/Exit for each overlapping pair with a trigger on one side and a
        // CharacterController or Rigidbody on one side, as Unity. A pair whose collider is disabled or destroyed
        // just ends, without OnTriggerExit, as in Unity.
        internal static void UpdateTriggers()
        {
            List<Collider> live = new List<Collider>();
            List<ColliderShape> shapes = new List<ColliderShape>();
            List<Bounds> boxes = new List<Bounds>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.IsLive)
                {
                    live.Add(c);
                    shapes.Add(c.Shape);
                    boxes.Add(shapes[shapes.Count - 1].bounds);
                }
            }
            HashSet<long> current = new HashSet<long>();
            List<Collider[]> pairs = new List<Collider[]>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = 0; live[i].isTrigger && j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if ((b.isTrigger && j <= i) || a.gameObject == b.gameObject || !boxes[i].Intersects(boxes[j])
                        || !(IsMover(a) || IsMover(b)) || !CanCollide(a, b) || !shapes[i].Overlaps(shapes[j]))
                    {
                        continue;
                    }
                    long key = PairKey(a, b);
                    current.Add(key);
                    s_pairColliders[key] = new Collider[] { a, b };
                    pairs.Add(s_pairColliders[key]);
                }
            }
            foreach (long key in s_triggerPairs)
            {
                Collider[] pair = s_pairColliders[key];
                if (!current.Contains(key) && pair[0].IsLive && pair[1].IsLive)
                {
                    Send(pair, "OnTriggerExit");
                }
            }
            foreach (Collider[] pair in pairs)
            {
                Send(pair, s_triggerPairs.Contains(PairKey(pair[0], pair[1])) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            foreach (long key in s_triggerPairs)
            {
                if (!current.Contains(key))
                {
                    s_pairColliders.Remove(key);
                }
            }
            s_triggerPairs = current;
        }

        private static bool IsMover(Collider c)
        {
            for (Transform t = c.transform; !(c is CharacterController) && t != null; t = t.parent)
            {
                if (t.GetComponent<Rigidbody>() != null)
                {
                    return true;
                }
            }
            return c is CharacterController;
        }

        private static void Send(Collider[] pair, string message)
        {
            if (pair[0].IsLive && pair[1].IsLive)
            {
                pair[0].gameObject.SendMessage(message, pair[1], SendMessageOptions.DontRequireReceiver);
            }
            if (pair[0].IsLive && pair[1].IsLive)
            {
                pair[1].gameObject.SendMessage(message, pair[0], SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
