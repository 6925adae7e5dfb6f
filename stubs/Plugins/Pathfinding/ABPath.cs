// Stand-in for A* Pathfinding Project: ABPath, a path from a start point to an end point.
using UnityEngine;

namespace Pathfinding
{
    public class ABPath : Path
    {
        // Hints for the nearest-node look-ups; a grid graph finds its nodes directly, so they are not needed.
        public GraphNode startHint;
        public GraphNode endHint;

        internal readonly Vector3 m_startPoint;
        internal readonly Vector3 m_endPoint;

        internal ABPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            m_startPoint = start;
            m_endPoint = end;
            this.callback = callback;
        }
    }
}
