/// <summary>
/// The news the update server sends for the main menu: a header and poster line, and an optional
/// page with an image that links somewhere.
/// </summary>
public class MainMenuNewsData
{
    public string Header = "";
    public string Poster = "";
    public string HTMLAddress = "";
    public string HTMLImageURLOrIDOrImageString = "";
    public string ImageLinksTo = "";
}
