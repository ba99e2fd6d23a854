/// <summary>
/// What the X and Y of a DrawImage call name: the image's upper left or its centre (or bottom centre), in screen
/// pixels or in game units.
/// </summary>
public enum DrawFrom
{
    UpperLeftScreen,
    CenterScreen,
    BottomCenterScreen,
    UpperLeftGameUnits,
    CenterGameUnits
}
