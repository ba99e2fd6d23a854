/// <summary>
/// One frame of a KeyframeAnimation: offsets, scale and rotation (each about its anchor), alpha and flips, as read
/// from the animation file or interpolated between keyframes. A new frame is unchanged: full alpha, scale 1.
/// </summary>
public class KeyframeAnimationFrame
{
    public readonly int FrameIndex;
    public FInt XOffset = (FInt)0;
    public FInt YOffset = (FInt)0;
    public FInt ScaleX = (FInt)1;
    public FInt ScaleY = (FInt)1;
    public AnchorLocation ScaleAnchor = AnchorLocation.Center;
    public FInt RotationDegrees = (FInt)0;
    public AnchorLocation RotateAnchor = AnchorLocation.Center;
    public FInt Alpha = (FInt)1;
    public bool FlipX = false;
    public bool FlipY = false;
    public bool DoesMovement = false;
    public bool DoesRotation = false;
    public bool DoesScaling = false;

    public KeyframeAnimationFrame( int FrameIndex )
    {
        this.FrameIndex = FrameIndex;
    }
}
