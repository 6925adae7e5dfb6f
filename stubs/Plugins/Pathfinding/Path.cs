// Stand-in for A* Pathfinding Project: Path, a finished search and its waypoints.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public abstract class Path
    {
        // Empty (never null) when the search failed.
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error;
        public string errorLog = "";

        internal OnPathDelegate callback;
        private readonly List<object> m_claimedBy = new List<object>();

        internal void Fail(string message)
        {
            error = true;
            errorLog = message;
        }

        // The length along the waypoints; a failed path has no length, so +infinity.
        public float GetTotalLength()
        {
            if (error)
            {
                return float.PositiveInfinity;
            }
            float total = 0f;
            for (int i = 1; i < vectorPath.Count; ++i)
            {
                total += Vector3.Distance(vectorPath[i - 1], vectorPath[i]);
            }
            return total;
        }

        // Paths are never pooled and reused here, so claims are only kept.
        public void Claim(object o)
        {
            if (!m_claimedBy.Contains(o))
            {
                m_claimedBy.Add(o);
            }
        }

        public void Release(object o)
        {
            m_claimedBy.Remove(o);
        }
    }
}
