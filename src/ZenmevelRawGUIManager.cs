/// <summary>
/// Low-level screen zones that take mouse events outside the windows, with a debug display that
/// outlines them. No part of the game registers a zone, so there is nothing to draw.
/// </summary>
public class ZenmevelRawGUIManager
{
    public static ZenmevelRawGUIManager Instance = new ZenmevelRawGUIManager();

    public bool DebugDisplayOn = false;

    private ZenmevelRawGUIManager()
    {
    }

    public void DrawAllEnabledScreenZones( UnityRenderer R )
    {
    }

    public void ReinitializeForNewGame()
    {
        this.DebugDisplayOn = false;
    }
}
