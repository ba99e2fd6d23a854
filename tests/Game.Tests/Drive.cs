using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests;

/// <summary>
/// Driving the started program the way a player does: frames through host's loop, keys through the engine's input.
/// </summary>
internal static class Drive
{
	internal static bool FramesUntil(System.Func<bool> Condition, int MaxFrames)
	{
		for (int i = 0; i < MaxFrames && !Condition(); i++)
			Program.Frame();
		return Condition();
	}

	internal static object Field(object Owner, string Name)
	{
		return Owner.GetType().GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Owner);
	}

	/// <summary>
	/// A key pressed and held for some frames, once any text interjection holding the player is read through.
	/// </summary>
	internal static void Press(KeyCode Key, int FramesHeld)
	{
		ReadThroughInterjections();
		Input.HeldKeys.Add(Key);
		Input.PressedKeys.Add(Key);
		Program.Frame();
		Input.PressedKeys.Clear();
		for (int i = 1; i < FramesHeld; i++)
			Program.Frame();
		Input.HeldKeys.Remove(Key);
		Program.Frame();
	}

	/// <summary>
	/// What a player does while a text interjection holds the character: waits until each page is typed out and
	/// presses Return for the next, until it ends. Returns the presses it took.
	/// </summary>
	internal static int ReadThroughInterjections()
	{
		int presses = 0;
		System.Func<bool> held = () => Player != null && Player.PlayerCharacterInstanceSubData != null && Player.PlayerCharacterInstanceSubData.InTextInterjection != TextInterjectionType.None;
		while (held() && presses < 10)
		{
			if (!FramesUntil(() => !held() || global::Game.Instance.TextInterjectionHaveReachedEndOfCurrentPage, 600) || !held())
				break;
			Input.HeldKeys.Add(KeyCode.Return);
			Input.PressedKeys.Add(KeyCode.Return);
			Program.Frame();
			Input.PressedKeys.Clear();
			Input.HeldKeys.Remove(KeyCode.Return);
			Program.Frame();
			presses++;
		}
		return presses;
	}

	/// <summary>
	/// What a click on the window's button runs.
	/// </summary>
	internal static void Click(object Window, string ButtonField)
	{
		((ZenmevelButtonClickDelegate)Field(Field(Window, ButtonField), "clickDelegate"))();
	}

	/// <summary>
	/// From the main menu: Single Player, Create New World with the given name, then the first character the
	/// picker offers, under the names typed in the rename window (or those offered, left unchanged). Returns
	/// the player's character once it stands in its first chunk.
	/// </summary>
	internal static GameEntity StartNewWorldAndPickACharacter(string Name, string CharacterName = null, string ProfileName = null)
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

	internal static GameEntity Player
	{
		get { return global::Game.Instance.LocalPlayerAccount == null ? null : global::Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity; }
	}

	internal static string WorldFolder(string Name)
	{
		return Configuration.CurrentDirectory + "Worlds/" + Name + "/";
	}

	internal static void QuitAndDelete(string Name)
	{
		Input.HeldKeys.Clear();
		if (global::Game.Instance.RunStatus != RunStatus.GameStart)
			global::Game.QuitGameAndTransitionToMainMenu();
		if (Directory.Exists(WorldFolder(Name)))
			Directory.Delete(WorldFolder(Name), true);
	}

	internal static void WalkOntoAndTake(GameEntityType Door)
	{
		ReadThroughInterjections();
		GameEntity door = Player.CurrentChunk.FindFirstGameEntityOfType(Door, AbsenteeType.FullSimulationChecking);
		Assert.NotNull(door);
		KeyCode key = door.CurrentLocation.X > Player.CurrentLocation.X ? KeyCode.D : KeyCode.A;
		Input.HeldKeys.Add(key);
		FramesUntil(() => System.Math.Abs(Player.CurrentLocation.X - door.CurrentLocation.X) < 40, 120);
		Input.HeldKeys.Clear();
		FramesUntil(() => Player.ActorInstanceSubData.CurrentMovementRateX == 0, 60);
		Chunk from = Player.CurrentChunk;
		Press(KeyCode.E, 1);
		Assert.True(FramesUntil(() => Player.CurrentChunk != from && (Player.CurrentChunk != null || Player.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly) && global::Game.Instance.QueuedCrossChunkEffects.Count == 0, 300));
	}

	/// <summary>
	/// From the start room down the keep's stairs to the atrium and through its left door into the armory.
	/// </summary>
	internal static void WalkToTheArmory()
	{
		for (int i = 0; i < 3; i++)
			WalkOntoAndTake(GameEntityType.OverlordStairsDown);
		WalkOntoAndTake(GameEntityType.OverlordSideDoorLeft);
	}

	/// <summary>
	/// To the armory, and out by its secret passage onto the world map.
	/// </summary>
	internal static void WalkOutOfTheKeepOntoTheWorldMap()
	{
		WalkToTheArmory();
		WalkOntoAndTake(GameEntityType.OverlordSecretPassageExitToWorldMap);
	}
}
