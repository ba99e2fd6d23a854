using System;
using UnityEngine;

public enum ProcessMode
{
    SinglePlayer = 0,
    MultiplayerServer = 1,
    MultiplayerClient = 2,
}

public enum SeedAvailability
{
    AccessibleOnly = 0,
    CanBeSeededOnInaccessible = 1,
}

public enum SkyType
{
    None = 0,
    IceAgeSky = 1,
    IceAgeSkyLightSnow = 2,
    ThawingSky = 3,
    ThawingLightSnow = 4,
    JunkyardGreenClouds = 5,
    LavaFlats = 6,
    WarmAreaSunny = 7,
    WarmAreaRainy = 8,
    DesertBurning = 9,
    BlackRain = 10,
    EvilOverlord = 11,
    AncientMossy = 12,
    /// <summary>
    /// Length equals the count of real skies (13) and is meant for sizing arrays indexed by sky; it
    /// must stay last.
    /// </summary>
    Length = 13,
}

public enum TooltipAnchoringType
{
    None,
    Up,
    RightEdgeOfTheScreenCenteredVertically,
}
/// <summary>
/// Normal is 0, so a line whose priority type is not set sorts by insertion order.
/// </summary>
public enum TooltipLinePriorityType
{
    /// <summary>
    /// 95% of lines should use this. It keeps things by the order in which they were added.
    /// </summary>
    Normal = 0,
    /// <summary>
    /// Use this only if you really need to do some special ordering. Instead of sorting by the
    /// order in which things were added, it sorts by the Priority of the line first. Currently, the
    /// only reason this was added was because the PriorFactorsToApply section of CombatResolution
    /// tooltips was getting all screwed up.
    /// </summary>
    DropdownItem,
}
/// <summary>
/// Lowest and Highest go by the row-then-column order, as the comments below say, so they are not
/// leftmost and rightmost.
/// </summary>
public enum SortMethod
{
    Random = 0,
    /// <summary>
    /// Reminder: Since tiles are layed out in row first, column second order, this is actually "top left".
    ///           Just something to keep in mind when dealing with tile layouts.
    /// </summary>
    LowestAvailable = 1,
    /// <summary>
    /// Reminder: Since tiles are layed out in row first, column second order, this is actually "bottom right".
    ///           Just something to keep in mind when dealing with tile layouts.
    /// </summary>
    HighestAvailable = 2,
    LeftmostAvailable = 3,
    RightmostAvailable = 4,
    LeftmostThird = 5,
    RightmostThird = 6,
    CenterMovingLeft = 7,
    CenterMovingRight = 8
}

public enum ResponseType
{
    Normal = 0,
    Short = 1,
    VeryShort = 2,
}

public enum ScrollingDirection
{
    None = 0,
    Up = 1,
    Down = 2,
    Left = 3,
    Right = 4,
    /// <summary>
    /// Length is the count (5) including None; it is not a direction.
    /// </summary>
    Length = 5,
}

/// <summary>
/// A plain value struct, so copies are independent; default(QueuedLight) has a LightType of Normal,
/// because Normal is 0.
/// </summary>
public struct QueuedLight
{
    public int CenterX;
    public int CenterY;
    public LightType LightType;
    public Color Diffuse;
    public float Scale;
    /// <summary>
    /// Whole degrees only; fractional rotations cannot be queued.
    /// </summary>
    public int RotationInDegrees;
}

public enum ServerAddressResolutionResultType
{
    /// <summary>
    /// Only the first two results carry an address; the other two are failures.
    /// </summary>
    VALID_LITERAL_IP_ADDRESS = 0,
    FOUND_IP_ADDRESS_FROM_DNS_LOOKUP = 1,
    HOST_NOT_FOUND = 2,
    MALFORMED_SERVER_ADDRESS = 3,
}
/// <summary>
/// Only use these for non auth messages
/// </summary>
public enum NetMessageChannel
{
    /// <summary>
    /// Values start at 1; Lidgren's sequence channels are small integers, and 0 is left out here.
    /// </summary>
    GameData = 1,     //Players & NPCs
    ActorControl = 2, //Control the process of level loading
    LevelMode = 3,    //Control the AI independent from player input (spawning dogs at time intervals, switching between dusk and dawn)
}

/// <summary>
/// Invalid is 0, so a zeroed shader field is caught as unset instead of drawing as Normal.
/// </summary>
public enum ShaderType
{
    Invalid = 0,
    Normal = 1,
    Additive = 2,
    PartialBlend = 3,      //Used heavily for smoke, has a blend between normal and inverse
    Multiplicative = 4,
    InverseAdditive = 5,
    InverseAdditiveWithAlpha = 6,
    AdditiveAffectsLighting = 7, //Typically used for when something should light up, but also be affected by diffuse, such as a bullet/particle flare
    Experimental = 8, //invisible by default; make visible with !dev !shader_type_experimental (or by me slapping some other shader into it temporarily)
    NormalAffectsLighting = 9,
    HSV = 10, //Used for transmuting one color to another. Need to understand HSV before changing this. Needs a higher value if Vertex.z is negative
    HSVAdditive = 11, //Like HSV, but for lights/particles
    NormalImmuneToDiffuseOffsets = 12, //just normal, but with no addition from diffuse - useful for things that are lights

    //these last two are not available as selectable dev shaders: code must set them directly.
    InvisibleAffectsLighting = 13, //things like sight rings, just as a light source
    InverseSubtractive = 14, //the "colour" here is actually a shade - darkens but otherwise takes on the RGB of the part of the image it's affecting
}




/// <summary>
/// Flag values are distinct powers of two so several fields can be OR'd into one mask; a new field
/// must take the next power, 64, not the next integer.
/// </summary>
[Flags]
public enum QueuedAbilityUseField
{
    None = 0,
    TargetTimePeriod = 1,
    NPCIDList = 2,
    TextInterjectionFields = 4,
    TargetGenderOrdinal = 8,
    CreatedByEntityCreatedByMessageID = 16, //works for things created by a tile as well as entity, as well as other things
    WorldResyncData = 32, //sent when we just need a full resync of everything
}

/// <summary>
/// The difficulty parameter named CitybuildingDifficultyLevel takes a StrategicDifficultyLevel.
/// </summary>
public delegate bool StartNewWorldPopupInputDelegate(string WorldName, 
                                                     CombatDifficultyLevel CombatDifficultyLevel, 
                                                     StrategicDifficultyLevel CitybuildingDifficultyLevel, 
                                                     bool IsForQuickStartWorld);

/// <summary>
/// Returns a bool, so each handler reports to its caller whether it dealt with the mouse event.
/// </summary>
public delegate bool RawGUIMouseEventHandler(ZenmevelMouseInput MouseInput);

/// <summary>
/// Combine filters with bitwise OR; Length at 512 is the next unused power of two, not a filter,
/// and must not be tested as a flag.
/// </summary>
[Flags]
public enum RegionFilterType
{
    None = 0,
    /// <summary>
    /// IsUnscouted and IsScouted are both bits, so a mask can hold both at once; the code reading
    /// the mask decides what that means.
    /// </summary>
    IsUnscouted = 1,
    /// <summary>
    /// HasMonsterNests and HasNoMonsterNests are separate bits for the same reason, so both or
    /// neither may be set.
    /// </summary>
    HasMonsterNests = 2,
    HasNoMonsterNests = 4,
    HasResources = 8,
    IsNotHostileTerrain = 16, //Doesn't currently use CommonValues.IsHostileTerrain, but instead specifically excludes regions with PlayerCanExistIn being false
    IsOnSafeTravelNetwork = 32,
    CanBeSeenByCurrentCivLevel = 64,
    IsWithinSameSuperRegion = 128,
    IsScouted = 256,
    Length = 512
}

public enum RegionDetailWindowEntryType
{
    Normal = 0
}

public enum StatisticsSetType
{
    PerInstallation = 0,
    PerWorld = 1,
}

public enum TextureLayerType
{
    CopyOver = 0,
    Lerp = 1,
    Diffuse = 2,
    DiffuseLerp = 3
}

/// <summary>
/// Stored as a byte, so values must stay within 0 to 255; Length at 9 is the count of occluder
/// kinds, not an occluder.
/// </summary>
public enum AmbientOccluderType : byte
{
    None = 0,
    ObjectSolid = 1,
    ObjectNeutral = 2,
    EastWest = 3,
    NorthSouth = 4,
    UpDown = 5,
    NorthEastSouthWest = 6,
    NorthWestSouthEast = 7,
    InvisibleOccluder = 8, //only really used with asset collisions
    Length = 9,
}

public enum PlayerCollisionType
{
    None = 0,
    FromActivePlayer = 1, //used when body > 0
    FromInvinciblePlayer = 2, //used when crystal > 0
}
public enum PlayerInteractionInterfaceType
{
    None = 0,
    InteriorFastTravelExit = 1,
    TreasureChest = 2, //also used for when the player is randomly given a weapon/clothing
    MageClassSelection = 3,
    TreasureChestAmmo = 4,
    PerkSelection = 5,
    PlayGameEndingCutscene = 6,
}
public enum RandomWorldEventType
{
    None = 0,
    FreeFood = 1,
    FreeScrap = 2,
    FreeMana = 3,
    /// <summary>
    /// Length (4) counts None, so there are three real random events.
    /// </summary>
    Length = 4,
}


/// <summary>
/// GameStart is 0, so a zeroed status means the game has not started running yet.
/// </summary>
public enum RunStatus
{
    GameStart = 0,
    Running = 1,
    Paused = 2,
}

public enum SceneSpriteMovementType
{
    STRAIGHT_LINE = 0, //always valid
    TRIGONOMETRIC_WAVE_X = 1, //always valid
    TRIGONOMETRIC_WAVE_Y = 2, //always valid
    TRIGONOMETRIC_WAVE_BOTH = 3, //always valid
}

public enum SoundType
{
    GeneralSound = 0,
    Interface = 1,
}

public enum SpecialShader
{
    None = 0,
    UV = 1,
}

/// <summary>
/// The values are not contiguous, so a loop over 0 to some Length does not walk this type; use
/// Enum.GetValues instead.
/// </summary>
public enum SpellCaliber //Used for a base damage multiply
{
    Low = 1, 
    /// <summary>
    /// The calibers step by factors of 100, so Normal at 100 is the unit: Low is 1/100 of Normal,
    /// High is 100 times it and Ultimate 10,000 times it, if the value is divided by Normal.
    /// </summary>
    Normal = 100, //Do not alter
    High = 10000,
    /// <summary>
    /// Ultimate at 1,000,000 times another large factor can pass int.MaxValue (about 2.1 billion)
    /// if the multiply is done in int, so any product with it needs a wider type.
    /// </summary>
    Ultimate = 1000000
}

public enum TileBehaviorType
{
    /// <summary>
    /// As close as it gets to a 'normal' tile - regular-old chance spread that follows general rules.
    /// Trumps 'SpreadMissed' when in play. Note that this is 'TileType', not behavior.
    /// </summary>
    Normal = 0,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    Deprecated_DoNotRemoveWindstormLostAt = 1,
    /// <summary> 
    /// These are tiles that have fast travel to region-interiors on them. Note that this is for the
    /// EXTERIOR tile (the one on the world map) -- not for the tile in the interior map.
    /// </summary>
    OutdoorWorldMapEntrance = 2,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    DoNotAlterTilesFurther = 3,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    EntitySeedUndergroundAny = 4,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    EntitySeedSurfaceAny = 5,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    EntitySeedUndergroundGoodies = 6,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    EntitySeedSurfaceOrUndergroundAny = 7,
    /// <summary>
    /// These are tiles that 'spill' into the parent chunk. Note that these are ONLY applicable for
    /// tiles of a TilesVersusChunks PositionType. Because a 1024x1024x... chunk is divisible by both
    /// 1024 and 512, then an outdoor map gets split into 4 distinct 'chunks'. For now I am doing
    /// this in a very narrow fashion to check exactly for the two types of cases that we ever
    /// actually encounter in the game: parent to child, and parent to parent. Might need adjustment
    /// if we ever go smaller, or go bigger, than 512x512.
    /// </summary>
    OutdoorCrossChunkInward = 8,
    /// <summary>
    /// These are tiles that 'spill' into the parent chunk. Note that these are ONLY applicable for
    /// tiles of a TilesVersusChunks PositionType. Because a 1024x1024x... chunk is divisible by both
    /// 1024 and 512, then an outdoor map gets split into 4 distinct 'chunks'. For now I am doing
    /// this in a very narrow fashion to check exactly for the two types of cases that we ever
    /// actually encounter in the game: parent to child, and parent to parent. Might need adjustment
    /// if we ever go smaller, or go bigger, than 512x512.
    /// </summary>
    OutdoorCrossChunkOutward = 9,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    TreasureMediumRare = 10,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    EntitySpecialGoodie1 = 11,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    EntitySpecialGoodie2 = 12,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    EntitySpecialGoodie3 = 13,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    EntitySpecialGoodie4 = 14,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    EntitySpecialGoodie5 = 15,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    EntitySpecialGoodie6 = 16,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    EntitySpecialGoodie7 = 17,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    EntitySpecialGoodie8 = 18,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    EntitySpecialGoodie9 = 19,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    EntitySpecialGoodie0 = 20,
    /// <summary>
    /// This is used when the 'actual' tile type is supposed to be used, and behavior is not important. Note that this is 'TileType', not behavior.
    /// </summary>
    NormalButDoNotChangeBehaviorType = 21,
    /// <summary>
    /// Used by the strategic view when drawing tiles to determine what icon to use in the tile
    /// </summary>
    EnemyFlyingSmall = 22,
    /// <summary>
    /// Used by the strategic view when drawing tiles to determine what icon to use in the tile
    /// </summary>
    EnemyFlyingLarge = 23,
    /// <summary>
    /// Used by the strategic view when drawing tiles to determine what icon to use in the tile
    /// </summary>
    EnemyWalkingSmall = 24,
    /// <summary>
    /// Used by the strategic view when drawing tiles to determine what icon to use in the tile
    /// </summary>
    EnemyWalkingLarge = 25,
    /// <summary>
    /// Used by the strategic view when drawing tiles to determine what icon to use in the tile
    /// </summary>
    EnemySwimmingSmall = 26,
    /// <summary>
    /// Used by the strategic view when drawing tiles to determine what icon to use in the tile
    /// </summary>
    EnemySwimmingLarge = 27,
    /// <summary>
    /// Used by the strategic view when drawing tiles to determine what icon to use in the tile
    /// </summary>
    EnemyCeilingClinger = 28,
    /// <summary>
    /// Used by the strategic view when drawing tiles to determine what icon to use in the tile
    /// </summary>
    EnemyStationaryFloor = 29,
    /// <summary>
    /// Used by the strategic view when drawing tiles to determine what icon to use in the tile
    /// </summary>
    EnemyStationaryFlying = 30,
    /// <summary>
    /// Used by the strategic view when drawing tiles to determine what icon to use in the tile
    /// </summary>
    EnemyLeapingCrazy = 31,
    /// <summary>
    /// Used by the strategic view when drawing tiles to determine what icon to use in the tile
    /// </summary>
    EnemyWallFloorCeilCrawler = 32,
    /// <summary>
    /// When used in an Adventure Mode map, this is an 'altered' tile that allows fast travel and
    /// which is seeded a few tiles away from the start of a new level (not very close, generally).
    /// This is used when a player uses a DangerFall tile to move to a new level.
    /// </summary>
    EntityDangerfall = 33,
    /// <summary>
    /// Used for the 512x512 decorative assets that are products of the seed grammar
    /// </summary>
    Building512 = 34,
    /// <summary>
    /// Used for the 1024x1024 decorative assets that are products of the seed grammar
    /// </summary>
    Building1024 = 35,
    /// <summary>
    /// Used for the 2048x2048 decorative assets that are products of the seed grammar
    /// </summary>
    Building2048 = 36,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    GraveDoubleJump = 37,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    GraveTripleJump = 38,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    GraveWaterDash = 39,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    GraveMinature = 40,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused
    /// </summary>
    Crate = 41,
    /// <summary>
    /// No longer used by anything, but preserved because it got built into files and might get reused. Grammar was for grave yard.
    /// </summary>
    ChasmWarningSign = 42,
    /// <summary>
    /// Length is the count of entries and must stay the last value; values 0 to 42 are kept because
    /// they are stored numerically, so new behaviours go before Length at 43 and nothing is
    /// renumbered.
    /// </summary>
    Length = 43,
}

public enum TileExtendedCollisionType
{
    EmptyAir = 0,
    SlopeDir = 1,
    SlopeInd = 2,
    WaterDir = 3,
    WaterInd = 4,
    LavaDir = 5,
    LavaInd = 6,
    FallDir = 7,
    FallInd = 8,
    Solid = 9,
    /// <summary>
    /// Length (10) follows Solid; each hazard has a Dir and Ind member on adjacent values.
    /// </summary>
    Length = 10,
}

public enum TileLayerType
{
    None = 0,
    WaterFlowing = 1,
    LavaFlowing = 2,
    IceAgeSnow = 3,
    IceAgeSnowAngled = 4,
    ThawingSnow = 5,
    ThawingSnowAngled = 6,
    DesertSand = 7,
    DesertSandAngled = 8,
    CraggyHighlandsRock = 9,
    CraggyHighlandsRockAngled = 10,
    GrasslandGround = 11,
    GrasslandGroundAngled = 12,
    FutureJunkyard = 13,
    FutureJunkyardAngled = 14,
    LavaFlats = 15,
    LavaFlatsAngled = 16,
    OceanShallows = 17,
    OceanShallowsAngled = 18,
    AbandonedTown = 19,
    AbandonedTownAngled = 20,
    Swamp = 21,
    SwampAngled = 22,
    DeciduousForest = 23,
    DeciduousForestAngled = 24,
    EvergreenForest = 25,
    EvergreenForestAngled = 26,
    TheDeep = 27,
    TheDeepAngled = 28,
    EvilOverlord = 29,
    EvilOverlordAngled = 30,
    AncientMoss = 31,
    AncientMossAngled = 32,

    //Outside edge
    IceAgeIceBackground = 33,
    IceAgeIceBackgroundAngled = 34,
    ThawingSnowBackground = 35,
    ThawingSnowBackgroundAngled = 36,
    DesertSandBackground = 37,
    DesertSandBackgroundAngled = 38,
    CraggyHighlandsRockBackground = 39,
    CraggyHighlandsRockBackgroundAngled = 40,
    GrasslandGroundBackground = 41,
    GrasslandGroundBackgroundAngled = 42,
    FutureJunkyardBackground = 43,
    FutureJunkyardBackgroundAngled = 44,
    LavaFlatsBackground = 45,
    LavaFlatsBackgroundAngled = 46,
    OceanShallowsBackground = 47,
    OceanShallowsBackgroundAngled = 48,
    AbandonedTownBackground = 49,
    AbandonedTownBackgroundAngled = 50,
    SwampBackground = 51,
    SwampBackgroundAngled = 52,
    DeciduousForestBackground = 53,
    DeciduousForestBackgroundAngled = 54,
    EvergreenForestBackground = 55,
    EvergreenForestBackgroundAngled = 56,
    TheDeepBackground = 57,
    TheDeepBackgroundAngled = 58,
    EvilOverlordBackground = 59,
    EvilOverlordBackgroundAngled = 60,
    AncientMossBackground = 61,
    AncientMossBackgroundAngled = 62,
    //worldmap

    //Interiors
    CopyBGFromTileAbove = 63,
    FloorBlack = 64,
    FloorShadowAncientMysterious = 65,
    FloorShadowBronzeAgeDesert = 66,
    FloorShadowContemporary = 67,
    FloorShadowAngled1 = 68,
    TopSolidPlatformTheDeep = 69,
    CopyBGFromTileBelow = 70,
    CopyCenterWaterFromTileAboveIfWaterOrLava = 71,
    WaterBlack = 72,
    CopyBGFromFirstNonEmptySide = 73,
    GlassVisible = 74,
    GlassTransparent = 75,
    TopSolidPlatformLavaFlats = 76,
    TopSolidPlatformEvil = 77,
    TopSolidPlatformFancyWhite = 78,
    TopSolidPlatformMetal = 79,
    TopSolidPlatformSimpleWood = 80,
    TopSolidPlatformStone = 81,
    TopSolidPlatformSteampunk = 82,
    CopyBGFromFirstNonEmptySideThatIsNotUnderCenterWalls = 83,

    ClinicInteriorWall = 84,
    ContemporaryApartments = 85,
    ContemporaryCafe = 86,
    ContemporaryHome = 87,
    ContemporaryOfficeBuildingInteriorWall = 88,
    DesertBuildingsInteriorWall = 89,
    DesertSalvageYardInterior = 90,
    ElizabethanHeavilyDestroyedInteriorWall = 91,
    ElizabethanRuralInteriorWall = 92,
    EvilOverlordKeepPenthouse = 93,
    EvilOverlordKeepPhase1 = 94,
    EvilOverlordKeepPhase2 = 95,
    EvilOverlordKeepPhase3 = 96,
    EvilOverlordKeepPhase4 = 97,
    GeneralEvilOutpostInteriorWall = 98,
    IceAgeInteriorWall = 99,
    IceAgeThawingMilitaryInteriorWall = 100,
    IndustrialRevolutionChateauInteriorWall = 101,
    IndustrialRevolutionCityHallInteriorWall = 102,
    IndustrialRevolutionInteriorWall = 103,
    LavaFlatsTower = 104,
    LevelUpWindmillPhase1InteriorWall = 105,
    LevelUpWindmillPhase2InteriorWall = 106,
    LevelUpWindmillPhase3InteriorWall = 107,
    OceanShallowsInteriorWall = 108,
    OceanShallowsShipInterior = 109,
    PyramidInteriorWall = 110,
    ShackInteriorWall = 111,
    SkelebotFactoryInterior = 112,
    SkelebotResearchFacilityInteriorWall = 113,
    SkelebotTowersInterior = 114,
    SwampHovelInteriorWall = 115,
    SwampPagodaInteriorWall = 116,
    TheDeepEvilOutpost = 117,
    TheDeepInteriorWall = 118,
    TheDeepMausoleumInteriorWall = 119,
    TheDeepReservoirInteriorWall = 120,
    TheDeepShackInteriorWall = 121,
    TimeOfMagicInteriorWall = 122,
    WarehousesInteriorWall = 123,

    FloorShadowIceAge = 124,
    FloorShadowIndustrialRevolution = 125,
    FloorShadowMedievalSwamp = 126,
    FloorShadowMedievalTheDeep = 127,
    FloorShadowOverlord = 128,
    FloorShadowPreIndustrial = 129,
    FloorShadowTimeAfterPeople = 130,
    FloorShadowTimeOfMagic = 131,
    FloorShadowWildGardenAge = 132,
    FloorShadowAngled2 = 133,
    FloorShadowAngled3 = 134,
    FloorShadowAngled4 = 135,
    FloorShadowAngled5 = 136,
    FloorShadowAngled6 = 137,
    FloorShadowAngled7 = 138,
    FloorShadowAngled8 = 139,
    FloorShadowAngled9 = 140,
    FloorShadowAngled10 = 141,
    /// <summary>
    /// Length (142) is one past FloorShadowAngled10 and sizes per-layer tables; new layers go
    /// before it and the existing numbers stay as they are.
    /// </summary>
    Length = 142
}

public enum TileLayerFunction
{
    BG = 0,
    BGForward = 1,
    CenterWalls = 2,
    /// <summary>
    /// Length (3) is the number of layer functions, so per-tile arrays with one slot per function
    /// have three slots.
    /// </summary>
    Length = 3
}

/// <summary>
/// Indicates the type of a tile. Note that sprite edges are in quadrants. 
/// </summary>
public enum TileType
{
    None = 0,
    XY = 1,
    X = 2,
    Y = 3
}

public enum TilePointOfInterestType
{
    None = 0,
    Explored = 1,
    Unexplored = 2,
}

public enum RegionType
{
    None = 0,
    IceAgeSnowyPlains = 1,
    FutureJunkyard = 2,
    Grasslands = 3,
    GrasslandGroves = 4,
    IceAgeSnowyWoods = 5,
    IceAgeThawingPlains = 6,
    IceAgeThawingWoods = 7,
    AbandonedTown = 8,
    LavaFlats = 9,
    Desert = 10,
    EvergreenForest = 11,
    DeciduousForest = 12,
    TheDeep = 13,
    Swamp = 14,
    OceanShallows = 15,
    CraggyHighlands = 16,
    OverlordKeep = 17,
    AncientRare = 18,
    WarpPoint = 19,
    FutureJunkyardRoboticResearchFacility = 20,
    /// <summary>
    /// Length (21) sizes per-region tables; WarpPoint and the research facility share this range
    /// with the biomes.
    /// </summary>
    Length = 21
}

public enum SteamLeaderboard
{
    TopScores = 0,
    /// <summary>
    /// TOTAL_LEADERBOARDS counts the boards above it and should stay last.
    /// </summary>
    TOTAL_LEADERBOARDS = 1,
}

/// <summary>
/// The names encode sprite sizes in pixels, and None at 0 means no dictionary is chosen.
/// </summary>
public enum SpriteDict
{
    None = 0,
    d512 = 1,
    d512_512 = 2,
    d1024 = 3,
    d1024_1024 = 4,
    d1024_1024_512 = 5,
    d1024_512 = 6,
    d1024_1024_1024_1024 = 7,
    d1024_1024_256 = 8,
    d1024_1024_1024 = 9,
    d128_128 = 10,
    d64 = 11,
    d128 = 12,
    d32 = 13,
    d256 = 14,
}

/// <summary>
/// The values are powers of two like a bit mask, but the type has no Flags attribute, so ToString
/// on a combined value prints a number instead of the names.
/// </summary>
public enum EntityLifeTurnFlags
{
    None = 0,
    RegenHealthIfWounded = 1,
    RegenPowerIfWounded = 2,
    IncreaseNoiseAbility = 4,
    DecreaseNoiseAbility = 8,
    BackToNormalImpairmentChance = 16,
    RollAbilityToLocomote = 32,
    LookForNearbyNPC = 64,
    RoomToRangeWhileMoving = 128,
}

/// <summary>
/// There is no zero member, so an empty mask is default(AbilityFlag) with no name, and
/// Enum.IsDefined returns false for it.
/// </summary>
[Flags]
public enum AbilityFlag
{
    HaltsMovement = 1,
    NoPathToTarget = 2,
    AbilityRunsOutOfTargetsInRange = 4,
    RangeBlocked = 8,
    HasInvalidRangeProperties = 16,
    TargetIsOnCooldown = 32,
}

public enum PerkType
{
    /// <summary>
    /// Members have no explicit values, so a perk's number is its position in the list; inserting
    /// one in the middle changes the number of each later perk.
    /// </summary>
    None,

    Lvl_1_PrimaryAttack_1,
    Lvl_1_SecondaryAttack_1,
    Lvl_1_SpecialAttack_1,
    Lvl_1_AmmoAttack_1,

    Lvl_2_MovementSpeed_1,
    Lvl_2_Health_1,
    Lvl_2_Awareness,
    Lvl_2_SwimBetter_1,

    Lvl_3_Health_2,
    Lvl_3_SpecialAttack_2,
    Lvl_3_AmmoAttack_2,
    Lvl_3_ExtraAmmo_1,

    Lvl_4_Health_3,
    Lvl_4_SecondaryAttack_2,
    Lvl_4_PrimaryShotSpeed_1,
    Lvl_4_JumpHeight_1,

    Lvl_5_PrimaryShotSpeed_2,
    Lvl_5_Muse_1,
    Lvl_5_SwimBetter_2,
    Lvl_5_Caliber_1,
    
    Lvl_6_PrimaryAttack_2,
    Lvl_6_JumpHeight_2,
    Lvl_6_Risktaker_1,
    Lvl_6_SecondaryShotSpeed_1,
    
    Lvl_7_Health_4,
    Lvl_7_SpecialAttack_5,
    Lvl_7_AmmoAttack_5,
    Lvl_7_MovementSpeed_2,

    Lvl_8_Health_11,
    Lvl_8_AmmoAttack_3,
    Lvl_8_JumpHeight_3,
    Lvl_8_ExtraAmmo_4,

    Lvl_9_Health_5,
    Lvl_9_PrimaryAttack_3,
    Lvl_9_SpecialAttack_3,
    Lvl_9_SecondaryAttack_3,

    Lvl_10_Caliber_2,
    Lvl_10_Muse_2,
    Lvl_10_MovementSpeed_3,
    Lvl_10_SecondaryShotSpeed_2,
    
    Lvl_11_Health_6,
    Lvl_11_JumpHeight_4,
    Lvl_11_PrimaryShotSpeed_4,
    Lvl_11_ExtraAmmo_2,

    Lvl_12_Health_10,
    Lvl_12_SecondaryShotSpeed_3,
    Lvl_12_Risktaker_2,
    Lvl_12_PrimaryShotSpeed_3,
    
    Lvl_13_Health_7,
    Lvl_13_PrimaryAttack_4,
    Lvl_13_SecondaryAttack_4,
    Lvl_13_MovementSpeed_4,

    Lvl_14_PrimaryAttack_5,
    Lvl_14_SecondaryAttack_5,
    Lvl_14_SwimBetter_3,
    Lvl_14_SecondaryShotSpeed_4,
    
    Lvl_15_Health_8,
    Lvl_15_SpecialAttack_4,
    Lvl_15_AmmoAttack_4,
    Lvl_15_ExtraAmmo_3,

    Lvl_16_Health_9,
    Lvl_16_Risktaker_3,
    Lvl_16_Caliber_3,
    Lvl_16_Muse_3,

    /// <summary>
    /// Length is implicit: None is 0 and the sixteen levels of four perks take 1 to 64, so Length
    /// is 65. Adding or reordering any perk renumbers every perk after it.
    /// </summary>
    Length,
}

/// <summary>
/// these already show up as being seen. For now, do not do any significant logic in this,
/// e.g. do not make it have a disablecondition.
/// </summary>
public enum RegionSpecialStatus
{
    None = 0,
    RobotHackingEscape = 1,
    /// <summary>
    /// Length (2) counts None as one status.
    /// </summary>
    Length = 2,
}

public enum CombatStatFieldType
{
    None = 0,
    ConstantUI = 1,
    CalculatedUI = 2,
    BulkUI = 3,
}

public enum CombatStatFieldCombatPhase
{
    None = 0,
    PreCombat = 1,
    Combat = 2,
    PostCombat = 3,
}


public enum CombatType
{
    PhysicalType = 0,
    TechType = 1,
    EnergyType = 2,
}

public enum CombatAnimType
{
    None = 0,
    BasicCombat = 1,
}

public enum TimePeriod
{
    None = 0,
    AncientUnknown_WildGardenAge = 1,
    Ancient4th_BronzeAge = 2,
    Ancient3rd_TimeOfMagic = 3,
    Ancient1st_Medieval = 4,
    Modern4th_PreIndustrial = 5,
    Modern5th_IndustrialRevolution = 6,
    Modern6th_Contemporary = 7,
    Modern9th_IceAge = 8,
    Modern30th_AfterPeople = 9,
    /// <summary>
    /// The Length value of 10 counts None, so a table indexed by TimePeriod has one unused slot at
    /// 0.
    /// </summary>
    Length = 10,
}

public enum TurnEventType
{
    None = 0,
    FoodProducedByNPC = 1,
    FoodEatenByNPC = 2,
    TileDestroyedByMonster = 3,
    AdjacentTilesDestroyedByNPC = 4,
    TileDestroyedByNPC = 5,
    FoodAndScrapScavengedByNPC = 6,
    ScrapProducedByNPC = 7,
    NPCDidNotHaveEnoughFood = 8,
    NPCHurtByTileDebuff = 9,
    NPCKilledByTileDebuff = 10,
    NPCHurtByShelterRoll = 11,
    NPCKilledByShelterRoll = 12,
    MoraleGainDueToStillBeingAlive = 13,
    OverlordEmergedFromLair = 14,
    TileDestroyedByOverlord = 15,
    MonsterSlainByNPC = 16,
    NPCKilledByMonster = 17,
    NPCKilledByOverlord = 18,
    NPCRescuedSurvivor = 19,
    NPCHurtByMonster = 20,
    OverlordSummonedMonsters = 21,
    OverlordCastRegionDebuffSpell = 22,
    CityHallGeneratedSurvivor = 23,
    OverlordSummonedMonstersFromDeepGate = 24,
    OverlordCastRegionDebuffSpellOnStratosphericCitadel = 25,
    NPCOnFarmButNotReadyToWork = 26,
    NPCOnFactoryButNotReadyToWork = 27,
    NPCOnTileWithFoodScavengingButNotReadyToScavenge = 28,
    NPCOnTileWithScrapScavengingButNotReadyToScavenge = 29,
    TileDestroyedByNPCWithMoraleGain = 30,
    TileDestroyedByMonsterWithMoraleLoss = 31,
    TileDestroyedByOverlordWithMoraleLoss = 32,
    NPCConvertedTile = 33,
    NPCConvertedTileWithMoraleGain = 34,
    NPCUsedFocalTower = 35,
    NPCUsedPyramid = 36,
    NPCUsedAmpTower = 37,
    PlayerDeathMoraleLoss = 38,
    LevelUpMoraleGain = 39,
    NPCKilledByPostOblivionCrystalPlayerDeath = 40,
    OverlordEmergingInXTurnsAnnoucement = 41,
    JustFoodScavengedByNPC = 42,
    JustScrapScavengedByNPC = 43,
    FoodCouldNotKeepDueToLackOfStorage = 44,
    ScrapCouldNotKeepDueToLackOfStorage = 45,
    NPCSpentScrapConvertingTile = 46,
    /// <summary>
    /// Length (47) is one past NPCSpentScrapConvertingTile; turn-event tables are sized by it.
    /// </summary>
    Length = 47,
}

public enum TextInterjectionPortraitType
{
    NotSet = 0,
    MyPlayer = 1,
    Overlord = 2,
    Elder = 3,
    Lilith = 4,
    Fanzara = 5,
    Wordrak = 6,
    Vorgga = 7,
    MyMercenary = 8,
    MercenaryOperator = 9,
    MysteriousVoice = 10,
    SkelebotMainframe = 11,
    FirstSurvivor = 12,
}

public enum SurvivorState
{
    NotSurvivor = 0,
    UnrecruitedSurvivor = 1,
    RecruitedSurvivor = 2,
    /// <summary>
    /// Kept so that RecruitedButDeadSurvivor remains 4; removing it would shift nothing, but
    /// reusing 3 would give old stored values a new meaning.
    /// </summary>
    DeprecatedDoNotRemove_RecruitedButWoundedSurvivor = 3,
    RecruitedButDeadSurvivor = 4,
}

public enum TextInterjectionType
{
    None = 0,
    OpeningOverlordConversation = 1,
    MercenaryArrival = 2,
    MercenaryDeparture = 3,
    EnteringSpecialBuildingRegion = 4,
    EnteringDestroyedSpecialBuildingRegion = 5,
    EnteringSkelebotResearchFacilityRegion = 6,
    EnteringStratosphericCitadelRegion = 7,
    EnteringLevelUpTowerRegion = 8,
    EnteringCavernRegion = 9,
    EnteringIceAgeRegion = 10,
    EnteringEvilOutpostRegion = 11,
    EnteringThawingRegion = 12,
    EnteringEnemyImpasseRegion = 13,
    EnteringDesertRegion = 14,
    EnteringPyramidRegion = 15,
    EnteringCraggyHighlandsRegion = 16,
    EnteringGrasslandRegion = 17,
    EnteringFutureJunkyardRegion = 18,
    EnteringAbandonedSkelebotFactoryRegion = 19,
    EnteringLavaFlatsRegion = 20,
    EnteringOceanShallowsRegion = 21,
    EnteringAbandonedTownRegion = 22,
    EnteringSwampRegion = 23,
    EnteringDeciduousForestRegion = 24,
    EnteringEvergreenForestRegion = 25,
    EnteringTheDeepTownRegion = 26,
    GotPieceOfEquipment = 27,
    AttackedAnInvincibleWindstormGenerator = 28,
    SkelebotHackingFailed = 29,
    SkelebotHackingSuccess = 30,
    AlreadyHaveAMercenaryFollowingYou = 31,
    NotEnoughCoinsForCallingMercenaries = 32,
    OpeningNewPlayerConversationWithSelfInArmory = 33,
    EnteringOverlordKeepFirstOpenAirFreefall = 34,
    EnteringActiveTotemBlockade1 = 35,
    EnteringActiveTotemBlockade2 = 36,
    EnteringActiveTotemBlockade3 = 37,
    EnteringActiveTotemBlockade4 = 38,
    FightElder = 39,
    FightElderUnexpected = 40,
    FightFanzara = 41,
    FightFanzaraUnexpected = 42,
    FightLilith = 43,
    FightLilithUnexpected = 44,
    FightVorgga = 45,
    FightVorggaUnexpected = 46,
    FightWordrak = 47,
    FightWordrakUnexpected = 48,
    VanquishedElder = 49,
    VanquishedFanzara = 50,
    VanquishedLilith = 51,
    VanquishedVorgga = 52,
    VanquishedWordrak = 53,
    FightOverlordDemonaicaFirstFinalFight = 54,
    FightOverlordDemonaicaFirstSecondFight = 55,
    FightOverlordDemonaicaFirstThirdFight = 56,
    VanquishedOverlordDemonaicaFirstFinalFight = 57,
    VanquishedOverlordDemonaicaSecondFinalFight = 58,
    VanquishedOverlordDemonaicaThirdFinalFight = 59,
    KilledFanzara = 60,
    KilledLilith = 61,
    KilledVorgga = 62,
    KilledWordrak = 63,
    VanquishedLilithAfterOblivionSmash = 64,
    VanquishedElderAfterDemonaicaDeath = 65,
    VanquishedElderAfterOblivionSmash = 66,
    NoMercenariesAllowedAfterOblivionSmash = 67,
    EnteringActiveOblivionCrystalBlockade = 68,
    SmashedOblivionCrystalMass = 69,
    SwitchesComplete = 70,
    SkelebotHackingStarted = 71,
    GotMercenaryCoinWhenHadNone = 72,
    TriedToEnterImpasse_DeepTown = 73,
    TriedToEnterImpasse_LavaTower = 74,
    TriedToEnterImpasse_ThawingTower = 75,
    TriedToEnterImpasse_SkelebotTower = 76,
    ResistanceMemberKilledByOverlord = 77,
    ResistanceMemberKilledByInfighting = 78,
    ResistanceMemberWoundedByInfighting = 79,
    ResistanceMemberDiedFromShelterRoll = 80,
    FirstTimeNearWindstormGenerator = 81,
    FirstTimeNearDestructionOfWindstormGenerator = 82,
    NewStrategicOverviewStuff_Turn8_LevelUpTowers = 83,
    NewStrategicOverviewStuff_Turn11_FindScrap = 84,
    NewStrategicOverviewStuff_Turn14_AmpTowers = 85,
    /// <summary>
    /// Kept under a Deprecated name so that 86 and the values after it keep their numbers.
    /// </summary>
    DeprecatedDoNotRemove_NewStrategicOverviewStuff_Turn17_IvoryTowers = 86,
    NewStrategicOverviewStuff_Turn20_ColdTowers = 87,
    NewStrategicOverviewStuff_Turn23_LevelUpTowers = 88,
    NewStrategicOverviewStuff_Turn26_SkelebotResearchFacilities = 89,
    DeprecatedDoNotRemove_NewStrategicOverviewStuff_Turn29_FindMana = 90,
    JustReachedWorldMap_Turn1_ConvertTileToClinic = 91,
    TurnJustStarted_Turn2_RebuildFarm = 92,
    TurnJustStarted_TurnBeforeOverlordEmerges_GetAway = 93,
    AfterCompletedTurn1Mission = 94,
    FirstTimeAttackedFloatingSlimeMassAtWrongTime = 95,
    FirstTimeAttackedSteamCannonInWrongPlace = 96,
    FirstTimePickedUpPerkToken = 97,
    FirstTimePickedUpLootFromChest = 98,
    FirstTimeSpellBlockedByEnemy = 99,
    NewStrategicOverviewStuff_Turn3_GeneralHelp = 100,
    NewStrategicOverviewStuff_Turn5_MonsterStrengthsFromPurifying = 101,
    FirstTimeTakingColdDamageInRegion = 102,
    FirstTimeTakingHeatDamageInRegion = 103,
    PlayerHasDiedWhenItCostsAStrategicTurn = 104,
    CanReturnToSmashOblivionCrystal = 105,
    CanReturnToKillDemonaica = 106,
    CanReturnForMageClassTier4Now = 107,
    CanReturnForMageClassTier3Now = 108,
    CanReturnForMageClassTier2Now = 109,
    StratosphericCitadelsNeedSmashingOneMore = 110,
    StratosphericCitadelsNeedSmashingTwo = 111,
    CanReturnForMageClassTier5Now = 112,
    FirstTimeAttackedAurochWarriorInWrongPlace = 113,
    FirstTimeCouldNotAttackEnemyStructureDueToLackOfMana = 114,
    FirstTimeAttackedSteamshipInWrongPlace = 115,
    FirstTimeAttackedElephantSnailAtWrongTime = 116,
    ResistanceMemberWoundedFromShelterRoll = 117,
    FirstTimeAttackedC4FlierWhenMovingTooSlow = 118,
    FirstTimeAttackedAirSuperiorityPlatformInWrongPlace = 119,
    ResistanceMemberKilledByWorldMapMonster = 120,
    FirstTimeAttackedArmoredGolemDirectly = 121,
    PlayerRespawnByDrainingNPCHealth = 122,
    FirstTimeAttackedJellyfishWithWrongWeapon = 123,
    FirstTimeAttackedLandsharkWithWrongWeapon = 124,
    FirstTimeAttackedBubbleMassWithWrongWeapon = 125,
    FirstTimeAttackedLeaperCrabWithWrongWeapon = 126,
    FirstTimeAttackedSphinxWithWrongWeapon = 127,
    JustPurifiedLevelUpTower = 128,
    NewStrategicOverviewStuff_Turn4_WorldMapMonsters = 129,
    /// <summary>
    /// Length (130) follows NewStrategicOverviewStuff_Turn4_WorldMapMonsters; new interjections go
    /// just before it with the next free number.
    /// </summary>
    Length = 130

}

public enum StrategicOverviewAdviceType
{
    None = 0,
    FleeTheOverlord = 1,
    FleeTheOverlord2 = 2,
    BewareDemonaica = 3,
    FindFoodNow = 4,
    FindFood = 5,
    FindCover = 6,
    RaiseMorale = 7,
    PurifyLand = 8,
    FindTheLevelUpTowers = 9,
    ClearPathToLevelUpTower = 10,
    AttackLevelUpTower = 11,
    Explore = 12,
    FindScrap = 13,
    PurifyAmplificationTower = 14,
    RebuildAmplificationTower = 15,
    FindTheColdDispersalTower = 16,
    PurifyColdDispersalTower = 17,
    RebuildColdDispersalTower = 18,
    FindTheHeatDispersalTower = 19,
    PurifyHeatDispersalTower = 20,
    RebuildHeatDispersalTower = 21,
    FindTheIvoryTowers = 22,
    PurifyIvoryTower = 23,
    RebuildIvoryTower = 24,
    FindTheRoboticResearchFacilities = 25,
    ClearPathToRoboticResearchFacility = 26,
    HackRoboticResearchFacility = 27,
    DeprecatedDoNotRemove_FindMana = 28,
    AdvanceFurtherIntoTheOverlordLair = 29,
    SmashTheOblivionCrystal = 30,
    KillTheOverlord = 31,
    WorldMapMonsters = 32,
    WhatToDoUntilOverlordEmerges = 33,
    ActiveDeepGate = 34,
    InactiveDeepGate = 35,
    /// <summary>
    /// Length (36) sizes advice tables, and the DeprecatedDoNotRemove entry keeps its slot so later
    /// values do not shift.
    /// </summary>
    Length = 36
}

/// <summary>
/// Values start at 1, so default(StrategicDifficultyLevel) is 0 and matches no named level; a field
/// left unset holds an undefined value rather than d1_Pawn.
/// </summary>
public enum StrategicDifficultyLevel
{
    /// <summary>
    /// Levels are numbered 1 to 5 so a level's value is also its rank.
    /// </summary>
    d1_Pawn = 1,
    d2_Knight = 2,
    d3_Rook = 3,
    d4_Queen = 4,
    d5_Overlord = 5,
    Length = 6,
}




public enum StaminaChangeType
{
    Healing = 0,
    NormalEnemyAtack = 1,
    ReflectedDamage = 2,
    AmbientOrLavaDamage = 3,
    SelfDamage = 4,
}

public enum ShelterResultCategory
{
    Lethal = 0,
    ExtremelyDangerous = 1,
    VeryDangerous = 2,
    Dangerous = 3,
    VeryRisky = 4,
    Risky = 5,
    Reasonable = 6,
    ModeratelySafe = 7,
    /// <summary>
    /// The categories run from most dangerous at 0 to safest at 8, so a larger value always means
    /// safer; reordering would reverse comparisons.
    /// </summary>
    Safe = 8
}
