/*
 * Callback in Pathfinding that receives one GraphNode and returns no value.
 */
namespace Pathfinding {
    public delegate void GraphNodeDelegate(GraphNode node);
}
