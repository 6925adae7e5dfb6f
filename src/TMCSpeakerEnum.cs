/// <summary>
/// Six speakers numbered 0 to 5; Custom is 0 and the default.
/// </summary>
public enum TMCSpeakerEnum : int {
    Custom = 0,
    OldPro = 1,
    Ish = 2,
    Maze = 3,
    Coda = 4,
    Saxon = 5,
}
