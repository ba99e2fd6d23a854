/// <summary>
/// Holds a pair of double coordinates with value equality and a "(X,Y)" text form;
/// CalculateCenterOfMass adds half of a height to Y (7 adds 3, via a right shift), changes this
/// value and returns it.
/// </summary>
public struct ZenmevelDoublePoint
{
	public double X;

	public double Y;

	public static ZenmevelDoublePoint ZeroZeroPoint = Create(0.0, 0.0);

	public static ZenmevelDoublePoint Create(double X, double Y)
	{
		ZenmevelDoublePoint result = default(ZenmevelDoublePoint);
		result.X = X;
		result.Y = Y;
		return result;
	}

	public override bool Equals(object obj)
	{
		if (obj == null || !(obj is ZenmevelDoublePoint))
		{
			return false;
		}
		ZenmevelDoublePoint zenmevelDoublePoint = (ZenmevelDoublePoint)obj;
		return X == zenmevelDoublePoint.X && Y == zenmevelDoublePoint.Y;
	}

	public override int GetHashCode()
	{
		return base.GetHashCode();
	}

	public static bool operator ==(ZenmevelDoublePoint one, ZenmevelDoublePoint other)
	{
		if (one.X == other.X)
		{
			return one.Y == other.Y;
		}
		return false;
	}

	public static bool operator !=(ZenmevelDoublePoint one, ZenmevelDoublePoint other)
	{
		if (one.X == other.X)
		{
			return one.Y != other.Y;
		}
		return true;
	}

	public ZenmevelDoublePoint CalculateCenterOfMass(int HeightToCenterOn)
	{
		Y += HeightToCenterOn >> 1;
		return this;
	}

	public override string ToString()
	{
		return "(" + X + "," + Y + ")";
	}
}
