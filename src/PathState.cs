/// <summary>
/// Five path stages numbered 0 to 4, from Created to Returned.
/// </summary>
public enum PathState : int {
    Created = 0,
    PathQueue = 1,
    Processing = 2,
    ReturnQueue = 3,
    Returned = 4,
}
