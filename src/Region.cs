/*
 * Models one overland world-map tile: its saved state, a lazily loaded interior of dungeons and
 * chunk metadata kept in its own folder on disk, its drawing on the map, and searches over the
 * grid of regions. Neighbors are found through World.Instance and cached in the RegionTo* fields,
 * and most grid searches (pathfinding, the purification flood fill, shelter rings, nearest match)
 * walk those four cardinal links, leaving results in the Working* scratch fields or returning
 * them. Drawing runs CalculateShouldDraw first, which sets ShouldDraw, then RenderBackground and
 * RenderOverlay, which do nothing without it. DeserializeFrom must read fields in the exact order
 * SerializeTo writes them, gated by version, and HandleResyncData writes and reads one shared
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.IO;

public partial class Region
{

    #region Constants
    /// <summary>
    /// Version of the saved layout; DeserializeFrom reads the last field, PerkTokensPickedUpHere,
    /// only when the stored version is at least this value, while versions 54 through 59 each gate
    /// one earlier-added field. Raising it means adding a matching gated read at the end of
    /// DeserializeFrom and a write at the end of SerializeTo.
    /// </summary>
    public const int REGION_SERIALIZATION_VERSION = 60;

    /// <summary>
    /// Bounds for GetAdjacentRegionByPsuedoIndex: indexes 0 to 3 are the four cardinal directions
    /// and 0 to 7 add the diagonals, so loops bounded by the four-count constant only ever see
    /// north, east, south and west.
    /// </summary>
    public const int
        ADJACENT_REGION_COUNT_FOUR_CARDINAL = 4,
        ADJACENT_REGION_COUNT_EIGHT_CARDINAL = 8;

    #endregion

    #region Non-Serialized Class Members

    /// <summary>
    /// Scratch list for the purification flood fill; being static, one list is shared by every
    /// region, and it is cleared at the start and end of each call.
    /// </summary>
    private static readonly List<Region> tempList_GetWouldBePurifiedIfLocalRegionWerePurified = new List<Region>();
    /// <summary>
    /// Running extremes of region rectangle corners seen by CalculateShouldDraw. They start at 0
    /// and are only ever widened, so the recorded range always includes 0 on both axes.
    /// </summary>
    public static int MinAllRegionsInWorldX = 0;
    public static int MinAllRegionsInWorldY = 0;
    public static int MaxAllRegionsInWorldX = 0;
    public static int MaxAllRegionsInWorldY = 0;
    /// <summary>
    /// Callbacks for FlexibleSetDistanceByPathfinding: eligibility decides whether a neighbor may
    /// be entered, cost gives the price of stepping into it, and the get/set pair read and write
    /// whatever per-region distance store the caller chooses, with -1 meaning not yet reached.
    /// </summary>
    public delegate bool FlexibleSetDistanceByPathfinding_GetIsRegionEligibile( Region RegionToProcess );
    public delegate int FlexibleSetDistanceByPathfinding_GetRegionCost( Region RegionToProcess );
    public delegate int FlexibleSetDistanceByPathfinding_GetWorkingRegionDistance( Region RegionToProcess );
    public delegate void FlexibleSetDistanceByPathfinding_SetWorkingRegionDistance( Region RegionToProcess, int NewWorkingDistance );
    /// <summary>
    /// Predicate taken by the nearest-match and counting searches below.
    /// </summary>
    public delegate bool RegionEvaluatorDelegate( Region RegionToTest );
    /// <summary>
    /// The first list is the open list shared by both pathfinding routines, the second by the
    /// nearest-match and counting searches; since each is cleared on entry and exit, calling one of
    /// these searches from inside a delegate of a search using the same list would reset it
    /// mid-walk.
    /// </summary>
    private static readonly List<Region> tempList_SetWorkingDistance2ForAllInListToTarget_DoesActualPathfinding = new List<Region>();
    private static readonly List<Region> tempList_GetDistanceToRegionThatMeets = new List<Region>();

    #endregion

    #region Serialized Class Members

    /// <summary>
    /// Unique key that names the region's folder on disk and is matched by ApplyResyncData and by
    /// the warp step of pathfinding; a negative key makes CreateSurfaceDungeon skip marking the
    /// interior as dirty.
    /// </summary>
    public int RegionPrimaryKeyID = 0;

    /// <summary>
    /// Tile definition looked up by tile type; it supplies the shelter modifier, building type,
    /// images and region type, and is replaced through SwitchWorldTileTypeTo so that values derived
    /// from it get refreshed.
    /// </summary>
    public WorldMapTileTypeData TypeData = null;
    public int WorldMapCoordinateX = 0;
    public int WorldMapCoordinateY = 0;
    public bool HasBeenEnteredByHumanPlayer = false;
    /// <summary>
    /// Sky and weather are chosen together in CreateBrandNew, weather from the chosen sky's allowed
    /// list, and both stay null when the region type allows no skies.
    /// </summary>
    public WeatherTypeData WeatherTypeData = null;
    public SkyTypeData SkyTypeData = null;
    /// <summary>
    /// Corruption raises the path cost of entering to 100, blocks positive shelter, limits entry to
    /// tiles with a clean cardinal neighbor, and is what the purification preview floods through.
    /// </summary>
    public bool IsCorrupted = false;

    /// <summary>
    /// Only set to true by FlagAsScouted or written directly by resync; unscouted tiles draw black
    /// and hide their survivor and token icons.
    /// </summary>
    private bool isScouted = false;

    /// <summary>
    /// None means no survivor; otherwise the class icon is drawn once scouted. Saves before version
    /// 57 stored only a yes/no here, converted on load.
    /// </summary>
    public NPCClassType HasUnrecruitedSurvivor = NPCClassType.None; //boy, that's a bad name, too

    public bool HasOverlordToken = false;

    /// <summary>
    /// Any entry causes a grave icon to be drawn on the tile; saves store the count followed by
    /// each name.
    /// </summary>
    public List<string> NPCsKilledHere = new List<string>();

    public RegionSpecialStatus SpecialStatus = RegionSpecialStatus.None;

    /// <summary>
    /// Selects the hit-this-turn overlay in RenderOverlay unless the purification preview is shown
    /// instead.
    /// </summary>
    public bool WasHitByOverlordThisTurn = false;

    public bool HasHadHenchmanFight = false;

    public bool HasEverHelpedThePlayer = false;

    /// <summary>
    /// When not None, the spell's data sets the movement cost to enter, multiplies the base wound
    /// chance and adds an animated image; RemainingDebuffTurns is only stored and synced in this
    /// file.
    /// </summary>
    public OverlordSpellType DebuffedByOverlordSpellType = OverlordSpellType.None;
    public int RemainingDebuffTurns = 0;

    /// <summary>
    /// Saved from version 59 on and carried by resync; nothing else in this file reads it.
    /// </summary>
    public int CityHallChargeLevel = 0;

    public int PerkTokensPickedUpHere = 0;

    #endregion

    #region Non-Serialized Instance Members

    /// <summary>
    /// Loaded lazily by GetInteriorData; null means this process does not hold the interior yet,
    /// which GetDoesThisProcessHaveInteriorDataForThisRegion reports.
    /// </summary>
    private RegionInteriorData interiorData = null;

    private List<Pair<GameEntity, int>> workingGameEntityTypeCounts = new List<Pair<GameEntity, int>>();

    public bool IsScouted
    {
        get
        {
            return this.isScouted;
        }
    }

    /// <summary>
    /// Raw access that bypasses the lazy load in GetInteriorData, so deserialization code can read
    /// or install the object without triggering a disk read or creating a fresh empty interior.
    /// </summary>
    public RegionInteriorData ForDeserializationOnly_GetActualInteriorDataReference()
    {
        return interiorData;
    }

    public void ForDeserializationOnly_SetActualInteriorDataReference( RegionInteriorData InteriorDataObject )
    {
        interiorData = InteriorDataObject;
    }

    /// <summary>
    /// Set by any of the Mark methods and cleared only after SaveInteriorDataToDisk finishes
    /// writing the file.
    /// </summary>
    public bool NeedsInteriorToBeSavedToDisk = false;

    /// <summary>
    /// False until a write succeeds; GetInteriorData and CreateBrandNew reset it to false when they
    /// start a fresh interior.
    /// </summary>
    public bool HasInteriorEverBeenSavedToDisk = false;

    /// <summary>
    /// Returns the cached interior, or, on the process that primary-sims the macrogame, loads it
    /// from regioninterior.dat in GetRegionDirectory. A missing folder or file yields a fresh empty
    /// interior marked as needing a save, so the first call on a new region does not depend on any
    /// file. A process that does not primary-sim never touches the disk here and gets null until
    /// the interior arrives through UpdateInteriorDataFrom.
    /// </summary>
    public RegionInteriorData GetInteriorData()
    {
        if ( interiorData != null )
            return interiorData;
        else if ( !World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
        {
            ZenmevelDebugging.TellTheDeveloper( "Info: MultiplayerClient called Region.GetInteriorData() on a region it had not received interior data for; null returned." );
            return null;
        }
        else
        {
            string regionDirectory = GetRegionDirectory();
            if ( !Directory.Exists( regionDirectory ) )
            {
                interiorData = RegionInteriorData.Create();
                HasInteriorEverBeenSavedToDisk = false;
                MarkInteriorAsNeedingToBeSavedToDisk();
                return interiorData;
            }
            string fileName = regionDirectory + "regioninterior.dat";
            if ( !File.Exists( fileName ) )
            {
                interiorData = RegionInteriorData.Create();
                HasInteriorEverBeenSavedToDisk = false;
                MarkInteriorAsNeedingToBeSavedToDisk();
                return interiorData;
            }
            // The whole file is read as text; an empty interior is created first and then filled
            // by DeserializeFrom, which also receives this region as owner. The save flags are
            // left unchanged, since memory now matches the file.
            ZenmevelDeserializationBuffer buffer = ZenmevelDeserializationBuffer.Create( System.IO.File.ReadAllText( fileName ) );
            interiorData = RegionInteriorData.Create();
            RegionInteriorData.DeserializeFrom( this, interiorData, buffer, false );
            return interiorData;
        }
    }

    /// <summary>
    /// Writes the cached interior, doing nothing when none was ever loaded. The old file is deleted
    /// first and the new text appended to the now absent file, so it holds only this serialization.
    /// The two flags change only after the write returns; an UnauthorizedAccessException becomes an
    /// assertion report and leaves NeedsInteriorToBeSavedToDisk set, and any other exception from
    /// the file calls propagates out.
    /// </summary>
    public void SaveInteriorDataToDisk()
    {
        if ( interiorData == null )
            return;
        // 550 << 20 is 550 MiB (576,716,800 bytes); above that reported heap size a full
        // collection is forced before another large text buffer is built.
        if ( GC.GetTotalMemory( false ) > 550 << 20 )
            GC.Collect();
        ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
        string regionDirectory = GetRegionDirectory();
        if ( !Directory.Exists( regionDirectory ) )
            Directory.CreateDirectory( regionDirectory );
        string fileName = regionDirectory + "regioninterior.dat";
        buffer.Clear();
        interiorData.SerializeTo( buffer, false, this );
        if ( File.Exists( fileName ) )
            File.Delete( fileName );
        try
        {
            Configuration.AppendTextToFile(fileName, buffer.ToString(), 0);
            NeedsInteriorToBeSavedToDisk = false;
            HasInteriorEverBeenSavedToDisk = true;
        }
        catch ( UnauthorizedAccessException ex )
        {
            ZenmevelDebugging.ProcessAssertionFailure( "The operating system is preventing the game from writing to " + fileName + "!" + Environment.NewLine + "Reason given: " + ex.Message );
        }
    }

    /// <summary>
    /// Empty string marks the name as not built yet; ChangeWorldMapCoordinate and
    /// SwitchWorldTileTypeTo clear it so the next read rebuilds it from the new type or
    /// coordinates.
    /// </summary>
    private string regionName = "";

    public string RegionName
    {
        get
        {
            if ( regionName != "" )
                return regionName;
            //this will generate a name of the form TypeName (X,Y), named after the normal type name
            regionName = TypeData.Name + " (" + WorldMapCoordinateX + "," + WorldMapCoordinateY + ")";
            return regionName;
        }
    }

    #region Caching and Transition Data
    //This data is calculated, and *very likely* to be the same over and over, so store it.
    //It should also be left as a non-serialized value, because it is *partial* data at best, 
    //and if it gets out of date you'd get assertions
    public bool ShouldDraw = false;

    /// <summary>
    /// Cleared together with ShouldDraw by CalculateShouldDraw and set partway through
    /// RenderBackground, which returns at once while it is true.
    /// </summary>
    public bool HasDrawnBackground = false;

    public int MinX = 0;

    public int MaxX = 0;

    public int MinY = 0;

    public int MaxY = 0;

    /// <summary>
    /// Rebuilds the cached screen rectangle from the map coordinates; every path that creates or
    /// moves a region ends by calling this, so the rectangle must be refreshed after any coordinate
    /// change.
    /// </summary>
    public void FinalizeRegionInitialization()
    {
        RegionRectangleInWorldCoordinates = GetRegionRectangleFromWorldMapTileCoordinates( WorldMapCoordinateX, WorldMapCoordinateY );
    }

    public ZenmevelRectangle RegionRectangleInWorldCoordinates = new ZenmevelRectangle();

    /// <summary>
    /// This uses dumb math, but since it's designed for the overland map only, that's fine.
    /// </summary>

    public static ZenmevelRectangle GetRegionRectangleFromWorldMapTileCoordinates( int TileX, int TileY )
    {
        // Projects grid coordinates onto an isometric diamond layout: X = 64·(TileX − TileY) and Y
        // = 44·(TileX + TileY), each tile 128 wide and 88 tall. For tile (2,1), X starts at 2 << 6
        // = 128 and drops by 64 to 64, while Y starts at 88, gains 88 and loses 44 to end at 132.
        ZenmevelRectangle Rect = ZenmevelRectangle.Create( TileX << 6, TileY * 88, 128, 88 );
        Rect.Y += TileX * 44;
        Rect.X -= TileY * 64;
        Rect.Y -= TileY * 44;
        return Rect;
    }

    /// <summary>
    /// Neighbor cache filled by CalculateAdjacentRegions; a null entry means no region lay there
    /// when the cache was last refreshed, and only null entries are ever looked up again.
    /// </summary>
    public Region RegionToNorth = null;
    public Region RegionToSouth = null;
    public Region RegionToEast = null;
    public Region RegionToWest = null;
    public Region RegionToNortheast = null;
    public Region RegionToNorthwest = null;
    public Region RegionToSoutheast = null;
    public Region RegionToSouthwest = null;

    /// <summary>
    /// Region count seen at the last neighbor refresh; the refresh reruns only when
    /// World.Instance.AllRegions.Count differs, and the 0 written by ResetAdjacentRegionCache
    /// forces one.
    /// </summary>
    private int lastRegionCountAtCalculateAdjacentRegions = 0;

    /// <summary>
    /// RenderOverlay only tests whether this is non-negative: any such value lets visited and
    /// impasse labels show and counts toward the shelter warning.
    /// </summary>
    public int DistanceFromLocalCharacterNonSim = 0;

    /// <summary>
    /// Scratch distances: WorkingInt is written by
    /// SetWorkingDistanceForAllInFirstListToAnyInSecondList and WorkingInt2 by
    /// SetWorkingDistance2ForAllToTarget_DoesActualPathfinding, each starting regions at -1 for
    /// unreached, so a value only holds until the next call of the same routine.
    /// </summary>
    public int WorkingInt = 0;
    public int WorkingInt2 = 0;

    /// <summary>
    /// Cheap to call repeatedly: when the world's region count is unchanged it returns at once.
    /// Otherwise it fills each empty neighbor slot by coordinate lookup, with north at Y − 1 and
    /// east at X + 1. Filled slots are kept even if that neighbor later moves, which is why
    /// ChangeWorldMapCoordinate clears every region's cache.
    /// </summary>
    public void CalculateAdjacentRegions()
    {
        if ( World.Instance.AllRegions.Count == lastRegionCountAtCalculateAdjacentRegions )
            return;
        lastRegionCountAtCalculateAdjacentRegions = World.Instance.AllRegions.Count;

        if ( RegionToNorth == null )
            RegionToNorth = World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates(WorldMapCoordinateX, WorldMapCoordinateY - 1);
        if ( RegionToSouth == null )
            RegionToSouth = World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates(WorldMapCoordinateX, WorldMapCoordinateY + 1);
        if ( RegionToEast == null )
            RegionToEast = World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates ( WorldMapCoordinateX+1, WorldMapCoordinateY );
        if ( RegionToWest == null )
            RegionToWest = World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates ( WorldMapCoordinateX-1, WorldMapCoordinateY );

        if ( RegionToNortheast == null )
            RegionToNortheast = World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates(WorldMapCoordinateX + 1, WorldMapCoordinateY - 1);
        if ( RegionToNorthwest == null )
            RegionToNorthwest = World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates(WorldMapCoordinateX - 1, WorldMapCoordinateY - 1);
        if ( RegionToSoutheast == null )
            RegionToSoutheast = World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates(WorldMapCoordinateX + 1, WorldMapCoordinateY + 1);
        if ( RegionToSouthwest == null )
            RegionToSouthwest = World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates(WorldMapCoordinateX - 1, WorldMapCoordinateY + 1);

    }
    /// <summary>
    /// When non-empty, RenderOverlay prints it at the tile's upper-left corner.
    /// </summary>
    public string DebugText = "";
    public int WorkingInt3 = 0;

    #endregion
    #endregion

    #region Local Methods

    #region Create
    /// <summary>
    /// Private so regions are only made by CreateBrandNew or DeserializeFrom, both of which finish
    /// with FinalizeRegionInitialization.
    /// </summary>
    private Region()
    {
    }

    /// <summary>
    /// Builds a new region with the next primary key, registers it with the world and marks world
    /// and interior dirty. The region at grid origin (0,0) also gets its surface dungeon and the
    /// chunk metadata for that dungeon's first node before registration. Sky is drawn at random
    /// from the region type's allowed skies and weather from that sky's allowed weathers, using
    /// Configuration.PermanentRandom; a type with no allowed skies gets neither.
    /// </summary>
    public static Region CreateBrandNew( WorldMapTileType TileType, int WorldCoordinateX, int WorldCoordinateY )
    {
        Region region = new Region();
        region.RegionPrimaryKeyID = World.Instance.GetNextRegionPrimaryKeyID();
        region.TypeData = WorldMapTileTypeData.Lookup[(int)TileType];
        region.WorldMapCoordinateX = WorldCoordinateX;
        region.WorldMapCoordinateY = WorldCoordinateY;

        if ( WorldCoordinateX == 0 && WorldCoordinateY == 0 )
        {
            // CreateSurfaceDungeon reaches the interior through GetInteriorData, which on the
            // primary-sim process finds no folder for a brand-new key and so starts from an empty
            // interior.
            DungeonMetadata DungeonMetadata = region.CreateSurfaceDungeon();
            ChunkMetadata.CreateFromDungeonNodeIfNotExists( DungeonMetadata.DungeonNodeList[0], region );
        }

        World.Instance.AddRegion( region );

        region.HasInteriorEverBeenSavedToDisk = false;
        region.MarkAsNeedingToBeSavedToDisk();

        if ( region.TypeData.RegionTypeData.AllowedSkyTypes.Count <= 0 )
        {
            region.SkyTypeData = null;
            region.WeatherTypeData = null;
        }
        else
        {
            // The weather list is taken from the sky just picked, so the stored weather is one
            // that sky allows.
            region.SkyTypeData = SkyTypeData.Lookup[(int)
                region.TypeData.RegionTypeData.AllowedSkyTypes[Configuration.PermanentRandom.Next( 0, region.TypeData.RegionTypeData.AllowedSkyTypes.Count )]];
            region.WeatherTypeData = WeatherTypeData.Lookup[(int) 
                region.SkyTypeData.AllowedWeatherTypes[Configuration.PermanentRandom.Next( 0, region.SkyTypeData.AllowedWeatherTypes.Count )]];
        }
        region.FinalizeRegionInitialization();
        return region;
    }
    #endregion

    #region Serialization
    /// <summary>
    /// Writes the fixed field order that DeserializeFrom reads back; the first field has no leading
    /// delimiter and every later one does. A missing sky is written as SkyType.None and a missing
    /// weather as 0, and NPCsKilledHere is written as its count followed by each name.
    /// IsForSendingOverNetwork is not read here, so network and disk output are identical.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        Buffer.Add( RegionPrimaryKeyID ).AddDelimiterAnd( (int)TypeData.TileType ).AddDelimiterAnd( WorldMapCoordinateX ).AddDelimiterAnd( WorldMapCoordinateY )
            .AddDelimiterAnd( (int)( this.SkyTypeData == null ? SkyType.None : this.SkyTypeData.Type ) );
        Buffer.AddDelimiterAnd( HasBeenEnteredByHumanPlayer );
        Buffer.AddDelimiterAnd( IsCorrupted );
        Buffer.AddDelimiterAnd( IsScouted );
        Buffer.AddDelimiterAnd( (int)HasUnrecruitedSurvivor );
        Buffer.AddDelimiterAnd( HasOverlordToken );
        if ( this.WeatherTypeData == null )
            Buffer.AddDelimiterAnd( 0 );
        else
            Buffer.AddDelimiterAnd( (int)this.WeatherTypeData.Type );
        Buffer.AddDelimiterAnd( (int)SpecialStatus );
        Buffer.AddDelimiterAnd( WasHitByOverlordThisTurn );
        Buffer.AddDelimiterAnd( NPCsKilledHere.Count );
        for ( int i = 0; i < NPCsKilledHere.Count; i++ )
            Buffer.AddDelimiterAnd( NPCsKilledHere[i] );
        Buffer.AddDelimiterAnd( HasHadHenchmanFight );
        Buffer.AddDelimiterAnd( HasEverHelpedThePlayer );
        Buffer.AddDelimiterAnd( (int)DebuffedByOverlordSpellType );
        Buffer.AddDelimiterAnd( RemainingDebuffTurns );
        Buffer.AddDelimiterAnd( CityHallChargeLevel );
        Buffer.AddDelimiterAnd( PerkTokensPickedUpHere );
    }

    /// <summary>
    /// Reads fields in SerializeTo's order, using the stored version to skip fields older saves
    /// lack; a skipped field keeps its default. Scouting is applied through FlagAsScouted, and the
    /// world's last-used key is raised to at least this region's key. The region is built and
    /// finalized but not added to World.Instance in this method.
    /// </summary>
    public static Region DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int deserializingRegionVersion, bool IsFromNetwork )
    {
        Region region = new Region();
        region.RegionPrimaryKeyID = InputBuffer.ReadInt32();
        region.TypeData = WorldMapTileTypeData.Lookup[InputBuffer.ReadInt32()];
        region.WorldMapCoordinateX = InputBuffer.ReadInt32();
        region.WorldMapCoordinateY = InputBuffer.ReadInt32();
        region.SkyTypeData = SkyTypeData.Lookup[InputBuffer.ReadInt32()];
        region.HasBeenEnteredByHumanPlayer = InputBuffer.ReadBool();
        region.IsCorrupted = InputBuffer.ReadBool();
        if ( InputBuffer.ReadBool() )
            region.FlagAsScouted();

        // Version 57 and later store the survivor's class as an int. Older saves hold a bool, and
        // a true one becomes the class currently least common among World.Instance.AllRegions,
        // ties going to Scout, then Skirmisher. With Scout 2, Skirmisher 1, Soldier 1, the first
        // test fails (2 > 1) and Skirmisher wins because 1 <= 1.
        if ( deserializingRegionVersion >= 57 )
            region.HasUnrecruitedSurvivor = (NPCClassType)InputBuffer.ReadInt32();
        else if ( InputBuffer.ReadBool() )
        {
            //older saves only stored whether a survivor was here, so hand out the least common class
            int ScoutCount = 0;
            int SkirmisherCount = 0;
            int SoldierCount = 0;
            for ( int i = 0; i < World.Instance.AllRegions.Count; i++ )
            {
                switch ( World.Instance.AllRegions[i].HasUnrecruitedSurvivor )
                {
                    case NPCClassType.Scout:
                        ScoutCount++;
                        break;
                    case NPCClassType.Skirmisher:
                        SkirmisherCount++;
                        break;
                    case NPCClassType.Soldier:
                        SoldierCount++;
                        break;
                }
            }
            if ( ScoutCount <= SkirmisherCount && ScoutCount <= SoldierCount )
                region.HasUnrecruitedSurvivor = NPCClassType.Scout;
            else if ( SkirmisherCount <= SoldierCount )
                region.HasUnrecruitedSurvivor = NPCClassType.Skirmisher;
            else
                region.HasUnrecruitedSurvivor = NPCClassType.Soldier;
        }

        region.HasOverlordToken = InputBuffer.ReadBool();
        // Keeps the world's highest seen key at least as large as the key of every region loaded
        // so far.
        if ( World.Instance.GlobalLastRegionPrimaryKeyID < region.RegionPrimaryKeyID )
            World.Instance.GlobalLastRegionPrimaryKeyID = region.RegionPrimaryKeyID;

        // WeatherType.None is turned back into a null WeatherTypeData instead of being looked up.
        WeatherType NewWeatherType = (WeatherType)InputBuffer.ReadInt32();
        if ( NewWeatherType == WeatherType.None )
            region.WeatherTypeData = null;
        else
            region.WeatherTypeData = WeatherTypeData.Lookup[(int)NewWeatherType];

        region.SpecialStatus = (RegionSpecialStatus)InputBuffer.ReadInt32();
        region.WasHitByOverlordThisTurn = InputBuffer.ReadBool();

        // Each later field is read only from the version that added it: killed NPC names from 54,
        // henchman fight 55, helped flag 56, debuff pair 58, city hall charge 59 and perk tokens
        // from REGION_SERIALIZATION_VERSION. The list is cleared first, so a stored count of zero
        // leaves it empty.
        if ( deserializingRegionVersion >= 54 )
        {
            int KilledCount = InputBuffer.ReadInt32();
            region.NPCsKilledHere.Clear();
            for ( int i = 0; i < KilledCount; i++ )
                region.NPCsKilledHere.Add( InputBuffer.ReadString() );
        }
        if ( deserializingRegionVersion >= 55 )
            region.HasHadHenchmanFight = InputBuffer.ReadBool();
        if ( deserializingRegionVersion >= 56 )
            region.HasEverHelpedThePlayer = InputBuffer.ReadBool();
        if ( deserializingRegionVersion >= 58 )
        {
            region.DebuffedByOverlordSpellType = (OverlordSpellType)InputBuffer.ReadInt32();
            region.RemainingDebuffTurns = InputBuffer.ReadInt32();
        }
        if ( deserializingRegionVersion >= 59 )
            region.CityHallChargeLevel = InputBuffer.ReadInt32();
        if ( deserializingRegionVersion >= REGION_SERIALIZATION_VERSION )
            region.PerkTokensPickedUpHere = InputBuffer.ReadInt32();

        // Builds RegionRectangleInWorldCoordinates from the coordinates just read.
        region.FinalizeRegionInitialization();
        return region;
    }
    #endregion

    #region Images
    /// <summary>
    /// Queues the sky, weather and up to three backdrop images of the region type;
    /// UnloadAllInChunkImages releases the same set, each one null-checked.
    /// </summary>
    public void PreloadAllInChunkImages()
    {
        if ( this.WeatherTypeData != null )
            this.WeatherTypeData.PreloadAllImages();
        if ( this.SkyTypeData != null )
            this.SkyTypeData.PreloadAllImages();
        if ( TypeData.RegionTypeData.Backdrop1 != null )
            TypeData.RegionTypeData.Backdrop1.QueueForLoading();
        if ( TypeData.RegionTypeData.Backdrop2 != null )
            TypeData.RegionTypeData.Backdrop2.QueueForLoading();
        if ( TypeData.RegionTypeData.Backdrop3 != null )
            TypeData.RegionTypeData.Backdrop3.QueueForLoading();
    }

    public void UnloadAllInChunkImages()
    {
        if ( this.WeatherTypeData != null )
            this.WeatherTypeData.UnloadAllImages();
        if ( this.SkyTypeData != null )
            this.SkyTypeData.UnloadAllImages();
        if ( TypeData.RegionTypeData.Backdrop1 != null )
            TypeData.RegionTypeData.Backdrop1.UnloadTexture();
        if ( TypeData.RegionTypeData.Backdrop2 != null )
            TypeData.RegionTypeData.Backdrop2.UnloadTexture();
        if ( TypeData.RegionTypeData.Backdrop3 != null )
            TypeData.RegionTypeData.Backdrop3.UnloadTexture();
    }
    #endregion

    #region Dungeons and Chunks
    /// <summary>
    /// Removes the region's whole folder recursively, taking the interior file with it; a null
    /// region or missing folder does nothing. The in-memory interior and the save flags are left as
    /// they are.
    /// </summary>
    public static void TryToDeleteFromDisk( Region Region )
    {
        if ( Region == null )
            return;
        string regionDirectory = Region.GetRegionDirectory();
        if ( Directory.Exists( regionDirectory ) )
            Directory.Delete( regionDirectory, true );
    }

    /// <summary>
    /// Returns the first dungeon already in the interior if there is one, so repeated calls create
    /// at most one; otherwise runs the generator in ground-level style, or overlord-keep style for
    /// that region type. A generator that yields no dungeon gives null. A new dungeon is cleaned up
    /// against this region, appended, and marks the interior dirty when the primary key is
    /// non-negative.
    /// </summary>
    public DungeonMetadata CreateSurfaceDungeon()
    {
        GetInteriorData();
        if ( interiorData.DungeonMetadatas.Count > 0 )
            return interiorData.DungeonMetadatas[0];

        ChunkScriptStep_DungeonGeneration Generator = new ChunkScriptStep_DungeonGeneration();
        Generator.GenData = new DungeonGenerationData();
        Generator.IsForTesting = World.Instance.IsTestWorld;
        DungeonGenerationStyle Style = DungeonGenerationStyle.GroundLevel;
        if ( TypeData.RegionTypeData.Type == RegionType.OverlordKeep )
            Style = DungeonGenerationStyle.OverlordKeep;
        Generator.Execute( Style );
        if ( Generator.CurrentDungeon == null )
            return null;

        Generator.CurrentDungeon.CleanupAfterCreationOrDeserialization( this );
        interiorData.DungeonMetadatas.Add( Generator.CurrentDungeon );
        if ( RegionPrimaryKeyID >= 0 )
            MarkInteriorAsNeedingToBeSavedToDisk();
        return Generator.CurrentDungeon;
    }

    /// <summary>
    /// Generates a dungeon in the region type's underground style beneath ParentDungeonNode and
    /// records the containing entity. It is appended to the interior, then given the parent's ID
    /// and the parent's depth plus one, so a child of a depth-0 dungeon sits at depth 1.
    /// CleanupAfterCreationOrDeserialization runs both before and after those two fields are set,
    /// and the whole world is marked for saving, not only the interior.
    /// </summary>
    public DungeonMetadata CreateUndergroundDungeon( long ContainingGameEntityID, GameEntityType ContainingEntityType, DungeonNode ParentDungeonNode )
    {
        ChunkScriptStep_DungeonGeneration Generator = new ChunkScriptStep_DungeonGeneration();
        Generator.GenData = new DungeonGenerationData();
        Generator.Execute( TypeData.RegionTypeData.UndergroundDungeonStyle );
        if ( Generator.CurrentDungeon == null )
            return null;

        Generator.CurrentDungeon.ContainingGameEntityID = ContainingGameEntityID;
        Generator.CurrentDungeon.BaseContainingEntityType = ContainingEntityType;
        Generator.CurrentDungeon.CleanupAfterCreationOrDeserialization( this );
        GetInteriorData().DungeonMetadatas.Add( Generator.CurrentDungeon );
        Generator.CurrentDungeon.ParentDungeonID = ParentDungeonNode.Dungeon.DungeonID;
        Generator.CurrentDungeon.DungeonDepth = ParentDungeonNode.Dungeon.DungeonDepth + 1;
        Generator.CurrentDungeon.CleanupAfterCreationOrDeserialization( this );
        MarkAsNeedingToBeSavedToDisk();
        return Generator.CurrentDungeon;
    }
    
    public void UpdateNonSim()
    {
    }

    /// <summary>
    /// Linear scan over the chunk metadata; GetInteriorData is called on each step, so the first
    /// call may load the interior file from disk, as the name warns.
    /// </summary>
    public bool ContainsChunkIDTouchesDisk( int ChunkID )
    {
        for ( int i = 0; i < GetInteriorData().ChunkMetadatas.Count; i++ )
        {
            if ( GetInteriorData().ChunkMetadatas[i].ChunkID == ChunkID )
                return true;
        }
        return false;
    }

    /// <summary>
    /// Each Find method fetches the interior, possibly loading it, returns null when this process
    /// holds none, and otherwise returns the first entry whose ID matches after a linear scan.
    /// </summary>
    public DungeonMetadata FindDungeonByID( int DungeonID )
    {
        RegionInteriorData InteriorData = GetInteriorData();
        if ( InteriorData == null )
            return null;
        for ( int i = 0; i < InteriorData.DungeonMetadatas.Count; i++ )
        {
            if ( InteriorData.DungeonMetadatas[i].DungeonID == DungeonID )
                return InteriorData.DungeonMetadatas[i];
        }
        return null;
    }

    public DungeonMetadata FindDungeonByContainingGameEntityID( long ContainingGameEntityID )
    {
        RegionInteriorData InteriorData = GetInteriorData();
        if ( InteriorData == null )
            return null;
        for ( int i = 0; i < InteriorData.DungeonMetadatas.Count; i++ )
        {
            if ( InteriorData.DungeonMetadatas[i].ContainingGameEntityID == ContainingGameEntityID )
                return InteriorData.DungeonMetadatas[i];
        }
        return null;
    }

    /// <summary>
    /// Negative chunk IDs return null before any interior load. Every node of every dungeon is
    /// searched, dungeon order first, then node order.
    /// </summary>
    public DungeonNode FindDungeonNodeContainingChunkID( int ChunkID )
    {
        if ( ChunkID < 0 )
            return null;
        RegionInteriorData InteriorData = GetInteriorData();
        if ( InteriorData == null )
            return null;
        for ( int i = 0; i < InteriorData.DungeonMetadatas.Count; i++ )
        {
            DungeonMetadata Dungeon = InteriorData.DungeonMetadatas[i];
            for ( int j = 0; j < Dungeon.DungeonNodeList.Count; j++ )
            {
                DungeonNode Node = Dungeon.DungeonNodeList[j];
                if ( Node.ChunkID == ChunkID )
                    return Node;
            }
        }
        return null;
    }

    public ChunkMetadata FindMetadataForChunkID( int ChunkID )
    {
        RegionInteriorData InteriorData = GetInteriorData();
        if ( InteriorData == null )
            return null;
        for ( int i = 0; i < InteriorData.ChunkMetadatas.Count; i++ )
        {
            if ( InteriorData.ChunkMetadatas[i].ChunkID == ChunkID )
                return InteriorData.ChunkMetadatas[i];
        }
        return null;
    }

    /// <summary>
    /// Keeps the existing metadata object in the list and copies the new data into it with
    /// CopyDataFrom; when no entry has the ID, nothing changes.
    /// </summary>
    private void ReplaceMetadataForChunkIDIfItExists( int ChunkID, ChunkMetadata MetadataFromResult )
    {
        RegionInteriorData InteriorData = GetInteriorData();
        if ( InteriorData == null )
            return;
        for ( int i = 0; i < InteriorData.ChunkMetadatas.Count; i++ )
        {
            if ( InteriorData.ChunkMetadatas[i].ChunkID == ChunkID )
            {
                InteriorData.ChunkMetadatas[i].CopyDataFrom( MetadataFromResult );
                return;
            }
        }
    }

    /// <summary>
    /// A ground-level dungeon has no parent (ParentDungeonID below 0), at least one node, and a
    /// first node flagged IsGroundLevel. When none qualifies, CreateSurfaceDungeon is used only if
    /// asked; it returns the first dungeon present, which need not pass these tests.
    /// </summary>
    public DungeonMetadata GetGroundLevelDungeon( bool ShouldGenerateDungeonIfNotFound )
    {
        RegionInteriorData InteriorData = GetInteriorData();
        if ( InteriorData == null )
            return null;
        for ( int i = 0; i < InteriorData.DungeonMetadatas.Count; i++ )
        {
            DungeonMetadata Dungeon = InteriorData.DungeonMetadatas[i];
            if ( Dungeon.ParentDungeonID < 0 && Dungeon.DungeonNodeList.Count > 0 && Dungeon.DungeonNodeList[0].IsGroundLevel )
                return Dungeon;
        }
        if ( ShouldGenerateDungeonIfNotFound )
            return CreateSurfaceDungeon();
        return null;
    }

    /// <summary>
    /// Picks the chunk a character starts in. Only the process generating the result may create a
    /// dungeon or chunk metadata; others get -1 when no ground dungeon exists yet. The default is
    /// the first node; the respawn option prefers the armory once the world map has been visited
    /// and the game-start room before that, and any InteriorTesting1 node overrides both. Each loop
    /// keeps the last matching node, not the first.
    /// </summary>
    public int GetGroundLevelChunkIDToSpawnIn( bool SeedAtRespawnPointChunk, bool SeedAtOblivionCrystalChunk, AbilityUseResult Result )
    {
        DungeonMetadata Dungeon = GetGroundLevelDungeon( Result.IsBeingGeneratedByThisProcess );
        if ( Dungeon == null )
        {
            if ( !Result.IsBeingGeneratedByThisProcess )
                return -1;
            Dungeon = CreateSurfaceDungeon();
            if ( Dungeon == null )
                return -1;
        }

        DungeonNode SpawnNode = Dungeon.DungeonNodeList[0];
        if ( SeedAtRespawnPointChunk )
        {
            DungeonNodeType PreferredType = World.Instance.HasWorldMapEverBeenVisited ? DungeonNodeType.OverlordKeepArmory : DungeonNodeType.OverlordKeepGameStart;
            for ( int i = 0; i < Dungeon.DungeonNodeList.Count; i++ )
            {
                DungeonNode Node = Dungeon.DungeonNodeList[i];
                if ( Node.NodeType == PreferredType )
                    SpawnNode = Node;
            }
            for ( int i = 0; i < Dungeon.DungeonNodeList.Count; i++ )
            {
                DungeonNode Node = Dungeon.DungeonNodeList[i];
                if ( Node.NodeType == DungeonNodeType.InteriorTesting1 )
                    SpawnNode = Node;
            }
        }
        else if ( SeedAtOblivionCrystalChunk )
        {
            for ( int i = 0; i < Dungeon.DungeonNodeList.Count; i++ )
            {
                DungeonNode Node = Dungeon.DungeonNodeList[i];
                if ( Node.NodeType == DungeonNodeType.OverlordKeepOblivionCrystalBlockageRoom )
                    SpawnNode = Node;
            }
        }

        if ( Result.IsBeingGeneratedByThisProcess )
            ChunkMetadata.CreateFromDungeonNodeIfNotExists( SpawnNode, this );
        return SpawnNode.ChunkID;
    }

    /// <summary>
    /// On the generating side, or with no result object, the chunk's metadata must already exist or
    /// an exception is thrown; the first call sets HasChunkEverBeenGenerated and marks the world
    /// dirty, and the metadata is handed back in Result. On a receiving process the metadata
    /// carried by Result is added or copied in, and any updated region data in Result goes to
    /// UpdateOwnDataFrom.
    /// </summary>
    public void UpdateMetadataFor( Chunk Chunk, AbilityUseResult Result )
    {
        if ( Result == null || Result.IsBeingGeneratedByThisProcess )
        {
            ChunkMetadata Metadata = FindMetadataForChunkID( Chunk.ChunkPrimaryKeyID );
            bool NeedsSave = false;
            if ( Metadata == null )
                throw new Exception( "Null chunk metadata!" );
            if ( !Metadata.HasChunkEverBeenGenerated )
            {
                Metadata.HasChunkEverBeenGenerated = true;
                NeedsSave = true;
            }
            if ( NeedsSave )
                MarkAsNeedingToBeSavedToDisk();
            if ( Result != null )
                Result.RequestedChunkMetadata = Metadata;
        }
        else
        {
            ChunkMetadata Metadata = FindMetadataForChunkID( Chunk.ChunkPrimaryKeyID );
            if ( Metadata == null )
                GetInteriorData().ChunkMetadatas.Add( Result.RequestedChunkMetadata );
            else
                ReplaceMetadataForChunkIDIfItExists( Chunk.ChunkPrimaryKeyID, Result.RequestedChunkMetadata );
            Region UpdatedRegion = Result.GetUpdatedRegionDataFor( RegionPrimaryKeyID );
            if ( UpdatedRegion != null )
                UpdateOwnDataFrom( UpdatedRegion, Result );
        }
    }

    public void UpdateOwnDataFrom( Region UpdatedRegionData, AbilityUseResult Result )
    {
    }

    /// <summary>
    /// Works out which sides of a chunk need openings from its dungeon node, then inserts three
    /// steps at the front of Script: interior generation, the OutdoorMap stamp and special objects,
    /// in that order. No steps are added when the node's style is InteriorGenerationStyle.None.
    /// FourDirection.Length stands for no direction throughout.
    /// </summary>
    public void AddUndergroundMapScript( DungeonNode DungeonNode, ChunkMetadata Metadata, ChunkPopulationScript Script )
    {
        InteriorGenerationStyle Style = ChunkMetadata.CalculateInteriorGenerationStyle( DungeonNode, this );
        if ( Style == InteriorGenerationStyle.None )
        {
            ZenmevelDebugging.ZenmevelDebugLog( "Null map style on region type " + TypeData.RegionTypeData.Type, Verbosity.Displayed );
            return;
        }

        bool IsHorizontal = ChunkScriptStep_InteriorGeneration.GetIsHorizontal( Style );
        FourDirection WestEndDirection = FourDirection.Length;
        FourDirection EastEndDirection = FourDirection.Length;
        FourDirection TopDirection = FourDirection.Length;
        FourDirection BottomDirection = FourDirection.Length;
        bool HasWestExit = false;
        bool HasEastExit = false;

        // For a horizontal chunk every exit, from the parent link, the extra exit or a child, is
        // first recorded as a side; a child's ParentDirection is flipped. West and east exits stay
        // direct, and a north or south exit is then moved onto an end that lacks its own exit,
        // west end first.
        if ( IsHorizontal )
        {
            bool HasNorthExit = false;
            bool HasSouthExit = false;
            switch ( DungeonNode.ParentDirection )
            {
                case FourDirection.West:
                    HasWestExit = true;
                    break;
                case FourDirection.East:
                    HasEastExit = true;
                    break;
                case FourDirection.North:
                    HasNorthExit = true;
                    break;
                case FourDirection.South:
                    HasSouthExit = true;
                    break;
            }
            switch ( DungeonNode.HasExtraExit )
            {
                case FourDirection.West:
                    HasWestExit = true;
                    break;
                case FourDirection.East:
                    HasEastExit = true;
                    break;
                case FourDirection.North:
                    HasNorthExit = true;
                    break;
                case FourDirection.South:
                    HasSouthExit = true;
                    break;
            }
            for ( int i = 0; i < DungeonNode.SubChunks.Count; i++ )
            {
                //a sub chunk's parent direction points back at this node, so the exit is on the opposite side
                switch ( DungeonNode.SubChunks[i].ParentDirection )
                {
                    case FourDirection.East:
                        HasWestExit = true;
                        break;
                    case FourDirection.West:
                        HasEastExit = true;
                        break;
                    case FourDirection.South:
                        HasNorthExit = true;
                        break;
                    case FourDirection.North:
                        HasSouthExit = true;
                        break;
                }
            }

            // Example: parent to the north plus one child whose ParentDirection is West gives a
            // north exit and an east exit; the west end has no exit, so it takes North and the
            // north flag clears, while EastEndDirection stays Length because the east end is
            // already open.
            if ( !HasWestExit )
            {
                if ( HasNorthExit )
                {
                    WestEndDirection = FourDirection.North;
                    HasNorthExit = false;
                }
                else if ( HasSouthExit )
                {
                    WestEndDirection = FourDirection.South;
                    HasSouthExit = false;
                }
            }
            if ( !HasEastExit )
            {
                if ( HasNorthExit )
                {
                    EastEndDirection = FourDirection.North;
                    HasNorthExit = false;
                }
                else if ( HasSouthExit )
                {
                    EastEndDirection = FourDirection.South;
                    HasSouthExit = false;
                }
            }
            // A north or south exit still left, for example when both exist and only one end was
            // free, goes to whichever end slot is still Length, west first, even at an end that
            // has its own exit; with both slots taken it is dropped.
            if ( HasNorthExit )
            {
                if ( WestEndDirection == FourDirection.Length )
                {
                    WestEndDirection = FourDirection.North;
                    HasNorthExit = false;
                }
                else if ( EastEndDirection == FourDirection.Length )
                {
                    EastEndDirection = FourDirection.North;
                    HasNorthExit = false;
                }
            }
            if ( HasSouthExit )
            {
                if ( WestEndDirection == FourDirection.Length )
                {
                    WestEndDirection = FourDirection.South;
                    HasSouthExit = false;
                }
                else if ( EastEndDirection == FourDirection.Length )
                {
                    EastEndDirection = FourDirection.South;
                    HasSouthExit = false;
                }
            }
        }
        else
        {
            // A vertical chunk keeps only two sides: the parent's and one child side, where the
            // extra exit is overwritten by each sub chunk in turn, so the last child's flipped
            // direction wins. If the parent is to the south or the child side is north, the parent
            // side becomes the bottom; otherwise it becomes the top.
            FourDirection ParentSide = DungeonNode.ParentDirection;
            FourDirection ChildSide = FourDirection.Length;
            if ( DungeonNode.HasExtraExit != FourDirection.Length )
                ChildSide = Mat.Opposite( DungeonNode.HasExtraExit );
            for ( int i = 0; i < DungeonNode.SubChunks.Count; i++ )
                ChildSide = Mat.Opposite( DungeonNode.SubChunks[i].ParentDirection );

            if ( DungeonNode.ParentDirection == FourDirection.South || ChildSide == FourDirection.North )
            {
                BottomDirection = ParentSide;
                TopDirection = ChildSide;
            }
            else
            {
                BottomDirection = ChildSide;
                TopDirection = ParentSide;
            }
        }

        // The style is computed again here instead of reusing Style; the jump feat unlocks and the
        // debug flag are passed along with the exit layout.
        ChunkScriptStep_InteriorGeneration InteriorStep = new ChunkScriptStep_InteriorGeneration();
        InteriorStep.IsGoingToBeVertical = !IsHorizontal;
        InteriorStep.GenerationStyle = ChunkMetadata.CalculateInteriorGenerationStyle( DungeonNode, this );
        InteriorStep.SetVariablesFromUnderground( WestEndDirection, EastEndDirection, TopDirection, BottomDirection, HasWestExit, HasEastExit,
            World.Instance.GetIsFeatUnlocked( FeatType.DoubleJump ), World.Instance.GetIsFeatUnlocked( FeatType.TripleJump ), Game.Instance.DebugOutputOn );
        Script.Steps.Insert( 0, InteriorStep );

        ChunkScriptStep_PlaceStamp StampStep = new ChunkScriptStep_PlaceStamp();
        StampStep.StampName = "OutdoorMap";
        StampStep.StartsAtChunk00 = true;
        StampStep.SizesChunkToSelf = true;
        Script.Steps.Insert( 1, StampStep );
        Script.Steps.Insert( 2, new ChunkScriptStep_InsertAnySpecialObjects() );
    }
    #endregion

    #region Saving Flags
    /// <summary>
    /// This and MarkAsNeedingToBeSavedToDisk set the same three flags: world and region saves on
    /// the game, plus the interior flag here. MarkInteriorAsNeedingToBeSavedToDisk sets only the
    /// last, for changes that live solely in the interior file.
    /// </summary>
    public void MarkRegionAsNeedingToBeSavedToDisk()
    {
        Game.Instance.NeedToSaveRegionsToDisk = true;
        Game.Instance.NeedToSaveWorldToDisk = true;
        NeedsInteriorToBeSavedToDisk = true;
    }

    public void MarkInteriorAsNeedingToBeSavedToDisk()
    {
        NeedsInteriorToBeSavedToDisk = true;
    }

    public void MarkAsNeedingToBeSavedToDisk()
    {
        Game.Instance.NeedToSaveRegionsToDisk = true;
        Game.Instance.NeedToSaveWorldToDisk = true;
        NeedsInteriorToBeSavedToDisk = true;
    }
    #endregion
    
    #region DRAW
    /// <summary>
    /// Run before either render pass each frame: it clears ShouldDraw and HasDrawnBackground,
    /// widens the static world bounds, then returns false when the tile is off the viewport or its
    /// map image has no texture yet, queuing that load once. Only visible tiles refresh their
    /// neighbor cache here.
    /// </summary>
    public bool CalculateShouldDraw( ZenmevelRectangle ViewportRectangleInWorldCoordinates )
    {
        ShouldDraw = false;
        HasDrawnBackground = false;

        //this tracks which overall bounds we've used so far, as a diagnostic measure
        if ( RegionRectangleInWorldCoordinates.X < MinAllRegionsInWorldX )
            MinAllRegionsInWorldX = RegionRectangleInWorldCoordinates.X;
        if ( RegionRectangleInWorldCoordinates.X > MaxAllRegionsInWorldX )
            MaxAllRegionsInWorldX = RegionRectangleInWorldCoordinates.X;
        if ( RegionRectangleInWorldCoordinates.Y < MinAllRegionsInWorldY )
            MinAllRegionsInWorldY = RegionRectangleInWorldCoordinates.Y;
        if ( RegionRectangleInWorldCoordinates.Y > MaxAllRegionsInWorldY )
            MaxAllRegionsInWorldY = RegionRectangleInWorldCoordinates.Y;

        if ( !ViewportRectangleInWorldCoordinates.IntersectsWith( RegionRectangleInWorldCoordinates ) )
            return false;

        GameImage Img = TypeData.WorldMapImageBasic;
        if ( Img != null && Img.Texture == null )
        {
            if ( !Img.IsCurrentlyLoading )
                Img.QueueForLoading();
            return false;
        }

        CalculateAdjacentRegions();

        ShouldDraw = true;

        return ShouldDraw;
    }
    
    public static int RenderNumber = 0;

    /// <summary>
    /// Tint priority: unscouted tiles are black; corrupted ones take the pulsing enterable color
    /// for the active overlay or go dark gray; while an NPC is being moved, unreachable tiles go
    /// dark gray-red and reachable ones take the shelter blend; otherwise only the Shelter overlay
    /// applies that blend. The same tint is used for the tile image and the warp animation.
    /// </summary>
    public void RenderBackground( UnityRenderer R, ZenmevelRectangle ViewportRectangleInWorldCoordinates )
    {
        if ( !ShouldDraw )
            return;
        if ( HasDrawnBackground )
            return; //background should never be drawn twice

        Color DiffuseToSet = ColorMath.White;

        if ( !IsScouted )
            DiffuseToSet = ColorMath.Black;
        else if ( IsCorrupted )
        {
            if ( GetCanBeEnteredBy( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ) )
            {
                if ( Game.Instance.LocalPlayerAccount.WorldMapOverlayType == WorldMapVisualOverlayType.Normal )
                    DiffuseToSet = Game.Instance.WorldMapCorruptButEnterableDiffuse.CurrentColor;
                else
                    DiffuseToSet = Game.Instance.WorldMapCorruptButEnterableDiffuse_OtherOverlay.CurrentColor;
            }
            else
                DiffuseToSet = ColorMath.DarkerGray;
        }
        else if ( World.Instance.MovingNPCID != -1 )
        {
            if ( !GetCanBeEnteredBy( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ) )
                DiffuseToSet = ColorMath.DarkerGrayRed;
            else
                DiffuseToSet = GetDiffuseBasedOnShelterBalance(DiffuseToSet);
        }
        else if ( Game.Instance.LocalPlayerAccount.WorldMapOverlayType != WorldMapVisualOverlayType.Normal ) 
        {
            switch ( Game.Instance.LocalPlayerAccount.WorldMapOverlayType )
            {
                case WorldMapVisualOverlayType.Shelter:
                    DiffuseToSet = GetDiffuseBasedOnShelterBalance(DiffuseToSet);
                    break;
            }

        }

        // Converts the world rectangle to screen space by subtracting the viewport origin; the
        // size is unchanged.
        ZenmevelRectangle UseRect = ZenmevelRectangle.Create( this.RegionRectangleInWorldCoordinates.X - ViewportRectangleInWorldCoordinates.X,
            this.RegionRectangleInWorldCoordinates.Y - ViewportRectangleInWorldCoordinates.Y,
            this.RegionRectangleInWorldCoordinates.Width, this.RegionRectangleInWorldCoordinates.Height );
        GameImage Img = TypeData.WorldMapImageBasic;
        if ( Img != null )
            R.DrawImage( Img, UseRect.X, UseRect.Y, DiffuseToSet, ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandBackgroundUnsorted );
        if ( TypeData.BuildingType == GeneralBuildingType.WarpPoint )
        {
            R.DrawImage( Game.animWarpTile.Image, UseRect.X + 32, UseRect.Y + 32, DiffuseToSet
                , ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandBackgroundUnsorted );
        }
        if ( NPCsKilledHere.Count > 0 )
        {
            // The grave is centered 64 across and 104 down from the tile's corner, lower than the
            // tile's own 88-pixel height.
            R.DrawImage( Game.imgNPCGrave, UseRect.X + 64, UseRect.Y + 104, ColorMath.White
                , ShaderType.Normal, 0f, 0f, false, false, false, DrawFrom.CenterScreen, DrawLayer.WorldMap_LandBackgroundUnsorted );
        }

        if ( this.DebuffedByOverlordSpellType != OverlordSpellType.None )
        {
            OverlordSpellTypeData OTD = OverlordSpellTypeData.Lookup[(int)this.DebuffedByOverlordSpellType];
            // The debuff animation is drawn only once its image reports no pending load; until
            // then the frame skips it.
            if ( OTD.RegionDebuffAnimator.Image != null && ( OTD.RegionDebuffAnimator.Image ).CheckIfNeedsToLoad() == false )
            {
                R.DrawImage( OTD.RegionDebuffAnimator.Image, UseRect.X, UseRect.Y, ColorMath.White, ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandBackgroundUnsorted );
            }
        }

        HasDrawnBackground = true;

        //render the various people onto the world map.  this is here because the flag can occur inside of here.
        for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
        {
            // Inactive accounts are skipped unless local, as are entities in the just-created
            // state or standing on another tile. The local player is drawn at the screen center
            // instead of on the tile, and each entity is told whether its account has a saved
            // chunk (SavedChunkID >= 0).
            PlayerAccount Account = World.Instance.AllPlayerAccounts[i];
            if ( !Account.ServerSaysThisPlayerAccountIsActiveNonSim )
                if ( Account.PlayerPrimaryKeyID != Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID )
                    continue;
            GameEntity Entity = Account.CurrentlyControlledEntity;
            if ( Entity == null )
                continue;
            if ( Entity.TypeData.FinalType == GameEntityType.PlayerJustCreatedAccountIntermediateState )
                continue;
            if ( Entity.PlayerCharacterInstanceSubData.WorldMapLocationSim.X != this.WorldMapCoordinateX )
                continue;
            if ( Entity.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y != this.WorldMapCoordinateY )
                continue;

            if ( Account.PlayerPrimaryKeyID == Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID )
            {
                // Halving by >> 1: a 1920 × 1080 window gives (960, 540).
                int DrawX = Game.Instance.ActualWidth >> 1;
                int DrawY = Game.Instance.ActualHeight >> 1;
                Entity.RenderOnWorldMap( R, ViewportRectangleInWorldCoordinates
                    , ZenmevelPoint.Create( DrawX, DrawY ), Account.SavedChunkID >= 0 );
            }
            else
                Entity.RenderOnWorldMap( R, ViewportRectangleInWorldCoordinates
                    , ZenmevelPoint.Create( UseRect.CenterX, UseRect.CenterY ), Account.SavedChunkID >= 0 );
        }
    }

    /// <summary>
    /// Blends from red toward blue as the basic shelter wound chance here goes down.
    /// </summary>
    Color GetDiffuseBasedOnShelterBalance(Color diffuseColor)
    {
        // Wound chance 0 gives t = 1, full blue; 100 gives t = 0, full red; 37 gives 0.63. Unity's
        // Color.Lerp clamps t to 0..1, so chances above 100 after debuff multipliers stay fully
        // red.
        float normalizedValue = (100 - GetBasicShelterRollWoundChance()) / 100f;
        diffuseColor = Color.Lerp(ColorMath.RedForDiffuseOverlay, ColorMath.BlueForDiffuseOverlay, normalizedValue);
        return diffuseColor;
    }

    /// <summary>
    /// Draws icons above the tile and a text label. The icons are the region type's top icon, the
    /// survivor class when scouted, the first recruited ally here, the first world-map monster here
    /// with its optional overlay, and the overlord or elder token. Most label sources apply only
    /// while the label is still empty, so earlier ones win; the tutorial text replaces whatever
    /// came before, and the shelter warning is appended on a new line.
    /// </summary>
    public void RenderOverlay(UnityRenderer R, bool IsCharacterDead, ZenmevelRectangle ViewportRectangleInWorldCoordinates)
    {
        if ( !ShouldDraw )
            return;
        ZenmevelRectangle UseRect = ZenmevelRectangle.Create(this.RegionRectangleInWorldCoordinates.X - ViewportRectangleInWorldCoordinates.X,
            this.RegionRectangleInWorldCoordinates.Y - ViewportRectangleInWorldCoordinates.Y,
            this.RegionRectangleInWorldCoordinates.Width, this.RegionRectangleInWorldCoordinates.Height);

        if (TypeData.RegionTypeData.TopmostIconImage != null)
            R.DrawImage(TypeData.RegionTypeData.TopmostIconImage, UseRect.X, UseRect.Y, ColorMath.White, ShaderType.Normal, 0f, 0f, false, false, false, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandBuiltinIcon);

        if ( IsScouted && this.HasUnrecruitedSurvivor != NPCClassType.None )
        {
            NPCClassTypeData CTD = NPCClassTypeData.Lookup[(int) HasUnrecruitedSurvivor];
            R.DrawImage(CTD.UnrecruitedImage, UseRect.X + 64, UseRect.Y + 64, ColorMath.White, ShaderType.Normal, 0f, 0f, false, false, false, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandBuiltinIcon);
        }


        NPCStateDescriptor NPCHere = GetNPCHereOrNull();
        if ( NPCHere != null )
        {
            Color AvatarDiffuse;
            IGameImage NPCAvatar = NPCHere.GetCurrentImageForWorldMap( out AvatarDiffuse );
            R.DrawImage( NPCAvatar, UseRect.X + 48, UseRect.Y + 64, AvatarDiffuse, ShaderType.Normal, 0f, 0f, false, false, false, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_ResistanceMemberOrWorldMapMonsterIcon );
        }

        WorldMapMonster MonsterHere = GetWorldMapMonsterHereOrNull();
        if ( MonsterHere != null )
        {
            IGameImage OverlayHere;
            IGameImage MonsterImage = MonsterHere.GetCurrentImageForWorldMap(out OverlayHere);
            R.DrawImage(MonsterImage, UseRect.X + 48 + MonsterHere.TypeData.DrawingOffset.X, UseRect.Y + 64 + MonsterHere.TypeData.DrawingOffset.Y, ColorMath.White, ShaderType.Normal, 0f, 0f, false, false, false, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_ResistanceMemberOrWorldMapMonsterIcon);
            if ( OverlayHere != null )
                R.DrawImage( OverlayHere, UseRect.X + 50 + MonsterHere.TypeData.DrawingOffset.X, UseRect.Y + 48 + MonsterHere.TypeData.DrawingOffset.Y, ColorMath.White, ShaderType.Normal, 0f, 0f, false, false, false, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_ResistanceMemberOrWorldMapMonsterIcon );
        }

        // The token switches to the elder image once the oblivion crystal is smashed and is not
        // drawn after HasDemonaicaBeenKilled becomes true; drawing it also sets
        // RenderedOverlordThisFrame.
        if ( IsScouted && HasOverlordToken && !World.Instance.HasDemonaicaBeenKilled )
        {
            if ( World.Instance.HasOblivionCrystalBeenSmashed )
                R.DrawImage( Game.animElderToken.Image, UseRect.X + 64, UseRect.Y + 64, ColorMath.White, ShaderType.Normal, 0f, 0f, false, false, false, DrawFrom.CenterScreen, DrawLayer.WorldMap_LandBuiltinIcon );
            else
                R.DrawImage( Game.animOverlordToken.Image, UseRect.X + 64, UseRect.Y + 64, ColorMath.White, ShaderType.Normal, 0f, 0f, false, false, false, DrawFrom.CenterScreen, DrawLayer.WorldMap_LandBuiltinIcon );
            Game.Instance.RenderedOverlordThisFrame = true;
        }

        //put tooltip type info up about the overlord/monster and the region
        if ( !IsCharacterDead )
        {
            string label = "";

            if ( IsScouted && HasOverlordToken && !World.Instance.HasDemonaicaBeenKilled )
            {
                if ( World.Instance.NumberOfTurnsOverlordIsLockedDown > 0 )
                    label = string.Format( Language.Current.GetValue( "OverlordLockedDown" ), World.Instance.NumberOfTurnsOverlordIsLockedDown );
                else
                {
                    // Turns left are the difficulty's spell interval minus turns since the last
                    // spell; interval 5 with 3 elapsed gives 2 and the in-X-turns text, 1 gives
                    // the next-turn text, and 0 or less leaves no label.
                    int NumberOfTurnsUntilNextSpell = World.Instance.CurrentStrategicDifficulty.OverlordSpellIntervalInTurns - World.Instance.TurnsSinceLastOverlordSpell;
                    if ( NumberOfTurnsUntilNextSpell == 1 )
                        label = string.Format( Language.Current.GetValue( "OverlordSpellNextTurn" ) );
                    else if ( NumberOfTurnsUntilNextSpell > 1 )
                        label = string.Format( Language.Current.GetValue( "OverlordSpellInXTurns" ), NumberOfTurnsUntilNextSpell );
                }
            }
            // Shown only on scouted deep gate tiles, with the active text when
            // GetIsWithinDeepGateOrStratosphericCitadelActivationRange holds.
            if ( label == "" && IsScouted && this.TypeData.TileType == WorldMapTileType.TheDeepGate )
            {
                if ( !GetIsWithinDeepGateOrStratosphericCitadelActivationRange() )
                    label = string.Format( Language.Current.GetValue( "DeepGateHere_Inactive" ) );
                else
                    label = string.Format( Language.Current.GetValue( "DeepGateHere_Active" ) );
            }

            if ( label == "" && TypeData.TileType == WorldMapTileType.EvilOverlordsKeep )
            {
                int GameTurn = World.Instance.GameTurn;

                // Before the next pre-overlord monster's turn the label counts down to it; after
                // that it counts down to the overlord's emergence, and once that has passed with
                // the overlord not locked down, to the next post-overlord lair spawn.
                if ( World.Instance.GetTurnNextPreOverlordMonsterArrives() > GameTurn )
                {
                    int LocalTurnsUntilHere = (int) ( World.Instance.GetTurnNextPreOverlordMonsterArrives() - GameTurn );
                    if ( LocalTurnsUntilHere == 1 )
                        label = string.Format( Language.Current.GetValue( "MonsterEmergesNextTurn" ) );
                    else if ( LocalTurnsUntilHere > 0 )
                        label = string.Format( Language.Current.GetValue( "MonsterEmergesIn" ), LocalTurnsUntilHere );
                }
                else
                {
                    int NumberOfTurnsUntilOverlordEmerges = World.Instance.GetNumberOfTurnsUntilOverlordEmerges();
                    if ( NumberOfTurnsUntilOverlordEmerges == 1 )
                        label = string.Format( Language.Current.GetValue( "OverlordEmergesNextTurn" ) );
                    else if ( NumberOfTurnsUntilOverlordEmerges > 0 )
                        label = string.Format( Language.Current.GetValue( "OverlordEmergesIn" ), NumberOfTurnsUntilOverlordEmerges );
                    else if ( World.Instance.NumberOfTurnsOverlordIsLockedDown <= 0 )
                    {
                        //this is actually the case where there's no overlord here, so just assume it's just the billboards
                        // at this point.  No need to calculate that out.
                        int TurnsUntilNextPostOverlordMonster = World.Instance.GetNumberOfTurnsFromXForNextPostOverlordLairSpawn( World.Instance.GameTurn );
                        if ( TurnsUntilNextPostOverlordMonster == 1 )
                            label = string.Format( Language.Current.GetValue( "MonsterEmergesNextTurn" ) );
                        else if ( TurnsUntilNextPostOverlordMonster > 0 )
                            label = string.Format( Language.Current.GetValue( "MonsterEmergesIn" ), TurnsUntilNextPostOverlordMonster );
                    }
                }
            }

            // While dispatches remain and this tile is clean, a tile matching the current tutorial
            // step shows the step's text; on turn 2 it shows only when an ally is on a mission
            // here.
            if ( World.Instance.RemainingDispatches > 0 && !this.IsCorrupted )
            {
                TutorialRequirementSet TutorialReq = World.Instance.GetCurrentTutorialRequirement();
                if ( TutorialReq.TileType != WorldMapTileType.None )
                {
                    if ( TutorialReq.TileType == this.TypeData.TileType )
                    {
                        if ( World.Instance.GameTurn != 2
                            || World.Instance.GetAreThereAnyNPCAlliesOnMissionAt( WorldMapCoordinateX, WorldMapCoordinateY ) )
                        { //last one suppresses the localized text about meeting up with them.
                            label = string.Format( Language.Current.GetValue( TutorialReq.RegionOverlayLocaKey ) );
                        }
                    }
                }
            }
            if ( label == "" )
            {
                switch ( TypeData.TileType )
                {
                    case WorldMapTileType.LevelUpTower:
                        if ( World.Instance.GameTurn > 2 && IsScouted)
                            label = string.Format(Language.Current.GetValue("LevelUpHere"));
                        break;
                }
            }

            // The show-all-levels key, or any non-negative distance from the local character, lets
            // this tile show the visited or impasse label and counts toward the shelter warning.
            bool CanIdentifyPlayerInLandNearby = (short) Game.Instance.ActiveKeyBinds[(int) KeyBind.Ingame_ShowAllRegionLevels] != 0 || this.DistanceFromLocalCharacterNonSim >= 0;
            if ( CanIdentifyPlayerInLandNearby )
            {
                if ( HasBeenEnteredByHumanPlayer )
                {
                    if ( label == "" )
                        label = Language.WorldMapVisited;
                }

                if ( TypeData.BuildingType == GeneralBuildingType.Impasse )
                {
                    if ( label == "" )
                        label = Language.WorldMapImpasse;
                }
            }

            bool ShowShelterWarning = false;
            // The danger line is added on the Shelter overlay for scouted clean tiles that are
            // identifiable or hold an ally, and also on the local character's own tile while an
            // NPC is being moved.
            if ( Game.Instance.LocalPlayerAccount.WorldMapOverlayType == WorldMapVisualOverlayType.Shelter && IsScouted && !IsCorrupted )
            {
                if ( CanIdentifyPlayerInLandNearby || GetNPCHereOrNull() != null )
                {
                    ShowShelterWarning = true;
                }
            }
            if ( World.Instance.MovingNPCID != -1 &&
                GetWorldCoordinatesAsZenmevelPoint() == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim )
                ShowShelterWarning = true;
            if ( ShowShelterWarning )
            {
                if ( label != "" )
                    label += "\n";
                int WoundChance = GetBasicShelterRollWoundChance();
                label += string.Format( Language.WorldMapNPCDanger, WoundChance );
            }

            if ( label != "" )
            {
                // Text is centered 32 pixels below the tile center using its measured width;
                // visited tiles use light green, or light red for impasses, and unvisited ones
                // light yellow, or red for impasses.
                int TextWidth = R.MeasureSpriteText(label, BitmapFontType.CasinoHandwriting, 13f).Width;
                if (HasBeenEnteredByHumanPlayer)
                    R.DrawSpriteText(label, UseRect.CenterX - (TextWidth / 2), UseRect.CenterY + 32, 13f,
                        TypeData.BuildingType == GeneralBuildingType.Impasse ? ColorMath.LightRed : ColorMath.LightGreen, BitmapFontType.CasinoHandwriting,
                        SpriteText.Alignment_Type.Center, DrawIn.ScreenUnits, DrawLayer.WorldMap_RegionWarningsHigh);
                else
                {
                    R.DrawSpriteText(label, UseRect.CenterX - (TextWidth / 2), UseRect.CenterY + 32, 13f,
                        TypeData.BuildingType == GeneralBuildingType.Impasse ? ColorMath.Red : ColorMath.LightYellow, BitmapFontType.CasinoHandwriting,
                        SpriteText.Alignment_Type.Center, DrawIn.ScreenUnits, DrawLayer.WorldMap_RegionWarningsHigh);
                }
            }
        }


        // The purification preview bobs by Sin(time × 4) × 2, rounded, so at most 2 pixels each
        // way, and takes precedence over the hit-this-turn overlay.
        if ( this.GetWouldBePurifiedIfLocalRegionWerePurified() )
            R.DrawImage( RegionTypeData.imgWouldBePurifiedOverlay, UseRect.X, UseRect.Y + Mathf.RoundToInt( Mathf.Sin( Game.Instance.NonSimTime * 4 ) * 2 )
                , Game.Instance.WorldMapEntityDiffuse.CurrentColor, ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandBackgroundUnsorted );
        else if ( this.WasHitByOverlordThisTurn )
            R.DrawImage( RegionTypeData.imgOverlordHitThisTurnOverlay, UseRect.X, UseRect.Y, Game.Instance.WorldMapEntityDiffuse.CurrentColor, ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer.WorldMap_LandBackgroundUnsorted );

        if ( this.DebugText != "" )
        {
            R.DrawSpriteText(this.DebugText, UseRect.X, UseRect.Y, 13f, ColorMath.White, BitmapFontType.CasinoHandwriting, DrawIn.ScreenUnits, DrawLayer.WorldMap_RegionWarningsHigh);
        }
    }

    /// <summary>
    /// Tells whether purifying the region the local player targets would also clear this one. Both
    /// must be corrupted, and a non-target tile must allow indirect purification. A flood fill from
    /// this tile then spreads through corrupted tiles that are the target or allow indirect
    /// purification, but a tile spreads further only when its type auto-purifies from neighbors or
    /// it touches the target directly. Reaching the target means yes.
    /// </summary>
    private bool GetWouldBePurifiedIfLocalRegionWerePurified()
    {
        if ( !this.IsCorrupted )
            return false;

        Region localTargetRegion = DispatchSpecificNPCInterface.GetLocalTargetRegion();
        if ( localTargetRegion == null )
            return false;
        if ( !localTargetRegion.IsCorrupted )
            return false;
        if ( localTargetRegion != this && !this.TypeData.CanBeIndirectlyPurified )
            return false;

        bool IsConnectedToTarget = false;
        tempList_GetWouldBePurifiedIfLocalRegionWerePurified.Clear();
        tempList_GetWouldBePurifiedIfLocalRegionWerePurified.Add( this );
        for ( int i = 0; i < tempList_GetWouldBePurifiedIfLocalRegionWerePurified.Count; i++ )
        {
            Region region = tempList_GetWouldBePurifiedIfLocalRegionWerePurified[i];

            if ( !region.IsCorrupted )
                continue;

            if ( region == localTargetRegion )
            {
                IsConnectedToTarget = true;
                break;
            }

            // Example: a tile beside the target may always expand, so a start tile next to the
            // target reaches it in one step; a tile two steps away expands only when its type
            // auto-purifies from neighbors, otherwise the walk stops there.
            bool CanBeIndirect = region.TypeData.IsAutoPurifiedFromAdjacentTilesIfTheyArePurified;

            if( !CanBeIndirect )
                for( int j = 0; j < ADJACENT_REGION_COUNT_FOUR_CARDINAL; j++ )
                {
                    Region target = region.GetAdjacentRegionByPsuedoIndex(j);
                    if ( target == localTargetRegion )
                    {
                        CanBeIndirect = true;
                        break;
                    }
                }

            if ( !CanBeIndirect )
                continue;

            for ( int j = 0; j < ADJACENT_REGION_COUNT_FOUR_CARDINAL; j++ )
            {
                Region target = region.GetAdjacentRegionByPsuedoIndex(j);
                if ( target == null )
                    continue;
                if ( !target.IsCorrupted )
                    continue;
                if ( target != localTargetRegion && !target.TypeData.CanBeIndirectlyPurified )
                    continue;
                if ( tempList_GetWouldBePurifiedIfLocalRegionWerePurified.Contains( target ) )
                    continue;
                tempList_GetWouldBePurifiedIfLocalRegionWerePurified.Add( target );
            }
        }
        tempList_GetWouldBePurifiedIfLocalRegionWerePurified.Clear();

        if ( !IsConnectedToTarget )
            return false;

        return true;
    }

    #endregion
    
    #region Get
    /// <summary>
    /// The folder is Configuration.CurrentDirectory + Worlds/&lt;world file
    /// name&gt;/Region_&lt;key&gt;/, ending in a slash so file names can be appended directly; key
    /// 12 gives …/Region_12/.
    /// </summary>
    public String GetRegionDirectory()
    {
        string directory = Configuration.CurrentDirectory + "Worlds/";

        string worldDirectory = directory + World.Instance.WorldFilename + "/";

        return worldDirectory + "Region_" + RegionPrimaryKeyID + "/";
    }

    public bool HasEvilOverlordLair
    {
        get
        {
            return this.TypeData.TileType == WorldMapTileType.EvilOverlordsKeep;
        }
    }

    #region isntusedatall
    public bool GetHasAnySettlementStructureTypeMacrogameLocation()
    {
        return false;
    }
    #endregion

    /// <summary>
    /// True only for the evil overlord's keep tile, the same test as GetHasAnyMacrogameLocations.
    /// </summary>
    public bool ContainsAtLeastOneMacroGameLocation()
    {
        if ( HasEvilOverlordLair )
            return true;
        return false;
    }

    public void MarkAsNeedingToRecalculateMacrogameLocationFlags()
    {
    }

    /// <summary>
    /// Checks run in order: testing ghosts, entities immune to hostile terrain and entities without
    /// player-character data may enter anywhere; then impasses are closed to everyone else, and a
    /// corrupted tile needs at least one existing uncorrupted cardinal neighbor. A null entity
    /// passes over the first and last groups of checks.
    /// </summary>
    public bool GetCanBeEnteredBy(GameEntity Entity)
    {
        if(Entity != null && Entity.IsTestingGhostPlayer)
            return true;
        else if ( Entity != null && Entity.TypeData.IsImmuneToHostileTerrain )
            return true;
        else if ( Entity != null && Entity.PlayerCharacterInstanceSubData == null )
            return true;

        if (this.TypeData.BuildingType == GeneralBuildingType.Impasse)
            return false;

        if (this.IsCorrupted)
        {
            this.CalculateAdjacentRegions();

            int numberOfUnownedNeighbors = 0;
            int numberOfCorruptNeighbors = 0;
            int numberOfNonCorruptNeighbors = 0;
            for (int i = 0; i < ADJACENT_REGION_COUNT_FOUR_CARDINAL; i++)
            {
                Region neighbor = this.GetAdjacentRegionByPsuedoIndex(i);

                if (neighbor == null)
                    numberOfUnownedNeighbors++;
                else if (neighbor.IsCorrupted)
                    numberOfCorruptNeighbors++;
                else
                    numberOfNonCorruptNeighbors++;
            }

            if (numberOfNonCorruptNeighbors < 1)
                return false;
        }

        // Extra rule for the local player's own character while an NPC is being moved, outside the
        // multiplayer server: corrupted tiles are refused, and the tile must be within the moved
        // ally's rally-mission movement range from its current region.
        if ( Entity != null && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
            && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == Entity && World.Instance.MovingNPCID != -1 )
        {
            if ( this.IsCorrupted )
                return false;

            NPCStateDescriptor DescriptorHere = World.Instance.FindDescriptorForNPC( World.Instance.MovingNPCID );
            if ( DescriptorHere != null && DescriptorHere.AllyData != null )
            {
                Region SourceRegion = DescriptorHere.GetWorldMapLocationRegion();
                int UseDistanceFromTargetArea;
                int CostToGetToTargetArea;
                if ( SourceRegion != null
                    && !DispatchMissionTypeData.Lookup[(int) DispatchMissionType.RallySurvivors].GetIsNPCInMovementRangeOfRegion( DescriptorHere,
                            this, true, out UseDistanceFromTargetArea, out CostToGetToTargetArea ) )
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Refreshes the neighbor cache first; any index outside 0..7 gives null.
    /// </summary>
    public Region GetAdjacentRegionByPsuedoIndex( int PsuedoIndex )
    {
        //pseudo index is 0=N, 1=east, 2=south, 3=west, 4=NE, 5=SE, 6=SW, 7=NW

        this.CalculateAdjacentRegions();

        switch ( PsuedoIndex )
        {
            case 0:
                return this.RegionToNorth;
            case 1:
                return this.RegionToEast;
            case 2:
                return this.RegionToSouth;
            case 3:
                return this.RegionToWest;

            case 4:
                return this.RegionToNortheast;
            case 5:
                return this.RegionToSoutheast;
            case 6:
                return this.RegionToSouthwest;
            case 7:
                return this.RegionToNorthwest;

            default:
                return null;
        }
    }

    /// <summary>
    /// Maps a cardinal index to the two diagonals beside it: north (0) to NE (4) here and NW (7) in
    /// the second method, east (1) to SE (5) and NE (4), and so on round; any other input gives -1.
    /// </summary>
    public int GetFirstEightCardinalPsuedoIndexForFourCardinalPsuedoIndex( int PsuedoIndex )
    {
        //pseudo index is 0=N, 1=east, 2=south, 3=west, 4=NE, 5=SE, 6=SW, 7=NW

        switch ( PsuedoIndex )
        {
            case 0:
                return 4;
            case 1:
                return 5;
            case 2:
                return 6;
            case 3:
                return 7;

            default:
                return -1;
        }
    }

    public int GetSecondEightCardinalPsuedoIndexForFourCardinalPsuedoIndex( int PsuedoIndex )
    {
        //pseudo index is 0=N, 1=east, 2=south, 3=west, 4=NE, 5=SE, 6=SW, 7=NW

        switch ( PsuedoIndex )
        {
            case 0:
                return 7;
            case 1:
                return 4;
            case 2:
                return 5;
            case 3:
                return 6;

            default:
                return -1;
        }
    }

    #endregion
    #region Data
    #region Interior Data
    /// <summary>
    /// Installs interior data received from elsewhere: taken as is when none is held, otherwise
    /// merged into the existing object by OverwriteWithDataFrom. Each dungeon then runs its
    /// after-deserialization logic against this region; null input changes nothing.
    /// </summary>
    public void UpdateInteriorDataFrom(RegionInteriorData RegionInteriorData)
    {
        if (RegionInteriorData == null)
            return;

        if (interiorData == null)
            interiorData = RegionInteriorData;
        else
            interiorData.OverwriteWithDataFrom(RegionInteriorData);

        for (int i = 0; i < interiorData.DungeonMetadatas.Count; i++)
            interiorData.DungeonMetadatas[i].ProcessAfterDeserializationLogic(this);
    }

    /// <summary>
    /// On the primary-sim process the interior, loaded if needed, is put into Result for sending;
    /// elsewhere the interior carried by Result is installed.
    /// </summary>
    public void EnsureInteriorDataIsAvailableToProcess(AbilityUseResult Result)
    {
        if (World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess())
            Result.RequestedRegionInteriorData = GetInteriorData();
        else
            UpdateInteriorDataFrom(Result.RequestedRegionInteriorData);
    }

    public bool GetDoesThisProcessHaveInteriorDataForThisRegion()
    {
        return !( interiorData == null );
    }
    #endregion

    /// <summary>
    /// Moves the region on the grid. Every region's neighbor cache is cleared, because caches only
    /// fill empty slots and would otherwise keep pointing at this region's old neighbors; the name
    /// and screen rectangle are rebuilt and the world is marked for saving.
    /// </summary>
    public void ChangeWorldMapCoordinate( int NewX, int NewY )
    {
        this.WorldMapCoordinateX = NewX;
        this.WorldMapCoordinateY = NewY;

        this.regionName = "";
        for ( int i = 0; i < World.Instance.AllRegions.Count; i++ )
            World.Instance.AllRegions[i].ResetAdjacentRegionCache();

        this.MarkAsNeedingToBeSavedToDisk();
        this.FinalizeRegionInitialization();
    }

    private void ResetAdjacentRegionCache()
    {
        RegionToNorth = null;
        RegionToSouth = null;
        RegionToEast = null;
        RegionToWest = null;
        RegionToNortheast = null;
        RegionToNorthwest = null;
        RegionToSoutheast = null;
        RegionToSouthwest = null;
        lastRegionCountAtCalculateAdjacentRegions = 0;
    }

    public MacrogameEnvironmentalThreat GetMacrogameEnvironmentalThreatBasedHere()
    {
        return World.Instance.GetEnvironmentalThreatAt( WorldMapCoordinateX, WorldMapCoordinateY );
    }

    #region Overland Map Explorations and Mission Creation
    /// <summary>
    /// Returns 0 when a mission may be generated and 9999 when a one-time secret mission has
    /// already concluded for this chunk ID; with the cooldown ignored it always returns 0.
    /// </summary>
    public int GetMayGenerateAMissionNow(bool IgnoreCooldownTimeBetweenMissions, MissionCreationType CreationType, bool CanOnlyCreateOneSecretMissionEverHere, int ChunkIDIfForSecretMission)
    {
        if (!IgnoreCooldownTimeBetweenMissions)
        {
            long NextSecond = World.Instance.WorldSecondOfLastSecretMissionConclusionByChunkID.GetItemForKey(ChunkIDIfForSecretMission);
            if ( NextSecond == 0 ) //if it doesn't exist, which it won't for fresh ones
                NextSecond = -1; //we want to treat it as if it were -1
            if (CanOnlyCreateOneSecretMissionEverHere && NextSecond > 0)
                return 9999; //we have already had a secret mission run in this region
        }

        return 0;
    }

    public bool GetHasAnyMacrogameLocations()
    {
        if (HasEvilOverlordLair)
            return true;
        return false;
    }

    public ZenmevelPoint GetWorldCoordinatesAsZenmevelPoint()
    {
        return ZenmevelPoint.Create(WorldMapCoordinateX, WorldMapCoordinateY);
    }

    #endregion
    #endregion

    public void ProcessDestructionOfEvilOverlord(AbilityUseResult Result)
    {
    }

    /// <summary>
    /// Corrupted tiles, the overlord's keep and tiles holding the overlord token never help;
    /// otherwise only the listed building types do. IsCurrentlyHelpingPlayer returns the same
    /// value.
    /// </summary>
    public bool IsCapableOfHelpingPlayer
    {
        get
        {
            if ( this.IsCorrupted )
                return false;
            if ( this.HasEvilOverlordLair )
                return false;
            if ( HasOverlordToken )
                return false;

            switch ( TypeData.BuildingType )
            {
                case GeneralBuildingType.Clinic:
                case GeneralBuildingType.Factory:
                case GeneralBuildingType.Farm:
                case GeneralBuildingType.LargeHousing:
                case GeneralBuildingType.HousingThatCannotBeRebuilt:
                case GeneralBuildingType.SalvageYard:
                case GeneralBuildingType.AncientDesertAmplifierTower:
                case GeneralBuildingType.ColdDispersalTransmissionTower:
                case GeneralBuildingType.HeatDispersalTransmissionTower:
                case GeneralBuildingType.IvoryTower:
                case GeneralBuildingType.ThawingMilitaryIndustrialComplex:
                case GeneralBuildingType.DesertPyramid:
                case GeneralBuildingType.GrasslandChateau:
                case GeneralBuildingType.GrasslandCityHall:
                case GeneralBuildingType.AbandonedTownWarehouses:
                case GeneralBuildingType.SwampCastle:
                case GeneralBuildingType.MagicFocalTower:
                case GeneralBuildingType.SwampBelltower:
                case GeneralBuildingType.AbandonedTownWatchtower:
                    return true;
                default:
                    return false;
            }


        }
    }

    public bool IsCurrentlyHelpingPlayer
    {
        get
        {
            return IsCapableOfHelpingPlayer;
        }
    }

    /// <summary>
    /// Sets each region's WorkingInt to its smallest Manhattan distance to any region in
    /// SecondList, ignoring terrain; with an empty SecondList every value stays -1. Example: (0,0)
    /// against (3,1) and (1,1) gets min(4, 2) = 2.
    /// </summary>
    public static void SetWorkingDistanceForAllInFirstListToAnyInSecondList( List<Region> FirstList, List<Region> SecondList )
    {
        for( int i = 0; i < FirstList.Count; i++ )
        {
            Region FirstRegion = FirstList[i];
            FirstRegion.WorkingInt = -1;
            for ( int j = 0; j < SecondList.Count; j++ )
            {
                Region SecondRegion = SecondList[j];
                int Distance = Mat.ManhattanDistance( FirstRegion.WorldMapCoordinateX, FirstRegion.WorldMapCoordinateY,
                    SecondRegion.WorldMapCoordinateX, SecondRegion.WorldMapCoordinateY );
                if ( FirstRegion.WorkingInt == -1 || FirstRegion.WorkingInt > Distance )
                    FirstRegion.WorkingInt = Distance;
            }
        }
    }

    /// <summary>
    /// Fills WorkingInt2 for every region with the cheapest cost to reach Target over cardinal
    /// steps, -1 when unreachable. Each step costs 1, or 100 into a corrupted tile unless pathing
    /// for the overlord or monsters, and impasses can be excluded. From a warp point every other
    /// warp point is reachable for CostOfTraversingWarpPoint. The open list re-adds a region
    /// whenever a cheaper cost turns up, so results settle even with mixed costs.
    /// </summary>
    public static void SetWorkingDistance2ForAllToTarget_DoesActualPathfinding(Region Target, int CostOfTraversingWarpPoint, bool IsOverlordOrMonsterPathing, 
        bool AllowUseOfWarpPoints, bool ExcludeImpasse)
    {
        for (int i = 0; i < World.Instance.AllRegions.Count; i++)
            World.Instance.AllRegions[i].WorkingInt2 = -1;
        Target.WorkingInt2 = 0;

        List<Region> OpenSet = tempList_SetWorkingDistance2ForAllInListToTarget_DoesActualPathfinding;
        OpenSet.Clear();
        OpenSet.Add(Target);
        // Example: Target at (0,0), clean (1,0), corrupted (2,0): (1,0) gets 1 and (2,0) gets 101,
        // or 2 when IsOverlordOrMonsterPathing is true.
        for (int i = 0; i < OpenSet.Count; i++)
        {
            Region Region = OpenSet[i];
            Region.CalculateAdjacentRegions();

            Helper_SetWorkingDistance2ForAllInlistToTarget_ProcessNeighbor(OpenSet, Region, Region.RegionToNorth, IsOverlordOrMonsterPathing, ExcludeImpasse);
            Helper_SetWorkingDistance2ForAllInlistToTarget_ProcessNeighbor(OpenSet, Region, Region.RegionToSouth, IsOverlordOrMonsterPathing, ExcludeImpasse);
            Helper_SetWorkingDistance2ForAllInlistToTarget_ProcessNeighbor(OpenSet, Region, Region.RegionToEast, IsOverlordOrMonsterPathing, ExcludeImpasse);
            Helper_SetWorkingDistance2ForAllInlistToTarget_ProcessNeighbor(OpenSet, Region, Region.RegionToWest, IsOverlordOrMonsterPathing, ExcludeImpasse);
            
            if (AllowUseOfWarpPoints && Region.TypeData.BuildingType == GeneralBuildingType.WarpPoint)
            {
                for (int j = 0; j < World.Instance.AllRegions.Count; j++ )
                {
                    Region Warp = World.Instance.AllRegions[j];
                    if ( Warp.TypeData.BuildingType != GeneralBuildingType.WarpPoint )
                        continue;
                    if ( Warp.RegionPrimaryKeyID == Region.RegionPrimaryKeyID )
                        continue;
                    // Warp tiles already reached as cheaply or cheaper are skipped, and the key
                    // test keeps a warp from linking to itself.
                    if ( Warp.WorkingInt2 != -1 && Warp.WorkingInt2 <= Region.WorkingInt2 + CostOfTraversingWarpPoint )
                        continue; //already have a better path to this
                    Warp.WorkingInt2 = Region.WorkingInt2 + CostOfTraversingWarpPoint;
                    OpenSet.Add( Warp );
                }
            }
        }

        OpenSet.Clear();
    }

    /// <summary>
    /// The cost is charged for the tile being entered. A neighbor is accepted when unreached or
    /// strictly cheaper through Region, then queued so the new cost spreads onward.
    /// </summary>
    private static void Helper_SetWorkingDistance2ForAllInlistToTarget_ProcessNeighbor(List<Region> OpenSet, Region Region, Region Neighbor,
            bool IsOverlordOrMonsterPathing, bool ExcludeImpasse)
    {
        if(Neighbor == null)
            return;
        if (ExcludeImpasse && Neighbor.TypeData.BuildingType == GeneralBuildingType.Impasse)
            return;
        int Cost = Neighbor.IsCorrupted && !IsOverlordOrMonsterPathing ? 100 : 1;
        if (Neighbor.WorkingInt2 != -1 && Neighbor.WorkingInt2 <= Region.WorkingInt2 + Cost)
            return;
        Neighbor.WorkingInt2 = Region.WorkingInt2 + Cost;
        OpenSet.Add(Neighbor);
    }

    /// <summary>
    /// Same cost-relaxing walk as SetWorkingDistance2ForAllToTarget_DoesActualPathfinding, but
    /// eligibility, step cost and the distance store come from the delegates, and there are no warp
    /// links. Target is set to 0 without an eligibility test, while ineligible neighbors are never
    /// entered and keep -1. It uses the same static open list.
    /// </summary>
    public static void FlexibleSetDistanceByPathfinding( Region Target, Region.FlexibleSetDistanceByPathfinding_GetIsRegionEligibile EligibilityDelegate,
        Region.FlexibleSetDistanceByPathfinding_GetRegionCost CostDelegate,
        Region.FlexibleSetDistanceByPathfinding_GetWorkingRegionDistance GetWorkingDistanceDelegate,
        Region.FlexibleSetDistanceByPathfinding_SetWorkingRegionDistance SetWorkingDistanceDelegate )
    {
        for ( int i = 0; i < World.Instance.AllRegions.Count; i++ )
            SetWorkingDistanceDelegate( World.Instance.AllRegions[i], -1 );
        SetWorkingDistanceDelegate( Target, 0 );

        List<Region> OpenSet = tempList_SetWorkingDistance2ForAllInListToTarget_DoesActualPathfinding;
        OpenSet.Clear();
        OpenSet.Add( Target );
        for ( int i = 0; i < OpenSet.Count; i++ )
        {
            Region Region = OpenSet[i];
            Region.CalculateAdjacentRegions();

            for( int j = 0; j < ADJACENT_REGION_COUNT_FOUR_CARDINAL; j++ )
                Helper_FlexibleSetDistanceByPathfinding_ProcessNeighbor( OpenSet, Region, Region.GetAdjacentRegionByPsuedoIndex( j ), 
                    EligibilityDelegate, CostDelegate, GetWorkingDistanceDelegate, SetWorkingDistanceDelegate );
        }

        OpenSet.Clear();
    }
    private static void Helper_FlexibleSetDistanceByPathfinding_ProcessNeighbor( List<Region> OpenSet, Region Region, Region Neighbor,
        Region.FlexibleSetDistanceByPathfinding_GetIsRegionEligibile EligibilityDelegate, Region.FlexibleSetDistanceByPathfinding_GetRegionCost CostDelegate,
        Region.FlexibleSetDistanceByPathfinding_GetWorkingRegionDistance GetWorkingDistanceDelegate, Region.FlexibleSetDistanceByPathfinding_SetWorkingRegionDistance SetWorkingDistanceDelegate )
    {
        if ( Neighbor == null )
            return;
        if ( !EligibilityDelegate( Neighbor ) )
            return;
        int Cost = CostDelegate( Neighbor );
        int RegionCost = GetWorkingDistanceDelegate( Region );
        int NeighborCost = GetWorkingDistanceDelegate( Neighbor );
        if ( NeighborCost != -1 && NeighborCost <= RegionCost + Cost )
            return;
        SetWorkingDistanceDelegate( Neighbor, RegionCost + Cost );
        OpenSet.Add( Neighbor );
    }

    /// <summary>
    /// Manhattan distance from this tile to the region GetNearestRegionThatMeets returns, or
    /// MaxDistanceToReturn when it returns null.
    /// </summary>
    public int GetDistanceToRegionThatMeets(Region.RegionEvaluatorDelegate EvaluatorDelegate, int MaxDistanceToReturn)
    {
        Region Match = GetNearestRegionThatMeets( EvaluatorDelegate, MaxDistanceToReturn );
        if ( Match == null )
            return MaxDistanceToReturn;
        return Mat.ManhattanDistance( this.WorldMapCoordinateX, WorldMapCoordinateY, Match.WorldMapCoordinateX, Match.WorldMapCoordinateY );
    }

    /// <summary>
    /// Breadth-first walk over cardinal neighbors starting at this tile. The first region in that
    /// order that meets the evaluator, or lies at Manhattan distance MaxDistanceToReturn or more,
    /// ends the walk and is returned; null comes back for a null evaluator or after every connected
    /// region was checked. With MaxDistanceToReturn 0, this tile itself is returned at once.
    /// </summary>
    public Region GetNearestRegionThatMeets(Region.RegionEvaluatorDelegate EvaluatorDelegate, int MaxDistanceToReturn)
    {
        if(EvaluatorDelegate == null)
            return null;
        tempList_GetDistanceToRegionThatMeets.Clear();
        tempList_GetDistanceToRegionThatMeets.Add(this);
        for(int i = 0; i < tempList_GetDistanceToRegionThatMeets.Count; i++)
        {
            Region reg = tempList_GetDistanceToRegionThatMeets[i];
            int Distance = Mat.ManhattanDistance(WorldMapCoordinateX, WorldMapCoordinateY,
                reg.WorldMapCoordinateX, reg.WorldMapCoordinateY);
            if (Distance >= MaxDistanceToReturn || EvaluatorDelegate(reg))
            {
                tempList_GetDistanceToRegionThatMeets.Clear();
                return reg;
            }
            reg.CalculateAdjacentRegions();

            Helper_AddNeighborToList(reg.RegionToNorth, tempList_GetDistanceToRegionThatMeets);
            Helper_AddNeighborToList(reg.RegionToSouth, tempList_GetDistanceToRegionThatMeets);
            Helper_AddNeighborToList(reg.RegionToEast, tempList_GetDistanceToRegionThatMeets);
            Helper_AddNeighborToList(reg.RegionToWest, tempList_GetDistanceToRegionThatMeets);
        }
        tempList_GetDistanceToRegionThatMeets.Clear();
        return null;
    }
    /// <summary>
    /// List.Contains keeps each region queued once, at a cost that grows with the list length.
    /// </summary>
    private static void Helper_AddNeighborToList(Region Neighbor, List<Region> List)
    {
        if(Neighbor != null && !List.Contains(Neighbor))
            List.Add(Neighbor);
    }

    /// <summary>
    /// Counts regions, this one included, within Manhattan distance Distance that meet the
    /// evaluator. Regions past the limit are neither counted nor expanded, so with Distance 1 on a
    /// full grid five regions are tested.
    /// </summary>
    public int GetNumberOfRegionsWithinDistanceThatMeet(Region.RegionEvaluatorDelegate EvaluatorDelegate, int Distance)
    { //this uses manhattan distance from this to the other
        int Count = 0;
        if ( EvaluatorDelegate == null )
            return Count;
        tempList_GetDistanceToRegionThatMeets.Clear();
        tempList_GetDistanceToRegionThatMeets.Add( this );
        for ( int i = 0; i < tempList_GetDistanceToRegionThatMeets.Count; i++ )
        {
            Region reg = tempList_GetDistanceToRegionThatMeets[i];
            int RealDistance = Mat.ManhattanDistance( WorldMapCoordinateX, WorldMapCoordinateY,
                reg.WorldMapCoordinateX, reg.WorldMapCoordinateY );
            if ( RealDistance > Distance )
                continue;

            if ( EvaluatorDelegate( reg ) )
                Count++;
            reg.CalculateAdjacentRegions();

            Helper_AddNeighborToList( reg.RegionToNorth, tempList_GetDistanceToRegionThatMeets );
            Helper_AddNeighborToList( reg.RegionToSouth, tempList_GetDistanceToRegionThatMeets );
            Helper_AddNeighborToList( reg.RegionToEast, tempList_GetDistanceToRegionThatMeets );
            Helper_AddNeighborToList( reg.RegionToWest, tempList_GetDistanceToRegionThatMeets );
        }
        tempList_GetDistanceToRegionThatMeets.Clear();
        return Count;
    }

    /// <summary>
    /// Changes the tile type and refreshes what depends on it: every region's outpost value is
    /// reset to -1 for recomputation, shelter is recomputed for all regions within Manhattan
    /// distance 3, and the cached name is cleared. Setting the current type returns at once.
    /// </summary>
    public void SwitchWorldTileTypeTo( WorldMapTileType NewType )
    {
        if (this.TypeData.TileType == NewType)
            return;

        this.TypeData = WorldMapTileTypeData.Lookup[(int)NewType];

        //this will recalc this distance
        for ( int i = 0; i < World.Instance.AllRegions.Count; i++ )
        {
            World.Instance.AllRegions[i].LastEffectiveTurnIncreaseFromNearbyEvilOutposts = -1;
        }

        this.UpdateThisAndAllNearbyCalculatedShelterValues();

        this.regionName = "";
    }

    /// <summary>
    /// Three is the reach of UpdateComputedShelterValues, which takes rings 0 to 3 of neighbor
    /// steps; a step count is never below Manhattan distance, so every region whose shelter could
    /// include this tile gets updated.
    /// </summary>
    public void UpdateThisAndAllNearbyCalculatedShelterValues()
    {
        for ( int i = 0; i < World.Instance.AllRegions.Count; i++ )
        {
            Region worldMapRegion = World.Instance.AllRegions[i];
            if ( Mat.ManhattanDistance(
                this.WorldMapCoordinateX, this.WorldMapCoordinateY,
                worldMapRegion.WorldMapCoordinateX, worldMapRegion.WorldMapCoordinateY ) > 3 )
                continue;
            worldMapRegion.UpdateComputedShelterValues();
        }
    }
    #region NPC
    /// <summary>
    /// Returns the first recruited survivor standing on this tile; NPCs without ally data or in any
    /// other survivor state are skipped.
    /// </summary>
    public NPCStateDescriptor GetNPCHereOrNull()
    {
        for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ )
        {
            NPCStateDescriptor Descriptor = World.Instance.NPCStateDescriptors[i];
            if ( Descriptor.AllyData == null )
                continue;

            switch ( Descriptor.AllyData.SurvivorState )
            {
                case SurvivorState.RecruitedSurvivor:
                    break;
                default:
                    continue;
            }

            if ( Descriptor.AllyData.WorldMapLocation.X != this.WorldMapCoordinateX )
                continue;
            if ( Descriptor.AllyData.WorldMapLocation.Y != this.WorldMapCoordinateY )
                continue;

            return Descriptor;
        }

        return null;
    }
    #endregion
    #region World Map Monsters
    /// <summary>
    /// Returns the first monster on this tile in the world's list order.
    /// </summary>
    public WorldMapMonster GetWorldMapMonsterHereOrNull()
    {
        for ( int i = 0; i < World.Instance.AllWorldMapMonsters.Count; i++ )
        {
            WorldMapMonster Monster = World.Instance.AllWorldMapMonsters[i];

            if ( Monster.WorldMapLocation.X != this.WorldMapCoordinateX )
                continue;
            if ( Monster.WorldMapLocation.Y != this.WorldMapCoordinateY )
                continue;

            return Monster;
        }

        return null;
    }

    #endregion
    #endregion

    #region caching and transition data
    //These values are calculated, and are unlikely to change
    public int CalculatedPositiveShelter = 0;
    /// <summary>
    /// Totals of positive and negative shelter from nearby tiles, rebuilt by
    /// UpdateComputedShelterValues; the wound chance uses their difference.
    /// </summary>
    public int CalculatedNegativeShelter = 0;

    private static readonly List<Region> tempList_UpdateComputedShelterValues = new List<Region>();
    /// <summary>
    /// Spreads outward in rings over cardinal neighbors: ring 0 is this tile at full
    /// ShelterModifier, then halved, quartered and divided by 8 for rings 1 to 3, with integer
    /// division. Positive values count only from uncorrupted tiles; negative ones always count,
    /// stored as a positive total. A corrupted tile gets both totals 0. Example: modifier 10 gives
    /// 10, 5, 2, 1 by ring; modifier −7 adds 7, 3, 1, 0 to the negative total.
    /// </summary>
    public void UpdateComputedShelterValues()
    {
        CalculatedPositiveShelter = 0;
        CalculatedNegativeShelter = 0;

        if ( this.IsCorrupted )
            return;

        tempList_UpdateComputedShelterValues.Clear();
        tempList_UpdateComputedShelterValues.Add( this );
        int StartedAt = 0;
        // Each pass of i handles the tiles added during the previous pass, from StartedAt through
        // Last, and queues their unseen neighbors as the next ring; neighbors queued in the last
        // pass are never evaluated.
        for( int i = 0; i < ADJACENT_REGION_COUNT_FOUR_CARDINAL; i++ )
        {
            int Last = tempList_UpdateComputedShelterValues.Count - 1;
            for ( ; StartedAt <= Last; StartedAt++ )
            {
                Region RegionToEvaluate = tempList_UpdateComputedShelterValues[StartedAt];
                int UseValue;
                switch ( i )
                {
                    case 0:
                        UseValue = RegionToEvaluate.TypeData.ShelterModifier;
                        break;

                    case 1:
                        UseValue = RegionToEvaluate.TypeData.ShelterModifier / 2;
                        break;

                    case 2:
                        UseValue = RegionToEvaluate.TypeData.ShelterModifier / 4;
                        break;

                    case 3:
                    default:
                        UseValue = RegionToEvaluate.TypeData.ShelterModifier / 8;
                        break;
                }
                if ( UseValue > 0 )
                {
                    if ( !RegionToEvaluate.IsCorrupted )
                        CalculatedPositiveShelter += UseValue;
                }
                else if ( UseValue < 0 )
                {
                    CalculatedNegativeShelter -= UseValue;
                }
                RegionToEvaluate.CalculateAdjacentRegions();
                for ( int j = 0; j < ADJACENT_REGION_COUNT_FOUR_CARDINAL; j++ )
                {
                    Region Neighbor = RegionToEvaluate.GetAdjacentRegionByPsuedoIndex( j );
                    if ( Neighbor == null ||
                        tempList_UpdateComputedShelterValues.Contains( Neighbor ) )
                        continue;
                    tempList_UpdateComputedShelterValues.Add( Neighbor );
                }
            }
        }
        
        tempList_UpdateComputedShelterValues.Clear();
    }

    /// <summary>
    /// Bands are upper-inclusive: ≤ −100 Lethal, ≤ −75, ≤ −50, ≤ −25, ≤ 0 VeryRisky, ≤ 25 Risky, ≤
    /// 50 Reasonable, ≤ 75 ModeratelySafe, above 75 Safe. A balance of 0 is VeryRisky and 26 is
    /// Reasonable.
    /// </summary>
    public static ShelterResultCategory GetShelterResultCategoryFromShelterBalance( int ShelterBalance )
    {
        if(ShelterBalance <= -100)
            return ShelterResultCategory.Lethal;
        if ( ShelterBalance <= -75)
            return ShelterResultCategory.ExtremelyDangerous;
        if ( ShelterBalance <= -50)
            return ShelterResultCategory.VeryDangerous;
        if ( ShelterBalance <= -25)
            return ShelterResultCategory.Dangerous;
        if ( ShelterBalance <= 0)
            return ShelterResultCategory.VeryRisky;
        if ( ShelterBalance <= 25)
            return ShelterResultCategory.Risky;
        if ( ShelterBalance <= 50)
            return ShelterResultCategory.Reasonable;
        if ( ShelterBalance <= 75)
            return ShelterResultCategory.ModeratelySafe;
        return ShelterResultCategory.Safe;
    }

    /// <summary>
    /// Base chances fall in steps of about 12.5 from 100 to 0 across the categories; the difficulty
    /// modifier is added and the sum floored at 0, so a modifier of −20 turns Risky's 37 into 17
    /// while Safe stays at 0.
    /// </summary>
    public static int GetBasicWoundChanceFromShelterResultCategory(ShelterResultCategory Category)
    {
        int CalculatedWoundChance;
        switch (Category)
        {
            case ShelterResultCategory.Lethal:
                    CalculatedWoundChance = 100;
                    break;
            case ShelterResultCategory.ExtremelyDangerous:
                CalculatedWoundChance = 87;
                break;
            case ShelterResultCategory.VeryDangerous:
                CalculatedWoundChance = 75;
                break;
            case ShelterResultCategory.Dangerous:
                CalculatedWoundChance = 62;
                break;
            case ShelterResultCategory.VeryRisky:
                CalculatedWoundChance = 50;
                break;
            case ShelterResultCategory.Risky:
                CalculatedWoundChance = 37;
                break;
            case ShelterResultCategory.Reasonable:
                CalculatedWoundChance = 25;
                break;
            case ShelterResultCategory.ModeratelySafe:
                CalculatedWoundChance = 12;
                break;
            case ShelterResultCategory.Safe:
            default:
                CalculatedWoundChance = 0;
                break;
        }
        CalculatedWoundChance += World.Instance.CurrentStrategicDifficulty.WoundChanceFromShelterRollModifier;
        if ( CalculatedWoundChance < 0 )
            CalculatedWoundChance = 0;
        return CalculatedWoundChance;
    }

    /// <summary>
    /// Reset to -1 on every region whenever any tile changes type.
    /// </summary>
    public int LastEffectiveTurnIncreaseFromNearbyEvilOutposts = -1;

    /// <summary>
    /// 1 per tile unless debuffed, in which case the spell's movement cost replaces it.
    /// </summary>
    public int GetMovementCostToEnter()
    {
        if ( DebuffedByOverlordSpellType != OverlordSpellType.None )
        {
            OverlordSpellTypeData OTD = OverlordSpellTypeData.Lookup[(int)DebuffedByOverlordSpellType];
            return OTD.DebuffMovementCost;
        }
        return 1;
    }

    /// <summary>
    /// Turns shelter into a wound chance: the balance is positive minus negative, mapped to a
    /// category and base chance, multiplied by a debuff factor, then scaled by morale. Example:
    /// positive 30 and negative 10 give balance 20, Risky, 37 before modifiers.
    /// </summary>
    public int GetBasicShelterRollWoundChance()
    {
        int RealBalance = this.CalculatedPositiveShelter - this.CalculatedNegativeShelter;
        ShelterResultCategory Category = GetShelterResultCategoryFromShelterBalance( RealBalance );
        int CalculatedWoundChance = GetBasicWoundChanceFromShelterResultCategory( Category );

        if ( DebuffedByOverlordSpellType != OverlordSpellType.None )
            CalculatedWoundChance *= OverlordSpellTypeData.Lookup[(int)DebuffedByOverlordSpellType].DebuffShelterRollDifficultyMultiplier;

        //halved at full morale, and 1% harder per lost point of morale
        FInt MoraleDifficultyMod = FInt.FromParts(0, 500 + ( (100 - World.Instance.CurrentMorale) * 10 ));
        // Under the comment above, morale 100 gives a factor of 0.5 and morale 60 gives 0.9, so a
        // base chance of 50 becomes 25 or 45.
        CalculatedWoundChance = ( CalculatedWoundChance * MoraleDifficultyMod ).IntValue;
        return CalculatedWoundChance;
    }

    /// <summary>
    /// Uncorrupted tiles always qualify; a corrupted one qualifies when any uncorrupted region lies
    /// within the difficulty's Manhattan range, found through
    /// World.Instance.GetFirstRegionThatMeets.
    /// </summary>
    public bool GetIsWithinDeepGateOrStratosphericCitadelActivationRange()
    {
        if ( !this.IsCorrupted )
            return true;

        if ( null != World.Instance.GetFirstRegionThatMeets( delegate( Region RegionToEvaluate )
        {
            if ( RegionToEvaluate.IsCorrupted )
                return false;

            if ( Mat.ManhattanDistance( WorldMapCoordinateX, WorldMapCoordinateY,
                RegionToEvaluate.WorldMapCoordinateX, RegionToEvaluate.WorldMapCoordinateY ) > World.Instance.CurrentStrategicDifficulty.DeepGatesAndCitadelsActivateWhenAtMostThisFarFromPurifiedLand )
                return false;

            return true;
        } ) )
            return true;

        return false;
    }

    /// <summary>
    /// One-way: nothing in this file clears scouting except resync writing the flag directly.
    /// </summary>
    public void FlagAsScouted()
    {
        if ( this.IsScouted )
            return;

        this.isScouted = true;
    }
    #endregion

    #region Resyncing
    /// <summary>
    /// Writes or reads one fixed sequence of fields, so both directions must keep the same order.
    /// Writing begins with the primary key; reading assumes ApplyResyncData already consumed it.
    /// The tile type comes last and on read goes through SwitchWorldTileTypeTo so shelter and name
    /// refresh; other fields are assigned directly, with no scouting or dirty-flag side effects.
    /// </summary>
    public void HandleResyncData( WorldResyncData Result, bool IsWritingInsteadOfReading )
    {

        if ( IsWritingInsteadOfReading )
            Result.OutputBuffer.AddDelimiterAnd( this.RegionPrimaryKeyID );

        if ( IsWritingInsteadOfReading )
            Result.OutputBuffer.AddDelimiterAnd( this.CityHallChargeLevel );
        else
            this.CityHallChargeLevel = Result.InputBuffer.ReadInt32();

        if ( IsWritingInsteadOfReading )
            Result.OutputBuffer.AddDelimiterAnd( (int) this.DebuffedByOverlordSpellType );
        else
            this.DebuffedByOverlordSpellType = (OverlordSpellType) Result.InputBuffer.ReadInt32();

        if ( IsWritingInsteadOfReading )
            Result.OutputBuffer.AddDelimiterAnd( this.HasBeenEnteredByHumanPlayer );
        else
            this.HasBeenEnteredByHumanPlayer = Result.InputBuffer.ReadBool();

        if ( IsWritingInsteadOfReading )
            Result.OutputBuffer.AddDelimiterAnd( this.HasEverHelpedThePlayer );
        else
            this.HasEverHelpedThePlayer = Result.InputBuffer.ReadBool();

        if ( IsWritingInsteadOfReading )
            Result.OutputBuffer.AddDelimiterAnd( this.HasHadHenchmanFight );
        else
            this.HasHadHenchmanFight = Result.InputBuffer.ReadBool();

        if ( IsWritingInsteadOfReading )
            Result.OutputBuffer.AddDelimiterAnd( this.HasOverlordToken );
        else
            this.HasOverlordToken = Result.InputBuffer.ReadBool();

        if ( IsWritingInsteadOfReading )
            Result.OutputBuffer.AddDelimiterAnd( (int) this.HasUnrecruitedSurvivor );
        else
            this.HasUnrecruitedSurvivor = (NPCClassType) Result.InputBuffer.ReadInt32();

        if ( IsWritingInsteadOfReading )
            Result.OutputBuffer.AddDelimiterAnd( this.IsCorrupted );
        else
            this.IsCorrupted = Result.InputBuffer.ReadBool();

        if ( IsWritingInsteadOfReading )
            Result.OutputBuffer.AddDelimiterAnd( this.isScouted );
        else
            this.isScouted = Result.InputBuffer.ReadBool();

        if ( IsWritingInsteadOfReading )
            Result.OutputBuffer.AddDelimiterAnd( this.PerkTokensPickedUpHere );
        else
            this.PerkTokensPickedUpHere = Result.InputBuffer.ReadInt32();

        if ( IsWritingInsteadOfReading )
            Result.OutputBuffer.AddDelimiterAnd( this.RemainingDebuffTurns );
        else
            this.RemainingDebuffTurns = Result.InputBuffer.ReadInt32();

        if ( IsWritingInsteadOfReading )
            Result.OutputBuffer.AddDelimiterAnd( this.WasHitByOverlordThisTurn );
        else
            this.WasHitByOverlordThisTurn = Result.InputBuffer.ReadBool();

        if ( IsWritingInsteadOfReading )
            Result.OutputBuffer.AddDelimiterAnd( (int) this.TypeData.TileType );
        else
        {
            WorldMapTileType NewTileType = (WorldMapTileType) Result.InputBuffer.ReadInt32();
            if(NewTileType != this.TypeData.TileType)
                this.SwitchWorldTileTypeTo(NewTileType);
        }

    }

    /// <summary>
    /// Reads the next region key and hands the rest of the record to the matching region; when no
    /// region in the list has that key, the buffer is left just after the key.
    /// </summary>
    public static void ApplyResyncData( WorldResyncData Result, List<Region> list )
    {
        int RegionPrimaryKeyID = Result.InputBuffer.ReadInt32() ;

        for ( int i = 0; i < list.Count; i++ )
        {
            Region Region = list[i];
            if ( Region.RegionPrimaryKeyID != RegionPrimaryKeyID )
                continue;
            Region.HandleResyncData( Result, false );
            return;
        }
    }
    #endregion
}
