/*
 * A toggle button that a window's keyboard navigation map can hold, toggling its item in its set
 * when clicked or confirmed. Rendering registers it for input and records its screen bounds, and
 * the next input pass tests mouse-downs against those bounds. The toggle is queued with the GUI
 * manager to run at the start of the next GUI frame. IsMouseDown blocks repeat clicks until a
 * mouse-up.
 */
using UnityEngine;

/// <summary>
/// One button of a ZenmevelButtonToggleSet_KeyboardNavigable: a control of its own, so a window's
/// keyboard navigation map can hold it. A click or a keyboard Confirm toggles its item in the set.
/// </summary>
public class ZenmevelButtonToggle_KeyboardNavigable<ItemType> : AbstractZenmevelControl
{
    public readonly ZenmevelButtonToggleSet_KeyboardNavigable<ItemType> Set;
    public readonly ItemType Item;

    private Rect lastAdjustedScreenBounds;
    /// <summary>
    /// Set on a click and cleared on MouseUp or OnPreShow; while true, further mouse-downs don't
    /// click.
    /// </summary>
    private bool IsMouseDown = false;

    public ZenmevelButtonToggle_KeyboardNavigable( ZenmevelButtonToggleSet_KeyboardNavigable<ItemType> Set, ItemType Item )
    {
        this.Set = Set;
        this.Item = Item;
    }

    public override void OnPreShow()
    {
        this.IsMouseDown = false;
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        Event e = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        bool isClicked = false;
        if ( e.isMouse && e.type == EventType.MouseDown && !this.IsMouseDown )
            isClicked = this.CanReceiveMouseInput && this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft );
        // A keyboard Confirm clicks regardless of mouse position and is cleared so it fires once.
        if ( ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress == this )
        {
            isClicked = true;
            ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = null;
        }
        // A disabled button or set cancels either kind of click, but a pending Confirm has already
        // been consumed.
        if ( !this.IsEnabled || !this.Set.IsEnabled )
            isClicked = false;
        if ( isClicked )
        {
            this.IsMouseDown = true;
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
            Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
            ZenmevelButtonToggleSet_KeyboardNavigable<ItemType> set = this.Set;
            ItemType item = this.Item;
            // Queued rather than called, so the set isn't changed while the window's controls are
            // being walked.
            ZenmevelGUIManager.Instance.SetDelegateToBeCalled( delegate { set.ToggleItem( item ); } );
        }
        else if ( e.type == EventType.MouseUp )
            this.IsMouseDown = false;
        this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft, this.IsEnabled );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedRect = this.GetBounds( ParentBounds );
        // Kept for the next OnInput; before the first render this is an empty rect, which contains
        // no point.
        this.lastAdjustedScreenBounds = adjustedRect;
        ZenmevelGUIContent content = this.Set.ItemContentDelegate != null ? this.Set.ItemContentDelegate( this.Item ) : null;
        bool highlighted = this.Set.GetIsItemSelected( this.Item ) || ZenmevelGUIManager.Instance.GetDoesThisControlHaveKeyboardFocus( this );
        // Disabled buttons draw at half alpha.
        Color color = this.IsEnabled ? DrawColor : DrawColor * new Color( 1f, 1f, 1f, 0.5f );
        ZenmevelButtonToggleSet<ItemType>.DrawToggleButton( R, DrawLayer, color, adjustedRect, content, this.Item, highlighted );
    }
}
