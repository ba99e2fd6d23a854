using UnityEngine;
using Xunit;

namespace Tests;

/// <summary>
/// The start as a user meets it, through host's frame loop: the init steps run, trial mode opens the licence
/// window, and once the user cancels it the main menu shows with its outer buttons, and its Quit ends the
/// frame loop.
/// </summary>
[Collection("GUI windows")]
public class StartTests
{
	private static bool FramesUntil(System.Func<bool> Condition, int MaxFrames)
	{
		for (int i = 0; i < MaxFrames && !Condition(); i++)
			Program.Frame();
		return Condition();
	}

	[Fact]
	public void StartRunsTheInitStepsAndReachesTheMainMenu()
	{
		ZenmevelGUIManager.Instance.HideAllWindows(); //windows other tests left open would hold the menu back
		GameImage.LoadingGameImages.Clear(); //and so would images they left half loaded
		Program.Setup();
		Assert.True(FramesUntil(() => global::Game.Instance.HasFinishedInit, 600));
		Assert.Equal(RunStatus.GameStart, global::Game.Instance.RunStatus);
		Assert.True(global::Game.Instance.IsTrialModeEffective);
		Assert.True(LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame);
		Program.Frame();
		Assert.False(MainMenu.Instance.ShouldBeDrawnNextGUIFrame);

		// The user presses Escape: the licence window's Cancel.
		Input.HeldKeys.Add(KeyCode.Escape);
		Input.PressedKeys.Add(KeyCode.Escape);
		Program.Frame();
		Input.PressedKeys.Remove(KeyCode.Escape);
		Input.HeldKeys.Remove(KeyCode.Escape);

		Assert.True(FramesUntil(() => MainMenu.Instance.ShouldBeDrawnNextGUIFrame, 120));
		Assert.False(LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame);
		Assert.True(global::Game.Instance.IsTrialModeEffective);
		FramesUntil(() => MainMenu.Instance.ShouldBeDrawnNextGUIFrame && MainMenu.Instance.controls.Count > 0, 600);
		List<string> texts = MainMenu.Instance.controls.OfType<ZenmevelButton>().Select(b => b.GetText()).ToList();
		string diag = "controls=" + MainMenu.Instance.controls.Count + " open=" + string.Join(",", ZenmevelGUIManager.Instance.AllWindows.Where(w => w.ShouldBeDrawnNextGUIFrame).Select(w => w.GetType().Name)) + " run=" + global::Game.Instance.RunStatus + " server=" + global::Game.Instance.ProcessMode + " renderer=" + (global::Game.Instance.renderer != null) + " remaining=" + global::Game.Instance.RemainingItems + " ccefade=" + CrossChunkEffect.LastWasFadingOut + "/" + CrossChunkEffect.TimeSinceWasLastFinished + " ccexit=" + global::Game.Instance.IsCrossChunkEffectExit + "/" + global::Game.Instance.QueuedCrossChunkEffects.Count + " hp=" + global::Game.Instance.LoadingHighPriorityItems + " uiless=" + global::Game.IsUILess + " imgs=" + string.Join(",", GameImage.LoadingGameImages.Select(i => i.ImageDisplayName + ":" + i.IsCurrentlyLoading + ":" + i.FailedToLoad));
		Assert.True(texts.Contains("Single Player"), diag);
		Assert.Contains("Quit", texts);
		Assert.DoesNotContain(texts, t => t.Contains("MISSING"));

		// Quit goes through the game's own close, which ends host's frame loop.
		ZenmevelButton quit = MainMenu.Instance.controls.OfType<ZenmevelButton>().First(b => b.GetText() == "Quit");
		Rect onScreen = quit.GetBounds(MainMenu.Instance.Bounds);
		Input.mousePosition = new Vector3(onScreen.x + onScreen.width / 2, Screen.height - (onScreen.y + onScreen.height / 2), 0f);
		Input.PressedKeys.Add(KeyCode.Mouse0);
		Program.Frame();
		Input.PressedKeys.Clear();
		bool q = FramesUntil(() => Application.QuitRequested, 3);
		System.IO.File.AppendAllText("/tmp/start/diag.txt", q + " menu=" + MainMenu.Instance.Bounds + " " + string.Join("|", MainMenu.Instance.controls.OfType<ZenmevelButton>().Select(b => b.GetText() + "@" + b.GetBounds(MainMenu.Instance.Bounds).x + "," + b.GetBounds(MainMenu.Instance.Bounds).y + (b.IsVisible ? "" : "(h)"))) + "\n");
		Assert.True(q, "platform=" + Application.platform + " open=" + string.Join(",", ZenmevelGUIManager.Instance.AllWindows.Where(w => w.ShouldBeDrawnNextGUIFrame).Select(w => w.GetType().Name)) + " held=" + string.Join(",", Input.HeldKeys) + " rect=" + onScreen.x + "," + onScreen.y + "," + onScreen.width + "," + onScreen.height + " screen=" + Screen.width + "x" + Screen.height + " actual=" + global::Game.Instance.ActualWidth + " textbox=" + (ZenmevelGUIManager.Instance.ActiveTextbox != null) + " focus=" + global::Game.OnGUICallsSinceApplicationLastGotFocus + " vis=" + quit.IsVisible);
	}
}
