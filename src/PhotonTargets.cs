/// <summary>
/// Five target sets 0 to 4; the buffered variants are 3 and 4.
/// </summary>
public enum PhotonTargets : int {
    All = 0,
    Others = 1,
    MasterClient = 2,
    AllBuffered = 3,
    OthersBuffered = 4,
}
