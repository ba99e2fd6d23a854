/// <summary>
/// Topic of a line of dialogue.
/// </summary>
public enum DialogueTopic {
    /// <summary>
    /// The general lines for the NPC's type.
    /// </summary>
    GeneralForNPCType,
}
