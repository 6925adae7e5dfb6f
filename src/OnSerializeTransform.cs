/// <summary>
/// Five choices 0 to 4; PositionAndRotation is 3 and All is 4.
/// </summary>
public enum OnSerializeTransform : int {
    OnlyPosition = 0,
    OnlyRotation = 1,
    OnlyScale = 2,
    PositionAndRotation = 3,
    All = 4,
}
