/// <summary>
/// Generic callback with one argument of type T, returning nothing.
/// </summary>
public delegate void OVRCallback<T>(T arg1);
