/// <summary>
/// A scenario the update server may name in its "act only" list: matched by PublicGameID.
/// </summary>
public class ScenarioMetadata {
    public string ScenarioName = "";
    public string FriendlyName = "";
    public string PublicGameID = "";
}
