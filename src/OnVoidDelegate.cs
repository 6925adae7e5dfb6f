/// <summary>
/// Parameterless callback returning nothing, the same shape as OVRCallback.
/// </summary>
public delegate void OnVoidDelegate();
