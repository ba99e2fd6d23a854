using System.IO;
using UnityEngine;
using Xunit;
using static Tests.Drive;

namespace Tests;

/// <summary>
/// Menus and windows from the started program, through host's frame loop and real mouse clicks and key
/// presses: the settings window saves and gives the main menu back, Escape there takes back a volume only tried,
/// the updater window's Cancel gives the main menu back, one click on a saved world (a dot in its name) only
/// selects it, a popup shown over the licence window takes a click, and in a game Escape opens the escape menu,
/// whose Quit to Title returns to the main menu.
/// </summary>
[Collection("GUI windows")]
public class MenuTests
{
	/// <summary>
	/// The main menu of the one program start this test process has.
	/// </summary>
	private static void AtTheMainMenu()
	{
		StartTests.EnsureStarted();
		if (global::Game.Instance.RunStatus != RunStatus.GameStart)
			global::Game.QuitGameAndTransitionToMainMenu();
		ZenmevelGUIManager.Instance.HideAllWindows(); //the licence window of trial mode, or what other tests left open
		Assert.True(FramesUntil(() => MainMenu.Instance.ShouldBeDrawnNextGUIFrame && MainMenu.Instance.controls.Count > 0, 600));
		FramesUntil(() => false, 10); //the menu lays its buttons out again as it settles
		if (MainMenu.Instance.controls.OfType<ZenmevelButton>().Any(b => b.IsVisible && b.GetText() == Language.Current.GetValue("MainMen_btnBackToMainMenu")))
			Click(MainMenu.Instance, Language.Current.GetValue("MainMen_btnBackToMainMenu")); //a sub-menu another test left open
	}

	/// <summary>
	/// A left click (press, then release) in the middle of Area, given from the window's top left.
	/// </summary>
	private static void Click(AbstractZenmevelWindow Window, Rect Area)
	{
		Input.mousePosition = new Vector3(Window.Bounds.x + Area.x + Area.width / 2, Screen.height - (Window.Bounds.y + Area.y + Area.height / 2), 0f);
		Input.HeldKeys.Add(KeyCode.Mouse0);
		Input.PressedKeys.Add(KeyCode.Mouse0);
		Program.Frame();
		Input.PressedKeys.Clear();
		Input.HeldKeys.Clear();
		Input.ReleasedKeys.Add(KeyCode.Mouse0);
		Program.Frame();
		Input.ReleasedKeys.Clear();
		Program.Frame(); //a click runs at the start of the next GUI frame
	}

	private static void Click(AbstractZenmevelWindow Window, string ButtonText)
	{
		ZenmevelButton button = Window.controls.OfType<ZenmevelButton>().First(b => b.IsVisible && b.GetText() == ButtonText);
		Click(Window, button.childBounds);
	}

	private static void Press(KeyCode Key)
	{
		Input.HeldKeys.Add(Key);
		Input.PressedKeys.Add(Key);
		Program.Frame();
		Input.PressedKeys.Clear();
		Input.HeldKeys.Remove(Key);
		Input.ReleasedKeys.Add(Key);
		Program.Frame();
		Input.ReleasedKeys.Clear();
		Program.Frame();
	}

	[Fact]
	public void SettingsSaveKeepsAChangedToggleAndGivesTheMainMenuBack()
	{
		AtTheMainMenu();
		bool before = global::Game.Instance.GameSettings.PromptForWorldFolderBackupOnLoad;
		try
		{
			Click(MainMenu.Instance, Language.Current.GetValue("MainMen_btnSetting"));
			Assert.True(SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame);
			ZenmevelToggle toggle = SettingsMenu.Instance.controls.OfType<ZenmevelToggle>().First(t => t.IsVisible && t.Text == Language.Current.GetValue("chkPromptForWorldFolderBackupOnLoad"));
			Click(SettingsMenu.Instance, toggle.childBounds);
			Click(SettingsMenu.Instance, Language.Current.GetValue("Save"));

			Assert.False(SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame);
			Assert.Equal(!before, global::Game.Instance.GameSettings.PromptForWorldFolderBackupOnLoad);
			Assert.Contains("PromptForWorldFolderBackupOnLoad:" + (before ? "0" : "1"), File.ReadAllLines(Configuration.GetLocalApplicationDataFolder() + "GameSettings.txt"));
			// Saving reloads the textures (no texture pack folder ships); the menu's images come back with them.
			Assert.True(FramesUntil(() => MainMenu.Instance.ShouldBeDrawnNextGUIFrame, 300));
		}
		finally
		{
			global::Game.Instance.GameSettings.PromptForWorldFolderBackupOnLoad = before;
			global::Game.Instance.GameSettings.SaveToDisk();
		}
	}

	[Fact]
	public void EscapeClosesTheSettingsAndTakesBackAVolumeOnlyTriedThere()
	{
		AtTheMainMenu();
		int before = global::Game.Instance.GameSettings.SoundVolume;
		Click(MainMenu.Instance, Language.Current.GetValue("MainMen_btnSetting"));
		Click(SettingsMenu.Instance, Language.Current.GetValue("AudioSettings"));
		ZenmevelHorizontalSlider<int> sound = (ZenmevelHorizontalSlider<int>)Field(SettingsMenu.Instance, "soundVolumeSlider");
		Click(SettingsMenu.Instance, new Rect(sound.childBounds.x, sound.childBounds.y, 2, sound.childBounds.height)); //its left end: silent
		Assert.Equal(0, global::Game.Instance.GameSettings.SoundVolume);

		Press(KeyCode.Escape);
		Assert.False(SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame);
		Assert.Equal(before, global::Game.Instance.GameSettings.SoundVolume);
	}

	[Fact]
	public void APopupShownWhileTheLicenceWindowIsUpClosesOnAClickOnItsOK()
	{
		AtTheMainMenu();
		try
		{
			LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame = true; //as the start opens it in trial mode
			bool answered = false;
			global::Game.Instance.QueueNonBlockingPopup("Updates are available", delegate { answered = true; }); //as the update check does
			Assert.True(FramesUntil(() => Popup.Instance.ShouldBeDrawnNextGUIFrame, 60));
			FramesUntil(() => false, 5);
			Click(Popup.Instance, Language.Current.GetValue("OK"));

			Assert.True(answered);
			Assert.False(Popup.Instance.ShouldBeDrawnNextGUIFrame);
		}
		finally
		{
			ZenmevelGUIManager.Instance.HideAllWindows();
		}
	}

	[Fact]
	public void UpdaterWindowsCancelClosesItAndGivesTheMainMenuBack()
	{
		AtTheMainMenu();
		UpdaterLaunchWindow.Instance.ShouldBeDrawnNextGUIFrame = true; //what the menu's Updates button does
		FramesUntil(() => false, 5);
		Click(UpdaterLaunchWindow.Instance, Language.Current.GetValue("Cancel"));

		Assert.False(UpdaterLaunchWindow.Instance.ShouldBeDrawnNextGUIFrame);
		Assert.True(FramesUntil(() => MainMenu.Instance.ShouldBeDrawnNextGUIFrame, 60));
	}

	[Fact]
	public void OneClickOnASavedWorldSelectsItWithoutLoadingIt()
	{
		string folder = Configuration.CurrentDirectory + "Worlds/UiTests Select 1.5/";
		Directory.CreateDirectory(folder);
		try
		{
			AtTheMainMenu();
			Click(MainMenu.Instance, Language.Current.GetValue("MainMen_btnSinglePlayer"));
			Click(MainMenu.Instance, Language.Current.GetValue("MainMen_btnLoadWorld"));
			Assert.True(LoadGameMenu.Instance.ShouldBeDrawnNextGUIFrame);
			FramesUntil(() => false, 30); //more than a double click's time after the button's click

			ZenmevelButtonToggleSet<LoadGameMenu.FileData> worlds = LoadGameMenu.Instance.controls.OfType<ZenmevelButtonToggleSet<LoadGameMenu.FileData>>().First();
			// The list holds the folders of Worlds/ in the order the file system gives them, hidden ones left out.
			int index = Directory.GetDirectories(Configuration.CurrentDirectory + "Worlds/").Select(Path.GetFileName).Where(n => !n.StartsWith(".")).ToList().IndexOf("UiTests Select 1.5");
			Click(LoadGameMenu.Instance, new Rect(worlds.childBounds.x, worlds.childBounds.y + index * worlds.ItemSize.Height, worlds.ItemSize.Width, worlds.ItemSize.Height));

			Assert.Equal("UiTests Select 1.5", worlds.GetFirstSelectedItemOrNull().Filename);
			Assert.True(LoadGameMenu.Instance.ShouldBeDrawnNextGUIFrame); //a double click would have gone on to load it
		}
		finally
		{
			ZenmevelGUIManager.Instance.HideAllWindows();
			Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void EscapeOpensTheEscapeMenuInAGameAndItsQuitToTitleReturnsToTheMainMenu()
	{
		string name = "UiTests Escape";
		try
		{
			AtTheMainMenu();
			if (Directory.Exists(Configuration.CurrentDirectory + "Worlds/" + name))
				Directory.Delete(Configuration.CurrentDirectory + "Worlds/" + name, true);
			Click(MainMenu.Instance, Language.Current.GetValue("MainMen_btnSinglePlayer"));
			Click(MainMenu.Instance, Language.Current.GetValue("MainMen_btnCreateNewWorld"));
			StartNewWorldPopup.Instance.controls.OfType<ZenmevelTextbox>().First().SetText(name);
			Click(StartNewWorldPopup.Instance, Language.Current.GetValue("OK"));
			Assert.True(FramesUntil(() => PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame && PickNewCharacterMenu.Instance.AvailableEntities.Count > 0, 600));
			ZenmevelButton portrait = PickNewCharacterMenu.Instance.controls.OfType<ZenmevelButton>().First(b => b.IsVisible && b.GetText() == "");
			Click(PickNewCharacterMenu.Instance, portrait.childBounds);
			Click(RenameNewCharacterWindow.Instance, Language.Current.GetValue("RenameNewCharacterWindow_Confirm"));
			Assert.True(FramesUntil(() => global::Game.Instance.LocalPlayerAccount != null && global::Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null
				&& global::Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null && !ZenmevelGUIManager.Instance.GetHasOpenWindow(false, false, true), 600));

			Press(KeyCode.Escape);
			Assert.True(EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame);
			Click(EscapeMenu.Instance, Language.Current.GetValue("EscapeMen_btnExit"));
			Click(EscapeMenu.Instance, Language.Current.GetValue("EscapeMen_System_Quit"));

			Assert.True(FramesUntil(() => global::Game.Instance.RunStatus == RunStatus.GameStart && MainMenu.Instance.ShouldBeDrawnNextGUIFrame, 600));
			Assert.True(File.Exists(Configuration.CurrentDirectory + "Worlds/" + name + "/world.dat"));
		}
		finally
		{
			if (global::Game.Instance.RunStatus != RunStatus.GameStart)
				global::Game.QuitGameAndTransitionToMainMenu();
			if (Directory.Exists(Configuration.CurrentDirectory + "Worlds/" + name))
				Directory.Delete(Configuration.CurrentDirectory + "Worlds/" + name, true);
		}
	}
}
