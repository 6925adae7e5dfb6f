/*
 * BuildFunnelCorridor takes a node path, a start and end index, and left and right point lists;
 * AddPortal takes two nodes and the same two lists.
 */
namespace Pathfinding {
    public interface IFunnelGraph {
        void BuildFunnelCorridor(System.Collections.Generic.List<GraphNode> path, int sIndex, int eIndex, System.Collections.Generic.List<UnityEngine.Vector3> left, System.Collections.Generic.List<UnityEngine.Vector3> right);
        void AddPortal(GraphNode n1, GraphNode n2, System.Collections.Generic.List<UnityEngine.Vector3> left, System.Collections.Generic.List<UnityEngine.Vector3> right);
    }
}
