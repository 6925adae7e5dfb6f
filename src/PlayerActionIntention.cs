/// <summary>
/// Eight intentions numbered 0 to 7; None is 0 and the default.
/// </summary>
public enum PlayerActionIntention : int {
    None = 0,
    Charge = 1,
    PlaceTrap = 2,
    PlaceAllyWaypoint = 3,
    RemoveAllyWaypoint = 4,
    FrobOrPickup = 5,
    Throw = 6,
    Mindspace = 7,
}
