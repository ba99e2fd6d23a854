/*
 * Runs the late cleanup passes over an interior chunk's MapGrid, where each cell's Variable marks
 * what that tile will hold. InteriorCleanup is the entry point: it calls a fixed sequence of
 * passes, each seeing the grid as the earlier ones left it. Among those passes, seed spots for
 * enemies and traps are cleared near doors, staircases and secret passages before angled stairs,
 * entity locations and lamps are seeded. FindNextUnusedCellInGroup picks the next cell in a list
 * whose WorkingBool is unset, wrapping around. ClearWaterTilesNextToButNeverUnderAir turns water
 * or lava beside certain tiles into ground background.
 */
using System;
using System.Collections.Generic;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
    private void ClearWaterTilesNextToButNeverUnderAir()
    {
        // Converting one cell can give a neighbouring water cell a new matching neighbour, so full
        // scans repeat until one scan changes nothing; how many scans that takes depends on the
        // grid's iteration order.
        int changes = 0;
        do
        {
            changes = 0;
            foreach ( ChunkScriptStampCell cell in this.MapGrid )
            {
                if ( cell.Variable == this.WaterOrLava )
                {
                    // Only the neighbours at offsets (-1,0), (1,0) and (0,1) are tested; the cell
                    // at (0,-1) never triggers a conversion.
                    if (   this.TileMatches( cell, -1, 0, this.GroundBackground, this.NotYetDefined, this.UndergroundTopSolidPlatform, this.Crates )
                       || this.TileMatches( cell, 1, 0, this.GroundBackground, this.NotYetDefined, this.UndergroundTopSolidPlatform, this.Crates )
                       || this.TileMatches( cell, 0, 1, this.GroundBackground, this.NotYetDefined, this.UndergroundTopSolidPlatform, this.Crates ) )
                    {
                        this.SetTile( cell, this.GroundBackground, true );
                        changes++;
                    }
                }
            }
        } while ( changes > 0 );
    }

    /// <summary>
    /// Searches from Index to the end, then from 0 up to Index, so with Count 5 and Index 3 the
    /// order is 3, 4, 0, 1, 2; returns null when every cell has WorkingBool set.
    /// </summary>
    private ChunkScriptStampCell FindNextUnusedCellInGroup( List<ChunkScriptStampCell> Cells, int Index )
    {
        ChunkScriptStampCell cell;
        for ( int i = Index; i < Cells.Count; i++ )
        {
            cell = Cells[i];
            if ( !cell.WorkingBool )
                return cell;
        }
        // The i < Cells.Count check matters when Index is past the end: the first loop then does
        // nothing and this loop covers the whole list.
        for ( int i = 0; i < Index && i < Cells.Count; i++ )
        {
            cell = Cells[i];
            if ( !cell.WorkingBool )
                return cell;
        }

        return null;
    }

    private void InteriorCleanup( MersenneTwister Random, InteriorGenerationStyle InteriorStyle )
    {
        if ( Game.Instance.DebugOutputOn )
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Starting InteriorCleanup", Verbosity.Silent );
        // The optional strip passes run first, so later passes see the grid without those monsters
        // or that water.
        if ( this.ShouldStripOutAllMonsters )
            this.StripOutAllMonstersInterior();
        if ( this.ShouldStripOutAllWater )
            this.StripOutAllWaterInterior();

        this.CleanUpInteriorSkiesIfBelowGroundLevel();
        this.ClearAngledStairsOverNothing();
        this.ClearStaircasesNotNextToAnything();
        this.ClearStaircasesNextToTooMuch();
        this.ClearInteriorOrUndergroundDoorsOverDoors();
        // Runs before SeedAngledStairsAtVeryEnd and the other seeding calls further down.
        this.ClearEnemySeedSpotsTooCloseToDoorsOrStaircases();

        this.ConvertIsolatedSkyIntoGlass();
        this.ConvertIsolatedWaterIntoWaterBehindGlass();
        if ( Game.Instance.DebugOutputOn )
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Middle InteriorCleanup", Verbosity.Silent );
        this.ClearWaterThatWouldCauseFlood();
        if (   this.ShouldConvertAllInteriorBackgroundWallsToSkyAboveAndBelowDoorsInVerticalChunk )
            this.ConvertAllInteriorBackgroundWallsToSkyAboveAndBelowDoorsInVerticalChunk();
        this.SeedAngledStairsAtVeryEnd();
        this.CheckSeedSpotsInteriorAndExterior();

        // Floors reach their final format before SeedInteriorEntityPlacementLocations runs, so
        // that pass sees the converted floors.
        this.ConvertFloorsIntoFinalFormat();

        this.SeedInteriorEntityPlacementLocations();

        if ( Game.Instance.DebugOutputOn )
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Late InteriorCleanup", Verbosity.Silent );
        // Of the passes called here, only lamp seeding receives Random and InteriorStyle.
        this.SeedInteriorHangingLampLocations( Random, InteriorStyle );
        this.ConvertBadStaircasesIntoFloors();
        if ( Game.Instance.DebugOutputOn )
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "End InteriorCleanup", Verbosity.Silent );
    }

    /// <summary>
    /// Keep seed spots far away from doors
    /// </summary>
    private void ClearEnemySeedSpotsTooCloseToDoorsOrStaircases()
    {
        foreach ( ChunkScriptStampCell cell in this.MapGrid )
        {
            // Any of these seven door, staircase or secret passage tiles triggers clearing of the
            // square around it.
            if ( this.TileMatches( cell,
                                   this.DoorLeft,
                                   this.DoorRight,
                                   this.StaircaseUp,
                                   this.StaircaseDown,
                                   this.SecretPassageEntrance,
                                   this.SecretPassageExit,
                                   this.BuildingSecretExit ) )
            {//incredibly special case; we are in a door or staircase position, so clear our area around us
                // The square spans X-5 to X+5 and Y-5 to Y+5 inclusive, 11 by 11 cells; near the
                // grid edge GetTileByIndex returns null for missing cells, which are skipped.
                for ( int DX = cell.X - 5; DX <= cell.X + 5; DX++ )
                {
                    for ( int DY = cell.Y - 5; DY <= cell.Y + 5; DY++ )
                    {
                        ChunkScriptStampCell targetDirection = this.GetTileByIndex( DX, DY );
                        if ( targetDirection == null )
                            continue;
                        if ( this.TileMatches( targetDirection,
                                               this.EnemyCeilingClinger,
                                               this.EnemyFlyingLarge,
                                               this.EnemyFlyingSmall,
                                               this.EnemyLeapingCrazy,
                                               this.EnemyStationaryFloor,
                                               this.EnemyStationaryFlying,
                                               this.EnemyWalkingLarge,
                                               this.EnemyWalkingSmall,
                                               this.EnemyWallFloorCeilCrawler,
                                               this.BladeTrapVertical,
                                               this.BladeTrapHorizontal,
                                               this.SpikeTrap,
                                               this.FloatingMines ) )
                        {//this is a seed spot, so convert it back to background
                            // The replacement takes BackgroundWall if any adjacent tile is
                            // BackgroundWall, else GroundBackground if adjacent, else
                            // NotYetDefined; Variable is assigned directly here rather than
                            // through SetTile.
                            if ( this.TileAdjacentTo( targetDirection, this.BackgroundWall ) )
                                targetDirection.Variable = this.BackgroundWall;
                            else if ( this.TileAdjacentTo( targetDirection, this.GroundBackground ) )
                                targetDirection.Variable = this.GroundBackground;
                            else
                                targetDirection.Variable = this.NotYetDefined;
                        }
                    }
                }
            }
        }
    }
}
