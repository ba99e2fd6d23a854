/// <summary>
/// One update offered by the update list: its version number (1500 for 1.500) and where to download it.
/// </summary>
public class VersionData {
    public int VersionNumber;
    public string DownloadLocation;
    /// <summary>
    /// Beta updates are fetched under a "B" name, official ones under an "O" name.
    /// </summary>
    public bool IsBeta = false;

    private VersionData() {}

    public static VersionData Create( int VersionNumber, string DownloadLocation ) {
        VersionData data = new VersionData();
        data.VersionNumber = VersionNumber;
        data.DownloadLocation = DownloadLocation;
        return data;
    }
}
