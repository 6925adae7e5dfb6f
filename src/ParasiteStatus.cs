/// <summary>
/// Three parasite statuses 0 to 2; the default is Vulnerable.
/// </summary>
public enum ParasiteStatus : int {
    Vulnerable = 0,
    Carrier = 1,
    Infected = 2,
}
