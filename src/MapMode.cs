/// <summary>
/// Two map modes: Selecting is 0 and the default, and Dragging is 1.
/// </summary>
public enum MapMode : int {
    Selecting = 0,
    Dragging = 1,
}
