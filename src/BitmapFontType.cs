/// <summary>
/// The bitmap fonts text is drawn in; scene files name them (FontName). None draws nothing.
/// </summary>
public enum BitmapFontType
{
    None,
    SommetBlackOutline,
    SommetBlackOutlineForParagraphs,
    SommetBlackSmallPlain,
    SommetBlackGradient,
    SommetLight,
    CasinoHandwriting,
    PhantomLordOutline,
    Duel,
    Length
}
