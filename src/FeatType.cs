/// <summary>
/// Some character classes have unique skills, enumerated here.
/// </summary>
public enum FeatType {
    /// <summary>
    /// Default is None, meaning the character has no feat.
    /// </summary>
    None,

    Powerslide,

    /// <summary>
    /// While in the air, the player can press the Jump button again for an additional boost.
    /// </summary>
    DoubleJump,

    /// <summary>
    /// While in the air, the player can press the Jump button again for two additional boosts.
    /// </summary>
    TripleJump,

    /// <summary>
    /// Storm's storm-dash.
    /// </summary>
    StormDash,

    /// <summary>
    /// Fizz's water-dash.
    /// </summary>
    WaterDash,

    Miniature,

    /// <summary>
    /// Count sentinel; keep it last so it equals the number of feats including None.
    /// </summary>
    Length
}
