/// <summary>
/// Four sync modes 0 to 3; Off is 0 and the default.
/// </summary>
public enum ViewSynchronization : int {
    Off = 0,
    ReliableDeltaCompressed = 1,
    Unreliable = 2,
    UnreliableOnChange = 3,
}
