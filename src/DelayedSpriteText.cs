/*
 * Stores one text draw request and replays it later through a SpriteText the instance owns. An
 * instance is taken per draw layer with GetNextFree and filled with SetTextToDisplay. Render then
 * culls text that is off screen, pushes the stored settings into the sprite, relays out the text
 * when needed, and draws the mesh either immediately or queued at the given Z index. Render also
 * updates counters and the last-material ID held on DelayedRenderer, so consecutive draws share
 * that state.
 */
using UnityEngine;

/// <summary>
/// To render SpriteText safely at any time, you need to have a delayed copy of them, which this is.
/// </summary>
public class DelayedSpriteText
{
    /// <summary>
    /// Takes the next free instance from the list DelayedRenderer keeps for this layer, indexed by
    /// the enum's integer value.
    /// </summary>
    public static DelayedSpriteText GetNextFree( DrawLayer Layer )
    {
        return DelayedRenderer.listsByDrawLayer[(int)Layer].GetNextFreeDelayedSpriteText();
    }

    public int DelayedIndex = 0;

    private SpriteText sprite = null;

    private BitmapFontType FontType = BitmapFontType.None;
    public string Text;
    private float X;
    private float Y;
    private int Width;
    private int Height;
    private float CharacterSize;
    private UnityEngine.Color TextColor;
    private SpriteText.Alignment_Type Alignment;

    public DelayedSpriteText( int DelayedIndex )
    {
        this.DelayedIndex = DelayedIndex;
        // Each instance keeps one SpriteText for its lifetime, so the mesh and settings carry over
        // between frames.
        this.sprite = new SpriteText();
    }

    /// <summary>
    /// Only copies values; the sprite is not touched until Render runs.
    /// </summary>
    public void SetTextToDisplay( string Text, float X, float Y, int Width, int Height, float CharacterSize, Color TextColor, BitmapFontType FontType, SpriteText.Alignment_Type Alignment )
    {
        this.Text = Text;
        this.X = X;
        this.Y = Y;
        this.Width = Width;
        this.Height = Height;
        this.CharacterSize = CharacterSize;
        this.TextColor = TextColor;
        this.FontType = FontType;
        this.Alignment = Alignment;
    }

    public void Render( int CurrentZIndex, int CurrentRenderQueue, bool UseDrawMeshNow )
    {
        if ( this.Text == null || this.Text.Length <= 0 || this.FontType == BitmapFontType.None ) return;

        // Culls text that lies wholly outside the screen. For example, X = -50 with Width 40 gives
        // X + Width = -10, so nothing is drawn.
        if ( X > Game.Instance.ActualWidth ) return;
        if ( Y > Game.Instance.ActualHeight ) return;
        if ( X + Width < 0 ) return;
        if ( Y + Height < 0 ) return;
        // Any setter that returns true marks the layout as stale. If SetText does not rebuild on
        // its own, LayoutText then runs so the new font, size, colour or alignment takes effect.
        bool recalculateBecauseRuntimeSettingsChanged = false;
        if ( sprite.SetFont( this.FontType, false ) )
            recalculateBecauseRuntimeSettingsChanged = true;
        sprite.EnsureHasBeenStarted();
        if ( sprite.fontImage == null || sprite.fontImage.Texture == null ) return;

        if ( sprite.SetCharacterSize( this.CharacterSize, false ) )
            recalculateBecauseRuntimeSettingsChanged = true;
        if ( sprite.SetColor( this.TextColor, false ) )
            recalculateBecauseRuntimeSettingsChanged = true;
        if ( sprite.SetAlignment( this.Alignment, false ) )
            recalculateBecauseRuntimeSettingsChanged = true;
        bool didSuccessfulRebuild = sprite.SetText( this.Text );
        if ( !didSuccessfulRebuild )
        {
            if ( recalculateBecauseRuntimeSettingsChanged )
                sprite.LayoutText( sprite.removeUnsupportedCharacters );
        }

        if ( sprite.fontImage != null )
        {
            if ( sprite.fontImage.Texture == null )
                sprite.fontImage.QueueForLoading();
            else
            {
                // Pixel-to-UV setup runs once per sprite, guarded by its flag.
                if ( !sprite.hasEverSetPixelToUV ) sprite.SetPixelToUV();

                if ( UseDrawMeshNow )
                {
                    // SetPass is skipped when the previous immediate draw used the same font
                    // image, so a run of text in one font binds the material once.
                    if ( sprite.fontImage.ID != DelayedRenderer.LastGameImageIDForDrawMeshNow )
                    {
                        sprite.fontImage.GetMaterial( FinalShaderType.Normal, true ).SetPass( 0 );
                        DelayedRenderer.LastDirect_MaterialSetCount++;
                    }
                    DelayedRenderer.LastDirect_TextCount++;
                    // Y is flipped: Y = 100 on a 1080-high screen draws at 980.
                    Graphics.DrawMeshNow( sprite.mesh, new Vector3( X,
                        Game.Instance.ActualHeight - Y, (float)CurrentZIndex ), Quaternion.identity );
                    DelayedRenderer.LastGameImageIDForDrawMeshNow = sprite.fontImage.ID;
                }
                else
                {
                    DelayedRenderer.LastIndirect_TextCount++;
                    // The property block is shared, so it is cleared before each queued draw.
                    DelayedRenderer.ReusablePropertyBlock.Clear();
                    Material finalMaterial = sprite.fontImage.GetMaterial( FinalShaderType.Normal, false );
                    Graphics.DrawMesh( sprite.mesh, Matrix4x4.TRS( new Vector3( X,
                        Game.Instance.ActualHeight - Y, (float)CurrentZIndex ), Quaternion.identity,
                        Vector3.one ),
                        finalMaterial, 0, null, 0, DelayedRenderer.ReusablePropertyBlock );
                }
            }
        }
    }
}
