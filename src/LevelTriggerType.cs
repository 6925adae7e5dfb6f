/// <summary>
/// Two trigger kinds: Exploration is 0 and the default, and Completion is 1.
/// </summary>
public enum LevelTriggerType : int {
    Exploration = 0,
    Completion = 1,
}
