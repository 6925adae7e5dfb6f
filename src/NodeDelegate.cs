/// <summary>
/// Callback that takes one Pathfinding.GraphNode and returns nothing.
/// </summary>
public delegate void NodeDelegate(Pathfinding.GraphNode node);
