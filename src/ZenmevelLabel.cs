/*
 * A label control that shows text, an image or both, and can act as a button. It keeps text with
 * its font and size, can size itself from measured text or from its image, and draws an optional
 * 9-part box, the text and the image in RenderNonGUI. OnInput turns a mouse press inside the
 * bounds recorded by the latest RenderNonGUI, or a keyboard confirm aimed at this label, into a
 * deferred call of its click delegate. Render draws nothing.
 */
using System;
using UnityEngine;

public class ZenmevelLabel : AbstractZenmevelControl
{
	private string text;
	private BitmapFontType fType;
	private float characterSize;

    /// <summary>
    /// Rectangle last used for drawing; after an image is drawn it holds the image's position and
    /// size.
    /// </summary>
    public UnityEngine.Rect innerRect;
    /// <summary>
    /// Screen bounds from the latest RenderNonGUI, used for hit tests in OnInput.
    /// </summary>
    private UnityEngine.Rect lastAdjustedScreenBounds;
	public bool ScrollToBottomOnNextDraw = false;
	public bool CenterHorizontally = false;
    public bool CenterVertically = false;
    public Color InnerColor = ColorMath.MenuTextColor;
    public IGameImage Image = null;
    public int TextureOffsetX = 0;
    public int TextureOffsetY = 0;
    public bool ShouldDrawTextEvenWhenImageNotNull = false;
    public Sprite9PartMeshDefinition CustomBoxStyle = null;
    public bool UseTextureScale = false;
    public float TextureScale = 1f;
    /// <summary>
    /// Pixels added to the text drawing width beyond the control's bounds.
    /// </summary>
    public float AllowedOverflowWidthBuffer = 10f;
    private ZenmevelButtonClickDelegate clickDelegate = null;
    /// <summary>
    /// True from a click until the next mouse-up; while set, no new click registers and mouse-down
    /// events keep being consumed.
    /// </summary>
    public bool IsMouseDown = false;
    public bool OmitMouseSupport = false;

	/// <summary>
	/// Keeps the current font and size.
	/// </summary>
	public void SetText( string NewText )
    {
        SetText( NewText, fType, characterSize );
    }

	public void SetText( string NewText, BitmapFontType FType, float CharacterSize )
	{
		this.text = NewText;
		this.fType = FType;
		this.characterSize = CharacterSize;
	}

	public void SetSizeToText()
	{
        ZenmevelSize size = Game.Instance.renderer.MeasureSpriteText( text, fType, characterSize );
        this.SetWidth( size.Width );
		this.SetHeight( size.Height );
	}

	/// <summary>
	/// Word-wraps the stored text in place to the current width, since it is passed by ref, and
	/// updates only the height.
	/// </summary>
	public void SetHeightToTextAndWordWrap()
	{
        ZenmevelSize size = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref text, childBounds.width, fType, characterSize);
		this.SetHeight( size.Height );
	}

	/// <summary>
	/// A 10000-wide wrap keeps the text on one line in practice, then both dimensions come from the
	/// result.
	/// </summary>
	public void SetSizeToTextForSingleLineDisplay()
    {
        ZenmevelSize size = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref text, 10000, fType, characterSize);

        this.SetWidth(size.Width);
		this.SetHeight( size.Height );
	}

	public string GetText()
	{
		return this.text;
	}

    public BitmapFontType FontType
    {
        get
        {
            return this.fType;
        }
    }

    public float CharacterSize
    {
        get
        {
            return characterSize;
        }
    }

	public ZenmevelSize GetTextSize()
	{
		return ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer( text, fType, characterSize );
	}

	/// <summary>
	/// With no image the label collapses to 0 by 0.
	/// </summary>
	public void AutosizeToImage()
	{
		if ( Image == null )
		{
			this.childBounds.width = 0;
			this.childBounds.height = 0;
		}
        else
        {
            this.childBounds.width = Image.SpriteWidth;
            this.childBounds.height = Image.SpriteHeight;
        }
	}

    /// <summary>
    /// Clears the pressed state on show so a press left from an earlier showing doesn't block
    /// clicks.
    /// </summary>
    public override void OnPreShow()
    {
        this.IsMouseDown = false;
    }

	public void SetClickDelegate( ZenmevelButtonClickDelegate NewClickDelegate )
	{
		this.clickDelegate = NewClickDelegate;
	}

	/// <summary>
	/// A click is a mouse-down inside the last bounds while not already pressed, unless mouse
	/// support is off or mouse input isn't allowed. A keyboard confirm aimed at this label also
	/// counts and is cleared. A disabled label never clicks.
	/// </summary>
	public override void OnInput( Vector3 MousePositionFromTopLeft )
	{
		bool isClicked = false;
		if (!this.OmitMouseSupport)
		{
			if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown && !IsMouseDown )
			{
                isClicked = lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );
			}
		}
		if ( !CanReceiveMouseInput )
			isClicked = false;
		if ( ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this )
		{
			isClicked = true;
			ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
		}
		if ( !IsEnabled )
			isClicked = false;
		// Consuming the mouse-down keeps other controls from reacting to the same press.
		if ( isClicked || IsMouseDown )
			ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
		if ( isClicked )
        {
            IsMouseDown = true;
            // With a delegate it plays the click sound and hands the delegate to the GUI manager
            // to call later; without one it plays a buzz.
            if (clickDelegate != null)
            {
                Game.Instance.PlaySound("ButtonClick", SoundType.Interface);
                ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled(clickDelegate);
            }
            else Game.Instance.PlaySound("Buzz", SoundType.Interface);
        }
        else if (ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp)
        {
            IsMouseDown = false;
        }

		TryMouseoverEvent( lastAdjustedScreenBounds, MousePositionFromTopLeft );
	}

	public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
	{
		// Registering for input here each frame is what makes this label receive OnInput in its
		// draw layer.
		DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
		Rect screenBounds = GetBounds( ParentBounds );
		lastAdjustedScreenBounds = screenBounds;

        if (CustomBoxStyle != null)
            R.Draw9PartSprite(CustomBoxStyle, Mathf.RoundToInt(screenBounds.x), Mathf.RoundToInt(screenBounds.y), Mathf.RoundToInt(screenBounds.width), Mathf.RoundToInt(screenBounds.height), true, DrawIn.ScreenUnits, DrawColor, DrawLayer);

        innerRect = screenBounds;
        if (this.Image == null || this.ShouldDrawTextEvenWhenImageNotNull)
        {
            if (!string.IsNullOrEmpty(text))
            {
                // Widened only for drawing the text; the image branch below overwrites the width.
                innerRect.width += AllowedOverflowWidthBuffer;
                ZenmevelGUIManager.Instance.DrawSpriteTextViaRenderer(innerRect, this.text, this.fType, this.characterSize, this.CenterHorizontally, this.CenterVertically, InnerColor, DrawLayer);
            }
        }
        if (this.Image != null)
        {
            float width = Image.SpriteWidth;
            float height = Image.SpriteHeight;
            if (UseTextureScale)
            {
                height *= TextureScale;
                width *= TextureScale;
            }
            // Centring uses innerRect's current width, which includes the overflow buffer when
            // text was drawn. For example, 100-wide bounds with a 40-wide image shift x by 30, but
            // by (110-40)/2 = 35 if text was drawn first.
            if (this.CenterHorizontally)
                this.innerRect.x += (innerRect.width - width) / 2;
            if (this.CenterVertically)
                this.innerRect.y += (innerRect.height - height) / 2;
            this.innerRect.x += this.TextureOffsetX;
            this.innerRect.y += this.TextureOffsetY;
            this.innerRect.width = width;
            this.innerRect.height = height;
            // The scaled path draws with TextureScale; the other draws the image at its unscaled
            // size with tiled UVs.
            if (UseTextureScale)
                Game.Instance.renderer.DrawImageScaled(Image, Mathf.RoundToInt(innerRect.x), Mathf.RoundToInt(innerRect.y), ColorMath.White, ShaderType.Normal, 0, 0, TextureScale, DrawFrom.UpperLeftScreen, DrawLayer);
            else
                Game.Instance.renderer.DrawImage(Image, Mathf.RoundToInt(innerRect.x), Mathf.RoundToInt(innerRect.y), ColorMath.White, ShaderType.Normal, 0, 0, false, false, 0, 0, innerRect.width, innerRect.height, false, UVUseType.ExtendedTiled, DrawFrom.UpperLeftScreen, DrawLayer);
		}
    }

    public override void Render( UnityEngine.Rect ParentBounds, UnityEngine.Vector2 EffectiveScrollPosition, UnityEngine.Vector3 MousePositionFromTopLeft )
	{
		//this data gets powered by RenderNonGUI instead
	}
}
