/// <summary>
/// Single method that returns a UnityEngine.GameObject through GetOwningObject.
/// </summary>
public interface TMCComponentInterface {
    UnityEngine.GameObject GetOwningObject();
}
