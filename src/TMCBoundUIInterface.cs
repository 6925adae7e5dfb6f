/// <summary>
/// Internal generic contract to reset, read and set a value of type T.
/// </summary>
internal interface TMCBoundUIInterface<T> {
    void SetToDefaultValue();
    T GetCurrentValue();
    void SetCurrentValue(T value);
}
