/*
 * Base for one action in a chunk script. ReadStepNode maps an XML element name to a concrete step,
 * applies the common script_chance attribute and source info, then lets the step read its own
 * settings. At population time, TryExecute rolls ScriptChance with the supplied MersenneTwister
 * and, on success, runs Execute against the chunk and the shared ChunkScriptContext. Map_seed
 * nodes take effect while reading and comment nodes are ignored; neither produces a step.
 */
using System;
using System.Xml;

public abstract class ChunkScriptStep
{
    public string Filename;

    public abstract void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node );
    protected abstract void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random );

    public string OriginalNodeName = "";
    /// <summary>
    /// Percent chance; values of 100 or more always run.
    /// </summary>
    public int ScriptChance = 100; //default to 100%.

    protected ChunkScriptStep()
    {
    }

    public void TryExecute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random )
    {
        // At 100 or more no number is drawn, so the random sequence is left untouched; otherwise a
        // ScriptChance of 30 runs only when Next returns 0 through 29.
        if ( ScriptChance >= 100 || Random.Next( 0, 100 ) < ScriptChance )
            Execute( Chunk, Context, Random );
    }

    public static ChunkScriptStep ReadStepNode( Region Region, DungeonMetadata Dungeon, XmlNode Node, string Filename )
    {
        ChunkScriptStep step = null;

        switch ( Node.Name )
        {
        case "map_seed":
            if ( Dungeon != null )
            {
                // Convert.ToInt32 throws on non-numeric text. The generator is reseeded with the
                // dungeon seed plus the current node ID, so seed 1000 at node 7 gives 1007.
                Dungeon.MapRandomSeed = Convert.ToInt32( Node.InnerText );
                MapGenerator.Instance.SetMapSeed( Dungeon.MapRandomSeed + MapGenerator.Instance.CurrentNodeID );
            }
            return null;

        case "#comment":
            return null;

        case "seed_random_trees":
            step = new ChunkScriptStep_SeedRandomTrees();
            break;

        case "seed_object_groups":
            step = new ChunkScriptStep_SeedObjectGroups();
            break;

        case "seed_building":
            step = new ChunkScriptStep_SeedBuilding();
            break;

        case "seed_single_object":
            step = new ChunkScriptStep_SeedSingleObject();
            break;

        case "invoke_sub_chunk_script":
            step = new ChunkScriptStep_InvokeUnboundedSubChunkScript();
            break;

        case "set_variable":
            step = new ChunkScriptStep_SetVariable();
            break;
        case "set_tileset":
            step = new ChunkScriptStep_SetTileset();
            break;
        case "set_light":
            step = new ChunkScriptStep_SetLight();
            break;
        case "define_stamp":
            step = new ChunkScriptStep_DefineStamp();
            break;
        case "place_stamp":
            step = new ChunkScriptStep_PlaceStamp();
            break;
        case "define_entity_type_group":
            step = new ChunkScriptStep_DefineEntityTypeGroup();
            break;
        case "define_layer_type_group":
            step = new ChunkScriptStep_DefineLayerTypeGroup();
            break;

        default:
            // Unknown names are reported on screen and in the log, and no step is made.
            ZenmevelGUIManager.Instance.AddLocalMessage( "Unknown step node name '" + Node.Name + "'", ColorMath.LightRed );
            ZenmevelDebugging.ZenmevelDebugLog( "Unknown step node name '" + Node.Name + "'", Verbosity.Displayed );
            return null;
        }

        // The common fields are set before ReadFromNode, so the step's own reader can already use
        // them; a non-numeric script_chance throws from Convert.ToInt32.
        XmlAttribute scriptChanceAttribute = Node.Attributes["script_chance"];
        if ( scriptChanceAttribute != null )
            step.ScriptChance = Convert.ToInt32( scriptChanceAttribute.Value );
        step.OriginalNodeName = Node.Name;
        step.Filename = Filename;
        step.ReadFromNode( Region, Dungeon, Node );

        return step;
    }
}
