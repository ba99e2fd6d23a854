/*
 * Lays out rows of cells in a scrolled area and turns a press on a cell into its queued click
 * delegate. Each RenderNonGUI call works in three passes: it sizes the columns from cell content,
 * then wraps texts and sizes the rows, then draws the rows shifted up by the scrollbar offset.
 * Each drawn cell keeps its screen rectangle, and OnInput hit-tests against those rectangles, so
 * input uses the layout from the latest render. Rows that don't fit wholly inside the area get
 * empty bounds and can't be clicked.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A table of rows and columns inside a fixed area, with a scrollbar once the rows are taller
/// than the area. Cells with a click delegate can be clicked.
/// </summary>
public class ZenmevelGrid : AbstractZenmevelControl
{
    /// <summary>
    /// Cells are matched to columns by index, so a row with more cells than there are columns has
    /// its extra cells neither measured nor drawn.
    /// </summary>
    public readonly List<ZenmevelGridColumnDefinition> ColumnDefinitions = new List<ZenmevelGridColumnDefinition>();
    public readonly List<ZenmevelGridRow> Rows = new List<ZenmevelGridRow>();

    private readonly ZenmevelScrollbarVertical scrollbar = new ZenmevelScrollbarVertical();
    private Rect lastAdjustedScreenBounds;
    /// <summary>
    /// Set when a press lands on a clickable cell, and cleared on mouse up or OnPreShow, so a held
    /// press doesn't fire again.
    /// </summary>
    private bool IsMouseDown = false;

    public ZenmevelGridColumnDefinition AddColumn()
    {
        ZenmevelGridColumnDefinition column = new ZenmevelGridColumnDefinition();
        this.ColumnDefinitions.Add( column );
        return column;
    }

    public ZenmevelGridRow AddRow()
    {
        ZenmevelGridRow row = new ZenmevelGridRow( this );
        this.Rows.Add( row );
        return row;
    }

    /// <summary>
    /// From row FirstRowIndex on, removes the rows (RemoveRows) or just empties their cells.
    /// </summary>
    public void ClearRowCellContents( int FirstRowIndex, bool RemoveRows )
    {
        // FirstRowIndex must not be negative. With 5 rows and FirstRowIndex 3, RemoveRows drops
        // rows 3 and 4; an index of 5 or more does nothing.
        if ( FirstRowIndex >= this.Rows.Count )
            return;
        if ( RemoveRows )
        {
            this.Rows.RemoveRange( FirstRowIndex, this.Rows.Count - FirstRowIndex );
            return;
        }
        // Emptying keeps the rows and cells with their fonts, colours and heights; emptied cells
        // measure 0, so their rows fall back to MinimumHeight.
        for ( int i = FirstRowIndex; i < this.Rows.Count; i++ )
        {
            List<ZenmevelGridCell> cells = this.Rows[i].Cells;
            for ( int j = 0; j < cells.Count; j++ )
            {
                cells[j].Text = "";
                cells[j].Image = null;
                cells[j].ClickDelegate = null;
            }
        }
    }

    public override void OnPreShow()
    {
        this.IsMouseDown = false;
        this.scrollbar.OnPreShow();
    }

    public override void OnInput( Vector3 MousePositionFromTopLeft )
    {
        Event e = ZenmevelMouseInput.Instance.ExtendedUseEvent;
        // Cleared before the bounds test, so a release outside the grid also re-arms it.
        if ( e.type == EventType.MouseUp )
            this.IsMouseDown = false;
        if ( !this.lastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) )
            return;
        if ( e.isMouse && e.type == EventType.MouseDown && !this.IsMouseDown && this.IsEnabled && this.CanReceiveMouseInput )
        {
            // The delegate is queued on the GUI manager rather than called here, and the press is
            // consumed so other controls don't act on it too.
            for ( int i = 0; i < this.Rows.Count; i++ )
            {
                List<ZenmevelGridCell> cells = this.Rows[i].Cells;
                for ( int j = 0; j < cells.Count; j++ )
                {
                    ZenmevelGridCell cell = cells[j];
                    if ( cell.ClickDelegate == null || !cell.LastAdjustedScreenBounds.Contains( MousePositionFromTopLeft ) )
                        continue;
                    this.IsMouseDown = true;
                    ZenmevelMouseInput.Instance.ConsumeMouseDownEvent();
                    Game.Instance.PlaySound( "ButtonClick", SoundType.Interface );
                    ZenmevelGUIManager.Instance.SetClickDelegateToBeCalled( cell.ClickDelegate );
                    break;
                }
            }
        }
        this.TryMouseoverEvent( this.lastAdjustedScreenBounds, MousePositionFromTopLeft );
    }

    public override void RenderNonGUI( UnityRenderer R, DrawLayer DrawLayer, Color DrawColor, Rect ParentBounds, Vector2 EffectiveScrollPosition, Vector3 MousePositionFromTopLeft )
    {
        DelayedRenderer.RegisterControlForInputInLayer( DrawLayer, this );
        Rect adjustedRect = this.GetBounds( ParentBounds );
        this.lastAdjustedScreenBounds = adjustedRect;

        //column widths: the widest text, kept between each column's minimum and maximum
        float[] columnWidths = new float[this.ColumnDefinitions.Count];
        for ( int c = 0; c < columnWidths.Length; c++ )
        {
            ZenmevelGridColumnDefinition column = this.ColumnDefinitions[c];
            // Content is measured only when MaximumWidth exceeds MinimumWidth; otherwise the
            // column is fixed at MinimumWidth, which is 0 with the defaults. With Min 50 and Max
            // 120, a widest text of 90 gives 90, one of 150 gives 120, and all texts under 50 give
            // 50.
            float width = column.MinimumWidth;
            if ( column.MaximumWidth > column.MinimumWidth )
            {
                for ( int i = 0; i < this.Rows.Count; i++ )
                {
                    if ( c >= this.Rows[i].Cells.Count )
                        continue;
                    ZenmevelGridCell cell = this.Rows[i].Cells[c];
                    // An image's width counts instead of the cell's text.
                    float cellWidth = cell.Image != null ? cell.Image.SpriteWidth : ( string.IsNullOrEmpty( cell.Text ) ? 0 : R.MeasureSpriteText( cell.Text, cell.FontType, cell.CharacterSize ).Width );
                    if ( cellWidth > width )
                        width = cellWidth;
                }
                if ( width > column.MaximumWidth )
                    width = column.MaximumWidth;
            }
            columnWidths[c] = width;
        }

        //wrap the texts and find the row heights
        List<string[]> wrappedTexts = new List<string[]>( this.Rows.Count );
        // Per row, the text as it will be drawn, with wrap line breaks; entries stay null for
        // image cells, empty texts and cells past the last column, and a null entry draws nothing.
        float[] rowHeights = new float[this.Rows.Count];
        float totalHeight = 0;
        for ( int i = 0; i < this.Rows.Count; i++ )
        {
            ZenmevelGridRow row = this.Rows[i];
            string[] texts = new string[row.Cells.Count];
            float height = row.MinimumHeight;
            for ( int c = 0; c < row.Cells.Count && c < columnWidths.Length; c++ )
            {
                ZenmevelGridCell cell = row.Cells[c];
                float cellHeight = 0;
                if ( cell.Image != null )
                    cellHeight = cell.Image.SpriteHeight;
                else if ( !string.IsNullOrEmpty( cell.Text ) )
                {
                    string text = cell.Text;
                    if ( cell.WordWrap )
                        cellHeight = R.MeasureAndWordWrapSpriteText( ref text, Mathf.RoundToInt( columnWidths[c] ), cell.FontType, cell.CharacterSize ).Height;
                    else
                        cellHeight = R.MeasureSpriteText( text, cell.FontType, cell.CharacterSize ).Height;
                    texts[c] = text;
                }
                if ( cellHeight > height )
                    height = cellHeight;
            }
            // MaximumHeight of 0 or less means no cap. With Min 20 and Max 200, a wrapped text 260
            // tall gives 200, and an empty row gives 20.
            if ( row.MaximumHeight > 0 && height > row.MaximumHeight )
                height = row.MaximumHeight;
            rowHeights[i] = height;
            wrappedTexts.Add( texts );
            totalHeight += height;
        }

        // Rows totalling 500 in a 300-tall area allow scrolling by 200; content that fits gives 0.
        this.scrollbar.MaxScrollingOffset = Mathf.Max( 0f, totalHeight - adjustedRect.height );
        this.scrollbar.RenderNonGUI( R, DrawLayer, DrawColor, adjustedRect, EffectiveScrollPosition, MousePositionFromTopLeft );

        // Starts above the area by the scroll offset, so scrolled-past rows get y values above its
        // top.
        float y = adjustedRect.y - this.scrollbar.CurrentScrollingOffset;
        for ( int i = 0; i < this.Rows.Count; i++ )
        {
            ZenmevelGridRow row = this.Rows[i];
            // Only rows lying wholly inside the area are drawn, with half a pixel of slack for
            // rounding; a partly visible row is skipped, not clipped. With the area from 100 to
            // 400, offset 30 and rows 40 tall, row 0 at 70 is hidden and row 1 at 110 is shown.
            bool isShown = y >= adjustedRect.y - 0.5f && y + rowHeights[i] <= adjustedRect.yMax + 0.5f;
            float x = adjustedRect.x;
            for ( int c = 0; c < row.Cells.Count && c < columnWidths.Length; c++ )
            {
                ZenmevelGridCell cell = row.Cells[c];
                Rect cellRect = new Rect( x, y, columnWidths[c], rowHeights[i] );
                // x advances for hidden rows too, though nothing uses it there.
                x += columnWidths[c] + this.ColumnDefinitions[c].PaddingWidth;
                if ( !isShown )
                {
                    // A zero-sized rectangle contains no point, so a hidden cell can't be clicked.
                    cell.LastAdjustedScreenBounds = new Rect( 0, 0, 0, 0 );
                    continue;
                }
                cell.LastAdjustedScreenBounds = cellRect;
                // Colours are multiplied by DrawColor so the whole grid can be tinted or faded.
                if ( cell.BackgroundColor.a > 0 && Game.defPanelTextWhite != null )
                    R.Draw9PartSprite( Game.defPanelTextWhite, Mathf.RoundToInt( cellRect.x ), Mathf.RoundToInt( cellRect.y ), Mathf.RoundToInt( cellRect.width ), Mathf.RoundToInt( cellRect.height ), true, DrawIn.ScreenUnits, cell.BackgroundColor * DrawColor, DrawLayer );
                // Images are drawn at their own size from the cell's top-left corner.
                if ( cell.Image != null )
                    R.DrawImage( cell.Image, Mathf.RoundToInt( cellRect.x ), Mathf.RoundToInt( cellRect.y ), DrawFrom.UpperLeftScreen, DrawLayer );
                else if ( wrappedTexts[i][c] != null )
                    R.DrawSpriteText( wrappedTexts[i][c], Mathf.RoundToInt( cellRect.x ), Mathf.RoundToInt( cellRect.y ), cell.CharacterSize, cell.ForegoundColor * DrawColor, cell.FontType, DrawIn.ScreenUnits, DrawLayer );
            }
            y += rowHeights[i];
        }
    }
}
