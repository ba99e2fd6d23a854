/// <summary>
/// Numbers entity depth layers from Unknown at zero to Foreground at ten.
/// </summary>
public enum GameEntityDepth {
    Unknown = 0,
    WallAttachments = 1,
    Trees = 2,
    Buildings = 3,
    BuildingAttachments = 4,
    Bushes = 5,
    GeneralObjects = 6,
    SpecialObjects = 7,
    Central = 8,
    NearCentral = 9,
    Foreground = 10,
}
