using System;
using System.Xml;

/// <summary>
/// The script a chunk is generated from: Logic/&lt;group&gt;/&lt;type&gt;/&lt;name&gt;.xml. The root's rows and
/// columns attributes give the chunk size in tiles (0 or less lets the generator or the map stamp
/// decide), and its steps child holds the steps run in order.
/// </summary>
public class ChunkPopulationScript : ChunkScript
{
    public int Rows = 0;
    public int Columns = 0;

    public ChunkPopulationScript() : base()
    {
    }

    public ChunkPopulationScript( Region Region, DungeonMetadata Dungeon, string Filename, bool OpenImmediately ) : base( Region, Dungeon, Filename, OpenImmediately )
    {
    }

    /// <summary>
    /// Only "steps" children and comments are accepted at the root; any other node throws, which
    /// makes LoadFromFilename return null.
    /// </summary>
    protected override void ProcessLoadedXml( Region Region, DungeonMetadata Dungeon, XmlElement Root )
    {
        XmlAttribute attribute = Root.Attributes["rows"];
        if ( attribute != null )
            this.Rows = Convert.ToInt32( attribute.Value );
        attribute = Root.Attributes["columns"];
        if ( attribute != null )
            this.Columns = Convert.ToInt32( attribute.Value );

        XmlNodeList NodeList = Root.ChildNodes;
        for ( int i = 0; i < NodeList.Count; i++ )
        {
            XmlNode node = NodeList[i];
            if ( node.NodeType == XmlNodeType.Comment )
                continue;
            if ( node.Name != "steps" )
                throw new Exception( "Unknown node name '" + node.Name + "'" );

            XmlNodeList StepNodes = node.ChildNodes;
            for ( int j = 0; j < StepNodes.Count; j++ )
            {
                // Unknown step names and map_seed give null and are left out.
                ChunkScriptStep Step = ChunkScriptStep.ReadStepNode( Region, Dungeon, StepNodes[j], this.Filename );
                if ( Step != null )
                    this.Steps.Add( Step );
            }
        }
    }
}
