/// <summary>
/// Five logging levels 0 to 4; the default is None, and OnlyErrors is 4.
/// </summary>
public enum PathLog : int {
    None = 0,
    Normal = 1,
    Heavy = 2,
    InGame = 3,
    OnlyErrors = 4,
}
