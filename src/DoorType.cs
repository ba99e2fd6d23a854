/// <summary>
/// What a door leads to.
/// </summary>
public enum DoorType {
    None,
    General,
    WorldMapExit,
    InterDungeonInward,
    InteriorSecretEntrance,
    InteriorSecretExit,
    ExteriorSecretBuildingExit,
}
