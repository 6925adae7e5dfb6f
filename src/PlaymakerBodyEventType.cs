/// <summary>
/// Ten body event kinds numbered 0 to 9; the default is Frob.
/// </summary>
public enum PlaymakerBodyEventType : int {
    Frob = 0,
    Revive = 1,
    Damage = 2,
    Ghosted = 3,
    InspectionEnd = 4,
    InspectionBegin = 5,
    Trapped = 6,
    Pickup = 7,
    Thrown = 8,
    Mindswapped = 9,
}
