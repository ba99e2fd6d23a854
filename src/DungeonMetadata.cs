using System.Collections.Generic;

/// <summary>
/// One dungeon of a region: its node tree, where it hangs (parent dungeon, containing entity),
/// the seed its maps are generated from, and the bounding box of its drawn layout.
/// </summary>
public class DungeonMetadata
{
    public int DungeonID;
    /// <summary>
    /// -1 for a region's surface dungeon.
    /// </summary>
    public int ParentDungeonID = -1;
    public int DungeonDepth = 0;
    public DungeonGenerationStyle Style;
    public int MapRandomSeed;
    /// <summary>
    /// The entity (building, cavern hole...) the dungeon lies inside; -1 and None for the surface.
    /// </summary>
    public long ContainingGameEntityID = -1;
    public GameEntityType BaseContainingEntityType = GameEntityType.None;

    public readonly List<DungeonNode> DungeonNodeList = new List<DungeonNode>();
    /// <summary>
    /// Null for dungeons read from disk or the network.
    /// </summary>
    public DungeonCreationData CreationData = null;

    public int MinX;
    public int MinY;
    public int MaxX;
    public int MaxY;

    public DungeonMetadata( int DungeonID, DungeonGenerationStyle Style, int MapRandomSeed, bool IsBeingGenerated )
    {
        this.DungeonID = DungeonID;
        this.Style = Style;
        this.MapRandomSeed = MapRandomSeed;
        if ( IsBeingGenerated )
            this.CreationData = new DungeonCreationData( this );
    }

    public DungeonNode FindNodeByID( int NodeID )
    {
        for ( int i = 0; i < this.DungeonNodeList.Count; i++ )
        {
            if ( this.DungeonNodeList[i].NodeID == NodeID )
                return this.DungeonNodeList[i];
        }
        return null;
    }

    /// <summary>
    /// Lays the node tree out from its roots and recomputes the bounding box.
    /// </summary>
    public void CleanupAfterCreationOrDeserialization( Region ParentRegion )
    {
        this.MinX = int.MaxValue;
        this.MinY = int.MaxValue;
        this.MaxX = int.MinValue;
        this.MaxY = int.MinValue;
        for ( int i = 0; i < this.DungeonNodeList.Count; i++ )
        {
            if ( this.DungeonNodeList[i].ParentNode == null )
                this.DungeonNodeList[i].CalculatePositionRelativeToParent( this, 0, 0 );
        }
        if ( this.DungeonNodeList.Count == 0 )
        {
            this.MinX = this.MinY = this.MaxX = this.MaxY = 0;
        }
    }

    /// <summary>
    /// Links the read nodes to their parents and chunks, then lays them out.
    /// </summary>
    public void ProcessAfterDeserializationLogic( Region ParentRegion )
    {
        for ( int i = 0; i < this.DungeonNodeList.Count; i++ )
            this.DungeonNodeList[i].ProcessAfterDeserializationLogic( this, ParentRegion );
        this.CleanupAfterCreationOrDeserialization( ParentRegion );
    }

    /// <summary>
    /// Takes a newer copy of the same dungeon: its fields, and its nodes merged by ID (nodes this
    /// copy lacks are taken over).
    /// </summary>
    public void CopyDataFrom( DungeonMetadata Other )
    {
        this.ParentDungeonID = Other.ParentDungeonID;
        this.DungeonDepth = Other.DungeonDepth;
        this.Style = Other.Style;
        this.MapRandomSeed = Other.MapRandomSeed;
        this.ContainingGameEntityID = Other.ContainingGameEntityID;
        this.BaseContainingEntityType = Other.BaseContainingEntityType;
        for ( int i = 0; i < Other.DungeonNodeList.Count; i++ )
        {
            DungeonNode otherNode = Other.DungeonNodeList[i];
            DungeonNode myNode = this.FindNodeByID( otherNode.NodeID );
            if ( myNode != null )
                myNode.CopyDataFrom( otherNode );
            else
            {
                otherNode.Dungeon = this;
                this.DungeonNodeList.Add( otherNode );
            }
        }
    }

    #region Serialization
    /// <summary>
    /// Writes no leading delimiter; field order must match DeserializeFrom.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer )
    {
        Buffer.Add( this.DungeonID );
        Buffer.AddDelimiterAnd( this.ParentDungeonID );
        Buffer.AddDelimiterAnd( this.DungeonDepth );
        Buffer.AddDelimiterAnd( (int)this.Style );
        Buffer.AddDelimiterAnd( this.MapRandomSeed );
        Buffer.AddDelimiterAnd( this.ContainingGameEntityID );
        Buffer.AddDelimiterAnd( (int)this.BaseContainingEntityType );
        Buffer.AddDelimiterAnd( this.DungeonNodeList.Count );
        for ( int i = 0; i < this.DungeonNodeList.Count; i++ )
        {
            Buffer.AddDelimiter();
            this.DungeonNodeList[i].SerializeTo( Buffer );
        }
    }

    /// <summary>
    /// The nodes come back unlinked; ProcessAfterDeserializationLogic links them.
    /// </summary>
    public static DungeonMetadata DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, bool IsFromNetwork, int FromRegionSerializationVersion )
    {
        int dungeonID = InputBuffer.ReadInt32();
        int parentDungeonID = InputBuffer.ReadInt32();
        int dungeonDepth = InputBuffer.ReadInt32();
        DungeonGenerationStyle style = (DungeonGenerationStyle)InputBuffer.ReadInt32();
        int mapRandomSeed = InputBuffer.ReadInt32();
        DungeonMetadata result = new DungeonMetadata( dungeonID, style, mapRandomSeed, false );
        result.ParentDungeonID = parentDungeonID;
        result.DungeonDepth = dungeonDepth;
        result.ContainingGameEntityID = InputBuffer.ReadInt64();
        result.BaseContainingEntityType = (GameEntityType)InputBuffer.ReadInt32();
        int nodeCount = InputBuffer.ReadInt32();
        for ( int i = 0; i < nodeCount; i++ )
        {
            DungeonNode node = DungeonNode.DeserializeFrom( InputBuffer, IsFromNetwork, FromRegionSerializationVersion );
            node.Dungeon = result;
            result.DungeonNodeList.Add( node );
        }
        return result;
    }
    #endregion
}
