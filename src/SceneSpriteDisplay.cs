using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sprite moving through a cutscene segment: an animation or a single image, and its phases. At a given second
/// the current phase is found and each value is interpolated from that phase's start toward the next phase's
/// start; the last phase holds its values (or the whole movement starts over when it loops). Wave movement adds a
/// sine offset of up to SpecialMovementMaximumMagnitude pixels.
/// </summary>
public class SceneSpriteDisplay
{
    public readonly List<SceneSpriteDisplayPhase> Phases = new List<SceneSpriteDisplayPhase>();
    public readonly GameImageAnimator Animator;
    public readonly GameImage SourceImage;
    public readonly bool LoopsMovement;
    public bool InTransition = false;
    public Vector2 TransitionalCoordinates;
    public Vector2 LastCoordinatesDrawnAt;

    public SceneSpriteDisplay( GameImageAnimator Animator, GameImage SourceImage, bool LoopsMovement )
    {
        this.Animator = Animator;
        this.SourceImage = SourceImage;
        this.LoopsMovement = LoopsMovement;
    }

    public IGameImage CurrentImage
    {
        get { return this.Animator != null ? this.Animator.Image : this.SourceImage; }
    }

    /// <summary>
    /// Moves the animation on to its frame for now.
    /// </summary>
    public void SetAnimationIfAny()
    {
        if ( this.Animator != null )
            this.Animator.UpdateNonSim();
    }

    public void PreloadImages()
    {
        if ( this.Animator != null )
            this.Animator.PreloadAllImages();
        if ( this.SourceImage != null )
            this.SourceImage.QueueForLoading();
    }

    public void ClearTransitionalData()
    {
        this.InTransition = false;
        this.TransitionalCoordinates = new Vector2( 0f, 0f );
        this.LastCoordinatesDrawnAt = new Vector2( 0f, 0f );
    }

    /// <summary>
    /// Two displays share a resource when they show the same animation path or the same image.
    /// </summary>
    public bool GetUsesSameResourceAs( SceneSpriteDisplay Other )
    {
        if ( Other == null ) return false;
        if ( this.Animator != null && Other.Animator != null ) return this.Animator.Name == Other.Animator.Name;
        return this.Animator == null && Other.Animator == null && this.SourceImage != null && this.SourceImage == Other.SourceImage;
    }

    /// <summary>
    /// The current phase and how far through it Second is (0 to 1); null when there are no phases.
    /// </summary>
    private SceneSpriteDisplayPhase GetPhase( float Second, out SceneSpriteDisplayPhase Next, out float Fraction )
    {
        Next = null;
        Fraction = 0f;
        if ( this.Phases.Count == 0 ) return null;
        float total = 0f;
        for ( int i = 0; i < this.Phases.Count; i++ )
            total += this.Phases[i].Duration;
        if ( this.LoopsMovement && total > 0f )
            Second = Second % total;
        float start = 0f;
        for ( int i = 0; i < this.Phases.Count; i++ )
        {
            SceneSpriteDisplayPhase phase = this.Phases[i];
            if ( Second < start + phase.Duration && i + 1 < this.Phases.Count )
            {
                Next = this.Phases[i + 1];
                Fraction = phase.Duration > 0f ? ( Second - start ) / phase.Duration : 1f;
                return phase;
            }
            start += phase.Duration;
        }
        return this.Phases[this.Phases.Count - 1];
    }

    private float Interpolate( float Second, System.Func<SceneSpriteDisplayPhase, float> Value, float Default )
    {
        SceneSpriteDisplayPhase next;
        float fraction;
        SceneSpriteDisplayPhase phase = this.GetPhase( Second, out next, out fraction );
        if ( phase == null ) return Default;
        if ( next == null ) return Value( phase );
        return Mathf.Lerp( Value( phase ), Value( next ), fraction );
    }

    public Vector2 GetPosition( float Second )
    {
        SceneSpriteDisplayPhase next;
        float fraction;
        SceneSpriteDisplayPhase phase = this.GetPhase( Second, out next, out fraction );
        if ( phase == null ) return new Vector2( 0f, 0f );
        Vector2 position = new Vector2( this.Interpolate( Second, p => p.StartingLocation.X, 0f ), this.Interpolate( Second, p => p.StartingLocation.Y, 0f ) );
        float wave = Mathf.Sin( fraction * Mathf.PI * 2f ) * phase.SpecialMovementMaximumMagnitude;
        if ( phase.MovementType == SceneSpriteMovementType.TRIGONOMETRIC_WAVE_X || phase.MovementType == SceneSpriteMovementType.TRIGONOMETRIC_WAVE_BOTH )
            position.x += wave;
        if ( phase.MovementType == SceneSpriteMovementType.TRIGONOMETRIC_WAVE_Y || phase.MovementType == SceneSpriteMovementType.TRIGONOMETRIC_WAVE_BOTH )
            position.y += wave;
        return position;
    }

    /// <summary>
    /// Pixels per frame (at 60 frames a second) the sprite covers in its current phase; 0 when it stands still.
    /// </summary>
    public float GetAverageSpeed( float Second )
    {
        SceneSpriteDisplayPhase next;
        float fraction;
        SceneSpriteDisplayPhase phase = this.GetPhase( Second, out next, out fraction );
        if ( phase == null || next == null || phase.Duration <= 0f ) return 0f;
        float dx = next.StartingLocation.X - phase.StartingLocation.X;
        float dy = next.StartingLocation.Y - phase.StartingLocation.Y;
        return (float)System.Math.Sqrt( dx * dx + dy * dy ) / phase.Duration / 60f;
    }

    public float GetAlpha( float Second ) { return this.Interpolate( Second, p => p.StartingAlpha, 1f ); }
    public float GetRotation( float Second ) { return this.Interpolate( Second, p => p.StartingRotationDegrees, 0f ); }
    public float GetHorizontalScale( float Second ) { return this.Interpolate( Second, p => p.StartingHorizontalScale, 1f ); }
    public float GetVerticalScale( float Second ) { return this.Interpolate( Second, p => p.StartingVerticalScale, 1f ); }
    public float GetUVWidth( float Second ) { return this.Interpolate( Second, p => p.StartingUVWidth, 0f ); }
    public float GetUVHeight( float Second ) { return this.Interpolate( Second, p => p.StartingUVHeight, 0f ); }

    public Vector2 GetUVOffset( float Second )
    {
        return new Vector2( this.Interpolate( Second, p => p.StartingUV.X, 0f ), this.Interpolate( Second, p => p.StartingUV.Y, 0f ) );
    }

    public AnchorLocation GetRotationAnchor( float Second )
    {
        SceneSpriteDisplayPhase next;
        float fraction;
        SceneSpriteDisplayPhase phase = this.GetPhase( Second, out next, out fraction );
        return phase == null ? AnchorLocation.Center : phase.RotationAnchorType;
    }

    public bool GetFlipHorizontally( float Second )
    {
        SceneSpriteDisplayPhase next;
        float fraction;
        SceneSpriteDisplayPhase phase = this.GetPhase( Second, out next, out fraction );
        return phase != null && phase.FlipHorizontally;
    }

    public bool GetFlipVertically( float Second )
    {
        SceneSpriteDisplayPhase next;
        float fraction;
        SceneSpriteDisplayPhase phase = this.GetPhase( Second, out next, out fraction );
        return phase != null && phase.FlipVertically;
    }
}
