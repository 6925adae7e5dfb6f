/// <summary>
/// Four directions: Up 0, Down 1, Left 2, Right 3.
/// </summary>
public enum TMCUINavigationDirection : int {
    Up = 0,
    Down = 1,
    Left = 2,
    Right = 3,
}
