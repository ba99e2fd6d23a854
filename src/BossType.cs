/// <summary>
/// Boss tier; ordered, so that above NotABoss means a boss.
/// </summary>
public enum BossType {
    None = 0,
    NotABoss = 1,
    Henchman = 2,
    OverlordInvincible = 3,
    OverlordWithHealthBar = 4,
}
