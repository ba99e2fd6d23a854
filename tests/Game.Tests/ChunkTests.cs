/*
 * Checks chunk generation and chunk-script parsing against the game's data tables. The tests
 * generate whole chunks from a new grassland region, read scripts from XML written to a temporary
 * file, and draw from the weighted draw bag. Every test that makes a region or parses a script
 * first runs StartGameData, which loads the language, the GUI and the type-data tables. Script
 * tests either run a whole generation through MapGenerator, or run a parsed script's steps one by
 * one on a blank chunk with a ChunkScriptContext and a seeded MersenneTwister.
 */
using System.IO;
using Xunit;
using Zenmevel.HotM.ExternalVis;

namespace Tests;

public class ChunkTests
{
	private static Region MakeRegion()
	{
		StartGameData();
		// Each call builds a new region, so no test sees another's chunks or entities.
		return Region.CreateBrandNew(WorldMapTileType.Grassland, 7, 7);
	}

	/// <summary>
	/// What the start does before any chunk is made, in Game.GameForm_Load's order.
	/// </summary>
	private static void StartGameData()
	{
		// Only the language load is guarded; every other initializer here is called again each
		// time a test starts game data.
		if (Language.Current == null)
			Language.Initialize("English");
		global::Game.Instance.InitializeGUIIfNotInitialized();
		MusicTypeData.Initialize();
		RegionTypeData.Initialize();
		WorldMapTileTypeData.Initialize();
		AbilityTypeData.Initialize();
		OngoingConditionTypeData.Initialize();
		TileLayerTypeData.Initialize();
		GameEntityTypeData.Initialize();
		DungeonNodeTypeData.Initialize();
	}

	private static ChunkPopulationScript LoadScriptFromText(string Xml)
	{
		// A random file name keeps tests that run at the same time from writing over each other's
		// script.
		string path = Path.Combine(Path.GetTempPath(), "ChunkTests_" + Path.GetRandomFileName() + ".xml");
		File.WriteAllText(path, Xml);
		try
		{
			// The constructor must read the file before it returns, because the finally deletes it
			// straight after; the later WasFileOpened check depends on that.
			return new ChunkPopulationScript(null, null, path, true);
		}
		finally
		{
			File.Delete(path);
		}
	}

	[Fact]
	public void TestRoomScriptGeneratesItsSandLedgeAndCrateOverTheRegionsMap()
	{
		Region region = MakeRegion();
		DungeonMetadata dungeon = region.CreateSurfaceDungeon();
		// The overrides name the script's folders and file, so generation uses TestRoom, not the
		// script the node's type would pick.
		ChunkMetadata metadata = ChunkMetadata.CreateWithOverrides(World.Instance.GetNextChunkPrimaryKeyID(), dungeon.DungeonNodeList[0], region, "Regions", "Testing", "TestRoom");

		// The script is read from data/Logic/Regions/Testing/TestRoom.xml by ChunkScript.LoadFromFilename.
		Chunk chunk = MapGenerator.Instance.GenerateChunk(metadata, region, ChunkCreationType.Normal);

		// The ledge covers rows 3 and 4, columns 9 through 12; cell 8 of row 3, just left of it,
		// must not be sand, so the ledge is no wider than the script draws it.
		for (int row = 3; row <= 4; row++)
			for (int column = 9; column <= 12; column++)
				Assert.Equal(TileLayerType.DesertSand, chunk.Tiles[row][column].GetLayerTypeData(TileLayerFunction.CenterWalls).Type);
		Assert.NotEqual(TileLayerType.DesertSand, chunk.Tiles[3][8].GetLayerTypeData(TileLayerFunction.CenterWalls).Type);

		// The crate stands on the cell marked 'c', in column 10 above the ledge.
		Assert.Contains(chunk.GameEntities, e => e.TypeData.FinalType == GameEntityType.CrateModern
			&& e.CurrentLocation.X >= 10 * 64 && e.CurrentLocation.X < 11 * 64 && e.CurrentLocation.Y <= 3 * 64);
	}

	[Fact]
	public void GeneratedOutdoorChunkHoldsTheRegionsMonsters()
	{
		Region region = MakeRegion();
		DungeonMetadata dungeon = region.CreateSurfaceDungeon();
		// Without overrides the node picks its own script, and the grassland region is expected to
		// place at least one Sphinx in it.
		ChunkMetadata metadata = ChunkMetadata.CreateFromDungeonNodeIfNotExists(dungeon.DungeonNodeList[0], region);

		Chunk chunk = MapGenerator.Instance.GenerateChunk(metadata, region, ChunkCreationType.Normal);

		Assert.Contains(chunk.GameEntities, e => e.TypeData.FinalType == GameEntityType.Sphinx);
	}

	[Fact]
	public void UnknownStepNameIsLeftOutOfTheScript()
	{
		StartGameData();
		// The parser skips grow_flowers, which it does not know, and keeps set_light, so Steps
		// holds exactly one step; Rows comes from the root's attribute.
		ChunkPopulationScript script = LoadScriptFromText(
			"<chunk_script rows=\"4\" columns=\"6\"><steps><grow_flowers /><set_light amount=\"40\" /></steps></chunk_script>");

		Assert.True(script.WasFileOpened);
		Assert.Equal(4, script.Rows);
		Assert.Single(script.Steps);
		Assert.IsType<ChunkScriptStep_SetLight>(script.Steps[0]);
	}

	[Fact]
	public void AFillingVariableGivesEachTouchingAreaOneLayerType()
	{
		Region region = MakeRegion();
		// The stamp row aaaa_aaaa makes two blocks of four cells over two rows, columns 0 to 3 and
		// 5 to 8, split by column 4. With fill_contiguous_area_with_same_variable, each touching
		// block takes one layer type from the list, so all eight cells of a block match, while the
		// two blocks may differ.
		ChunkPopulationScript script = LoadScriptFromText(
			"<chunk_script><steps>" +
			"<set_variable character=\"a\" layer_types=\"DesertSand,IceAgeSnow,GrasslandGround,Swamp,TheDeep,LavaFlats\" fill_contiguous_area_with_same_variable=\"true\" />" +
			"<define_stamp stamp_name=\"s\"><stamp_row>aaaa_aaaa</stamp_row><stamp_row>aaaa_aaaa</stamp_row></define_stamp>" +
			"<place_stamp stamp_name=\"s\" starts_at_chunk_00=\"true\" />" +
			"</steps></chunk_script>");
		// Sized to the stamp's two rows of nine cells.
		Chunk chunk = Chunk.CreateBrandNew(901, 9, 2, null, region, false);
		ChunkScriptContext context = ChunkScriptContext.Create(script);
		MersenneTwister random = new MersenneTwister(5);
		// Steps run in order, so the variable and the stamp exist before place_stamp uses them.
		for (int i = 0; i < script.Steps.Count; i++)
			script.Steps[i].TryExecute(chunk, context, random);

		foreach (int firstColumn in new[] { 0, 5 })
		{
			TileLayerType first = chunk.Tiles[0][firstColumn].GetLayerTypeData(TileLayerFunction.CenterWalls).Type;
			Assert.NotEqual(TileLayerType.None, first);
			for (int row = 0; row < 2; row++)
				for (int column = firstColumn; column < firstColumn + 4; column++)
					Assert.Equal(first, chunk.Tiles[row][column].GetLayerTypeData(TileLayerFunction.CenterWalls).Type);
		}
		// Column 4, the stamp's '_', stays empty, and that gap is what keeps the two blocks apart.
		Assert.True(chunk.Tiles[0][4].GetIsCompletelyEmpty());
	}

	/// <summary>
	/// The bag that interior generation draws its slices from: an item comes up as often as its
	/// count says, with or without replacement, and a copy draws without touching the original.
	/// </summary>
	[Fact]
	public void DrawBagPicksInProportionToCountsAndACopyDrawsApart()
	{
		// Counts of 1 and 3 give 'a' a 1 in 4 chance. Over 4000 draws that is 1000 expected, and
		// the test accepts 900 to 1100.
		MersenneTwister random = new MersenneTwister(3);
		ZenmevelRandomDrawBag<string> bag = ZenmevelRandomDrawBag<string>.Create();
		bag.AddItem("a", 1);
		bag.AddItem("b", 3);
		int replaced = 0, notReplaced = 0;
		for (int i = 0; i < 4000; i++)
		{
			if (bag.PickRandomItemAndReplace(random) == "a")
				replaced++;
			// A fresh copy each round means every draw without replacement starts from the full
			// counts, with the same 1 in 4 odds.
			ZenmevelRandomDrawBag<string> copy = ZenmevelRandomDrawBag<string>.Create();
			copy.CopyFrom(bag);
			if (copy.PickRandomItemAndDoNotReplace(random) == "a")
				notReplaced++;
		}
		Assert.InRange(replaced, 900, 1100);
		Assert.InRange(notReplaced, 900, 1100);
		// The original still counts 3 of 'b' after all the draws: replacing draws and the copies'
		// removals leave it unchanged.
		Assert.Equal(3, bag.GetTotalCountOfItemInListHasItem("b"));
	}
}
