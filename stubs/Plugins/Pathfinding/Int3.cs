// Stand-in for A* Pathfinding Project: Int3, a node position in integer millimetres.
using UnityEngine;

namespace Pathfinding
{
    public struct Int3
    {
        public const int Precision = 1000;

        public int x;
        public int y;
        public int z;

        public static explicit operator Vector3(Int3 p)
        {
            return new Vector3(p.x, p.y, p.z) / Precision;
        }

        public static explicit operator Int3(Vector3 v)
        {
            return new Int3 { x = Mathf.RoundToInt(v.x * Precision), y = Mathf.RoundToInt(v.y * Precision), z = Mathf.RoundToInt(v.z * Precision) };
        }
    }
}
