/// <summary>
/// Three cursor states numbered 0 to 2; the default is Selecting.
/// </summary>
public enum CursorState : int {
    Selecting = 0,
    Editing = 1,
    Dragging = 2,
}
