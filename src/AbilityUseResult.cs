/*
 * Records everything one ability use produced (result type, damage or healing, drops, spawned
 * entities and NPCs, requested chunk and region data, random numbers, feats) so that one process
 * can fill it in and another can replay it. An instance from CreateNew is writable. One from
 * DeserializeFrom is writable only while it reads the buffer, and read-only after that. Every
 * guarded accessor throws when the game demands it and no ability is being deserialized or
 * processed. List-like sections are filled by Add methods and read back in insertion order by
 * GetNext methods, each with its own unserialized cursor, so the replaying side must consume them
 * in the same order the producer added them. SerializeTo and DeserializeFrom walk the fields in
 * one fixed order, behind a bit-flag header that marks the optional trailing sections.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AbilityUseResult {
    private const PerkType DEFAULT_PerkType = PerkType.None;

    /// <summary>
    /// Set by the producing process or by DeserializeFrom. SerializeTo writes it as an int at the
    /// very start of the payload, straight after the header.
    /// </summary>
    private AbilityUseResultType resultType = AbilityUseResultType.Unknown; //always assume failure
    public AbilityUseResultType ResultType {
        get {
            // This read guard recurs in every accessor below. It throws only when both hold: the
            // game sets IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing, and
            // IsInAbilityDeserializationOrProcessing is null. With the flag off, access is allowed
            // at any time.
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception( "Error: AbilityUseResult.ResultType_get called when not in ability processing" );
            return this.resultType;
        }
        set {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception( "Error: AbilityUseResult.ResultType_set called when not in ability processing" );
            // This write guard also recurs in every mutator. Only an instance built by CreateNew
            // may be written, or one that DeserializeFrom is still filling. Once DeserializeFrom
            // ends, the result is read-only, and any setter or Add call throws.
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new Exception(
                    "Error: AbilityUseResult.ResultType_set called when !this.IsBeingGeneratedByThisProcess" );
            this.resultType = value;
        }
    }

    #region Hit Something
    /// <summary>
    /// Holds a single hit outcome that the damage, healing and mana recorders share. Each Record
    /// call overwrites only the fields it names, so the last call wins for those fields.
    /// </summary>
    private RecordedDamageConsequence recordedDamageConsequence;

    /// <summary>
    /// Overwrites all seven fields of the shared record. A second hit recorded on the same result
    /// replaces the first; nothing accumulates.
    /// </summary>
    public void RecordDamageDoneToTarget( float DamageOrHealingDoneToTarget,
                                          bool TargetHadLessThanOrEqualToZeroHealthAfterChange,
                                          bool TargetHadMaxHealthAfterChange,
                                          bool ReflectedNonZeroDamage, bool WasCriticalHit,
                                          bool WasDamageBlockedByRecentlyHitInvincibility,
                                          bool DidDamageCauseRecentlyHitInvincibility ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception(
                "Error: AbilityUseResult.RecordDamageDoneToTarget called when not in ability processing" );
        if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
            throw new Exception(
                "Error: AbilityUseResult.RecordDamageDoneToTarget called when !this.IsBeingGeneratedByThisProcess" );
        // The amount field is shared with healing and mana. A reader cannot tell from the value
        // alone which kind of change was recorded.
        this.recordedDamageConsequence.DamageOrHealingDoneToTarget = DamageOrHealingDoneToTarget;
        this.recordedDamageConsequence.TargetHadLessThanOrEqualToZeroHealthAfterChange =
            TargetHadLessThanOrEqualToZeroHealthAfterChange;
        this.recordedDamageConsequence.TargetHadMaxHealthAfterChange = TargetHadMaxHealthAfterChange;
        this.recordedDamageConsequence.ReflectedNonZeroDamage = ReflectedNonZeroDamage;
        this.recordedDamageConsequence.WasCriticalHit = WasCriticalHit;
        this.recordedDamageConsequence.WasDamageBlockedByRecentlyHitInvincibility =
            WasDamageBlockedByRecentlyHitInvincibility;
        this.recordedDamageConsequence.DidDamageCauseRecentlyHitInvincibility =
            DidDamageCauseRecentlyHitInvincibility;
    }

    public RecordedDamageConsequence GetRecordedDamageConsequence() {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception(
                "Error: AbilityUseResult.GetDamageDoneToTarget called when not in ability processing" );
        return this.recordedDamageConsequence;
    }

    /// <summary>
    /// Writes only the amount and the max-health flag. Flags such as crit or reflected damage keep
    /// whatever an earlier RecordDamageDoneToTarget or deserialization left in them.
    /// </summary>
    public void RecordHealingDoneToTarget( float HealingDoneToTarget, bool TargetHadMaxHealthAfterChange ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception(
                "Error: AbilityUseResult.RecordHealingDoneToTarget called when not in ability processing" );
        if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
            throw new Exception(
                "Error: AbilityUseResult.RecordHealingDoneToTarget called when !this.IsBeingGeneratedByThisProcess" );
        this.recordedDamageConsequence.DamageOrHealingDoneToTarget = HealingDoneToTarget;
        this.recordedDamageConsequence.TargetHadMaxHealthAfterChange = TargetHadMaxHealthAfterChange;
    }

    /// <summary>
    /// The int is stored in the shared float amount field, replacing any damage or healing amount
    /// recorded before it.
    /// </summary>
    public void RecordManaRestoredToTarget( int ManaRestoredToTarget ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception(
                "Error: AbilityUseResult.RecordManaRestoredToTarget called when not in ability processing" );
        if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
            throw new Exception(
                "Error: AbilityUseResult.RecordManaRestoredToTarget called when !this.IsBeingGeneratedByThisProcess" );
        this.recordedDamageConsequence.DamageOrHealingDoneToTarget = ManaRestoredToTarget;
    }

    /// <summary>
    /// Converts the shared float back with Mathf.RoundToInt. A recorded 12 returns 12. If damage of
    /// 7.6 had been recorded into the same field instead, this would return 8.
    /// </summary>
    public int GetManaRestoredToTarget() {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception( "Error: AbilityUseResult.GetManaRestoredToTarget called when not in ability processing" );
        return Mathf.RoundToInt( this.recordedDamageConsequence.DamageOrHealingDoneToTarget );
    }

    private bool targetHadLessThanOrEqualToZeroHealthAfterChange;
    #endregion

    #region Drop Item
    /// <summary>
    /// Backing field for NumberOfPlayersNowInGame. It is serialized right after the damage record
    /// and has no null or empty case, defaulting to 0.
    /// </summary>
    private int numberOfPlayersNowInDungeon;

    public int NumberOfPlayersNowInGame {
        get {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.NumberOfPlayersNowInDungeon_get called when not in ability processing" );
            return this.numberOfPlayersNowInDungeon;
        }
        set {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.NumberOfPlayersNowInDungeon_set called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new Exception(
                    "Error: AbilityUseResult.NumberOfPlayersNowInDungeon_set called when !this.IsBeingGeneratedByThisProcess" );
            this.numberOfPlayersNowInDungeon = value;
        }
    }


    #endregion

    #region Dropped Item
    #region Entity
    /// <summary>
    /// Parallel to DroppedItemEntityLocations: index i of each list describes the same drop. Both
    /// stay null until the first AddDroppedItemEntity, and are then created together.
    /// </summary>
    private List<GameEntity> DroppedItemEntities = null;
    private List<ZenmevelPoint> DroppedItemEntityLocations = null;

    /// <summary>
    /// Appends to both lists in one step so their indexes stay aligned. DeserializeFrom also calls
    /// this, passing the location read from the stream.
    /// </summary>
    public void AddDroppedItemEntity( GameEntity DroppedItemEntity, ZenmevelPoint Location ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception( "Error: AbilityUseResult.AddDroppedItemEntity called when not in ability processing" );
        if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
            throw new Exception(
                "Error: AbilityUseResult.AddDroppedItemEntity called when !this.IsBeingGeneratedByThisProcess" );
        if ( this.DroppedItemEntities == null ) this.DroppedItemEntities = new List<GameEntity>();
        if ( this.DroppedItemEntityLocations == null ) this.DroppedItemEntityLocations = new List<ZenmevelPoint>();
        this.DroppedItemEntities.Add( DroppedItemEntity );
        this.DroppedItemEntityLocations.Add( Location );
    }

    /// <summary>
    ///     returns null and sets Location to 0,0 if there are no more entities to get.
    /// </summary>
    private int notSerialized_index_GetNextDroppedItemEntity = 0;

    /// <summary>
    /// Hands out drops in insertion order using a cursor that is neither serialized nor reset. Each
    /// drop is returned once per instance. With two drops recorded, three calls return the first,
    /// the second, and then null with ZeroZeroPoint.
    /// </summary>
    public GameEntity GetNextDroppedItemEntityOrNullIfLastEntity( out ZenmevelPoint Location ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception(
                "Error: AbilityUseResult.GetNextDroppedItemEntityID called when not in ability processing" );
        if ( this.DroppedItemEntities == null || this.DroppedItemEntities.Count <= this.notSerialized_index_GetNextDroppedItemEntity ) {
            Location = ZenmevelPoint.ZeroZeroPoint;
            return null; //no more left!
        }

        // Reached only when an entity remains but its paired location does not, meaning the two
        // lists have fallen out of step. That case is treated as an error rather than as an end of
        // data.
        if ( this.DroppedItemEntityLocations == null || this.DroppedItemEntityLocations.Count <= this.notSerialized_index_GetNextDroppedItemEntity )
            throw new Exception( "AbilityUseResult.GetNextDroppedItemEntityID(): error, no new locations left!  Indicates client not processing result from server properly, or it would be spawning exactly the same number of entities as the server." );

        GameEntity returnMe = this.DroppedItemEntities[this.notSerialized_index_GetNextDroppedItemEntity];
        Location = this.DroppedItemEntityLocations[this.notSerialized_index_GetNextDroppedItemEntity];
        // The cursor advances only after both values are read, so a throw above leaves it
        // unchanged.
        this.notSerialized_index_GetNextDroppedItemEntity++;
        return returnMe;
    }
    #endregion

    #region Type
    /// <summary>
    /// Stays None unless set. SerializeTo always writes it as an int right after the dropped-entity
    /// section.
    /// </summary>
    private GameEntityType randomlySelectedItemDropType = GameEntityType.None;

    public GameEntityType RandomlySelectedItemDropType {
        get {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.RandomlySelectedItemDropType_get called when not in ability processing" );
            return this.randomlySelectedItemDropType;
        }
        set {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.RandomlySelectedItemDropType_set called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new Exception(
                    "Error: AbilityUseResult.RandomlySelectedItemDropType_set called when !this.IsBeingGeneratedByThisProcess" );
            this.randomlySelectedItemDropType = value;
        }
    }

    /// <summary>
    /// Stays null until the first non-None item is added. GetCopyOfItemsToDropListOrNull relies on
    /// this to report "nothing generated" as null.
    /// </summary>
    private List<GameEntityType> itemsToDrop = null;

    public void AddNewlyGeneratedItem( GameEntityType Item ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception( "Error: AbilityUseResult.AddItemToDrop called when not in ability processing" );
        if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
            throw new Exception(
                "Error: AbilityUseResult.AddItemToDrop called when !this.IsBeingGeneratedByThisProcess" );
        // None is dropped silently, so the list never holds None. If only None items are ever
        // added, the list stays null.
        if ( Item == GameEntityType.None ) return;
        if ( this.itemsToDrop == null ) this.itemsToDrop = new List<GameEntityType>();
        this.itemsToDrop.Add( Item );
    }

    /// <summary>
    /// Returns a new list each call, so callers can change it without touching the stored items. It
    /// returns null, not an empty list, when nothing was added.
    /// </summary>
    public List<GameEntityType> GetCopyOfItemsToDropListOrNull() {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception( "Error: AbilityUseResult.ItemsToDrop called when not in ability processing" );
        if ( this.itemsToDrop == null ) return null;
        List<GameEntityType> returnMe = new List<GameEntityType>();
        returnMe.AddRange( this.itemsToDrop );
        return returnMe;
    }
    #endregion
    #endregion

    #region Travel
    #region Travel In

    #region Dungeon
    /// <summary>
    /// The chunk being travelled into. InitializeRequestedChunk sets it on the producing side and
    /// DeserializeFrom sets it on the reader. GetRequestedChunk finishes loading it lazily, and
    /// CleanupAfterUse nulls it.
    /// </summary>
    private Chunk RequestedChunk = null;
    /// <summary>
    /// Player entities taken to be in RequestedChunk. Index i pairs with index i of the location
    /// list below when AddPlayerEntitiesToRequestedChunk places them.
    /// </summary>
    private List<GameEntity> PlayerControlledGameEntitiesInRequestedChunk = null;
    /// <summary>
    /// In the code here it is filled only by DeserializeFrom, from the location that each player
    /// entity's own deserialization returns.
    /// </summary>
    private List<ZenmevelPoint> DoNotWriteDirectly_SpawningPlayerControlledGameEntitiesInRequestedChunkLocations = null;

    /// <summary>
    /// Stores the chunk and its metadata; the metadata goes through the property, so its guards
    /// apply. It then rebuilds the player list from scratch: a list that already exists is cleared
    /// rather than replaced, so repeat calls do not duplicate entries.
    /// </summary>
    public void InitializeRequestedChunk( Chunk Chunk, ChunkMetadata ChunkMetadata, bool AllowClearingAndResetting ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception(
                "Error: AbilityUseResult.InitializeRequestedChunk called when not in ability processing" );
        if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
            throw new Exception(
                "Error: AbilityUseResult.InitializeRequestedChunk called when !this.IsBeingGeneratedByThisProcess" );
        this.RequestedChunk = Chunk;
        this.RequestedChunkMetadata = ChunkMetadata;
        if ( this.PlayerControlledGameEntitiesInRequestedChunk == null )
            this.PlayerControlledGameEntitiesInRequestedChunk = new List<GameEntity>();
        else
            this.PlayerControlledGameEntitiesInRequestedChunk.Clear();

        // Counts only connected accounts whose controlled entity is non-null and already has this
        // chunk as its CurrentChunk. Entities still between chunks are left out.
        for ( int index = 0; index < World.Instance.AllPlayerAccounts.Count; index++ ) {
            PlayerAccount account = World.Instance.AllPlayerAccounts[index];
            if ( !account.DoNotReferenceOnClient_IsConnected )
                continue;
            if ( account.CurrentlyControlledEntity == null ||
                 account.CurrentlyControlledEntity.CurrentChunk !=
                 this.RequestedChunk ) //don't count things moving between chunks already
                continue;
            this.PlayerControlledGameEntitiesInRequestedChunk.Add( account.CurrentlyControlledEntity );
        }
    }

    /// <summary>
    /// Places each received player entity into RequestedChunk at its paired location, skipping the
    /// local player's. It returns at once when either the chunk or the player list is null.
    /// </summary>
    private void AddPlayerEntitiesToRequestedChunk() {
        if ( this.RequestedChunk == null || this.PlayerControlledGameEntitiesInRequestedChunk == null )
            return; //nothing to do in this case

        for ( int index = 0; index < this.PlayerControlledGameEntitiesInRequestedChunk.Count; index++ ) {
            GameEntity entity = this.PlayerControlledGameEntitiesInRequestedChunk[index];
            // Finds the account by entity. An entity no account controls gives null and is
            // skipped, but it still takes up its index, so the location pairing by index stays
            // correct.
            PlayerAccount account = World.Instance.GetPlayerControllingEntity( entity );
            if ( account == Game.Instance.LocalPlayerAccount ) {
                continue; //NOTE: this shouldn't be possible! so I put it in as an extra safety check. should be able to take this out once things stabilized
            }
            if ( account != null ) {
                // On a multiplayer client only, the account's old entity is first switched out of
                // its chunk, to null at ZeroZeroPoint. The same player then cannot end up present
                // in two chunks once the received entity takes over.
                if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient ) {
                    if ( account.CurrentlyControlledEntity != null ) {
                        if ( account.CurrentlyControlledEntity.CurrentChunk != null ) {
                            account.CurrentlyControlledEntity.ActuallyPerformSwitchToChunk( null,
                                                                                            ZenmevelPoint
                                                                                                .ZeroZeroPoint,
                                                                                            null );
                        }
                    }
                }
                // The account now controls the deserialized entity, which is then moved into the
                // requested chunk at the location with the same index.
                account.SetCurrentlyControlledEntity( entity );
                account.CurrentlyControlledEntity.ActuallyPerformSwitchToChunk( this.RequestedChunk,
                                                                                this
                                                                                    .DoNotWriteDirectly_SpawningPlayerControlledGameEntitiesInRequestedChunkLocations[
                                                                                        index],
                                                                                null );
            }
        }
    }

    /// <summary>
    /// Finishes loading the chunk on the first read that finds it still needing initialization.
    /// Initialization runs first, so player placement and NPC linking then work on a chunk whose
    /// entities exist. Later reads skip this if the chunk no longer reports that it needs
    /// initialization.
    /// </summary>
    public Chunk GetRequestedChunk() {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception( "Error: AbilityUseResult.GetRequestedChunk called when not in ability processing" );

        if ( this.RequestedChunk != null && this.RequestedChunk.NeedToPerformChunkLoadInitialization ) {
            this.RequestedChunk.PerformChunkLoadInitialization( true, 18 );
            this.AddPlayerEntitiesToRequestedChunk();
            this.LinkUpNPCObjectsToEntitiesInRequestedChunk();
        }

        return this.RequestedChunk;
    }

    /// <summary>
    /// Points each NPC descriptor in the world at the entity instance inside the newly loaded
    /// chunk, matched by PrimaryKeyID. Entities without ActorSubData, or with no matching
    /// descriptor, are left as they are.
    /// </summary>
    private void LinkUpNPCObjectsToEntitiesInRequestedChunk() {
        if ( this.RequestedChunk == null )
            return;

        for ( int index = 0; index < this.RequestedChunk.GameEntities.Count; index++ ) {
            GameEntity anEntity = this.RequestedChunk.GameEntities[index];
            if ( anEntity.TypeData.ActorSubData == null ) continue; //only need to do this for things with specific data
            NPCStateDescriptor npc = World.Instance.FindDescriptorForNPC( anEntity.PrimaryKeyID );
            if ( npc == null ) continue;
            npc.Entity = anEntity;
        }
    }
    #endregion

    /// <summary>
    /// Set by InitializeRequestedChunk or DeserializeFrom. SerializeTo writes it with a presence
    /// flag, and CleanupAfterUse nulls it.
    /// </summary>
    private ChunkMetadata requestedChunkMetadata = null;
    public ChunkMetadata RequestedChunkMetadata {
        get {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.RequestedChunkMetadata_get called when not in ability processing" );
            return this.requestedChunkMetadata;
        }
        set {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.RequestedChunkMetadata_set called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new Exception(
                    "Error: AbilityUseResult.RequestedChunkMetadata_set called when !this.IsBeingGeneratedByThisProcess" );
            this.requestedChunkMetadata = value;
        }
    }

    #region Town
    /// <summary>
    /// Optional; SerializeTo writes a bool presence flag first, then the data only when the flag is
    /// true.
    /// </summary>
    private RegionInteriorData requestedRegionInteriorData = null;
    public RegionInteriorData RequestedRegionInteriorData {
        get {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.RequestedRegionInteriorData_get called when not in ability processing" );
            return this.requestedRegionInteriorData;
        }
        set {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.RequestedRegionInteriorData_get called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new Exception(
                    "Error: AbilityUseResult.RequestedRegionInteriorData_set called when !this.IsBeingGeneratedByThisProcess" );
            this.requestedRegionInteriorData = value;
        }
    }
    #endregion

    #region Both
    /// <summary>
    /// X of the enter location. It shares a pair with EnterChunkLocationY, and both are written
    /// together right after the items-to-drop section.
    /// </summary>
    private int enterChunkLocationX = 0;
    public int EnterChunkLocationX {
        get {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.EnterChunkLocationX_get called when not in ability processing" );
            return this.enterChunkLocationX;
        }
        set {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.EnterChunkLocationX_set called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new Exception(
                    "Error: AbilityUseResult.EnterChunkLocationX_set called when !this.IsBeingGeneratedByThisProcess" );
            this.enterChunkLocationX = value;
        }
    }
    /// <summary>
    /// Y of the enter location, written and read immediately after the X value.
    /// </summary>
    private int enterChunkLocationY = 0;
    public int EnterChunkLocationY {
        get {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.EnterChunkLocationY_get called when not in ability processing" );
            return this.enterChunkLocationY;
        }
        set {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.EnterChunkLocationY_set called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new Exception(
                    "Error: AbilityUseResult.EnterChunkLocationY_set called when !this.IsBeingGeneratedByThisProcess" );
            this.enterChunkLocationY = value;
        }
    }
    #endregion

    /// <summary>
    /// After both guards, this throws when a requested chunk is recorded and otherwise returns
    /// null.
    /// </summary>
    public PlayerAccount SendChunkToIntendedRecipientAndReturnThatRecipient( GameEntity AbilityUsingEntity, QueuedAbilityUse QueuedAbilityUse ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception(
                "Error: AbilityUseResult.SendChunkToIntendedRecipientAndReturnThatRecipient called when not in ability processing" );
        if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
            throw new Exception(
                "Error: AbilityUseResult.SendChunkToIntendedRecipientAndReturnThatRecipient called when !this.IsBeingGeneratedByThisProcess" );

        PlayerAccount returnMe = null;

        if ( this.RequestedChunk != null )
            throw new Exception( "Should not be here after recent refactors (SendChunkToIntendedRecipientAndReturnThatRecipient, found RequestedChunk)" );

        return returnMe;
    }


    #endregion

    #region Travel Out

    /// <summary>
    /// Regions changed by the ability, in insertion order. This list is read both sequentially
    /// through the cursor below and by ID lookup.
    /// </summary>
    private List<Region> updatedRegionData = null;
    private int notSerialized_index_GetNextUpdatedRegionData = 0;
    /// <summary>
    /// Appends with no duplicate check. DeserializeFrom also uses it, so the reader rebuilds the
    /// list in the writer's order.
    /// </summary>
    public void AddUpdatedRegion( Region Region ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception( "Error: AbilityUseResult.AddUpdatedRegion called when not in ability processing" );
        if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
            throw new Exception(
                "Error: AbilityUseResult.AddUpdatedRegion called when !this.IsBeingGeneratedByThisProcess" );
        if ( this.updatedRegionData == null ) this.updatedRegionData = new List<Region>();
        this.updatedRegionData.Add( Region );
    }

    /// <summary>
    /// Sequential read through its own cursor. It returns null once every region has been handed
    /// out, or when none were added.
    /// </summary>
    public Region GetNextUpdatedRegionData() {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception( "Error: AbilityUseResult.GetNextUpdatedRegionData called when not in ability processing" );
        if ( this.updatedRegionData == null ||
             this.updatedRegionData.Count <= this.notSerialized_index_GetNextUpdatedRegionData )
            return null; //no more left!

        Region returnMe = this.updatedRegionData[this.notSerialized_index_GetNextUpdatedRegionData];
        this.notSerialized_index_GetNextUpdatedRegionData++;
        return returnMe;
    }

    /// <summary>
    /// A linear search that ignores the sequential cursor. It returns the first region whose
    /// RegionPrimaryKeyID matches, or null when there is none or the list was never created.
    /// </summary>
    public Region GetUpdatedRegionDataFor( int RegionID ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception( "Error: AbilityUseResult.UnspecifiedMember called when not in ability processing" );
        if ( this.updatedRegionData == null ) return null;
        for ( int i = 0; i < this.updatedRegionData.Count; i++ ) {
            Region asRegion = this.updatedRegionData[i];
            if ( asRegion.RegionPrimaryKeyID != RegionID ) continue;
            return asRegion;
        }
        return null;
    }
    #endregion

    #endregion

    #region Spawn
    #region Entity
    /// <summary>
    /// Parallel lists: the entity at index i was spawned at the location at index i. Both are
    /// created on the first AddNewlySpawnedEntity.
    /// </summary>
    private List<GameEntity> newlySpawnedEntities = null;
    private List<ZenmevelPoint> newlySpawnedEntityLocations = null;

    /// <summary>
    /// Reads NewEntity.CurrentLocation at the moment of the call and stores it at the entity's
    /// index, so NewEntity must not be null. DeserializeFrom does not use this method; it fills
    /// both lists straight from the stream.
    /// </summary>
    public void AddNewlySpawnedEntity( GameEntity NewEntity ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception(
                "Error: AbilityUseResult.AddNewlySpawnedEntity called when not in ability processing" );
        if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
            throw new Exception(
                "Error: AbilityUseResult.AddNewlySpawnedEntity called when !this.IsBeingGeneratedByThisProcess" );
        if ( this.newlySpawnedEntities == null ) this.newlySpawnedEntities = new List<GameEntity>();
        if ( this.newlySpawnedEntityLocations == null ) this.newlySpawnedEntityLocations = new List<ZenmevelPoint>();
        this.newlySpawnedEntities.Add( NewEntity );
        this.newlySpawnedEntityLocations.Add( NewEntity.CurrentLocation );
    }

    /// <summary>
    /// Returns the stored list itself, which may be null, and ignores the cursor. Because it
    /// carries the write guard, it throws on a deserialized instance once reading has finished.
    /// </summary>
    public IEnumerable<GameEntity> GetNewlySpawnedEntitiesAddedDuringThisProcessing() {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception(
                "Error: AbilityUseResult.GetNewlySpawnedEntitiesAddedDuringThisProcessing called when not in ability processing" );
        if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
            throw new Exception(
                "Error: AbilityUseResult.GetNewlySpawnedEntitiesAddedDuringThisProcessing called when !this.IsBeingGeneratedByThisProcess" );
        return this.newlySpawnedEntities;
    }

    private int notSerialized_index_GetNextNewlySpawnedEntity = 0;

    /// <summary>
    /// Unlike drops and NPCs, running out here throws instead of returning null, so callers check
    /// GetHasMoreNewlySpawnedEntities first. With a null chunk, the call only returns the entity
    /// and advances the cursor.
    /// </summary>
    public GameEntity GetNextNewlySpawnedEntityAndAddThemToChunk( Chunk ChunkToSpawnIn ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception(
                "Error: AbilityUseResult.GetNextNewlySpawnedEntity called when not in ability processing" );
        if ( this.newlySpawnedEntities == null ||
             this.newlySpawnedEntities.Count <= this.notSerialized_index_GetNextNewlySpawnedEntity )
            throw new Exception(
                "AbilityUseResult.GetNextNewlySpawnedEntity(): error, no new entities left!  Indicates client not processing result from server properly. (probably was AbilityType." +
                Game.Instance.IsInAbilityDeserializationOrProcessing + ")" );
        if ( this.newlySpawnedEntityLocations == null ||
             this.newlySpawnedEntityLocations.Count <= this.notSerialized_index_GetNextNewlySpawnedEntity )
            throw new Exception(
                "AbilityUseResult.GetNextNewlySpawnedEntity(): error, no new locations left!  Indicates client not processing result from server properly, or it would be spawning exactly the same number of entities as the server. (probably was AbilityType." +
                Game.Instance.IsInAbilityDeserializationOrProcessing + ")" );

        GameEntity returnMe = this.newlySpawnedEntities[this.notSerialized_index_GetNextNewlySpawnedEntity];
        ZenmevelPoint location = this.newlySpawnedEntityLocations[this.notSerialized_index_GetNextNewlySpawnedEntity];
        this.notSerialized_index_GetNextNewlySpawnedEntity++;
        // Adds the existing entity to the chunk, then snaps it to the recorded spawn point, so the
        // replayed position matches the producer's position rather than the entity's deserialized
        // one.
        if ( ChunkToSpawnIn != null ) {
            ChunkToSpawnIn.ResultPlaybackOnly_AddExistingEntity( returnMe );
            returnMe.AcceptLocationCorrectionFromNetwork( location.X, location.Y, true );
        }
        return returnMe;
    }

    /// <summary>
    /// Has no guards. It is true only when both lists still hold an item at the cursor: with three
    /// entities and the cursor at 3, it returns false.
    /// </summary>
    public bool GetHasMoreNewlySpawnedEntities() {
        if ( this.newlySpawnedEntities == null ) return false;
        if ( this.newlySpawnedEntities.Count <= this.notSerialized_index_GetNextNewlySpawnedEntity )
            return false;
        if ( this.newlySpawnedEntityLocations == null ) return false;
        if ( this.newlySpawnedEntityLocations.Count <=
             this.notSerialized_index_GetNextNewlySpawnedEntity )
            return false;
        return true;
    }
    #endregion

    /// <summary>
    /// Stays 0 unless set. It is written unconditionally, right after the spawned-entity section.
    /// </summary>
    private int chargeLevel = 0;
    public int ChargeLevel {
        get {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.ChargeLevel_get called when not in ability processing" );
            return this.chargeLevel;
        }
        set {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.ChargeLevel_set called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new Exception(
                    "Error: AbilityUseResult.ChargeLevel_set called when !this.IsBeingGeneratedByThisProcess" );
            this.chargeLevel = value;
        }
    }


    #region NPC

    /// <summary>
    /// New NPC descriptors paired by index with their spawn points. Both lists stay null until the
    /// first NPC is added or deserialized.
    /// </summary>
    private List<NPCStateDescriptor> NewNPCs = null;
    private List<ZenmevelPoint> newlySpawnedNPCLocations = null;

    /// <summary>
    /// Reads NewNPC.Entity.CurrentLocation, so the descriptor must already carry an entity when
    /// recorded.
    /// </summary>
    public void AddNewlyCreatedNPC( NPCStateDescriptor NewNPC ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception( "Error: AbilityUseResult.AddNewlyCreatedNPC called when not in ability processing" );
        if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
            throw new Exception(
                "Error: AbilityUseResult.AddNewlyCreatedNPC called when !this.IsBeingGeneratedByThisProcess" );
        if ( this.NewNPCs == null ) this.NewNPCs = new List<NPCStateDescriptor>();
        if ( this.newlySpawnedNPCLocations == null ) this.newlySpawnedNPCLocations = new List<ZenmevelPoint>();
        this.NewNPCs.Add( NewNPC );
        this.newlySpawnedNPCLocations.Add( NewNPC.Entity.CurrentLocation );
    }

    /// <summary>
    ///     will add it to the world AND will add it the chunk if chunkToSpawnIn != null
    /// </summary>
    private int notSerialized_index_GetNextNewlyCreatedNPC = 0;

    /// <summary>
    /// Returns null once every NPC has been handed out. Each call that returns one also appends it
    /// to World.Instance.NPCStateDescriptors, so the cursor is what keeps an NPC from being added
    /// twice through this instance.
    /// </summary>
    public NPCStateDescriptor GetNextNewlyCreatedNPCAndAddToWorldAndChunkIfNotNull( Chunk ChunkToSpawnIn ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception(
                "Error: AbilityUseResult.GetNextNewlyCreatedNPC called when not in ability processing" );
        if ( this.NewNPCs == null || this.NewNPCs.Count <= this.notSerialized_index_GetNextNewlyCreatedNPC )
            return null;
        if ( this.newlySpawnedNPCLocations == null ||
             this.newlySpawnedNPCLocations.Count <= this.notSerialized_index_GetNextNewlyCreatedNPC )
            throw new Exception(
                "AbilityUseResult.GetNextNewlyCreatedNPC(): error, no new locations left!  Indicates client not processing result from server properly, or it would be spawning exactly the same number of entities as the server. (probably was AbilityType." +
                Game.Instance.IsInAbilityDeserializationOrProcessing + ")" );

        NPCStateDescriptor returnMe = this.NewNPCs[this.notSerialized_index_GetNextNewlyCreatedNPC];
        ZenmevelPoint location = this.newlySpawnedNPCLocations[this.notSerialized_index_GetNextNewlyCreatedNPC];
        this.notSerialized_index_GetNextNewlyCreatedNPC++;

        World.Instance.NPCStateDescriptors.Add( returnMe );

        //add the NPC to the world before putting it in the chunk

        if ( ChunkToSpawnIn != null ) {
            // Places the NPC's entity in the chunk and corrects its position to the recorded spawn
            // point, as for spawned entities.
            ChunkToSpawnIn.ResultPlaybackOnly_AddExistingEntity( returnMe.Entity );
            returnMe.Entity.AcceptLocationCorrectionFromNetwork( location.X, location.Y, true );
        }

        return returnMe;
    }
    #endregion

    #region Generated Random Int
    /// <summary>
    /// Numbers recorded by the producer and handed back in the same order on replay, so both sides
    /// can use identical values.
    /// </summary>
    private List<int> GeneratedRandomInts = null;
    public void AddGeneratedRandomInt( int RandomInt ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception( "Error: AbilityUseResult.AddGeneratedRandomInt called when not in ability processing" );
        if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
            throw new Exception(
                "Error: AbilityUseResult.AddGeneratedRandomInt called when !this.IsBeingGeneratedByThisProcess" );
        if ( this.GeneratedRandomInts == null ) this.GeneratedRandomInts = new List<int>();
        this.GeneratedRandomInts.Add( RandomInt );
    }
    private int notSerialized_index_GetGeneratedRandomInt = 0;

    /// <summary>
    /// Returns 0 when nothing is left, which a caller cannot tell apart from a recorded 0. If ints
    /// 5 and 0 are recorded, the third call also returns 0.
    /// </summary>
    public int GetGeneratedRandomInt() {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception( "Error: AbilityUseResult.UnspecifiedMember called when not in ability processing" );
        if ( this.GeneratedRandomInts == null ||
             this.GeneratedRandomInts.Count <= this.notSerialized_index_GetGeneratedRandomInt )
            return 0; //no more left!

        int returnMe = this.GeneratedRandomInts[this.notSerialized_index_GetGeneratedRandomInt];
        this.notSerialized_index_GetGeneratedRandomInt++;
        return returnMe;
    }
    #endregion

    #region Transitioned
    private int transitioningToChunkID = 0; //only in serialization so client knows wheter have arrived. Server always sends it even if local player is not involved with the transition, since that won't be known on the client

    /// <summary>
    /// Written unconditionally near the end of the payload, with 0 as the default when nothing was
    /// set.
    /// </summary>
    public int TransitioningToChunkID {
        get {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.TransitioningToChunkID_get called when not in ability processing" );
            return this.transitioningToChunkID;
        }
        set {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.TransitioningToChunkID_set called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new Exception(
                    "Error: AbilityUseResult.TransitioningToChunkID_set called when !this.IsBeingGeneratedByThisProcess" );
            this.transitioningToChunkID = value;
        }
    }
    #endregion

    #region New Dungeon Data
    /// <summary>
    /// Optional, behind a bool presence flag in the payload. When the flag is false, the reader
    /// leaves it null.
    /// </summary>
    private DungeonMetadata newDungeonMetadata = null;
    public DungeonMetadata NewDungeonMetadata {
        get {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.NewDungeonMetadata_get called when not in ability processing" );
            return this.newDungeonMetadata;
        }
        set {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.NewDungeonMetadata_set called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new Exception(
                    "Error: AbilityUseResult.NewDungeonMetadata_set called when !this.IsBeingGeneratedByThisProcess" );
            this.newDungeonMetadata = value;
        }
    }
    #endregion

    #region New Game Turn/World Level
    private int newGameTurnRaw = 0;
    /// <summary>
    /// Exposes the field newGameTurnRaw unchanged. It is written and read together with
    /// NewWorldLevel.
    /// </summary>
    public int NewGameTurn {
        get {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.newGameTurnRaw_get called when not in ability processing" );
            return this.newGameTurnRaw;
        }
        set {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.newGameTurnRaw_set called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new Exception(
                    "Error: AbilityUseResult.newGameTurnRaw_set called when !this.IsBeingGeneratedByThisProcess" );
            this.newGameTurnRaw = value;
        }
    }

    private int newWorldLevel = 0;
    /// <summary>
    /// Defaults to 0 and is written right after NewGameTurn.
    /// </summary>
    public int NewWorldLevel {
        get {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception( "Error: AbilityUseResult.newWorldLevel_get called when not in ability processing" );
            return this.newWorldLevel;
        }
        set {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception( "Error: AbilityUseResult.newWorldLevel_set called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new Exception(
                    "Error: AbilityUseResult.newWorldLevel_set called when !this.IsBeingGeneratedByThisProcess" );
            this.newWorldLevel = value;
        }
    }
    #endregion

    #region Auto-Target
    private long autoTargetedEntityID = 0;
    /// <summary>
    /// The only long field; the reader uses ReadInt64 to match.
    /// </summary>
    public long AutoTargetedEntityID {
        get {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.autoTargetedEntityID_get called when not in ability processing" );
            return this.autoTargetedEntityID;
        }
        set {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.autoTargetedEntityID_set called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new Exception(
                    "Error: AbilityUseResult.autoTargetedEntityID_set called when !this.IsBeingGeneratedByThisProcess" );
            this.autoTargetedEntityID = value;
        }
    }
    #endregion

    #region PerkType
    /// <summary>
    /// Written only when it is not None, in which case the PerkType bit is set in the header. A
    /// result whose perk is None therefore round-trips as None.
    /// </summary>
    private PerkType perkType = PerkType.None;

    public PerkType PerkType {
        get {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.perkType_get called when not in ability processing" );
            return this.perkType;
        }
        set {
            if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
                 Game.Instance.IsInAbilityDeserializationOrProcessing == null )
                throw new Exception(
                    "Error: AbilityUseResult.perkType_set called when not in ability processing" );
            if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
                throw new Exception(
                    "Error: AbilityUseResult.perkType_set called when !this.IsBeingGeneratedByThisProcess" );
            this.perkType = value;
        }
    }
    #endregion

    #region FeatType
    /// <summary>
    /// Stays null until the first AddFeatType. It is serialized only when it holds at least one
    /// entry.
    /// </summary>
    private List<FeatType> FeatTypes = null;

    /// <summary>
    /// Appends without filtering. Unlike AddNewlyGeneratedItem, it accepts None as well.
    /// </summary>
    public void AddFeatType( FeatType FeatType ) {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception( "Error: AbilityUseResult.AddFeatType called when not in ability processing" );
        if ( !this.IsBeingGeneratedByThisProcess && !this.isInTheMiddleOfBeingDeserialized )
            throw new Exception(
                "Error: AbilityUseResult.AddFeatType called when !this.IsBeingGeneratedByThisProcess" );
        if ( this.FeatTypes == null )
            this.FeatTypes = new List<FeatType>();
        this.FeatTypes.Add( FeatType );
    }

    /// <summary>
    ///     returns FeatType.None if there are no more feat types to get.
    /// </summary>
    private int notSerialized_index_GetFeatType = 0;

    /// <summary>
    /// Reads through its own cursor. A recorded None reads the same as the end of the list: with
    /// feats A, None, B, the second call returns None and a loop that stops on None never reaches
    /// B.
    /// </summary>
    public FeatType GetNextFeatType() {
        if ( Game.Instance.IsRequiringNoAbilityUseResultReadOrWriteOutsideAbilityProcessing &&
             Game.Instance.IsInAbilityDeserializationOrProcessing == null )
            throw new Exception(
                "Error: AbilityUseResult.GetNextFeatType called when not in ability processing" );
        if ( this.FeatTypes == null || this.FeatTypes.Count <= this.notSerialized_index_GetFeatType )
            return FeatType.None; //no more left!

        FeatType returnMe = this.FeatTypes[this.notSerialized_index_GetFeatType];
        this.notSerialized_index_GetFeatType++;
        return returnMe;
    }
    #endregion

    #endregion

    #region Serialization
    /// <summary>
    /// Fixed by the private constructor. It is true for CreateNew results and false for
    /// deserialized ones, and together with the flag below it decides whether the write guards
    /// pass.
    /// </summary>
    private readonly bool isBeingGeneratedByThisProcess = false;
    public bool IsBeingGeneratedByThisProcess {
        get { return this.isBeingGeneratedByThisProcess; }
    }
    /// <summary>
    /// True only while DeserializeFrom is filling a fresh instance. It opens the write guards on an
    /// instance whose isBeingGeneratedByThisProcess is false.
    /// </summary>
    private bool isInTheMiddleOfBeingDeserialized = false;

    /// <summary>
    /// Private, so CreateNew and DeserializeFrom are the only ways to obtain an instance, and each
    /// fixes whether the instance is writable.
    /// </summary>
    private AbilityUseResult( bool isBeingGeneratedByThisProcess ) {
        this.isBeingGeneratedByThisProcess = isBeingGeneratedByThisProcess;
    }

    /// <summary>
    /// Returns an instance that stays writable for its whole life, ready for an ability to record
    /// into.
    /// </summary>
    public static AbilityUseResult CreateNew() {
        return new AbilityUseResult( true );
    }

    /// <summary>
    /// A single static buffer shared by every instance, and cleared and reused on each SerializeTo
    /// call.
    /// </summary>
    private static readonly ZenmevelSerializationBuffer tempSerializationBuffer = new ZenmevelSerializationBuffer();

    /// <summary>
    /// Builds the payload in the temporary buffer first, because the isInUse flags are known only
    /// after the optional sections are written, yet they must come before those sections in the
    /// external buffer. Reads go through guarded properties, so this too must run inside ability
    /// processing when the game requires it.
    /// </summary>
    public void SerializeTo( AbilityTypeData TypeData, ZenmevelSerializationBuffer ExternalOutputBuffer ) {
        AbilityUseResultField isInUse = AbilityUseResultField.None;
        #region clear temp serial buffer
        tempSerializationBuffer.Clear();
        ZenmevelSerializationBuffer outputBuffer = tempSerializationBuffer;
        #endregion

        outputBuffer.Add( (int)this.ResultType ).AddDelimiter();
        // The damage record writes its own fields in the order
        // RecordedDamageConsequence.DeserializeFrom expects.
        this.recordedDamageConsequence.SerializeTo( outputBuffer );

        outputBuffer.AddDelimiterAnd( this.NumberOfPlayersNowInGame );

        if ( this.DroppedItemEntities == null ) outputBuffer.AddDelimiterAnd( '0' );
        else {
            // A count, then for each drop its entity followed by the X and Y of the paired
            // location. This relies on the location list being at least as long as the entity
            // list.
            outputBuffer.AddDelimiterAnd( this.DroppedItemEntities.Count );
            for ( int i = 0; i < this.DroppedItemEntities.Count; i++ ) {
                outputBuffer.AddDelimiter();
                this.DroppedItemEntities[i].SerializeTo( outputBuffer, true );
                ZenmevelPoint p = this.DroppedItemEntityLocations[i];
                outputBuffer.AddDelimiterAnd( p.X ).AddDelimiterAnd( p.Y );
            }
        }
        outputBuffer.AddDelimiterAnd( (int)this.RandomlySelectedItemDropType );

        if ( this.itemsToDrop == null ) outputBuffer.AddDelimiterAnd( '0' );
        else {
            outputBuffer.AddDelimiterAnd( this.itemsToDrop.Count );
            for ( int i = 0; i < this.itemsToDrop.Count; i++ ) outputBuffer.AddDelimiterAnd( (int)this.itemsToDrop[i] );
        }

        // This order must mirror DeserializeFrom exactly: enter X, enter Y, then the region count.
        outputBuffer.AddDelimiterAnd( this.EnterChunkLocationX ).AddDelimiterAnd( this.EnterChunkLocationY );
        if ( this.updatedRegionData == null ) outputBuffer.AddDelimiterAnd( '0' );
        else {
            outputBuffer.AddDelimiterAnd( this.updatedRegionData.Count );
            for ( int i = 0; i < this.updatedRegionData.Count; i++ ) {
                outputBuffer.AddDelimiter();
                this.updatedRegionData[i].SerializeTo( outputBuffer, true );
            }
        }

        // Only the entities are written here, with no separate location pair. The reader takes
        // each location from the entity's own deserialization.
        if ( this.PlayerControlledGameEntitiesInRequestedChunk == null ) outputBuffer.AddDelimiterAnd( '0' );
        else {
            outputBuffer.AddDelimiterAnd( this.PlayerControlledGameEntitiesInRequestedChunk.Count );
            for ( int i = 0; i < this.PlayerControlledGameEntitiesInRequestedChunk.Count; i++ ) {
                outputBuffer.AddDelimiter();
                this.PlayerControlledGameEntitiesInRequestedChunk[i].SerializeTo( outputBuffer, true );
            }
        }

        // A count, then entity, X and Y for each entry. The reader uses the explicit X and Y and
        // ignores the location the entity itself reports.
        if ( this.newlySpawnedEntities == null ) outputBuffer.AddDelimiterAnd( '0' );
        else {
            outputBuffer.AddDelimiterAnd( this.newlySpawnedEntities.Count );
            for ( int i = 0; i < this.newlySpawnedEntities.Count; i++ ) {
                outputBuffer.AddDelimiter();
                this.newlySpawnedEntities[i].SerializeTo( outputBuffer, true );
                ZenmevelPoint p = this.newlySpawnedEntityLocations[i];
                outputBuffer.AddDelimiterAnd( p.X ).AddDelimiterAnd( p.Y );
            }
        }

        outputBuffer.AddDelimiterAnd( this.ChargeLevel );


        if ( this.RequestedRegionInteriorData == null )
            outputBuffer.AddDelimiterAnd( false );
        else {
            outputBuffer.AddDelimiterAnd( true ).AddDelimiter();
            // The interior data goes only after a true flag, so the reader must check the bool
            // before reading it.
            this.RequestedRegionInteriorData.SerializeTo( outputBuffer, true, null );
        }

        // The same presence-flag pattern as above, for the chunk metadata.
        if ( this.RequestedChunkMetadata == null )
            outputBuffer.AddDelimiter().Add( false );
        else {
            outputBuffer.AddDelimiter().Add( true ).AddDelimiter();
            this.RequestedChunkMetadata.SerializeTo( outputBuffer );
        }

        if ( this.RequestedChunk == null )
            outputBuffer.AddDelimiterAnd( false );
        else {
            outputBuffer.AddDelimiterAnd( true );
            // The chunk goes into a buffer of its own. Its text is GZip-compressed and written as
            // one value.
            ZenmevelSerializationBuffer writeToThisBufferInstead = new ZenmevelSerializationBuffer();
            this.RequestedChunk.SerializeTo( writeToThisBufferInstead, true );
            outputBuffer.AddDelimiterAnd( Compressor.CompressStringGZip( writeToThisBufferInstead.ToString(), false ) );
        }

        // NPC descriptors, each followed by its recorded X and Y.
        if ( this.NewNPCs == null ) outputBuffer.AddDelimiterAnd( '0' );
        else {
            outputBuffer.AddDelimiterAnd( this.NewNPCs.Count );
            for ( int i = 0; i < this.NewNPCs.Count; i++ ) {
                outputBuffer.AddDelimiter();
                this.NewNPCs[i].SerializeTo( outputBuffer, true );
                ZenmevelPoint p = this.newlySpawnedNPCLocations[i];
                outputBuffer.AddDelimiterAnd( p.X ).AddDelimiterAnd( p.Y );
            }
        }

        // The count, then the ints in insertion order, so the replaying side's
        // GetGeneratedRandomInt sequence matches.
        if ( this.GeneratedRandomInts == null ) outputBuffer.AddDelimiterAnd( '0' );
        else {
            outputBuffer.AddDelimiterAnd( this.GeneratedRandomInts.Count );
            for ( int i = 0; i < this.GeneratedRandomInts.Count; i++ ) outputBuffer.AddDelimiterAnd( this.GeneratedRandomInts[i] );
        }

        outputBuffer.AddDelimiterAnd( this.TransitioningToChunkID );

        if ( this.NewDungeonMetadata == null ) outputBuffer.AddDelimiterAnd( false );
        else {
            outputBuffer.AddDelimiterAnd( true );
            outputBuffer.AddDelimiter();
            this.NewDungeonMetadata.SerializeTo( outputBuffer );
        }


        // Turn, world level and auto-target ID are always written, whatever their values.
        outputBuffer.AddDelimiterAnd( this.NewGameTurn ).AddDelimiterAnd( this.NewWorldLevel );
        outputBuffer.AddDelimiterAnd( this.AutoTargetedEntityID );

        // The optional tail: the perk is written only when not None, and feats only when the list
        // is non-empty. For example, a perk set with no feats gives an isInUse of PerkType alone,
        // and the reader then skips the feat section.
        if ( this.PerkType != PerkType.None ) {
            isInUse |= AbilityUseResultField.PerkType;
            outputBuffer.AddDelimiterAnd( (int)this.PerkType );
        }

        if ( this.FeatTypes != null && this.FeatTypes.Count > 0 ) {
            isInUse |= AbilityUseResultField.FeatType;
            outputBuffer.AddDelimiterAnd( this.FeatTypes.Count );
            for ( int i = 0; i < this.FeatTypes.Count; i++ )
                outputBuffer.AddDelimiterAnd( (int)this.FeatTypes[i] );
        }


        #region transfer temp serial buffer
        // The header flags go in first, then the finished payload is copied in raw, so the reader
        // can decode the flags before anything else.
        ExternalOutputBuffer.Add( (int)isInUse ).AddDelimiter();
        ExternalOutputBuffer.AddRaw( outputBuffer.ToString() );
        #endregion
    }

    /// <summary>
    /// Reads the header, then every field in SerializeTo's order. It sets the deserialization flag
    /// so that the setters and Add methods pass their write guards, and clears it at the end, which
    /// leaves the instance read-only.
    /// </summary>
    public static AbilityUseResult DeserializeFrom( AbilityTypeData TypeData,
                                                    ZenmevelDeserializationBuffer InputBuffer ) {
        AbilityUseResultField isInUse = (AbilityUseResultField)InputBuffer.ReadInt32();
        AbilityUseResult returnMe = new AbilityUseResult( false );
        returnMe.isInTheMiddleOfBeingDeserialized = true;

        // Assigned through the property, so the read-side game guard applies here as well.
        returnMe.ResultType = (AbilityUseResultType)InputBuffer.ReadInt32();

        returnMe.recordedDamageConsequence = RecordedDamageConsequence.DeserializeFrom( InputBuffer );

        returnMe.NumberOfPlayersNowInGame = InputBuffer.ReadInt32();

        int count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ ) {
            // The location the entity reports about itself is discarded; the X and Y pair written
            // after it is used instead.
            GameEntity entity = GameEntity.DeserializeFrom( InputBuffer, null, true, out ZenmevelPoint location, -1 );
            ZenmevelPoint location2 = ZenmevelPoint.Create(
                                                     InputBuffer.ReadInt32(), InputBuffer.ReadInt32() );
            returnMe.AddDroppedItemEntity( entity, location2 );
        }
        returnMe.RandomlySelectedItemDropType = (GameEntityType)InputBuffer.ReadInt32();

        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            returnMe.AddNewlyGeneratedItem( (GameEntityType)InputBuffer.ReadInt32() );

        returnMe.EnterChunkLocationX = InputBuffer.ReadInt32();
        returnMe.EnterChunkLocationY = InputBuffer.ReadInt32();
        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            returnMe.AddUpdatedRegion( Region.DeserializeFrom( InputBuffer, 60, true ) );

        // The list is created only when the count is positive, so an empty section leaves it null
        // and AddPlayerEntitiesToRequestedChunk returns early. Each location comes from the
        // entity's own out parameter.
        count = InputBuffer.ReadInt32();
        if ( count > 0 ) {
            returnMe.PlayerControlledGameEntitiesInRequestedChunk = new List<GameEntity>();
            returnMe.DoNotWriteDirectly_SpawningPlayerControlledGameEntitiesInRequestedChunkLocations =
                new List<ZenmevelPoint>();
            for ( int i = 0; i < count; i++ ) {
                returnMe.PlayerControlledGameEntitiesInRequestedChunk.Add( GameEntity.DeserializeFrom( InputBuffer, null, true,
                                                                                    out ZenmevelPoint p, -1 ) );
                returnMe.DoNotWriteDirectly_SpawningPlayerControlledGameEntitiesInRequestedChunkLocations.Add( p );
            }
        }

        // Fills the lists directly rather than through AddNewlySpawnedEntity, which would take
        // locations from CurrentLocation instead of from the stream.
        count = InputBuffer.ReadInt32();
        if ( count > 0 ) {
            returnMe.newlySpawnedEntities = new List<GameEntity>();
            returnMe.newlySpawnedEntityLocations = new List<ZenmevelPoint>();
            for ( int i = 0; i < count; i++ ) {
                returnMe.newlySpawnedEntities.Add( GameEntity.DeserializeFrom( InputBuffer, null, true, out ZenmevelPoint p,
                                                                               -1 ) );
                returnMe.newlySpawnedEntityLocations.Add( ZenmevelPoint.Create( InputBuffer.ReadInt32(),
                                                                             InputBuffer.ReadInt32() ) );
            }
        }

        returnMe.ChargeLevel = InputBuffer.ReadInt32();

        // Each optional object is read only when its preceding bool is true, mirroring the
        // presence flags written by SerializeTo.
        if ( InputBuffer.ReadBool() ) {
            returnMe.RequestedRegionInteriorData = RegionInteriorData.DeserializeFromNetwork( InputBuffer );
        }

        if ( InputBuffer.ReadBool() )
            returnMe.RequestedChunkMetadata = ChunkMetadata.DeserializeFrom( InputBuffer, 60 );

        if ( InputBuffer.ReadBool() )
            returnMe.RequestedChunk = Chunk.DeserializeFrom( InputBuffer, true, out int hackBytesUsedCount );

        // Bypasses AddNewlyCreatedNPC, which would read NPC.Entity.CurrentLocation. Here the spawn
        // point comes from the stream.
        count = InputBuffer.ReadInt32();
        if ( count > 0 ) {
            returnMe.NewNPCs = new List<NPCStateDescriptor>();
            returnMe.newlySpawnedNPCLocations = new List<ZenmevelPoint>();
            for ( int i = 0; i < count; i++ ) {
                NPCStateDescriptor npc = NPCStateDescriptor.DeserializeFrom( InputBuffer, 148, true, -1 );
                ZenmevelPoint location = ZenmevelPoint.Create(
                                                        InputBuffer.ReadInt32(), InputBuffer.ReadInt32() );
                returnMe.NewNPCs.Add( npc );
                returnMe.newlySpawnedNPCLocations.Add( location );
            }
        }

        // Rebuilt through AddGeneratedRandomInt, which passes the write guard because the
        // deserialization flag is still set.
        count = InputBuffer.ReadInt32();
        for ( int i = 0; i < count; i++ )
            returnMe.AddGeneratedRandomInt( InputBuffer.ReadInt32() );

        returnMe.TransitioningToChunkID = InputBuffer.ReadInt32();
        if ( InputBuffer.ReadBool() )
            returnMe.NewDungeonMetadata = DungeonMetadata.DeserializeFrom( InputBuffer, true, 60 );

        returnMe.NewGameTurn = InputBuffer.ReadInt32();
        returnMe.NewWorldLevel = InputBuffer.ReadInt32();
        returnMe.AutoTargetedEntityID = InputBuffer.ReadInt64();

        // The optional sections are read only when their header bits are set, perk before feats,
        // matching the order in which SerializeTo wrote them.
        if ( (isInUse & AbilityUseResultField.PerkType) != 0 )
            returnMe.PerkType = (PerkType)InputBuffer.ReadInt32();

        if ( (isInUse & AbilityUseResultField.FeatType) != 0 ) {
            count = InputBuffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                returnMe.AddFeatType( (FeatType)InputBuffer.ReadInt32() );
        }

        // Closes the write window. From here on, only a CreateNew instance can be changed.
        returnMe.isInTheMiddleOfBeingDeserialized = false;
        return returnMe;
    }
    #endregion

    #region Client Processing Utility
    /// <summary>
    ///     It's possible for things to get duplicated during the course of a (potentially long) client processing time, since
    ///     this can reference chunks etc
    /// </summary>
    public void CleanupAfterUse() {
        // The lists are cleared in place and the cursors are left as they are. With no drops left,
        // GetNextDroppedItemEntityOrNullIfLastEntity returns null. GetHasMoreNewlySpawnedEntities
        // returns false because the entity count drops to 0, even though the location list still
        // holds its entries.
        if ( this.DroppedItemEntities != null ) this.DroppedItemEntities.Clear();
        if ( this.newlySpawnedEntities != null ) this.newlySpawnedEntities.Clear();
        // With the chunk nulled, a later GetRequestedChunk returns null and does not run chunk
        // initialization again.
        if ( this.RequestedChunk != null ) this.RequestedChunk = null;
        if ( this.requestedChunkMetadata != null ) this.requestedChunkMetadata = null;
        // Only the list of player entities is cleared; the list of their spawn locations is kept.
        if ( this.PlayerControlledGameEntitiesInRequestedChunk != null )
            this.PlayerControlledGameEntitiesInRequestedChunk.Clear();
    }
    #endregion
}
