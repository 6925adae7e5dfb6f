/// <summary>
/// Byte-backed; None sits at 255, so a zeroed value reads as Custom rather than None.
/// </summary>
public enum CustomAuthenticationType : byte {
    Custom = 0,
    Steam = 1,
    Facebook = 2,
    None = 255,
}
