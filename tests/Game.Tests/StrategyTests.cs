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
	/// world map.
	/// </summary>
	private static void StartNewWorldOnTheWorldMap(string Name)
	{
		StartTests.EnsureStarted();
		if (global::Game.Instance.RunStatus != RunStatus.GameStart)
			global::Game.QuitGameAndTransitionToMainMenu();
		ZenmevelGUIManager.Instance.HideAllWindows();
		Assert.True(FramesUntil(() => MainMenu.Instance.ShouldBeDrawnNextGUIFrame, 600));
		if (Directory.Exists(WorldFolder(Name)))
			Directory.Delete(WorldFolder(Name), true);
		((ZenmevelButtonClickDelegate)Field(Field(MainMenu.Instance, "btnCreateNewWorld"), "clickDelegate"))();
		((ZenmevelTextbox)Field(StartNewWorldPopup.Instance, "txtWorldName")).SetText(Name);
		StartNewWorldPopup.Instance.StartNewWorldPopup_OK();
		Assert.True(FramesUntil(() => PickNewCharacterMenu.Instance.AvailableEntities.Count > 0, 600));
		typeof(PickNewCharacterMenu).GetMethod("HandleOptionChosen", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(PickNewCharacterMenu.Instance, new object[] { 0 });
		RenameNewCharacterWindow.Instance.RenameNewCharacterWindow_Confirm();
		Assert.True(FramesUntil(() => Player != null && Player.CurrentChunk != null && !global::Game.Instance.GetHasQueuedAbilityUses(), 600));

		Player.TryToUseChunkTransitionAbility(AbilityType.ExitToWorldMapChunk, null, -1, -1, false, false, true);
		Assert.True(FramesUntil(() => Player.CurrentChunk == null && Player.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly, 600));
		SettleOnWorldMap();
	}

	private static void StandOn(ZenmevelPoint Tile)
	{
		Player.PlayerCharacterInstanceSubData.SetWorldMapLocation(Tile, true);
		SettleOnWorldMap();
	}

	/// <summary>
	/// The world-map section's entry whose text starts with the given words, as the menu builds it.
	/// </summary>
	private static void ClickWorldMapMenuEntry(string Start)
	{
		ReferenceMenu.ReferenceSectionData section = ReferenceMenu.ReferenceSectionData.Lookup[(int)ReferenceMenu.ReferenceSection.WorldMap];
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
	public void SurvivorOrderedOntoACityBlockBuildsAClinicThereNextTurn()
	{
		try
		{
			StartNewWorldOnTheWorldMap("StrategyTests Build");
			Assert.Equal(WorldMapTileType.AbandonedTownCityBlock, World.Instance.GetCurrentTutorialRequirement().TileType);

			// Turn 1: the move order takes the survivor there and ends that tutorial step.
			NPCStateDescriptor survivor = World.Instance.NPCStateDescriptors.First(n => n.AllyData != null);
			Region cityBlock = NearestFreePurifiedTile(WorldMapTileType.AbandonedTownCityBlock);
			OrderSurvivorTo(survivor, cityBlock);
			Assert.Equal(cityBlock.GetWorldCoordinatesAsZenmevelPoint(), survivor.AllyData.WorldMapLocation);
			Assert.True(survivor.AllyData.HasActedThisTurn);
			Assert.Equal(WorldMapTileType.GrasslandFarmland, World.Instance.GetCurrentTutorialRequirement().TileType);

			// The turn advances as the advance-time mission queues it: the survivors eat and may act again.
			int food = World.Instance.StockpiledFood;
			global::Game.Instance.QueueAbilityUse(QueuedAbilityUse.Create(-1L, Ability.Create(AbilityType.AdvanceTurnRaw)));
			Assert.True(FramesUntil(() => World.Instance.GameTurn == 2, 60));
			Assert.True(World.Instance.StockpiledFood < food);
			Assert.False(survivor.AllyData.HasActedThisTurn);
			Assert.NotEmpty(World.Instance.MostRecentTurnEventsRecord.Events);
			Assert.True(TurnEventsDisplay.Instance.ShouldBeDrawnNextGUIFrame);
			ZenmevelGUIManager.Instance.HideAllWindows();

			// Turn 2: the dispatch window lists the clinic for the city block; sending it builds it.
			StandOn(cityBlock.GetWorldCoordinatesAsZenmevelPoint());
			DispatchMissionInterface.Instance.ResetCurrentItems();
			DispatchMissionTypeData clinic = DispatchMissionInterface.Instance.distinctItemList.Single(d => d.Type == DispatchMissionType.ConvertRegionToAbandonedTownClinic);
			typeof(DispatchMissionInterface).GetMethod("SendMission", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { clinic });
			Assert.True(FramesUntil(() => !global::Game.Instance.GetHasQueuedAbilityUses(), 60));
			Assert.Equal(WorldMapTileType.AbandonedTownClinic, cityBlock.TypeData.TileType);
			Assert.False(DispatchSpecificNPCInterface.Instance.isWaitingOnResponseFromServer); //the next order may be given
		}
		finally
		{
			QuitAndDelete("StrategyTests Build");
		}
	}

	[Fact]
	public void MercenaryPurificationFromTheRegionMenuCostsAHundredCoinsAndPurifiesTheTile()
	{
		try
		{
			StartNewWorldOnTheWorldMap("StrategyTests Purify");
			World.Instance.GameTurn = 3; //past the tutorial turns, where the menu offers it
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
			QuitAndDelete("StrategyTests Purify");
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
