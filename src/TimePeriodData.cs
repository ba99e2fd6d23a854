using System.Collections.Generic;

/// <summary>
/// Static table with one entry per time period: its localized name. Also keeps the list the
/// character picker filters by.
/// </summary>
public class TimePeriodData
{
    public TimePeriod Type;

    public string Name = string.Empty;

    public TimePeriodData( TimePeriod Type )
    {
        this.Type = Type;

        switch ( this.Type )
        {
            // None and Length are enum bounds with no name.
            case TimePeriod.None:
            case TimePeriod.Length:
                break;
            default:
                this.Name = Language.Current.GetValue( "TimePeriod_Name_" + this.Type.ToString() );
                break;
        }
    }

    #region static cache
    /// <summary>
    /// Must run after GameEntityTypeData.Initialize, which fills the NPC types of each period.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( TimePeriod i = TimePeriod.None; i < TimePeriod.Length; ++i )
            Lookup[(int)i] = new TimePeriodData( i );

        // The leading null stands for "all periods" in the character picker; after it come the
        // periods that have at least one NPC type.
        AllTimePeriodsWithCharactersAndLeadingNull.Clear();
        AllTimePeriodsWithCharactersAndLeadingNull.Add( null );
        for ( TimePeriod i = TimePeriod.None + 1; i < TimePeriod.Length; ++i )
        {
            List<GameEntityType> npcTypes = GameEntityTypeActorSubData.AllNPCTypesByTimePeriod[(int)i];
            if ( npcTypes != null && npcTypes.Count > 0 )
                AllTimePeriodsWithCharactersAndLeadingNull.Add( Lookup[(int)i] );
        }
    }
    #endregion
    public static TimePeriodData[] Lookup = new TimePeriodData[(int)TimePeriod.Length];
    public static readonly List<TimePeriodData> AllTimePeriodsWithCharactersAndLeadingNull = new List<TimePeriodData>();
    private static bool HasInitialized = false;
}
