/// <summary>
/// Distinguishes location searches for a boss or NPC from all others.
/// </summary>
public enum FindLocationType {

    NonBossORNPC,

    ForBossORNPC,
}
