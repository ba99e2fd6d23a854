/// <summary>
/// The point of an image that rotation and scaling keep in place; parsed by name from keyframe and scene files.
/// </summary>
public enum AnchorLocation
{
    Center,
    Up,
    UpLeft,
    Down,
    DownLeft
}
