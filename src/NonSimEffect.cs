/*
 * Holds one visual effect's state and advances and draws it each frame. Create copies the type
 * data's animator and the given settings. UpdateNonSim, driven by Time.deltaTime, waits out a show
 * delay, then moves the effect (following an entity, or by velocity with fractional pixels carried
 * over), spins it and advances its animation, returning false when it should be removed. Render
 * turns the shared elapsedFrames into a clamped image index and draws that frame.
 */
using UnityEngine;

/// <summary>
/// One visual effect playing in a chunk (an explosion, sparkles, a glow); not part of the
/// simulation, so each process shows its own.
/// </summary>
public class NonSimEffect
{
    public NonSimEffectTypeData TypeData;
    public OtherAnimator Animator;
    public ZenmevelPoint CurrentLocation;
    public int OffsetAboveForCenter;
    public float VelocityX;
    public float VelocityY;
    public float RotationDegrees;
    public float RotationSpeed;
    public Color DiffuseColor;
    public float FramesPerSecond;
    public bool MirrorOnXAxis;
    public bool MirrorOnYAxis;
    public ShaderType Shader;
    public bool IsLooping;
    public float CurrentScale = 1f;
    public float CurrentAlpha = 1f;
    public long EmittingEntityID = -1;
    /// <summary>
    /// When set, the effect follows this entity, CurrentLocation being kept at its location plus RelativeOffset.
    /// </summary>
    public GameEntity PositionedRelativeToEntity;
    public ZenmevelPoint RelativeOffset;
    public float RemainingTimeToDelayBeforeShow;
    public bool NeedsToDieImmediately;
    private float elapsedFrames;
    private float subPixelX;
    private float subPixelY;

    private NonSimEffect() { }
    public static NonSimEffect Create( NonSimEffectType Type, int OffsetAboveForCenter, ZenmevelPoint Location, float VelocityX, float VelocityY,
        float RotationDegrees, float RotationSpeed, Color DiffuseColor, float FramesPerSecond, bool MirrorOnXAxis, ShaderType Shader,
        bool MirrorOnYAxis, bool IsLooping, float Scale )
    {
        NonSimEffect toReturn = new NonSimEffect();
        toReturn.TypeData = NonSimEffectTypeData.Lookup[(int)Type];
        toReturn.Animator = toReturn.TypeData.ReferenceAnimator;
        toReturn.OffsetAboveForCenter = OffsetAboveForCenter;
        toReturn.CurrentLocation = Location;
        toReturn.VelocityX = VelocityX;
        toReturn.VelocityY = VelocityY;
        toReturn.RotationDegrees = RotationDegrees;
        toReturn.RotationSpeed = RotationSpeed;
        toReturn.DiffuseColor = DiffuseColor;
        toReturn.FramesPerSecond = FramesPerSecond;
        toReturn.MirrorOnXAxis = MirrorOnXAxis;
        toReturn.Shader = Shader;
        toReturn.MirrorOnYAxis = MirrorOnYAxis;
        toReturn.IsLooping = IsLooping;
        toReturn.CurrentScale = Scale;
        // Starting at one means frame zero is never shown, while the pass still ends at the image
        // count.
        if ( toReturn.TypeData.SkipsFirstFrame ) toReturn.elapsedFrames = 1f;
        return toReturn;
    }

    private int GetFrameCount()
    {
        // With no animator or images the count is zero: a looping effect then lives until stopped
        // or killed, and Render draws nothing.
        if ( this.Animator == null || this.Animator.Images == null ) return 0;
        return this.Animator.Images.Length;
    }

    /// <summary>
    /// Lets a looping effect finish its current pass and then end.
    /// </summary>
    public void StopLooping()
    {
        this.IsLooping = false;
    }

    /// <summary>
    /// Advances the effect one frame; false once it has finished or left the chunk.
    /// </summary>
    public bool UpdateNonSim( int ChunkWidth, int ChunkHeight )
    {
        if ( this.NeedsToDieImmediately ) return false;
        float delta = Time.deltaTime;
        // While delayed, the effect neither moves nor animates, and Render skips it.
        if ( this.RemainingTimeToDelayBeforeShow > 0f )
        {
            this.RemainingTimeToDelayBeforeShow -= delta;
            return true;
        }

        if ( this.PositionedRelativeToEntity != null )
        {
            // An effect tied to a removed entity ends with it rather than staying at its last
            // place.
            if ( this.PositionedRelativeToEntity.DoNotSetDirectly_ToBeRemovedNow ) return false;
            this.CurrentLocation = ZenmevelPoint.Create( this.PositionedRelativeToEntity.CurrentLocation.X + this.RelativeOffset.X,
                this.PositionedRelativeToEntity.CurrentLocation.Y + this.RelativeOffset.Y );
        }
        else
        {
            // Pixel fractions carry over between frames, so slow motion still moves. At 30 per
            // second and 0.02 seconds a frame, subPixelX goes 0.6 (no move), then 1.2 (one pixel,
            // 0.2 kept). The int cast truncates toward zero, so negative velocities behave the
            // same way.
            this.subPixelX += this.VelocityX * delta;
            this.subPixelY += this.VelocityY * delta;
            int moveX = (int)this.subPixelX;
            int moveY = (int)this.subPixelY;
            this.subPixelX -= moveX;
            this.subPixelY -= moveY;
            this.CurrentLocation = ZenmevelPoint.Create( this.CurrentLocation.X + moveX, this.CurrentLocation.Y + moveY );
            // Only free-moving effects are culled, and only outside the chunk widened on every
            // side by the type's culling distance.
            if ( this.CurrentLocation.X < -this.TypeData.ViewportCullingDistance || this.CurrentLocation.X > ChunkWidth + this.TypeData.ViewportCullingDistance ||
                 this.CurrentLocation.Y < -this.TypeData.ViewportCullingDistance || this.CurrentLocation.Y > ChunkHeight + this.TypeData.ViewportCullingDistance )
                return false;
        }
        this.RotationDegrees += this.RotationSpeed * delta;

        this.elapsedFrames += this.FramesPerSecond * delta;
        int frames = this.GetFrameCount();
        if ( frames <= 0 ) return this.IsLooping;
        if ( this.elapsedFrames >= frames )
        {
            if ( !this.IsLooping ) return false;
            // Wraps by whole passes so the remainder survives a long frame: with 8 frames, 17.5
            // becomes 1.5.
            this.elapsedFrames -= frames * Mathf.Floor( this.elapsedFrames / frames );
        }
        return true;
    }

    public void Render( UnityRenderer R, DrawLayer Layer )
    {
        if ( this.RemainingTimeToDelayBeforeShow > 0f ) return;
        int frames = this.GetFrameCount();
        if ( frames <= 0 ) return;
        // The clamp keeps the index inside the image array even when elapsedFrames has reached the
        // count.
        int frame = Mathf.Clamp( (int)this.elapsedFrames, 0, frames - 1 );
        IGameImage image = this.Animator.Images[frame];
        if ( image == null ) return;
        // At full alpha the color is used as given; otherwise CurrentAlpha is folded into it.
        Color color = this.CurrentAlpha >= 1f ? this.DiffuseColor : ColorMath.FromAlphaAndColor( this.DiffuseColor, this.CurrentAlpha );
        // The image is centred on the location raised by OffsetAboveForCenter.
        R.DrawImage( image, this.CurrentLocation.X, this.CurrentLocation.Y - this.OffsetAboveForCenter, color, this.Shader,
            this.RotationDegrees, 0f, this.MirrorOnXAxis, this.MirrorOnYAxis, false, DrawFrom.CenterGameUnits, Layer );
    }
}
