/// <summary>
/// Callback that receives one Pathfinding.NavGraph and returns no value.
/// </summary>
public delegate void OnGraphDelegate(Pathfinding.NavGraph graph);
