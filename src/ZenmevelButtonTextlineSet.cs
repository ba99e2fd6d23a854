/*
 * Each render registers the set for input, sums the line heights to size the scrollbar, then lays
 * the lines out top-down from the scroll offset and stores each line's screen bounds. OnInput
 * hit-tests against those stored bounds, so input always acts on the layout of the previous
 * render. A fresh mouse-down on a line with a click delegate sets IsMouseDown, plays the click
 * sound and hands the delegate to the GUI manager. Further mouse-downs are ignored until a MouseUp
 * clears IsMouseDown.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling column of TextLines. A line with a click delegate (or, failing that, the set's own)
/// acts as a button; a line's mouseover delegate runs while the mouse is over it. The scrollbar
/// shows once the lines are taller than the set.
/// </summary>
public class ZenmevelButtonTextlineSet : AbstractZenmevelControl
{
    private const float TEXT_PADDING_X = 4f;

    public bool CenterTextHorizontally = true;
    public ZenmevelButtonClickDelegate ClickDelegate = null;
    /// <summary>
    /// Height of all the lines together, as of the last render.
    /// </summary>
    public float LastMaxInnerY = 0f;

    private readonly List<TextLine> items = new List<TextLine>();
    private readonly ZenmevelScrollbarVertical scrollbar = new ZenmevelScrollbarVertical();
    private bool IsMouseDown = false;
    private Rect lastAdjustedScreenBounds;

    public void AddItem( TextLine Item )
    {
        this.items.Add( Item );
    }

    public void SetItems( IEnumerable<TextLine> Items )
    {
        this.items.Clear();
        if ( Items != null )
            this.items.AddRange( Items );
    }

    public void ClearItems()
    {
        this.items.Clear();
    }

    public void ResetScrollPosition()
    {
        this.scrollbar.CurrentScrollingOffset = 0;
    }

    public override void OnPreShow()
    {
        this.IsMouseDown = false;
        this.scrollbar.OnPreShow();
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        Event e = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        if ( e.type == EventType.MouseUp )
            this.IsMouseDown = false;
        // The MouseUp check comes before this early return, so a release outside the set still
        // clears the latch.
        if ( !this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) )
            return;
        for ( int i = 0; i < this.items.Count; i++ )
        {
            TextLine line = this.items[i];
            if ( !line.LastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) )
                continue;
            if ( line.MouseoverDelegate != null )
                line.MouseoverDelegate();
            // A line's own delegate takes priority over the set's. A line with neither delegate
            // still gets its mouseover call but cannot be clicked.
            ZenmevelButtonClickDelegate click = line.ClickDelegate != null ? line.ClickDelegate : this.ClickDelegate;
            if ( click != null && this.IsEnabled && this.CanReceiveMouseInput && e.isMouse && e.type == EventType.MouseDown && !this.IsMouseDown )
            {
                this.IsMouseDown = true;
                ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
                ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( click );
            }
            // Lines are stacked without overlap, so only the first line under the mouse is
            // handled, whether or not it could be clicked.
            break;
        }
        // This runs for the set as a whole whether or not a line was under the mouse.
        this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedRect = this.GetBounds( ParentBounds );
        // Kept for OnInput, which runs against these bounds rather than recomputing them.
        this.lastAdjustedScreenBounds = adjustedRect;

        float totalHeight = 0f;
        for ( int i = 0; i < this.items.Count; i++ )
            totalHeight += this.items[i].TextSize.Height;
        this.LastMaxInnerY = totalHeight;

        // For example, lines totalling 300 in a set 200 high allow scrolling by up to 100. Lines
        // totalling 150 give 0, so there is nothing to scroll.
        this.scrollbar.MaxScrollingOffset = Mathf.Max( 0f, totalHeight - adjustedRect.height );
        this.scrollbar.RenderNonGUI( R, DrawLayer, DrawColor, adjustedRect, EffectiveScrollPosition, MousePositionFromTopLeft );
        // While the scrollbar shows, the text area loses its width plus 12.
        float textWidth = adjustedRect.width - ( this.scrollbar.DidRenderOnLastAttempt ? this.scrollbar.childBounds.width + 12 : 0 );

        // Scrolling shifts every line up by the offset. The visibility test below then drops the
        // lines pushed out of view.
        float y = adjustedRect.y - this.scrollbar.CurrentScrollingOffset;
        for ( int i = 0; i < this.items.Count; i++ )
        {
            TextLine line = this.items[i];
            float height = line.TextSize.Height;
            float x = adjustedRect.x + TEXT_PADDING_X;
            if ( this.CenterTextHorizontally )
                x = adjustedRect.x + ( textWidth - line.TextSize.Width ) / 2f;
            // The clickable area spans the whole text width, not just the drawn text.
            line.LastAdjustedScreenBounds = new Rect( adjustedRect.x, y, textWidth, height );
            // Only lines wholly inside the set are drawn or can be clicked.
            if ( y >= adjustedRect.y - 0.5f && y + height <= adjustedRect.yMax + 0.5f )
                R.DrawSpriteText( line.DrawnText, Mathf.RoundToInt( x ), Mathf.RoundToInt( y ), line.DrawnFontCharacterSize, line.InnerColor * DrawColor, line.DrawnFontType, DrawIn.ScreenUnits, DrawLayer );
            else
                line.LastAdjustedScreenBounds = new Rect( 0, 0, 0, 0 );
            y += height;
        }
    }
}
