/// <summary>
/// Four patrol styles numbered 0 to 3; the default is Loop.
/// </summary>
public enum PatrolType : int {
    Loop = 0,
    PingPong = 1,
    OneWay = 2,
    Random = 3,
}
