/// <summary>
/// Three stack states 0 to 2; OffTheStack is 0 and the default.
/// </summary>
public enum TMCScreenState : int {
    OffTheStack = 0,
    OnTheStackPaused = 1,
    OnTheStackActive = 2,
}
