/// <summary>
/// Coordinate space of a draw call: screen pixels from the top left, or world (game) units, which the renderer
/// shifts by the viewport.
/// </summary>
public enum DrawIn
{
    ScreenUnits,
    GameUnits
}
