/// <summary>
/// Twelve stimulus kinds numbered 0 to 11; None is 0 and the default.
/// </summary>
public enum ExcitementStimType : int {
    None = 0,
    Combat = 1,
    Health = 2,
    Exploration = 3,
    Treasure = 4,
    Jeopardy = 5,
    Story = 6,
    Music = 7,
    Exotic = 8,
    AllyMeet = 9,
    AllyKill = 10,
    AllyDeath = 11,
}
