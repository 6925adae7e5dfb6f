/// <summary>
/// Two values: ExcludeFromSaveLoad is 0 and the default, and IncludeForSaveLoad is 1.
/// </summary>
public enum SaveLoadGuaranteeType : int {
    ExcludeFromSaveLoad = 0,
    IncludeForSaveLoad = 1,
}
