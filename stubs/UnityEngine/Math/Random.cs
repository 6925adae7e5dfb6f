// Stand-in for the Unity engine: Random (Range with an exclusive int maximum and inclusive float one).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Draws every value from one shared System.Random; float Range scales a draw of 0 to 2^24
    /// steps, so max itself can come out.
    /// </summary>
    public static class Random
    {
        private static System.Random s_random = new System.Random();

        public static float value { get { return (float)s_random.NextDouble(); } }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 p;
                do
                {
                    p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                }
                while (p.sqrMagnitude > 1f);
                return p;
            }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)(s_random.Next(0x1000001) / (double)0x1000000);
        }

        public static int Range(int min, int max)
        {
            return min < max ? s_random.Next(min, max) : min;
        }

        public static float RandomRange(float min, float max)
        {
            return Range(min, max);
        }
    }
}
