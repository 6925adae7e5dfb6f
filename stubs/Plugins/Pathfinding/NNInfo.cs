// Stand-in for A* Pathfinding Project: NNInfo, the answer of a nearest-node query.
namespace Pathfinding
{
    public struct NNInfo
    {
        public GraphNode node;

        internal NNInfo(GraphNode node)
        {
            this.node = node;
        }
    }
}
