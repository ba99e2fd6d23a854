/// <summary>
/// Static table with one entry per NetworkSyncSize code.
/// </summary>
public class NetworkSyncSizeData
{
    public NetworkSyncSize Type;

    public NetworkSyncSizeData( NetworkSyncSize Type )
    {
        this.Type = Type;
    }

    #region static cache
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        // The enum has no Length member; NOver400 is its last code.
        for ( NetworkSyncSize i = NetworkSyncSize.One; i <= NetworkSyncSize.NOver400; ++i )
            Lookup[(int)i] = new NetworkSyncSizeData( i );
    }
    #endregion
    public static NetworkSyncSizeData[] Lookup = new NetworkSyncSizeData[(int)NetworkSyncSize.NOver400 + 1];
    private static bool HasInitialized = false;
}
