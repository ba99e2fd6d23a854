using UnityEngine;

/// <summary>
/// Text that floats up from a point in the chunk (damage, healing, weakspot hits) and fades out;
/// not part of the simulation.
/// </summary>
public class NonSimFloatingText
{
    public string Text;
    public BitmapFontType Font;
    public float FontSize;
    public float MovementSpeedY;
    public float TimeToLive;
    public float RemainingTimeToLive;
    public DrawLayer Layer;
    public Vector2 LocationCenter;
    public Color Color = ColorMath.White;

    private NonSimFloatingText() { }
    public static NonSimFloatingText Create( string Text, BitmapFontType Font, float FontSize, float MovementSpeedY, float TimeToLive, DrawLayer Layer )
    {
        return new NonSimFloatingText()
        {
            Text = Text,
            Font = Font,
            FontSize = FontSize,
            MovementSpeedY = MovementSpeedY,
            TimeToLive = TimeToLive,
            RemainingTimeToLive = TimeToLive,
            Layer = Layer
        };
    }

    /// <summary>
    /// Moves the text up and counts down its life; false once it has run out.
    /// </summary>
    public bool UpdateNonSim()
    {
        float delta = Time.deltaTime;
        this.RemainingTimeToLive -= delta;
        this.LocationCenter.y -= this.MovementSpeedY * delta;
        return this.RemainingTimeToLive > 0f;
    }

    public ZenmevelSize GetSize( UnityRenderer R )
    {
        return R.MeasureSpriteText( this.Text, this.Font, this.FontSize );
    }

    public void Render( UnityRenderer R )
    {
        // The last third of its life fades the text out.
        float alpha = this.TimeToLive <= 0f ? 1f : Mathf.Clamp01( this.RemainingTimeToLive / ( this.TimeToLive / 3f ) );
        ZenmevelSize size = this.GetSize( R );
        R.DrawSpriteText( this.Text, Mathf.RoundToInt( this.LocationCenter.x ) - ( size.Width >> 1 ), Mathf.RoundToInt( this.LocationCenter.y ) - ( size.Height >> 1 ),
            this.FontSize, ColorMath.FromAlphaAndColor( this.Color, alpha * this.Color.a ), this.Font, DrawIn.GameUnits, this.Layer );
    }
}
