// Stand-in for the Unity engine: the world-space shape of a collider (an oriented box or a capsule/sphere) with ray, sphere-sweep and overlap tests.
using System;

namespace UnityEngine
{
    internal struct ColliderShape
    {
        public bool isBox;
        public Vector3 center;      // box centre
        public Quaternion rotation; // box rotation
        public Vector3 half;        // box half extents (world scale)
        public Vector3 a;           // capsule segment ends (equal for a sphere)
        public Vector3 b;
        public float radius;        // capsule radius

        public static ColliderShape Box(Transform t, Vector3 localCenter, Vector3 localSize)
        {
            Vector3 s = t.lossyScale;
            ColliderShape shape = new ColliderShape();
            shape.isBox = true;
            shape.center = t.TransformPoint(localCenter);
            shape.rotation = t.rotation;
            shape.half = new Vector3(Math.Abs(localSize.x * s.x), Math.Abs(localSize.y * s.y), Math.Abs(localSize.z * s.z)) * 0.5f;
            return shape;
        }

        // direction: 0 = X, 1 = Y, 2 = Z axis of the transform; radius scales with the largest other axis.
        public static ColliderShape Capsule(Transform t, Vector3 localCenter, float radius, float height, int direction)
        {
            Vector3 s = t.lossyScale;
            float sx = Math.Abs(s.x), sy = Math.Abs(s.y), sz = Math.Abs(s.z);
            float axisScale = direction == 0 ? sx : direction == 2 ? sz : sy;
            float r = Math.Abs(radius) * (direction == 0 ? Math.Max(sy, sz) : direction == 2 ? Math.Max(sx, sy) : Math.Max(sx, sz));
            float halfSegment = Math.Max(0f, Math.Abs(height) * axisScale * 0.5f - r);
            Vector3 axis = t.rotation * (direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up);
            Vector3 c = t.TransformPoint(localCenter);
            ColliderShape shape = new ColliderShape();
            shape.a = c - axis * halfSegment;
            shape.b = c + axis * halfSegment;
            shape.radius = r;
            shape.rotation = Quaternion.identity;
            return shape;
        }

        public Bounds bounds
        {
            get
            {
                if (!isBox)
                {
                    Bounds cap = new Bounds(a, Vector3.zero);
                    cap.Encapsulate(b);
                    cap.extents += new Vector3(radius, radius, radius);
                    return cap;
                }
                Vector3 ex = rotation * new Vector3(half.x, 0f, 0f);
                Vector3 ey = rotation * new Vector3(0f, half.y, 0f);
                Vector3 ez = rotation * new Vector3(0f, 0f, half.z);
                Vector3 e = new Vector3(Math.Abs(ex.x) + Math.Abs(ey.x) + Math.Abs(ez.x), Math.Abs(ex.y) + Math.Abs(ey.y) + Math.Abs(ez.y), Math.Abs(ex.z) + Math.Abs(ey.z) + Math.Abs(ez.z));
                return new Bounds(center, e * 2f);
            }
        }

        // Closest point of the shape's core (the box itself, or the capsule's segment) to p.
        public Vector3 ClosestOnCore(Vector3 p)
        {
            if (isBox)
            {
                Vector3 l = Quaternion.Inverse(rotation) * (p - center);
                l = new Vector3(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y), Mathf.Clamp(l.z, -half.z, half.z));
                return center + rotation * l;
            }
            return ClosestOnSegment(a, b, p);
        }

        public float CoreRadius { get { return isBox ? 0f : radius; } }

        public static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len = Vector3.Dot(ab, ab);
            return len < 1e-12f ? a : a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
        }

        // Boxes by their world bounds; anything with a capsule by alternating closest points (exact for convex cores).
        public bool Overlaps(ColliderShape other)
        {
            // Two boxes count as overlapping when their world axis-aligned bounds meet. Rotated
            // boxes can therefore overlap here, for example in trigger tests, where Unity's
            // oriented-box test finds a gap.
            if (isBox && other.isBox)
            {
                return bounds.Intersects(other.bounds);
            }
            ColliderShape cap = isBox ? other : this;
            ColliderShape rest = isBox ? this : other;
            Vector3 q = rest.ClosestOnCore((cap.a + cap.b) * 0.5f);
            Vector3 p = cap.a;
            for (int i = 0; i < 12; i++)
            {
                p = cap.ClosestOnCore(q);
                q = rest.ClosestOnCore(p);
            }
            return (p - q).magnitude <= cap.radius + rest.CoreRadius;
        }

        // Sweeps a sphere of radius r (0 for a ray) from origin along the unit dir. Shapes the sphere
        // already overlaps at the start are not hit, as in Unity.
        public bool Cast(Vector3 origin, Vector3 dir, float r, float maxDistance, out float distance, out Vector3 point, out Vector3 normal)
        {
            distance = 0f;
            point = normal = Vector3.zero;
            if ((origin - ClosestOnCore(origin)).magnitude < r + CoreRadius - 1e-5f || (isBox && r == 0f && ClosestOnCore(origin) == origin))
            {
                return false;
            }
            float t;
            if (isBox)
            {
                Quaternion inv = Quaternion.Inverse(rotation);
                Vector3 o = inv * (origin - center);
                Vector3 d = inv * dir;
                float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
                Vector3 faceNormal = Vector3.zero;
                for (int i = 0; i < 3; i++)
                {
                    float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
                    float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                    float hi = (i == 0 ? half.x : i == 1 ? half.y : half.z) + r;
                    if (Math.Abs(di) < 1e-12f)
                    {
                        if (oi < -hi || oi > hi) return false;
                        continue;
                    }
                    float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                    if (Math.Min(t1, t2) > tEnter)
                    {
                        tEnter = Math.Min(t1, t2);
                        faceNormal = i == 0 ? new Vector3(-Math.Sign(di), 0f, 0f) : i == 1 ? new Vector3(0f, -Math.Sign(di), 0f) : new Vector3(0f, 0f, -Math.Sign(di));
                    }
                    tExit = Math.Min(tExit, Math.Max(t1, t2));
                }
                if (tEnter > tExit || tExit < 0f || tEnter > maxDistance || (tEnter < 0f && r == 0f))
                {
                    return false;
                }
                // The inflated box has sharp corners where the real swept shape is rounded: find the true contact.
                t = Math.Max(0f, tEnter);
                if (r > 0f && Gap(origin + dir * t, r) > 1e-4f)
                {
                    float lo = t, hi = Math.Min(tExit, maxDistance);
                    for (int i = 0; i < 40; i++)
                    {
                        float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                        if (Gap(origin + dir * m1, r) < Gap(origin + dir * m2, r)) hi = m2; else lo = m1;
                    }
                    if (Gap(origin + dir * lo, r) > 1e-4f)
                    {
                        return false;
                    }
                    float outside = t;
                    for (int i = 0; i < 40; i++)
                    {
                        float mid = (outside + lo) * 0.5f;
                        if (Gap(origin + dir * mid, r) > 0f) outside = mid; else lo = mid;
                    }
                    t = lo;
                }
                Vector3 c = origin + dir * t;
                point = ClosestOnCore(c);
                normal = r > 0f && (c - point).sqrMagnitude > 1e-10f ? (c - point).normalized : rotation * faceNormal;
                distance = t;
                return true;
            }
            float R = radius + r;
            t = float.PositiveInfinity;
            RaySphere(origin, dir, a, R, ref t);
            RaySphere(origin, dir, b, R, ref t);
            Vector3 ab = b - a;
            float abab = Vector3.Dot(ab, ab);
            if (abab > 1e-12f)
            {
                Vector3 ao = origin - a;
                Vector3 dPerp = dir - ab * (Vector3.Dot(dir, ab) / abab);
                Vector3 oPerp = ao - ab * (Vector3.Dot(ao, ab) / abab);
                float qa = Vector3.Dot(dPerp, dPerp), qb = 2f * Vector3.Dot(dPerp, oPerp), qc = Vector3.Dot(oPerp, oPerp) - R * R;
                float disc = qb * qb - 4f * qa * qc;
                if (qa > 1e-12f && disc >= 0f)
                {
                    float tc = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
                    float s = Vector3.Dot(ao + dir * tc, ab) / abab;
                    if (tc >= 0f && s >= 0f && s <= 1f && tc < t) t = tc;
                }
            }
            if (t > maxDistance)
            {
                return false;
            }
            Vector3 at = origin + dir * t;
            Vector3 axisPoint = ClosestOnSegment(a, b, at);
            normal = (at - axisPoint).normalized;
            point = axisPoint + normal * radius;
            distance = t;
            return true;
        }

        private float Gap(Vector3 p, float r)
        {
            return (p - ClosestOnCore(p)).magnitude - r;
        }

        private static void RaySphere(Vector3 origin, Vector3 dir, Vector3 c, float R, ref float best)
        {
            Vector3 m = origin - c;
            float bq = Vector3.Dot(m, dir);
            float disc = bq * bq - (Vector3.Dot(m, m) - R * R);
            if (disc < 0f) return;
            float t = -bq - (float)Math.Sqrt(disc);
            if (t >= 0f && t < best) best = t;
        }
    }
}
