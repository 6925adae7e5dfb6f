/// <summary>
/// Single value, RestoredFromSaveFile, at 0, which is also the default.
/// </summary>
public enum PlaymakerGameEventType : int {
    RestoredFromSaveFile = 0,
}
