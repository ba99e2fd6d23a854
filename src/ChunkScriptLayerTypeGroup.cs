/*
 * Picks a tile layer type at random while a chunk script runs. A group holds a list of
 * possibilities plus an extra range of empty outcomes. Each possibility either delegates to
 * another named group, draws from a named tileset's possibilities, or returns its own layer type,
 * possibly with a suffix appended and reparsed. Groups and tilesets are found by name through the
 * script context, so one draw can recurse through several groups and tilesets.
 */
using System;
using System.Collections.Generic;

public class ChunkScriptLayerTypeGroup
{
    public string GroupName;
    public int ExtraRandomRange;
    public List<ChunkScriptLayerPossibility> LayerPossibilities = null;

    private ChunkScriptLayerTypeGroup() { }
    public static ChunkScriptLayerTypeGroup Create(string GroupName, List<ChunkScriptLayerPossibility> LayerPossibilities, int ExtraRandomRange)
    {
        return new ChunkScriptLayerTypeGroup() { GroupName = GroupName, LayerPossibilities = LayerPossibilities, ExtraRandomRange = ExtraRandomRange };
    }

    public TileLayerType DrawTypeOutOfBag(ChunkScriptContext Context, MersenneTwister Random, string AppendToEndOfLayerSelection)
    {
        // Any index at or past the list count falls into the extra range and yields None. With 3
        // possibilities, every index of 3 or more returns None, so a larger ExtraRandomRange makes
        // an empty result more likely.
        int index = Random.Next(0, LayerPossibilities.Count + ExtraRandomRange);
        if (index < LayerPossibilities.Count)
            return LayerPossibilities[index].DrawTypeOutOfBag(Context, Random, AppendToEndOfLayerSelection);
        else
            return TileLayerType.None;
    }
}

/// <summary>
/// One route is chosen by priority: GroupName first, then TilesetName, then LayerType itself.
/// </summary>
public struct ChunkScriptLayerPossibility
{
    public TileLayerType LayerType;
    public string GroupName;
    public string TilesetName;

    public TileLayerType DrawTypeOutOfBag(ChunkScriptContext Context, MersenneTwister Random, string AppendToEndOfLayerSelection)
    {
        // A missing group is shown as an on-screen message and logged, and the draw yields None
        // instead of falling back to LayerType.
        if (GroupName != null)
        {
            ChunkScriptLayerTypeGroup group = Context.GetLayerTypeGroupByName(GroupName);
            if (group == null)
            {
                ZenmevelGUIManager.Instance.AddLocalMessage("Unable to find TileLayerType group '" + GroupName + "'", ColorMath.LightRed);
                ZenmevelDebugging.ZenmevelDebugLog("Unable to find TileLayerType group '" + GroupName + "'", Verbosity.Displayed); 
                return TileLayerType.None;
            }
            else return group.DrawTypeOutOfBag(Context, Random, AppendToEndOfLayerSelection);
        }
        else
        {
            // A missing tileset or one with no possibilities falls through to LayerType below.
            if (TilesetName != null)
            {
                //we have a tileset, so first we'll get it out
                ChunkScriptTileset tileset = Context.GetTilesetByName(TilesetName);
                // Picks evenly among the tileset's possibilities. Each of them may itself redirect
                // to a group or tileset.
                if (tileset != null && tileset.LayerPossibilities != null && tileset.LayerPossibilities.Count > 0)
                {
                    //we have a tileset, and potential layer possibilities, so now pick a type out, then draw from it
                    return tileset.LayerPossibilities[Random.Next(0, tileset.LayerPossibilities.Count)].DrawTypeOutOfBag(Context, Random, AppendToEndOfLayerSelection);
                }
            }

            // Copy types are always returned plain. Other types with a non-empty suffix are turned
            // into their enum name plus the suffix and parsed back into a TileLayerType.
            switch (LayerType)
            {
                case TileLayerType.CopyBGFromTileAbove:
                case TileLayerType.CopyBGFromTileBelow:
                case TileLayerType.CopyCenterWaterFromTileAboveIfWaterOrLava:
                case TileLayerType.CopyBGFromFirstNonEmptySide:
                case TileLayerType.CopyBGFromFirstNonEmptySideThatIsNotUnderCenterWalls:
                    break; //don't allow combinations for these
                default:
                    if (AppendToEndOfLayerSelection != "" && AppendToEndOfLayerSelection != null)
                    {
                        return TileLayerTypeData.ParseFromString(LayerType + AppendToEndOfLayerSelection);
                    }
                    break;
            }

            return LayerType;
        }
    }
}
