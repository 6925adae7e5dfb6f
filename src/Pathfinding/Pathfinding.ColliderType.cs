/*
 * Three collider shapes 0 to 2 in Pathfinding; the default is Sphere.
 */
namespace Pathfinding {
    public enum ColliderType : int {
        Sphere = 0,
        Capsule = 1,
        Ray = 2,
    }
}
