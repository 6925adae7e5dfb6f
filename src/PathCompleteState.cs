/// <summary>
/// Four path results 0 to 3; the default is NotCalculated, and Partial is last.
/// </summary>
public enum PathCompleteState : int {
    NotCalculated = 0,
    Error = 1,
    Complete = 2,
    Partial = 3,
}
