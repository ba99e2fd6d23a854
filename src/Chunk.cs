using System.Collections.Generic;
using System;
using Steamworks;
using Random = System.Random;

using System.IO;
using UnityEngine;

/// <summary>
/// Each instance adds itself to World.Instance.ChunksInMemory when constructed, except in the
/// single-player network case, and carries the keepalive, dump and save flags that decide when it
/// is written out and dropped.
/// </summary>
public class Chunk
{

	/// <summary>
	/// The value SecondsToKeepAlive is reset to each time
	/// EnsureIsInChunksInMemoryListAndRefreshKeepalive runs, including at construction.
	/// </summary>
	public const float SECONDS_TO_KEEP_ALIVE_AFTER_LAST_PLAYER_LEAVES = 5;
	/// <summary>
	/// Written as the payload of section 1 by SerializeTo; OverwriteWithStateFrom reads it back
	/// first and uses it to skip header fields that only older layouts wrote, then returns it so
	/// load initialization knows the version.
	/// </summary>
	public const int CHUNK_SERIALIZATION_VERSION = 18;


	/// <summary>
	/// Every entity in the chunk, in list order; most lookups below scan it linearly and return the
	/// first match, so list order decides which entity wins when several qualify. GameEntitiesByID
	/// is pruned together with it in ProcessSimStep and PerformPostDropToDiskLogic.
	/// </summary>
	public readonly List<GameEntity> GameEntities = new List<GameEntity>();
	/// <summary>
	/// Pixel sizes are the tile sizes shifted left by 6, i.e. 64 pixels per tile: a 30 by 20 chunk
	/// is 1920 by 1280 pixels. Both pairs are set together by InitializeTilesAndSize and by the
	/// section 2 reader, and loops over Tiles rely on the tile pair matching the grid.
	/// </summary>
	public int CurrentWidthInTiles = 1, CurrentHeightInTiles = 1, CurrentWidthInPixels = 1, CurrentHeightInPixels = 1;
	/// <summary>
	/// Seed for everything rebuilt on load rather than stored (layer decorations, entity
	/// non-serialized data, spawn culling); it is saved in the header so a reload rebuilds the same
	/// results.
	/// </summary>
	public int RandomSeedForGeneratingNonSerializedStuff = -1;
	/// <summary>
	/// The sizing constructor sets 100 for ground-level chunks and 0 for all others; it is stored
	/// in the header and read back only from data version 6 on.
	/// </summary>
	public int LightAmountInt = 100;
	/// <summary>
	/// Stored in the header and used when reading to find Region through
	/// World.Instance.GetRegionByPrimaryKeyID.
	/// </summary>
	public int RegionPrimaryKeyID = -1;
	public int ChunkPrimaryKeyID;
	public int LastRecordedGameTurnSinceFirstStarted = -1;

	/// <summary>
	/// Conditions per group of actors, saved in section 11 as a count followed by integer enum
	/// values; the stored order is players, allied minions, non-boss enemies, boss enemies, which
	/// differs from the order of these declarations.
	/// </summary>
	public readonly List<OngoingConditionType> ConditionsAppliedToPlayersInChunk = new List<OngoingConditionType>();
	public readonly List<OngoingConditionType> ConditionsAppliedToEnemyNonBossMonstersInChunk = new List<OngoingConditionType>();
	public readonly List<OngoingConditionType> ConditionsAppliedToEnemyBossMonstersInChunk = new List<OngoingConditionType>();
	public readonly List<OngoingConditionType> ConditionsAppliedToAlliedMinionsInChunk = new List<OngoingConditionType>();

	/// <summary>
	/// Per-chunk timers for world-map threats in range; the primary simulating process rebuilds it
	/// from World.Instance on each load, and it travels only in network data (section 7), never in
	/// disk saves.
	/// </summary>
	public readonly List<ChunkEnvironmentalThreatData> MacrogameEnvironmentalThreats = new List<ChunkEnvironmentalThreatData>();

	/// <summary>
	/// Jagged grid indexed [row][column]; it stays null until InitializeTilesAndSize or section 3
	/// of the stored data fills it, and many scans check for null before walking it.
	/// </summary>
	public Tile[][] Tiles;

	/// <summary>
	/// Set by PerformChunkLoadInitialization when the region, metadata, dungeon node or dungeon
	/// cannot be found; such a chunk skips the rest of initialization and SaveToDisk refuses to
	/// write it.
	/// </summary>
	public bool IsChunkMissingRegionOrMetadataOrDungeonNodeOrDungeon = false;
	/// <summary>
	/// Caches whether CalculateChunkIsInvalid has already scanned the tiles, so the scan runs at
	/// most once; SetChunkInvalid sets it to force the invalid answer.
	/// </summary>
	bool hasCheckedIfChunkIsInvalid = false;
	public bool IsChunkInvalid = false;
	/// <summary>
	/// Set by MarkAsNeedingToBeSavedToDiskASAP and cleared only after SaveToDisk writes the file
	/// without an access error.
	/// </summary>
	public bool NeedsToBeSavedToDiskASAP = false;
	public float SecondsToKeepAlive = SECONDS_TO_KEEP_ALIVE_AFTER_LAST_PLAYER_LEAVES;
	/// <summary>
	/// Most mutating methods test this first and report an assertion failure through
	/// ZenmevelDebugging.ProcessAssertionFailure when it is set.
	/// </summary>
	public bool ShouldBeDumpedFromMemory = false;
	public bool WasJustReceivedFromServerAndShouldBeKeptForProcessChunkSwitch = false;
	/// <summary>
	/// Recomputed by every ProcessSimStep: true unless some player-controlled actor in the chunk
	/// belongs to an unpaused account, so a chunk with no player actors also counts as paused.
	/// While true, ProcessSimStep returns early and UpdateNonSim skips entity and effect updates.
	/// </summary>
	public bool IsChunkSimulationHaltedBecauseAllPlayersPaused = false;
	/// <summary>
	/// Recomputed by every ProcessSimStep: starts true once more than 10 world seconds have passed
	/// since WorldGameSecondAtLoad and turns false as soon as any player-character actor is seen;
	/// while true, only player entities are stepped and updated.
	/// </summary>
	public bool IsChunkSimulationHaltedForNonPlayersDueToNoLivingPlayers = false;
	/// <summary>
	/// Cosmetic effects kept in separate lists; UpdateNonSim drops each one whose update returns
	/// false, and load initialization empties the four effect lists on any process that is not a
	/// multiplayer server.
	/// </summary>
	public readonly List<NonSimEffect> NonSimEffectsBetweenParallax1And2 = new List<NonSimEffect>();
	public readonly List<NonSimEffect> NonSimEffectsBackground = new List<NonSimEffect>();
	public readonly List<NonSimEffect> NonSimEffectsPreCentral = new List<NonSimEffect>();
	public readonly List<NonSimEffect> NonSimEffectsPreForeground = new List<NonSimEffect>();
	public readonly List<NonSimFloatingText> NonSimFloatingTexts = new List<NonSimFloatingText>();
	/// <summary>
	/// AddNonSimLargeDebris appends here, and UpdateNonSim removes a piece once its
	/// RemainingTimeToLive reaches zero or below.
	/// </summary>
	public readonly List<NonSimLargeDebris> CurrentNonSimNonSimLargeDebris = new List<NonSimLargeDebris>();


	#region list generation
	/// <summary>
	/// Maps a seeding type to its seed-spot list and hands back the chunk's own list rather than a
	/// copy, so a caller that edits the result edits the chunk. AbsolutelyAnywhere and any unlisted
	/// type give null, which GetRandomLocationForNewEntityOfType treats as no tile restriction.
	/// </summary>
	public List<Tile> GetTilesToSeedOnForSeedingType( EntitySeedingType SeedingType )
	{
		switch( SeedingType )
		{
			case EntitySeedingType.AbsolutelyAnywhere:
				return null;
			case EntitySeedingType.AnyEntitySurfaceOrUndergroundSeedSpot:
				return entitySeedAllSurfaceOrUndergroundTiles;
			case EntitySeedingType.AnyEntitySurfaceSeedSpot:
				return entitySeedAllSurfaceTiles;
			case EntitySeedingType.AnyEntityUndergroundSeedSpot:
				return entitySeedAllUndergroundTiles;
			case EntitySeedingType.InteractiveEntitySurfaceOrUndergroundSeedSpotOnly:
				return entitySeedInteractiveSurfaceOrUndergroundTiles;
			case EntitySeedingType.InteractiveEntitySurfaceSeedSpotOnly:
				return entitySeedInteractiveSurfaceTiles;
			case EntitySeedingType.InteractiveEntityUndergroundSeedSpotOnly:
				return entitySeedInteractiveUndergroundTiles;
			default:
				return null;
		}
	}
	/// <summary>
	/// The six seed-spot lists behind GetTilesToSeedOnForSeedingType; an empty list makes
	/// GetRandomLocationForNewEntityOfType give up at once with (-1,-1), while a null result from
	/// the mapping means random points anywhere.
	/// </summary>
	public readonly List<Tile> entitySeedAllSurfaceOrUndergroundTiles = new List<Tile>(),
		entitySeedAllSurfaceTiles = new List<Tile>(),
		entitySeedAllUndergroundTiles = new List<Tile>(),
		entitySeedInteractiveSurfaceOrUndergroundTiles = new List<Tile>(),
		entitySeedInteractiveSurfaceTiles = new List<Tile>(),
		entitySeedInteractiveUndergroundTiles = new List<Tile>();
	#endregion

	#region pathing
	/// <summary>
	/// Breadth-first flood from the ending tiles toward StartingTile that writes step counts into
	/// each tile's DistanceFromWorkingTilesNonSim and returns true once the flood reaches the
	/// start. Only tiles within MaxPathingDistance tiles of the pathing entity's collision
	/// rectangle take part. Afterwards GetTileDistance and GetTileDistanceDiagonal can walk from
	/// the start to ever lower neighbours to follow a path. It uses the static frontier lists, so
	/// two floods cannot be interleaved.
	/// </summary>
	public bool FindDistancesFromTilesNonSim( GameEntity PathingEntity, GameEntity TargetEntity, Tile StartingTile, params Tile[] EndingTiles )
	{
		// Only actor types carry MaxPathingDistance, so entities without actor data cannot path
		// and get false.
		if ( PathingEntity == null || PathingEntity.TypeData.ActorSubData == null )
			return false;

		PlayerCollisionType PlayerCollision = PathingEntity.CalculatePlayerCollisionType();
		ZenmevelRectangle PathingRectangle = PathingEntity.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell );
		int MaxPathingDistance = PathingEntity.TypeData.ActorSubData.MaxPathingDistance;
		// Search window in tile coordinates: each pixel edge of the rectangle is shifted right by
		// 6 (a floor division by 64) and widened by the pathing range. E.g. Left 640 with range 5
		// gives MinX 10 - 5 = 5. The window may extend past the grid; SetTileDistance checks the
		// grid bounds separately.
		int MinX = ( PathingRectangle.Left >> 6 ) - MaxPathingDistance;
		int MaxX = ( PathingRectangle.Right >> 6 ) + MaxPathingDistance;
		int MinY = ( PathingRectangle.Top >> 6 ) - MaxPathingDistance;
		int MaxY = ( PathingRectangle.Bottom >> 6 ) + MaxPathingDistance;

		workingTiles.Clear();
		workingTiles2.Clear();

		Tile Tile;
		GameEntity OtherEntity;
		int LowestTopSolidY = 0;
		// Every tile is reset to -1 (not yet reached) and blocked tiles inside the window become
		// -1000, so both the flood and the neighbour lookups treat any negative value as
		// impassable. Tiles outside the window keep -1, and SetTileDistance rejects them by the
		// window bounds.
		for ( int row = 0; row < CurrentHeightInTiles; row++ )
		{
			for ( int col = 0; col < CurrentWidthInTiles; col++ )
			{
				Tile = Tiles[ row ][ col ];
				Tile.DistanceFromWorkingTilesNonSim = -1;
				if ( row < MinY || row > MaxY || col < MinX || col > MaxX )
					continue;

				// A tile is blocked if its layers would stop the entity, or otherwise if any
				// entity standing on it, apart from the pathing entity and the target, would
				// collide with it; leaving the target out lets the target's own tiles be reached.
				if ( Tile.GetBasicWouldEntityCollideWithLayers( PathingEntity.TypeData.CollisionProfile, PlayerCollision, false ) )
					Tile.DistanceFromWorkingTilesNonSim = -1000;
				else if ( Tile.GameEntitiesWithCollisionFootprintOnThisTile != null )
				{
					for ( int i = 0; i < Tile.GameEntitiesWithCollisionFootprintOnThisTile.Count; i++ )
					{
						OtherEntity = Tile.GameEntitiesWithCollisionFootprintOnThisTile[ i ];
						if ( OtherEntity == PathingEntity || OtherEntity == TargetEntity )
							continue;
						if ( PathingEntity.IsValidToCollideWithOtherEntity( OtherEntity, OtherEntity.CurrentLocation, false, CollisionType.WithActor, CollisionFlags.None, ref LowestTopSolidY ) )
						{
							Tile.DistanceFromWorkingTilesNonSim = -1000;
							break;
						}
					}
				}
			}
		}

		workingTiles.Clear();
		workingTiles2.Clear();

		bool FoundStart = false;
		int CurrentDistance = 0;
		// The ending tiles form ring 0; if one of them is the start itself the search succeeds
		// before any expansion. An ending tile already marked -1000 is not seeded, so a blocked
		// goal only helps if another goal reaches the start.
		for ( int i = 0; i < EndingTiles.Length; i++ )
		{
			Tile = EndingTiles[ i ];
			FoundStart = SetTileDistance( Tile.ColumnInChunk, Tile.RowInChunk, StartingTile, CurrentDistance, MinX, MaxX, MinY, MaxY );
			if ( FoundStart )
				break;
		}
		// The ring just built in workingTiles2 becomes the current frontier, and the next ring
		// starts at distance 1.
		SwapWorkingTileLists();
		CurrentDistance++;

		// Each pass expands every frontier tile to its four orthogonal neighbours at
		// CurrentDistance, then moves one step outward; the loop stops when the start is reached
		// or a pass adds no tile, which bounds it by the number of open tiles in the window.
		while ( workingTiles.Count != 0 && !FoundStart )
		{
			for ( int i = 0; i < workingTiles.Count; i++ )
			{
				Tile = workingTiles[ i ];
				FoundStart = SetTileDistance( Tile.ColumnInChunk - 1, Tile.RowInChunk, StartingTile, CurrentDistance, MinX, MaxX, MinY, MaxY );
				if ( FoundStart )
					break;
				FoundStart = SetTileDistance( Tile.ColumnInChunk + 1, Tile.RowInChunk, StartingTile, CurrentDistance, MinX, MaxX, MinY, MaxY );
				if ( FoundStart )
					break;
				FoundStart = SetTileDistance( Tile.ColumnInChunk, Tile.RowInChunk - 1, StartingTile, CurrentDistance, MinX, MaxX, MinY, MaxY );
				if ( FoundStart )
					break;
				FoundStart = SetTileDistance( Tile.ColumnInChunk, Tile.RowInChunk + 1, StartingTile, CurrentDistance, MinX, MaxX, MinY, MaxY );
				if ( FoundStart )
					break;
			}
			if ( FoundStart )
				break;
			CurrentDistance++;
			SwapWorkingTileLists();
		}

		// The shared lists are left empty for the next user; the distances stay written on the
		// tiles for the path walk.
		workingTiles.Clear();
		workingTiles2.Clear();
		return FoundStart;
	}

	/// <summary>
	/// Returns true only when (X, Y) is the start tile, and that test comes before the window, grid
	/// and visited tests, so reaching the start ends the search even when the start tile is blocked
	/// or outside the window. Otherwise an in-range tile still at -1 takes CurrentDistance and
	/// joins the next ring, while blocked and already numbered tiles are left alone; in every such
	/// case it returns false.
	/// </summary>
	public bool SetTileDistance( int X, int Y, Tile StartingTile, int CurrentDistance, int MinX, int MaxX, int MinY, int MaxY )
	{
		if ( StartingTile.RowInChunk == Y && StartingTile.ColumnInChunk == X )
			return true;
		if ( X < MinX || X > MaxX || Y < MinY || Y > MaxY )
			return false;
		if ( X < 0 || X >= CurrentWidthInTiles || Y < 0 || Y >= CurrentHeightInTiles )
			return false;

		Tile Tile = Tiles[ Y ][ X ];
		if ( Tile == null )
			return false;
		if ( Tile.DistanceFromWorkingTilesNonSim != -1 )
			return false;

		Tile.DistanceFromWorkingTilesNonSim = CurrentDistance;
		workingTiles2.Add( Tile );
		return false;
	}

	/// <summary>
	/// Makes the ring just collected the current frontier and empties the other list to collect the
	/// next ring; both lists are shared statics, so the swap is seen by every chunk.
	/// </summary>
	public void SwapWorkingTileLists()
	{
		List<Tile> Swap = workingTiles;
		workingTiles = workingTiles2;
		workingTiles2 = Swap;
		workingTiles2.Clear();
	}

	/// <summary>
	/// Keeps, in lowestP and lowestPValue, the in-grid neighbour with the smallest non-negative
	/// distance seen so far; start lowestPValue above any real distance before the first call.
	/// Unreached (-1) and blocked (-1000) tiles are never chosen.
	/// </summary>
	public void GetTileDistance( int X, int Y, ref Tile lowestP, ref int lowestPValue )
	{
		if ( X < 0 || X >= CurrentWidthInTiles || Y < 0 || Y >= CurrentHeightInTiles )
			return;
		Tile Tile = Tiles[ Y ][ X ];
		if ( Tile.DistanceFromWorkingTilesNonSim >= 0 && Tile.DistanceFromWorkingTilesNonSim < lowestPValue )
		{
			lowestP = Tile;
			lowestPValue = Tile.DistanceFromWorkingTilesNonSim;
		}
	}

	/// <summary>
	/// Same as GetTileDistance for a diagonal neighbour of Source, which is taken only if neither
	/// orthogonal tile the diagonal passes between is blocked, so a path cannot squeeze through the
	/// corner between two walls.
	/// </summary>
	public void GetTileDistanceDiagonal( int X, int Y, ref Tile lowestP, ref int lowestPValue, ref Tile Source )
	{
		if ( X < 0 || X >= CurrentWidthInTiles || Y < 0 || Y >= CurrentHeightInTiles )
			return;
		Tile Tile = Tiles[ Y ][ X ];
		if ( Tile.DistanceFromWorkingTilesNonSim >= 0 && Tile.DistanceFromWorkingTilesNonSim < lowestPValue )
		{
			if ( !IsTileDistanceDiagonalBlocked( Source.ColumnInChunk, Source.RowInChunk, X, Y ) )
			{
				lowestP = Tile;
				lowestPValue = Tile.DistanceFromWorkingTilesNonSim;
			}
		}
	}

	/// <summary>
	/// Returns true when either orthogonal tile between Source and Target is off the grid or has a
	/// negative distance. E.g. from (5,5) to (6,4) it checks (5,4) and (6,5).
	/// </summary>
	public bool IsTileDistanceDiagonalBlocked( int SourceX, int SourceY, int TargetX, int TargetY )
	{
		//the two orthogonal neighbors that a diagonal step passes between
		int VerticalNeighborX = SourceX;
		int VerticalNeighborY = SourceY < TargetY ? SourceY + 1 : SourceY - 1;
		int HorizontalNeighborX = SourceX > TargetX ? SourceX - 1 : SourceX + 1;
		int HorizontalNeighborY = SourceY;

		if ( VerticalNeighborX < 0 || VerticalNeighborY < 0 || VerticalNeighborX >= CurrentWidthInTiles || VerticalNeighborY >= CurrentHeightInTiles )
			return true;
		if ( HorizontalNeighborX < 0 || HorizontalNeighborY < 0 || HorizontalNeighborX >= CurrentWidthInTiles || HorizontalNeighborY >= CurrentHeightInTiles )
			return true;

		return Tiles[ VerticalNeighborY ][ VerticalNeighborX ].DistanceFromWorkingTilesNonSim < 0 || Tiles[ HorizontalNeighborY ][ HorizontalNeighborX ].DistanceFromWorkingTilesNonSim < 0;
	}
	#endregion

	#region chunk flow
	/// <summary>
	/// Shared generator that is reseeded right before each use in this class (the chunk seed for
	/// load-time rebuilding and spawn culling, region values for music), so those results depend on
	/// the seed and the call order inside the method rather than on earlier calls.
	/// </summary>
	public static MersenneTwister workingRandom = new MersenneTwister( 0 );
	/// <summary>
	/// Cached music choice; CheckToSetMusicForChunkEveryFrame only looks up new data and picks a
	/// new track when the wanted music type differs from this one.
	/// </summary>
	public MusicTypeData MusicForChunk = null;
	public int MusicTrackIndexForChunk = 0;
	/// <summary>
	/// ID index used by GetEntityByPrimaryKeyID; ProcessSimStep and PerformPostDropToDiskLogic
	/// remove from it together with GameEntities.
	/// </summary>
	public readonly Dictionary<long, GameEntity> GameEntitiesByID = new Dictionary<long, GameEntity>();
	public ChunkMetadata Metadata = null;
	/// <summary>
	/// Entities waiting for final removal: ProcessSimStep adds those flagged for removal and
	/// finishes each once its death timer reaches 30 seconds or it is only moving to the world map.
	/// </summary>
	public readonly List<GameEntity> GameEntitiesToRemove = new List<GameEntity>();

	/// <summary>
	/// Important note: 0 does NOT mean "unset" - it means that the highest sky tile is at 0
	/// </summary>
	public int LastHighestSkyTileY = 0;
	/// <summary>
	/// Set by CreateBrandNew or looked up from RegionPrimaryKeyID while reading section 2 of the
	/// stored data.
	/// </summary>
	public Region Region = null;
	/// <summary>
	/// Rebuilt at the start of every ProcessSimStep from entities of the windstorm generator and
	/// storm trap types, and emptied when state is overwritten from a buffer.
	/// </summary>
	public readonly List<GameEntity> GameEntitiesThatAreWindstormGenerators = new List<GameEntity>();
	public bool IsDisplayOnlyChunk = false;
	/// <summary>
	/// When true, placement searches may use inaccessible seed spots; while false they are limited
	/// to accessible ones.
	/// </summary>
	public bool HasFinishedBeingGenerated = true;

	/// <summary>
	/// Every chunk built here, except the one made for single-player deserialization of network
	/// data, joins the world's in-memory list with a fresh keepalive.
	/// </summary>
	private Chunk( bool IsActuallyForSinglePlayerTrainingWheelsDeserializationOfResultObject )
	{
		if ( !IsActuallyForSinglePlayerTrainingWheelsDeserializationOfResultObject )
			EnsureIsInChunksInMemoryListAndRefreshKeepalive();
	}
	/// <summary>
	/// The grid is built only when both sizes are positive, so a zero size leaves Tiles null.
	/// Metadata is assigned before GetIsGroundLevelChunk runs, which gives ground-level chunks full
	/// light (100) and every other chunk, including one with no metadata, light 0.
	/// </summary>
	private Chunk( int ChunkPrimaryKeyID, int Width, int Height, ChunkMetadata Metadata ) : this( false )
	{
		this.ChunkPrimaryKeyID = ChunkPrimaryKeyID;
		if ( Width > 0 && Height > 0 )
			InitializeTilesAndSize( Width, Height );

		this.Metadata = Metadata;
		if ( !GetIsGroundLevelChunk() )
			LightAmountInt = 0;
		else
			LightAmountInt = 100;


	}

	/// <summary>
	/// Region must not be null; its key and reference are assigned after the sizing constructor has
	/// finished, so nothing the constructor runs can see them.
	/// </summary>
	public static Chunk CreateBrandNew( int ChunkPrimaryKeyID, int WidthInTiles, int HeightInTiles, ChunkMetadata Metadata, Region Region, bool IsDisplayOnlyChunk )
	{
		return new Chunk( ChunkPrimaryKeyID, WidthInTiles, HeightInTiles, Metadata ) { RegionPrimaryKeyID = Region.RegionPrimaryKeyID, Region = Region, IsDisplayOnlyChunk = IsDisplayOnlyChunk };
	}

	/// <summary>
	/// Sets tile and pixel sizes together (64 pixels per tile) and replaces the whole grid with new
	/// Tile objects, each told its chunk, row and column.
	/// </summary>
	public void InitializeTilesAndSize( int Width, int Height )
	{
		CurrentWidthInTiles = Width;
		CurrentHeightInTiles = Height;
		CurrentWidthInPixels = Width << 6;
		CurrentHeightInPixels = Height << 6;
		Tiles = new Tile[ CurrentHeightInTiles ][];
		for ( int row = 0; row < CurrentHeightInTiles; row++ )
		{
			Tiles[ row ] = new Tile[ CurrentWidthInTiles ];
			for ( int col = 0; col < CurrentWidthInTiles; col++ )
				Tiles[ row ][ col ] = new Tile( this, row, col );
		}
	}

	/// <summary>
	/// Marks the chunk invalid and records the check as done, so later CalculateChunkIsInvalid
	/// calls return true without scanning.
	/// </summary>
	public void SetChunkInvalid()
	{
		hasCheckedIfChunkIsInvalid = true;
		IsChunkInvalid = true;
	}

	/// <summary>
	/// A chunk is invalid if it has no tiles in one direction or if every tile would collide with
	/// the given entity's collision profile. After the size test the answer is computed once, for
	/// whichever entity is asked about first, and cached, so later calls with other entities get
	/// that same answer.
	/// </summary>
	public bool CalculateChunkIsInvalid( GameEntity Entity )
	{
		if ( CurrentWidthInTiles == 0 || CurrentHeightInTiles == 0 )
			return true;
		if ( hasCheckedIfChunkIsInvalid )
			return IsChunkInvalid;

		hasCheckedIfChunkIsInvalid = true;
		PlayerCollisionType PlayerCollision = Entity.CalculatePlayerCollisionType();
		for ( int row = 0; row < CurrentHeightInTiles; row++ )
		{
			for ( int col = 0; col < CurrentWidthInTiles; col++ )
			{
				if ( !Tiles[ row ][ col ].GetBasicWouldEntityCollideWithLayers( Entity.TypeData.CollisionProfile, PlayerCollision, false ) )
				{
					IsChunkInvalid = false;
					return false;
				}
			}
		}
		IsChunkInvalid = true;
		return true;
	}

	/// <summary>
	/// False whenever Metadata, its DungeonNode or that node's Dungeon is missing, so an
	/// incompletely linked chunk counts as not ground level.
	/// </summary>
	public bool GetIsGroundLevelChunk()
	{
		if ( Metadata == null )
			return false;
		if ( Metadata.DungeonNode == null )
			return false;
		if ( Metadata.DungeonNode.Dungeon == null )
			return false;
		return Metadata.DungeonNode.IsGroundLevel;
	}

	/// <summary>
	/// Counts parent dungeons climbed from this chunk's dungeon, stopping at a negative parent ID,
	/// at a parent the region cannot find, after the first parent whose first node is ground level,
	/// or after 100 steps. The ground-level parent is counted before stopping, so a dungeon whose
	/// parent is ground level gives 1, and one with parent ID below 0 gives 0.
	/// </summary>
	public int CalculateDistanceFromGroundLevelDungeon()
	{
		if ( Metadata == null )
			return 0;

		int Distance = 0;
		int ParentDungeonID = Metadata.DungeonNode.Dungeon.ParentDungeonID;
		int SafetyCounter = 0;
		while ( ParentDungeonID >= 0 && SafetyCounter < 100 )
		{
			DungeonMetadata ParentDungeon = Region.FindDungeonByID( ParentDungeonID );
			if ( ParentDungeon == null )
				break;
			Distance++;
			ParentDungeonID = ParentDungeon.ParentDungeonID;
			SafetyCounter++;
			if ( ParentDungeon.DungeonNodeList.Count > 0 && ParentDungeon.DungeonNodeList[ 0 ].IsGroundLevel )
				break;
		}
		return Distance;
	}

	/// <summary>
	/// True whenever CalculateUnexploredDoorsLockedMessageType names a reason; the empty string
	/// means not locked.
	/// </summary>
	public bool CalculateAreUnexploredDoorsLocked( DungeonNode TargetNode )
	{
		return CalculateUnexploredDoorsLockedMessageType( TargetNode ) != "";
	}

	/// <summary>
	/// Returns the language key explaining why doors to unexplored nodes are blocked, or an empty
	/// string. Boss nodes lock while any present boss remains, the crystal blockage room while any
	/// crystal mass is present, and the keep atrium only toward the insurrection members node;
	/// every other node type returns empty.
	/// </summary>
	public string CalculateUnexploredDoorsLockedMessageType( DungeonNode TargetNode )
	{
		if ( Metadata == null )
			return "";

		switch ( Metadata.DungeonNode.NodeType )
		{
			case DungeonNodeType.InteriorHenchmanBoss:
			case DungeonNodeType.InteriorUnexpectedHenchmanBoss:
			case DungeonNodeType.UndergroundHenchmanBoss:
			case DungeonNodeType.UndergroundUnexpectedHenchmanBoss:
			case DungeonNodeType.OverlordKeepOverlordBoss1:
			case DungeonNodeType.OverlordKeepOverlordBoss2:
			case DungeonNodeType.OverlordKeepOverlordBoss3:
				if ( CalculateIsAnyBossInChunk() )
					return "MessageEntranceBlockedByBoss";
				break;
			case DungeonNodeType.OverlordKeepOblivionCrystalBlockageRoom:
				if ( GetCountOfEntitiesOfType( GameEntityType.OblivionCrystalMass, AbsenteeType.FullSimulationChecking ) > 0 )
					return "MessageEntranceBlockedByOblivionCrystalMass";
				break;
			case DungeonNodeType.OverlordKeepAtrium:
				if ( TargetNode != null && TargetNode.NodeType == DungeonNodeType.OverlordKeepInsurrectionMembers )
					return "MessageEntranceBlockedNoReasonGiven";
				break;
		}
		return "";
	}

	/// <summary>
	/// True whenever CalculateAllDoorsLockedMessageType names a reason.
	/// </summary>
	public bool CalculateAreAllDoorsLocked( DungeonNode TargetNode )
	{
		return CalculateAllDoorsLockedMessageType( TargetNode ) != "";
	}

	/// <summary>
	/// Unlike the unexplored-doors check, only the atrium-to-insurrection-members case locks every
	/// door; boss and crystal rooms do not.
	/// </summary>
	public string CalculateAllDoorsLockedMessageType( DungeonNode TargetNode )
	{
		if ( Metadata == null )
			return "";

		if ( Metadata.DungeonNode.NodeType == DungeonNodeType.OverlordKeepAtrium )
		{
			if ( TargetNode != null && TargetNode.NodeType == DungeonNodeType.OverlordKeepInsurrectionMembers )
				return "MessageEntranceBlockedNoReasonGiven";
		}
		return "";
	}

	/// <summary>
	/// A boss is any entity that is not considered absent under FullSimulationChecking, has actor
	/// data and has a BossType other than None.
	/// </summary>
	public bool CalculateIsAnyBossInChunk()
	{
		GameEntity Entity;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
				continue;
			if ( Entity.TypeData.ActorSubData == null || Entity.TypeData.CollisionProfile.BossType == BossType.None )
				continue;
			return true;
		}
		return false;
	}

	/// <summary>
	/// True while any entity not considered absent has a type that counts as a switch for a switch
	/// room.
	/// </summary>
	public bool CalculateIsAtLeastOneUnactivatedSwitchInChunk()
	{
		GameEntity Entity;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
				continue;
			if ( !Entity.TypeData.CountsAsSwitchForSwitchRoom )
				continue;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Counts spell-actor entities, using the LessPessimisticForSimulationWaitsToHearFromServer
	/// absence rule instead of the FullSimulationChecking rule the other counts in this class use.
	/// </summary>
	public int CalculateCountOfUnresolvedSpellsInChunk()
	{
		int count = 0;
		GameEntity Entity;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( !Entity.TypeData.CollisionProfile.IsSpellActorForCollisions )
				continue;
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.LessPessimisticForSimulationWaitsToHearFromServer ) )
				continue;
			count++;
		}
		return count;
	}

	/// <summary>
	/// Same test as CalculateIsAnyBossInChunk.
	/// </summary>
	public bool CalculateIsAtLeastOneBossInChunk()
	{
		GameEntity Entity;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
				continue;
			if ( Entity.TypeData.ActorSubData == null || Entity.TypeData.CollisionProfile.BossType == BossType.None )
				continue;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Picks the chunk's music by precedence: the region's music, falling back to its region-type
	/// data when that is None; in boss chunks a present boss's own music, with some henchmen
	/// switching to the final-fight theme once the crystal is smashed; then the nomad burrow and
	/// robot hacking escape overrides, the latter winning over everything. Servers and chunks
	/// without metadata skip it.
	/// </summary>
	public void CheckToSetMusicForChunkEveryFrame()
	{
		if ( Metadata == null )
			return;
		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
			return;

		MusicType Music = Region.TypeData.MusicType;
		if ( Music == MusicType.None )
			Music = Region.TypeData.RegionTypeData.MusicType;

		if ( Metadata.DungeonNode.IsBossChunk )
		{
			GameEntity Boss = GetFirstBossInChunk( null, AbsenteeType.Display );
			if ( Boss != null && Boss.TypeData.ActorSubData != null && Boss.TypeData.ActorSubData.BossMusicType != MusicType.None )
			{
				Music = Boss.TypeData.ActorSubData.BossMusicType;
				if ( World.Instance.HasOblivionCrystalBeenSmashed )
				{
					switch ( Boss.TypeData.FinalType )
					{
						case GameEntityType.HenchmanFanzara:
						case GameEntityType.HenchmanVorgga:
						case GameEntityType.HenchmanWordrak:
							Music = MusicType.HenchmanFinalFightToDeath;
							break;
						case GameEntityType.HenchmanLilith:
							// HenchmanLilith only switches to the final-fight theme once
							// HasDemonaicaBeenKilled is also set; the other three switch on the
							// crystal alone.
							if ( World.Instance.HasDemonaicaBeenKilled )
								Music = MusicType.HenchmanFinalFightToDeath;
							break;
					}
				}
			}
		}

		if ( Metadata.DungeonNode.NodeType == DungeonNodeType.UndergroundNomadBurrow )
			Music = MusicType.ResistanceBurrow;
		if ( Region.SpecialStatus == RegionSpecialStatus.RobotHackingEscape )
			Music = MusicType.SkelebotHackingEscape;

		// New data is looked up only when the wanted type changes, so the chosen track stays fixed
		// while the per-frame calls keep asking for the same music.
		if ( MusicForChunk == null || MusicForChunk.Type != Music )
		{
			MusicForChunk = MusicTypeData.Lookup[ (int)Music ];
			MusicTrackIndexForChunk = 0;
			if ( MusicForChunk.MusicList.Count > 1 )
			{
				// The track index is seeded from the region key plus its world-map coordinates, so
				// all chunks of one region pick the same track and a revisit repeats it. E.g. key
				// 7 at (3,4) seeds 14.
				workingRandom.ReinitializeWithSeed( Region.RegionPrimaryKeyID + Region.WorldMapCoordinateX + Region.WorldMapCoordinateY );
				MusicTrackIndexForChunk = workingRandom.Next( 0, MusicForChunk.MusicList.Count );
			}
		}
	}

	/// <summary>
	/// Both are set true at the end of every unpaused ProcessSimStep;
	/// ClearAllNonSerializedToDiskEntities resets the sim flag.
	/// </summary>
	public bool HasRunFirstCycleSinceLoadingSim = false;
	public bool HasRunFirstCycleSinceLoadingLocal = false;
	/// <summary>
	/// World second when the chunk first ran an unpaused sim step, 0 until then; the no-players
	/// halt measures 10 seconds from it.
	/// </summary>
	public long WorldGameSecondAtLoad = 0;
	public OtherAnimator RisingLavaBaseAnimator = null, RisingLavaTopAnimator = null;
	/// <summary>
	/// Timer shared by the robot hacking escape spawner and the keep switch-room spawner: -1 means
	/// not started, the first sim step only sets it to 0, and it returns to 0 whenever a spawn is
	/// queued.
	/// </summary>
	public float SecondsSinceLastRobotHackingEscapeMonsterSpawn = -1;
	/// <summary>
	/// Starts true; PerformChunkLoadInitialization returns at once while it is false and clears it
	/// when finished or when bailing out on a broken chunk. OverwriteWithStateFrom sets it again
	/// after reading.
	/// </summary>
	public bool NeedToPerformChunkLoadInitialization = true;
	/// <summary>
	/// Set by every unpaused ProcessSimStep; SaveToDisk writes nothing unless it is true and clears
	/// it after a successful write.
	/// </summary>
	public bool HasRunSimStepSinceLastSave = false;

	/// <summary>
	/// Shared scratch list filled by FillWorkingListWithEntitiesOfType and by the threat shot
	/// logic; its contents only last until the next user clears it.
	/// </summary>
	public static readonly List<GameEntity> workingEntities = new List<GameEntity>();
	/// <summary>
	/// Frontier lists for the pathing flood, also used as scratch by placement, focal-point filling
	/// and spawn culling; being static, only one of these operations can use them at a time across
	/// all chunks.
	/// </summary>
	public static List<Tile> workingTiles = new List<Tile>();
	public static List<Tile> workingTiles2 = new List<Tile>();
	/// <summary>
	/// Things reading from this need to clear it immediately after use, and should not store it past the end of their immediate usage
	/// </summary>
	static readonly List<Tile> tempTileResultList_Tiles = new List<Tile>();
	/// <summary>
	/// Things reading from this need to clear it immediately after use, and should not store it past the end of their immediate usage
	/// </summary>
	static readonly List<GameEntity> tempGameEntityResultList_Entities = new List<GameEntity>();
	/// <summary>
	/// One-shot restriction for the next GetRandomLocationForNewEntityOfType call, filled by the
	/// two Fill...NearFocalPoint methods; that call takes the tiles belonging to its chunk and
	/// clears the list either way.
	/// </summary>
	public static List<Tile> TilesNearFocalPoint = new List<Tile>();
	/// <summary>
	/// When true, GetIsValidLocationForExistingEntity logs the entity type and the row and column
	/// of the tile it collided with.
	/// </summary>
	public static bool AllowDebugOutputOfCheckIsValid = false;
	/// <summary>
	/// Stamp written onto entities during collision scans so an entity reached through several
	/// tiles is tested once per scan; each scan increments it, wrapping to 0 above 20,000,000.
	/// </summary>
	static int ChunkToEntityCollisionCheckCycleNonSim = 0;


	/// <summary>
	/// Rebuilds everything not stored and applies load-time rules; it must run once after creation
	/// or deserialization before the chunk is simulated. The order is: resolve metadata (a broken
	/// chunk bails out), drill top-solid layers under entities that clear them, group and link
	/// cross-tile layers, rebuild tile, layer and entity caches from the chunk seed, restore
	/// crates, set music, place NPCs per node type, reset stamina and AI, rebuild threats, then
	/// remove misplaced entities and build level overrides and extended collision types.
	/// </summary>
	public void PerformChunkLoadInitialization( bool IsFromTheNetwork, int LoadedChunkVersion )
	{

		if ( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "PerformChunkLoadInitialization: this's ShouldBeDumpedFromMemory flag is set!" );


		if ( !NeedToPerformChunkLoadInitialization )
		{	// no need - it's already been done
			return;
		}

		// Metadata is looked up again from the region by chunk ID, replacing whatever the
		// constructor stored; any missing link marks the chunk broken.
		if ( Region == null )
			IsChunkMissingRegionOrMetadataOrDungeonNodeOrDungeon = true;
		else
		{
			Metadata = Region.FindMetadataForChunkID( ChunkPrimaryKeyID );
			if ( Metadata == null )
				IsChunkMissingRegionOrMetadataOrDungeonNodeOrDungeon = true;
			else if ( Metadata.DungeonNode == null )
				IsChunkMissingRegionOrMetadataOrDungeonNodeOrDungeon = true;
			else if ( Metadata.DungeonNode.Dungeon == null )
				IsChunkMissingRegionOrMetadataOrDungeonNodeOrDungeon = true;
		}

		// A client tells the local player the chunk is invalid and sends the controlled entity
		// back to the world map; the flag is cleared in either case so the bail-out does not
		// repeat.
		if ( IsChunkMissingRegionOrMetadataOrDungeonNodeOrDungeon )
		{
			if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
			{
				ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue( "InvalidChunk" ), ColorMath.LightRed );
				Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TryToUseChunkTransitionAbility( AbilityType.ExitToWorldMapChunk, null, -1, -1, false, false, true );
			}

			NeedToPerformChunkLoadInitialization = false;
			return;
		}


		if ( !IsFromTheNetwork )
		{
			UpgradeOldChunk( LoadedChunkVersion );
		}

		// Only when this process is the primary simulator of the macrogame: any top-solid-only
		// layer on a tile covered by an entity whose type clears top-solid tiles behind itself is
		// drilled out, which changes the tile data that will be saved.
		if ( World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
		{
			if ( Tiles != null )
			{
				for ( int row = 0; row < CurrentHeightInTiles; row++ )
				{
					for ( int col = 0; col < CurrentWidthInTiles; col++ )
					{
						Tile Tile = Tiles[row][col];
						if ( Tile.GameEntitiesWithCollisionFootprintOnThisTile == null || Tile.GameEntitiesWithCollisionFootprintOnThisTile.Count == 0 )
							continue;

						for(int i = 0; i < Tile.GameEntitiesWithCollisionFootprintOnThisTile.Count; i++ )
						{
							if ( Tile.GameEntitiesWithCollisionFootprintOnThisTile[i].TypeData.ClearsAnyTopSolidTilesBehindSelf )
							{
								for(int j = 0; j < Tile.LayersThatCanIncludeNulls.Length; j++ )
								{
									TileLayer Layer = Tile.LayersThatCanIncludeNulls[j];
									if (Layer != null && Layer.TypeData.CollisionProfile.IsTopSolidOnly)
										Tile.DrillOutLayer( Layer );
								}
							}
						}
					}
				}
			}
		}

		// CombineCrossTileLayersFromUpperLeft writes the cross-tile parent data and
		// HandleAllTileNonSerializedLinking then gives every tile the grid; both return early on a
		// multiplayer server.
		CombineCrossTileLayersFromUpperLeft();
		HandleAllTileNonSerializedLinking();
		// Reseeded once, after which tiles, layers and entities draw from the same generator in
		// grid and list order; the same stored chunk therefore rebuilds the same decorations, and
		// reordering these loops changes the results.
		workingRandom.ReinitializeWithSeed( RandomSeedForGeneratingNonSerializedStuff );

		if ( Tiles != null )
		{
			for ( int row = 0; row < CurrentHeightInTiles; row++ )
			{
				for ( int col = 0; col < CurrentWidthInTiles; col++ )
				{
					Tile Tile = Tiles[row][col];
					Tile.RecreateNonSerializedData();
					for(int layerIndex = 0; layerIndex < Tile.LayersThatCanIncludeNulls.Length; layerIndex++ )
					{
						TileLayer Layer = Tile.LayersThatCanIncludeNulls[layerIndex];
						if( Layer != null ) {
							Layer.ConstructNonSerializedData(workingRandom, Tiles, CurrentWidthInTiles, CurrentHeightInTiles);
							// Minimap flags are only ever turned on here, so a tile counts as
							// blocked or shaded if any one of its layers says so.
							if ( Layer.TypeData.CountsAsBlockedOnMinimap )
								Tile.BaseCountsAsBlockedOnMinimap = true;
							if ( Layer.TypeData.CountsAsLightShadingOnMinimap )
								Tile.BaseCountsAsLightShadingOnMinimap = true;
						}
					}
				}
			}
		}
		MapGenerator.Instance.AutodetectTilesWithoutLight( this );

		// Entity caches and spatial partitioning are rebuilt after the tile pass, using the same
		// reseeded generator.
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			GameEntity Entity = GameEntities[ i ];
			Entity.ConstructNonSerializedData( workingRandom, RandomSeedForGeneratingNonSerializedStuff );
			Entity.RefreshSpatialPartitioning();
		}


		// Crates are handled only for disk loads with tiles and a region, on a process that is not
		// a multiplayer client. In a robot hacking escape region every entity of the region's
		// crate type is detached; elsewhere every Crate-behavior tile without a crate of that type
		// on it gets a new one, so no crate tile stays empty after a load.
		if ( Tiles != null && !IsFromTheNetwork && Region != null && Game.Instance.ProcessMode != ProcessMode.MultiplayerClient )
		{
			GameEntityType CrateType = Region.TypeData.RegionTypeData.CrateType;
			var CrateTypeData = GameEntityTypeData.Lookup[ (int)CrateType ];
			bool IsRobotRegion = Region.SpecialStatus == RegionSpecialStatus.RobotHackingEscape;
			if ( IsRobotRegion )
			{
				// Runs from the end so entries are not skipped if detaching takes the entity out
				// of GameEntities.
				for ( int i = GameEntities.Count - 1; i >= 0; i-- )
				{
					GameEntity Entity = GameEntities[ i ];
					if ( Entity.TypeData.FinalType == CrateType )
						Entity.SetCurrentChunk( null, false, false );
				}
			}
			else
			{
				bool AlreadyHasEntity = false;
				for ( int row = 0; row < CurrentHeightInTiles; row++ )
				{
					for ( int col = 0; col < CurrentWidthInTiles; col++ )
					{
						Tile Tile = Tiles[ row ][ col ];
						switch ( Tile.BehaviorType )
						{
							case TileBehaviorType.Crate:
								AlreadyHasEntity = false;
								if ( Tile.GameEntitiesWithCollisionFootprintOnThisTile != null )
								{
									for ( int i = 0; i < Tile.GameEntitiesWithCollisionFootprintOnThisTile.Count; i++ )
									{
										GameEntity Crate = Tile.GameEntitiesWithCollisionFootprintOnThisTile[i];
										if( Crate.TypeData.FinalType == CrateType)
										{
											AlreadyHasEntity = true;
											break;
										}
									}
								}
								if ( !AlreadyHasEntity )
								{
									// The new crate stands at the tile's lower central seed spot
									// raised by its type's seeding offset, with the collision test
									// skipped.
									ResultGenerationOnly_AddNewEntity( CrateType, Tile.CalculateEntityLowerCentralSeedSpot( CrateTypeData.OffsetAboveTileLevelWhenSeeding ), 1f, Configuration.PermanentRandom, CreationCollision.SkipBecauseAlreadyTested, -1 );
								}
								break;
						}
					}
				}
			}
		}
		// Processes other than a multiplayer server drop leftover cosmetic effects and pick music
		// straight away.
		if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
		{
			NonSimEffectsBetweenParallax1And2.Clear();
			NonSimEffectsBackground.Clear();
			NonSimEffectsPreCentral.Clear();
			NonSimEffectsPreForeground.Clear();

			CheckToSetMusicForChunkEveryFrame();
		}

		// The rules below change stored state, so they run only on the primary simulating process.
		if ( World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
		{
			if( Region != null )
			{
				// A sunny warm-sky region is switched to the sunny-becomes-rain-left weather and
				// marked for saving; once switched, this test no longer matches on later loads.
				if( Region.SkyTypeData != null && Region.SkyTypeData.Type == SkyType.WarmAreaSunny && Region.WeatherTypeData.Type != WeatherType.SunnyBecomesRainLeft )
				{
					Region.WeatherTypeData = WeatherTypeData.Lookup[(int)WeatherType.SunnyBecomesRainLeft];
					Region.MarkRegionAsNeedingToBeSavedToDisk();
				}
			}

			// Metadata and its DungeonNode are dereferenced freely from here on, which the earlier
			// bail-out makes possible.
			switch ( Metadata.DungeonNode.NodeType )
			{
				case DungeonNodeType.UndergroundNomadBurrow:
				{
					// Every survivor not in the NotSurvivor, UnrecruitedSurvivor or
					// RecruitedButDeadSurvivor states whose world-map location is this region and
					// who is not player-controlled is moved onto a different special goodie 4
					// tile; once those tiles run out the rest stay where they are.
					List<Tile> specialSpawnTiles = new List<Tile>();
					for ( int row = 0; row < CurrentHeightInTiles; row++ )
					{
						for ( int col = 0; col < CurrentWidthInTiles; col++ )
						{
							Tile Tile = Tiles[row][col];
							switch ( Tile.BehaviorType )
							{
								case TileBehaviorType.EntitySpecialGoodie4:
									specialSpawnTiles.Add( Tile );
									break;
							}
						}
					}
					int index = 0;
					for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ )
					{
						if ( specialSpawnTiles.Count == 0 )
							break;
						NPCStateDescriptor NPC = World.Instance.NPCStateDescriptors[i];
						if ( NPC.AllyData == null )
							continue;
						switch ( NPC.AllyData.SurvivorState )
						{
							case SurvivorState.NotSurvivor:
							case SurvivorState.UnrecruitedSurvivor:
							case SurvivorState.RecruitedButDeadSurvivor:
								continue;
						}
						if ( NPC.AllyData.WorldMapLocation.X != Region.WorldMapCoordinateX )
							continue;
						if ( NPC.AllyData.WorldMapLocation.Y != Region.WorldMapCoordinateY )
							continue;
						if ( World.Instance.GetPlayerControllingEntity( NPC.Entity ) != null )
							continue;

						// Drawn from the permanent generator rather than the chunk seed, so
						// placement varies between loads; removing the tile keeps two survivors
						// off one spot.
						index = Configuration.PermanentRandom.Next(0, specialSpawnTiles.Count );
						Tile SpecialTile = specialSpawnTiles[ index ];
						specialSpawnTiles.RemoveAt( index );

						ZenmevelPoint Location = SpecialTile.CalculateEntityLowerCentralSeedSpot( 1 );
						NPC.Entity.SetCurrentChunk( this, false, false );
						// Collision is skipped, so a survivor can be placed overlapping another
						// entity.
						NPC.Entity.SetCurrentLocation( Location, CollisionType.SkipCollision, false );
						NPC.Entity.RefreshSpatialPartitioning();
					}
					break;
				}
				// Only before the world map has ever been visited: the first four NPC descriptors
				// by index go to special goodie tiles 1 to 4 and each gets a random line from the
				// matching InsurrectionMember dialogue folder; an NPC whose tile is missing stays
				// where it was.
				case DungeonNodeType.OverlordKeepInsurrectionMembers:
				{
					if ( World.Instance.HasWorldMapEverBeenVisited == false ) //new game only
					{
						DialogueEntry isMemberDialogue = null;
						for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count && i < 4; i++ )
						{
							NPCStateDescriptor NPC = World.Instance.NPCStateDescriptors[i];
							if ( World.Instance.GetPlayerControllingEntity( NPC.Entity ) != null || NPC.Entity == null )
								continue;
							Tile SpecialTile = null;
							isMemberDialogue = null;
							switch ( i )
							{
								case 0:
									SpecialTile = FindFirstTileWithBehaviorType( TileBehaviorType.EntitySpecialGoodie1 );
									isMemberDialogue = new DialogueEntry();
									// The English dialogue files are read from disk every time
									// this runs.
									isMemberDialogue.ReadDialogueFilesInSubdirectory( "InsurrectionMember1", "en", false );
									break;
								case 1:
									SpecialTile = FindFirstTileWithBehaviorType( TileBehaviorType.EntitySpecialGoodie2 );
									isMemberDialogue = new DialogueEntry();
									isMemberDialogue.ReadDialogueFilesInSubdirectory( "InsurrectionMember2", "en", false );
									break;
								case 2:
									SpecialTile = FindFirstTileWithBehaviorType( TileBehaviorType.EntitySpecialGoodie3 );
									isMemberDialogue = new DialogueEntry();
									isMemberDialogue.ReadDialogueFilesInSubdirectory( "InsurrectionMember3", "en", false );
									break;
								case 3:
									SpecialTile = FindFirstTileWithBehaviorType( TileBehaviorType.EntitySpecialGoodie4 );
									isMemberDialogue = new DialogueEntry();
									isMemberDialogue.ReadDialogueFilesInSubdirectory( "InsurrectionMember4", "en", false );
									break;
							}
							if ( SpecialTile != null )
							{
								NPC.Entity.SetCurrentChunk( this, false, false );
								ZenmevelPoint Location = SpecialTile.CalculateEntityLowerCentralSeedSpot( 1 );
								// Unlike the survivors above, these are placed with actor
								// collision.
								NPC.Entity.SetCurrentLocation( Location, CollisionType.WithActor, false );
								NPC.Entity.RefreshSpatialPartitioning();
								if ( NPC.Entity.CharacterInstanceSubData != null && isMemberDialogue != null )
								{
									//Set the Dialogue
									string dialogueToUse = "";
									// An empty dialogue folder still assigns a dialogue, with an
									// empty string.
									if ( isMemberDialogue.PossibleDialogueStrings.Count > 0 )
										dialogueToUse = isMemberDialogue.PossibleDialogueStrings[Configuration.PermanentRandom.Next( 0, isMemberDialogue.PossibleDialogueStrings.Count )];
									else
										dialogueToUse = "";
									NPC.Entity.CharacterInstanceSubData.CurrentDialogue = DialogueString.Create( DialogueTopic.GeneralForNPCType, dialogueToUse );
								}
							}
						}
					}
					break;
				}
				// Evil crates in this room start at 33% stamina on every load.
				case DungeonNodeType.OverlordKeepFirstCratesRoom:
				{
					for ( int i = 0; i < GameEntities.Count; i++ )
					{
						GameEntity Entity = GameEntities[ i ];
						if ( Entity.TypeData.FinalType == GameEntityType.CrateEvil )
							Entity.SetStaminaToPercent( 0.33f );
					}
					break;
				}
				default:
					break;
			}

			bool HasLoggedAtLeastOneType = false;

			// Present, living monster spawners and bosses are restored to true maximum stamina,
			// and every present living actor with both instance and type actor data gets a fresh
			// random behavior pattern from its type.
			for ( int i = 0; i < GameEntities.Count; i++ )
			{
				GameEntity Entity = GameEntities[ i ];
				if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) || Entity.CurrentStamina <= 0 )
					continue;
				if ( Entity.TypeData.ActorSubData != null && (int)Entity.TypeData.ActorSubData.MonsterSpawnerType > 0 )
				{
					Entity.SetStaminaToTrueMax();
				}
				else if ( Entity.TypeData.ActorSubData != null && Entity.TypeData.CollisionProfile.BossType != BossType.None )
					Entity.SetStaminaToTrueMax();

				if ( Entity.ActorInstanceSubData != null && Entity.TypeData.ActorSubData != null )
				{
					HasLoggedAtLeastOneType = false;

					if( Entity.TypeData.ActorSubData != null )
						HasLoggedAtLeastOneType = !(Entity.TypeData.CollisionProfile.BossType == BossType.None);

					Entity.ActorInstanceSubData.aiCurrentBehavior = Entity.TypeData.ActorSubData.GetRandomBehaviorPattern( this, Entity );


				}
			}
			// Threats are rebuilt on every load instead of restored. Outside the game-start state,
			// ground-level chunks that are neither tutorial nor test take each world threat whose
			// Manhattan world-map distance is within its range, with its full initial reload
			// delay. E.g. a threat at (2,3) with range 2 reaches a region at (3,4), distance 2,
			// but not (4,4), distance 3.
			MacrogameEnvironmentalThreats.Clear();
			if( Game.Instance.RunStatus != RunStatus.GameStart ) {
				if ( Metadata.DungeonNode.IsGroundLevel && !Metadata.DungeonNode.IsTutorialChunk && !Metadata.IsTestChunk )
				{
					for ( int i = 0; i < World.Instance.MacrogameEnvironmentalThreats.Count; i++ )
					{
						MacrogameEnvironmentalThreat Threat = World.Instance.MacrogameEnvironmentalThreats[ i ];
						if ( Mat.ManhattanDistance( ZenmevelPoint.Create( Region.WorldMapCoordinateX, Region.WorldMapCoordinateY ), Threat.WorldMapCoordinates ) > Threat.TypeData.RangeInWorldMapDistance )
							continue;
						ChunkEnvironmentalThreatData ThreatChunkData = ChunkEnvironmentalThreatData.Create( Threat );
						ThreatChunkData.RemainingReloadSeconds = Threat.TypeData.InitialReloadSeconds;
						MacrogameEnvironmentalThreats.Add( ThreatChunkData );
					}
				}

				MacrogameEnvironmentalThreatType ThreatType = MacrogameEnvironmentalThreatType.None;
				if ( ThreatType != MacrogameEnvironmentalThreatType.None )
				{
					MacrogameEnvironmentalThreat Threat = MacrogameEnvironmentalThreat.CreateBrandNew( ThreatType );
					ChunkEnvironmentalThreatData ThreatChunkData = ChunkEnvironmentalThreatData.Create( Threat );
					ThreatChunkData.RemainingReloadSeconds = Threat.TypeData.InitialReloadSeconds;
					MacrogameEnvironmentalThreats.Add( ThreatChunkData );
				}
			}

		}

		NeedToPerformChunkLoadInitialization = false;

		//this must be done after the normal initialization - it's just not super worried about the rest of the ordering
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			// Rendering skip state and level overrides are computed for every entity, including
			// ones removed just below.
			GameEntity Entity = GameEntities[ i ];
			Entity.CalculateShouldSkipRendering();
			Entity.SetStatsAndOverridingLevelIfNeeded();

			if ( Entity.PlayerCharacterInstanceSubData != null )
			{	//shouldn't be possible, but in case a crash report somehow reveals it to not be the case, just don't let the player be nowhere
				// A non-positive X is the unplaced marker used throughout this class, so a player
				// entity there is moved to a valid spot.
				if( Entity.CurrentLocation.X <= 0 )
					Entity.FindValidLocationIfInvalidAndPlayer();
			}
		}

		if ( World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
		{
			//now, loop through everything that's in this, with standard non-nested for loops, and remove everything that shouldn't be there
			for ( int i = GameEntities.Count - 1; i >= 0; i-- )
			{
				GameEntity Entity = GameEntities[ i ];

				if ( Entity.PlayerCharacterInstanceSubData != null )
					continue;

				// Non-player entities at a non-positive coordinate, or of a type that
				// self-destructs off solid ground and is not standing on it, are removed from
				// existence; the loop runs backwards so removals do not skip entries.
				if ( Entity.CurrentLocation.X <= 0 || Entity.CurrentLocation.Y <= 0 )
					Entity.RemoveFromExistence();
				else if ( Entity.TypeData.SelfDestructsIfNotStandingOnSolidGround && !Entity.CalculateIsStandingOnSolidGroundForRemovalPurposes() )
					Entity.RemoveFromExistence();
			}
		}

		// Level overrides are refreshed once more after removals, then extended collision types
		// are derived from the finished tile layers.
		CheckEntityOverridingLevels();
		InitializeTileExtendedCollisionTypes();
	}
	/// <summary>
	/// Row-major scan, so the topmost then leftmost matching tile wins; null when Tiles is null or
	/// nothing matches.
	/// </summary>
	public Tile FindFirstTileWithBehaviorType( TileBehaviorType Behavior )
	{
		if ( Tiles != null )
		{
			for ( int row = 0; row < CurrentHeightInTiles; row++ )
			{
				for ( int col = 0; col < CurrentWidthInTiles; col++ )
				{
					Tile Tile = Tiles[ row ][ col ];
					if ( Tile.BehaviorType == Behavior )
						return Tile;
				}
			}
		}
		return null;
	}
	/// <summary>
	/// Drills out the layer at index 1 of every tile whose BGForward layer is top-solid-only.
	/// </summary>
	public void StripOutLadders()
	{
		if ( Tiles != null )
		{
			for ( int row = 0; row < CurrentHeightInTiles; row++ )
			{
				for ( int col = 0; col < CurrentWidthInTiles; col++ )
				{
					Tile Tile = Tiles[ row ][ col ];
					if( Tile.GetLayerTypeData(TileLayerFunction.BGForward).CollisionProfile.IsTopSolidOnly )
						Tile.DrillOutLayerAtIndex( 1, true );
				}
			}
		}
	}
	/// <summary>
	/// Removes every entity of the listed crate types from existence, scanning backwards so
	/// removals do not skip entries; invisible single-tile boss blockers and every unlisted type
	/// are kept.
	/// </summary>
	public void StripOutCrates()
	{
		if ( GameEntities != null )
		{
			for ( int i = GameEntities.Count - 1; i >= 0; i-- )
			{
				GameEntity Entity = GameEntities[ i ];
				switch ( Entity.TypeData.FinalType )
				{
					case GameEntityType.CrateAncientMossy:
					case GameEntityType.CrateLava:
					case GameEntityType.CrateModern:
					case GameEntityType.CrateTheDeep:
					case GameEntityType.CrateSwamp:
					case GameEntityType.CrateSteampunk:
					case GameEntityType.CrateIceAge:
					case GameEntityType.CrateFuturistic:
					case GameEntityType.CrateAncient:
					case GameEntityType.CrateElegantBlack:
					case GameEntityType.CrateElegantWhite:
					case GameEntityType.CrateEvil:
					case GameEntityType.CrateThawing:
						Entity.RemoveFromExistence();
						break;
					case GameEntityType.InvisibleSingleTileBossBlocker:
						break;
				}
			}
		}
	}

	/// <summary>
	/// Warms up the images of every tile, entity and threat plus the region's in-chunk images;
	/// servers skip it, and Region must be set.
	/// </summary>
	public void PreloadChunkImages()
	{
		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
			return;

		if ( Tiles != null )
		{
			for ( int row = 0; row < CurrentHeightInTiles; row++ )
			{
				for ( int col = 0; col < CurrentWidthInTiles; col++ )
				{
					Tiles[row][col].PreloadAllImages();
				}
			}
		}

		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			GameEntities[ i ].PreloadAllImages();
		}
		for ( int i = 0; i < MacrogameEnvironmentalThreats.Count; i++ )
		{
			MacrogameEnvironmentalThreats[ i ].PreloadAllImages();
		}

		Region.PreloadAllInChunkImages();
	}
	#endregion

	#region serialization
	/// <summary>
	/// Writes the chunk as delimited sections, each led by its ordinal: 1 version, 2 header, 3
	/// tiles row by row, 4 entity count then entities, 7 threats (network only), 8 game turn, 11
	/// the four condition lists, and -1 to end. OverwriteWithStateFrom dispatches on the same
	/// ordinals, so adding a field means adding a section here and a matching case there.
	/// </summary>
	public void SerializeTo( ZenmevelSerializationBuffer OutputBuffer, bool IsForSendingOverNetwork )
	{

		if ( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "SerializeTo: this's ShouldBeDumpedFromMemory flag is set!" );

		// The version is written first so the reader has it before section 2, whose layout depends
		// on it.
		OutputBuffer.Add( 1 ).AddDelimiterAnd( CHUNK_SERIALIZATION_VERSION );
		// Header order must match the section 2 reader: chunk key, width, height, seed, region
		// key, light.
		OutputBuffer.AddDelimiterAnd( 2 ).AddDelimiterAnd( ChunkPrimaryKeyID ).AddDelimiterAnd( CurrentWidthInTiles ).AddDelimiterAnd( CurrentHeightInTiles ).AddDelimiterAnd( RandomSeedForGeneratingNonSerializedStuff ).AddDelimiterAnd( RegionPrimaryKeyID ).AddDelimiterAnd( LightAmountInt );
		OutputBuffer.AddDelimiterAnd( 3 );
		// Each tile is preceded by a delimiter and written row by row, the order the section 3
		// reader rebuilds rows in.
		if ( Tiles != null )
		{
			for ( int row = 0; row < CurrentHeightInTiles; row++ )
			{
				for ( int col = 0; col < CurrentWidthInTiles; col++ )
				{
					OutputBuffer.AddDelimiter();
					Tiles[ row ][ col ].SerializeTo( OutputBuffer );
				}
			}
		}
		OutputBuffer.AddDelimiterAnd( 4 );

		//must get count first
		GameEntity Entity;
		// The count is written before the records because the reader loops exactly that many
		// times, so both passes apply the same filter to keep the count and the records in step.
		int count = 0;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];

			if ( !GetShouldEntityBeSerialized( Entity, IsForSendingOverNetwork ) )
				continue;
			count++;
		}

		OutputBuffer.AddDelimiterAnd( count );
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( !GetShouldEntityBeSerialized( Entity, IsForSendingOverNetwork ) )
				continue;
			OutputBuffer.AddDelimiter();
			Entity.SerializeTo( OutputBuffer, IsForSendingOverNetwork );
		}
		// Threats are only sent over the network; a disk load rebuilds them in
		// PerformChunkLoadInitialization instead.
		if ( IsForSendingOverNetwork )
		{
			OutputBuffer.AddDelimiterAnd( 7 );
			OutputBuffer.AddDelimiterAnd( MacrogameEnvironmentalThreats.Count );
			for ( int i = 0; i < MacrogameEnvironmentalThreats.Count; i++ )
			{
				OutputBuffer.AddDelimiter();
				MacrogameEnvironmentalThreats[ i ].Threat.SerializeTo( OutputBuffer );
			}
		}

		OutputBuffer.AddDelimiterAnd( 8 );
		OutputBuffer.AddDelimiterAnd( LastRecordedGameTurnSinceFirstStarted );

		// Section 11 holds players, allied minions, non-boss enemies, then boss enemies, each as a
		// count followed by integer enum values.
		OutputBuffer.AddDelimiterAnd( 11 );
		OutputBuffer.AddDelimiterAnd( ConditionsAppliedToPlayersInChunk.Count );
		for ( int i = 0; i < ConditionsAppliedToPlayersInChunk.Count; i++ )
			OutputBuffer.AddDelimiterAnd( (int)ConditionsAppliedToPlayersInChunk[ i ] );

		OutputBuffer.AddDelimiterAnd( ConditionsAppliedToAlliedMinionsInChunk.Count );
		for ( int i = 0; i < ConditionsAppliedToAlliedMinionsInChunk.Count; i++ )
			OutputBuffer.AddDelimiterAnd( (int)ConditionsAppliedToAlliedMinionsInChunk[ i ] );

		OutputBuffer.AddDelimiterAnd( ConditionsAppliedToEnemyNonBossMonstersInChunk.Count );
		for ( int i = 0; i < ConditionsAppliedToEnemyNonBossMonstersInChunk.Count; i++ )
			OutputBuffer.AddDelimiterAnd( (int)ConditionsAppliedToEnemyNonBossMonstersInChunk[ i ] );

		OutputBuffer.AddDelimiterAnd( ConditionsAppliedToEnemyBossMonstersInChunk.Count );
		for ( int i = 0; i < ConditionsAppliedToEnemyBossMonstersInChunk.Count; i++ )
			OutputBuffer.AddDelimiterAnd( (int)ConditionsAppliedToEnemyBossMonstersInChunk[ i ] );

		// Ends the section loop in OverwriteWithStateFrom.
		OutputBuffer.AddDelimiterAnd( -1 );
	}
	/// <summary>
	/// For disk saves, leaves out absent non-actors, dead entities, entities being removed,
	/// non-boss types not saved to disk, non-boss actors that can be NPCs, and monster-class
	/// entities in a FutureJunkyardRoboticResearchFacility region. Player-controlled entities are
	/// left out of both disk and network data.
	/// </summary>
	static bool GetShouldEntityBeSerialized( GameEntity Entity, bool IsForSendingOverNetwork )
	{
		if ( !IsForSendingOverNetwork )
		{
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) && Entity.TypeData.ActorSubData == null )
				return false;
			if ( Entity.CurrentStamina <= 0 )
				return false;
			if ( Entity.ToBeRemovedAfterShrinks || Entity.DoNotSetDirectly_ToBeRemovedNow )
				return false;
			if ( Entity.TypeData.ActorSubData == null || Entity.TypeData.CollisionProfile.BossType == BossType.None )
			{
				if ( !Entity.TypeData.IsSerializedToDisk )
					return false;
				if ( Entity.TypeData.Category == GameEntityCategory.Actor )
					if ( Entity.TypeData.ActorSubData.GetCanBeNPC( true, false, true ) )
						return false;
			}
			if ( Entity.TypeData.CollisionProfile.MonsterClass != 0 && Entity.CurrentChunk != null && Entity.CurrentChunk.Region.TypeData.RegionTypeData.Type == RegionType.FutureJunkyardRoboticResearchFacility )
				return false;
		}
		if ( World.Instance.GetPlayerControllingEntity( Entity ) != null )
			return false;



		return true;
	}
	/// <summary>
	/// Network data arrives as one GZip-compressed string that is unpacked into its own buffer
	/// before parsing; disk data is parsed from the given buffer directly. In single-player, a
	/// chunk from the network is built without joining the in-memory list.
	/// </summary>
	public static Chunk DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsFromTheNetwork, out int DeserializedChunkDataVersion )
	{
		Chunk Result = new Chunk( Game.Instance.ProcessMode != ProcessMode.SinglePlayer ? false : IsFromTheNetwork );
		if ( IsFromTheNetwork )
		{
			string Payload = InputBuffer.ReadString();

			var CompressedBuffer = ZenmevelDeserializationBuffer.Create( Compressor.DecompressStringGZip( Payload, false ) );

			DeserializedChunkDataVersion = Result.OverwriteWithStateFrom( CompressedBuffer, true );
		}
		else
			DeserializedChunkDataVersion = Result.OverwriteWithStateFrom( InputBuffer, false );

		return Result;
	}
	/// <summary>
	/// Reads ordinal-led sections until -1 and returns the version read from section 1, or 0 if
	/// none came. Sections 2 to 4 depend on earlier ones: section 2 needs the version, sections 3
	/// and 4 need the sizes and Region set by section 2. An unknown ordinal throws instead of being
	/// skipped.
	/// </summary>
	int OverwriteWithStateFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsFromTheNetwork )
	{
		if( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "OverwriteWithStateFrom: this's ShouldBeDumpedFromMemory flag is set!" );


		// The next sim step rebuilds this list, so the previous contents are dropped first.
		GameEntitiesThatAreWindstormGenerators.Clear();

		int WasChunkDataVersion = 0;

		bool IsDone = false;
		while ( !IsDone )
		{
			int SectionOrdinal = InputBuffer.ReadInt32();
			switch ( SectionOrdinal )
			{
				case -1:
				{
					IsDone = true;
					break;
				}
				case 1:
				{
					WasChunkDataVersion = InputBuffer.ReadInt32();
					break;
				}
				case 2:
				{
					ChunkPrimaryKeyID = InputBuffer.ReadInt32();
					CurrentWidthInTiles = InputBuffer.ReadInt32();
					CurrentHeightInTiles = InputBuffer.ReadInt32();
					// Sizes are bounded so the shift to pixels cannot overflow: a negative size or
					// one above int.MaxValue >> 6 (33,554,431) throws.
					if ( CurrentWidthInTiles < 0 || CurrentHeightInTiles < 0 || CurrentWidthInTiles > ( int.MaxValue >> 6 ) || CurrentHeightInTiles > ( int.MaxValue >> 6 ) )
						throw new Exception( "Chunk.DeserializeFrom:invalid size " + CurrentWidthInTiles + "x" + CurrentHeightInTiles + "!" );
					CurrentWidthInPixels = CurrentWidthInTiles << 6;
					CurrentHeightInPixels = CurrentHeightInTiles << 6;
					RandomSeedForGeneratingNonSerializedStuff = InputBuffer.ReadInt32();
					// Older layouts carried extra header fields that are read and discarded by
					// version range: a bool before version 9, and ints for versions 3 to 8, 7 to
					// 8, 4 to 8 and 5 to 10. E.g. a version 7 file discards the bool and four
					// ints, then reads light, which exists from version 6.
					if ( WasChunkDataVersion < 9 )
						InputBuffer.ReadBool();
					RegionPrimaryKeyID = InputBuffer.ReadInt32();
					if ( WasChunkDataVersion >= 3 && WasChunkDataVersion < 9 )
						InputBuffer.ReadInt32();
					if ( WasChunkDataVersion >= 7 && WasChunkDataVersion < 9 )
						InputBuffer.ReadInt32();
					if ( WasChunkDataVersion >= 4 && WasChunkDataVersion < 9 )
						InputBuffer.ReadInt32();
					if ( WasChunkDataVersion >= 5 && WasChunkDataVersion < 11 )
						InputBuffer.ReadInt32();
					if ( WasChunkDataVersion >= 6 )
						LightAmountInt = InputBuffer.ReadInt32();

                    // Region is resolved right away by key, so the world must already hold the
                    // region when a chunk is read.
                    Region = World.Instance.GetRegionByPrimaryKeyID(RegionPrimaryKeyID);
				}
				break;
				case 3:
				{
					//rows are built up as their tiles are read, so the grid never outgrows the data actually present
					List<Tile[]> DeserializedRows = new List<Tile[]>();
					List<Tile> DeserializedRow = new List<Tile>();
					for ( int row = 0; row < CurrentHeightInTiles; row++ )
					{
						DeserializedRow.Clear();
						for ( int col = 0; col < CurrentWidthInTiles; col++ )
						{
							// Each tile is parsed with the stored version, so older tile layouts
							// still load.
							DeserializedRow.Add( Tile.DeserializeFrom( InputBuffer, this, row, col, WasChunkDataVersion ) );
						}
						DeserializedRows.Add( DeserializedRow.ToArray() );
					}
					Tiles = DeserializedRows.ToArray();
					// Links the freshly read grid right away (clients only);
					// PerformChunkLoadInitialization links again after grouping cross-tile layers.
					HandleAllTileNonSerializedLinking();
				}
				break;
				case 4:
				{
					// All entity lists and the ID index are emptied before the records are read,
					// and each entity is deserialized with this chunk as its owner.
					GameEntities.Clear();
					GameEntitiesByID.Clear();
					GameEntitiesToRemove.Clear();
					int GroupCount = InputBuffer.ReadInt32();
					if ( GroupCount <= 0 )
					{
						break;
					}
					for ( int i = 0; i < GroupCount; i++ )
					{
						ZenmevelPoint ExpectedLocation;
						GameEntity Entity = GameEntity.DeserializeFrom( InputBuffer, this, IsFromTheNetwork, out ExpectedLocation, -1 );
					}
				}
				break;
				// Ordinals 5 and 6 carry no payload and are accepted so data containing them still
				// parses.
				case 5:
				{
					break;
				}
				case 6:
				{
					break;
				}
				case 7:
				{
					MacrogameEnvironmentalThreats.Clear();
					int count = InputBuffer.ReadInt32();
					// Each record is wrapped in fresh per-chunk threat data, replacing the
					// previous list.
					for( int i = 0; i < count; i++ )
						MacrogameEnvironmentalThreats.Add( ChunkEnvironmentalThreatData.Create( MacrogameEnvironmentalThreat.DeserializeFrom( InputBuffer, 148 ) ) );
					break;
				}
				case 8:
				{
					LastRecordedGameTurnSinceFirstStarted = InputBuffer.ReadInt32();
					break;
				}
				case 11:
				{
					// Conditions are appended rather than replaced, so reading into a chunk that
					// already has conditions keeps the old ones as well.
					int count = InputBuffer.ReadInt32();
					for( int i = 0; i < count; i++ )
						ConditionsAppliedToPlayersInChunk.Add( (OngoingConditionType)InputBuffer.ReadInt32() );
					count = InputBuffer.ReadInt32();
					for ( int i = 0; i < count; i++ )
						ConditionsAppliedToAlliedMinionsInChunk.Add( (OngoingConditionType)InputBuffer.ReadInt32() );
					count = InputBuffer.ReadInt32();
					for ( int i = 0; i < count; i++ )
						ConditionsAppliedToEnemyNonBossMonstersInChunk.Add( (OngoingConditionType)InputBuffer.ReadInt32() );
					count = InputBuffer.ReadInt32();
					for ( int i = 0; i < count; i++ )
						ConditionsAppliedToEnemyBossMonstersInChunk.Add( (OngoingConditionType)InputBuffer.ReadInt32() );
					break;
				}
				default:
					throw new Exception( "Chunk.DeserializeFrom:unknown section ordinal " + SectionOrdinal + "!" );
			}
		}

		if ( Game.Instance.ProcessMode != ProcessMode.SinglePlayer || !IsFromTheNetwork )
		{	// do not do this Load Initialization step on the client if the data came from the server
			NeedToPerformChunkLoadInitialization = true;
		}

		return WasChunkDataVersion;
	}

	private void UpgradeOldChunk( int WasChunkDataVersion )
	{
	}
	/// <summary>
	/// Adds one entity of the given type unless one is already present: first the leftmost valid
	/// boss or NPC spot over 500 tries, then a random spot anywhere ignoring seeding rules; if both
	/// give a non-positive X nothing is added.
	/// </summary>
	void UpgradeOldChunk_EnsureEntityPresent( GameEntityType TypeToEnsurePresent )
	{
		if ( FindFirstGameEntityOfType( TypeToEnsurePresent, AbsenteeType.ExistingAbilityCompletions ) != null )
			return; //there's already one, so don't add a new one

		SortMethod SortMethodToUse = SortMethod.LeftmostAvailable;

		ZenmevelPoint Location = GetRandomLocationForNewEntityOfType( TypeToEnsurePresent, FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None,
					500, true, SortMethodToUse, Override.None, Configuration.PermanentRandom );

		if ( Location.X <= 0 )
		{
			//Failing that, just get anywhere
			Location = GetRandomLocationForNewEntityOfType( TypeToEnsurePresent, FindLocationType.ForBossORNPC, CollisionFlags.None, PlayerCollisionType.None, 500, true, 
				SortMethod.Random, Override.ForceAbsolutelyAnywhere, Configuration.PermanentRandom );
		}

		if ( Location.X > 0 )
			ResultGenerationOnly_AddNewEntity( TypeToEnsurePresent, Location, 1, Configuration.PermanentRandom, CreationCollision.SkipBecauseAlreadyTested, -1 );
	}

	/// <summary>
	/// Groups identical layers that use automated cross-tile logic into rectangles, scanning from
	/// the upper left. Each unclaimed layer becomes a parent, claims matching layers to its right
	/// up to its type's column limit, then claims whole rows below while each row matches the full
	/// width, up to the row limit. E.g. a 3 by 2 block of one type with 4 by 4 limits makes the
	/// top-left layer a 3-column, 2-row parent. Clients only.
	/// </summary>
	void CombineCrossTileLayersFromUpperLeft()
	{
		if ( Tiles == null )
			return;

		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
			return;

		Tile Tile, OtherTile;
		Tile[] tileRow;
		TileLayer Layer, OtherLayer;
		int rowsClaimed = 1, columnsClaimed = 1, columnsMatchedInRow = 1;
		int currentRow = 0, currentCol = 0;
		bool IsMatch = false;
		for ( int row = 0; row < CurrentHeightInTiles; row++ )
		{
			tileRow = Tiles[ row ];
			for ( int col = 0; col < CurrentWidthInTiles; col++ )
			{
				Tile = tileRow[ col ];
				for(int possibleLayerIndex = 0; possibleLayerIndex < Tile.LayersThatCanIncludeNulls.Length; possibleLayerIndex++ )
				{
					Layer = Tile.LayersThatCanIncludeNulls[ possibleLayerIndex ];
					// Skips empty slots, layers without automated cross-tile logic, and layers
					// already claimed by an earlier parent (ParentLayerColumn 0 or more).
					if ( Layer == null || !Layer.TypeData.UseAutomatedCrossTileLogic || ( Layer.CrossTileData != null && Layer.CrossTileData.ParentLayerColumn >= 0 ) )
						continue;

					rowsClaimed = 1; //start every new one this way
					columnsClaimed = 1;

					//claim as many columns to the right on this same row as possible
					currentRow = row;
					currentCol = col + 1;
					// Only the same slot index is compared across tiles, so a matching layer must
					// sit at the same position in the neighbour's layer array.
					while ( currentCol < CurrentWidthInTiles && columnsClaimed < Layer.TypeData.CrossTileMaxClaimColumns )
					{
						OtherTile = Tiles[ currentRow ][ currentCol ];
						OtherLayer = OtherTile.LayersThatCanIncludeNulls[ possibleLayerIndex ];
						if ( OtherLayer == null || OtherLayer.TypeData.Type != Layer.TypeData.Type || ( OtherLayer.CrossTileData != null && OtherLayer.CrossTileData.ParentLayerColumn >= 0 ) )
							IsMatch = false;
						else
						{
							if ( OtherLayer.CrossTileData == null )
								OtherLayer.CrossTileData = new CrossTileLayerData();
							OtherLayer.CrossTileData.ParentLayerIndex = possibleLayerIndex;
							// A claimed layer records its parent's slot, row, column and
							// reference, which also marks it as taken for later scans.
							OtherLayer.CrossTileData.ParentLayerColumn = col;
							OtherLayer.CrossTileData.ParentLayerRow = row;
							OtherLayer.CrossTileData.ParentLayer = Layer;
							columnsClaimed++;
							IsMatch = true;
						}
						if ( !IsMatch )
							break;
						currentCol++;
					}

					//then claim whole rows below, as long as each row matches the full claimed width
					currentRow++;
					while ( currentRow < CurrentHeightInTiles && rowsClaimed < Layer.TypeData.CrossTileMaxClaimRows )
					{
						//first check the whole row
						currentCol = col;
						// columnsMatchedInRow starts at 1 and ends one past the number matched, so
						// a full row leaves it at columnsClaimed + 1 and anything less stops the
						// downward growth before the row is claimed.
						columnsMatchedInRow = 1;
						while ( currentCol < CurrentWidthInTiles && columnsMatchedInRow <= columnsClaimed )
						{
							OtherTile = Tiles[ currentRow ][ currentCol ];
							OtherLayer = OtherTile.LayersThatCanIncludeNulls[ possibleLayerIndex ];
							if ( OtherLayer == null || OtherLayer.TypeData.Type != Layer.TypeData.Type || ( OtherLayer.CrossTileData != null && OtherLayer.CrossTileData.ParentLayerColumn >= 0 ) )
								IsMatch = false;
							else
							{
								if ( OtherLayer.CrossTileData == null )
									OtherLayer.CrossTileData = new CrossTileLayerData();
								columnsMatchedInRow++;
								IsMatch = true;
							}
							if ( !IsMatch )
								break;
							currentCol++;
						}
						if ( columnsMatchedInRow <= columnsClaimed )
							break;

						//then claim it
						currentCol = col;
						columnsMatchedInRow = 1;
						while ( currentCol < CurrentWidthInTiles && columnsMatchedInRow <= columnsClaimed )
						{
							OtherTile = Tiles[ currentRow ][ currentCol ];
							IsMatch = false;
							OtherLayer = OtherTile.LayersThatCanIncludeNulls[ possibleLayerIndex ];
							if ( OtherLayer == null || OtherLayer.TypeData.Type != Layer.TypeData.Type || ( OtherLayer.CrossTileData != null && OtherLayer.CrossTileData.ParentLayerColumn >= 0 ) )
								IsMatch = false;
							else
							{
								if ( OtherLayer.CrossTileData == null )
									OtherLayer.CrossTileData = new CrossTileLayerData();
								OtherLayer.CrossTileData.ParentLayerIndex = possibleLayerIndex;
								OtherLayer.CrossTileData.ParentLayerColumn = col;
								OtherLayer.CrossTileData.ParentLayerRow = row;
								OtherLayer.CrossTileData.ParentLayer = Layer;
								columnsMatchedInRow++;
								IsMatch = true;
							}
							if ( !IsMatch )
								break;
							currentCol++;
						}

						rowsClaimed++;
						currentRow++;
					}

					// Only a parent covering more than one tile records its size; a lone match
					// leaves the layer without rectangle data.
					if ( columnsClaimed > 1 || rowsClaimed > 1 )
					{
						if ( Layer.CrossTileData == null )
							Layer.CrossTileData = new CrossTileLayerData();
						Layer.CrossTileData.NumberOfCrossTileColumns = columnsClaimed;
						Layer.CrossTileData.NumberOfCrossTileRows = rowsClaimed;
					}
				}
			}
		}
	}
	#endregion
	
	#region spatial access
	/// <summary>
	/// Shifting right by 6 floors toward negative infinity, so pixel -1 maps to tile -1 rather than
	/// 0, and the result is not clamped to the grid.
	/// </summary>
	public static ZenmevelPoint ConvertPointIntoTileCoordinates( int X, int Y )
	{
		X = X >> 6; //was divide with rounding
		Y = Y >> 6; //was divide with rounding

		return ZenmevelPoint.Create( X, Y );
	}


	/// <summary>
	/// Returns null if the coordinates are invalid for a tile
	/// </summary>
	public Tile GetTileAtTileCoordinate( int Col, int Row )
	{
		if ( Col < 0 || Row < 0 || Col >= CurrentWidthInTiles || Row >= CurrentHeightInTiles )
			return null;

		return Tiles[ Row ][ Col ];
	}
	/// <summary>
	/// Returns null if the coordinates are invalid for a tile
	/// </summary>
	public Tile GetTileAtPoint( int X, int Y )
	{
		X = X >> 6; //was divide with rounding
		Y = Y >> 6; //was divide with rounding

		// The bounds test comes after the shift, so any negative pixel lands on a negative tile
		// and is rejected.
		if ( X < 0 || Y < 0 || X >= CurrentWidthInTiles || Y >= CurrentHeightInTiles )
			return null;

		return Tiles[ Y ][ X ];
	}
	#endregion

	public ZenmevelPoint FindGameEntityToSpawnAt( AbilityUseResult Result )
	{
		if ( !Result.IsBeingGeneratedByThisProcess )
		{
			throw new Exception( "Chunk.FindOutdoorPointToSpawnAt called when !should be reading from Result.EnterChunkLocationX|Y instead" );
		}

		ZenmevelPoint Point = ZenmevelPoint.ZeroZeroPoint;

        return Point;
	}
	/// <summary>
	/// Finds where a player entering from outside appears: the first tile of the requested behavior
	/// at least two columns from either edge, raised one tile at a time until a Player1-sized
	/// entity fits. Only on the first call, failure falls back through the world-map entrance,
	/// outward and inward cross-chunk tiles and any surface seed spot, then rechecks that point
	/// against world collision; if everything fails FindFallbackSpawnPoint decides. Throws unless
	/// this process generates the result.
	/// </summary>
	public ZenmevelPoint FindOutdoorPointToSpawnAt( TileBehaviorType BehaviorTypeToLookFor, bool IsFirstCall, AbilityUseResult Result )
	{
		if ( !Result.IsBeingGeneratedByThisProcess )
		{
			throw new Exception( "Chunk.FindOutdoorPointToSpawnAt called when !should be reading from Result.EnterChunkLocationX|Y instead" );
		}

		ZenmevelPoint Point = ZenmevelPoint.ZeroZeroPoint;

		Tile Tile = FindTileWithBehaviorType( BehaviorTypeToLookFor, 2 );
		if ( Tile != null )
		{
			Point = Tile.CalculateBottomCenterPoint();
			GameEntityTypeData EntityType = GameEntityTypeData.Lookup[(int)GameEntityType.Player1];
			// Steps up 64 pixels per try and stops at Y 0 or above the top; e.g. a bottom center
			// at Y 640 tries 640, 576, 512 and so on.
			while ( !GetIsValidLocationForNewEntity( EntityType, Point, true, CollisionType.WithActor, null, false, CollisionType.WithActor, false, 1f ) && Point.Y > 0 )
				Point.Y -= 64;
			if ( Point.Y > 0 )
				return Point;
		}

		if ( IsFirstCall )
		{
			//nothing matching required, so try alternates
			if ( Point.X <= 0 && BehaviorTypeToLookFor != TileBehaviorType.OutdoorWorldMapEntrance )
				Point = FindOutdoorPointToSpawnAt( TileBehaviorType.OutdoorWorldMapEntrance, false, Result );
			if ( Point.X <= 0 && BehaviorTypeToLookFor != TileBehaviorType.OutdoorCrossChunkOutward )
				Point = FindOutdoorPointToSpawnAt( TileBehaviorType.OutdoorCrossChunkOutward, false, Result );
			if ( Point.X <= 0 && BehaviorTypeToLookFor != TileBehaviorType.OutdoorCrossChunkInward )
				Point = FindOutdoorPointToSpawnAt( TileBehaviorType.OutdoorCrossChunkInward, false, Result );
			if ( Point.X <= 0 && BehaviorTypeToLookFor != TileBehaviorType.EntitySeedSurfaceAny )
				Point = FindOutdoorPointToSpawnAt( TileBehaviorType.EntitySeedSurfaceAny, false, Result );
			if ( Point.X > 0 )
			{
				GameEntityTypeData EntityType = GameEntityTypeData.Lookup[ (int)GameEntityType.Player1 ];
				//this time, we need to make sure it's not currently inside solid ground, as the source location may just not have been set up properly for non-characters
				while ( !GetIsValidLocationForNewEntity( EntityType, Point, false, CollisionType.WithWorldFlexible ) && Point.Y > 0 )
					Point.Y -= 64;

				if ( Point.X > 0 && Point.Y > 0 )
					return Point;
			}
		}

		ZenmevelDebugging.TellTheDeveloper( "Unable to find spawn point in FindOutdoorPointToSpawnAt!" );

		Point = FindFallbackSpawnPoint();

		return Point;
	}

	/// <summary>
	/// Row-major search that ignores the given number of columns at each side; e.g. 2 on a 20-wide
	/// chunk searches only columns 2 to 17.
	/// </summary>
	public Tile FindTileWithBehaviorType( TileBehaviorType BehaviorTypeToLookFor, int DoNotSearchWithinNColumnsOfEitherEdge )
	{
		for ( int row = 0; row < CurrentHeightInTiles; row++ )
		{
			for ( int col = DoNotSearchWithinNColumnsOfEitherEdge; col < CurrentWidthInTiles - DoNotSearchWithinNColumnsOfEitherEdge; col++ )
			{
				Tile Tile = Tiles[ row ][ col ];
				if ( Tile.BehaviorType == BehaviorTypeToLookFor )
					return Tile;
			}
		}
		return null;
	}
	/// <summary>
	/// Returns the bottom center of the first surface, underground or either seed-spot tile away
	/// from the two edge columns, e.g. column 5, row 3 gives (352, 256); with none, it returns
	/// (256, 256) and tells the developer.
	/// </summary>
	public ZenmevelPoint FindFallbackSpawnPoint()
	{
		ZenmevelPoint Point = new ZenmevelPoint();

		for ( int row = 0; row < CurrentHeightInTiles; row++ )
		{
			for ( int col = 2; col < CurrentWidthInTiles - 2; col++ )
			{
				Tile Tile = Tiles[ row ][ col ];
				if ( Tile.BehaviorType == TileBehaviorType.EntitySeedSurfaceAny
					|| Tile.BehaviorType == TileBehaviorType.EntitySeedSurfaceOrUndergroundAny
					|| Tile.BehaviorType == TileBehaviorType.EntitySeedUndergroundAny )
				{
					Point.X = Tile.ColumnInChunk * 64 + 32;
					Point.Y = Tile.RowInChunk * 64 + 64;
					return Point;
				}
			}
		}

		Point = ZenmevelPoint.Create( 256, 256 );
		ZenmevelDebugging.TellTheDeveloper( "Unable to find spawn point in FindFallbackSpawnPoint!" );
		return Point;
	}

	#region tile linking


	/// <summary>
	/// Zero unless both Region and Metadata are set, otherwise the region type's value;
	/// HeatSeverity follows the same rule.
	/// </summary>
	public int ColdSeverity
	{
		get
		{
			if ( Region == null || Metadata == null )
				return 0;

			return Region.TypeData.RegionTypeData.ColdSeverity;
		}
	}
	public int HeatSeverity
	{
		get
		{
			if ( Region == null || Metadata == null )
				return 0;

			return Region.TypeData.RegionTypeData.HeatSeverity;
		}
	}

	/// <summary>
	/// Gives every tile the whole grid to rebuild its cross-tile layer links; returns early when
	/// Tiles is null and on a multiplayer server.
	/// </summary>
	public void HandleAllTileNonSerializedLinking()
	{
		if ( Tiles == null )
			return;

		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
			return; //do not do this, it is only useful on the client

		for ( int row = 0; row < CurrentHeightInTiles; row++ )
		{
			for ( int col = 0; col < CurrentWidthInTiles; col++ )
			{
				Tiles[ row ][ col ].SetCrossTileLayerNonSerializedData( Tiles );

			}
		}
	}

	/// <summary>
	/// Resolves placeholder layer types that copy from neighbours by repeated full passes until a
	/// pass changes nothing, so copies can chain across many tiles. The first phase handles copying
	/// BG from above, from below, from the first non-empty side, from a side without center walls,
	/// and copying water or lava; the second phase fills side-copy placeholders from above, and for
	/// the not-under-walls kind also from below. TotalPasses is shared, capping both phases
	/// together at 1000 passes.
	/// </summary>
	public void HandleAnyChunkCellCopies()
	{
		Tile Tile, OtherTile;
		TileLayer Layer;
		TileLayerTypeData OtherTypeData;
		bool HasFoundSource = false;
		int ChangesThisPass = 0;
		int TotalPasses = 0;

		//first, copy from the sides, above and below until nothing changes anymore
		do
		{
			ChangesThisPass = 0;
			TotalPasses++;
			for ( int row = 0; row < CurrentHeightInTiles; row++ )
			{
				for ( int col = 0; col < CurrentWidthInTiles; col++ )
				{
					Tile = Tiles[ row ][ col ];
					for ( int layerIndex = 0; layerIndex < Tile.LayersThatCanIncludeNulls.Length; layerIndex++ )
					{
						Layer = Tile.LayersThatCanIncludeNulls[ layerIndex ];
						if ( Layer == null )
							continue;
						switch ( Layer.TypeData.Type )
						{
							case TileLayerType.CopyBGFromTileAbove:
								if ( row > 0 )
								{
									OtherTile = Tiles[ row - 1 ][ col ];
									OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.BG );
									// SetLayerTileType reports whether it changed anything, and
									// those changes are what keep the passes going.
									if ( Tile.SetLayerTileType( OtherTypeData.Type ) )
										ChangesThisPass++;
								}
								break;
							case TileLayerType.CopyBGFromTileBelow:
								if ( row < CurrentHeightInTiles - 1 )
								{
									OtherTile = Tiles[ row + 1 ][ col ];
									OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.BG );
									if ( Tile.SetLayerTileType( OtherTypeData.Type ) )
										ChangesThisPass++;
								}
								break;
							// Tries the left neighbour first and the right only when the left's BG
							// layer is None.
							case TileLayerType.CopyBGFromFirstNonEmptySide:
								HasFoundSource = false;
								if ( !HasFoundSource && col > 0 )
								{
									OtherTile = Tiles[ row ][ col - 1 ];
									OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.BG );
									if ( OtherTypeData.Type != TileLayerType.None )
									{
										HasFoundSource = true;
										if ( Tile.SetLayerTileType( OtherTypeData.Type ) )
											ChangesThisPass++;
									}
								}
								if ( !HasFoundSource && col < CurrentWidthInTiles - 1 )
								{
									OtherTile = Tiles[ row ][ col + 1 ];
									OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.BG );
									if ( OtherTypeData.Type != TileLayerType.None )
									{
										HasFoundSource = true;
										if ( Tile.SetLayerTileType( OtherTypeData.Type ) )
											ChangesThisPass++;
									}
								}
								break;
							// A side only counts as a source when it has no center walls and a
							// non-empty BG layer.
							case TileLayerType.CopyBGFromFirstNonEmptySideThatIsNotUnderCenterWalls:
								HasFoundSource = false;
								if ( !HasFoundSource && col > 0 )
								{
									OtherTile = Tiles[ row ][ col - 1 ];
									OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.CenterWalls );
									if ( OtherTypeData.Type == TileLayerType.None )
									{
										OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.BG );
										if ( OtherTypeData.Type != TileLayerType.None )
										{
											HasFoundSource = true;
											if ( Tile.SetLayerTileType( OtherTypeData.Type ) )
												ChangesThisPass++;
										}
									}
								}
								if ( !HasFoundSource && col < CurrentWidthInTiles - 1 )
								{
									OtherTile = Tiles[ row ][ col + 1 ];
									OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.CenterWalls );
									if ( OtherTypeData.Type == TileLayerType.None )
									{
										OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.BG );
										if ( OtherTypeData.Type != TileLayerType.None )
										{
											HasFoundSource = true;
											if ( Tile.SetLayerTileType( OtherTypeData.Type ) )
												ChangesThisPass++;
										}
									}
								}
								break;
							// Copies only when a neighbour's BG has a water type, lava included,
							// trying above, then left, then right; a source only counts as found
							// when the copy changed something.
							case TileLayerType.CopyCenterWaterFromTileAboveIfWaterOrLava:
								HasFoundSource = false;
								if ( row > 0 )
								{
									OtherTile = Tiles[ row - 1 ][ col ];
									OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.BG );
									if ( OtherTypeData.CollisionProfile.WaterType != WaterType.None )
									{
										if ( Tile.SetLayerTileType( OtherTypeData.Type ) )
										{
											HasFoundSource = true;
											ChangesThisPass++;
										}
									}
								}
								if ( !HasFoundSource && col > 0 )
								{
									OtherTile = Tiles[ row ][ col - 1 ];
									OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.BG );
									if ( OtherTypeData.CollisionProfile.WaterType != WaterType.None )
									{
										if ( Tile.SetLayerTileType( OtherTypeData.Type ) )
										{
											HasFoundSource = true;
											ChangesThisPass++;
										}
									}
								}
								if ( !HasFoundSource && col < CurrentWidthInTiles - 1 )
								{
									OtherTile = Tiles[ row ][ col + 1 ];
									OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.BG );
									if ( OtherTypeData.CollisionProfile.WaterType != WaterType.None )
									{
										if ( Tile.SetLayerTileType( OtherTypeData.Type ) )
										{
											HasFoundSource = true;
											ChangesThisPass++;
										}
									}
								}
								break;
						}
					}
				}
			}
		}
		while ( ChangesThisPass > 0 && TotalPasses < 1000 );

		//then fill whatever is left from above and below
		do
		{
			ChangesThisPass = 0;
			TotalPasses++;
			for ( int row = 0; row < CurrentHeightInTiles; row++ )
			{
				for ( int col = 0; col < CurrentWidthInTiles; col++ )
				{
					Tile = Tiles[ row ][ col ];
					for ( int layerIndex = 0; layerIndex < Tile.LayersThatCanIncludeNulls.Length; layerIndex++ )
					{
						Layer = Tile.LayersThatCanIncludeNulls[ layerIndex ];
						if ( Layer == null )
							continue;
						switch ( Layer.TypeData.Type )
						{
							case TileLayerType.CopyBGFromFirstNonEmptySide:
								HasFoundSource = false;
								// Second phase for side-copy placeholders still unresolved: this
								// kind takes the BG from the tile above.
								if ( row > 0 )
								{
									OtherTile = Tiles[ row - 1 ][ col ];
									OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.BG );
									if ( OtherTypeData.Type != TileLayerType.None )
									{
										HasFoundSource = true;
										if ( Tile.SetLayerTileType( OtherTypeData.Type ) )
											ChangesThisPass++;
									}
								}
								break;
							case TileLayerType.CopyBGFromFirstNonEmptySideThatIsNotUnderCenterWalls:
								HasFoundSource = false;
								// This kind looks above and then below, each only where that tile
								// has no center walls.
								if ( row > 0 )
								{
									OtherTile = Tiles[ row - 1 ][ col ];
									OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.CenterWalls );
									if ( OtherTypeData.Type == TileLayerType.None )
									{
										OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.BG );
										if ( OtherTypeData.Type != TileLayerType.None )
										{
											HasFoundSource = true;
											if ( Tile.SetLayerTileType( OtherTypeData.Type ) )
												ChangesThisPass++;
										}
									}
								}
								if ( row < CurrentHeightInTiles - 1 )
								{
									OtherTile = Tiles[ row + 1 ][ col ];
									OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.CenterWalls );
									if ( OtherTypeData.Type == TileLayerType.None )
									{
										OtherTypeData = OtherTile.GetLayerTypeData( TileLayerFunction.BG );
										if ( OtherTypeData.Type != TileLayerType.None )
										{
											HasFoundSource = true;
											if ( Tile.SetLayerTileType( OtherTypeData.Type ) )
												ChangesThisPass++;
										}
									}
								}
								break;
						}
					}
				}
			}
		}
		while ( ChangesThisPass > 0 && TotalPasses < 1000 );
	}

	#endregion

	#region entity access
	/// <summary>
	/// Linear scan that skips entities considered absent under the given rule;
	/// GetEntityByPrimaryKeyID is the dictionary lookup that ignores absence.
	/// </summary>
	public GameEntity FindFirstGameEntityWithID( long PrimaryKeyID, AbsenteeType AbsenteeType )
	{
		GameEntity Entity;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( Entity.PrimaryKeyID != PrimaryKeyID )
				continue;
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType ) )
				continue;
			return Entity;
		}
		return null;
	}

	/// <summary>
	/// First entity in list order whose final type matches and which is not absent under the given
	/// rule.
	/// </summary>
	public GameEntity FindFirstGameEntityOfType( GameEntityType Type, AbsenteeType AbsenteeType )
	{
		GameEntity Entity;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( Entity.TypeData.FinalType != Type )
				continue;
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType ) )
				continue;
			return Entity;
		}
		return null;
	}

	/// <summary>
	/// Bosses only: requires actor data and an exact BossType match.
	/// </summary>
	public GameEntity FindFirstGameEntityOfBossType( BossType Type, AbsenteeType AbsenteeType )
	{
		GameEntity Entity;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( Entity.TypeData.ActorSubData == null || Entity.TypeData.CollisionProfile.BossType != Type )
				continue;
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType ) )
				continue;
			return Entity;
		}
		return null;
	}

	/// <summary>
	/// Replaces the contents of the shared static workingEntities with the matches; read it before
	/// anything else clears it.
	/// </summary>
	public void FillWorkingListWithEntitiesOfType( GameEntityType Type, AbsenteeType AbsenteeType )
	{
		workingEntities.Clear();
		GameEntity Entity;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( Entity.TypeData.FinalType != Type )
				continue;
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType ) )
				continue;
			workingEntities.Add( Entity );
		}
	}

	/// <summary>
	/// Counts entities of one final type that are not absent under the given rule.
	/// </summary>
	public int GetCountOfEntitiesOfType( GameEntityType Type, AbsenteeType AbsenteeType )
	{
		int count = 0;
		GameEntity Entity;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( Entity.TypeData.FinalType != Type )
				continue;
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType ) )
				continue;
			count++;
		}
		return count;
	}

	/// <summary>
	/// Like CalculateIsAnyBossInChunk but returns the entity, can skip one given boss, and takes
	/// the absence rule from the caller.
	/// </summary>
	public GameEntity GetFirstBossInChunk( GameEntity BossToExclude, AbsenteeType AbsenteeType )
	{
		GameEntity Entity;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( Entity == BossToExclude )
				continue;
			if ( Entity.TypeData.ActorSubData == null || Entity.TypeData.CollisionProfile.BossType == BossType.None )
				continue;
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType ) )
				continue;
			return Entity;
		}
		return null;
	}

	/// <summary>
	/// Picks one of the given types uniformly with the supplied generator, so Types must hold at
	/// least one entry.
	/// </summary>
	public GameEntity ResultGenerationOnly_AddNewEntityRandom( ZenmevelPoint Location, float StartingScale, MersenneTwister Random, CreationCollision CreationCollision, int CreatedByMessageID, params GameEntityType[] Types )
	{
		return ResultGenerationOnly_AddNewEntity( Types[Random.Next(0, Types.Length)], Location, StartingScale, Random, null, CreationCollision, CreatedByMessageID );
	}

	/// <summary>
	/// Overload with no creating entity.
	/// </summary>
	public GameEntity ResultGenerationOnly_AddNewEntity( GameEntityType Type, ZenmevelPoint Location, float StartingScale, MersenneTwister Random, CreationCollision CreationCollision, int CreatedByMessageID = -1 )
	{
		return ResultGenerationOnly_AddNewEntity( Type, Location, StartingScale, Random, null, CreationCollision, CreatedByMessageID );
	}
	/// <summary>
	/// Creates the entity and, for actors only, sets facing, stance and target movement, and locks
	/// it onto the homing target until it dies; non-actors ignore those arguments.
	/// </summary>
	public GameEntity ResultGenerationOnly_AddNewEntity( GameEntityType Type, ZenmevelPoint Location, float StartingScale, GameEntity CreatedBy, ActorFacingDirection Facing, ActorImageStance Stance,
                               float MovementDX, float MovementDY, GameEntity HomingTarget, MersenneTwister Random, CreationCollision CreationCollision, int CreatedByMessageID )
	{

		if ( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "ResultGenerationOnly_AddNewEntity: this's ShouldBeDumpedFromMemory flag is set!" );


		GameEntity Entity = ResultGenerationOnly_AddNewEntity( Type, Location, StartingScale, Random, CreatedBy, CreationCollision, CreatedByMessageID );

		if ( Entity.TypeData.Category == GameEntityCategory.Actor )
		{
			Entity.ActorInstanceSubData.SetFacing( Facing, true );
			Entity.ActorInstanceSubData.Stance = Stance;
			Entity.ActorInstanceSubData.TargetMovementDeltaX = MovementDX;
			Entity.ActorInstanceSubData.TargetMovementDeltaY = MovementDY;
			Entity.ActorInstanceSubData.PursuingTarget = HomingTarget;
			Entity.ActorInstanceSubData.IsLockedOntoChaseTargetUntilWeDie = true;
			Entity.ActorInstanceSubData.IsCurrentlyHoming = true;
		}

		return Entity;
	}
	/// <summary>
	/// Core creation path: the world hands out the next primary key for the type, the entity is
	/// built in this chunk, images are preloaded, stats and level override are applied, extra
	/// sub-pieces are added, then non-serialized data is built with this chunk's seed. Actors also
	/// get their type's starting attack power override.
	/// </summary>
	public GameEntity ResultGenerationOnly_AddNewEntity( GameEntityType Type, ZenmevelPoint Location, float StartingScale, MersenneTwister Random,
		GameEntity CreatedBy, CreationCollision CreationCollision, int CreatedByMessageID )
	{
		if ( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "ResultGenerationOnly_AddNewEntity: this's ShouldBeDumpedFromMemory flag is set!" );


		var Entity = GameEntity.CreateNew( World.Instance.GetNextGameEntityPrimaryKeyID( Type ), Type, Location, StartingScale, CreatedBy, this, CreationCollision, CreatedByMessageID );
		World.debugging_GetNextGameEntityPrimaryKeyID = false;
		Entity.PreloadAllImages();
		Entity.SetStatsAndOverridingLevelIfNeeded();

		CheckForAddingSubExtraPiecesToEntity( StartingScale, Random, CreatedBy, Entity );

		Entity.ConstructNonSerializedData( Random, Entity.CurrentChunk.RandomSeedForGeneratingNonSerializedStuff ); //must be after the extra pieces
		if ( Entity.TypeData.ActorSubData != null )
			Entity.OverridingAttackPower = Entity.TypeData.ActorSubData.StartingOverridingAttackPower;

		return Entity;
	}

	/// <summary>
	/// Each extra piece whose chance is below 100 is added only when a roll from 0 to 99 is under
	/// the chance: chance 30 adds on rolls 0 to 29. Pieces go through the same creation path, so a
	/// piece's own pieces are added too, each at its parent's location plus its type's offset.
	/// </summary>
	void CheckForAddingSubExtraPiecesToEntity( float StartingScale, MersenneTwister Random, GameEntity CreatedBy, GameEntity ParentEntity )
	{
		if ( ParentEntity.TypeData.SubExtraPieces != null )
		{
			GameEntityType[] SubExtraPieces = ParentEntity.TypeData.SubExtraPieces;
			GameEntityTypeData ExtraPieceType;
			for ( int i = 0; i < SubExtraPieces.Length; i++ )
			{
				ExtraPieceType = GameEntityTypeData.Lookup[(int)SubExtraPieces[i]];
				if ( ExtraPieceType.ThisExtraPieceChanceOfBeingAdded < 100 )
				{
					if ( ExtraPieceType.ThisExtraPieceChanceOfBeingAdded <= Random.Next( 0, 100 ) )
						continue;
				}
				ChunkGenOnly_AddExtraPiece( ParentEntity, ExtraPieceType.FinalType, ParentEntity.CurrentLocation, StartingScale, ExtraPieceType.ThisExtraPieceLocationOffsetX, ExtraPieceType.ThisExtraPieceLocationOffsetY, Random, CreatedBy );
			}
		}
	}
	/// <summary>
	/// Creates the piece at the given location shifted by the offsets, with normal collision and no
	/// message ID, and links it back to its parent.
	/// </summary>
	void ChunkGenOnly_AddExtraPiece( GameEntity ParentEntity, GameEntityType ExtraPieceType, ZenmevelPoint NewEntityLocation, float StartingScale, int XAdjustment, int YAdjustment, MersenneTwister Random, GameEntity CreatedBy )
	{
		NewEntityLocation.X = NewEntityLocation.X + XAdjustment;
		NewEntityLocation.Y = NewEntityLocation.Y + YAdjustment;

		var NewExtraPiece = ResultGenerationOnly_AddNewEntity( ExtraPieceType, NewEntityLocation, StartingScale, Random, CreatedBy, CreationCollision.DoNormalCollision, -1 );
		NewExtraPiece.ParentEntity = ParentEntity;
	}
	/// <summary>
	/// Attaches an entity received from elsewhere; a non-positive key is written to an info file
	/// and then throws. Its non-serialized data is built with the permanent generator, not a seeded
	/// one.
	/// </summary>
	public void ResultPlaybackOnly_AddExistingEntity( GameEntity NewEntity )
	{
		if ( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "ResultPlaybackOnly_AddExistingEntity: this's ShouldBeDumpedFromMemory flag is set!" );


		if ( NewEntity.PrimaryKeyID <= 0 )
		{
			Configuration.WriteToInfoFile( "NegativeOneInvestigation.txt", "ResultPlaybackOnly_AddExistingEntity:" + NewEntity.PrimaryKeyID, true, 2097152 );
			throw new Exception( "ResultPlaybackOnly_AddExistingEntity:" + NewEntity.PrimaryKeyID );
		}
		NewEntity.SetCurrentChunk( this, false, false );
		NewEntity.PreloadAllImages();
		NewEntity.ConstructNonSerializedData( Configuration.PermanentRandom, NewEntity.CurrentChunk.RandomSeedForGeneratingNonSerializedStuff );
	}

	/// <summary>
	/// Dictionary lookup that does not filter out absent entities.
	/// </summary>
	public GameEntity GetEntityByPrimaryKeyID( long PrimaryKeyID )
	{
		if ( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "GetEntityByPrimaryKeyID: this's ShouldBeDumpedFromMemory flag is set!" );


		if ( GameEntitiesByID.ContainsKey( PrimaryKeyID ) )
			return GameEntitiesByID[ PrimaryKeyID ];
		else
			return null;
	}
	#endregion

	#region collision checking

	/// <summary>
	/// Refills and returns the shared static tile list, so a later call, including one made inside
	/// another placement check, overwrites the result. Rectangle edges become tile indices, are
	/// clamped onto the grid, and each tile is kept only if its bounds truly intersect. E.g. X 100
	/// and Right 200 scan columns 1 to 3.
	/// </summary>
	public List<Tile> GetAllTilesOverlappedByRectangle( ZenmevelRectangle Rectangle )
	{
		List<Tile> result = tempTileResultList_Tiles;
		result.Clear();
		if ( Tiles == null )
			return result;

		int LeftColumn = Rectangle.X >> 6;
		int RightColumn = Rectangle.Right >> 6;
		int TopRow = Rectangle.Y >> 6;
		int BottomRow = Rectangle.Bottom >> 6;
		// Clamping means a rectangle wholly off one side still scans the edge row or column, and
		// the intersection test then rejects those tiles.
		if ( LeftColumn < 0 )
			LeftColumn = 0;
		else if ( LeftColumn >= CurrentWidthInTiles )
			LeftColumn = CurrentWidthInTiles - 1;
		if ( RightColumn < 0 )
			RightColumn = 0;
		else if ( RightColumn >= CurrentWidthInTiles )
			RightColumn = CurrentWidthInTiles - 1;
		if ( TopRow < 0 )
			TopRow = 0;
		else if ( TopRow >= CurrentHeightInTiles )
			TopRow = CurrentHeightInTiles - 1;
		if ( BottomRow < 0 )
			BottomRow = 0;
		else if ( BottomRow >= CurrentHeightInTiles )
			BottomRow = CurrentHeightInTiles - 1;

		Tile Tile;
		for ( int row = TopRow; row <= BottomRow; row++ )
		{
			for ( int col = LeftColumn; col <= RightColumn; col++ )
			{
				Tile = Tiles[ row ][ col ];
				if ( !Rectangle.IntersectsWith( Tile.BoundsInWorldCoordinates ) )
					continue;
				result.Add( Tile );
			}
		}
		return result;
	}

	/// <summary>
	/// Same clamped scan, stopping at the first intersecting tile whose BG layer is not None.
	/// </summary>
	public bool GetDoesRectangleOverlapAnyBackgroundTiles( ZenmevelRectangle Rectangle )
	{
		if ( Tiles == null )
			return false;

		int LeftColumn = Rectangle.X >> 6;
		int RightColumn = Rectangle.Right >> 6;
		int TopRow = Rectangle.Y >> 6;
		int BottomRow = Rectangle.Bottom >> 6;
		if ( LeftColumn < 0 )
			LeftColumn = 0;
		else if ( LeftColumn >= CurrentWidthInTiles )
			LeftColumn = CurrentWidthInTiles - 1;
		if ( RightColumn < 0 )
			RightColumn = 0;
		else if ( RightColumn >= CurrentWidthInTiles )
			RightColumn = CurrentWidthInTiles - 1;
		if ( TopRow < 0 )
			TopRow = 0;
		else if ( TopRow >= CurrentHeightInTiles )
			TopRow = CurrentHeightInTiles - 1;
		if ( BottomRow < 0 )
			BottomRow = 0;
		else if ( BottomRow >= CurrentHeightInTiles )
			BottomRow = CurrentHeightInTiles - 1;

		Tile Tile;
		TileLayerTypeData BGLayerType;
		for ( int row = TopRow; row <= BottomRow; row++ )
		{
			for ( int col = LeftColumn; col <= RightColumn; col++ )
			{
				Tile = Tiles[ row ][ col ];
				BGLayerType = Tile.GetLayerTypeData( TileLayerFunction.BG );
				if ( BGLayerType.Type == TileLayerType.None )
					continue;
				if ( !Rectangle.IntersectsWith( Tile.BoundsInWorldCoordinates ) )
					continue;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The scanned range grows by one tile each way before clamping, while each tile must still
	/// truly intersect. A tile counts if its center-walls layer is not None, or, with
	/// IncludeCrates, if it holds a present ground-type entity; angled center walls count only with
	/// IncludeAngled.
	/// </summary>
	public bool GetDoesRectangleOverlapAnySolidGroundTiles( ZenmevelRectangle Rectangle, bool IncludeAngled, bool IncludeCrates )
	{
		if ( Tiles == null )
			return false;

		int LeftColumn = Rectangle.X >> 6;
		int RightColumn = Rectangle.Right >> 6;
		int TopRow = Rectangle.Y >> 6;
		int BottomRow = Rectangle.Bottom >> 6;

		LeftColumn--; //expand by 1 in each direction
		RightColumn++;
		TopRow--;
		BottomRow++;

		if ( LeftColumn < 0 )
			LeftColumn = 0;
		else if ( LeftColumn >= CurrentWidthInTiles )
			LeftColumn = CurrentWidthInTiles - 1;
		if ( RightColumn < 0 )
			RightColumn = 0;
		else if ( RightColumn >= CurrentWidthInTiles )
			RightColumn = CurrentWidthInTiles - 1;
		if ( TopRow < 0 )
			TopRow = 0;
		else if ( TopRow >= CurrentHeightInTiles )
			TopRow = CurrentHeightInTiles - 1;
		if ( BottomRow < 0 )
			BottomRow = 0;
		else if ( BottomRow >= CurrentHeightInTiles )
			BottomRow = CurrentHeightInTiles - 1;


		Tile Tile;
		TileLayer Layer;
		bool Candidate = false;
		GameEntity CrateCandidate;
		for ( int row = TopRow; row <= BottomRow; row++ )
		{
			for ( int col = LeftColumn; col <= RightColumn; col++ )
			{
				Tile = Tiles[ row ][ col ];
				Layer = Tile.GetLayerOrNull( TileLayerFunction.CenterWalls );
				if ( Layer == null || Layer.TypeData.Type == TileLayerType.None )
				{
					Candidate = false;
					if ( IncludeCrates && Tile.GameEntitiesWithCollisionFootprintOnThisTile != null )
					{
						for ( int i = 0; i < Tile.GameEntitiesWithCollisionFootprintOnThisTile.Count; i++ )
						{
							CrateCandidate = Tile.GameEntitiesWithCollisionFootprintOnThisTile[ i ];
							if ( CrateCandidate.TypeData.CollisionProfile.IsGround && !CrateCandidate.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
							{
								Candidate = true;
								break;
							}
						}
					}
					if ( !Candidate )
						continue;
				}

				if ( Layer != null )
				{
					if ( Layer.TypeData.UsesAngledCollisions )
					{
						if ( !IncludeAngled )
							continue;
					}
				}

				if ( !Rectangle.IntersectsWith( Tile.BoundsInWorldCoordinates ) )
					continue;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the side type of the first angled center-walls layer overlapping the rectangle and
	/// stores that tile in the ref argument; when nothing matches it returns None and leaves the
	/// argument as it was.
	/// </summary>
	public DisplaySideType GetSideTypeOverlappedByRectangleOverlapAngledGroundTiles( ZenmevelRectangle Rectangle, ref Tile t )
	{
		if ( Tiles == null )
			return DisplaySideType.None;

		int LeftColumn = Rectangle.X >> 6;
		int RightColumn = Rectangle.Right >> 6;
		int TopRow = Rectangle.Y >> 6;
		int BottomRow = Rectangle.Bottom >> 6;
		if ( LeftColumn < 0 )
			LeftColumn = 0;
		else if ( LeftColumn >= CurrentWidthInTiles )
			LeftColumn = CurrentWidthInTiles - 1;
		if ( RightColumn < 0 )
			RightColumn = 0;
		else if ( RightColumn >= CurrentWidthInTiles )
			RightColumn = CurrentWidthInTiles - 1;
		if ( TopRow < 0 )
			TopRow = 0;
		else if ( TopRow >= CurrentHeightInTiles )
			TopRow = CurrentHeightInTiles - 1;
		if ( BottomRow < 0 )
			BottomRow = 0;
		else if ( BottomRow >= CurrentHeightInTiles )
			BottomRow = CurrentHeightInTiles - 1;


		Tile Tile;
		TileLayer Layer;
		for ( int row = TopRow; row <= BottomRow; row++ )
		{
			for ( int col = LeftColumn; col <= RightColumn; col++ )
			{
				Tile = Tiles[ row ][ col ];
				Layer = Tile.GetLayerOrNull( TileLayerFunction.CenterWalls );
				if ( Layer == null )
					continue;

				if ( !Layer.TypeData.UsesAngledCollisions )
					continue;
				if ( !Rectangle.IntersectsWith( Tile.BoundsInWorldCoordinates ) )
					continue;
				t = Tile;
				return Layer.SideType;
			}
		}
		return DisplaySideType.None;
	}
	/// <summary>
	/// True at the first overlapping tile that is not completely empty.
	/// </summary>
	public bool GetDoesRectangleOverlapAnyNonEmptyTiles( ZenmevelRectangle Rectangle )
	{
		if ( Tiles == null )
			return false;

		int LeftColumn = Rectangle.X >> 6;
		int RightColumn = Rectangle.Right >> 6;
		int TopRow = Rectangle.Y >> 6;
		int BottomRow = Rectangle.Bottom >> 6;
		if ( LeftColumn < 0 )
			LeftColumn = 0;
		else if ( LeftColumn >= CurrentWidthInTiles )
			LeftColumn = CurrentWidthInTiles - 1;
		if ( RightColumn < 0 )
			RightColumn = 0;
		else if ( RightColumn >= CurrentWidthInTiles )
			RightColumn = CurrentWidthInTiles - 1;
		if ( TopRow < 0 )
			TopRow = 0;
		else if ( TopRow >= CurrentHeightInTiles )
			TopRow = CurrentHeightInTiles - 1;
		if ( BottomRow < 0 )
			BottomRow = 0;
		else if ( BottomRow >= CurrentHeightInTiles )
			BottomRow = CurrentHeightInTiles - 1;

		Tile Tile;
		for ( int row = TopRow; row <= BottomRow; row++ )
		{
			for ( int col = LeftColumn; col <= RightColumn; col++ )
			{
				Tile = Tiles[ row ][ col ];
				if ( Tile.GetIsCompletelyEmpty() )
					continue;
				if ( !Rectangle.IntersectsWith( Tile.BoundsInWorldCoordinates ) )
					continue;
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Collects each entity standing on the given tiles whose collision rectangle meets the
	/// searching rectangle, after a quick type-level chance test and the collision absence rule;
	/// the cycle stamp keeps an entity on several tiles from being tested twice. Returns the shared
	/// static entity list, which the next such query overwrites.
	/// </summary>
	public List<GameEntity> GetAllEntitiesWhoseCollisionRectanglesOverlap( ZenmevelRectangle SearchingEntityRectangle, ZenmevelPoint SearchingEntityPoint, GameEntityTypeData SearchingEntityTypeData, List<Tile> TilesToSearch, CollisionType CollisionType )
	{
		ChunkToEntityCollisionCheckCycleNonSim++;
		if ( ChunkToEntityCollisionCheckCycleNonSim > 20000000 )
			ChunkToEntityCollisionCheckCycleNonSim = 0;

		List<GameEntity> Found = tempGameEntityResultList_Entities;
		Found.Clear();
		Tile Tile;
		GameEntity EntityCandidate;
		for ( int i = 0; i < TilesToSearch.Count; i++ )
		{
			Tile = TilesToSearch[ i ];
			if ( Tile.GameEntitiesWithCollisionFootprintOnThisTile != null )
			{
				for ( int j = 0; j < Tile.GameEntitiesWithCollisionFootprintOnThisTile.Count; j++ )
				{
					EntityCandidate = Tile.GameEntitiesWithCollisionFootprintOnThisTile[ j ];
					if ( EntityCandidate.LastChunkToEntityCollisionCheckCycleNonSim == ChunkToEntityCollisionCheckCycleNonSim )
						continue;

					EntityCandidate.LastChunkToEntityCollisionCheckCycleNonSim = ChunkToEntityCollisionCheckCycleNonSim;

					if ( !EntityCandidate.GetIsThereAnyChanceOfIntersectionBetweenThisEntityAndAnotherEntityType( SearchingEntityPoint, SearchingEntityTypeData ) )
						continue;

					if ( EntityCandidate.GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe ) )
						continue;
					if ( SearchingEntityRectangle.IntersectsWith( EntityCandidate.GetCollisionRectangle( CollisionType, CollisionFlavor.Regular ) ) )
					{
						// Given the stamp this should not happen; it is reported to the developer
						// instead of adding the entity twice.
						if ( Found.Contains( EntityCandidate ) )
							ZenmevelDebugging.TellTheDeveloper( "Entity would be added twice in GetAllEntitiesWhoseCollisionRectanglesOverlap!" );
						else
							Found.Add( EntityCandidate );
					}
				}
			}
		}
		return Found;
	}

	/// <summary>
	/// Same as GetAllEntitiesWhoseCollisionRectanglesOverlap without the type-level chance test,
	/// for callers that only have a rectangle.
	/// </summary>
	public List<GameEntity> GetAllEntitiesWhoseCollisionRectanglesOverlapRectangleOnly( ZenmevelRectangle SearchingEntityRectangle, List<Tile> TilesToSearch, CollisionType CollisionType )
	{
		ChunkToEntityCollisionCheckCycleNonSim++;
		if ( ChunkToEntityCollisionCheckCycleNonSim > 20000000 )
			ChunkToEntityCollisionCheckCycleNonSim = 0;

		List<GameEntity> Found = tempGameEntityResultList_Entities;
		Found.Clear();
		Tile Tile;
		GameEntity EntityCandidate;
		for ( int i = 0; i < TilesToSearch.Count; i++ )
		{
			Tile = TilesToSearch[ i ];
			if ( Tile.GameEntitiesWithCollisionFootprintOnThisTile != null )
			{
				for ( int j = 0; j < Tile.GameEntitiesWithCollisionFootprintOnThisTile.Count; j++ )
				{
					EntityCandidate = Tile.GameEntitiesWithCollisionFootprintOnThisTile[ j ];
					if ( EntityCandidate.LastChunkToEntityCollisionCheckCycleNonSim == ChunkToEntityCollisionCheckCycleNonSim )
						continue;

					EntityCandidate.LastChunkToEntityCollisionCheckCycleNonSim = ChunkToEntityCollisionCheckCycleNonSim;

					if ( EntityCandidate.GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe ) )
						continue;
					if ( SearchingEntityRectangle.IntersectsWith( EntityCandidate.GetCollisionRectangle( CollisionType, CollisionFlavor.Regular ) ) )
					{
						if ( Found.Contains( EntityCandidate ) )
							ZenmevelDebugging.TellTheDeveloper( "Entity would be added twice in GetAllEntitiesWhoseCollisionRectanglesOverlap!" );
						else
							Found.Add( EntityCandidate );
					}
				}
			}
		}
		return Found;
	}

	/// <summary>
	/// Overload that treats the request as script seeding.
	/// </summary>
	public ZenmevelPoint GetRandomLocationForNewEntityOfType( GameEntityType GameEntityType, FindLocationType FindType, CollisionFlags CollisionFlags, PlayerCollisionType PlayerCollisionType, int NumberOfTriesAllowed, bool CollideWithTileBehaviorTypes, SortMethod SortMethod, Override Override, MersenneTwister Random )
	{
		return GetRandomLocationForNewEntityOfType( GameEntityType, FindType, CollisionFlags, PlayerCollisionType, NumberOfTriesAllowed, CollideWithTileBehaviorTypes, SortMethod, Override, true, Random );
	}

	/// <summary>
	/// Builds the type's collision rectangle at the origin, allows inaccessible seed spots only
	/// once generation has finished, and uses no starting location.
	/// </summary>
	public ZenmevelPoint GetRandomLocationForNewEntityOfType( GameEntityType GameEntityType, FindLocationType FindType, CollisionFlags CollisionFlags, PlayerCollisionType PlayerCollisionType, int NumberOfTriesAllowed, bool CollideWithTileBehaviorTypes, SortMethod SortMethod, Override Override, bool IsComingFromScriptSeeding, MersenneTwister Random )
	{
		GameEntityTypeData TypeData = GameEntityTypeData.Lookup[ (int)GameEntityType ];
		CollisionType Collision = TypeData.WithWorldStartingCollisionType;
		SeedAvailability Availability = SeedAvailability.AccessibleOnly;
		if ( HasFinishedBeingGenerated )
			Availability = SeedAvailability.CanBeSeededOnInaccessible;
		return GetRandomLocationForNewEntityOfType( TypeData.GetCollisionRectangle( 0, 0, 1f, 1f, Collision, CollisionFlavor.Regular ), TypeData, Availability, FindType, ZenmevelPoint.ZeroZeroPoint, Collision,
			CollisionFlags, PlayerCollisionType, NumberOfTriesAllowed, CollideWithTileBehaviorTypes, SortMethod, Override, IsComingFromScriptSeeding, Random );
	}

	/// <summary>
	/// Same as the overload above, with a starting location to try first when no tile list applies.
	/// </summary>
	public ZenmevelPoint GetRandomLocationForNewEntityOfType( GameEntityType GameEntityType, FindLocationType FindType, ZenmevelPoint StartingLocation, CollisionFlags CollisionFlags, PlayerCollisionType PlayerCollisionType, int NumberOfTriesAllowed, bool CollideWithTileBehaviorTypes, SortMethod SortMethod, Override Override, bool IsComingFromScriptSeeding, MersenneTwister Random )
	{
		GameEntityTypeData TypeData = GameEntityTypeData.Lookup[ (int)GameEntityType ];
		CollisionType Collision = TypeData.WithWorldStartingCollisionType;
		SeedAvailability Availability = SeedAvailability.AccessibleOnly;
		if ( HasFinishedBeingGenerated )
			Availability = SeedAvailability.CanBeSeededOnInaccessible;
		return GetRandomLocationForNewEntityOfType( TypeData.GetCollisionRectangle( 0, 0, 1f, 1f, Collision, CollisionFlavor.Regular ), TypeData, Availability, FindType, StartingLocation, Collision,
			CollisionFlags, PlayerCollisionType, NumberOfTriesAllowed, CollideWithTileBehaviorTypes, SortMethod, Override, IsComingFromScriptSeeding, Random );
	}

	/// <summary>
	/// Searches for a point where an entity of this type fits. Candidates come from
	/// TilesNearFocalPoint if filled (used once), else from the seed-spot list for the seeding
	/// type, else random points anywhere. Spots too narrow are dropped, the rest shuffled then
	/// sorted by SortMethod, and each try tests margins, tile layers and overlapping entities.
	/// Returns the first fitting point, or (-1,-1) when the script cap is reached, the list runs
	/// out or the tries are used up.
	/// </summary>
	public ZenmevelPoint GetRandomLocationForNewEntityOfType( ZenmevelRectangle CollisionRectangle, GameEntityTypeData TypeData, SeedAvailability SeedAvailability, FindLocationType FindType, ZenmevelPoint StartingLocation, CollisionType Collision, CollisionFlags CollisionFlags, PlayerCollisionType PlayerCollisionType, int NumberOfTriesAllowed, bool CollideWithTileBehaviorTypes, SortMethod SortMethod, Override Override, bool IsComingFromScriptSeeding, MersenneTwister Random )
	{
		StartingLocation.SnapYToTileOffset();

		// Script seeding stops once the chunk already holds the cap of entities sharing this
		// type's unlock-comparison type; absent entities count too.
		if ( IsComingFromScriptSeeding && TypeData.MaxNumberPerChunkFromScriptSeeding > 0 )
		{
			int ExistingCount = 0;
			for ( int i = 0; i < GameEntities.Count; i++ )
			{
				if ( GameEntities[ i ].TypeData.TypeForUnlockComparisons != TypeData.TypeForUnlockComparisons )
					continue;
				ExistingCount++;
				if ( ExistingCount >= TypeData.MaxNumberPerChunkFromScriptSeeding )
					return ZenmevelPoint.Create( -1, -1 );
			}
		}

		int HalfWidth = CollisionRectangle.Width >> 1;
		ZenmevelRectangle TestRectangle;
		List<Tile> OverlappedTiles;
		List<GameEntity> OverlappingEntities;
		Tile Tile;
		CollisionType WithWorldType = TypeData.WithWorldStartingCollisionType;
		// ForceAbsolutelyAnywhere maps to a seeding type with no tile list, so candidates become
		// random points.
		EntitySeedingType SeedingType = Override == Override.ForceAbsolutelyAnywhere ? EntitySeedingType.AbsolutelyAnywhere : TypeData.CollisionProfile.SeedingType;

		workingTiles.Clear();
		// Only focal tiles of this chunk are used, and the focal list is cleared either way so it
		// never carries into a later call.
		if ( TilesNearFocalPoint.Count > 0 )
		{
			for ( int i = 0; i < TilesNearFocalPoint.Count; i++ )
			{
				Tile = TilesNearFocalPoint[ i ];
				if ( Tile.CurrentChunk == this )
					workingTiles.Add( Tile );
			}
			TilesNearFocalPoint.Clear();
		}
		else
		{
			List<Tile> SeedTiles = GetTilesToSeedOnForSeedingType( SeedingType );
			if ( SeedTiles != null )
			{
				workingTiles.AddRange( SeedTiles );
				// An empty seed list fails at once, unlike a null one, which means no restriction.
				if ( workingTiles.Count <= 0 )
					return ZenmevelPoint.Create( -1, -1 );
			}
		}

		//drop the seed spots that are too narrow for this entity
		int RequiredContiguousTilesPerSide = ( HalfWidth - 32 ) >> 6;
		// Whether the search is tied to a list is decided before narrow spots are dropped, so a
		// list that empties out ends the search with (-1,-1) instead of falling back to random
		// points.
		bool IsLimitedToTileList = workingTiles.Count > 0;
		// Each tile needs (HalfWidth - 32) >> 6 tiles of the same behavior on each side. E.g. a
		// 200-pixel-wide entity has HalfWidth 100, needing (100 - 32) >> 6 = 1 tile each side;
		// half widths up to 95 need none.
		for ( int i = workingTiles.Count - 1; i >= 0; i-- )
		{
			Tile = workingTiles[ i ];
			Tile.CalculateNumberOfContiguousTilesWithSameBehaviorType();
			if ( Tile.NumberOfContiguousTilesWithSameBehaviorTypeToLeft < RequiredContiguousTilesPerSide || Tile.NumberOfContiguousTilesWithSameBehaviorTypeToRight < RequiredContiguousTilesPerSide )
				workingTiles.RemoveAt( i );
		}

		if ( workingTiles.Count > 0 )
		{
			// Shuffled before sorting so tiles that tie on the sort key are tried in random order.
			Configuration.Randomize( workingTiles, Configuration.PermanentRandom );
			switch ( SortMethod )
			{
				case SortMethod.LowestAvailable:
					// LowestAvailable sorts by descending row index and HighestAvailable by
					// ascending; the left and right methods sort by column.
					workingTiles.Sort( ( Tile t1, Tile t2 ) => t2.RowInChunk.CompareTo( t1.RowInChunk ) );
					break;
				case SortMethod.HighestAvailable:
					workingTiles.Sort( ( Tile t1, Tile t2 ) => t1.RowInChunk.CompareTo( t2.RowInChunk ) );
					break;
				case SortMethod.LeftmostAvailable:
				case SortMethod.LeftmostThird:
				case SortMethod.CenterMovingLeft:
					workingTiles.Sort( ( Tile t1, Tile t2 ) => t1.ColumnInChunk.CompareTo( t2.ColumnInChunk ) );
					break;
				case SortMethod.RightmostAvailable:
				case SortMethod.RightmostThird:
				case SortMethod.CenterMovingRight:
					workingTiles.Sort( ( Tile t1, Tile t2 ) => t2.ColumnInChunk.CompareTo( t1.ColumnInChunk ) );
					break;
			}
		}

		int LeftMargin = 0;
		int TopMargin = 0;
		// Boss or NPC placement and must-be-visible types keep 128 pixels clear of the left, right
		// and top edges in ground-level chunks; the bottom is limited only by the chunk height.
		if ( ( TypeData.MustBeVisibleToPlayer || FindType == FindLocationType.ForBossORNPC ) && Metadata.DungeonNode.IsGroundLevel )
		{
			TopMargin = 128;
			LeftMargin = 128;
		}
		int RightLimit = CurrentWidthInPixels - LeftMargin;
		int BottomLimit = CurrentHeightInPixels;

		bool IsBlocked;
		ZenmevelPoint Candidate;
		int Index = 0;
		// Tries until they run out, or, when tied to a tile list, until that list is empty.
		while ( NumberOfTriesAllowed > 0 && ( !IsLimitedToTileList || workingTiles.Count > 0 ) )
		{
			if ( workingTiles.Count > 0 )
			{
				// The Available methods take the first sorted tile, the centre methods the middle
				// one, the third methods a random one among the first third, and others any random
				// tile. E.g. 9 tiles with LeftmostThird picks among indices 0 to 2.
				switch ( SortMethod )
				{
					case SortMethod.LowestAvailable:
					case SortMethod.HighestAvailable:
					case SortMethod.LeftmostAvailable:
					case SortMethod.RightmostAvailable:
						Index = 0;
						break;
					case SortMethod.CenterMovingLeft:
					case SortMethod.CenterMovingRight:
						Index = workingTiles.Count / 2;
						break;
					case SortMethod.LeftmostThird:
					case SortMethod.RightmostThird:
						Index = Random.Next( 0, workingTiles.Count / 3 );
						break;
					default:
						Index = Random.Next( 0, workingTiles.Count );
						break;
				}
				Tile = workingTiles[ Index ];
				workingTiles.RemoveAt( Index );
				// Each tried tile is removed so it is never retried; X is random within its pixel
				// bounds and Y is its lower central seed spot.
				Candidate = ZenmevelPoint.Create( Random.Next( Tile.BoundsInWorldCoordinates.Left, Tile.BoundsInWorldCoordinates.Right ), Tile.CalculateEntityLowerCentralSeedSpot( 1 ).Y );
			}
			else
			{
				if ( IsLimitedToTileList )
					return ZenmevelPoint.Create( -1, -1 );
				// Without a tile list, the starting location is tried once, then random points
				// anywhere in the chunk.
				if ( StartingLocation.X > 0 && SeedingType != EntitySeedingType.AbsolutelyAnywhere )
				{
					Candidate = StartingLocation;
					StartingLocation = ZenmevelPoint.ZeroZeroPoint;
				}
				else
					Candidate = ZenmevelPoint.Create( Random.Next( 0, CurrentWidthInPixels ), Random.Next( 0, CurrentHeightInPixels ) );
			}

			Candidate.SnapYToTileOffset();
			TestRectangle = CollisionRectangle;
			// The rectangle is centred on the candidate X with its bottom at the candidate Y.
			TestRectangle.X = Candidate.X - HalfWidth;
			TestRectangle.Y = Candidate.Y - TestRectangle.Height;
			OverlappedTiles = GetAllTilesOverlappedByRectangle( TestRectangle );

			IsBlocked = false;
			if ( TestRectangle.X < LeftMargin )
				IsBlocked = true;
			else if ( TestRectangle.Right > RightLimit )
				IsBlocked = true;
			if ( TestRectangle.Y < TopMargin )
				IsBlocked = true;
			else if ( TestRectangle.Bottom > BottomLimit )
				IsBlocked = true;

			if ( !IsBlocked )
			{
				for ( int i = 0; i < OverlappedTiles.Count; i++ )
				{
					if ( OverlappedTiles[ i ].CollidesWithLayersForEntityType( TypeData.CollisionProfile, CollideWithTileBehaviorTypes, Candidate.X, Candidate.Y, HalfWidth, CollisionRectangle.Height, null, WithWorldType, PlayerCollisionType ) )
					{
						IsBlocked = true;
						break;
					}
				}
			}

			if ( !IsBlocked )
			{
				// Only overlapping entities whose type actually collides with this type under the
				// given flags block the spot.
				OverlappingEntities = GetAllEntitiesWhoseCollisionRectanglesOverlap( TestRectangle, Candidate, TypeData, OverlappedTiles, Collision );
				for ( int i = 0; i < OverlappingEntities.Count; i++ )
				{
					IsBlocked = TypeData.CollidesWith( OverlappingEntities[ i ].TypeData, GameEntityDepth.Unknown, GameEntityDepth.Unknown, false, false, WithWorldType, CollisionFlags, PlayerCollisionType );
					if ( IsBlocked )
						break;
				}
				if ( !IsBlocked )
					return Candidate;
			}

			NumberOfTriesAllowed--;
		}
		return ZenmevelPoint.Create( -1, -1 );
	}

	/// <summary>
	/// Restricts the next placement to the horizontal run of seed tiles on the focal tile's row
	/// that connects to it. Passes add any remaining seed tile on that row one column from a
	/// collected tile until a pass adds nothing, capped at 1000. E.g. focal column 5 with seed
	/// tiles at columns 3 to 7 and 9 collects 3 to 7. A focal point off the grid or not on a seed
	/// tile leaves the restriction empty.
	/// </summary>
	public void FillContiguousSeedReadyTilesNearFocalPoint( ZenmevelPoint Point, EntitySeedingType SeedingType )
	{
		List<Tile> SeedTiles = GetTilesToSeedOnForSeedingType( SeedingType );
		TilesNearFocalPoint.Clear();

		int FocalCol = Point.X >> 6;
		int FocalRow = Point.Y >> 6;
		if ( FocalCol < 0 || FocalRow < 0 || FocalCol >= CurrentWidthInTiles || FocalRow >= CurrentHeightInTiles )
			return;

		Tile FocalTile = Tiles[ FocalRow ][ FocalCol ];
		if ( !SeedTiles.Contains( FocalTile ) )
			return;

		workingTiles.Clear();
		for ( int i = 0; i < SeedTiles.Count; i++ )
		{
			if ( SeedTiles[ i ] != FocalTile )
				workingTiles.Add( SeedTiles[ i ] );
		}
		TilesNearFocalPoint.Add( FocalTile );

		//keep growing the row outward from the focal tile until nothing more joins
		Tile KnownTile, CandidateTile;
		int AddedThisPass = 0;
		int Passes = 0;
		do
		{
			AddedThisPass = 0;
			for ( int i = TilesNearFocalPoint.Count - 1; i >= 0; i-- )
			{
				KnownTile = TilesNearFocalPoint[ i ];
				for ( int j = workingTiles.Count - 1; j >= 0; j-- )
				{
					CandidateTile = workingTiles[ j ];
					if ( CandidateTile.RowInChunk != KnownTile.RowInChunk )
						continue;
					if ( CandidateTile.ColumnInChunk == KnownTile.ColumnInChunk - 1 || CandidateTile.ColumnInChunk == KnownTile.ColumnInChunk + 1 )
					{
						workingTiles.RemoveAt( j );
						TilesNearFocalPoint.Add( CandidateTile );
						AddedThisPass++;
					}
				}
			}
			Passes++;
		}
		while ( AddedThisPass > 0 && Passes < 1000 );

		workingTiles.Clear();
	}

	/// <summary>
	/// Restricts the next placement to seed tiles in a box around the focal tile; the upper bounds
	/// are exclusive, so offsets 2 and 1 cover columns focal - 2 to focal + 1 and rows focal - 1 to
	/// focal.
	/// </summary>
	public void FillBoundedSeedReadyTilesNearFocalPoint( ZenmevelPoint Point, EntitySeedingType SeedingType, int MaxColOffset, int MaxRowOffset )
	{
		List<Tile> SeedTiles = GetTilesToSeedOnForSeedingType( SeedingType );
		TilesNearFocalPoint.Clear();

		int FocalCol = Point.X >> 6;
		int FocalRow = Point.Y >> 6;
		Tile Tile;
		for ( int col = FocalCol - MaxColOffset; col < FocalCol + MaxColOffset; col++ )
		{
			for ( int row = FocalRow - MaxRowOffset; row < FocalRow + MaxRowOffset; row++ )
			{
				if ( col < 0 || row < 0 || col >= CurrentWidthInTiles || row >= CurrentHeightInTiles )
					continue;
				Tile = Tiles[ row ][ col ];
				if ( SeedTiles.Contains( Tile ) )
					TilesNearFocalPoint.Add( Tile );
			}
		}
	}

	/// <summary>
	/// Overloads that supply local placeholders for the LowestTopSolidY and collided-entity
	/// outputs.
	/// </summary>
	public InvalidLocationTypeFlags GetIsValidLocationForExistingEntity( GameEntity Entity, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision, CollisionFlags CollisionFlags, bool CanBeFallingFromAbove )
	{
		int LowestTopSolidY = 0;
		GameEntity EntityCollidedWith;
		return GetIsValidLocationForExistingEntity( Entity, ProposedLocation, CanBeSeededOnInacessible, Collision, CollisionFlags, CanBeFallingFromAbove, ref LowestTopSolidY, out EntityCollidedWith );
	}

	public InvalidLocationTypeFlags GetIsValidLocationForExistingEntity( GameEntity Entity, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision, CollisionFlags CollisionFlags, bool CanBeFallingFromAbove, out GameEntity EntityCollidedWith )
	{
		int LowestTopSolidY = 0;
		return GetIsValidLocationForExistingEntity( Entity, ProposedLocation, CanBeSeededOnInacessible, Collision, CollisionFlags, CanBeFallingFromAbove, ref LowestTopSolidY, out EntityCollidedWith );
	}

	public InvalidLocationTypeFlags GetIsValidLocationForExistingEntity( GameEntity Entity, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision, CollisionFlags CollisionFlags, bool CanBeFallingFromAbove, ref int LowestTopSolidY )
	{
		GameEntity EntityCollidedWith;
		return GetIsValidLocationForExistingEntity( Entity, ProposedLocation, CanBeSeededOnInacessible, Collision, CollisionFlags, CanBeFallingFromAbove, ref LowestTopSolidY, out EntityCollidedWith );
	}

	/// <summary>
	/// Checks whether an existing entity may stand at ProposedLocation and returns which kinds of
	/// collision stop it. Below the chunk or outside its pixel bounds counts as a tile collision,
	/// and child pieces are always valid. Entities on overlapped tiles are checked first unless the
	/// profile is preemptively immune, skipping itself, its children and absent ones; the first
	/// real collision returns at once unless KeepsCheckingEvenAfterFoundEntityToCollideWith is set,
	/// in which case tiles are still checked and both flags can come back.
	/// </summary>
	public InvalidLocationTypeFlags GetIsValidLocationForExistingEntity( GameEntity Entity, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision, CollisionFlags CollisionFlags, bool CanBeFallingFromAbove, ref int LowestTopSolidY, out GameEntity EntityCollidedWith )
	{
		EntityCollidedWith = null;
		int ChunkHeight = CurrentHeightInPixels;
		if ( ProposedLocation.Y > ChunkHeight )
			return InvalidLocationTypeFlags.CollidedWithTiles;
		if ( Entity.ParentEntity != null )
			return InvalidLocationTypeFlags.None;

		PlayerCollisionType PlayerCollision = Entity.CalculatePlayerCollisionType();
		CollisionProfile Profile = Entity.TypeData.CollisionProfile;
		ZenmevelRectangle EntityRectangle = Entity.TypeData.GetCollisionRectangle( ProposedLocation.X, ProposedLocation.Y, Entity.CurrentScaleSim, Entity.CurrentHeightOnlyScaleSim, Collision, CollisionFlavor.Regular );
		if ( EntityRectangle.X < 0 || EntityRectangle.Right >= CurrentWidthInPixels || EntityRectangle.Y < 0 || EntityRectangle.Bottom >= ChunkHeight )
			return InvalidLocationTypeFlags.CollidedWithTiles;

		List<Tile> OverlappedTiles = GetAllTilesOverlappedByRectangle( EntityRectangle );
		ChunkToEntityCollisionCheckCycleNonSim++;
		if ( ChunkToEntityCollisionCheckCycleNonSim > 20000000 )
			ChunkToEntityCollisionCheckCycleNonSim = 0;

		InvalidLocationTypeFlags Result = InvalidLocationTypeFlags.None;
		Tile Tile;
		GameEntity OtherEntity;
		ZenmevelRectangle Intersection;
		if ( !Profile.IsImmuneToAllEntitiesForCollisionsPreemptively )
		{
			for ( int i = 0; i < OverlappedTiles.Count; i++ )
			{
				Tile = OverlappedTiles[ i ];
				if ( Tile.GameEntitiesWithCollisionFootprintOnThisTile == null )
					continue;
				for ( int j = 0; j < Tile.GameEntitiesWithCollisionFootprintOnThisTile.Count; j++ )
				{
					OtherEntity = Tile.GameEntitiesWithCollisionFootprintOnThisTile[ j ];
					if ( OtherEntity.LastChunkToEntityCollisionCheckCycleNonSim == ChunkToEntityCollisionCheckCycleNonSim )
						continue;
					OtherEntity.LastChunkToEntityCollisionCheckCycleNonSim = ChunkToEntityCollisionCheckCycleNonSim;
					if ( OtherEntity == Entity )
						continue;
					if ( OtherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe ) )
						continue;
					if ( OtherEntity.ParentEntity == Entity )
						continue;
					Intersection = Entity.GetCollisionIntersectionWithEntity( ProposedLocation, Collision, OtherEntity );
					if ( Intersection.Width <= 0 && Intersection.Height <= 0 )
						continue;
					if ( Entity.IsValidToCollideWithOtherEntity( OtherEntity, ProposedLocation, CanBeFallingFromAbove, CollisionType.WithActor, CollisionFlags, ref LowestTopSolidY ) )
					{
						EntityCollidedWith = OtherEntity;
						if ( ( CollisionFlags & CollisionFlags.KeepsCheckingEvenAfterFoundEntityToCollideWith ) != CollisionFlags.KeepsCheckingEvenAfterFoundEntityToCollideWith )
							return InvalidLocationTypeFlags.CollidedWithEntity;
						Result |= InvalidLocationTypeFlags.CollidedWithEntity;
						break;
					}
				}
			}
		}

		// Tile layers are tested with the entity's effective actor width and height, and the
		// entity itself is passed only when it can be falling from above.
		int HalfWidth = Entity.GetEffectiveCollisionWithActorHalfWidth();
		int Height = Entity.GetEffectiveCollisionWithActorHeight();
		for ( int i = 0; i < OverlappedTiles.Count; i++ )
		{
			Tile = OverlappedTiles[ i ];
			if ( Tile.CollidesWithLayersForEntityType( Profile, false, ProposedLocation.X, ProposedLocation.Y, HalfWidth, Height, CanBeFallingFromAbove ? Entity : null, CollisionType.WithActor, PlayerCollision ) )
			{
				Result |= InvalidLocationTypeFlags.CollidedWithTiles;
				if ( AllowDebugOutputOfCheckIsValid )
					ZenmevelDebugging.ZenmevelDebugLogSingleLine( Entity.TypeData.TypeAsString + "," + Tile.RowInChunk + "," + Tile.ColumnInChunk, Verbosity.Displayed );
				return Result;
			}
		}
		return Result;
	}

	/// <summary>
	/// Validity for a spell against tiles the caller already computed: tile layers first, then,
	/// unless preemptively immune, only entities that are neither spells nor characters or
	/// monsters.
	/// </summary>
	public bool GetIsValidLocationForExistingSpellEntity( GameEntity Entity, ZenmevelPoint ProposedLocation, CollisionType Collision, CollisionFlags CollisionFlags, List<Tile> OverlappingTiles )
	{
		CollisionProfile Profile = Entity.TypeData.CollisionProfile;
		Tile Tile;
		GameEntity OtherEntity;
		int HalfWidth = Entity.GetEffectiveCollisionWithActorHalfWidth();
		int Height = Entity.GetEffectiveCollisionWithActorHeight();
		for ( int i = 0; i < OverlappingTiles.Count; i++ )
		{
			Tile = OverlappingTiles[ i ];
			if ( Tile.CollidesWithLayersForEntityType( Profile, false, ProposedLocation.X, ProposedLocation.Y, HalfWidth, Height, null, CollisionType.WithActor, PlayerCollisionType.None ) )
				return false;
		}

		if ( Profile.IsImmuneToAllEntitiesForCollisionsPreemptively )
			return true;

		ChunkToEntityCollisionCheckCycleNonSim++;
		if ( ChunkToEntityCollisionCheckCycleNonSim > 20000000 )
			ChunkToEntityCollisionCheckCycleNonSim = 0;

		int LowestTopSolidY = 0;
		ZenmevelRectangle Intersection;
		for ( int i = 0; i < OverlappingTiles.Count; i++ )
		{
			Tile = OverlappingTiles[ i ];
			if ( Tile.GameEntitiesWithCollisionFootprintOnThisTile == null )
				continue;
			for ( int j = 0; j < Tile.GameEntitiesWithCollisionFootprintOnThisTile.Count; j++ )
			{
				OtherEntity = Tile.GameEntitiesWithCollisionFootprintOnThisTile[ j ];
				if ( OtherEntity.TypeData.CollisionProfile.IsSpellActorForCollisions || OtherEntity.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions )
					continue;
				if ( OtherEntity.LastChunkToEntityCollisionCheckCycleNonSim == ChunkToEntityCollisionCheckCycleNonSim )
					continue;
				OtherEntity.LastChunkToEntityCollisionCheckCycleNonSim = ChunkToEntityCollisionCheckCycleNonSim;
				if ( OtherEntity == Entity )
					continue;
				if ( OtherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe ) )
					continue;
				if ( OtherEntity.ParentEntity == Entity )
					continue;
				Intersection = Entity.GetCollisionIntersectionWithEntity( ProposedLocation, Collision, OtherEntity );
				if ( Intersection.Width <= 0 && Intersection.Height <= 0 )
					continue;
				if ( Entity.IsValidToCollideWithOtherEntity( OtherEntity, ProposedLocation, false, CollisionType.WithActor, CollisionFlags, ref LowestTopSolidY ) )
					return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Check against a single tile: its basic layer collision first, then each entity on that tile,
	/// without the cycle stamp.
	/// </summary>
	public bool GetIsValidLocationUnderEntityNarrowView( GameEntity Entity, ZenmevelPoint ProposedLocation, Tile OverlappingTile, CollisionType Collision, CollisionFlags CollisionFlags, bool CanBeFallingFromAbove )
	{
		if ( OverlappingTile == null )
			return false;

		PlayerCollisionType PlayerCollision = Entity.CalculatePlayerCollisionType();
		CollisionProfile Profile = Entity.TypeData.CollisionProfile;
		if ( OverlappingTile.GetBasicWouldEntityCollideWithLayers( Profile, PlayerCollision, false ) )
			return false;
		if ( Profile.IsImmuneToAllEntitiesForCollisionsPreemptively )
			return true;
		if ( OverlappingTile.GameEntitiesWithCollisionFootprintOnThisTile == null )
			return true;

		int LowestTopSolidY = 0;
		GameEntity OtherEntity;
		ZenmevelRectangle Intersection;
		for ( int i = 0; i < OverlappingTile.GameEntitiesWithCollisionFootprintOnThisTile.Count; i++ )
		{
			OtherEntity = OverlappingTile.GameEntitiesWithCollisionFootprintOnThisTile[ i ];
			if ( OtherEntity == Entity )
				continue;
			if ( OtherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe ) )
				continue;
			if ( OtherEntity.ParentEntity == Entity )
				continue;
			Intersection = Entity.GetCollisionIntersectionWithEntity( ProposedLocation, Collision, OtherEntity );
			if ( Intersection.Width <= 0 && Intersection.Height <= 0 )
				continue;
			if ( Entity.IsValidToCollideWithOtherEntity( OtherEntity, ProposedLocation, CanBeFallingFromAbove, CollisionType.WithActor, CollisionFlags, ref LowestTopSolidY ) )
				return false;
		}
		return true;
	}

	/// <summary>
	/// Overloads choose the world collision kind from the type, rigid for non-actors and flexible
	/// for actors, and default to testing tile behavior types at scale 1.
	/// </summary>
	public bool GetIsValidLocationForNewEntity( GameEntityTypeData TypeData, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision, float ScaleToCheck )
	{
		CollisionType WithWorldType = TypeData.ActorSubData == null ? CollisionType.WithWorldRigid : CollisionType.WithWorldFlexible;
		return GetIsValidLocationForNewEntity( TypeData, ProposedLocation, CanBeSeededOnInacessible, Collision, null, true, WithWorldType, true, ScaleToCheck );
	}

	public bool GetIsValidLocationForNewEntity( GameEntityTypeData TypeData, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision )
	{
		CollisionType WithWorldType = TypeData.ActorSubData == null ? CollisionType.WithWorldRigid : CollisionType.WithWorldFlexible;
		return GetIsValidLocationForNewEntity( TypeData, ProposedLocation, CanBeSeededOnInacessible, Collision, null, true, WithWorldType, true, 1f );
	}

	public bool GetIsValidLocationForNewEntity( GameEntityTypeData TypeData, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision, GameEntity EntityToSkipCollisionsWith, bool CollidesWithEntitiesCreatedByEntityToSkip )
	{
		CollisionType WithWorldType = TypeData.ActorSubData == null ? CollisionType.WithWorldRigid : CollisionType.WithWorldFlexible;
		return GetIsValidLocationForNewEntity( TypeData, ProposedLocation, CanBeSeededOnInacessible, Collision, EntityToSkipCollisionsWith, CollidesWithEntitiesCreatedByEntityToSkip, WithWorldType, true, 1f );
	}

	public bool GetIsValidLocationForNewEntity( GameEntityTypeData TypeData, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision, GameEntity EntityToSkipCollisionsWith, bool CollidesWithEntitiesCreatedByEntityToSkip, bool CollideWithTileBehaviorType )
	{
		CollisionType WithWorldType = TypeData.ActorSubData == null ? CollisionType.WithWorldRigid : CollisionType.WithWorldFlexible;
		return GetIsValidLocationForNewEntity( TypeData, ProposedLocation, CanBeSeededOnInacessible, Collision, EntityToSkipCollisionsWith, CollidesWithEntitiesCreatedByEntityToSkip, WithWorldType, CollideWithTileBehaviorType, 1f );
	}

	/// <summary>
	/// Validity for an entity not yet created. Below the chunk fails; must-be-visible types in
	/// ground-level chunks need more than 128 pixels between their half width and each side, e.g.
	/// half width 40 at X 160 fails since 120 &lt;= 128. Then tile layers, then overlapping
	/// entities, skipping an optional entity and, unless asked, anything it created, and letting
	/// spells pass through characters and monsters.
	/// </summary>
	public bool GetIsValidLocationForNewEntity( GameEntityTypeData TypeData, ZenmevelPoint ProposedLocation, bool CanBeSeededOnInacessible, CollisionType Collision, GameEntity EntityToSkipCollisionsWith, bool CollidesWithEntitiesCreatedByEntityToSkip, CollisionType WithWorldType, bool CollideWithTileBehaviorType, float ScaleToCheck )
	{
		if ( ProposedLocation.Y > CurrentHeightInPixels )
			return false;

		if ( TypeData.MustBeVisibleToPlayer && GetIsGroundLevelChunk() )
		{
			if ( ProposedLocation.X - TypeData.BaseCollisionWithActorHalfWidth <= 128 )
				return false;
			if ( ProposedLocation.X + TypeData.BaseCollisionWithActorHalfWidth >= CurrentWidthInPixels - 128 )
				return false;
		}

		CollisionProfile Profile = TypeData.CollisionProfile;
		ZenmevelRectangle EntityRectangle = TypeData.GetCollisionRectangle( ProposedLocation.X, ProposedLocation.Y, ScaleToCheck, 1f, Collision, CollisionFlavor.Regular );
		List<Tile> OverlappedTiles = GetAllTilesOverlappedByRectangle( EntityRectangle );
		Tile Tile;
		for ( int i = 0; i < OverlappedTiles.Count; i++ )
		{
			Tile = OverlappedTiles[ i ];
			if ( Tile.CollidesWithLayersForEntityType( Profile, CollideWithTileBehaviorType, ProposedLocation.X, ProposedLocation.Y, TypeData.BaseCollisionWithActorHalfWidth, TypeData.BaseCollisionWithActorHeight, null, WithWorldType, PlayerCollisionType.None ) )
				return false;
		}

		ChunkToEntityCollisionCheckCycleNonSim++;
		if ( ChunkToEntityCollisionCheckCycleNonSim > 20000000 )
			ChunkToEntityCollisionCheckCycleNonSim = 0;

		GameEntity OtherEntity;
		for ( int i = 0; i < OverlappedTiles.Count; i++ )
		{
			Tile = OverlappedTiles[ i ];
			if ( Tile.GameEntitiesWithCollisionFootprintOnThisTile == null )
				continue;
			for ( int j = 0; j < Tile.GameEntitiesWithCollisionFootprintOnThisTile.Count; j++ )
			{
				OtherEntity = Tile.GameEntitiesWithCollisionFootprintOnThisTile[ j ];
				if ( OtherEntity.LastChunkToEntityCollisionCheckCycleNonSim == ChunkToEntityCollisionCheckCycleNonSim )
					continue;
				OtherEntity.LastChunkToEntityCollisionCheckCycleNonSim = ChunkToEntityCollisionCheckCycleNonSim;
				if ( EntityToSkipCollisionsWith != null )
				{
					if ( OtherEntity == EntityToSkipCollisionsWith )
						continue;
					if ( !CollidesWithEntitiesCreatedByEntityToSkip && OtherEntity.CreatedByEntityWithID == EntityToSkipCollisionsWith.PrimaryKeyID )
						continue;
				}
				if ( !OtherEntity.GetIsThereAnyChanceOfIntersectionBetweenThisEntityAndAnotherEntityType( ProposedLocation, TypeData ) )
					continue;
				if ( OtherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe ) )
					continue;
				if ( OtherEntity.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions && TypeData.CollisionProfile.IsSpellActorForCollisions )
					continue;
				if ( !EntityRectangle.IntersectsWith( OtherEntity.GetCollisionRectangle( Collision, CollisionFlavor.Regular ) ) )
					continue;
				if ( TypeData.CollidesWith( OtherEntity.TypeData, TypeData.EntityCollisionDepth, OtherEntity.EffectiveEntityCollisionDepth, false, false, WithWorldType, CollisionFlags.None, PlayerCollisionType.None ) )
					return false;
			}
		}
		return true;
	}

	/// <summary>
	/// First entity in list order of any listed type that is not absent, meets the rectangle and is
	/// rendered.
	/// </summary>
	public GameEntity GetSingleCollidingEntityOfType( ZenmevelRectangle CollisionRectangle, CollisionType CollisionType, params GameEntityType[] GameEntityTypes )
	{
		GameEntity Entity;
		bool IsMatchingType;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			IsMatchingType = false;
			for ( int j = 0; j < GameEntityTypes.Length; j++ )
			{
				if ( Entity.TypeData.FinalType == GameEntityTypes[ j ] )
				{
					IsMatchingType = true;
					break;
				}
			}
			if ( !IsMatchingType )
				continue;
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
				continue;
			if ( !Entity.GetCollisionRectangle( CollisionType, CollisionFlavor.Regular ).IntersectsWith( CollisionRectangle ) )
				continue;
			if ( !Entity.GetShouldRender() )
				continue;
			return Entity;
		}
		return null;
	}

	/// <summary>
	/// Fills the shared static entity list in reverse list order; the next query using that list
	/// overwrites the result.
	/// </summary>
	public List<GameEntity> GetAllCollidingEntitiesOfType( ZenmevelRectangle CollisionRectangle, CollisionType CollisionType, params GameEntityType[] GameEntityTypes )
	{
		List<GameEntity> Found = tempGameEntityResultList_Entities;
		Found.Clear();
		GameEntity Entity;
		bool IsMatchingType;
		for ( int i = GameEntities.Count - 1; i >= 0; i-- )
		{
			Entity = GameEntities[ i ];
			IsMatchingType = false;
			for ( int j = 0; j < GameEntityTypes.Length; j++ )
			{
				if ( Entity.TypeData.FinalType == GameEntityTypes[ j ] )
				{
					IsMatchingType = true;
					break;
				}
			}
			if ( !IsMatchingType )
				continue;
			if ( !Entity.GetShouldRender() )
				continue;
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
				continue;
			if ( !Entity.GetCollisionRectangle( CollisionType, CollisionFlavor.Regular ).IntersectsWith( CollisionRectangle ) )
				continue;
			Found.Add( Entity );
		}
		return Found;
	}

	/// <summary>
	/// First actor that can be an NPC, is not a player, optionally is not moving sideways, and
	/// overlaps with positive width and height. A non-negative ID limit keeps only smaller IDs,
	/// e.g. limit 500 accepts 499 but not 500; a negative limit turns it off.
	/// </summary>
	public GameEntity GetCollidingNPC( ZenmevelRectangle CollisionRectangle, bool MustBeStandingStill, long IDThatNPCMustBeLowerThan )
	{
		GameEntity Entity;
		ZenmevelRectangle Intersection;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( IDThatNPCMustBeLowerThan >= 0 && Entity.PrimaryKeyID >= IDThatNPCMustBeLowerThan )
				continue;
			if ( Entity.TypeData.Category != GameEntityCategory.Actor )
				continue;
			if ( !Entity.TypeData.ActorSubData.GetCanBeNPC( false, false, true ) )
				continue;
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
				continue;
			if ( Entity.PlayerCharacterInstanceSubData != null )
				continue;
			if ( MustBeStandingStill && Entity.ActorInstanceSubData != null && Entity.ActorInstanceSubData.CurrentMovementRateX != 0 )
				continue;
			Intersection = CollisionRectangle.GetIntersectionWith( Entity.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell ) );
			if ( Intersection.Width <= 0 || Intersection.Height <= 0 )
				continue;
			if ( !Entity.GetShouldRender() )
				continue;
			return Entity;
		}
		return null;
	}

	/// <summary>
	/// First present, rendered actor whose type applies a healing ability to colliding players and
	/// whose collision overlaps the given entity.
	/// </summary>
	public GameEntity GetCollidingHealer( GameEntity EntityToFindFor )
	{
		GameEntity Entity;
		ZenmevelRectangle Intersection;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( Entity.TypeData.ActorSubData == null || Entity.TypeData.ActorSubData.HealingAbilityAppliedToCollidingPlayers == AbilityType.None )
				continue;
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
				continue;
			Intersection = EntityToFindFor.GetCollisionIntersectionWithEntity( CollisionType.WithActor, Entity );
			if ( Intersection.Width <= 0 || Intersection.Height <= 0 )
				continue;
			if ( !Entity.GetShouldRender() )
				continue;
			return Entity;
		}
		return null;
	}

	/// <summary>
	/// Searched from the end of the list, so the last message-bearing actor in list order wins;
	/// player characters and the excluded entity never match.
	/// </summary>
	public GameEntity GetCollidingMessageObject( ZenmevelRectangle CollisionRectangle, GameEntity EntityToExclude )
	{
		GameEntity Entity;
		for ( int i = GameEntities.Count - 1; i >= 0; i-- )
		{
			Entity = GameEntities[ i ];
			if ( Entity.ActorInstanceSubData == null || Entity.ActorInstanceSubData.MessageToShow == "" )
				continue;
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) || Entity == EntityToExclude )
				continue;
			if ( !Entity.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ).IntersectsWith( CollisionRectangle ) )
				continue;
			if ( Entity.PlayerCharacterInstanceSubData != null )
				continue;
			if ( !Entity.GetShouldRender() )
				continue;
			return Entity;
		}
		return null;
	}

	/// <summary>
	/// Also searched from the end; types flagged DoNotRenderOrInteractAtAll and player characters
	/// never match.
	/// </summary>
	public GameEntity GetCollidingEntityOfType( ZenmevelRectangle CollisionRectangle, GameEntity EntityToExclude, params GameEntityType[] EntityTypes )
	{
		GameEntity Entity;
		bool IsMatchingType = false;
		for ( int i = GameEntities.Count - 1; i >= 0; i-- )
		{
			Entity = GameEntities[ i ];
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) || Entity == EntityToExclude )
				continue;
			if ( Entity.TypeData.DoNotRenderOrInteractAtAll )
				continue;
			IsMatchingType = false;
			for ( int j = 0; j < EntityTypes.Length; j++ )
			{
				if ( EntityTypes[ j ] == Entity.TypeData.FinalType )
				{
					IsMatchingType = true;
					break;
				}
			}
			if ( !IsMatchingType )
				continue;
			if ( !Entity.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ).IntersectsWith( CollisionRectangle ) )
				continue;
			if ( Entity.PlayerCharacterInstanceSubData != null )
				continue;
			if ( !Entity.GetShouldRender() )
				continue;
			return Entity;
		}
		return null;
	}

	/// <summary>
	/// Steps from Start toward End 32 pixels at a time and fails at the first tile whose
	/// center-walls layer is ground or floor, starting with the tile at Start. Each axis snaps to
	/// End once passed and the walk ends when both have arrived, without testing the tile at End.
	/// After 71 tests, about 2,240 pixels, it reports no line of sight.
	/// </summary>
	public bool GetIsThereLineOfSightBetweenPoints( ZenmevelPoint Start, ZenmevelPoint End )
	{
		double Angle = Mat.AngleBetweenPointsRadiansDouble( Start, End );
		int StepLength = 32;
		float StepX = (float)( StepLength * Math.Cos( Angle ) );
		float StepY = (float)( StepLength * Math.Sin( Angle ) );
		Vector2 Current = Start.ToVector2();
		int StepsTaken = 0;
		bool HasReachedX = false;
		bool HasReachedY = false;
		while ( true )
		{
			Tile Tile = GetTileAtPoint( Mathf.RoundToInt( Current.x ), Mathf.RoundToInt( Current.y ) );
			if ( Tile != null )
			{
				TileLayerTypeData CenterLayerType = Tile.GetLayerTypeData( TileLayerFunction.CenterWalls );
				if ( CenterLayerType.CollisionProfile.IsGround || CenterLayerType.CollisionProfile.IsFloor )
					return false;
			}

			StepsTaken++;
			if ( StepsTaken > 70 )
				return false;

			Current.x += StepX;
			Current.y += StepY;

			HasReachedX = false;
			HasReachedY = false;
			if ( StepX >= 0 && Current.x >= End.X )
				HasReachedX = true;
			else if ( StepX < 0 && Current.x <= End.X )
				HasReachedX = true;
			if ( HasReachedX )
				Current.x = End.X;

			if ( StepY >= 0 && Current.y >= End.Y )
				HasReachedY = true;
			else if ( StepY < 0 && Current.y <= End.Y )
				HasReachedY = true;
			if ( HasReachedY )
				Current.y = End.Y;

			if ( HasReachedX && HasReachedY )
				break;
		}
		return true;
	}

	/// <summary>
	/// Last entity in list order that has an interaction interface or a transform-on-interaction
	/// type, matches RequiredInteractionType (None accepts any), overlaps, is rendered and is not a
	/// player. A type barred from transforming under a region special status is skipped while its
	/// region has that status; RegionSpecialStatus.Length means no such bar.
	/// </summary>
	public GameEntity GetCollidingEntityWithInteractionPossibility( ZenmevelRectangle CollisionRectangle, GameEntity EntityToExclude, PlayerInteractionInterfaceType RequiredInteractionType )
	{
		GameEntity Entity;
		for ( int i = GameEntities.Count - 1; i >= 0; i-- )
		{
			Entity = GameEntities[ i ];
			if ( Entity.TypeData.PlayerInteractionInterfaceType == PlayerInteractionInterfaceType.None && Entity.TypeData.TransformsIntoUponPlayerInteraction == GameEntityType.None )
				continue;
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) || Entity == EntityToExclude )
				continue;
			if ( Entity.TypeData.DoNotRenderOrInteractAtAll )
				continue;
			if ( RequiredInteractionType != PlayerInteractionInterfaceType.None && Entity.TypeData.PlayerInteractionInterfaceType != RequiredInteractionType )
				continue;
			if ( !Entity.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ).IntersectsWith( CollisionRectangle ) )
				continue;
			if ( Entity.PlayerCharacterInstanceSubData != null )
				continue;
			if ( !Entity.GetShouldRender() )
				continue;
			if ( Entity.TypeData.CannotTransformUponPlayerInteractionIfRegionSpecialStatusIs != RegionSpecialStatus.Length && Entity.CurrentChunk != null && Entity.CurrentChunk.Region != null &&
				Entity.CurrentChunk.Region.SpecialStatus == Entity.TypeData.CannotTransformUponPlayerInteractionIfRegionSpecialStatusIs )
				continue;
			return Entity;
		}
		return null;
	}

	/// <summary>
	/// Moves the rectangle into each static object's local coordinates by subtracting its location,
	/// then tests its entrance footprints; returns the first hit and its entrance index, or null
	/// and -1.
	/// </summary>
	public GameEntity GetCollidingEntrance( ZenmevelRectangle CollisionRectangle, out int CollidingEntranceIndex )
	{
		GameEntity Entity;
		ZenmevelRectangle RelativeRectangle;
		EntranceDefinition Entrance;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( Entity.TypeData.Category != GameEntityCategory.StaticObject )
				continue;
			if ( Entity.TypeData.StaticObjectSubData.EntranceDefinitions == null )
				continue;
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
				continue;
			if ( !Entity.GetShouldRender() )
				continue;

			RelativeRectangle = CollisionRectangle;
			RelativeRectangle.X = RelativeRectangle.X - Entity.CurrentLocation.X;
			RelativeRectangle.Y = RelativeRectangle.Y - Entity.CurrentLocation.Y;
			for ( int j = 0; j < Entity.TypeData.StaticObjectSubData.EntranceDefinitions.Length; j++ )
			{
				Entrance = Entity.TypeData.StaticObjectSubData.EntranceDefinitions[ j ];
				if ( Entrance.RelativeFootprint.IntersectsWith( RelativeRectangle ) )
				{
					CollidingEntranceIndex = j;
					return Entity;
				}
			}
		}
		CollidingEntranceIndex = -1;
		return null;
	}
	#endregion

	#region simulation
	/// <summary>
	/// One simulation tick: gather windstorm generators, decide the halts (returning early while
	/// all players are paused), refresh music, run the region and node spawn timers, record the
	/// first sim second, let actors check AI orders, apply local controls, step each entity while
	/// queueing death handling and gathering removals, finish removals, advance environmental
	/// threats, and let the dungeon node decide whether its type changes.
	/// </summary>
	public void ProcessSimStep()
	{
		if ( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "ProcessSimStep: this's ShouldBeDumpedFromMemory flag is set!" );

		GameEntitiesThatAreWindstormGenerators.Clear();
		GameEntity Entity;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			switch ( Entity.TypeData.FinalType )
			{
				case GameEntityType.WindstormGenerator:
				case GameEntityType.StormTrap:
				case GameEntityType.StormTrapDuplicate:
					GameEntitiesThatAreWindstormGenerators.Add( Entity );
					break;
			}
		}

		// Assumed paused until an actor of an unpaused account is found, so a chunk with no player
		// actors counts as paused and does not simulate.
		IsChunkSimulationHaltedBecauseAllPlayersPaused = true;
		IsChunkSimulationHaltedForNonPlayersDueToNoLivingPlayers = World.Instance.WorldSecondActuallyPlayed - WorldGameSecondAtLoad > 10;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( Entity.TypeData.Category != GameEntityCategory.Actor )
				continue;
			if ( Entity.PlayerCharacterInstanceSubData == null )
				continue;
			IsChunkSimulationHaltedForNonPlayersDueToNoLivingPlayers = false;
			if ( !Entity.GetAssociatedPlayerAccount().IsThisPlayerPaused )
			{
				IsChunkSimulationHaltedBecauseAllPlayersPaused = false;
				break;
			}
		}

		if ( IsChunkSimulationHaltedBecauseAllPlayersPaused )
		{
			if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
			{
				// Pending direct-control key presses are cleared while the chunk is paused.
				for ( int i = 0; i < Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress.Length; i++ )
					Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[ i ] = InputSource.None;
			}
			return;
		}

		HasRunSimStepSinceLastSave = true;
		if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
			CheckToSetMusicForChunkEveryFrame();

		// Robot hacking escape spawner, not run on multiplayer clients: once the interval has
		// passed, each tick rolls for a spawn; featherweight uses 6 seconds and 15%, apprentice 5
		// seconds and 18%, every other difficulty 4 seconds and 20%. The timer resets only when a
		// spawn is queued, so after the interval every tick rolls again.
		if ( Region != null && Region.SpecialStatus == RegionSpecialStatus.RobotHackingEscape && Game.Instance.ProcessMode != ProcessMode.MultiplayerClient )
		{
			if ( SecondsSinceLastRobotHackingEscapeMonsterSpawn == -1 )
				SecondsSinceLastRobotHackingEscapeMonsterSpawn = 0;
			else
			{
				float SecondsBetweenSpawnChecks = 4;
				int SpawnChancePercent = 20;
				switch ( World.Instance.CurrentCombatDifficulty )
				{
					case CombatDifficultyLevel.d1_Featherweight:
						SecondsBetweenSpawnChecks = 6;
						SpawnChancePercent = 15;
						break;
					case CombatDifficultyLevel.d2_Apprentice:
						SecondsBetweenSpawnChecks = 5;
						SpawnChancePercent = 18;
						break;
				}
				SecondsSinceLastRobotHackingEscapeMonsterSpawn += Game.Instance.GameDeltaTime;
				if ( SecondsSinceLastRobotHackingEscapeMonsterSpawn >= SecondsBetweenSpawnChecks && Configuration.PermanentRandom.Next( 0, 100 ) < SpawnChancePercent )
				{
					QueueAbilityUse( QueuedAbilityUse.Create( -1, Ability.Create( AbilityType.DoRobotEscapeChunkMonsterSpawning ) ) );
					SecondsSinceLastRobotHackingEscapeMonsterSpawn = 0;
				}
			}
		}

		// Keep switch rooms and the crystal blockage room spawn while the node has no active totem
		// blockade and the crystal is intact: after 3 seconds each tick has a 33% chance, using
		// the same timer as the robot spawner.
		switch ( Metadata.DungeonNode.NodeType )
		{
			case DungeonNodeType.OverlordKeepOblivionCrystalBlockageRoom:
			case DungeonNodeType.OverlordKeepSwitchRoom1:
			case DungeonNodeType.OverlordKeepSwitchRoom2:
			case DungeonNodeType.OverlordKeepSwitchRoom3:
				if ( !Metadata.DungeonNode.GetIsActiveTotemBlockadeNode() && !World.Instance.HasOblivionCrystalBeenSmashed && Game.Instance.ProcessMode != ProcessMode.MultiplayerClient )
				{
					if ( SecondsSinceLastRobotHackingEscapeMonsterSpawn == -1 )
						SecondsSinceLastRobotHackingEscapeMonsterSpawn = 0;
					else
					{
						SecondsSinceLastRobotHackingEscapeMonsterSpawn += Game.Instance.GameDeltaTime;
						if ( SecondsSinceLastRobotHackingEscapeMonsterSpawn >= 3 && Configuration.PermanentRandom.Next( 0, 100 ) < 33 )
						{
							QueueAbilityUse( QueuedAbilityUse.Create( -1, Ability.Create( AbilityType.DoOverlordKeepSwitchRoomChunkMonsterSpawning ) ) );
							SecondsSinceLastRobotHackingEscapeMonsterSpawn = 0;
						}
					}
				}
				break;
		}

		// Records when simulation first ran, the start point of the 10-second no-players measure.
		if ( WorldGameSecondAtLoad == 0 )
			WorldGameSecondAtLoad = World.Instance.WorldSecondActuallyPlayed;
		HasRunFirstCycleSinceLoadingSim = true;
		HasRunFirstCycleSinceLoadingLocal = true;

		// Every actor checks AI orders and records its visit before any entity steps.
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( Entity.TypeData.Category != GameEntityCategory.Actor )
				continue;
			Entity.CheckForAIOrders();
			Entity.SetChunkLastVisitedTime( this );
		}

		// The local player's direct controls are applied before entities step.
		if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
			Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.ProcessChangesFromDirectControlsForLocalPlayer();

		bool IsOnlyMovingToWorldMap;
		bool IsDeathAlreadyHandled;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( IsChunkSimulationHaltedForNonPlayersDueToNoLivingPlayers && Entity.PlayerCharacterInstanceSubData == null )
				continue;

			// The death timer counts up only once the server has started it at 0 or more.
			if ( Entity.SecondsSinceDeathByProcessedByServer >= 0 )
				Entity.SecondsSinceDeathByProcessedByServer += Game.Instance.GameDeltaTime;

			// On non-clients, an entity being removed that is not heading to the world map and has
			// no death timer yet needs death handling unless a death-consequence ability for it is
			// already pending, which keeps the queueing to once.
			if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient && ( Entity.DoNotSetDirectly_ToBeRemovedNow || Entity.ToBeRemovedAfterShrinks ) &&
				( Entity.CurrentRemovalData == null || !Entity.CurrentRemovalData.ShouldGoToWorldMap ) && Entity.SecondsSinceDeathByProcessedByServer < 0 )
				IsDeathAlreadyHandled = Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity( Entity, new AbilityType[] { AbilityType.ProcessDeathInChunkConsequences, AbilityType.Macrogame_ProcessPreDeathConsequences } );
			else
				IsDeathAlreadyHandled = true;

			if ( !IsDeathAlreadyHandled )
			{
				// Player-linked entities and those with an NPC descriptor also get world-level
				// pre-death handling aimed at this region.
				if ( Entity.GetAssociatedPlayerAccount() != null || World.Instance.FindDescriptorForNPC( Entity.PrimaryKeyID ) != null )
				{
					QueuedAbilityUse PreDeathUse = QueuedAbilityUse.Create( Entity.PrimaryKeyID, Ability.Create( AbilityType.Macrogame_ProcessPreDeathConsequences ) );
					PreDeathUse.TargetRegionID = RegionPrimaryKeyID;
					Game.Instance.QueueAbilityUse( PreDeathUse );
				}
				Entity.CurrentChunk.QueueAbilityUse( QueuedAbilityUse.Create( Entity.PrimaryKeyID, Ability.Create( AbilityType.ProcessDeathInChunkConsequences ) ) );
			}

			// Entities flagged for immediate removal join the removal list once their death timer
			// reaches 30 seconds or they are only moving to the world map, and are not stepped
			// this tick.
			if ( Entity.DoNotSetDirectly_ToBeRemovedNow )
			{
				IsOnlyMovingToWorldMap = Entity.GetIsOnlyMovingToWorldMapCalculated();
				if ( Entity.SecondsSinceDeathByProcessedByServer >= 30 || IsOnlyMovingToWorldMap )
				{
					if ( !GameEntitiesToRemove.Contains( Entity ) )
						GameEntitiesToRemove.Add( Entity );
					continue;
				}
			}

			Entity.ProcessSimStep();
			Entity.CheckForNeedToUpdateClients();
			if ( Entity.ActorInstanceSubData != null )
				Entity.ActorInstanceSubData.FirstSimmedPointThisSession = Entity.CurrentLocation;
		}

		// Rechecks each queued removal and leaves those still under 30 seconds. Fully removed
		// entities leave both entity collections and existence; world-map movers get their removal
		// state reset and are detached instead. The index steps back after RemoveAt so the next
		// entry is not skipped.
		for ( int i = 0; i < GameEntitiesToRemove.Count; i++ )
		{
			Entity = GameEntitiesToRemove[ i ];
			IsOnlyMovingToWorldMap = Entity.GetIsOnlyMovingToWorldMapCalculated();
			if ( Entity.SecondsSinceDeathByProcessedByServer < 30 && !IsOnlyMovingToWorldMap )
				continue;

			Entity.PerformPreRemovalFromChunkLogic();
			if ( !IsOnlyMovingToWorldMap )
			{
				GameEntities.Remove( Entity );
				if ( GameEntitiesByID.ContainsKey( Entity.PrimaryKeyID ) )
					GameEntitiesByID.Remove( Entity.PrimaryKeyID );
				Entity.PerformPreRemovalFromExistenceLogic();
			}
			else
			{
				Entity.DoNotSetDirectly_ToBeRemovedNow = false;
				Entity.CurrentScaleSim = 1;
				Entity.ToBeRemovedAfterShrinks = false;
				Entity.DoPreemptiveFadeoutDueToDetectedDeath = false;
				Entity.DoPreemptiveStopSimAndRenderDueToDetectedDeath = false;
				Entity.SetCurrentChunk( null, false, false );
			}
			Entity.CurrentRemovalData = null;
			GameEntitiesToRemove.RemoveAt( i );
			i--;
		}

		// Threat timers run everywhere except multiplayer clients. When a reload runs out with
		// nothing pending, a random attack profile is triggered and its trigger effects queued; a
		// triggered profile counts down, then queues one shot per entry and clears.
		if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient )
		{
			workingEntities.Clear();
			ChunkEnvironmentalThreatData ThreatData;
			for ( int i = 0; i < MacrogameEnvironmentalThreats.Count; i++ )
			{
				ThreatData = MacrogameEnvironmentalThreats[ i ];
				ThreatData.RemainingReloadSeconds -= Game.Instance.GameDeltaTime;
				if ( ThreatData.RemainingReloadSeconds <= 0 && ThreatData.TriggeredProfile == null )
				{
					EnvironmentalThreatAttackProfile Profile = ThreatData.Threat.TypeData.AttackProfiles.PickRandomItemAndReplace( Configuration.PermanentRandom );
					ThreatData.TriggeredProfile = Profile;
					ThreatData.RemainingSecondsUntilProfileSpawns = Profile.NumberOfSecondsBetweenTriggerAndSpawn;
					// Adding rather than assigning keeps the overshoot: a reload at -0.1 plus 5
					// gives 4.9.
					ThreatData.RemainingReloadSeconds += Profile.NumberOfSecondsBetweenTriggerAndReloaded;
					if ( ThreatData.TriggeredProfile.OnTriggerNonSimEffectProfiles.Count > 0 )
					{
						QueuedAbilityUse EffectUse = QueuedAbilityUse.Create( -1, Ability.Create( AbilityType.SpawnNonSimEffectsForEnvironmentalThreatAttackProfile ) );
						EffectUse.TargetMacrogameEnvironmentalThreatID = ThreatData.Threat.MacrogameEnvironmentalThreatID;
						EffectUse.EnvironmentalThreatAttackProfileIndex = ThreatData.Threat.TypeData.AttackProfiles.GetIndexOfItem( Profile );
						QueueAbilityUse( EffectUse );
					}
				}
				else if ( ThreatData.TriggeredProfile != null )
				{
					ThreatData.RemainingSecondsUntilProfileSpawns -= Game.Instance.GameDeltaTime;
					if ( ThreatData.RemainingSecondsUntilProfileSpawns <= 0 )
					{
						EnvironmentalThreatAttackProfileEntry ProfileEntry;
						QueuedAbilityUse ShotUse;
						GameEntity Candidate, Target;
						int ShotX, ShotY, Offset;
						for ( int j = 0; j < ThreatData.TriggeredProfile.Entries.Count; j++ )
						{
							ProfileEntry = ThreatData.TriggeredProfile.Entries[ j ];
							// Shots near players pick a random player-team actor and move X by 0
							// to 1199 pixels to a random side; an entry with no such actor is
							// skipped.
							if ( ThreatData.TriggeredProfile.SpawnsShotsNearPlayerXCoordinates )
							{
								workingEntities.Clear();
								for ( int k = 0; k < GameEntities.Count; k++ )
								{
									Candidate = GameEntities[ k ];
									if ( Candidate.TypeData.Category != GameEntityCategory.Actor )
										continue;
									if ( Candidate.TypeData.CollisionProfile.AttackStance != AttackStance.IAmOnThePlayerTeam )
										continue;
									workingEntities.Add( Candidate );
								}
								if ( workingEntities.Count <= 0 )
									continue;
								Target = workingEntities[ Configuration.PermanentRandom.Next( 0, workingEntities.Count ) ];
								ShotX = Target.CurrentLocation.X;
								Offset = Configuration.PermanentRandom.Next( 0, 1200 );
								if ( Configuration.PermanentRandom.NextBool() )
									Offset = -Offset;
								ShotX += Offset;
								workingEntities.Clear();
							}
							else
							{
								// Otherwise X is a random tile column at least EdgeColumnsToAvoid
								// from each edge (8 when the type gives 0) converted to pixels, or
								// the centre in narrower chunks. E.g. 40 columns with 8 gives
								// columns 8 to 31, so X from 512 to 1984.
								int EdgeColumnsToAvoid = ThreatData.Threat.TypeData.DoesNotSpawnShotsWithinThisManyTileColumnsOfTheRightOrLeftEdge;
								if ( EdgeColumnsToAvoid == 0 )
									EdgeColumnsToAvoid = 8;
								if ( CurrentWidthInTiles < EdgeColumnsToAvoid << 1 )
									ShotX = CurrentWidthInPixels >> 1;
								else
									ShotX = Configuration.PermanentRandom.Next( EdgeColumnsToAvoid, CurrentWidthInTiles - EdgeColumnsToAvoid ) << 6;
							}

							// Y is a random player's Y plus the type's offset, raised to at least
							// 300; without an offset it is 300. Every shot aims straight down to
							// the last pixel row.
							if ( ThreatData.Threat.TypeData.DoesSpawnsThisYOffsetFromPlayer != 0 )
							{
								workingEntities.Clear();
								for ( int k = 0; k < GameEntities.Count; k++ )
								{
									Candidate = GameEntities[ k ];
									if ( Candidate.TypeData.Category != GameEntityCategory.Actor )
										continue;
									if ( !Candidate.GetIsDirectlyControlledByAnyPlayer() )
										continue;
									workingEntities.Add( Candidate );
								}
								if ( workingEntities.Count <= 0 )
									continue;
								Target = workingEntities[ Configuration.PermanentRandom.Next( 0, workingEntities.Count ) ];
								ShotY = Target.CurrentLocation.Y + ThreatData.Threat.TypeData.DoesSpawnsThisYOffsetFromPlayer;
								if ( ShotY < 300 )
									ShotY = 300;
								workingEntities.Clear();
							}
							else
								ShotY = 300;

							ShotUse = QueuedAbilityUse.Create( -1, Ability.Create( ProfileEntry.AbilityType ) );
							ShotUse.OriginPoint.Y = ShotY;
							ShotUse.OriginPoint.X = ShotX;
							ShotUse.TargetPoint.X = ShotUse.OriginPoint.X;
							ShotUse.TargetPoint.Y = CurrentHeightInPixels - 1;
							ShotUse.FloatMagnitude = ThreatData.Threat.TypeData.BaseShotMagnitude;
							QueueAbilityUse( ShotUse );
						}
						ThreatData.TriggeredProfile = null;
					}
				}
			}
		}

		// Lets the dungeon node switch its type from the chunk's state after the tick.
		if ( Metadata != null )
			Metadata.DungeonNode.CheckIfCurrentDungeonNodeTypeNeedsToChange( Region, this );
	}

	/// <summary>
	/// Overload for normal queueing, not for resolving a stuck player.
	/// </summary>
	public void QueueAbilityUse( QueuedAbilityUse QueuedAbilityUse )
	{
		QueueAbilityUse( QueuedAbilityUse, false );
	}

	/// <summary>
	/// Tags the ability with this chunk and region so it runs in this chunk's context, unless its
	/// type must reach all clients or all players in the region; those get -1 contexts and an
	/// assertion report. The normal path needs Region to be set.
	/// </summary>
	public void QueueAbilityUse( QueuedAbilityUse QueuedAbilityUse, bool IsToResolveBeingStuckInInvalidChunk )
	{
		if ( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "Chunk.QueueAbilityUse: this's ShouldBeDumpedFromMemory flag is set!" );

		if ( QueuedAbilityUse.Ability.GetEffectiveTypeData().MustBeProcessedByAllClients )
		{
			ZenmevelDebugging.ProcessAssertionFailure( "Chunk.QueueAbilityUse: ability type " + QueuedAbilityUse.Ability.TypeData.RawType.ToString() + " is MustBeProcessedByAllClients, not applying chunk context" );
			QueuedAbilityUse.ExecutionContextChunkID = -1;
			QueuedAbilityUse.ExecutionContextRegionID = -1;
		}
		else if ( QueuedAbilityUse.Ability.GetEffectiveTypeData().ShouldBeSentToAllPlayersInRegion )
		{
			ZenmevelDebugging.ProcessAssertionFailure( "Chunk.QueueAbilityUse: ability type " + QueuedAbilityUse.Ability.TypeData.RawType.ToString() + " is ShouldBeSentToAllPlayersInRegion, not applying chunk context" );
			QueuedAbilityUse.ExecutionContextChunkID = -1;
			QueuedAbilityUse.ExecutionContextRegionID = -1;
		}
		else
		{
			QueuedAbilityUse.ExecutionContextChunkID = ChunkPrimaryKeyID;
			QueuedAbilityUse.ExecutionContextRegionID = Region.RegionPrimaryKeyID;
		}
		Game.Instance.QueueAbilityUse( QueuedAbilityUse, IsToResolveBeingStuckInInvalidChunk );
	}

	/// <summary>
	/// Per-frame cosmetic update. While all players are paused, entities and effects are left
	/// alone; otherwise entities update (players only during the no-players halt), each effect list
	/// drops entries whose update returns false, and debris leaves once its time runs out. Weather
	/// updates only for the chunk the local player is in, outside game start.
	/// </summary>
	public void UpdateNonSim()
	{
		if ( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "UpdateNonSim: this's ShouldBeDumpedFromMemory flag is set!" );

		GameEntity Entity;
		if ( !IsChunkSimulationHaltedBecauseAllPlayersPaused )
		{
			for ( int i = 0; i < GameEntities.Count; i++ )
			{
				Entity = GameEntities[ i ];
				if ( IsChunkSimulationHaltedForNonPlayersDueToNoLivingPlayers && Entity.PlayerCharacterInstanceSubData == null )
					continue;
				Entity.UpdateNonSim( false );
			}
		}

		int ChunkWidth = CurrentWidthInPixels;
		int ChunkHeight = CurrentHeightInPixels;
		if ( !IsChunkSimulationHaltedBecauseAllPlayersPaused )
		{
			for ( int i = 0; i < NonSimEffectsBetweenParallax1And2.Count; i++ )
			{
				if ( !NonSimEffectsBetweenParallax1And2[ i ].UpdateNonSim( ChunkWidth, ChunkHeight ) )
				{
					NonSimEffectsBetweenParallax1And2.RemoveAt( i );
					i--;
				}
			}
			for ( int i = 0; i < NonSimEffectsBackground.Count; i++ )
			{
				if ( !NonSimEffectsBackground[ i ].UpdateNonSim( ChunkWidth, ChunkHeight ) )
				{
					NonSimEffectsBackground.RemoveAt( i );
					i--;
				}
			}
			for ( int i = 0; i < NonSimEffectsPreCentral.Count; i++ )
			{
				if ( !NonSimEffectsPreCentral[ i ].UpdateNonSim( ChunkWidth, ChunkHeight ) )
				{
					NonSimEffectsPreCentral.RemoveAt( i );
					i--;
				}
			}
			for ( int i = 0; i < NonSimEffectsPreForeground.Count; i++ )
			{
				if ( !NonSimEffectsPreForeground[ i ].UpdateNonSim( ChunkWidth, ChunkHeight ) )
				{
					NonSimEffectsPreForeground.RemoveAt( i );
					i--;
				}
			}
			for ( int i = 0; i < CurrentNonSimNonSimLargeDebris.Count; i++ )
			{
				NonSimLargeDebris Debris = CurrentNonSimNonSimLargeDebris[ i ];
				Debris.UpdateNonSim();
				if ( Debris.RemainingTimeToLive <= 0 )
				{
					CurrentNonSimNonSimLargeDebris.RemoveAt( i );
					i--;
				}
			}
			for ( int i = 0; i < NonSimFloatingTexts.Count; i++ )
			{
				if ( !NonSimFloatingTexts[ i ].UpdateNonSim() )
				{
					NonSimFloatingTexts.RemoveAt( i );
					i--;
				}
			}
		}

		if ( Region != null )
		{
			if ( Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == this )
				Region.WeatherTypeData.UpdateNonSim( this );
		}
	}

	/// <summary>
	/// Empties every shared static scratch list so nothing from the previous chunk survives a
	/// switch.
	/// </summary>
	public static void PerformPreChunkSwitchReinitialization()
	{
		ClearAllWorkingLists();
	}

	public static void ClearAllWorkingLists()
	{
		tempTileResultList_Tiles.Clear();
		tempGameEntityResultList_Entities.Clear();
		workingEntities.Clear();
		workingTiles.Clear();
		workingTiles2.Clear();
	}

	/// <summary>
	/// Refreshes stats and level override on every entity.
	/// </summary>
	public void CheckEntityOverridingLevels()
	{
		for ( int i = 0; i < GameEntities.Count; i++ )
			GameEntities[ i ].SetStatsAndOverridingLevelIfNeeded();
	}

	/// <summary>
	/// Server only: sends the same buffer to each connected account whose controlled entity is in
	/// this chunk.
	/// </summary>
	public void ServerOnlySendToAllPlayersInChunk( NetworkMessageType NetworkMessageType, ZenmevelSerializationBuffer OutputBuffer )
	{
		if ( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "ServerOnlySendToAllPlayersInChunk: this's ShouldBeDumpedFromMemory flag is set!" );

		PlayerAccount Account;
		for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
		{
			Account = World.Instance.AllPlayerAccounts[ i ];
			if ( Account.CurrentConnectionIndex < 0 )
				continue;
			if ( Account.CurrentlyControlledEntity == null || Account.CurrentlyControlledEntity.CurrentChunk != this )
				continue;
			Account.ServerOnlySendMessageToThisAccount( NetworkMessageType, OutputBuffer );
		}
	}

	/// <summary>
	/// As above, also skipping the listed connection indexes; a null list skips none.
	/// </summary>
	public void ServerOnlySendToAllPlayersInChunkExcept( NetworkMessageType NetworkMessageType, ZenmevelSerializationBuffer OutputBuffer, params int[] ConnectionIndexesToExclude )
	{
		if ( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "ServerOnlySendToAllPlayersInChunkExcept: this's ShouldBeDumpedFromMemory flag is set!" );

		PlayerAccount Account;
		for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
		{
			Account = World.Instance.AllPlayerAccounts[ i ];
			if ( Account.CurrentConnectionIndex < 0 )
				continue;
			if ( Account.CurrentlyControlledEntity == null || Account.CurrentlyControlledEntity.CurrentChunk != this )
				continue;
			if ( ConnectionIndexesToExclude != null && ZenmevelArrayMethods.Contains( ConnectionIndexesToExclude, Account.CurrentConnectionIndex ) )
				continue;
			Account.ServerOnlySendMessageToThisAccount( NetworkMessageType, OutputBuffer );
		}
	}

	/// <summary>
	/// Labels tiles for movement logic in three passes: direct types first (acid water becomes
	/// WaterDir, lava LavaDir, angled center walls SlopeDir, ground or floor Solid), then air tiles
	/// at a ledge become FallDir, then each tile takes an indirect label from what lies up to six
	/// tiles below it, stopping at the first solid.
	/// </summary>
	public void InitializeTileExtendedCollisionTypes()
	{
		Tile Tile, Neighbor;
		TileLayerTypeData BGLayerType, CenterLayerType;

		//first the tiles that directly are water, lava, slopes or solid
		for ( int row = 0; row < CurrentHeightInTiles; row++ )
		{
			for ( int col = 0; col < CurrentWidthInTiles; col++ )
			{
				Tile = Tiles[ row ][ col ];
				BGLayerType = Tile.GetLayerTypeData( TileLayerFunction.BG );
				CenterLayerType = Tile.GetLayerTypeData( TileLayerFunction.CenterWalls );
				if ( BGLayerType != null )
				{
					switch ( BGLayerType.CollisionProfile.WaterType )
					{
						case WaterType.AcidWaterPool:
						case WaterType.AcidWaterOcean:
							// The continue makes water and lava win over the center-walls checks
							// for the same tile.
							Tile.ExtendedCollisionType = TileExtendedCollisionType.WaterDir;
							continue;
						case WaterType.Lava:
							Tile.ExtendedCollisionType = TileExtendedCollisionType.LavaDir;
							continue;
					}
				}
				if ( CenterLayerType != null )
				{
					if ( CenterLayerType.UsesAngledCollisions )
						Tile.ExtendedCollisionType = TileExtendedCollisionType.SlopeDir;
					else if ( CenterLayerType.CollisionProfile.IsFloor || CenterLayerType.CollisionProfile.IsGround )
						Tile.ExtendedCollisionType = TileExtendedCollisionType.Solid;
				}
			}
		}

		//then the open air next to ledges, where things fall off
		bool IsNextToLedge = false;
		// An air tile becomes FallDir when a side neighbour is Solid with air or slope above that
		// neighbour, and the tile directly above it is also air.
		for ( int row = 0; row < CurrentHeightInTiles; row++ )
		{
			for ( int col = 0; col < CurrentWidthInTiles; col++ )
			{
				Tile = Tiles[ row ][ col ];
				if ( Tile.ExtendedCollisionType != TileExtendedCollisionType.EmptyAir )
					continue;

				IsNextToLedge = false;
				Neighbor = GetTileAtTileCoordinate( col + 1, row );
				if ( Neighbor != null && Neighbor.ExtendedCollisionType == TileExtendedCollisionType.Solid )
				{
					Neighbor = GetTileAtTileCoordinate( col + 1, row - 1 );
					if ( Neighbor != null && ( Neighbor.ExtendedCollisionType == TileExtendedCollisionType.EmptyAir || Neighbor.ExtendedCollisionType == TileExtendedCollisionType.SlopeDir ) )
						IsNextToLedge = true;
				}
				if ( !IsNextToLedge )
				{
					Neighbor = GetTileAtTileCoordinate( col - 1, row );
					if ( Neighbor != null && Neighbor.ExtendedCollisionType == TileExtendedCollisionType.Solid )
					{
						Neighbor = GetTileAtTileCoordinate( col - 1, row - 1 );
						if ( Neighbor != null && ( Neighbor.ExtendedCollisionType == TileExtendedCollisionType.EmptyAir || Neighbor.ExtendedCollisionType == TileExtendedCollisionType.SlopeDir ) )
							IsNextToLedge = true;
					}
				}
				if ( !IsNextToLedge )
					continue;

				Neighbor = GetTileAtTileCoordinate( col, row - 1 );
				if ( Neighbor == null || Neighbor.ExtendedCollisionType != TileExtendedCollisionType.EmptyAir )
					continue;
				Tile.ExtendedCollisionType = TileExtendedCollisionType.FallDir;
			}
		}

		//then mark the tiles above each of those, up to a solid tile
		bool HasHitSolid = false;
		// Looks down up to six tiles: slope below turns air into SlopeInd, water or lava turn air
		// or slope into WaterInd or LavaInd, a fall edge turns any non-solid tile into FallInd,
		// and Solid stops the look. Since FallDir relabels anything non-solid, air with water two
		// below and a fall edge four below ends as FallInd.
		for ( int row = 0; row < CurrentHeightInTiles; row++ )
		{
			for ( int col = 0; col < CurrentWidthInTiles; col++ )
			{
				Tile = Tiles[ row ][ col ];
				HasHitSolid = false;
				for ( int offset = 1; offset <= 6; offset++ )
				{
					Neighbor = GetTileAtTileCoordinate( col, row + offset );
					if ( Neighbor != null )
					{
						switch ( Neighbor.ExtendedCollisionType )
						{
							case TileExtendedCollisionType.SlopeDir:
								if ( Tile.ExtendedCollisionType != TileExtendedCollisionType.EmptyAir )
									continue;
								Tile.ExtendedCollisionType = TileExtendedCollisionType.SlopeInd;
								break;
							case TileExtendedCollisionType.WaterDir:
								if ( Tile.ExtendedCollisionType != TileExtendedCollisionType.EmptyAir && Tile.ExtendedCollisionType != TileExtendedCollisionType.SlopeDir )
									continue;
								Tile.ExtendedCollisionType = TileExtendedCollisionType.WaterInd;
								break;
							case TileExtendedCollisionType.LavaDir:
								if ( Tile.ExtendedCollisionType != TileExtendedCollisionType.EmptyAir && Tile.ExtendedCollisionType != TileExtendedCollisionType.SlopeDir )
									continue;
								Tile.ExtendedCollisionType = TileExtendedCollisionType.LavaInd;
								break;
							case TileExtendedCollisionType.FallDir:
								if ( Tile.ExtendedCollisionType == TileExtendedCollisionType.Solid )
									continue;
								Tile.ExtendedCollisionType = TileExtendedCollisionType.FallInd;
								break;
							case TileExtendedCollisionType.Solid:
								HasHitSolid = true;
								break;
						}
					}
					if ( HasHitSolid )
						break;
				}
			}
		}
	}
	#endregion

	/// <summary>
	/// Writes only if the chunk has simulated since the last save and is fully linked. It saves the
	/// region interior first if it never was and marks it for saving again, forces a garbage
	/// collection above 550 MiB of managed memory, deletes both the plain .dat and compressed .datc
	/// files, then writes the GZip-compressed serialization to the .datc path. Flags clear only on
	/// success; an access-denied error is reported and leaves them set.
	/// </summary>
	public void SaveToDisk()
	{

		if ( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "SaveToDisk: this's ShouldBeDumpedFromMemory flag is set!" );


		if ( !HasRunSimStepSinceLastSave )
			return;
		if ( Region == null )
		{
			ZenmevelDebugging.ZenmevelDebugLog( "Chunk.SaveToDisk: unable to save chunk " + ChunkPrimaryKeyID + " because no region was found to contain it!", Verbosity.Displayed );
			return;
		}
		if ( IsChunkMissingRegionOrMetadataOrDungeonNodeOrDungeon )
			return;
		if ( !Region.HasInteriorEverBeenSavedToDisk )
			Region.SaveInteriorDataToDisk();
		Region.MarkInteriorAsNeedingToBeSavedToDisk();

		if ( GC.GetTotalMemory( false ) > 550 * 1024 * 1024 )
			GC.Collect();

		ZenmevelSerializationBuffer Buffer = new ZenmevelSerializationBuffer();
		this.SerializeTo( Buffer, false );
		string FilePath = Region.GetRegionDirectory() + "Chunk_" + ChunkPrimaryKeyID + ".dat";
		if ( File.Exists( FilePath ) )
			File.Delete( FilePath );
		FilePath += "c";
		if ( File.Exists( FilePath ) )
			File.Delete( FilePath );
		try
		{
			Compressor.CompressStringGZipToFile( FilePath, Buffer.ToString() );
			NeedsToBeSavedToDiskASAP = false;
			HasRunSimStepSinceLastSave = false;
		}
		catch ( UnauthorizedAccessException UAE )
		{
			ZenmevelDebugging.ProcessAssertionFailure( "The operating system is preventing the game from writing to " + FilePath + "!" + Environment.NewLine + "Reason given: " + UAE.Message );
		}
	}
	/// <summary>
	/// Deletes both the plain and compressed file for a chunk ID in the region's directory; a null
	/// region does nothing.
	/// </summary>
	public static void TryToDeleteFromDisk( int ChunkID, Region Region )
	{
		if ( Region == null )
			return;
		string FilePath = Region.GetRegionDirectory() + "Chunk_" + ChunkID + ".dat";
		string FilePath2 = FilePath + "c";
		if ( File.Exists( FilePath ) )
			File.Delete( FilePath );
		if ( File.Exists( FilePath2 ) )
			File.Delete( FilePath2 );
	}
	/// <summary>
	/// Prefers the compressed .datc file and falls back to the plain .dat; returns null when the
	/// region is null or neither file exists. The loaded chunk is fully initialized before
	/// returning, and the region's metadata is updated when both are present.
	/// </summary>
	public static Chunk TryToLoadFromDisk( int ChunkID, Region Region )
	{
		if ( Region == null )
		{
			ZenmevelDebugging.ZenmevelDebugLog( "Chunk::TryToLoadFromDisk: unable to load chunk " + ChunkID + " because no region was found to contain it!", Verbosity.Displayed );
			return null;
		}

		bool Zipped = false;
		string FilePath = Region.GetRegionDirectory() + "Chunk_" + ChunkID + ".dat";
		string FilePath2 = FilePath + "c";
		if ( File.Exists( FilePath2 ) )
		{
			FilePath = FilePath2;
			Zipped = true;
		}
		else if ( !File.Exists( FilePath ) )
		{
			return null;
		}

		ZenmevelDeserializationBuffer CompressedBuffer;
		if ( Zipped )
			CompressedBuffer = ZenmevelDeserializationBuffer.Create( Compressor.ReadStringGZipFromFile( FilePath ) );
		else
			CompressedBuffer = ZenmevelDeserializationBuffer.Create( File.ReadAllText( FilePath ) );

		int DeserializedChunkDataVersion;
		Chunk Result = DeserializeFrom( CompressedBuffer, false, out DeserializedChunkDataVersion );
		Result.PerformChunkLoadInitialization( false, DeserializedChunkDataVersion );
		if ( Result.Region != null )
		{
			if ( Result.Metadata != null )
				Result.Region.UpdateMetadataFor( Result, null );
		}

		return Result;
	}

	public void MarkAsNeedingToBeSavedToDiskASAP()
	{
		NeedsToBeSavedToDiskASAP = true;
	}

	#region entrance generation stuffs
	/// <summary>
	/// Finds the door an arriving entity appears at, given the door it used on the other side: a
	/// secret entrance leads to this chunk's secret exit and the reverse; an exterior secret
	/// building exit leads to a general or inward inter-dungeon door not facing the node's parent
	/// direction; any other door leads to such a door facing the opposite way, or the parent
	/// direction when Opposite gives FourDirection.Length. World-map exits and non-doors give null.
	/// </summary>
	public GameEntity GetEntityWithEntranceToSpawnAt( GameEntity OtherSideEntity )
	{
		if ( OtherSideEntity.TypeData.StaticObjectSubData == null )
			return null;
		if ( OtherSideEntity.TypeData.StaticObjectSubData.DoorType == DoorType.WorldMapExit )
			return null; //Do nothing for something leading to the worldmap

		//there are several quite different possibilities here
		if ( OtherSideEntity.TypeData.StaticObjectSubData.DoorType == DoorType.InteriorSecretEntrance )
		{
			//look here for the secret exit, and only that one
			for ( int i = 0; i < GameEntities.Count; i++ )
			{
				GameEntity entrance = GameEntities[ i ];
				if ( entrance.TypeData.StaticObjectSubData == null )
					continue;
				if ( entrance.TypeData.StaticObjectSubData.DoorType == DoorType.InteriorSecretExit )
					return entrance;
			}
		}
		else if ( OtherSideEntity.TypeData.StaticObjectSubData.DoorType == DoorType.InteriorSecretExit )
		{
			//look here for the secret entrance, and only that one
			for ( int i = 0; i < GameEntities.Count; i++ )
			{
				GameEntity entrance = GameEntities[ i ];
				if ( entrance.TypeData.StaticObjectSubData == null )
					continue;
				if ( entrance.TypeData.StaticObjectSubData.DoorType == DoorType.InteriorSecretEntrance )
					return entrance;
			}
		}
		else if ( OtherSideEntity.TypeData.StaticObjectSubData.DoorType == DoorType.ExteriorSecretBuildingExit )
		{
			FourDirection Direction = Metadata.DungeonNode.ParentDirection;
			for ( int i = 0; i < GameEntities.Count; i++ )
			{
				GameEntity entrance = GameEntities[ i ];
				if ( entrance.TypeData.StaticObjectSubData == null )
					continue;
				if ( entrance.TypeData.StaticObjectSubData.DirectionOfDoor == Direction ) //no, we can't use the same one we left
					continue;
				switch ( entrance.TypeData.StaticObjectSubData.DoorType )
				{
					case DoorType.General:
					case DoorType.InterDungeonInward:
						return entrance;
				}
			}
		}
		else
		{
			FourDirection Direction = Mat.Opposite( OtherSideEntity.TypeData.StaticObjectSubData.DirectionOfDoor );
			if ( Direction == FourDirection.Length )
				Direction = Metadata.DungeonNode.ParentDirection;

			for ( int i = 0; i < GameEntities.Count; i++ )
			{
				GameEntity entrance = GameEntities[ i ];
				if ( entrance.TypeData.StaticObjectSubData == null )
					continue;
				if ( entrance.TypeData.StaticObjectSubData.DirectionOfDoor != Direction )
					continue;
				switch ( entrance.TypeData.StaticObjectSubData.DoorType )
				{
					case DoorType.General:
					case DoorType.InterDungeonInward:
						return entrance;
				}
			}
		}
		return null;
	}
	#endregion


	#region cleanup for garbage collection
	/// <summary>
	/// Before the chunk leaves memory, NPCs in it that no player controls have their logged-on
	/// player maximum reset to 0, are restored to full stamina and are detached; cooldowns are
	/// dropped for every NPC with actor data, wherever it is.
	/// </summary>
	public void PerformPreDropToDiskLogic()
	{
		if( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "PerformPreDropToDiskLogic: this's ShouldBeDumpedFromMemory flag is set!" );

		NPCStateDescriptor NPC;
		for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ )
		{
			NPC = World.Instance.NPCStateDescriptors[ i ];
			if ( NPC.Entity.CurrentChunk == this && NPC.Entity.GetAssociatedPlayerAccount() == null )
			{
				NPC.Entity.LargestNumberOfPlayersLoggedOnAtTheSameTime = 0;
				NPC.Entity.SetStaminaToTrueMax();
				NPC.Entity.SetCurrentChunk( null, false, false );
			}
			if ( NPC.Entity.ActorInstanceSubData != null )
				NPC.Entity.ActorInstanceSubData.Cooldowns = null;
		}
	}
	/// <summary>
	/// Lets every tile and every entity in the main, windstorm and removal lists run its
	/// pre-removal logic, then empties those lists and the ID index.
	/// </summary>
	public void PerformPostDropToDiskLogic()
	{
		if( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "PerformPostDropToDiskLogic: this's ShouldBeDumpedFromMemory flag is set!" );


		for ( int row = 0; row < CurrentHeightInTiles; row++ )
		{
			for ( int col = 0; col < CurrentWidthInTiles; col++ )
				Tiles[ row ][ col ].PerformPostDropToDiskLogic();
		}
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			GameEntities[ i ].PerformPreRemovalFromChunkLogic();
		}
		GameEntities.Clear();

		for ( int i = 0; i < GameEntitiesThatAreWindstormGenerators.Count; i++ )
		{
			GameEntitiesThatAreWindstormGenerators[i].PerformPreRemovalFromChunkLogic();
		}
		GameEntitiesThatAreWindstormGenerators.Clear();

		for ( int i = 0; i < GameEntitiesToRemove.Count; i++ )
		{
			GameEntitiesToRemove[ i ].PerformPreRemovalFromChunkLogic();
		}
		GameEntitiesToRemove.Clear();

		GameEntitiesByID.Clear();
	}
	#endregion


	#region Gameplay info stuff
	/// <summary>
	/// Counts present monster-team actors of at least minor monster scale; a boss type other than
	/// None also demands that boss type or one later in enum order, so regular monsters drop out.
	/// </summary>
	public int GetCountOfMonsters( BossType OnlyCountThisBossTypeOrHigher )
	{
		int count = 0;
		GameEntity Entity;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			Entity = GameEntities[ i ];
			if ( Entity.TypeData.Category != GameEntityCategory.Actor )
				continue;
			if ( Entity.TypeData.CollisionProfile.AttackStance != AttackStance.IAmOnTheMonsterTeam ) //no count for players
				continue;
			if ( (int)Entity.TypeData.ActorSubData.MonsterScale < (int)MonsterScale.Minor ) //no count for non monsters
				continue;
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) ) //also no count for offscreen
				continue;
			if ( OnlyCountThisBossTypeOrHigher != BossType.None && (Entity.TypeData.ActorSubData == null || Entity.TypeData.CollisionProfile.BossType < OnlyCountThisBossTypeOrHigher) )
				continue;
			count++;
		}
		return count;
	}
	#endregion

	#region Test Dungeon
	/// <summary>
	/// Adds the chunk to the world's in-memory list once and restarts its keepalive at the full
	/// value.
	/// </summary>
	public void EnsureIsInChunksInMemoryListAndRefreshKeepalive()
	{
		if ( ShouldBeDumpedFromMemory )
			ZenmevelDebugging.ProcessAssertionFailure( "EnsureIsInChunksInMemoryListAndRefreshKeepalive: this's ShouldBeDumpedFromMemory flag is set!" );


		if ( !World.Instance.ChunksInMemory.Contains( this ) )
			World.Instance.ChunksInMemory.Add( this );
		SecondsToKeepAlive = SECONDS_TO_KEEP_ALIVE_AFTER_LAST_PLAYER_LEAVES;
	}


    #endregion

    #region environmental threats
    /// <summary>
    /// Linear lookup by threat ID; null when this chunk does not track that threat.
    /// </summary>
    public ChunkEnvironmentalThreatData GetDataForEnvironmentalThreat( int ThreatID )
    {
        for ( int i = 0; i < MacrogameEnvironmentalThreats.Count; i++ )
        {
            ChunkEnvironmentalThreatData dataCandidate = MacrogameEnvironmentalThreats[ i ];
            if ( dataCandidate.Threat.MacrogameEnvironmentalThreatID != ThreatID )
                continue;
            return dataCandidate;
        }
        return null;
    }

	/// <summary>
	/// Places a backdrop threat on screen with parallax: Y starts a quarter down the screen and
	/// moves from +120 to -120 pixels as the view scrolls from the top to LastHighestSkyTileY; X
	/// maps horizontal scroll onto 20% to 80% of the width, mirrored. E.g. the view at the left
	/// edge gives 0.2, mirrored to 0.8 of the width; no scroll range gives the middle.
	/// </summary>
	public ZenmevelPoint GetScreenPointForBackgroundThreat( ChunkEnvironmentalThreatData ThreatChunkData, ZenmevelRectangle ViewportRectangleInWorldCoordinates )
	{
		ZenmevelPoint point = new ZenmevelPoint();
		if ( !ThreatChunkData.Threat.TypeData.ShouldBeDrawnInChunkBackdrop )
			return ZenmevelPoint.Create( -1, -1 );

		//have to do all this ugly math because it is relative to the viewport in the chunk
		point.Y = ( Game.Instance.ActualHeight >> 1 ) - ( Game.Instance.ActualHeight >> 2 );
		
		int Denominator = LastHighestSkyTileY - ViewportRectangleInWorldCoordinates.Height;
		float Multiplier = 0.5f;
		if ( Denominator > 0 )
			Multiplier = (float)ViewportRectangleInWorldCoordinates.Top / (float)Denominator;
		if ( Multiplier > 1 )
			Multiplier = 1;
		if ( Multiplier < 0 )
			Multiplier = 0;
		Multiplier *= 0.6f;
		Multiplier += 0.2f;
		point.Y += 200 - Mathf.RoundToInt( 400 * Multiplier );

		Denominator = CurrentWidthInPixels - ViewportRectangleInWorldCoordinates.Width;
		Multiplier = 0.5f;
		if ( Denominator > 0 )
			Multiplier = (float)ViewportRectangleInWorldCoordinates.Left / (float)Denominator;
		if ( Multiplier > 1 )
			Multiplier = 1;
		if ( Multiplier < 0 )
			Multiplier = 0;
		Multiplier *= 0.6f;
		Multiplier += 0.2f;
		//have to reverse this one, as the background is drawn flipped horizontally
		Multiplier = 1 - Multiplier;
		point.X = Mathf.RoundToInt( Game.Instance.ActualWidth * Multiplier );

		if ( ThreatChunkData.Threat.TypeData.HasBobbingMotion )
			point.Y += Mathf.RoundToInt( Mathf.Sin( Game.Instance.NonSimTime * 4 ) * 2 );

		return point;
	}

	#endregion


	/// <summary>
	/// True only for interior nodes whose generation style is InteriorShortSmall.
	/// </summary>
	public bool CalculateIsSmallInterior()
	{
		if ( Metadata == null || Metadata.DungeonNode == null )
			return false;
		if ( !Metadata.DungeonNode.IsInterior )
			return false;
		InteriorGenerationStyle style = ChunkMetadata.CalculateInteriorGenerationStyle( Metadata.DungeonNode, Region );
		return style == InteriorGenerationStyle.InteriorShortSmall;
	}
	/// <summary>
	/// Underground nodes always count, other interiors count unless small, and anything else, or
	/// missing metadata, does not.
	/// </summary>
	public bool CalculateIsUndergroundOrLargeInterior()
	{
		if ( Metadata == null || Metadata.DungeonNode == null )
			return false;
		if ( Metadata.DungeonNode.IsUnderground )
			return true;
		if ( !Metadata.DungeonNode.IsInterior )
			return false;
		return !CalculateIsSmallInterior();
	}

	/// <summary>
	/// Counts connected accounts controlling an entity in this chunk, skipping one given entity;
	/// null skips none.
	/// </summary>
	public int CountConnectedPlayersInChunk( GameEntity GameEntityToSkip )
	{
		int count = 0;
		PlayerAccount PlayerCandidate;
		for( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
		{
			PlayerCandidate = World.Instance.AllPlayerAccounts[ i ];
			if ( !PlayerCandidate.DoNotReferenceOnClient_IsConnected )
				continue;
			if ( PlayerCandidate.CurrentlyControlledEntity == null )
				continue;
			if ( PlayerCandidate.CurrentlyControlledEntity == GameEntityToSkip )
				continue;
			if ( PlayerCandidate.CurrentlyControlledEntity.CurrentChunk != this )
				continue;
			count++;
		}
		return count;
	}

	#region submarine
	/// <summary>
	/// Detaches every absent entity and every entity whose type is not saved to disk, then clears
	/// pending removals; test chunks are left unchanged.
	/// </summary>
	public void ClearAllNonSerializedToDiskEntities()
	{
		if ( GameEntities == null )
			return;

		if ( Metadata.IsTestChunk)
			return; //DO NOT DO THIS for test chunks, they must remain unchanged for testing

		HasRunFirstCycleSinceLoadingSim = false; //reset this so that they will pop back in
		GameEntity Entity;
		for ( int i = GameEntities.Count - 1; i >= 0; i-- )
		{
			Entity = GameEntities[i];
			if ( Entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) || !Entity.TypeData.IsSerializedToDisk )
				Entity.SetCurrentChunk( null, false, false );
		}
		GameEntitiesToRemove.Clear();
	}

	/// <summary>
	/// Chooses spawn types; unlike workingRandom it is never reseeded in this class, so picks
	/// differ between calls.
	/// </summary>
	static MersenneTwister workingPopulationRandom = new MersenneTwister( 0 );
	/// <summary>
	/// Populates monster seed tiles. Per-tile counters are cleared, then, outside the testing
	/// nodes, seed tiles are culled per square budget cell with the chunk seed: crawler tiles are
	/// capped first, then all tiles with a seeding budget are capped against the region budget.
	/// Tiles already credited with a spawned monster are skipped, and each other enabled seed tile
	/// gets one monster of a random type for its behavior at scale 0.05, tagged with its tile,
	/// recorded as encountered and added to Result.
	/// </summary>
	public void DoPostCreationMonsterSpawn( bool IsReallyMidSimSpawn, AbilityUseResult Result )
	{
		if ( Tiles == null || Region == null )
			return;

		Tile Tile;

		for ( int row = 0; row < CurrentHeightInTiles; row++ )
		{
			for ( int col = 0; col < CurrentWidthInTiles; col++ )
			{
				Tile = Tiles[ row ][ col ];
				Tile.WorkingInt = 0;
				Tile.HasSpawingBeenDisabled = false;
			}
		}


		bool IsTest = Metadata.DungeonNode.NodeType == DungeonNodeType.InteriorTesting1 || Metadata.DungeonNode.NodeType == DungeonNodeType.InteriorTesting2;
		bool IsRobot = Region.SpecialStatus == RegionSpecialStatus.RobotHackingEscape;

		if ( !IsTest )
		{
			//do grass monsters first, they need a per-cell limit
			workingRandom.ReinitializeWithSeed(RandomSeedForGeneratingNonSerializedStuff);
			int entitiesPotentialySpawned = 0;
			int maxPerCellGrass = 3;
			// Before turn 5 the crawler cap drops from 3 to 2 per cell.
			if ( World.Instance.GameTurn < 5 )
				maxPerCellGrass--;

			// Cells are budgetCellSize tiles square and clipped at the grid edge; e.g. size 30 on
			// a 70-wide chunk gives columns 0 to 29, 30 to 59 and 60 to 69.
			int budgetCellSize = Region.TypeData.WidthAndHeightForMonsterBudgeting;
			for ( int rowStart = 0; rowStart < CurrentHeightInTiles; rowStart += budgetCellSize )
			{
				for ( int colStart = 0; colStart < CurrentWidthInTiles; colStart += budgetCellSize )
				{
					entitiesPotentialySpawned = 0;
					workingTiles.Clear();
					for ( int row = rowStart; row < CurrentHeightInTiles && row < rowStart + budgetCellSize; row++ )
					{
						for ( int col = colStart; col < CurrentWidthInTiles && col < colStart + budgetCellSize; col++ )
						{
							Tile = Tiles[ row ][ col ];
							if ( Tile.HasSpawingBeenDisabled )
								continue;
							switch ( Tile.BehaviorType )
							{
								case TileBehaviorType.EnemyWallFloorCeilCrawler:
									workingTiles.Add( Tile );
									entitiesPotentialySpawned++;
									break;
							}
						}
					}
					// Random tiles in the cell are disabled until the count fits; reseeding from
					// the chunk seed makes the same tiles drop out each time.
					while ( entitiesPotentialySpawned > maxPerCellGrass )
					{
						int index = workingRandom.Next( 0, workingTiles.Count );
						Tile = workingTiles[index];
						Tile.HasSpawingBeenDisabled = true;
						entitiesPotentialySpawned--;
						workingTiles.RemoveAt( index );
					}
				}
			}
		}

		if ( !IsTest )
		{
			//now go through and do all the other spawning
			workingRandom.ReinitializeWithSeed( RandomSeedForGeneratingNonSerializedStuff );
			int entitiesPotentialySpawned = 0;
			int monsterCountToDelete = 0;
			// Robot escape regions get 1.5 times the budget in integer math, so 7 becomes 10;
			// otherwise early turns take 5 minus the turn off, e.g. turn 2 takes 3 off.
			int maxPerCell = Region.TypeData.RegionTypeData.MonsterBudgetPerSquareOf900;
			if ( IsRobot )
				maxPerCell = maxPerCell * 3 / 2;
			else if ( World.Instance.GameTurn < 5 )
				maxPerCell -= 5 - World.Instance.GameTurn;

            int budgetCellSize = Region.TypeData.WidthAndHeightForMonsterBudgeting;
            for ( int rowStart = 0; rowStart < CurrentHeightInTiles; rowStart += budgetCellSize )
			{
				for ( int colStart = 0; colStart < CurrentWidthInTiles; colStart += budgetCellSize )
				{
					entitiesPotentialySpawned = 0;
					workingTiles.Clear();
					for ( int row = rowStart; row < CurrentHeightInTiles && row < rowStart + budgetCellSize; row++ )
					{
						for ( int col = colStart; col < CurrentWidthInTiles && col < colStart + budgetCellSize; col++ )
						{
							Tile = Tiles[ row ][ col ];
							if ( Tile.HasSpawingBeenDisabled )
								continue;
							// Robot escape regions never spawn from small swimmer or stationary
							// floor tiles.
							if ( IsRobot )
							{
								switch ( Tile.BehaviorType )
								{
									case TileBehaviorType.EnemySwimmingSmall:
									case TileBehaviorType.EnemyStationaryFloor:
										Tile.HasSpawingBeenDisabled = true;
									continue;
								}
							}
							monsterCountToDelete = Tile.GetMonsterSeedingBudget();
							if ( monsterCountToDelete > 0 )
							{
								workingTiles.Add( Tile );
								entitiesPotentialySpawned += monsterCountToDelete;
							}
						}
					}
					// Disabling a tile removes its whole budget at once, so the total can fall
					// well below the cap in one step.
					while ( entitiesPotentialySpawned > maxPerCell )
					{
						int index = workingRandom.Next( 0, workingTiles.Count );
						Tile = workingTiles[index];
						monsterCountToDelete = Tile.GetMonsterSeedingBudget();
						Tile.HasSpawingBeenDisabled = true;
						entitiesPotentialySpawned -= monsterCountToDelete;
						workingTiles.RemoveAt( index );
					}
				}
			}
		}


		//count the monsters already in play against the cells they were spawned from
		int x = 0;
		// Each present actor with a recorded spawn tile raises that tile's counter so the tile is
		// not refilled; a recorded position outside the grid is logged instead.
		while( x < GameEntities.Count )
		{
			GameEntity entity = GameEntities[x];
			if ( entity.TypeData.Category != GameEntityCategory.Actor )
			{
				x++;
				continue;
			}
			if ( entity.ActorInstanceSubData.SpawnedAtTileRow < 0 || entity.ActorInstanceSubData.SpawnedAtTileCol < 0 )
			{
				x++;
				continue;
			}
			if ( entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
			{
				x++;
				continue;
			}
			try
			{
				Tiles[entity.ActorInstanceSubData.SpawnedAtTileRow][ entity.ActorInstanceSubData.SpawnedAtTileCol ].WorkingInt++;
			}
			catch
			{
				ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Invalid row " + entity.ActorInstanceSubData.SpawnedAtTileRow + " col " + entity.ActorInstanceSubData.SpawnedAtTileCol + " in width " + CurrentWidthInTiles + " and height " + CurrentHeightInTiles, Verbosity.Displayed );
			}

			x++;
		}

		bool IsTestRegion = Metadata.DungeonNode.NodeType == DungeonNodeType.InteriorTesting1 || Metadata.DungeonNode.NodeType == DungeonNodeType.InteriorTesting2;
		var FlyingSmallTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyFlyingSmallTypes( IsTestRegion );
		var FlyingLargeTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyFlyingLargeTypes( IsTestRegion );
		var WalkingSmallTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyWalkingSmallTypes( IsTestRegion );
		var WalkingLargeTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyWalkingLargeTypes( IsTestRegion );
		var SwimmingSmallTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemySwimmingSmallTypes( IsTestRegion );
		var SwimmingLargeTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemySwimmingLargeTypes( IsTestRegion );
		var CeilingClingerTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyCeilingClingerTypes( IsTestRegion );
		var StationaryFloorTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyStationaryFloorTypes( IsTestRegion );
		var StationaryFlyingTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyStationaryFlyingTypes( IsTestRegion );
		var LeapingCrazyTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyLeapingCrazyTypes( IsTestRegion );
		var WillCrawlAside3DSpaceTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyWallFloorCeilCrawlerTypes( IsTestRegion );

		bool IsUnderground = Metadata.DungeonNode.IsUnderground;
		List<GameEntityType> typesOnList = null;
		for ( int row = 0; row < CurrentHeightInTiles; row++ )
		{
			for ( int col = 0; col < CurrentWidthInTiles; col++ )
			{
				Tile = Tiles[row][ col ];
				if ( Tile.WorkingInt > 0 )
					continue; //This cell already has monsters in it
                if (Tile.HasSpawingBeenDisabled)
                    continue;
				ZenmevelPoint seedPoint = new ZenmevelPoint();

				switch ( Tile.BehaviorType )
				{
					case TileBehaviorType.EnemyFlyingSmall:
						seedPoint = Tile.CalculateEntityLowerCentralSeedSpot( 0 );
						typesOnList = FlyingSmallTypes;
						break;
					case TileBehaviorType.EnemyFlyingLarge:
						seedPoint = Tile.CalculateEntityLowerCentralSeedSpot( 0 );
						typesOnList = FlyingLargeTypes;
						break;
					case TileBehaviorType.EnemyWalkingSmall:
						seedPoint = Tile.CalculateEntityLowerCentralSeedSpot( 0 );
						typesOnList = WalkingSmallTypes;
						break;
					case TileBehaviorType.EnemyWalkingLarge:
						seedPoint = Tile.CalculateEntityLowerCentralSeedSpot( 0 );
						typesOnList = WalkingLargeTypes;
						break;
					case TileBehaviorType.EnemySwimmingSmall:
						seedPoint = Tile.CalculateEntityLowerCentralSeedSpot( 0 );
						typesOnList = SwimmingSmallTypes;
						break;
					case TileBehaviorType.EnemySwimmingLarge:
						seedPoint = Tile.CalculateEntityLowerCentralSeedSpot( 0 );
						typesOnList = SwimmingLargeTypes;
						break;

					case TileBehaviorType.EnemyCeilingClinger:
						seedPoint = Tile.CalculateEntityUpperCentralSeedSpot();
						typesOnList = CeilingClingerTypes;
						break;
					case TileBehaviorType.EnemyStationaryFloor:
						seedPoint = Tile.CalculateEntityLowerCentralSeedSpot( 0 );
						typesOnList = StationaryFloorTypes;
						break;
					case TileBehaviorType.EnemyStationaryFlying:
						seedPoint = Tile.CalculateEntityLowerCentralSeedSpot( 0 );
						typesOnList = StationaryFlyingTypes;
						break;
					case TileBehaviorType.EnemyLeapingCrazy:
						seedPoint = Tile.CalculateEntityLowerCentralSeedSpot( 0 );
						typesOnList = LeapingCrazyTypes;
						break;
					case TileBehaviorType.EnemyWallFloorCeilCrawler:
						seedPoint = Tile.CalculateEntityLowerCentralSeedSpot( 0 );
						typesOnList = WillCrawlAside3DSpaceTypes;
						break;
					default:
						seedPoint = ZenmevelPoint.ZeroZeroPoint;
						typesOnList = null;
						break;
				}

				// Only behaviors with a non-empty type list and a seed point spawn; the default
				// case's zero point rules out every other tile.
				if( typesOnList != null && typesOnList.Count > 0 && seedPoint != ZenmevelPoint.ZeroZeroPoint )
				{
					var typeToUseData = GameEntityTypeData.Lookup[(int)typesOnList[workingPopulationRandom.Next(0, typesOnList.Count)]];
					// Underground, a Sphinx pick is swapped for a leaping type, and the tile is
					// skipped when there are none.
					if ( IsUnderground )
					{
						switch ( typeToUseData.FinalType )
						{
							case GameEntityType.Sphinx:
								typesOnList = LeapingCrazyTypes;
								if( typesOnList.Count == 0 )
									continue;
								typeToUseData = GameEntityTypeData.Lookup[(int)typesOnList[workingPopulationRandom.Next( 0, typesOnList.Count )]];
								break;
						}
					}
					// Types seeded from the top start at the tile's upper seed spot moved down by
					// their collision height.
					if ( typeToUseData.IsSeededFromTopOfCell )
					{
						seedPoint = Tile.CalculateEntityUpperCentralSeedSpot();
						seedPoint.Y = seedPoint.Y + typeToUseData.BaseCollisionWithActorHeight;
					}

					var actor = ResultGenerationOnly_AddNewEntity( typeToUseData.FinalType, seedPoint, 0.05f, workingPopulationRandom, CreationCollision.SkipBecauseAlreadyTested, -1 );
					actor.ActorInstanceSubData.SpawnedAtTileRow = row;
					actor.ActorInstanceSubData.SpawnedAtTileCol = col;
					// Mid-simulation spawns get a 1.5 fade-in timer.
					if ( IsReallyMidSimSpawn && actor.CharacterInstanceSubData != null )
						actor.CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn = 1.5f;
					if ( !World.Instance.EncounteredEnemyTypes.Contains( actor.TypeData.BaseTypeIgnoringElite ) )
						World.Instance.EncounteredEnemyTypes.Add( actor.TypeData.BaseTypeIgnoringElite );

					if ( Result != null )
						Result.AddNewlySpawnedEntity( actor );

				}
			}
		}
	}

	/// <summary>
	/// Spawns one monster right at each connected, non-invincible player in this chunk: a 0 to 3
	/// roll picks small flyers on 0, large flyers on 1, and leaping types on 2 or 3, so leapers
	/// come half the time. An empty type list spawns nothing.
	/// </summary>
	public void DoRobotHackingEscapeMonsterSpawn( AbilityUseResult Result )
	{
		if ( Tiles == null || Region == null )
			return;
        bool IsTestRegion = Metadata.DungeonNode.NodeType == DungeonNodeType.InteriorTesting1 || Metadata.DungeonNode.NodeType == DungeonNodeType.InteriorTesting2;
        var FlyingSmallTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyFlyingSmallTypes(IsTestRegion);
		var FlyingLargeTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyFlyingLargeTypes( IsTestRegion );
		var LeapingCrazyTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyLeapingCrazyTypes( IsTestRegion );

		PlayerAccount player;
		GameEntity entity;
		ZenmevelPoint Point;
		List<GameEntityType> typesOnList = null;
		for ( int i =0; i < World.Instance.AllPlayerAccounts.Count; i++ )
		{
			player = World.Instance.AllPlayerAccounts[ i ];
			if ( !player.DoNotReferenceOnClient_IsConnected )
				continue;
			if ( player.CurrentlyControlledEntity == null )
				continue;
			if ( player.CurrentlyControlledEntity.CurrentChunk == null )
				continue;
			if ( player.CurrentlyControlledEntity.CurrentChunk != this )
				continue;
			if ( player.CurrentlyControlledEntity.ActorInstanceSubData != null && player.CurrentlyControlledEntity.ActorInstanceSubData.IsInvincibleThisFrame )
				continue;

			Point = player.CurrentlyControlledEntity.CurrentLocation;

			switch( workingPopulationRandom.Next(0,4) )
			{
				case 0:
					typesOnList = FlyingSmallTypes;
					break;
				case 1:
					typesOnList = FlyingLargeTypes;
					break;
				case 3:
				default:
					typesOnList = LeapingCrazyTypes;
					break;
			}

			if ( typesOnList != null && typesOnList.Count > 0 && Point != ZenmevelPoint.ZeroZeroPoint )
			{
				entity = ResultGenerationOnly_AddNewEntity( typesOnList[ workingPopulationRandom.Next( 0, typesOnList.Count ) ], Point, 0.05f, workingPopulationRandom, CreationCollision.SkipBecauseAlreadyTested, -1 );
				if ( entity.CharacterInstanceSubData != null )
					entity.CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn = 1.5f;
				if ( Result != null )
					Result.AddNewlySpawnedEntity( entity );
			}
		}
	}

	/// <summary>
	/// Same rule as the robot escape spawn, for the keep's switch rooms.
	/// </summary>
	public void DoOverlordKeepSwitchRoomChunkMonsterSpawn( AbilityUseResult Result )
	{
		if ( Tiles == null || Region == null )
			return;
		bool IsTestRegion = Metadata.DungeonNode.NodeType == DungeonNodeType.InteriorTesting1 || Metadata.DungeonNode.NodeType == DungeonNodeType.InteriorTesting2;
		var FlyingSmallTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyFlyingSmallTypes( IsTestRegion );
		var FlyingLargeTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyFlyingLargeTypes( IsTestRegion );
		var LeapingCrazyTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyLeapingCrazyTypes( IsTestRegion );

		PlayerAccount player;
		GameEntity entity;
		ZenmevelPoint Point;
		List<GameEntityType> typesOnList = null;
		for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
		{
			player = World.Instance.AllPlayerAccounts[ i ];
			if ( !player.DoNotReferenceOnClient_IsConnected )
				continue;
			if ( player.CurrentlyControlledEntity == null )
				continue;
			if ( player.CurrentlyControlledEntity.CurrentChunk == null )
				continue;
			if ( player.CurrentlyControlledEntity.CurrentChunk != this )
				continue;
			if ( player.CurrentlyControlledEntity.ActorInstanceSubData != null && player.CurrentlyControlledEntity.ActorInstanceSubData.IsInvincibleThisFrame )
				continue;

			Point = player.CurrentlyControlledEntity.CurrentLocation;

			switch ( workingPopulationRandom.Next( 0, 4 ) )
			{
				case 0:
					typesOnList = FlyingSmallTypes;
					break;
				case 1:
					typesOnList = FlyingLargeTypes;
					break;
				case 3:
				default:
					typesOnList = LeapingCrazyTypes;
					break;
			}

			if ( typesOnList != null && typesOnList.Count > 0 && Point != ZenmevelPoint.ZeroZeroPoint )
			{
				entity = ResultGenerationOnly_AddNewEntity( typesOnList[ workingPopulationRandom.Next( 0, typesOnList.Count ) ], Point, 0.05f, workingPopulationRandom, CreationCollision.SkipBecauseAlreadyTested, -1 );
				if ( entity.CharacterInstanceSubData != null )
					entity.CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn = 1.5f;
				if ( Result != null )
					Result.AddNewlySpawnedEntity( entity );
			}
		}
	}

	/// <summary>
	/// For each present level-up totem or crystal mass, spawns MonstersToSpawnPerHit monsters, each
	/// from one of five equally likely groups (small or large flyers, small or large walkers,
	/// leapers), at a valid spot near it.
	/// </summary>
	public void DoLevelUpTotemHitMonsterSpawn( int MonstersToSpawnPerHit, AbilityUseResult Result )
	{
		if ( Tiles == null || Region == null )
			return;
		bool IsTestRegion = Metadata.DungeonNode.NodeType == DungeonNodeType.InteriorTesting1 || Metadata.DungeonNode.NodeType == DungeonNodeType.InteriorTesting2;
		var FlyingSmallTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyFlyingSmallTypes( IsTestRegion );
		var FlyingLargeTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyFlyingLargeTypes( IsTestRegion );
		var GroundSmallTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyWalkingSmallTypes( IsTestRegion );
		var GroundLargeTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyWalkingLargeTypes( IsTestRegion );
		var LeapingCrazyTypes = Region.TypeData.RegionTypeData.CalculateEffectiveEnemyLeapingCrazyTypes( IsTestRegion );

		GameEntity entity;
		GameEntityTypeData typeToUseData;
		GameEntity spawnedEntity;
		ZenmevelPoint Point;
		List<GameEntityType> typesOnList = null;
		for ( int i = 0; i < GameEntities.Count; i++ )
		{
			entity = GameEntities[ i ];
			switch( entity.TypeData.BaseTypeIgnoringElite )
			{
				case GameEntityType.LevelUpTotem:
				case GameEntityType.OblivionCrystalMass:
				{
					if ( entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
						continue;

					for( int j = 0; j < MonstersToSpawnPerHit; j++  )
					{
						switch ( workingPopulationRandom.Next( 0, 5 ) )
						{
							case 0:
								typesOnList = FlyingSmallTypes;
								break;
							case 1:
								typesOnList = FlyingLargeTypes;
								break;
							case 2:
								typesOnList = GroundSmallTypes;
								break;
							case 3:
								typesOnList = GroundLargeTypes;
								break;
							case 4:
							default:
								typesOnList = LeapingCrazyTypes;
								break;
						}

						if ( typesOnList != null && typesOnList.Count > 0)
						{
							typeToUseData = GameEntityTypeData.Lookup[ (int)typesOnList[ workingPopulationRandom.Next( 0, typesOnList.Count ) ] ];
							Point = GetValidSpawnPointNear_Simple( entity.CurrentLocation, typeToUseData );
							// When no valid spot is found nearby, the entity's own location comes
							// back and the spawn happens there.
							if ( Point != ZenmevelPoint.ZeroZeroPoint )
							{
								spawnedEntity = ResultGenerationOnly_AddNewEntity( typeToUseData.FinalType, Point, 0.05f, workingPopulationRandom, CreationCollision.SkipBecauseAlreadyTested, -1 );
								if ( spawnedEntity.CharacterInstanceSubData != null )
									spawnedEntity.CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn = 1.5f;
								if ( Result != null )
									Result.AddNewlySpawnedEntity( spawnedEntity );
							}
						}
					}
					break;
				}
				default:
					continue;
			}
		}
	}

	/// <summary>
	/// Tries the point itself, then squares of growing size up to 5 tiles of 64 pixels out, each
	/// scanned column by column from the top-left and including the inner points again; returns the
	/// first valid point, or the original point when none fit.
	/// </summary>
	ZenmevelPoint GetValidSpawnPointNear_Simple( ZenmevelPoint PointToSpawnNear, GameEntityTypeData EntityTypeToSpawn )
	{
		ZenmevelPoint Point = PointToSpawnNear;
		if ( !GetIsValidLocationForNewEntity( EntityTypeToSpawn, Point, true, CollisionType.WithActor ) )
		{
			//if we can't get the exact point, search outward in growing squares
			for ( int i = 1; i <= 5; i++ )
			{
				for ( int xOffset = -i; xOffset <= i; xOffset++ )
				{
					for ( int yOffset = -i; yOffset <= i; yOffset++ )
					{
						Point = PointToSpawnNear;
						Point.X += xOffset * 64;
						Point.Y += yOffset * 64;
						if ( GetIsValidLocationForNewEntity( EntityTypeToSpawn, Point, true, CollisionType.WithActor ) )
							return Point;
					}
				}
			}
			//and if still none of them work, let the caller sort it out
		}
		return PointToSpawnNear;
	}

	public bool GetMaySeedEntitiesThatMayNotBeSeededInSmallishChunks()
	{
		if ( Metadata == null || Metadata.DungeonNode == null )
			return true;
		return true;
	}

	/// <summary>
	/// True when players carry ExtraJumps_Mission_10000, the condition behind the umbra vortex
	/// notice; chunks without metadata never count.
	/// </summary>
	public bool GetIsOperatingUnderUmbraVortexConditions()
	{
		if ( Metadata == null || Metadata.DungeonNode == null )
			return false;
		if ( ConditionsAppliedToPlayersInChunk.Contains( OngoingConditionType.ExtraJumps_Mission_10000 ) )
			return true;
		return false;
	}

	/// <summary>
	/// Appends one localized line per active player enchant, separated by newlines: umbra vortex,
	/// risktaker only when both damage-increase conditions are present, and boomstick.
	/// </summary>
	public void WriteEnchantEffectAlertToBuffer( ZenmevelCharacterBuffer Buffer )
	{
		if ( ConditionsAppliedToPlayersInChunk.Contains( OngoingConditionType.ExtraJumps_Mission_10000 ) )
		{
			if ( !Buffer.GetIsEmpty() )
				Buffer.Add( '\n' );
			Buffer.Add( Language.Current.GetValue( "ChunkEnchantEffect_UmbraVortex" ) );
		}
		if ( ConditionsAppliedToPlayersInChunk.Contains( OngoingConditionType.OutgoingDamageIncrease_Mission_200 ) && ConditionsAppliedToPlayersInChunk.Contains( OngoingConditionType.IncomingDamageIncrease_Mission_100 ) )
		{
			if ( !Buffer.GetIsEmpty() )
				Buffer.Add( '\n' );
			Buffer.Add( Language.Current.GetValue( "ChunkEnchantEffect_Risktaker" ) );
		}
		if ( ConditionsAppliedToPlayersInChunk.Contains( OngoingConditionType.RecoilIncrease_Mission_50 ) )
		{
			if ( !Buffer.GetIsEmpty() )
				Buffer.Add( '\n' );
			Buffer.Add( Language.Current.GetValue( "ChunkEnchantEffect_Boomstick" ) );
		}
	}

	/// <summary>
	/// Same three tests as WriteEnchantEffectAlertToBuffer.
	/// </summary>
	public bool GetHasAnyRemovableEnchantEffect()
	{
		if ( ConditionsAppliedToPlayersInChunk.Contains( OngoingConditionType.ExtraJumps_Mission_10000 ) )
			return true;
		if ( ConditionsAppliedToPlayersInChunk.Contains( OngoingConditionType.OutgoingDamageIncrease_Mission_200 ) && ConditionsAppliedToPlayersInChunk.Contains( OngoingConditionType.IncomingDamageIncrease_Mission_100 ) )
			return true;
		if ( ConditionsAppliedToPlayersInChunk.Contains( OngoingConditionType.RecoilIncrease_Mission_50 ) )
			return true;
		return false;
	}

	/// <summary>
	/// Returns its argument so the caller can keep using it.
	/// </summary>
	public NonSimLargeDebris AddNonSimLargeDebris( NonSimLargeDebris LargeDebris )
	{
		CurrentNonSimNonSimLargeDebris.Add( LargeDebris );

		return LargeDebris;
	}

    /// <summary>
    /// True when any other account, compared by player key, controls an entity in this chunk that
    /// is not absent; a null account lets every player count.
    /// </summary>
    public bool GetIsThereAnotherPlayerWithoutEquipmentInChunk( PlayerAccount PlayerAccount )
    {
        PlayerAccount otherAccount;
        for(int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
        {
            otherAccount = World.Instance.AllPlayerAccounts[i];
            if ( otherAccount.CurrentlyControlledEntity == null )
                continue;
            if ( otherAccount.CurrentlyControlledEntity.CurrentChunk != this )
                continue;
            if ( otherAccount.CurrentlyControlledEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
                continue;
            if ( PlayerAccount != null && otherAccount.PlayerPrimaryKeyID == PlayerAccount.PlayerPrimaryKeyID )
                continue;
            return true;

        }
        return false;
    }

    #endregion
}
