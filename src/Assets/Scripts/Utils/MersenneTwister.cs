// The MT19937 Mersenne Twister: a seeded generator of pseudo-random numbers that repeats the same sequence for the same seed.
public class MersenneTwister
{
	private const int N = 624;
	private const int M = 397;
	private const uint MATRIX_A = 0x9908b0dfU;
	private const uint UPPER_MASK = 0x80000000U;
	private const uint LOWER_MASK = 0x7fffffffU;

	private readonly uint[] mt = new uint[N];
	private int mti;

	public MersenneTwister(int seed)
	{
		this.mt[0] = (uint)seed;

		for (this.mti = 1; this.mti < N; this.mti++)
		{
			this.mt[this.mti] = 1812433253U * (this.mt[this.mti - 1] ^ (this.mt[this.mti - 1] >> 30)) + (uint)this.mti;
		}
	}

	// A number in [0, int.MaxValue].
	public int Next()
	{
		return (int)(this.NextUInt32() >> 1);
	}

	// A number in [0, 1).
	public double NextDouble()
	{
		return this.NextUInt32() * (1.0 / 4294967296.0);
	}

	// A number in [0, 1).
	public float NextSingle()
	{
		return (this.NextUInt32() >> 8) * (1.0f / 16777216.0f);
	}

	private uint NextUInt32()
	{
		if (this.mti >= N)
		{
			this.Twist();
		}

		uint y = this.mt[this.mti++];

		y ^= y >> 11;
		y ^= (y << 7) & 0x9d2c5680U;
		y ^= (y << 15) & 0xefc60000U;
		y ^= y >> 18;

		return y;
	}

	// Makes the next N words of state.
	private void Twist()
	{
		for (int k = 0; k < N; k++)
		{
			uint y = (this.mt[k] & UPPER_MASK) | (this.mt[(k + 1) % N] & LOWER_MASK);
			uint mag = (y & 1U) != 0 ? MATRIX_A : 0U;

			this.mt[k] = this.mt[(k + M) % N] ^ (y >> 1) ^ mag;
		}

		this.mti = 0;
	}
}
