/// <summary>
/// Raw input axes read each frame (CustomAxisInternalData).
/// </summary>
public enum CustomAxisInternal {
    /// <summary>
    /// No axis; never read.
    /// </summary>
    None,
    HorizontalG1,
    VerticalG1,
    a3rdG1,
    a4thG1,
    a5thG1,
    a6thG1,
    a7thG1,
    a8thG1,
    Scrollwheel,
    HorizontalG2,
    VerticalG2,
    a3rdG2,
    a4thG2,
    a5thG2,
    a6thG2,
    a7thG2,
    a8thG2,
    HorizontalG3,
    VerticalG3,
    a3rdG3,
    a4thG3,
    a5thG3,
    a6thG3,
    a7thG3,
    a8thG3,
    /// <summary>
    /// Count sentinel; must not exceed CustomAxis.MAX (the table is sized by that).
    /// </summary>
    MAX,
}
