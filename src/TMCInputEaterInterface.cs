/// <summary>
/// Receives one TMCInputAction and returns a bool to its caller.
/// </summary>
public interface TMCInputEaterInterface {
    bool OnInputAction(TMCInputAction action);
}
