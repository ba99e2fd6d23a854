/// <summary>
/// Why two entities are being tested for collision.
/// </summary>
public enum CollisionFlavor {
    Regular,
    EitherPartyIsASpell,
    Melee,
    Cleave,
}
