// Stand-in for the Unity engine (not Unity's code): Random written from Unity's documented behaviour: one xorshift128
// generator for the whole game, seeded by InitState, whose state can be read and put back.
using System;

namespace UnityEngine
{
    public static class Random
    {
        [Serializable]
        public struct State
        {
            [SerializeField] internal uint s0, s1, s2, s3;
        }

        static State current = Seeded(Environment.TickCount);

        public static State state { get => current; set => current = value; }

        public static void InitState(int seed) { current = Seeded(seed); }

        static State Seeded(int seed)
        {
            // Spread the seed over the four words (a multiplicative step per word), never all zero.
            uint s = (uint)seed;
            var state = new State { s0 = s, s1 = s = s * 1812433253u + 1u, s2 = s = s * 1812433253u + 1u, s3 = s * 1812433253u + 1u };
            if ((state.s0 | state.s1 | state.s2 | state.s3) == 0) state.s0 = 1;
            return state;
        }

        static uint Next()
        {
            uint t = current.s0 ^ (current.s0 << 11);
            current.s0 = current.s1; current.s1 = current.s2; current.s2 = current.s3;
            current.s3 = current.s3 ^ (current.s3 >> 19) ^ t ^ (t >> 8);
            return current.s3;
        }

        /// <summary>A number from 0 to 1, both included.</summary>
        public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
            => minInclusive >= maxExclusive ? minInclusive : minInclusive + (int)(Next() % (uint)(maxExclusive - minInclusive));
    }
}
