// Stand-in for CenterSpace.Free.MersenneTwister, the free Mersenne Twister random number generator
// (outside code that no registry serves). This is the MT19937 generator: a given seed always gives
// the same sequence, which battles and replays rely on. Count tells how many 32-bit values have been
// drawn, which replays compare between recording and playback.

namespace CenterSpace.Free
{
    public class MersenneTwister
    {
        private const int N = 624;
        private const int M = 397;
        private const uint MatrixA = 0x9908b0dfU;
        private const uint UpperMask = 0x80000000U;
        private const uint LowerMask = 0x7fffffffU;

        private readonly uint[] mt = new uint[N];
        private int mti;
        private int count;

        public MersenneTwister(uint seed)
        {
            mt[0] = seed;
            for (mti = 1; mti < N; mti++)
            {
                mt[mti] = 1812433253U * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (uint)mti;
            }
        }

        /// <summary>
        /// The seed's bits are taken as they are, so -1 seeds like uint.MaxValue.
        /// </summary>
        public MersenneTwister(int seed) : this((uint)seed)
        {
        }

        /// <summary>
        /// Number of 32-bit values drawn since the generator was seeded.
        /// </summary>
        public int Count
        {
            get { return count; }
        }

        /// <summary>
        /// The next 32-bit value of the sequence (genrand_int32).
        /// </summary>
        public virtual uint NextUInt32()
        {
            uint y;

            if (mti >= N)
            {
                int kk;
                for (kk = 0; kk < N - M; kk++)
                {
                    y = (mt[kk] & UpperMask) | (mt[kk + 1] & LowerMask);
                    mt[kk] = mt[kk + M] ^ (y >> 1) ^ ((y & 1U) != 0 ? MatrixA : 0U);
                }
                for (; kk < N - 1; kk++)
                {
                    y = (mt[kk] & UpperMask) | (mt[kk + 1] & LowerMask);
                    mt[kk] = mt[kk + (M - N)] ^ (y >> 1) ^ ((y & 1U) != 0 ? MatrixA : 0U);
                }
                y = (mt[N - 1] & UpperMask) | (mt[0] & LowerMask);
                mt[N - 1] = mt[M - 1] ^ (y >> 1) ^ ((y & 1U) != 0 ? MatrixA : 0U);

                mti = 0;
            }

            y = mt[mti++];

            // Tempering.
            y ^= y >> 11;
            y ^= (y << 7) & 0x9d2c5680U;
            y ^= (y << 15) & 0xefc60000U;
            y ^= y >> 18;

            count++;
            return y;
        }

        /// <summary>
        /// A value from 0 to int.MaxValue: the top 31 bits of one draw.
        /// </summary>
        public virtual int Next()
        {
            return (int)(NextUInt32() >> 1);
        }

        /// <summary>
        /// A value from 0 up to but not including maxValue, from one draw.
        /// </summary>
        public virtual int Next(int maxValue)
        {
            return (int)(NextDouble() * maxValue);
        }

        /// <summary>
        /// A value from minValue up to but not including maxValue, from one draw.
        /// </summary>
        public virtual int Next(int minValue, int maxValue)
        {
            return minValue + (int)(NextDouble() * ((long)maxValue - minValue));
        }

        /// <summary>
        /// A value in [0, 1) with 32 bits of resolution, from one draw.
        /// </summary>
        public virtual double NextDouble()
        {
            return NextUInt32() * (1.0 / 4294967296.0);
        }

        /// <summary>
        /// A value in [0, 1) from the top 24 bits of one draw, so it never rounds up to 1.
        /// </summary>
        public virtual float NextFloat()
        {
            return (NextUInt32() >> 8) * (1.0f / 16777216.0f);
        }
    }
}
