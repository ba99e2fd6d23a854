/// <summary>
/// Counts of ambient-track loads and load errors for the debug display.
/// </summary>
public class GameAmbientTrack
{
    public static int LoadedAmbientWWWs = 0;
    public static int LoadedAmbientWWWErrors = 0;
}
