using UnityEngine;

/// <summary>
/// Thin vertical scrollbar pinned 6px inside the parent's right, top and bottom edges.
/// CurrentScrollingOffset runs from 0 to MaxScrollingOffset; dragging the thumb changes it, and the
/// owner reads it.
/// </summary>
public class ZenmevelScrollbarVertical : AbstractZenmevelControl
{
    public bool IsMouseDown = false;
    public float CurrentScrollingOffset = 0;
    public float MaxScrollingOffset = 0;
    public bool DidRenderOnLastAttempt = false;

    private Vector3 dragStartMousePositionFromTopLeft;
    private float lastMaxThumbOffset = 0;
    private float dragStartCurrentScrollingOffset;
    private Rect lastAdjustedScreenBoundsForInput;

    public ZenmevelScrollbarVertical()
    {
        childBounds.width = 2;
        childBounds.y = 6;
    }

    public override void OnPreShow()
    {
        IsMouseDown = false;
    }
    public override void OnInput(Vector3 MousePositionFromTopLeft)
    {
        if (!IsEnabled || !IsVisible) return; //Don't be processing input if we're already hidden...
        // With nothing to scroll, a drag cannot start, and a drag already under way stops
        // updating.
        if (MaxScrollingOffset <= 0) return; //don't be processing input when the max scrolling offset is 0, either


        if (ZenmevelMouseInput.Instance.ExtendedUseEvent.isMouse) { //it must be a mouse event
            if (ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseDown) //mouse down start
            {
                if (!this.IsMouseDown) //not already mouse down
                {
                    // The hit area is the whole track from the last render, widened by 6px on each
                    // side, so pressing anywhere on it starts a drag without jumping.
                    if (lastAdjustedScreenBoundsForInput.Contains(MousePositionFromTopLeft)) //mouse within thumb bounds
                    {
                        //Then we're mouse down
                        IsMouseDown = true;
                        dragStartMousePositionFromTopLeft = MousePositionFromTopLeft;
                        dragStartCurrentScrollingOffset = CurrentScrollingOffset;
                    }
                }
            }
            else if (ZenmevelMouseInput.Instance.ExtendedUseEvent.type == EventType.MouseUp) //mouse up end
            {
                if (this.IsMouseDown) //was mouse down
                    IsMouseDown = false;
            }
        }

        if (IsMouseDown)
        {
            float relative = MousePositionFromTopLeft.y - dragStartMousePositionFromTopLeft.y;
            // Turns thumb travel in pixels into content offset. With 100px of thumb travel and a
            // max of 400, dragging 25px scrolls by 100.
            this.CurrentScrollingOffset = dragStartCurrentScrollingOffset + (relative/lastMaxThumbOffset * MaxScrollingOffset);

            if (CurrentScrollingOffset < 0) CurrentScrollingOffset = 0;
            if (CurrentScrollingOffset > MaxScrollingOffset) CurrentScrollingOffset = MaxScrollingOffset;
            // Swallows the mouse event while dragging, so controls underneath do not also react.
            ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
        }
    }
    public override void RenderNonGUI(UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        DidRenderOnLastAttempt = false;

        if (!IsEnabled || !IsVisible) return; //Don't be processing input if we're already hidden...

        //constrain scrolling offset
        if (CurrentScrollingOffset > MaxScrollingOffset) CurrentScrollingOffset = MaxScrollingOffset;
        if (CurrentScrollingOffset < 0) CurrentScrollingOffset = 0;
        // The offset is clamped before this early return, so even a hidden or unneeded bar leaves
        // it within range.
        if (MaxScrollingOffset <= 0) return; //don't be processing input when the max scrolling offset is 0, either

        if (ParentBounds.height <= 0) return;

        childBounds.x = ParentBounds.width - childBounds.width - 6; //just snap it to the right always
        // This size comes from the parent, so the track always spans its height less 6px margins
        // top and bottom.
        childBounds.height = ParentBounds.height - 6 - 6;

        Rect rect = GetBounds(ParentBounds);

        lastAdjustedScreenBoundsForInput = rect;
        lastAdjustedScreenBoundsForInput.x -= 6; //I added a 6px buffer on all sides, so that you only need to be CLOSE to have the mouse do the right thing
        lastAdjustedScreenBoundsForInput.width += 12;
        R.Draw9PartSprite(Game.defVerticalScrollbar, Mathf.RoundToInt(rect.x), Mathf.RoundToInt(rect.y), Mathf.RoundToInt(rect.width), Mathf.RoundToInt(rect.height), true, DrawIn.ScreenUnits, DrawColor, DrawLayer);

        // The thumb sits 1px inside the track at top and bottom and is 1px narrower.
        rect.y += 1;
        rect.height -= 2;
        rect.width -= 1;

        //now let's figure out the proportion that the thumb takes up
        float thumbScale = ParentBounds.height / (MaxScrollingOffset + ParentBounds.height);
        //how big does the thumb end up being, in pixels?
        float thumbHeight = rect.height * thumbScale;
        //cache this to use in input consumption
        lastMaxThumbOffset = rect.height - thumbHeight;
        //first apply the %number to the amount that the thumb can scroll DOWN
        float thumbYOffset = lastMaxThumbOffset * (CurrentScrollingOffset / MaxScrollingOffset);
        if (thumbYOffset > lastMaxThumbOffset)//shouldn't happen, but could, because of fractional rounding
            thumbYOffset = lastMaxThumbOffset;

        R.Draw9PartSprite(Game.defVerticalScrollbarThumb, Mathf.RoundToInt(rect.x), Mathf.RoundToInt(rect.y + thumbYOffset), Mathf.RoundToInt(rect.width), Mathf.RoundToInt(thumbHeight), true, DrawIn.ScreenUnits, DrawColor, DrawLayer);

        DidRenderOnLastAttempt = true;
    }
    /// <summary>
    /// True when any part of an item of half-height HalfHeight, centered on buttonRectY, overlaps
    /// the scroll area.
    /// </summary>
    public bool CalculateShouldDrawElementAtAll(float buttonRectY, float HalfHeight, float MinScrollingAreaY, float MaxScrollingAreaY)
    {
        return (buttonRectY + HalfHeight > MinScrollingAreaY && buttonRectY - HalfHeight < MaxScrollingAreaY);
    }
    /// <summary>
    /// Only renders half when it's coming into focus
    /// </summary>
    public float CalculateFadeColorAlpha(float buttonRectY, float HalfHeight, float MinScrollingAreaY, float MaxScrollingAreaY)
    {
        if (buttonRectY < MinScrollingAreaY)
        { //halfway through fade in
            return (HalfHeight - (MinScrollingAreaY - buttonRectY)) / HalfHeight;
        }
        else if (buttonRectY + HalfHeight + HalfHeight > MaxScrollingAreaY)
        { //fading out
            return (HalfHeight - ((buttonRectY + HalfHeight + HalfHeight) - MaxScrollingAreaY)) / HalfHeight;
        }
        return 1; //full alpha
    }

    public override void Render(Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft)
    {
        //not used
    }
}
