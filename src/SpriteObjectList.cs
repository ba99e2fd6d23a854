using System.Collections.Generic;

/// <summary>
/// Pool of sprite quads of one size (see SpriteObject). GetNextSpriteObject hands out a quad no other draw has
/// since the last render; once DelayedRenderer.RenderAll has drawn them (RenderCycle moves on) the pool starts again
/// from its first quad. It grows when one render needs more.
/// </summary>
public class SpriteObjectList
{
    private readonly int width, halfWidth, height, halfHeight;
    private readonly List<SpriteObject> sprites = new List<SpriteObject>();
    private int nextIndex = 0;
    private int cycleOfLastHandOut = -1;

    /// <summary>
    /// Advanced by DelayedRenderer.RenderAll after each render.
    /// </summary>
    public static int RenderCycle = 0;

    public SpriteObjectList( int Width, int HalfWidth, int Height, int HalfHeight )
    {
        this.width = Width;
        this.halfWidth = HalfWidth;
        this.height = Height;
        this.halfHeight = HalfHeight;
    }

    public SpriteObject GetNextSpriteObject()
    {
        if ( RenderCycle != this.cycleOfLastHandOut )
        {
            this.cycleOfLastHandOut = RenderCycle;
            this.nextIndex = 0;
        }
        if ( this.nextIndex >= this.sprites.Count )
            this.sprites.Add( new SpriteObject( this.width, this.halfWidth, this.height, this.halfHeight ) );
        return this.sprites[this.nextIndex++];
    }
}
