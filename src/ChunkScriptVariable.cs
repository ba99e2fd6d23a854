using System.Collections.Generic;

/// <summary>
/// What one stamp character (or one interior-generation map cell) stands for: a group of layer
/// possibilities per layer to place, the entities that may be seeded there and the tile behavior
/// to give the tile. ChunkScriptStep_PlaceStamp applies it to the tiles under the stamp.
/// </summary>
public class ChunkScriptVariable
{
    public char Character = ' ';
    public string DisplayAs = "";
    /// <summary>
    /// One inner list per layer to place; one possibility is drawn from each.
    /// </summary>
    public List<List<ChunkScriptLayerPossibility>> LayerPossibilities = null;
    public List<ChunkScriptEntityPossibility> EntityPossibilities = null;
    public TileBehaviorType BehaviorType = TileBehaviorType.Normal;
    public string AppendToEndOfLayerSelection = "";
    /// <summary>
    /// Empty slots added to the entity draw, so 2 possibilities and a range of 2 seed an entity
    /// half the time.
    /// </summary>
    public int ExtraRandomRange = 0;
    public int ChanceOutOf100OfPlacingLayers = 100;
    /// <summary>
    /// When set, a run of touching cells with this variable draws its layers once and all of them
    /// get the same ones.
    /// </summary>
    public bool FillContiguousAreaWithSameVariable = false;

    private ChunkScriptVariable()
    {
    }

    /// <summary>
    /// A non-null CopyLayersFrom or CopyEntitiesFrom shares that variable's lists.
    /// </summary>
    public static ChunkScriptVariable Create( char Character, ChunkScriptVariable CopyLayersFrom, ChunkScriptVariable CopyEntitiesFrom, int ExtraRandomRange, int ChanceOutOf100OfPlacingLayers )
    {
        ChunkScriptVariable result = new ChunkScriptVariable();
        result.Character = Character;
        result.DisplayAs = Character.ToString();
        if ( CopyLayersFrom != null )
        {
            result.LayerPossibilities = CopyLayersFrom.LayerPossibilities;
            result.AppendToEndOfLayerSelection = CopyLayersFrom.AppendToEndOfLayerSelection;
        }
        if ( CopyEntitiesFrom != null )
            result.EntityPossibilities = CopyEntitiesFrom.EntityPossibilities;
        result.ExtraRandomRange = ExtraRandomRange;
        result.ChanceOutOf100OfPlacingLayers = ChanceOutOf100OfPlacingLayers;
        return result;
    }
}
