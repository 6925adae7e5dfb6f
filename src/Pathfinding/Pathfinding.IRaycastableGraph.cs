/*
 * Four Linecast overloads from start to end, each adding one parameter in turn: a GraphNode hint,
 * an out GraphHitInfo, and a trace list of nodes; every overload returns a bool.
 */
namespace Pathfinding {
    public interface IRaycastableGraph {
        bool Linecast(UnityEngine.Vector3 start, UnityEngine.Vector3 end);
        bool Linecast(UnityEngine.Vector3 start, UnityEngine.Vector3 end, GraphNode hint);
        bool Linecast(UnityEngine.Vector3 start, UnityEngine.Vector3 end, GraphNode hint, out GraphHitInfo hit);
        bool Linecast(UnityEngine.Vector3 start, UnityEngine.Vector3 end, GraphNode hint, out GraphHitInfo hit, System.Collections.Generic.List<GraphNode> trace);
    }
}
