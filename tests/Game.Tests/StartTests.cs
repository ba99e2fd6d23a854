using System.Reflection;
using UnityEngine;
using Xunit;
using static Tests.Drive;

namespace Tests;

/// <summary>
/// The start as a user meets it, through host's frame loop: the init steps run, trial mode opens the licence
/// window, and once the user cancels it the main menu shows with its outer buttons, and its Quit ends the
/// frame loop.
/// </summary>
[Collection("GUI windows")]
public class StartTests
{
	private static bool started;
	private static bool finishedInit, guiImagesLoaded, trialModeAtInit, licenceWindowOpenAtInit, menuHeldBackByLicenceWindow;
	private static RunStatus runStatusAtInit;

	/// <summary>
	/// The program starts once in a test process, for whichever test needs it first; what the init steps
	/// left is kept for StartRunsTheInitStepsAndReachesTheMainMenu.
	/// </summary>
	internal static void EnsureStarted()
	{
		if (started)
			return;
		started = true;
		ZenmevelGUIManager.Instance.HideAllWindows(); //windows other tests left open would hold the menu back
		GameImage.LoadingGameImages.Clear(); //and so would images they left half loaded
		Program.Setup();
		finishedInit = FramesUntil(() => global::Game.Instance.HasFinishedInit, 600);
		runStatusAtInit = global::Game.Instance.RunStatus;
		guiImagesLoaded = global::Game.defButton.Image != null; //init step 3 ran to its end
		trialModeAtInit = global::Game.Instance.IsTrialModeEffective;
		licenceWindowOpenAtInit = LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame; //init step 8, in trial mode
		Program.Frame();
		menuHeldBackByLicenceWindow = !MainMenu.Instance.ShouldBeDrawnNextGUIFrame;
	}

	[Fact]
	public void StartRunsTheInitStepsAndReachesTheMainMenu()
	{
		EnsureStarted();
		Assert.True(finishedInit);
		Assert.Equal(RunStatus.GameStart, runStatusAtInit);
		Assert.True(guiImagesLoaded);
		Assert.True(trialModeAtInit);
		Assert.True(licenceWindowOpenAtInit);
		Assert.True(menuHeldBackByLicenceWindow);
		if (global::Game.Instance.RunStatus != RunStatus.GameStart)
			global::Game.QuitGameAndTransitionToMainMenu(); //a world another test left running

		// The user presses Escape: the licence window's Cancel.
		Input.HeldKeys.Add(KeyCode.Escape);
		Input.PressedKeys.Add(KeyCode.Escape);
		Program.Frame();
		Input.PressedKeys.Remove(KeyCode.Escape);
		Input.HeldKeys.Remove(KeyCode.Escape);

		// The menu shows once the images it waits on have streamed in; then its outer buttons carry their texts.
		Assert.True(FramesUntil(() => MainMenu.Instance.ShouldBeDrawnNextGUIFrame && MainMenu.Instance.controls.Count > 0, 600));
		Assert.Equal(RunStatus.GameStart, global::Game.Instance.RunStatus);
		Assert.True(global::Game.Instance.IsTrialModeEffective);
		List<string> texts = MainMenu.Instance.controls.OfType<ZenmevelButton>().Where(b => b.IsVisible).Select(b => b.GetText()).ToList();
		Assert.Subset(texts.ToHashSet(), new HashSet<string> { "Single Player", "Multiplayer", "Settings", "Achievements", "What's New", "Quit" });
		Assert.DoesNotContain(texts, t => t.StartsWith("MISSING"));
		// No frame threw on the way: host hands what a message throws to the engine's log, which the game keeps.
		List<string> logged = (List<string>)typeof(MainCameraLogic).GetField("errorMessagesReceivedFromUnityDuringThisExecution", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MainCameraLogic.Instance);
		Assert.DoesNotContain(logged, m => m.Contains("Exception"));

		// Quit goes through the game's own close, which ends host's frame loop. The menu lays its buttons out
		// again as it settles, so the click is aimed anew each frame.
		ZenmevelButton quit = MainMenu.Instance.controls.OfType<ZenmevelButton>().First(b => b.GetText() == "Quit");
		for (int i = 0; i < 30 && !Application.QuitRequested; i++)
		{
			Rect onScreen = quit.GetBounds(MainMenu.Instance.Bounds);
			Input.mousePosition = new Vector3(onScreen.x + onScreen.width / 2, Screen.height - (onScreen.y + onScreen.height / 2), 0f);
			Input.PressedKeys.Add(KeyCode.Mouse0);
			Program.Frame();
			Input.PressedKeys.Clear();
			Program.Frame();
		}
		Assert.True(Application.QuitRequested);
	}
}
