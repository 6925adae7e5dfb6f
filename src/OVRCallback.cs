/// <summary>
/// Parameterless callback returning nothing; the generic forms take one to three arguments.
/// </summary>
public delegate void OVRCallback();
