/// <summary>
/// Names five availability states, ranging from Missing through trial-only to Available.
/// </summary>
public enum ExpansionsStatus {
    Missing,
    TrialOnly,
    DisabledTrial,
    DisabledFull,
    Available,
}
