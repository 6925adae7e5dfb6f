/*
 * Three ray directions 0 to 2; Up is the default, and Both is 2.
 */
namespace Pathfinding {
    public enum RayDirection : int {
        Up = 0,
        Down = 1,
        Both = 2,
    }
}
