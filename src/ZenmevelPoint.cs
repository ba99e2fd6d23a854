using System;
using UnityEngine;

/// <summary>
/// A struct that stores a pair of ints: an X and a Y position, in pixels or tiles depending on the
/// caller. The file ZenmevelRectangle.cs holds ZenmevelSize and ZenmevelRectangle; this one holds the
/// point itself. (0,0) doubles as "no point found" for some search helpers.
/// </summary>
public struct ZenmevelPoint
{
  public int X;
  public int Y;

  public static ZenmevelPoint Create( int X, int Y )
  {
    ZenmevelPoint Point;
    Point.X = X;
    Point.Y = Y;
    return Point;
  }

  /// <summary>
  /// Not readonly, so any code can overwrite this shared value.
  /// </summary>
  public static ZenmevelPoint ZeroZeroPoint = Create( 0, 0 );

  public Vector2 ToVector2()
  {
    return new Vector2( X, Y );
  }

  public ZenmevelDoublePoint ToZenmevelDoublePoint()
  {
    return ZenmevelDoublePoint.Create( X, Y );
  }

  /// <summary>
  /// Moves Y down onto the last pixel row of the 64-pixel tile it is in (a chunk is its width in
  /// tiles shifted left by 6), where an entity seeded in that tile stands on the tile below, as
  /// Tile.CalculateEntityLowerCentralSeedSpot(1) gives; for example 130 becomes 191 and -1 stays -1.
  /// </summary>
  public void SnapYToTileOffset()
  {
    Y = ( ( Y >> 6 ) << 6 ) + 63;
  }

  public override bool Equals( object obj )
  {
    if ( !( obj is ZenmevelPoint ) )
      return false;
    ZenmevelPoint Other = (ZenmevelPoint)obj;
    return X == Other.X && Y == Other.Y;
  }

  public override int GetHashCode()
  {
    return ( X * 397 ) ^ Y;
  }

  public static bool operator ==( ZenmevelPoint One, ZenmevelPoint Other )
  {
    return One.X == Other.X && One.Y == Other.Y;
  }

  public static bool operator !=( ZenmevelPoint One, ZenmevelPoint Other )
  {
    return One.X != Other.X || One.Y != Other.Y;
  }

  public override string ToString()
  {
    return String.Format( "({0},{1})", X, Y );
  }
}
