/*
 * Three members, each taking a GraphUpdateObject; CanUpdateAsync returns a GraphUpdateThreading
 * value.
 */
namespace Pathfinding {
    public interface IUpdatableGraph {
        void UpdateArea(GraphUpdateObject o);
        void UpdateAreaInit(GraphUpdateObject o);
        GraphUpdateThreading CanUpdateAsync(GraphUpdateObject o);
    }
}
