/// <summary>
/// Takes a pathfinding path and the current position, and returns an array of points.
/// </summary>
public delegate UnityEngine.Vector3[] GetNextTargetDelegate(Pathfinding.Path p, UnityEngine.Vector3 currentPosition);
