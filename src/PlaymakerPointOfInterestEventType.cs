/// <summary>
/// Three point-of-interest events 0 to 2; the default is Frobbed.
/// </summary>
public enum PlaymakerPointOfInterestEventType : int {
    Frobbed = 0,
    InterestClaimedByNPC = 1,
    InterestUnclaimedByNPC = 2,
}
