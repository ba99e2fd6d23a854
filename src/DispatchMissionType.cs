/// <summary>
/// Missions a survivor (NPC ally) can be dispatched on; indexes DispatchMissionTypeData.Lookup,
/// which has 53 slots, so Length is 53. Saved and sent as ints.
/// </summary>
public enum DispatchMissionType {
    /// <summary>
    /// Not a mission.
    /// </summary>
    None,
    /// <summary>
    /// No longer used; kept so the later numbers never change.
    /// </summary>
    DeprecatedDoNotRemove_WorkManaProducer,
    WorkFarm,
    WorkScrapFactory,
    WorkClinic,
    AdvanceTime,
    RallySurvivors,
    ScavengeResources,
    RecruitSurvivor,
    ConvertRegionToIceAgeClinic,
    ConvertRegionToIceAgeFactory,
    ConvertRegionToIceAgeHousing,
    ConvertRegionToIceAgeCoveredFarm,
    ConvertRegionToDesertFactory,
    ConvertRegionToDesertHousing,
    ConvertRegionToDesertSalvageYard,
    ConvertRegionToOceanShallowsCoveredFarm,
    ConvertRegionToOceanShallowsHousing,
    ConvertRegionToDeciduousForestTown,
    ConvertRegionToDeciduousForestMagicFocalTower,
    ConvertRegionToEvergreenForestTown,
    ConvertRegionToAncientDesertAmplifierTower,
    ConvertRegionToColdDispersalTransmissionTower,
    ConvertRegionToHeatDispersalTransmissionTower,
    ConvertRegionToIvoryTower,
    ConvertRegionToThawingMilitaryIndustrialComplex,
    ConvertRegionToDesertPyramid,
    ConvertRegionToGrasslandFarmland,
    ConvertRegionToGrasslandHomes,
    ConvertRegionToGrasslandChateau,
    ConvertRegionToGrasslandCityHall,
    ConvertRegionToAbandonedTownClinic,
    ConvertRegionToAbandonedTownFactory,
    ConvertRegionToAbandonedTownHomes,
    ConvertRegionToSwampCastle,
    ConvertRegionToDesertFortifications,
    ConvertRegionToDeciduousForestFortifications,
    ConvertRegionToEvergreenForestFortifications,
    ConvertRegionToGrasslandFortifications,
    ConvertRegionToIceAgeForestFortifications,
    ConvertRegionToIceAgePlainsFortifications,
    ConvertRegionToOceanShallowsFortifications,
    ConvertRegionToSwampFortifications,
    ConvertRegionToThawingForestFortifications,
    ConvertRegionToThawingPlainsFortifications,
    ConvertRegionToAbandonedTownWatchtower,
    ConvertRegionToThawingClinic,
    ConvertRegionToJunkyardClinic,
    DoFocalTowerRevealWorld,
    DoDesertPyramidLockdownOverlord,
    DoAmpTowerMegaPurification,
    AttackEnemyBuilding,
    AttackAdjacentTiles,
    /// <summary>
    /// Count sentinel (53); keep it last.
    /// </summary>
    Length,
}
