/*
 * Two shapes: Oval is 0 and the default, and Rectangle is 1.
 */
namespace InControl {
    public enum TouchSpriteShape : int {
        Oval = 0,
        Rectangle = 1,
    }
}
