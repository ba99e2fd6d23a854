/*
 * Maps the mouse's horizontal position on a track to one of a list of evenly spaced items and
 * draws a thumb at the picked item's place. RenderNonGUI stores the track rectangle (the bounds
 * less ValueLabelWidth), which OnInput then uses to test presses and turn mouse x into an index.
 * While a press lasts, each input pass reads the position again, so dragging past either end keeps
 * the first or last item. Changes are queued on the GUI manager with the new item instead of being
 * called at once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A track with a thumb that picks one of its items; the picked item is written to the right of
/// the track, in ValueLabelWidth pixels (none when 0). Pressing on the track and dragging moves
/// the thumb; each change of item queues SelectionChangedDelegate.
/// </summary>
public class ZenmevelHorizontalSlider<ItemType> : AbstractZenmevelControl
{
    public int ValueLabelWidth = 0;
    public ZenmevelSingleSelectSelectionChangedDelegate<ItemType> SelectionChangedDelegate = null;
    public ZenmevelSingleSelectItemDelegate<ItemType> ItemDelegate = null;

    private readonly List<ItemType> items = new List<ItemType>();
    /// <summary>
    /// -1 means nothing is selected; GetSelectedItem then returns the type's default.
    /// </summary>
    private int selectedIndex = -1;
    private bool IsMouseDown = false;
    private Rect lastTrackScreenBounds;

    public void SetItems( IEnumerable<ItemType> Items )
    {
        this.items.Clear();
        if ( Items != null )
            this.items.AddRange( Items );
        // Selects the first item, or none for an empty list, without queuing
        // SelectionChangedDelegate.
        this.selectedIndex = this.items.Count > 0 ? 0 : -1;
    }

    public ItemType GetSelectedItem()
    {
        if ( this.selectedIndex < 0 || this.selectedIndex >= this.items.Count )
            return default( ItemType );
        return this.items[this.selectedIndex];
    }

    /// <summary>
    /// Selects Item; an item the list doesn't hold leaves nothing selected.
    /// </summary>
    public void SetSelectedItem( ItemType Item )
    {
        // IndexOf gives the first equal item, so with duplicates the first one is picked; no
        // delegate is queued.
        this.selectedIndex = this.items.IndexOf( Item );
    }

    public override void OnPreShow()
    {
        this.IsMouseDown = false;
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        Event e = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        // A press must begin on the track, but a release anywhere ends it.
        if ( e.isMouse && e.type == EventType.MouseDown && !this.IsMouseDown && this.IsEnabled && this.CanReceiveMouseInput &&
             this.lastTrackScreenBounds.Contains( MousePositionFromTopLeft ) )
            this.IsMouseDown = true;
        else if ( e.type == EventType.MouseUp )
            this.IsMouseDown = false;

        // No bounds test once pressed, so the drag follows the mouse beyond the track.
        if ( this.IsMouseDown && this.items.Count > 0 )
        {
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
            float fraction = this.lastTrackScreenBounds.width <= 0 ? 0 : ( MousePositionFromTopLeft.x - this.lastTrackScreenBounds.x ) / this.lastTrackScreenBounds.width;
            // With the track at x 100, 200 wide, and 5 items, mouse x 160 gives fraction 0.3, 0.3
            // times 4 is 1.2, index 1; mouse x 340 gives 1.2, clamped to 1, index 4.
            int index = Mathf.RoundToInt( Mathf.Clamp01( fraction ) * ( this.items.Count - 1 ) );
            // The delegate is queued only when the index really changes, not on every pass of a
            // drag.
            if ( index != this.selectedIndex )
            {
                this.selectedIndex = index;
                if ( this.SelectionChangedDelegate != null )
                    ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( this.SelectionChangedDelegate, this.items[index] );
            }
        }
        // Mouseover uses the track alone, so the value label area doesn't trigger it.
        this.TryMouseoverEvent( this.lastTrackScreenBounds, MousePositionFromTopLeft, this.IsEnabled );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedRect = this.GetBounds( ParentBounds );
        Rect track = new Rect( adjustedRect.x, adjustedRect.y, adjustedRect.width - this.ValueLabelWidth, adjustedRect.height );
        this.lastTrackScreenBounds = track;

        if ( Game.defHorizontalSlider != null )
            R.Draw9PartSprite( Game.defHorizontalSlider, Mathf.RoundToInt( track.x ), Mathf.RoundToInt( track.y ), Mathf.RoundToInt( track.width ), Mathf.RoundToInt( track.height ), true, DrawIn.ScreenUnits, DrawColor, DrawLayer );

        if ( this.selectedIndex < 0 || this.selectedIndex >= this.items.Count )
            return;
        IGameImage thumb = this.IsMouseDown ? Game.guiHorizontalSliderThumbActive : Game.guiHorizontalSliderThumb;
        if ( thumb != null )
        {
            // A single item puts the thumb at the left end. The thumb's left edge runs from
            // track.x to track.xMax less its width, so it stays on the track: with 5 items, index
            // 1, a 200-wide track and a 20-wide thumb, it sits 0.25 times 180, or 45, past
            // track.x.
            float fraction = this.items.Count <= 1 ? 0 : this.selectedIndex / (float)( this.items.Count - 1 );
            float thumbX = track.x + fraction * ( track.width - thumb.SpriteWidth );
            R.DrawImage( thumb, Mathf.RoundToInt( thumbX ), Mathf.RoundToInt( track.y + ( track.height - thumb.SpriteHeight ) / 2f ), DrawFrom.UpperLeftScreen, DrawLayer );
        }

        if ( this.ValueLabelWidth > 0 )
        {
            ItemType item = this.items[this.selectedIndex];
            // ItemDelegate, if set, gives the shown value; a null result draws no label.
            object o = this.ItemDelegate != null ? this.ItemDelegate( item ) : item;
            if ( o != null )
            {
                // Leaves a 4-pixel gap between the track and the label.
                Rect valueRect = new Rect( track.xMax + 4, adjustedRect.y, this.ValueLabelWidth - 4, adjustedRect.height );
                ZenmevelGUIManager.Instance.DrawSpriteTextNowrapViaRenderer( valueRect, o.ToString(), BitmapFontType.SommetBlackOutline, 13f, false, true, ColorMath.MenuTextColor * DrawColor, DrawLayer );
            }
        }
    }
}
