/// <summary>
/// Which side an entity fights on.
/// </summary>
public enum AttackStance {
    None,
    IAmOnTheMonsterTeam,
    IAmOnThePlayerTeam,
    LovesEveryone,
    HatesEveryone,
    Neutral,
    DontCommonlyEngage,
}
