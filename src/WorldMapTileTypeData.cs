using System;
using System.Collections.Generic;

/// <summary>
/// Static table with one entry per world-map tile type: the region type its chunks use, the kind
/// of building on it, and the macrogame rules (purification, attacks, scavenging, work) for it.
/// The tile names carry most of it: "DesertCavern" is a cavern in the desert region, "..._Destroyed"
/// is what the building becomes once destroyed, "Warp..." tiles are warp points.
/// </summary>
public class WorldMapTileTypeData
{
    public WorldMapTileType TileType;

    public string Name = string.Empty;
    private string description = string.Empty;

    public RegionTypeData RegionTypeData;
    public GeneralBuildingType BuildingType = GeneralBuildingType.None;
    public MusicType MusicType = MusicType.None;
    public InteriorGenerationStyle OutdoorMapStyle = InteriorGenerationStyle.None;
    public GameImage WorldMapImageBasic = null;

    #region Macrogame rules
    public WorldMapTileType CanBeReducedByOverlordTo = WorldMapTileType.None;
    public WorldMapTileType CanBeReducedByAttackDispatchMissionTo = WorldMapTileType.None;
    public bool CanBeTargetOfAdjacentTileAttackDispatchMission = false;
    public bool CannotBeAttackedIfNotPurified = false;
    public readonly List<WorldMapTileType> CanBeTransformedInto = new List<WorldMapTileType>();
    public int ScrapCostToConvertIntoThis = 0;
    public bool CanBeIndirectlyPurified = true;
    public bool IsAutoPurifiedFromAdjacentTilesIfTheyArePurified = false;
    public bool IsSensibleToEnterWhenNotCorrupted = true;
    public bool CanHaveMultipleHenchmanFights = false;
    public int MoraleLossWhenDestroyedByOverlord = 0;
    public int MoraleGainWhenBuiltByResistance = 0;
    public int MoraleGainWhenDestroyedByResistance = 0;
    public int ShelterModifier = 0;
    public int ChanceOutOf100OfSurvivorSeededHereOnGameStart = 0;
    public int ExpectedNumberOfPerkTokens = 0;
    public int BaseFoodScavengeAmount = 0;
    public int BaseScrapScavengeAmount = 0;
    #endregion

    #region Chunk seeding
    /// <summary>
    /// Building entities seeded on the matching building tiles of the tile's chunks.
    /// </summary>
    public readonly List<GameEntityType> Buildings512 = new List<GameEntityType>();
    public readonly List<GameEntityType> Buildings1024 = new List<GameEntityType>();
    public readonly List<GameEntityType> Buildings2048 = new List<GameEntityType>();
    /// <summary>
    /// Side in tiles of the squares monster spawning is budgeted over (30 by 30 is 900 tiles,
    /// the area RegionTypeData.MonsterBudgetPerSquareOf900 is given for). Never 0: chunk seeding
    /// steps through the chunk by it.
    /// </summary>
    public int WidthAndHeightForMonsterBudgeting = 30;
    #endregion

    public WorldMapTileTypeData( WorldMapTileType TileType )
    {
        this.TileType = TileType;

        if ( this.TileType == WorldMapTileType.None || this.TileType == WorldMapTileType.Length )
        {
            // Enum bounds: no region, no name.
            this.RegionTypeData = RegionTypeData.Lookup[(int)RegionType.None];
            return;
        }

        string name = this.TileType.ToString();
        bool isDestroyed = name.EndsWith( "_Destroyed" );
        string baseName = isDestroyed ? name.Substring( 0, name.Length - "_Destroyed".Length ) : name;

        this.RegionTypeData = RegionTypeData.Lookup[(int)GetRegionTypeFor( baseName )];
        this.BuildingType = isDestroyed ? GeneralBuildingType.Rubble : GetBuildingTypeFor( this.TileType, baseName );

        // Outdoor styles are named after the tiles ("ExteriorDesertCavern", and with the region's
        // longer name "ExteriorFutureJunkyardShacks", "ExteriorIceAgeCavern"); tiles without a
        // style of their own use their region's.
        InteriorGenerationStyle style;
        string shortStyleName = baseName.Replace( "Junkyard", "FutureJunkyard" ).Replace( "ForestCavern", "Cavern" ).Replace( "PlainsCavern", "Cavern" );
        if ( Enum.TryParse( "Exterior" + baseName, out style ) || Enum.TryParse( "Exterior" + shortStyleName, out style ) )
            this.OutdoorMapStyle = style;
        else
            this.OutdoorMapStyle = this.RegionTypeData.ExteriorMapStyle;

        // A building the overlord can destroy turns into its "_Destroyed" tile; the resistance can
        // destroy the overlord's outposts and impasses the same way.
        WorldMapTileType destroyedType;
        if ( !isDestroyed && Enum.TryParse( name + "_Destroyed", out destroyedType ) )
        {
            this.CanBeReducedByOverlordTo = destroyedType;
            if ( this.BuildingType == GeneralBuildingType.EvilOutpost || this.BuildingType == GeneralBuildingType.Impasse )
            {
                this.CanBeReducedByAttackDispatchMissionTo = destroyedType;
                this.CanBeTargetOfAdjacentTileAttackDispatchMission = true;
            }
        }

        switch ( this.BuildingType )
        {
            case GeneralBuildingType.Cavern:
                this.MusicType = MusicType.Cavern;
                break;
            case GeneralBuildingType.EvilOutpost:
                this.MusicType = MusicType.EvilOutpost;
                break;
            case GeneralBuildingType.LevelUpTower:
                this.MusicType = MusicType.LevelUpTower;
                break;
            case GeneralBuildingType.StratosphericCitadel:
                this.MusicType = MusicType.StratosphericCitadel;
                break;
            case GeneralBuildingType.DesertPyramid:
                this.MusicType = MusicType.DesertPyramid;
                break;
            case GeneralBuildingType.GrasslandChateau:
            case GeneralBuildingType.GrasslandCityHall:
                this.MusicType = MusicType.GrasslandsChateauOrCityHall;
                break;
        }

        this.Name = Language.Current.GetValue( "WorldMapTileType_Name_" + name );
        this.description = Language.Current.GetValue( "WorldMapTileType_Description_" + name );
        this.WorldMapImageBasic = Game.Instance.LoadImage( "WorldMap/" + name, 128, CompressionType.None, UnityEngine.TextureWrapMode.Clamp );
    }

    /// <summary>
    /// The region whose name starts the tile's name ("LavaFlatsTowers" is in LavaFlats); the
    /// special buildings name their region outright.
    /// </summary>
    private static RegionType GetRegionTypeFor( string TileName )
    {
        if ( TileName.StartsWith( "Warp" ) )
            return RegionType.WarpPoint;
        switch ( TileName )
        {
            case "EvilOverlordsKeep":
                return RegionType.OverlordKeep;
            case "StratosphericCitadel":
            case "RoboticResearchFacility":
                return RegionType.FutureJunkyardRoboticResearchFacility;
            case "AncientDesertAmplifierTower":
                return RegionType.AncientRare;
            case "HeatDispersalTransmissionTower":
                return RegionType.Desert;
            case "ColdDispersalTransmissionTower":
                return RegionType.IceAgeSnowyPlains;
            case "IvoryTower":
            case "LevelUpTower":
                return RegionType.Grasslands;
            case "GrasslandGroves":
                return RegionType.GrasslandGroves;
        }
        if ( TileName.StartsWith( "IceAgeForest" ) ) return RegionType.IceAgeSnowyWoods;
        if ( TileName.StartsWith( "IceAge" ) ) return RegionType.IceAgeSnowyPlains;
        if ( TileName.StartsWith( "ThawingForest" ) ) return RegionType.IceAgeThawingWoods;
        if ( TileName.StartsWith( "Thawing" ) ) return RegionType.IceAgeThawingPlains;
        if ( TileName.StartsWith( "Desert" ) ) return RegionType.Desert;
        if ( TileName.StartsWith( "CraggyHighlands" ) ) return RegionType.CraggyHighlands;
        if ( TileName.StartsWith( "Grassland" ) ) return RegionType.Grasslands;
        if ( TileName.StartsWith( "Junkyard" ) ) return RegionType.FutureJunkyard;
        if ( TileName.StartsWith( "LavaFlats" ) ) return RegionType.LavaFlats;
        if ( TileName.StartsWith( "OceanShallows" ) ) return RegionType.OceanShallows;
        if ( TileName.StartsWith( "AbandonedTown" ) ) return RegionType.AbandonedTown;
        if ( TileName.StartsWith( "Swamp" ) ) return RegionType.Swamp;
        if ( TileName.StartsWith( "DeciduousForest" ) ) return RegionType.DeciduousForest;
        if ( TileName.StartsWith( "EvergreenForest" ) ) return RegionType.EvergreenForest;
        if ( TileName.StartsWith( "TheDeep" ) ) return RegionType.TheDeep;
        ZenmevelDebugging.TellTheDeveloper( "WorldMapTileTypeData: no region type for tile '" + TileName + "'!" );
        return RegionType.Grasslands;
    }

    /// <summary>
    /// Special buildings share their names with GeneralBuildingType; the rest go by the last word
    /// of the tile name.
    /// </summary>
    private static GeneralBuildingType GetBuildingTypeFor( WorldMapTileType Type, string TileName )
    {
        if ( TileName.StartsWith( "Warp" ) )
            return GeneralBuildingType.WarpPoint;

        switch ( Type )
        {
            // These three share one counter with the comment "enemy impasses" in WorldMapGenerator.
            case WorldMapTileType.LavaFlatsTowers:
            case WorldMapTileType.ThawingTowers:
            case WorldMapTileType.TheDeepTown:
                return GeneralBuildingType.Impasse;
            case WorldMapTileType.JunkyardAbandonedRoboticFactory:
            case WorldMapTileType.JunkyardRoboticTowers:
                return GeneralBuildingType.EvilOutpost;
            case WorldMapTileType.DeciduousForestMagicFocalTower:
                return GeneralBuildingType.MagicFocalTower;
        }

        GeneralBuildingType special;
        if ( Enum.TryParse( TileName, out special ) && special != GeneralBuildingType.None && special != GeneralBuildingType.Length )
            return special;

        if ( TileName.EndsWith( "Cavern" ) ) return GeneralBuildingType.Cavern;
        if ( TileName.EndsWith( "Clinic" ) ) return GeneralBuildingType.Clinic;
        if ( TileName.EndsWith( "Factory" ) ) return GeneralBuildingType.Factory;
        if ( TileName.EndsWith( "Farm" ) || TileName.EndsWith( "Farmland" ) ) return GeneralBuildingType.Farm;
        if ( TileName.EndsWith( "Housing" ) ) return GeneralBuildingType.LargeHousing;
        if ( TileName.EndsWith( "Homes" ) || TileName.EndsWith( "Hovels" ) ) return GeneralBuildingType.SmallHousing;
        if ( TileName.EndsWith( "SalvageYard" ) ) return GeneralBuildingType.SalvageYard;
        if ( TileName.EndsWith( "EvilOutpost" ) ) return GeneralBuildingType.EvilOutpost;
        if ( TileName.EndsWith( "Rubble" ) ) return GeneralBuildingType.Rubble;
        if ( TileName.EndsWith( "Fortifications" ) ) return GeneralBuildingType.Fortifications;
        if ( TileName.EndsWith( "Buildings" ) ) return GeneralBuildingType.BuildingsThatCanBeTurnedIntoOtherBuildings;
        if ( TileName.EndsWith( "Gate" ) ) return GeneralBuildingType.TheDeepGate;
        if ( TileName.EndsWith( "Shacks" ) ) return GeneralBuildingType.SmallHousing;
        return GeneralBuildingType.Wilderness;
    }

    public string GetDescription()
    {
        return this.description;
    }

    public int GetFoodToScavenge()
    {
        return this.BaseFoodScavengeAmount;
    }

    public int GetScrapToScavenge()
    {
        return this.BaseScrapScavengeAmount;
    }

    /// <summary>
    /// No tile type has a work yield defined, so working one yields nothing.
    /// </summary>
    public int GetFoodToProduceWhenWorked()
    {
        return 0;
    }

    public int GetScrapToProduceWhenWorked()
    {
        return 0;
    }

    #region static cache
    /// <summary>
    /// Must run after RegionTypeData.Initialize, whose entries the tiles point at.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( WorldMapTileType i = WorldMapTileType.None; i < WorldMapTileType.Length; ++i )
            Lookup[(int)i] = new WorldMapTileTypeData( i );

        // What survivors can build ("ConvertRegionToAbandonedTownClinic" builds an
        // AbandonedTownClinic) goes up on the open ground, rubble or plain buildings of its own
        // region.
        foreach ( DispatchMissionType mission in Enum.GetValues( typeof( DispatchMissionType ) ) )
        {
            WorldMapTileType built;
            string missionName = mission.ToString();
            if ( !missionName.StartsWith( "ConvertRegionTo" ) || !Enum.TryParse( missionName.Substring( "ConvertRegionTo".Length ), out built ) )
                continue;
            // Building takes scrap, of which a world starts with 100 more than food.
            Lookup[(int)built].ScrapCostToConvertIntoThis = 10;
            for ( int i = 1; i < (int)WorldMapTileType.Length; i++ )
            {
                WorldMapTileTypeData site = Lookup[i];
                if ( site.TileType == built || site.RegionTypeData != Lookup[(int)built].RegionTypeData )
                    continue;
                if ( site.BuildingType == GeneralBuildingType.Wilderness || site.BuildingType == GeneralBuildingType.Rubble ||
                     site.BuildingType == GeneralBuildingType.BuildingsThatCanBeTurnedIntoOtherBuildings )
                    site.CanBeTransformedInto.Add( built );
            }
        }
    }
    #endregion
    public static WorldMapTileTypeData[] Lookup = new WorldMapTileTypeData[(int)WorldMapTileType.Length];
    private static bool HasInitialized = false;
}
