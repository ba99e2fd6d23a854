using System.Collections.Generic;

/// <summary>
/// One achievement: its name, description, level and icons, and the static checks that award
/// achievements when the all-time statistics meet them. Awarded achievements live in
/// GameSettings.AllTimeStatistics.Achievements.
/// </summary>
public class Achievement
{
    public AchievementType Type;
    public string Name = string.Empty;
    public string Description = string.Empty;
    public AchievementLevel Level = AchievementLevel.Bronze;
    public GameImage OnImage = null;
    public GameImage OffImage = null;
    /// <summary>
    /// False for retired values, which keep their number but are never shown.
    /// </summary>
    public bool IsToBeDisplayed = true;

    /// <summary>
    /// For the Kill achievements: the boss whose kill awards it, in either of its forms.
    /// </summary>
    private GameEntityType killedBossType = GameEntityType.None;
    private GameEntityType killedHenchmanType = GameEntityType.None;

    public Achievement( AchievementType Type )
    {
        this.Type = Type;

        switch ( this.Type )
        {
            case AchievementType.UnusedDoNotRecycle1:
                this.IsToBeDisplayed = false;
                return;
            case AchievementType.KillFanzara:
                this.killedBossType = GameEntityType.MonsterBossFanzara;
                this.killedHenchmanType = GameEntityType.HenchmanFanzara;
                break;
            case AchievementType.KillLilith:
                this.killedBossType = GameEntityType.MonsterBossLilith;
                this.killedHenchmanType = GameEntityType.HenchmanLilith;
                break;
            case AchievementType.KillVorgga:
                this.killedBossType = GameEntityType.MonsterBossVorgga;
                this.killedHenchmanType = GameEntityType.HenchmanVorgga;
                break;
            case AchievementType.KillWordrak:
                this.killedBossType = GameEntityType.MonsterBossWordrak;
                this.killedHenchmanType = GameEntityType.HenchmanWordrak;
                break;
            // The Defeat achievements come from the henchman fights' text interjections.
            case AchievementType.DefeatElder:
            case AchievementType.DefeatFanzara:
            case AchievementType.DefeatLilith:
            case AchievementType.DefeatVorgga:
            case AchievementType.DefeatWordrak:
                break;
            default:
                ZenmevelDebugging.TellTheDeveloper( "Achievement.ctor: no switch case defined for enum value '" + this.Type.ToString() + "'!" );
                break;
        }

        string name = this.Type.ToString();
        this.Name = Language.Current.GetValue( "Achievement_Name_" + name );
        this.Description = Language.Current.GetValue( "Achievement_Description_" + name );
        this.OnImage = Game.Instance.LoadImage( "Achievements/" + name, 64, CompressionType.None, UnityEngine.TextureWrapMode.Clamp );
        this.OffImage = Game.Instance.LoadImage( "Achievements/" + name + "_Off", 64, CompressionType.None, UnityEngine.TextureWrapMode.Clamp );
    }

    public static bool GetIsAlreadyComplete( AchievementType Type )
    {
        return Game.Instance.GameSettings.AllTimeStatistics.Achievements.ContainsKey( Type );
    }

    public static void ImmediatelyMarkComplete( AchievementType Type )
    {
        StatisticSet.AddAchievement( Type );
    }

    /// <summary>
    /// Awards each Kill achievement whose boss the all-time statistics record a kill of.
    /// </summary>
    public static void CheckOnKillCompletion()
    {
        StatisticSet stats = Game.Instance.GameSettings.AllTimeStatistics;
        foreach ( Achievement achievement in Achievements.Values )
        {
            if ( achievement.killedBossType == GameEntityType.None || GetIsAlreadyComplete( achievement.Type ) )
                continue;
            if ( stats.KillsByEntityType.GetItemForKey( achievement.killedBossType ) > 0 ||
                 stats.KillsByEntityType.GetItemForKey( achievement.killedHenchmanType ) > 0 )
                ImmediatelyMarkComplete( achievement.Type );
        }
    }

    // No achievement depends on deaths, mercenary coins, places entered or equipment found, so
    // these checks have nothing to award.
    public static void CheckOnDieCompletion()
    {
    }

    public static void CheckOnMercenaryCoinPickupCompletion()
    {
    }

    public static void CheckOnChunkEntryCompletion()
    {
    }

    public static void CheckOnEquipmentAcquisition()
    {
    }

    #region static cache
    public static void Initialize()
    {
        if ( HasInitialized )
            return;
        HasInitialized = true;
        for ( AchievementType i = AchievementType.UnusedDoNotRecycle1; i < AchievementType.Length; ++i )
        {
            Achievements[i] = new Achievement( i );
            AchievementTypesInDisplayOrder.Add( i );
        }
    }
    #endregion
    public static readonly Dictionary<AchievementType, Achievement> Achievements = new Dictionary<AchievementType, Achievement>();
    public static readonly List<AchievementType> AchievementTypesInDisplayOrder = new List<AchievementType>();
    private static bool HasInitialized = false;
}
