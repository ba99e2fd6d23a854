/// <summary>
/// Outcome of a dispatch mission. Each value names a set of result texts
/// (MissionResults_<mission>_<outcome>_<n>).
/// </summary>
public enum DispatchMissionResultType {
    SuccessWithNoWounded,
    /// <summary>
    /// Count sentinel; keep it last.
    /// </summary>
    Length,
}
