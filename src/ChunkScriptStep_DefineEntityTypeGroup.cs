/*
 * Defines named entity-type groups from chunk-script XML and draws random entity types from them.
 * ReadFromNode stores the group name, the raw possibility text and the extra range. Execute parses
 * that text on its first run, then creates or updates the group on the ChunkScriptContext and
 * gives the group its own list object. A draw starts at a group, which picks a slot; the chosen
 * possibility either returns a fixed type or, through the same context, recurses by name into
 * another group or a tileset. ExpandAllTypesToWorkingList follows the same links to gather every
 * reachable type without duplicates.
 */
using System;
using System.Collections.Generic;
using System.Xml;

public class ChunkScriptStep_DefineEntityTypeGroup: ChunkScriptStep
{
  string GroupName;
  string entityTypesToParse;
  int ExtraRandomRange;
  List<ChunkScriptEntityPossibility> EntityPossibilities = null;

  public override void ReadFromNode( Region Region, DungeonMetadata Dungeon, XmlNode Node )
  {
    XmlAttribute attribute = Node.Attributes["group_name"];
    if ( attribute != null )
    {
      this.GroupName = attribute.Value;
    }

    attribute = Node.Attributes["entity_possibilities"];
    if ( attribute != null )
    {
      // An empty list marks possibilities as given but not yet parsed, and Execute fills it.
      // Without this attribute the list stays null, so the group this step defines draws None.
      this.EntityPossibilities = new List<ChunkScriptEntityPossibility>();
      this.entityTypesToParse = attribute.Value;
    }

    attribute = Node.Attributes["extra_random_range"];
    if ( attribute != null )
    {
      // Convert.ToInt32 throws on text that is not an integer. When the attribute is absent the
      // range stays 0, which adds no empty slots.
      this.ExtraRandomRange = Convert.ToInt32( attribute.Value );
    }
  }

  protected override void Execute( Chunk Chunk, ChunkScriptContext Context, MersenneTwister Random )
  {
    // Parsing waits for the first run and is skipped once the list has entries. If parsing adds
    // nothing, it is tried again on the next run.
    if ( this.EntityPossibilities != null && this.EntityPossibilities.Count == 0 )
      ChunkScript.ParseCommaDelimitedStringIntoEntityPossibilitiesList( this.entityTypesToParse, this.EntityPossibilities );

    ChunkScriptEntityTypeGroup tileset = Context.GetEntityTypeGroupByName( this.GroupName );
    if ( tileset == null )
    {
      tileset = Context.CreateEntityTypeGroup( this.GroupName );
    }
    // The group receives this step's list object itself, not a copy. An existing group with the
    // same name has its possibilities and range replaced.
    tileset.EntityPossibilities = this.EntityPossibilities;
    tileset.ExtraRandomRange = this.ExtraRandomRange;
  }
}
public class ChunkScriptEntityTypeGroup
{
  public string GroupName;
  public int ExtraRandomRange;
  public List<ChunkScriptEntityPossibility> EntityPossibilities = null;

  /// <summary>
  /// Private, so code outside this class builds groups through Create.
  /// </summary>
  ChunkScriptEntityTypeGroup( )
  {
  }

  public static ChunkScriptEntityTypeGroup Create( string GroupName, List<ChunkScriptEntityPossibility> EntityPossibilities, int ExtraRandomRange )
  {
    ChunkScriptEntityTypeGroup group = new ChunkScriptEntityTypeGroup();
    group.GroupName = GroupName;
    group.EntityPossibilities = EntityPossibilities;
    group.ExtraRandomRange = ExtraRandomRange;
    return group;
  }

  /// <summary>
  /// Each possibility has equal weight, and ExtraRandomRange adds that many empty slots. For
  /// example, 3 possibilities with an extra range of 2 gives a 3 in 5 chance of a type and a 2 in 5
  /// chance of None. A null EntityPossibilities yields None.
  /// </summary>
  public GameEntityType DrawTypeOutOfBag( ChunkScriptContext Context, MersenneTwister Random )
  {
    if ( this.EntityPossibilities == null )
      return GameEntityType.None;
    int unmodifiedChanceGuess = Random.Next(0, this.EntityPossibilities.Count + this.ExtraRandomRange);
    if ( unmodifiedChanceGuess < this.EntityPossibilities.Count )
    {
      return this.EntityPossibilities[unmodifiedChanceGuess].DrawTypeOutOfBag(Context, Random);
    }
    else
      return GameEntityType.None;
  }
}
public struct ChunkScriptEntityPossibility
{
  public GameEntityType DirectEntityType;
  public string GroupName;
  public string TilesetName;
  public bool IsEmpty;

  /// <summary>
  /// A None type gives an empty possibility, which draws None and adds nothing when expanded.
  /// </summary>
  public static ChunkScriptEntityPossibility CreateDirect(GameEntityType Type)
  {
    ChunkScriptEntityPossibility option;
    option.DirectEntityType = Type;
    option.GroupName = null;
    option.TilesetName = null;
    option.IsEmpty = Type == GameEntityType.None;
    return option;
  }

  public GameEntityType DrawTypeOutOfBag(ChunkScriptContext Context, MersenneTwister Random)
  {
    if (IsEmpty)
      return GameEntityType.None;
    // The group name is checked before the tileset name, so when both are set the tileset is
    // ignored.
    if (GroupName != null)
    {
      ChunkScriptEntityTypeGroup typeGroup = Context.GetEntityTypeGroupByName(GroupName);
      if (typeGroup == null)
      {
        ZenmevelDebugging.ZenmevelDebugLog("Unknown group name '" + GroupName + "'", Verbosity.Displayed);
        ZenmevelGUIManager.Instance.AddLocalMessage("Unknown group name '" + GroupName + "'", ColorMath.LightRed);
        // An unknown group is written to the debug log and shown as a local message, and the draw
        // then falls back to DirectEntityType.
        return DirectEntityType;
      }

      return typeGroup.DrawTypeOutOfBag(Context, Random);
    }
    else if (TilesetName != null)
    {
      ChunkScriptTileset tileset = Context.GetTilesetByName(TilesetName);
      if (tileset != null && tileset.EntityPossibilities != null && tileset.EntityPossibilities.Count > 0)
      {
        // Tileset entries are picked with equal weight and no empty slots. A missing or empty
        // tileset falls through to DirectEntityType.
        return tileset.EntityPossibilities[Random.Next(0, tileset.EntityPossibilities.Count)].DrawTypeOutOfBag(Context, Random);
      }
    }

    return DirectEntityType;
  }

  public void ExpandAllTypesToWorkingList(ChunkScriptContext Context,List<GameEntityType> workingEntityTypes)
  {
    if (IsEmpty)
      return;
    if (GroupName != null)
    {
      ChunkScriptEntityTypeGroup typeGroup = Context.GetEntityTypeGroupByName(GroupName);
      if (typeGroup != null && typeGroup.EntityPossibilities != null)
      {
        for (int index = 0; index < typeGroup.EntityPossibilities.Count; index++)
          typeGroup.EntityPossibilities[index].ExpandAllTypesToWorkingList(Context, workingEntityTypes);
      }
    }
    else if (TilesetName != null)
    {
      ChunkScriptTileset tileset = Context.GetTilesetByName(TilesetName);
      if (tileset != null && tileset.EntityPossibilities != null)
      {
        for (int index = 0; index < tileset.EntityPossibilities.Count; index++)
          tileset.EntityPossibilities[index].ExpandAllTypesToWorkingList(Context, workingEntityTypes);
      }
    }

    // DirectEntityType is added even after a group or tileset has been expanded, unless it is
    // None. For example, a group holding A, B, A adds A, then B, and skips the second A.
    if (DirectEntityType != GameEntityType.None && !workingEntityTypes.Contains(DirectEntityType))
      workingEntityTypes.Add(DirectEntityType);
  }
}
