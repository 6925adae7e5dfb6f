/// <summary>
/// Extends TMCComponentInterface with a drain set and a fill set, each a Can check plus Start, a
/// player-taking Do, and Stop; CanStartFill also returns an out flag for insufficient life.
/// </summary>
public interface FillDrainInterface : TMCComponentInterface {
    UnityEngine.Vector3 GetFillDrainFocalPoint();
    float GetEffectiveHeight();
    bool CanBeInspected(UnityEngine.Vector3 inspectorPosition);
    bool CanStartDrain(UnityEngine.Vector3 drainerPosition);
    void StartLifeDrain();
    bool DoLifeDrain(BodyComponentPlayer drainingPlayer);
    void StopLifeDrain();
    bool CanStartFill(out bool notifyInsufficientLife);
    void StartLifeFill();
    bool DoLifeFill(BodyComponentPlayer fillingPlayer);
    void StopLifeFill();
}
