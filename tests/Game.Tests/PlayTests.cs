using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using static Tests.Drive;

namespace Tests;

/// <summary>
/// Gameplay from the program's start, through host's frame loop and what the menus' buttons call: a new
/// world from the single-player menu, the character picker, walking and taking the stairs, saving from
/// the escape menu, quitting and loading the world again, dying and respawning.
/// </summary>
[Collection("GUI windows")]
public class PlayTests
{
	[Fact]
	public void NewWorldIsSavedByTheEscapeMenuAndLoadsBackWithItsPlayerInPlace()
	{
		try
		{
			GameEntity player = StartNewWorldAndPickACharacter("PlayTests Save");
			Assert.Equal(DungeonNodeType.OverlordKeepGameStart, player.CurrentChunk.Metadata.DungeonNode.NodeType);
			int chunkID = player.CurrentChunk.ChunkPrimaryKeyID;
			ZenmevelPoint location = player.CurrentLocation;

			EscapeMenu.Instance.Show(); //once it opens, on the next GUI frame, it saves a single-player world
			Assert.True(FramesUntil(() => File.Exists(WorldFolder("PlayTests Save") + "world.dat"), 3));
			Assert.True(File.Exists(WorldFolder("PlayTests Save") + "regions.dat"));

			// Exit > Quit, then Single Player > Load World > Load, answering No to the backup question.
			typeof(EscapeMenu).GetMethod("HandleQuit", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { false });
			Assert.True(FramesUntil(() => global::Game.Instance.RunStatus == RunStatus.GameStart, 300));
			Assert.Null(Player);
			MainMenu.Instance.LoadOrBackupGame("PlayTests Save");
			if (ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame)
				Click(ConfirmPopup.Instance, "btnCancel");

			Assert.True(FramesUntil(() => Player != null && Player.CurrentChunk != null && !global::Game.Instance.GetHasQueuedAbilityUses(), 300));
			Assert.Equal(RunStatus.Running, global::Game.Instance.RunStatus);
			Assert.Equal(chunkID, Player.CurrentChunk.ChunkPrimaryKeyID);
			Assert.Equal(location, Player.CurrentLocation);
		}
		finally
		{
			QuitAndDelete("PlayTests Save");
		}
	}

	[Fact]
	public void PlayerWalksToTheStairsAndTakesThemDownIntoTheNextRoom()
	{
		try
		{
			GameEntity player = StartNewWorldAndPickACharacter("PlayTests Stairs");
			GameEntity stairs = player.CurrentChunk.FindFirstGameEntityOfType(GameEntityType.OverlordStairsDown, AbsenteeType.FullSimulationChecking);
			Assert.NotNull(stairs);

			// Walk away from the stairs, then back onto them.
			int start = player.CurrentLocation.X;
			Press(KeyCode.D, 15);
			Assert.True(player.CurrentLocation.X > start + 64);
			Input.HeldKeys.Add(KeyCode.A);
			Assert.True(FramesUntil(() => player.CurrentLocation.X < stairs.CurrentLocation.X + 40, 120));
			Input.HeldKeys.Clear();
			FramesUntil(() => player.ActorInstanceSubData.CurrentMovementRateX == 0, 60);

			Press(KeyCode.E, 1);
			Assert.True(FramesUntil(() => Player.CurrentChunk != null && Player.CurrentChunk.Metadata.DungeonNode.NodeType == DungeonNodeType.OverlordKeepFirstCratesRoom, 300));
			GameEntity arrival = Player.CurrentChunk.FindFirstGameEntityOfType(GameEntityType.OverlordStairsUp, AbsenteeType.FullSimulationChecking);
			Assert.NotNull(arrival);
			Assert.Equal(arrival.CurrentLocation.X, Player.CurrentLocation.X);
			Assert.True(FramesUntil(() => Player.PlayerCharacterInstanceSubData.InTextInterjection == TextInterjectionType.EnteringOverlordKeepFirstOpenAirFreefall, 60)); //the room's own
		}
		finally
		{
			Input.HeldKeys.Clear();
			QuitAndDelete("PlayTests Stairs");
		}
	}

	[Fact]
	public void StairsStillTakeThePlayerOnWhenTheRoomsPassedThroughStayInMemory()
	{
		try
		{
			StartNewWorldAndPickACharacter("PlayTests Rooms");
			WalkOntoAndTake(GameEntityType.OverlordStairsDown);
			WalkOntoAndTake(GameEntityType.OverlordStairsDown);
			Assert.Equal(DungeonNodeType.OverlordKeepInsurrectionMembers, Player.CurrentChunk.Metadata.DungeonNode.NodeType);
			Assert.True(World.Instance.ChunksInMemory.Count >= 3);
			WalkOntoAndTake(GameEntityType.OverlordStairsDown);
			Assert.Equal(DungeonNodeType.OverlordKeepAtrium, Player.CurrentChunk.Metadata.DungeonNode.NodeType);
		}
		finally
		{
			Input.HeldKeys.Clear();
			QuitAndDelete("PlayTests Rooms");
		}
	}

	[Fact]
	public void DeadPlayerPressingInteractRespawnsWithFullHealth()
	{
		try
		{
			GameEntity player = StartNewWorldAndPickACharacter("PlayTests Respawn");
			Press(KeyCode.D, 5); //the first step ends the invincibility of having just come in
			float fullHealth = player.CurrentStamina;

			player.AddToStamina(-(player.CurrentStamina + 1), StaminaChangeType.NormalEnemyAtack);
			Program.Frame();
			Assert.True(player.IsDeadPlayer);
			Assert.True(FramesUntil(() => player.PlayerCharacterInstanceSubData.InTextInterjection == TextInterjectionType.PlayerHasDiedWhenItCostsAStrategicTurn, 60)); //a death costs a turn from Adept up

			Press(KeyCode.E, 1);
			Assert.True(FramesUntil(() => !Player.IsDeadPlayer && !global::Game.Instance.GetHasQueuedAbilityUses(), 300));
			Assert.Equal(fullHealth, Player.CurrentStamina);
		}
		finally
		{
			QuitAndDelete("PlayTests Respawn");
		}
	}

	[Fact]
	public void PrimaryAttackKeyKillsAHenchmanInFrontOfThePlayerWhichWinsItsKillAchievementAndTheChunkLetsItGo()
	{
		try
		{
			GameEntity player = StartNewWorldAndPickACharacter("PlayTests Attack");
			Assert.False(Achievement.GetIsAlreadyComplete(AchievementType.KillFanzara));
			int side = player.GetFacing() == ActorFacingDirection.West ? -1 : 1;
			GameEntity monster = GameEntity.CreateNew(World.Instance.GetNextGameEntityPrimaryKeyID(GameEntityType.HenchmanFanzara), GameEntityType.HenchmanFanzara,
				ZenmevelPoint.Create(player.CurrentLocation.X + side * 96, player.CurrentLocation.Y), 1f, null, player.CurrentChunk, CreationCollision.SkipBecauseAlreadyTested, -1);
			Program.Frame();
			float before = monster.CurrentStamina;

			Press(KeyCode.J, 1); //the primary spell's default key
			Assert.True(FramesUntil(() => monster.CurrentStamina < before, 30));
			// Dead, it shrinks and, once its health bar has shown, goes on the chunk's list of entities to remove.
			Assert.True(FramesUntil(() => player.CurrentChunk.GameEntitiesToRemove.Contains(monster), 240));
			Assert.True(Achievement.GetIsAlreadyComplete(AchievementType.KillFanzara));
			Assert.Equal(1, global::Game.Instance.GameSettings.AllTimeStatistics.KillsByEntityType.GetItemForKey(GameEntityType.HenchmanFanzara));
		}
		finally
		{
			QuitAndDelete("PlayTests Attack");
		}
	}

	[Fact]
	public void NewCharacterAndProfileRenamedInTheRenameWindowKeepTheTypedNames()
	{
		StartTests.EnsureStarted();
		string profile = global::Game.Instance.GameSettings.UsernameCurrentlyInUse;
		try
		{
			StartNewWorldAndPickACharacter("PlayTests Rename", "Rowan", "Ash");
			// Loading the world finds the player's account by the username in the settings.
			Assert.Same(global::Game.Instance.LocalPlayerAccount, World.Instance.FindPlayerAccountByCustomerIDAndUsername(global::Game.Instance.LocalCustomerID, global::Game.Instance.GameSettings.UsernameCurrentlyInUse));
		}
		finally
		{
			global::Game.Instance.GameSettings.UsernameCurrentlyInUse = profile;
			QuitAndDelete("PlayTests Rename");
		}
	}
}
