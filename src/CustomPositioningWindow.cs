/*
 * Lays out a window's content by hand: pooled text and icon labels are handed out in request
 * order, sized, and placed by a cursor that moves down the window, across a row, or down a
 * vertical group inside a row. Every pre-render hides all pooled labels and rewinds the pools and
 * the cursor, so the subclass re-requests and re-places the same labels in the same order each
 * frame. A new game instead removes the pooled labels entirely. Labels taken since the last batch
 * start can be measured together and shifted by one offset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subclasses call the CustomPositioning_ methods while building their content; only the pooled
/// labels take part in batch measuring and moving, even though any control can be positioned.
/// </summary>
public abstract class CustomPositioningWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Center, Left and Right place against the layout cursor; the remaining cases place relative
    /// to the bounds of the control positioned just before.
    /// </summary>
    public enum CustomPositioning_Justification
    {
        Center, Left, Right, LeftJustifiedAgainstLastControlCenterVertically, LeftJustifiedAgainstLastControlAlignVertically,
        BottomJustifiedAgainstLastControl, TopJustifiedAgainstLastControl
    }

    #region Custom Positioning

    /// <summary>
    /// Pooled labels are never handed out twice in one pass: each pool is split into entries in use
    /// (below the next-free index) and entries hidden and waiting for reuse.
    /// </summary>
    private List<ZenmevelDoubleBufferedLabel> customPositioning_textLabels = new List<ZenmevelDoubleBufferedLabel>();
    private List<ZenmevelLabel> customPositioning_iconLabels = new List<ZenmevelLabel>();
    private int customPositioning_nextTextLabelIndex = 0; //index into the above list of the next free text label
    private int customPositioning_currentBatchFirstTextLabelIndex = 0;  //used when positioning a batch of controls, will remember where the list started so that we can move them around as a group
    private int customPositioning_nextIconLabelIndex = 0;   //index into the above list of the next free icon label
    private int customPositioning_currentBatchFirstIconLabelIndex = 0;  //used when positioning a batch of controls, will remember where the list started so that we can move them around as a group

    /// <summary>
    /// Next Y for stacked placement outside a row; inside a row it stays at the row's top.
    /// </summary>
    private int customPositioning_currentY = 0;
    /// <summary>
    /// Set by BeginRow and cleared by EndRow.
    /// </summary>
    private bool customPositioning_inRow = false;
    /// <summary>
    /// Lowest bottom edge reached by any control in the open row; becomes the new current Y when
    /// the row ends.
    /// </summary>
    private int customPositioning_yToPutNextControlAtAfterEndingCurrentRow = 0;
    /// <summary>
    /// Left edge for the next control in the open row; it is the right edge of the widest control
    /// placed so far in that row.
    /// </summary>
    private int customPositioning_xToPutNextControlAtDuringCurrentRow = 0;
    private bool customPositioning_inVerticalGroupWithinRow = false;
    /// <summary>
    /// Widest right edge inside the open vertical group; becomes the row's X when the group ends.
    /// </summary>
    private int customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow = 0;
    /// <summary>
    /// Next Y for stacking inside the vertical group.
    /// </summary>
    private int customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow = 0;
    /// <summary>
    /// Read by the relative justifications and overwritten after every placement.
    /// </summary>
    private Rect customPositioning_lastPositionedControlBounds = ZenmevelRectangle.UnityRect_Empty;

    /// <summary>
    /// Brown acts as the "not set" value: pooled text labels get this colour at reset only after
    /// SetDefaultLabelColor has changed it to something else.
    /// </summary>
    private Color customPositioning_defaultColor = ColorMath.Brown;

    protected override void SubclassReinitializeForNewGame()
    {
        // Passing true drops every pooled label from the window's controls, so a new game starts
        // with empty pools.
        CustomPositioning_Reinitialize(true);
    }

    protected override void SubclassInit()
    {
        // Not really needed when using custom positioning
        autoLayoutEnabled = false;
    }

    protected override bool SubclassPreRender()
    {
        // Runs before each render, so every frame's layout starts from hidden labels and a zeroed
        // cursor.
        CustomPositioning_Reinitialize(false);
        return true;
    }

    /// <summary>
    /// Either detaches all pooled labels (true) or keeps them and resets their state so they can be
    /// handed out again (false).
    /// </summary>
    private void CustomPositioning_Reinitialize(bool RemoveControlsFromMemory)
    {
        //Reset the labels for reuse
        for (int i = 0; i < customPositioning_textLabels.Count; i++)
        {
            ZenmevelDoubleBufferedLabel label = customPositioning_textLabels[i];
            if (RemoveControlsFromMemory)
            {
                controls.Remove(label);
                customPositioning_textLabels.RemoveAt(i);
                // Removing shifts later entries down by one, so the index steps back to avoid
                // skipping the next label.
                i--;
            }
            else
            {
                label.IsVisible = false; //default to off
                label.IsEnabled = false; //default to off
                label.childBounds = ZenmevelRectangle.UnityRect_Empty;
                // A label created later in this pass keeps its creation font until the next reset
                // runs.
                label.SetFontType(BitmapFontType.SommetLight, 14);
                label.CustomBoxStyle = null;
                // Clears the double buffer so stale text from the previous frame is not shown.
                label.Buffer.EnsureResetForNextUpdate();
                label.SetMouseoverDelegate(null);
                if (this.customPositioning_defaultColor != ColorMath.Brown) label.InnerColor = customPositioning_defaultColor;
            }
        }
        // Rewinding the index makes the next GetNextTextLabel return the first pooled label again.
        customPositioning_nextTextLabelIndex = 0;

        for (int i = 0; i < customPositioning_iconLabels.Count; i++)
        {
            ZenmevelLabel iconLabel = customPositioning_iconLabels[i];
            if (RemoveControlsFromMemory)
            {
                controls.Remove(iconLabel);
                customPositioning_iconLabels.RemoveAt(i);
                i--;
            }
            else
            {
                iconLabel.IsVisible = false; //default to off
                iconLabel.IsEnabled = false; //default to off
                iconLabel.childBounds = ZenmevelRectangle.UnityRect_Empty;
                iconLabel.InnerColor = ColorMath.White;
                iconLabel.SetMouseoverDelegate(null);
            }
        }
        customPositioning_nextIconLabelIndex = 0;

        //start a new batch
        CustomPositioning_PrepareForNewBatch();
    }
    /// <summary>
    /// Marks the current next-free indices as the start of a new batch and resets all cursor state,
    /// so layout restarts at Y 0 with no row or group open.
    /// </summary>
    private void CustomPositioning_PrepareForNewBatch()
    {
        this.customPositioning_currentBatchFirstTextLabelIndex = this.customPositioning_nextTextLabelIndex;
        this.customPositioning_currentBatchFirstIconLabelIndex = this.customPositioning_nextIconLabelIndex;
        this.customPositioning_currentY = 0;
        this.customPositioning_inRow = false;
        this.customPositioning_yToPutNextControlAtAfterEndingCurrentRow = 0;
        this.customPositioning_xToPutNextControlAtDuringCurrentRow = 0;
        this.customPositioning_inVerticalGroupWithinRow = false;
        this.customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow = 0;
        this.customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow = 0;
        this.customPositioning_lastPositionedControlBounds = ZenmevelRectangle.UnityRect_Empty;
    }

    /// <summary>
    /// Returns the next free pooled text label, made visible and enabled; it grows the pool by one
    /// only when every existing label is already in use this pass.
    /// </summary>
    public ZenmevelDoubleBufferedLabel CustomPositioning_GetNextTextLabel()
    {
        ZenmevelDoubleBufferedLabel ret;
        // Equality means every pooled label is taken.
        if (customPositioning_textLabels.Count == customPositioning_nextTextLabelIndex)
        {
            //found no empty ones, so add a new one
            ret = AddDoubleBufferedLabel(20, 20, BitmapFontType.SommetBlackOutline, 13);
            // The new label lands at exactly the index about to be read, because the index equals
            // the old count.
            customPositioning_textLabels.Add(ret);
        }
        ZenmevelDoubleBufferedLabel result = customPositioning_textLabels[customPositioning_nextTextLabelIndex];
        result.IsVisible = true;
        result.IsEnabled = true;
        customPositioning_nextTextLabelIndex++;
        return result;
    }

    /// <summary>
    /// The overloads with a window-bounds argument pass this window's Bounds, and the
    /// MinWidth/MaxWidth overload sizes without them.
    /// </summary>
    public ZenmevelSize CustomPositioning_SizeTextLabel(ZenmevelDoubleBufferedLabel TextLabel) { return TextLabel.SizeTextLabel(this.Bounds); }
    public ZenmevelSize CustomPositioning_SizeTextLabel(ZenmevelDoubleBufferedLabel TextLabel, int MinWidth) { return TextLabel.SizeTextLabel(this.Bounds, MinWidth); }
    public ZenmevelSize CustomPositioning_SizeTextLabel(ZenmevelDoubleBufferedLabel TextLabel, int MinWidth, int MaxWidth) { return TextLabel.SizeTextLabel(MinWidth, MaxWidth); }
    public void CustomPositioning_SizeTextLabel(ZenmevelLabel TextLabel) { TextLabel.SetSizeToText(); }

    /// <summary>
    /// Pooled icon labels are handed out the same way as text labels, but come back with empty text
    /// and no Image, so the caller must assign an Image before using the sizing methods.
    /// </summary>
    public ZenmevelLabel CustomPositioning_GetNextIconLabel()
    {
        ZenmevelLabel ret;
        if (customPositioning_iconLabels.Count == customPositioning_nextIconLabelIndex)
        {
            //found no empty ones, so add a new one
            ret = AddLabel(20, 20, "");
            customPositioning_iconLabels.Add(ret);
            if (customPositioning_textLabels.Count > 0)
            {
                controls.Remove(ret);
                //Add to earilest point we can, so icons are always behind labels
                int indexOfFirstTextLabel = controls.IndexOf(customPositioning_textLabels[0]);
                // The new icon is moved in controls to just before the first pooled text label, so
                // in that list it comes ahead of all pooled text labels.
                controls.Insert(indexOfFirstTextLabel, ret);
            }
        }
        ZenmevelLabel result = customPositioning_iconLabels[customPositioning_nextIconLabelIndex];
        result.SetText("");
        result.Image = null;
        result.IsVisible = true;
        result.IsEnabled = true;
        customPositioning_nextIconLabelIndex++;
        return result;
    }

    /// <summary>
    /// -1 for both limits means neither axis is clamped.
    /// </summary>
    public ZenmevelSize CustomPositioning_SizeIconLabel(ZenmevelLabel IconLabel) //1 to 1 scale
    {
        return CustomPositioning_SizeIconLabel(IconLabel, -1, -1);
    }
    public ZenmevelSize CustomPositioning_SizeIconLabel(ZenmevelLabel IconLabel, int MaxHeight) //1 to 1 scale
    {
        return CustomPositioning_SizeIconLabel(IconLabel, -1, MaxHeight);
    }
    /// <summary>
    /// Width and height are clamped separately, so aspect ratio is not kept: a 64x32 sprite with
    /// MaxHeight 16 becomes 64x16. A limit of zero or below disables clamping on that axis. Image
    /// must not be null.
    /// </summary>
    public ZenmevelSize CustomPositioning_SizeIconLabel(ZenmevelLabel IconLabel, int MaxWidth, int MaxHeight) //1 to 1 scale
    {
        ZenmevelSize result;
        result.Width = IconLabel.Image.SpriteWidth;
        result.Height = IconLabel.Image.SpriteHeight;
        if (MaxWidth > 0)
            if (result.Width > MaxWidth) result.Width = MaxWidth;
        if (MaxHeight > 0)
            if (result.Height > MaxHeight) result.Height = MaxHeight;

        IconLabel.childBounds.width = result.Width;
        IconLabel.childBounds.height = result.Height;
        // Resetting scale means a label reused after CustomPositioning_SizeScaledIconLabel draws
        // unscaled again.
        IconLabel.TextureScale = 1;
        IconLabel.UseTextureScale = false;
        return result;
    }

    //Only makes icon label larger than the current size
    public ZenmevelSize CustomPositioning_SizeIconLabelOnlyIfIncreasing(ZenmevelLabel IconLabel) //1 to 1 scale
    {
        ZenmevelSize result;
        result.Width = IconLabel.Image.SpriteWidth;
        result.Height = IconLabel.Image.SpriteHeight;
        if (IconLabel.childBounds.width > result.Width)
            result.Width = Mathf.RoundToInt(IconLabel.childBounds.width);
        if (IconLabel.childBounds.height > result.Height)
            result.Height = Mathf.RoundToInt(IconLabel.childBounds.height);
        IconLabel.childBounds.width = result.Width;
        IconLabel.childBounds.height = result.Height;
        IconLabel.TextureScale = 1;
        IconLabel.UseTextureScale = false;
        return result;
    }

    /// <summary>
    /// Sizes are truncated after scaling: a 33x21 sprite at scale 1.5 gives 49x31.
    /// </summary>
    public ZenmevelSize CustomPositioning_SizeScaledIconLabel(ZenmevelLabel IconLabel, float Scale)
    {
        // Scale 1 goes through the unscaled path, which also turns UseTextureScale off.
        if (Scale == 1) return CustomPositioning_SizeIconLabel(IconLabel);
        ZenmevelSize result;
        result.Width = IconLabel.Image.SpriteWidth;
        result.Height = IconLabel.Image.SpriteHeight;

        result.Width = (int)(result.Width * Scale);
        result.Height = (int)(result.Height * Scale);

        IconLabel.childBounds.width = result.Width;
        IconLabel.childBounds.height = result.Height;
        IconLabel.TextureScale = Scale;
        IconLabel.UseTextureScale = true;
        return result;
    }

    public void CustomPositioning_PositionControl(AbstractZenmevelControl Control, CustomPositioning_Justification JustificationToUse)
    {
        CustomPositioning_PositionControl(Control, JustificationToUse, 0, 0);
    }
    /// <summary>
    /// Places the control by justification, then grows whichever cursor is active so that later
    /// controls go below or beside it.
    /// </summary>
    public void CustomPositioning_PositionControl(AbstractZenmevelControl Control, CustomPositioning_Justification JustificationToUse, int AddedXSpacing, int AddedYSpacing)
    {
        // Null is passed for the other-control argument; placement never reads it.
        CustomPositioning_PositionControlJustifyHelper(Control, JustificationToUse, null, AddedXSpacing, AddedYSpacing);
        int maxY = (int)Control.childBounds.yMax;
        int maxX = (int)Control.childBounds.xMax;
        // The cursors only grow, so a control placed above the cursor
        // (TopJustifiedAgainstLastControl, negative spacing) never pulls it back up.
        if (!customPositioning_inRow)
        {
            // Outside a row, the next stacked control goes directly under the lowest bottom so
            // far, with no gap unless spacing is added.
            if (customPositioning_currentY < maxY) customPositioning_currentY = maxY;
        }
        else if (!customPositioning_inVerticalGroupWithinRow)
        {
            if (customPositioning_yToPutNextControlAtAfterEndingCurrentRow < maxY) customPositioning_yToPutNextControlAtAfterEndingCurrentRow = maxY;
            // In a row the next control starts at the widest right edge so far: a 50-wide control
            // at X 0 moves the row X to 50.
            if (customPositioning_xToPutNextControlAtDuringCurrentRow < maxX) customPositioning_xToPutNextControlAtDuringCurrentRow = maxX;
        }
        else
        {
            // Inside a vertical group the row X stays fixed so the group stacks; the group's
            // widest edge and the row's bottom are still tracked for when the group and row end.
            if (customPositioning_yToPutNextControlAtAfterEndingCurrentRow < maxY) customPositioning_yToPutNextControlAtAfterEndingCurrentRow = maxY;
            if (customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow < maxX) customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow = maxX;
            if (customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow < maxY) customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow = maxY;
        }
    }
    /// <summary>
    /// Writes X and Y into Control.childBounds for the chosen justification and records the result
    /// as the last positioned bounds.
    /// </summary>
    private void CustomPositioning_PositionControlJustifyHelper(AbstractZenmevelControl Control,
        CustomPositioning_Justification JustificationToUse, AbstractZenmevelControl OtherControl,
        int AddedXSpacing, int AddedYSpacing)
    {
        int useLeftEdge = 0;
        // Outside a vertical group this is the current Y, which inside a row is still the row's
        // top because current Y does not advance until EndRow.
        int useYCoordinateBecauseWeAreInARow = customPositioning_currentY;
        // Outside a row the left edge is always 0.
        if (customPositioning_inRow) useLeftEdge = customPositioning_xToPutNextControlAtDuringCurrentRow;
        // Inside a vertical group, Center, Left and Right take Y from the group instead of
        // currentY; the other cases take Y from the last control.
        if (customPositioning_inVerticalGroupWithinRow) useYCoordinateBecauseWeAreInARow = customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow;

        switch (JustificationToUse)
        {
            case CustomPositioning_Justification.Center:
                // Centres in the space right of the left edge: window 400 wide, left edge 100,
                // control 60 wide gives 100 + 150 - 30 = 220.
                Control.childBounds.x = useLeftEdge + ((Bounds.width - useLeftEdge) / 2) - (Control.childBounds.width / 2) + AddedXSpacing;
                Control.childBounds.y = useYCoordinateBecauseWeAreInARow + AddedYSpacing;
                break;
            case CustomPositioning_Justification.Left:
                Control.childBounds.x = useLeftEdge + AddedXSpacing;
                Control.childBounds.y = useYCoordinateBecauseWeAreInARow + AddedYSpacing;
                break;
            case CustomPositioning_Justification.Right:
                // Right ignores the row cursor and puts the right edge on the window's right edge.
                Control.childBounds.x = Bounds.width - Control.childBounds.width + AddedXSpacing;
                Control.childBounds.y = useYCoordinateBecauseWeAreInARow + AddedYSpacing;
                break;
            case CustomPositioning_Justification.LeftJustifiedAgainstLastControlAlignVertically:
                // A fixed 4-pixel gap is added after the previous control's right edge.
                Control.childBounds.x = customPositioning_lastPositionedControlBounds.xMax + 4 + AddedXSpacing;
                Control.childBounds.y = customPositioning_lastPositionedControlBounds.yMin + AddedYSpacing;
                break;
            case CustomPositioning_Justification.LeftJustifiedAgainstLastControlCenterVertically:
                Control.childBounds.x = customPositioning_lastPositionedControlBounds.xMax + 4 + AddedXSpacing;
                // Centres the two controls on each other vertically: previous top 10 and height
                // 40, new height 20 gives Y 10 + 20 - 10 = 20.
                Control.childBounds.y = customPositioning_lastPositionedControlBounds.yMin + (customPositioning_lastPositionedControlBounds.height / 2f) - (Control.childBounds.height / 2) + AddedYSpacing;
                break;
            case CustomPositioning_Justification.BottomJustifiedAgainstLastControl:
                Control.childBounds.x = customPositioning_lastPositionedControlBounds.x + AddedXSpacing;
                Control.childBounds.y = customPositioning_lastPositionedControlBounds.yMax + AddedYSpacing;
                break;
            case CustomPositioning_Justification.TopJustifiedAgainstLastControl:
                Control.childBounds.x = customPositioning_lastPositionedControlBounds.x + AddedXSpacing;
                // Puts the control's bottom edge on the previous control's top edge.
                Control.childBounds.y = customPositioning_lastPositionedControlBounds.y - Control.childBounds.height + AddedYSpacing;
                break;
        }
        // Recorded for every justification, so a relative justification always refers to the
        // control placed just before it.
        customPositioning_lastPositionedControlBounds = Control.childBounds;
    }

    //All subsequent calls to CustomPositioning_PositionControl or any of the other positioning calls,
    //will put the controls side by side, as soon as anything ends the row using CustomPositioning_EndRow.
    public void CustomPositioning_BeginRow()
    {
        this.customPositioning_inRow = true;
        customPositioning_xToPutNextControlAtDuringCurrentRow = 0;
        // Starting the row's bottom at the current Y means ending an empty row leaves current Y
        // unchanged.
        customPositioning_yToPutNextControlAtAfterEndingCurrentRow = customPositioning_currentY;
    }
    public void CustomPositioning_EndRow()
    {
        this.customPositioning_inRow = false;
        // The next stacked control goes below the tallest control in the row.
        customPositioning_currentY = customPositioning_yToPutNextControlAtAfterEndingCurrentRow;
        customPositioning_yToPutNextControlAtAfterEndingCurrentRow = 0;
        customPositioning_xToPutNextControlAtDuringCurrentRow = 0;
    }

    //Row controls all stacked vertically don't end up side by side in the row
    public void CustomPositioning_BeginVerticalGroupWithinRow()
    {
        // While the group is open, placements stack downward at the row X that was current when
        // the group began.
        this.customPositioning_inVerticalGroupWithinRow = true;
        // Current Y is still the row's top here, so the group starts level with the rest of the
        // row.
        customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow = customPositioning_currentY;
        // Seeding with the row X means an empty group leaves the row X unchanged.
        customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow = customPositioning_xToPutNextControlAtDuringCurrentRow;
    }
    public void CustomPositioning_EndVerticalGroupWithinRow()
    {
        this.customPositioning_inVerticalGroupWithinRow = false;
        // The row continues right of the widest group member: row X 100 with members 50 and 80
        // wide makes it 180.
        customPositioning_xToPutNextControlAtDuringCurrentRow = customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow;
        customPositioning_xToPutNextControlAtAfterEndingCurrentVerticalGroupWithinRow = 0;
        customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow = 0;
    }
    /// <summary>
    /// Adds vertical space to the stacking cursor.
    /// </summary>
    public void CustomPositioning_SkipHeight(int AmountToSkip)
    {
        // This check comes before the vertical-group check, and a vertical group is normally open
        // inside a row.
        if (customPositioning_inRow) throw new Exception("SkipHeight not supported while in a row");
        if (customPositioning_inVerticalGroupWithinRow) customPositioning_yToPutNextControlAtDuringCurrentVerticalGroupWithinRow += AmountToSkip;
        else customPositioning_currentY += AmountToSkip;
    }
    /// <summary>
    /// Adds horizontal space to the row cursor; outside a row it throws.
    /// </summary>
    public void CustomPositioning_SkipWidth(int AmountToSkip)
    {
        if (customPositioning_inRow) customPositioning_xToPutNextControlAtDuringCurrentRow += AmountToSkip;
        else if (customPositioning_inVerticalGroupWithinRow) throw new Exception("SkipHeight not supported while in a vertical group within a row");
        else throw new Exception("SkipHeight not supported while not in a row");
    }
    
    /// <summary>
    /// Unions the bounds of every pooled text and icon label taken since the batch began; with none
    /// taken it returns the all-zero rectangle.
    /// </summary>
    public ZenmevelRectangle CustomPositioning_GetBoundsOfAllCustomPositioningTextAndIconLabelsInCurrentBatch()
    {
        ZenmevelRectangle bounds = ZenmevelRectangle.AllZerosInstance;
        // The first label seeds the rectangle so the zero rectangle never joins the union.
        bool boundsIsSet = false;
        for (int i = customPositioning_currentBatchFirstTextLabelIndex; i < customPositioning_nextTextLabelIndex; i++)
        {
            AbstractZenmevelControl control = customPositioning_textLabels[i];
            if (boundsIsSet)
            {
                bounds = bounds.GetUnionWith(ZenmevelRectangle.FromUnityRect(control.childBounds));
            }
            else
            {
                bounds = ZenmevelRectangle.FromUnityRect(control.childBounds);
                boundsIsSet = true;
            }
        }
        for (int i = customPositioning_currentBatchFirstIconLabelIndex; i < customPositioning_nextIconLabelIndex; i++)
        {
            AbstractZenmevelControl control = customPositioning_iconLabels[i];
            if (boundsIsSet)
            {
                bounds = bounds.GetUnionWith(ZenmevelRectangle.FromUnityRect(control.childBounds));
            }
            else
            {
                bounds = ZenmevelRectangle.FromUnityRect(control.childBounds);
                boundsIsSet = true;
            }
        }
        return bounds;
    }

    /// <summary>
    /// Shifts every pooled label taken since the batch began, for example to centre a measured
    /// batch; controls positioned outside the pools are not moved.
    /// </summary>
    public void CustomPositioning_MoveAllTextAndIconLabelsInCurrentBatchByOffset(ZenmevelPoint Offset)
    {
        for (int i = customPositioning_currentBatchFirstTextLabelIndex; i < customPositioning_nextTextLabelIndex; i++)
        {
            AbstractZenmevelControl control = customPositioning_textLabels[i];
            control.childBounds.x += Offset.X;
            control.childBounds.y += Offset.Y;
        }
        for (int i = customPositioning_currentBatchFirstIconLabelIndex; i < customPositioning_nextIconLabelIndex; i++)
        {
            AbstractZenmevelControl control = customPositioning_iconLabels[i];
            control.childBounds.x += Offset.X;
            control.childBounds.y += Offset.Y;
        }
    }

    public void CustomPositioning_SetDefaultLabelColor(Color NewColor)
    {
        // Applied at the next pooled-label reset, not to labels already handed out.
        this.customPositioning_defaultColor = NewColor;
    }

    //Must be called after all calls to CustomPositioning_PositionControl and such, but before using any additional calls
    //like GetBoundsOfAllCustomPositioningControlsInCurrentBatch or MoveAllCustomPositioningControlsInCurrentBatchByOffset
    public void CustomPositioning_BeginNewControlBatch()
    {
        // Also moves the layout cursor back to Y 0, so the next batch is laid out from the top
        // before being moved.
        CustomPositioning_PrepareForNewBatch();
    }

    #endregion
}
