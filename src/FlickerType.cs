/// <summary>
/// Three flicker styles numbered 0 to 2; the default is FireFlutter.
/// </summary>
public enum FlickerType : int {
    FireFlutter = 0,
    BrokenLight = 1,
    Pulse = 2,
}
