/*
 * Late cleanup passes over the generated chunk grid add, remove and repair angled staircases,
 * doors, water and unfilled cells, and three public setters store the chunk's mode and layout.
 * Most passes sweep MapGrid, test a cell and its neighbours with TileMatches or TileAdjacentTo,
 * rewrite it with SetTile, and repeat until a full sweep changes nothing, so one edit can cascade
 * into its neighbours. The group passes first fill CellsByGroup with SetContiguousTilesIntoGroups,
 * decide for each whole group, then call ClearAllTileGroups. The passes read the fields the
 * setters write: CurrentHeight, IsInterior and IsBelowGroundLevel.
 */
using UnityEngine;
using System.Collections.Generic;


public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep {

  /// <summary>
  /// Turns suitable Floor cells into FloorAngledWithStairs, sweeping again until no cell changes.
  /// Only Floor cells are converted and none revert, so the loop ends. A new staircase can count as
  /// the "floor or stairs" diagonal support for the cell up and beside it, which is why another
  /// sweep is needed.
  /// </summary>
  private void SeedAngledStairsAtVeryEnd() {
    int CountChanged = 0;
    do {
      CountChanged = 0;
      ChunkScriptStampCell Cell;
      for ( int i = 0; i < MapGrid.Count; i++ ) {
        Cell = MapGrid[i];

        // Offsets are (x, y) relative to Cell; the existing comments treat -1 on y as above and +1
        // as below.
        if ( TileMatches( Cell, Floor ) ) {
          //Only if a real floor tile
          if ( ! ( TileMatches( Cell, 1, 0, FloorAngledWithStairs ) || //no angles up nor down on either side of us
                   TileMatches( Cell, -1, 0, FloorAngledWithStairs ) ) ) {
            // Together with the next test, this requires exactly one of the two horizontal
            // neighbours to be Floor.
            if ( ! ( TileMatches( Cell, 1, 0, Floor ) && //Can't have a floor tile on both sides
                     TileMatches( Cell, -1, 0, Floor ) ) ) {
              if ( TileMatches( Cell, 1, 0, Floor ) || //But needs a floor tile on one side
                   TileMatches( Cell, -1, 0, Floor ) ) {
                // Staircases are only seeded on the top surface, with no Floor or staircase
                // directly overhead.
                if ( ! TileMatches( Cell, 0, -1, Floor, FloorAngledWithStairs ) ) { //Nothing above
                  if ( TileMatches( Cell, 0, 1, Floor ) ) { //Floor below
                    // The open side must have floor or stairs diagonally below it, and the other
                    // side must have two floor or stair tiles in a row. Example: Floor at (-1,0)
                    // and (-2,0), nothing walkable at (1,0) and Floor at (1,1) meets the first
                    // alternative, so the cell becomes a step leading down to the right.
                    bool FormsStep = ( !TileMatches( Cell, 1, 0, Floor, FloorAngledWithStairs ) //open to the right,
                                       && TileMatches( Cell, 1, 1, Floor, FloorAngledWithStairs ) //floor or stairs to the lower right,
                                       && TileMatches( Cell, -1, 0, Floor, FloorAngledWithStairs ) //and two in a row to the left
                                       && TileMatches( Cell, -2, 0, Floor, FloorAngledWithStairs ) )
                                     || ( !TileMatches( Cell, -1, 0, Floor, FloorAngledWithStairs ) //or the mirror of that
                                          && TileMatches( Cell, -1, 1, Floor, FloorAngledWithStairs )
                                          && TileMatches( Cell, 1, 0, Floor, FloorAngledWithStairs )
                                          && TileMatches( Cell, 2, 0, Floor, FloorAngledWithStairs ) );
                    if ( FormsStep ) {
                      // Rejects cells that touch doors, staircases, passages, crates, traps,
                      // ladders, health, treasure or that enemy, or that have a doorway, ladder or
                      // treasure diagonally above on either side.
                      if ( !TileAdjacentTo( Cell, DoorLeft, DoorRight, StaircaseUp, StaircaseDown, SecretPassageEntrance, SecretPassageExit, CrateInWater, Crates, SpikeTrap, InteriorLadder, FloorWithHealth, TreasureMediumRare, EnemyLeapingCrazy )
                           && !( TileMatches( Cell, -1, -1, DoorLeft, DoorRight, StaircaseUp, StaircaseDown, SecretPassageEntrance, SecretPassageExit, TreasureMediumRare, InteriorLadder ) //nor any of those up and to either side
                                 || TileMatches( Cell, 1, -1, DoorLeft, DoorRight, StaircaseUp, StaircaseDown, SecretPassageEntrance, SecretPassageExit, TreasureMediumRare, InteriorLadder ) ) ) {
                        if ( TileAdjacentTo( Cell, WaterOrLava, WaterOrLavaInaccessible ) ) {
                          SetTile( Cell, FloorAngledWithStairs, true );
                        } else {
                          SetTile( Cell, FloorAngledWithStairs, true );
                        }
                        // Any change forces one more full sweep.
                        CountChanged++;
                      }
                    }
                  }
                }
              }
            }
          }


        }
      }
    } while ( CountChanged > 0 );
  }

  /// <summary>
  /// Turns each staircase that lacks Floor, FloorWithDoodads or FloorWithHealth directly below it
  /// into FloorWithDoodads, sweeping until none is left. Because a converted cell is itself floor,
  /// a staircase directly above it may count as supported, depending on whether MapGrid visits it
  /// before or after the conversion.
  /// </summary>
  private void ConvertBadStaircasesIntoFloors() {
    int CountChanged = 0;
    do {
      CountChanged = 0;
      ChunkScriptStampCell Cell;
      for ( int i = 0; i < MapGrid.Count; i++ ) {
        Cell = MapGrid[i];

        if ( TileMatches( Cell, FloorAngledWithStairs ) //is currently a staircase
             && !TileMatches( Cell, 0, 1, Floor, FloorWithDoodads, FloorWithHealth ) ) { //But does not have floor below it
          //Convert it to a floor so we can change it to a staircase again after re-examining
          SetTile( Cell, FloorWithDoodads, true );
          // Each change removes one staircase, so the repeat loop ends.
          CountChanged++;
        }
      }
    } while ( CountChanged > 0 );
  }

  /// <summary>
  /// Removes staircases in two cases, checked in this order: a staircase touching NotYetDefined
  /// becomes Floor, and otherwise one with no floor-type tile directly left or right becomes
  /// BackgroundWall.
  /// </summary>
  private void ClearStaircasesNotNextToAnything() {
    int CountChanged = 0;
    do {
      CountChanged = 0;
      ChunkScriptStampCell Cell;
      for ( int i = 0; i < MapGrid.Count; i++ ) {
        Cell = MapGrid[i];

        // This branch comes first, so a staircase touching NotYetDefined always becomes Floor,
        // even if it also lacks side floors.
        if ( TileMatches( Cell, FloorAngledWithStairs ) && TileAdjacentTo( Cell, NotYetDefined ) ) {
          SetTile( Cell, Floor, true );
          CountChanged++;
        } else if ( TileMatches( Cell, FloorAngledWithStairs )
                    && !( TileMatches( Cell, -1, 0, Floor, FloorWithDoodads, FloorWithHealth )
                          || TileMatches( Cell, 1, 0, Floor, FloorWithDoodads, FloorWithHealth ) ) ) {
          // A staircase turned into Floor can give a neighbouring staircase its side floor on the
          // next sweep, which is why the loop repeats.
          SetTile( Cell, BackgroundWall, true );
          CountChanged++;
        }
      }
    } while ( CountChanged > 0 );
  }

  /// <summary>
  /// Fills NotYetDefined and InteriorLadderWithNoBackground cells that touch background wall or a
  /// lamp, or that sit directly beside an InteriorLadder. Ladders become InteriorLadder and the
  /// other cells become BackgroundWall. Each new wall or ladder qualifies its neighbours on the
  /// next sweep, so wall spreads through every connected unfilled region that touches one.
  /// </summary>
  private void ConvertInvalidSkyIntoBackgroundWalls() {
    int CountChanged = 0;
    do {
      CountChanged = 0;
      ChunkScriptStampCell Cell;
      for ( int i = 0; i < MapGrid.Count; i++ ) {
        Cell = MapGrid[i];

        // Only the listed types match, so any cell converted below stops matching and the loop
        // ends.
        if ( TileMatches( Cell, NotYetDefined, NotYetDefined, InteriorLadderWithNoBackground ) ) {
          //Is NYD, NYD,  NLBIl
          if ( TileAdjacentTo( Cell, BackgroundWall, BackgroundWall, InteriorHangingLamp ) ) {
            //Has an adjacent background wall
            if ( TileMatches( Cell, NotYetDefined ) ) SetTile( Cell, BackgroundWall, true );
            else if ( TileMatches( Cell, InteriorLadderWithNoBackground ) ) {
              SetTile( Cell, InteriorLadder, true );
            } else SetTile( Cell, BackgroundWall, true ); //NLBL
            // The ladder-beside test runs only when no adjacent wall or lamp was found.
            CountChanged++;
          } else if ( TileMatches( Cell, -1, 0, InteriorLadder )//NLIL
                      || TileMatches( Cell, 1, 0, InteriorLadder ) ) {
            if ( TileMatches( Cell, NotYetDefined ) ) SetTile( Cell, BackgroundWall, true );
            else if ( TileMatches( Cell, InteriorLadderWithNoBackground ) ) {
              SetTile( Cell, InteriorLadder, true );
            } else SetTile( Cell, BackgroundWall, true ); //NLBL
            CountChanged++;
          }
          //Do not add an else here, intentionally.
        }
      }
    } while ( CountChanged > 0 );
  }

  /// <summary>
  /// Groups contiguous NotYetDefined cells and turns every cell of a group into GlassTransparent
  /// when none of its cells touches wall, lamp, ladder, crate, water or a water platform. Groups
  /// touching any of these keep NotYetDefined.
  /// </summary>
  private void ConvertIsolatedSkyIntoGlass() {
    ChunkScriptStampCell Cell;
    List<ChunkScriptStampCell> stampCellList;
    bool group_has_tiles;
    SetContiguousTilesIntoGroups( NotYetDefined, NotYetDefined );
    // A null CellsByGroup means no groups; the group data is still cleared before returning.
    if ( this.CellsByGroup == null ) {
      this.ClearAllTileGroups();
      return;
    }
    group_has_tiles = false;
    for ( int groupI = 0; groupI < this.CellsByGroup.Count; ++groupI ) {
      stampCellList = this.CellsByGroup[ groupI ];
      group_has_tiles = false;
      for ( int cellI = 0; cellI < stampCellList.Count; ++cellI ) {
        Cell = stampCellList[ cellI ];
        // One touching cell is enough to keep the whole group, so the scan breaks at the first
        // hit.
        if ( this.TileAdjacentTo( Cell, BackgroundWall, BackgroundWall, InteriorHangingLamp, InteriorLadderWithNoBackground, InteriorLadder, Crates, CrateInWater, WaterOrLava, WaterOrLavaTopSolidPlatform ) ) {
          group_has_tiles = true;
          break;
        }
      }
      if ( group_has_tiles ) {
      } else {
        for ( int cellI = 0; cellI < stampCellList.Count; ++cellI ) {
          Cell = stampCellList[ cellI ];
          // Assigns Variable directly rather than calling SetTile.
          Cell.Variable = GlassTransparent;
        }
      }
    }
    // Group data is cleared so later passes start without stale groups.
    this.ClearAllTileGroups();
  }

  /// <summary>
  /// Does the same as the glass pass, but on contiguous WaterOrLava. Any group with no cell
  /// touching wall, lamp, ladder, crates, a water platform or NotYetDefined becomes
  /// WaterOrLavaInaccessible.
  /// </summary>
  private void ConvertIsolatedWaterIntoWaterBehindGlass() {
    ChunkScriptStampCell Cell;
    List<ChunkScriptStampCell> stampCellList;
    bool group_has_tiles;
    SetContiguousTilesIntoGroups( WaterOrLava );
    if ( this.CellsByGroup == null ) {
      this.ClearAllTileGroups();
      return;
    }
    group_has_tiles = false;
    for ( int groupI = 0; groupI < this.CellsByGroup.Count; ++groupI ) {
      stampCellList = this.CellsByGroup[ groupI ];
      group_has_tiles = false;
      for ( int cellI = 0; cellI < stampCellList.Count; ++cellI ) {
        Cell = stampCellList[ cellI ];
        // NotYetDefined counts here as well, so water that borders unfilled space stays ordinary
        // WaterOrLava.
        if ( this.TileAdjacentTo( Cell, BackgroundWall, BackgroundWall, InteriorHangingLamp, InteriorLadderWithNoBackground, InteriorLadder, Crates, CrateInWater, WaterOrLavaTopSolidPlatform, NotYetDefined, NotYetDefined ) ) {
          group_has_tiles = true;
          break;
        }
      }
      if ( group_has_tiles ) {
      } else {
        for ( int cellI = 0; cellI < stampCellList.Count; ++cellI ) {
          Cell = stampCellList[ cellI ];
          Cell.Variable = WaterOrLavaInaccessible;
        }
      }
    }
    this.ClearAllTileGroups();
  }

  /// <summary>
  /// Resets BackgroundWall to NotYetDefined in the middle band of the chunk, between the door-like
  /// tiles nearest the middle from above and from below.
  /// </summary>
  private void ConvertAllInteriorBackgroundWallsToSkyAboveAndBelowDoorsInVerticalChunk() {
    int LowestAllowableBackgroundWallTileY = -10;
    int HighestAllowableBackgroundWallTileY = CurrentHeight + 10;
    // Integer division, so a height of 41 gives 20.
    int CurrenHeightHalvedRounded = CurrentHeight / 2;
    //First, go thru all the doors, and see what the lower edge of their spawn region is
    ChunkScriptStampCell Cell;
    int FloorCeilingVerticalBuffer;
    for ( int i = 0; i < MapGrid.Count; i++ ) {
      Cell = MapGrid[ i ];
      // Door-like tiles with Y below half raise the lower bound to their largest Y, and those at
      // or past half lower the upper bound to their smallest Y. With no such tiles the defaults
      // -10 and CurrentHeight+10 stay.
      if ( this.TileMatches( Cell, DoorLeft, DoorRight, StaircaseUp, StaircaseDown, SecretPassageEntrance, SecretPassageExit ) ) {
        if ( Cell.Y < CurrenHeightHalvedRounded ) {
          if ( Cell.Y > LowestAllowableBackgroundWallTileY )
            LowestAllowableBackgroundWallTileY = Cell.Y;
        } else {
          if ( Cell.Y < HighestAllowableBackgroundWallTileY )
            HighestAllowableBackgroundWallTileY = Cell.Y;
        }
      }
    }
    // Margins: 3 rows past the upper door, 5 rows before the lower one. Example: CurrentHeight 40,
    // doors at Y 6 and 30 give bounds 9 and 25, so walls with Y from 10 to 24 are reset.
    LowestAllowableBackgroundWallTileY += 3;
    HighestAllowableBackgroundWallTileY -= 5;
    //now go through and zap anything outside that range
    //go in a loop in case e.g. a floor with stairs needs to be deleted
    int CountChanged = 0;
    do {
      CountChanged = 0;
      for ( int i = 0; i < MapGrid.Count; i++ ) {
        Cell = MapGrid[ i ];
        // Both bounds are exclusive, so walls on the bound rows themselves are kept.
        if ( Cell.Y <= LowestAllowableBackgroundWallTileY ) continue;
        if ( Cell.Y >= HighestAllowableBackgroundWallTileY ) continue;
        if ( TileMatches( Cell, BackgroundWall ) ) {
          SetTile( Cell, NotYetDefined, true );
          CountChanged++;
        }
      }
    } while ( CountChanged > 0 );
  }

  /// <summary>
  /// Replaces water that has a non-water neighbour below, right or left; the cell above is never
  /// checked. Priority: wall or ladder gives BackgroundWall, then NotYetDefined, then
  /// GroundBackground or UndergroundTopSolidPlatform gives GroundBackground. Each replaced cell
  /// becomes the neighbour that converts the next water cell, so a pool bordered on one edge is
  /// replaced cell by cell across later sweeps.
  /// </summary>
  private void ClearWaterThatWouldCauseFlood() {
    int CountChanged = 0;
    do {
      CountChanged = 0;
      ChunkScriptStampCell Cell;
      for ( int i = 0; i < MapGrid.Count; i++ ) {
        Cell = MapGrid[ i ];
        if ( TileMatches( Cell, WaterOrLava ) ) {
          // Wall and ladder take precedence over every other neighbour type.
          if ( TileMatches( Cell, 0, 1, BackgroundWall, InteriorLadder ) || TileMatches( Cell, 1, 0, BackgroundWall, InteriorLadder ) || TileMatches( Cell, -1, 0, BackgroundWall, InteriorLadder ) ) {
            SetTile( Cell, BackgroundWall, true );
            CountChanged++;
          } else if ( TileMatches( Cell, 0, 1, NotYetDefined ) || TileMatches( Cell, 1, 0, NotYetDefined ) || TileMatches( Cell, -1, 0, NotYetDefined ) ) {
            SetTile( Cell, NotYetDefined, true );
            CountChanged++;
          } else if ( TileMatches( Cell, 0, 1, NotYetDefined, GroundBackground, GroundBackground, UndergroundTopSolidPlatform ) || TileMatches( Cell, 1, 0, NotYetDefined, GroundBackground, GroundBackground, UndergroundTopSolidPlatform ) || TileMatches( Cell, -1, 0, NotYetDefined, GroundBackground, GroundBackground, UndergroundTopSolidPlatform ) ) {
            SetTile( Cell, GroundBackground, true );
            CountChanged++;
          } else if ( TileMatches( Cell, 0, 1, GroundBackground, UndergroundTopSolidPlatform ) || TileMatches( Cell, 1, 0, GroundBackground, UndergroundTopSolidPlatform ) || TileMatches( Cell, -1, 0, GroundBackground, UndergroundTopSolidPlatform ) ) {
            SetTile( Cell, GroundBackground, true );
            CountChanged++;
          } else if ( TileMatches( Cell, 0, 1, GroundBackground ) || TileMatches( Cell, 1, 0, GroundBackground ) || TileMatches( Cell, -1, 0, GroundBackground ) ) {
            SetTile( Cell, GroundBackground, true );
            CountChanged++;
          }
        }
      }
    } while ( CountChanged > 0 );
  }
  /// <summary>
  /// A staircase with a floor-type tile on both sides cannot form a step, so it becomes plain
  /// Floor; the sweep repeats until none remain.
  /// </summary>
  private void ClearStaircasesNextToTooMuch() {
    int CountChanged = 0;
    do {
      CountChanged = 0;
      ChunkScriptStampCell Cell;
      for ( int i = 0; i < MapGrid.Count; i++ ) {
        Cell = MapGrid[ i ];

        if ( TileMatches( Cell, FloorAngledWithStairs )
             && TileMatches( Cell, -1, 0, Floor, FloorWithDoodads, FloorWithHealth )
             && TileMatches( Cell, 1, 0, Floor, FloorWithDoodads, FloorWithHealth ) ) {
          SetTile( Cell, Floor, true );
          CountChanged++;
        }
      }
    } while ( CountChanged > 0 );
  }

  /// <summary>
  /// Removes a door-like tile whenever another door-like tile sits directly below it. Each test
  /// looks only downward, so from every vertical run only the bottom tile survives, whatever the
  /// scan order.
  /// </summary>
  private void ClearInteriorOrUndergroundDoorsOverDoors() {
    int CountChanged = 0;
    do {
      CountChanged = 0;
      ChunkScriptStampCell Cell;
      for ( int i = 0; i < MapGrid.Count; i++ ) {
        Cell = MapGrid[ i ];

        if ( TileMatches( Cell, DoorLeft, DoorRight, StaircaseUp, StaircaseDown, SecretPassageEntrance, SecretPassageExit ) && TileMatches( Cell, 0, 1, DoorLeft, DoorRight, StaircaseUp, StaircaseDown, SecretPassageEntrance, SecretPassageExit ) ) {
          // Interior chunks fill the gap with BackgroundWall, and the others with
          // GroundBackground.
          SetTile( Cell, IsInterior ? BackgroundWall : GroundBackground, true );
          CountChanged++;
        }
      }
    } while ( CountChanged > 0 );
  }

  /// <summary>
  /// Runs only below ground level. It groups contiguous unfilled and interior-type cells. In a
  /// group that has any cell other than NotYetDefined, the NotYetDefined cells become
  /// BackgroundWall; a group made only of NotYetDefined becomes Floor.
  /// </summary>
  private void CleanUpInteriorSkiesIfBelowGroundLevel() {
    if ( !IsBelowGroundLevel ) return;
    // Listing interior types lets one unfilled region join the walls, ladders, water and crates it
    // touches into a single group.
    SetContiguousTilesIntoGroups( NotYetDefined, NotYetDefined, InteriorLadder, FloorAngledWithStairs, FloorWithHealth, BackgroundWall, BackgroundWall, WaterOrLava, Crates, CrateInWater );//No interior stuff in voids
    if ( this.CellsByGroup == null ) {
      return;
    }
    List<ChunkScriptStampCell> stampCellList;
    ChunkScriptStampCell Cell;
    bool group_has_underground = false;
    for ( int groupI = 0; groupI < this.CellsByGroup.Count; ++groupI ) {
      stampCellList = this.CellsByGroup[ groupI ];
      group_has_underground = false;
      //First, check to see if there's anything relevant in the cell list, at all
      for ( int cellI = 0; cellI < stampCellList.Count; ++cellI ) {
        Cell = stampCellList[ cellI ];
        // Any cell that is not NotYetDefined marks the group as having content.
        if ( Cell.Variable != NotYetDefined && Cell.Variable != NotYetDefined ) {
          group_has_underground = true;
          break;
        }
      }
      //then, run the clean up on the list
      for ( int cellI = 0; cellI < stampCellList.Count; ++cellI ) {
        Cell = stampCellList[ cellI ];
        // Only NotYetDefined cells are rewritten; existing content is left as it is.
        if ( Cell.Variable != NotYetDefined && Cell.Variable != NotYetDefined ) continue;
        if ( group_has_underground ) {
          if ( Cell.Variable == NotYetDefined ) Cell.Variable = BackgroundWall;
          else Cell.Variable = BackgroundWall;
        } else {
          // A group with no content becomes Floor throughout.
          Cell.Variable = Floor;
        }
      }
    }
    this.ClearAllTileGroups();
  }

  /// <summary>
  /// Walks down the grid and, wherever BackgroundWall or InteriorLadder has a staircase directly
  /// above, turns that staircase into BackgroundWall.
  /// </summary>
  private void ClearAngledStairsOverNothing() {
    int CountChanged = 0;
    do {
      CountChanged = 0;
      ChunkScriptStampCell Cell;
      for ( int i = 0; i < MapGrid.Count; i++ ) {
        Cell = MapGrid[ i ];

        if ( TileMatches( Cell, BackgroundWall, BackgroundWall, InteriorLadder ) //nothing to stand on here
             && TileMatches( Cell, 0, -1, FloorAngledWithStairs ) ) { //but a staircase right above
          // The new wall is now under whatever sits above it, so a stacked column of staircases is
          // cleared upward over later sweeps.
          SetTile( Cell, 0, -1, BackgroundWall, true );
          CountChanged++;
        }
      }
    } while ( CountChanged > 0 );
  }

  /// <summary>
  /// Stores underground mode: not interior, underground, below ground, plus staircase and door
  /// sides. Width, height and the secret passage flags keep the values they had before.
  /// </summary>
  public void SetVariablesFromUnderground( FourDirection StaircaseOnLeft, FourDirection StaircaseOnRight, FourDirection DoorDirectionAtTop, FourDirection DoorDirectionAtBottom, bool HasDoorOnLeft, bool HasDoorOnRight, bool HasDoubleJump, bool HasTripleJump, bool LogDebug ) {
    this.IsInterior = false;
    this.IsUnderground = true;
    this.StaircaseOnLeft = StaircaseOnLeft;
    this.StaircaseOnRight = StaircaseOnRight;
    this.DoorDirectionAtTop = DoorDirectionAtTop;
    this.DoorDirectionAtBottom = DoorDirectionAtBottom;
    this.HasDoorOnLeft = HasDoorOnLeft;
    this.HasDoorOnRight = HasDoorOnRight;
    this.IsBelowGroundLevel = true;
    // The debug line is "U" followed by comma-separated enum numbers and flags, in parameter
    // order.
    if ( LogDebug ) ZenmevelDebugging.ZenmevelDebugLogSingleLine( "U," + (int)StaircaseOnLeft + "," + (int)StaircaseOnRight + "," + (int)DoorDirectionAtTop + "," + (int)DoorDirectionAtBottom + "," + HasDoorOnLeft + "," + HasDoorOnRight + "," + HasDoubleJump + "," + HasTripleJump, Verbosity.Silent );
  }

  /// <summary>
  /// Stores the size and exterior mode only; door, staircase and below-ground fields keep their
  /// earlier values, and the debug line starts with "E".
  /// </summary>
  public void SetVariablesFromExterior( int Width, int Height, bool HasDoubleJump, bool HasWaterDash, bool HasTripleJump, bool LogDebug ) {
    this.CurrentWidth = Width;
    this.CurrentHeight = Height;
    this.IsInterior = false;
    this.IsUnderground = false;
    if ( LogDebug ) ZenmevelDebugging.ZenmevelDebugLogSingleLine( "E," + Width + "," + Height + "," + HasDoubleJump + "," + HasWaterDash + "," + HasTripleJump, Verbosity.Silent );
  }

  /// <summary>
  /// Stores every layout field for an interior chunk, including IsBelowGroundLevel, which
  /// CleanUpInteriorSkiesIfBelowGroundLevel reads.
  /// </summary>
  public void SetVariablesFromInterior( int Width, int Height, FourDirection StaircaseOnLeft, FourDirection StaircaseOnRight, FourDirection DoorDirectionAtTop, FourDirection DoorDirectionAtBottom, bool HasDoorOnLeft, bool HasDoorOnRight, bool HasSecretPassageEntrance, bool HasSecretPassageExit, bool IsBelowGroundLevel, bool HasDoubleJump, bool HasMini, bool HasTripleJump, bool LogDebug ) {
    this.CurrentWidth = Width;
    this.CurrentHeight = Height;
    this.IsInterior = true;
    this.IsUnderground = false;
    this.StaircaseOnLeft = StaircaseOnLeft;
    this.StaircaseOnRight = StaircaseOnRight;
    this.DoorDirectionAtTop = DoorDirectionAtTop;
    this.DoorDirectionAtBottom = DoorDirectionAtBottom;
    this.HasDoorOnLeft = HasDoorOnLeft;
    this.HasDoorOnRight = HasDoorOnRight;
    this.HasSecretPassageEntrance = HasSecretPassageEntrance;
    this.HasSecretPassageExit = HasSecretPassageExit;
    this.IsBelowGroundLevel = IsBelowGroundLevel;
    if ( LogDebug ) ZenmevelDebugging.ZenmevelDebugLogSingleLine( "I," + Width + "," + Height + "," + (int)StaircaseOnLeft + "," + (int)StaircaseOnRight + "," + (int)DoorDirectionAtTop + "," + (int)DoorDirectionAtBottom + "," + HasDoorOnLeft + "," + HasDoorOnRight + "," + HasSecretPassageEntrance + "," + HasSecretPassageExit + "," + IsBelowGroundLevel + "," + HasDoubleJump + "," + HasMini + "," + HasTripleJump, Verbosity.Silent );

  } //SetVariablesFromInterior

  /// <summary>
  /// Replaces each slice connector hint with the tile directly above it.
  /// </summary>
  private void ClearConnectorsInHorizontalFashion() {
    int CountChanged = 0;
    do {
      CountChanged = 0;
      ChunkScriptStampCell Cell;
      for ( int i = 0; i < MapGrid.Count; i++ ) {
        Cell = MapGrid[ i ];

        if ( TileMatches( Cell, SliceConnectorHintNormal, SliceConnectorHintMirrored ) ) {
          // If the cell above is also a hint, the copy is still a hint, so a vertical run of hints
          // is filled from the first non-hint cell above it, over one or more sweeps.
          SetTile( Cell, GetTile( Cell, 0, -1 ).Variable, true );
          CountChanged++;
        }
      }
    } while ( CountChanged > 0 );
  }
}
