/// <summary>
/// Five inventory kinds 0 to 4; AllyID and EnemyID come first.
/// </summary>
public enum PlaymakerInventoryType : int {
    AllyID = 0,
    EnemyID = 1,
    Movement = 2,
    Action = 3,
    Special = 4,
}
