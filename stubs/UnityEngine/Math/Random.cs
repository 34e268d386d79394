// Stand-in for Unity's UnityEngine.Random: Range and value from one seedable System.Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        /// <summary>Like Unity's InitState: restarts the sequence from a seed.</summary>
        public static void InitState(int seed) { rng = new System.Random(seed); }

        /// <summary>An int from min (included) to max (excluded); min when max &lt;= min.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            return rng.Next(minInclusive, maxExclusive);
        }

        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        /// <summary>A float from 0 to 1, both included.</summary>
        public static float value { get { return rng.Next(0, 16777217) / 16777216f; } }
    }
}
