/*
 * One method, GetNodes, which hands nodes to a GraphNodeDelegateCancelable callback.
 */
namespace Pathfinding {
    public interface INavmesh {
        void GetNodes(GraphNodeDelegateCancelable del);
    }
}
