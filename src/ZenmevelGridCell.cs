using UnityEngine;

/// <summary>
/// One cell of a ZenmevelGridRow: a text or an image on an optional background colour. A cell
/// with a click delegate acts as a button.
/// </summary>
public class ZenmevelGridCell
{
    public string Text = "";
    public IGameImage Image = null;
    public BitmapFontType FontType = BitmapFontType.SommetBlackOutline;
    public float CharacterSize = 13f;
    public bool WordWrap = true;
    public Color BackgroundColor = new Color( 0f, 0f, 0f, 0f );
    public Color ForegoundColor = ColorMath.MenuTextColor;
    public ZenmevelButtonClickDelegate ClickDelegate = null;
    /// <summary>
    /// Where the cell was drawn last, for clicks.
    /// </summary>
    public Rect LastAdjustedScreenBounds;
}
