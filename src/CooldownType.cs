/// <summary>
/// Cooldown categories; serialized as int.
/// </summary>
public enum CooldownType {
    /// <summary>
    /// Names the kinds of cooldown a CooldownListEntry tracks on an actor; since each is saved as
    /// its int position, inserting or reordering values changes saved data.
    /// </summary>
    AbilityBarSpell,
    MineLaySpell,
    MovementSpell,
    HomingSpell,
    StraightShotSpell,
    AreaOfEffectSpell,
    SnakeSpell,
    SineSpell,
    ThrowSpell,
    RocketSpell,
    ArcSpell,
    FlareSpell,
    WhipSpell,
    MassSpell,
    FlyingFistSpell,
    ExternalSourceHealingSpell,
    ExternalSourceLogisticalSpell,
    HitByEnvironmentAbility,
}
