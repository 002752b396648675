// Stand-in for UnityEngine.Random (Unity engine): seeded random numbers, reseeded by EngineHost.Reset so runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _rng = new System.Random(0);

        public static void InitState(int seed) => _rng = new System.Random(seed);

        /// <summary>Both ends inclusive.</summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * (float)_rng.NextDouble();

        /// <summary>Max exclusive; returns min when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : _rng.Next(minInclusive, maxExclusive);
    }
}
