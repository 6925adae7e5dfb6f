/*
 * Four optimization modes 0 to 3; None is 0 and the default.
 */
namespace Pathfinding {
    public enum HeuristicOptimizationMode : int {
        None = 0,
        Random = 1,
        RandomSpreadOut = 2,
        Custom = 3,
    }
}
