using System;

/// <summary>
/// Small maths helpers shared by the simulation: distances, angles (counter-clockwise from east,
/// with positive Y up), rounding, and the FInt constants.
/// </summary>
public static class Mat
{
	public static readonly FInt One = FInt.FromParts(1, 0);

	public static readonly FInt Zero = FInt.FromParts(0, 0);

	public static int ManhattanDistance(int X1, int Y1, int X2, int Y2)
	{
		return Math.Abs(X2 - X1) + Math.Abs(Y2 - Y1);
	}

	public static int ManhattanDistance(ZenmevelPoint First, ZenmevelPoint Second)
	{
		return ManhattanDistance(First.X, First.Y, Second.X, Second.Y);
	}

	/// <summary>
	/// The larger of the two axis distances: cheap, and never more than the true distance.
	/// </summary>
	public static int VeryBasicWrongRange(ZenmevelPoint First, ZenmevelPoint Second)
	{
		return Math.Max(Math.Abs(Second.X - First.X), Math.Abs(Second.Y - First.Y));
	}

	/// <summary>
	/// Straight-line distance to within about 4%, with no square root: (123 * larger + 51 *
	/// smaller) / 128 of the axis distances.
	/// </summary>
	public static int ApproxDistanceBetweenPointsFast(int X1, int Y1, int X2, int Y2)
	{
		return ApproxDistanceBetweenPointsFast(X1, Y1, X2, Y2, -1);
	}

	public static int ApproxDistanceBetweenPointsFast(ZenmevelPoint First, ZenmevelPoint Second)
	{
		return ApproxDistanceBetweenPointsFast(First.X, First.Y, Second.X, Second.Y, -1);
	}

	/// <summary>
	/// As above, but when either axis distance already exceeds MaxRangeOfInterest (if above 0) that
	/// axis distance is returned at once, since the caller only asks whether the points are within
	/// that range.
	/// </summary>
	public static int ApproxDistanceBetweenPointsFast(ZenmevelPoint First, ZenmevelPoint Second, int MaxRangeOfInterest)
	{
		return ApproxDistanceBetweenPointsFast(First.X, First.Y, Second.X, Second.Y, MaxRangeOfInterest);
	}

	private static int ApproxDistanceBetweenPointsFast(int X1, int Y1, int X2, int Y2, int MaxRangeOfInterest)
	{
		long dx = Math.Abs((long)X2 - X1);
		long dy = Math.Abs((long)Y2 - Y1);
		long larger = Math.Max(dx, dy);
		long smaller = Math.Min(dx, dy);
		if (MaxRangeOfInterest > 0 && larger > MaxRangeOfInterest)
		{
			return (int)Math.Min(larger, int.MaxValue);
		}
		return (int)Math.Min((123 * larger + 51 * smaller) >> 7, int.MaxValue);
	}

	public static double AngleBetweenPointsRadiansDouble(double X1, double Y1, double X2, double Y2)
	{
		return Math.Atan2(Y2 - Y1, X2 - X1);
	}

	/// <summary>
	/// The angle from First toward Second.
	/// </summary>
	public static double AngleBetweenPointsRadiansDouble(ZenmevelPoint First, ZenmevelPoint Second)
	{
		return AngleBetweenPointsRadiansDouble(First.X, First.Y, Second.X, Second.Y);
	}

	public static double AngleBetweenPointsDegreesDouble(double X1, double Y1, double X2, double Y2)
	{
		return AngleBetweenPointsRadiansDouble(X1, Y1, X2, Y2) * 180.0 / Math.PI;
	}

	/// <summary>
	/// The point Radius away from Center at AngleDegrees; 0 is due east, 90 straight up.
	/// </summary>
	public static ZenmevelPoint GetPointFromCircleCenterD(ZenmevelPoint Center, int Radius, double AngleDegrees)
	{
		double radians = AngleDegrees * Math.PI / 180.0;
		return ZenmevelPoint.Create(Center.X + (int)Math.Round(Radius * Math.Cos(radians)), Center.Y + (int)Math.Round(Radius * Math.Sin(radians)));
	}

	/// <summary>
	/// Limits a move toward Target so that it stops on Target rather than passing it; moves away
	/// from Target are unchanged.
	/// </summary>
	public static double ClampMovement(double Current, double Target, double Change)
	{
		double distance = Target - Current;
		if (Change > 0 && distance >= 0.0 && Change > distance)
		{
			return distance;
		}
		if (Change < 0 && distance <= 0.0 && Change < distance)
		{
			return distance;
		}
		return Change;
	}

	/// <summary>
	/// Rounds up to the next multiple, so a width sized this way still fits what it was measured
	/// from: 213 to a multiple of 40 is 240, and 200 stays 200.
	/// </summary>
	public static int RoundToMultiple(int Value, int Multiple)
	{
		if (Multiple <= 0)
		{
			return Value;
		}
		return (int)Math.Ceiling((double)Value / Multiple) * Multiple;
	}

	public static FourDirection Opposite(FourDirection Direction)
	{
		switch (Direction)
		{
		case FourDirection.North:
			return FourDirection.South;
		case FourDirection.East:
			return FourDirection.West;
		case FourDirection.South:
			return FourDirection.North;
		case FourDirection.West:
			return FourDirection.East;
		default:
			return Direction;
		}
	}
}
