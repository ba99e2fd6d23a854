using System;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// Binds a stamp character to a variable in the context: the layers to place (layer_types, one
/// comma list per layer, layers separated by ';'), the entities to seed (entity_types) and the
/// tile behavior. Setting a character that is already bound replaces what it stands for.
/// </summary>
public class ChunkScriptStep_SetVariable : ChunkScriptStep
{
    private char Character = ' ';
    private string entityTypesToParse = "";
    private string[] layerTypesToParse = new string[0];
    private int ExtraRandomRange = 0;
    private bool FillContiguousAreaWithSameVariable = false;
    private int ChanceOutOf100OfPlacingLayers = 100;
    private TileBehaviorType BehaviorType = TileBehaviorType.Normal;

    public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node )
    {
        // Only the first character of the value counts.
        XmlAttribute attribute = Node.Attributes["character"];
        if ( attribute != null && attribute.Value.Length > 0 )
            this.Character = attribute.Value[0];

        attribute = Node.Attributes["entity_types"];
        if ( attribute != null )
            this.entityTypesToParse = attribute.Value;

        attribute = Node.Attributes["layer_types"];
        if ( attribute != null )
            this.layerTypesToParse = attribute.Value.Split( ';' );

        attribute = Node.Attributes["extra_random_range"];
        if ( attribute != null )
            this.ExtraRandomRange = Convert.ToInt32( attribute.Value );

        attribute = Node.Attributes["fill_contiguous_area_with_same_variable"];
        if ( attribute != null )
            this.FillContiguousAreaWithSameVariable = Convert.ToBoolean( attribute.Value );

        attribute = Node.Attributes["chance_out_of_100_of_placing_layers"];
        if ( attribute != null )
            this.ChanceOutOf100OfPlacingLayers = Convert.ToInt32( attribute.Value );

        attribute = Node.Attributes["behavior_type"];
        if ( attribute != null )
            this.BehaviorType = (TileBehaviorType)Enum.Parse( typeof( TileBehaviorType ), attribute.Value, true );
    }

    /// <summary>
    /// Entity names are parsed here, not when reading, because whether a type is unlocked depends
    /// on the world the chunk is generated in.
    /// </summary>
    protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random )
    {
        ChunkScriptVariable variable = Context.GetVariableByCharacter( this.Character );
        if ( variable == null )
            variable = Context.CreateNewVariable( this.Character );

        List<List<ChunkScriptLayerPossibility>> layerPossibilitiesList = new List<List<ChunkScriptLayerPossibility>>();
        foreach ( string layerTypes in this.layerTypesToParse )
        {
            // Empty pieces add no layer.
            if ( layerTypes.Trim() == "" )
                continue;
            List<ChunkScriptLayerPossibility> layerPossibilities = new List<ChunkScriptLayerPossibility>();
            layerPossibilitiesList.Add( layerPossibilities );
            ChunkScript.ParseCommaDelimitedStringIntoLayerPossibilitiesList( layerTypes, layerPossibilities );
        }

        List<ChunkScriptEntityPossibility> entityPossibilities = new List<ChunkScriptEntityPossibility>();
        ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList( this.entityTypesToParse, entityPossibilities );

        variable.LayerPossibilities = layerPossibilitiesList;
        variable.EntityPossibilities = entityPossibilities;
        variable.ExtraRandomRange = this.ExtraRandomRange;
        variable.FillContiguousAreaWithSameVariable = this.FillContiguousAreaWithSameVariable;
        variable.ChanceOutOf100OfPlacingLayers = this.ChanceOutOf100OfPlacingLayers;
        variable.BehaviorType = this.BehaviorType;
    }
}
