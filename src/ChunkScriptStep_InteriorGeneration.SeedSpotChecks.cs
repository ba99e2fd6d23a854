/*
 * Walks every cell of MapGrid and, for cells holding a marker such as an enemy, trap, sign,
 * treasure or building, checks the cells around it with TileRangeAllMatches, TileRangeAnyMatches
 * and TileAdjacentTo. A failed check only writes a message through
 * ZenmevelDebugging.ZenmevelDebugLog that starts with the cell's OriginalSliceFilename. Nothing in
 * the grid is changed and the loop never stops early, so one pass reports every problem it finds.
 * The whole pass is skipped unless CheckForInvalidSlices is set. Each rectangle is given as a
 * column range and then a row range of offsets from the cell, and the messages treat negative rows
 * as above the cell and row 1 as the row beneath it.
 */
using Steamworks;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
    /// <summary>
    /// Returns nothing and has no effect beyond logging. A single marker cell can produce several
    /// messages, one for each check in its branch that fails, because the checks inside a branch
    /// run one after another without returning.
    /// </summary>
    private void CheckSeedSpotsInteriorAndExterior()
    {
        // With the flag off, no cell is read and nothing is logged.
        if (!CheckForInvalidSlices)
            return;

        // Both locals are declared once outside the loop and overwritten on each use. failure
        // holds whatever cell TileRangeAllMatches hands back, and null there is the only result
        // the code treats as a pass.
        ChunkScriptStampCell cell;
        ChunkScriptStampCell failure;
        // Indexes MapGrid from 0 to Count - 1. An empty grid logs nothing.
        for ( int i = 0; i < MapGrid.Count; i++ )
        {
            cell = MapGrid[ i ];
            // The branches form one else-if chain, so a cell gets the checks of only the first
            // marker whose TileMatches succeeds, and cells that match no marker are not checked at
            // all.
            if ( TileMatches( cell, EnemyFlyingLarge ) )
            {
                // Columns -2 to 2 and rows -3 to 0 span 5 by 4 cells, the size the message names.
                // The allowed list holds background, ladder, platform and many marker kinds, so a
                // nearby trap or enemy does not count as a blocked cell, while a tile outside the
                // list, such as Ground, does.
                failure = TileRangeAllMatches( cell, -2, 2, -3, 0, true, NotYetDefined, BackgroundWall, GroundBackground, AngledTopBackground, AngledBottomBackground, InteriorLadder, InteriorLadderWithNoBackground, UndergroundTopSolidPlatform, FloatingMines, SpikeTrap, TreasureMediumRare, EnemyWallFloorCeilCrawler, Special0, Special1, Special2, Special3, Special4, Special5, Special6, Special7, Special8, Special9, Building1024, Building2048, Building512, BuildingSecretExit, BladeTrapHorizontal, BladeTrapVertical, ChasmWarningSign, GraveDoubleJump, GraveMinature, GraveTripleJump, GraveWaterDash, EnemyFlyingSmall, EnemyWalkingLarge, EnemyStationaryFlying, EnemyWalkingSmall, EnemyLeapingCrazy, EnemyStationaryFloor );
                if ( failure != null )
                {
                    // failure.Variable can be null, and the message prints the word null in that
                    // case instead of reading DisplayAs.
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyFlyingLarge does not have a box of 5x4 tiles open and centered around itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                // This is an "any" test, so one water or lava cell in the box is enough to log. It
                // returns only true or false, which is why this message cannot name the offending
                // tile.
                if ( TileRangeAnyMatches( cell, -2, 2, -3, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyFlyingLarge does not have a box of 5x4 tiles of non-water tiles above and centered around itself.", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, EnemyFlyingSmall ) )
            {
                // The small flyer only gets the water test, over a 3 by 2 box: columns -1 to 1 and
                // rows -1 to 0. It has no open-space test.
                if ( TileRangeAnyMatches( cell, -1, 1, -1, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform ) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyFlyingSmall does not have a box of 3x2 tiles of non-water tiles above and centered around itself.", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, EnemyWalkingSmall ) )
            {
                // Row 1 alone, columns -1 to 1, is the 3 by 1 strip beneath the walker. Besides
                // flat ground this strip accepts angled tops and stairs, which the large walker's
                // check does not accept.
                failure = TileRangeAllMatches( cell, -1, 1, 1, 1, true, Ground, Floor, FloorWithDoodads, AngledTopGround, AngledTopGroundAndBackground, FloorAngledWithStairs );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyWalkingSmall does not have a 3x1 spot of ground under itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                // Open space is checked over columns -1 to 1 and rows -1 to 0, which is 3 by 2.
                // The water test that follows covers a wider area.
                failure = TileRangeAllMatches( cell, -1, 1, -1, 0, true, NotYetDefined, BackgroundWall, GroundBackground, AngledTopBackground, AngledBottomBackground, InteriorLadder, InteriorLadderWithNoBackground, UndergroundTopSolidPlatform, FloatingMines, SpikeTrap, TreasureMediumRare, EnemyWallFloorCeilCrawler, Special0, Special1, Special2, Special3, Special4, Special5, Special6, Special7, Special8, Special9, Building1024, Building2048, Building512, BuildingSecretExit, BladeTrapHorizontal, BladeTrapVertical, ChasmWarningSign, GraveDoubleJump, GraveMinature, GraveTripleJump, GraveWaterDash, EnemyFlyingSmall, EnemyFlyingLarge, EnemyStationaryFlying, EnemyWalkingLarge, EnemyWalkingSmall, EnemyLeapingCrazy, EnemyStationaryFloor );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyWalkingSmall does not have a 3x2 spot of tiles open and centered around itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                // The water test spans 5 by 4 cells even though the open-space test above spans
                // only 3 by 2.
                if ( TileRangeAnyMatches( cell, -2, 2, -3, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform ) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyWalkingSmall does not have a box of 5x4 tiles of non-water tiles above and centered around itself.", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, EnemyWalkingLarge ) )
            {
                // Columns -2 to 2 on row 1 give the 5 by 1 strip. Only Ground, Floor and
                // FloorWithDoodads pass here, so a large walker standing on an angled or stair
                // tile is reported.
                failure = TileRangeAllMatches( cell, -2, 2, 1, 1, true, Ground, Floor, FloorWithDoodads );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyWalkingLarge does not have a 5x1 spot of ground under itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                // The open box here is 5 by 4, matching the water box, which makes both tests
                // cover the same cells.
                failure = TileRangeAllMatches( cell, -2, 2, -3, 0, true, NotYetDefined, BackgroundWall, GroundBackground, AngledTopBackground, AngledBottomBackground, InteriorLadder, InteriorLadderWithNoBackground, UndergroundTopSolidPlatform, FloatingMines, SpikeTrap, TreasureMediumRare, EnemyWallFloorCeilCrawler, Special0, Special1, Special2, Special3, Special4, Special5, Special6, Special7, Special8, Special9, Building1024, Building2048, Building512, BuildingSecretExit, BladeTrapHorizontal, BladeTrapVertical, ChasmWarningSign, GraveDoubleJump, GraveMinature, GraveTripleJump, GraveWaterDash, EnemyFlyingSmall, EnemyFlyingLarge, EnemyStationaryFlying, EnemyWalkingSmall, EnemyLeapingCrazy, EnemyStationaryFloor );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyWalkingLarge does not have a 5x4 spot of tiles open and centered around itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                // Same 5 by 4 water test as the other enemies. It runs even when the open-space
                // test above has already logged.
                if ( TileRangeAnyMatches( cell, -2, 2, -3, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform ) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyWalkingLarge does not have a box of 5x4 tiles of non-water tiles above and centered around itself.", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, EnemyLeapingCrazy ) )
            {
                // The leaping enemy gets no ground test, only open space over 3 by 2 and the wider
                // 5 by 4 water test.
                failure = TileRangeAllMatches( cell, -1, 1, -1, 0, true, NotYetDefined, BackgroundWall, GroundBackground, AngledTopBackground, AngledBottomBackground, InteriorLadder, InteriorLadderWithNoBackground, UndergroundTopSolidPlatform, FloatingMines, SpikeTrap, TreasureMediumRare, EnemyWallFloorCeilCrawler, Special0, Special1, Special2, Special3, Special4, Special5, Special6, Special7, Special8, Special9, Building1024, Building2048, Building512, BuildingSecretExit, BladeTrapHorizontal, BladeTrapVertical, ChasmWarningSign, GraveDoubleJump, GraveMinature, GraveTripleJump, GraveWaterDash, EnemyFlyingSmall, EnemyFlyingLarge, EnemyStationaryFlying, EnemyWalkingSmall, EnemyLeapingCrazy, EnemyStationaryFloor );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyLeapingCrazy does not have a 3x2 spot of tiles open and centered around itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                if ( TileRangeAnyMatches( cell, -2, 2, -3, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform ) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyLeapingCrazy does not have a box of 5x4 tiles of non-water tiles above and centered around itself.", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, EnemyCeilingClinger ) )
            {
                // Rows -1 to -1 select only the row above the cell, so this checks for a 3 by 1
                // strip of solid ground overhead rather than beneath.
                failure = TileRangeAllMatches( cell, -1, 1, -1, -1, true, Ground, Floor, FloorWithDoodads );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyCeilingClinger does not have a 3x1 spot of ground above itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                // Rows 0 to 1 cover the clinger's own row and the one beneath it, giving 3 by 2.
                // This branch has no water test.
                failure = TileRangeAllMatches( cell, -1, 1, 0, 1, true, NotYetDefined, BackgroundWall, GroundBackground, AngledTopBackground, AngledBottomBackground, InteriorLadder, InteriorLadderWithNoBackground, UndergroundTopSolidPlatform, FloatingMines, SpikeTrap, TreasureMediumRare, EnemyWallFloorCeilCrawler, Special0, Special1, Special2, Special3, Special4, Special5, Special6, Special7, Special8, Special9, Building1024, Building2048, Building512, BuildingSecretExit, BladeTrapHorizontal, BladeTrapVertical, ChasmWarningSign, GraveDoubleJump, GraveMinature, GraveTripleJump, GraveWaterDash, EnemyFlyingSmall, EnemyWalkingLarge, EnemyStationaryFlying, EnemyWalkingSmall, EnemyWalkingLarge, EnemyLeapingCrazy, EnemyStationaryFloor );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyCeilingClinger does not have a 3x2 spot of tiles open and centered around and under itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, EnemySwimmingSmall ) )
            {
                // The result is negated, so the message fires only when none of the neighbouring
                // cells, as TileAdjacentTo defines them, is water, lava or CrateInWater.
                if ( !TileAdjacentTo( cell, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform, CrateInWater) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemySwimmingSmall is not next to any water cell!", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, EnemySwimmingLarge ) )
            {
                // This reverses the usual water rule: every cell of the 5 by 4 box must be one of
                // the water or lava kinds, and the first cell that is not one of them is reported.
                failure = TileRangeAllMatches( cell, -2, 2, -3, 0, true, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemySwimmingLarge does not have a 5x4 spot of water tiles open and centered around itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, EnemyStationaryFloor ) )
            {
                // Uses the same 3 by 1 ground strip and wide ground list as the small walker,
                // including angled and stair tiles.
                failure = TileRangeAllMatches( cell, -1, 1, 1, 1, true, Ground, Floor, FloorWithDoodads, AngledTopGround, AngledTopGroundAndBackground, FloorAngledWithStairs );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyStationaryFloor does not have a 3x1 spot of ground under itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                // Columns -1 to 1 and rows -3 to 0 give 3 by 4 of open space, taller than the
                // walkers' 3 by 2 check.
                failure = TileRangeAllMatches( cell, -1, 1, -3, 0, true, NotYetDefined, BackgroundWall, GroundBackground, AngledTopBackground, AngledBottomBackground, InteriorLadder, InteriorLadderWithNoBackground, UndergroundTopSolidPlatform, FloatingMines, SpikeTrap, TreasureMediumRare, EnemyWallFloorCeilCrawler, Special0, Special1, Special2, Special3, Special4, Special5, Special6, Special7, Special8, Special9, Building1024, Building2048, Building512, BuildingSecretExit, BladeTrapHorizontal, BladeTrapVertical, ChasmWarningSign, GraveDoubleJump, GraveMinature, GraveTripleJump, GraveWaterDash, EnemyFlyingSmall, EnemyFlyingLarge, EnemyStationaryFlying, EnemyWalkingLarge, EnemyWalkingSmall, EnemyLeapingCrazy );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyStationaryFloor does not have a 3x4 spot of tiles open and centered around itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                // The water test spans columns -2 to 2 and rows -3 to 0, the same range as the
                // other enemy branches.
                if ( TileRangeAnyMatches( cell, -2, 2, -3, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform ) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyStationaryFloor does not have a box of 3x4 tiles of non-water tiles above and centered around itself.", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, EnemyStationaryFlying ) )
            {
                // The stationary flyer needs the same 5 by 4 open box as the large flyer, checked
                // against its own allowed list.
                failure = TileRangeAllMatches( cell, -2, 2, -3, 0, true, NotYetDefined, BackgroundWall, GroundBackground, AngledTopBackground, AngledBottomBackground, InteriorLadder, InteriorLadderWithNoBackground, UndergroundTopSolidPlatform, FloatingMines, SpikeTrap, TreasureMediumRare, EnemyWallFloorCeilCrawler, Special0, Special1, Special2, Special3, Special4, Special5, Special6, Special7, Special8, Special9, Building1024, Building2048, Building512, BuildingSecretExit, BladeTrapHorizontal, BladeTrapVertical, ChasmWarningSign, GraveDoubleJump, GraveMinature, GraveTripleJump, GraveWaterDash, EnemyFlyingSmall, EnemyWalkingLarge, EnemyStationaryFlying, EnemyWalkingSmall, EnemyLeapingCrazy, EnemyStationaryFloor );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyStationaryFlying does not have a box of 5x4 tiles open and centered around itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                // Here adjacency to solid tiles is the error, the opposite of the crawler test
                // below. A flyer touching Ground, Floor or FloorWithDoodads is reported even if
                // its open box passed.
                if ( TileAdjacentTo( cell, Ground, Floor, FloorWithDoodads ) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyStationaryFlying is adjacent to solid ground or wall tile!", Verbosity.Displayed );
                }
                if ( TileRangeAnyMatches( cell, -2, 2, -3, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform ) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyStationaryFlying does not have a box of 5x4 tiles of non-water tiles above and centered around itself.", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, EnemyWallFloorCeilCrawler ) )
            {
                // The crawler is reported only when no neighbouring cell is Ground, Floor or
                // FloorWithDoodads. It gets no open-space or water test.
                if ( !TileAdjacentTo( cell, Ground, Floor, FloorWithDoodads ) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": EnemyWallFloorCeilCrawler is not next to any solid ground or wall tile!", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, SpikeTrap ) )
            {
                // Offsets 0 to 0 by 1 to 1 select the single cell directly beneath, the 1 by 1
                // spot.
                failure = TileRangeAllMatches( cell, 0, 0, 1, 1, true, Ground, Floor, FloorWithDoodads );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": SpikeTrap does not have a 1x1 spot of ground under itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                // The water box is still 5 by 4 even though the trap's ground test covers only one
                // cell.
                if ( TileRangeAnyMatches( cell, -2, 2, -3, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform ) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": SpikeTrap does not have a box of 5x4 tiles of non-water tiles above and centered around itself.", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, ChasmWarningSign ) )
            {
                // Signs use the same single-cell ground test as spike traps.
                failure = TileRangeAllMatches( cell, 0, 0, 1, 1, true, Ground, Floor, FloorWithDoodads );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": ChasmWarningSign does not have a 1x1 spot of ground under itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                if ( TileRangeAnyMatches( cell, -2, 2, -3, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform ) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": ChasmWarningSign does not have a box of 5x4 tiles of non-water tiles above and centered around itself.", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, TreasureMediumRare ) )
            {
                // Treasure gets only the single-cell ground test, with no water or open-space
                // test.
                failure = TileRangeAllMatches( cell, 0, 0, 1, 1, true, Ground, Floor, FloorWithDoodads );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": TreasureMediumRare does not have a 1x1 spot of ground under itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, WindstormGenerator ) )
            {
                // Columns -1 to 1 on row 1 give a 3 by 1 ground strip, limited to the flat ground
                // kinds.
                failure = TileRangeAllMatches( cell, -1, 1, 1, 1, true, Ground, Floor, FloorWithDoodads );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": WindstormGenerator does not have a 3x1 spot of ground under itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                // The water box is 5 by 4, wider than the 3 by 1 ground strip above.
                if ( TileRangeAnyMatches( cell, -2, 2, -3, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform ) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": WindstormGenerator does not have a box of 5x4 tiles of non-water tiles above and centered around itself.", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, ResistanceHidingSpot ) )
            {
                // Uses the same single cell beneath and 5 by 4 water box as spike traps and signs.
                failure = TileRangeAllMatches( cell, 0, 0, 1, 1, true, Ground, Floor, FloorWithDoodads );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": ResistanceHidingSpot does not have a 1x1 spot of ground under itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                if ( TileRangeAnyMatches( cell, -2, 2, -3, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform ) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": ResistanceHidingSpot does not have a box of 5x4 tiles of non-water tiles above and centered around itself.", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, Building512 ) )
            {
                // Columns -4 to 4 give 9 cells, a strip of 4 on each side plus the cell's own
                // column.
                failure = TileRangeAllMatches( cell, -4, 4, 1, 1, true, Ground, Floor, FloorWithDoodads );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": Building512 does not have a 9x1 spot of ground under itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                // The water box keeps the same 9 columns as the ground strip and the usual 4 rows,
                // rows -3 to 0.
                if ( TileRangeAnyMatches( cell, -4, 4, -3, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform ) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": Building512 does not have a box of 9x4 tiles of non-water tiles above and centered around itself.", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, Building1024 ) )
            {
                // Columns -8 to 8 give 17 ground cells, double the half-width of the 512 building.
                failure = TileRangeAllMatches( cell, -8, 8, 1, 1, true, Ground, Floor, FloorWithDoodads );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": Building1024 does not have a 17x1 spot of ground under itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                // The water box keeps the same 17 columns as the ground strip, covering 17 by 4
                // cells.
                if ( TileRangeAnyMatches( cell, -8, 8, -3, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform ) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": Building1024 does not have a box of 17x4 tiles of non-water tiles above and centered around itself.", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, Building2048 ) )
            {
                // Columns -16 to 16 give 33 cells, doubling the half-width again.
                failure = TileRangeAllMatches( cell, -16, 16, 1, 1, true, Ground, Floor, FloorWithDoodads );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": Building2048 does not have a 33x1 spot of ground under itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
                // The water box matches the 33 ground columns, over the usual 4 rows.
                if ( TileRangeAnyMatches( cell, -16, 16, -3, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform ) )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": Building2048 does not have a box of 33x4 tiles of non-water tiles above and centered around itself.", Verbosity.Displayed );
                }
            }
            else if ( TileMatches( cell, BuildingSecretExit ) )
            {
                // Columns -1 to 1 and rows -2 to 0 give 3 by 3. Only GroundBackground and
                // BackgroundWall pass, so any marker or open tile in that area is reported. This
                // branch has no ground or water test.
                failure = TileRangeAllMatches( cell, -1, 1, -2, 0, true, GroundBackground, BackgroundWall );
                if ( failure != null )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( cell.OriginalSliceFilename + ": BuildingSecretExit does not have a 3x3 spot of background wall/ground tiles centered around itself.  Instead found: " + ( failure.Variable == null ? "null" : failure.Variable.DisplayAs ), Verbosity.Displayed );
                }
            }
        }
    }
}
