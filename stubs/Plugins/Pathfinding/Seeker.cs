// Stand-in for A* Pathfinding Project: Seeker, which runs a path search and calls back with the result.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class Seeker : MonoBehaviour
{
    public OnPathDelegate preProcessPath;
    // Kept for the callers; the grid needs no nearest-node hints.
    public bool saveGetNearestHints = true;
    public StartEndModifier startEndModifier = new StartEndModifier();

    /// <summary>
    /// Searches at once (A* over the walkable grid between the nodes nearest to start and end) and
    /// calls callback before returning. On failure the path has error set, errorLog saying why and
    /// an empty vectorPath.
    /// </summary>
    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
    {
        ABPath p = new ABPath(start, end, callback);
        if (preProcessPath != null)
        {
            preProcessPath(p);
        }
        if (AstarPath.active == null)
        {
            p.Fail("There is no AstarPath object in the scene");
        }
        else
        {
            GraphNode startNode = AstarPath.active.GetNearest(start, NNConstraint.Default).node;
            GraphNode endNode = AstarPath.active.GetNearest(end, NNConstraint.Default).node;
            List<GraphNode> nodes = startNode != null && endNode != null ? AstarPath.active.m_graph.FindPath(startNode, endNode) : null;
            if (startNode == null)
            {
                p.Fail("Couldn't find close node to the start point");
            }
            else if (endNode == null)
            {
                p.Fail("Couldn't find close node to the end point");
            }
            else if (nodes == null)
            {
                p.Fail("Searched whole area but could not find target");
            }
            else
            {
                nodes.ForEach(n => p.vectorPath.Add(n.m_position));
                if (nodes.Count == 1)
                {
                    p.vectorPath.Add(startNode.m_position);
                }
                p.vectorPath[0] = startEndModifier.Apply(startEndModifier.exactStartPoint, startNode, start);
                p.vectorPath[p.vectorPath.Count - 1] = startEndModifier.Apply(startEndModifier.exactEndPoint, endNode, end);
            }
        }
        if (p.callback != null)
        {
            p.callback(p);
        }
        return p;
    }
}
