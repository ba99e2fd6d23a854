/// <summary>
/// Static table with one entry per macrogame environmental threat type: its name, reach on the
/// world map, reload timing and the attack profiles it fires into the chunks in reach.
/// </summary>
public class MacrogameEnvironmentalThreatTypeData
{
    public MacrogameEnvironmentalThreatType Type;
    public string Name = string.Empty;
    public string Description = string.Empty;
    /// <summary>
    /// Null: the threat is not listed in the region details.
    /// </summary>
    public IGameImage WorldMapIcon = null;
    /// <summary>
    /// Only used when ShouldBeDrawnInChunkBackdrop.
    /// </summary>
    public OtherAnimator Animator = null;
    public bool ShouldBeDrawnInChunkBackdrop = false;
    public bool HasBobbingMotion = false;

    /// <summary>
    /// Chunks within this Manhattan distance on the world map are under the threat.
    /// </summary>
    public int RangeInWorldMapDistance = 0;
    public float InitialReloadSeconds = 0f;
    public float BaseShotMagnitude = 0f;
    public int DoesNotSpawnShotsWithinThisManyTileColumnsOfTheRightOrLeftEdge = 0;
    /// <summary>
    /// 0 spawns shots at the chunk's top; otherwise this far above the targeted player.
    /// </summary>
    public int DoesSpawnsThisYOffsetFromPlayer = 0;
    public readonly ZenmevelRandomDrawBag<EnvironmentalThreatAttackProfile> AttackProfiles = ZenmevelRandomDrawBag<EnvironmentalThreatAttackProfile>.Create();

    public MacrogameEnvironmentalThreatTypeData( MacrogameEnvironmentalThreatType Type )
    {
        this.Type = Type;

        switch ( this.Type )
        {
            // None and Length are enum bounds with no name.
            case MacrogameEnvironmentalThreatType.None:
            case MacrogameEnvironmentalThreatType.Length:
                break;
            default:
                this.Name = Language.Current.GetValue( "MacrogameEnvironmentalThreatType_Name_" + this.Type.ToString() );
                this.Description = Language.Current.GetValue( "MacrogameEnvironmentalThreatType_Description_" + this.Type.ToString() );
                break;
        }
    }

    #region static cache
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( MacrogameEnvironmentalThreatType i = MacrogameEnvironmentalThreatType.None; i < MacrogameEnvironmentalThreatType.Length; ++i )
            Lookup[(int)i] = new MacrogameEnvironmentalThreatTypeData( i );
    }
    #endregion
    public static MacrogameEnvironmentalThreatTypeData[] Lookup = new MacrogameEnvironmentalThreatTypeData[(int)MacrogameEnvironmentalThreatType.Length];
    private static bool HasInitialized = false;
}
