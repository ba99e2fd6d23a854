using System.Collections.Generic;
using System.Xml;
using Zenmevel.HotM.ExternalVis;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
    public InteriorGenerationStyle CurrentDefault = InteriorGenerationStyle.InteriorHorizontalCrazyDangerousHuge;
    public List<List<ChunkScriptStampCell>> CellsByGroupCopy = null;
    public List<List<ChunkScriptStampCell>> CellsByGroup = null;
    public InteriorGenerationStyle GenerationStyle = InteriorGenerationStyle.None;
    public List<ChunkScriptStampCell> MapGrid = new List<ChunkScriptStampCell>();
    public List<int> MapGridIndexesByRow = new List<int>();
    private int CurrentWidth = 64;
    private int CurrentHeight = 64;
    private bool IsExterior = true;
    private bool IsUnderground = true;
    private bool IsInterior = false;
    private bool ShouldStripOutAllWater = false;
    private bool ShouldStripOutEveryOtherMonster = false;
    private bool ShouldStripOutAllMonsters = false;
    private bool ShouldConvertAllInteriorBackgroundWallsToSkyAboveAndBelowDoorsInVerticalChunk = false;
    private bool ShouldUseInteriorLaddersCleanupStyle = false;
    public bool RendersOutput = false;
    public bool CheckForInvalidSlices = true;
    public bool IsGoingToBeVertical = false;
    private FourDirection DoorDirectionAtBottom = FourDirection.Length;
    private FourDirection DoorDirectionAtTop = FourDirection.Length;
    private FourDirection StaircaseOnLeft = FourDirection.Length;
    private FourDirection StaircaseOnRight = FourDirection.Length;
    private bool HasDoorOnLeft = false;
    private bool HasDoorOnRight = false;
    private bool HasSecretPassageEntrance = false;
    private bool HasSecretPassageExit = false;
    private bool IsBelowGroundLevel = false;
    private int InteriorHangingLampsSeedEveryNumberOfTiles = 6;

    public void SetOutput( string output )
    {
        // All output is logged at the Displayed verbosity level.
        ZenmevelDebugging.ZenmevelDebugLogSingleLine( output, Verbosity.Displayed );
    }

    #region MassSlowEvilCode
    /// <summary>
    /// I am HORRIBLY sorry about this. I think it's the fastest fix, though, and by definition it is going to be in an extremely
    /// limited scope -- it's a fix JUST for those instances where the slice join isn't drawn properly, and is merely connected to the
    /// background wall instead, or, in the case of a staircase, to the floor or underground top solid platform.
    /// Because it's nowhere near the actual places where we process these, I'm just going to be blasting over all of the cells in a slow
    /// weird way here.
    /// </summary>
    private void ClearConnectorsInVerticalNormalFashion()
    {
        // Repeats full passes over the grid until one pass changes nothing, so a connector that
        // copies a neighbour which is itself a connector can be settled on a later pass.
        int numberOfCellsChanged = 0;
        do
        {
            numberOfCellsChanged = 0;
            // Cells are changed in place during the pass, so a cell later in MapGrid can see
            // values already written earlier in the same pass.
            for ( int i = 0; i < this.MapGrid.Count; i++ )
            {
                ChunkScriptStampCell cell = this.MapGrid[i];
                ChunkScriptVariable newValue = null;
                // The checks below run in priority order: ground background, then underground top
                // solid platform, then background wall, then interior ladder. Only if none of
                // these is adjacent does the connector copy its sideways neighbour.
                if ( TileMatches( cell, SliceConnectorHintNormal, SliceConnectorHintMirrored ) ) //reference pic 1
                {
                    if ( TileAdjacentTo( cell, GroundBackground ) )
                    {//staircase, reference pic 6
                        newValue = GroundBackground;
                    }
                    else if ( TileAdjacentTo( cell, UndergroundTopSolidPlatform ) )
                    {//staircase, reference pic 6
                        newValue = UndergroundTopSolidPlatform;
                    }
                    else if ( TileAdjacentTo( cell, BackgroundWall ) )
                    {//reference pics 4 and 5
                        newValue = BackgroundWall;
                    }
                    else if ( TileAdjacentTo( cell, InteriorLadder ) )
                    {//reference pics 4 and 5
                        newValue = InteriorLadder;
                    }
                    else if ( TileMatches( cell, SliceConnectorHintNormal ) )
                    {
                        // A normal connector takes the tile to its right, and a mirrored one takes
                        // the tile to its left. At the grid edge, where there is no such tile, it
                        // becomes NotYetDefined.
                        ChunkScriptStampCell toTheRight = GetTile( cell, 1, 0 );
                        if ( toTheRight != null )
                            newValue = toTheRight.Variable; //reference pic 2
                        else
                            newValue = NotYetDefined;
                    }
                    else if ( TileMatches( cell, SliceConnectorHintMirrored ) )
                    {
                        ChunkScriptStampCell toTheLeft = GetTile( cell, -1, 0 );
                        if ( toTheLeft != null )
                            newValue = toTheLeft.Variable; //reference pic 3
                        else
                            newValue = NotYetDefined;
                    }
                }

                // A null value means the cell was not a connector and is left untouched. Only real
                // changes count toward the next pass.
                if ( newValue != null )
                {
                    SetTile( cell, newValue, true );
                    numberOfCellsChanged++;
                }
            }
        } while ( numberOfCellsChanged > 0 );
    }


    /// <summary>
    /// I am HORRIBLY sorry about this. I think it's the fastest fix, though, and by definition it is going to be in an extremely
    /// limited scope -- it's a fix JUST for those instances where the slice join isn't drawn properly, and is merely connected to the
    /// background wall instead, or, in the case of a staircase, to the floor or underground top solid platform.
    /// Because it's nowhere near the actual places where we process these, I'm just going to be blasting over all of the cells in a slow
    /// weird way here.
    /// </summary>
    private void ClearConnectorsInVerticalInteriorLaddersFashion()
    {
        //step 1, switch background walls in line with stacked connectors into interior ladders
        int numberOfCellsChanged = 0;
        // This loop ends because each ladder it creates stops being a BackgroundWall, so the count
        // can only fall to zero once every reachable wall has been converted.
        do
        {
            numberOfCellsChanged = 0;
            for ( int i = 0; i < this.MapGrid.Count; i++ )
            {
                ChunkScriptStampCell cell = this.MapGrid[i];
                // This step assigns Variable directly instead of going through SetTile.
                if ( TileMatches( cell, SliceConnectorHintNormal, SliceConnectorHintMirrored ) ) //reference pic 1
                {
                    //only handle connectors that have another connector directly below them
                    if ( cell.CellBelow == null || !TileMatches( cell.CellBelow, SliceConnectorHintNormal, SliceConnectorHintMirrored ) )
                        continue;

                    //right
                    ChunkScriptStampCell curCell = cell.CellToRight;
                    // The sideways scans run to the edge of the row without stopping, so every
                    // background wall in the row becomes a ladder, even past floors.
                    while ( curCell != null )
                    {
                        if ( curCell.Variable == BackgroundWall )
                        {
                            curCell.Variable = InteriorLadder;
                            numberOfCellsChanged++;
                        }
                        curCell = curCell.CellToRight;
                    }

                    //left
                    curCell = cell.CellToLeft;
                    while ( curCell != null )
                    {
                        if ( curCell.Variable == BackgroundWall )
                        {
                            curCell.Variable = InteriorLadder;
                            numberOfCellsChanged++;
                        }
                        curCell = curCell.CellToLeft;
                    }

                    //up
                    curCell = cell.CellAbove;
                    // The vertical scans stop at the first Floor, so ladders never cross a floor
                    // above or below the connector stack.
                    while ( curCell != null && curCell.Variable != Floor )
                    {
                        if ( curCell.Variable == BackgroundWall )
                        {
                            curCell.Variable = InteriorLadder;
                            numberOfCellsChanged++;
                        }
                        curCell = curCell.CellAbove;
                    }

                    //down
                    curCell = cell.CellBelow;
                    while ( curCell != null && curCell.Variable != Floor )
                    {
                        if ( curCell.Variable == BackgroundWall )
                        {
                            curCell.Variable = InteriorLadder;
                            numberOfCellsChanged++;
                        }
                        curCell = curCell.CellBelow;
                    }
                }
            }
        } while ( numberOfCellsChanged > 0 );

        //now switch over all of the key variables
        do
        {
            // No connector survives this step. In the first pass every connector becomes
            // InteriorLadder, the second pass finds none, and the loop exits.
            numberOfCellsChanged = 0;
            for ( int i = 0; i < this.MapGrid.Count; i++ )
            {
                ChunkScriptStampCell cell = this.MapGrid[i];
                if ( TileMatches( cell, SliceConnectorHintNormal, SliceConnectorHintMirrored ) ) //reference pic 1
                {
                    cell.Variable = InteriorLadder;
                    numberOfCellsChanged++;
                }
            }
        } while ( numberOfCellsChanged > 0 );
    }
    #endregion

    public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node )
    {
    }
}
