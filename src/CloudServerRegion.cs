/// <summary>
/// Four regions numbered 0 to 3; a zero-initialised value means EU.
/// </summary>
public enum CloudServerRegion : int {
    EU = 0,
    US = 1,
    Asia = 2,
    Japan = 3,
}
