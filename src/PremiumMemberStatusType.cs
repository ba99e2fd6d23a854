/// <summary>
/// Premium membership status of this copy (Configuration.PremiumMemberStatus).
/// </summary>
public enum PremiumMemberStatusType {
    Disabled,
    Casual,
}
