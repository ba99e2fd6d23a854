/// <summary>
/// Achievements. Kept as ints in the all-time statistics; DeveloperHijinksWindow walks every value
/// from UnusedDoNotRecycle1 up to Length.
/// </summary>
public enum AchievementType {
    None,
    /// <summary>
    /// Kept so that the numbers of the later values never change.
    /// </summary>
    UnusedDoNotRecycle1,
    KillFanzara,
    KillLilith,
    KillVorgga,
    KillWordrak,
    DefeatElder,
    DefeatFanzara,
    DefeatLilith,
    DefeatVorgga,
    DefeatWordrak,
    /// <summary>
    /// Count sentinel; keep it last.
    /// </summary>
    Length,
}
