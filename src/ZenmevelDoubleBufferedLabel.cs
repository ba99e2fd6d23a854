using UnityEngine;

/// <summary>
/// Label whose text is built in Buffer, often anew every frame. The text is word-wrapped to the
/// label's width when it changes (or when SizeTextLabel sizes the label to it) and drawn like a
/// ZenmevelLabel; a click delegate makes it act as a button.
/// </summary>
public class ZenmevelDoubleBufferedLabel : AbstractZenmevelControl
{
    public readonly ZenmevelCharacterDoubleBuffer Buffer = new ZenmevelCharacterDoubleBuffer();
    public bool CenterHorizontally = false;
    public bool CenterVertically = false;
    public Color InnerColor = ColorMath.MenuTextColor;
    public Sprite9PartMeshDefinition CustomBoxStyle = null;
    public bool IsMouseDown = false;

    private BitmapFontType fontType = BitmapFontType.SommetBlackOutline;
    private float characterSize = 14f;
    private ZenmevelButtonClickDelegate clickDelegate = null;
    private Rect lastAdjustedScreenBounds;

    /// <summary>
    /// The raw text last taken from Buffer, and that text wrapped to wrappedForWidth.
    /// </summary>
    private string lastRawText = null;
    private string wrappedText = "";
    private float wrappedForWidth = -1;
    private ZenmevelSize wrappedSize;

    public void SetFontType( BitmapFontType NewFontType, float NewCharacterSize )
    {
        this.fontType = NewFontType;
        this.characterSize = NewCharacterSize;
        this.lastRawText = null;
    }

    public void SetClickDelegate( ZenmevelButtonClickDelegate NewClickDelegate )
    {
        this.clickDelegate = NewClickDelegate;
    }

    #region Sizing
    /// <summary>
    /// Sizes the label to its text, wrapped to the room left in ParentBounds right of the label.
    /// </summary>
    public ZenmevelSize SizeTextLabel( Rect ParentBounds )
    {
        return this.SizeTextLabel( ParentBounds, 0 );
    }

    public ZenmevelSize SizeTextLabel( Rect ParentBounds, int MinWidth )
    {
        return this.SizeTextLabel( MinWidth, Mathf.RoundToInt( ParentBounds.width - this.childBounds.x ) );
    }

    /// <summary>
    /// Wraps the text to MaxWidth and sizes the label to it, no narrower than MinWidth.
    /// </summary>
    public ZenmevelSize SizeTextLabel( int MinWidth, int MaxWidth )
    {
        this.UpdateWrappedText( MaxWidth, false );
        ZenmevelSize result = this.wrappedSize;
        if ( result.Width < MinWidth )
            result.Width = MinWidth;
        if ( result.Width > MaxWidth )
            result.Width = MaxWidth;
        this.childBounds.width = result.Width;
        this.childBounds.height = result.Height;
        return result;
    }

    /// <summary>
    /// Rewraps when the text changed; for sizing, also when the width changed. A render keeps the
    /// wrapping SizeTextLabel chose for unchanged text.
    /// </summary>
    private void UpdateWrappedText( float Width, bool KeepWrappingForUnchangedText )
    {
        string raw = this.Buffer.GetStringAndResetForNextUpdate();
        if ( raw == this.lastRawText && ( KeepWrappingForUnchangedText || Width == this.wrappedForWidth ) )
            return;
        this.lastRawText = raw;
        this.wrappedForWidth = Width;
        this.wrappedText = raw;
        if ( string.IsNullOrEmpty( raw ) )
            this.wrappedSize = ZenmevelSize.Create( 0, 0 );
        else
            this.wrappedSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref this.wrappedText, Mathf.RoundToInt( Width ), this.fontType, this.characterSize );
    }
    #endregion

    public override void OnPreShow()
    {
        this.IsMouseDown = false;
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        bool isClicked = false;
        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown && !this.IsMouseDown )
            isClicked = this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );
        if ( !this.CanReceiveMouseInput || this.clickDelegate == null )
            isClicked = false;
        if ( ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this )
        {
            isClicked = this.clickDelegate != null;
            ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
        }
        if ( !this.IsEnabled )
            isClicked = false;
        if ( isClicked || this.IsMouseDown )
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
        if ( isClicked )
        {
            this.IsMouseDown = true;
            Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
            ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( this.clickDelegate );
        }
        else if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp )
            this.IsMouseDown = false;

        this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, this.CanReceiveMouseInput && this.IsEnabled && this.clickDelegate != null );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect screenBounds = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = screenBounds;

        bool highlighted = this.clickDelegate != null && ZenmevelGUIManager.Instance.GetDoesThisControlHaveKeyboardFocus( this );
        Sprite9PartMeshDefinition style = highlighted ? Game.defButtonHighlighted : this.CustomBoxStyle;
        if ( style != null )
            R.Draw9PartSprite( style, Mathf.RoundToInt( screenBounds.x ), Mathf.RoundToInt( screenBounds.y ), Mathf.RoundToInt( screenBounds.width ), Mathf.RoundToInt( screenBounds.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

        this.UpdateWrappedText( this.childBounds.width, true );
        if ( string.IsNullOrEmpty( this.wrappedText ) )
            return;
        float x = screenBounds.x;
        float y = screenBounds.y;
        if ( this.CenterHorizontally )
            x += ( screenBounds.width - this.wrappedSize.Width ) / 2f;
        if ( this.CenterVertically )
            y += ( screenBounds.height - this.wrappedSize.Height ) / 2f;
        R.DrawSpriteText( this.wrappedText, Mathf.RoundToInt( x ), Mathf.RoundToInt( y ), this.characterSize, this.InnerColor * DrawColor, this.fontType, DrawIn.ScreenUnits, DrawLayer );
    }
}
