/*
 * A script step that defines or redefines a named layer type group in the chunk script context.
 * ReadFromNode reads the name, comma-delimited possibilities and extra random range from XML
 * attributes. Execute then writes them into the context's group, so later draws by that name use
 * them.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections.Generic;

public class ChunkScriptStep_DefineLayerTypeGroup : ChunkScriptStep
{
    private string GroupName;
    private int ExtraRandomRange;
    private List<ChunkScriptLayerPossibility> LayerPossibilities = null;

    public ChunkScriptStep_DefineLayerTypeGroup()
    {
    }

    public override void ReadFromNode(Region Region, DungeonMetadata Dungeon, XmlNode Node)
    {
        // Absent attributes keep the defaults: null name, null list and range 0.
        XmlAttribute attr = Node.Attributes["group_name"];
        if (attr != null) GroupName = attr.Value;
        
        attr = Node.Attributes["layer_possibilities"];
        if (attr != null)
        {
            LayerPossibilities = new List<ChunkScriptLayerPossibility>();
            ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList(attr.Value, LayerPossibilities);
        }

        attr = Node.Attributes["extra_random_range"];
        if (attr != null) ExtraRandomRange = Convert.ToInt32(attr.Value);
    }

    protected override void Execute(Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random)
    {
        //get the existing one if there is one first, otherwise start a new one
        ChunkScriptLayerTypeGroup group = Context.GetLayerTypeGroupByName(GroupName);
        // An existing group with the same name is overwritten in place rather than duplicated.
        if (group == null) group = Context.CreateLayerTypeGroup(GroupName);
        group.LayerPossibilities = LayerPossibilities;
        group.ExtraRandomRange = ExtraRandomRange;
    }
}
