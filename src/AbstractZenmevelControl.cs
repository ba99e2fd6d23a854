using UnityEngine;

/// <summary>
/// Base of every control placed in an AbstractZenmevelWindow. childBounds is relative to the
/// window's content area; GetBounds turns it into screen coordinates for the frame being drawn.
/// Sprites are drawn in RenderNonGUI (which also registers the control for input with the
/// DelayedRenderer), IMGUI work happens in Render, and OnInput runs once the frame is drawn.
/// </summary>
public abstract class AbstractZenmevelControl
{
    public Rect childBounds;
    public bool IsVisible = true;
    public bool IsEnabled = true;
    public bool CanReceiveMouseInput = true;
    /// <summary>
    /// Set by dropdowns, so the GUI manager knows a window holding an open one takes the keyboard.
    /// </summary>
    public bool IsDropdown = false;

    private ZenmevelControlMouseoverDelegate mouseoverDelegate = null;

    public AbstractZenmevelControl()
    {
    }

    public virtual void SetWidth( float NewWidth )
    {
        this.childBounds.width = NewWidth;
    }

    public virtual void SetHeight( float NewHeight )
    {
        this.childBounds.height = NewHeight;
    }

    protected bool HasMouseoverDelegate
    {
        get
        {
            return this.mouseoverDelegate != null;
        }
    }

    public void SetMouseoverDelegate( ZenmevelControlMouseoverDelegate NewMouseoverDelegate )
    {
        this.mouseoverDelegate = NewMouseoverDelegate;
    }

    /// <summary>
    /// The control's rectangle on screen, inside ParentBounds.
    /// </summary>
    public Rect GetBounds( Rect ParentBounds )
    {
        return new Rect( ParentBounds.x + childBounds.x, ParentBounds.y + childBounds.y, childBounds.width, childBounds.height );
    }

    /// <summary>
    /// True when the mouse is over ScreenBounds; then the mouseover delegate (tooltips and so on)
    /// runs, whether or not the control could act on a click (IsActionable).
    /// </summary>
    public bool TryMouseoverEvent( Rect ScreenBounds, Vector3 MousePositionFromTopLeft )
    {
        return TryMouseoverEvent( ScreenBounds, MousePositionFromTopLeft, true );
    }

    public bool TryMouseoverEvent( Rect ScreenBounds, Vector3 MousePositionFromTopLeft, bool IsActionable )
    {
        if ( !this.IsVisible || !ScreenBounds.Contains( MousePositionFromTopLeft ) )
            return false;
        if ( this.mouseoverDelegate != null )
            this.mouseoverDelegate();
        return true;
    }

    public virtual void OnPreShow()
    {
    }

    public virtual void OnInput( Vector3 MousePositionFromTopLeft )
    {
    }

    public virtual void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
    }

    public virtual void Render( Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
    }
}
