/// <summary>
/// Static table with one entry per magic element: its localized name.
/// </summary>
public class MagicElementData
{
    public MagicElement Type;

    public string Name = string.Empty;

    public MagicElementData( MagicElement Type )
    {
        this.Type = Type;

        switch ( this.Type )
        {
            // None and Length are enum bounds with no name.
            case MagicElement.None:
            case MagicElement.Length:
                break;
            default:
                this.Name = Language.Current.GetValue( "MagicElement_Name_" + this.Type.ToString() );
                break;
        }
    }

    #region static cache
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( MagicElement i = MagicElement.None; i < MagicElement.Length; ++i )
            Lookup[(int)i] = new MagicElementData( i );
    }
    #endregion
    public static MagicElementData[] Lookup = new MagicElementData[(int)MagicElement.Length];
    private static bool HasInitialized = false;
}
