/// <summary>
/// Save-load contract: SaveComponent writes through an ES2Writer, and loading splits into pre, load
/// with an ES2Reader, and post calls; save and load both take the saved instance ID.
/// </summary>
public interface SaveLoadComponentInterface {
    bool ShouldSaveLoadTheTransform();
    string CreateSaveTag(string savedInstanceID, string propertyName);
    void SaveComponent(ES2Writer activeWriter, string savedInstanceID);
    void PreLoadComponent();
    void LoadComponent(ES2Reader activeReader, string savedInstanceID);
    void PostLoadComponent();
}
