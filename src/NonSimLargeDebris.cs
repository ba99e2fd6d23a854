/*
 * Holds the motion and fade of one piece of debris as plain floats. The constructor sets position,
 * spin, gravity and fade rate, and the chainable setters then adjust velocity, scale, opacity and
 * whiteness. Each frame UpdateNonSim advances that state by Time.deltaTime, and Render draws it
 * centred on the rounded position. Y grows downward, so a negative VelocityY moves the debris up
 * and a positive Gravity pulls it down. RemainingTimeToLive is only counted down here; reaching
 * zero stops nothing inside this class.
 */
using UnityEngine;

/// <summary>
/// A large image left behind by something that died or broke (its sprite or its effects), which
/// flies off, spins and fades; not part of the simulation.
/// </summary>
public class NonSimLargeDebris
{
    public IGameImage Image;
    public float X;
    public float Y;
    public bool MirrorOnXAxis;
    public bool MirrorOnYAxis;
    public float RotationDegrees;
    public float RotationSpeed;
    public float Gravity;
    public float VelocityX;
    public float VelocityY;
    public float RemainingTimeToLive;
    public float Scale = 1f;
    public float Opacity = 1f;
    public float Whiteness;
    public float WhitenessFadePerSecond;
    /// <summary>
    /// Opacity lost per second. FadeOutSeconds of 2 gives 0.5, so full opacity is gone after 2
    /// seconds; 0 or less gives no fade at all.
    /// </summary>
    private readonly float fadePerSecond;

    /// <param name="FadeOutSeconds">how long the debris takes to fade away entirely</param>
    public NonSimLargeDebris( IGameImage Image, int X, int Y, bool MirrorOnXAxis, bool MirrorOnYAxis, float RotationDegrees,
        float RotationSpeed, float FadeOutSeconds, float Gravity, float TimeToLive )
    {
        this.Image = Image;
        this.X = X;
        this.Y = Y;
        this.MirrorOnXAxis = MirrorOnXAxis;
        this.MirrorOnYAxis = MirrorOnYAxis;
        this.RotationDegrees = RotationDegrees;
        this.RotationSpeed = RotationSpeed;
        this.Gravity = Gravity;
        this.RemainingTimeToLive = TimeToLive;
        this.fadePerSecond = FadeOutSeconds > 0f ? 1f / FadeOutSeconds : 0f;
    }

    /// <summary>
    /// Sends the debris up at a random speed between the two given, a little to one side, spinning.
    /// </summary>
    public NonSimLargeDebris SetToFlyOffInAnUpwardsDirection( float MinSpeed, float MaxSpeed )
    {
        float speed = Random.Range( MinSpeed, MaxSpeed );
        // The angle is measured from straight up. At 0 degrees VelocityX is 0 and VelocityY is
        // -speed; at 30 degrees and speed 1000 the debris gets about 500 sideways and -866 upward.
        float angle = Random.Range( -30f, 30f ) * Mathf.Deg2Rad;
        this.VelocityX = Mathf.Sin( angle ) * speed;
        this.VelocityY = -Mathf.Cos( angle ) * speed;
        // A spin or gravity set in the constructor is kept. Only zero values get the random spin
        // or the default 2400, under which a launch of 1000 upward peaks after about 0.42 seconds.
        if ( this.RotationSpeed == 0f ) this.RotationSpeed = Random.Range( -360f, 360f );
        if ( this.Gravity == 0f ) this.Gravity = 2400f;
        return this;
    }

    public NonSimLargeDebris SetScale( float Scale )
    {
        this.Scale = Scale;
        return this;
    }

    public NonSimLargeDebris SetOpacity( float Opacity )
    {
        this.Opacity = Opacity;
        return this;
    }

    public NonSimLargeDebris SetWhiteness( float Whiteness, float FadeOutSeconds )
    {
        this.Whiteness = Whiteness;
        // The rate that brings Whiteness to zero in FadeOutSeconds: 1 over 0.5 seconds fades 2 per
        // second.
        this.WhitenessFadePerSecond = FadeOutSeconds > 0f ? Whiteness / FadeOutSeconds : 0f;
        return this;
    }

    public void UpdateNonSim()
    {
        float delta = Time.deltaTime;
        // Gravity is added to velocity before the position moves, so each frame's motion already
        // includes that frame's pull.
        this.VelocityY += this.Gravity * delta;
        this.X += this.VelocityX * delta;
        this.Y += this.VelocityY * delta;
        this.RotationDegrees += this.RotationSpeed * delta;
        this.Opacity -= this.fadePerSecond * delta;
        if ( this.Whiteness > 0f ) this.Whiteness = Mathf.Max( 0f, this.Whiteness - this.WhitenessFadePerSecond * delta );
        this.RemainingTimeToLive -= delta;
        // Fully faded debris has its remaining life cut to zero at once, whatever time was left.
        if ( this.Opacity <= 0f ) this.RemainingTimeToLive = 0f;
    }

    public void Render( UnityRenderer R )
    {
        // Nothing is drawn without an image, or once opacity has reached zero.
        if ( this.Image == null || this.Opacity <= 0f ) return;
        R.DrawImage( this.Image, Mathf.RoundToInt( this.X ), Mathf.RoundToInt( this.Y ), ColorMath.FromAlphaAndColor( ColorMath.White, this.Opacity ),
            ShaderType.Normal, this.RotationDegrees, 0f, this.MirrorOnXAxis, this.MirrorOnYAxis, false, DrawFrom.CenterGameUnits, DrawLayer.PreGUI_FreestandingStuffUnsorted );
    }
}
