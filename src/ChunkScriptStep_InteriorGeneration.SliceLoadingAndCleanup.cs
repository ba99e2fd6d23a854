/*
 * Turns the characters of slice text files into tile variables on the map grid, loads those slice
 * files, and runs whole-grid passes that rewrite tiles after generation. LoadRandomSlice draws a
 * slice folder and a .txt file from it with FilesRandom, then hands off to LoadSpecificSlice,
 * which reads, validates and wraps the file in a SliceData and rejects it if a required connector
 * hint is missing. ApplyCodeToTile writes one character's tile through SetTileByIndex; its choice
 * depends on the IsExterior and IsUnderground flags, the current InteriorGenerationStyle, the
 * slice folder name and two optional override variables. The cleanup and seeding passes walk
 * MapGrid in index order and change cells as they go, so a cell reached later sees what earlier
 * cells were turned into. MarkAllTileTypes and ClearAllMarkedTileTypesAndSetAnyChangedToVariable
 * work as a before/after pair, and CleanUpAllOldData drops the working lists and neighbour links,
 * after which CellAbove and similar links read null.
 */
using System;
using System.Linq;
using System.IO;
using Ionic.Zip;
using Ionic.Zlib;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
    /// <summary>
    /// Maps one slice character to a tile variable and writes it at (x, y) for fileName. The
    /// terrain codes ('.', 'F', 'f', 'G', 'B', 'C', 'c', 'H', 'h', ',', '+', '-', '[') never look
    /// at VariableToUseWhenCopyingOutsideSliceArea. Most other codes use that variable in place of
    /// their own tile whenever it is non-null. For example, '$' gives EnemyWalkingSmall when the
    /// override is null, but gives the override variable when one is passed.
    /// </summary>
    public void ApplyCodeToTile(string SliceFolder, string fileName, int x, int y, char currentCode, ChunkScriptVariable VariableToUseWhenCopyingOutsideSliceArea, ChunkScriptVariable VariableToUseForSpecial0, bool IsMirrored, InteriorGenerationStyle CurrentStyle)
    {
        switch (currentCode)
        {
            // On an exterior or underground map these floor codes become plain Ground, and the
            // interior variants only apply when neither flag is set.
            case '.'://both interior and exterior have '.' for floor
            case 'F':
                if (IsExterior || IsUnderground)
                    SetTileByIndex(fileName, x, y, Ground);
                else
                    SetTileByIndex(fileName, x, y, Floor);
                break;
            case 'f':
                if (IsExterior || IsUnderground)
                    SetTileByIndex(fileName, x, y, Ground);
                else
                    SetTileByIndex(fileName, x, y, FloorAngledWithStairs);
                break;
            case 'G'://both interior and exterior have 'G' for GroundWithCodeHealth
                if (IsExterior || IsUnderground)
                    SetTileByIndex(fileName, x, y, Ground);
                else
                    SetTileByIndex(fileName, x, y, FloorWithHealth);
                break;
            case 'B'://both interior and exterior have 'B' for Blocks
                if (IsExterior || IsUnderground)
                    SetTileByIndex(fileName, x, y, Ground);
                else
                    SetTileByIndex(fileName, x, y, Blocks);
                break;
            case 'C':
                SetTileByIndex(fileName, x, y, Crates);
                break;
            case 'c':
                SetTileByIndex(fileName, x, y, CrateInWater);
                break;
            // 'H' is a walk-through platform outside or underground and a ladder indoors, so the
            // same slice can be reused on both kinds of map.
            case 'H':
                if (IsExterior || IsUnderground)
                    SetTileByIndex(fileName, x, y, UndergroundTopSolidPlatform);
                else
                    SetTileByIndex(fileName, x, y, InteriorLadder);
                break;
            case 'h'://both interior and exterior have 'h' for WaterOrLavaTopSolidPlatform
                SetTileByIndex(fileName, x, y, WaterOrLavaTopSolidPlatform);
                break;
            case ','://both interior and exterior have ',' for BackgroundWall
                if (IsExterior || IsUnderground)
                    SetTileByIndex(fileName, x, y, GroundBackground);
                else
                    SetTileByIndex(fileName, x, y, BackgroundWall);
                break;
            // Exterior is tested before underground, so a map with both flags set gets
            // NotYetDefined here, not GroundBackground.
            case '+':
                if (IsExterior)
                    SetTileByIndex(fileName, x, y, NotYetDefined);
                else if (IsUnderground)
                    SetTileByIndex(fileName, x, y, GroundBackground);
                else
                    SetTileByIndex(fileName, x, y, BackgroundWall);
                break;
            // Water follows the override rule, so a slice copied outside its area can fill its
            // water cells with the caller's variable instead.
            case 'W':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, WaterOrLava);
                break; 
            // Only underground maps fill '-' with solid Ground. On exterior and interior maps the
            // cell stays NotYetDefined, which SeedInteriorEntityPlacementLocations later treats
            // like open BackgroundWall.
            case '-':
                if (IsUnderground)
                    SetTileByIndex(fileName, x, y, Ground);
                else
                    SetTileByIndex(fileName, x, y, NotYetDefined);
                break;
            // Same split as '-', but underground gets a background tile rather than solid ground.
            case '[':
                if (IsUnderground)
                    SetTileByIndex(fileName, x, y, GroundBackground);
                else
                    SetTileByIndex(fileName, x, y, NotYetDefined);
                break;
            // For the digit codes, the style-specific cases are checked before the override. An
            // InteriorEvilOverlordKeepAtrium map turns '1' into DoorLeft even if
            // VariableToUseWhenCopyingOutsideSliceArea is set. Only the default branch looks at
            // the override and then falls back to Special1.
            case '1':
                switch (CurrentStyle)
                {
                    case InteriorGenerationStyle.InteriorEvilOverlordKeepAtrium:
                        SetTileByIndex(fileName, x, y, DoorLeft);
                        break;
                    case InteriorGenerationStyle.InteriorTotemBarricade1:
                    case InteriorGenerationStyle.InteriorTotemBarricade2:
                    case InteriorGenerationStyle.InteriorTotemBarricade3:
                    case InteriorGenerationStyle.InteriorTotemBarricade4:
                    case InteriorGenerationStyle.ExteriorEvilOverlordKeepHorizontal3:
                        SetTileByIndex(fileName, x, y, DoorRight);
                        break;
                    case InteriorGenerationStyle.InteriorEvilOverlordKeepOblivionCrystalRoom:
                        SetTileByIndex(fileName, x, y, StaircaseDown);
                        break;
                    default:
                        if (VariableToUseWhenCopyingOutsideSliceArea != null)
                            SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                        else
                            SetTileByIndex(fileName, x, y, Special1);
                        break;
                }
                break;
            // '2' marks the exit to the outdoor world map on the testing and early keep styles,
            // and a staircase down in the atrium. Every other style uses the override or Special2.
            case '2':
                switch (CurrentStyle)
                {
                    case InteriorGenerationStyle.ExteriorTesting:
                    case InteriorGenerationStyle.InteriorEvilOverlordKeepGameStart:
                    case InteriorGenerationStyle.InteriorEvilOverlordKeepArmory:
                    case InteriorGenerationStyle.InteriorTesting:
                        SetTileByIndex(fileName, x, y, OutdoorWorldMapEntrance);
                        break;
                    case InteriorGenerationStyle.InteriorEvilOverlordKeepAtrium:
                        SetTileByIndex(fileName, x, y, StaircaseDown);
                        break;
                    default:
                        if (VariableToUseWhenCopyingOutsideSliceArea != null)
                            SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                        else
                            SetTileByIndex(fileName, x, y, Special2);
                        break;
                }
                break;
            // In the two final-fight styles '3' is a left door, while the atrium uses it for a
            // right door.
            case '3':
                switch (CurrentStyle)
                {
                    case InteriorGenerationStyle.InteriorEvilOverlordKeepFirstCratesRoom:
                    case InteriorGenerationStyle.ExteriorTesting:
                        SetTileByIndex(fileName, x, y, StaircaseDown);
                        break;
                    case InteriorGenerationStyle.InteriorEvilOverlordKeepAtrium:
                        SetTileByIndex(fileName, x, y, DoorRight);
                        break;
                    case InteriorGenerationStyle.InteriorEvilOverlordFinalFight1:
                    case InteriorGenerationStyle.InteriorEvilOverlordFinalFight2:
                        SetTileByIndex(fileName, x, y, DoorLeft);
                        break;
                    default:
                        if (VariableToUseWhenCopyingOutsideSliceArea != null)
                            SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                        else 
                            SetTileByIndex(fileName, x, y, Special3);
                        break;
                }
                break;
            // In ExteriorEvilOverlordKeepHorizontal3, '4' and '5' become plain Floor and
            // BackgroundWall rather than special tiles.
            case '4':
                switch (CurrentStyle)
                {
                    case InteriorGenerationStyle.ExteriorTesting:
                        SetTileByIndex(fileName, x, y, StaircaseUp);
                        break;
                    case InteriorGenerationStyle.ExteriorEvilOverlordKeepHorizontal3:
                        SetTileByIndex(fileName, x, y, Floor);
                        break;
                    default:
                        if (VariableToUseWhenCopyingOutsideSliceArea != null)
                            SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                        else
                            SetTileByIndex(fileName, x, y, Special4);
                        break;
                }
                break;
            case '5':
                switch (CurrentStyle)
                {
                    case InteriorGenerationStyle.ExteriorEvilOverlordKeepHorizontal3:
                        SetTileByIndex(fileName, x, y, BackgroundWall);
                        break;
                    case InteriorGenerationStyle.InteriorEvilOverlordKeepInsurrectionRoom:
                        SetTileByIndex(fileName, x, y, StaircaseDown);
                        break;
                    default:
                        if (VariableToUseWhenCopyingOutsideSliceArea != null)
                            SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                        else
                            SetTileByIndex(fileName, x, y, Special5);
                        break;
                }
                break;
            // '6', '8' and '9' have no style cases, so only the override or their own Special
            // variable can be written.
            case '6':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, Special6);
                break; 
            case '7':
                // This code is keyed on the slice folder name, not on the style. The name must
                // match one of these strings exactly: "CavernHorizontalMustHaveTripleJump" gives
                // GraveTripleJump, and any other folder reaches the override/Special7 fallback.
                switch (SliceFolder)
                {
                    case "ExteriorHorizontalMustHaveDoubleJump":
                    case "CavernHorizontalMustHaveDoubleJump":
                        SetTileByIndex(fileName, x, y, GraveDoubleJump);
                        break;
                    case "ExteriorHorizontalMustHaveTripleJump":
                    case "CavernHorizontalMustHaveTripleJump":
                        SetTileByIndex(fileName, x, y, GraveTripleJump);
                        break;
                    case "ExteriorHorizontalMustHaveWaterDash":
                        SetTileByIndex(fileName, x, y, GraveWaterDash);
                        break;
                    case "InteriorHorizontalMustHaveMini":
                        SetTileByIndex(fileName, x, y, GraveMinature);
                        break;
                    case "ExteriorBuildingCliffOrChasmBlockage1024":
                    case "ExteriorBuildingCliffOrChasmBlockage512":
                    case "ExteriorBuildingWaterBlockage1024":
                    case "ExteriorBuildingWaterBlockage512":
                        SetTileByIndex(fileName, x, y, ChasmWarningSign);
                        break;
                    default:
                        if (VariableToUseWhenCopyingOutsideSliceArea != null)
                            SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                        else
                            SetTileByIndex(fileName, x, y, Special7);
                        break;
                }
                break;
            case '8':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, Special8);
                break; 
            case '9':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, Special9);
                break; 
            // '0' is the only code with a three-step fallback in its default branch: the copy
            // override first, then VariableToUseForSpecial0, then Special0. The atrium has its own
            // case label but gives the same StaircaseUp as the two rooms above it.
            case '0':
                switch (CurrentStyle)
                {
                    case InteriorGenerationStyle.InteriorEvilOverlordKeepGameStart:
                    case InteriorGenerationStyle.InteriorEvilOverlordFinalFight2:
                    case InteriorGenerationStyle.InteriorEvilOverlordFinalFight3:
                        SetTileByIndex(fileName, x, y, StaircaseDown);
                        break;
                    case InteriorGenerationStyle.InteriorEvilOverlordKeepInsurrectionRoom:
                    case InteriorGenerationStyle.InteriorEvilOverlordKeepFirstCratesRoom:
                        SetTileByIndex(fileName, x, y, StaircaseUp);
                        break;
                    case InteriorGenerationStyle.InteriorEvilOverlordKeepAtrium:
                        SetTileByIndex(fileName, x, y, StaircaseUp);
                        break;
                    case InteriorGenerationStyle.InteriorEvilOverlordKeepArmory:
                    case InteriorGenerationStyle.InteriorEvilOverlordKeepOblivionCrystalRoom:
                    case InteriorGenerationStyle.InteriorEvilOverlordFinalFight1:
                        SetTileByIndex(fileName, x, y, DoorRight);
                        break;
                    case InteriorGenerationStyle.InteriorTotemBarricade1:
                        SetTileByIndex(fileName, x, y, StaircaseDown);
                        break;
                    case InteriorGenerationStyle.InteriorTotemBarricade2:
                    case InteriorGenerationStyle.InteriorTotemBarricade3:
                    case InteriorGenerationStyle.InteriorTotemBarricade4:
                    case InteriorGenerationStyle.ExteriorEvilOverlordKeepHorizontal3:
                        SetTileByIndex(fileName, x, y, DoorLeft);
                        break;
                    default:
                        if (VariableToUseWhenCopyingOutsideSliceArea != null)
                            SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                        else if (VariableToUseForSpecial0 != null)
                            SetTileByIndex(fileName, x, y, VariableToUseForSpecial0);
                        else
                            SetTileByIndex(fileName, x, y, Special0);
                        break;
                }
                break;   
            case '@':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                {
                    // The connector hint tile records whether the slice was mirrored, so later
                    // steps can tell the two layouts apart. This only happens when no override is
                    // given.
                    if (IsMirrored)
                        SetTileByIndex(fileName, x, y, SliceConnectorHintMirrored);
                    else
                        SetTileByIndex(fileName, x, y, SliceConnectorHintNormal);
                }
                break;
            case '!':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, EnemyFlyingSmall);
                break;
            case '#':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, EnemyFlyingLarge);
                break;
            case '$':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, EnemyWalkingSmall);
                break;
            case '%':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, EnemyWalkingLarge);
                break;
            case '(':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, EnemySwimmingSmall);
                break;
            case ')':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, EnemySwimmingLarge);
                break;
            case '~':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, EnemyCeilingClinger);
                break;
            case 'j':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, EnemyStationaryFloor);
                break;
            case 'k':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, EnemyStationaryFlying);
                break;
            case 'L':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, EnemyLeapingCrazy);
                break;
            case 'T':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, EnemyWallFloorCeilCrawler);
                break;
            case '?':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, TreasureMediumRare);
                break;    
            case '^':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, SpikeTrap);
                break;
            case '&':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, Dangerfall); 
                break;
            case '*':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, BladeTrapVertical);
                break;
            case 'o':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, BladeTrapHorizontal);
                break;
            case 'M':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, FloatingMines);  
                break;
            case 'z':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, Building512);
                break;
            case 'x':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, Building1024);
                break;
            case 'v':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, Building2048);
                break;
            case 'b':
                if (VariableToUseWhenCopyingOutsideSliceArea != null)
                    SetTileByIndex(fileName, x, y, VariableToUseWhenCopyingOutsideSliceArea);
                else
                    SetTileByIndex(fileName, x, y, BuildingSecretExit);
                break;
            // An unknown character is logged with the file name, so the faulty slice file can be
            // found, and a background tile is still written at the cell rather than leaving it as
            // it was.
            default:
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Unknown character code '" + currentCode + "' in file: " + fileName, Verbosity.Displayed);
                if (IsExterior || IsUnderground)
                    SetTileByIndex(fileName, x, y, GroundBackground);
                else
                    SetTileByIndex(fileName, x, y, BackgroundWall);
                break;
        }
    }
    /// <summary>
    /// Empties workingCells and workingCells2, unlinks every cell's four neighbour references and
    /// empties CellsByGroup when that list exists. Only CellsByGroup is null-checked, so the two
    /// working lists must already exist. Any pass that walks CellAbove, CellBelow, CellToLeft or
    /// CellToRight, such as the entrance placement in ExteriorCleanup, gets null after this runs.
    /// </summary>
    public void CleanUpAllOldData()
    {
        workingCells.Clear();
        workingCells2.Clear();
        for (int i = 0; i < this.MapGrid.Count; i++)
        {
            ChunkScriptStampCell cell = this.MapGrid[i];
            cell.CellAbove = null;
            cell.CellBelow = null;
            cell.CellToLeft = null;
            cell.CellToRight = null;
        }
        if (this.CellsByGroup != null)
            this.CellsByGroup.Clear();
    }
    /// <summary>
    /// Picks a folder from the draw bag with FilesRandom, then a .txt file from that folder with
    /// the same generator, and loads it. DetailRandom is only passed on to SliceData, so the
    /// per-slice detail randomness stays separate from which files are chosen. The method returns
    /// null when the folder is missing or holds no .txt files, and callers must handle a null
    /// result.
    /// </summary>
    private SliceData LoadRandomSlice(ZenmevelRandomDrawBag<string> SliceFoldersToDrawFrom, bool IsHorizontal, MersenneTwister FilesRandom, MersenneTwister DetailRandom,
                                      bool ForceMirror = false, bool IgnoreTopOrLeftConnector = false, bool IgnoreBottomOrRightConnector = false)
    {
        string sliceFolder = SliceFoldersToDrawFrom.PickRandomItemAndReplace(FilesRandom);
        // The folder name from the bag is appended to the fixed "Logic/ChunkSlices/" prefix, so
        // bag entries must be folder names relative to that directory.
        string dirPath = this.GetFullPathTo("Logic/ChunkSlices/" + sliceFolder);
        if (!Directory.Exists(dirPath))
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("Could not find directory " + dirPath, Verbosity.Displayed);
            return null;
        }
        // Only .txt files directly in the folder are candidates, because GetFiles with just a
        // pattern does not search subfolders.
        string[] filesInDirectory = Directory.GetFiles(dirPath, "*.txt");
        if (filesInDirectory.Length == 0)
        {
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("Could not find any txt files in " + dirPath, Verbosity.Displayed);
            return null;
        }
        // The index comes from FilesRandom over the file count, so with the same seed and the same
        // folder contents the same file is chosen.
        string fileToLoad = filesInDirectory[FilesRandom.Next(0, filesInDirectory.Length)];
        return LoadSpecificSlice(sliceFolder, fileToLoad, IsHorizontal, DetailRandom, ForceMirror, IgnoreTopOrLeftConnector, IgnoreBottomOrRightConnector);
    }
    /// <summary>
    /// Reads the whole file, lets SliceData.CheckValidity reject bad contents, and builds the
    /// SliceData with DetailRandom and ForceMirror. It then requires the connectors for the slice's
    /// direction: left and right for horizontal, top and bottom for vertical. A negative connector
    /// value means the hint was not found. Each Ignore flag lets one end go without a hint. For
    /// example, a horizontal slice with ConnectorLeft -1, ConnectorRight 5 and
    /// IgnoreTopOrLeftConnector true is returned, but with that flag false it gives null.
    /// ReadAllLines exceptions are not caught here.
    /// </summary>
    private SliceData LoadSpecificSlice(string sliceFolder, string fileName, bool IsHorizontal, MersenneTwister DetailRandom, bool ForceMirror, bool IgnoreTopOrLeftConnector, bool IgnoreBottomOrRightConnector)
    {
        string[] fileContents = System.IO.File.ReadAllLines(fileName);
        // Validation runs on the raw lines before any SliceData is built, so the constructor only
        // ever sees contents that passed the check.
        if (!SliceData.CheckValidity(fileName, fileContents))
            return null;
        SliceData toReturn = new SliceData(sliceFolder, fileName, DetailRandom, ForceMirror, fileContents);
        if (IsHorizontal)
        {
            // The Ignore flag names cover both axes: TopOrLeft means left for horizontal slices
            // and top for vertical ones.
            if (toReturn.ConnectorLeft < 0 && !IgnoreTopOrLeftConnector)
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Could not find left connector hint in " + fileName, Verbosity.Displayed);
                return null;
            }
            if (toReturn.ConnectorRight < 0 && !IgnoreBottomOrRightConnector)
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Could not find right connector hint in " + fileName, Verbosity.Displayed);
                return null;
            }
        }
        else
        {
            if (toReturn.ConnectorTop < 0 && !IgnoreTopOrLeftConnector)
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Could not find top connector hint in " + fileName, Verbosity.Displayed);
                return null;
            }
            if (toReturn.ConnectorBottom < 0 && !IgnoreBottomOrRightConnector)
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Could not find bottom connector hint in " + fileName, Verbosity.Displayed);
                return null;
            }
        }
        return toReturn;
    }
    
    /// <summary>
    /// Makes one pass over MapGrid in index order. First, stair floors with Floor or Blocks
    /// directly left and right become plain Floor. Then any Floor cell that fails the all-sides
    /// adjacency test becomes FloorWithDoodads. A stair cell turned into Floor in the first step is
    /// tested by the second step in the same iteration, so it can end as FloorWithDoodads. Stairs
    /// without both side neighbours keep their stair tile.
    /// </summary>
    private void ConvertFloorsIntoFinalFormat()
    {
        for (int i = 0; i < this.MapGrid.Count; i++)
        {
            ChunkScriptStampCell cell = this.MapGrid[i];
            if (this.TileMatches(cell, this.FloorAngledWithStairs))
            {
                // Offsets are (dx, dy), so (-1, 0) and (1, 0) are the cells to the left and right.
                if (this.TileMatches(cell, -1, 0, this.Floor, this.Blocks)
                    && this.TileMatches(cell, 1, 0, this.Floor, this.Blocks))//stairs with a floor or solid block on both sides become plain floor
                    this.SetTile(cell, this.Floor, true);
            }
            // Everything that is not Floor at this point, including stairs that stayed stairs, is
            // left unchanged.
            if (!this.TileMatches(cell, this.Floor))
                continue;

            //if it is floor, but not right next to the ground, and not right next to a floor, convert it so it has a couple more spawning opportunities
            if (!this.TileAdjacentToOnAllSides(cell, true, this.Floor, this.FloorWithDoodads, this.FloorAngledWithStairs, this.FloorWithHealth, this.FloorDestructible, this.Blocks, this.Ground))
                this.SetTile(cell, this.FloorWithDoodads, true);
        }
    }
    /// <summary>
    /// Marks open interior cells where an entity may later be placed. A cell qualifies if it is
    /// BackgroundWall or NotYetDefined, the two cells above it are also open, and the cell below is
    /// a floor-like or Blocks tile. No door, staircase or secret passage may lie within x-4 to x+4
    /// and y-2 to y+2. BackgroundWall cells become InteriorEntitySeedAny and NotYetDefined cells
    /// become EntitySeedAny, so later passes can still tell the two origins apart.
    /// </summary>
    private void SeedInteriorEntityPlacementLocations()
    {
        for (int i = 0; i < this.MapGrid.Count; i++)
        {
            ChunkScriptStampCell cell = this.MapGrid[i];
            if (!this.TileMatches(cell, this.BackgroundWall, this.NotYetDefined))
                continue;

            // Requiring two open cells above, and not just one, leaves headroom for a standing
            // entity. The check below makes sure the seed rests on something solid.
            if (this.TileMatches(cell, 0, -1, this.BackgroundWall, this.NotYetDefined)//don't place tiles which could be high up with people standing in the middle of the wall
                && this.TileMatches(cell, 0, -2, this.BackgroundWall, this.NotYetDefined)
                && this.TileMatches(cell, 0, 1, this.Floor, this.FloorWithDoodads, this.Blocks, this.FloorDestructible))//don't place tiles which could be in midair
                if (!this.TileRangeAnyMatches(cell.X - 4, cell.X + 4, cell.Y - 2, cell.Y + 2,
                        this.DoorLeft, this.DoorRight, this.StaircaseUp, this.StaircaseDown, this.SecretPassageEntrance, this.SecretPassageExit))//don't seed any tiles near doors, so that they are less likely to spawn in the middle of them
                {
                    // The seed type is taken from the cell's own tile before it is overwritten.
                    // This is why the BackgroundWall test must come before SetTile.
                    if (this.TileMatches(cell, this.BackgroundWall))
                        this.SetTile(cell, this.InteriorEntitySeedAny, true);
                    else
                        this.SetTile(cell, this.EntitySeedAny, true);
                }
        }
    }
    /// <summary>
    /// Seeds hanging lamps under floors or ceilings, at most one within each horizontal spacing
    /// window. A spacing of zero or less turns the pass off. The lamp variable written here is the
    /// same InteriorHangingLamp that the spacing check looks for, so lamps placed earlier in the
    /// scan block later ones. For example, with spacing 6 and a lamp at x=10, candidates at x=11 to
    /// 16 within two rows are skipped, and x=17 can take a lamp if the other rules pass.
    /// </summary>
    private void SeedInteriorHangingLampLocations(MersenneTwister MapRandom, InteriorGenerationStyle InteriorStyle)
    {
        if (this.InteriorHangingLampsSeedEveryNumberOfTiles <= 0)
            return;

        ChunkScriptVariable seedHangingLampVariable = this.InteriorHangingLamp;
        for (int i = 0; i < this.MapGrid.Count; i++)
        {
            ChunkScriptStampCell cell = this.MapGrid[i];
            // The cell itself must be open BackgroundWall. The same variable is passed twice,
            // which has the same effect as passing it once.
            if (!this.TileMatches(cell, this.BackgroundWall, this.BackgroundWall))
                continue;
            if (!this.TileMatches(cell, 0, -1, this.Floor, this.FloorWithDoodads))//only hang lamps from a floor or ceiling above
                continue;
            // The cells to the left, to the right and two below must also be open wall, so the
            // lamp hangs into free space and not against a wall or floor.
            if (!(this.TileMatches(cell, -1, 0, this.BackgroundWall) && this.TileMatches(cell, 1, 0, this.BackgroundWall) && this.TileMatches(cell, 0, 1, this.BackgroundWall) && this.TileMatches(cell, 0, 2, this.BackgroundWall)))
                continue;
            // The door window covers x-1 to x+1 and y+1 to y+3. The crate check looks only at the
            // two cells directly below. The lamp check only looks leftward from x-spacing to x, so
            // spacing is kept only against lamps the scan has already placed.
            if (//don't place tiles near doors, so that they are less likely to spawn in the middle of them
                this.TileRangeAnyMatches(cell.X - 1, cell.X + 1, cell.Y + 1, cell.Y + 3, this.DoorLeft, this.DoorRight, this.StaircaseUp, this.StaircaseDown, this.SecretPassageEntrance, this.SecretPassageExit)
                //don't place lamps on top of crates
                || this.TileRangeAnyMatches(cell.X, cell.X, cell.Y + 1, cell.Y + 2, this.Crates, this.CrateInWater)
                //don't place lamps too close to another lamp to the left
                || this.TileRangeAnyMatches(cell.X - this.InteriorHangingLampsSeedEveryNumberOfTiles, cell.X, cell.Y - 2, cell.Y + 2, this.InteriorHangingLamp)
                )
                continue;
            this.SetTile(cell, seedHangingLampVariable, true);
        }
    }
    /// <summary>
    /// Copies each cell's current Variable into WorkingVariable as a snapshot. This must run before
    /// the edits that ClearAllMarkedTileTypesAndSetAnyChangedToVariable is meant to detect.
    /// </summary>
    private void MarkAllTileTypes()
    {
        for (int i = 0; i < this.MapGrid.Count; i++)
        {
            ChunkScriptStampCell cell = this.MapGrid[i];
            cell.WorkingVariable = cell.Variable;
        }
    }
    /// <summary>
    /// Compares each cell against its snapshot. Cells whose Variable differs are set to
    /// VariableToSetOnChanged, and every snapshot is then cleared to null. For example, a cell
    /// marked as Floor and since changed to Ground becomes VariableToSetOnChanged, while a cell
    /// changed and then changed back counts as unchanged. Without an earlier MarkAllTileTypes call,
    /// WorkingVariable is null, so every cell with a non-null Variable counts as changed.
    /// </summary>
    private void ClearAllMarkedTileTypesAndSetAnyChangedToVariable(ChunkScriptVariable VariableToSetOnChanged)
    {
        for (int i = 0; i < this.MapGrid.Count; i++)
        {
            ChunkScriptStampCell cell = this.MapGrid[i];
            if (cell.WorkingVariable != cell.Variable)
                cell.Variable = VariableToSetOnChanged;
            cell.WorkingVariable = null;
        }
    }
    /// <summary>
    /// Runs the end-of-generation passes for exterior maps in a fixed order. First come the
    /// optional stripping of water and monsters, controlled by the Should flags. Then come the
    /// water-leak and water-edge fixes and the removal of doors over doors and of enemy seeds near
    /// doors. Next the world map entrance is placed, then the seed checks and angled-edge seeding,
    /// and finally entity placement seeding.
    /// </summary>
    private void ExteriorCleanup(MersenneTwister Random, InteriorGenerationStyle InteriorStyle)
    {
        // Stripping water runs before the leak and edge fixes, so those fixes only see water that
        // remains.
        if (this.ShouldStripOutAllWater)
            this.StripOutAllWaterExterior();
        if (this.ShouldStripOutEveryOtherMonster)
            this.StripOutEveryOtherMonster();
        if (this.ShouldStripOutAllMonsters)
            this.StripOutAllMonstersExterior();
        this.FixWaterThatMightLeakOutThroughCracks();
        this.ClearWaterTilesNextToButNeverUnderAir();
        this.ClearInteriorOrUndergroundDoorsOverDoors();
        this.ClearEnemySeedSpotsTooCloseToDoorsOrStaircases();
        // The two styles listed below skip the automatic entrance placement, since their slices
        // place the entrance through their own codes. Instead they get
        // ConvertFloorsIntoFinalFormat at the very end.
        bool style_skipsNormalOutdoorCleanup = false;
        switch (InteriorStyle)
        {
            case InteriorGenerationStyle.ExteriorTesting:
            case InteriorGenerationStyle.ExteriorEvilOverlordKeepHorizontal3:
                style_skipsNormalOutdoorCleanup = true;
                break;
        }
        if (!style_skipsNormalOutdoorCleanup)
        {
            // Finds the topmost Ground cell with the arguments 2, 0 and false, and writes the
            // entrance directly into the cell above it. The null checks cover a search that finds
            // no Ground and a Ground cell with no cell above it, which includes links already
            // cleared by CleanUpAllOldData.
            ChunkScriptStampCell cell = this.GetTopmostTileOfTypesInColumn(2, 0, false, this.Ground);
            if (cell != null && cell.CellAbove != null)
                cell.CellAbove.Variable = this.OutdoorWorldMapEntrance;
        }
        // The seed checks and angled seeding run after the entrance is written and after the
        // earlier removal passes, so they work on the cleaned-up grid.
        this.CheckSeedSpotsInteriorAndExterior();
        this.SeedAngledTopGroundsAtVeryEnd();
        this.SeedAngledBottomGroundsAtVeryEnd();
        this.SeedAngledTopBackgroundsAtVeryEnd();
        this.SeedAngledBottomBackgroundsAtVeryEnd();
        this.SeedEntityPlacementLocationsAtVeryEnd();
        // Floor conversion comes last, after all seeding, so it only rewrites floors that the
        // earlier passes left in place.
        if (style_skipsNormalOutdoorCleanup)
            this.ConvertFloorsIntoFinalFormat();
    }
}
