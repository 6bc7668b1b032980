// Stand-in for UnityEngine.Random (Unity engine), written from the game's calls.
using System;

namespace UnityEngine
{
    // Deterministic for a seed: each value drawn uses exactly one System.Random.Next() call,
    // so a State (seed + draws so far) can be restored by replaying.
    public static class Random
    {
        [Serializable]
        public struct State
        {
            internal int seed;
            internal long draws;
        }

        private static int s_Seed;
        private static long s_Draws;
        private static System.Random s_Rng;

        static Random() { InitState(Environment.TickCount); }

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s_Draws = 0;
            s_Rng = new System.Random(seed);
        }

        public static State state
        {
            get => new State { seed = s_Seed, draws = s_Draws };
            set
            {
                InitState(value.seed);
                for (long i = 0; i < value.draws; i++) Next();
            }
        }

        private static int Next()
        {
            s_Draws++;
            return s_Rng.Next();
        }

        // Float in [0, 1], both ends included (23 random bits / (2^23 - 1)).
        public static float value => (Next() & 0x7FFFFF) / 8388607F;

        // A point in the circle of radius 1 (two draws: angle and distance, spread evenly over the area).
        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI;
                float radius = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
            }
        }

        // Float in [min, max], both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        // Int in [min, max); min when equal; in (max, min] when max < min, as Unity does.
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
                return (int)(minInclusive + Next() % ((long)maxExclusive - minInclusive));
            if (minInclusive > maxExclusive)
                return (int)(minInclusive - Next() % ((long)minInclusive - maxExclusive));
            return minInclusive;
        }
    }
}
