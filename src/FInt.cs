using System;

/// <summary>
/// A fixed-point number: RawValue holds the value times 4096 (12 fraction bits), so sums and
/// products come out the same on every machine. FromParts(1, 500) is 1.5.
/// </summary>
public struct FInt
{
	private const int SHIFT_AMOUNT = 12;

	private const long ONE_RAW = 1L << SHIFT_AMOUNT;

	public long RawValue;

	public static FInt Create(long RawValue)
	{
		FInt result = default(FInt);
		result.RawValue = RawValue;
		return result;
	}

	/// <summary>
	/// A whole part and a fraction in thousandths: FromParts(0, 500) is 0.5, FromParts(1, 100) is
	/// 1.1.
	/// </summary>
	public static FInt FromParts(int PreDecimal, int PostDecimalThousandths)
	{
		return Create(((long)PreDecimal << SHIFT_AMOUNT) + ((long)PostDecimalThousandths << SHIFT_AMOUNT) / 1000);
	}

	/// <summary>
	/// For values that never reach the simulation (such as animation keyframes read from files),
	/// where double rounding cannot make machines disagree.
	/// </summary>
	public static FInt CreateFromDoubleNonSim(double Value)
	{
		return Create((long)Math.Round(Value * ONE_RAW));
	}

	/// <summary>
	/// The whole part, rounded toward negative infinity.
	/// </summary>
	public int IntValue
	{
		get { return (int)(RawValue >> SHIFT_AMOUNT); }
	}

	public static explicit operator FInt(int Value)
	{
		return Create((long)Value << SHIFT_AMOUNT);
	}

	public static FInt operator +(FInt One, FInt Other)
	{
		return Create(One.RawValue + Other.RawValue);
	}

	public static FInt operator -(FInt One, FInt Other)
	{
		return Create(One.RawValue - Other.RawValue);
	}

	public static FInt operator *(FInt One, FInt Other)
	{
		return Create((One.RawValue * Other.RawValue) >> SHIFT_AMOUNT);
	}

	public static FInt operator *(int One, FInt Other)
	{
		return Create(One * Other.RawValue);
	}

	public static FInt operator /(FInt One, FInt Other)
	{
		return Create((One.RawValue << SHIFT_AMOUNT) / Other.RawValue);
	}
}
