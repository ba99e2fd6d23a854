/// <summary>
/// Names ten button render looks, including two disabled states and four hardpoint-buy variants.
/// </summary>
public enum GameButtonRenderStatus {
    Normal,
    Light,
    Red,
    Maroon,
    DisabledFull,
    DisabledLight,
    LightHardpointBuy,
    AdvancedLightHardpointBuy,
    MediumHardpointBuy,
    HeavyHardpointBuy
}
