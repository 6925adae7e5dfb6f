/// <summary>
/// Seven graph debug display modes numbered 0 to 6; the default is Areas.
/// </summary>
public enum GraphDebugMode : int {
    Areas = 0,
    G = 1,
    H = 2,
    F = 3,
    Penalty = 4,
    Connections = 5,
    Tags = 6,
}
