/// <summary>
/// Which mouse button made the GUI click being handled.
/// </summary>
public enum ClickType
{
    None = 0,
    Left = 1,
    Right = 2,
    Middle = 3,
}
