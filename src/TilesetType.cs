/// <summary>
/// Tileset slots that interior generation fills. Only the names are used (ToString()), as the
/// tileset keys that chunk-script XML names in its set_tileset nodes, so they must match those.
/// </summary>
public enum TilesetType {
    WaterOrLava,
    BGWall,
    FloorPlain,
    FloorWithDoodads,
    FloorAngledWithStairs,
    InteriorSwitch,
    Glass,
    Ground,
    GroundAngled,
    GroundBackground,
    GroundBackgroundAngled,
}
