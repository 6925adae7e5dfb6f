/// <summary>
/// Five post-load events numbered 0 to 4; the default is FirstUpdate.
/// </summary>
public enum TMCPostLoadEvent : int {
    FirstUpdate = 0,
    PROgressFileLoaded = 1,
    PROgressFileMissing = 2,
    SceneRestoredFromSaveFile = 3,
    EverythingFullyLoaded = 4,
}
