using System;
using UnityEngine;

/// <summary>
/// This is a struct that stores a pair of ints; specifically, a width and height.  
/// By convention, we've tended to use it to store WIDTH and HEIGHT, but, technically, it could store anything, really.  
/// Hence why it's generally self-documenting when naming the variable that uses it.  
/// Put another way, this is just a (width,height) pair, in a way that's cheaper for memory and GC than a class
/// </summary>
public struct ZenmevelSize
{ 
  /// <summary>
  /// Value type, so assigning or passing a size copies it and the copy can be changed without
  /// touching the original.
  /// </summary>
  public int Width;
  public int Height;
  public static ZenmevelSize Create( int Width, int Height )
  {
    ZenmevelSize Size;
    Size.Width = Width;
    Size.Height = Height;
    return Size;
  }
  public override string ToString()
  {
    return String.Format( "({0},{1})", Width, Height );
  }
  /// <summary>
  /// Not readonly, so any code can overwrite this shared value.
  /// </summary>
  public static ZenmevelSize ZeroZeroInstance = Create( 0, 0 );
}
/// <summary>
/// This is most similar to a .Net Rectangle.  It's a struct that stores 4 ints, being the left, top, width, and height.
/// </summary>
public struct ZenmevelRectangle
{
  public int X;
  public int Y;
  public int Width;
  public int Height;

  public static ZenmevelRectangle Create( int X, int Y, int Width, int Height )
  {
    ZenmevelRectangle Rect;
    Rect.X = X;
    Rect.Y = Y;
    Rect.Width = Width;
    Rect.Height = Height;
    return Rect;
  }
  public static ZenmevelRectangle Create( Rect UnityRect )
  {
    // The casts truncate toward zero; e.g. x 10.7 becomes 10 and x -0.5 becomes 0.
    return Create( (int)UnityRect.x, (int)UnityRect.y, (int)UnityRect.width, (int)UnityRect.height );
  }

  public ZenmevelPoint CalculateCenterPoint()
  {
    ZenmevelPoint Point;
    // Half sizes use a shift, which rounds down: width 5 gives 2, and width -5 gives -3 rather
    // than -2.
    Point.X = X + ( Width >> 1 );
    Point.Y = Y + ( Height >> 1 );
    return Point;
  }
  public ZenmevelPoint CalculateBottomCenterPoint( int ExtraYOffset )
  {
    ZenmevelPoint Point;
    Point.X = X + ( Width >> 1 );
    Point.Y = Y + Height + ExtraYOffset;
    return Point;
  }
  public ZenmevelPoint CalculateTopCenterPoint()
  {
    ZenmevelPoint Point;
    Point.X = X + ( Width >> 1 );
    Point.Y = Y;
    return Point;
  }

  public int Right
  {
    get
    {
      return X + Width;
    }
  }
  public int Left
  {
    get
    {
      return X;
    }
  }

  public int Bottom
  {
    get
    {
      return Y + Height;
    }
  }
  public int Top
  {
    get
    {
      return Y;
    }
  }

  public int CenterY
  {
    get
    {
      return Y + ( Height >> 1 );
    }
  }
  public int CenterX
  {
    get
    {
      return X + ( Width >> 1 );
    }
  }

  /// <summary>
  /// Edges are inclusive on every side, so (X + Width, Y) counts as inside; rectangles with zero or
  /// negative width or height contain nothing.
  /// </summary>
  public bool ContainsPoint( int X, int Y )
  {
    if ( X < Left ) return false;
    if ( X > Right ) return false;
    if ( Y < Top ) return false;
    if ( Y > Bottom ) return false;

    if ( !( Width > 0 ) ) return false;
    if ( !( Height > 0 ) ) return false;

    return true;
  }

  public bool ContainsPoint( ZenmevelPoint ZenmevelPoint )
  {
    return ContainsPoint( ZenmevelPoint.X, ZenmevelPoint.Y );
  }
  public bool IntersectsWith( ZenmevelRectangle Rect )
  {
    ZenmevelRectangle FinalRect = GetIntersectionWith( Rect );
    // Rectangles that only share an edge give a zero-width intersection and so do not count as
    // intersecting.
    return FinalRect.Width > 0 && FinalRect.Height > 0;
  }
  /// <summary>
  /// Note that if this returns true, the crappy way that edges work doesn't mean that you're necessarily guaranteed a nonzero width and height
  /// </summary>
  private bool BasicIntersectionTest( ZenmevelRectangle Rect )
  {
    // Strict comparisons, so touching edges fail here and the intersection size stays positive.
    if ( !( Rect.X < Right ) ) return false; //left of my rect is actually further right than my right edge
    if ( !( Rect.Right > X ) ) return false; //right of my rect is actually further left than my left edge

    if ( !( Rect.Y < Bottom ) ) return false; //top of my rect is actually further down than my bottom edge
    if ( !( Rect.Bottom > Y ) ) return false; //bottom of my rect is actually higher than my top edge

    return true;
  }
  public ZenmevelRectangle GetIntersectionWith( ZenmevelRectangle Rect )
  {
    ZenmevelRectangle retval;
    if ( !BasicIntersectionTest( Rect ) )
    {
      // No overlap returns an all-zero rectangle, whose origin sits at (0,0) rather than near
      // either input.
      retval.X = retval.Y = retval.Width = retval.Height = 0;
      return retval;
    }

    retval.X = X > Rect.X ? X : Rect.X; //the far one between the two lefts
    retval.Y = Y > Rect.Y ? Y : Rect.Y;

    // Example: (0,0,50,50) with (30,10,40,10) gives X 30, Y 10, width 50-30=20, height 20-10=10.
    retval.Width = ( ( Right < Rect.Right ? Right : Rect.Right ) ) - retval.X; //the near one between the two rights
    retval.Height = ( ( Bottom < Rect.Bottom ? Bottom : Rect.Bottom ) ) - retval.Y; //the near one between the two bottoms

    return retval;
  }
  public ZenmevelRectangle GetUnionWith( ZenmevelRectangle Other )
  {
    int MyLeft = X < Other.X ? X : Other.X;
    int MyTop = Y < Other.Y ? Y : Other.Y;
    int MyRight = Right > Other.Right ? Right : Other.Right;
    int MyBottom = Bottom > Other.Bottom ? Bottom : Other.Bottom;
    ZenmevelRectangle retval;
    retval.X = MyLeft;
    retval.Y = MyTop;
    // The union is the bounding box and also covers the gap between the rectangles; (0,0,10,10)
    // with (20,0,10,10) gives width 30.
    retval.Width = MyRight - MyLeft;
    retval.Height = MyBottom - MyTop;

    return retval;
  }

  /// <summary>
  /// This combines the minimum and maximum X values of the two rectangles, but leaves the Y and height of THIS rectangle in place!
  /// For example:
  /// if the Rectangle is ( 0, 0, 50, 50 ) and the Other is ( 60, 0, 20, 20 ), the result would be ( 0, 0, 80, 50 )
  /// Meaning, it extended the first rectangle to the left side of the second, and to the right side of the second.
  /// But, because the other's top/bottom are higher than this rectangle's top/bottom, it didn't touch *those* coordinates.
  /// </summary>
  public ZenmevelRectangle ExtendHorizontallyToCoverAreaOf( ZenmevelRectangle Other )
  {
    int MyLeft = X < Other.X ? X : Other.X;
    int MyRight = Right > Other.Right ? Right : Other.Right;
    ZenmevelRectangle retval;
    retval.X = MyLeft;
    retval.Y = Y;
    retval.Width = MyRight - MyLeft;
    retval.Height = Height;

    return retval;
  }

  public ZenmevelRectangle ExpandInAllDirections( int Amount )
  {
    ZenmevelRectangle retval = this;

    retval.X -= Amount;
    retval.Y -= Amount;
    // Both sides grow, so width increases by twice Amount; Amount 5 turns (10,10,20,20) into
    // (5,5,30,30). A negative Amount shrinks and can leave a negative size.
    retval.Width += Amount << 1;
    retval.Height += Amount << 1;

    return retval;
  }
  public ZenmevelRectangle ExpandInAllDirectionsExceptDown( int Amount )
  {
    ZenmevelRectangle retval = this;

    retval.X -= Amount;
    retval.Y -= Amount;
    retval.Width += Amount << 1;
    // The top moves up by Amount and height grows by only Amount, so the bottom edge stays where
    // it was.
    retval.Height += Amount;

    return retval;
  }
  public ZenmevelRectangle ExpandLeft( int Amount )
  {
    ZenmevelRectangle retval = this;
    retval.X -= Amount;
    retval.Width += Amount;
    return retval;
  }
  public ZenmevelRectangle ExpandRight( int Amount )
  {
    ZenmevelRectangle retval = this;
    retval.Width += Amount;
    return retval;
  }

  public ZenmevelRectangle ExpandUp( int Amount )
  {
    ZenmevelRectangle retval = this;

    retval.Y -= Amount;
    retval.Height += Amount;

    return retval;
  }
  public ZenmevelRectangle ExpandDown( int Amount )
  {
    ZenmevelRectangle retval = this;

    retval.Height += Amount;

    return retval;
  }
  public ZenmevelRectangle ExpandHorizontally( int Amount )
  {
    return ExpandLeft( Amount ).ExpandRight( Amount );
  }
  public ZenmevelRectangle ExpandVertically( int Amount )
  {
    return ExpandUp( Amount ).ExpandDown( Amount );
  }
  public ZenmevelRectangle MoveLeft( int Amount )
  {
    ZenmevelRectangle retval = this;
    retval.X -= Amount;
    return retval;
  }
  public ZenmevelRectangle MoveRight( int Amount )
  {
    ZenmevelRectangle retval = this;
    retval.X += Amount;
    return retval;
  }
  public ZenmevelRectangle MoveUp( int Amount )
  {
    ZenmevelRectangle retval = this;
    retval.Y -= Amount;
    return retval;
  }
  public ZenmevelRectangle MoveDown( int Amount )
  {
    ZenmevelRectangle retval = this;
    retval.Y += Amount;
    return retval;
  }
  /// <summary>
  /// if Other is a more rightward rectangle than this one, this returns the offset that'd be needed to move Other leftward, in order to once again show at least AmountOfRequiredOverlap pixels in common between this and Other 
  /// </summary>
  public int GetXOffsetNeededToHaveHorizontalOverlapWith( ZenmevelRectangle Other, int AmountOfRequiredOverlap )
  {
    if ( Left <= Other.Left )
    {
      // The result is positive and means Other would move left; e.g. this (0,w100) and Other at
      // 150 with overlap 10 gives 160-100=60.
      int ThisIsTooFarLeftOffset = Other.Left + AmountOfRequiredOverlap;
      if ( Right < ThisIsTooFarLeftOffset )
        return ThisIsTooFarLeftOffset - Right;
      else
        return 0; //nothing to do
    }
    else
    {
      int ThisIsTooFarRightOffset = Other.Right - AmountOfRequiredOverlap;
      // Here the result is zero or negative, because this rectangle starts to the right of Other.
      if ( Left > ThisIsTooFarRightOffset )
        return ThisIsTooFarRightOffset - Left;
      else
        return 0; //nothing to do
    }
  }
  /// <summary>
  /// if Other is a lower rectangle than this one, this returns the offset that'd be needed to move Other upwards, in order to once again show at least AmountOfRequiredOverlap pixels in common between this and Other 
  /// </summary>
  public int GetYOffsetNeededToHaveVerticalOverlapWith( ZenmevelRectangle Other, int AmountOfRequiredOverlap )
  {
    if ( Top <= Other.Top )
    {
      int ThisIsTooFarUpOffset = Other.Top + AmountOfRequiredOverlap;
      if ( Bottom < ThisIsTooFarUpOffset )
        return ThisIsTooFarUpOffset - Bottom;
      else
        return 0; //nothing to do
    }
    else
    {
      int ThisIsTooFarDownOffset = Other.Bottom - AmountOfRequiredOverlap;
      if ( Top > ThisIsTooFarDownOffset )
        return ThisIsTooFarDownOffset - Top;
      else
        return 0; //nothing to do
    }
  }

  /// <summary>
  /// Does not override object.Equals, so hashing and boxed comparisons still use the default struct
  /// equality.
  /// </summary>
  public bool Equals( ZenmevelRectangle Other )
  {
    if ( X != Other.X ) return false;
    if ( Y != Other.Y ) return false;
    if ( Width != Other.Width ) return false;
    if ( Height != Other.Height ) return false;
    return true;
  }
  public override string ToString()
  {
    return "{(" + X + "," + Y + "),(" + ( X + Width ) + "," + ( Y + Height ) + "),(W" + Width + ",H" + Height + ")}";
  }
  public static readonly Rect UnityRect_Empty = new Rect( 0, 0, 0, 0 );
  public static bool UnityRect_Intersects( Rect Rectangle1, Rect Rectangle2 )
  {
    // Unlike BasicIntersectionTest, touching edges count as intersecting, so the result can have
    // zero width or height.
    if ( Rectangle2.x > Rectangle1.xMax ) return false;
    if ( Rectangle2.xMax < Rectangle1.x ) return false;
    if ( Rectangle2.y > Rectangle1.yMax ) return false;
    if ( Rectangle2.yMax < Rectangle1.y ) return false;
    return true;
  }
  public static Rect UnityRect_GetIntersection( Rect Rectangle1, Rect Rectangle2 )
  {
    if ( !UnityRect_Intersects( Rectangle1, Rectangle2 ) )
      return UnityRect_Empty;

    Rect ret = new Rect();
    ret.x = Rectangle1.x;
    if ( ret.x < Rectangle2.x )
      ret.x = Rectangle2.x;
    ret.y = Rectangle1.y;
    if ( ret.y < Rectangle2.y )
      ret.y = Rectangle2.y;
    // xMax is set after x, so width comes out as the minimum xMax minus the chosen x.
    ret.xMax = Rectangle1.xMax;
    if ( ret.xMax > Rectangle2.xMax )
      ret.xMax = Rectangle2.xMax;
    ret.yMax = Rectangle1.yMax;
    if ( ret.yMax > Rectangle2.yMax )
      ret.yMax = Rectangle2.yMax;
    return ret;
  }

  public static Rect UnityRect_FromZenmevelRectangle( ZenmevelRectangle Rectangle )
  {
    Rect ret = UnityRect_Empty;
    ret.x = Rectangle.X;
    ret.y = Rectangle.Y;
    ret.width = Rectangle.Width;
    ret.height = Rectangle.Height;
    return ret;
  }
  public static ZenmevelRectangle FromUnityRect( Rect UnityRect )
  {
    ZenmevelRectangle ret;
    // Same truncation as Create(Rect): fractions are dropped toward zero.
    ret.X = (int)UnityRect.x;
    ret.Y = (int)UnityRect.y;
    ret.Width = (int)UnityRect.width;
    ret.Height = (int)UnityRect.height;
    return ret;
  }
  public static Rect UnityRect_Union( Rect Left, Rect Right )
  {
    float MyLeft = Left.xMin < Right.xMin ? Left.xMin : Right.xMin;
    float MyTop = Left.yMin < Right.yMin ? Left.yMin : Right.yMin;
    float MyRight = Left.xMax > Right.xMax ? Left.xMax : Right.xMax;
    float MyBottom = Left.yMax > Right.yMax ? Left.yMax : Right.yMax;

    Rect ret = UnityRect_Empty;
    ret.x = MyLeft;
    ret.y = MyTop;
    ret.width = MyRight - MyLeft;
    ret.height = MyBottom - MyTop;
    return ret;
  }
  /// <summary>
  /// This is a rectangle struct that has 0's everywhere
  /// </summary>
  public static ZenmevelRectangle AllZerosInstance = Create( 0, 0, 0, 0 );
}
