/// <summary>
/// Layout of the chain of chunks (dungeon nodes) that ChunkScriptStep_DungeonGeneration builds for
/// a dungeon.
/// </summary>
public enum DungeonGenerationStyle {
    /// <summary>
    /// No dungeon is generated.
    /// </summary>
    None,
    GroundLevel,
    UndergroundChain,
    InteriorTinyWithBuildingExit,
    InteriorTinySouthWithBuildingExit,
    InteriorTinySouthWithBuildingExitAndExtraTreasure,
    HouseAndWatchTower,
    ChateauOrCityHall,
    Pyramid,
    DeepMausoleum,
    GroundedShip,
    SkelebotWatchtower,
    EvilOutpost,
    DesertSalvageYardWindmill,
    InteriorEWHorizontalChain,
    InteriorNSHorizontalChain,
    InteriorVerticalWithExtraTreasure,
    SkelebotResearchFacility,
    LevelUpTower,
    OverlordKeep,
    NomadHide,
}
