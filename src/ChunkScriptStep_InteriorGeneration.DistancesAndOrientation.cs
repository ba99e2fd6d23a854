/*
 * Assigns breadth-first step distances across the stamp grid, mirrors the grid left to right, and
 * sorts interior styles into horizontal or vertical. The distance searches share the workingCells
 * list as their frontier and store results in each cell's WorkingInt, where a negative value means
 * no distance yet. SetStampCellDistanceFromCoordinate only claims cells whose Variable is one of
 * the requested values. FindDistanceBetweenContiguousPoints spreads from one cell, while
 * FindDistancesFromWorkingCells spreads from every cell already in workingCells, which
 * FindAllTilesOfTypes can fill beforehand.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
    /// <summary>
    /// If the target cell is not already set to a number, and is no null, and matches one of the tiles in the data array, 
    /// set it to the provided distance.
    /// </summary>
    private bool SetStampCellDistanceFromCoordinate(ChunkScriptStampCell StartingCell, int XOffset, int YOffset, int Distance, List<ChunkScriptStampCell> CellsListToAddTo, params ChunkScriptVariable[] DataToMatch)
    {
        // Resolves the neighbour at the offset through GetTile, then applies the same claim rules
        // as the overload below.
        return SetStampCellDistanceFromCoordinate(GetTile(StartingCell, XOffset, YOffset), Distance, CellsListToAddTo, DataToMatch);
    }

    /// <summary>
    /// If the given Cell is not already set to a number, and is no null, and matches one of the tiles in the data array, 
    /// set it to the provided distance.
    /// </summary>
    private bool SetStampCellDistanceFromCoordinate(ChunkScriptStampCell Cell, int Distance, List<ChunkScriptStampCell> CellsListToAddTo, params ChunkScriptVariable[] DataToMatch)
    {
        // A WorkingInt of zero or more means the cell was already reached, so each cell keeps the
        // first and therefore smallest distance and is queued only once.
        if (Cell == null || Cell.WorkingInt >= 0 ||  Cell.Variable == null)
            return false;

        bool bMatchingData = false;
        // With an empty DataToMatch nothing matches, so a search spreads no further than its
        // seeds.
        for (int i = 0; i < DataToMatch.Length; i++)
        {
            if (DataToMatch[i] == Cell.Variable)
            {
                bMatchingData = true;
                break;
            }
        }

        if (bMatchingData == false)
            return false;

        // Writing the distance before queueing also marks the cell as visited, so neighbours
        // checked later in the same pass skip it.
        Cell.WorkingInt = Distance;
        CellsListToAddTo.Add(Cell);

        return true;
    }

    private void FindDistanceBetweenContiguousPoints(ChunkScriptStampCell StartingCell, bool ClearPriorWorkingInts, params ChunkScriptVariable[] DataToMatch)
    {
        if (ClearPriorWorkingInts)
        {
            // Resets only cells holding a distance; without this, distances left by an earlier
            // search would block the fill, since claimed cells are never revisited.
            for (int i = 0; i < MapGrid.Count; i++)
            {
                ChunkScriptStampCell Cell = MapGrid[i];
                if (Cell.WorkingInt < 0)
                    continue;

                Cell.WorkingInt = -1; //Mark as not already set to a number
            }
        }

        int CurrentDistance = 1;
        workingCells.Clear();
        // The start cell gets distance 0 even if its Variable is not in DataToMatch, and this also
        // keeps it from being claimed again.
        StartingCell.WorkingInt = 0;
        workingCells.Add(StartingCell); //The distance of the starting cell will be 0

        int numCellsFound = 1;
        // Each pass of this loop handles one ring of the search and ends when a pass claims no new
        // cells, leaving workingCells empty.
        while (numCellsFound > 0)
        {
            numCellsFound = 0;
            // Walking backward means cells appended during this pass sit beyond the index and wait
            // for the next pass. Example: from distance 0, pass one gives 1 to matching orthogonal
            // neighbours, and pass two gives 2 to their unclaimed neighbours.
            for (int currentCellIndex = workingCells.Count - 1; currentCellIndex >= 0; currentCellIndex--)
            {
                ChunkScriptStampCell currentCell = workingCells[currentCellIndex];
                //Remove it first since setting a distance results in it being added again
                workingCells.RemoveAt(currentCellIndex);

                if (SetStampCellDistanceFromCoordinate(currentCell.CellAbove, CurrentDistance, workingCells, DataToMatch))
                    numCellsFound++;
                if (SetStampCellDistanceFromCoordinate(currentCell.CellBelow, CurrentDistance, workingCells, DataToMatch))
                    numCellsFound++;
                if (SetStampCellDistanceFromCoordinate(currentCell.CellToLeft, CurrentDistance, workingCells, DataToMatch))
                    numCellsFound++;
                if (SetStampCellDistanceFromCoordinate(currentCell.CellToRight, CurrentDistance, workingCells, DataToMatch))
                    numCellsFound++;
            }

            // Raised once per ring, so every cell claimed in a pass shares one distance.
            CurrentDistance++;
        }
    }

    private void FindDistancesFromWorkingCells(params ChunkScriptVariable[] DataToMatch)
    {
        // Every seed starts at 0, so each matching cell ends with its step count to the nearest
        // seed. Other cells' WorkingInt values are not reset here, so stale values still block
        // spreading.
        for (int i = 0; i < workingCells.Count; i++)
        {
            ChunkScriptStampCell Cell = workingCells[i];
            Cell.WorkingInt = 0;
        }

        int CurrentDistance = 1;
        int numCellsFound = 1;
        while (numCellsFound > 0)
        {
            numCellsFound = 0;
            for (int currentCellIndex = workingCells.Count - 1; currentCellIndex >= 0; currentCellIndex--)
            {
                ChunkScriptStampCell currentCell = workingCells[currentCellIndex];
                //Remove it first since setting a distance results in it being added again
                workingCells.RemoveAt(currentCellIndex);

                if (SetStampCellDistanceFromCoordinate(currentCell.CellAbove, CurrentDistance, workingCells, DataToMatch))
                    numCellsFound++;
                if (SetStampCellDistanceFromCoordinate(currentCell.CellBelow, CurrentDistance, workingCells, DataToMatch))
                    numCellsFound++;
                if (SetStampCellDistanceFromCoordinate(currentCell.CellToLeft, CurrentDistance, workingCells, DataToMatch))
                    numCellsFound++;
                if (SetStampCellDistanceFromCoordinate(currentCell.CellToRight, CurrentDistance, workingCells, DataToMatch))
                    numCellsFound++;
            }

            CurrentDistance++;
        }
    }

    private void FindAllTilesOfTypes(params ChunkScriptVariable[] DataTypes)
    {
        // The list is cleared first, so it holds only cells for which TileMatches returns true
        // against DataTypes.
        workingCells.Clear();

		for (int i = 0; i < MapGrid.Count; i++)
		{
			ChunkScriptStampCell Cell = MapGrid[i];
			if (TileMatches(Cell, DataTypes))
                workingCells.Add(Cell);
        }
    }

    private void FlipEntireMapOnX()
    {
        for (int i = 0; i < MapGrid.Count; i++)
        {
            ChunkScriptStampCell Cell = MapGrid[i];
            // Snapshots every Variable first, because the mirror loop overwrites cells it will
            // later read from.
            Cell.WorkingVariable = Cell.Variable;
        }

        for (int y = 0; y < CurrentHeight; y++)
        {
            for (int x = 0; x < CurrentWidth; x++)
            {
                ChunkScriptStampCell Cell = GetTileByIndex(x, y);
                // Mirrors across the vertical centre line. With a width of 5, column 0 takes
                // column 4, column 4 takes column 0, and column 2 keeps its own value.
                ChunkScriptStampCell CellToGetDataFrom = GetTileByIndex((CurrentWidth - 1) - x, y);

                Cell.Variable = CellToGetDataFrom.WorkingVariable;
            }
        }
    }

	public static bool GetIsHorizontal(InteriorGenerationStyle InteriorStyle)
	{
		// Styles listed first return false and those listed second return true.
		switch (InteriorStyle)
		{
			case InteriorGenerationStyle.UndergroundCavernBasicVertical:
			case InteriorGenerationStyle.ExteriorGrasslandCavern:
			case InteriorGenerationStyle.ExteriorIceAgeCavern:
            case InteriorGenerationStyle.ExteriorThawingCavern:
            case InteriorGenerationStyle.ExteriorFutureJunkyardCavern:
            case InteriorGenerationStyle.ExteriorLavaFlatsCavern:
            case InteriorGenerationStyle.ExteriorDesertCavern:
            case InteriorGenerationStyle.ExteriorDeciduousForestCavern:
            case InteriorGenerationStyle.ExteriorEvergreenForestCavern:
            case InteriorGenerationStyle.ExteriorCraggyHighlandsCavern:
            case InteriorGenerationStyle.ExteriorSwampCavern:
            case InteriorGenerationStyle.ExteriorTheDeepCavern:
            case InteriorGenerationStyle.InteriorFreefall:
            case InteriorGenerationStyle.InteriorBasicVertical:
            case InteriorGenerationStyle.InteriorFreefallOpenAir:
            case InteriorGenerationStyle.InteriorFirstOpenAirFreefall:
            case InteriorGenerationStyle.InteriorEvilOverlordKeepInsurrectionRoom:
            case InteriorGenerationStyle.InteriorBasicVerticalWithManyTreasures:
            case InteriorGenerationStyle.InteriorEvilOverlordKeepFirstCratesRoom:
                return false;

            case InteriorGenerationStyle.ExteriorThawingTowers:
            case InteriorGenerationStyle.ExteriorDeciduousForestTown:
            case InteriorGenerationStyle.ExteriorEvergreenForestTown:
            case InteriorGenerationStyle.InteriorUnexpectedMeetingWithNPC:
            case InteriorGenerationStyle.InteriorEvilOverlordKeepHorizontal1:
            case InteriorGenerationStyle.InteriorEvilOverlordKeepGameStart:
                return true;
		}

		// Any style not named above counts as horizontal.
		return true;
	}
}
