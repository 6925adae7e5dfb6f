// Stand-in for the Unity engine: Bounds, an axis-aligned box.
using System;

namespace UnityEngine
{
    public struct Bounds
    {
        private Vector3 m_center;
        private Vector3 m_extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_center = center;
            m_extents = size * 0.5f;
        }

        public Vector3 center { get { return m_center; } set { m_center = value; } }
        public Vector3 extents { get { return m_extents; } set { m_extents = value; } }
        /// <summary>
        /// Read-only here; Unity's Bounds.size also has a setter, which sets the extents to half
        /// the value.
        /// </summary>
        public Vector3 size { get { return m_extents * 2f; } }
        public Vector3 min { get { return m_center - m_extents; } }
        public Vector3 max { get { return m_center + m_extents; } }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            m_extents = (max - min) * 0.5f;
            m_center = min + m_extents;
        }

        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            SetMinMax(new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z)),
                new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z)));
        }

        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.min);
            Encapsulate(bounds.max);
        }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public bool Intersects(Bounds bounds)
        {
            Vector3 lo = min, hi = max, olo = bounds.min, ohi = bounds.max;
            return lo.x <= ohi.x && hi.x >= olo.x && lo.y <= ohi.y && hi.y >= olo.y && lo.z <= ohi.z && hi.z >= olo.z;
        }

        /// <summary>
        /// Internal here; Unity's Bounds.ClosestPoint is public and clamps the point to the box in
        /// the same way.
        /// </summary>
        internal Vector3 ClosestPoint(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return new Vector3(Mathf.Clamp(point.x, lo.x, hi.x), Mathf.Clamp(point.y, lo.y, hi.y), Mathf.Clamp(point.z, lo.z, hi.z));
        }

        public override string ToString()
        {
            return "Center: " + m_center + ", Extents: " + m_extents;
        }
    }
}
