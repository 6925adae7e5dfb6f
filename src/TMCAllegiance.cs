/// <summary>
/// Three allegiances 0 to 2; Neutral is 0 and the default.
/// </summary>
public enum TMCAllegiance : int {
    Neutral = 0,
    Enemy = 1,
    Ally = 2,
}
