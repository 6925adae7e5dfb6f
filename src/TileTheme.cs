/// <summary>
/// Two tile themes: Brick is 0 and the default, and Cave is 1.
/// </summary>
public enum TileTheme : int {
    Brick = 0,
    Cave = 1,
}
