/// <summary>
/// Generic callback taking three arguments of types T, U and V, returning nothing.
/// </summary>
public delegate void OVRCallback<T, U, V>(T arg1, U arg2, V arg3);
