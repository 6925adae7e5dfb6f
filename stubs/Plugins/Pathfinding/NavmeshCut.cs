// Stand-in for A* Pathfinding Project: NavmeshCut, a circle that makes the graph unwalkable while enabled.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class NavmeshCut : MonoBehaviour
    {
        internal static readonly List<NavmeshCut> s_enabled = new List<NavmeshCut>();

        public float circleRadius = 1f;

        void OnEnable()
        {
            s_enabled.Add(this);
        }

        void OnDisable()
        {
            s_enabled.Remove(this);
        }

        // Applies the cuts to the graph now (queries apply them anyway).
        public void ForceUpdate()
        {
            if (AstarPath.active != null)
            {
                AstarPath.active.m_graph.Refresh();
            }
        }
    }
}
