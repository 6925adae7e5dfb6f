// Stand-in for A* Pathfinding Project: Progress (only named by src/Pathfinding and src/ delegates; no member is used).
namespace Pathfinding
{
    public struct Progress
    {
    }
}
