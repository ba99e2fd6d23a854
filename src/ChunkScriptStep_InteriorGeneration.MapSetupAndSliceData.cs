/*
 * Builds the interior generator's working map grid, creates script variables from possibility
 * strings, and describes one text-defined slice: its size, its edge connectors and whether it is
 * mirrored. InitializeMapToCurrentSize fills stamp.Cells row by row and the flat MapGrid in the
 * same row-major order, records where each row starts, and then links every cell to its four
 * neighbours. The SetNonContextVariable overloads share one pattern: a new variable gets one
 * layer-possibility list per non-empty string, plus its entity possibilities. SliceData finds
 * connectors from '@' marks on the outer edges of its rows. CheckValidity rejects slices whose
 * rows differ in width.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
    public void FinishEverything()
    {
    }

    private void InitializeMapToCurrentSize()
    {
        // All three collections are cleared together so they stay aligned; leftover rows would
        // shift every MapGrid index and row offset.
        stamp.Cells.Clear();
        MapGrid.Clear();
        MapGridIndexesByRow.Clear();

        List<ChunkScriptStampCell> row;
        ChunkScriptStampCell cell;
        for ( int y = 0; y < CurrentHeight; y++ )
        {
            row = new List<ChunkScriptStampCell>();
            stamp.Cells.Add( row );
            // Each row starts at y * CurrentWidth in the flat MapGrid; with a width of 10, row 3
            // starts at index 30.
            MapGridIndexesByRow.Add( y * CurrentWidth );
            for ( int x = 0; x < CurrentWidth; x++ )
            {
                cell = ChunkScriptStampCell.Create( NotYetDefined, x, y );
                row.Add( cell );
                MapGrid.Add( cell );
            }
        }
        // Neighbour links are set in a second pass, after the whole grid exists, so cells below
        // and to the right have already been created when they are looked up.
        for ( int i = 0; i < MapGrid.Count; i++ )
        {
            cell = MapGrid[i];
            cell.CellAbove = GetTileByIndex( cell.X, cell.Y - 1 );
            cell.CellBelow = GetTileByIndex( cell.X, cell.Y + 1 );
            cell.CellToLeft = GetTileByIndex( cell.X - 1, cell.Y );
            cell.CellToRight = GetTileByIndex( cell.X + 1, cell.Y );
        }
    }
    

    /// <summary>
    /// Same as the fuller overload below, with an empty string for AppendToEndOfLayerSelection.
    /// </summary>
    private ChunkScriptVariable SetNonContextVariable(Chunk Chunk, string EntityPossibilitiesString, TileBehaviorType BehaviorType, params string[] LayerPossibilitiesStrings)
    {
        return this.SetNonContextVariable(Chunk, EntityPossibilitiesString, "", BehaviorType, LayerPossibilitiesStrings);
    }

    private ChunkScriptVariable SetNonContextVariable(Chunk Chunk, string EntityPossibilitiesString, string AppendToEndOfLayerSelection, TileBehaviorType BehaviorType, params string[] LayerPossibilitiesStrings)
    {
        ChunkScriptVariable vs1 = ChunkScriptVariable.Create(' ', (ChunkScriptVariable)null, (ChunkScriptVariable)null, 0, 100);
        List<List<ChunkScriptLayerPossibility>> scriptLayerPossibilitiesList = new List<List<ChunkScriptLayerPossibility>>();
        foreach (string str in LayerPossibilitiesStrings)
        {
            // Null or empty strings are skipped and add no inner list, so the number of layer
            // lists equals the number of non-empty strings given, not the number of arguments.
            if (str != null && str != "")
            {
                List<ChunkScriptLayerPossibility> layerPossibilitiesList = new List<ChunkScriptLayerPossibility>();
                scriptLayerPossibilitiesList.Add(layerPossibilitiesList);
                ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList(str, layerPossibilitiesList);
            }
        }
        List<ChunkScriptEntityPossibility> possibilitiesList = new List<ChunkScriptEntityPossibility>();
        // Unlike the GameEntityType overload, entity possibilities here come from parsing a
        // comma-delimited string.
        ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList(EntityPossibilitiesString, possibilitiesList);
        vs1.LayerPossibilities = scriptLayerPossibilitiesList;
        vs1.EntityPossibilities = possibilitiesList;
        vs1.BehaviorType = BehaviorType;
        vs1.AppendToEndOfLayerSelection = AppendToEndOfLayerSelection;
        return vs1;
    }

    private ChunkScriptVariable SetNonContextVariable(Chunk Chunk, GameEntityType EntityType, string AppendToEndOfLayerSelection, TileBehaviorType BehaviorType, params string[] LayerPossibilitiesStrings)
    {
        ChunkScriptVariable vs1 = ChunkScriptVariable.Create(' ', (ChunkScriptVariable)null, (ChunkScriptVariable)null, 0, 100);
        List<List<ChunkScriptLayerPossibility>> scriptLayerPossibilitiesList = new List<List<ChunkScriptLayerPossibility>>();
        foreach (string str in LayerPossibilitiesStrings)
        {
            if (str != null && str != "")
            {
                List<ChunkScriptLayerPossibility> layerPossibilitiesList = new List<ChunkScriptLayerPossibility>();
                scriptLayerPossibilitiesList.Add(layerPossibilitiesList);
                ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList(str, layerPossibilitiesList);
            }
        }
        List<ChunkScriptEntityPossibility> possibilitiesList = new List<ChunkScriptEntityPossibility>();
        // The entity type is given directly, so the variable always has exactly one entity
        // possibility.
        possibilitiesList.Add(ChunkScriptEntityPossibility.CreateDirect(EntityType));
        vs1.LayerPossibilities = scriptLayerPossibilitiesList;
        vs1.EntityPossibilities = possibilitiesList;
        vs1.BehaviorType = BehaviorType;
        vs1.AppendToEndOfLayerSelection = AppendToEndOfLayerSelection;
        return vs1;
    }

    public string GetFullPathTo(string PartialPath)
    {
        // Plain concatenation with no separator added, so PartialPath must supply any separator
        // that CurrentDirectory lacks.
        return Configuration.CurrentDirectory + PartialPath;
    }

    private void SetStatus(string Text)
    {
    }

    private static List<ChunkScriptStampCell> workingCells = new List<ChunkScriptStampCell>();
    private static List<ChunkScriptStampCell> workingCells2 = new List<ChunkScriptStampCell>();
    
    public class SliceData
    {
        public string SliceFolder;
        public string SliceFilename;

        public string[] Rows = null;
        public int Height = 0;
        public int Width = 0;
        public int ConnectorTop = -1;
        public int ConnectorLeft = -1;
        public int ConnectorRight = -1;
        public int ConnectorBottom = -1;
        public int OffsetFromCenterline = 0;
        public bool IsMirroredX = false;
        public ChunkScriptVariable VariableToUseForSpecial0 = null;

        /// <summary>
        /// Rows must hold at least one row, because Width and the top connector are read from
        /// Rows[0]; Width assumes all rows match that first row, as CheckValidity tests.
        /// </summary>
        public SliceData(string SliceFolder, string SliceFilename, MersenneTwister RandomToUse, bool ForceMirror, string[] Rows)
        {
            this.SliceFolder = SliceFolder;
            this.SliceFilename = SliceFilename;
            this.Rows = Rows;
            Height = Rows.Length;
            Width = Rows[0].Length;
            string row = Rows[0];
            // A connector stays -1 if its edge has no '@'; if an edge has several, the last one
            // found wins. In a top row of "..@..", ConnectorTop is 2.
            for ( int i = 0; i < row.Length; i++ )
                if ( row[i] == '@' )
                    ConnectorTop = i;
            row = Rows[Rows.Length-1];
            for ( int i = 0; i < row.Length; i++ )
                if ( row[i] == '@' )
                    ConnectorBottom = i;

            // ConnectorLeft and ConnectorRight are row indices: the last row whose first or last
            // character is '@', respectively.
            for ( int y = 0; y < Rows.Length; y++ )
            {
                row = Rows[y];
                if ( row[0] == '@' )
                    ConnectorLeft = y;
                if ( row[row.Length - 1] == '@' )
                    ConnectorRight = y;
            }
            // Mirroring depends on the folder name: the listed folders are set unmirrored,
            // OverlordKeepTotemBarricade4 is always mirrored, and any other folder is mirrored at
            // random.
            switch ( SliceFolder )
            {
                case "ExteriorEnormousCliffToRight":

                case "ExteriorHorizontalMustHaveDoubleJump":
                case "ExteriorHorizontalMustHaveTripleJump":
                case "ExteriorHorizontalMustHaveWaterDash":

                case "CavernVerticalBottoms":
                case "CavernVerticalBottomsWithDoors":
                case "CavernVerticalMidsections":
                case "CavernVerticalTops":
                case "CavernVerticalTrapsOrDangerfalls":
                case "CavernVerticalBridges":
                case "CavernExteriorVerticalToppers":
                case "InteriorVerticalBottoms":
                case "InteriorVerticalFreefallShaft":
                case "InteriorVerticalMidsections":
                case "InteriorVerticalTrapsOrDangerfalls":
                case "CavernHorizontalLeftEndcaps":
                case "InteriorLeftDoor":
                case "CavernLeftDoor":
                case "ExteriorHorizontalWindstormGenerator":
                case "ExteriorBuildingWaterBlockage512":
                case "ExteriorBuildingWaterBlockage1024":
                case "ExteriorBuildingCliffOrChasmBlockage512":
                case "ExteriorBuildingCliffOrChasmBlockage1024":
                case "InteriorVerticalDoorsCenter":
                case "InteriorVerticalCeiling":
                case "InteriorVerticalSecretPassage":
                case "OverlordKeepGameStartFullRoom":
                case "OverlordKeepAtrium":
                case "OverlordKeepArmory":
                case "OverlordKeepTotemBarricade1":
                case "OverlordKeepTotemBarricade2":
                case "OverlordKeepTotemBarricade3":
                case "OverlordKeepOblivionCrystalRoom":
                case "OverlordFinalFight1":
                case "OverlordFinalFight2":
                case "ExteriorEdgeWithResistanceHidingSpot":
                case "ExteriorBlankLeftCaveWall":
                case "ExteriorCaveLeftEntrance":
                case "OverlordKeepHorizontal1":
                case "OverlordKeepHorizontal2":
                case "OverlordKeepHorizontal3Exterior":
                case "OverlordKeepHorizontal4":
                    //in general these ones should never have a mirror applied
                    IsMirroredX = false;
                    break;
                case "OverlordKeepTotemBarricade4":
                    //always have to be flipped
                    IsMirroredX = true;
                    break;
                default:
                    IsMirroredX = RandomToUse.NextBool();
                    break;
            }
            // ForceMirror overrides every case above, including the folders that are otherwise
            // kept unmirrored.
            if ( ForceMirror )
                IsMirroredX = true;

            // Flipping horizontally moves the left edge to the right, so the two side connectors
            // trade places. With left at row 3 and right at row 7, mirroring gives left 7 and
            // right 3.
            if ( IsMirroredX )
            {
                int swap = ConnectorLeft;
                ConnectorLeft = ConnectorRight;
                ConnectorRight = swap;
            }
        }

        /// <summary>
        /// Compares every row's length with the first row's. The first mismatch logs the filename
        /// and returns false. Rows must not be empty, because Rows[0] is read first.
        /// </summary>
        public static bool CheckValidity(string OriginalFilename, string[] Rows)
        {
            int Width = Rows[0].Length;
            int NewWidth;
            for ( int y = 0; y < Rows.Length; y++ )
            {
                NewWidth = Rows[y].Length;
                if ( NewWidth != Width )
                {
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Invalid slice definition -- uneven rows: " + OriginalFilename, Verbosity.Displayed );
                    return false;
                }
            }
            return true;
        }
    }
}
