/// <summary>
/// Combat difficulty of a world. Each name carries its number; saved and sent as that int, and
/// compared by order (d3_Adept and above is harder).
/// </summary>
public enum CombatDifficultyLevel {
    d0_Monster = 0,
    d1_Featherweight = 1,
    d2_Apprentice = 2,
    /// <summary>
    /// The default for a new world.
    /// </summary>
    d3_Adept = 3,
    d4_Skilled = 4,
    d5_Hero = 5,
    d6_MasterHero = 6,
    d7_TheChosenOne = 7,
}
