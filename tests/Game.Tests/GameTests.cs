/*
 * Tests on the shared Game singleton. They check that a pause request turns Running into Paused
 * after one frame, and that losing focus in single-player pauses only once. They check that a
 * world-map tile's region centre translates to and from non-isometric coordinates, and that empty
 * or malformed licence keys keep trial mode. Because Game.Instance outlives each test, the tests
 * put RunStatus and focus back afterwards.
 */
using Xunit;

namespace Tests;

public class GameTests
{
	[Fact]
	public void PauseRequestTurnsRunningIntoPausedOnTheNextFrame()
	{
		global::Game game = global::Game.Instance;
		game.SetRunStatus(RunStatus.Running);
		// IsPausing is only a request; RunFrame acts on it and is expected to clear it.
		game.IsPausing = true;

		game.RunFrame();

		Assert.Equal(RunStatus.Paused, game.RunStatus);
		Assert.False(game.IsPausing);
		game.SetRunStatus(RunStatus.GameStart);
		Assert.Equal(RunStatus.GameStart, game.RunStatus);
	}

	[Fact]
	public void LosingFocusPausesARunningSinglePlayerGameOnce()
	{
		global::Game game = global::Game.Instance;
		game.SetProcessMode(ProcessMode.SinglePlayer);
		game.SetRunStatus(RunStatus.Running);
		// Clearing this flag lets the first CheckPauseStatus after focus is lost issue a pause.
		game.HasIssuedPauseCommandSinceFocusWasLost = false;
		global::Game.ApplicationHasFocus = false;
		try
		{
			game.CheckPauseStatus();
			Assert.True(game.IsPausing);

			// The first call set HasIssuedPauseCommandSinceFocusWasLost, so a second call while
			// focus is still lost must not pause again.
			game.IsPausing = false;
			game.CheckPauseStatus();
			Assert.False(game.IsPausing);
		}
		finally
		{
			// ApplicationHasFocus is static, so the finally block restores it even when an
			// assertion fails.
			global::Game.ApplicationHasFocus = true;
			game.IsPausing = false;
			game.SetRunStatus(RunStatus.GameStart);
		}
	}

	[Fact]
	public void WorldMapTileAndItsRegionCentreTranslateIntoEachOther()
	{
		ZenmevelRectangle rect = Region.GetRegionRectangleFromWorldMapTileCoordinates(5, 3);
		UnityEngine.Vector2 centre = global::Game.TranslateIsometricWorldMapTileCoordinatesToNonIsometricWorldMapCoordinates(ZenmevelPoint.Create(5, 3));

		// The non-isometric coordinates count in tile widths of 128 pixels.
		Assert.Equal(rect.X + rect.Width / 2, UnityEngine.Mathf.RoundToInt(centre.x * 128));
		Assert.Equal(rect.Y + rect.Height / 2, UnityEngine.Mathf.RoundToInt(centre.y * 128));
		// A point 60 pixels right of and 2 pixels below the centre must still translate back to
		// tile (5, 3).
		ZenmevelPoint nearCorner = global::Game.TranslateNonIsometricWorldMapCoordinatesToIsometricWorldMapTileCoordinates(new UnityEngine.Vector2(centre.x + 60 / 128f, centre.y + 2 / 128f));
		Assert.Equal(5, nearCorner.X);
		Assert.Equal(3, nearCorner.Y);
	}

	[Fact]
	public void MissingOrMalformedKeyLeavesTrialModeInForce()
	{
		global::Game game = global::Game.Instance;
		game.CheckLicenseKey("");
		Assert.True(game.IsTrialModeEffective);

		// The test expects a negative LocalCustomerID for a key of four dash-separated numbers,
		// meaning no customer was accepted.
		game.CheckLicenseKey("12345-10-20-30");
		Assert.True(game.LocalCustomerID < 0);
		Assert.True(game.IsTrialModeEffective);
		Assert.False(game.IsLicenseKeyOverride);
	}
}
