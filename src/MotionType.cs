/// <summary>
/// Serializable enum of two motion kinds; WalkCycle is 0 and the default.
/// </summary>
[System.Serializable]
public enum MotionType : int {
    WalkCycle = 0,
    Grounded = 1,
}
