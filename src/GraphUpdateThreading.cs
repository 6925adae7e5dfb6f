/// <summary>
/// Three values 0 to 2; IUpdatableGraph.CanUpdateAsync returns one of them.
/// </summary>
public enum GraphUpdateThreading : int {
    UnityThread = 0,
    SeparateThread = 1,
    SeparateAndUnityInit = 2,
}
