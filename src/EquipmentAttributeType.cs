/// <summary>
/// Effectiveness attribute of a piece of equipment; the number after the underscore is the
/// percentage, which EquipmentAttributeTypeData reads from the name. Saved as ints.
/// </summary>
public enum EquipmentAttributeType {
    /// <summary>
    /// No attribute.
    /// </summary>
    None,
    EffectivenessPercent_30,
    EffectivenessPercent_35,
    EffectivenessPercent_40,
    EffectivenessPercent_45,
    EffectivenessPercent_50,
    EffectivenessPercent_55,
    EffectivenessPercent_60,
    EffectivenessPercent_65,
    EffectivenessPercent_70,
    EffectivenessPercent_75,
    EffectivenessPercent_80,
    EffectivenessPercent_85,
    EffectivenessPercent_90,
    EffectivenessPercent_95,
    EffectivenessPercent_100,
    EffectivenessPercent_105,
    EffectivenessPercent_110,
    EffectivenessPercent_115,
    EffectivenessPercent_120,
    EffectivenessPercent_125,
    EffectivenessPercent_130,
    EffectivenessPercent_135,
    EffectivenessPercent_140,
    EffectivenessPercent_145,
    EffectivenessPercent_150,
    EffectivenessPercent_155,
    EffectivenessPercent_160,
    EffectivenessPercent_165,
    EffectivenessPercent_170,
    EffectivenessPercent_175,
    EffectivenessPercent_180,
    EffectivenessPercent_185,
    EffectivenessPercent_190,
    EffectivenessPercent_195,
    EffectivenessPercent_200,
    EffectivenessPercent_205,
    EffectivenessPercent_210,
    EffectivenessPercent_215,
    EffectivenessPercent_220,
    EffectivenessPercent_225,
    EffectivenessPercent_230,
    EffectivenessPercent_235,
    EffectivenessPercent_240,
    EffectivenessPercent_245,
    EffectivenessPercent_250,
    EffectivenessPercent_255,
    EffectivenessPercent_260,
    EffectivenessPercent_265,
    EffectivenessPercent_270,
    EffectivenessPercent_275,
    /// <summary>
    /// Count sentinel; keep it last.
    /// </summary>
    Length,
}
