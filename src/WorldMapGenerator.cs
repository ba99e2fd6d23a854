/*
 * Grows a world map of typed tiles outward from a keep at (0,0), with every random choice drawn
 * from one MersenneTwister built from the seed. FillMap queues WorldMapStep values phase by phase,
 * and the steps of each phase run in random order. Each step fills queuedTileTypesToAdd and places
 * those types on blank points beside existing cells, as a blob, a scatter or a line. Cells sit in
 * MapCellList, linked to their four neighbours; the working lists and each cell's WorkingInt,
 * WorkingBool and GroupNumber are scratch state shared between helpers. Warps too close to another
 * warp then revert to terrain, and the links are cleared.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The constructor does all the generating, so a new instance already holds a finished map.
/// Afterwards MapCellList still holds every cell with its coordinates and type, but
/// CleanUpAllOldData has cut the neighbour links. From then on only coordinate lookups such as
/// GetTileByIndex still find neighbours, and helpers that walk links see each cell as isolated.
/// </summary>
public class WorldMapGenerator
{
    /// <summary>
    /// Index into MapCellList where FindNextRandomPointFromAllowedSearchStart begins looking for
    /// blank sides; cells before it are never used as seeds. It must stay below MapCellList.Count,
    /// or that method fails on its first read. FillMap and the thawing and lava steps reset it to
    /// 0, and the thawing step then raises it to the first cell it added.
    /// </summary>
    public int AllowedStartingSearchIndex = 0;
    /// <summary>
    /// Every placed cell in placement order, starting with the keep at index 0 and its eight
    /// surrounding shacks. The order matters: searches start from list positions, and coordinate
    /// lookups scan the list linearly and return the first match.
    /// </summary>
    public List<WorldMapCell> MapCellList = new List<WorldMapCell>();
    /// <summary>
    /// Snapshot filled by CopyCellsByGroup. It has fresh inner lists holding the same cell objects,
    /// so clearing CellsByGroup leaves the copy's membership intact, but later changes to the
    /// cells' fields show in both.
    /// </summary>
    public List<List<WorldMapCell>> CellsByGroupCopy = null;
    /// <summary>
    /// Connected groups from SetContiguousTilesIntoGroups; the list at index n holds the cells
    /// whose GroupNumber is n. It stays null until the first grouping pass creates it.
    /// </summary>
    public List<List<WorldMapCell>> CellsByGroup = null;
    /// <summary>
    /// Scratch point list with two uses: the candidate blank sides of one cell in the
    /// FindNextRandomPoint methods, and the set of points already seen in the nearest-point search.
    /// Each user clears it first.
    /// </summary>
    private List<ZenmevelPoint> workingPoints = new List<ZenmevelPoint>();
    /// <summary>
    /// Bounding box of all placed cells, written only by FindMinMaxTileXAndY. The nearest-point
    /// search recomputes it on every call because the map grows between calls.
    /// </summary>
    public int MinTileX = 0, MinTileY = 0, MaxTileX = 0, MaxTileY = 0;
    /// <summary>
    /// Current ring of points being expanded in the nearest-point search.
    /// </summary>
    private List<ZenmevelPoint> workingPoints2 = new List<ZenmevelPoint>();
    /// <summary>
    /// Next ring being collected in the nearest-point search; it becomes workingPoints2 once the
    /// current ring is done.
    /// </summary>
    private List<ZenmevelPoint> workingPoints3 = new List<ZenmevelPoint>();
    /// <summary>
    /// The four directions in a shuffled order; the order decides which of several equally near
    /// points the nearest-point search tests first.
    /// </summary>
    private List<FourDirection> workingDirections = new List<FourDirection>();
    /// <summary>
    /// Tile types waiting to be placed. Placement draws a random index, so the order in which types
    /// are added does not matter. Types left over when a placement method gives up stay here and
    /// are placed by the next step that drains the queue.
    /// </summary>
    public List<WorldMapTileType> queuedTileTypesToAdd = new List<WorldMapTileType>(30);
    /// <summary>
    /// Cells created during the current step. ExecuteQueuedWorldMapSteps clears it before and after
    /// each step, so blob growth, scattering, centre finding and line gap filling only see tiles
    /// from the running step. That includes tiles from earlier stages of the same step.
    /// </summary>
    public List<WorldMapCell> workingTilesAddedInThisOperation = new List<WorldMapCell>();
    /// <summary>
    /// WorldMapStep values waiting for ExecuteQueuedWorldMapSteps, which runs them in random order
    /// and empties the list.
    /// </summary>
    public List<WorldMapStep> queuedWorldMapStepsToExecute = new List<WorldMapStep>();
    /// <summary>
    /// Builds the whole map at once from the world's seed. FillMap expects MapCellList to be empty:
    /// it creates the keep at (0,0), and CreateTileByIndex throws when a coordinate is already
    /// used, so a second FillMap call on the same instance throws at the keep.
    /// </summary>
    public WorldMapGenerator()
    {
        FillMap(World.Instance.WorldRandomSeed);
    }
    /// <summary>
    /// Appends the cell and links it both ways with whichever of its four orthogonal neighbours
    /// already exist. Every tile this class places goes through here. That keeps the invariant the
    /// point searches depend on: a cell's link is null exactly when no cell occupies that
    /// coordinate.
    /// </summary>
    public void AddCellToList(WorldMapCell Cell)
    {
        MapCellList.Add(Cell);

        // Four linear scans of MapCellList, so each insertion costs four passes over the map, and
        // placing n cells costs on the order of n squared lookups.
        Cell.CellAbove = GetTileByIndex(Cell.X, Cell.Y - 1);
        Cell.CellBelow = GetTileByIndex(Cell.X, Cell.Y + 1);
        Cell.CellToLeft = GetTileByIndex(Cell.X - 1, Cell.Y);
        Cell.CellToRight = GetTileByIndex(Cell.X + 1, Cell.Y);

        // The back-links are required. Without them an older cell would keep a null link toward
        // this cell, the searches would offer the occupied coordinate as blank, and
        // CreateTileByIndex would then throw on the duplicate.
        if (Cell.CellAbove != null)
            Cell.CellAbove.CellBelow = Cell;
        if (Cell.CellBelow != null)
            Cell.CellBelow.CellAbove = Cell;
        if (Cell.CellToLeft != null)
            Cell.CellToLeft.CellToRight = Cell;
        if (Cell.CellToRight != null)
            Cell.CellToRight.CellToLeft = Cell;
    }
    #region Tile Math - Do not use power functions with tiles in superordinate scenarios, as these are heavy use functions
    /// <summary>
    /// Finds the cell at the offset by walking links from StartingCell; an off-map or unreachable
    /// cell gives false rather than a match.
    /// </summary>
    private bool DoesTileMatchGroupNumber(WorldMapCell StartingCell, int XOffset, int YOffset, int GroupNumber)
    {
        WorldMapCell c = GetTile(StartingCell, XOffset, YOffset);
        if (c == null)
            return false;
        return c.GroupNumber == GroupNumber;
    }
    /// <summary>
    /// Finds a cell by absolute coordinates with a linear scan of MapCellList. Coordinates are
    /// unique because CreateTileByIndex refuses duplicates, so the first match is the only one.
    /// Unlike GetTile it does not depend on neighbour links, so it still works after
    /// CleanUpAllOldData.
    /// </summary>
    private WorldMapCell GetTileByIndex(int Col, int Row)
    {
        WorldMapCell CellToReturn;
        for (int i = 0; i < MapCellList.Count; i++)
        {
            CellToReturn = MapCellList[i];
            if (CellToReturn.X == Col && CellToReturn.Y == Row)
                return CellToReturn;
        }
        return null;//this is the equivalent of "no unit"
    }
    /// <summary>
    /// Resolves a relative offset by following neighbour links one step at a time, all of X first
    /// and then all of Y. It returns null as soon as any cell on that L-shaped path is missing,
    /// even when the target coordinate itself is occupied. Example: from (0,0) with offsets (2,1)
    /// it visits (1,0), (2,0), then (2,1).
    /// </summary>
    private WorldMapCell GetTile(WorldMapCell StartingCell, int XOffset, int YOffset)
    {
        if (StartingCell == null)
            return null;
        // With both offsets zero, StartingCell itself is returned.
        WorldMapCell CellToReturn = StartingCell;

        #region first I move the cell left or right, and that is a significant algorithmic leap, from nearly
        //zero, to nearly something that can escape the Achilles/Turtle paradox.
        while (XOffset < 0)
        {
            CellToReturn = CellToReturn.CellToLeft;
            XOffset++;
            if (CellToReturn == null)
                return null;
        }
        while (XOffset > 0)
        {
            CellToReturn = CellToReturn.CellToRight;
            XOffset--;
            if (CellToReturn == null)
                return null;
        }
        #endregion
        #region second, I move it up or down
        while (YOffset < 0)
        {
            CellToReturn = CellToReturn.CellAbove;
            YOffset++;
            if (CellToReturn == null)
                return null;
        }
        while (YOffset > 0)
        {
            CellToReturn = CellToReturn.CellBelow;
            YOffset--;
            if (CellToReturn == null)
                return null;
        }
        #endregion
        return CellToReturn;
    }
    /// <summary>
    /// Creates a typed cell at absolute coordinates and links it into the map. All placement in the
    /// generation code goes through here, so this duplicate check guards every placement.
    /// </summary>
    private WorldMapCell CreateTileByIndex(int Col, int Row, WorldMapTileType Data)
    {
        WorldMapCell CellToReturn = GetTileByIndex(Col, Row);
        // A second tile at the same coordinate throws. The message includes the seed from
        // LastRandomSeed, which identifies the generation run that hit it.
        if (CellToReturn != null)
            throw new Exception("Oops!  Looks like you tried to assign the same tile twice! " + Col + "," + Row + " mapseed: " + LastRandomSeed);
        CellToReturn = WorldMapCell.Create(Data, Col, Row);

        AddCellToList(CellToReturn);
        return CellToReturn;
    }
    /// <summary>
    /// True only when a cell exists at the offset and its WorkingBool is false. A missing cell
    /// gives false, so off-map never counts as unset.
    /// </summary>
    private bool TileHasWorkingBoolAsFalse(WorldMapCell StartingCell, int XOffset, int YOffset)
    {
        WorldMapCell c = GetTile(StartingCell, XOffset, YOffset);
        if (c == null)
            return false;
        return !c.WorkingBool;
    }
    /// <summary>
    /// Off-map coordinates count as a non-match here.
    /// </summary>
    private bool TileMatchesByIndex(int Col, int Row, params WorldMapTileType[] DataTypes)
    {
        return TileMatchesByIndex(Col, Row, false, DataTypes);
    }
    /// <summary>
    /// Matches the cell at absolute coordinates against any of the given types.
    /// TreatOffChunkAsMatch is the answer when no cell occupies the coordinate. With an empty
    /// DataTypes array, an existing cell never matches.
    /// </summary>
    private bool TileMatchesByIndex(int Col, int Row, bool TreatOffChunkAsMatch, params WorldMapTileType[] DataTypes)
    {
        WorldMapCell WorldMapCell = GetTileByIndex(Col, Row);
        if (WorldMapCell == null)
            return TreatOffChunkAsMatch;

        WorldMapTileType WorldMapCellType = WorldMapCell.Variable;
        for (int i = 0; i < DataTypes.Length; i++)
        {
            if (WorldMapCellType == DataTypes[i])
                return true;
        }
        return false;
    }
    /// <summary>
    /// True when the cell's type equals any listed type; a null cell is a non-match.
    /// </summary>
    private bool TileMatches(WorldMapCell Cell, params WorldMapTileType[] DataTypes)
    {
        if (Cell == null)
            return false;

        WorldMapTileType WorldMapCellType = Cell.Variable;
        for (int i = 0; i < DataTypes.Length; i++)
        {
            if (WorldMapCellType == DataTypes[i])
                return true;
        }
        return false;
    }
    /// <summary>
    /// Same test, but a null cell returns TreatOffChunkAsMatch, so callers can let the map edge
    /// count as a match.
    /// </summary>
    private bool TileMatches(WorldMapCell Cell, bool TreatOffChunkAsMatch, params WorldMapTileType[] DataTypes)
    {
        if (Cell == null)
            return TreatOffChunkAsMatch;

        WorldMapTileType WorldMapCellType = Cell.Variable;
        for (int i = 0; i < DataTypes.Length; i++)
        {
            if (WorldMapCellType == DataTypes[i])
                return true;
        }
        return false;
    }
    /// <summary>
    /// Relative version that treats cells past the map edge as non-matching.
    /// </summary>
    private bool TileMatches(WorldMapCell StartingCell, int XOffset, int YOffset, params WorldMapTileType[] DataTypes)
    {
        return TileMatches(StartingCell, XOffset, YOffset, false, DataTypes);
    }
    /// <summary>
    /// Walks the offset through neighbour links in the same X-then-Y order as GetTile. It returns
    /// TreatOffChunkAsMatch as soon as the path leaves the map; otherwise it tests the reached
    /// cell's type against the list.
    /// </summary>
    private bool TileMatches(WorldMapCell StartingCell, int XOffset, int YOffset, bool TreatOffChunkAsMatch, params WorldMapTileType[] DataTypes)
    {
        if (StartingCell == null)
            return TreatOffChunkAsMatch;
        WorldMapCell WorldMapCell = StartingCell;

        #region first I move the cell left or right, and that is a significant algorithmic leap, from nearly
        //zero, to nearly something that can escape the Achilles/Turtle paradox.
        while (XOffset < 0)
        {
            WorldMapCell = WorldMapCell.CellToLeft;
            XOffset++;
            if (WorldMapCell == null)
                return TreatOffChunkAsMatch;
        }
        while (XOffset > 0)
        {
            WorldMapCell = WorldMapCell.CellToRight;
            XOffset--;
            if (WorldMapCell == null)
                return TreatOffChunkAsMatch;
        }
        #endregion
        #region second, I move it up or down
        while (YOffset < 0)
        {
            WorldMapCell = WorldMapCell.CellAbove;
            YOffset++;
            if (WorldMapCell == null)
                return TreatOffChunkAsMatch;
        }
        while (YOffset > 0)
        {
            WorldMapCell = WorldMapCell.CellBelow;
            YOffset--;
            if (WorldMapCell == null)
                return TreatOffChunkAsMatch;
        }
        #endregion

        if (WorldMapCell == null)
            return TreatOffChunkAsMatch;

        WorldMapTileType WorldMapCellType = WorldMapCell.Variable;
        for (int i = 0; i < DataTypes.Length; i++)
        {
            if (WorldMapCellType == DataTypes[i])
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when every coordinate in the inclusive rectangle holds a cell of a listed type. Any
    /// blank coordinate fails, because lookups here count off-map as a non-match. Rows are the
    /// outer loop: MinCol 0, MaxCol 1, MinRow 0, MaxRow 0 checks (0,0) and then (1,0). An empty
    /// range, with a minimum above its maximum, returns true.
    /// </summary>
    private bool TileRangeAllMatches(int MinCol, int MaxCol, int MinRow, int MaxRow, params WorldMapTileType[] DataTypes)
    {
        for (int i = MinRow; i <= MaxRow; i++)
        {
            for (int j = MinCol; j <= MaxCol; j++)
            {
                if (!TileMatchesByIndex(j, i, DataTypes))
                    return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Same rectangle test with offsets relative to Cell. Each offset is resolved by its own link
    /// walk from Cell, rather than by one step from the previous cell.
    /// </summary>
    private bool TileRangeAllMatches(WorldMapCell Cell, int MinOffsetX, int MaxOffsetX, int MinOffsetY, int MaxOffsetY, params WorldMapTileType[] DataTypes)
    {
        for (int i = MinOffsetY; i <= MaxOffsetY; i++)
        {
            for (int j = MinOffsetX; j <= MaxOffsetX; j++)
            {
                if (!TileMatches(Cell, j, i, DataTypes))
                    return false;
            }
        }
        return true;
    }
    /// <summary>
    /// True when at least one coordinate in the inclusive rectangle holds a listed type; an empty
    /// range returns false.
    /// </summary>
    private bool TileRangeAnyMatches(int MinCol, int MaxCol, int MinRow, int MaxRow, params WorldMapTileType[] DataTypes)
    {
        for (int i = MinRow; i <= MaxRow; i++)
        {
            for (int j = MinCol; j <= MaxCol; j++)
            {
                if (TileMatchesByIndex(j, i, DataTypes))
                    return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Checks only the four orthogonal neighbours, never diagonals. A null cell, or a cell with no
    /// matching neighbour, returns false.
    /// </summary>
    private bool TileAdjacentTo(WorldMapCell Cell, params WorldMapTileType[] DataTypes)
    {
        if (Cell == null)
            return false;
        if (TileMatches(Cell.CellAbove, DataTypes))
            return true;
        if (TileMatches(Cell.CellBelow, DataTypes))
            return true;
        if (TileMatches(Cell.CellToLeft, DataTypes))
            return true;
        if (TileMatches(Cell.CellToRight, DataTypes))
            return true;
        return false;
    }

    /// <summary>
    /// Replaces the contents of workingCells2 with those neighbours of Cell that match the types;
    /// left and right neighbours are limited to the MinX..MaxX columns. workingCells2 is static, so
    /// its contents are shared by every generator instance and overwritten by each call.
    /// </summary>
    private void FillMatchingTilesAdjacentToInWorkingCells2(WorldMapCell Cell, int MinX, int MaxX, int MinY, params WorldMapTileType[] DataTypes)
    {
        workingCells2.Clear();
        if (Cell.X - 1 >= MinX)
        {
            if (TileMatches(Cell.CellToLeft, DataTypes))
                workingCells2.Add(Cell.CellToLeft);
        }
        if (Cell.X + 1 <= MaxX)
        {
            if (TileMatches(Cell.CellToRight, DataTypes))
                workingCells2.Add(Cell.CellToRight);
        }
        if (Cell.Y - 1 > MinY)
        {
            if (TileMatches(Cell.CellAbove, DataTypes))
                workingCells2.Add(Cell.CellAbove);
        }
        if (TileMatches(Cell.CellBelow, DataTypes))
			workingCells2.Add(Cell.CellBelow);
    }

    /// <summary>
    /// True only when all four neighbours match; a missing neighbour counts as TreatOffChunkAsMatch
    /// says. Cell itself must not be null, since its links are read directly.
    /// </summary>
    private bool TileAdjacentToOnAllSides(WorldMapCell Cell, bool TreatOffChunkAsMatch, params WorldMapTileType[] DataTypes)
    {
        if (!TileMatches(Cell.CellAbove, TreatOffChunkAsMatch, DataTypes))
            return false;

        if (!TileMatches(Cell.CellBelow, TreatOffChunkAsMatch, DataTypes))
            return false;

        if (!TileMatches(Cell.CellToLeft, TreatOffChunkAsMatch, DataTypes))
            return false;

        if (!TileMatches(Cell.CellToRight, TreatOffChunkAsMatch, DataTypes))
            return false;

        return true;
    }
    /// <summary>
    /// True when at most one of the four neighbours fails the test, so a cell matched on all four
    /// sides also passes. Example: with the above and left neighbours failing, the count reaches 2
    /// at the left check and the method returns false without testing the right side.
    /// </summary>
    private bool TileAdjacentToOnThreeSides(WorldMapCell Cell, bool TreatOffChunkAsMatch, params WorldMapTileType[] DataTypes)
    {
        int missingSides = 0;
        // A first failure alone cannot exceed the limit, so no early return is needed here.
        if (!TileMatches(Cell.CellAbove, TreatOffChunkAsMatch, DataTypes))
            missingSides++;

        if (!TileMatches(Cell.CellBelow, TreatOffChunkAsMatch, DataTypes))
        {
            missingSides++;
            if (missingSides > 1)
                return false;
        }

        if (!TileMatches(Cell.CellToLeft, TreatOffChunkAsMatch, DataTypes))
        {
            missingSides++;
            if (missingSides > 1)
                return false;
        }

        if (!TileMatches(Cell.CellToRight, TreatOffChunkAsMatch, DataTypes))
        {
            missingSides++;
            if (missingSides > 1)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Marks every cell ungrouped with -1, the value the grouping passes treat as not yet visited,
    /// and empties CellsByGroup. CellsByGroupCopy is left alone.
    /// </summary>
    private void ClearAllTileGroups()
    {
        for (int i = 0; i < MapCellList.Count; i++)
            MapCellList[i].GroupNumber = -1;
        if (CellsByGroup != null)
            CellsByGroup.Clear();
    }
    /// <summary>
    /// Empties the snapshot's outer list without touching the cells or CellsByGroup.
    /// </summary>
    private void ClearCopiedTileGroups()
    {
        if (CellsByGroupCopy != null)
            CellsByGroupCopy.Clear();
    }
    /// <summary>
    /// Copies CellsByGroup into CellsByGroupCopy with a new inner list per group, so a later clear
    /// of either leaves the other's membership intact. The cells themselves are shared. Does
    /// nothing while CellsByGroup is still null.
    /// </summary>
    private void CopyCellsByGroup()
    {
        if (CellsByGroup == null)
            return;
        if (CellsByGroupCopy == null)
            CellsByGroupCopy = new List<List<WorldMapCell>>();
        else
            CellsByGroupCopy.Clear();
        List<WorldMapCell> OldCellList, CellListCopy;
        for (int i = 0; i < CellsByGroup.Count; i++)
        {
            OldCellList = CellsByGroup[i];
            CellListCopy = new List<WorldMapCell>();
            CellsByGroupCopy.Add(CellListCopy);
            for (int j = 0; j < OldCellList.Count; j++)
                CellListCopy.Add(OldCellList[j]);
        }
    }
    /// <summary>
    /// Gives every connected region of cells whose types are in DataToMatch its own group number,
    /// with connectivity through the four neighbour links. Groups are numbered from 0 in the order
    /// their first cell appears in MapCellList, and non-matching cells keep -1. Example: two grass
    /// patches touching only diagonally become groups 0 and 1.
    /// </summary>
    private void SetContiguousTilesIntoGroups(params WorldMapTileType[] DataToMatch)
    {
        ClearAllTileGroups();
        if (CellsByGroup == null)
            CellsByGroup = new List<List<WorldMapCell>>();
        int CurrentGroupNumber = 0;
        WorldMapCell WorldMapCell;
        List<WorldMapCell> Cells;
        for (int i = 0; i < MapCellList.Count; i++)
        {
            WorldMapCell = MapCellList[i];
            // A cell already reached by an earlier flood fill is skipped, so each region starts
            // exactly one group.
            if (WorldMapCell == null || WorldMapCell.GroupNumber >= 0)
                continue;
            for (int j = 0; j < DataToMatch.Length; j++)
            {
                if (DataToMatch[j] == WorldMapCell.Variable)
                {
                    // ClearAllTileGroups has just emptied CellsByGroup, so a fresh list is added
                    // for each new group number.
                    if (CellsByGroup.Count <= CurrentGroupNumber)
                        CellsByGroup.Add(new List<WorldMapCell>());
                    Cells = CellsByGroup[CurrentGroupNumber];
                    AddCellAndAllMatchingAdjacentCellsToGroup(WorldMapCell, CurrentGroupNumber, Cells, DataToMatch);
                    CurrentGroupNumber++;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Same labelling, except that only cells inside the inclusive box can start a group. The flood
    /// fill itself follows links without the box test, so a group started inside can spread to
    /// matching cells outside it.
    /// </summary>
    private void SetContiguousTilesIntoGroupsWithinBounds(int MinX, int MinY, int MaxX, int MaxY, params WorldMapTileType[] DataToMatch)
    {
        ClearAllTileGroups();
        if (CellsByGroup == null)
            CellsByGroup = new List<List<WorldMapCell>>();
        int CurrentGroupNumber = 0;
        WorldMapCell WorldMapCell;
        List<WorldMapCell> Cells;
        for (int i = 0; i < MapCellList.Count; i++)
        {
            WorldMapCell = MapCellList[i];
            if (WorldMapCell == null || WorldMapCell.GroupNumber >= 0 || 
                WorldMapCell.X < MinX ||
                WorldMapCell.X > MaxX ||
                WorldMapCell.Y < MinY ||
                WorldMapCell.Y > MaxY)
                continue;
            for (int j = 0; j < DataToMatch.Length; j++)
            {
                if (DataToMatch[j] == WorldMapCell.Variable)
                {
                    if (CellsByGroup.Count <= CurrentGroupNumber)
                        CellsByGroup.Add(new List<WorldMapCell>());
                    Cells = CellsByGroup[CurrentGroupNumber];
                    AddCellAndAllMatchingAdjacentCellsToGroup(WorldMapCell, CurrentGroupNumber, Cells, DataToMatch);
                    CurrentGroupNumber++;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Breadth-first flood fill that uses Cells as its own queue. Each cell is labelled at the
    /// moment it is appended, so no cell is queued twice. The starting cell's type is not tested
    /// here, because callers test it first; a cell already in a group returns at once.
    /// </summary>
    private void AddCellAndAllMatchingAdjacentCellsToGroup(WorldMapCell Cell, int CurrentGroupNumber, List<WorldMapCell> Cells, WorldMapTileType[] DataToMatch)
    {
        if (Cell.GroupNumber >= 0)
            return;
        Cell.GroupNumber = CurrentGroupNumber;
        Cells.Add(Cell);
        int pastCount = 0, singlePassIteration = 0;
        // singlePassIteration walks the list while appends extend it, and the outer loop repeats
        // until a pass adds nothing. Example: starting at A, pass one expands only A and appends
        // its matching neighbours B and C. Pass two expands B and C; if they add nothing, the
        // counts agree and the fill ends.
        while (pastCount != Cells.Count)
        {
            pastCount = Cells.Count;
            for (; singlePassIteration < pastCount; singlePassIteration++)
            {
                AddCellAndAllMatchingAdjacentCellsToGroupInternal(Cells[singlePassIteration], CurrentGroupNumber, Cells, DataToMatch);
            }
        }
    }

    /// <summary>
    /// Labels and appends each of the four neighbours that exists, is still ungrouped and matches
    /// the types.
    /// </summary>
    private void AddCellAndAllMatchingAdjacentCellsToGroupInternal(WorldMapCell Cell, int CurrentGroupNumber, List<WorldMapCell> Cells, WorldMapTileType[] DataToMatch)
    {
        if (Cell.CellAbove != null && Cell.CellAbove.GroupNumber < 0 && TileMatches(Cell.CellAbove, DataToMatch))
        {
            Cell.CellAbove.GroupNumber = CurrentGroupNumber;
            Cells.Add(Cell.CellAbove);
        }
        if (Cell.CellBelow != null && Cell.CellBelow.GroupNumber < 0 && TileMatches(Cell.CellBelow, DataToMatch))
        {
            Cell.CellBelow.GroupNumber = CurrentGroupNumber;
            Cells.Add(Cell.CellBelow);
        }
        if (Cell.CellToLeft != null && Cell.CellToLeft.GroupNumber < 0 && TileMatches(Cell.CellToLeft, DataToMatch))
        {
            Cell.CellToLeft.GroupNumber = CurrentGroupNumber;
            Cells.Add(Cell.CellToLeft);
        }
        if (Cell.CellToRight != null && Cell.CellToRight.GroupNumber < 0 && TileMatches(Cell.CellToRight, DataToMatch))
        {
            Cell.CellToRight.GroupNumber = CurrentGroupNumber;
            Cells.Add(Cell.CellToRight);
        }
    }
    /// <summary>
    /// Offset form: finds the target by a link walk from StartingCell, and an unreachable target
    /// returns false.
    /// </summary>
    private bool SetStampCellDistanceFromCoordinate(WorldMapCell StartingCell, int XOffset, int YOffset, int Distance, List<WorldMapCell> CellsListToAddTo, params WorldMapTileType[] DataToMatch)
    {
        return SetStampCellDistanceFromCoordinate(GetTile(StartingCell, XOffset, YOffset), Distance, CellsListToAddTo, DataToMatch);
    }
    /// <summary>
    /// Stamps Distance into an unvisited matching cell, appends the cell to the list and returns
    /// whether it did. A null cell, a cell that already has a distance (WorkingInt 0 or more) or a
    /// cell of type None is refused. WorkingInt therefore doubles as the visited mark, and callers
    /// must reset it to -1 beforehand.
    /// </summary>
    private bool SetStampCellDistanceFromCoordinate(WorldMapCell Cell, int Distance, List<WorldMapCell> CellsListToAddTo, params WorldMapTileType[] DataToMatch)
    {
        if (Cell == null)
            return false;
        if (Cell.WorkingInt >= 0)
            return false;
        if (Cell.Variable == WorldMapTileType.None)
            return false;
        bool match = false;
        for (int i = 0; i < DataToMatch.Length; i++)
        {
            if (DataToMatch[i] == Cell.Variable)
            {
                match = true;
                break;
            }
        }
        if (!match)
            return false;
        Cell.WorkingInt = Distance;
        CellsListToAddTo.Add(Cell);
        return true;
    }

    /// <summary>
    /// Writes breadth-first distances into WorkingInt over the connected cells of the given types,
    /// with the first ring around StartingCell at 1. It uses and empties the static workingCells.
    /// With ClearPriorWorkingInts false, cells still holding an earlier distance count as visited
    /// and block the spread.
    /// </summary>
    private void FindDistanceBetweenContiguousPoints(WorldMapCell StartingCell, bool ClearPriorWorkingInts, params WorldMapTileType[] DataToMatch)
    {
        WorldMapCell WorldMapCell;
        if (ClearPriorWorkingInts)
        {
            for (int j = 0; j < MapCellList.Count; j++)
            {
                WorldMapCell = MapCellList[j];
                if (WorldMapCell.WorkingInt >= 0)
                    WorldMapCell.WorkingInt = -1;
            }
        }


        int DistanceForThisStamp = 1;
        workingCells.Clear();
        workingCells.Add(StartingCell);
        int CellsSet = 1;
        while (CellsSet > 0)
        {
            CellsSet = 0;
            // Walking the list downward while removing each entry keeps newly stamped cells out of
            // this pass, since they are appended past the current index. Each pass therefore
            // expands exactly one ring. Example: pass one stamps the start's four matching
            // neighbours with 1; pass two removes those four and stamps their unvisited matching
            // neighbours with 2.
            for (int j = workingCells.Count - 1; j >= 0; j--)
            {
                WorldMapCell = workingCells[j];
                workingCells.RemoveAt(j);

                if (SetStampCellDistanceFromCoordinate(WorldMapCell.CellAbove, DistanceForThisStamp, workingCells, DataToMatch))
                    CellsSet++;
                if (SetStampCellDistanceFromCoordinate(WorldMapCell.CellBelow, DistanceForThisStamp, workingCells, DataToMatch))
                    CellsSet++;
                if (SetStampCellDistanceFromCoordinate(WorldMapCell.CellToLeft, DistanceForThisStamp, workingCells, DataToMatch))
                    CellsSet++;
                if (SetStampCellDistanceFromCoordinate(WorldMapCell.CellToRight, DistanceForThisStamp, workingCells, DataToMatch))
                    CellsSet++;
            }
            // The loop stops after a pass that stamps nothing. By then every entry has been
            // removed, so workingCells is left empty.
            DistanceForThisStamp++;
        }
    }



    /// <summary>
    /// Multi-source version: every cell already in workingCells is a source at distance 0, whatever
    /// its type, and the rings grow from all of them at once. WorkingInt values elsewhere are not
    /// reset here, so any cell still at 0 or more from earlier work counts as already visited.
    /// </summary>
    private void FindDistancesFromWorkingCells(params WorldMapTileType[] DataToMatch)
    {
        WorldMapCell WorldMapCell;
        for (int j = 0; j < workingCells.Count; j++)
        {
            WorldMapCell = workingCells[j];
            WorldMapCell.WorkingInt = 0;
        }
        int DistanceForThisStamp = 1;
        int CellsSet = 1;
        while (CellsSet > 0)
        {
            CellsSet = 0;
            for (int j = workingCells.Count - 1; j >= 0; j--)
            {
                WorldMapCell = workingCells[j];
                workingCells.RemoveAt(j);

                if (SetStampCellDistanceFromCoordinate(WorldMapCell.CellAbove, DistanceForThisStamp, workingCells, DataToMatch))
                    CellsSet++;
                if (SetStampCellDistanceFromCoordinate(WorldMapCell.CellBelow, DistanceForThisStamp, workingCells, DataToMatch))
                    CellsSet++;
                if (SetStampCellDistanceFromCoordinate(WorldMapCell.CellToLeft, DistanceForThisStamp, workingCells, DataToMatch))
                    CellsSet++;
                if (SetStampCellDistanceFromCoordinate(WorldMapCell.CellToRight, DistanceForThisStamp, workingCells, DataToMatch))
                    CellsSet++;
            }
            DistanceForThisStamp++;
        }
    }

    /// <summary>
    /// Replaces workingCells with every cell of the given types, in MapCellList order; the result
    /// can serve as the sources for FindDistancesFromWorkingCells.
    /// </summary>
    private void FindAllTilesOfTypes(params WorldMapTileType[] DataTypes)
    {
        workingCells.Clear();
        WorldMapCell Cell;
        for (int i = 0; i < MapCellList.Count; i++)
        {
            Cell = MapCellList[i];
            if (TileMatches(Cell, DataTypes))
                workingCells.Add(Cell);
        }
    }
    #endregion
    #region actual map assembly
    /// <summary>
    /// Runs the whole generation for one seed: a fixed 3x3 start, then ten phases, then warp
    /// thinning and cleanup. The phases run in the fixed order written here, but the steps inside a
    /// phase run in random order. Later phases therefore grow around the terrain of earlier ones.
    /// </summary>
    public void FillMap(int RandomSeed)
    {
        // Kept for the duplicate-tile exception message.
        LastRandomSeed = RandomSeed;
        SetStatus("");

        // Step order, tile choice and placement all draw from this one generator, in one fixed
        // sequence for a given seed. Adding, removing or reordering any draw changes every choice
        // made after it.
        MersenneTwister MapRandom = InitializeRandom(RandomSeed);

        // The keep goes in first at (0,0), so that point is always occupied. The search helpers
        // rely on this when they return ZenmevelPoint.ZeroZeroPoint to mean "no free spot found":
        // a real blank point can never be (0,0).
        CreateTileByIndex(0, 0, WorldMapTileType.EvilOverlordsKeep);
        // The eight shacks fill the ring around the keep, so the keep at index 0 starts with all
        // four sides occupied, and the first blob must seed from a shack's blank side.
        CreateTileByIndex(-1, -1, WorldMapTileType.GrasslandShacks);
        CreateTileByIndex(-1, 0, WorldMapTileType.GrasslandShacks);
        CreateTileByIndex(-1, 1, WorldMapTileType.GrasslandShacks);
        CreateTileByIndex(0, -1, WorldMapTileType.GrasslandShacks);
        CreateTileByIndex(0, 1, WorldMapTileType.GrasslandShacks);
        CreateTileByIndex(1, 1, WorldMapTileType.GrasslandShacks);
        CreateTileByIndex(1, -1, WorldMapTileType.GrasslandShacks);
        CreateTileByIndex(1, 0, WorldMapTileType.GrasslandShacks);

        // Searches may seed from any cell; only the thawing step narrows this later.
        AllowedStartingSearchIndex = 0;
        // Phase 0 is a single grassland blob, run on its own so that it is in place before every
        // later phase.
        QueueWorldMapSteps(WorldMapStep.Phase0_BigGrasslandsBatch1);

        ExecuteQueuedWorldMapSteps(MapRandom);

        // Each phase's steps are queued together, then the following ExecuteQueuedWorldMapSteps
        // call runs them in a random order.
        QueueWorldMapSteps(WorldMapStep.Phase1_BigGrasslandsBatch2,
            WorldMapStep.Phase1_BigDesertBatch1,
            WorldMapStep.Phase1_BigDesertBatch2,
            WorldMapStep.Phase1_SmallJunkyardBatch,
            WorldMapStep.Phase1_BigAbandonedTownBatch1,
            WorldMapStep.Phase1_BigAbandonedTownBatch2);

        ExecuteQueuedWorldMapSteps(MapRandom);

        QueueWorldMapSteps(WorldMapStep.Phase2_BigSwampBatch1WithIvoryTower,
            WorldMapStep.Phase2_BigSwampBatch2,
            WorldMapStep.Phase2_BigOceanShallowsBatch1,
            WorldMapStep.Phase2_BigOceanShallowsBatch2);

        ExecuteQueuedWorldMapSteps(MapRandom);

        QueueWorldMapSteps(WorldMapStep.Phase3_AmplifierTowerDesertBatch,
            WorldMapStep.Phase3_BlobAndLineOfTheDeepTown);

        ExecuteQueuedWorldMapSteps(MapRandom);

        QueueWorldMapSteps(WorldMapStep.Phase4_GiantOceanShallowsBatch1,
            WorldMapStep.Phase4_GiantOceanShallowsBatch2,
            WorldMapStep.Phase4_GiantGrasslandsBatch1WithChateau,
            WorldMapStep.Phase4_GiantGrasslandsBatch2WithCityHall,
            WorldMapStep.Phase4_GiantDesertBatch1WithAmplifierTower,
            WorldMapStep.Phase4_GiantDesertBatch2WithAmplifierTower,
            WorldMapStep.Phase4_GiantAbandonedTownBatch1,
            WorldMapStep.Phase4_GiantAbandonedTownBatch2,
            WorldMapStep.Phase4_GiantSwampBatch1WithIvoryTower,
            WorldMapStep.Phase4_GiantSwampBatch2WithIvoryTower,
            WorldMapStep.Phase4_BigCraggyHighlandsBatch1,
            WorldMapStep.Phase4_BigCraggyHighlandsBatch2WithColdDisperal,
            WorldMapStep.Phase4_BigJunkyardBatch2WithRoboticResearchFacility);

        ExecuteQueuedWorldMapSteps(MapRandom);

        // Phase 5 holds the thawing step, which moves AllowedStartingSearchIndex past all earlier
        // cells. The Phase 6 steps, and any Phase 5 step drawn after it, seed only from cells
        // added from that point on.
        QueueWorldMapSteps(WorldMapStep.Phase5_AmplifierTowerDesertBatch,
            WorldMapStep.Phase5_BlobAndLineOfThawingTowers);

        ExecuteQueuedWorldMapSteps(MapRandom);

        QueueWorldMapSteps(WorldMapStep.Phase6_GiantIceAgeBatchWithHeatDispersal,
            WorldMapStep.Phase6_BlobOfTheDeep,
            WorldMapStep.Phase6_GiantEvergreenForestBatch1,
            WorldMapStep.Phase6_GiantEvergreenForestBatch2,
            WorldMapStep.Phase6_GiantDeciduousForestBatch1,
            WorldMapStep.Phase6_GiantDeciduousForestBatch2WithMagicFocalTower);

        ExecuteQueuedWorldMapSteps(MapRandom);

        // Phase 7's only step resets AllowedStartingSearchIndex to 0, so Phases 8 and 9 can seed
        // anywhere again.
        QueueWorldMapSteps(WorldMapStep.Phase7_BlobAndLineOfLavaTowers);

        ExecuteQueuedWorldMapSteps(MapRandom);

        QueueWorldMapSteps(WorldMapStep.Phase8_GiantThawingBatch1WithMilitaryIndustrialComplex,
            WorldMapStep.Phase8_GiantThawingBatch2WithMilitaryIndustrialComplex,
            WorldMapStep.Phase8_BigCraggyHighlandsBatch1WithStratosphericCitadel,
            WorldMapStep.Phase8_BigCraggyHighlandsBatch2WithStratosphericCitadel,
            WorldMapStep.Phase8_GiantSwampBatch1WithIvoryTower,
            WorldMapStep.Phase8_GiantSwampBatch2WithIvoryTower,
            WorldMapStep.Phase8_GiantBlobOfTheDeep,
            WorldMapStep.Phase8_BigJunkyardBatch1WithRoboticResearchFacility,
            WorldMapStep.Phase8_BigJunkyardBatch2WithRoboticResearchFacility,
            WorldMapStep.Phase8_BigJunkyardBatch3WithRoboticResearchFacility,
            WorldMapStep.Phase8_GiantAbandonedTownWithWarehouses);

        ExecuteQueuedWorldMapSteps(MapRandom);

        // Phase 9 adds small clusters, each placed as one blob from a seed point found by the
        // allowed search.
        QueueWorldMapSteps(WorldMapStep.Phase9_AbandonedTownOutlier1,
            WorldMapStep.Phase9_AbandonedTownOutlier2,
            WorldMapStep.Phase9_DesertTownOutlier1,
            WorldMapStep.Phase9_DesertTownOutlier2,
            WorldMapStep.Phase9_DesertTownOutlier3,
            WorldMapStep.Phase9_DesertTownOutlier4,
            WorldMapStep.Phase9_OceanShallowsTownOutlier1,
            WorldMapStep.Phase9_OceanShallowsTownOutlier2,
            WorldMapStep.Phase9_IceAgeTownOutlier1,
            WorldMapStep.Phase9_IceAgeTownOutlier2,
            WorldMapStep.Phase9_GrasslandsOutlier1,
            WorldMapStep.Phase9_GrasslandsOutlier2,
            WorldMapStep.Phase9_TheDeepOutlier1,
            WorldMapStep.Phase9_TheDeepOutlier2);

        ExecuteQueuedWorldMapSteps(MapRandom);

        // Warp thinning must run before CleanUpAllOldData, because its distance rings follow the
        // neighbour links that the cleanup sets to null.
        RemoveWarpPointsThatAreTooClose(MapRandom);
        // Remove the chance to get two warp points next to one another
        CleanUpAllOldData();
    }

    /// <summary>
    /// Reverts warps that sit too close to another warp. Warps are drawn in random order, and a
    /// ring search over placed cells reaches out to distance 6 from each one. If it meets another
    /// warp still flagged in WorkingBool, the drawn warp becomes its base terrain and loses its
    /// flag; kept warps stay flagged and block later ones. Example: for warps A and B four steps
    /// apart, whichever is drawn first sees the other at distance 4 and reverts, and the second
    /// then finds no flagged warp and stays.
    /// </summary>
    public void RemoveWarpPointsThatAreTooClose(MersenneTwister MapRandom)
    {
        workingCells.Clear();
        WorldMapCell Cell;
        for (int i = 0; i < MapCellList.Count; i++)
        {
            Cell = MapCellList[i];
            // WorkingBool now marks live warps. Every cell is overwritten, so values left over
            // from earlier helpers cannot count as warps.
            Cell.WorkingBool = IsWarpPoint(Cell.Variable);
            if (Cell.WorkingBool)
                workingCells.Add(Cell);
        }

        int CurrentIndex = 0;
        WorldMapCell CentermostWarpTile;
        bool ReturnWarpToRegularFunction = false;
        while (workingCells.Count > 0)
        {
            // Each warp is drawn once and leaves the candidates whether it is kept or reverted.
            CurrentIndex = MapRandom.Next(0, workingCells.Count);
            CentermostWarpTile = workingCells[CurrentIndex];
            workingCells.RemoveAt(CurrentIndex);
            ReturnWarpToRegularFunction = false;
            // WorkingInt is fully reset before each search; otherwise the previous search's rings
            // would count as visited.
            for (int i = 0; i < MapCellList.Count; i++)
            {
                Cell = MapCellList[i];
                Cell.WorkingInt = -1;
            }
            CentermostWarpTile.WorkingInt = 0;
            // Ring j stamps j+1, so with j from 0 to 5 the search reaches distance 6 from the
            // drawn warp. Distance is counted in four-neighbour steps through placed cells only,
            // so blank coordinates stop the spread.
            for (int j = 0; j < 6 && !ReturnWarpToRegularFunction; j++)
            {
                for (int i = 0; i < MapCellList.Count; i++)
                {
                    Cell = MapCellList[i];
                    if (Cell.WorkingInt >= 0)
                        continue;
                    // A cell joins ring j+1 when any neighbour is exactly in ring j. Cells stamped
                    // j+1 earlier in this same scan do not spread until the next j.
                    if ((Cell.CellAbove != null && Cell.CellAbove.WorkingInt == j) ||
                        (Cell.CellBelow != null && Cell.CellBelow.WorkingInt == j) ||
                        (Cell.CellToLeft != null && Cell.CellToLeft.WorkingInt == j) ||
                        (Cell.CellToRight != null && Cell.CellToRight.WorkingInt == j))
                    {
                        Cell.WorkingInt = j + 1;
                        // The drawn warp itself has WorkingInt 0 and is skipped above, so it never
                        // detects itself.
                        if (Cell.WorkingBool)
                        {
                            ReturnWarpToRegularFunction = true;
                            break;
                        }
                    }
                }
            }
            // Only the drawn warp changes; the warp it found keeps its type and flag.
            if (ReturnWarpToRegularFunction)
            {
                CentermostWarpTile.Variable = TranslateWarpPointToRegularTile(CentermostWarpTile.Variable);
                CentermostWarpTile.WorkingBool = false;
            }
        }
    }

    /// <summary>
    /// Lists every tile type treated as a warp point; both warp thinning and the cleanup tally use
    /// it. A new warp type needs a case here and one in TranslateWarpPointToRegularTile.
    /// </summary>
    public bool IsWarpPoint(WorldMapTileType TileType)
    {
        switch (TileType)
        {
            case WorldMapTileType.WarpOldFarmstead:
            case WorldMapTileType.WarpDesertFissure:
            case WorldMapTileType.WarpRedfordCastleTown:
            case WorldMapTileType.WarpOceanOverlook:
            case WorldMapTileType.WarpSeasideWreck:
            case WorldMapTileType.WarpChateauGrounds:
            case WorldMapTileType.WarpCityHallPark:
            case WorldMapTileType.WarpDesertTombs:
            case WorldMapTileType.WarpAridExpanse:
            case WorldMapTileType.WarpElkmireCastleTown:
            case WorldMapTileType.WarpOakwellCastleTown:
            case WorldMapTileType.WarpColdDispersalFoothills:
            case WorldMapTileType.WarpRoboticInfantryBarracks:
            case WorldMapTileType.WarpArmoredCommandoStorehouse:
            case WorldMapTileType.WarpPharaohsDoorstep:
            case WorldMapTileType.WarpMilitaryGatehouse:
            case WorldMapTileType.WarpIceCave:
            case WorldMapTileType.WarpAbandonedTheatre:
            case WorldMapTileType.WarpMagicInternistsShop:
            case WorldMapTileType.WarpFiringRange:
            case WorldMapTileType.WarpMunitionsDepot:
            case WorldMapTileType.WarpTelosCitadel:
            case WorldMapTileType.WarpOnticCitadel:
            case WorldMapTileType.WarpKadenMire:
            case WorldMapTileType.WarpEllesFen:
            case WorldMapTileType.WarpDistantWarehouseDistrict:
            case WorldMapTileType.WarpMobileBattlerColdStorage:
            case WorldMapTileType.WarpDefensiveFrame:
            case WorldMapTileType.WarpWarsuitManufactory:
                return true;
            default:
                return false;
        }
    }
    /// <summary>
    /// Maps each warp type to the terrain it reverts to when thinned out. Any type without a case
    /// comes back unchanged, warp or not, so a warp type listed in IsWarpPoint but missing here
    /// would keep its warp type after reverting.
    /// </summary>
    public WorldMapTileType TranslateWarpPointToRegularTile(WorldMapTileType TileType)
    {
        switch (TileType)
        {
            case WorldMapTileType.WarpOldFarmstead: return WorldMapTileType.Grassland;
            case WorldMapTileType.WarpDesertFissure: return WorldMapTileType.Desert;
            case WorldMapTileType.WarpRedfordCastleTown: return WorldMapTileType.Swamp;
            case WorldMapTileType.WarpOceanOverlook: return WorldMapTileType.OceanShallows;
            case WorldMapTileType.WarpSeasideWreck: return WorldMapTileType.OceanShallows;
            case WorldMapTileType.WarpChateauGrounds: return WorldMapTileType.Grassland;
            case WorldMapTileType.WarpCityHallPark: return WorldMapTileType.Grassland;
            case WorldMapTileType.WarpDesertTombs: return WorldMapTileType.Desert;
            case WorldMapTileType.WarpAridExpanse: return WorldMapTileType.Desert;
            case WorldMapTileType.WarpElkmireCastleTown: return WorldMapTileType.Swamp;
            case WorldMapTileType.WarpOakwellCastleTown: return WorldMapTileType.Swamp;
            case WorldMapTileType.WarpColdDispersalFoothills: return WorldMapTileType.CraggyHighlands;
            case WorldMapTileType.WarpRoboticInfantryBarracks: return WorldMapTileType.Junkyard;
            case WorldMapTileType.WarpArmoredCommandoStorehouse: return WorldMapTileType.Junkyard;
            case WorldMapTileType.WarpPharaohsDoorstep: return WorldMapTileType.Desert;
            case WorldMapTileType.WarpMilitaryGatehouse: return WorldMapTileType.ThawingForest;
            case WorldMapTileType.WarpIceCave: return WorldMapTileType.IceAgePlains;
            case WorldMapTileType.WarpAbandonedTheatre: return WorldMapTileType.EvergreenForest;
            case WorldMapTileType.WarpMagicInternistsShop: return WorldMapTileType.DeciduousForest;
            case WorldMapTileType.WarpFiringRange: return WorldMapTileType.ThawingForest;
            case WorldMapTileType.WarpMunitionsDepot: return WorldMapTileType.ThawingForest;
            case WorldMapTileType.WarpTelosCitadel: return WorldMapTileType.CraggyHighlands;
            case WorldMapTileType.WarpOnticCitadel: return WorldMapTileType.CraggyHighlands;
            case WorldMapTileType.WarpKadenMire: return WorldMapTileType.Swamp;
            case WorldMapTileType.WarpEllesFen: return WorldMapTileType.Swamp;
            case WorldMapTileType.WarpDistantWarehouseDistrict: return WorldMapTileType.AbandonedTownCityBlock;
            case WorldMapTileType.WarpMobileBattlerColdStorage: return WorldMapTileType.Junkyard;
            case WorldMapTileType.WarpDefensiveFrame: return WorldMapTileType.Junkyard;
            case WorldMapTileType.WarpWarsuitManufactory: return WorldMapTileType.Junkyard;
            default: return TileType;
        }
    }
    /// <summary>
    /// Counts selected tile types across the finished map and passes the tallies to SetStatus, one
    /// line per count. It then clears the scratch lists, resets the search index and cuts every
    /// neighbour link. After this, GetTile, the offset forms of TileMatches, the adjacency tests
    /// and the flood fills all see isolated cells, while GetTileByIndex still works.
    /// </summary>
    public void CleanUpAllOldData()
    {
        int LevelUpTowerCount = 0, BuildingsCount = 0, IvoryTowerCount = 0, RoboticResearchFacilityCount = 0, TheDeepGateCount = 0,
            DeepEvilOutpostCount = 0, EvilOutpostCount = 0, LargeFarm = 0, SwampCastles = 0, JunkyardShacks = 0, Warehouses = 0,
            Pyramids = 0, MagicFocalTower = 0, StratosphericCitadels = 0, AnccientAmplifierTower = 0, WarpCount = 0, TheDeepGates = 0;
        for (int i = 0; i < MapCellList.Count; i++)
        {
            WorldMapTileType TileType = MapCellList[i].Variable;
            switch (TileType)
            {
                case WorldMapTileType.LevelUpTower: LevelUpTowerCount++; break;
                case WorldMapTileType.IvoryTower: IvoryTowerCount++; break;
                case WorldMapTileType.RoboticResearchFacility: RoboticResearchFacilityCount++; break;

                case WorldMapTileType.IceAgeBuildings:
                case WorldMapTileType.DesertBuildings:
                case WorldMapTileType.OceanShallowsBuildings:
                case WorldMapTileType.AbandonedTownHomes:
                case WorldMapTileType.AbandonedTownFactory:
                case WorldMapTileType.AbandonedTownCityBlock:
                    BuildingsCount++;
                    break;

                // These three town and tower types are tallied together on the enemy impasses
                // line; TheDeepGate tiles are tallied separately on the deepGates line.
                case WorldMapTileType.LavaFlatsTowers:
                case WorldMapTileType.ThawingTowers:
                case WorldMapTileType.TheDeepTown:
                    TheDeepGateCount++;
                    break;

                case WorldMapTileType.IceAgeEvilOutpost:
                case WorldMapTileType.DesertEvilOutpost:
                case WorldMapTileType.JunkyardAbandonedRoboticFactory:
                case WorldMapTileType.LavaFlatsEvilOutpost:
                case WorldMapTileType.TheDeepEvilOutpost:
                    EvilOutpostCount++;
                    break;

                case WorldMapTileType.GrasslandFarmland: LargeFarm++; break;
                case WorldMapTileType.SwampCastle: SwampCastles++; break;
                case WorldMapTileType.JunkyardShacks: JunkyardShacks++; break;
                case WorldMapTileType.AbandonedTownWarehouses: Warehouses++; break;
                    
                case WorldMapTileType.DesertPyramid: Pyramids++; break;
                case WorldMapTileType.DeciduousForestMagicFocalTower: MagicFocalTower++; break;
                case WorldMapTileType.StratosphericCitadel: StratosphericCitadels++; break;
                case WorldMapTileType.AncientDesertAmplifierTower: AnccientAmplifierTower++; break;
                case WorldMapTileType.TheDeepGate: TheDeepGates++; break;
            }
            // This check sits outside the switch, so every warp tile is counted here even though
            // no case above matches it.
            if (IsWarpPoint(MapCellList[i].Variable))
                WarpCount++;
        }
        SetStatus(MapCellList.Count + " cells\n" + LevelUpTowerCount + " level-up towers\n" + BuildingsCount + " construction sites\n" + IvoryTowerCount + " ivory towers\n" +
        RoboticResearchFacilityCount + " Robotic research facilities\n" + TheDeepGateCount + " enemy impasses\n" + EvilOutpostCount + " enemy outposts\n" +
        LargeFarm + " large farms\n" + SwampCastles + " castles\n" + JunkyardShacks + " junkyard shacks\n" + Warehouses + " warehouses\n" + Pyramids + " pyramids\n" +
        MagicFocalTower + " magic focal towers\n" + StratosphericCitadels + " stratospheric citadels\n" + AnccientAmplifierTower + " ancient amplifier towers\n" +
        WarpCount + " warp points\n" + TheDeepGates + " deepGates\n");

        // The static scratch lists are cleared too, so they hold no cell references after
        // generation; CellsByGroupCopy is not cleared.
        workingCells.Clear();
        workingCells2.Clear();
        workingTilesAddedInThisOperation.Clear();
        AllowedStartingSearchIndex = 0;
        // Each cell clears its own four links, and every cell is visited, so no link between cells
        // remains anywhere.
        for (int i = 0; i < MapCellList.Count; i++)
        {
            WorldMapCell Cell = MapCellList[i];
            Cell.CellAbove = null;
            Cell.CellBelow = null;
            Cell.CellToLeft = null;
            Cell.CellToRight = null;
        }
        if (CellsByGroup != null)
            CellsByGroup.Clear();
    }

    /// <summary>
    /// Creates the seeded generator used by FillMap.
    /// </summary>
    private MersenneTwister InitializeRandom(int RandomSeed)
    {
        return new MersenneTwister(RandomSeed);
    }

    /// <summary>
    /// Picks a blank point beside an existing cell, in three tiers. First it tries the cell at
    /// AllowedStartingSearchIndex: if that cell has any blank side, one of those sides is picked at
    /// random. Otherwise a random index from AllowedStartingSearchIndex to the end is drawn, and
    /// cells are scanned from there to the end, then from AllowedStartingSearchIndex up to that
    /// index. The first cell with a blank side gives a random blank side, and cells before
    /// AllowedStartingSearchIndex are never used.
    /// </summary>
    public ZenmevelPoint FindNextRandomPointFromAllowedSearchStart(MersenneTwister Random)
    {
        workingPoints.Clear();
        // MapCellList must hold a cell at this index. The search index is only ever set to 0, or
        // to a cell count the list has already passed.
        WorldMapCell Cell = MapCellList[AllowedStartingSearchIndex];
        #region first, I check if the point within our hard-allowed range can make a point
        //I don't need to randomize this because this is only one, and if we can make a point at this
        //location it WILL need to be made.
        if (Cell.CellAbove == null)
            workingPoints.Add(Cell.PointAbove);
        if (Cell.CellBelow == null)
            workingPoints.Add(Cell.PointBelow);
        if (Cell.CellToLeft == null)
            workingPoints.Add(Cell.PointToLeft);
        if (Cell.CellToRight == null)
            workingPoints.Add(Cell.PointToRight);
        ZenmevelPoint PointToReturn;
        // With the index at 0 this cell is the keep, whose four sides are always filled by shacks,
        // so this tier finds nothing and the scans below decide.
        if (workingPoints.Count > 0)
        {
            PointToReturn = workingPoints[Random.Next(0, workingPoints.Count)];
            workingPoints.Clear();
            return PointToReturn;
        }
        #endregion
        #region second, if the allowed-zone points both all fill up, I flip this to any of the other nice
        //points, from the current point to the end
        int StartingDifferentZoneIndex = Random.Next(AllowedStartingSearchIndex, MapCellList.Count);

        for (int i = StartingDifferentZoneIndex; i < MapCellList.Count; i++)
        {
            Cell = MapCellList[i];
            if (Cell.CellAbove == null)
                workingPoints.Add(Cell.PointAbove);
            if (Cell.CellBelow == null)
                workingPoints.Add(Cell.PointBelow);
            if (Cell.CellToLeft == null)
                workingPoints.Add(Cell.PointToLeft);
            if (Cell.CellToRight == null)
                workingPoints.Add(Cell.PointToRight);
            if (workingPoints.Count > 0)
            {
                PointToReturn = workingPoints[Random.Next(0, workingPoints.Count)];
                workingPoints.Clear();
                return PointToReturn;
            }
        }
        #endregion
        #region ...and finally, if all of those fail, the previous nice points that were off limits before
        //can suffice.  There are no restrictions anymore (besides the fact that this will always return
        //a point now...
        for (int i = AllowedStartingSearchIndex; i < StartingDifferentZoneIndex; i++)
        {
            Cell = MapCellList[i];
            if (Cell.CellAbove == null)
                workingPoints.Add(Cell.PointAbove);
            if (Cell.CellBelow == null)
                workingPoints.Add(Cell.PointBelow);
            if (Cell.CellToLeft == null)
                workingPoints.Add(Cell.PointToLeft);
            if (Cell.CellToRight == null)
                workingPoints.Add(Cell.PointToRight);
            if (workingPoints.Count > 0)
            {
                PointToReturn = workingPoints[Random.Next(0, workingPoints.Count)];
                workingPoints.Clear();
                return PointToReturn;
            }
        }
        #endregion
        //return an "invalid" value -- in this context, this should never be hit.
        return ZenmevelPoint.ZeroZeroPoint;
    }
    /// <summary>
    /// Picks a blank point beside one of the current step's tiles. The scan starts at a random
    /// position in workingTilesAddedInThisOperation and wraps around to the beginning; the first
    /// tile with any blank side gives one of its blank sides at random. It returns (0,0) when none
    /// of the step's tiles has a blank side left, and callers read that as failure.
    /// </summary>
    public ZenmevelPoint FindNextRandomPointFromWorkingTilesAddedInThisOperation(MersenneTwister Random)
    {
        workingPoints.Clear();
        int StartingRandomIndex = Random.Next(0, workingTilesAddedInThisOperation.Count);
        WorldMapCell Cell = null;
        for (int i = StartingRandomIndex; i < workingTilesAddedInThisOperation.Count; i++)
        {
            Cell = workingTilesAddedInThisOperation[i];
            if (Cell.CellAbove == null)
                workingPoints.Add(Cell.PointAbove);
            if (Cell.CellBelow == null)
                workingPoints.Add(Cell.PointBelow);
            if (Cell.CellToLeft == null)
                workingPoints.Add(Cell.PointToLeft);
            if (Cell.CellToRight == null)
                workingPoints.Add(Cell.PointToRight);
            if (workingPoints.Count > 0)
            {
                ZenmevelPoint PointToReturn = workingPoints[Random.Next(0, workingPoints.Count)];
                workingPoints.Clear();
                return PointToReturn;
            }
        }
        // Wrap-around part, covering the tiles before the random start, so every step tile is
        // considered once.
        for (int i = 0; i < StartingRandomIndex; i++)
        {
            Cell = workingTilesAddedInThisOperation[i];
            if (Cell.CellAbove == null)
                workingPoints.Add(Cell.PointAbove);
            if (Cell.CellBelow == null)
                workingPoints.Add(Cell.PointBelow);
            if (Cell.CellToLeft == null)
                workingPoints.Add(Cell.PointToLeft);
            if (Cell.CellToRight == null)
                workingPoints.Add(Cell.PointToRight);
            if (workingPoints.Count > 0)
            {
                ZenmevelPoint PointToReturn = workingPoints[Random.Next(0, workingPoints.Count)];
                workingPoints.Clear();
                return PointToReturn;
            }
        }
        // Reached when no step tile has a blank side left.
        return ZenmevelPoint.ZeroZeroPoint;
    }
    /// <summary>
    /// Recomputes the bounding box of all cells in one pass over MapCellList.
    /// </summary>
    public void FindMinMaxTileXAndY()
    {
        // The map always contains the keep at (0,0), so the starting maxima of -1 are always
        // replaced; with an empty list the starting values would be written back unchanged.
        // Example: cells at X -3 and 5 give MinTileX -3 and MaxTileX 5.
        int MinTileXLocal = 100000, MaxTileXLocal = -1, MinTileYLocal = 100000, MaxTileYLocal = -1;
        WorldMapCell Cell;
        for (int i = 0; i < MapCellList.Count; i++)
        {
            Cell = MapCellList[i];
            if (Cell.X < MinTileXLocal)
                MinTileXLocal = Cell.X;
            if (Cell.X > MaxTileXLocal)
                MaxTileXLocal = Cell.X;
            if (Cell.Y < MinTileYLocal)
                MinTileYLocal = Cell.Y;
            if (Cell.Y > MaxTileYLocal)
                MaxTileYLocal = Cell.Y;
        }
        MinTileX = MinTileXLocal;
        MinTileY = MinTileYLocal;
        MaxTileX = MaxTileXLocal;
        MaxTileY = MaxTileYLocal;
    }

    /// <summary>
    /// Breadth-first search over grid coordinates, from StartingSearchPoint, for the nearest blank
    /// point touching a tile placed before the current step. Rings are expanded in a shuffled
    /// direction order, and occupied points are recorded in workingPoints so they are not tested
    /// again. New ring points are kept only inside the map's bounding box widened by one. Returns
    /// (0,0) when nothing qualifies within the test budget.
    /// </summary>
    public ZenmevelPoint FindNearestRandomPointNextToTilesButNotWorkingTilesAddedInThisOperation(MersenneTwister Random, ZenmevelPoint StartingSearchPoint)
    {
        FindMinMaxTileXAndY();
        workingPoints.Clear();
        workingPoints2.Clear();
        workingPoints3.Clear();
        // The start counts as already seen, and it alone forms the first ring.
        workingPoints.Add(StartingSearchPoint);
        workingPoints2.Add(StartingSearchPoint);
        workingDirections.Clear();
        workingDirections.Add(FourDirection.North);
        workingDirections.Add(FourDirection.South);
        workingDirections.Add(FourDirection.East);
        workingDirections.Add(FourDirection.West);
        // Configuration.Randomize is applied three times to the direction list with the shared
        // generator, so the choice between equally near points follows the seed.
        Configuration.Randomize<FourDirection>(workingDirections, Random);
        Configuration.Randomize<FourDirection>(workingDirections, Random);
        Configuration.Randomize<FourDirection>(workingDirections, Random);
        ZenmevelPoint Point, TestingPoint = ZenmevelPoint.ZeroZeroPoint;
        // This is a budget of tested points, not a distance: each failed test uses one unit, and
        // the search gives up once 100 are used. Example: the first ring costs up to 4 tests, and
        // the second ring up to 16 more.
        int MaxRadius = 100;
        while (MaxRadius > 0)
        {
            for (int j = 0; j < workingPoints2.Count; j++)
            {
                Point = workingPoints2[j];
                for (int i = 0; i < workingDirections.Count; i++)
                {
                    switch (workingDirections[i])
                    {
                        case FourDirection.North://North
                            TestingPoint = ZenmevelPoint.Create(Point.X, Point.Y - 1);
                            break;
                        case FourDirection.South://South
                            TestingPoint = ZenmevelPoint.Create(Point.X, Point.Y + 1);
                            break;
                        case FourDirection.East://East
                            TestingPoint = ZenmevelPoint.Create(Point.X + 1, Point.Y);
                            break;
                        case FourDirection.West://West
                            TestingPoint = ZenmevelPoint.Create(Point.X - 1, Point.Y);
                            break;
                    }
                    // Only the start and occupied points are recorded as seen, so a blank point
                    // that failed the test can be reached and tested again from another ring
                    // point.
                    if (workingPoints.Contains(TestingPoint))
                        continue;
                    if (PointIsBlankAndNextToTilesButNotWorkingTilesAddedInThisOperation(TestingPoint))
                    {
                        workingPoints.Clear();
                        workingPoints2.Clear();
                        workingPoints3.Clear();
                        return TestingPoint;
                    }
                    MaxRadius--;
                    // The box is refreshed at the start of every call. Any valid point touches an
                    // existing tile, so it lies within one tile of the box, and points outside it
                    // need not be expanded.
                    if (TestingPoint.X >= MinTileX - 1 && TestingPoint.X <= MaxTileX + 1 && TestingPoint.Y >= MinTileY - 1 && TestingPoint.Y <= MaxTileY + 1)
                        workingPoints3.Add(TestingPoint);
                    if (MaxRadius <= 0)
                        break;
                }
                if (MaxRadius <= 0)
                    break;
            }
            // The ring collected in workingPoints3 becomes the next frontier.
            workingPoints2.Clear();
            workingPoints2.AddRange(workingPoints3);
            workingPoints3.Clear();
        }
        return ZenmevelPoint.ZeroZeroPoint;
    }
    /// <summary>
    /// True when no cell occupies Point and at least one of its four neighbours exists and was
    /// placed before the current step. An occupied point is added to workingPoints, which the
    /// nearest-point search uses as its seen set. Example: blank (5,2) beside a grassland cell at
    /// (5,1) from an earlier step returns true; beside only this step's tiles it returns false.
    /// </summary>
    private bool PointIsBlankAndNextToTilesButNotWorkingTilesAddedInThisOperation(ZenmevelPoint Point)
    {
        WorldMapCell Cell = GetTileByIndex(Point.X, Point.Y);
        if (Cell != null)
        {
            workingPoints.Add(Point);
            return false;
        }
        Cell = GetTileByIndex(Point.X, Point.Y - 1);
        if (Cell != null)
        {
            if (!workingTilesAddedInThisOperation.Contains(Cell))
                return true;
        }
        Cell = GetTileByIndex(Point.X, Point.Y + 1);
        if (Cell != null)
        {
            if (!workingTilesAddedInThisOperation.Contains(Cell))
                return true;
        }
        Cell = GetTileByIndex(Point.X - 1, Point.Y);
        if (Cell != null)
        {
            if (!workingTilesAddedInThisOperation.Contains(Cell))
                return true;
        }
        Cell = GetTileByIndex(Point.X + 1, Point.Y);
        if (Cell != null)
        {
            if (!workingTilesAddedInThisOperation.Contains(Cell))
                return true;
        }
        return false;
    }
    /// <summary>
    /// True when Point is blank and at least two of its four neighbours were placed in the current
    /// step; it stops as soon as the second is found. Example: blank (3,2) with step tiles at (2,2)
    /// and (3,3) returns true, which lets the line pass fill the corner between two diagonal steps.
    /// </summary>
    private bool PointIsBlankAndNextToMultipleWorkingTilesAddedInThisOperation(ZenmevelPoint Point)
    {
        WorldMapCell Cell = GetTileByIndex(Point.X, Point.Y);
        if (Cell != null)
        {
            workingPoints.Add(Point);
            return false;
        }
        int Count = 0;
        Cell = GetTileByIndex(Point.X, Point.Y - 1);
        if (Cell != null)
        {
            if (workingTilesAddedInThisOperation.Contains(Cell))
                Count++;
        }
        if (Count > 1)
            return true;
        Cell = GetTileByIndex(Point.X, Point.Y + 1);
        if (Cell != null)
        {
            if (workingTilesAddedInThisOperation.Contains(Cell))
                Count++;
        }
        if (Count > 1)
            return true;
        Cell = GetTileByIndex(Point.X - 1, Point.Y);
        if (Cell != null)
        {
            if (workingTilesAddedInThisOperation.Contains(Cell))
                Count++;
        }
        if (Count > 1)
            return true;
        Cell = GetTileByIndex(Point.X + 1, Point.Y);
        if (Cell != null)
        {
            if (workingTilesAddedInThisOperation.Contains(Cell))
                Count++;
        }
        if (Count > 1)
            return true;
        return false;
    }

    /// <summary>
    /// Returns a random tile from among those deepest inside the current step's tiles. Tiles on the
    /// step's edge, with any neighbour missing or from another step, get depth 0; each pass then
    /// gives depth n to unvisited tiles touching depth n-1. Example: a 3x3 block stamps its eight
    /// outer tiles 0 and its centre 1, so the centre is returned. A thin line is all depth 0, so
    /// any of its tiles can be returned.
    /// </summary>
    public WorldMapCell FindCenterMostTileOfTilesAddedInThisOperation(MersenneTwister Random)
    {
        // The static workingCells is cleared and reused here, so any caller's contents are lost.
        workingCells.Clear();
        // Only the step's tiles are reset, because they are the only cells whose depth is read
        // below.
        for (int i = 0; i < workingTilesAddedInThisOperation.Count; i++)
            workingTilesAddedInThisOperation[i].WorkingInt = -1;
        WorldMapCell Cell = null;
        for (int i = 0; i < workingTilesAddedInThisOperation.Count; i++)
        {
            Cell = workingTilesAddedInThisOperation[i];
            // List.Contains is linear, so this edge test can cost four scans of the step list per
            // tile.
            if (Cell.CellAbove == null || Cell.CellBelow == null || Cell.CellToLeft == null || Cell.CellToRight == null ||
                !workingTilesAddedInThisOperation.Contains(Cell.CellAbove) ||
                !workingTilesAddedInThisOperation.Contains(Cell.CellBelow) ||
                !workingTilesAddedInThisOperation.Contains(Cell.CellToLeft) ||
                !workingTilesAddedInThisOperation.Contains(Cell.CellToRight))
                Cell.WorkingInt = 0;
        }
        int MaxWorkingInt = 0, CountSet = 1, CountChanged = 0;
        do
        {
            CountChanged = 0;
            for (int i = 0; i < workingTilesAddedInThisOperation.Count; i++)
            {
                Cell = workingTilesAddedInThisOperation[i];
                if (Cell.WorkingInt >= 0)
                    continue;
                // Neighbours are read without null checks, because a tile still unvisited after
                // the edge pass has all four neighbours present and inside the step. Only this
                // step's depths are therefore compared.
                if (Cell.CellAbove.WorkingInt == CountSet - 1 ||
                    Cell.CellBelow.WorkingInt == CountSet - 1 ||
                    Cell.CellToLeft.WorkingInt == CountSet - 1 ||
                    Cell.CellToRight.WorkingInt == CountSet - 1)
                {
                    Cell.WorkingInt = CountSet;
                    MaxWorkingInt = CountSet;
                    CountChanged++;
                }
            }
            // The loop ends after a pass that stamps nothing. MaxWorkingInt keeps the deepest
            // depth reached, or 0 when every tile is an edge tile.
            CountSet++;
        } while (CountChanged > 0);
        for (int i = 0; i < workingTilesAddedInThisOperation.Count; i++)
        {
            Cell = workingTilesAddedInThisOperation[i];
            if (Cell.WorkingInt == MaxWorkingInt)
                workingCells.Add(Cell);
        }
        // Ties among the deepest tiles are broken with the shared generator.
        WorldMapCell CellToReturn = workingCells[Random.Next(0, workingCells.Count)];
        workingCells.Clear();
        return CellToReturn;
    }

    /// <summary>
    /// Appends NumberCopies copies of the type; nothing is placed until a Transfer method drains
    /// the queue.
    /// </summary>
    public void AddTileTypesToQueue(int NumberCopies, WorldMapTileType Type)
    {
        for (int i = 0; i < NumberCopies; i++)
            queuedTileTypesToAdd.Add(Type);
    }
    /// <summary>
    /// Appends TotalToAdd copies of the type, the same result as AddTileTypesToQueue; the types get
    /// mixed when the transfer methods draw random queue indexes.
    /// </summary>
    public void AddRandomMixOfTileTypeToQueue(MersenneTwister Random, int TotalToAdd, WorldMapTileType Type)
    {
        for (int i = 0; i < TotalToAdd; i++)
            queuedTileTypesToAdd.Add(Type);
    }
    /// <summary>
    /// Places the queue as compact clusters. Each round seeds one tile at a point from the allowed
    /// search, then keeps adding tiles beside any tile placed in this step until the queue is empty
    /// or no step tile has a blank side. The step list includes tiles from earlier calls in the
    /// same step, so in the forest steps the forest blob grows around the town tiles placed just
    /// before it.
    /// </summary>
    public void TransferQueuedTypesToMapInBlob(MersenneTwister Random)
    {
        while (queuedTileTypesToAdd.Count > 0)
        {
            ZenmevelPoint StartingPoint = FindNextRandomPointFromAllowedSearchStart(Random);
            // The allowed search found no blank side; the remaining types stay in the queue for a
            // later step.
            if (StartingPoint == ZenmevelPoint.ZeroZeroPoint)
                return;
            TransferRandomQueuedTypeToTile(Random, StartingPoint);
            // A (0,0) from the step search makes TransferRandomQueuedTypeToTile place nothing and
            // ends this inner loop, so the outer loop seeds a fresh cluster from the allowed
            // search.
            while (queuedTileTypesToAdd.Count > 0 && StartingPoint != ZenmevelPoint.ZeroZeroPoint)
            {
                StartingPoint = FindNextRandomPointFromWorkingTilesAddedInThisOperation(Random);
                TransferRandomQueuedTypeToTile(Random, StartingPoint);
            }
        }
    }
    /// <summary>
    /// Places each queued type at its own point from the allowed search, without growing from this
    /// step's tiles, so the tiles land wherever that search picks across the map.
    /// </summary>
    public void TransferQueuedTypesToMapInScatteringAroundCenter(MersenneTwister Random)
    {
        while (queuedTileTypesToAdd.Count > 0)
        {
            ZenmevelPoint StartingPoint = FindNextRandomPointFromAllowedSearchStart(Random);
            if (StartingPoint == ZenmevelPoint.ZeroZeroPoint)
                return;
            TransferRandomQueuedTypeToTile(Random, StartingPoint);
        }
    }
    /// <summary>
    /// Places each queued type beside a random tile from the current step, so the result hugs the
    /// step's earlier tiles. Tiles placed here join the step list and can host the next ones. It
    /// stops, leaving the rest queued, when no step tile has a blank side.
    /// </summary>
    public void TransferQueuedTypesToMapInScatteringAroundWorkingTilesAddedInThisOperation(MersenneTwister Random)
    {
        while (queuedTileTypesToAdd.Count > 0)
        {
            ZenmevelPoint StartingPoint = FindNextRandomPointFromWorkingTilesAddedInThisOperation(Random);
            if (StartingPoint == ZenmevelPoint.ZeroZeroPoint)
                return;
            TransferRandomQueuedTypeToTile(Random, StartingPoint);
        }
    }
    /// <summary>
    /// Lays the queue as a winding line against older terrain. The first tile comes from the
    /// allowed search; each next one goes to the nearest blank point, from the previous tile, that
    /// touches a tile from before this step. Afterwards, blank corners touching two line tiles are
    /// filled with copies, so diagonal steps become connected.
    /// </summary>
    public void TransferQueuedTypesToMapInLongLine(MersenneTwister Random)
    {
        if (queuedTileTypesToAdd.Count <= 0)
            return;
        ZenmevelPoint StartingPoint = FindNextRandomPointFromAllowedSearchStart(Random);
        if (StartingPoint == ZenmevelPoint.ZeroZeroPoint)
            return;
        TransferRandomQueuedTypeToTile(Random, StartingPoint);
        ZenmevelPoint TransferPoint = StartingPoint;
        // Each failed nearest-point search uses one reset; the fourth failure hands the rest of
        // the queue to the blob method.
        int ResetsLeft = 4;
        while (queuedTileTypesToAdd.Count > 0)
        {
            // Searching from the previous tile keeps consecutive line tiles close together, and
            // requiring a neighbour from before this step keeps every line tile against older
            // terrain.
            StartingPoint = FindNearestRandomPointNextToTilesButNotWorkingTilesAddedInThisOperation(Random, TransferPoint);
            TransferRandomQueuedTypeToTile(Random, StartingPoint);
            TransferPoint = StartingPoint;
            if (StartingPoint == ZenmevelPoint.ZeroZeroPoint)
            {
                ResetsLeft--;
                if (ResetsLeft > 0)
                    StartingPoint = FindNextRandomPointFromAllowedSearchStart(Random);
                else
                {
                    //last straw, just blob these
                    workingTilesAddedInThisOperation.Clear();
                    StartingPoint = FindNextRandomPointFromAllowedSearchStart(Random);
                    // The step list has just been cleared, so this blob grows only from its own
                    // tiles, and the gap filling below sees only those.
                    TransferQueuedTypesToMapInBlob(Random);
                    break;
                }
            }
        }
        WorldMapCell RealCell;
        // Going downward means fill tiles, appended at the end, are not used as sources in this
        // pass, though they still count toward the two-neighbour test for later points. Fills are
        // copies and take nothing from the queue. Example: line tiles at (2,2) and (3,3) leave the
        // blank corner (3,2) touching both, so it gets the type of whichever of them is processed
        // first.
        for (int i = workingTilesAddedInThisOperation.Count - 1; i >= 0; i--)
        {
            RealCell = workingTilesAddedInThisOperation[i];
            // The null link is checked first, so an occupied coordinate, including one just
            // filled, is never created twice.
            if (RealCell.CellAbove == null && PointIsBlankAndNextToMultipleWorkingTilesAddedInThisOperation(RealCell.PointAbove))
                TransferCopyOfTileTypeQueuedTypeToTile(RealCell, RealCell.PointAbove);
            if (RealCell.CellBelow == null && PointIsBlankAndNextToMultipleWorkingTilesAddedInThisOperation(RealCell.PointBelow))
                TransferCopyOfTileTypeQueuedTypeToTile(RealCell, RealCell.PointBelow);
            if (RealCell.CellToLeft == null && PointIsBlankAndNextToMultipleWorkingTilesAddedInThisOperation(RealCell.PointToLeft))
                TransferCopyOfTileTypeQueuedTypeToTile(RealCell, RealCell.PointToLeft);
            if (RealCell.CellToRight == null && PointIsBlankAndNextToMultipleWorkingTilesAddedInThisOperation(RealCell.PointToRight))
                TransferCopyOfTileTypeQueuedTypeToTile(RealCell, RealCell.PointToRight);
        }
    }

    /// <summary>
    /// Creates a cell at Point from a randomly drawn queue entry, removes that entry and records
    /// the cell as part of the step. A (0,0) point or an empty queue places nothing, which the
    /// placement loops rely on to stop.
    /// </summary>
    public void TransferRandomQueuedTypeToTile(MersenneTwister Random, ZenmevelPoint Point)
    {
        if (Point == ZenmevelPoint.ZeroZeroPoint || queuedTileTypesToAdd.Count <= 0)
            return;
        int Index = Random.Next(0, queuedTileTypesToAdd.Count);
        WorldMapCell RealCell = CreateTileByIndex(Point.X, Point.Y, queuedTileTypesToAdd[Index]);
        queuedTileTypesToAdd.RemoveAt(Index);
        workingTilesAddedInThisOperation.Add(RealCell);
    }
    /// <summary>
    /// Places a copy of CellToCopy's type at Point for gap filling, drawing nothing from the queue
    /// or the generator.
    /// </summary>
    public void TransferCopyOfTileTypeQueuedTypeToTile(WorldMapCell CellToCopy, ZenmevelPoint Point)
    {
        if (Point == ZenmevelPoint.ZeroZeroPoint || CellToCopy == null)
            return;
        WorldMapCell RealCell = CreateTileByIndex(Point.X, Point.Y, CellToCopy.Variable);
        workingTilesAddedInThisOperation.Add(RealCell);
    }
    /// <summary>
    /// Changes the type of the step's deepest tile in place. The cell stays in the step list, so
    /// later scattering in the same step can grow beside it.
    /// </summary>
    public void ReplaceCenterMostTileOfTilesAddedInThisOperation(MersenneTwister Random, WorldMapTileType TileType)
    {
        WorldMapCell Cell = FindCenterMostTileOfTilesAddedInThisOperation(Random);
        if (Cell != null)
            Cell.Variable = TileType;
    }
    /// <summary>
    /// Appends steps for the next ExecuteQueuedWorldMapSteps call; a step queued twice runs twice.
    /// </summary>
    public void QueueWorldMapSteps(params WorldMapStep[] Steps)
    {
        queuedWorldMapStepsToExecute.AddRange(Steps);
    }
    /// <summary>
    /// Runs all queued steps in random order and clears the step tile list before each one, so
    /// every step tracks only its own tiles. The list is also left cleared at the end.
    /// </summary>
    public void ExecuteQueuedWorldMapSteps(MersenneTwister Random)
    {
        workingTilesAddedInThisOperation.Clear();
        while (queuedWorldMapStepsToExecute.Count > 0)
        {
            // Each draw picks one remaining step, so the order of a phase's steps depends on the
            // seed.
            int Index = Random.Next(0, queuedWorldMapStepsToExecute.Count);
            ExecuteWorldMapStep(Random, queuedWorldMapStepsToExecute[Index]);
            queuedWorldMapStepsToExecute.RemoveAt(Index);
            workingTilesAddedInThisOperation.Clear();
        }
    }
    /// <summary>
    /// Fills the queue with the step's tile types and places them. Some steps place in several
    /// stages, and their later stages grow from the step's earlier tiles.
    /// </summary>
    public void ExecuteWorldMapStep(MersenneTwister Random, WorldMapStep Step)
    {
        // Cell count before this step; only the thawing step uses it, to move
        // AllowedStartingSearchIndex to the first cell that step adds.
        int RegionsColored = MapCellList.Count;
        switch (Step)
        {
            // Nine tiles placed as one blob, the first terrain beyond the 3x3 start.
            case WorldMapStep.Phase0_BigGrasslandsBatch1:
                #region Grassland 1

                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.Grassland);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.GrasslandCavern);
                AddTileTypesToQueue(3, WorldMapTileType.GrasslandHomes);
                AddTileTypesToQueue(1, WorldMapTileType.GrasslandFarmland);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase1_BigGrasslandsBatch2:
                #region Grassland 2

                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.Grassland);
                AddTileTypesToQueue(2, WorldMapTileType.GrasslandGroves);
                AddTileTypesToQueue(3, WorldMapTileType.GrasslandShacks);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase1_BigDesertBatch1:
                #region Desert 1

                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.Desert);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.DesertCavern);
                AddTileTypesToQueue(5, WorldMapTileType.DesertBuildings);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase1_BigDesertBatch2:
                #region Desert 2

                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.Desert);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.DesertBuildings);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase1_SmallJunkyardBatch:
                #region Junkyard 1

                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.JunkyardShacks);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.Junkyard);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.JunkyardCavern);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase1_BigAbandonedTownBatch1:
                #region Abandoned Town 1

                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.AbandonedTownHomes);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.AbandonedTownFactory);
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.AbandonedTownCityBlock);
                AddTileTypesToQueue(1, WorldMapTileType.AbandonedTownWarehouses);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase1_BigAbandonedTownBatch2:
                #region Abandoned Town 2

                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.AbandonedTownHomes);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.AbandonedTownFactory);
                AddRandomMixOfTileTypeToQueue(Random, 5, WorldMapTileType.AbandonedTownCityBlock);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            // Two stages: three hovels as a blob, then swamp, cavern and ivory tower scattered
            // beside the hovels or beside each other.
            case WorldMapStep.Phase2_BigSwampBatch1WithIvoryTower:
                #region Swamp 1

                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.SwampHovels);
                TransferQueuedTypesToMapInBlob(Random);
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.Swamp);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.SwampCavern);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.IvoryTower);

                TransferQueuedTypesToMapInScatteringAroundWorkingTilesAddedInThisOperation(Random);
                #endregion
                break;
            // Seven tiles, including the castle and its warp, are blobbed together, then swamp and
            // cavern are scattered around them.
            case WorldMapStep.Phase2_BigSwampBatch2:
                #region Swamp 2
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.Swamp);

                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.SwampPagodas);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.SwampCastle);
                AddTileTypesToQueue(1, WorldMapTileType.WarpRedfordCastleTown);
                TransferQueuedTypesToMapInBlob(Random);

                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.Swamp);

                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.SwampCavern);

                TransferQueuedTypesToMapInScatteringAroundWorkingTilesAddedInThisOperation(Random);
                #endregion
                break;
            case WorldMapStep.Phase2_BigOceanShallowsBatch1:
                #region OceanShallows 1

                AddRandomMixOfTileTypeToQueue(Random, 6, WorldMapTileType.OceanShallows);
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.OceanShallowsBuildings);

                TransferQueuedTypesToMapInBlob(Random);

                #endregion
                break;
            // Queues nothing, so it only places types left in the queue by earlier steps; when
            // every earlier step placed its whole queue, it adds no tiles.
            case WorldMapStep.Phase2_BigOceanShallowsBatch2:
                #region OceanShallows 2

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase3_AmplifierTowerDesertBatch:
                #region Desert 3

                AddRandomMixOfTileTypeToQueue(Random, 6, WorldMapTileType.Desert);
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.DesertBuildings);

                AddTileTypesToQueue(1, WorldMapTileType.AncientDesertAmplifierTower);
                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            // Seven tiles as a blob, then seven more deep-town tiles as a line. The line's tiles
            // must touch terrain from before this step, so the line runs along older terrain
            // rather than only along this blob.
            case WorldMapStep.Phase3_BlobAndLineOfTheDeepTown:
                #region TheDeepTown
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.TheDeepTown);
                AddTileTypesToQueue(1, WorldMapTileType.TheDeepEvilOutpost);
                AddTileTypesToQueue(3, WorldMapTileType.TheDeepCavern);
                TransferQueuedTypesToMapInBlob(Random);

                AddRandomMixOfTileTypeToQueue(Random, 7, WorldMapTileType.TheDeepTown);
                TransferQueuedTypesToMapInLongLine(Random);
                #endregion
                break;
            case WorldMapStep.Phase4_GiantOceanShallowsBatch1:
                #region Ocean Shallows 4 Batch 1

                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.OceanShallows);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.OceanShallowsShips);
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.OceanShallowsBuildings);

                TransferQueuedTypesToMapInBlob(Random);

                #endregion
                break;
            case WorldMapStep.Phase4_GiantOceanShallowsBatch2:
                #region Ocean Shallows 4 Batch 2

                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.OceanShallows);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.OceanShallowsShips);
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.OceanShallowsBuildings);
                AddTileTypesToQueue(1, WorldMapTileType.LevelUpTower);

                TransferQueuedTypesToMapInBlob(Random);

                #endregion
                break;
            case WorldMapStep.Phase4_GiantGrasslandsBatch1WithChateau:
                #region Giant Grasslands 3a

                AddRandomMixOfTileTypeToQueue(Random, 5, WorldMapTileType.Grassland);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.GrasslandCavern);
                AddTileTypesToQueue(1, WorldMapTileType.GrasslandChateau);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase4_GiantGrasslandsBatch2WithCityHall:
                #region Giant Grasslands 3b

                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.Grassland);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.GrasslandCavern);
                AddTileTypesToQueue(4, WorldMapTileType.GrasslandGroves);
                AddTileTypesToQueue(1, WorldMapTileType.GrasslandCityHall);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase4_GiantDesertBatch1WithAmplifierTower:
                #region Giant desert 2a
                AddRandomMixOfTileTypeToQueue(Random, 6, WorldMapTileType.Desert);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.DesertCavern);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.DesertEvilOutpost);
                AddTileTypesToQueue(8, WorldMapTileType.DesertBuildings);
                AddTileTypesToQueue(1, WorldMapTileType.LevelUpTower);
                TransferQueuedTypesToMapInBlob(Random);

                #endregion
                break;
            case WorldMapStep.Phase4_GiantDesertBatch2WithAmplifierTower:
                #region Desert 3b
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.Desert);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.DesertEvilOutpost);
                AddTileTypesToQueue(3, WorldMapTileType.DesertBuildings);
                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase4_GiantAbandonedTownBatch1:
                #region Abandoned Town 3a
                AddRandomMixOfTileTypeToQueue(Random, 8, WorldMapTileType.AbandonedTownCityBlock);
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.AbandonedTownFactory);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.AbandonedTownHomes);
                AddTileTypesToQueue(1, WorldMapTileType.AbandonedTownWarehouses);
                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase4_GiantAbandonedTownBatch2:
                #region Abandoned Town 3b
                AddRandomMixOfTileTypeToQueue(Random, 8, WorldMapTileType.AbandonedTownCityBlock);
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.AbandonedTownFactory);
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.AbandonedTownHomes);
                AddTileTypesToQueue(1, WorldMapTileType.AbandonedTownWarehouses);
                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase4_GiantSwampBatch1WithIvoryTower:
                #region Swamp 3a
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.SwampPagodas);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.SwampCastle);

                TransferQueuedTypesToMapInBlob(Random);
                AddRandomMixOfTileTypeToQueue(Random, 6, WorldMapTileType.Swamp);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.SwampCavern);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.IvoryTower);

                TransferQueuedTypesToMapInScatteringAroundWorkingTilesAddedInThisOperation(Random);
                #endregion
                break;
            case WorldMapStep.Phase4_GiantSwampBatch2WithIvoryTower:
                #region Swamp 3b
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.Swamp);

                TransferQueuedTypesToMapInBlob(Random);
                AddRandomMixOfTileTypeToQueue(Random, 5, WorldMapTileType.SwampPagodas);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.SwampCastle);

                TransferQueuedTypesToMapInScatteringAroundWorkingTilesAddedInThisOperation(Random);
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.Swamp);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.SwampCavern);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.IvoryTower);
                AddTileTypesToQueue(1, WorldMapTileType.LevelUpTower);

                TransferQueuedTypesToMapInScatteringAroundWorkingTilesAddedInThisOperation(Random);
                #endregion
                break;
            case WorldMapStep.Phase4_BigCraggyHighlandsBatch1:
                #region Craggy Highlands 4a

                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.CraggyHighlands);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.CraggyHighlandsCavern);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase4_BigCraggyHighlandsBatch2WithColdDisperal:
                #region Craggy Highlands 4b

                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.CraggyHighlands);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.CraggyHighlandsCavern);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.ColdDispersalTransmissionTower);
                AddTileTypesToQueue(1, WorldMapTileType.WarpColdDispersalFoothills);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            // Eight robotic towers as a blob, the deepest of them turned into the research
            // facility, then one abandoned factory scattered beside the step's tiles.
            case WorldMapStep.Phase4_BigJunkyardBatch2WithRoboticResearchFacility:
                #region Junkyard 3
                AddRandomMixOfTileTypeToQueue(Random, 8, WorldMapTileType.JunkyardRoboticTowers);

                TransferQueuedTypesToMapInBlob(Random);

                ReplaceCenterMostTileOfTilesAddedInThisOperation(Random, WorldMapTileType.RoboticResearchFacility);

                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.JunkyardAbandonedRoboticFactory);

                TransferQueuedTypesToMapInScatteringAroundWorkingTilesAddedInThisOperation(Random);
                #endregion
                break;
            case WorldMapStep.Phase5_AmplifierTowerDesertBatch:
                #region Desert 4
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.Desert);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.DesertCavern);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.DesertEvilOutpost);

                AddTileTypesToQueue(1, WorldMapTileType.DesertPyramid);
                AddTileTypesToQueue(1, WorldMapTileType.DesertSalvageYard);
                AddTileTypesToQueue(1, WorldMapTileType.WarpPharaohsDoorstep);

                AddTileTypesToQueue(1, WorldMapTileType.AncientDesertAmplifierTower);
                AddTileTypesToQueue(1, WorldMapTileType.LevelUpTower);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            // Three stages: a thawing blob, then a second blob grown around it, then a line of 28
            // towers after the step list is cleared. Once cleared, both blobs count as older
            // terrain, so the line may run along them.
            case WorldMapStep.Phase5_BlobAndLineOfThawingTowers:
                #region thawing
                // Searches may seed from any cell while this step runs.
                AllowedStartingSearchIndex = 0;
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.ThawingTowers);
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.ThawingPlains);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.ThawingPlainsCavern);
                TransferQueuedTypesToMapInBlob(Random);

                AddRandomMixOfTileTypeToQueue(Random, 5, WorldMapTileType.ThawingTowers);
                AddRandomMixOfTileTypeToQueue(Random, 6, WorldMapTileType.ThawingForest);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.ThawingForestCavern);
                AddTileTypesToQueue(1, WorldMapTileType.LevelUpTower);
                AddTileTypesToQueue(1, WorldMapTileType.ThawingMilitaryIndustrialComplex);

                TransferQueuedTypesToMapInBlob(Random);

                //strong clearing
                workingTilesAddedInThisOperation.Clear();
                AddRandomMixOfTileTypeToQueue(Random, 28, WorldMapTileType.ThawingTowers);
                TransferQueuedTypesToMapInLongLine(Random);
                // Example: with 400 cells before this step and 460 after it, the index becomes
                // 400, so later steps seed from the first tile this step placed onward.
                if (MapCellList.Count > RegionsColored)
                    AllowedStartingSearchIndex = RegionsColored;//this means that small versions of the map after piece 17 will NOT freeze
                #endregion
                break;
            // A plains blob, then forest tiles and the ice-cave warp scattered beside it, then the
            // heat tower on its own, so the tower goes beside any of the step's tiles once all the
            // others are down.
            case WorldMapStep.Phase6_GiantIceAgeBatchWithHeatDispersal:
                #region ice age
                AddRandomMixOfTileTypeToQueue(Random, 8, WorldMapTileType.IceAgePlains);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.IceAgePlainsCavern);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.IceAgeEvilOutpost);
                AddRandomMixOfTileTypeToQueue(Random, 10, WorldMapTileType.IceAgeBuildings);
                AddTileTypesToQueue(1, WorldMapTileType.LevelUpTower);
                TransferQueuedTypesToMapInBlob(Random);

                AddRandomMixOfTileTypeToQueue(Random, 8, WorldMapTileType.IceAgeForest);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.IceAgeForestCavern);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.IceAgeEvilOutpost);
                AddRandomMixOfTileTypeToQueue(Random, 10, WorldMapTileType.IceAgeBuildings);
                AddTileTypesToQueue(1, WorldMapTileType.WarpIceCave);
                TransferQueuedTypesToMapInScatteringAroundWorkingTilesAddedInThisOperation(Random);

                AddTileTypesToQueue(1, WorldMapTileType.HeatDispersalTransmissionTower);
                TransferQueuedTypesToMapInScatteringAroundWorkingTilesAddedInThisOperation(Random);
                #endregion
                break;
            case WorldMapStep.Phase6_BlobOfTheDeep:
                #region OceanShallows 3
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.TheDeepTown);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.TheDeepCavern);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.TheDeepEvilOutpost);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.TheDeepGate);
                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            // Towns first as a blob, the forest blob grown around them, then the level-up tower
            // scattered beside any of the step's tiles.
            case WorldMapStep.Phase6_GiantEvergreenForestBatch1:
                #region EvergreenForest1
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.EvergreenForestTown);
                TransferQueuedTypesToMapInBlob(Random);

                AddRandomMixOfTileTypeToQueue(Random, 16, WorldMapTileType.EvergreenForest);
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.EvergreenForestCavern);
                TransferQueuedTypesToMapInBlob(Random);

                AddTileTypesToQueue(1, WorldMapTileType.LevelUpTower);
                TransferQueuedTypesToMapInScatteringAroundWorkingTilesAddedInThisOperation(Random);

                #endregion
                break;
            case WorldMapStep.Phase6_GiantEvergreenForestBatch2:
                #region EvergreenForest2
                AddRandomMixOfTileTypeToQueue(Random, 5, WorldMapTileType.EvergreenForestTown);
                TransferQueuedTypesToMapInBlob(Random);

                AddRandomMixOfTileTypeToQueue(Random, 17, WorldMapTileType.EvergreenForest);
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.EvergreenForestCavern);
                AddTileTypesToQueue(1, WorldMapTileType.LevelUpTower);
                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase6_GiantDeciduousForestBatch1:
                #region DeciduousForest1
                AddRandomMixOfTileTypeToQueue(Random, 6, WorldMapTileType.DeciduousForestTown);
                TransferQueuedTypesToMapInBlob(Random);

                AddRandomMixOfTileTypeToQueue(Random, 12, WorldMapTileType.DeciduousForest);
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.DeciduousForestCavern);
                AddTileTypesToQueue(1, WorldMapTileType.LevelUpTower);
                TransferQueuedTypesToMapInBlob(Random);

                #endregion
                break;
            case WorldMapStep.Phase6_GiantDeciduousForestBatch2WithMagicFocalTower:
                #region DeciduousForest2
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.DeciduousForestTown);
                TransferQueuedTypesToMapInBlob(Random);

                AddRandomMixOfTileTypeToQueue(Random, 10, WorldMapTileType.DeciduousForest);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.DeciduousForestCavern);
                AddTileTypesToQueue(1, WorldMapTileType.DeciduousForestMagicFocalTower);
                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            // Resets the search index to 0, lifting the thawing step's restriction for this step
            // and everything after it.
            case WorldMapStep.Phase7_BlobAndLineOfLavaTowers:
                #region lava
                AllowedStartingSearchIndex = 0;
                AddRandomMixOfTileTypeToQueue(Random, 8, WorldMapTileType.LavaFlatsTowers);
                AddRandomMixOfTileTypeToQueue(Random, 10, WorldMapTileType.LavaFlats);
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.LavaFlatsCavern);
                TransferQueuedTypesToMapInBlob(Random);

                AddTileTypesToQueue(1, WorldMapTileType.LevelUpTower);
                TransferQueuedTypesToMapInScatteringAroundWorkingTilesAddedInThisOperation(Random);
                #endregion
                break;
            case WorldMapStep.Phase8_GiantThawingBatch1WithMilitaryIndustrialComplex:
                #region thawing 3
                AddRandomMixOfTileTypeToQueue(Random, 10, WorldMapTileType.ThawingPlains);
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.ThawingPlainsCavern);
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.ThawingTowers);
                TransferQueuedTypesToMapInBlob(Random);

                AddRandomMixOfTileTypeToQueue(Random, 6, WorldMapTileType.ThawingForest);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.ThawingForestCavern);
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.ThawingTowers);

                AddTileTypesToQueue(1, WorldMapTileType.ThawingMilitaryIndustrialComplex);
                AddTileTypesToQueue(1, WorldMapTileType.LevelUpTower);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase8_GiantThawingBatch2WithMilitaryIndustrialComplex:
                #region thawing 4
                AddRandomMixOfTileTypeToQueue(Random, 7, WorldMapTileType.ThawingPlains);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.ThawingPlainsCavern);
                AddRandomMixOfTileTypeToQueue(Random, 10, WorldMapTileType.ThawingTowers);
                TransferQueuedTypesToMapInBlob(Random);

                AddRandomMixOfTileTypeToQueue(Random, 7, WorldMapTileType.ThawingForest);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.ThawingForestCavern);
                AddRandomMixOfTileTypeToQueue(Random, 10, WorldMapTileType.ThawingTowers);
                AddTileTypesToQueue(1, WorldMapTileType.ThawingMilitaryIndustrialComplex);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase8_BigCraggyHighlandsBatch1WithStratosphericCitadel:
                #region Craggy 5
                AddRandomMixOfTileTypeToQueue(Random, 8, WorldMapTileType.CraggyHighlands);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.CraggyHighlandsCavern);

                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.StratosphericCitadel);
                AddTileTypesToQueue(1, WorldMapTileType.WarpTelosCitadel);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase8_BigCraggyHighlandsBatch2WithStratosphericCitadel:
                #region Craggy 6
                AddRandomMixOfTileTypeToQueue(Random, 5, WorldMapTileType.CraggyHighlands);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.CraggyHighlandsCavern);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.StratosphericCitadel);
                AddTileTypesToQueue(1, WorldMapTileType.WarpOnticCitadel);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase8_GiantSwampBatch1WithIvoryTower:
                #region Swamp 4a

                AddRandomMixOfTileTypeToQueue(Random, 12, WorldMapTileType.Swamp);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.SwampCavern);

                AddTileTypesToQueue(1, WorldMapTileType.SwampBelltower);
                AddTileTypesToQueue(1, WorldMapTileType.IvoryTower);
                AddTileTypesToQueue(1, WorldMapTileType.LevelUpTower);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase8_GiantSwampBatch2WithIvoryTower:
                #region Swamp 4b

                AddRandomMixOfTileTypeToQueue(Random, 14, WorldMapTileType.Swamp);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.SwampCavern);

                AddTileTypesToQueue(1, WorldMapTileType.SwampBelltower);
                AddTileTypesToQueue(1, WorldMapTileType.IvoryTower);
                AddTileTypesToQueue(1, WorldMapTileType.LevelUpTower);

                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase8_GiantBlobOfTheDeep:
                #region OceanShallows 4
                AddRandomMixOfTileTypeToQueue(Random, 7, WorldMapTileType.TheDeepTown);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.TheDeepGate);
                AddTileTypesToQueue(1, WorldMapTileType.LevelUpTower);
                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            // Same pattern as the Phase 4 junkyard step, with nine towers and a larger scattered
            // fringe.
            case WorldMapStep.Phase8_BigJunkyardBatch1WithRoboticResearchFacility:
                #region Junkyard 4a

                AddRandomMixOfTileTypeToQueue(Random, 9, WorldMapTileType.JunkyardRoboticTowers);

                TransferQueuedTypesToMapInBlob(Random);

                ReplaceCenterMostTileOfTilesAddedInThisOperation(Random, WorldMapTileType.RoboticResearchFacility);

                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.JunkyardAbandonedRoboticFactory);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.JunkyardIndustrialTowers);
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.Junkyard);

                TransferQueuedTypesToMapInScatteringAroundWorkingTilesAddedInThisOperation(Random);
                #endregion
                break;
            case WorldMapStep.Phase8_BigJunkyardBatch2WithRoboticResearchFacility:
                #region Junkyard 4b

                AddRandomMixOfTileTypeToQueue(Random, 9, WorldMapTileType.JunkyardRoboticTowers);

                TransferQueuedTypesToMapInBlob(Random);

                ReplaceCenterMostTileOfTilesAddedInThisOperation(Random, WorldMapTileType.RoboticResearchFacility);

                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.JunkyardAbandonedRoboticFactory);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.JunkyardIndustrialTowers);
                AddRandomMixOfTileTypeToQueue(Random, 5, WorldMapTileType.Junkyard);

                TransferQueuedTypesToMapInScatteringAroundWorkingTilesAddedInThisOperation(Random);
                #endregion
                break;
            case WorldMapStep.Phase8_BigJunkyardBatch3WithRoboticResearchFacility:
                #region Junkyard 4c

                AddRandomMixOfTileTypeToQueue(Random, 9, WorldMapTileType.JunkyardRoboticTowers);

                TransferQueuedTypesToMapInBlob(Random);

                ReplaceCenterMostTileOfTilesAddedInThisOperation(Random, WorldMapTileType.RoboticResearchFacility);

                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.JunkyardAbandonedRoboticFactory);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.JunkyardIndustrialTowers);
                AddRandomMixOfTileTypeToQueue(Random, 8, WorldMapTileType.Junkyard);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.JunkyardCavern);

                TransferQueuedTypesToMapInScatteringAroundWorkingTilesAddedInThisOperation(Random);
                #endregion
                break;
            // Seventeen tiles, including a warp and a level-up tower, as one blob; warp thinning
            // can later turn the warp into a city block.
            case WorldMapStep.Phase8_GiantAbandonedTownWithWarehouses:
                #region Abandoned Town 4
                AddRandomMixOfTileTypeToQueue(Random, 8, WorldMapTileType.AbandonedTownCityBlock);
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.AbandonedTownHomes);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.AbandonedTownFactory);
                AddTileTypesToQueue(2, WorldMapTileType.AbandonedTownWarehouses);
                AddTileTypesToQueue(1, WorldMapTileType.WarpDistantWarehouseDistrict);
                AddTileTypesToQueue(1, WorldMapTileType.LevelUpTower);
                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase9_AbandonedTownOutlier1:
                #region Abandon Town 4
                AddRandomMixOfTileTypeToQueue(Random, 5, WorldMapTileType.AbandonedTownCityBlock);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.AbandonedTownFactory);
                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase9_AbandonedTownOutlier2:
                #region Abandon Town 5
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.AbandonedTownCityBlock);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.AbandonedTownFactory);
                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase9_DesertTownOutlier1:
                #region Desert Town 3
                AddRandomMixOfTileTypeToQueue(Random, 5, WorldMapTileType.DesertBuildings);
                AddTileTypesToQueue(1, WorldMapTileType.DesertPyramid);
                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase9_DesertTownOutlier2:
                #region Desert Town 4
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.DesertBuildings);
                AddTileTypesToQueue(1, WorldMapTileType.AncientDesertAmplifierTower);
                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase9_DesertTownOutlier3:
                #region Desert Town 4
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.DesertBuildings);
                AddTileTypesToQueue(1, WorldMapTileType.DesertPyramid);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.TheDeepGate);
                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase9_DesertTownOutlier4:
                #region Desert Town 5
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.DesertBuildings);
                AddTileTypesToQueue(1, WorldMapTileType.AncientDesertAmplifierTower);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.TheDeepGate);
                TransferQueuedTypesToMapInBlob(Random);
                #endregion
                break;
            case WorldMapStep.Phase9_OceanShallowsTownOutlier1:
                AddRandomMixOfTileTypeToQueue(Random, 5, WorldMapTileType.OceanShallowsBuildings);
                TransferQueuedTypesToMapInBlob(Random);
                break;
            case WorldMapStep.Phase9_OceanShallowsTownOutlier2:
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.OceanShallowsBuildings);
                TransferQueuedTypesToMapInBlob(Random);
                break;
            case WorldMapStep.Phase9_IceAgeTownOutlier1:
                AddRandomMixOfTileTypeToQueue(Random, 5, WorldMapTileType.IceAgeBuildings);
                TransferQueuedTypesToMapInBlob(Random);
                break;
            case WorldMapStep.Phase9_IceAgeTownOutlier2:
                AddRandomMixOfTileTypeToQueue(Random, 4, WorldMapTileType.IceAgeBuildings);
                TransferQueuedTypesToMapInBlob(Random);
                break;
            case WorldMapStep.Phase9_GrasslandsOutlier1:
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.Grassland);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.GrasslandHomes);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.GrasslandFarmland);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.TheDeepGate);
                TransferQueuedTypesToMapInBlob(Random);
                break;
            case WorldMapStep.Phase9_GrasslandsOutlier2:
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.Grassland);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.GrasslandShacks);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.GrasslandFarmland);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.TheDeepGate);
                TransferQueuedTypesToMapInBlob(Random);
                break;
            case WorldMapStep.Phase9_TheDeepOutlier1:
                AddRandomMixOfTileTypeToQueue(Random, 3, WorldMapTileType.Grassland);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.GrasslandChateau);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.TheDeepEvilOutpost);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.TheDeepGate);
                TransferQueuedTypesToMapInBlob(Random);
                break;
            case WorldMapStep.Phase9_TheDeepOutlier2:
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.Grassland);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.GrasslandChateau);
                AddRandomMixOfTileTypeToQueue(Random, 2, WorldMapTileType.TheDeepEvilOutpost);
                AddRandomMixOfTileTypeToQueue(Random, 1, WorldMapTileType.TheDeepGate);
                TransferQueuedTypesToMapInBlob(Random);
                break;
            // Every WorldMapStep value has a case above, so only a value cast from an integer
            // outside the enum reaches this throw.
            default:
                throw new Exception("Undefined world map step!");
        }
    }
    #endregion
    private void SetStatus(string Text)
    {
    }
    #region enums/structs
    /// <summary>
    /// Steps FillMap can queue. The phase prefix matches the batch each step is queued in, and the
    /// numeric order plays no part because each phase runs in random order. A value added here
    /// needs a case in ExecuteWorldMapStep, or running it throws.
    /// </summary>
    public enum WorldMapStep
    {
        Phase0_BigGrasslandsBatch1,
        Phase1_BigGrasslandsBatch2,
        Phase1_BigDesertBatch1,
        Phase1_BigDesertBatch2,
        Phase1_BigAbandonedTownBatch1,
        Phase1_BigAbandonedTownBatch2,
        Phase1_SmallJunkyardBatch,

        Phase2_BigSwampBatch1WithIvoryTower,
        Phase2_BigSwampBatch2,
        Phase2_BigOceanShallowsBatch1,
        Phase2_BigOceanShallowsBatch2,

        Phase3_AmplifierTowerDesertBatch,
        Phase3_BlobAndLineOfTheDeepTown,

        Phase4_GiantOceanShallowsBatch1,
        Phase4_GiantOceanShallowsBatch2,
        Phase4_GiantGrasslandsBatch1WithChateau,
        Phase4_GiantGrasslandsBatch2WithCityHall,
        Phase4_GiantDesertBatch1WithAmplifierTower,
        Phase4_GiantDesertBatch2WithAmplifierTower,
        Phase4_GiantAbandonedTownBatch1,
        Phase4_GiantAbandonedTownBatch2,
        Phase4_GiantSwampBatch1WithIvoryTower,
        Phase4_GiantSwampBatch2WithIvoryTower,
        Phase4_BigCraggyHighlandsBatch1,
        Phase4_BigCraggyHighlandsBatch2WithColdDisperal,
        Phase4_BigJunkyardBatch2WithRoboticResearchFacility,

        Phase5_AmplifierTowerDesertBatch,
        Phase5_BlobAndLineOfThawingTowers,

        Phase6_GiantIceAgeBatchWithHeatDispersal,
        Phase6_BlobOfTheDeep,
        Phase6_GiantEvergreenForestBatch1,
        Phase6_GiantEvergreenForestBatch2,
        Phase6_GiantDeciduousForestBatch1,
        Phase6_GiantDeciduousForestBatch2WithMagicFocalTower,

        Phase7_BlobAndLineOfLavaTowers,

        Phase8_GiantThawingBatch1WithMilitaryIndustrialComplex,
        Phase8_GiantThawingBatch2WithMilitaryIndustrialComplex,
        Phase8_BigCraggyHighlandsBatch1WithStratosphericCitadel,
        Phase8_BigCraggyHighlandsBatch2WithStratosphericCitadel,
        Phase8_GiantSwampBatch1WithIvoryTower,
        Phase8_GiantSwampBatch2WithIvoryTower,
        Phase8_GiantBlobOfTheDeep,
        Phase8_BigJunkyardBatch1WithRoboticResearchFacility,
        Phase8_BigJunkyardBatch2WithRoboticResearchFacility,
        Phase8_BigJunkyardBatch3WithRoboticResearchFacility,
        Phase8_GiantAbandonedTownWithWarehouses,

        Phase9_AbandonedTownOutlier1,
        Phase9_AbandonedTownOutlier2,
        Phase9_DesertTownOutlier1,
        Phase9_DesertTownOutlier2,
        Phase9_DesertTownOutlier3,
        Phase9_DesertTownOutlier4,
        Phase9_OceanShallowsTownOutlier1,
        Phase9_OceanShallowsTownOutlier2,
        Phase9_IceAgeTownOutlier1,
        Phase9_IceAgeTownOutlier2,
        Phase9_GrasslandsOutlier1,
        Phase9_GrasslandsOutlier2,
        Phase9_TheDeepOutlier1,
        Phase9_TheDeepOutlier2,
    }
    /// <summary>
    /// One map tile: its type, its coordinates, links to its four neighbours and scratch fields
    /// that the helpers overwrite. The neighbour coordinates are stored as points at creation, with
    /// Y-1 above and Y+1 below, so the searches can return blank sides directly.
    /// </summary>
    public class WorldMapCell
    {
        /// <summary>
        /// The tile type read by every match, tally and placement test; warp thinning and
        /// ReplaceCenterMostTileOfTilesAddedInThisOperation change it after placement.
        /// </summary>
        public WorldMapTileType Variable;
        public WorldMapTileType WorkingVariable = WorldMapTileType.None;
        /// <summary>
        /// Neighbour coordinates that the point searches return as blank sides when the matching
        /// link is null.
        /// </summary>
        public ZenmevelPoint PointAbove;
        public ZenmevelPoint PointBelow;
        public ZenmevelPoint PointToLeft;
        public ZenmevelPoint PointToRight;
        /// <summary>
        /// Marks live warps during warp thinning; TileHasWorkingBoolAsFalse also reads it.
        /// </summary>
        public bool WorkingBool = false;
        public bool HaveLayersBeenPlaced = false;
        /// <summary>
        /// -1 means not yet visited for the distance and depth searches; 0 or more is a distance or
        /// depth.
        /// </summary>
        public int WorkingInt = -1;
        /// <summary>
        /// -1 means ungrouped; the grouping passes treat any value of 0 or more as already visited.
        /// </summary>
        public int GroupNumber = -1;
        public int NumberToShow = -10;
        public int X = -1, Y = -1;
        /// <summary>
        /// Filled by AddCellToList and cleared by CleanUpAllOldData; null means no cell at that
        /// coordinate.
        /// </summary>
        public WorldMapCell CellAbove = null, CellBelow = null, CellToLeft = null, CellToRight = null;
        /// <summary>
        /// Private, so every cell is built by a factory that also fills the neighbour points.
        /// </summary>
        private WorldMapCell()
        {

        }
        /// <summary>
        /// Builds a cell of type None that is neither added to a list nor linked; distance stamping
        /// refuses None cells.
        /// </summary>
        public static WorldMapCell CreateEmpty(int X, int Y)
        {
            WorldMapCell Cell = new WorldMapCell();
            Cell.Variable = WorldMapTileType.None;
            Cell.X = X;
            Cell.Y = Y;
            Cell.SetPoints();
            return Cell;
        }
        /// <summary>
        /// Builds an unlinked cell; CreateTileByIndex then links it through AddCellToList.
        /// </summary>
        public static WorldMapCell Create(WorldMapTileType Variable, int X, int Y)
        {
            WorldMapCell CellToReturn = new WorldMapCell();
            CellToReturn.Variable = Variable;
            CellToReturn.X = X;
            CellToReturn.Y = Y;
            CellToReturn.SetPoints();
            return CellToReturn;
        }
        /// <summary>
        /// Example: a cell at (2,5) gets (2,4) above, (2,6) below, (1,5) to the left and (3,5) to
        /// the right.
        /// </summary>
        private void SetPoints()
        {
            PointAbove = ZenmevelPoint.Create(X, Y - 1);
            PointBelow = ZenmevelPoint.Create(X, Y + 1);
            PointToLeft = ZenmevelPoint.Create(X - 1, Y);
            PointToRight = ZenmevelPoint.Create(X + 1, Y);
        }
    }
    #endregion

    #region variables I won't use some of, but likely if we start using just 5 pieces for a small map, for instance...
    /// <summary>
    /// Seed of the latest FillMap call, read only by the duplicate-tile exception message.
    /// </summary>
    private int LastRandomSeed;
    /// <summary>
    /// Static scratch list filled by FillMatchingTilesAdjacentToInWorkingCells2 and cleared by
    /// CleanUpAllOldData; being static, it is shared by every generator instance.
    /// </summary>
    private static List<WorldMapCell> workingCells2 = new List<WorldMapCell>();
    /// <summary>
    /// Static scratch list shared by every generator instance. It serves the distance searches,
    /// tile-type collection, centre finding and warp thinning. Most of these clear it first;
    /// FindDistancesFromWorkingCells instead treats what it holds as its sources.
    /// </summary>
    private static List<WorldMapCell> workingCells = new List<WorldMapCell>();
    #endregion
}
