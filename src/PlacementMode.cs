/// <summary>
/// Ten placement modes numbered 0 to 9; None is 0 and the default.
/// </summary>
public enum PlacementMode : int {
    None = 0,
    Tiles = 1,
    Creatures = 2,
    Patrol = 3,
    Treasure = 4,
    Health = 5,
    Music = 6,
    Story = 7,
    LifeTally = 8,
    Desktop = 9,
}
