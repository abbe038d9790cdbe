// Stand-in for the Unity engine: Random.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random Rng = new System.Random();

        // Float range: max is inclusive.
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * value;

        // Int range: max is exclusive (returns min when max <= min).
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            return (int)(minInclusive + Rng.NextInt64((long)maxExclusive - minInclusive));
        }

        // Uniform in [0, 1], both inclusive.
        public static float value => (float)(Rng.Next(0, 16777217) / 16777216.0);
    }
}
