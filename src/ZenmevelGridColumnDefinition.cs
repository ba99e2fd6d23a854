/// <summary>
/// One column of a ZenmevelGrid: as wide as its widest cell text, kept between MinimumWidth and
/// MaximumWidth, plus PaddingWidth after it.
/// </summary>
public class ZenmevelGridColumnDefinition
{
    public int MinimumWidth = 0;
    public int MaximumWidth = 0;
    public int PaddingWidth = 2;
}
