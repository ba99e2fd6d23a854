/// <summary>
/// Why a chunk is being generated.
/// </summary>
public enum ChunkCreationType {
    /// <summary>
    /// For play.
    /// </summary>
    Normal,
    /// <summary>
    /// As the main menu's background scene.
    /// </summary>
    MainMenuBackground,
}
