/*
 * Two unit kinds: Percent is 0 and the default, and Pixels is 1.
 */
namespace InControl {
    public enum TouchUnitType : int {
        Percent = 0,
        Pixels = 1,
    }
}
