/// <summary>
/// Plain data holder for a parent layer, its grid position and index, and cross-tile counts and
/// coordinates.
/// </summary>
public class CrossTileLayerData
{
    public int ParentLayerColumn = -1;
    public int ParentLayerRow = -1;
    public int ParentLayerIndex = -1;
    public TileLayer ParentLayer = null;
    public int NumberOfCrossTileRows = 0;
    public int NumberOfCrossTileColumns = 0;
    public int CrossTileX = 0;
    public int CrossTileY = 0;
}
