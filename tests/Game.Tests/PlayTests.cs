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
	/// <summary>
	/// What a click on the window's button runs.
	/// </summary>
	private static void Click(object Window, string ButtonField)
	{
		((ZenmevelButtonClickDelegate)Field(Field(Window, ButtonField), "clickDelegate"))();
	}

	/// <summary>
	/// From the main menu: Single Player, Create New World with the given name, then the first character the
	/// picker offers, under the names typed in the rename window (or those offered, left unchanged). Returns
	/// the player's character once it stands in its first chunk.
	/// </summary>
	private static GameEntity StartNewWorldAndPickACharacter(string Name, string CharacterName = null, string ProfileName = null)
	{
		StartTests.EnsureStarted();
		if (global::Game.Instance.RunStatus != RunStatus.GameStart)
			global::Game.QuitGameAndTransitionToMainMenu();
		ZenmevelGUIManager.Instance.HideAllWindows(); //the licence window of trial mode, or what other tests left open
		Assert.True(FramesUntil(() => MainMenu.Instance.ShouldBeDrawnNextGUIFrame, 300));
		if (Directory.Exists(WorldFolder(Name)))
			Directory.Delete(WorldFolder(Name), true);

		Click(MainMenu.Instance, "btnCreateNewWorld");
		((ZenmevelTextbox)Field(StartNewWorldPopup.Instance, "txtWorldName")).SetText(Name);
		StartNewWorldPopup.Instance.StartNewWorldPopup_OK();
		Assert.Equal(RunStatus.Running, global::Game.Instance.RunStatus);
		Assert.NotEmpty(World.Instance.AllRegions);

		Assert.True(FramesUntil(() => PickNewCharacterMenu.Instance.AvailableEntities.Count > 0, 300));
		string offered = PickNewCharacterMenu.Instance.AvailableEntities[0].GetEffectiveEntityName();
		typeof(PickNewCharacterMenu).GetMethod("HandleOptionChosen", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(PickNewCharacterMenu.Instance, new object[] { 0 });
		if (CharacterName != null)
			((ZenmevelTextbox)Field(RenameNewCharacterWindow.Instance, "txtCharacterName")).SetText(CharacterName);
		if (ProfileName != null)
			((ZenmevelTextbox)Field(RenameNewCharacterWindow.Instance, "txtProfileName")).SetText(ProfileName);
		RenameNewCharacterWindow.Instance.RenameNewCharacterWindow_Confirm();
		Assert.True(FramesUntil(() => Player != null && Player.CurrentChunk != null && !global::Game.Instance.GetHasQueuedAbilityUses(), 300));
		Assert.Equal(CharacterName ?? offered, Player.GetEffectiveEntityName());
		// Keys act once the screen has faded in and the closed windows' short grace time is over.
		FramesUntil(() => global::Game.Instance.QueuedCrossChunkEffects.Count == 0 && global::Game.Instance.AmountOfTimeSinceWindowOpen >= 0.2f, 300);
		return Player;
	}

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
		}
		finally
		{
			Input.HeldKeys.Clear();
			QuitAndDelete("PlayTests Stairs");
		}
	}

	private static void WalkOntoAndTake(GameEntityType Door)
	{
		GameEntity door = Player.CurrentChunk.FindFirstGameEntityOfType(Door, AbsenteeType.FullSimulationChecking);
		Assert.NotNull(door);
		KeyCode key = door.CurrentLocation.X > Player.CurrentLocation.X ? KeyCode.D : KeyCode.A;
		Input.HeldKeys.Add(key);
		FramesUntil(() => System.Math.Abs(Player.CurrentLocation.X - door.CurrentLocation.X) < 40, 120);
		Input.HeldKeys.Clear();
		FramesUntil(() => Player.ActorInstanceSubData.CurrentMovementRateX == 0, 60);
		Chunk from = Player.CurrentChunk;
		Press(KeyCode.E, 1);
		Assert.True(FramesUntil(() => Player.CurrentChunk != null && Player.CurrentChunk != from && global::Game.Instance.QueuedCrossChunkEffects.Count == 0, 300));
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
	public void PrimaryAttackKeyKillsAMonsterInFrontOfThePlayerAndTheChunkLetsItGo()
	{
		try
		{
			GameEntity player = StartNewWorldAndPickACharacter("PlayTests Attack");
			int side = player.GetFacing() == ActorFacingDirection.West ? -1 : 1;
			GameEntity monster = GameEntity.CreateNew(World.Instance.GetNextGameEntityPrimaryKeyID(GameEntityType.Sphinx), GameEntityType.Sphinx,
				ZenmevelPoint.Create(player.CurrentLocation.X + side * 96, player.CurrentLocation.Y), 1f, null, player.CurrentChunk, CreationCollision.SkipBecauseAlreadyTested, -1);
			Program.Frame();
			float before = monster.CurrentStamina;

			Press(KeyCode.J, 1); //the primary spell's default key
			Assert.True(FramesUntil(() => monster.CurrentStamina < before, 30));
			// Dead, it shrinks and, once its health bar has shown, goes on the chunk's list of entities to remove.
			Assert.True(FramesUntil(() => player.CurrentChunk.GameEntitiesToRemove.Contains(monster), 240));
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

	[Fact]
	public void BossInterjectionWinsItsAchievement()
	{
		try
		{
			StartNewWorldAndPickACharacter("PlayTests Achievement");
			global::Game.Instance.GameSettings.AllTimeStatistics.Achievements.Remove(AchievementType.DefeatElder); //won in an earlier run
			int before = CompletedInAchievementsWindow();

			Ability.QueueTextInterjectionForAllPlayers(TextInterjectionType.VanquishedElder, "");
			Assert.True(FramesUntil(() => Player.PlayerCharacterInstanceSubData.InTextInterjection == TextInterjectionType.VanquishedElder, 30));
			Assert.Equal(before + 1, CompletedInAchievementsWindow());
		}
		finally
		{
			QuitAndDelete("PlayTests Achievement");
		}
	}

	/// <summary>
	/// The completed count that the achievements window shows ("3/10 ..."), opened and closed again.
	/// </summary>
	private static int CompletedInAchievementsWindow()
	{
		AchievementsWindow.Instance.Show(AchievementsWindow.AchievementsWindowTab.Achievements);
		string summary = ((ZenmevelLabel)Field(AchievementsWindow.Instance, "achievementsSummaryLabel")).GetText();
		Click(AchievementsWindow.Instance, "closeButton");
		return int.Parse(summary.Substring(0, summary.IndexOf('/')));
	}
}
