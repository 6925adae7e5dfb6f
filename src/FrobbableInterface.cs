/// <summary>
/// Combines the component and save-load contracts with a frob check, start and end calls, a
/// distance override and a use label.
/// </summary>
public interface FrobbableInterface : TMCComponentInterface, SaveLoadComponentInterface {
    bool CanBeFrobbed(BodyComponent frobber);
    void OnFrob(BodyComponent frobber);
    void EndFrob(BodyComponent frobber);
    float GetFrobDistanceOverride();
    string GetUseLabel();
}
