using System;
using System.Xml;

/// <summary>
/// Sets how much light the chunk has, 0 (dark) to 100 (full daylight). A new chunk starts at 100
/// on ground level and 0 elsewhere.
/// </summary>
public class ChunkScriptStep_SetLight : ChunkScriptStep
{
    public int LightAmount = 100;

    public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node )
    {
        XmlAttribute amountAttr = Node.Attributes["amount"];
        if ( amountAttr != null )
            this.LightAmount = Convert.ToInt32( amountAttr.Value );
    }

    protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random )
    {
        Chunk.LightAmountInt = this.LightAmount;
    }
}
