/// <summary>
/// Callback that receives a Pathfinding.Progress value and returns no value.
/// </summary>
public delegate void OnScanStatus(Pathfinding.Progress progress);
