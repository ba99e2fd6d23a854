/*
 * Declares shared value sets for texture coordinate use, message verbosity, visibility,
 * wall-crawler movement, water, weak spots, weather, world-map monsters, tiles and overlays, and
 * world size, plus one struct for window key navigation. No member sets an explicit value, so each
 * one takes its position counted from 0. Several enums end in a Length member whose value
 * therefore equals the count of members before it. Inserting or reordering members changes the
 * numbers of everything after that point, which matters wherever these values are cast to int or
 * stored.
 */
#region
#endregion

namespace Zenmevel.HotM.ExternalVis {
  /// <summary>
  /// None is 0, so an unassigned field of this type reads as None.
  /// </summary>
  public enum UVUseType {
    None,
    Basic,
    ExtendedTiled,
    ExtendedStretched
  }

  /// <summary>
  /// Displayed is 0, so default(Verbosity) is Displayed, not Silent.
  /// </summary>
  public enum Verbosity {
    Displayed,
    Silent
  }

  /// <summary>
  /// Dynamic is 0, so an unassigned Visibility field or default(Visibility) reads as Dynamic rather
  /// than None.
  /// </summary>
  public enum Visibility {
    Dynamic,
    Static,
    Always,
    None
  }

  /// <summary>
  /// None is 0 and the sixteen movement members run from 1 to 16, so Length is 17.
  /// </summary>
  public enum WallCrawlerFacing {
    None,
    MovingEastOnFloor,
    MovingEastOnCeiling,
    MovingWestOnFloor,
    MovingWestOnCeiling,
    MovingUpOnEastWall,
    MovingUpOnWestWall,
    MovingDownOnEastWall,
    MovingDownOnWestWall,
    MovingDownEastOnFloor,
    MovingDownWestOnFloor,
    MovingUpEastOnFloor,
    MovingUpWestOnFloor,
    MovingUpWestOnCeiling,
    MovingUpEastOnCeiling,
    MovingDownWestOnCeiling,
    MovingDownEastOnCeiling,
    /// <summary>
    /// Length is not itself a facing, and any member added above it raises its value by one.
    /// </summary>
    Length
  }

  public enum WaterType {
    None,
    AcidWaterPool,
    AcidWaterOcean,
    Lava
  }

  /// <summary>
  /// The eleven weak spot kinds take 1 to 11 after None, so Length is 12.
  /// </summary>
  public enum WeakspotType {
    None,
    ExtraDamage_100Percent,
    TemporarilySlowMovement,
    TriggerCounterAttack,
    JamAndReduceDamageTo25Percent,
    ReduceDamageTo10Percent,
    IceOnly_TemporarilySlowMovement,
    CounterSpawnGreenAmoebas,
    CounterFireVengefulThought,
    CounterFireFourVengefulThoughts,
    ReduceDamageTo25Percent,
    ReduceDamageToZero,
    Length
  }

  /// <summary>
  /// The thirteen weather kinds come in Left and Right pairs after None, so each Left value is odd
  /// and its Right is one higher. For example, SunnyBecomesRainLeft is 1 and SunnyBecomesRainRight
  /// is 2, while the last pair is 25 and 26. That leaves Length at 27.
  /// </summary>
  public enum WeatherType {
    None,
    SunnyBecomesRainLeft,
    SunnyBecomesRainRight,
    WindstormRainLeft,
    WindstormRainRight,
    LightRainBecomesRainLeft,
    LightRainBecomesRainRight,
    WindstormSandstormLeft,
    WindstormSandstormRight,
    BlowingSandBecomesSandstormLeft,
    BlowingSandBecomesSandstormRight,
    SunnyBecomesSandstormLeft,
    SunnyBecomesSandstormRight,
    WindstormSnowstormLeft,
    WindstormSnowstormRight,
    SunnyBecomesSnowstormLeft,
    SunnyBecomesSnowstormRight,
    LightSnowBecomesSnowstormLeft,
    LightSnowBecomesSnowstormRight,
    SunnyBecomesFirestormLeft,
    SunnyBecomesFirestormRight,
    WindstormFirestormLeft,
    WindstormFirestormRight,
    LightBlackRainBecomesBlackRainLeft,
    LightBlackRainBecomesBlackRainRight,
    WindstormBlackRainLeft,
    WindstormBlackRainRight,
    Length
  }

  /// <summary>
  /// None is 0, so a default navigation entry carries no direction.
  /// </summary>
  public enum WindowKeyNavigationDirection {
    None,
    Up,
    Left,
    Down,
    Right
  }

  public struct WindowKeyNavigationMapEntry {
    /// <summary>
    /// Nothing in this struct assigns EmptyInstance, so it holds the default value: Control is null
    /// and ShuntingDirection is None.
    /// </summary>
    public static WindowKeyNavigationMapEntry EmptyInstance;

    public AbstractZenmevelControl Control;
    public WindowKeyNavigationDirection ShuntingDirection;
  }

  /// <summary>
  /// The five monster kinds take 1 to 5 after None, so Length is 6.
  /// </summary>
  public enum WorldMapMonsterType {
    None,
    WallCroc,
    IceBat,
    Archaeopteryx,
    Deinonychus,
    AurochWarrior,
    Length
  }

  /// <summary>
  /// Each member below sits on its own line, from None at 0 to OceanShallowsShips at 154, so Length
  /// is 155. The gap between a tile and its _Destroyed form is not constant. IvoryTower is 4 and
  /// IvoryTower_Destroyed is 84, but SwampCastle is 69 and SwampCastle_Destroyed is 135, so the two
  /// cannot be linked by adding a fixed offset.
  /// </summary>
  public enum WorldMapTileType {
    None,
    AncientDesertAmplifierTower,
    ColdDispersalTransmissionTower,
    HeatDispersalTransmissionTower,
    IvoryTower,
    RoboticResearchFacility,
    StratosphericCitadel,
    EvilOverlordsKeep,
    LevelUpTower,
    IceAgeForest,
    IceAgeForestCavern,
    IceAgePlains,
    IceAgePlainsCavern,
    IceAgeBuildings,
    IceAgeClinic,
    IceAgeFactory,
    IceAgeHousing,
    IceAgeCoveredFarm,
    IceAgeRubble,
    IceAgeEvilOutpost,
    ThawingForest,
    ThawingForestCavern,
    ThawingPlains,
    ThawingPlainsCavern,
    ThawingTowers,
    ThawingMilitaryIndustrialComplex,
    Desert,
    DesertCavern,
    DesertBuildings,
    DesertFactory,
    DesertHousing,
    DesertSalvageYard,
    DesertRubble,
    DesertPyramid,
    DesertEvilOutpost,
    CraggyHighlands,
    CraggyHighlandsCavern,
    Grassland,
    GrasslandCavern,
    GrasslandGroves,
    GrasslandShacks,
    GrasslandFarmland,
    GrasslandHomes,
    GrasslandChateau,
    GrasslandCityHall,
    Junkyard,
    JunkyardCavern,
    JunkyardShacks,
    JunkyardRoboticTowers,
    JunkyardAbandonedRoboticFactory,
    LavaFlats,
    LavaFlatsCavern,
    LavaFlatsTowers,
    LavaFlatsEvilOutpost,
    OceanShallows,
    OceanShallowsBuildings,
    OceanShallowsHousing,
    OceanShallowsCoveredFarm,
    OceanShallowsRubble,
    AbandonedTownWarehouses,
    AbandonedTownHomes,
    AbandonedTownFactory,
    AbandonedTownClinic,
    AbandonedTownCityBlock,
    AbandonedTownRubble,
    Swamp,
    SwampCavern,
    SwampHovels,
    SwampPagodas,
    SwampCastle,
    SwampRubble,
    DeciduousForest,
    DeciduousForestCavern,
    DeciduousForestTown,
    DeciduousForestMagicFocalTower,
    EvergreenForest,
    EvergreenForestCavern,
    EvergreenForestTown,
    TheDeepTown,
    TheDeepCavern,
    TheDeepEvilOutpost,
    AncientDesertAmplifierTower_Destroyed,
    ColdDispersalTransmissionTower_Destroyed,
    HeatDispersalTransmissionTower_Destroyed,
    IvoryTower_Destroyed,
    RoboticResearchFacility_Destroyed,
    StratosphericCitadel_Destroyed,
    LevelUpTower_Destroyed,
    IceAgeEvilOutpost_Destroyed,
    ThawingTowers_Destroyed,
    ThawingMilitaryIndustrialComplex_Destroyed,
    DesertPyramid_Destroyed,
    DesertEvilOutpost_Destroyed,
    GrasslandFarmland_Destroyed,
    GrasslandHomes_Destroyed,
    GrasslandChateau_Destroyed,
    GrasslandCityHall_Destroyed,
    JunkyardRoboticTowers_Destroyed,
    JunkyardAbandonedRoboticFactory_Destroyed,
    LavaFlatsTowers_Destroyed,
    LavaFlatsEvilOutpost_Destroyed,
    DeciduousForestTown_Destroyed,
    DeciduousForestMagicFocalTower_Destroyed,
    EvergreenForestTown_Destroyed,
    TheDeepTown_Destroyed,
    TheDeepEvilOutpost_Destroyed,
    WarpOldFarmstead,
    WarpDesertFissure,
    WarpRedfordCastleTown,
    WarpOceanOverlook,
    WarpSeasideWreck,
    WarpChateauGrounds,
    WarpCityHallPark,
    WarpDesertTombs,
    WarpAridExpanse,
    WarpElkmireCastleTown,
    WarpOakwellCastleTown,
    WarpColdDispersalFoothills,
    WarpRoboticInfantryBarracks,
    WarpArmoredCommandoStorehouse,
    WarpPharaohsDoorstep,
    WarpMilitaryGatehouse,
    WarpIceCave,
    WarpAbandonedTheatre,
    WarpMagicInternistsShop,
    WarpFiringRange,
    WarpMunitionsDepot,
    WarpTelosCitadel,
    WarpOnticCitadel,
    WarpKadenMire,
    WarpEllesFen,
    WarpDistantWarehouseDistrict,
    WarpMobileBattlerColdStorage,
    WarpDefensiveFrame,
    WarpWarsuitManufactory,
    SwampCastle_Destroyed,
    DesertFortifications,
    DeciduousForestFortifications,
    EvergreenForestFortifications,
    GrasslandFortifications,
    IceAgeForestFortifications,
    IceAgePlainsFortifications,
    OceanShallowsFortifications,
    SwampFortifications,
    ThawingForestFortifications,
    ThawingPlainsFortifications,
    TheDeepGate,
    TheDeepGate_Destroyed,
    SwampBelltower,
    JunkyardIndustrialTowers,
    JunkyardIndustrialTowers_Destroyed,
    AbandonedTownWatchtower,
    JunkyardClinic,
    ThawingClinic,
    OceanShallowsShips,
    Length
  }

  /// <summary>
  /// Normal is 0, so default(WorldMapVisualOverlayType) is Normal.
  /// </summary>
  public enum WorldMapVisualOverlayType {
    Normal,
    Shelter
  }

  /// <summary>
  /// The sizes run from Tiny at 0 to Huge at 4, in the order listed, and default(WorldSize) is
  /// Tiny.
  /// </summary>
  public enum WorldSize {
    Tiny,
    Small,
    Normal,
    Large,
    Huge
  }
}
