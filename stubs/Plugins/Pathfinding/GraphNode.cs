// Stand-in for A* Pathfinding Project: GraphNode, one cell of the scanned grid.
using UnityEngine;

namespace Pathfinding
{
    public class GraphNode
    {
        public Int3 position;

        internal readonly NavGraph m_graph;
        internal readonly int m_x;
        internal readonly int m_z;
        internal readonly Vector3 m_position;
        internal readonly bool m_scannedWalkable;
        internal bool m_cut;
        // Nodes joined by walkable steps share an area; unwalkable nodes are in area 0.
        internal uint m_area;

        internal GraphNode(NavGraph graph, int x, int z, Vector3 worldPosition, bool walkable)
        {
            m_graph = graph;
            m_x = x;
            m_z = z;
            m_position = worldPosition;
            position = (Int3)worldPosition;
            m_scannedWalkable = walkable;
        }

        // Walkable as scanned, and not inside an enabled NavmeshCut.
        public bool Walkable
        {
            get { return m_scannedWalkable && !m_cut; }
        }
    }
}
