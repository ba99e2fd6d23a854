using Steamworks;

/// <summary>
/// The game's link to the Steam client. RunningCheck asks once at start-up whether Steam is there; while it is
/// not, IsRunning stays false, Steam's achievement column is not shown, and achievements are kept locally only.
/// </summary>
public static class SteamworksController
{
    public static bool IsRunning = false;
    /// <summary>
    /// True while Steam's overlay covers the game. Only Steam can report that, so without it this stays false.
    /// </summary>
    public static bool IsOverlayActive = false;

    /// <summary>
    /// Starts the Steam API and says in a line whether that worked.
    /// </summary>
    public static string RunningCheck()
    {
        IsRunning = SteamAPI.Init();
        return IsRunning ? "Steam is running." : "Steam is not running; achievements are kept locally.";
    }

    /// <summary>
    /// Called every frame: lets Steam deliver what it has queued.
    /// </summary>
    public static void PerCycleCheck()
    {
        if ( !IsRunning ) return;
        SteamAPI.RunCallbacks();
    }

    public static void Shutdown()
    {
        if ( !IsRunning ) return;
        SteamAPI.Shutdown();
        IsRunning = false;
    }
}
