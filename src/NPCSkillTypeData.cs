/// <summary>
/// Static table with one entry per NPC skill type.
/// </summary>
public class NPCSkillTypeData
{
    /// <summary>
    /// Nothing else is numbered here before Initialize, which must run before Lookup is read.
    /// </summary>
    public NPCSkillType Type;

    public NPCSkillTypeData( NPCSkillType Type )
    {
        this.Type = Type;
    }

    #region static cache
    /// <summary>
    /// Fills Lookup once, each slot indexed by the skill type's int value from None up to but not
    /// including Length; later calls return at once because HasInitialized is already set.
    /// </summary>
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( NPCSkillType i = NPCSkillType.None; i < NPCSkillType.Length; ++i )
            Lookup[(int)i] = new NPCSkillTypeData( i );
    }
    #endregion
    public static NPCSkillTypeData[] Lookup = new NPCSkillTypeData[(int)NPCSkillType.Length];
    private static bool HasInitialized = false;
}
