/// <summary>
/// Three values numbered 0 to 2; None is 0 and the default.
/// </summary>
public enum GlowAudio : int {
    None = 0,
    OldPro = 1,
    Waveform = 2,
}
