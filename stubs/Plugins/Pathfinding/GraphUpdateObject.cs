// Stand-in for A* Pathfinding Project: GraphUpdateObject (only named by src/Pathfinding/IUpdatableGraph; no member is used).
namespace Pathfinding
{
    public class GraphUpdateObject
    {
    }
}
