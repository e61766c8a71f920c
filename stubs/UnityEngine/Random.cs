// Stand-in for UnityEngine.Random (one seedable generator; float Range inclusive, int Range max exclusive).
namespace UnityEngine {
    public static class Random {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        /// A float in 0..1, both ends included.
        public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive) {
            if (minInclusive > maxExclusive) return rng.Next(maxExclusive, minInclusive);
            return rng.Next(minInclusive, maxExclusive);
        }
    }
}
