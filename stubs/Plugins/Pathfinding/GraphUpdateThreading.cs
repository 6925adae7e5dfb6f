// Stand-in for A* Pathfinding Project: GraphUpdateThreading (only named by src/Pathfinding/IUpdatableGraph).
namespace Pathfinding
{
    public enum GraphUpdateThreading
    {
        UnityThread = 0,
    }
}
