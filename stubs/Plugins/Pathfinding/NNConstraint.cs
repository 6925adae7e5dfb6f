// Stand-in for A* Pathfinding Project: NNConstraint, which nodes a nearest-node query may return.
namespace Pathfinding
{
    public class NNConstraint
    {
        // A* Pathfinding's default: walkable nodes only.
        public static NNConstraint Default
        {
            get { return new NNConstraint(); }
        }

        internal bool Suitable(GraphNode node)
        {
            return node.Walkable;
        }
    }
}
