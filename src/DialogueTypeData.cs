using System;

/// <summary>
/// Static table with one entry per dialogue type.
/// </summary>
public class DialogueTypeData
{
    public DialogueType Type;

    public DialogueTypeData( DialogueType Type )
    {
        this.Type = Type;
    }

    #region static cache
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        // The enum has no Length member, so the table is sized by its values.
        Array values = Enum.GetValues( typeof( DialogueType ) );
        Lookup = new DialogueTypeData[values.Length];
        foreach ( DialogueType i in values )
            Lookup[(int)i] = new DialogueTypeData( i );
    }
    #endregion
    public static DialogueTypeData[] Lookup = new DialogueTypeData[0];
    private static bool HasInitialized = false;
}
