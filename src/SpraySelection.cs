/// <summary>
/// Three spray choices 0 to 2; None is 0 and the default.
/// </summary>
public enum SpraySelection : int {
    None = 0,
    Trap = 1,
    AllyWaypoint = 2,
}
