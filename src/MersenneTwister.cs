using System;

/// <summary>
/// Seeded pseudo-random numbers (the 32-bit Mersenne Twister, MT19937). The same seed always gives
/// the same sequence, which world and chunk generation rely on to rebuild the same results.
/// Next(min,max) excludes max; NextWithInclusiveUpperBound and NextInclus include it.
/// </summary>
public class MersenneTwister
{
	private const int N = 624;

	private const int M = 397;

	private const uint MATRIX_A = 0x9908b0dfU;

	private const uint UPPER_MASK = 0x80000000U;

	private const uint LOWER_MASK = 0x7fffffffU;

	private readonly uint[] mt = new uint[N];

	private int mti;

	public MersenneTwister(int Seed)
	{
		ReinitializeWithSeed(Seed);
	}

	/// <summary>
	/// Restarts the sequence as if newly constructed with this seed.
	/// </summary>
	public void ReinitializeWithSeed(int Seed)
	{
		mt[0] = (uint)Seed;
		for (mti = 1; mti < N; mti++)
		{
			mt[mti] = 1812433253U * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (uint)mti;
		}
	}

	private uint GenerateUInt32()
	{
		uint y;
		if (mti >= N)
		{
			int kk;
			for (kk = 0; kk < N - M; kk++)
			{
				y = (mt[kk] & UPPER_MASK) | (mt[kk + 1] & LOWER_MASK);
				mt[kk] = mt[kk + M] ^ (y >> 1) ^ ((y & 1U) != 0 ? MATRIX_A : 0U);
			}
			for (; kk < N - 1; kk++)
			{
				y = (mt[kk] & UPPER_MASK) | (mt[kk + 1] & LOWER_MASK);
				mt[kk] = mt[kk + (M - N)] ^ (y >> 1) ^ ((y & 1U) != 0 ? MATRIX_A : 0U);
			}
			y = (mt[N - 1] & UPPER_MASK) | (mt[0] & LOWER_MASK);
			mt[N - 1] = mt[M - 1] ^ (y >> 1) ^ ((y & 1U) != 0 ? MATRIX_A : 0U);
			mti = 0;
		}
		y = mt[mti++];
		y ^= y >> 11;
		y ^= (y << 7) & 0x9d2c5680U;
		y ^= (y << 15) & 0xefc60000U;
		y ^= y >> 18;
		return y;
	}

	/// <summary>
	/// A value in [0, 1).
	/// </summary>
	private double NextDouble()
	{
		return GenerateUInt32() * (1.0 / 4294967296.0);
	}

	/// <summary>
	/// A non-negative int, 0 to int.MaxValue.
	/// </summary>
	public int Next()
	{
		return (int)(GenerateUInt32() >> 1);
	}

	/// <summary>
	/// MinValue up to but not including MaxValue; MinValue when the range is empty.
	/// </summary>
	public int Next(int MinValue, int MaxValue)
	{
		if (MaxValue <= MinValue)
		{
			return MinValue;
		}
		long range = (long)MaxValue - MinValue;
		return (int)(MinValue + (long)(NextDouble() * range));
	}

	/// <summary>
	/// MinValue up to and including MaxValue.
	/// </summary>
	public int NextWithInclusiveUpperBound(int MinValue, int MaxValue)
	{
		if (MaxValue <= MinValue)
		{
			return MinValue;
		}
		long range = (long)MaxValue - MinValue + 1;
		return (int)(MinValue + (long)(NextDouble() * range));
	}

	public int NextInclus(int MinValue, int MaxValue)
	{
		return NextWithInclusiveUpperBound(MinValue, MaxValue);
	}

	public bool NextBool()
	{
		return (GenerateUInt32() & 1U) != 0;
	}

	/// <summary>
	/// MinValue up to but not including MaxValue.
	/// </summary>
	public float NextFloat(float MinValue, float MaxValue)
	{
		return MinValue + (float)(NextDouble() * (MaxValue - MinValue));
	}
}
