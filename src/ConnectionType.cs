/// <summary>
/// Two values: Connection is 0 and the default, and ModifyNode is 1.
/// </summary>
public enum ConnectionType : int {
    Connection = 0,
    ModifyNode = 1,
}
