// Stand-in for SECTR Core: SECTR_Graph, the fewest-portals route between sectors.
using System.Collections.Generic;
using UnityEngine;

public static class SECTR_Graph
{
    // One step of a route: a sector, and the portal leading on to the next step (null on the last).
    public class Node
    {
        public SECTR_Sector Sector;
        public SECTR_Portal Portal;
    }

    /// <summary>
    /// Start and goal each belong to the sector whose position is nearest to them. The route
    /// (breadth-first over enabled portals without any of stopFlags) runs from the start sector to
    /// the goal sector; path is left empty when no route exists.
    /// </summary>
    public static void FindShortestPath(ref List<Node> path, Vector3 start, Vector3 goal, SECTR_Portal.PortalFlags stopFlags)
    {
        path.Clear();
        SECTR_Sector from = Nearest(start);
        SECTR_Sector to = Nearest(goal);
        if (from == null || to == null)
        {
            return;
        }
        Dictionary<SECTR_Sector, SECTR_Portal> cameBy = new Dictionary<SECTR_Sector, SECTR_Portal>();
        cameBy[from] = null;
        Queue<SECTR_Sector> open = new Queue<SECTR_Sector>();
        open.Enqueue(from);
        while (open.Count > 0 && !cameBy.ContainsKey(to))
        {
            SECTR_Sector sector = open.Dequeue();
            foreach (SECTR_Portal portal in SECTR_Portal.All)
            {
                SECTR_Sector next = portal.FrontSector == sector ? portal.BackSector : (portal.BackSector == sector ? portal.FrontSector : null);
                if (next != null && (portal.Flags & stopFlags) == 0 && !cameBy.ContainsKey(next))
                {
                    cameBy[next] = portal;
                    open.Enqueue(next);
                }
            }
        }
        if (!cameBy.ContainsKey(to))
        {
            return;
        }
        SECTR_Portal leading = null;
        for (SECTR_Sector sector = to; sector != null; )
        {
            path.Insert(0, new Node { Sector = sector, Portal = leading });
            leading = cameBy[sector];
            sector = leading == null ? null : (leading.FrontSector == sector ? leading.BackSector : leading.FrontSector);
        }
    }

    static SECTR_Sector Nearest(Vector3 position)
    {
        SECTR_Sector best = null;
        foreach (SECTR_Sector sector in SECTR_Sector.All)
        {
            if (best == null || (sector.transform.position - position).sqrMagnitude < (best.transform.position - position).sqrMagnitude)
            {
                best = sector;
            }
        }
        return best;
    }
}
