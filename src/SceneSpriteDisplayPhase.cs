/// <summary>
/// One stretch of a cutscene sprite's movement: where and how it starts, and for how long. The values glide
/// toward the next phase's starting values over Duration seconds (see SceneSpriteDisplay).
/// </summary>
public class SceneSpriteDisplayPhase
{
    /// <summary>
    /// Seconds the phase lasts. A zero duration makes GetPhase report Fraction 1, and
    /// GetAverageSpeed return 0. Example: durations 2 and 3 with looping give a total of 5, so
    /// second 6 wraps to 1, which falls in the first phase at Fraction 0.5.
    /// </summary>
    public readonly float Duration;
    /// <summary>
    /// The last phase keeps its location, since it has no next phase to glide toward.
    /// </summary>
    public readonly ZenmevelPoint StartingLocation;
    /// <summary>
    /// Wave types add sin(Fraction·2π)·magnitude pixels, one full cycle per phase. With magnitude
    /// 10, Fraction 0.25 adds 10, and the offset is back to 0 at the phase end.
    /// </summary>
    public readonly SceneSpriteMovementType MovementType;
    public readonly int SpecialMovementMaximumMagnitude;
    public readonly float StartingAlpha;
    public readonly float StartingRotationDegrees;
    /// <summary>
    /// The rotation anchor and the flips are not interpolated, so they switch at the phase
    /// boundary.
    /// </summary>
    public readonly AnchorLocation RotationAnchorType;
    public readonly float StartingHorizontalScale;
    public readonly float StartingVerticalScale;
    public readonly bool FlipHorizontally;
    public readonly bool FlipVertically;
    /// <summary>
    /// UV sizes are stored as ints but blend as floats between phases.
    /// </summary>
    public readonly int StartingUVWidth;
    public readonly int StartingUVHeight;
    public readonly ZenmevelPoint StartingUV;

    public SceneSpriteDisplayPhase( float Duration, ZenmevelPoint StartingLocation, SceneSpriteMovementType MovementType, int SpecialMovementMaximumMagnitude, float StartingAlpha,
        float StartingRotationDegrees, AnchorLocation RotationAnchorType, float StartingHorizontalScale, float StartingVerticalScale, bool FlipHorizontally,
        bool FlipVertically, int StartingUVWidth, int StartingUVHeight, ZenmevelPoint StartingUV )
    {
        this.Duration = Duration;
        this.StartingLocation = StartingLocation;
        this.MovementType = MovementType;
        this.SpecialMovementMaximumMagnitude = SpecialMovementMaximumMagnitude;
        this.StartingAlpha = StartingAlpha;
        this.StartingRotationDegrees = StartingRotationDegrees;
        this.RotationAnchorType = RotationAnchorType;
        this.StartingHorizontalScale = StartingHorizontalScale;
        this.StartingVerticalScale = StartingVerticalScale;
        this.FlipHorizontally = FlipHorizontally;
        this.FlipVertically = FlipVertically;
        this.StartingUVWidth = StartingUVWidth;
        this.StartingUVHeight = StartingUVHeight;
        this.StartingUV = StartingUV;
    }
}
