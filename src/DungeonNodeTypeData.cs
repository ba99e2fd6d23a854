using System;

/// <summary>
/// Static table with one entry per dungeon node type, and the parser chunk scripts use for the
/// node type names in their XML.
/// </summary>
public class DungeonNodeTypeData
{
    public DungeonNodeType Type;

    public DungeonNodeTypeData( DungeonNodeType Type )
    {
        this.Type = Type;
    }

    /// <summary>
    /// Parsing ignores case. An unknown name shows a red local message, writes a log entry and
    /// returns Length, which callers skip as "not found".
    /// </summary>
    public static DungeonNodeType ParseFromString( string Value )
    {
        try
        {
            DungeonNodeType result = (DungeonNodeType)Enum.Parse( typeof( DungeonNodeType ), Value, true );
            // Numeric strings parse to any number; only defined values count.
            if ( Enum.IsDefined( typeof( DungeonNodeType ), result ) )
                return result;
        }
        catch
        {
        }
        ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown DungeonNodeType '" + Value + "'", ColorMath.LightRed );
        ZenmevelDebugging.ZenmevelDebugLog( "Unknown DungeonNodeType '" + Value + "'", Verbosity.Displayed );
        return DungeonNodeType.Length;
    }

    #region static cache
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( DungeonNodeType i = (DungeonNodeType)0; i < DungeonNodeType.Length; ++i )
            Lookup[(int)i] = new DungeonNodeTypeData( i );
    }
    #endregion
    public static DungeonNodeTypeData[] Lookup = new DungeonNodeTypeData[(int)DungeonNodeType.Length];
    private static bool HasInitialized = false;
}
