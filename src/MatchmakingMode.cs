/// <summary>
/// Byte-backed; three matchmaking modes 0 to 2, with FillRoom as the default.
/// </summary>
public enum MatchmakingMode : byte {
    FillRoom = 0,
    SerialMatching = 1,
    RandomMatching = 2,
}
