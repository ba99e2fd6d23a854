/*
 * Tests the renderer's word wrap for sprite text, how a mouse press is routed between overlapping
 * controls by draw layer, and what loading a nonexistent image returns. Each test builds its
 * objects directly and checks their state without running the frame loop.
 */
using UnityEngine;
using Xunit;

namespace Tests;

public class RenderTests
{
	[Fact]
	public void WordWrapBreaksAtTheLastSpaceThatFitsTheWidth()
	{
		// SommetBlackOutline at size 10 advances 5.5 px a character: "aaaa bbbb" is 49.5 px wide.
		string text = "aaaa bbbb cccc";
		ZenmevelSize size = new UnityRenderer().MeasureAndWordWrapSpriteText(ref text, 50, BitmapFontType.SommetBlackOutline, 10f);

		Assert.Equal("aaaa bbbb\ncccc", text);
		// The reported width is the wrap width of 50, not the 49.5 px of the widest line.
		Assert.Equal(50, size.Width);
		Assert.Equal(25, size.Height);
	}

	[Fact]
	public void AWordWiderThanTheWidthKeepsALineOfItsOwn()
	{
		string text = "a bbbbbbbbbbbb c";
		// At 5.5 px a character, the 12-letter word needs 66 px, more than the 30 allowed, but it
		// is not split. Neither "a" nor "c" fits beside it, so lines break on both sides of the
		// word.
		new UnityRenderer().MeasureAndWordWrapSpriteText(ref text, 30, BitmapFontType.SommetBlackOutline, 10f);

		Assert.Equal("a\nbbbbbbbbbbbb\nc", text);
	}

	[Fact]
	public void AClickOnOverlappingControlsReachesOnlyTheOneInTheHigherLayer()
	{
		// New settings replace any that an earlier test left behind.
		global::Game.Instance.GameSettings = new GameSettings();
		global::Game.Instance.GameSettings.DisableSound = true;
		ZenmevelLabel lower = new ZenmevelLabel();
		ZenmevelLabel upper = new ZenmevelLabel();
		lower.childBounds = new Rect(0, 0, 100, 100);
		upper.childBounds = new Rect(0, 0, 100, 100);
		Rect parent = new Rect(0, 0, 1024, 768);
		// The upper control registers first, so registration order alone would pick the wrong one.
		upper.RenderNonGUI(null, DrawLayer.GUI_MainPopupOnly, Color.white, parent, new Vector2(0, 0), new Vector3(0, 0, 0));
		lower.RenderNonGUI(null, DrawLayer.PreGUI_Popups, Color.white, parent, new Vector2(0, 0), new Vector3(0, 0, 0));

		// The mouse position counts Y up from the bottom of the screen. This places the point 50
		// px down from the top, inside both 100 px rects.
		Input.mousePosition = new Vector3(50, Screen.height - 50, 0);
		ZenmevelMouseInput.Instance.ExtendedUseEvent = new UnityEngine.Event { type = EventType.MouseDown };
		DelayedRenderer.RunInputForAll();

		Assert.True(upper.IsMouseDown);
		Assert.False(lower.IsMouseDown);
	}

	[Fact]
	public void AMissingImageFileGivesABlankPlaceholderOfTheDesiredSize()
	{
		GameImage image = global::Game.Instance.LoadImage("NoSuchFolder/NoSuchImage", 64, CompressionType.None, TextureWrapMode.Clamp);
		// The count is read after LoadImage, so the increase asserted below comes from
		// StartLoading.
		int missingBefore = GameImage.NumberOfMissingImages;

		Assert.True(image.CheckIfNeedsToLoad());
		Assert.False(image.StartLoading());

		Assert.True(image.Data.IsNullFile);
		Assert.Equal(64, image.SpriteWidth);
		// The blank placeholder counts as loaded, so the image no longer asks to be loaded.
		Assert.False(image.CheckIfNeedsToLoad());
		Assert.Equal(missingBefore + 1, GameImage.NumberOfMissingImages);
	}
}
