/// <summary>
/// Two input modes: Player is 0 and the default, and SkyBastard is 1.
/// </summary>
public enum PlayerInputMode : int {
    Player = 0,
    SkyBastard = 1,
}
