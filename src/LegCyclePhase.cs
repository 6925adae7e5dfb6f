/// <summary>
/// Four leg cycle phases 0 to 3, starting from Stance at zero.
/// </summary>
public enum LegCyclePhase : int {
    Stance = 0,
    Lift = 1,
    Flight = 2,
    Land = 3,
}
