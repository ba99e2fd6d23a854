public enum GameEntityCategory {
    /// <summary>
    /// None is zero, so an uninitialised entity belongs to no category.
    /// </summary>
    None,

    /// <summary>
    /// Static things (Trees, Barrels, Lanterns, Footlockers, Walls, Doors, etc.).
    /// </summary>
    StaticObject,

    /// <summary>
    /// Mobile things (Player characters, NPCs, Enemies, Bosses, etc.).
    /// </summary>
    Actor,

    /// <summary>
    /// Count sentinel equal to 3 including None; keep it last.
    /// </summary>
    Length,
}
