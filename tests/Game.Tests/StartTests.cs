using UnityEngine;
using Xunit;

namespace Tests;

/// <summary>
/// The start as a user meets it, through host's frame loop: the init steps run, trial mode opens the licence
/// window, and once the user cancels it the main menu shows with its outer buttons.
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
		Program.Frame();
		List<string> texts = MainMenu.Instance.controls.OfType<ZenmevelButton>().Select(b => b.GetText()).ToList();
		Assert.Contains("Single Player", texts);
		Assert.Contains("Quit", texts);
		Assert.DoesNotContain(texts, t => t.Contains("MISSING"));
	}
}
