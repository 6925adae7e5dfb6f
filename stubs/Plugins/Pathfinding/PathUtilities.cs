// Stand-in for A* Pathfinding Project: PathUtilities.IsPathPossible over the grid's connected areas.
namespace Pathfinding
{
    public static class PathUtilities
    {
        public static bool IsPathPossible(GraphNode n1, GraphNode n2)
        {
            n1.m_graph.Refresh();
            return n1.Walkable && n2.Walkable && n1.m_area == n2.m_area;
        }
    }
}
