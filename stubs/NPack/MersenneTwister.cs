// Stands in for NPack's MersenneTwister: the MT19937 generator of Matsumoto and Nishimura, seeded
// with an int, with the draws the game calls (Next, Next(min, max), NextUInt32, NextDouble,
// NextSingle). Upper bounds are left out, as System.Random's are: the callers index lists with
// Next(0, Count).
using System;

namespace NPack
{
    public class MersenneTwister
    {
        const int N = 624;
        const int M = 397;
        const uint MatrixA = 0x9908b0dfU;
        const uint UpperMask = 0x80000000U;
        const uint LowerMask = 0x7fffffffU;

        readonly uint[] _mt = new uint[N];
        int _mti;

        public MersenneTwister(int seed)
        {
            _mt[0] = (uint)seed;
            for (_mti = 1; _mti < N; _mti++)
            {
                _mt[_mti] = 1812433253U * (_mt[_mti - 1] ^ (_mt[_mti - 1] >> 30)) + (uint)_mti;
            }
        }

        // One 32-bit output of MT19937.
        uint GenerateUInt32()
        {
            if (_mti >= N)
            {
                for (int kk = 0; kk < N; kk++)
                {
                    uint y = (_mt[kk] & UpperMask) | (_mt[(kk + 1) % N] & LowerMask);
                    _mt[kk] = _mt[(kk + M) % N] ^ (y >> 1) ^ ((y & 1U) != 0 ? MatrixA : 0U);
                }
                _mti = 0;
            }

            uint r = _mt[_mti++];
            r ^= r >> 11;
            r ^= (r << 7) & 0x9d2c5680U;
            r ^= (r << 15) & 0xefc60000U;
            r ^= r >> 18;
            return r;
        }

        /// <summary>A non-negative int below int.MaxValue.</summary>
        public int Next()
        {
            uint r;
            do
            {
                r = GenerateUInt32() >> 1;
            } while (r == int.MaxValue);
            return (int)r;
        }

        /// <summary>An int from minValue up to, but not including, maxValue; minValue when the range is empty.</summary>
        public int Next(int minValue, int maxValue)
        {
            long range = (long)maxValue - minValue;
            if (range <= 0)
            {
                return minValue;
            }
            return (int)(minValue + (long)(NextDouble() * range));
        }

        /// <summary>A uint from minValue up to, but not including, maxValue; minValue when the range is empty.</summary>
        public uint NextUInt32(uint minValue, uint maxValue)
        {
            if (maxValue <= minValue)
            {
                return minValue;
            }
            return minValue + (uint)(NextDouble() * (maxValue - minValue));
        }

        /// <summary>A double in [0, 1) with 53 random bits.</summary>
        public double NextDouble()
        {
            uint a = GenerateUInt32() >> 5;
            uint b = GenerateUInt32() >> 6;
            return (a * 67108864.0 + b) * (1.0 / 9007199254740992.0);
        }

        /// <summary>A float in [0, 1) with 24 random bits.</summary>
        public float NextSingle()
        {
            return (GenerateUInt32() >> 8) * (1.0f / 16777216.0f);
        }
    }
}
