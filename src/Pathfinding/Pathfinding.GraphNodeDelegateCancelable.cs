/*
 * Callback that takes a GraphNode and returns a bool; INavmesh.GetNodes accepts it.
 */
namespace Pathfinding {
    public delegate bool GraphNodeDelegateCancelable(GraphNode node);
}
