/// <summary>
/// Four button kinds numbered 0 to 3; the default value is Action.
/// </summary>
public enum ButtonType : int {
    Action = 0,
    Movement = 1,
    Special = 2,
    ID = 3,
}
