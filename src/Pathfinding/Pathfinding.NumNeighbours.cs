/*
 * Two values: Four is 0 and the default, and Eight is 1.
 */
namespace Pathfinding {
    public enum NumNeighbours : int {
        Four = 0,
        Eight = 1,
    }
}
