// Stand-in for the Unity engine (not Unity's code): Random written from Unity's documented behaviour.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static float value => rng.Next(0, 16777217) / 16777216f;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
            => minInclusive >= maxExclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
    }
}
