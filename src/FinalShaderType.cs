/// <summary>
/// Names eleven final drawing modes, from DontDrawAtAll through several blend variants.
/// </summary>
public enum FinalShaderType {
    DontDrawAtAll,
    Normal,
    Additive,
    Experimental,
    InverseAdditive,
    InverseAdditiveWithAlpha,
    Multiplicative,
    HSV,
    HSVAdditive,
    PartialBlend,
    InverseSubtractive,
}
