// Stand-in for A* Pathfinding Project: StartEndModifier, how a path's first and last waypoints meet the requested points.
using UnityEngine;

namespace Pathfinding
{
    public class StartEndModifier
    {
        public enum Exactness
        {
            SnapToNode,
            ClosestOnNode,
        }

        public Exactness exactStartPoint = Exactness.ClosestOnNode;
        public Exactness exactEndPoint = Exactness.ClosestOnNode;

        internal Vector3 Apply(Exactness exactness, GraphNode node, Vector3 requested)
        {
            return exactness == Exactness.SnapToNode ? node.m_position : node.m_graph.ClosestOnNode(node, requested);
        }
    }
}
