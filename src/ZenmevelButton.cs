/*
 * Draws a clickable button and turns mouse presses or a keyboard confirm on it into a queued click
 * delegate. RenderNonGUI runs in layers: the 9-part background, then the underlay image, up to
 * four middle images, the main text, the overlay image and the overlay text. It also registers the
 * control for input and saves its screen bounds. OnInput hit-tests against those saved bounds, so
 * a button must have been rendered before mouse presses on it can register. Text placement is
 * measured once and cached; the sentinel -100000 in the offset fields marks it as stale, and the
 * setters reset it.
 */
using System;
using UnityEngine;


/// <summary>
/// Represents a subclass of AbstractZenmevelControl that shows up as a clickable,
/// hoverable button on the GUI.
/// </summary>
public class ZenmevelButton : AbstractZenmevelControl
{
    #region Textures
    /// <summary>
    /// The standard width of a tab
    /// </summary>
    public const int DEFAULT_TAB_WIDTH = 140;
    /// <summary>
    /// The standard height of a tab
    /// If you have multiple rows, they'll be smaller, of course
    /// </summary>
    public const int DEFAULT_TAB_HEIGHT = 26;
    public const int DEFAULT_LINE_HEIGHT = 26;
    public const int DEFAULT_PARTIAL_HEIGHT = 34;

    public const int DEFAULT_FULL_BUTTON_WIDTH = 190;
    public const int DEFAULT_FULL_BUTTON_HEIGHT = 40;

    public const int FREESTANDING_SPACER_X = 45;
    public const int FREESTANDING_SPACER_Y = 15;
    public const int FREESTANDING_LARGE_WIDTH = 200;
    public const int FREESTANDING_LARGE_HEIGHT = 60;
    public const int FREESTANDING_SMALL_WIDTH = 134;
    public const int FREESTANDING_SMALL_HEIGHT = 44;
    #endregion Textures

    /// <summary>
    /// The text to display on the button
    /// </summary>
    private string text;
    /// <summary>
    /// Holds the output of MeasureAndWordWrapSpriteText. It is filled only when the main-text
    /// offset is recomputed with IsMainTextWordWrapped set, and drawn in place of text while that
    /// flag stays true.
    /// </summary>
    private string wordWrappedText;

    #region Images

    public IGameImage UnderlayImage;
    public IGameImage UnderlayImageToUseWhenHighlighted;

    public IGameImage MiddleImage;
    public IGameImage MiddleImage2;
    public IGameImage MiddleImage3;
    public IGameImage MiddleImage4;

    /// <summary>
    /// An empty string means no overlay text is drawn; RenderNonGUI skips the overlay text block
    /// when the length is zero.
    /// </summary>
    private string overlayText = "";
    public Color OverlayTextColor = ColorMath.MenuTextColor;
    public IGameImage OverlayImage;
    public IGameImage OverlayImageToUseWhenHighlighted;
    #endregion Images

    #region Mouseover

    //only used if OmitMouseSupport is false
    private Rect lastAdjustedScreenBounds;

    #endregion Mouseover
    #region Properties
    #region Image offsets
    public ZenmevelPoint UnderlayImageOffset = ZenmevelPoint.ZeroZeroPoint;
    public ZenmevelPoint UnderlayImageToUseWhenHighlightedOffset = ZenmevelPoint.ZeroZeroPoint;

    public ZenmevelPoint OverlayTextOffset = ZenmevelPoint.Create( 0, 0 );
    /// <summary>
    /// -100000 in X is the "not measured yet" marker checked in RenderNonGUI. Only SetOverlayText
    /// resets it, so changing OverlayFontType or OverlayCharacterSize directly has no effect on
    /// placement until the next SetOverlayText.
    /// </summary>
    private ZenmevelPoint OverlayFontDrawOffset = ZenmevelPoint.Create( -100000, -100000 );
    private ZenmevelSize OverlayTextSize = ZenmevelSize.Create( 0, 0 );

    public BitmapFontType OverlayFontType = BitmapFontType.SommetBlackOutline;
    public float OverlayCharacterSize = 14f; //17f for medium, 22 for large, 48 for massive

    public bool IsMiddleImageCentered = true;
    public ZenmevelPoint MiddleImageOffset = ZenmevelPoint.ZeroZeroPoint;

    public bool IsMiddleImage2Centered = true;
    public ZenmevelPoint MiddleImage2Offset = ZenmevelPoint.ZeroZeroPoint;

    public bool IsMiddleImage3Centered = true;
    public ZenmevelPoint MiddleImage3Offset = ZenmevelPoint.ZeroZeroPoint;

    public bool IsMiddleImage4Centered = true;
    public ZenmevelPoint MiddleImage4Offset = ZenmevelPoint.ZeroZeroPoint;

    public ZenmevelPoint OverlayImageOffset = ZenmevelPoint.ZeroZeroPoint;
    /// <summary>
    /// When true, the overlay image is first centered in childBounds and then shifted by
    /// OverlayImageOffset. When false, OverlayImageOffset is measured from the top-left corner of
    /// the button.
    /// </summary>
    public bool OverlayImageCenterBeforeOffset = false;
    #endregion Image offsets
    /// <summary>
    /// Returning early also skips input registration and the update of lastAdjustedScreenBounds, so
    /// OnInput keeps hit-testing the last rendered position.
    /// </summary>
    public bool SkipAllDrawing = false;

    public bool IsMainTextWordWrapped = false;

    /// <summary>
    /// Multiplied into DrawColor only when it is not white. Within this class DrawColor is used
    /// only for the 9-part background, so images and text are not tinted.
    /// </summary>
    public Color DiffuseColor = Color.white;
    /// <summary>
    /// Used as the background while the GUI manager reports keyboard focus on this control;
    /// UnselectedStyle is used otherwise. A null style draws no background.
    /// </summary>
    public Sprite9PartMeshDefinition SelectedStyle = Game.defButtonHighlighted;
    public Sprite9PartMeshDefinition UnselectedStyle = Game.defButton;
    public Color TextColor = ColorMath.MenuTextColor;
    public ZenmevelPoint TextOffset = ZenmevelPoint.Create( 0, 0 );
    public bool IsMainTextCentered = true;
    /// <summary>
    /// Same sentinel scheme as OverlayFontDrawOffset. It is reset by SetFont and SetText, but not
    /// by direct edits to FontType, CharacterSize, TextOffset, IsMainTextCentered or
    /// IsMainTextWordWrapped.
    /// </summary>
    private ZenmevelPoint FontDrawOffset = ZenmevelPoint.Create( -100000, -100000 );
    private ZenmevelSize TextSize = ZenmevelSize.Create( 0, 0 );
    public BitmapFontType FontType = BitmapFontType.SommetBlackOutline;
    public float CharacterSize = 14f; //17f for medium, 22 for large, 48 for massive
                                      /// <summary>
                                      /// Whether the button will remain pressed-in if it remains in focus over time.
                                      /// False is the default.
                                      /// </summary>
    public bool IsRepeatButton = false;
    #endregion Properties
    #region Input and clicking and mouse states
    /// <summary>
    /// OnInput sets this on a press. The normal path clears it on MouseUp, and OnPreShow clears it
    /// too. While it is true, further MouseDown hit tests are skipped.
    /// </summary>
    public bool IsMouseDown = false; //mouse down may be true only on ONE button at a time, otherwise some confusion arises
    /// <summary>
    /// The delegate to be called on click.
    /// Must be set for the button to have real functionality!
    /// </summary>
    private ZenmevelButtonClickDelegate clickDelegate = null;
    /// <summary>
    /// When true, OnInput does no mouse hit test and no mouseover. A keyboard confirm still clicks
    /// the button in the non-repeat path.
    /// </summary>
    public bool OmitMouseSupport = false;
    #endregion Input and clicking and mouse states

    #region Constructor and Setters

    public ZenmevelButton()
    {
    }

    /// <summary>
    /// Resets the cached text offset so the next render measures again with the new font and size.
    /// </summary>
    public void SetFont( BitmapFontType NewFontType, float NewCharacterSize )
    {
        FontType = NewFontType;
        CharacterSize = NewCharacterSize;
        FontDrawOffset = ZenmevelPoint.Create( -100000, -100000 );
    }

    public string GetText()
    {
        return text;
    }
    /// <summary>
    /// Invalidates the cached offset, and with it any cached word-wrapped text, so the new string
    /// is measured and wrapped on the next render.
    /// </summary>
    public void SetText( string NewText )
    {
        text = NewText;
        FontDrawOffset = ZenmevelPoint.Create( -100000, -100000 );
    }

    //overlay text is centered both horizontally and vertically
    //just used for certain special effects or so on
    public void SetOverlayText( string NewText )
    {
        overlayText = NewText;
        OverlayFontDrawOffset = ZenmevelPoint.Create( -100000, -100000 );
    }

    /// <summary>
    /// "Default" here means ColorMath.AlmostWhite, while the field initializer uses
    /// ColorMath.MenuTextColor.
    /// </summary>
    public void RevertTextColorToDefault()
    {
        TextColor = ColorMath.AlmostWhite;
    }

    #endregion Constructor and Setters

    #region State Changes
    /// <summary>
    /// Clears any press left over from the last time the button was visible, so it does not start
    /// out already held.
    /// </summary>
    public override void OnPreShow()
    {
        IsMouseDown = false;
    }
    #endregion State Changes

    #region Input
    /// <summary>
    /// Called when the mouse has either been moved or has moused down,
    /// securing just one up event.
    /// </summary>
    public override void OnInput(Vector3 MousePositionFromTopLeft)
    {
        //cache pressed states
        bool isFocused;
        //cache overlap
        if ( IsRepeatButton )
        {
            //This is where we'll require a lot of arrows, and want a lot of repeats
            isFocused = false; //since we're based off pressed
            // A hit registers only on a mouse MouseDown event, only when not already held, and
            // only inside the bounds saved by the last RenderNonGUI.
            if ( !OmitMouseSupport )
                if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse )
                    if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown )
                        if ( !IsMouseDown ) //don't start over, if we are already held down
                            isFocused = lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );
            // The repeat path accepts only mouse presses; unlike the normal path, it never checks
            // ControlLastReceivingKeyboardConfirmPress.
            isFocused = IsEnabled && CanReceiveMouseInput && isFocused;

            if ( isFocused )
            {
                // Consuming the event keeps other controls from reacting to the same press. The
                // delegate is handed to the GUI manager to call later, not invoked here.
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                IsMouseDown = true;
                if ( this.clickDelegate != null )
                    ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( clickDelegate );
                // If the event has already been marked Used, the press is released at once, so the
                // next MouseDown can trigger the button again.
                if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.Used )
                    IsMouseDown = false;
            }

        }
        else //normal case for this button
        {
            //Cache values
            isFocused = false; //since we start with pressed
            if ( !OmitMouseSupport )
                if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse )
                    if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown )
                        if ( !IsMouseDown ) //don't start over, if we are already held down
                            isFocused = lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );
            // Unlike the repeat path, IsEnabled is applied later at 365 so that it covers the
            // keyboard-confirm case as well.
            isFocused = CanReceiveMouseInput && isFocused;

            // A keyboard confirm aimed at this control counts as a press. The marker is cleared so
            // the press is handled only once.
            if ( ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this )
            {
                //keyboard support
                isFocused = true;
                ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
            }
            // A disabled button ignores both mouse presses and keyboard confirms.
            isFocused = IsEnabled && isFocused;

            //set input states
            if ( isFocused || IsMouseDown )
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
            if ( isFocused )
            {
                IsMouseDown = true;
                // With a delegate, a click sound plays and the delegate is queued. Without one, an
                // enabled button plays "Buzz" instead.
                if ( this.clickDelegate != null )
                {
                    //play the sound at the time you click
                    Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
                    ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( clickDelegate );
                }
                else if ( IsEnabled ) //this should only be relevant while creating new stuff
                    Game.Instance.PlaySound( "Buzz", SoundType.Interface );
            }
            else if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp )
                IsMouseDown = false;

        }

        // The last argument tells the mouseover logic whether the button can actually be clicked:
        // it must accept mouse input, be enabled and have a delegate.
        if ( !OmitMouseSupport )
            TryMouseoverEvent( lastAdjustedScreenBounds,
                                MousePositionFromTopLeft,
                                CanReceiveMouseInput && IsEnabled && this.clickDelegate != null );
    }
    #endregion Input

    #region Rendering
    public override void RenderNonGUI( UnityRenderer R,
                                 DrawLayer DrawLayer,
                                 Color DrawColor,
                                 Rect ParentBounds,
                                 Vector2 EffectiveScrollPosition,
                                 Vector3 MousePositionFromTopLeft )
    {
        if ( this.SkipAllDrawing )
            return;

        if ( DiffuseColor != Color.white )
            DrawColor *= DiffuseColor;
        //register us for input
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );

        //Cache things
        Rect adjustedRect = GetBounds( ParentBounds );
        // Saved for OnInput, which hit-tests against this rectangle in a later input pass.
        this.lastAdjustedScreenBounds = adjustedRect;
        bool isHighlighted;
        // Highlight follows keyboard focus only, not mouse hover. It selects the background style,
        // the underlay image and the overlay image.
        if ( ZenmevelGUIManager.Instance.GetDoesThisControlHaveKeyboardFocus( this ) )
            isHighlighted = true;
        else
            isHighlighted = false;
        Sprite9PartMeshDefinition style =
            ( isHighlighted ) ?
            this.SelectedStyle :
            this.UnselectedStyle;
        //Background
        if ( style != null )
            R.Draw9PartSprite( style,
                            Mathf.RoundToInt(adjustedRect.x), Mathf.RoundToInt(adjustedRect.y),
                            Mathf.RoundToInt(adjustedRect.width), Mathf.RoundToInt(adjustedRect.height),
                            true,
                            DrawIn.ScreenUnits, DrawColor, DrawLayer );
        //Underlay Image
        IGameImage imageToShow;
        // The highlighted underlay has its own offset. A null image for the current state draws
        // nothing, with no fallback to the other image.
        ZenmevelPoint offsetToUse;
        if ( isHighlighted )
        {
            imageToShow = UnderlayImageToUseWhenHighlighted;
            offsetToUse = UnderlayImageToUseWhenHighlightedOffset;
        }
        else
        {
            imageToShow = UnderlayImage;
            offsetToUse = UnderlayImageOffset;
        }
        float drawX, drawY;
        if ( imageToShow != null )
        {
            drawX = offsetToUse.X;
            drawY = offsetToUse.Y;

            Game.Instance.renderer.DrawImage( imageToShow,
                                             Mathf.RoundToInt(adjustedRect.x + drawX), Mathf.RoundToInt(adjustedRect.y + drawY),
                                             DrawFrom.UpperLeftScreen, DrawLayer );
        }
        //Middle Image(s)
        if ( MiddleImage != null )
        {
            // When centered, X is half of childBounds width minus half the sprite width, plus the
            // offset. Example: width 190, sprite 40, offset 5 gives 95 - 20 + 5 = 80. When not
            // centered, only the offset is used.
            drawX = ( IsMiddleImageCentered ? ( ( childBounds.width / 2f ) - ( MiddleImage.SpriteWidth / 2 ) ) : 0 )
                    + this.MiddleImageOffset.X;
            drawY = ( IsMiddleImageCentered ? ( ( childBounds.height / 2f ) - ( MiddleImage.SpriteHeight / 2 ) ) : 0 )
                    + this.MiddleImageOffset.Y;
            Game.Instance.renderer.DrawImage( MiddleImage,
                                             Mathf.RoundToInt(adjustedRect.x + drawX), Mathf.RoundToInt(adjustedRect.y + drawY),
                                             DrawFrom.UpperLeftScreen, DrawLayer );
        }
        if ( MiddleImage2 != null )
        {
            drawX = ( IsMiddleImage2Centered ? ( ( childBounds.width / 2f ) - ( MiddleImage2.SpriteWidth / 2 ) ) : 0 )
                    + this.MiddleImage2Offset.X;
            drawY = ( IsMiddleImage2Centered ? ( ( childBounds.height / 2f ) - ( MiddleImage2.SpriteHeight / 2 ) ) : 0 )
                    + this.MiddleImage2Offset.Y;
            Game.Instance.renderer.DrawImage( MiddleImage2,
                                             Mathf.RoundToInt(adjustedRect.x + drawX), Mathf.RoundToInt(adjustedRect.y + drawY),
                                             DrawFrom.UpperLeftScreen, DrawLayer );
        }
        if ( MiddleImage3 != null )
        {
            drawX = ( IsMiddleImage3Centered ? ( ( childBounds.width / 2f ) - ( MiddleImage3.SpriteWidth / 2 ) ) : 0 )
                    + this.MiddleImage3Offset.X;
            drawY = ( IsMiddleImage3Centered ? ( ( childBounds.height / 2f ) - ( MiddleImage3.SpriteHeight / 2 ) ) : 0 )
                    + this.MiddleImage3Offset.Y;
            Game.Instance.renderer.DrawImage( MiddleImage3,
                                             Mathf.RoundToInt(adjustedRect.x + drawX), Mathf.RoundToInt(adjustedRect.y + drawY),
                                             DrawFrom.UpperLeftScreen, DrawLayer );
        }
        if ( MiddleImage4 != null )
        {
            drawX = ( IsMiddleImage4Centered ? ( ( childBounds.width / 2f ) - ( MiddleImage4.SpriteWidth / 2 ) ) : 0 )
                    + this.MiddleImage4Offset.X;
            drawY = ( IsMiddleImage4Centered ? ( ( childBounds.height / 2f ) - ( MiddleImage4.SpriteHeight / 2 ) ) : 0 )
                    + this.MiddleImage4Offset.Y;
            Game.Instance.renderer.DrawImage( MiddleImage4,
                                             Mathf.RoundToInt(adjustedRect.x + drawX), Mathf.RoundToInt(adjustedRect.y + drawY),
                                             DrawFrom.UpperLeftScreen, DrawLayer );
        }

        //Main Text
        string textToDraw;
        if ( this.text != null && this.text.Length > 0 )
        {
            // Uses the cached wrapped string when wrapping is on; this value is replaced whenever
            // the offset is recomputed below.
            textToDraw = (IsMainTextWordWrapped) ? wordWrappedText : text;
            // The sentinel means the text has not been measured since the last SetText or SetFont.
            if ( this.FontDrawOffset.X == -100000 )
            {
                if (IsMainTextWordWrapped)
                {
                    textToDraw = text;
                    // Wraps the raw text to the rounded button width less 20, writes the wrapped
                    // lines back through ref, and returns their size.
                    TextSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref textToDraw, Mathf.RoundToInt(adjustedRect.width) - 20, this.FontType, this.CharacterSize);
                    wordWrappedText = textToDraw;

                    // X is centered only if IsMainTextCentered is set; Y is always centered.
                    // TextOffset is subtracted here and added again at draw time, so a centered
                    // axis moves by half the offset. Example: width 190, TextOffset.X 10, text
                    // width 100 gives round(80 / 2) = 40; drawn at x + 40 + 10, which is 5 right
                    // of true center (45).
                    FontDrawOffset =
                    ZenmevelPoint.Create( ( IsMainTextCentered ? (int)Mathf.Round(( childBounds.width - this.TextOffset.X - TextSize.Width ) / 2f): 0 ),
                                       (int)Mathf.Round(( childBounds.height - this.TextOffset.Y - TextSize.Height ) / 2f) );

                } else
                { 
                    //Note that this is a really expensive operation,
                    //That's why we cache it as FontDrawOffset above
                    TextSize = Game.Instance.renderer.MeasureSpriteText(textToDraw, this.FontType, this.CharacterSize);

                    FontDrawOffset =
                    ZenmevelPoint.Create( ( IsMainTextCentered ? (int)Mathf.Round(( childBounds.width - this.TextOffset.X - TextSize.Width ) / 2f): 0 ),
                                       (int)Mathf.Round(( childBounds.height - this.TextOffset.Y - TextSize.Height ) / 2f) );

                }
            }
            // Final position is the button's top-left plus the cached offset plus TextOffset.
            Game.Instance.renderer.DrawSpriteText( textToDraw,
                                                  (int)Mathf.Round(adjustedRect.x + FontDrawOffset.X + TextOffset.X),
                                                  (int)Mathf.Round(adjustedRect.y + FontDrawOffset.Y + TextOffset.Y),
                                                  this.CharacterSize,
                                                  this.TextColor,
                                                  this.FontType, DrawIn.ScreenUnits, DrawLayer );
        }

        //Overlay Image
        IGameImage overlayImageToDraw = OverlayImage;
        // The highlighted overlay is used only if one is set; otherwise the normal overlay shows
        // even while highlighted.
        if ( isHighlighted && OverlayImageToUseWhenHighlighted != null )
            overlayImageToDraw = OverlayImageToUseWhenHighlighted;
        if ( overlayImageToDraw != null )
        {
            //add the highlight bar, which is completely separate
            drawX = OverlayImageOffset.X;
            drawY = OverlayImageOffset.Y;
            // Centers on childBounds and keeps the offset on top. Example: width 190, sprite 30,
            // offset X 4 gives 4 + 95 - 15 = 84.
            if ( OverlayImageCenterBeforeOffset )
            {
                drawX += ( childBounds.width / 2f ) - ( overlayImageToDraw.SpriteWidth / 2 );
                drawY += ( childBounds.height / 2f ) - ( overlayImageToDraw.SpriteHeight / 2 );
            }
            Game.Instance.renderer.DrawImage( overlayImageToDraw,
                                             Mathf.RoundToInt(adjustedRect.x + drawX), Mathf.RoundToInt(adjustedRect.y + drawY),
                                             DrawFrom.UpperLeftScreen, DrawLayer );
        }

        //Overlay Text
        if ( this.overlayText != null && this.overlayText.Length > 0 )
        {
            textToDraw = this.overlayText;
            // Measured only when the sentinel is present, which SetOverlayText restores.
            if ( this.OverlayFontDrawOffset.X == -100000 )
            {
                //Note that this is a really expensive operation,
                //That's why we cache it as OverlayFontDrawOffset above
                OverlayTextSize = Game.Instance.renderer.MeasureSpriteText(textToDraw, this.OverlayFontType, this.OverlayCharacterSize);

                // Overlay text is always centered on both axes. OverlayTextOffset is not
                // subtracted here, so it shifts the text by its full amount at draw time.
                OverlayFontDrawOffset =
                ZenmevelPoint.Create( ( (int)Mathf.Round(( childBounds.width - OverlayTextSize.Width ) / 2f) ),
                                   (int)Mathf.Round(( childBounds.height - OverlayTextSize.Height ) / 2f) );
            }

            Game.Instance.renderer.DrawSpriteText( textToDraw,
                                                  (int)Mathf.Round(adjustedRect.x + OverlayFontDrawOffset.X + OverlayTextOffset.X),
                                                  (int)Mathf.Round(adjustedRect.y + OverlayFontDrawOffset.Y + OverlayTextOffset.Y),
                                                  this.OverlayCharacterSize,
                                                  this.OverlayTextColor,
                                                  this.OverlayFontType, DrawIn.ScreenUnits, DrawLayer );
        }
    }

    /// <summary>
    /// A null delegate leaves the button pressable, but a press then buzzes instead of queuing a
    /// click, and mouseover is told the button is not clickable.
    /// </summary>
    public void SetClickDelegate( ZenmevelButtonClickDelegate NewClickDelegate )
    {
        this.clickDelegate = NewClickDelegate;
    }

    /// <summary>
    /// Intentionally empty: all drawing and input registration for this control happen in
    /// RenderNonGUI.
    /// </summary>
    public override void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {

    }
    #endregion Rendering

}
