using System.Collections.Generic;

/// <summary>
/// The scenarios installed with the game. This game ships none, so the list is empty and the update server's
/// "act only" list matches nothing.
/// </summary>
public class ScenarioListManager {
    public static ScenarioListManager Instance = new ScenarioListManager();
    public readonly List<ScenarioMetadata> Metadata = new List<ScenarioMetadata>();

    private ScenarioListManager() {}
}
