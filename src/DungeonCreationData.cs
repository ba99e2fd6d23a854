using System.Collections.Generic;

/// <summary>
/// Builds a dungeon's node tree while a generator lays it out: each added node links under the
/// current hub in the given direction, and may become the new hub the next nodes hang from. The
/// hubs form a stack, so a generator can Pop back to an earlier room and branch from there.
/// </summary>
public class DungeonCreationData
{
    private readonly DungeonMetadata dungeon;

    /// <summary>
    /// The ID the next created node takes.
    /// </summary>
    public int NextNodeID = 0;
    /// <summary>
    /// The hubs so far; new nodes are linked under the top one.
    /// </summary>
    public readonly Stack<DungeonNode> LastHubChunk = new Stack<DungeonNode>();
    public DungeonNode LastChunk = null;

    public DungeonCreationData( DungeonMetadata Dungeon )
    {
        this.dungeon = Dungeon;
    }

    /// <summary>
    /// Adds a node that becomes the hub; the first one is the dungeon's root.
    /// </summary>
    public void AddHubChunk( DungeonNodeType NodeType, FourDirection ParentDirection )
    {
        this.AddAndLinkToLastHubChunk( NodeType, ParentDirection, true );
    }

    /// <summary>
    /// Adds a node under the current hub (as the root when there is none yet). With
    /// BecomesNewHub true it is pushed as the new hub; with false it is a branch: later nodes still
    /// hang from the old hub.
    /// </summary>
    public void AddAndLinkToLastHubChunk( DungeonNodeType NodeType, FourDirection ParentDirection, bool BecomesNewHub )
    {
        DungeonNode node = DungeonNode.CreateInitial( this.dungeon, NodeType, ParentDirection );
        if ( this.LastHubChunk.Count > 0 )
        {
            node.ParentNode = this.LastHubChunk.Peek();
            node.ParentNode.SubChunks.Add( node );
        }
        this.dungeon.DungeonNodeList.Add( node );
        this.LastChunk = node;
        if ( BecomesNewHub || this.LastHubChunk.Count == 0 )
            this.LastHubChunk.Push( node );
    }
}
