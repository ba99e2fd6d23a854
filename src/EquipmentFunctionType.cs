/// <summary>
/// Effect of a piece of equipment (EquipmentFunctionTypeData gives its conditions). Saved as ints.
/// </summary>
public enum EquipmentFunctionType {
    /// <summary>
    /// No effect.
    /// </summary>
    None,
    Terribleness,
    Blahness,
    Averageness,
    SomewhatBetterness,
    Awesomeness,
    Leprosy,
    Weakness,
    Stoutness,
    Rockskin,
    GhastlyHealth,
    LousyHealth,
    PoorHealth,
    GoodHealth,
    GreatHealth,
    BadEyesight,
    GoodEyesight,
    ExcellentEyesight,
    SuperiorEyesight,
    SelfImmolation,
    ColdImmunity,
    HeatImmunity,
    DeadlyLeadenness,
    Helium,
    GoodSwimming,
    LightningRunning,
    PaltryAmmunition,
    Ammunition,
    MoreAmmunition,
    ExcessAmmunition,
    BrokenAnkles,
    BrokenToes,
    SleepyFeet,
    QuickFeet,
    HastyFeet,
    ExtraShots,
    /// <summary>
    /// Count sentinel; keep it last.
    /// </summary>
    Length,
}
