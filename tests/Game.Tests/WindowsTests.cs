/*
 * Drives the game's GUI windows through whole simulated frames to check keyboard handling. Setup
 * readies the language, the renderer and a clean window stack, and RunFrame performs one frame's
 * mouse update, GUI draw and delayed input pass. Each test changes shared input state (active
 * binds, pressed or held keys) only inside try blocks whose finally restores it, because the
 * singletons outlive the test.
 */
using UnityEngine;
using Xunit;

namespace Tests;

/// <summary>
/// The windows share the GUI manager with GuiTests, so both run in one collection, not in parallel.
/// </summary>
[Collection("GUI windows")]
public class WindowsTests
{
	private static void Setup()
	{
		if (Language.Current == null)
			Language.Initialize("English");
		if (global::Game.Instance.renderer == null)
			global::Game.Instance.renderer = new UnityRenderer();
		ZenmevelGUIManager.Instance.HideAllWindows(); //windows other tests left open would take the keyboard first
	}

	private static void RunFrame()
	{
		ZenmevelMouseInput.Instance.UpdateMouseLocationFromUpdate();
		global::Game.IsFirstOnGUICallOfGUIFrame = true;
		ZenmevelGUIManager.Instance.DrawGUI();
		DelayedRenderer.RunInputForAll();
	}

	[Fact]
	public void CancelKeyOnAConfirmPopupRunsOnlyTheCancelDelegate()
	{
		Setup();
		bool confirmed = false;
		bool cancelled = false;
		ConfirmPopup.Instance.Show("Question", "Really?", delegate { confirmed = true; }, delegate { cancelled = true; });
		// The first frame draws the popup so it is on screen before the key arrives.
		RunFrame();

		// Reported active for a single frame only, as one press of the Cancel bind.
		global::Game.Instance.ActiveKeyBinds[(int)KeyBind.Cancel] = InputSource.Keyboard;
		try
		{
			RunFrame();
		}
		finally
		{
			global::Game.Instance.ActiveKeyBinds[(int)KeyBind.Cancel] = InputSource.None;
		}
		RunFrame();

		Assert.True(cancelled);
		Assert.False(confirmed);
		Assert.False(ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame);
	}

	[Fact]
	public void TheNextKeyPressedBecomesTheBindsFirstKeyAndHoldingEitherKeyHoldsTheBind()
	{
		Setup();
		InputBindingSet bindings = InputBindingSet.Current;
		bindings.ClearKeys(KeyBind.Ingame_Jump);
		bindings.SetNewKey(KeyBind.Ingame_Jump, KeyCode.F13);

		EditInputBindingWindow.Instance.Show(KeyBind.Ingame_Jump);
		Input.PressedKeys.Add(KeyCode.F14);
		try
		{
			RunFrame();
		}
		finally
		{
			Input.PressedKeys.Clear();
			InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
		}
		// The new key takes the first slot, and the old first key, F13, moves to the second.
		Assert.Equal(KeyCode.F14, bindings.Keyboard1[(int)KeyBind.Ingame_Jump]);
		Assert.Equal(KeyCode.F13, bindings.Keyboard2[(int)KeyBind.Ingame_Jump]);
		Assert.False(EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame);

		Input.HeldKeys.Add(KeyCode.F13);
		try
		{
			// CheckInput turns held keys into ActiveKeyBinds; it is run again in finally so Jump
			// is not left active.
			global::Game.Instance.CheckInput();
			Assert.Equal(InputSource.Keyboard, global::Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Jump]);
		}
		finally
		{
			Input.HeldKeys.Clear();
			global::Game.Instance.CheckInput();
		}
	}
}
