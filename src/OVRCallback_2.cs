/// <summary>
/// Generic callback taking arguments of types T and U, returning nothing.
/// </summary>
public delegate void OVRCallback<T, U>(T arg1, U arg2);
