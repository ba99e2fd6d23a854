/*
 * Provides the grid primitives an interior-generation step uses to read, write and group the cells
 * of a chunk's stamp map. Cells are reached either by column and row through MapGrid and
 * MapGridIndexesByRow, or by walking CellToLeft/CellToRight/CellAbove/CellBelow links from a
 * starting cell; both paths yield null once they leave the grid. Unless forced with DefinitelySet,
 * the setters only fill cells still holding NotYetDefined, so whatever a pass writes first is kept
 * over later non-forced writes. Grouping methods flood-fill touching cells of chosen variables,
 * stamp each with a GroupNumber and list them in CellsByGroup, and queries such as
 * TileInLineMatchesUntilGroupNumberChanges read those numbers back. Range scans and replacements
 * assume MapGrid is stored row by row, with Y growing downward.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
	const int MONSTER_CLEAR_RADIUS = 5;
	
	/// <summary>
	/// Sentinel for an empty cell: the non-forced setters only write cells holding this value, and
	/// GetHasBeenDefined compares against it.
	/// </summary>
	public ChunkScriptVariable NotYetDefined;
	public ChunkScriptVariable EntitySeedAny;
	public ChunkScriptVariable EntityAndGroundBGSeedAny;
	public ChunkScriptVariable Special1;
	public ChunkScriptVariable Special2;
	public ChunkScriptVariable Special3;
	public ChunkScriptVariable Special4;
	public ChunkScriptVariable Special5;
	public ChunkScriptVariable Special6;
	public ChunkScriptVariable Special7;
	public ChunkScriptVariable Special8;
	public ChunkScriptVariable Special9;
	public ChunkScriptVariable Special0;
	public ChunkScriptVariable GraveDoubleJump;
	public ChunkScriptVariable GraveTripleJump;
	public ChunkScriptVariable GraveWaterDash;
	public ChunkScriptVariable GraveMinature;
	public ChunkScriptVariable ChasmWarningSign;
	public ChunkScriptVariable SliceConnectorHintNormal;
	public ChunkScriptVariable SliceConnectorHintMirrored;
	public ChunkScriptVariable EnemyFlyingSmall;
	public ChunkScriptVariable EnemyFlyingLarge;
	public ChunkScriptVariable EnemyWalkingSmall;
	public ChunkScriptVariable EnemyWalkingLarge;
	public ChunkScriptVariable EnemySwimmingSmall;
	public ChunkScriptVariable EnemySwimmingLarge;
	public ChunkScriptVariable EnemyCeilingClinger;
	public ChunkScriptVariable EnemyStationaryFloor;
	public ChunkScriptVariable EnemyStationaryFlying;
	public ChunkScriptVariable EnemyLeapingCrazy;
	public ChunkScriptVariable EnemyWallFloorCeilCrawler;
	public ChunkScriptVariable TreasureMediumRare;
	public ChunkScriptVariable WindstormGenerator;
	public ChunkScriptVariable ResistanceHidingSpot;
	public ChunkScriptVariable SpikeTrap;
	public ChunkScriptVariable Dangerfall;
	public ChunkScriptVariable BladeTrapVertical;
	public ChunkScriptVariable BladeTrapHorizontal;
	public ChunkScriptVariable FloatingMines;
	public ChunkScriptVariable DoorLeft;
	public ChunkScriptVariable DoorRight;
	public ChunkScriptVariable StaircaseUp;
	public ChunkScriptVariable StaircaseDown;
	public ChunkScriptVariable SecretPassageEntrance;
	public ChunkScriptVariable SecretPassageExit;
	public ChunkScriptVariable BackgroundWall;
	public ChunkScriptVariable Floor;
	public ChunkScriptVariable FloorDestructible;
	public ChunkScriptVariable FloorWithDoodads;
	public ChunkScriptVariable FloorAngledWithStairs;
	public ChunkScriptVariable GlassTransparent;
	public ChunkScriptVariable FloorWithHealth;
	public ChunkScriptVariable Blocks;
	public ChunkScriptVariable Crates;
	public ChunkScriptVariable CrateInWater;
	public ChunkScriptVariable InteriorLadder;
	public ChunkScriptVariable InteriorLadderWithNoBackground;
	public ChunkScriptVariable InteriorEntitySeedAny;
	public ChunkScriptVariable InteriorSpikeTrap;
	public ChunkScriptVariable InteriorHangingLamp;
	public ChunkScriptVariable InteriorSwitch;
	public ChunkScriptVariable InteriorNPC;
	public ChunkScriptVariable Ground;
	public ChunkScriptVariable AngledTopGround;
	public ChunkScriptVariable AngledTopGroundAndWater;
	public ChunkScriptVariable AngledTopGroundAndBackground;
	public ChunkScriptVariable AngledBottomGround;
	public ChunkScriptVariable AngledBottomGroundAndWater;
	public ChunkScriptVariable AngledBottomGroundAndBackground;
	public ChunkScriptVariable AngledTopBackground;
	public ChunkScriptVariable AngledBottomBackground;
	public ChunkScriptVariable OutdoorWorldMapEntrance;
	public ChunkScriptVariable GroundBackground;
	public ChunkScriptVariable WaterOrLava;
	public ChunkScriptVariable WaterOrLavaInaccessible;
	public ChunkScriptVariable UndergroundTopSolidPlatform;
	public ChunkScriptVariable WaterOrLavaTopSolidPlatform;
	public ChunkScriptVariable Building512;
	public ChunkScriptVariable Building1024;
	public ChunkScriptVariable Building2048;
	public ChunkScriptVariable BuildingSecretExit;
	/// <summary>
	/// Assigned to a throwaway cell that TileRangeAllMatches creates when a required neighbour lies
	/// outside the chunk, so the caller still gets a non-null failing cell.
	/// </summary>
	public ChunkScriptVariable ErrorOffSideOfChunk;
	

	private ChunkScriptStamp stamp;
	

	/// <summary>
	/// Returns true for any coordinate outside the width and height or outside MapGrid, so
	/// off-chunk positions read as already filled and callers do not try to fill them.
	/// </summary>
	private bool GetHasBeenDefined(int Col, int Row)
	{
		if (Col < 0
			|| Row < 0
			|| Col >= CurrentWidth
			|| Row >= CurrentHeight)
		{
			return true;
		}
		
		// Row start index plus column: if MapGridIndexesByRow[2] holds 20, column 3 of row 2 maps
		// to index 23.
		int index = MapGridIndexesByRow[Row] + Col;
		if (index < 0
			|| index >= MapGrid.Count)
		{
			return true;
		}
		
		return (MapGrid[index].Variable != NotYetDefined);
	}
	
	/// <summary>
	/// False when the offset walk leaves the grid, so an off-chunk neighbour never counts as being
	/// in the same group.
	/// </summary>
	private bool DoesTileMatchGroupNumber(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, int GroupNumber)
	{
		ChunkScriptStampCell tile = GetTile(StartingCell, XOffset, YOffset);
		if (tile == null)
		{
			return false;
		}
		
		return (tile.GroupNumber == GroupNumber);
	}

	/// <summary>
	/// Same bounds checks as GetHasBeenDefined, but returns null instead of a default answer; every
	/// index-based setter and matcher goes through here.
	/// </summary>
	private ChunkScriptStampCell GetTileByIndex(int Col, int Row)
	{
		if (Col < 0
		    || Row < 0
		    || Col >= CurrentWidth
		    || Row >= CurrentHeight)
		{
			return null;
		}
		
		int index = MapGridIndexesByRow[Row] + Col;
		if (index < 0
		    || index >= MapGrid.Count)
		{
			return null;
		}
		
		return MapGrid[index];
	}
	
	/// <summary>
	/// Walks neighbour links one step at a time, horizontal offset first, then vertical; offset
	/// (-2, 1) moves left twice, then down once. Any missing link along the way returns null, even
	/// if the final position would exist by another route.
	/// </summary>
	private ChunkScriptStampCell GetTile(ChunkScriptStampCell StartingCell, int XOffset, int YOffset)
	{
		if (StartingCell == null)
		{
			return null;
		}
		
		ChunkScriptStampCell temp = StartingCell;
		
		while(XOffset < 0)
		{
			temp = temp.CellToLeft;
			XOffset++;
			if (temp == null)
			{
				return null;
			}
		}
		while(XOffset > 0)
		{
			temp = temp.CellToRight;
			XOffset--;
			if (temp == null)
			{
				return null;
			}
		}
		while(YOffset < 0)
		{
			temp = temp.CellAbove;
			YOffset++;
			if (temp == null)
			{
				return null;
			}
		}
		while(YOffset > 0)
		{
			temp = temp.CellBelow;
			YOffset--;
			if (temp == null)
			{
				return null;
			}
		}
		
		return temp;
	}

	private void SetTileByIndex(string Filename, int Col, int Row, ChunkScriptVariable Data)
	{
		SetTileByIndex(Filename, Col, Row, Data, false);
	}
	/// <summary>
	/// Records OriginalSliceFilename only when the write actually happens, so a skipped write
	/// leaves the earlier filename in place.
	/// </summary>
	private void SetTileByIndex(string Filename, int Col, int Row, ChunkScriptVariable Data, bool DefinitelySet)
	{
		ChunkScriptStampCell cell = GetTileByIndex(Col, Row);
		if (cell == null)
		{
			return;
		}
		
		if (!DefinitelySet
		    && (cell.Variable != NotYetDefined))
		{
			return;
		}
		
		cell.Variable = Data;
		cell.OriginalSliceFilename = Filename;
	}
	private void SetTileByIndex(int Col, int Row, ChunkScriptVariable Data)
	{
		SetTileByIndex(Col, Row, Data, false);
	}
	/// <summary>
	/// Without DefinitelySet, a cell already holding anything other than NotYetDefined is left
	/// alone; pass true to overwrite it.
	/// </summary>
	private void SetTileByIndex(int Col, int Row, ChunkScriptVariable Data, bool DefinitelySet)
	{
		ChunkScriptStampCell cell = GetTileByIndex(Col, Row);
		if (cell == null)
		{
			return;
		}
		
		if (!DefinitelySet
			&& (cell.Variable != NotYetDefined))
		{
			return;
		}
		
		cell.Variable = Data;
	}

	private void SetTile(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, ChunkScriptVariable Data)
	{
		SetTile(StartingCell, XOffset, YOffset, Data, false);
	}
	private void SetTile(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, ChunkScriptVariable Data, bool DefinitelySet)
	{
		ChunkScriptStampCell cell = GetTile(StartingCell, XOffset, YOffset);
		if (cell == null)
		{
			return;
		}
		
		if (!DefinitelySet
			&& (cell.Variable != NotYetDefined))
		{
			return;
		}
		
		cell.Variable = Data;
	}
	
	private void SetTile(ChunkScriptStampCell Cell, ChunkScriptVariable Data)
	{
		SetTile(Cell, Data, false);
	}
	private void SetTile(ChunkScriptStampCell Cell, ChunkScriptVariable Data, bool DefinitelySet)
	{
		if (Cell == null)
		{
			return;
		}
		
		if (!DefinitelySet
			&& (Cell.Variable != NotYetDefined))
		{
			return;
		}
		
		Cell.Variable = Data;
	}

	/// <summary>
	/// Forced write, so it replaces whatever the cell held.
	/// </summary>
	private void SetTileToBackgroundWall(ChunkScriptStampCell Cell)
	{
		SetTile(Cell, BackgroundWall, true);
	}
	
	/// <summary>
	/// Walks from the offset cell one step per loop in the direction given by the signs of
	/// ColChange and RowChange, whose magnitudes are ignored. It returns true on reaching a cell in
	/// a different non-negative group, and false on leaving the grid or hitting a cell whose
	/// variable is not in DataTypes. Cells with a GroupNumber below 0 are treated like the current
	/// group and must match. With GroupNumber 3, walking right over group-3 cells that match and
	/// then onto a group-5 cell yields true.
	/// </summary>
	private bool TileInLineMatchesUntilGroupNumberChanges(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, int ColChange, int RowChange, int GroupNumber, params ChunkScriptVariable[] DataTypes)
	{
		bool match = false;
		
		ChunkScriptStampCell line = GetTile(StartingCell, XOffset, YOffset);
		while(true)
		{
			match = false;

			if (line == null)
			{
				return false;
			}
			// Checked before the variable test, so the first cell of another group ends the walk
			// with true, whatever it holds.
			if ((line.GroupNumber != GroupNumber)
				&& (line.GroupNumber >= 0))
			{
				return true;
			}
			
			ChunkScriptVariable data = line.Variable;
			for(int i = 0; i < DataTypes.Length; i++)
			{
				if (data == DataTypes[i])
				{
					match = true;
					break;
				}
			}
			
			if (!match)
			{
				return false;
			}
			
			if (ColChange > 0)
			{
				line = line.CellToRight;
			}
			else if (ColChange < 0)
			{
				line = line.CellToLeft;
			}
			
			if (RowChange > 0)
			{
				line = line.CellBelow;
			}
			else if (RowChange < 0)
			{
				line = line.CellAbove;
			}
		}
	}
	
	/// <summary>
	/// Scans rows downward from StartOfSearch. Without the flag it returns the first matching cell.
	/// With the flag, matches are skipped until at least one non-matching row has been seen, so a
	/// run of matches starting at StartOfSearch is passed over: if rows 0 and 1 match, row 2 does
	/// not and row 3 matches, row 3 is returned. Null when nothing qualifies.
	/// </summary>
	private ChunkScriptStampCell GetTopmostTileOfTypesInColumn(int Col, int StartOfSearch, bool DisallowIfAtTopOfSearchOrHasMatchAbove, params ChunkScriptVariable[] DataTypes)
	{
		bool firstSearchMatch = true;
		
		for(int Row = StartOfSearch; Row < CurrentHeight; Row++)
		{
			if (TileMatchesByIndex(Col, Row, DataTypes))
			{			
				if (!DisallowIfAtTopOfSearchOrHasMatchAbove
				    || !firstSearchMatch)
				{
					return GetTileByIndex(Col, Row);
				}
			}
			else
			{
				// Once cleared, the flag stays cleared for the rest of the scan, so every later
				// match qualifies.
				firstSearchMatch = false;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// First cell from row 0 downward whose variable is none of DataTypes; null when the whole
	/// column matches.
	/// </summary>
	private ChunkScriptStampCell GetTopmostTileNotOfTypesInColumn(int Col, params ChunkScriptVariable[] DataTypes)
	{
		for(int Row = 0; Row < CurrentHeight; Row++)
		{
			if (!TileMatchesByIndex(Col, Row, DataTypes))
			{
				return GetTileByIndex(Col, Row);
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// An off-grid position returns false, so only an existing cell with WorkingBool false returns
	/// true.
	/// </summary>
	private bool TileHasWorkingBoolAsFalse(ChunkScriptStampCell StartingCell, int XOffset, int YOffset)
	{
		ChunkScriptStampCell tile = GetTile(StartingCell, XOffset, YOffset);
		if (tile == null)
		{
			return false;
		}
		
		return !tile.WorkingBool;
	}
	
	private bool TileMatchesByIndex(int Col, int Row, params ChunkScriptVariable[] DataTypes)
	{
		return TileMatchesByIndex(Col, Row, false, DataTypes);
	}
	/// <summary>
	/// TreatOffChunkAsMatch sets the answer when Col or Row falls outside the grid.
	/// </summary>
	private bool TileMatchesByIndex(int Col, int Row, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes)
	{
		ChunkScriptStampCell tile = GetTileByIndex(Col, Row);
		if (tile == null)
		{
			return TreatOffChunkAsMatch;
		}
		
		ChunkScriptVariable data = tile.Variable;
		for(int i = 0; i < DataTypes.Length; i++)
		{
			if (data == DataTypes[i])
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// A null cell never matches here; the overload below lets the caller choose.
	/// </summary>
	private bool TileMatches(ChunkScriptStampCell Cell, params ChunkScriptVariable[] DataTypes)
	{
		if (Cell == null)
		{
			return false;
		}
		
		ChunkScriptVariable data = Cell.Variable;
		for(int i = 0; i < DataTypes.Length; i++)
		{
			if (data == DataTypes[i])
			{
				return true;
			}
		}
		
		return false;
	}
	private bool TileMatches(ChunkScriptStampCell Cell, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes)
	{
		if (Cell == null)
		{
			return TreatOffChunkAsMatch;
		}
		
		ChunkScriptVariable data = Cell.Variable;
		for(int i = 0; i < DataTypes.Length; i++)
		{
			if (data == DataTypes[i])
			{
				return true;
			}
		}
		
		return false;
	}
	
	private bool TileMatches(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, params ChunkScriptVariable[] DataTypes)
	{
		return TileMatches(StartingCell, XOffset, YOffset, false, DataTypes);
	}
	/// <summary>
	/// Same walk as GetTile, but a missing link returns TreatOffChunkAsMatch instead of null.
	/// </summary>
	private bool TileMatches(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes)
	{
		if (StartingCell == null)
		{
			return TreatOffChunkAsMatch;
		}
		
		ChunkScriptStampCell temp = StartingCell;
		
		while(XOffset < 0)
		{
			temp = temp.CellToLeft;
			XOffset++;
			if (temp == null)
			{
				return TreatOffChunkAsMatch;
			}
		}
		while(XOffset > 0)
		{
			temp = temp.CellToRight;
			XOffset--;
			if (temp == null)
			{
				return TreatOffChunkAsMatch;
			}
		}
		while(YOffset < 0)
		{
			temp = temp.CellAbove;
			YOffset++;
			if (temp == null)
			{
				return TreatOffChunkAsMatch;
			}
		}
		while(YOffset > 0)
		{
			temp = temp.CellBelow;
			YOffset--;
			if (temp == null)
			{
				return TreatOffChunkAsMatch;
			}
		}
		
		if (temp == null)
		{
			return TreatOffChunkAsMatch;
		}
		
		ChunkScriptVariable data = temp.Variable;
		for(int i = 0; i < DataTypes.Length; i++)
		{
			if (data == DataTypes[i])
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Every cell in the inclusive rectangle must match; any cell outside the grid fails the test.
	/// </summary>
	private bool TileRangeAllMatches(int MinCol, int MaxCol, int MinRow, int MaxRow, params ChunkScriptVariable[] DataTypes)
	{
		for(int Row = MinRow; Row <= MaxRow; Row++)
		{
			for(int Col = MinCol; Col <= MaxCol; Col++)
			{
				if (!TileMatchesByIndex(Col, Row, DataTypes))
				{
					return false;
				}
			}
		}
		
		return true;
	}
	/// <summary>
	/// Offsets are relative to Cell and inclusive; an off-grid position fails the test.
	/// </summary>
	private bool TileRangeAllMatches(ChunkScriptStampCell Cell, int MinOffsetX, int MaxOffsetX, int MinOffsetY, int MaxOffsetY, params ChunkScriptVariable[] DataTypes)
	{
		for(int Row = MinOffsetY; Row <= MaxOffsetY; Row++)
		{
			for(int Col = MinOffsetX; Col <= MaxOffsetX; Col++)
			{
				if (!TileMatches(Cell, Col, Row, DataTypes))
				{
					return false;
				}
			}
		}
		
		return true;
	}
	/// <summary>
	/// Returns the first failing cell, scanning row by row, or null when all match; SkipCellItself
	/// exempts offset (0,0). An off-grid failure yields a fresh ErrorOffSideOfChunk cell at (-1,-1)
	/// carrying Cell's OriginalSliceFilename. Cell must not be null, since a failure reads that
	/// filename.
	/// </summary>
	private ChunkScriptStampCell TileRangeAllMatches(ChunkScriptStampCell Cell, int MinOffsetX, int MaxOffsetX, int MinOffsetY, int MaxOffsetY, bool SkipCellItself, params ChunkScriptVariable[] DataTypes)
	{
		for(int Row = MinOffsetY; Row <= MaxOffsetY; Row++)
		{
			for(int Col = MinOffsetX; Col <= MaxOffsetX; Col++)
			{
				if (SkipCellItself
					&& (Row == 0)
					&& (Col == 0))
				{
					continue;
				}
				
				if (!TileMatches(Cell, Col, Row, DataTypes))
				{
					ChunkScriptStampCell existingCell = GetTile(Cell, Col, Row);
					if (existingCell == null)
					{
						existingCell = ChunkScriptStampCell.Create(ErrorOffSideOfChunk, -1, -1);
						existingCell.OriginalSliceFilename = Cell.OriginalSliceFilename;
					}
					
					return existingCell;
				}
			}
		}
		
		return null;
	}
	/// <summary>
	/// True at the first matching cell in the inclusive rectangle; off-grid cells never match.
	/// </summary>
	private bool TileRangeAnyMatches(int MinCol, int MaxCol, int MinRow, int MaxRow, params ChunkScriptVariable[] DataTypes)
	{
		for(int Row = MinRow; Row <= MaxRow; Row++)
		{
			for(int Col = MinCol; Col <= MaxCol; Col++)
			{
				if (TileMatchesByIndex(Col, Row, DataTypes))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	private bool TileRangeAnyMatches(ChunkScriptStampCell Cell, int MinOffsetX, int MaxOffsetX, int MinOffsetY, int MaxOffsetY, params ChunkScriptVariable[] DataTypes)
	{
		for(int Row = MinOffsetY; Row <= MaxOffsetY; Row++)
		{
			for(int Col = MinOffsetX; Col <= MaxOffsetX; Col++)
			{
				if (TileMatches(Cell, Col, Row, DataTypes))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Checks only the four orthogonal neighbours; diagonals and the cell itself are ignored.
	/// </summary>
	private bool TileAdjacentTo(ChunkScriptStampCell Cell, params ChunkScriptVariable[] DataTypes)
	{
		if (Cell == null)
		{
			return false;
		}
		if (TileMatches(Cell.CellAbove, DataTypes))
		{
			return true;
		}
		if (TileMatches(Cell.CellBelow, DataTypes))
		{
			return true;
		}
		if (TileMatches(Cell.CellToLeft, DataTypes))
		{
			return true;
		}
		if (TileMatches(Cell.CellToRight, DataTypes))
		{
			return true;
		}
		
		return false;
	}
	/// <summary>
	/// Clears the shared workingCells2 list and refills it with matching orthogonal neighbours, so
	/// earlier contents are lost. Left and right neighbours must lie within MinX to MaxX inclusive,
	/// the one above is taken only when its Y is strictly greater than MinY, and the one below has
	/// no bound check. Cell must not be null.
	/// </summary>
	private void FillMatchingTilesAdjacentToInWorkingCells2(ChunkScriptStampCell Cell, int MinX, int MaxX, int MinY, params ChunkScriptVariable[] DataTypes)
	{
		workingCells2.Clear();
		
		if (Cell.X - 1 >= MinX
			&& TileMatches(Cell.CellToLeft, DataTypes))
		{
			workingCells2.Add(Cell.CellToLeft);
		}
		if (Cell.X + 1 <= MaxX
			&& TileMatches(Cell.CellToRight, DataTypes))
		{
			workingCells2.Add(Cell.CellToRight);
		}
		if (Cell.Y - 1 > MinY
			&& TileMatches(Cell.CellAbove, DataTypes))
		{
			workingCells2.Add(Cell.CellAbove);
		}
		if (TileMatches(Cell.CellBelow, DataTypes))
		{
			workingCells2.Add(Cell.CellBelow);
		}
	}
	
	/// <summary>
	/// Cell must not be null; TreatOffChunkAsMatch decides whether a missing neighbour at the chunk
	/// edge counts as matching.
	/// </summary>
	private bool TileAdjacentToOnAllSides(ChunkScriptStampCell Cell, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes)
	{
		if (!TileMatches(Cell.CellAbove, TreatOffChunkAsMatch, DataTypes))
		{
			return false;
		}
		if (!TileMatches(Cell.CellBelow, TreatOffChunkAsMatch, DataTypes))
		{
			return false;
		}
		if (!TileMatches(Cell.CellToLeft, TreatOffChunkAsMatch, DataTypes))
		{
			return false;
		}
		if (!TileMatches(Cell.CellToRight, TreatOffChunkAsMatch, DataTypes))
		{
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// True when at most one of the four neighbours fails, so a cell matched on all four sides also
	/// passes. Returns as soon as a second failure is counted.
	/// </summary>
	private bool TileAdjacentToOnThreeSides(ChunkScriptStampCell Cell, bool TreatOffChunkAsMatch, params ChunkScriptVariable[] DataTypes)
	{
		int sidesNotMatching = 0;
		if (!TileMatches(Cell.CellAbove, TreatOffChunkAsMatch, DataTypes))
		{
			sidesNotMatching++;
		}
		if (!TileMatches(Cell.CellBelow, TreatOffChunkAsMatch, DataTypes))
		{
			sidesNotMatching++;
			if (sidesNotMatching > 1)
			{
				return false;
			}
		}
		if (!TileMatches(Cell.CellToLeft, TreatOffChunkAsMatch, DataTypes))
		{
			sidesNotMatching++;
			if (sidesNotMatching > 1)
			{
				return false;
			}
		}
		if (!TileMatches(Cell.CellToRight, TreatOffChunkAsMatch, DataTypes))
		{
			sidesNotMatching++;
			if (sidesNotMatching > 1)
			{
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Fills only the still-undefined cells of the column.
	/// </summary>
	public void SetColumn(int Col, ChunkScriptVariable Data)
	{
		for(int Row = 0; Row < CurrentHeight; Row++)
		{
			SetTileByIndex(Col, Row, Data);
		}
	}
	/// <summary>
	/// Each row also writes the mirrored column across the chunk's width.
	/// </summary>
	public void SetColumnMirroredX(int Col, ChunkScriptVariable Data)
	{
		for(int Row = 0; Row < CurrentHeight; Row++)
		{
			SetTileMirroredX(Col, Row, Data);
		}
	}
	
	/// <summary>
	/// Starts at Row itself and runs to the bottom row.
	/// </summary>
	public void SetColumnBelowRow(int Col, int Row, ChunkScriptVariable Data, bool DefinitelySet)
	{
		for(; Row < CurrentHeight; Row++)
		{
			SetTileByIndex(Col, Row, Data, DefinitelySet);
		}
	}
	
	/// <summary>
	/// Only cells whose current variable is in DataToMatch are set; with DefinitelySet false they
	/// must also still hold NotYetDefined, so only a match on NotYetDefined gets written.
	/// </summary>
	public void SetColumnBelowRowIfMatches(int Col, int Row, ChunkScriptVariable Data, bool DefinitelySet, params ChunkScriptVariable[] DataToMatch)
	{
		ChunkScriptStampCell cell;
		for(; Row < CurrentHeight; Row++)
		{
			cell = GetTileByIndex(Col, Row);
			if (TileMatches(cell, DataToMatch))
			{
				SetTile(cell, Data, DefinitelySet);
			}
		}
	}

	/// <summary>
	/// Covers rows 0 to Row - 1; Row itself is excluded, unlike SetColumnBelowRow.
	/// </summary>
	public void SetColumnAboveRow(int Col, int Row, ChunkScriptVariable Data, bool DefinitelySet)
	{
		for(int RowToSet = 0; RowToSet < Row; RowToSet++)
		{
			SetTileByIndex(Col, RowToSet, Data, DefinitelySet);
		}
	}
	
	/// <summary>
	/// Matching cells are overwritten; with SkipCaringAboutMatches true every cell of the column is
	/// overwritten regardless of DataToReplace.
	/// </summary>
	public void ReplaceAllTilesInColumn(int Col, ChunkScriptVariable DataToReplace, ChunkScriptVariable DataToSet, bool SkipCaringAboutMatches)
	{
		for(int Row = 0; Row < CurrentHeight; Row++)
		{
			if (SkipCaringAboutMatches
			    || TileMatchesByIndex(Col, Row, DataToReplace))
			{
				SetTileByIndex(Col, Row, DataToSet, true);
			}
		}
	}
	
	public void ReplaceAllTilesInRow(int Row, ChunkScriptVariable DataToReplace, ChunkScriptVariable DataToSet, bool SkipCaringAboutMatches)
	{
		for(int Col = 0; Col < CurrentWidth; Col++)
		{
			if (SkipCaringAboutMatches
			    || TileMatchesByIndex(Col, Row, DataToReplace))
			{
				SetTileByIndex(Col, Row, DataToSet, true);
			}
		}
	}
	
	/// <summary>
	/// Non-forced, so only NotYetDefined cells receive Data and existing content is kept.
	/// </summary>
	public void SetAllTiles(ChunkScriptVariable Data)
	{
		ChunkScriptStampCell cell;
		for(int i = 0; i < MapGrid.Count; i++)
		{
			cell = MapGrid[i];
			SetTile(cell, Data);
		}
	}

	public void SetRow(int Row, ChunkScriptVariable Data)
	{
		for(int Col = 0; Col < CurrentWidth; Col++)
		{
			SetTileByIndex(Col, Row, Data);
		}
	}
	
	/// <summary>
	/// Writes up to four cells: (Col,Row), its horizontal mirror, and both mirrored vertically with
	/// the bottom offset. With width 10, height 20, Col 2, Row 3 and YMirrorBottomOffset 1 these
	/// are (2,3), (7,3), (2,15) and (7,15). A null AlternateYData reuses Data for the lower pair.
	/// </summary>
	public void SetTileMirroredXY(int Col, int Row, int YMirrorBottomOffset, ChunkScriptVariable Data, ChunkScriptVariable AlternateYData)
	{
		SetTileMirroredX(Col, Row, Data);
		SetTileMirroredX(Col, CurrentHeight - 1 - Row - YMirrorBottomOffset, (AlternateYData == null) ? Data : AlternateYData);
	}
	
	/// <summary>
	/// Mirror column is CurrentWidth - 1 - Col; on an odd width the centre column maps to itself.
	/// </summary>
	public void SetTileMirroredX(int Col, int Row, ChunkScriptVariable Data)
	{
		SetTileByIndex(Col, Row, Data);
		SetTileByIndex(CurrentWidth - 1 - Col, Row, Data);
	}
	
	/// <summary>
	/// StartY and EndY may arrive in either order. Columns span X - OffsetXLeft to X + OffsetXRight
	/// inclusive: X 5, left 1, right 2 covers columns 4 to 7. Writes are non-forced.
	/// </summary>
	public void SeedVerticalLine(int X, int StartY, int EndY, int OffsetXLeft, int OffsetXRight, ChunkScriptVariable Data)
	{
		int fromY = (StartY < EndY) ? StartY : EndY;
		int toY = (StartY > EndY) ? StartY : EndY;
		
		for(int Col = (X - OffsetXLeft); Col <= (X + OffsetXRight); Col++)
		{
			for(int Row = fromY; Row <= toY; Row++)
			{
				SetTileByIndex(Col, Row, Data);
			}
		}
	}
	
	/// <summary>
	/// Assigns directly, bypassing the NotYetDefined rule and leaving OriginalSliceFilename
	/// unchanged.
	/// </summary>
	private void ReplaceAllCellsOfXWithY(ChunkScriptVariable TypeToReplace, ChunkScriptVariable TypeToBecome)
	{
		ChunkScriptStampCell cell;
		for(int i = 0; i < MapGrid.Count; i++)
		{
			cell = MapGrid[i];
			if (cell.Variable == TypeToReplace)
			{
				cell.Variable = TypeToBecome;
			}
		}
	}
	
	/// <summary>
	/// Stops the whole scan at the first cell with Y &gt;= MaxY, which relies on MapGrid being
	/// ordered by row; only rows 0 to MaxY - 1 are touched.
	/// </summary>
	private void ReplaceAllCellsOfXWithYIfAbove(ChunkScriptVariable TypeToReplace, ChunkScriptVariable TypeToBecome, int MaxY)
	{
		ChunkScriptStampCell cell;
		for(int i = 0; i < MapGrid.Count; i++)
		{
			cell = MapGrid[i];
			
			if (cell.Y >= MaxY)
			{
				return;
			}
			
			if (cell.Variable == TypeToReplace)
			{
				cell.Variable = TypeToBecome;
			}
		}
	}
	
	/// <summary>
	/// Affects rows MinY to MaxY - 1, with the same reliance on row order for the early return.
	/// </summary>
	private void ReplaceAllCellsOfXWithYIfAboveAndBelow(ChunkScriptVariable TypeToReplace, ChunkScriptVariable TypeToBecome, int MinY, int MaxY)
	{
		ChunkScriptStampCell cell;
		for(int i = 0; i < MapGrid.Count; i++)
		{
			cell = MapGrid[i];
			
			if (cell.Y < MinY)
			{
				continue;
			}
			else if (cell.Y >= MaxY)
			{
				return;
			}
			
			if (cell.Variable == TypeToReplace)
			{
				cell.Variable = TypeToBecome;
			}
		}
	}
	
	/// <summary>
	/// Splits rows into bands SeedOneEveryTiles tall and turns one randomly chosen matching cell
	/// per band into TypeToBecome. The callee treats bounds as inclusive, so neighbouring bands
	/// share a row: StartingY 0, EndingY 10 and step 4 give bands 0–4, 4–8 and 8–10.
	/// SeedOneEveryTiles must be positive for Y to advance. A band with no candidate is left
	/// unchanged.
	/// </summary>
	private void VerticalReplaceSingleCellsOfXWithY(ChunkScriptVariable TypeToReplace, ChunkScriptVariable TypeToBecome, int StartingY, int EndingY, int SeedOneEveryTiles, bool RequireSpacingAroundReplacedTile, MersenneTwister Random)
	{
		int TilesEndingY;
		for(int Y = StartingY; Y < EndingY; Y += SeedOneEveryTiles)
		{
			TilesEndingY = Y + SeedOneEveryTiles;
			if (TilesEndingY > EndingY)
			{
				TilesEndingY = EndingY;
			}
			
			// EndingX of CurrentWidth lies past the last column, so every column is a candidate.
			ReplaceSingleCellOfXWithYWithinBounds(TypeToReplace, TypeToBecome, 0, Y, CurrentWidth, TilesEndingY, RequireSpacingAroundReplacedTile, Random);
		}
	}
	
	/// <summary>
	/// Collects candidates into the shared workingCells list, clearing it first, and changes the
	/// one at the index from Random.Next(0, count). Bounds are inclusive, and the break on Y beyond
	/// EndingY relies on row order.
	/// </summary>
	private void ReplaceSingleCellOfXWithYWithinBounds(ChunkScriptVariable TypeToReplace, ChunkScriptVariable TypeToBecome, int StartingX, int StartingY, int EndingX, int EndingY, bool RequireSpacingAroundReplacedTile, MersenneTwister Random)
	{
		workingCells.Clear();
		
		ChunkScriptStampCell cell;
		for(int i = 0; i < MapGrid.Count; i++)
		{
			cell = MapGrid[i];
			
			if (cell.X < StartingX)
			{
				continue;
			}
			else if (cell.X > EndingX)
			{
				continue;
			}
			
			if (cell.Y < StartingY)
			{
				continue;
			}
			else if (cell.Y > EndingY)
			{
				break;
			}
			
			if (cell.Variable != TypeToReplace)
			{
				continue;
			}
			
			// All four neighbours must also hold TypeToReplace, so edge cells and cells touching
			// other content are never chosen.
			if (RequireSpacingAroundReplacedTile)
			{
				if (cell.CellAbove == null
					|| (cell.CellAbove.Variable != TypeToReplace))
				{
					continue;
				}
				if (cell.CellBelow == null
					|| (cell.CellBelow.Variable != TypeToReplace))
				{
					continue;
				}
				if (cell.CellToLeft == null
					|| (cell.CellToLeft.Variable != TypeToReplace))
				{
					continue;
				}
				if (cell.CellToRight == null
					|| (cell.CellToRight.Variable != TypeToReplace))
				{
					continue;
				}
			}
			
			workingCells.Add(cell);
		}
		
		if (workingCells.Count > 0)
		{
			int index = Random.Next(0, workingCells.Count);
			workingCells[index].Variable = TypeToBecome;
			
			workingCells.Clear();
		}
	}
	
	/// <summary>
	/// Inclusive rectangle with direct assignment, so there is no NotYetDefined check; the return
	/// past EndingY relies on row order.
	/// </summary>
	private void ReplaceAllCellsOfXWithYWithinBounds(ChunkScriptVariable TypeToReplace, ChunkScriptVariable TypeToBecome, int StartingX, int StartingY, int EndingX, int EndingY)
	{
		ChunkScriptStampCell cell;
		for(int i = 0; i < MapGrid.Count; i++)
		{
			cell = MapGrid[i];
			
			if (cell.X < StartingX)
			{
				continue;
			}
			else if (cell.X > EndingX)
			{
				continue;
			}
			
			if (cell.Y < StartingY)
			{
				continue;
			}
			else if (cell.Y > EndingY)
			{
				return;
			}
			
			if (cell.Variable != TypeToReplace)
			{
				continue;
			}
			
			cell.Variable = TypeToBecome;
		}
	}

	/// <summary>
	/// -1 marks a cell as ungrouped; the grouping methods treat any negative GroupNumber that way.
	/// </summary>
	private void ClearAllTileGroups()
	{
		for(int i = 0; i < MapGrid.Count; i++)
		{
			MapGrid[i].GroupNumber = -1;
		}
		if (CellsByGroup != null)
		{
			CellsByGroup.Clear();
		}
	}
	
	private void ClearCopiedTileGroups()
	{
		if (CellsByGroupCopy != null)
		{
			CellsByGroupCopy.Clear();
		}
	}	

	/// <summary>
	/// Copies the group lists but not the cells: each copy holds the same cell objects, so later
	/// changes to a cell show through. Regrouping clears only CellsByGroup, so the copy keeps its
	/// membership.
	/// </summary>
	private void CopyCellsByGroup()
	{
		if (CellsByGroup == null)
		{
			return;
		}
		
		if (CellsByGroupCopy == null)
		{
			CellsByGroupCopy = new List<List<ChunkScriptStampCell>>();
		}
		else
		{
			CellsByGroupCopy.Clear();
		}
		
		List<ChunkScriptStampCell> group, groupCopy;
		for(int i = 0; i < CellsByGroup.Count; i++)
		{
			group = CellsByGroup[i];
			groupCopy = new List<ChunkScriptStampCell>();
			CellsByGroupCopy.Add(groupCopy);
			
			for(int j = 0; j < group.Count; j++)
			{
				groupCopy.Add(group[j]);
			}
		}
	}	
	
	/// <summary>
	/// Scans MapGrid in order; each ungrouped cell whose variable is in DataToMatch seeds a new
	/// group that is flood-filled through orthogonal neighbours. Group numbers start at 0 and rise
	/// by one per region, matching indexes in CellsByGroup; two Floor areas separated by Ground
	/// become groups 0 and 1 when only Floor is matched.
	/// </summary>
	private void SetContiguousTilesIntoGroups(params ChunkScriptVariable[] DataToMatch)
	{
		ClearAllTileGroups();
		
		if (CellsByGroup == null)
		{
			CellsByGroup = new List<List<ChunkScriptStampCell>>();
		}
		
		int CurrentGroupNumber = 0;
		ChunkScriptStampCell cell;
		List<ChunkScriptStampCell> cells;
		
		for(int i = 0; i < MapGrid.Count; i++)
		{
			cell = MapGrid[i];
			if (cell == null)
			{
				continue;
			}
			if (cell.GroupNumber >= 0)
			{
				continue;
			}
			
			for(int j = 0; j < DataToMatch.Length; j++)
			{
				if (DataToMatch[j] == cell.Variable)
				{
					// CellsByGroup was just cleared, so this always appends and the new list's
					// index equals CurrentGroupNumber.
					if (CellsByGroup.Count <= CurrentGroupNumber)
					{
						CellsByGroup.Add(new List<ChunkScriptStampCell>());
					}
					cells = CellsByGroup[CurrentGroupNumber];
					
					AddCellAndAllMatchingAdjacentCellsToGroup(cell, CurrentGroupNumber, cells, DataToMatch);
					
					CurrentGroupNumber++;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Only the seed cell is bounds-checked, inclusively; the flood fill follows matches past the
	/// bounds, so a group can include cells outside them.
	/// </summary>
	private void SetContiguousTilesIntoGroupsWithinBounds(int MinX, int MinY, int MaxX, int MaxY, params ChunkScriptVariable[] DataToMatch)
	{
		ClearAllTileGroups();
		
		if (CellsByGroup == null)
		{
			CellsByGroup = new List<List<ChunkScriptStampCell>>();
		}
		
		int CurrentGroupNumber = 0;
		ChunkScriptStampCell cell;
		List<ChunkScriptStampCell> cells;
		
		for(int i = 0; i < MapGrid.Count; i++)
		{
			cell = MapGrid[i];
			if (cell == null)
			{
				continue;
			}
			if (cell.GroupNumber >= 0)
			{
				continue;
			}
			if (cell.X < MinX)
			{
				continue;
			}
			if (cell.X > MaxX)
			{
				continue;
			}
			if (cell.Y < MinY)
			{
				continue;
			}
			if (cell.Y > MaxY)
			{
				continue;
			}
			
			for(int j = 0; j < DataToMatch.Length; j++)
			{
				if (DataToMatch[j] == cell.Variable)
				{
					
					if (CellsByGroup.Count <= CurrentGroupNumber)
					{
						CellsByGroup.Add(new List<ChunkScriptStampCell>());
					}
					cells = CellsByGroup[CurrentGroupNumber];
					
					AddCellAndAllMatchingAdjacentCellsToGroup(cell, CurrentGroupNumber, cells, DataToMatch);
					
					CurrentGroupNumber++;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Breadth-first fill that uses Cells as its own queue: each pass expands the cells added in
	/// the previous pass, and the loop ends when a pass adds nothing. Cells are numbered before
	/// they are added, so none enters twice. Returns at once if the seed already has a group.
	/// </summary>
	private void AddCellAndAllMatchingAdjacentCellsToGroup(ChunkScriptStampCell Cell, int CurrentGroupNumber, List<ChunkScriptStampCell> Cells, ChunkScriptVariable[] DataToMatch)
	{
		if (Cell.GroupNumber >= 0)
		{
			return;
		}
			
		Cell.GroupNumber = CurrentGroupNumber;

		Cells.Add(Cell);
		
		int currentIndexOfWork = 0;
		int lastCountOfWork = 0;
		while(currentIndexOfWork != Cells.Count)
		{
			lastCountOfWork = Cells.Count;
			for(; currentIndexOfWork < lastCountOfWork; currentIndexOfWork++)
			{
				AddCellAndAllMatchingAdjacentCellsToGroupInternal(Cells[currentIndexOfWork], CurrentGroupNumber, Cells, DataToMatch);
			}	
		}
	}
	/// <summary>
	/// Adds each orthogonal neighbour that is ungrouped and matches, numbering it at once so later
	/// expansions skip it.
	/// </summary>
	private void AddCellAndAllMatchingAdjacentCellsToGroupInternal(ChunkScriptStampCell Cell, int CurrentGroupNumber, List<ChunkScriptStampCell> Cells, ChunkScriptVariable[] DataToMatch)
	{
		if ((Cell.CellAbove != null)
		    && (Cell.CellAbove.GroupNumber < 0)
			&& TileMatches(Cell.CellAbove, DataToMatch))
		{
			Cell.CellAbove.GroupNumber = CurrentGroupNumber;
			Cells.Add(Cell.CellAbove);
		}
		
		if ((Cell.CellBelow != null)
			&& (Cell.CellBelow.GroupNumber < 0)
			&& TileMatches(Cell.CellBelow, DataToMatch))
		{
			Cell.CellBelow.GroupNumber = CurrentGroupNumber;
			Cells.Add(Cell.CellBelow);
		}
		
		if ((Cell.CellToLeft != null)
			&& (Cell.CellToLeft.GroupNumber < 0)
			&& TileMatches(Cell.CellToLeft, DataToMatch))
		{
			Cell.CellToLeft.GroupNumber = CurrentGroupNumber;
			Cells.Add(Cell.CellToLeft);
		}
		
		if ((Cell.CellToRight != null)
			&& (Cell.CellToRight.GroupNumber < 0)
			&& TileMatches(Cell.CellToRight, DataToMatch))
		{
			Cell.CellToRight.GroupNumber = CurrentGroupNumber;
			Cells.Add(Cell.CellToRight);
		}
	}
}
