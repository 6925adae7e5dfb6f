/// <summary>
/// Three log levels 0 to 2, rising from ErrorsOnly to Full.
/// </summary>
public enum PhotonLogLevel : int {
    ErrorsOnly = 0,
    Informational = 1,
    Full = 2,
}
