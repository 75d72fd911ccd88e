// Stand-in for Unity's UnityEngine.Random (the engine is not on this machine).
namespace UnityEngine
{
    /// <summary>
    /// Random numbers backed by System.Random. Range(int, int) excludes the maximum, Range(float,
    /// float) and value include both ends.
    /// </summary>
    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();

        public static float value
        {
            get
            {
                lock (s_Random)
                {
                    // Next() is in [0, int.MaxValue - 1], so this covers [0, 1] inclusive.
                    return (float)(s_Random.Next() / (double)(int.MaxValue - 1));
                }
            }
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            lock (s_Random)
            {
                return s_Random.Next(minInclusive, maxExclusive);
            }
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * value;
        }
    }
}
