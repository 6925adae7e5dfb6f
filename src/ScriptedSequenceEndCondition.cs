/// <summary>
/// Three end conditions 0 to 2; the default is FullInput, and NoInput is 2.
/// </summary>
public enum ScriptedSequenceEndCondition : int {
    FullInput = 0,
    CursorLock = 1,
    NoInput = 2,
}
