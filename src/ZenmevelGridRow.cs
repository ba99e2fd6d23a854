using System.Collections.Generic;

/// <summary>
/// One row of a ZenmevelGrid; its cells go into the grid's columns in order. The row is as tall as
/// its tallest cell, kept between MinimumHeight and MaximumHeight.
/// </summary>
public class ZenmevelGridRow
{
    public readonly ZenmevelGrid Table;
    public readonly List<ZenmevelGridCell> Cells = new List<ZenmevelGridCell>();
    public int MinimumHeight = 20;
    public int MaximumHeight = 200;

    public ZenmevelGridRow( ZenmevelGrid Table )
    {
        this.Table = Table;
    }

    public ZenmevelGridCell AddCell( string Text, bool WordWrap )
    {
        ZenmevelGridCell cell = new ZenmevelGridCell();
        cell.Text = Text;
        cell.WordWrap = WordWrap;
        this.Cells.Add( cell );
        return cell;
    }

    public ZenmevelGridCell AddCell( string Text, BitmapFontType FontType, float CharacterSize )
    {
        ZenmevelGridCell cell = this.AddCell( Text, true );
        cell.FontType = FontType;
        cell.CharacterSize = CharacterSize;
        return cell;
    }

    public ZenmevelGridCell AddCell( IGameImage Image )
    {
        ZenmevelGridCell cell = this.AddCell( "", false );
        cell.Image = Image;
        return cell;
    }
}
