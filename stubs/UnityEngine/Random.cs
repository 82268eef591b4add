// Stand-in for Unity's UnityEngine.Random (not Unity's code): Range (int: max excluded; float: max
// included), value, InitState for a repeatable sequence.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _rng = new System.Random();

        public static void InitState(int seed)
        {
            _rng = new System.Random(seed);
        }

        // In [0, 1], both ends included.
        public static float value
        {
            get { return _rng.Next(0, (1 << 24) + 1) / (float)(1 << 24); }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            return minInclusive < maxExclusive ? _rng.Next(minInclusive, maxExclusive) : _rng.Next(maxExclusive + 1, minInclusive + 1);
        }
    }
}
