namespace VelvilorEngine.Random
{
    public static class SimpleRandom
    {
        private static System.Random random = new System.Random();

        /// <summary>
        /// A number from min to max, both included.
        /// </summary>
        public static int Random(int min, int max)
        {
            return random.Next(min, max + 1);
        }

        /// <summary>
        /// True with a chance of percentage in 100.
        /// </summary>
        public static bool PercentageRandom(int percentage)
        {
            return Random(1, 100) <= percentage;
        }

        /// <summary>
        /// A number from min to max, both included, mixed from seed and id: the same arguments
        /// always give the same number, on every run and machine.
        /// </summary>
        public static int SeedRandom(int seed, uint id, int min, int max)
        {
            ulong x = (((ulong)(uint)seed << 32) | id) + 0x9E3779B97F4A7C15UL;
            x = (x ^ (x >> 30)) * 0xBF58476D1CE4E5B9UL;
            x = (x ^ (x >> 27)) * 0x94D049BB133111EBUL;
            x ^= x >> 31;
            return (int)(min + (long)(x % (ulong)((long)max - min + 1)));
        }
    }
}
