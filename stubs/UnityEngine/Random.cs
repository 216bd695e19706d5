// Stand-in for UnityEngine.Random (seedable random numbers).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // Called by Host.Reset: a fresh, unseeded generator.
        internal static void Reset() { rng = new System.Random(); }

        public static float value { get { return (float)rng.NextDouble(); } }

        // Inclusive of both ends, as Unity's float Range.
        public static float Range(float min, float max) { return min + (float)(rng.NextDouble() * (max - min)); }

        // Max is exclusive (unless min == max), as Unity's int Range.
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max < min) return max + 1 + rng.Next(min - max);
            return rng.Next(min, max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * Mathf.PI * 2f, r = Mathf.Sqrt(value);
                return new Vector2(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                while (v.sqrMagnitude > 1f);
                return v;
            }
        }
    }
}
