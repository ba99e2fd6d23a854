/*
 * Turns one XML step node into settings, then applies them during chunk generation to a named
 * tileset held by the ChunkScriptContext. ReadFromNode must run first. It parses the layer and
 * node-type lists at once but keeps the entity_types text raw. Execute skips chunks whose dungeon
 * node type falls outside an optional restriction list. Otherwise it finds or creates the tileset
 * by Name, replaces its layer and entity lists, and can append one randomly chosen extra layer one
 * or more times.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class ChunkScriptStep_SetTileset : ChunkScriptStep
{
    string Name;
    /// <summary>
    /// Raw entity_types text kept by ReadFromNode; Execute parses it into EntityPossibilities the
    /// first time it finds that list empty.
    /// </summary>
    string entityTypesToParse;
    List<ChunkScriptLayerPossibility> LayerPossibilities = null;
    List<ChunkScriptLayerPossibility> ChooseOnlyOneLayerPossibilities = null;
    /// <summary>
    /// How many copies of the single randomly picked choose-one layer get appended; 1 unless the
    /// attribute sets it, and zero or below appends none.
    /// </summary>
    int NumberTimesToAddChooseOnlyOne = 1;
    List<ChunkScriptEntityPossibility> EntityPossibilities = null;
    List<DungeonNodeType> RestrictedToDungeonNodeTypes = null;

    public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node )
    {
        XmlAttribute NameAttr = Node.Attributes["name"];
        if ( NameAttr != null )
        {
            this.Name = NameAttr.Value;
        }

        XmlAttribute LayerPossibilitiesAttr = Node.Attributes["layer_types"];
        if ( LayerPossibilitiesAttr != null )
        {
            this.LayerPossibilities = new List<ChunkScriptLayerPossibility>();
            ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList(
                LayerPossibilitiesAttr.Value,
                this.LayerPossibilities
            );
        }

        XmlAttribute ChooseOnlyOneLayerPossibilitiesAttr = Node.Attributes["choose_one_layer_types"];
        if ( ChooseOnlyOneLayerPossibilitiesAttr != null )
        {
            this.ChooseOnlyOneLayerPossibilities = new List<ChunkScriptLayerPossibility>();
            ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList(
                ChooseOnlyOneLayerPossibilitiesAttr.Value,
                this.ChooseOnlyOneLayerPossibilities
            );
        }
        XmlAttribute NumberTimesToAddChooseOnlyOneAttr = Node.Attributes["number_times_to_add_choose_only_one"];
        if ( NumberTimesToAddChooseOnlyOneAttr != null )
        {
            // Convert.ToInt32 throws FormatException on non-numeric text, and the exception leaves
            // ReadFromNode with the later attributes still unread.
            this.NumberTimesToAddChooseOnlyOne = Convert.ToInt32( NumberTimesToAddChooseOnlyOneAttr.Value );
        }

        XmlAttribute EntityPossibilitiesAttr = Node.Attributes["entity_types"];
        if ( EntityPossibilitiesAttr != null )
        {
            // An empty list rather than null marks that entity types were given, which is how
            // Execute knows a parse is still due.
            this.EntityPossibilities = new List<ChunkScriptEntityPossibility>();
            this.entityTypesToParse = EntityPossibilitiesAttr.Value;
        }

        XmlAttribute RestrictedToDungeonNodeTypesAttr = Node.Attributes["restricted_to_node_types"];
        if ( RestrictedToDungeonNodeTypesAttr != null )
        {
            this.RestrictedToDungeonNodeTypes = new List<DungeonNodeType>();
            ChunkScript.ParseCommaDelimitedStringIntoDungeonNodeTypeList(
                RestrictedToDungeonNodeTypesAttr.Value,
                this.RestrictedToDungeonNodeTypes
            );
        }
    }

    protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random )
    {
        // If the text parses to no entries, the list stays empty and the parse runs again on each
        // later Execute.
        if ( this.EntityPossibilities != null && this.EntityPossibilities.Count == 0 ) ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList( this.entityTypesToParse, this.EntityPossibilities );
        //if the user restricted it to only certain node types, use that here

        if ( this.RestrictedToDungeonNodeTypes != null && this.RestrictedToDungeonNodeTypes.Count > 0 )
        {
            // A null or empty restriction list lets every node type through; otherwise a chunk
            // whose node type is absent from the list leaves the tileset untouched.
            if ( !this.RestrictedToDungeonNodeTypes.Contains( Chunk.Metadata.DungeonNode.NodeType ) )
                return;
        }

        // Steps sharing a Name act on the same context tileset, and each later step replaces the
        // lists an earlier one set.
        ChunkScriptTileset NewTileset = Context.GetTilesetByName( this.Name );
        if ( NewTileset == null )
        {
            NewTileset = Context.CreateNewTileset( this.Name );
        }

        // Assigns this step's own list; when a layer is chosen below, a copy is taken first so
        // LayerPossibilities keeps only the defined layers.
        NewTileset.LayerPossibilities = this.LayerPossibilities;
        if ( this.ChooseOnlyOneLayerPossibilities != null && this.ChooseOnlyOneLayerPossibilities.Count > 0 )
        {
            NewTileset.LayerPossibilities = NewTileset.LayerPossibilities == null ? new List<ChunkScriptLayerPossibility>() : new List<ChunkScriptLayerPossibility>( NewTileset.LayerPossibilities );
            // Example: three choose-one entries and number_times_to_add_choose_only_one of 2 pick
            // one of the three and append it twice after the defined layers, so it takes two slots
            // in the list.
            ChunkScriptLayerPossibility ToChooseFromAmong = this.ChooseOnlyOneLayerPossibilities[ Random.Next( 0, this.ChooseOnlyOneLayerPossibilities.Count ) ];
            for ( int i = 0; i < this.NumberTimesToAddChooseOnlyOne; i++ )
                NewTileset.LayerPossibilities.Add( ToChooseFromAmong );
        }
         
        // The tileset gets this step's own entity list by reference, so entries parsed once are
        // shared by every tileset this step sets.
        NewTileset.EntityPossibilities = this.EntityPossibilities;
    }
}
