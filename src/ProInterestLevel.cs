/// <summary>
/// Three interest levels 0 to 2, from Excited through Old to Numb.
/// </summary>
public enum ProInterestLevel : int {
    Excited = 0,
    Old = 1,
    Numb = 2,
}
