/// <summary>
/// Seven categories numbered 0 to 6; Hidden is 0 and the default.
/// </summary>
public enum TutorialCategory : int {
    Hidden = 0,
    Controls = 1,
    Trapping = 2,
    Creatures = 3,
    Ghosts = 4,
    Inventory = 5,
    Abilities = 6,
}
