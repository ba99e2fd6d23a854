/*
 * Holds a region's chunk and dungeon metadata, saves them as a version number followed by two
 * counted lists, and reads them back from disk or the network. Reading clears the target lists,
 * refills them, and for the disk path runs each dungeon's post-load step with the region.
 * OverwriteWithDataFrom instead merges another instance in by ID, updating matching entries and
 * appending new ones.
 */
using System;
using System.Collections.Generic;

public class RegionInteriorData
{    
    public readonly List<ChunkMetadata> ChunkMetadatas = new List<ChunkMetadata>();
    public readonly List<DungeonMetadata> DungeonMetadatas = new List<DungeonMetadata>();
    private RegionInteriorData()
    {

    }
    public static RegionInteriorData Create()
    {
        RegionInteriorData Data = new RegionInteriorData();
        return Data;
    }

    #region ZenmevelSaveLoadBasics
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork, Region ParentRegion)
    {
        // The version number 60 is written first; the readers pass it on so that ChunkMetadata and
        // DungeonMetadata can skip fields found only in older data.
        Buffer.Add(60);
        
        Buffer.AddDelimiterAnd(this.ChunkMetadatas.Count);
        for (int i = 0; i < this.ChunkMetadatas.Count; i++)
        {
            // This delimiter comes before each item, which is why the item serializers start
            // without one.
            Buffer.AddDelimiter();
            this.ChunkMetadatas[i].SerializeTo(Buffer);
        }

        Buffer.AddDelimiterAnd(this.DungeonMetadatas.Count);
        for (int i = 0; i < this.DungeonMetadatas.Count; i++)
        {
            Buffer.AddDelimiter();
            this.DungeonMetadatas[i].SerializeTo(Buffer);
        }
    }
    /// <summary>
    /// After reading, each dungeon runs its post-load logic against R, which DeserializeFromNetwork
    /// skips. The saved-to-disk flag is set only when the data did not come from the network.
    /// </summary>
    public static void DeserializeFrom(Region R, RegionInteriorData InteriorDataToFill, ZenmevelDeserializationBuffer InputBuffer, bool IsFromNetwork)
    {
        int FromRegionSerializationVersion = InputBuffer.ReadInt32();
        DeserializeInner(InteriorDataToFill, InputBuffer, IsFromNetwork, FromRegionSerializationVersion);

        for (int i = 0; i < InteriorDataToFill.DungeonMetadatas.Count; i++)
        {
            InteriorDataToFill.DungeonMetadatas[i].ProcessAfterDeserializationLogic(R);
        }

        if (!IsFromNetwork)
            R.HasInteriorEverBeenSavedToDisk = true;
    }
    /// <summary>
    /// Returns fresh standalone data with no region attached, so no post-load dungeon processing
    /// happens here.
    /// </summary>
    public static RegionInteriorData DeserializeFromNetwork(ZenmevelDeserializationBuffer InputBuffer)
    {
        int FromRegionSerializationVersion = InputBuffer.ReadInt32();

        RegionInteriorData CreatedData = RegionInteriorData.Create();
        DeserializeInner(CreatedData, InputBuffer, true, FromRegionSerializationVersion);
        return CreatedData;
    }
    private static void DeserializeInner(RegionInteriorData InteriorDataToFill, ZenmevelDeserializationBuffer InputBuffer, bool IsFromNetwork, int FromRegionSerializationVersion)
    {
        // Clearing first makes the read data replace, not extend, whatever the target held.
        InteriorDataToFill.ChunkMetadatas.Clear();
        int ChunkMetadataCount = InputBuffer.ReadInt32();        
        for (int i = 0; i < ChunkMetadataCount; i++)
        {
            InteriorDataToFill.ChunkMetadatas.Add(ChunkMetadata.DeserializeFrom(InputBuffer, FromRegionSerializationVersion));
        }

        InteriorDataToFill.DungeonMetadatas.Clear();
        // The count variable is reused here for the dungeon list.
        ChunkMetadataCount = InputBuffer.ReadInt32();
        for (int i = 0; i < ChunkMetadataCount; i++)
        {
            InteriorDataToFill.DungeonMetadatas.Add(DungeonMetadata.DeserializeFrom(InputBuffer, IsFromNetwork, FromRegionSerializationVersion));
        }
    }

    /// <summary>
    /// A null source is ignored. Matching uses nested loops, so time grows with the product of the
    /// list sizes. Every local entry with a matching ID is updated, and entries found only in Other
    /// are appended as the same object, so both instances then share it.
    /// </summary>
    public void OverwriteWithDataFrom(RegionInteriorData Other)
    {
        if (Other == null)
            return;

        for (int i = 0; i < Other.ChunkMetadatas.Count; i++)
        {
            ChunkMetadata Other1 = Other.ChunkMetadatas[i];
            bool Found = false;

            for (int u = 0; u < this.ChunkMetadatas.Count; u++)
            {
                ChunkMetadata My1 = this.ChunkMetadatas[u];
                if (My1.ChunkID == Other1.ChunkID)
                {
                    Found = true;
                    My1.CopyDataFrom(Other1);
                }
            }
            if (!Found)
            {
                this.ChunkMetadatas.Add(Other1);
            }
        }

        for (int i = 0; i < Other.DungeonMetadatas.Count; i++)
        {
            DungeonMetadata Other1 = Other.DungeonMetadatas[i];
            bool Found = false;

            for (int u = 0; u < this.DungeonMetadatas.Count; u++)
            {
                DungeonMetadata My1 = this.DungeonMetadatas[u];
                if (My1.DungeonID == Other1.DungeonID)
                {
                    Found = true;
                    My1.CopyDataFrom(Other1);
                }
            }
            if (!Found)
            {
                this.DungeonMetadatas.Add(Other1);
            }
        }
    }

    #endregion
}
