/*
 * Wraps an NPC's game entity together with optional ally data, and saves and restores both through
 * the serialization buffers and the world resync pass. SerializeTo writes the entity, an integer
 * placeholder and a presence flag for the ally data, and DeserializeFrom reads them back in that
 * same order. After reading, DeserializeFrom swaps in the entity a player account is currently
 * controlling, if there is one. Damage flows through TakeDamage into the ally data, and zero power
 * leads to KillOffButDoNotDelete, which logs the death in the region found from the ally's world
 * map location.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCStateDescriptor
{
    private GameEntity entity;
    public GameEntity Entity
    {
        get { return entity; }
        set
        {
            // Casting both sides to object makes this a reference comparison, so any overloaded ==
            // on GameEntity is bypassed, and assigning the same instance does nothing.
            if ((object)entity == (object)value)
                return;
            entity = value;
        }
    }

    /// <summary>
    /// Null means the NPC has no ally state; each method below tests for null before touching it.
    /// </summary>
    public NPCAllyData AllyData = null;

    public static MersenneTwister workingRandom = new MersenneTwister(0);

    private NPCStateDescriptor()
    {
    }

    /// <summary>
    /// Entity and AllyData both start null, so callers must set Entity before SerializeTo or
    /// KillOffButDoNotDelete, which dereference it without a check.
    /// </summary>
    public static NPCStateDescriptor CreateBrandNew(long GameEntityID)
    {
        return new NPCStateDescriptor();
    }

    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
    {
        // The write order must match DeserializeFrom: entity, an integer zero, a bool for ally
        // presence, then the ally data only when that bool is true.
        Entity.SerializeTo(Buffer, IsForSendingOverNetwork);
        // DeserializeFrom reads this back with ReadInt32 and discards it, so it only keeps the
        // stream layout aligned.
        Buffer.AddDelimiterAnd(0);
        Buffer.AddDelimiterAnd(AllyData != null);
        if (AllyData != null)
            AllyData.SerializeTo(Buffer, IsForSendingOverNetwork);
    }

    public static NPCStateDescriptor DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, int FromWorldSerializationVersion, bool IsFromTheNetwork, int GameVersionIfLoadingPlayerOrNPCFromDisk)
    {
        NPCStateDescriptor descriptor = new NPCStateDescriptor();
        ZenmevelPoint location;
        descriptor.Entity = GameEntity.DeserializeFrom(InputBuffer, null, IsFromTheNetwork, out location, GameVersionIfLoadingPlayerOrNPCFromDisk);
        // Consumes the zero written by SerializeTo; the value is not kept.
        InputBuffer.ReadInt32();
        if (InputBuffer.ReadBool())
            descriptor.AllyData = NPCAllyData.DeserializeFrom(InputBuffer, FromWorldSerializationVersion, IsFromTheNetwork, GameVersionIfLoadingPlayerOrNPCFromDisk);
        // Skipped for network data; loads from disk pass Configuration.PermanentRandom.
        if (!IsFromTheNetwork)
            descriptor.InitilizeTemperamentAndMoodIfNeeded(Configuration.PermanentRandom);
        // If an account controls the loaded entity and has a CurrentlyControlledEntity, the
        // descriptor points at that object instead of the freshly deserialized one.
        PlayerAccount controller = World.Instance.GetPlayerControllingEntity(descriptor.Entity);
        if (controller != null && controller.CurrentlyControlledEntity != null)
            descriptor.Entity = controller.CurrentlyControlledEntity;
        return descriptor;
    }

    public void InitilizeTemperamentAndMoodIfNeeded(MersenneTwister Random)
    {
    }

    /// <summary>
    /// Zeroes stamina and starts the first removal stage, but the descriptor itself is kept.
    /// BeKilled and the region log run only when SurvivorState is neither NotSurvivor nor
    /// UnrecruitedSurvivor. If no region is found at the ally's map location, the name is not
    /// recorded.
    /// </summary>
    public void KillOffButDoNotDelete(AbilityUseResult Result)
    {
        Entity.SetStaminaToZero();
        Entity.ProcessFirstStageOfRemoval(new RemovalData(Entity, false, false), true);
        if (AllyData != null && AllyData.SurvivorState != SurvivorState.NotSurvivor && AllyData.SurvivorState != SurvivorState.UnrecruitedSurvivor)
        {
            AllyData.BeKilled();
            Region region = GetWorldMapLocationRegion();
            if (region != null)
                region.NPCsKilledHere.Add(Entity.GetEffectiveEntityName());
        }
    }

    /// <summary>
    /// True only for a recruited survivor; no ally data gives false.
    /// </summary>
    public bool GetShouldBeShownOnDispatchInterface()
    {
        if (AllyData == null)
            return false;
        return AllyData.SurvivorState == SurvivorState.RecruitedSurvivor;
    }

    /// <summary>
    /// Uses the same rule as GetShouldBeShownOnDispatchInterface: only recruited survivors qualify.
    /// </summary>
    public bool GetShouldBeShownOnCityNPCsWindow()
    {
        if (AllyData == null)
            return false;
        return AllyData.SurvivorState == SurvivorState.RecruitedSurvivor;
    }

    /// <summary>
    /// Chooses the class's moving image if this NPC is the world's moving NPC, otherwise the
    /// wounded image with half-alpha white if it has acted this turn, otherwise the normal image.
    /// All arrays are indexed by CurrentPower - 1, so power 3 reads index 2, and power must be at
    /// least 1 and within each array's length.
    /// </summary>
    public IGameImage GetCurrentImageForWorldMap(out Color DiffuseToApply)
    {
        // Set before any return so the out parameter always has a value, including on the null
        // result.
        DiffuseToApply = ColorMath.White;
        if (Entity == null || AllyData == null || AllyData.ClassType == NPCClassType.None)
            return null;
        NPCClassTypeData classData = NPCClassTypeData.Lookup[(int)AllyData.ClassType];
        if (Entity.PrimaryKeyID == World.Instance.MovingNPCID)
            return classData.MovingImagesByPower[AllyData.CurrentPower - 1];
        if (AllyData.HasActedThisTurn)
        {
            DiffuseToApply = ColorMath.WhiteHalfA;
            return classData.WoundedImagesByPower[AllyData.CurrentPower - 1];
        }
        return classData.NormalImagesByPower[AllyData.CurrentPower - 1];
    }

    /// <summary>
    /// With no ally data the damage is ignored. Otherwise, a power of 0 or less after the hit kills
    /// the NPC but keeps the descriptor.
    /// </summary>
    public void TakeDamage(int AmountOfDamage, AbilityUseResult Result)
    {
        if (AllyData == null)
            return;
        AllyData.TakeDamage(AmountOfDamage);
        if (AllyData.CurrentPower <= 0)
            KillOffButDoNotDelete(Result);
    }

    public Region GetWorldMapLocationRegion()
    {
        if (AllyData == null)
            return null;
        return World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates(AllyData.WorldMapLocation);
    }

    /// <summary>
    /// When writing, emits the entity's PrimaryKeyID and then the ally data if present. When
    /// reading, no ID is read here, because ApplyResyncData has already consumed it before choosing
    /// this descriptor.
    /// </summary>
    public void HandleResyncData(WorldResyncData Result, bool IsWritingInsteadOfReading)
    {
        if (IsWritingInsteadOfReading)
        {
            if (Entity == null)
            {
                // A -1 with nothing after it marks a missing entity; on the reading side, an
                // unmatched -1 makes ApplyResyncData read nothing further.
                Result.OutputBuffer.AddDelimiterAnd(-1);
                return;
            }
            Result.OutputBuffer.AddDelimiterAnd(Entity.PrimaryKeyID);
        }
        if (AllyData != null)
            AllyData.HandleResyncData(Result, IsWritingInsteadOfReading);
    }

    /// <summary>
    /// Reads the ID, then hands the rest to the matching descriptor. If none matches, the ally data
    /// after the ID is read and dropped.
    /// </summary>
    public static void ApplyResyncData(WorldResyncData Result, List<NPCStateDescriptor> list)
    {
        long entityID = Result.InputBuffer.ReadInt64();
        // Linear search; the first descriptor whose entity ID matches handles the rest of the
        // data.
        for (int i = 0; i < list.Count; i++)
        {
            NPCStateDescriptor descriptor = list[i];
            if (descriptor.Entity != null && descriptor.Entity.PrimaryKeyID == entityID)
            {
                descriptor.HandleResyncData(Result, false);
                return;
            }
        }
        // An unmatched -1 means the writer had no entity and wrote no ally section, so there is
        // nothing to skip.
        if (entityID != -1)
            new NPCAllyData(false, null).HandleResyncData(Result, false);
    }
}
