/// <summary>
/// Six map areas numbered 0 to 5; the default is StartArea.
/// </summary>
public enum MapArea : int {
    StartArea = 0,
    HowlerForest = 1,
    SpaceDungeon = 2,
    SpikeMountain = 3,
    Badlands = 4,
    Causeway = 5,
}
