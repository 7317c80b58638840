namespace DORROTIX
{
    /// <summary>
    /// A small generator of its own (xorshift32), so a thing seeded by its ID rolls the same
    /// values every time, apart from the world's random stream.
    /// </summary>
    public class GRandom
    {
        uint m_nState;

        public GRandom(uint seed)
        {
            // Scrambles the seed so that neighbouring IDs start far apart; zero is not a valid
            // xorshift state.
            uint s = seed * 2654435761u + 0x9E3779B9u;
            m_nState = s == 0 ? 0x6D2B79F5u : s;
            Next();
        }

        uint Next()
        {
            uint x = m_nState;
            x ^= x << 13;
            x ^= x >> 17;
            x ^= x << 5;
            m_nState = x;
            return x;
        }

        double NextDouble()
        {
            return Next() / 4294967296.0;
        }

        /// <summary>An int from min to max, both included.</summary>
        public int RandRange(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return min + (int)(NextDouble() * (max - min + 1));
        }

        /// <summary>A float from min to max.</summary>
        public float RandRange(float min, float max)
        {
            return min + (float)NextDouble() * (max - min);
        }

        /// <summary>True with a chance of permillage in 1000.</summary>
        public bool RandomPermillage(int permillage)
        {
            return RandRange(1, 1000) <= permillage;
        }
    }
}
