/*
 * Late passes over the chunk's MapGrid that rewrite cell variables in place. Four seeding passes
 * turn the end cell of a run of ground or background into an angled top or bottom variant when the
 * neighbours fit and no door, stair, hazard or listed enemy is close by. Another pass marks cells
 * that rest on Ground as entity seed points. Strip passes replace water and monster tiles with dry
 * or empty equivalents, and a final pass rewrites water cells that have background diagonally at
 * offset (±1,+1) until nothing changes. Every pass writes into the grid it is scanning, so a cell
 * changed earlier in a scan is seen by the neighbour checks of cells visited later.
 */
using UnityEngine;

//
// This step exists because geometry needs to be generated for the interior of a building.
//
public partial class ChunkScriptStep_InteriorGeneration : ChunkScriptStep
{
	/// <summary>
	/// Marks a Ground cell as an angled top ground when it ends a horizontal ground run, is open at
	/// offset (0,-1) and has Ground at (0,+1).
	/// </summary>
	void SeedAngledTopGroundsAtVeryEnd()
	{
		// The column test admits X from 2 to CurrentWidth-2, so with CurrentWidth 20 only columns
		// 2 to 18 are examined and the ±1 neighbour lookups stay inside the width.
		foreach (ChunkScriptStampCell cell in MapGrid)
		{
			// Ignore edges
			if (cell.X < 2 || cell.X >= CurrentWidth - 1) {
				continue;
			}

			// Ignore existing angled grounds
			if (!TileMatches(cell, Ground))			{ continue; }
			// Rejecting an angled top on either side stops two slopes side by side, including one
			// placed earlier in this same scan.
			if (TileMatches(cell, 1, 0, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater))			{ continue; }
			if (TileMatches(cell, -1, 0, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater))			{ continue; }
			// Together with the next check this demands exactly one Ground neighbour horizontally:
			// ground on both sides or on neither skips the cell.
			if (TileMatches(cell, 1, 0, Ground) && TileMatches(cell, -1, 0, Ground))				{ continue; }
			if (!TileMatches(cell, 1, 0, Ground) && !TileMatches(cell, -1, 0, Ground))				{ continue; }
			if (TileMatches(cell, 0, -1, Ground, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater))		{ continue; }
			if (!TileMatches(cell, 0, 1, Ground))		{ continue; }
			// Cells next to doors, stairs, passages, the world map entrance, crates, spike traps,
			// treasure or the leaping enemy stay square.
			if (TileAdjacentTo(cell, DoorLeft, DoorRight, StaircaseUp, StaircaseDown, SecretPassageEntrance, SecretPassageExit, OutdoorWorldMapEntrance, CrateInWater, Crates, SpikeTrap, TreasureMediumRare, EnemyLeapingCrazy))				{ continue; }
			// The two diagonal cells at (±1,-1) are also checked for doors, stairs, passages and
			// treasure.
			if (TileMatches(cell, 1, -1, DoorLeft, DoorRight, StaircaseUp, StaircaseDown, SecretPassageEntrance, SecretPassageExit, TreasureMediumRare))				{ continue; }
			if (TileMatches(cell, -1, -1, DoorLeft, DoorRight, StaircaseUp, StaircaseDown, SecretPassageEntrance, SecretPassageExit, TreasureMediumRare))				{ continue; }
			if (TileAdjacentTo(cell, Floor))									{ continue; }
			// Water takes precedence: a cell with water adjacent and GroundBackground to one side
			// still becomes AngledTopGroundAndWater.
			if (TileAdjacentTo(cell, WaterOrLava, WaterOrLavaInaccessible))													SetTile(cell, AngledTopGroundAndWater);
			else if (TileMatches(cell, 1, 0, GroundBackground) || TileMatches(cell, -1, 0, GroundBackground))	SetTile(cell, AngledTopGroundAndBackground);
			else																SetTile(cell, AngledTopGround);
		}
	}

	/// <summary>
	/// Mirror of the top pass for angled bottom ground. It counts angled top tiles as solid
	/// neighbours, so its result depends on whether top seeding ran first.
	/// </summary>
	void SeedAngledBottomGroundsAtVeryEnd()
	{
		foreach (ChunkScriptStampCell cell in MapGrid)
		{
			// Ignore edges
			if (cell.X < 2 || cell.X >= CurrentWidth - 1) {
				continue;
			}

			// Ignore existing angled grounds
			if (!TileMatches(cell, Ground))											{ continue; }
			if (TileMatches(cell, 1, 0, AngledBottomGround, AngledBottomGroundAndBackground, AngledBottomGroundAndWater))			{ continue; }
			if (TileMatches(cell, -1, 0, AngledBottomGround, AngledBottomGroundAndBackground, AngledBottomGroundAndWater))			{ continue; }
			// Together with the next check this requires exactly one horizontal neighbour that is
			// Ground or an angled top.
			if (TileMatches(cell, 1, 0, Ground, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater) && TileMatches(cell, -1, 0, Ground, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater))				{ continue; }
			if (!TileMatches(cell, 1, 0, Ground, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater) && !TileMatches(cell, -1, 0, Ground, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater))				{ continue; }
			// The cell needs solid ground or an angled top at (0,-1) and must not have Ground at
			// (0,+1).
			if (!TileMatches(cell, 0, -1, Ground, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater))		{ continue; }
			if (TileMatches(cell, 0, 1, Ground))		{ continue; }
			if (TileAdjacentTo(cell, WaterOrLava, DoorLeft, DoorRight, StaircaseUp, StaircaseDown, SecretPassageEntrance, SecretPassageExit, OutdoorWorldMapEntrance, TreasureMediumRare,
					EnemyWallFloorCeilCrawler, SpikeTrap, ChasmWarningSign, EnemyStationaryFloor, EnemyWalkingLarge))				{ continue; }
			// When the cell at (0,-1) is itself an angled top, each side must have solid or angled
			// ground either level with the cell or diagonally at (±1,-1). Without this, a bottom
			// slope would be placed under a top slope that has no support on one side.
			if (TileMatches(cell, 0, -1, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater))
			{
				if (!TileMatches(cell, -1,  0, Ground, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater, AngledBottomGround, AngledBottomGroundAndBackground, AngledBottomGroundAndWater) &&
					!TileMatches(cell, -1, -1, Ground, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater, AngledBottomGround, AngledBottomGroundAndBackground, AngledBottomGroundAndWater))
				{ continue; }
				if (!TileMatches(cell, 1,  0, Ground, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater, AngledBottomGround, AngledBottomGroundAndBackground, AngledBottomGroundAndWater) &&
					!TileMatches(cell, 1, -1, Ground, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater, AngledBottomGround, AngledBottomGroundAndBackground, AngledBottomGroundAndWater))
				{ continue; }
			}
			// Walkers, stationary floor enemies, windstorm generators and hiding spots anywhere
			// from column -2 to +2 in the row at offset -1 block the slope.
			if (TileRangeAnyMatches(cell, -2, +2, -1, -1, EnemyWalkingSmall, EnemyWalkingLarge, WindstormGenerator, ResistanceHidingSpot, EnemyStationaryFloor))				{ continue; }
			// Ceiling clingers in columns -1 to +1 across rows 0 and +1 also block it.
			if (TileRangeAnyMatches(cell, -1, +1, 0, +1, EnemyCeilingClinger))				{ continue; }
			// Unlike the top pass, only the two horizontal neighbours are tested for water here.
			if (TileMatches(cell, 1, 0, WaterOrLava, WaterOrLavaInaccessible) || TileMatches(cell, -1, 0, WaterOrLava, WaterOrLavaInaccessible))		{ SetTile(cell, AngledBottomGroundAndWater); }
			else if (TileMatches(cell, 1, 0, GroundBackground) || TileMatches(cell, -1, 0, GroundBackground))	SetTile(cell, AngledBottomGroundAndBackground);
			else																SetTile(cell, AngledBottomGround);
		}
	}

	/// <summary>
	/// Marks a GroundBackground cell as an angled top background when it ends a background run
	/// beside undefined space. It needs NotYetDefined at (0,-1) and background or ground at (0,+1).
	/// </summary>
	void SeedAngledTopBackgroundsAtVeryEnd()
	{
		foreach (ChunkScriptStampCell cell in MapGrid)
		{
			// Ignore edges
			if (cell.X < 2 || cell.X >= CurrentWidth - 1) {
				continue;
			}

			// Ignore existing angled grounds
			if (!TileMatches(cell, GroundBackground))						{ continue; }
			if (TileMatches(cell, 1, 0, AngledTopBackground))				{ continue; }
			if (TileMatches(cell, -1, 0, AngledTopBackground))				{ continue; }
			// These two checks require exactly one NotYetDefined horizontal neighbour, so only the
			// edge of a background run is angled.
			if (!TileMatches(cell, 1, 0, NotYetDefined) && !TileMatches(cell, -1, 0, NotYetDefined))	{ continue; }
			if (TileMatches(cell, 1, 0, NotYetDefined) && TileMatches(cell, -1, 0, NotYetDefined))		{ continue; }
			if (!TileMatches(cell, 0, -1, NotYetDefined))						{ continue; }
			if (!TileMatches(cell, 0, 1, GroundBackground, Ground, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater))	{ continue; }
			if (TileAdjacentTo(cell, DoorLeft, DoorRight, StaircaseUp, StaircaseDown, SecretPassageEntrance, SecretPassageExit, OutdoorWorldMapEntrance, CrateInWater, Crates, SpikeTrap, EnemyWallFloorCeilCrawler))													{ continue; }
			// The diagonal cells at (±1,-1) are checked separately for doors and stairs.
			if (TileMatches(cell, 1, -1,			DoorLeft, DoorRight, StaircaseUp, StaircaseDown))																																	{ continue; }
			if (TileMatches(cell, -1, -1,			DoorLeft, DoorRight, StaircaseUp, StaircaseDown))																																	{ continue; }

			SetTile(cell, AngledTopBackground);
		}
	}

	/// <summary>
	/// Mirror of the top background pass. It needs a background, ground or angled ground cell at
	/// (0,-1) and NotYetDefined at (0,+1), and skips cells next to water, doors, stairs, the world
	/// map entrance, ceiling clingers or crawlers.
	/// </summary>
	void SeedAngledBottomBackgroundsAtVeryEnd()
	{
		foreach (ChunkScriptStampCell cell in MapGrid)
		{
			// Ignore edges
			if (cell.X < 2 || cell.X >= CurrentWidth - 1) {
				continue;
			}

			// Ignore existing angled grounds
			if (!TileMatches(cell, GroundBackground))				{ continue; }
			if (TileMatches(cell, 1, 0, AngledBottomBackground))				{ continue; }
			if (TileMatches(cell, -1, 0, AngledBottomBackground))				{ continue; }
			// Exactly one horizontal neighbour must be NotYetDefined, as in the top background
			// pass.
			if (!TileMatches(cell, 1, 0, NotYetDefined) && !TileMatches(cell, -1, 0, NotYetDefined))	{ continue; }
			if (TileMatches(cell, 1, 0, NotYetDefined) && TileMatches(cell, -1, 0, NotYetDefined))		{ continue; }
			if (!TileMatches(cell, 0, -1, GroundBackground, Ground, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater, AngledBottomGround, AngledBottomGroundAndBackground, AngledBottomGroundAndWater))	{ continue; }
			if (!TileMatches(cell, 0, 1, NotYetDefined))						{ continue; }
			if (TileAdjacentTo(cell, WaterOrLava, DoorLeft, DoorRight, StaircaseUp, StaircaseDown, OutdoorWorldMapEntrance, EnemyCeilingClinger, EnemyWallFloorCeilCrawler))	{ continue; }

			SetTile(cell, AngledBottomBackground);
		}
	}

	/// <summary>
	/// Marks background or unset cells standing on Ground at (0,+1), with no door, stair or passage
	/// in the block from X-4 to X+4 and Y-2 to Y+2, as entity seeds. Background cells get
	/// EntityAndGroundBGSeedAny so their background is kept, and unset cells get EntitySeedAny.
	/// </summary>
	void SeedEntityPlacementLocationsAtVeryEnd()
	{
		// This pass has no column limit, unlike the angled seeding passes.
		foreach (ChunkScriptStampCell cell in MapGrid)
		{
			// Start with background, or unplaced cells
			if (!TileMatches(cell, GroundBackground, NotYetDefined))								{ continue; }

			// Ignore angled cells
			if (TileMatches(cell, 0, 1, AngledTopGround, AngledTopGroundAndBackground, AngledTopGroundAndWater, AngledBottomGround, AngledBottomGroundAndBackground, AngledBottomGroundAndWater))
																																	{ continue; }

			// Ensure outdoor cell is solid ground
			if (!TileMatches(cell, 0, 1, Ground))
																																	{ continue; }

			// Ignore 9-zone around this cell containing an object
			if (TileRangeAnyMatches(cell.X - 4, cell.X + 4, cell.Y - 2, cell.Y + 2, DoorLeft, DoorRight, StaircaseUp, StaircaseDown, SecretPassageEntrance, SecretPassageExit))
																																	{ continue; }

			// This cell seems like a good place to place entities
			if (TileMatches(cell, GroundBackground))
				SetTile(cell, EntityAndGroundBGSeedAny);
			else
				SetTile(cell, EntitySeedAny);
		}
	}

	/// <summary>
	/// Dries out an interior: water becomes BackgroundWall, swimmers become the matching flyers,
	/// top-solid water platforms become InteriorLadder and crates in water become plain Crates.
	/// </summary>
	void StripOutAllWaterInterior()
	{
		int countOfWaterStripped = 0;
		// The scan repeats until a full pass replaces nothing, so whenever anything was replaced
		// at least two passes run.
		do {
			countOfWaterStripped = 0;
			foreach (ChunkScriptStampCell cell in MapGrid)
			{
				if (cell.Variable == WaterOrLava) {
					cell.Variable = BackgroundWall;
					countOfWaterStripped++;
				} else
				if (cell.Variable == EnemySwimmingSmall) {
					cell.Variable = EnemyFlyingSmall;
					countOfWaterStripped++;
				} else
				if (cell.Variable == EnemySwimmingLarge) {
					cell.Variable = EnemyFlyingLarge;
					countOfWaterStripped++;
				} else
				if (cell.Variable == WaterOrLavaInaccessible) {
					cell.Variable = BackgroundWall;
					countOfWaterStripped++;
				} else
				if (cell.Variable == WaterOrLavaTopSolidPlatform) {
					cell.Variable = InteriorLadder;
					countOfWaterStripped++;
				} else
				if (cell.Variable == CrateInWater) {
					cell.Variable = Crates;
					countOfWaterStripped++;
				}
			}
		} while (countOfWaterStripped > 0);
	}

	/// <summary>
	/// Same conversion for exteriors, except that water becomes GroundBackground and top-solid
	/// water platforms become UndergroundTopSolidPlatform.
	/// </summary>
	void StripOutAllWaterExterior()
	{
		int countOfWaterStripped = 0;
		do {
			countOfWaterStripped = 0;
			foreach (ChunkScriptStampCell cell in MapGrid)
			{
				if (cell.Variable == WaterOrLava) {
					cell.Variable = GroundBackground;
					countOfWaterStripped++;
				} else
				if (cell.Variable == EnemySwimmingSmall) {
					cell.Variable = EnemyFlyingSmall;
					countOfWaterStripped++;
				} else
				if (cell.Variable == EnemySwimmingLarge) {
					cell.Variable = EnemyFlyingLarge;
					countOfWaterStripped++;
				} else
				if (cell.Variable == WaterOrLavaInaccessible) {
					cell.Variable = GroundBackground;
					countOfWaterStripped++;
				} else
				if (cell.Variable == WaterOrLavaTopSolidPlatform) {
					cell.Variable = UndergroundTopSolidPlatform;
					countOfWaterStripped++;
				} else
				if (cell.Variable == CrateInWater) {
					cell.Variable = Crates;
					countOfWaterStripped++;
				}
			}
		} while (countOfWaterStripped > 0);
	}

	/// <summary>
	/// Removes alternate monsters in grid index order.
	/// </summary>
	void StripOutEveryOtherMonster()
	{
		// One toggle is shared by swimmers and all other enemies. With swimmer, walker, swimmer in
		// order, the first is kept, the walker is removed and the last swimmer is kept.
		bool toggler = false;
		for (int y = 0; y < MapGrid.Count; y++) {
			ChunkScriptStampCell cell = MapGrid[y];
			if (TileMatches(cell, EnemySwimmingLarge, EnemySwimmingSmall)) {
				// A removed swimmer becomes WaterOrLava.
				if (toggler) 
					cell.Variable = WaterOrLava;
				toggler = !toggler;
			}
			else
			if (TileMatches(cell, EnemyCeilingClinger, EnemyFlyingLarge, EnemyFlyingSmall, EnemyLeapingCrazy, EnemyStationaryFloor, EnemyStationaryFlying, EnemyWalkingLarge, EnemyWalkingSmall, EnemyWallFloorCeilCrawler)) {
				if (toggler) {
					// Any other removed monster copies the first existing neighbour, trying
					// CellAbove, then CellToLeft, then CellToRight, whose value is not Ground. If
					// none qualifies, the cell is left unchanged but the toggle still flips.
					if (cell.CellAbove != null && cell.CellAbove.Variable != Ground)
						cell.Variable = cell.CellAbove.Variable;
					else
					if (cell.CellToLeft != null && cell.CellToLeft.Variable != Ground)
						cell.Variable = cell.CellToLeft.Variable;
					else
					if (cell.CellToRight != null && cell.CellToRight.Variable != Ground)
						cell.Variable = cell.CellToRight.Variable;
				}
				toggler = !toggler;
			}
		}
	}

	/// <summary>
	/// Removes every monster in an interior. Swimmers become water, and other monsters copy a
	/// neighbour in the same above, left, right order, skipping Floor rather than Ground.
	/// </summary>
	void StripOutAllMonstersInterior()
	{
		for (int y = 0; y < MapGrid.Count; y++) {
			ChunkScriptStampCell cell = MapGrid[y];
			if (TileMatches(cell, EnemySwimmingLarge, EnemySwimmingSmall)) {
				cell.Variable = WaterOrLava;
			}
			else
			if (TileMatches(cell, EnemyCeilingClinger, EnemyFlyingLarge, EnemyFlyingSmall, EnemyLeapingCrazy, EnemyStationaryFloor, EnemyStationaryFlying, EnemyWalkingLarge, EnemyWalkingSmall, EnemyWallFloorCeilCrawler)) {
					// The copy reads each neighbour's current value, so a neighbour already
					// rewritten earlier in the scan is copied in its new form.
					if (cell.CellAbove != null && cell.CellAbove.Variable != Floor)
						cell.Variable = cell.CellAbove.Variable;
					else
					if (cell.CellToLeft != null && cell.CellToLeft.Variable != Floor)
						cell.Variable = cell.CellToLeft.Variable;
					else
					if (cell.CellToRight != null && cell.CellToRight.Variable != Floor)
						cell.Variable = cell.CellToRight.Variable;
			}
		}
	}

	/// <summary>
	/// Exterior version of the previous pass; neighbours holding Ground are skipped.
	/// </summary>
	void StripOutAllMonstersExterior()
	{
		for (int y = 0; y < MapGrid.Count; y++) {
			ChunkScriptStampCell cell = MapGrid[y];
			if (TileMatches(cell, EnemySwimmingLarge, EnemySwimmingSmall)) {
				cell.Variable = WaterOrLava;
			}
			else
			if (TileMatches(cell, EnemyCeilingClinger, EnemyFlyingLarge, EnemyFlyingSmall, EnemyLeapingCrazy, EnemyStationaryFloor, EnemyStationaryFlying, EnemyWalkingLarge, EnemyWalkingSmall, EnemyWallFloorCeilCrawler)) {
					if (cell.CellAbove != null && cell.CellAbove.Variable != Ground)
						cell.Variable = cell.CellAbove.Variable;
					else
					if (cell.CellToLeft != null && cell.CellToLeft.Variable != Ground)
						cell.Variable = cell.CellToLeft.Variable;
					else
					if (cell.CellToRight != null && cell.CellToRight.Variable != Ground)
						cell.Variable = cell.CellToRight.Variable;
			}
		}
	}

	/// <summary>
	/// Water cells with GroundBackground diagonally at (-1,+1) or (+1,+1) could spill, so each
	/// becomes Ground if it has water beside it, or GroundBackground if not.
	/// </summary>
	void FixWaterThatMightLeakOutThroughCracks()
	{
		int countOfWaterStripped = 0;
		do {
			countOfWaterStripped = 0;
			foreach (ChunkScriptStampCell cell in MapGrid)
			{
				// A converted cell can expose others. If water at (5,3) becomes GroundBackground,
				// water at (4,2) and (6,2) now sees background diagonally and is converted in this
				// or the next pass.
				if (	cell.Variable == WaterOrLava && 
						(TileMatches(cell, -1, 1, GroundBackground) || TileMatches(cell, 1, 1, GroundBackground))
					)	{
					if (TileMatches(cell, -1, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform) ||
						TileMatches(cell, 1, 0, WaterOrLava, WaterOrLavaInaccessible, WaterOrLavaTopSolidPlatform)	)	{
						cell.Variable = Ground;
					}
					else
						cell.Variable = GroundBackground;

					// Any change forces another full pass, so the loop ends only when no water
					// cell has background at those diagonals.
					countOfWaterStripped++;
				}
			}
		} while (countOfWaterStripped > 0);
	}
}
