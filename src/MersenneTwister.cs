/*
 * Mersenne Twister generator behind a single static instance, so every static call draws from one
 * shared 624-word state. The private constructor seeds from a fixed key array, which makes the
 * sequence repeat on every run until SetSeed reseeds it. GenrandInt32 hands out tempered words and
 * regenerates the whole state through NextState each time the current block is used up. The
 * integer and float wrappers turn those words into ranges.
 */
namespace App
{
    internal class MersenneTwister
    {
        public static void SetSeed(uint seed)
        {
            instance.InitGenrand(seed);
        }

        public static uint NextUInt()
        {
            return instance.GenrandInt32();
        }

        /// <summary>
        /// Returns a value in 0 to max - 1. A max of zero throws DivideByZeroException.
        /// </summary>
        public static uint NextUInt(uint max)
        {
            return instance.GenrandInt32() % max;
        }

        /// <summary>
        /// Returns a value in min to max - 1. When min equals max the range is zero and the modulo
        /// throws, and when min exceeds max the unsigned subtraction wraps.
        /// </summary>
        public static uint NextUInt(uint min, uint max)
        {
            uint range = max - min;
            return (instance.GenrandInt32() % range) + min;
        }
        
        /// <summary>
        /// Draws and discards one word, then scales the next word by 1/(2^32 - 1), so the result
        /// lies in 0 to 1 with both ends included. The other NextFloat overloads scale this same
        /// value to their range.
        /// </summary>
        public static float NextFloat()
        {
            instance.GenrandInt32();
            return (float)(NextUInt() * (1.0 / 4294967295.0));
        }
        
        public static float NextFloat(float _max)
        {
            instance.GenrandInt32();
            return (float)(NextUInt() * (1.0 / 4294967295.0) * _max);
        }

        public static float NextFloat(float _min, float _max)
        {
            instance.GenrandInt32();
            float w = _max - _min;
            return (float)(NextUInt() * (1.0 / 4294967295.0) * w + _min);
        }

        /// <summary>
        /// Seeds from the fixed key, so the state is filled before any call is made.
        /// </summary>
        private MersenneTwister()
        {
            InitByArray(InitKey, InitKey.Length);
        }

        /// <summary>
        /// Fills the state from a single seed. Each word comes from the previous one through the
        /// multiply-and-shift recurrence plus its index, and left = 1 forces a regeneration on the
        /// next draw.
        /// </summary>
        private void InitGenrand(uint seed)
        {
            state[0] = seed & 0xFFFFFFFFU;
            for (int i = 1; i < N; ++i)
            {
                state[i] = (uint)(1812433253U * (state[i - 1] ^ state[i - 1] >> 30) + i); 
                state[i] &= 0xFFFFFFFFU;
            }

            left = 1;
            initialized = 1;
        }

        /// <summary>
        /// Starts from a fixed seed, then mixes in the key. The first loop runs max(N, key_length)
        /// = 624 times with j cycling over the four key words. The second loop runs N - 1 = 623
        /// times. Whenever i passes the end it restarts at 1, copying the last word into word 0.
        /// </summary>
        private void InitByArray(uint[] init_key, int key_length)
        {
            int i, j, k;
            InitGenrand(19650218u);
            i = 1;
            j = 0;
            k = (N > key_length ? N : key_length);
            for (; k != 0; --k)
            {
                state[i] = (uint)((state[i] ^ ((state[i - 1] ^ (state[i - 1] >> 30)) * 1664525u)) + init_key[j] + j);
                state[i] &= 0xFFFFFFFFU;
                ++i;
                ++j;

                if (i >= N)
                {
                    state[0] = state[N - 1];
                    i = 1;
                }

                if (j >= key_length)
                {
                    j = 0;
                }
            }

            k = N - 1;
            for (; k != 0; --k)
            {
                state[i] = (uint)((state[i] ^ ((state[i - 1] ^ (state[i - 1] >> 30)) * 1566083941U)) - i);
                state[i] &= 0xFFFFFFFFU;
                ++i;
                if (i >= N)
                {
                    state[0] = state[N - 1];
                    i = 1;
                }
            }

            state[0] = 0x80000000U; // MSB is 1; assuring non-zero initial array
            left = 1;
            initialized = 1;
        }

        /// <summary>
        /// Regenerates all N words in place. An uninitialized generator falls back to seeding with
        /// 5489 first.
        /// </summary>
        private void NextState()
        {
            uint kk;

            if (initialized == 0)
            {
                InitGenrand(5489U);
            }

            left = N;
            next = 0;
            kk = 0;

            // The first loop runs N - M = 227 times for kk 0 to 226, pairing each word with the
            // one M ahead. The second runs M - 1 = 396 times, and there kk + (M - N) reaches back
            // 227 words. The last word then wraps to word 0.
            for (int count = N - M + 1; --count != 0; ++kk)
            {
                state[kk] = (uint)(state[kk + M] ^ (MixBits(state[kk], state[kk + 1])) >> 1 ^ ((state[kk + 1] & 1u) != 0 ? MatrixA : 0u));
            }

            for (int count = M; --count != 0; ++kk)
            {
                state[kk] = (uint)(state[kk + (M - N)] ^ (MixBits(state[kk], state[kk + 1])) >> 1 ^ ((state[kk + 1] & 1u) != 0 ? MatrixA : 0u));
            }

            state[kk] = (uint)(state[kk + (M - N)] ^ (MixBits(state[kk], state[0])) >> 1 ^ ((state[0] & 1u) != 0 ? MatrixA : 0));
        }

        /// <summary>
        /// The left counter starts at 1, so the first call regenerates. After each regeneration
        /// left is N and next is 0, so exactly N words are served before the next regeneration.
        /// </summary>
        private uint GenrandInt32()
        {
            if (--left == 0)
            {
                NextState();
            }

            uint y = state[next++];
            // The tempering shifts and masks spread the state bits across the output word.
            y ^= y >> 11;
            y ^= (y << 7) & 0x9d2c5680;
            y ^= (y << 15) & 0xefc60000;
            y ^= y >> 18;
            return y;
        }

        private double GenrandReal1()
        {
            if (--left == 0)
            {
                NextState();
            }

            uint y = state[next++];
            y ^= y >> 11;
            y ^= (y << 7) & 0x9d2c5680;
            y ^= (y << 15) & 0xefc60000;
            y ^= y >> 18;
            return y * (1.0 / 4294967295.0);
        }

        private double GenrandReal2()
        {
            if (--left == 0)
            {
                NextState();
            }

            uint y = state[next++];
            y ^= y >> 11;
            y ^= (y << 7) & 0x9d2c5680;
            y ^= (y << 15) & 0xefc60000;
            y ^= y >> 18;
            return y * (1.0 / 4294967296.0);
        }

        private double GenrandReal3()
        {
            if (--left == 0)
            {
                NextState();
            }

            uint y = state[next++];
            y ^= y >> 11;
            y ^= (y << 7) & 0x9d2c5680;
            y ^= (y << 15) & 0xefc60000;
            y ^= y >> 18;
            return (y + 0.5) * (1.0 / 4294967296.0);
        }

        private double GenrandRes53()
        {
            uint a = GenrandInt32() >> 5, b = GenrandInt32() >> 6;
            return (a * 67108864.0 + b) * (1.0 / 9007199254740992.0);
        }

        /// <summary>
        /// Takes the top bit of x and the low 31 bits of y. For example, x = 0x80000001 and y =
        /// 0x00000003 give 0x80000003.
        /// </summary>
        private uint MixBits(uint x, uint y)
        {
            return (x & UpperMask) | (y & LowerMask);
        }

        private uint Twist(uint n, uint m)
        {
            return MixBits(n, m) >> 1 ^ ((m & 1u) != 0 ? MatrixA : 0);
        }

        private static readonly int N = 624;
        private static readonly int M = 397;
        private static readonly uint MatrixA = 2567483615U;
        private static readonly uint UpperMask = 2147483648U;
        private static readonly uint LowerMask = 2147483647U;
        private uint[] state = new uint[N];
        private int left = 1;
        private int initialized;
        private static readonly uint[] InitKey = new uint[] 
        {
            0x123, 0x234, 0x345, 0x456,
        };
        private static MersenneTwister instance = new MersenneTwister();
        private uint next;
    }
}
