/// <summary>
/// One method, DoDebugInfo, which returns a string.
/// </summary>
public interface IDebuggable {
    string DoDebugInfo();
}
