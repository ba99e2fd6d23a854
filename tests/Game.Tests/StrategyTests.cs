using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Zenmevel.HotM.ExternalVis;
using static Tests.Drive;

namespace Tests;

/// <summary>
/// The strategic layer from a new single-player world, through host's frame loop and what the
/// world-map keys and the reference menu's and dispatch window's buttons call: walking on the
/// world map, ordering a survivor to move, advancing the turn, building on a tile.
/// </summary>
[Collection("GUI windows")]
public class StrategyTests
{
	/// <summary>
	/// Keys act once no use is pending and a closed window's short grace time is over.
	/// </summary>
	private static void SettleOnWorldMap()
	{
		Assert.True(FramesUntil(() => !global::Game.Instance.GetHasQueuedAbilityUses() && global::Game.Instance.QueuedCrossChunkEffects.Count == 0 && global::Game.Instance.AmountOfTimeSinceWindowOpen >= 0.25f, 300));
	}

	/// <summary>
	/// Single Player > Create New World, the first character offered, then out of the keep onto the
	/// world map, with its first interjection read.
	/// </summary>
	private static void StartNewWorldOnTheWorldMap(string Name)
	{
		StartNewWorldAndPickACharacter(Name);
		WalkOutOfTheKeepOntoTheWorldMap();
		ReadThroughInterjections();
		SettleOnWorldMap();
	}

	private static void StandOn(ZenmevelPoint Tile)
	{
		Player.PlayerCharacterInstanceSubData.SetWorldMapLocation(Tile, true);
		SettleOnWorldMap();
	}

	/// <summary>
	/// The entry of a section of the reference menu (the world map's by default) whose text starts
	/// with the given words, as the menu builds it.
	/// </summary>
	private static void ClickWorldMapMenuEntry(string Start, ReferenceMenu.ReferenceSection Section = ReferenceMenu.ReferenceSection.WorldMap)
	{
		ReferenceMenu.ReferenceSectionData section = ReferenceMenu.ReferenceSectionData.Lookup[(int)Section];
		section.PreShow();
		section.Data.First(d => d.DisplayPart1.StartsWith(Start)).OnClick();
	}

	/// <summary>
	/// The survivor standing where the player stands gets a move order (menu entry) to the tile,
	/// given by walking there and pressing interact, with the confirmation answered yes.
	/// </summary>
	private static void OrderSurvivorTo(NPCStateDescriptor Survivor, Region Target)
	{
		StandOn(Survivor.AllyData.WorldMapLocation);
		Press(KeyCode.E, 1);
		ClickWorldMapMenuEntry("Give");
		Assert.Equal(Survivor.Entity.PrimaryKeyID, World.Instance.MovingNPCID);
		StandOn(Target.GetWorldCoordinatesAsZenmevelPoint());
		Press(KeyCode.E, 1);
		if (ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame)
			((ZenmevelButtonClickDelegate)Field(Field(ConfirmPopup.Instance, "btnConfirm"), "clickDelegate"))();
		FramesUntil(() => !global::Game.Instance.GetHasQueuedAbilityUses(), 60);
	}

	private static Region NearestFreePurifiedTile(WorldMapTileType Type)
	{
		return World.Instance.AllRegions.Where(r => r.TypeData.TileType == Type && !r.IsCorrupted && r.GetNPCHereOrNull() == null)
			.OrderBy(r => System.Math.Abs(r.WorldMapCoordinateX) + System.Math.Abs(r.WorldMapCoordinateY)).First();
	}

	/// <summary>
	/// Turn 1's tutorial steps: one survivor moved onto the nearest city block, another onto the
	/// nearest farmland. Returns the city block.
	/// </summary>
	private static Region GiveTheFirstTurnsMoveOrders()
	{
		List<NPCStateDescriptor> survivors = World.Instance.NPCStateDescriptors.Where(n => n.AllyData != null).ToList();
		Region cityBlock = NearestFreePurifiedTile(WorldMapTileType.AbandonedTownCityBlock);
		OrderSurvivorTo(survivors[0], cityBlock);
		OrderSurvivorTo(survivors[1], NearestFreePurifiedTile(WorldMapTileType.GrasslandFarmland));
		Assert.Equal(WorldMapTileType.None, World.Instance.GetCurrentTutorialRequirement().TileType);
		return cityBlock;
	}

	/// <summary>
	/// Enter Region from the menu of the nearest corrupted tile, then out of the region over its
	/// near edge, walking, back onto the world map.
	/// </summary>
	private static void TripIntoARegionAndBack()
	{
		ZenmevelGUIManager.Instance.HideAllWindows();
		Region region = World.Instance.AllRegions.Where(r => r.IsCorrupted && r.GetCanBeEnteredBy(Player))
			.OrderBy(r => System.Math.Abs(r.WorldMapCoordinateX) + System.Math.Abs(r.WorldMapCoordinateY)).First();
		StandOn(region.GetWorldCoordinatesAsZenmevelPoint());
		Press(KeyCode.E, 1);
		ClickWorldMapMenuEntry(Language.Current.GetValue("Ref_EnterRegion_Name"));
		Assert.True(FramesUntil(() => Player.CurrentChunk != null && global::Game.Instance.QueuedCrossChunkEffects.Count == 0, 600));
		Input.HeldKeys.Add(Player.CurrentLocation.X < Player.CurrentChunk.CurrentWidthInPixels / 2 ? KeyCode.A : KeyCode.D);
		Assert.True(FramesUntil(() => Player.CurrentChunk == null && !global::Game.Instance.GetHasQueuedAbilityUses(), 1200));
		Input.HeldKeys.Clear();
	}

	/// <summary>
	/// Turn 1's move orders, a trip into a region, then turn 2's clinic: the tutorial turns played.
	/// </summary>
	private static void BuildTheClinicAfterTheFirstTurn()
	{
		Region cityBlock = GiveTheFirstTurnsMoveOrders();
		TripIntoARegionAndBack();
		BuildTheClinic(cityBlock);
	}

	/// <summary>
	/// Turn 2's tutorial step: on the city block, the region menu's "Build a Structure" lists what
	/// may be built, and the clinic's button sends the survivor there. Returns the result popup's text.
	/// </summary>
	private static string BuildTheClinic(Region CityBlock)
	{
		ZenmevelGUIManager.Instance.HideAllWindows();
		StandOn(CityBlock.GetWorldCoordinatesAsZenmevelPoint());
		ClickWorldMapMenuEntry(Language.Current.GetValue("Ref_DispatchMissions_BuildStructure_Name"));
		Program.Frame();
		List<ZenmevelCraftingButton> buttons = ((List<ZenmevelCraftingButton>)Field(DispatchMissionInterface.Instance, "referenceItems")).Where(b => b.IsVisible).ToList();
		Assert.All(buttons, b => Assert.DoesNotContain("MISSING LOCALIZATION", b.MainText + b.ErrorText));
		ZenmevelCraftingButton clinic = buttons.Single(b => b.MainText.StartsWith("Build " + WorldMapTileTypeData.Lookup[(int)WorldMapTileType.AbandonedTownClinic].Name));
		((ZenmevelButtonClickDelegate)typeof(ZenmevelButton).GetField("clickDelegate", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(clinic))();
		Assert.True(FramesUntil(() => Popup.Instance.ShouldBeDrawnNextGUIFrame && !global::Game.Instance.GetHasQueuedAbilityUses(), 60));
		Assert.Equal(WorldMapTileType.AbandonedTownClinic, CityBlock.TypeData.TileType);
		Assert.Equal(WorldMapTileType.None, World.Instance.GetCurrentTutorialRequirement().TileType);
		string result = (string)Field(Popup.Instance, "content");
		ZenmevelGUIManager.Instance.HideAllWindows();
		SettleOnWorldMap();
		return result;
	}

	[Fact]
	public void WorldMapMoveKeysWalkThePlayerAndInteractOpensTheRegionMenu()
	{
		try
		{
			StartNewWorldOnTheWorldMap("StrategyTests Walk");
			ZenmevelPoint start = Player.PlayerCharacterInstanceSubData.WorldMapLocationSim;

			Press(KeyCode.D, 60); //right on the screen: one tile along X, one back along Y
			ZenmevelPoint after = Player.PlayerCharacterInstanceSubData.WorldMapLocationSim;
			Assert.True(after.X - after.Y > start.X - start.Y);

			SettleOnWorldMap();
			Press(KeyCode.E, 1);
			Assert.True(ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame);
		}
		finally
		{
			QuitAndDelete("StrategyTests Walk");
		}
	}

	[Fact]
	public void BackOnTheWorldMapFromARegionTheTurnEndsAndTheClinicIsBuiltOnTheNext()
	{
		try
		{
			StartNewWorldOnTheWorldMap("StrategyTests Turn");
			Assert.Equal(WorldMapTileType.AbandonedTownCityBlock, World.Instance.GetCurrentTutorialRequirement().TileType);

			// Turn 1: the move orders end the tutorial steps; the survivor moved has acted.
			Region cityBlock = GiveTheFirstTurnsMoveOrders();
			NPCStateDescriptor survivor = cityBlock.GetNPCHereOrNull();
			Assert.True(survivor.AllyData.HasActedThisTurn);
			Assert.Equal(1, World.Instance.GameTurn);

			// A trip into a region: the turn ends as the player is back on the world map. The
			// survivors eat and may act again, and the turn's events show.
			// More scrap than storage holds (it comes from scavenging): what is lost shows as a loss.
			int food = World.Instance.StockpiledFood, scrap = World.Instance.StockpiledScrap = 5000;
			TripIntoARegionAndBack();
			Assert.Equal(2, World.Instance.GameTurn);
			Assert.True(World.Instance.StockpiledFood < food);
			Program.Frame();
			Assert.Equal(string.Format(Language.Current.GetValue("EndTurnSummary_Scrap_StockpileDecreasing"), World.Instance.StockpiledScrap - scrap),
				(string)Field(((List<ZenmevelButton>)Field(TurnEventsDisplay.Instance, "categoryButtons"))[1], "text"));
			Assert.False(survivor.AllyData.HasActedThisTurn);
			Assert.NotEmpty(World.Instance.MostRecentTurnEventsRecord.Events);
			Assert.True(TurnEventsDisplay.Instance.ShouldBeDrawnNextGUIFrame);
			// Of the random world events only the one without conditions came: scrap is plentiful.
			Assert.Equal(new[] { RandomWorldEventType.FreeMana }, World.Instance.TriggeredRandomEventTypes);

			// Turn 2: the clinic is built, and the survivor reports it.
			string name = survivor.Entity.GetEffectiveEntityName();
			string result = BuildTheClinic(cityBlock);
			Assert.Contains(name + ColorMath.WhiteString + " reports:", result);
			Assert.Contains(name + " finished the building work here.", result);
			Assert.Contains("Scrap: [#ff7878]-10", result);
			Assert.False(DispatchSpecificNPCInterface.Instance.isWaitingOnResponseFromServer); //the next order may be given
		}
		finally
		{
			Input.HeldKeys.Clear();
			QuitAndDelete("StrategyTests Turn");
		}
	}

	[Fact]
	public void MercenaryPurificationFromTheRegionMenuCostsAHundredCoinsAndPurifiesTheTile()
	{
		try
		{
			StartNewWorldOnTheWorldMap("StrategyTests Purify");
			BuildTheClinicAfterTheFirstTurn();
			World.Instance.MercenaryCoinGlobalCounter = 130; //coins come from pickups in the regions
			Region corrupted = World.Instance.AllRegions.Where(r => r.IsCorrupted && r.TypeData.CanBeIndirectlyPurified && r.GetCanBeEnteredBy(Player))
				.OrderBy(r => System.Math.Abs(r.WorldMapCoordinateX) + System.Math.Abs(r.WorldMapCoordinateY)).First();
			StandOn(corrupted.GetWorldCoordinatesAsZenmevelPoint());

			ClickWorldMapMenuEntry(string.Format(Language.Current.GetValue("Ref_MercenaryPurifyCan"), 100));
			Assert.True(FramesUntil(() => !global::Game.Instance.GetHasQueuedAbilityUses(), 60));
			Assert.False(corrupted.IsCorrupted);
			Assert.Equal(30, World.Instance.MercenaryCoinGlobalCounter);
		}
		finally
		{
			Input.HeldKeys.Clear();
			QuitAndDelete("StrategyTests Purify");
		}
	}

	[Fact]
	public void PastTheTutorialTurnsManageYourCharacterChangesTheMageClassAndThePerk()
	{
		try
		{
			StartNewWorldOnTheWorldMap("StrategyTests Manage");
			PlayerAccount account = global::Game.Instance.LocalPlayerAccount;
			BuildTheClinicAfterTheFirstTurn();
			ClickWorldMapMenuEntry(Language.Current.GetValue("Ref_ManageYourCharacter2_Name"));

			// Mage Class Selection: the window's first class button of the tier that is not the
			// character's class now.
			ClickWorldMapMenuEntry(Language.Current.GetValue("Ref_MageClassSelection_Name"), ReferenceMenu.ReferenceSection.ManageYourCharacter);
			Assert.True(MageClassSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame);
			Program.Frame();
			List<ZenmevelButton> classButtons = (List<ZenmevelButton>)Field(MageClassSelectionWindow.Instance, "classButtons");
			int index = Enumerable.Range(0, classButtons.Count).First(i => account.GetClassOfTierAndIndex(1, i) > MageClassType.None && account.GetClassOfTierAndIndex(1, i) != account.MageClass.Type);
			MageClassType chosen = account.GetClassOfTierAndIndex(1, index);
			((ZenmevelButtonClickDelegate)Field(classButtons[index], "clickDelegate"))();
			Assert.True(FramesUntil(() => account.MageClass.Type == chosen, 60));

			// Perk Selection: a level-1 perk other than the one in use.
			ClickWorldMapMenuEntry(Language.Current.GetValue("Ref_ManageYourCharacter2_Name"));
			ClickWorldMapMenuEntry(Language.Current.GetValue("Ref_PerkSelection_Name"), ReferenceMenu.ReferenceSection.ManageYourCharacter);
			Assert.True(PerkSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame);
			Program.Frame();
			List<ZenmevelButton> levelOne = ((List<List<ZenmevelButton>>)Field(PerkSelectionWindow.Instance, "perkButtonLists"))[0];
			int row = Enumerable.Range(0, levelOne.Count).First(r => levelOne[r].IsVisible && World.Instance.GetPerkOfLevelAndIndex(1, r) != account.GetPerkCurrentlyInUseForLevel(1));
			PerkType perk = World.Instance.GetPerkOfLevelAndIndex(1, row);
			((ZenmevelButtonClickDelegate)Field(levelOne[row], "clickDelegate"))();
			Assert.True(FramesUntil(() => account.GetPerkCurrentlyInUseForLevel(1) == perk, 60));
		}
		finally
		{
			Input.HeldKeys.Clear();
			QuitAndDelete("StrategyTests Manage");
		}
	}

	[Fact]
	public void SinglePlayerGamePausedByLosingFocusRunsAgainWhenFocusReturns()
	{
		global::Game game = global::Game.Instance;
		game.SetProcessMode(ProcessMode.SinglePlayer);
		game.SetRunStatus(RunStatus.Paused);
		global::Game.ApplicationHasFocus = true;
		try
		{
			game.CheckPauseStatus();
			Assert.Equal(RunStatus.Running, game.RunStatus);
		}
		finally
		{
			game.SetRunStatus(RunStatus.GameStart);
		}
	}
}
