using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A text mesh in one bitmap font: one quad per character, laid out from the upper left of the block (vertex Y
/// grows downward as negative values), each line placed by the alignment inside the block's width. The font image
/// is a 16 x 16 grid of character cells in code order (Images/Fonts/NAME); characters advance by the font's
/// fixed width, which measuring (MeasureText, behind UnityRenderer.MeasureSpriteText) uses too. Inline colour tags "[#rrggbb]" colour
/// what follows and take no room.
/// </summary>
public class SpriteText
{
    public enum Alignment_Type
    {
        Left,
        Center,
        Right
    }

    #region Font metrics
    /// <summary>
    /// Advance of one character as a share of the character size, by BitmapFontType.
    /// </summary>
    private static readonly float[] characterWidthFactor = BuildWidthTable();
    private const float LINE_HEIGHT_FACTOR = 1.25f;

    private static float[] BuildWidthTable()
    {
        float[] table = new float[(int)BitmapFontType.Length];
        for ( int i = 0; i < table.Length; i++ )
            table[i] = 0.55f;
        table[(int)BitmapFontType.SommetBlackSmallPlain] = 0.5f;
        table[(int)BitmapFontType.SommetLight] = 0.5f;
        table[(int)BitmapFontType.CasinoHandwriting] = 0.5f;
        table[(int)BitmapFontType.PhantomLordOutline] = 0.6f;
        table[(int)BitmapFontType.Duel] = 0.6f;
        return table;
    }

    public static float GetCharacterWidth( BitmapFontType FontType, char Character, float CharacterSize )
    {
        if ( FontType == BitmapFontType.None ) return 0f;
        return characterWidthFactor[(int)FontType] * CharacterSize;
    }

    public static float GetLineHeight( BitmapFontType FontType, float CharacterSize )
    {
        return CharacterSize * LINE_HEIGHT_FACTOR;
    }

    /// <summary>
    /// Width of the longest line and height of all lines.
    /// </summary>
    public static ZenmevelSize MeasureText( string Text, BitmapFontType FontType, float CharacterSize )
    {
        if ( string.IsNullOrEmpty( Text ) ) return ZenmevelSize.Create( 0, 0 );
        float widest = 0f, current = 0f;
        int lines = 1;
        for ( int i = 0; i < Text.Length; i++ )
        {
            if ( Text[i] == '\n' )
            {
                lines++;
                current = 0f;
                continue;
            }
            int tagLength = GetColorTagLength( Text, i );
            if ( tagLength > 0 )
            {
                i += tagLength - 1;
                continue;
            }
            current += GetCharacterWidth( FontType, Text[i], CharacterSize );
            if ( current > widest ) widest = current;
        }
        return ZenmevelSize.Create( Mathf.CeilToInt( widest ), Mathf.CeilToInt( lines * GetLineHeight( FontType, CharacterSize ) ) );
    }

    /// <summary>
    /// Length of a "[#rrggbb]" tag starting at Index, or 0.
    /// </summary>
    public static int GetColorTagLength( string Text, int Index )
    {
        if ( Index + 9 > Text.Length || Text[Index] != '[' || Text[Index + 1] != '#' || Text[Index + 8] != ']' ) return 0;
        for ( int i = Index + 2; i < Index + 8; i++ )
            if ( !System.Uri.IsHexDigit( Text[i] ) ) return 0;
        return 9;
    }
    #endregion

    public GameImage fontImage = null;
    public Mesh mesh = null;
    public bool hasEverSetPixelToUV = false;
    /// <summary>
    /// Characters outside the font's 256 cells are left out of the layout rather than drawn as blanks.
    /// </summary>
    public bool removeUnsupportedCharacters = true;

    private BitmapFontType fontType = BitmapFontType.None;
    private float characterSize = 12f;
    private Color color = Color.white;
    private Alignment_Type alignment = Alignment_Type.Left;
    private string text = null;

    private readonly List<Vector3> vertices = new List<Vector3>();
    private readonly List<Vector2> uvs = new List<Vector2>();
    private readonly List<Color> colors = new List<Color>();
    private readonly List<int> triangles = new List<int>();

    /// <summary>
    /// The setters return whether the value changed; LayoutNow lays the text out again at once.
    /// </summary>
    public bool SetFont( BitmapFontType FontType, bool LayoutNow )
    {
        if ( this.fontType == FontType && this.fontImage != null ) return false;
        this.fontType = FontType;
        this.fontImage = Game.Instance.LoadImage( "Fonts/" + FontType, 512, CompressionType.None, TextureWrapMode.Clamp );
        this.fontImage.QueueForLoading();
        this.hasEverSetPixelToUV = false;
        if ( LayoutNow ) this.LayoutText( this.removeUnsupportedCharacters );
        return true;
    }

    public bool SetCharacterSize( float CharacterSize, bool LayoutNow )
    {
        if ( this.characterSize == CharacterSize ) return false;
        this.characterSize = CharacterSize;
        if ( LayoutNow ) this.LayoutText( this.removeUnsupportedCharacters );
        return true;
    }

    public bool SetColor( Color TextColor, bool LayoutNow )
    {
        if ( this.color == TextColor ) return false;
        this.color = TextColor;
        if ( LayoutNow ) this.LayoutText( this.removeUnsupportedCharacters );
        return true;
    }

    public bool SetAlignment( Alignment_Type Alignment, bool LayoutNow )
    {
        if ( this.alignment == Alignment ) return false;
        this.alignment = Alignment;
        if ( LayoutNow ) this.LayoutText( this.removeUnsupportedCharacters );
        return true;
    }

    /// <summary>
    /// Lays the text out when it differs from the last; true when it did.
    /// </summary>
    public bool SetText( string Text )
    {
        if ( this.text == Text ) return false;
        this.text = Text;
        this.LayoutText( this.removeUnsupportedCharacters );
        return true;
    }

    public void EnsureHasBeenStarted()
    {
        if ( this.mesh == null )
            this.mesh = new Mesh();
    }

    /// <summary>
    /// Once the font image has loaded the layout is made again for it (the cells are shares of the image).
    /// </summary>
    public void SetPixelToUV()
    {
        if ( this.fontImage == null || this.fontImage.Texture == null ) return;
        this.hasEverSetPixelToUV = true;
        this.LayoutText( this.removeUnsupportedCharacters );
    }

    public void LayoutText( bool RemoveUnsupportedCharacters )
    {
        this.EnsureHasBeenStarted();
        vertices.Clear(); uvs.Clear(); colors.Clear(); triangles.Clear();
        if ( !string.IsNullOrEmpty( this.text ) && this.fontType != BitmapFontType.None )
        {
            string[] lines = this.text.Split( '\n' );
            float blockWidth = MeasureText( this.text, this.fontType, this.characterSize ).Width;
            float lineHeight = GetLineHeight( this.fontType, this.characterSize );
            float cell = 1f / 16f;
            for ( int l = 0; l < lines.Length; l++ )
            {
                string line = lines[l];
                float x = 0f;
                float lineWidth = MeasureText( line, this.fontType, this.characterSize ).Width;
                if ( this.alignment == Alignment_Type.Center ) x = ( blockWidth - lineWidth ) / 2f;
                else if ( this.alignment == Alignment_Type.Right ) x = blockWidth - lineWidth;
                float top = -l * lineHeight;
                Color current = this.color;
                for ( int i = 0; i < line.Length; i++ )
                {
                    int tagLength = GetColorTagLength( line, i );
                    if ( tagLength > 0 )
                    {
                        Color tagColor;
                        if ( ParseHexColor( line.Substring( i + 2, 6 ), out tagColor ) )
                        {
                            tagColor.a = this.color.a;
                            current = tagColor;
                        }
                        i += tagLength - 1;
                        continue;
                    }
                    char c = line[i];
                    float advance = GetCharacterWidth( this.fontType, c, this.characterSize );
                    if ( c > 255 && RemoveUnsupportedCharacters ) continue;
                    if ( c != ' ' )
                    {
                        int code = c > 255 ? '?' : c;
                        float u = ( code % 16 ) * cell;
                        float v = 1f - ( code / 16 + 1 ) * cell;
                        int start = vertices.Count;
                        vertices.Add( new Vector3( x, top, 0f ) );
                        vertices.Add( new Vector3( x, top - this.characterSize, 0f ) );
                        vertices.Add( new Vector3( x + advance, top - this.characterSize, 0f ) );
                        vertices.Add( new Vector3( x + advance, top, 0f ) );
                        uvs.Add( new Vector2( u, v + cell ) );
                        uvs.Add( new Vector2( u, v ) );
                        uvs.Add( new Vector2( u + cell, v ) );
                        uvs.Add( new Vector2( u + cell, v + cell ) );
                        for ( int k = 0; k < 4; k++ ) colors.Add( current );
                        triangles.Add( start ); triangles.Add( start + 3 ); triangles.Add( start + 1 );
                        triangles.Add( start + 3 ); triangles.Add( start + 2 ); triangles.Add( start + 1 );
                    }
                    x += advance;
                }
            }
        }
        this.mesh.Clear();
        this.mesh.vertices = vertices.ToArray();
        this.mesh.uv = uvs.ToArray();
        this.mesh.colors = colors.ToArray();
        this.mesh.triangles = triangles.ToArray();
        this.mesh.RecalculateBounds();
    }

    private static bool ParseHexColor( string Hex, out Color Result )
    {
        int value;
        if ( !int.TryParse( Hex, System.Globalization.NumberStyles.HexNumber, null, out value ) )
        {
            Result = Color.white;
            return false;
        }
        Result = new Color( ( ( value >> 16 ) & 255 ) / 255f, ( ( value >> 8 ) & 255 ) / 255f, ( value & 255 ) / 255f, 1f );
        return true;
    }
}
