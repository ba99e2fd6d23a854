/*
 * Represents one node of a dungeon layout: a chunk-sized cell with a type, a parent, the direction
 * to that parent, and a list of child nodes. The node type drives many switch-based queries, such
 * as boss, underground, ground level, interior, freefall or blockade room, and the text shown on
 * entry. CalculatePositionRelativeToParent lays the tree out recursively from parent offsets and
 * widens the dungeon's bounding box as it goes. Each node is saved as six integers with its parent
 * kept by ID. ProcessAfterDeserializationLogic later restores the parent link and attaches the
 * node to its chunk metadata.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmevel.HotM.ExternalVis;

public class DungeonNode
{
  /// <summary>
  /// Size of a node's drawn box, used to grow the dungeon bounds in
  /// CalculatePositionRelativeToParent.
  /// </summary>
  public const int Width = 30;
  public const int Height = 15;
  public DungeonNodeType NodeType;
  public DungeonNode ParentNode;
  public DungeonMetadata Dungeon;
  public int DrawX;
  public int DrawY;

  public int NodeID = 0;
  public int ChunkID = -1; //-1 for nodes that have not been paired to a chunk of a used zone on the world map
  /// <summary>
  /// FourDirection.Length acts as the no-direction value, and CalculatePositionRelativeToParent
  /// leaves such a node at its parent's position.
  /// </summary>
  public FourDirection ParentDirection = FourDirection.Length;
  public FourDirection HasExtraExit = FourDirection.Length;

  public bool IsBossChunk { get
  {
    switch (this.NodeType)
    {
      case DungeonNodeType.InteriorHenchmanBoss:
      case DungeonNodeType.InteriorUnexpectedHenchmanBoss:
      case DungeonNodeType.UndergroundHenchmanBoss:
      case DungeonNodeType.UndergroundUnexpectedHenchmanBoss:
      case DungeonNodeType.OverlordKeepOverlordBoss1:
      case DungeonNodeType.OverlordKeepOverlordBoss2:
      case DungeonNodeType.OverlordKeepOverlordBoss3:
        return true;
    }
    return false;
  } }

  public bool IsTutorialChunk { get
  {
    return false;
  } }
  public bool IsGroundLevel { get { return GetIsGroundLevelDungeonNode(this.NodeType); } }
  public bool IsInteriorFullLightNode { get {
    switch (this.NodeType)
    {
      case DungeonNodeType.OverlordKeepArmory:
      case DungeonNodeType.OverlordKeepAtrium:
      case DungeonNodeType.OverlordKeepOblivionCrystalBlockageRoom:
      case DungeonNodeType.OverlordKeepOverlordBoss1:
      case DungeonNodeType.OverlordKeepOverlordBoss2:
      case DungeonNodeType.OverlordKeepOverlordBoss3:
      case DungeonNodeType.OverlordKeepGameStart:
      case DungeonNodeType.OverlordKeepInsurrectionMembers:
      case DungeonNodeType.InteriorFreefallOpenAir:
      case DungeonNodeType.OverlordKeepFirstOpenAirFreefall:
      case DungeonNodeType.OverlordKeepFirstCratesRoom:
        return true;
    }
    return false;
  } }
  public bool IsUnderground { get { return GetIsUndergroundDungeonNode(this.NodeType); } }

  /// <summary>
  /// Gives the same answer as the one-argument overload. When asked, it also warns if a type whose
  /// name contains underground or cavern is not listed as underground.
  /// </summary>
  public static bool GetIsUndergroundDungeonNode(DungeonNodeType Type, bool EmitDebuggingMessages)
  {
    bool result = GetIsUndergroundDungeonNode(Type);
    if (EmitDebuggingMessages && !result)
    {
      string lowerTypeAsString = Type.ToString().ToLower();
      if (lowerTypeAsString.Contains("underground") || lowerTypeAsString.Contains("cavern"))
        ZenmevelDebugging.TellTheDeveloper(Type + " should probably be an underground DungeonGenerationStyle and is not.");
    }
    return result;
  }
  public static bool GetIsUndergroundDungeonNode( DungeonNodeType Type)
  {
    switch (Type)
    {
      case DungeonNodeType.UndergroundHorizontal:
      case DungeonNodeType.UndergroundVertical:
      case DungeonNodeType.UndergroundHenchmanBoss:
      case DungeonNodeType.UndergroundUnexpectedHenchmanBoss:
      case DungeonNodeType.UndergroundMajorReward:
      case DungeonNodeType.UndergroundFormerMajorReward:
      case DungeonNodeType.UndergroundNomadBurrow:
        return true;
      // These interior types are listed explicitly but return the same false as any unlisted type.
      case DungeonNodeType.InteriorTesting1:
      case DungeonNodeType.InteriorHenchmanBoss:
      case DungeonNodeType.InteriorUnexpectedHenchmanBoss:
      case DungeonNodeType.InteriorMajorReward:
      case DungeonNodeType.InteriorFormerMajorReward:
        return false;
    }
    return false;
  }

  /// <summary>
  /// Gives the same answer as the one-argument overload. When asked, it also warns about types
  /// named with groundlevel or surface that are not listed as ground level.
  /// </summary>
  public static bool GetIsGroundLevelDungeonNode(DungeonNodeType Type, bool EmitDebuggingMessages)
  {
    bool result = GetIsGroundLevelDungeonNode(Type);
    if (EmitDebuggingMessages && !result)
    {
      string lowerTypeAsString = Type.ToString().ToLower();
      if (lowerTypeAsString.Contains("groundlevel") || lowerTypeAsString.Contains("surface"))
        ZenmevelDebugging.TellTheDeveloper(Type + " should probably be a ground level DungeonGenerationStyle and is not.");
    }
    return result;
  }
  public static bool GetIsGroundLevelDungeonNode(DungeonNodeType Type)
  {
    switch (Type)
    {
      case DungeonNodeType.GroundLevel:
      case DungeonNodeType.OverlordKeepHorizontal3Exterior:
      case DungeonNodeType.ExteriorCourtyard:
      case DungeonNodeType.InteriorTesting2:
        return true;
    }
    return false;
  }
  /// <summary>
  /// These types are not interior, but GetEffectiveInteriorGenerationData still accepts them
  /// because it takes any node that is interior or in this list.
  /// </summary>
  public bool IsExteriorGeneratedLikeInterior { get
  {
    switch (this.NodeType)
    {
      case DungeonNodeType.OverlordKeepHorizontal3Exterior:
      case DungeonNodeType.UndergroundNomadBurrow:
      case DungeonNodeType.ExteriorCourtyard:
      case DungeonNodeType.InteriorTesting2:
        return true;
    }
    return false;
  } }
  /// <summary>
  /// Interior means neither ground level nor underground, so every type missing from both lists
  /// counts as interior, including unknown ones.
  /// </summary>
  public bool IsInterior { get
  {
    if (this.IsGroundLevel)
      return false;
    if (this.IsUnderground)
      return false;

    return true;
  } }

  public List<DungeonNode> SubChunks = new List<DungeonNode>();

  /// <summary>
  /// Parent ID read by DeserializeFrom and held until ProcessAfterDeserializationLogic resolves it
  /// to a node; -1 means no parent.
  /// </summary>
  int deserialized_ParentNodeIDToLinkTo = -1;
  DungeonNode( )
  {
    
  }
  public static DungeonNode CreateInitial( DungeonMetadata CurrentDungeon, DungeonNodeType NodeType, FourDirection ParentDirection )
  {
    DungeonNode node = new DungeonNode();
    node.Dungeon = CurrentDungeon;
    node.NodeType = NodeType;
    node.ParentDirection = ParentDirection;
    // IDs come from a counter on the dungeon's creation data, so each node created here gets the
    // next number.
    node.NodeID = CurrentDungeon.CreationData.NextNodeID++;
    return node;
  }

  /// <summary>
  /// Returns Nodes[Index] when the index is in range and null otherwise, including for negative
  /// indices.
  /// </summary>
  public static DungeonNode GetNodeAtIndex( List<DungeonNode> Nodes, int Index )
  {
    int workingIndex = 0;
    DungeonNode node;
    for ( int nodeIndex = 0; nodeIndex < Nodes.Count; nodeIndex++ )
    {
      node = Nodes[nodeIndex];
      if ( Index == workingIndex )
        return node;
      workingIndex++;
    }
    return null;
  }
  /// <summary>
  /// Compares by reference and returns 0 when the node is absent.
  /// </summary>
  public static int GetIndexOfNode( List<DungeonNode> Nodes, DungeonNode NodeToFind )
  {
    int workingIndex = 0;
    DungeonNode node;
    for ( int nodeIndex = 0; nodeIndex < Nodes.Count; nodeIndex++ )
    {
      node = Nodes[nodeIndex];
      if ( node == NodeToFind )
        return workingIndex;
      workingIndex++;
    }
    return 0;
  }

  public void CalculatePositionRelativeToParent( DungeonMetadata Dungeon, int ParentX, int ParentY )
  {
    this.DrawX = ParentX;
    this.DrawY = ParentY;
    // Offsets the node from its parent by ParentDirection. With the parent at (0, 0), a North node
    // lands at DrawY 17 and an East node at DrawX -32.
    switch ( this.ParentDirection )
    {
      case FourDirection.North:
        this.DrawY += 17;
        break;
      case FourDirection.South:
        this.DrawY -= 17;
        break;

      case FourDirection.West:
        this.DrawX += 32;
        break;
      case FourDirection.East:
        this.DrawX -= 32;
        break;
    }

    // Min values are only lowered and max values only raised, so the result depends on the bounds
    // the dungeon held before the call. The North node above would raise MaxY to 17 + 15 = 32.
    if ( Dungeon.MinX > this.DrawX ) Dungeon.MinX = this.DrawX;
    if ( Dungeon.MinY > this.DrawY ) Dungeon.MinY = this.DrawY;
    
    if ( Dungeon.MaxX < this.DrawX + Width ) Dungeon.MaxX = this.DrawX + Width;
    if ( Dungeon.MaxY < this.DrawY + Height ) Dungeon.MaxY = this.DrawY + Height;

    DungeonNode node = null;
    // Children are placed from this node's final position, so one call on the root lays out the
    // whole subtree.
    for ( int index = 0; index < this.SubChunks.Count; index++ )
    {
      node = this.SubChunks[index];
      node.CalculatePositionRelativeToParent( Dungeon, this.DrawX, this.DrawY );
    }
  }

  public bool GetDoesNodeHaveSubChunkWithID( int NodeID )
  {
    DungeonNode node;
    for ( int index = 0; index < this.SubChunks.Count; index++ )
    {
      node = this.SubChunks[index];
      if ( node.NodeID == NodeID )
        return true;
    }

    return false;
  }
  
  public bool GetIsLivingOrDeadBossNode()
  {
    return this.IsBossChunk;
  }

  public DungeonNodeType EffectiveNodeTypeForRestrictions
  {
    get
    {
      return this.NodeType;
    }
  }

  public void CheckIfCurrentDungeonNodeTypeNeedsToChange(Region R, Chunk C)
  {
  }

  /// <summary>
  /// Returns the first matching interjection for the node type, or None. Blockade rooms produce
  /// text only while GetIsActiveTotemBlockadeNode is true, and boss rooms choose by which boss
  /// entity is present.
  /// </summary>
  public TextInterjectionType GetTextInterjectionUponEntering(Chunk CurrentChunk)
  {
    switch (this.NodeType)
    {
      case DungeonNodeType.InteriorHorizontalWithVentIntake:
        if (this.GetIsActiveTotemBlockadeNode())
          return TextInterjectionType.EnteringActiveTotemBlockade1;
        break;
      case DungeonNodeType.InteriorHenchmanBoss:
      case DungeonNodeType.InteriorUnexpectedHenchmanBoss:
      case DungeonNodeType.UndergroundHenchmanBoss:
      case DungeonNodeType.UndergroundUnexpectedHenchmanBoss:
        // Henchmen are checked in a fixed order, so when several are in the chunk, the first one
        // in this sequence decides the text.
        if (CurrentChunk.GetCountOfEntitiesOfType(GameEntityType.HenchmanElder, AbsenteeType.FullSimulationChecking) > 0)
          return TextInterjectionType.FightElder;

        if (CurrentChunk.GetCountOfEntitiesOfType(GameEntityType.HenchmanLilith, AbsenteeType.FullSimulationChecking) > 0)
          return TextInterjectionType.FightLilith;

        if (CurrentChunk.GetCountOfEntitiesOfType(GameEntityType.HenchmanWordrak, AbsenteeType.FullSimulationChecking) > 0)
          return TextInterjectionType.FightWordrak;

        if (CurrentChunk.GetCountOfEntitiesOfType(GameEntityType.HenchmanFanzara, AbsenteeType.FullSimulationChecking) > 0)
          return TextInterjectionType.FightFanzara;

        if (CurrentChunk.GetCountOfEntitiesOfType(GameEntityType.HenchmanVorgga, AbsenteeType.FullSimulationChecking) > 0)
          return TextInterjectionType.FightVorgga;
        break; 
      // This room returns its interjection on every entry, with no condition.
      case DungeonNodeType.OverlordKeepFirstCratesRoom:
        return TextInterjectionType.EnteringOverlordKeepFirstOpenAirFreefall;
      case DungeonNodeType.OverlordTotemBarricade1:
        if (this.GetIsActiveTotemBlockadeNode())
          return TextInterjectionType.EnteringActiveTotemBlockade1;
        break;
      case DungeonNodeType.OverlordTotemBarricade2:
        if (this.GetIsActiveTotemBlockadeNode())
          return TextInterjectionType.EnteringActiveTotemBlockade2;
        break;
      case DungeonNodeType.OverlordTotemBarricade3:
        if (this.GetIsActiveTotemBlockadeNode())
          return TextInterjectionType.EnteringActiveTotemBlockade3;
        break;
      case DungeonNodeType.OverlordTotemBarricade4:
        if (this.GetIsActiveTotemBlockadeNode())
          return TextInterjectionType.EnteringActiveTotemBlockade4;
        break;
      case DungeonNodeType.OverlordKeepOblivionCrystalBlockageRoom:
        if (this.GetIsActiveTotemBlockadeNode())
          return TextInterjectionType.EnteringActiveOblivionCrystalBlockade;
        break;
      case DungeonNodeType.OverlordKeepOverlordBoss1:
        if (CurrentChunk.GetCountOfEntitiesOfType(GameEntityType.OverlordDemonaicaFirstFinalFight, AbsenteeType.FullSimulationChecking) > 0)
          return TextInterjectionType.FightOverlordDemonaicaFirstFinalFight;
        break;
      case DungeonNodeType.OverlordKeepOverlordBoss2:
        if (CurrentChunk.GetCountOfEntitiesOfType(GameEntityType.OverlordDemonaicaSecondFinalFight, AbsenteeType.FullSimulationChecking) > 0)
          return TextInterjectionType.FightOverlordDemonaicaFirstSecondFight; 
        break; ;
      case DungeonNodeType.OverlordKeepOverlordBoss3:
        if (CurrentChunk.GetCountOfEntitiesOfType(GameEntityType.OverlordDemonaicaThirdFinalFight, AbsenteeType.FullSimulationChecking) > 0)
          return TextInterjectionType.FightOverlordDemonaicaFirstThirdFight; 
        break;;
    }

    return TextInterjectionType.None;
  }

  public bool IsFreefallNode
  {
    get
    {
      switch ( this.NodeType )
      {
        case DungeonNodeType.InteriorFreefall:
        case DungeonNodeType.InteriorFreefallOpenAir:
        case DungeonNodeType.OverlordKeepFirstOpenAirFreefall:
          return true;
      }

      return false;
    }
  }

  /// <summary>
  /// Each barricade stays active while the world level is below its threshold. For example,
  /// OverlordTotemBarricade2 is active at level 5 and inactive at level 6.
  /// </summary>
  public bool GetIsActiveTotemBlockadeNode()
  {
    switch (this.NodeType)
    {
      case DungeonNodeType.InteriorHorizontalWithVentIntake:
      case DungeonNodeType.OverlordTotemBarricade1:
        if (World.Instance.WorldLevel < 3)
          return true;
        break;
      case DungeonNodeType.OverlordTotemBarricade2:
        if (World.Instance.WorldLevel < 6)
          return true;
        break;
      case DungeonNodeType.OverlordTotemBarricade3:
        if (World.Instance.WorldLevel < 9)
          return true;
        break;
      case DungeonNodeType.OverlordTotemBarricade4:
        if (World.Instance.WorldLevel < 12)
          return true;
        break;
      // The crystal room stays active while any region in the world still has the
      // StratosphericCitadel tile type.
      case DungeonNodeType.OverlordKeepOblivionCrystalBlockageRoom:
      {
        Region region;
        for (int index = 0; index < World.Instance.AllRegions.Count; index++)
        {
          region = World.Instance.AllRegions[index];
          if (region.TypeData.TileType == WorldMapTileType.StratosphericCitadel)
            return true;
        }
        break;
      }
    }
    return false;
  }

  public InteriorGenerationData GetEffectiveInteriorGenerationData(Region ForRegion)
  {
    if (this.Dungeon == null)
      return null;
    if (!this.IsInterior && !this.IsExteriorGeneratedLikeInterior)
      return null;

    // The data comes from the entity type that contains the dungeon, except that OverlordKeep
    // dungeons use EvilOverlordKeep.
    GameEntityType realType = this.Dungeon.BaseContainingEntityType;
    switch (this.Dungeon.Style)
    {
      case DungeonGenerationStyle.OverlordKeep:
        realType = GameEntityType.EvilOverlordKeep;
        break;
    }

    // Returns null when the type has no static-object data or no interior generation settings.
    GameEntityTypeData data = GameEntityTypeData.Lookup[(int)realType];
    if (data != null && data.StaticObjectSubData != null && data.StaticObjectSubData.InteriorGen != null)
      return data.StaticObjectSubData.InteriorGen;
    return null;
  }

  /// <summary>
  /// Returns false for nodes with no chunk, when no region is given, or when the chunk metadata is
  /// missing or not yet generated.
  /// </summary>
  public bool GetHasEverBeenGenerated(Region R)
  {
    if (this.ChunkID < 0)
      return false;
    if (R == null)
      return false;
    ChunkMetadata metadata = R.FindMetadataForChunkID(this.ChunkID);
    if ( metadata == null || !metadata.HasChunkEverBeenGenerated )
      return false;
    return true;
  }

  public bool GetShouldAlwaysHaveSevereInfestation()
  {
    return false;
  }

  public bool GetShouldAlwaysHaveAtLeastLightInfestation()
  {
    return false;
  }

  public bool GetShouldAlwaysHaveHighestEliteMonsters()
  {
    return false;
  }

  public bool GetShouldHaveEnchantEffect(MersenneTwister Random)
  {
    return false;
  }

  /// <summary>
  /// Merges another copy of the same node into this one and does nothing when the IDs differ.
  /// ParentNode and Dungeon are not changed.
  /// </summary>
  public void CopyDataFrom(DungeonNode Other)
  {
    if (this.NodeID != Other.NodeID)
      return;
    this.ChunkID = Other.ChunkID;
    this.deserialized_ParentNodeIDToLinkTo = Other.deserialized_ParentNodeIDToLinkTo;
    this.ParentDirection = Other.ParentDirection;
    this.HasExtraExit = Other.HasExtraExit;
    this.NodeType = Other.NodeType;

    DungeonNode subChunk, subNode;
    for (int index = 0; index < Other.SubChunks.Count; index++)
    {
      subChunk = Other.SubChunks[index];
      // Each child of Other is looked up by ID in this dungeon. An unknown child is added to both
      // the dungeon's node list and SubChunks. A known child is linked here only if it is not
      // already a child, so repeated merges add no duplicates.
      subNode = this.Dungeon.FindNodeByID(subChunk.NodeID);
      if (subNode == null)
      {
        //this the first time we've seen this node, so its new
        this.Dungeon.DungeonNodeList.Add(subChunk);
        this.SubChunks.Add(subChunk);
      }
      else
      {
        if (!this.GetDoesNodeHaveSubChunkWithID(subNode.NodeID))
          this.SubChunks.Add(subNode);
      }
    }
  }
  #region Serialization
  /// <summary>
  /// Writes six integers in the order DeserializeFrom reads them, storing the parent by ID or -1
  /// when there is none. SubChunks are not written; they are rebuilt from each child's parent ID.
  /// </summary>
  public void SerializeTo(ZenmevelSerializationBuffer Buffer)
  {
    Buffer.Add(this.NodeID);
    Buffer.AddDelimiterAnd((int)this.NodeType);
    Buffer.AddDelimiterAnd(this.ParentNode == null ? -1 : this.ParentNode.NodeID);
    Buffer.AddDelimiterAnd(this.ChunkID);
    Buffer.AddDelimiterAnd((int)this.ParentDirection);
    Buffer.AddDelimiterAnd((int)this.HasExtraExit);
  }
  /// <summary>
  /// The returned node has no Dungeon or ParentNode set; ProcessAfterDeserializationLogic must run
  /// afterward to link it.
  /// </summary>
  public static DungeonNode DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsFromNetwork, int FromRegionSerializationVersion)
  {
    DungeonNode page = new DungeonNode();
    page.NodeID = InputBuffer.ReadInt32();
    page.NodeType = (DungeonNodeType)InputBuffer.ReadInt32();
    page.deserialized_ParentNodeIDToLinkTo = InputBuffer.ReadInt32() ;
    page.ChunkID = InputBuffer.ReadInt32();
    page.ParentDirection = (FourDirection)InputBuffer.ReadInt32();
    page.HasExtraExit = (FourDirection)InputBuffer.ReadInt32();
    return page;
  }

  public void ProcessAfterDeserializationLogic(DungeonMetadata CurrentDungeon, Region ParentRegion)
  {
    this.Dungeon = CurrentDungeon;
    // The parent is looked up by ID through the dungeon. If it cannot be found at this point, the
    // node stays unlinked. The subchunk check stops a repeated call from adding the node twice.
    if (this.deserialized_ParentNodeIDToLinkTo >= 0)
    {
       this.ParentNode = this.Dungeon.FindNodeByID(this.deserialized_ParentNodeIDToLinkTo);
       if (this.ParentNode != null && !this.ParentNode.GetDoesNodeHaveSubChunkWithID(this.NodeID))
         this.ParentNode.SubChunks.Add(this);
    }

    // A node paired to a chunk registers itself on that chunk's metadata when the metadata exists.
    if (ChunkID >= 0)
    {
      ChunkMetadata cm = ParentRegion.FindMetadataForChunkID(this.ChunkID);
      if ( cm != null )
        cm.DungeonNode = this;
    }
  } 
  #endregion
}
