/// <summary>
/// Three flow modes 0 to 2; the default is Replace, and the other two append.
/// </summary>
public enum TMCSubtitleFlow : int {
    Replace = 0,
    AppendWithLineBreak = 1,
    AppendWithSpace = 2,
}
