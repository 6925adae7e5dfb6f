/// <summary>
/// Parameterless callback with no return value; its invocation list may hold several handlers.
/// </summary>
public delegate void EffectiveStartDelegate();
