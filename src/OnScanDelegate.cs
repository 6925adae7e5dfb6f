/// <summary>
/// Callback that receives the AstarPath script instance and returns no value.
/// </summary>
public delegate void OnScanDelegate(AstarPath script);
