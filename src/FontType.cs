/// <summary>
/// Gives eight named font styles fixed integer codes zero through seven.
/// </summary>
public enum FontType {
    BlackSemiSmall = 0,
    ChatText = 1,
    LightNormal = 2,
    LightSmall = 3,
    BlackSmall = 4,
    BlackTiny = 5,
    LightNormalNowrap = 6,
    BlackSemiTiny = 7,
};
