using System.Text;
using UnityEngine;

/// <summary>
/// The game's drawing calls (Game.renderer). Nothing is drawn at the call: each image, 9-part box or text is
/// queued in the list of its DrawLayer, and DelayedRenderer.RenderAll draws the layers in order through the
/// engine. X and Y are pixels from the top left of the screen, or world pixels when drawing in game units, which
/// are shifted by the viewport. Lines are the 2px imgLine stretched between the points, HalfThickness each side.
/// </summary>
public class UnityRenderer
{
    public static GameImage imgLine = null;
    public static int Debug_NumberOfDrawImageCallsToHonorThisCycle = 0;
    public static int Debug_NumberOfDrawImageCallsLastCycle = 0;
    public static int Debug_NumberOfDrawImageCallsHonoredThisCycle = 0;

    /// <summary>
    /// While set, DiffuseOffsets is added to every colour except that of shaders immune to it (day-night tint).
    /// </summary>
    public bool UseDiffuseOffset = false;
    public Color DiffuseOffsets = Color.black;
    /// <summary>
    /// While set, every colour is multiplied by DiffuseAlternative (the fade of a cross-chunk effect).
    /// </summary>
    public bool BaseUseDiffuseAlternative = false;
    public Color DiffuseAlternative = Color.white;
    public float TextAlpha = 1f;
    public bool UseMiddlingLightingModel = false;
    /// <summary>
    /// Hue shift for the next image drawn only; it is used up by that draw.
    /// </summary>
    public float NextHueShift = 0f;

    /// <summary>
    /// Quads for images whose size has no pool of its own in Game.GetSpriteForImage.
    /// </summary>
    private readonly SpriteObjectList otherSizeSprites = new SpriteObjectList( 1, 0, 1, 0 );

    #region DrawImage
    public void DrawImage( IGameImage Image, int X, int Y, DrawFrom DrawFrom, DrawLayer Layer )
    {
        DrawImage( Image, X, Y, Color.white, ShaderType.Normal, 0f, 0f, DrawFrom, Layer );
    }

    public void DrawImage( IGameImage Image, int X, int Y, Color Diffuse, ShaderType ShaderType, float RotationDegrees, float ZOffset, DrawFrom DrawFrom, DrawLayer Layer )
    {
        DrawImage( Image, X, Y, Diffuse, ShaderType, RotationDegrees, ZOffset, false, false, false, DrawFrom, Layer );
    }

    public void DrawImage( IGameImage Image, int X, int Y, Color Diffuse, ShaderType ShaderType, float RotationDegrees, float ZOffset, bool FlipX, bool FlipY, bool RefreshTexture, DrawFrom DrawFrom, DrawLayer Layer )
    {
        DrawImage( Image, X, Y, Diffuse, ShaderType, RotationDegrees, ZOffset, FlipX, FlipY, RefreshTexture, DrawFrom, null, Layer );
    }

    public void DrawImage( IGameImage Image, int X, int Y, Color Diffuse, ShaderType ShaderType, float RotationDegrees, float ZOffset, bool FlipX, bool FlipY, bool RefreshTexture, DrawFrom DrawFrom, IZenmevelSkews Skews, DrawLayer Layer )
    {
        DrawImageInner( Image, X, Y, Diffuse, ShaderType, RotationDegrees, ZOffset, 1f, 1f, FlipX, FlipY, 0f, 0f, 0f, 0f, UVUseType.None, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, Skews, TileType.None, FadeType.None, Layer );
    }

    public void DrawImage( IGameImage Image, int X, int Y, Color Diffuse, ShaderType ShaderType, float RotationDegrees, float ZOffset, bool FlipX, bool FlipY, float U, float V, float Width, float Height, bool RefreshTexture, UVUseType UVUse, DrawFrom DrawFrom, DrawLayer Layer )
    {
        DrawImage( Image, X, Y, Diffuse, ShaderType, RotationDegrees, ZOffset, FlipX, FlipY, U, V, Width, Height, RefreshTexture, UVUse, DrawFrom, AnchorLocation.Center, Layer );
    }

    public void DrawImage( IGameImage Image, int X, int Y, Color Diffuse, ShaderType ShaderType, float RotationDegrees, float ZOffset, bool FlipX, bool FlipY, float U, float V, float Width, float Height, bool RefreshTexture, UVUseType UVUse, DrawFrom DrawFrom, AnchorLocation RotationAnchor, DrawLayer Layer )
    {
        DrawImageInner( Image, X, Y, Diffuse, ShaderType, RotationDegrees, ZOffset, 1f, 1f, FlipX, FlipY, U, V, Width, Height, UVUse, DrawFrom, RotationAnchor, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, FadeType.None, Layer );
    }

    public void DrawImage( IGameImage Image, int X, int Y, Color Diffuse, ShaderType ShaderType, float RotationDegrees, float ZOffset, bool FlipX, bool FlipY, float U, float V, float Width, float Height, bool RefreshTexture, UVUseType UVUse, DrawFrom DrawFrom, AnchorLocation RotationAnchor, ZenmevelPoint AnchorOffset, IZenmevelSkews Skews, DrawLayer Layer )
    {
        DrawImageInner( Image, X, Y, Diffuse, ShaderType, RotationDegrees, ZOffset, 1f, 1f, FlipX, FlipY, U, V, Width, Height, UVUse, DrawFrom, RotationAnchor, AnchorOffset, Skews, TileType.XY, FadeType.None, Layer );
    }

    public void DrawImage( IGameImage Image, int X, int Y, Color Diffuse, ShaderType ShaderType, float RotationDegrees, float ZOffset, bool FlipX, bool FlipY, float U, float V, float Width, float Height, bool RefreshTexture, UVUseType UVUse, DrawFrom DrawFrom, AnchorLocation RotationAnchor, ZenmevelPoint AnchorOffset, IZenmevelSkews Skews, TileType Tiling, FadeType Fade, DrawLayer Layer )
    {
        DrawImageInner( Image, X, Y, Diffuse, ShaderType, RotationDegrees, ZOffset, 1f, 1f, FlipX, FlipY, U, V, Width, Height, UVUse, DrawFrom, RotationAnchor, AnchorOffset, Skews, Tiling, Fade, Layer );
    }

    public void DrawImage( IGameImage Image, int X, int Y, Color Diffuse, ShaderType ShaderType, float RotationDegrees, float ZOffset, float ScaleX, float ScaleY, bool FlipX, bool FlipY, float U, float V, float Width, float Height, bool RefreshTexture, UVUseType UVUse, DrawFrom DrawFrom, AnchorLocation RotationAnchor, ZenmevelPoint AnchorOffset, IZenmevelSkews Skews, TileType Tiling, FadeType Fade, DrawLayer Layer )
    {
        DrawImageInner( Image, X, Y, Diffuse, ShaderType, RotationDegrees, ZOffset, ScaleX, ScaleY, FlipX, FlipY, U, V, Width, Height, UVUse, DrawFrom, RotationAnchor, AnchorOffset, Skews, Tiling, Fade, Layer );
    }

    public void DrawImageScaled( IGameImage Image, int X, int Y, Color Diffuse, ShaderType ShaderType, float RotationDegrees, float ZOffset, float Scale, DrawFrom DrawFrom, DrawLayer Layer )
    {
        DrawImageScaled( Image, X, Y, Diffuse, ShaderType, RotationDegrees, ZOffset, Scale, false, false, false, DrawFrom, AnchorLocation.Center, Layer );
    }

    public void DrawImageScaled( IGameImage Image, int X, int Y, Color Diffuse, ShaderType ShaderType, float RotationDegrees, float ZOffset, float Scale, bool FlipX, bool FlipY, bool RefreshTexture, DrawFrom DrawFrom, AnchorLocation RotationAnchor, DrawLayer Layer )
    {
        DrawImageInner( Image, X, Y, Diffuse, ShaderType, RotationDegrees, ZOffset, Scale, Scale, FlipX, FlipY, 0f, 0f, 0f, 0f, UVUseType.None, DrawFrom, RotationAnchor, ZenmevelPoint.ZeroZeroPoint, null, TileType.None, FadeType.None, Layer );
    }

    /// <summary>
    /// Width and Height of 0 mean the image's own size; U and V shift the texture (Basic) or also tile it over
    /// Width x Height (ExtendedTiled, along the axes Tiling names); ExtendedStretched stretches the whole image.
    /// Rotation turns the image about RotationAnchor (plus AnchorOffset). An image still loading is skipped.
    /// </summary>
    private void DrawImageInner( IGameImage Image, float X, float Y, Color Diffuse, ShaderType ShaderType, float RotationDegrees, float ZOffset, float ScaleX, float ScaleY,
        bool FlipX, bool FlipY, float U, float V, float Width, float Height, UVUseType UVUse, DrawFrom DrawFrom, AnchorLocation RotationAnchor, ZenmevelPoint AnchorOffset,
        IZenmevelSkews Skews, TileType Tiling, FadeType Fade, DrawLayer Layer )
    {
        float hueShift = this.NextHueShift;
        this.NextHueShift = 0f;
        Debug_NumberOfDrawImageCallsLastCycle++;
        if ( Image == null || Image.CheckIfNeedsToLoad() ) return;
        FinalShaderType finalShader = GetFinalShaderType( ShaderType );
        if ( finalShader == FinalShaderType.DontDrawAtAll ) return;
        int spriteWidth = Image.SpriteWidth;
        int spriteHeight = Image.SpriteHeight;
        if ( spriteWidth <= 0 || spriteHeight <= 0 ) return;
        Debug_NumberOfDrawImageCallsHonoredThisCycle++;

        #region UVs
        Rect uv = new Rect( 0f, 0f, 1f, 1f );
        GameImageIndexer indexer = Image as GameImageIndexer;
        if ( indexer != null ) uv = indexer.UVRect;
        if ( Width <= 0f ) Width = spriteWidth;
        if ( Height <= 0f ) Height = spriteHeight;
        if ( UVUse == UVUseType.Basic || UVUse == UVUseType.ExtendedTiled )
        {
            uv.x += U / spriteWidth * uv.width;
            uv.y -= V / spriteHeight * uv.height;
        }
        if ( UVUse == UVUseType.ExtendedTiled )
        {
            if ( Tiling == TileType.X || Tiling == TileType.XY ) uv.width *= Width / spriteWidth;
            if ( Tiling == TileType.Y || Tiling == TileType.XY ) uv.height *= Height / spriteHeight;
        }
        else if ( UVUse != UVUseType.ExtendedStretched )
        {
            // Without tiling or stretching the image keeps its own size, only scaled.
            Width = spriteWidth;
            Height = spriteHeight;
        }
        #endregion

        float w = Width * ScaleX;
        float h = Height * ScaleY;

        #region Upper left corner on screen
        float left = X, top = Y;
        switch ( DrawFrom )
        {
            case DrawFrom.CenterScreen: left -= w / 2f; top -= h / 2f; break;
            case DrawFrom.BottomCenterScreen: left -= w / 2f; top -= h; break;
            case DrawFrom.UpperLeftGameUnits: left -= Game.Instance.ViewportX; top -= Game.Instance.ViewportY; break;
            case DrawFrom.CenterGameUnits: left -= Game.Instance.ViewportX + w / 2f; top -= Game.Instance.ViewportY + h / 2f; break;
        }
        #endregion

        // Anchor inside the image, from its upper left, in screen pixels.
        float anchorX = w / 2f, anchorY = h / 2f;
        switch ( RotationAnchor )
        {
            case AnchorLocation.Up: anchorY = 0f; break;
            case AnchorLocation.UpLeft: anchorX = 0f; anchorY = 0f; break;
            case AnchorLocation.Down: anchorY = h; break;
            case AnchorLocation.DownLeft: anchorX = 0f; anchorY = h; break;
        }
        anchorX += AnchorOffset.X;
        anchorY += AnchorOffset.Y;

        SpriteObject sprite = Game.Instance.GetSpriteForImage( Image );
        if ( sprite == null ) sprite = this.otherSizeSprites.GetNextSpriteObject();

        // Corners in engine orientation (Y up) relative to the image's lower left, then skewed, turned about the
        // anchor and placed; the screen's top is the engine's ActualHeight.
        Vector3[] v = sprite.Vertices;
        v[0] = new Vector3( 0f, h, 0f );
        v[1] = new Vector3( 0f, 0f, 0f );
        v[2] = new Vector3( w, 0f, 0f );
        v[3] = new Vector3( w, h, 0f );
        if ( Skews != null ) Skews.SkewVertices( ref v, w, h );
        float radians = -RotationDegrees * Mathf.Deg2Rad;
        float cos = Mathf.Cos( radians ), sin = Mathf.Sin( radians );
        float pivotX = anchorX, pivotY = h - anchorY;
        float baseX = left, baseY = Game.Instance.ActualHeight - top - h;
        for ( int i = 0; i < v.Length; i++ )
        {
            float dx = v[i].x - pivotX, dy = v[i].y - pivotY;
            v[i] = new Vector3( baseX + pivotX + dx * cos - dy * sin, baseY + pivotY + dx * sin + dy * cos, -ZOffset );
        }
        sprite.Vertices = v;
        sprite.ApplyVertices();
        sprite.SetUVs( uv, FlipX, FlipY );

        Color color = GetEffectiveColor( Diffuse, ShaderType );
        Color topColor = color;
        if ( Fade == FadeType.Top ) topColor.a = 0f;
        sprite.SetColor( topColor, color );

        DelayedRenderer r = DelayedRenderer.listsByDrawLayer[(int)Layer].GetNextFreeDelayedRenderer();
        r.Image = Image;
        r.Sprite = sprite;
        r.ShaderType = finalShader;
        r.HueShift = hueShift;
    }

    private Color GetEffectiveColor( Color Diffuse, ShaderType ShaderType )
    {
        if ( ShaderType == ShaderType.NormalImmuneToDiffuseOffsets ) return Diffuse;
        if ( this.UseDiffuseOffset )
        {
            Diffuse.r = Mathf.Clamp01( Diffuse.r + this.DiffuseOffsets.r );
            Diffuse.g = Mathf.Clamp01( Diffuse.g + this.DiffuseOffsets.g );
            Diffuse.b = Mathf.Clamp01( Diffuse.b + this.DiffuseOffsets.b );
        }
        if ( this.BaseUseDiffuseAlternative )
            Diffuse *= this.DiffuseAlternative;
        return Diffuse;
    }

    public static FinalShaderType GetFinalShaderType( ShaderType ShaderType )
    {
        switch ( ShaderType )
        {
            case ShaderType.Normal:
            case ShaderType.NormalAffectsLighting:
            case ShaderType.NormalImmuneToDiffuseOffsets:
                return FinalShaderType.Normal;
            case ShaderType.Additive:
            case ShaderType.AdditiveAffectsLighting:
                return FinalShaderType.Additive;
            case ShaderType.PartialBlend: return FinalShaderType.PartialBlend;
            case ShaderType.Multiplicative: return FinalShaderType.Multiplicative;
            case ShaderType.InverseAdditive: return FinalShaderType.InverseAdditive;
            case ShaderType.InverseAdditiveWithAlpha: return FinalShaderType.InverseAdditiveWithAlpha;
            case ShaderType.InverseSubtractive: return FinalShaderType.InverseSubtractive;
            case ShaderType.Experimental: return FinalShaderType.Experimental;
            case ShaderType.HSV: return FinalShaderType.HSV;
            case ShaderType.HSVAdditive: return FinalShaderType.HSVAdditive;
            // Invisible light sources and unset shaders show nothing.
            default: return FinalShaderType.DontDrawAtAll;
        }
    }
    #endregion

    #region Lines
    public void DrawLineHorizontal( int X1, int X2, int Y, float HalfThickness, Color Diffuse, DrawIn DrawIn, DrawLayer Layer )
    {
        DrawLineHorizontal( X1, X2, Y, HalfThickness, Diffuse, ShaderType.Normal, DrawIn, false, Layer );
    }

    public void DrawLineHorizontal( int X1, int X2, int Y, float HalfThickness, Color Diffuse, ShaderType ShaderType, DrawIn DrawIn, bool IsImmuneToDiffuseOffsets, DrawLayer Layer )
    {
        DrawLineAngled( X1, Y, X2, Y, HalfThickness, Diffuse, ShaderType, DrawIn, IsImmuneToDiffuseOffsets, Layer );
    }

    public void DrawLineVertical( int X, int Y1, int Y2, float HalfThickness, Color Diffuse, DrawIn DrawIn, DrawLayer Layer )
    {
        DrawLineVertical( X, Y1, Y2, HalfThickness, Diffuse, ShaderType.Normal, DrawIn, false, Layer );
    }

    public void DrawLineVertical( int X, int Y1, int Y2, float HalfThickness, Color Diffuse, ShaderType ShaderType, DrawIn DrawIn, bool IsImmuneToDiffuseOffsets, DrawLayer Layer )
    {
        DrawLineAngled( X, Y1, X, Y2, HalfThickness, Diffuse, ShaderType, DrawIn, IsImmuneToDiffuseOffsets, Layer );
    }

    public void DrawLineAngled( int X1, int Y1, int X2, int Y2, float HalfThickness, Color Diffuse, DrawIn DrawIn, DrawLayer Layer )
    {
        DrawLineAngled( X1, Y1, X2, Y2, HalfThickness, Diffuse, ShaderType.Normal, DrawIn, false, Layer );
    }

    /// <summary>
    /// The line image stretched from the first point to the second, turned about its start.
    /// </summary>
    private void DrawLineAngled( int X1, int Y1, int X2, int Y2, float HalfThickness, Color Diffuse, ShaderType ShaderType, DrawIn DrawIn, bool IsImmuneToDiffuseOffsets, DrawLayer Layer )
    {
        if ( IsImmuneToDiffuseOffsets ) ShaderType = ShaderType.NormalImmuneToDiffuseOffsets;
        if ( DrawIn == DrawIn.GameUnits )
        {
            X1 -= Game.Instance.ViewportX; X2 -= Game.Instance.ViewportX;
            Y1 -= Game.Instance.ViewportY; Y2 -= Game.Instance.ViewportY;
        }
        float dx = X2 - X1, dy = Y2 - Y1;
        float length = (float)System.Math.Sqrt( dx * dx + dy * dy );
        if ( length <= 0f ) length = 1f;
        float degrees = (float)( System.Math.Atan2( dy, dx ) * 180.0 / System.Math.PI );
        float thickness = HalfThickness * 2f;
        DrawImageInner( imgLine, X1, Y1 - HalfThickness, Diffuse, ShaderType, degrees, 0f, 1f, 1f, false, false, 0f, 0f, length, thickness,
            UVUseType.ExtendedStretched, DrawFrom.UpperLeftScreen, AnchorLocation.UpLeft, ZenmevelPoint.Create( 0, Mathf.RoundToInt( HalfThickness ) ), null, TileType.None, FadeType.None, Layer );
    }
    #endregion

    #region 9-part sprites
    /// <summary>
    /// A box of Width x Height from the definition's image, corners unstretched; UseDefinitionOffsets shifts it
    /// by the definition's offsets.
    /// </summary>
    public void Draw9PartSprite( Sprite9PartMeshDefinition Definition, int X, int Y, int Width, int Height, bool UseDefinitionOffsets, DrawIn DrawIn, Color Diffuse, DrawLayer Layer )
    {
        if ( Definition == null || Definition.Image == null ) return;
        if ( UseDefinitionOffsets )
        {
            X += Definition.OffsetX;
            Y += Definition.OffsetY;
        }
        if ( DrawIn == DrawIn.GameUnits )
        {
            X -= Game.Instance.ViewportX;
            Y -= Game.Instance.ViewportY;
        }
        Delayed9PartSprite.GetNextFree( Layer ).Set( Definition, GetEffectiveColor( Diffuse, ShaderType.Normal ), X, Y, Width, Height );
    }
    #endregion

    #region Text
    public void DrawSpriteText( string Text, int X, int Y, float CharacterSize, Color TextColor, BitmapFontType FontType, DrawIn DrawIn, DrawLayer Layer )
    {
        DrawSpriteText( Text, X, Y, CharacterSize, TextColor, FontType, SpriteText.Alignment_Type.Left, DrawIn, Layer );
    }

    /// <summary>
    /// X and Y are the upper left of the text block; the alignment places each line inside the block.
    /// </summary>
    public void DrawSpriteText( string Text, int X, int Y, float CharacterSize, Color TextColor, BitmapFontType FontType, SpriteText.Alignment_Type Alignment, DrawIn DrawIn, DrawLayer Layer )
    {
        if ( string.IsNullOrEmpty( Text ) || FontType == BitmapFontType.None ) return;
        if ( DrawIn == DrawIn.GameUnits )
        {
            X -= Game.Instance.ViewportX;
            Y -= Game.Instance.ViewportY;
        }
        TextColor.a *= this.TextAlpha;
        if ( this.BaseUseDiffuseAlternative ) TextColor *= this.DiffuseAlternative;
        ZenmevelSize size = MeasureSpriteText( Text, FontType, CharacterSize );
        DelayedSpriteText.GetNextFree( Layer ).SetTextToDisplay( Text, X, Y, size.Width, size.Height, CharacterSize, TextColor, FontType, Alignment );
    }

    /// <summary>
    /// Text word-wrapped to MaxWidth inside a 9-part box with Padding on each side, faded as its display type
    /// fades. The anchor names the point X, Y gives: Down the middle of the box's bottom, DownLeft its lower
    /// left corner. KeepOnScreen moves the box back inside the screen edges.
    /// </summary>
    public void DrawSpriteTextAutosized( string Text, int X, int Y, int MaxWidth, int PaddingX, int PaddingY, AnchorLocation Anchor, Color TextColor, BitmapFontType FontType,
        float CharacterSize, DrawIn DrawIn, NonWindowFadeDisplayType FadeType, bool KeepOnScreen, Sprite9PartMeshDefinition Box, DrawLayer Layer )
    {
        if ( string.IsNullOrEmpty( Text ) ) return;
        if ( DrawIn == DrawIn.GameUnits )
        {
            X -= Game.Instance.ViewportX;
            Y -= Game.Instance.ViewportY;
        }
        ZenmevelSize size = MeasureAndWordWrapSpriteText( ref Text, MaxWidth, FontType, CharacterSize );
        int boxWidth = size.Width + PaddingX * 2;
        int boxHeight = size.Height + PaddingY * 2;
        int left = X, top = Y;
        switch ( Anchor )
        {
            case AnchorLocation.Center: left -= boxWidth / 2; top -= boxHeight / 2; break;
            case AnchorLocation.Up: left -= boxWidth / 2; break;
            case AnchorLocation.Down: left -= boxWidth / 2; top -= boxHeight; break;
            case AnchorLocation.DownLeft: top -= boxHeight; break;
        }
        if ( KeepOnScreen )
        {
            left = Mathf.Clamp( left, 0, Mathf.Max( 0, Game.Instance.ActualWidth - boxWidth ) );
            top = Mathf.Clamp( top, 0, Mathf.Max( 0, Game.Instance.ActualHeight - boxHeight ) );
        }
        if ( Box != null )
            Draw9PartSprite( Box, left, top, boxWidth, boxHeight, true, DrawIn.ScreenUnits, NonWindowFadeDisplayTypeData.Fade( FadeType, Color.white ), Layer );
        DrawSpriteText( Text, left + PaddingX, top + PaddingY, CharacterSize, NonWindowFadeDisplayTypeData.Fade( FadeType, TextColor ), FontType, DrawIn.ScreenUnits, Layer );
    }

    /// <summary>
    /// Width of the longest line and height of all lines, by the font's character widths.
    /// </summary>
    public ZenmevelSize MeasureSpriteText( string Text, BitmapFontType FontType, float CharacterSize )
    {
        return SpriteText.MeasureText( Text, FontType, CharacterSize );
    }

    /// <summary>
    /// Breaks Text into lines no wider than MaxWidth, at spaces where it can (a word wider than the width keeps a
    /// line of its own), writes the broken text back and returns its size. Existing line breaks stay.
    /// </summary>
    public ZenmevelSize MeasureAndWordWrapSpriteText( ref string Text, float MaxWidth, BitmapFontType FontType, float CharacterSize )
    {
        if ( string.IsNullOrEmpty( Text ) ) return ZenmevelSize.Create( 0, 0 );
        StringBuilder result = new StringBuilder( Text.Length + 8 );
        string[] lines = Text.Split( '\n' );
        float spaceWidth = SpriteText.GetCharacterWidth( FontType, ' ', CharacterSize );
        for ( int l = 0; l < lines.Length; l++ )
        {
            if ( l > 0 ) result.Append( '\n' );
            string[] words = lines[l].Split( ' ' );
            float lineWidth = 0f;
            for ( int w = 0; w < words.Length; w++ )
            {
                float wordWidth = SpriteText.MeasureText( words[w], FontType, CharacterSize ).Width;
                if ( w > 0 )
                {
                    if ( lineWidth + spaceWidth + wordWidth > MaxWidth )
                    {
                        result.Append( '\n' );
                        lineWidth = 0f;
                    }
                    else
                    {
                        result.Append( ' ' );
                        lineWidth += spaceWidth;
                    }
                }
                result.Append( words[w] );
                lineWidth += wordWidth;
            }
        }
        Text = result.ToString();
        return SpriteText.MeasureText( Text, FontType, CharacterSize );
    }
    #endregion
}
