/// <summary>
/// Internal class with no members beyond an empty public parameterless constructor.
/// </summary>
internal class gl {
    public gl() {
    }
}
