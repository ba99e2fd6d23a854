/*
 * OnInput decides on a click from the mouse or from a keyboard confirm, while RenderNonGUI draws
 * the box and records the bounds that the next OnInput tests against. Clicks are accepted only
 * after the control has been rendered at least once.
 */
using System;
using UnityEngine;

/// <summary>
/// Checkbox with a text to its right. A click asks ChangedDelegate (queued like any click) about
/// the new value, and the box flips only if it answers true; with no delegate it just flips.
/// </summary>
public class ZenmevelToggle : AbstractZenmevelControl
{
    public string Text = "";
    public Func<bool, bool> ChangedDelegate = null;
    public BitmapFontType FontType = BitmapFontType.SommetBlackOutline;
    public float CharacterSize = 14f;
    public Color TextColor = ColorMath.MenuTextColor;

    private bool isOn = false;
    /// <summary>
    /// This latch is set on a click and cleared on any mouse release. A press only counts when the
    /// latch is clear, so one held press never toggles twice.
    /// </summary>
    private bool IsMouseDown = false;
    private Rect lastAdjustedScreenBounds;

    public bool GetIsOn()
    {
        return this.isOn;
    }

    /// <summary>
    /// Sets the value from code; ChangedDelegate is not called.
    /// </summary>
    public void SetIsOn( bool NewValue )
    {
        this.isOn = NewValue;
    }

    public override void OnPreShow()
    {
        this.IsMouseDown = false;
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        bool isClicked = false;
        if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse && ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown && !this.IsMouseDown )
            isClicked = this.CanReceiveMouseInput && this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );
        // A keyboard confirm aimed at this toggle counts as a click. It is cleared here so it
        // fires only once, even when the toggle is disabled.
        if ( ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this )
        {
            isClicked = true;
            ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
        }
        if ( !this.IsEnabled )
            isClicked = false;

        if ( isClicked )
        {
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
            this.IsMouseDown = true;
            Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
            // The target value is fixed at click time. Example: off, clicked, gives true; if the
            // delegate returns false, the box stays off.
            bool newValue = !this.isOn;
            if ( this.ChangedDelegate == null )
                this.isOn = newValue;
            else
            {
                // The delegate is copied so the queued call uses the one set at click time, even
                // if ChangedDelegate is replaced before it runs.
                Func<bool, bool> changed = this.ChangedDelegate;
                ZenmevelGUIManager.Instance.SetDelegateToBeCalled( delegate
                {
                    if ( changed( newValue ) )
                        this.isOn = newValue;
                } );
            }
        }
        else if ( ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp )
            this.IsMouseDown = false;

        this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, this.CanReceiveMouseInput && this.IsEnabled );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedRect = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedRect;

        IGameImage box = this.isOn ? Game.guiToggleOn : Game.guiToggle;
        float textX = adjustedRect.x;
        if ( box != null )
        {
            // The box is centered vertically. Example: a row 30 high with a 16 px sprite puts it 7
            // px down.
            Game.Instance.renderer.DrawImage( box, Mathf.RoundToInt( adjustedRect.x ), Mathf.RoundToInt( adjustedRect.y + ( adjustedRect.height - box.SpriteHeight ) / 2f ), DrawFrom.UpperLeftScreen, DrawLayer );
            // The text starts 6 px after the box, or at the left edge when there is no image.
            textX += box.SpriteWidth + 6;
        }
        Rect textRect = new Rect( textX, adjustedRect.y, adjustedRect.xMax - textX, adjustedRect.height );
        ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( textRect, this.Text, this.FontType, this.CharacterSize, false, true, this.TextColor * DrawColor, DrawLayer );
    }
}
