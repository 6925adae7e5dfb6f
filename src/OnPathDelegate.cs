/// <summary>
/// Callback that receives one Pathfinding.Path and returns no value.
/// </summary>
public delegate void OnPathDelegate(Pathfinding.Path p);
