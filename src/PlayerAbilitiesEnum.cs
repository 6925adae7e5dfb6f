/// <summary>
/// Five values numbered 0 to 4 consecutively, so they cannot be combined as bit flags.
/// </summary>
public enum PlayerAbilitiesEnum : int {
    PlayerCanSeeGhosts = 0,
    PlayerCanPlaceTraps = 1,
    PlayerHasWaypointTool = 2,
    PlayerHasMap = 3,
    PlayerHasTrappedSelf = 4,
}
