/// <summary>
/// Kind of one node (chunk) of a dungeon. Names are parsed from chunk-script folder names and
/// attributes, so they must match those. Saved as ints; InteriorFloorplanType shares the numbering.
/// </summary>
public enum DungeonNodeType {
    /// <summary>
    /// First value: Game.cs walks every node type from GroundLevel through StoryNest_3.
    /// </summary>
    GroundLevel,
    ExteriorCourtyard,
    InteriorTesting1,
    InteriorTesting2,
    InteriorHorizontalNormal,
    InteriorHorizontalSmaller,
    InteriorHorizontalTall,
    InteriorHorizontalCrazyDangerous,
    InteriorHorizontalWithVentIntake,
    InteriorVertical,
    InteriorVerticalWithVentOutflow,
    InteriorFreefall,
    InteriorFreefallOpenAir,
    InteriorWaterTrapRoomSmall,
    InteriorWaterTrapRoomMidsize,
    InteriorWaterTrapRoomLarge,
    InteriorHenchmanBoss,
    InteriorUnexpectedHenchmanBoss,
    InteriorUnexpectedMeetingWithNPC,
    InteriorSkelebotMainframe,
    InteriorMajorReward,
    InteriorFormerMajorReward,
    InteriorMercenaryHotlineReward,
    InteriorFormerMercenaryHotlineReward,
    InteriorPerkTokenReward,
    InteriorFormerPerkTokenReward,
    InteriorTreasureChestReward,
    InteriorLevelUpTotem,
    UndergroundHorizontal,
    UndergroundVertical,
    UndergroundHenchmanBoss,
    UndergroundUnexpectedHenchmanBoss,
    UndergroundMajorReward,
    UndergroundFormerMajorReward,
    UndergroundNomadBurrow,
    OverlordKeepGameStart,
    OverlordKeepFirstCratesRoom,
    OverlordKeepFirstOpenAirFreefall,
    OverlordKeepInsurrectionMembers,
    OverlordKeepAtrium,
    OverlordKeepArmory,
    OverlordKeepHorizontal1,
    OverlordKeepHorizontal2,
    OverlordKeepHorizontal3Exterior,
    OverlordKeepHorizontal4,
    OverlordKeepHorizontal5,
    OverlordKeepSwitchRoom1,
    OverlordKeepSwitchRoom2,
    OverlordKeepSwitchRoom3,
    OverlordKeepOblivionCrystalBlockageRoom,
    OverlordKeepTier2MageClassCache,
    OverlordKeepTier3MageClassCache,
    OverlordKeepTier4MageClassCache,
    OverlordKeepTier5MageClassCache,
    OverlordKeepOverlordBoss1,
    OverlordKeepOverlordBoss2,
    OverlordKeepOverlordBoss3,
    OverlordTotemBarricade1,
    OverlordTotemBarricade2,
    OverlordTotemBarricade3,
    OverlordTotemBarricade4,
    /// <summary>
    /// Last real value (see GroundLevel).
    /// </summary>
    StoryNest_3,
    /// <summary>
    /// Count sentinel, also returned by DungeonNodeTypeData.ParseFromString for an unknown name;
    /// keep it last. InteriorGenerationData sizes its floorplan table by this count (62).
    /// </summary>
    Length,
}
