/*
 * Builds one RegionTypeData per RegionType and keeps them in the static Lookup array, indexed by
 * the enum's integer value. Initialize builds the sky and weather tables first, then runs the
 * constructor for each value from None up to, but not including, Length. The constructor sets most
 * per-type fields in a switch and records a biome name. After the switch, that name becomes the
 * ground and background tile layers, the interior folder is set from the type name, and a monster
 * budget is added, along with one large walking enemy outside the overlord's keep. Types whose
 * case leaves the biome null, such as the enum bounds, keep every field at its declared default.
 */
using System.Collections.Generic;

/// <summary>
/// Static table with one entry per region type: the tile layers, sky, music, crates and generation
/// styles the region's chunks are built and shown with. World-map tiles point at these through
/// WorldMapTileTypeData.RegionTypeData.
/// </summary>
public class RegionTypeData
{
    /// <summary>
    /// The enum value this entry was built for; its slot in Lookup is (int)Type.
    /// </summary>
    public RegionType Type;

    #region Terrain
    /// <summary>
    /// Tile layers of the region's ground; chunk scripts use their names as tileset names.
    /// </summary>
    public TileLayerType GroundType = TileLayerType.None;
    /// <summary>
    /// Set after the switch from the biome name with "Angled" appended; stays None for types that
    /// have no biome.
    /// </summary>
    public TileLayerType GroundTypeAngled = TileLayerType.None;
    /// <summary>
    /// Only the two ice-age cases set these two inside the switch. For every other type with a
    /// biome, they are filled after the switch from the biome name plus "Background" and
    /// "BackgroundAngled".
    /// </summary>
    public TileLayerType BackgroundType = TileLayerType.None;
    public TileLayerType BackgroundTypeAngled = TileLayerType.None;
    /// <summary>
    /// Stone unless a case overrides it. The ice-age, thawing, abandoned-town, desert, highland,
    /// ancient and warp-point cases keep stone, and so do the bounds.
    /// </summary>
    public TileLayerType TopSolidPlatformType = TileLayerType.TopSolidPlatformStone;
    /// <summary>
    /// No case changes this, so every entry the constructor builds uses FloorBlack.
    /// </summary>
    public TileLayerType ShadowFloorEdgeType = TileLayerType.FloorBlack;
    /// <summary>
    /// Comma-separated tileset list for angled floors with stairs.
    /// </summary>
    public string ShadowFloorStairsList = TileLayerType.FloorShadowAngled1.ToString();
    /// <summary>
    /// Sound set for footsteps on the region's ground.
    /// </summary>
    public string GroundSoundType = "Ground";
    #endregion

    #region Entities seeded by the generators
    /// <summary>
    /// None for the enum bounds; each handled region case picks a crate type in its switch case.
    /// </summary>
    public GameEntityType CrateType = GameEntityType.None;
    /// <summary>
    /// Old-style chests unless a case overrides this; the futuristic, robotic, dystopian, evil and
    /// ornamental cases do.
    /// </summary>
    public GameEntityType TreasureChestType = GameEntityType.TreasureChestOld;
    /// <summary>
    /// This and the six fields below it are written together by SetPassageTypes, so each case gives
    /// one building style for doors, stairs and secret passages.
    /// </summary>
    public GameEntityType DoorLeftType = GameEntityType.None;
    public GameEntityType DoorRightType = GameEntityType.None;
    public GameEntityType StaircaseUpType = GameEntityType.None;
    public GameEntityType StaircaseDownType = GameEntityType.None;
    public GameEntityType SecretPassageEntranceType = GameEntityType.None;
    public GameEntityType SecretPassageExitType = GameEntityType.None;
    /// <summary>
    /// Stays None for regions whose case passes None as the last SetPassageTypes argument:
    /// grasslands, groves, warp point, desert, evergreen forest, highlands, the deep and swamp.
    /// </summary>
    public GameEntityType BuildingExteriorSecretExitType = GameEntityType.None;
    /// <summary>
    /// No case sets a hanging lamp, so the constructor leaves this None.
    /// </summary>
    public GameEntityType InteriorHangingLamp = GameEntityType.None;
    /// <summary>
    /// Created empty; the constructor adds nothing to this bag.
    /// </summary>
    public readonly ZenmevelRandomDrawBag<GameEntityType> Dangerfalls = ZenmevelRandomDrawBag<GameEntityType>.Create();

    /// <summary>
    /// Enemy types seeded on the matching enemy tiles of the region's chunks; empty lists seed
    /// nothing.
    /// </summary>
    public readonly List<GameEntityType> EnemyFlyingSmallTypes = new List<GameEntityType>();
    /// <summary>
    /// Of the enemy lists, the constructor fills only EnemyWalkingLargeTypes. The readonly keyword
    /// fixes each list reference, not the list's contents.
    /// </summary>
    public readonly List<GameEntityType> EnemyFlyingLargeTypes = new List<GameEntityType>();
    public readonly List<GameEntityType> EnemyWalkingSmallTypes = new List<GameEntityType>();
    public readonly List<GameEntityType> EnemyWalkingLargeTypes = new List<GameEntityType>();
    public readonly List<GameEntityType> EnemySwimmingSmallTypes = new List<GameEntityType>();
    public readonly List<GameEntityType> EnemySwimmingLargeTypes = new List<GameEntityType>();
    public readonly List<GameEntityType> EnemyCeilingClingerTypes = new List<GameEntityType>();
    public readonly List<GameEntityType> EnemyStationaryFloorTypes = new List<GameEntityType>();
    public readonly List<GameEntityType> EnemyStationaryFlyingTypes = new List<GameEntityType>();
    public readonly List<GameEntityType> EnemyLeapingCrazyTypes = new List<GameEntityType>();
    public readonly List<GameEntityType> EnemyWallFloorCeilCrawlerTypes = new List<GameEntityType>();
    /// <summary>
    /// Zero for types without a biome; set to 20 after the switch for every type that has one.
    /// </summary>
    public int MonsterBudgetPerSquareOf900 = 0;
    #endregion

    #region Generation
    /// <summary>
    /// Folder under Logic/Interiors/ holding the interior chunk scripts of the region.
    /// </summary>
    public string InteriorFolder = string.Empty;
    /// <summary>
    /// No case overrides the three underground styles, so every entry uses the chain dungeon and
    /// the basic horizontal and vertical cavern styles.
    /// </summary>
    public DungeonGenerationStyle UndergroundDungeonStyle = DungeonGenerationStyle.UndergroundChain;
    public InteriorGenerationStyle UndergroundMapStyleHorizontal = InteriorGenerationStyle.UndergroundCavernBasicHorizontal;
    public InteriorGenerationStyle UndergroundMapStyleVertical = InteriorGenerationStyle.UndergroundCavernBasicVertical;
    /// <summary>
    /// The outdoor style of the region's plain tiles.
    /// </summary>
    public InteriorGenerationStyle ExteriorMapStyle = InteriorGenerationStyle.None;
    #endregion

    #region Look, sound and climate
    /// <summary>
    /// Filled in the switch with one or two skies per region; empty for the enum bounds and for any
    /// value the switch does not handle.
    /// </summary>
    public readonly List<SkyType> AllowedSkyTypes = new List<SkyType>();
    /// <summary>
    /// Set by each handled case; stays None for the bounds and unhandled values.
    /// </summary>
    public MusicType MusicType = MusicType.None;
    /// <summary>
    /// Ambient light level used while a player stands in the region; 3 is the game's default.
    /// </summary>
    public int LightnessScale = 3;
    /// <summary>
    /// Ambient cold or heat that hurts players without protection; 0 means none.
    /// </summary>
    public int ColdSeverity = 0;
    /// <summary>
    /// The constructor sets neither severity, nor LightnessScale above, so each entry it builds
    /// keeps 0, 0 and 3.
    /// </summary>
    public int HeatSeverity = 0;
    /// <summary>
    /// Left at 1 by the constructor for every region type.
    /// </summary>
    public float DisplayedRegionDifficultyMultiplier = 1f;
    /// <summary>
    /// Nothing in this class assigns the three backdrops or the topmost icon, so they start null;
    /// the parallax factors below likewise start at 0.
    /// </summary>
    public GameImage Backdrop1 = null;
    public GameImage Backdrop2 = null;
    public GameImage Backdrop3 = null;
    public float Backdrop1ParallaxFactorX = 0f;
    public float Backdrop2ParallaxFactorX = 0f;
    public float Backdrop3ParallaxFactorX = 0f;
    public GameImage TopmostIconImage = null;
    #endregion

    /// <summary>
    /// Called once per enum value from Initialize. Only the switch case and the two biome blocks
    /// below write fields; every other field keeps its initializer.
    /// </summary>
    public RegionTypeData( RegionType Type )
    {
        this.Type = Type;

        // The biome name is shared by the region's ground layers ("Swamp", "SwampAngled",
        // "SwampBackground", "SwampBackgroundAngled").
        string biome = null;
        // Each handled case sets the biome name plus skies, music, crate, exterior style and
        // passage set. Paired regions share nearly all of these: the two ice-age types differ only
        // in ExteriorMapStyle.
        switch ( this.Type )
        {
            // None and Length are enum bounds with nothing to show.
            case RegionType.None:
            case RegionType.Length:
                break;

            // The two ice-age cases are the only ones that set the background layers directly, so
            // the background fallback after the switch skips them.
            case RegionType.IceAgeSnowyPlains:
                biome = "IceAgeSnow";
                this.BackgroundType = TileLayerType.IceAgeIceBackground;
                this.BackgroundTypeAngled = TileLayerType.IceAgeIceBackgroundAngled;
                this.AllowedSkyTypes.Add( SkyType.IceAgeSky );
                this.AllowedSkyTypes.Add( SkyType.IceAgeSkyLightSnow );
                this.MusicType = MusicType.IceAge;
                this.CrateType = GameEntityType.CrateIceAge;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorIceAgePlains;
                this.SetPassageTypes( GameEntityType.IceAgeSideDoorLeft, GameEntityType.IceAgeSideDoorRight, GameEntityType.IceAgeStairsUp, GameEntityType.IceAgeStairsDown, GameEntityType.IceAgeSecretPassageEntrance, GameEntityType.IceAgeSecretPassageExit, GameEntityType.IceAgeSecretPassageBuildingExit );
                break;
            // Identical to the plains case apart from the forest exterior style.
            case RegionType.IceAgeSnowyWoods:
                biome = "IceAgeSnow";
                this.BackgroundType = TileLayerType.IceAgeIceBackground;
                this.BackgroundTypeAngled = TileLayerType.IceAgeIceBackgroundAngled;
                this.AllowedSkyTypes.Add( SkyType.IceAgeSky );
                this.AllowedSkyTypes.Add( SkyType.IceAgeSkyLightSnow );
                this.MusicType = MusicType.IceAge;
                this.CrateType = GameEntityType.CrateIceAge;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorIceAgeForest;
                this.SetPassageTypes( GameEntityType.IceAgeSideDoorLeft, GameEntityType.IceAgeSideDoorRight, GameEntityType.IceAgeStairsUp, GameEntityType.IceAgeStairsDown, GameEntityType.IceAgeSecretPassageEntrance, GameEntityType.IceAgeSecretPassageExit, GameEntityType.IceAgeSecretPassageBuildingExit );
                break;
            // Thawing regions leave the background unset, so after the switch
            // "ThawingSnowBackground" and "ThawingSnowBackgroundAngled" are parsed for them.
            case RegionType.IceAgeThawingPlains:
                biome = "ThawingSnow";
                this.AllowedSkyTypes.Add( SkyType.ThawingSky );
                this.AllowedSkyTypes.Add( SkyType.ThawingLightSnow );
                this.MusicType = MusicType.Thawing;
                this.CrateType = GameEntityType.CrateThawing;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorThawingPlains;
                this.SetPassageTypes( GameEntityType.ThawingSideDoorLeft, GameEntityType.ThawingSideDoorRight, GameEntityType.ThawingStairsUp, GameEntityType.ThawingStairsDown, GameEntityType.ThawingSecretPassageEntrance, GameEntityType.ThawingSecretPassageExit, GameEntityType.ThawingSecretPassageBuildingExit );
                break;
            case RegionType.IceAgeThawingWoods:
                biome = "ThawingSnow";
                this.AllowedSkyTypes.Add( SkyType.ThawingSky );
                this.AllowedSkyTypes.Add( SkyType.ThawingLightSnow );
                this.MusicType = MusicType.Thawing;
                this.CrateType = GameEntityType.CrateThawing;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorThawingForest;
                this.SetPassageTypes( GameEntityType.ThawingSideDoorLeft, GameEntityType.ThawingSideDoorRight, GameEntityType.ThawingStairsUp, GameEntityType.ThawingStairsDown, GameEntityType.ThawingSecretPassageEntrance, GameEntityType.ThawingSecretPassageExit, GameEntityType.ThawingSecretPassageBuildingExit );
                break;
            // Both future cases use the TimeAfterPeople passage set and metal platforms; they
            // differ in music, treasure chest and exterior style.
            case RegionType.FutureJunkyard:
                biome = "FutureJunkyard";
                this.AllowedSkyTypes.Add( SkyType.JunkyardGreenClouds );
                this.MusicType = MusicType.FutureJunkyard;
                this.CrateType = GameEntityType.CrateFuturistic;
                this.TreasureChestType = GameEntityType.TreasureChestFuturistic;
                this.TopSolidPlatformType = TileLayerType.TopSolidPlatformMetal;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorFutureJunkyard;
                this.SetPassageTypes( GameEntityType.TimeAfterPeopleSideDoorLeft, GameEntityType.TimeAfterPeopleSideDoorRight, GameEntityType.TimeAfterPeopleStairsUp, GameEntityType.TimeAfterPeopleStairsDown, GameEntityType.TimeAfterPeopleSecretPassageEntrance, GameEntityType.TimeAfterPeopleSecretPassageExit, GameEntityType.TimeAfterPeopleSecretPassageBuildingExit );
                break;
            case RegionType.FutureJunkyardRoboticResearchFacility:
                biome = "FutureJunkyard";
                this.AllowedSkyTypes.Add( SkyType.JunkyardGreenClouds );
                this.MusicType = MusicType.SkelebotResearchFacility;
                this.CrateType = GameEntityType.CrateFuturistic;
                this.TreasureChestType = GameEntityType.TreasureChestRobotic;
                this.TopSolidPlatformType = TileLayerType.TopSolidPlatformMetal;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorSkelebotResearchFacility;
                this.SetPassageTypes( GameEntityType.TimeAfterPeopleSideDoorLeft, GameEntityType.TimeAfterPeopleSideDoorRight, GameEntityType.TimeAfterPeopleStairsUp, GameEntityType.TimeAfterPeopleStairsDown, GameEntityType.TimeAfterPeopleSecretPassageEntrance, GameEntityType.TimeAfterPeopleSecretPassageExit, GameEntityType.TimeAfterPeopleSecretPassageBuildingExit );
                break;
            // Grasslands, groves and the warp point share the IndustrialRevolution passages, and
            // none of them has a building-exterior secret exit.
            case RegionType.Grasslands:
                biome = "GrasslandGround";
                this.AllowedSkyTypes.Add( SkyType.WarmAreaSunny );
                this.AllowedSkyTypes.Add( SkyType.WarmAreaRainy );
                this.MusicType = MusicType.Grasslands;
                this.CrateType = GameEntityType.CrateModern;
                this.TopSolidPlatformType = TileLayerType.TopSolidPlatformSimpleWood;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorGrasslands;
                this.SetPassageTypes( GameEntityType.IndustrialRevolutionSideDoorLeft, GameEntityType.IndustrialRevolutionSideDoorRight, GameEntityType.IndustrialRevolutionStairsUp, GameEntityType.IndustrialRevolutionStairsDown, GameEntityType.IndustrialRevolutionSecretPassageEntrance, GameEntityType.IndustrialRevolutionSecretPassageExit, GameEntityType.None );
                break;
            case RegionType.GrasslandGroves:
                biome = "GrasslandGround";
                this.AllowedSkyTypes.Add( SkyType.WarmAreaSunny );
                this.AllowedSkyTypes.Add( SkyType.WarmAreaRainy );
                this.MusicType = MusicType.Grasslands;
                this.CrateType = GameEntityType.CrateModern;
                this.TopSolidPlatformType = TileLayerType.TopSolidPlatformSimpleWood;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorGrasslandGroves;
                this.SetPassageTypes( GameEntityType.IndustrialRevolutionSideDoorLeft, GameEntityType.IndustrialRevolutionSideDoorRight, GameEntityType.IndustrialRevolutionStairsUp, GameEntityType.IndustrialRevolutionStairsDown, GameEntityType.IndustrialRevolutionSecretPassageEntrance, GameEntityType.IndustrialRevolutionSecretPassageExit, GameEntityType.None );
                break;
            case RegionType.AbandonedTown:
                biome = "AbandonedTown";
                this.AllowedSkyTypes.Add( SkyType.WarmAreaSunny );
                this.AllowedSkyTypes.Add( SkyType.WarmAreaRainy );
                this.MusicType = MusicType.AbandonedTown;
                this.CrateType = GameEntityType.CrateModern;
                this.TreasureChestType = GameEntityType.TreasureChestDystopian;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorAbandonedTown;
                this.SetPassageTypes( GameEntityType.ContemporarySideDoorLeft, GameEntityType.ContemporarySideDoorRight, GameEntityType.ContemporaryStairsUp, GameEntityType.ContemporaryStairsDown, GameEntityType.ContemporarySecretPassageEntrance, GameEntityType.ContemporarySecretPassageExit, GameEntityType.ContemporarySecretPassageBuildingExit );
                break;
            // Lava flats take the WildGarden passage set together with their own platform type and
            // a single sky.
            case RegionType.LavaFlats:
                biome = "LavaFlats";
                this.AllowedSkyTypes.Add( SkyType.LavaFlats );
                this.MusicType = MusicType.Lava;
                this.CrateType = GameEntityType.CrateLava;
                this.TopSolidPlatformType = TileLayerType.TopSolidPlatformLavaFlats;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorLavaFlats;
                this.SetPassageTypes( GameEntityType.WildGardenSideDoorLeft, GameEntityType.WildGardenSideDoorRight, GameEntityType.WildGardenStairsUp, GameEntityType.WildGardenStairsDown, GameEntityType.WildGardenSecretPassageEntrance, GameEntityType.WildGardenSecretPassageExit, GameEntityType.WildGardenSecretPassageBuildingExit );
                break;
            case RegionType.Desert:
                biome = "DesertSand";
                this.AllowedSkyTypes.Add( SkyType.DesertBurning );
                this.MusicType = MusicType.Desert;
                this.CrateType = GameEntityType.CrateAncient;
                // TreasureChestOld is already the field's initial value, so this assignment leaves
                // the chest type unchanged.
                this.TreasureChestType = GameEntityType.TreasureChestOld;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorDesert;
                this.SetPassageTypes( GameEntityType.BronzeAgeDesertSideDoorLeft, GameEntityType.BronzeAgeDesertSideDoorRight, GameEntityType.BronzeAgeStairsUp, GameEntityType.BronzeAgeStairsDown, GameEntityType.BronzeAgeSecretPassageEntrance, GameEntityType.BronzeAgeSecretPassageExit, GameEntityType.None );
                break;
            case RegionType.EvergreenForest:
                biome = "EvergreenForest";
                this.AllowedSkyTypes.Add( SkyType.WarmAreaSunny );
                this.AllowedSkyTypes.Add( SkyType.WarmAreaRainy );
                this.MusicType = MusicType.EvergreenForest;
                this.CrateType = GameEntityType.CrateSteampunk;
                this.TopSolidPlatformType = TileLayerType.TopSolidPlatformSimpleWood;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorEvergreenForest;
                this.SetPassageTypes( GameEntityType.PreIndustrialSideDoorLeft, GameEntityType.PreIndustrialSideDoorRight, GameEntityType.PreIndustrialStairsUp, GameEntityType.PreIndustrialStairsDown, GameEntityType.PreIndustrialSecretPassageEntrance, GameEntityType.PreIndustrialSecretPassageExit, GameEntityType.None );
                break;
            // Deciduous forest and ocean shallows share the TimeOfMagic passages even though their
            // biomes, crates and skies differ.
            case RegionType.DeciduousForest:
                biome = "DeciduousForest";
                this.AllowedSkyTypes.Add( SkyType.WarmAreaSunny );
                this.AllowedSkyTypes.Add( SkyType.WarmAreaRainy );
                this.MusicType = MusicType.DeciduousForest;
                this.CrateType = GameEntityType.CrateSteampunk;
                this.TopSolidPlatformType = TileLayerType.TopSolidPlatformSimpleWood;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorDeciduousForest;
                this.SetPassageTypes( GameEntityType.TimeofMagicSideDoorLeft, GameEntityType.TimeofMagicSideDoorRight, GameEntityType.TimeOfMagicStairsUp, GameEntityType.TimeOfMagicStairsDown, GameEntityType.TimeOfMagicSecretPassageEntrance, GameEntityType.TimeOfMagicSecretPassageExit, GameEntityType.TimeOfMagicSecretPassageBuildingExit );
                break;
            // The deep has the black-rain sky as its only allowed sky.
            case RegionType.TheDeep:
                biome = "TheDeep";
                this.AllowedSkyTypes.Add( SkyType.BlackRain );
                this.MusicType = MusicType.TheDeep;
                this.CrateType = GameEntityType.CrateTheDeep;
                this.TopSolidPlatformType = TileLayerType.TopSolidPlatformTheDeep;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorTheDeepTown;
                this.SetPassageTypes( GameEntityType.MedievalTheDeepSideDoorLeft, GameEntityType.MedievalTheDeepSideDoorRight, GameEntityType.MedievalTheDeepStairsUp, GameEntityType.MedievalTheDeepStairsDown, GameEntityType.MedievalTheDeepSecretPassageEntrance, GameEntityType.MedievalTheDeepSecretPassageExit, GameEntityType.None );
                break;
            case RegionType.Swamp:
                biome = "Swamp";
                this.AllowedSkyTypes.Add( SkyType.WarmAreaRainy );
                this.MusicType = MusicType.Swamp;
                this.CrateType = GameEntityType.CrateSwamp;
                this.TopSolidPlatformType = TileLayerType.TopSolidPlatformSimpleWood;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorSwamp;
                this.SetPassageTypes( GameEntityType.MedievalSwampSideDoorLeft, GameEntityType.MedievalSwampSideDoorRight, GameEntityType.MedievalSwampStairsUp, GameEntityType.MedievalSwampStairsDown, GameEntityType.MedievalSwampSecretPassageEntrance, GameEntityType.MedievalSwampSecretPassageExit, GameEntityType.None );
                break;
            case RegionType.OceanShallows:
                biome = "OceanShallows";
                this.AllowedSkyTypes.Add( SkyType.WarmAreaSunny );
                this.AllowedSkyTypes.Add( SkyType.WarmAreaRainy );
                this.MusicType = MusicType.OceanShallows;
                this.CrateType = GameEntityType.CrateModern;
                this.TopSolidPlatformType = TileLayerType.TopSolidPlatformSimpleWood;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorOceanShallows;
                this.SetPassageTypes( GameEntityType.TimeofMagicSideDoorLeft, GameEntityType.TimeofMagicSideDoorRight, GameEntityType.TimeOfMagicStairsUp, GameEntityType.TimeOfMagicStairsDown, GameEntityType.TimeOfMagicSecretPassageEntrance, GameEntityType.TimeOfMagicSecretPassageExit, GameEntityType.TimeOfMagicSecretPassageBuildingExit );
                break;
            // The highlands share the PreIndustrial passages with the evergreen forest but keep
            // stone platforms and a sunny sky only.
            case RegionType.CraggyHighlands:
                biome = "CraggyHighlandsRock";
                this.AllowedSkyTypes.Add( SkyType.WarmAreaSunny );
                this.MusicType = MusicType.CraggyHighlands;
                this.CrateType = GameEntityType.CrateAncient;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorCraggyHighlands;
                this.SetPassageTypes( GameEntityType.PreIndustrialSideDoorLeft, GameEntityType.PreIndustrialSideDoorRight, GameEntityType.PreIndustrialStairsUp, GameEntityType.PreIndustrialStairsDown, GameEntityType.PreIndustrialSecretPassageEntrance, GameEntityType.PreIndustrialSecretPassageExit, GameEntityType.None );
                break;
            // The keep's ground comes from "EvilOverlord" and "EvilOverlordAngled". It is the one
            // biome type that gets no Sphinx after the switch.
            case RegionType.OverlordKeep:
                biome = "EvilOverlord";
                this.AllowedSkyTypes.Add( SkyType.EvilOverlord );
                this.MusicType = MusicType.EvilOverlordsKeep;
                this.CrateType = GameEntityType.CrateEvil;
                this.TreasureChestType = GameEntityType.TreasureChestEvil;
                this.TopSolidPlatformType = TileLayerType.TopSolidPlatformEvil;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorEvilOverlordsKeep;
                this.SetPassageTypes( GameEntityType.OverlordSideDoorLeft, GameEntityType.OverlordSideDoorRight, GameEntityType.OverlordStairsUp, GameEntityType.OverlordStairsDown, GameEntityType.OverlordSecretPassageEntrance, GameEntityType.OverlordSecretPassageExit, GameEntityType.OverlordSecretPassageBuildingExit );
                break;
            // AncientRare reuses the desert exterior style, while its ground comes from the
            // "AncientMoss" biome and its interior folder from its own name.
            case RegionType.AncientRare:
                biome = "AncientMoss";
                this.AllowedSkyTypes.Add( SkyType.AncientMossy );
                this.MusicType = MusicType.WorshippedWasteland;
                this.CrateType = GameEntityType.CrateAncientMossy;
                this.TreasureChestType = GameEntityType.TreasureChestOrnamental;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorDesert;
                this.SetPassageTypes( GameEntityType.AncientMysteriousSideDoorLeft, GameEntityType.AncientMysteriousSideDoorRight, GameEntityType.AncientMysteriousStairsUp, GameEntityType.AncientMysteriousStairsDown, GameEntityType.AncientMysteriousSecretPassageEntrance, GameEntityType.AncientMysteriousSecretPassageExit, GameEntityType.AncientMysteriousSecretPassageBuildingExit );
                break;
            // The warp point gets the world-map music and a single sunny sky. Its interior folder
            // is "WarpPoint", not the grasslands one.
            case RegionType.WarpPoint:
                // Warp points lie in the open country.
                biome = "GrasslandGround";
                this.AllowedSkyTypes.Add( SkyType.WarmAreaSunny );
                this.MusicType = MusicType.WorldMap;
                this.CrateType = GameEntityType.CrateModern;
                this.ExteriorMapStyle = InteriorGenerationStyle.ExteriorGrasslands;
                this.SetPassageTypes( GameEntityType.IndustrialRevolutionSideDoorLeft, GameEntityType.IndustrialRevolutionSideDoorRight, GameEntityType.IndustrialRevolutionStairsUp, GameEntityType.IndustrialRevolutionStairsDown, GameEntityType.IndustrialRevolutionSecretPassageEntrance, GameEntityType.IndustrialRevolutionSecretPassageExit, GameEntityType.None );
                break;
            // Any enum value without a case lands here: the developer is told, biome stays null,
            // and the entry keeps only defaults.
            default:
                ZenmevelDebugging.TellTheDeveloper( "RegionTypeData.ctor: no switch case defined for enum value '" + this.Type.ToString() + "'!" );
                break;
        }

        // This block runs after the switch so that the BackgroundType test below can see whether
        // the case already set it.
        if ( biome != null )
        {
            // The layer is looked up by name; the desert's biome "DesertSand", for example, gives
            // "DesertSand" here and "DesertSandAngled" below.
            this.GroundType = TileLayerTypeData.ParseFromString( biome );
            this.GroundTypeAngled = TileLayerTypeData.ParseFromString( biome + "Angled" );
            // None here means the case left the background untouched. The test keeps the ice-age
            // layers from being replaced by names built from "IceAgeSnow".
            if ( this.BackgroundType == TileLayerType.None )
            {
                this.BackgroundType = TileLayerTypeData.ParseFromString( biome + "Background" );
                this.BackgroundTypeAngled = TileLayerTypeData.ParseFromString( biome + "BackgroundAngled" );
            }
            // Uses the type's own name rather than the biome. The two grassland types and the warp
            // point share a biome but get three different folders.
            this.InteriorFolder = this.Type.ToString();
        }

        // Only regions with a biome get a budget and an enemy. The bounds and unhandled values
        // keep a zero budget and empty enemy lists.
        if ( biome != null )
        {
            // Two large monsters (a budget of 10 each) to every 30 by 30 tiles; one in a young
            // world, whose first turns hold back 5 - GameTurn (the seeding needs at least that).
            this.MonsterBudgetPerSquareOf900 = 20;
            // The open country seeds the one roaming monster there is on its large walking-enemy
            // tiles (underground, the chunk's population code swaps it for a leaping one); the
            // overlord's keep holds only its own residents.
            if ( this.Type != RegionType.OverlordKeep )
                this.EnemyWalkingLargeTypes.Add( GameEntityType.Sphinx );
        }
    }

    /// <summary>
    /// The doors, staircases and secret passages that interior generation places in the region's
    /// interiors: one building style per region, the one its building art is drawn in.
    /// </summary>
    private void SetPassageTypes( GameEntityType DoorLeft, GameEntityType DoorRight, GameEntityType StaircaseUp, GameEntityType StaircaseDown,
        GameEntityType SecretPassageEntrance, GameEntityType SecretPassageExit, GameEntityType BuildingExteriorSecretExit )
    {
        // Plain copies in argument order. All seven parameters share one enum type, so swapped
        // arguments at a call site still compile and silently place the wrong entity.
        this.DoorLeftType = DoorLeft;
        this.DoorRightType = DoorRight;
        this.StaircaseUpType = StaircaseUp;
        this.StaircaseDownType = StaircaseDown;
        this.SecretPassageEntranceType = SecretPassageEntrance;
        this.SecretPassageExitType = SecretPassageExit;
        this.BuildingExteriorSecretExitType = BuildingExteriorSecretExit;
    }

    #region Enemy types
    // The lists are the same for test regions and real ones.
    public List<GameEntityType> CalculateEffectiveEnemyFlyingSmallTypes( bool IsTestRegion ) { return EnemyFlyingSmallTypes; }
    /// <summary>
    /// Each of these returns the table's own list, not a copy. Adding to or removing from the
    /// result changes what every later caller gets for this region type.
    /// </summary>
    public List<GameEntityType> CalculateEffectiveEnemyFlyingLargeTypes( bool IsTestRegion ) { return EnemyFlyingLargeTypes; }
    public List<GameEntityType> CalculateEffectiveEnemyWalkingSmallTypes( bool IsTestRegion ) { return EnemyWalkingSmallTypes; }
    /// <summary>
    /// The one list the constructor fills: Sphinx for every biome type except the overlord's keep.
    /// </summary>
    public List<GameEntityType> CalculateEffectiveEnemyWalkingLargeTypes( bool IsTestRegion ) { return EnemyWalkingLargeTypes; }
    public List<GameEntityType> CalculateEffectiveEnemySwimmingSmallTypes( bool IsTestRegion ) { return EnemySwimmingSmallTypes; }
    public List<GameEntityType> CalculateEffectiveEnemySwimmingLargeTypes( bool IsTestRegion ) { return EnemySwimmingLargeTypes; }
    public List<GameEntityType> CalculateEffectiveEnemyCeilingClingerTypes( bool IsTestRegion ) { return EnemyCeilingClingerTypes; }
    public List<GameEntityType> CalculateEffectiveEnemyStationaryFloorTypes( bool IsTestRegion ) { return EnemyStationaryFloorTypes; }
    public List<GameEntityType> CalculateEffectiveEnemyStationaryFlyingTypes( bool IsTestRegion ) { return EnemyStationaryFlyingTypes; }
    public List<GameEntityType> CalculateEffectiveEnemyLeapingCrazyTypes( bool IsTestRegion ) { return EnemyLeapingCrazyTypes; }
    public List<GameEntityType> CalculateEffectiveEnemyWallFloorCeilCrawlerTypes( bool IsTestRegion ) { return EnemyWallFloorCeilCrawlerTypes; }
    #endregion

    #region Shared world-map images
    /// <summary>
    /// Loaded by Game once the normal images are done.
    /// </summary>
    public static GameImage imgCharacterStandingOverlay = null;
    /// <summary>
    /// Like the overlay above, these start null, and nothing in this class assigns them.
    /// </summary>
    public static GameImage imgOverlordHitThisTurnOverlay = null;
    public static GameImage imgWouldBePurifiedOverlay = null;
    public static GameImage WaterImage = null;
    public static GameImage WaterImageOverlay = null;

    /// <summary>
    /// The region types keep no animators of their own, so there is nothing to advance.
    /// </summary>
    public static void UpdateAnimators()
    {
    }

    /// <summary>
    /// The shared water images are drawn still, so there is nothing to advance.
    /// </summary>
    public static void UpdateWaterAndWindNonSim()
    {
    }
    #endregion

    #region static cache
    /// <summary>
    /// Also builds the sky and weather tables the regions choose from.
    /// </summary>
    public static void Initialize()
    {
        // The flag is set before any table is built, so a nested call during building returns at
        // once instead of building twice. Nothing resets it, so later calls never rebuild.
        if ( HasInitialized )
            return;
        HasInitialized = true;
        // The sky and weather tables are built before any region entry is made.
        SkyTypeData.Initialize();
        WeatherTypeData.Initialize();
        // Runs from None to the value just below Length, which matches the array size, so the None
        // bound also gets an object and every slot is filled.
        for ( RegionType i = RegionType.None; i < RegionType.Length; ++i )
            Lookup[(int)i] = new RegionTypeData( i );
    }

    /// <summary>
    /// Called once every table exists. Nothing in the region entries depends on tables built after
    /// them, so there is nothing left to link.
    /// </summary>
    public static void PostInitializeAll()
    {
    }
    #endregion
    /// <summary>
    /// Sized by Length, so indexing with Length or any value outside the enum's range throws. Every
    /// slot is null until Initialize runs.
    /// </summary>
    public static RegionTypeData[] Lookup = new RegionTypeData[(int)RegionType.Length];
    /// <summary>
    /// Read and set only by Initialize; it is never cleared.
    /// </summary>
    private static bool HasInitialized = false;
}
