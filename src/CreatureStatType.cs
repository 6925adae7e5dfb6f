/// <summary>
/// Three stat kinds numbered 0 to 2; the default is MaxLife.
/// </summary>
public enum CreatureStatType : int {
    MaxLife = 0,
    Attack = 1,
    Speed = 2,
}
