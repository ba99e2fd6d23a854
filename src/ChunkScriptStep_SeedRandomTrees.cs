using System;
using System.Xml;

/// <summary>
/// Seeds a random number of trees, from min_number to max_number, each placed like a single object
/// (entity_types, percent_chance_to_include, number_tries_if_collides, max_in_chunk).
/// </summary>
public class ChunkScriptStep_SeedRandomTrees : ChunkScriptStep_SeedSingleObject
{
    public int MinimumNumber = 1;
    public int MaximumNumber = 1;

    public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node )
    {
        base.ReadFromNode( Region, Dungeon, Node );
        XmlAttribute attribute = Node.Attributes["min_number"];
        if ( attribute != null )
            this.MinimumNumber = Convert.ToInt32( attribute.Value );
        attribute = Node.Attributes["max_number"];
        if ( attribute != null )
            this.MaximumNumber = Convert.ToInt32( attribute.Value );
    }

    protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random )
    {
        int number = this.MinimumNumber;
        // The upper bound is inclusive: 2 to 4 seeds 2, 3 or 4 trees.
        if ( this.MaximumNumber > this.MinimumNumber )
            number = Random.Next( this.MinimumNumber, this.MaximumNumber + 1 );
        for ( int i = 0; i < number; i++ )
            base.Execute( Chunk, Context, Random );
    }
}
