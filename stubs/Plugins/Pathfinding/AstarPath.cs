// Stand-in for A* Pathfinding Project: AstarPath, the scene's pathfinder over one scanned grid graph.
using Pathfinding;
using UnityEngine;

/// <summary>
/// Scans on first use (the scene is complete by then) or when Scan is called; see NavGraph for the
/// scan rule.
/// </summary>
public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    internal readonly NavGraph m_graph = new NavGraph();

    void Awake()
    {
        active = this;
    }

    void OnDestroy()
    {
        if (active == this)
        {
            active = null;
        }
    }

    public void Scan()
    {
        m_graph.Scan();
    }

    public NNInfo GetNearest(Vector3 position, NNConstraint constraint)
    {
        return new NNInfo(m_graph.GetNearest(position, constraint));
    }

    // The hint only speeds up navmesh graphs; a grid finds the node directly.
    public NNInfo GetNearest(Vector3 position, NNConstraint constraint, GraphNode hint)
    {
        return GetNearest(position, constraint);
    }
}
