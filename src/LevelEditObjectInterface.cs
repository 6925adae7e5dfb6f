/// <summary>
/// Two preview and end-preview pairs, one for placement at a point and normal and one for removal,
/// plus PlaceObject and RemoveObject.
/// </summary>
public interface LevelEditObjectInterface {
    void PreviewObject(UnityEngine.Vector3 Loc, UnityEngine.Vector3 normal);
    void EndPreviewObject();
    void PreviewRemoveObject();
    void EndPreviewRemoveObject();
    void RemoveObject();
    void PlaceObject();
}
