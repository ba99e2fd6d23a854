/// <summary>
/// Admin command carried by a QueuedAbilityUse. Sent as its int value.
/// </summary>
public enum AdminCommandType {
    /// <summary>
    /// Not an admin command.
    /// </summary>
    None,
}
