/// <summary>
/// Declares plain data types with no methods and no shared state: an enum of ongoing conditions an
/// entity can have, enums for overlord spells, placement overrides, percent-bar sizes, images and
/// display modes, opt-outs and particle patterns, plus a struct of seven independent bool flags.
/// Nothing here runs, so there is no call order to keep; the rules that matter are the integer
/// values. Four enums end in a Length member equal to the number of members declared before it.
/// Most members carry explicit values, while the three bar enums are numbered implicitly from 0 in
/// declaration order.
/// </summary>
public enum OngoingConditionType
{
    /// <summary>
    /// None is 0, so an unassigned field of this type, default(OngoingConditionType) and a zeroed
    /// array element all read as None rather than as any real condition.
    /// </summary>
    None = 0,
    ///<summary>
    /// Heals up to 1/10th of the total maximum health for the entity with this condition.
    ///</summary>
    RegenOneTenthPerSecond = 1,
    ///<summary>
    /// Helps prevent easy damage to Player Characters for a second after just entering a Strategic Chunk.
    ///</summary>
    JustEnteredChunkInvincibility = 2,
    /// <summary>
    /// Names shared with ParticlePattern do not share values: FireDamageOverTime is 3 here but 30
    /// there, so (ParticlePattern)(int)OngoingConditionType.FireDamageOverTime yields
    /// ParticlePattern 3, BallLightning. Any mapping between the two enums has to go member by
    /// member, not by casting the integer.
    /// </summary>
    FireDamageOverTime = 3,
    FrostSlowing = 4,
    ///<summary>
    /// This visuals-only condition makes an entity appear to be on fire, but doesn't actually damage anything.
    ///</summary>
    VisuallyFlamingPreForegroundNonSim = 5,
    ///<summary>
    /// Makes an entity appear to be frosted, but slowing is handled elsewhere.
    ///</summary>
    VisuallyIcyPreForegroundNonSim = 6,
    VisuallyEsperLightningNonSim = 7,
    /// <summary>
    /// RideTheLightning is 8 here and 33 in ParticlePattern, another case where a shared name does
    /// not mean a shared integer.
    /// </summary>
    RideTheLightning = 8,
    GeneratesMagmaBlobsIfNotInSwitchRoom = 9,
    ///<summary>
    /// Simulates an actual light source by creating an Invisible Light Source around an entity.
    ///</summary>
    EmitLight = 10,
    StormDash = 11,
    Miniature = 12,
    GeneratesMonsterHenchmanExhaust = 13,
    UrbanCrawlerOutOfControl = 14,
    Jammed = 15,
    GravityWell = 16,
    EnemyMissionBaseGeneratesEntitiesOverTime = 17,
    AllyMissionBaseGeneratesEntitiesOverTime = 18,
    /// <summary>
    /// Each World tier family takes consecutive values in the order its name suffixes rise, for
    /// example JumpIncrease_World_20 is 19 and JumpIncrease_World_20 + 2 is 21,
    /// JumpIncrease_World_60. The same holds for the MovementSpeed, OutgoingDamage, ShotSpeed and
    /// IncomingDamageReduction World groups through 38.
    /// </summary>
    JumpIncrease_World_20 = 19,
    JumpIncrease_World_40 = 20,
    JumpIncrease_World_60 = 21,
    JumpIncrease_World_80 = 22,
    MovementSpeedIncrease_World_20 = 23,
    MovementSpeedIncrease_World_40 = 24,
    MovementSpeedIncrease_World_60 = 25,
    MovementSpeedIncrease_World_80 = 26,
    /// <summary>
    /// A family is not one contiguous range: OutgoingDamageIncrease members sit at 27 to 30, 42,
    /// 66, 87 to 89, 152 to 154, 206 to 208, 240, 246, 247 and 255, so a test of the form value
    /// &gt;= 27 &amp;&amp; value &lt;= 30 covers only the World members.
    /// </summary>
    OutgoingDamageIncrease_World_10 = 27,
    OutgoingDamageIncrease_World_20 = 28,
    OutgoingDamageIncrease_World_30 = 29,
    OutgoingDamageIncrease_World_40 = 30,
    ShotSpeedIncrease_World_25 = 31,
    ShotSpeedIncrease_World_50 = 32,
    ShotSpeedIncrease_World_75 = 33,
    ShotSpeedIncrease_World_100 = 34,
    IncomingDamageReduction_World_10 = 35,
    IncomingDamageReduction_World_20 = 36,
    IncomingDamageReduction_World_30 = 37,
    IncomingDamageReduction_World_40 = 38,
    IsMercenary = 39,
    ShotTimeToLiveDecrease_Mission_60 = 40,
    ShotSpeedIncrease_Mission_150 = 41,
    OutgoingDamageIncrease_Mission_10000 = 42,
    IncomingDamageIncrease_Mission_10000 = 43,
    ForcedIntoPlayerBatForm_Mission = 44,
    CooldownIncrease_OnHitDebuffStacking_10 = 45,
    ProjectileDeflectionField = 46,
    ReflectsDamage_Mission = 47,
    GeneratesSmallMagmaExhaust = 48,
    MovementSpeedDecrease_OnHitDebuffNoStacking_100 = 49,
    /// <summary>
    /// The three static charge members are consecutive, 50 to 52, in Minor, Moderate, Major order.
    /// </summary>
    MonsterMinorStaticCharge = 50,
    MonsterModerateStaticCharge = 51,
    MonsterMajorStaticCharge = 52,
    /// <summary>
    /// The twelve falling members are laid out as three blocks of four (6x, 12x, 18x), each in
    /// Lava, Water, Ice, Miasma order, so value = 53 + 4 × block + material. For example, Ice in
    /// the 12x block is 53 + 4 × 1 + 2 = 59, GeneratesFallingIce12x.
    /// </summary>
    GeneratesFallingLava6x = 53,
    GeneratesFallingWater6x = 54,
    GeneratesFallingIce6x = 55,
    GeneratesFallingMiasma6x = 56,
    GeneratesFallingLava12x = 57,
    GeneratesFallingWater12x = 58,
    GeneratesFallingIce12x = 59,
    GeneratesFallingMiasma12x = 60,
    GeneratesFallingLava18x = 61,
    GeneratesFallingWater18x = 62,
    GeneratesFallingIce18x = 63,
    GeneratesFallingMiasma18x = 64,
    ExtraJumps_Mission_10000 = 65,
    OutgoingDamageIncrease_Mission_200 = 66,
    IncomingDamageIncrease_Mission_100 = 67,
    RecoilIncrease_Mission_50 = 68,
    /// <summary>
    /// These six members rise in value from 69 to 74 while their name suffixes fall by 2 each step,
    /// from 84 down to 74, so value order and suffix order run opposite ways.
    /// </summary>
    FallingVelocityDecrease_Mission_84 = 69,
    FallingVelocityDecrease_Mission_82 = 70,
    FallingVelocityDecrease_Mission_80 = 71,
    FallingVelocityDecrease_Mission_78 = 72,
    FallingVelocityDecrease_Mission_76 = 73,
    FallingVelocityDecrease_Mission_74 = 74,
    ///<summary>
    /// Normal is 100% recoil, this goes up to 200% recoil. These numbers are arbitrary and only relative.
    ///</summary>
    RecoilIncrease_Mission_100 = 75,
    /// <summary>
    /// This Mission reduction is 76, far from the World reductions at 35 to 38, because members are
    /// appended in the order they were declared, not grouped by family.
    /// </summary>
    IncomingDamageReduction_Mission_40 = 76,
    VisuallyMiasmaPreForegroundNonSim = 77,
    /// <summary>
    /// Five families of three, 78 to 92, each consecutive with its name suffix rising by 1:
    /// IncomingDamageReduction 6 to 8, JumpIncrease 10 to 12, MovementSpeedIncrease 12 to 14,
    /// OutgoingDamageIncrease 5 to 7, ShotSpeedIncrease 19 to 21.
    /// </summary>
    IncomingDamageReduction_InherentPlayerCharacterEffect_6 = 78,
    IncomingDamageReduction_InherentPlayerCharacterEffect_7 = 79,
    IncomingDamageReduction_InherentPlayerCharacterEffect_8 = 80,
    JumpIncrease_InherentPlayerCharacterEffect_10 = 81,
    JumpIncrease_InherentPlayerCharacterEffect_11 = 82,
    JumpIncrease_InherentPlayerCharacterEffect_12 = 83,
    MovementSpeedIncrease_InherentPlayerCharacterEffect_12 = 84,
    MovementSpeedIncrease_InherentPlayerCharacterEffect_13 = 85,
    MovementSpeedIncrease_InherentPlayerCharacterEffect_14 = 86,
    OutgoingDamageIncrease_InherentPlayerCharacterEffect_5 = 87,
    OutgoingDamageIncrease_InherentPlayerCharacterEffect_6 = 88,
    OutgoingDamageIncrease_InherentPlayerCharacterEffect_7 = 89,
    ShotSpeedIncrease_InherentPlayerCharacterEffect_19 = 90,
    ShotSpeedIncrease_InherentPlayerCharacterEffect_20 = 91,
    ShotSpeedIncrease_InherentPlayerCharacterEffect_21 = 92,
    Unused = 93,
    LightningRocket = 94,
    SwimBetter_Perk2_25 = 95,
    SwimBetter_Perk5_25 = 96,
    SwimBetter_Perk14_25 = 97,
    AmmoAttackCriticalHitChance_Perk4_5 = 98,
    AmmoAttackCriticalHitChance_Perk7_6 = 99,
    AmmoAttackCriticalHitChance_Perk12_7 = 100,
    AmmoAttackCriticalHitChance_Perk16_8 = 101,
    AmmoAttackCriticalHitChance_Perk20_9 = 102,
    /// <summary>
    /// Value order does not follow the Perk number in the names: AmmoAttackDamageIncrease_Perk7_100
    /// is 107, after Perk15_100 at 106. Likewise in the MaxHealthIncrease group, Perk12_200 (129)
    /// and Perk8_100 (130) come after Perk16_200 (128).
    /// </summary>
    AmmoAttackDamageIncrease_Perk2_100 = 103,
    AmmoAttackDamageIncrease_Perk3_100 = 104,
    AmmoAttackDamageIncrease_Perk10_100 = 105,
    AmmoAttackDamageIncrease_Perk15_100 = 106,
    AmmoAttackDamageIncrease_Perk7_100 = 107,
    Awareness_Perk2_0 = 108,
    CaliberIncrease_Perk5_30 = 109,
    CaliberIncrease_Perk10_25 = 110,
    CaliberIncrease_Perk11_15 = 111,
    JumpIncrease_Perk4_10 = 112,
    JumpIncrease_Perk6_15 = 113,
    JumpIncrease_Perk8_20 = 114,
    JumpIncrease_Perk11_25 = 115,
    MaxAmmoIncrease_Perk3_10 = 116,
    MaxAmmoIncrease_Perk11_20 = 117,
    MaxAmmoIncrease_Perk15_20 = 118,
    MaxAmmoIncrease_Perk8_10 = 119,
    /// <summary>
    /// MaxHealthIncrease has eleven Perk members, 120 to 130, with two different suffix values (100
    /// and 200). Code that needs all of them has to list each member, since neither value order nor
    /// suffix groups them.
    /// </summary>
    MaxHealthIncrease_Perk1_100 = 120,
    MaxHealthIncrease_Perk3_100 = 121,
    MaxHealthIncrease_Perk4_100 = 122,
    MaxHealthIncrease_Perk7_100 = 123,
    MaxHealthIncrease_Perk9_100 = 124,
    MaxHealthIncrease_Perk11_200 = 125,
    MaxHealthIncrease_Perk13_200 = 126,
    MaxHealthIncrease_Perk15_200 = 127,
    MaxHealthIncrease_Perk16_200 = 128,
    MaxHealthIncrease_Perk12_200 = 129,
    MaxHealthIncrease_Perk8_100 = 130,
    MovementSpeedIncrease_Perk1_10 = 131,
    MovementSpeedIncrease_Perk7_15 = 132,
    MovementSpeedIncrease_Perk10_20 = 133,
    MovementSpeedIncrease_Perk13_25 = 134,
    PrimaryAttackCriticalHitChance_Perk3_5 = 135,
    PrimaryAttackCriticalHitChance_Perk8_6 = 136,
    PrimaryAttackCriticalHitChance_Perk11_7 = 137,
    PrimaryAttackCriticalHitChance_Perk14_8 = 138,
    PrimaryAttackCriticalHitChance_Perk18_9 = 139,
    PrimaryAttackDamageIncrease_Perk1_50 = 140,
    PrimaryAttackDamageIncrease_Perk6_50 = 141,
    PrimaryAttackDamageIncrease_Perk9_50 = 142,
    PrimaryAttackDamageIncrease_Perk13_50 = 143,
    PrimaryAttackDamageIncrease_Perk14_50 = 144,
    PrimaryAttackShotSpeedIncrease_Perk4_15 = 145,
    PrimaryAttackShotSpeedIncrease_Perk5_25 = 146,
    PrimaryAttackShotSpeedIncrease_Perk12_35 = 147,
    PrimaryAttackShotSpeedIncrease_Perk16_45 = 148,
    IncomingDamageIncrease_Perk6_20 = 149,
    IncomingDamageIncrease_Perk12_40 = 150,
    IncomingDamageIncrease_Perk16_60 = 151,
    OutgoingDamageIncrease_Perk6_20 = 152,
    OutgoingDamageIncrease_Perk12_40 = 153,
    OutgoingDamageIncrease_Perk16_60 = 154,
    SecondaryAttackCriticalHitChance_Perk4_5 = 155,
    SecondaryAttackCriticalHitChance_Perk7_6 = 156,
    SecondaryAttackCriticalHitChance_Perk12_7 = 157,
    SecondaryAttackCriticalHitChance_Perk16_8 = 158,
    SecondaryAttackCriticalHitChance_Perk20_9 = 159,
    SecondaryAttackDamageIncrease_Perk2_50 = 160,
    SecondaryAttackDamageIncrease_Perk4_50 = 161,
    SecondaryAttackDamageIncrease_Perk9_50 = 162,
    /// <summary>
    /// The three Feat members whose names end in _0 and the two ExtraJumps Feat members are
    /// distinct values, 185 to 190, so holding one does not imply the others.
    /// </summary>
    SecondaryAttackDamageIncrease_Perk13_50 = 163,
    SecondaryAttackDamageIncrease_Perk14_50 = 164,
    SecondaryAttackShotSpeedIncrease_Perk6_15 = 165,
    SecondaryAttackShotSpeedIncrease_Perk10_25 = 166,
    SecondaryAttackShotSpeedIncrease_Perk12_35 = 167,
    SecondaryAttackShotSpeedIncrease_Perk14_45 = 168,
    SpecialAttackCriticalHitChance_Perk3_5 = 169,
    SpecialAttackCriticalHitChance_Perk8_6 = 170,
    SpecialAttackCriticalHitChance_Perk11_7 = 171,
    SpecialAttackCriticalHitChance_Perk14_8 = 172,
    SpecialAttackCriticalHitChance_Perk18_9 = 173,
    SpecialAttackDamageIncrease_Perk1_40 = 174,
    SpecialAttackDamageIncrease_Perk3_40 = 175,
    SpecialAttackDamageIncrease_Perk9_40 = 176,
    SpecialAttackDamageIncrease_Perk15_40 = 177,
    SpecialAttackDamageIncrease_Perk19_40 = 178,
    FallingVelocityIncrease_Perk8_20 = 179,
    FallingVelocityIncrease_Perk16_40 = 180,
    FallingVelocityIncrease_Perk21_60 = 181,
    /// <summary>
    /// Equipment members are not ordered by magnitude: OutgoingDamageDecrease_Equipment_50 (204)
    /// comes before _25 (205), and MaxHealthPercentReduction runs 50, 25, 10 at 213 to 215, then 8,
    /// 3, 9, 22 at 242 to 245.
    /// </summary>
    ImmuneToWindstorm_Perk8_1 = 182,
    ImmuneToWindstorm_Perk16_2 = 183,
    ImmuneToWindstorm_Perk21_3 = 184,
    Powerslide_Feat_0 = 185,
    ExtraJumps_Feat_1 = 186,
    ExtraJumps_Feat_2 = 187,
    MayStormDash_Feat_0 = 188,
    MayWaterDash_Feat_0 = 189,
    MayMiniature_Feat_0 = 190,
    ThornSmash = 191,
    RadiantSmash = 192,
    FeatherFlight = 193,
    GeneratesKineticPillarBlob = 194,
    GravityWell_PlayerSpell = 195,
    StoneCharge = 196,
    BoneCharge = 197,
    WaterCharge = 198,
    ElixirCharge = 199,
    FeatheryCharge = 200,
    IncreaseConcentration_Perk5_1 = 201,
    IncreaseConcentration_Perk16_1 = 202,
    IncreaseConcentration_Perk8_1 = 203,
    OutgoingDamageDecrease_Equipment_50 = 204,
    OutgoingDamageDecrease_Equipment_25 = 205,
    OutgoingDamageIncrease_Equipment_15 = 206,
    OutgoingDamageIncrease_Equipment_30 = 207,
    OutgoingDamageIncrease_Equipment_50 = 208,
    IncomingDamageIncrease_Equipment_200 = 209,
    IncomingDamageIncrease_Equipment_100 = 210,
    IncomingDamageReduction_Equipment_30 = 211,
    IncomingDamageReduction_Equipment_60 = 212,
    MaxHealthPercentReduction_Equipment_50 = 213,
    MaxHealthPercentReduction_Equipment_25 = 214,
    MaxHealthPercentReduction_Equipment_10 = 215,
    MaxHealthPercentIncrease_Equipment_15 = 216,
    MaxHealthPercentIncrease_Equipment_30 = 217,
    ShotTimeToLiveDecrease_Equipment_50 = 218,
    ShotTimeToLiveIncrease_Equipment_5 = 219,
    ShotTimeToLiveIncrease_Equipment_10 = 220,
    ShotTimeToLiveIncrease_Equipment_15 = 221,
    FireDamageOverTime_Equipment_0 = 222,
    AmbientColdImmunity_Equipment_0 = 223,
    AmbientHeatImmunity_Equipment_0 = 224,
    JumpDecrease_Equipment_10 = 225,
    JumpIncrease_Equipment_10 = 226,
    SwimBetter_Equipment_25 = 227,
    MayStormDash_Equipment_0 = 228,
    MaxAmmoPercentReduction_Equipment_50 = 229,
    MaxAmmoPercentIncrease_Equipment_5 = 230,
    MaxAmmoPercentIncrease_Equipment_10 = 231,
    MaxAmmoPercentIncrease_Equipment_15 = 232,
    MovementSpeedDecrease_Equipment_50 = 233,
    MovementSpeedDecrease_Equipment_25 = 234,
    MovementSpeedDecrease_Equipment_10 = 235,
    MovementSpeedIncrease_Equipment_20 = 236,
    MovementSpeedIncrease_Equipment_50 = 237,
    ExtraShots_Equipment_1 = 238,
    IsOnRobotHackingEscape = 239,
    OutgoingDamageIncrease_Equipment_100 = 240,
    MaxHealthPercentIncrease_Equipment_40 = 241,
    MaxHealthPercentReduction_Equipment_8 = 242,
    MaxHealthPercentReduction_Equipment_3 = 243,
    /// <summary>
    /// The two NonStacking members are plain values like the rest. Nothing in the enum itself marks
    /// stacking behaviour, which lives only in the names.
    /// </summary>
    MaxHealthPercentReduction_Equipment_9 = 244,
    MaxHealthPercentReduction_Equipment_22 = 245,
    OutgoingDamageIncrease_Equipment_105 = 246,
    OutgoingDamageIncrease_Equipment_53 = 247,
    AmmoAttackCriticalHitChance_Equipment_40 = 248,
    AmmoAttackCriticalHitChance_Equipment_20 = 249,
    PrimaryAttackCriticalHitChance_Equipment_10 = 250,
    PrimaryAttackCriticalHitChance_Equipment_2 = 251,
    PrimaryAttackCriticalHitChance_Equipment_4 = 252,
    SecondaryAttackDamageIncrease_Equipment_50 = 253,
    SecondaryAttackDamageIncrease_Equipment_100 = 254,
    OutgoingDamageIncrease_Equipment_800 = 255,
    RecoilIncrease_Equipment_30 = 256,
    AmmoAttackDamageIncrease_Equipment_200 = 257,
    AmmoAttackDamageIncrease_Equipment_40 = 258,
    AmmoAttackDamageIncrease_Equipment_30 = 259,
    AmmoAttackDamageIncrease_Equipment_20 = 260,
    SpecialAttackDamageIncrease_Equipment_80 = 261,
    SpecialAttackDamageIncrease_Equipment_40 = 262,
    SpecialAttackDamageIncrease_Equipment_20 = 263,
    SpecialAttackDamageIncrease_Equipment_30 = 264,
    WallCrabFallingWater = 265,
    DoubleCooldownNonStacking = 266,
    ThreeQuartersSlowingNonStacking = 267,
    /// <summary>
    /// Length is 268, the number of members from None (0) through ThreeQuartersSlowingNonStacking
    /// (267). A new condition inserted before it needs value 268, with Length moved to 269, to keep
    /// that equality.
    /// </summary>
    Length = 268
}
/// <summary>
/// All seven fields are independent bools, so default(OverlayData) has every flag false, and any of
/// the 128 combinations can be stored. Nothing here prevents, for instance, UseSideNormal and
/// UseSideFlipped both being true, or ties IsAngleFlipped to the angled flags.
/// </summary>
public struct OverlayData
{
    public bool UseTop;
    public bool UseTopAngled;
    public bool UseBottom;
    public bool UseBottomAngled;
    public bool UseSideNormal;
    public bool UseSideFlipped;
    public bool IsAngleFlipped;
}
/// <summary>
/// Values 1 to 5 are the Summon members and 6 to 10 the remaining spells, so the Summon ones form
/// one contiguous range; Length is 11, the count of members 0 to 10.
/// </summary>
public enum OverlordSpellType
{
    None = 0,
    SummonWallCroc = 1,
    SummonIceBat = 2,
    SummonArchaeopteryx = 3,
    SummonDeinonychus = 4,
    SummonAurochWarrior = 5,
    Snowstorm = 6,
    MeteorShower = 7,
    Firestorm = 8,
    LightningStorm = 9,
    Glacier = 10,
    Length = 11
}
/// <summary>
/// Override has no Length member and no Flags attribute, so its values 0 to 2 are alternatives: 1 |
/// 2 = 3 names no member.
/// </summary>
public enum Override
{
    None = 0,
    ForceAbsolutelyAnywhere = 1,
    IsExplicitlyBlockedByBlockedToBossesTilesWhenSeedingOnly = 2
}
/// <summary>
/// Members have implicit values 0 to 6 in declaration order, so inserting a size anywhere but the
/// end shifts every later member's integer, for example s100_12 is currently 5.
/// </summary>
public enum PercentageBarSize
{
    s32_6,
    s40_6,
    s50_6,
    s75_6,
    s75_12,
    s100_12,
    s256_32
}
/// <summary>
/// These names repeat three of PercentageBarSize's but with different values: s50_6 is 2 there and
/// 0 here, so (PercentBarImage)(int)PercentageBarSize.s50_6 gives PercentBarImage 2, s256_32, not
/// s50_6.
/// </summary>
public enum PercentBarImage
{
    s50_6,
    s100_12,
    s256_32
}
/// <summary>
/// Values are 0, 1 and 2 with no Flags attribute, so one PercentBarType value selects a single
/// mode; AllowNegatives | DrawPercentSign is 3, which is not a declared member.
/// </summary>
public enum PercentBarType
{
    Normal,
    AllowNegatives,
    DrawPercentSign
}
/// <summary>
/// Only one real opt-out is declared, so Length is 2, counting None and
/// AutomaticallyDisplayingStrategicOverview.
/// </summary>
public enum OptOutType
{
    None = 0,
    AutomaticallyDisplayingStrategicOverview = 1,
    Length = 2
}
/// <summary>
/// Explicit values run without gaps from None (0) to CrabWater (342), closed by Length 343. None
/// being 0 makes it the default for unassigned fields.
/// </summary>
public enum ParticlePattern
{
    None = 0,
    EmberShot = 1,
    FireballNoGlow = 2,
    BallLightning = 3,
    EntropyMass = 4,
    FireTouch = 5,
    FireTouchActual = 6,
    IceBurst = 7,
    DeathRingBurst = 8,
    GenericFireSniperShot = 9,
    EnergyPulseDeath = 10,
    SeaSlider = 11,
    SummonedRockDeath = 12,
    MeteorTrail = 13,
    LightSnake = 14,
    BallOfLight = 15,
    LightningCloudAttack = 16,
    ShrinkShot = 17,
    SeizeShot = 18,
    ItemSparkles = 19,
    TriceratopsMageHomingFire = 20,
    MagmaBlob = 21,
    MiasmaBlob = 22,
    DecoyFireworks = 23,
    DesertBurrower = 24,
    Flameball = 25,
    StandardCharacterDeath = 26,
    StandardMonsterDeath = 27,
    Heal = 28,
    RestoreMagic = 29,
    FireDamageOverTime = 30,
    BasicHit = 31,
    ObjectDustyExplosion = 32,
    RideTheLightning = 33,
    InvisibleLightSource = 34,
    VisuallyFlaming = 35,
    VisuallyIcy = 36,
    VisuallyEsperLightning = 37,
    /// <summary>
    /// JustEnteredChunkInvincibility is 38 here but 2 in OngoingConditionType, and FrostSlowing is
    /// 39 here versus 4 there, so these also need a name-based mapping rather than a cast.
    /// </summary>
    JustEnteredChunkInvincibility = 38,
    FrostSlowing = 39,
    DarknessSlowing = 40,
    StormDash = 41,
    SplashBack = 42,
    MinorLivingFire = 43,
    WaterDrillAttack = 44,
    HealMinor = 45,
    RestoreMagicMinor = 46,
    InsectExplosionBurst = 47,
    MiasmaWhip = 48,
    PlasmaBolt = 49,
    IceShard = 50,
    UrbanPredatorPlasmaShot = 51,
    UrbanPredatorMissileFire = 52,
    LavaWaterfallThick = 53,
    SmallFireballShrapnel = 54,
    UrbanCrawlerOutOfControl = 55,
    GiantFireballShrapnel = 56,
    UrbanCrawlerMainCannonShot = 57,
    StormySineAttack = 58,
    SmallMiasmaShrapnel = 59,
    InvisibleLightSourceSmall = 60,
    StormFist = 61,
    FireFlare = 62,
    CommandFlare = 63,
    PlasmaBoltYellow = 64,
    PlasmaBoltRed = 65,
    WaterSpinAttack = 66,
    LuminanceSineAttack = 67,
    FastWaterSpinAttack = 68,
    EnemyTidalPulse = 69,
    TeleportTracerFlare = 70,
    LeafyWhip = 71,
    ClingingFetor = 72,
    Flameout = 73,
    ExplosiveEsper = 74,
    IceCloud = 75,
    FireCloudAttack = 76,
    SmallMagmaExhaust = 77,
    EntropyCooldownReduced = 78,
    MonsterSonicBoom = 79,
    MonsterSnowball = 80,
    Octopus = 81,
    SmallEntropicFireExhaust = 82,
    FireWhip = 83,
    LightningWhip = 84,
    Waterfall = 85,
    Miasmafall = 86,
    Icefall = 87,
    LavaWaterfallNormal = 88,
    EmberSniperAttack = 89,
    CleftLightwave = 90,
    MiasmaSnake = 91,
    VisuallyMiasma = 92,
    EntropyHopper = 93,
    Flamethrower = 94,
    Geyser = 95,
    LuminanceArc = 96,
    StaticDischargeLine = 97,
    FastTravelExitGate = 98,
    HighlandLights = 99,
    EntropyDrillAttack = 100,
    EntropyBurst = 101,
    FloralBurst = 102,
    Campfire = 103,
    RisingBubbles = 104,
    WaterDash = 105,
    LightningStorm = 106,
    PotionShot = 107,
    EnergyBombExplosion = 108,
    DraughtReversal = 109,
    DeathTouch = 110,
    EnergySpray = 111,
    WaterPunch = 112,
    WaterSine = 113,
    EmberSine = 114,
    IceWhip = 115,
    EarthWhip = 116,
    LightWhip = 117,
    MeteorWhip = 118,
    WaterWhip = 119,
    BoneWhip = 120,
    SnowSnake = 121,
    BoneSnake = 122,
    FireSnake = 123,
    RockSnake = 124,
    EarthBombExplosion = 125,
    SunBombExplosion = 126,
    MiasmaBombExplosion = 127,
    CinderBombExplosion = 128,
    FeatherMineExplosion = 129,
    LightningBombExplosion = 130,
    SnowSine = 131,
    ForestSine = 132,
    SolarSine = 133,
    MiasmaSine = 134,
    CleftGust = 135,
    CleftTimbers = 136,
    CleftCinders = 137,
    CleftNest = 138,
    StormBurst = 139,
    StoneBurst = 140,
    ThornBurst = 141,
    SunBurst = 142,
    BlindingFlash = 143,
    Updraft = 144,
    Upthrust = 145,
    ThicketFlash = 146,
    GaleBurst = 147,
    SeaBurst = 148,
    EnergyBurst = 149,
    GaleMass = 150,
    SeaMass = 151,
    EnergyMass = 152,
    ThornMass = 153,
    ZephyrTrident = 154,
    FeatherTrident = 155,
    EnergyRebound = 156,
    LightningRebound = 157,
    FeatheryRebound = 158,
    ForestBurst = 159,
    IcyCrescentBurst = 160,
    SunCrescentBurst = 161,
    DoomCrescentBurst = 162,
    LightFlare = 163,
    IcyFlare = 164,
    DarkFlare = 165,
    BoltFlare = 166,
    MagneticIce = 167,
    MagneticEntropy = 168,
    MagneticKineticsBall = 169,
    MagneticSun = 170,
    MagneticMagma = 171,
    CleftSmoglet = 172,
    SnowSlider = 173,
    MiasmaSlider = 174,
    ForestSlider = 175,
    StormSlider = 176,
    SummonedLava = 177,
    EnergyBomb = 178,
    EarthBomb = 179,
    SunBomb = 180,
    MiasmaBomb = 181,
    CinderBomb = 182,
    FeatherMine = 183,
    LightningMine = 184,
    EnergyMine = 185,
    EnergyMineExplosion = 186,
    HeavedGlacier = 187,
    HeavedBoulder = 188,
    HeavedMagma = 189,
    HeavedGlacierShrapnel = 190,
    HeavedBoulderShrapnel = 191,
    HeavedMagmaShrapnel = 192,
    MagmaBlast = 193,
    BacterialBlast = 194,
    BoneBlast = 195,
    MeteorBlast = 196,
    RadiantBlast = 197,
    OceanBlast = 198,
    EntropyExplosionBurst = 199,
    ForestExplosionBurst = 200,
    AshExplosionBurst = 201,
    BeakerExplosionBurst = 202,
    WindExplosionBurst = 203,
    MudslideArc = 204,
    ShatteredMesa = 205,
    ShatteredGlacier = 206,
    ShatteredElixir = 207,
    ShatteredCinders = 208,
    ShatteredDoom = 209,
    ShatteredMesaShrapnel = 210,
    ShatteredGlacierShrapnel = 211,
    ShatteredElixirShrapnel = 212,
    ShatteredCindersShrapnel = 213,
    ShatteredDoomShrapnel = 214,
    SummonedRockShortLife = 215,
    ClingingLuminance = 216,
    ClingingGust = 217,
    ClingingNettles = 218,
    BoneShot = 219,
    StoneShot = 220,
    LumberShot = 221,
    IcePunch = 222,
    ThornPunch = 223,
    SolarPunch = 224,
    SnowDebrisField = 225,
    LucentDebrisField = 226,
    HailDebrisField = 227,
    MagmaDebrisField = 228,
    /// <summary>
    /// Each ricochet projectile has a shrapnel member exactly 6 later in the same order, for
    /// example StoneRicochet 229 to StoneRicochetShrapnel 235 and WaterRicochet 234 to 240. The
    /// Shattered members (205 to 214) follow the same pattern with an offset of 5, and the Heaved
    /// members (187 to 192) with an offset of 3.
    /// </summary>
    StoneRicochet = 229,
    LightningRicochet = 230,
    ThornRicochet = 231,
    IceRicochet = 232,
    SolarRicochet = 233,
    WaterRicochet = 234,
    StoneRicochetShrapnel = 235,
    LightningRicochetShrapnel = 236,
    ThornRicochetShrapnel = 237,
    IceRicochetShrapnel = 238,
    SolarRicochetShrapnel = 239,
    WaterRicochetShrapnel = 240,
    StoneFusillade = 241,
    IceFusillade = 242,
    TwigFusillade = 243,
    InsectFusillade = 244,
    LightningFusillade = 245,
    MiasmaFusillade = 246,
    WaterFusillade = 247,
    PotionFusillade = 248,
    LightRocket = 249,
    EnergyRocket = 250,
    IceRocket = 251,
    InsectRocket = 252,
    BrambleRocket = 253,
    MiasmaRocket = 254,
    HydroRocket = 255,
    /// <summary>
    /// The rocket shrapnel members sit exactly 7 after their rockets in the same order, LightRocket
    /// 249 to 256 through HydroRocket 255 to 262, so a new rocket added in the middle of either run
    /// would break that offset.
    /// </summary>
    LightRocketShrapnel = 256,
    EnergyRocketShrapnel = 257,
    IceRocketShrapnel = 258,
    InsectRocketShrapnel = 259,
    BrambleRocketShrapnel = 260,
    MiasmaRocketShrapnel = 261,
    HydroRocketShrapnel = 262,
    IceDrone = 263,
    StormDrone = 264,
    ForestDrone = 265,
    InsectDrone = 266,
    KineticDrone = 267,
    LightDrone = 268,
    WaterDrone = 269,
    RadiantDrone = 270,
    WaterRiser = 271,
    PotionRiser = 272,
    InsectRiser = 273,
    /// <summary>
    /// The numbered charges are four blocks of four, each in Stone, Bone, Water, Elixir order, so
    /// value = 274 + 4 × (number − 1) + material. For example, WaterCharge3 is 274 + 8 + 2 = 284.
    /// </summary>
    StoneCharge1 = 274,
    BoneCharge1 = 275,
    WaterCharge1 = 276,
    ElixirCharge1 = 277,
    StoneCharge2 = 278,
    BoneCharge2 = 279,
    WaterCharge2 = 280,
    ElixirCharge2 = 281,
    StoneCharge3 = 282,
    BoneCharge3 = 283,
    WaterCharge3 = 284,
    ElixirCharge3 = 285,
    StoneCharge4 = 286,
    BoneCharge4 = 287,
    WaterCharge4 = 288,
    ElixirCharge4 = 289,
    FeatherJetpack = 290,
    WaterJetpack = 291,
    StoneV = 292,
    LucentV = 293,
    EnergyGlobe = 294,
    OceanSpray = 295,
    EnergyBombBurstBomb = 296,
    EnergyBombBurstBombExplosion = 297,
    ThornSmash = 298,
    RadiantSmash = 299,
    FeatherFlight = 300,
    HydroburstTerminalProjectile = 301,
    HydroburstIntermediateCanister = 302,
    HydroburstCanister = 303,
    KineticPillar = 304,
    GravityWell = 305,
    ThornCrossBurst = 306,
    MeteorStorm = 307,
    BoltImplosion = 308,
    KineticPillarBlob = 309,
    SummonedGlacier = 310,
    SummonedMoltenMesa = 311,
    /// <summary>
    /// FeatheryCharge1 to 4 are consecutive at 312 to 315, outside the 274 to 289 charge blocks, so
    /// the formula for the other charges does not reach them.
    /// </summary>
    FeatheryCharge1 = 312,
    FeatheryCharge2 = 313,
    FeatheryCharge3 = 314,
    FeatheryCharge4 = 315,
    RecklessForest = 316,
    RecklessOcean = 317,
    RecklessOblivion = 318,
    FeatherSpray = 319,
    FeatheryDebrisField = 320,
    ClingingInsects = 321,
    WindstormGenerator = 322,
    /// <summary>
    /// The four tier members are consecutive at 323 to 326, so the tier number in each name is 321
    /// less than the member's value, for example Tier3 is 324.
    /// </summary>
    MageClassTier2CacheUnactivated = 323,
    MageClassTier3CacheUnactivated = 324,
    MageClassTier4CacheUnactivated = 325,
    MageClassTier5CacheUnactivated = 326,
    LevelUpTotem = 327,
    SwitchBlockade = 328,
    OblivionCrystalMass = 329,
    MonsterLuminanceArc = 330,
    MonsterIceRicochet = 331,
    MonsterCleftFlameball = 332,
    MonsterWaterRebound = 333,
    MonsterShatteredLight = 334,
    /// <summary>
    /// This shrapnel member sits just 1 after MonsterShatteredLight (334), unlike the fixed offsets
    /// of the earlier projectile and shrapnel runs.
    /// </summary>
    MonsterShatteredLightShrapnel = 335,
    AmmoDropExplosionShrapnel = 336,
    MonsterLightningFusillade = 337,
    MonsterWaterFusillade = 338,
    EmberExplosion = 339,
    LeafyShort = 340,
    GlaciarPillar = 341,
    CrabWater = 342,
    /// <summary>
    /// Length is 343, the number of members from None through CrabWater. A new pattern needs value
    /// 343, with Length moved to 344, to keep that count.
    /// </summary>
    Length = 343
}
