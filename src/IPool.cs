/// <summary>
/// Generic pool contract: Get and Return items, CopyTo an array, and read a Count.
/// </summary>
public interface IPool<T> {
    T Get();
    void Return(T objectToPool);
    void CopyTo(T[] array);
    int Count {
        get;
    }

}
