/// <summary>
/// Sheet layout of a static object's animation images: the sheet side in pixels, and for the split layouts how
/// many sheets go in one row.
/// </summary>
public enum AnimatorDict
{
    None,
    d32,
    d64,
    d128,
    d256,
    d512,
    d1024,
    d512_1PerRow,
    d1024_1PerRow,
    d1024_2PerRow
}
