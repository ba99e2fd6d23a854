/*
 * Builds a chunk's tiles and entities from a population script, using a Mersenne Twister reseeded
 * from the dungeon seed plus the node ID. Because of that reseed, the same dungeon and node
 * produce the same draws when the steps run in the same order. GenerateChunk drives the work: it
 * seeds, runs each script step through GenerateChunk_Normal, prunes entities flagged for removal,
 * runs load initialization and marks normal chunks for saving. One static Stopwatch times both the
 * whole call and each step, and any stretch over 100 ms is logged unless the process is a
 * multiplayer server. AutodetectTilesWithoutLight separately labels tiles with their step distance
 * from the nearest tile whose first three layers are all empty, glass or sky, using
 * Chunk.workingTiles as a shared breadth-first queue.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

public class MapGenerator
{
    /// <summary>
    /// The constructor is private, so this is the only instance, and its MapRandom and
    /// CurrentNodeID are shared by every caller.
    /// </summary>
    public static MapGenerator Instance = new MapGenerator();

    /// <summary>
    /// This somewhat hacky thing is to make it so people can detect if their error was on a multiplayer connection attempt,
    /// specifically whether that attempt failed because the seed had the string not matching
    /// </summary>
    public static int DebugLastMapSeedUsed = -1;

    /// <summary>
    /// Seeded with 0 here, but GenerateChunk reseeds it through SetMapSeed before drawing. Script
    /// steps receive this same instance, so any extra draw shifts every later result.
    /// </summary>
    public MersenneTwister MapRandom = new MersenneTwister(0);

    /// <summary>
    /// GenerateChunk, GenerateChunk_Normal and AutodetectTilesWithoutLight all share this timer,
    /// and its readings are taken in milliseconds. GenerateChunk resets it at the start and stops
    /// it in its finally block.
    /// </summary>
    public static Stopwatch timer = new Stopwatch();

    private static readonly ZenmevelRandomDrawBag<GameEntity> tempGameEntityDrawBag_GetStandardGroundLevelChunk = ZenmevelRandomDrawBag<GameEntity>.Create();

    /// <summary>
    /// Set from the dungeon node at the start of GenerateChunk and left at that value afterwards.
    /// </summary>
    public int CurrentNodeID = 0;

    private MapGenerator()
    {
    }

    /// <summary>
    /// Updates the generator and the debug record together, so the recorded seed always matches the
    /// stream now in MapRandom.
    /// </summary>
    public void SetMapSeed( int MapSeed )
    {
        MapRandom.ReinitializeWithSeed( MapSeed );
        MapGenerator.DebugLastMapSeedUsed = MapSeed;
    }

    /// <summary>
    /// True only from entering GenerateChunk's try block until its finally block, so it is cleared
    /// even when generation throws.
    /// </summary>
    public static bool IsGeneratingChunk = false;

    public Chunk GenerateChunk( ChunkMetadata ChunkMetadata, Region Region, ChunkCreationType CreationType )
    {
        timer.Reset();
        timer.Start();
        DateTime startTime = DateTime.Now;
        CurrentNodeID = ChunkMetadata.DungeonNode.NodeID;
        // The seed is the dungeon seed plus the node ID: dungeon seed 1000 on node 5 gives 1005,
        // so regenerating that node replays the same random sequence.
        SetMapSeed( ChunkMetadata.DungeonNode.Dungeon.MapRandomSeed + ChunkMetadata.DungeonNode.NodeID );

        // Loaded before the try, so if this throws, IsGeneratingChunk stays false and the finally
        // logging does not run.
        ChunkPopulationScript chunkPopulationScript = ChunkMetadata.LoadChunkPopulationScript( Region, ChunkMetadata.DungeonNode.Dungeon );

        IsGeneratingChunk = true;
        try
        {
            // Only the process that primary-simulates the world may generate. Any other process
            // writes the message to the info file and throws, and the finally block still runs.
            if ( !World.Instance.GetShouldMacrogrameBePrimarySimmedByThisProcess() )
            {
                string Text = "MapGenerator.GenerateChunk called on dedicated client!";
                Configuration.WriteToInfoFile( "LogFileICanActuallyFind.txt", Text, true, 2097152 );
                throw new Exception( Text );
            }

            // A missing script is replaced with a default one so generation still yields a chunk,
            // which the size checks below then size.
            if ( chunkPopulationScript == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Null PopulationScript!", Verbosity.Displayed );
                chunkPopulationScript = new ChunkPopulationScript();
            }

            // Main menu backgrounds do not mark their region as entered.
            if ( CreationType != ChunkCreationType.MainMenuBackground )
            {
                if ( !Region.HasBeenEnteredByHumanPlayer )
                    Region.HasBeenEnteredByHumanPlayer = true;
            }

            // Non-positive dimensions fall back to 16, so a default script yields a 16 by 16
            // chunk.
            if ( chunkPopulationScript.Rows <= 0 )
                chunkPopulationScript.Rows = 16;
            if ( chunkPopulationScript.Columns <= 0 )
                chunkPopulationScript.Columns = 16;

            Chunk C = Chunk.CreateBrandNew( ChunkMetadata.ChunkID, chunkPopulationScript.Columns, chunkPopulationScript.Rows,
                ChunkMetadata, Region, CreationType == ChunkCreationType.MainMenuBackground );
            C.HasFinishedBeingGenerated = false;
            // Drawn from the freshly seeded MapRandom before any script step, so this value is
            // also fixed by the dungeon seed and node ID.
            C.RandomSeedForGeneratingNonSerializedStuff = MapRandom.Next( 1, 1073741823 );

            // Tiles are built here only when CreateBrandNew left them null, using the script's
            // corrected size.
            if ( C.Tiles == null )
                C.InitializeTilesAndSize(
                    chunkPopulationScript.Columns,
                    chunkPopulationScript.Rows
                );

            // Generate Contents of Chunk
            ChunkScriptContext Context = GenerateChunk_Normal( C, chunkPopulationScript );
            // The context is released once every step has run; the stages after this work on the
            // chunk alone.
            Context.CleanupAfterAllUseIsDone();
            Context = null;
            C.HandleAnyChunkCellCopies();
            // The region's monsters take their places on the enemy tiles the generation left.
            if ( CreationType == ChunkCreationType.Normal )
                C.DoPostCreationMonsterSpawn( false, null );

            int LogCount = 0;

            GameEntity E;
            // Walks from the end so that, if RemoveFromExistence takes the entity out of
            // GameEntities, the indices still to be visited stay valid. LogCount totals removals
            // across both passes.
            for ( int i = C.GameEntities.Count - 1; i >= 0; i-- )
            {
                E = C.GameEntities[i];
                if ( E.DoNotSetDirectly_ToBeRemovedNow ||
                     E.ToBeRemovedAfterShrinks )
                {
                    E.RemoveFromExistence();
                    LogCount++;
                }
            }
            C.GameEntitiesToRemove.Clear();

            long secondsAtStart = timer.ElapsedMilliseconds;
            // Runs between the two removal passes; the second pass catches entities flagged during
            // this initialization or the save marking.
            C.PerformChunkLoadInitialization( false, 18 );
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
            {
                long secondsAtEnd = timer.ElapsedMilliseconds;
                long secondsElapsed = secondsAtEnd - secondsAtStart;
                if ( secondsElapsed > 100 )
                    ZenmevelDebugging.ZenmevelDebugLog( "PerformChunkLoadInitialization Elapsed MS: " + secondsElapsed, DebugLogDestination.ChunkGenTimes, Verbosity.Silent );
            }

            // Only normal chunks mark the region, its interior, the world and the chunk for
            // saving; other creation types are not marked here.
            if ( CreationType == ChunkCreationType.Normal )
            {
                Region.MarkInteriorAsNeedingToBeSavedToDisk();
                Region.MarkRegionAsNeedingToBeSavedToDisk();
                Game.Instance.NeedToSaveWorldToDisk = true;

                C.MarkAsNeedingToBeSavedToDiskASAP();
            }

            for ( int i = C.GameEntities.Count - 1; i >= 0; i-- )
            {
                E = C.GameEntities[i];
                if ( E.DoNotSetDirectly_ToBeRemovedNow ||
                     E.ToBeRemovedAfterShrinks )
                {
                    E.RemoveFromExistence();
                    LogCount++;
                }
            }
            C.GameEntitiesToRemove.Clear();

            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
                 Game.Instance.DebugOutputOn )
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "GameEntitiesToRemove After Chunk creation: " + LogCount, Verbosity.Silent );

            // Set only after every stage has succeeded; an exception leaves it false.
            C.HasFinishedBeingGenerated = true;
            return C;
        }
        finally
        {
            // Runs on success and on failure. It clears the flag, stops the shared timer, logs the
            // total time and calls Chunk.ClearAllWorkingLists.
            IsGeneratingChunk = false;
            timer.Stop();
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
                 Game.Instance.DebugOutputOn  )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Chunk creation milliseconds: " + timer.Elapsed.TotalMilliseconds +
                    " Start time: " + startTime + " End time: " + DateTime.Now, DebugLogDestination.ChunkGenTimes, Verbosity.Silent );
            }

            Chunk.ClearAllWorkingLists();
        }
    }

    /// <summary>
    /// Runs every script step in list order against one shared context and MapRandom, so step order
    /// decides which random values each step sees. The context's rightmost column and bottom row
    /// are the last valid indices, for example 15 and 15 for a 16 by 16 chunk.
    /// </summary>
    private ChunkScriptContext GenerateChunk_Normal( Chunk Chunk, ChunkPopulationScript Script )
    {
        ChunkScriptContext Context = ChunkScriptContext.Create( Script );
        Context.RightmostColumn = Chunk.CurrentWidthInTiles - 1;
        Context.BottommostRow = Chunk.CurrentHeightInTiles - 1;
        for ( int i = 0; i < Script.Steps.Count; i++ )
        {
            long secondsAtStart = timer.ElapsedMilliseconds;
            Script.Steps[i].TryExecute( Chunk, Context, MapRandom );
            long secondsAtEnd = timer.ElapsedMilliseconds;
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
            {
                long secondsElapsed = secondsAtEnd - secondsAtStart;
                if ( secondsElapsed > 100 )
                    ZenmevelDebugging.ZenmevelDebugLog( Script.Steps[i].OriginalNodeName + " Elapsed MS: " + secondsElapsed, DebugLogDestination.ChunkGenTimes, Verbosity.Silent );
            }
        }
        return Context;
    }
    /// <summary>
    /// Marks each non-null tile whose layers 0 to 2 are all null, glass or sky as distance 0, and
    /// every other non-null tile as -1. It then spreads distances outward from the 0 tiles, and
    /// does nothing when the chunk has no tiles.
    /// </summary>
    public void AutodetectTilesWithoutLight( Chunk C )
    {
        if ( C.Tiles == null )
            return;
        long secondsAtStart = timer.ElapsedMilliseconds;
        Chunk.workingTiles.Clear();

        Tile T;
        TileLayer TL;

        bool foundNonGlassOrSky = false;

        for ( int r = 0; r < C.CurrentHeightInTiles; r++ )
        {
            for ( int c = 0; c < C.CurrentWidthInTiles; c++ )
            {
                T = C.Tiles[r][c];
                if ( T == null )
                    continue;

                foundNonGlassOrSky = false;
                // Stops at the first layer that is present and not glass or sky; such a tile is
                // not a seed.
                for ( byte i = 0; i <= 2; i++ )
                {
                    TL = T.LayersThatCanIncludeNulls[i];
                    if ( TL != null && !TL.TypeData.IsGlassOrSky )
                        foundNonGlassOrSky = true;
                    if ( foundNonGlassOrSky ) break;
                }
                if ( !foundNonGlassOrSky )
                {
                    T.WorkingInt = 0;
                    Chunk.workingTiles.Add( T );
                }
                else T.WorkingInt = -1;
            }
        }

        // With no seed tiles, every non-null tile stays at -1 and the search is skipped.
        bool any = Chunk.workingTiles.Count > 0;
        if ( any )
            FindDistanceFromWorkingTiles( C );
        long secondsAtEnd = timer.ElapsedMilliseconds;
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
        {
            long secondsElapsed = secondsAtEnd - secondsAtStart;
            if ( secondsElapsed > 100 )
                ZenmevelDebugging.ZenmevelDebugLog( "MapGenerator.AutodetectTilesWithoutLight Elapsed MS: " + secondsElapsed, DebugLogDestination.ChunkGenTimes, Verbosity.Silent );
        }
        // Leaves the shared working lists cleared for whatever uses them next.
        Chunk.ClearAllWorkingLists();
    }

    /// <summary>
    /// Breadth-first search from all seed tiles at once. Each pass removes every tile present at
    /// its start and gives currentDistance to their unlabeled four-way neighbours, which are
    /// appended and become the next pass. For example, a lone seed at column 0 gives columns 1, 2
    /// and 3 of its row distances 1, 2 and 3. Null tiles stop the spread, so cut-off tiles stay -1,
    /// and the loop ends after a pass that adds nothing.
    /// </summary>
    private void FindDistanceFromWorkingTiles( Chunk C )
    {
        int currentDistance = 1;

        Tile T;
        int tilesAdded = Chunk.workingTiles.Count;
        while ( tilesAdded > 0 )
        {
            tilesAdded = 0;
            // Counting down while removing at i means tiles appended during this pass sit above i
            // and wait for the next pass.
            for ( int i = Chunk.workingTiles.Count - 1; i >= 0; i-- )
            {
                T = Chunk.workingTiles[i];
                Chunk.workingTiles.RemoveAt( i );

                if ( SetTileDistanceFromCoordinate( C, T.ColumnInChunk + 1, T.RowInChunk, currentDistance, false, Chunk.workingTiles ) )
                    tilesAdded++;
                if ( SetTileDistanceFromCoordinate( C, T.ColumnInChunk - 1, T.RowInChunk, currentDistance, false, Chunk.workingTiles ) )
                    tilesAdded++;
                if ( SetTileDistanceFromCoordinate( C, T.ColumnInChunk, T.RowInChunk + 1, currentDistance, false, Chunk.workingTiles ) )
                    tilesAdded++;
                if ( SetTileDistanceFromCoordinate( C, T.ColumnInChunk, T.RowInChunk - 1, currentDistance, false, Chunk.workingTiles ) )
                    tilesAdded++;
            }
            currentDistance++;
        }
    }

    /// <summary>
    /// Returns true only when it labels the tile. Tiles outside the chunk, null tiles and tiles
    /// already holding a distance of 0 or more are refused, so each tile is labeled once, with its
    /// smallest distance.
    /// </summary>
    private bool SetTileDistanceFromCoordinate( Chunk C, Int32 Col, Int32 Row, Int32 Distance, bool MustBeNonObstacle,
        List<Tile> TilesListToAddTo )
    {
        if ( Col < 0 ||
             Row < 0 ||
             Row >= C.CurrentHeightInTiles ||
             Col >= C.CurrentWidthInTiles )
            return false; //nothing to do this time
        Tile T = C.Tiles[Row][Col];
        if ( T == null ||
             T.WorkingInt >= 0 )
            return false; //nothing to do this time
        //if we're here, this is a MATCH

        if ( MustBeNonObstacle )
        {
            // With MustBeNonObstacle, a blocked tile is refused. So is a tile whose tile above is
            // off the chunk or blocked, unless the tile below is inside the chunk and not blocked.
            if ( T.BaseCountsAsBlockedOnMinimap )
                return false;

            if ( Row - 1 < 0 ||
                C.Tiles[Row - 1][Col].BaseCountsAsBlockedOnMinimap )
            {
                if ( Row + 1 >= C.CurrentHeightInTiles ||
                    C.Tiles[Row + 1][Col].BaseCountsAsBlockedOnMinimap )
                    return false;
            }
        }

        T.WorkingInt = Distance;
        TilesListToAddTo.Add( T );
        return true;
    }
}
