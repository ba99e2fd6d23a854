/// <summary>
/// Kind of dialogue an NPC character carries. Saved as its int value.
/// </summary>
public enum DialogueType {
    /// <summary>
    /// The character has no dialogue.
    /// </summary>
    None,
}
