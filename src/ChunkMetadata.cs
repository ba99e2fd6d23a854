/*
 * Describes how one generated map chunk gets its content: which dungeon node it belongs to, and
 * which script group, type and file fill it. The factory methods give the chunk an ID, write that
 * ID back onto the node, and register the chunk in the region's interior data, flagging the region
 * for saving when it has a key. Later, LoadChunkPopulationScript builds the chunk's population
 * script, choosing a script file on first use if none is set. It then puts floorplan steps or
 * exterior map steps ahead of the loaded steps, with CalculateInteriorGenerationStyle picking the
 * exterior style. SerializeTo and DeserializeFrom keep the same field order so RegionInteriorData
 * can save and reload the chunk.
 */
using System;

public class ChunkMetadata
{
    /// <summary>
    /// Private so that instances come only from the factory methods or from DeserializeFrom.
    /// </summary>
    private ChunkMetadata()
    {

    }
    /// <summary>
    /// Kept in step with DungeonNode.ChunkID by both factory methods; it is not written by
    /// SerializeTo, so a deserialized instance has it null.
    /// </summary>
    public DungeonNode DungeonNode;
    public int ChunkID;
    public string ChunkScriptGroup;
    public string ChunkScriptType;
    public string ChunkScriptFileNameWithoutPathOrExtension;
    /// <summary>
    /// Reads DungeonNode, so it throws if the node has not been set, as after DeserializeFrom.
    /// </summary>
    public bool IsTestChunk { get { return DungeonNode.NodeType == DungeonNodeType.InteriorTesting1 || DungeonNode.NodeType == DungeonNodeType.InteriorTesting2; } }
    public bool HasChunkEverBeenGenerated = false;
    /// <summary>
    /// Takes the chunk ID and all three script fields from the caller instead of allocating an ID
    /// and deriving the fields as CreateFromDungeonNodeIfNotExists does.
    /// </summary>
    public static ChunkMetadata CreateWithOverrides(int ChunkID, DungeonNode DungeonNode, Region ForRegion, string ChunkScriptGroup, string ChunkScriptType, string ChunkScriptFileNameWithoutPathOrExtension)
    {
        ChunkMetadata Chunk = new ChunkMetadata();
        Chunk.DungeonNode = DungeonNode;
        Chunk.ChunkID = ChunkID;
        DungeonNode.ChunkID = Chunk.ChunkID;
        Chunk.DungeonNode = DungeonNode;
        Chunk.ChunkScriptGroup = ChunkScriptGroup;
        Chunk.ChunkScriptType = ChunkScriptType;
        Chunk.ChunkScriptFileNameWithoutPathOrExtension = ChunkScriptFileNameWithoutPathOrExtension;
        ForRegion.GetInteriorData().ChunkMetadatas.Add(Chunk);
        // A negative RegionPrimaryKeyID means the region is not saved to disk, so it is not
        // flagged as needing a save.
        if (ForRegion.RegionPrimaryKeyID >= 0)
            ForRegion.MarkAsNeedingToBeSavedToDisk();

        return Chunk;
    }

    /// <summary>
    /// Interior-like nodes take their style from the generation data, indexed by node type;
    /// underground nodes use fixed styles for reward and boss rooms and the region's vertical or
    /// horizontal style otherwise; all other nodes use the region's outdoor style. Returns None
    /// when an interior node has no data or no style table.
    /// </summary>
    public static InteriorGenerationStyle CalculateInteriorGenerationStyle(DungeonNode DungeonNode, Region ForRegion)
    {
        InteriorGenerationStyle GenerationStyle = InteriorGenerationStyle.None;
        if (DungeonNode.IsInterior || DungeonNode.IsExteriorGeneratedLikeInterior)
        {
            InteriorGenerationData Data = DungeonNode.GetEffectiveInteriorGenerationData(ForRegion);
            if (Data != null && Data.InteriorStyleTypes != null)
                GenerationStyle = Data.InteriorStyleTypes[(int)DungeonNode.NodeType];
        }
        else if (DungeonNode.IsUnderground)
        {
            // With no region there is no type data to read, so a fixed horizontal cavern style is
            // used.
            if (ForRegion == null)
                GenerationStyle = InteriorGenerationStyle.UndergroundCavernBasicHorizontal; //debug only
            else
            {
                switch (DungeonNode.NodeType)
                {
                    case DungeonNodeType.UndergroundMajorReward:
                    case DungeonNodeType.UndergroundFormerMajorReward:
                        GenerationStyle = InteriorGenerationStyle.UndergroundCavernMajorReward;
                        break;
                    case DungeonNodeType.UndergroundVertical:
                        GenerationStyle = ForRegion.TypeData.RegionTypeData.UndergroundMapStyleVertical;
                        break;
                    case DungeonNodeType.UndergroundHenchmanBoss:
                    case DungeonNodeType.UndergroundUnexpectedHenchmanBoss:
                        GenerationStyle = InteriorGenerationStyle.UndergroundCavernBossRoom;
                        break;
                    default:
                        GenerationStyle = ForRegion.TypeData.RegionTypeData.UndergroundMapStyleHorizontal;
                        break;
                }
            }
        }
        else
        {
            switch (DungeonNode.NodeType)
            {
                default:
                    // With a null region this falls back to grasslands instead of reading type
                    // data.
                    if (ForRegion != null)
                        GenerationStyle = ForRegion.TypeData.OutdoorMapStyle;
                    else
                        GenerationStyle = InteriorGenerationStyle.ExteriorGrasslands;
                    break;
            }
        }

        return GenerationStyle;
    }

    /// <summary>
    /// A node with a ChunkID of zero or more already has a chunk, so that chunk is looked up and
    /// returned and nothing new is registered.
    /// </summary>
    public static ChunkMetadata CreateFromDungeonNodeIfNotExists(DungeonNode DungeonNode, Region ForRegion)
    {
        if (DungeonNode.ChunkID >= 0)
            return ForRegion.FindMetadataForChunkID(DungeonNode.ChunkID);

        ChunkMetadata Chunk = new ChunkMetadata();
        Chunk.DungeonNode = DungeonNode;
        Chunk.ChunkID = World.Instance.GetNextChunkPrimaryKeyID();
        DungeonNode.ChunkID = Chunk.ChunkID;
        Chunk.DungeonNode = DungeonNode;
        if (DungeonNode.NodeType == DungeonNodeType.InteriorTesting1 || DungeonNode.NodeType == DungeonNodeType.InteriorTesting2)
        {
            Chunk.ChunkScriptGroup = "Regions";
            Chunk.ChunkScriptType = "Testing";
            // Each branch leaves the file name empty, so LoadChunkPopulationScript picks a random
            // file from the group and type on first load.
            Chunk.ChunkScriptFileNameWithoutPathOrExtension = "";
        }
        else if (DungeonNode.IsInterior)
        {
            InteriorGenerationData Data = DungeonNode.GetEffectiveInteriorGenerationData(ForRegion);
            Chunk.ChunkScriptGroup = "Interiors";
			Chunk.ChunkScriptType = ForRegion.TypeData.RegionTypeData.InteriorFolder;
            Chunk.ChunkScriptFileNameWithoutPathOrExtension = "";
        }
        else
        {
            Chunk.ChunkScriptGroup = "Regions";
            Chunk.ChunkScriptType = ForRegion.TypeData.RegionTypeData.Type.ToString();
            Chunk.ChunkScriptFileNameWithoutPathOrExtension = "";
        }

        ForRegion.GetInteriorData().ChunkMetadatas.Add(Chunk);
        if (ForRegion.RegionPrimaryKeyID >= 0)
            ForRegion.MarkAsNeedingToBeSavedToDisk();

        return Chunk;
    }

    public void ResetToUnGeneratedStateDebugOnly()
    {
        HasChunkEverBeenGenerated = false;
    }

    /// <summary>
    /// Three outcomes: an interior-like node with data and an empty script group gets a script
    /// built only from the floorplan; a missing file name returns null; otherwise the file is
    /// loaded and floorplan or exterior map steps are added to it.
    /// </summary>
    public ChunkPopulationScript LoadChunkPopulationScript(Region RegionToLoadFor, DungeonMetadata DungeonToLoadFor)
    {
        InteriorGenerationData Data = DungeonNode.GetEffectiveInteriorGenerationData(RegionToLoadFor);
        ChunkPopulationScript Script;
        if ((DungeonNode.IsInterior || DungeonNode.IsExteriorGeneratedLikeInterior) 
                && Data != null
                && this.ChunkScriptGroup == "")
        {
            Script = new ChunkPopulationScript();
            Data.AddInteriorFloorplanScript(DungeonNode, RegionToLoadFor, this, Script);
            return Script;
        }

        // The chosen file is stored and the region is flagged for saving, so later loads reuse the
        // same file. A null name does not match "" here, so it skips the pick and returns null
        // below.
        if(this.ChunkScriptFileNameWithoutPathOrExtension == "")
        {
            RegionToLoadFor.MarkAsNeedingToBeSavedToDisk();
            this.ChunkScriptFileNameWithoutPathOrExtension = ChunkScript.GetRandomFilenameWithoutExtension(ChunkScriptGroup, ChunkScriptType);
        }

        if (this.ChunkScriptFileNameWithoutPathOrExtension == "" || this.ChunkScriptFileNameWithoutPathOrExtension == null)
        {
            return null;
        }

        Script = (ChunkPopulationScript)ChunkScript.LoadFromFilename<ChunkPopulationScript>(RegionToLoadFor, DungeonToLoadFor, this.ChunkScriptGroup, this.ChunkScriptType, this.ChunkScriptFileNameWithoutPathOrExtension);        

        if ((DungeonNode.IsInterior || DungeonNode.IsExteriorGeneratedLikeInterior) && Data != null)
        {
            Data.AddInteriorFloorplanScript(DungeonNode, RegionToLoadFor, this, Script);
        }
        else
        {
            this.AddExteriorMapScriptToStart(Script, RegionToLoadFor, this.DungeonNode, this);
        }

        return Script;
    }

    /// <summary>
    /// Underground nodes are handed entirely to the region; other nodes get three steps inserted at
    /// positions 0, 1 and 2, so they run in that order before any steps loaded from the file.
    /// </summary>
    private void AddExteriorMapScriptToStart(ChunkPopulationScript Script, Region RegionToLoadFor, DungeonNode Node, ChunkMetadata Metadata)
    {
        if (Node.IsUnderground)
        {
            RegionToLoadFor.AddUndergroundMapScript(Node, Metadata, Script);
        }
        else
        {
            InteriorGenerationStyle MapStyle = ChunkMetadata.CalculateInteriorGenerationStyle(Node, RegionToLoadFor);
            if (MapStyle == InteriorGenerationStyle.None)
            {
                // If the region's outdoor style is also None, the script is left without exterior
                // steps.
                ZenmevelDebugging.TellTheDeveloper("No exterior map type set!");
                MapStyle = RegionToLoadFor.TypeData.OutdoorMapStyle;
                if (MapStyle == InteriorGenerationStyle.None)
                    return;
            }

            // The style's enum name is split on underscores, and its second and third parts are
            // read as columns and rows; for a name shaped like X_3_2 that gives 3 columns and 2
            // rows. Names with fewer than three parts give 0 and 0.
            string[] SplitString = MapStyle.ToString().Split('_');
            int cols = 0;
            int rows = 0;
            if (SplitString.Length > 2)
            {
                cols = System.Convert.ToInt32(SplitString[1]);
                rows = System.Convert.ToInt32(SplitString[2]);
            }
            Script.Rows = rows;
            Script.Columns = cols;

            ChunkScriptStep_InteriorGeneration InteriorGenerationStep = new ChunkScriptStep_InteriorGeneration();
            InteriorGenerationStep.GenerationStyle = MapStyle;
            // Whether the double jump, water dash and triple jump feats are unlocked is passed in
            // at this point, so generation uses the player's abilities at load time.
            InteriorGenerationStep.SetVariablesFromExterior(cols, rows, World.Instance.GetIsFeatUnlocked(FeatType.DoubleJump),
                    World.Instance.GetIsFeatUnlocked(FeatType.WaterDash), World.Instance.GetIsFeatUnlocked(FeatType.TripleJump), Game.Instance.DebugOutputOn);
            Script.Steps.Insert(0, InteriorGenerationStep);

            ChunkScriptStep_PlaceStamp TileStep = new ChunkScriptStep_PlaceStamp();
            TileStep.StampName = "OutdoorMap";
            TileStep.StartsAtChunk00 = true;
            TileStep.SizesChunkToSelf = true;
            Script.Steps.Insert(1, TileStep);

            Script.Steps.Insert(2, new ChunkScriptStep_InsertAnySpecialObjects());
        }
    }

    #region ZenmevelSaveLoadBasics
    public void SerializeTo(ZenmevelSerializationBuffer Buffer)
    {
        //IMPORTANT: RegionInteriorData already writes a delimiter before each of these!
        Buffer.Add(this.ChunkID);
        // The field order here must match the reads in DeserializeFrom: ID, generated flag, group,
        // type, file name.
        Buffer.AddDelimiterAnd(this.HasChunkEverBeenGenerated);
        Buffer.AddDelimiterAnd(this.ChunkScriptGroup);
        Buffer.AddDelimiterAnd(this.ChunkScriptType);
        Buffer.AddDelimiterAnd(this.ChunkScriptFileNameWithoutPathOrExtension);
    }
    public static ChunkMetadata DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromRegionSerializationVersion)
    {
        ChunkMetadata Metadata = new ChunkMetadata();
        Metadata.ChunkID = InputBuffer.ReadInt32();
        Metadata.HasChunkEverBeenGenerated = InputBuffer.ReadBool();
        // Data written with a version below 52 holds one extra integer after the flag, and data
        // below 45 holds a second one; both are read and discarded to keep the stream aligned.
        if (FromRegionSerializationVersion < 52)
        {
            InputBuffer.ReadInt32();
        }
        if (FromRegionSerializationVersion < 45)
        {
            InputBuffer.ReadInt32();
        }
        Metadata.ChunkScriptGroup = InputBuffer.ReadString();
        Metadata.ChunkScriptType = InputBuffer.ReadString();
        Metadata.ChunkScriptFileNameWithoutPathOrExtension = InputBuffer.ReadString();
        return Metadata;
    }

    public void CopyDataFrom(ChunkMetadata OtherNode)
    {
        // Only updates a chunk with the same ID; a mismatch is silently ignored. The ID and
        // DungeonNode are never copied.
        if (this.ChunkID != OtherNode.ChunkID) return;
        this.HasChunkEverBeenGenerated = OtherNode.HasChunkEverBeenGenerated;
        this.ChunkScriptGroup = OtherNode.ChunkScriptGroup;
        this.ChunkScriptType = OtherNode.ChunkScriptType;
        this.ChunkScriptFileNameWithoutPathOrExtension = OtherNode.ChunkScriptFileNameWithoutPathOrExtension;
    }
    #endregion
}
