using UnityEngine;
using Xunit;

namespace Tests;

public class GuiTests
{
	/// <summary>
	/// Shows the game's Popup the way its callers do and returns its (visible) OK button.
	/// </summary>
	private static ZenmevelButton ShowPopup(ZenmevelButtonClickDelegate OnOk)
	{
		if (Language.Current == null)
			Language.Initialize("English");
		if (global::Game.Instance.renderer == null)
			global::Game.Instance.renderer = new UnityRenderer();
		if (global::Game.Instance.GameSettings == null)
			global::Game.Instance.GameSettings = new GameSettings(); //the engine's OnGUI draws no window before settings load
		ZenmevelGUIManager.Instance.HideAllWindows(); //windows other tests left open would take the input first
		Popup.Instance.Show("Caption", "Content", false, OptOutType.None, OnOk);
		Assert.True(Popup.Instance.ShouldBeDrawnNextGUIFrame);
		return (ZenmevelButton)Popup.Instance.controls.Find(c => c is ZenmevelButton && c.IsVisible);
	}

	/// <summary>
	/// One frame as the engine runs it: Update reads the mouse, then OnGUI draws the windows and
	/// hands the input to the controls that were drawn.
	/// </summary>
	private static void RunFrame()
	{
		ZenmevelMouseInput.Instance.UpdateMouseLocationFromUpdate();
		global::Game.IsFirstOnGUICallOfGUIFrame = true;
		ZenmevelGUIManager.Instance.DrawGUI();
		DelayedRenderer.RunInputForAll();
	}

	[Fact]
	public void ClickingOverTheButtonOfAShownPopupRunsItsDelegate()
	{
		bool clicked = false;
		ZenmevelButton ok = ShowPopup(delegate { clicked = true; });
		RunFrame(); //drawn once, so the button knows where it is

		Rect onScreen = ok.GetBounds(Popup.Instance.Bounds);
		Input.mousePosition = new Vector3(onScreen.x + onScreen.width / 2, Screen.height - (onScreen.y + onScreen.height / 2), 0f);
		Input.PressedKeys.Add(KeyCode.Mouse0);
		try
		{
			RunFrame();
		}
		finally
		{
			Input.PressedKeys.Clear();
		}
		RunFrame(); //queued clicks run at the start of the next GUI frame

		Assert.True(clicked);
		Assert.False(Popup.Instance.ShouldBeDrawnNextGUIFrame);
	}

	[Fact]
	public void ConfirmKeyPressesTheButtonUnderTheKeyboardCursorButAClickElsewhereDoesNot()
	{
		bool clicked = false;
		ShowPopup(delegate { clicked = true; });
		Input.mousePosition = new Vector3(1, 1, 0f);
		Input.PressedKeys.Add(KeyCode.Mouse0);
		try
		{
			RunFrame();
			RunFrame();
		}
		finally
		{
			Input.PressedKeys.Clear();
		}
		Assert.False(clicked);

		global::Game.Instance.ActiveKeyBinds[(int)KeyBind.Confirm] = InputSource.Keyboard;
		try
		{
			RunFrame();
		}
		finally
		{
			global::Game.Instance.ActiveKeyBinds[(int)KeyBind.Confirm] = InputSource.None;
		}
		RunFrame();

		Assert.True(clicked);
		Assert.False(Popup.Instance.ShouldBeDrawnNextGUIFrame);
	}
}
