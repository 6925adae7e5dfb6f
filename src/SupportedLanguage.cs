/// <summary>
/// Five languages numbered 0 to 4; the default is English, and Spanish is 4.
/// </summary>
public enum SupportedLanguage : int {
    English = 0,
    French = 1,
    Italian = 2,
    German = 3,
    Spanish = 4,
}
