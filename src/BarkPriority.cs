/// <summary>
/// Four levels valued 0 to 3, with Casual lowest and Death highest.
/// </summary>
public enum BarkPriority : int {
    Casual = 0,
    Purposeful = 1,
    Pain = 2,
    Death = 3,
}
