/// <summary>
/// Four speeds 0 to 3, rising from Stand to Run.
/// </summary>
public enum MovementSpeed : int {
    Stand = 0,
    Walk = 1,
    Jog = 2,
    Run = 3,
}
