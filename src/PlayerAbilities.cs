/// <summary>
/// Seven abilities numbered 0 to 6; the default value is WaypointTool.
/// </summary>
public enum PlayerAbilities : int {
    WaypointTool = 0,
    Spray = 1,
    Inspect = 2,
    Inventory = 3,
    Map = 4,
    GhostVision = 5,
    ChangeLogsVisible = 6,
}
