using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class GameEntity
{
    /// <summary>
    /// In the Entity Spawner window, we can create Map objects without a Chunk. This function supports that.
    /// </summary>
    public static GameEntity CreateNewPlayableEntityInNonChunkSpace( long EntityIDFromChunkOwner, GameEntityType Type, int WorldMapCoordinateX, int WorldMapCoordinateY )
    {
        // The ID must be positive: zero or a negative ID is written to an info file and then
        // thrown, so a caller never receives an entity with an invalid key.
        if ( EntityIDFromChunkOwner <= 0 )
        {
            Configuration.WriteToInfoFile( "NegativeOneInvestigation.txt", "In GameEntity::CreateNewOnWorldMap:" + EntityIDFromChunkOwner, true, 2097152 );
            throw new Exception( "In GameEntity::CreateNewOnWorldMap:" + EntityIDFromChunkOwner );
        }

        // A null chunk keeps the entity out of chunk space, so its position lives in
        // WorldMapLocationSim rather than in CurrentLocation.
        GameEntity toReturn = new GameEntity( EntityIDFromChunkOwner, Type, null );
        // The player sub data is created whatever Type is, so SerializeTo will later write section
        // 4 for this entity.
        toReturn.PlayerCharacterInstanceSubData = new GameEntityInstancePlayerCharacterSubData();
        toReturn.PlayerCharacterInstanceSubData.WorldMapLocationSim.X = WorldMapCoordinateX;
        toReturn.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y = WorldMapCoordinateY;

        // The non-isometric coordinates are derived from the isometric tile coordinates; they are
        // never serialized, and section 4 of DeserializeFrom recomputes them with the same call.
        toReturn.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim = Game.TranslateIsometricWorldMapTileCoordinatesToNonIsometricWorldMapCoordinates( ZenmevelPoint.Create( WorldMapCoordinateX, WorldMapCoordinateY ) );

        // The flag is set through SetIsOnWorldMap rather than by writing
        // IsOnWorldMap_DoNotSetDirectly.
        toReturn.SetIsOnWorldMap( true, false );

        // Post-processing runs last, after the sub data is in place, so name, dialogue and
        // portrait are rolled against the entity's final type.
        toReturn.CreateNewPostProcessing();

        return toReturn;
    }
    /// <summary>
    /// Creates a chunkless entity and always adds a new NPC descriptor for it; unlike
    /// AddNPCDataIfNotAlreadyHeld it neither looks up an existing descriptor nor checks GetCanBeNPC
    /// first.
    /// </summary>
    public static GameEntity CreateNewForAbstractSpace( long EntityIDFromChunkOwner, GameEntityType Type )
    {
        if ( EntityIDFromChunkOwner <= 0 )
        {
            Configuration.WriteToInfoFile( "NegativeOneInvestigation.txt", "In GameEntity::CreateNew:" + EntityIDFromChunkOwner, true, 2097152 );
            throw new Exception( "In GameEntity::CreateNew:" + EntityIDFromChunkOwner );
        }

        GameEntity result = new GameEntity( EntityIDFromChunkOwner, Type, null );
        
        // Stats and overriding level are set before the descriptor and the post-processing, so
        // both of those see the finished stats.
        result.SetStatsAndOverridingLevelIfNeeded();

        // The descriptor is keyed by the entity's PrimaryKeyID and linked back to the entity.
        NPCStateDescriptor npcDescr = NPCStateDescriptor.CreateBrandNew( result.PrimaryKeyID );
        npcDescr.Entity = result;
        World.Instance.NPCStateDescriptors.Add( npcDescr );
        // Marks the world dirty so that the added descriptor is written on the next save.
        Game.Instance.NeedToSaveWorldToDisk = true;
        
        // This must follow the Add above: the GetCanBeNPC(true, true, true) branch in
        // CreateNewPostProcessing only attaches ally data to a descriptor that
        // FindDescriptorForNPC can already find.
        result.CreateNewPostProcessing();


        return result;
    }

    /// <summary>
    /// This is for when we have a mid-sim creation event that might have resulted in this new NPC. If it doesn't already exist, 
    /// then we will just make one. If it already exists, we will just use that instead (to do things such as persist Visited across loads)
    /// </summary>
    public static void AddNPCDataIfNotAlreadyHeld( GameEntity Entity )
    {
        // A null entity is ignored without error.
        if ( Entity == null )
            return;

        // Only actors whose ActorSubData passes GetCanBeNPC(true, false, true) get a descriptor;
        // the category test short-circuits first, so ActorSubData is read only for actors.
        if ( Entity.TypeData.Category == GameEntityCategory.Actor && Entity.TypeData.ActorSubData.GetCanBeNPC( true, false, true ) )
        {
            // A descriptor found by primary key is kept as it is, and in that case the world is
            // not marked dirty.
            NPCStateDescriptor check = World.Instance.FindDescriptorForNPC( Entity.PrimaryKeyID );
            if ( check != null )
                return; //we already have it!

            //still here? then we don't have it, so actually make it
            check = NPCStateDescriptor.CreateBrandNew( Entity.PrimaryKeyID );
            check.Entity = Entity;
            // The new descriptor is linked to the entity, stored in the world, and the world is
            // flagged for saving, the same steps CreateNewForAbstractSpace takes.
            World.Instance.NPCStateDescriptors.Add( check );
            Game.Instance.NeedToSaveWorldToDisk = true;
        }
    }

    


    /// <summary>
    /// Rolls per-instance identity for a newly created entity: static objects get nothing, and
    /// actors get a name, dialogue type, possibly ally data and a portrait index. Every roll draws
    /// from Configuration.PermanentRandom, so the values depend on how many draws earlier calls
    /// have already taken from it.
    /// </summary>
    private void CreateNewPostProcessing()
    {
        switch ( this.TypeData.Category )
        {
            // Static objects need no per-instance rolls.
            case GameEntityCategory.StaticObject: break;
            case GameEntityCategory.Actor: 
            {
                // The name and dialogue block runs only when GetCanBeNPC(false, false, true) is
                // true; the portrait roll further down runs either way.
                if ( this.TypeData.ActorSubData.GetCanBeNPC( false, false, true ) )
                {
                    // Bosses keep their type's Name. Otherwise the name is a random first name
                    // alone, or first name + BaseSeparatorBetweenFirstAndLastName + last name; for
                    // example, first "A", separator " " and last "B" give "A B".
                    if ( this.TypeData.CollisionProfile.BossType != BossType.None )
                    {
                        this.CharacterInstanceSubData.CharacterName = this.TypeData.Name;
                    }
                    else if ( this.TypeData.ActorSubData.ShouldOnlyHaveFirstNames )
                    {
                        this.CharacterInstanceSubData.CharacterName = this.TypeData.ActorSubData.GetRandomFirstName();
                    }
                    else
                    {
                        this.CharacterInstanceSubData.CharacterName = this.TypeData.ActorSubData.GetRandomFirstName() + this.TypeData.ActorSubData.BaseSeparatorBetweenFirstAndLastName + this.TypeData.ActorSubData.GetRandomLastName();
                    }

                    // By default the dialogue choices come from the entity's current type.
                    DialogueType[] availableDialogueTypes = this.TypeData.ActorSubData.AvailableDialogueTypes;

                    // When a character has an untransformed type that differs from its final type,
                    // the dialogue set of the untransformed type is used instead, so the
                    // transformed form picks from the original character's choices.
                    if ( this.CharacterInstanceSubData.TypeAsUntransformedCharacter != GameEntityType.None &&
                         this.CharacterInstanceSubData.TypeAsUntransformedCharacter !=
                         this.TypeData.FinalType )
                    {
                        availableDialogueTypes = GameEntityTypeData.Lookup[(int)this.CharacterInstanceSubData.TypeAsUntransformedCharacter].ActorSubData.AvailableDialogueTypes;
                    }

                    // A null array leaves DialogueType unchanged; Next(0, Length) has an exclusive
                    // upper bound, so with 3 entries it returns index 0, 1 or 2.
                    if ( availableDialogueTypes != null )
                        this.CharacterInstanceSubData.DialogueType = availableDialogueTypes[Configuration.PermanentRandom.Next( 0, availableDialogueTypes.Length )];

                    // This stricter check only attaches ally data to a descriptor that already
                    // exists; no descriptor is created here, so the world-map path gets ally data
                    // only when a descriptor with this ID is already registered.
                    if ( this.TypeData.ActorSubData.GetCanBeNPC( true, true, true ) )
                    {
                        NPCStateDescriptor check = World.Instance.FindDescriptorForNPC( PrimaryKeyID );
                        if (check!=null)
                        {
                            // Existing ally data is kept, and new data is created only when it is
                            // missing.
                            if ( check.AllyData == null )
                                check.AllyData = new NPCAllyData( true, Configuration.PermanentRandom );
                        }
                    }
                }

                // The portrait is rolled for any actor that has character sub data, whether or not
                // the NPC block above ran.
                if ( this.CharacterInstanceSubData != null )
                {
                    // The index falls in [0, PortraitImages.Length), so with 4 images it is 0 to
                    // 3.
                    if ( this.TypeData.ActorSubData != null && this.TypeData.ActorSubData.PortraitImages != null )
                        this.CharacterInstanceSubData.PortraitIndex = Configuration.PermanentRandom.Next( 0, this.TypeData.ActorSubData.PortraitImages.Length );
                }
                
                break;
            }
        }
    }


    /// <summary>
    /// Reseeds workingRandom from the entity's ID, so the same ID always gives the same sequence of
    /// rolls.
    /// </summary>
    public void InitilializeWorkingRandomFromGameEntityID()
    {
        long innerVar = this.PrimaryKeyID;
        // The remainder keeps the value inside int range before the cast; for example ID
        // 2147483649 becomes 2. A negative ID would give a negative remainder, which still fits in
        // an int.
        innerVar = innerVar % System.Int32.MaxValue; //range limit

        workingRandom.ReinitializeWithSeed( (int)innerVar );
    }

    /// <summary>
    /// Rolls MaximumBaseScaleSim only when the type's scale range is not fixed at 1, the entity
    /// sits in a chunk that has metadata, and the dungeon node is neither of the two interior
    /// testing types; otherwise the value is left as it is.
    /// </summary>
    public void ProcedurallyApplyNonStatAllocations()
    {
        if ( (this.TypeData.MinimumScaleMultiplier < 1f ||
              this.TypeData.MaximumScaleMultiplier > 1f
              )
            &&
            this.CurrentChunk != null &&
            this.CurrentChunk.Metadata != null &&
            this.CurrentChunk.Metadata.DungeonNode.NodeType != DungeonNodeType.InteriorTesting1 && //do not apply to interior testing
            this.CurrentChunk.Metadata.DungeonNode.NodeType != DungeonNodeType.InteriorTesting2 )
        {
            // Reseeding just before the roll makes the result depend only on the ID and not on any
            // earlier use of workingRandom.
            this.InitilializeWorkingRandomFromGameEntityID();

            // The upper bound passed is the maximum plus 0.01; for a type with 0.8 and 1.2 the
            // call receives 0.8 and 1.21.
            this.MaximumBaseScaleSim = workingRandom.NextFloat( this.TypeData.MinimumScaleMultiplier, this.TypeData.MaximumScaleMultiplier + 0.01f );
        }
    }


    /// <summary>
    /// Writes the entity as a series of sections, each a delimiter, an int tag and that section's
    /// fields, and closes with tag -1. Optional sections are written only when their data is
    /// present, and DeserializeFrom handles their absence because it switches on tags.
    /// IsForSendingOverNetwork selects which disk-only or network-only fields are included, and the
    /// reader must be given the matching flag.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {

        // Section 1 must come first, with no leading delimiter: the reader creates the entity
        // there and every later case uses it, and the version written here gates field layouts in
        // later sections.
        Buffer.Add( 1 ).AddDelimiterAnd( GAME_ENTITY_SERIALIZATION_VERSION ).AddDelimiterAnd( (int)this.TypeData.FinalType ).AddDelimiterAnd( this.PrimaryKeyID ).AddDelimiterAnd(
            this.CurrentLocation.X ).AddDelimiterAnd( this.CurrentLocation.Y ).AddDelimiterAnd(
            this.CurrentScaleSim );

        // Section 2 carries stance and facing for actors only.
        if ( this.TypeData.Category == GameEntityCategory.Actor )
        {
            Buffer.AddDelimiterAnd( 2 ).AddDelimiterAnd( (int)this.ActorInstanceSubData.Stance ).AddDelimiterAnd( (int)this.ActorInstanceSubData.Facing );
        }

        // Section 3 is always written; lostStamina is floored to an int, so 12.7 is saved as 12
        // and read back as 12.
        Buffer.AddDelimiterAnd( 3 ).AddDelimiterAnd( Mathf.FloorToInt( this.lostStamina ) ).AddDelimiterAnd( this.OverridingAttackPower );

        // Section 4 exists only for player characters; the world-map coordinates are written, and
        // the non-isometric ones are recomputed on load.
        if ( this.PlayerCharacterInstanceSubData != null )
        {
            Buffer.AddDelimiterAnd( 4 ).AddDelimiterAnd( this.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly ).AddDelimiterAnd(
                this.PlayerCharacterInstanceSubData.WorldMapLocationSim.X ).AddDelimiterAnd( this.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y )
                .AddDelimiterAnd( this.PlayerCharacterInstanceSubData.RemainingSecondsOfPostDamageInvincibility );


            //not quite as smart a form as others, because cooldown count has to come first, but...
            Buffer.AddDelimiterAnd( ( this.ActorInstanceSubData.Cooldowns == null ? 0 : this.ActorInstanceSubData.Cooldowns.Count ) );
            // The count is written even when the list is null (as 0), because the reader always
            // reads a count here; each entry follows as a triple of type, highest remaining and
            // remaining until next clear.
            if ( this.ActorInstanceSubData.Cooldowns != null )
            {
                for ( int i = 0; i < this.ActorInstanceSubData.Cooldowns.Count; i++ )
                {
                    CooldownListEntry cled = this.ActorInstanceSubData.Cooldowns[i];
                    Buffer.AddDelimiterAnd( (int)cled.CooldownType ).AddDelimiterAnd( cled.HighestRemainingCooldownSinceLastClear )
                        .AddDelimiterAnd( cled.RemainingCooldownUntilNextClear );
                }
            }
            // Section 6 is nested after section 4's cooldowns and written only when interjections
            // are queued; this count-then-items layout is the one the reader uses for version 69
            // and later.
            if ( this.PlayerCharacterInstanceSubData.QueuedTextInterjections.Count > 0 )
            {
                Buffer.AddDelimiterAnd( 6 );
                Buffer.AddDelimiterAnd( this.PlayerCharacterInstanceSubData.QueuedTextInterjections.Count );
                for ( int i = 0; i < this.PlayerCharacterInstanceSubData.QueuedTextInterjections.Count; i++ )
                    this.PlayerCharacterInstanceSubData.QueuedTextInterjections[i].SerializeTo( Buffer );
            }

        }
        // Section 5 counts in a first pass with the same skip rule the second pass uses, so the
        // written count equals the number of entries that follow. For example, three conditions
        // with one marked IsNotSerializedToDisk give count 2 and two entries on disk, but count 3
        // over the network.
        if ( this.OngoingConditions != null && this.OngoingConditions.Count > 0 )
        {
            //dummy count to make mid-serialization removal of any data easier to extend safely
            int count = 0;
            for ( int i = 0; i < this.OngoingConditions.Count; i++ )
            {
                OngoingCondition cond = this.OngoingConditions[i];
                if ( !IsForSendingOverNetwork && cond.TypeData.IsNotSerializedToDisk )
                    continue; //skip
                count++;
            }
            Buffer.AddDelimiterAnd( 5 ).AddDelimiterAnd( count );
            for ( int i = 0; i < this.OngoingConditions.Count; i++ )
            {
                OngoingCondition cond = this.OngoingConditions[i];
                if ( !IsForSendingOverNetwork && cond.TypeData.IsNotSerializedToDisk )
                    continue; //skip
                // A delimiter separates the count or the previous condition from the fields
                // OngoingCondition.SerializeTo writes.
                Buffer.AddDelimiter();
                cond.SerializeTo( Buffer );
            }
        }
        // Section 8 is written only for a non-negative creator ID; when it is absent the reader
        // leaves the constructor's value in place.
        if ( this.CreatedByEntityWithID >= 0 )
        {
            Buffer.AddDelimiterAnd( 8 ).AddDelimiterAnd( this.CreatedByEntityWithID );
        }

        // Section 13 carries actor lifetime and spawn data; RemainingDistanceToLive is rounded
        // with Math.Round's default round-half-to-even, so 2.5 becomes 2 and 3.5 becomes 4.
        if ( this.TypeData.Category == GameEntityCategory.Actor )
        {
            Buffer.AddDelimiterAnd( 13 );
            Buffer.AddDelimiterAnd( this.ActorInstanceSubData.TimeToLive );
            Buffer.AddDelimiterAnd( this.ActorInstanceSubData.TimeLeftBeforeAppearing );
            Buffer.AddDelimiterAnd( (int)Math.Round( this.ActorInstanceSubData.RemainingDistanceToLive ) );

            // The order of these fields must match case 13 of DeserializeFrom, which reads the
            // time fields as ints for versions before 71 and as floats afterwards.
            Buffer.AddDelimiterAnd( this.ActorInstanceSubData.MessageToShow );
            Buffer.AddDelimiterAnd( this.ActorInstanceSubData.OverridingLevel );
            Buffer.AddDelimiterAnd( this.ActorInstanceSubData.SpawnedAtTileRow );
            Buffer.AddDelimiterAnd( this.ActorInstanceSubData.SpawnedAtTileCol );
            Buffer.AddDelimiterAnd( (int)this.ActorInstanceSubData.WallCrawlerFacing );

            // The reader takes these two fields only from versions 73 and 75 onward respectively.
            Buffer.AddDelimiterAnd( this.ActorInstanceSubData.ConcentrationBonusToThisSpell );
            Buffer.AddDelimiterAnd( this.ActorInstanceSubData.CaliberPercentModifierForThisSpell );
        }

        // Section 9 comes before section 10, so case 10's fallback roll sees a dialogue type that
        // was already loaded and only rolls when none was saved.
        if ( this.CharacterInstanceSubData != null )
        {
            if ( this.CharacterInstanceSubData.DialogueType != DialogueType.None )
            {
                Buffer.AddDelimiterAnd( 9 ).AddDelimiterAnd( (int)this.CharacterInstanceSubData.DialogueType );
            }
            Buffer.AddDelimiterAnd( 10 );
            Buffer.AddDelimiterAnd( this.CharacterInstanceSubData.CharacterName );
            Buffer.AddDelimiterAnd( this.CharacterInstanceSubData.PortraitIndex );
            Buffer.AddDelimiterAnd( (int)this.CharacterInstanceSubData.TypeAsUntransformedCharacter );
            Buffer.AddDelimiterAnd( this.CharacterInstanceSubData.RandomSeed );
            Buffer.AddDelimiterAnd( this.CharacterInstanceSubData.CurrentAmmo );
            Buffer.AddDelimiterAnd( this.CharacterInstanceSubData.MaxAmmo );
            Buffer.AddDelimiterAnd( this.CharacterInstanceSubData.CurrentConcentration );
            Buffer.AddDelimiterAnd( this.CharacterInstanceSubData.CurrentConcentrationCounter );

            // The chase table is disk-only: a count followed by ID/seconds pairs, with a null
            // table written as count 0, and the reader reads it only when it is not loading from
            // network.
            if ( !IsForSendingOverNetwork )
            {
                if ( this.CharacterInstanceSubData.RemainingSecondsToChaseWithoutLineOfSightByPlayerEntityID == null )
                    Buffer.AddDelimiterAnd( 0 );
                else
                {
                    Buffer.AddDelimiterAnd( this.CharacterInstanceSubData.RemainingSecondsToChaseWithoutLineOfSightByPlayerEntityID.GetPairCount() );
                    for ( int i = 0; i < this.CharacterInstanceSubData.RemainingSecondsToChaseWithoutLineOfSightByPlayerEntityID.GetPairCount(); i++ )
                    {
                        Buffer.AddDelimiterAnd( this.CharacterInstanceSubData.RemainingSecondsToChaseWithoutLineOfSightByPlayerEntityID.GetPairByIndex( i ).Key );
                        Buffer.AddDelimiterAnd( this.CharacterInstanceSubData.RemainingSecondsToChaseWithoutLineOfSightByPlayerEntityID.GetPairByIndex( i ).Value );
                    }
                }
            }

            // The fade-in timers are network-only and are read only when IsLoadingFromNetwork is
            // true.
            if ( IsForSendingOverNetwork )
            {
                Buffer.AddDelimiterAnd( this.CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn );
                Buffer.AddDelimiterAnd( this.CharacterInstanceSubData.HasBeenWaitingToFadeInFromMidSimSpawnFor );
            }
        }
        // Section 22 is written for actors on the network, and on disk only for actors that are
        // not player characters.
        if ( this.TypeData.Category == GameEntityCategory.Actor )
        {
            if ( IsForSendingOverNetwork || this.PlayerCharacterInstanceSubData == null )
            {//furthest displacement
                Buffer.AddDelimiterAnd( 22 );
                Buffer.AddDelimiterAnd( this.ActorInstanceSubData.TargetMovementDeltaX );
                Buffer.AddDelimiterAnd( this.ActorInstanceSubData.TargetMovementDeltaY );
            }
        }

        // Section 24 stores the linked parent's ID when a parent object exists, and otherwise any
        // pending ID; the reader only stores ParentEntityIDToFind, so either form comes back as an
        // ID still to be resolved.
        if ( this.ParentEntity != null )
        {
            Buffer.AddDelimiterAnd( 24 ).AddDelimiterAnd( this.ParentEntity.PrimaryKeyID );
        }
        else if ( this.ParentEntityIDToFind >= 0 )
        {
            Buffer.AddDelimiterAnd( 24 ).AddDelimiterAnd( this.ParentEntityIDToFind );
        }

        // Section 26 exists only for actor types with a non-zero sine displacement setting.
        if ( this.TypeData.Category == GameEntityCategory.Actor &&
            ( this.TypeData.ActorSubData.SineWaveDisplacementAtMaximumTimeToLive != 0 || this.TypeData.ActorSubData.AdditionalSineWaveDisplacementAtNoRemainingTimeToLive != 0 ) )
        {
            Buffer.AddDelimiterAnd( 26 );
            Buffer.AddDelimiterAnd( this.ActorInstanceSubData.OriginalDXForSineMovementCalculation );
            Buffer.AddDelimiterAnd( this.ActorInstanceSubData.OriginalDYForSineMovementCalculation );
        }

        // Section 27 is network-only and written only once SecondsSinceDeathByProcessedByServer is
        // non-negative.
        if ( IsForSendingOverNetwork && this.SecondsSinceDeathByProcessedByServer >= 0f )
        {
            Buffer.AddDelimiterAnd( 27 );
            Buffer.AddDelimiterAnd( this.SecondsSinceDeathByProcessedByServer );
            Buffer.AddDelimiterAnd( this.ToBeRemovedAfterShrinks );
            Buffer.AddDelimiterAnd( this.DoNotSetDirectly_ToBeRemovedNow );
        }
        
        //we leave this out of disk writes, so that it can't affect determinism
        if ( IsForSendingOverNetwork )
        {
            // Section 29 sends the behavior's precalculated index, which the reader turns back
            // into a behavior with SetCurrentAIBehaviorFromIndex.
            if ( this.ActorInstanceSubData != null && this.ActorInstanceSubData.aiCurrentBehavior != null )
            {
                Buffer.AddDelimiterAnd( 29 );
                Buffer.AddDelimiterAnd( this.ActorInstanceSubData.aiCurrentBehavior.PrecalculatedIndex );
            }
        }

        // Section 31 writes the projectile modifiers as their int enum values after a count, and
        // the reader replaces its list with them.
        if ( this.ActorInstanceSubData != null && this.ActorInstanceSubData.ProjectileModifiers != null && this.ActorInstanceSubData.ProjectileModifiers.Count > 0 )
        {
            Buffer.AddDelimiterAnd( 31 );
            Buffer.AddDelimiterAnd( this.ActorInstanceSubData.ProjectileModifiers.Count );
            for ( int i = 0; i < this.ActorInstanceSubData.ProjectileModifiers.Count; i++ )
                Buffer.AddDelimiterAnd( (int)this.ActorInstanceSubData.ProjectileModifiers[i] );
        }

        // Section 32 is written only when the message ID is not -1; for versions before 70 the
        // reader also expects the hit-ID list inside this section, while current data puts that
        // list in section 33.
        if ( this.CreatedByOriginalMessageID != -1 )
        {
            Buffer.AddDelimiterAnd( 32 );
            Buffer.AddDelimiterAnd( this.CreatedByOriginalMessageID );
        }
        // Section 33 is written only when at least one hit message ID is held.
        if ( this.HasAlreadyBeenHitByProjectileMessageIDs != null && this.HasAlreadyBeenHitByProjectileMessageIDs.Count > 0 )
        {
            Buffer.AddDelimiterAnd( 33 );
            Buffer.AddDelimiterAnd( this.HasAlreadyBeenHitByProjectileMessageIDs.Count );
            for ( int i = 0; i < this.HasAlreadyBeenHitByProjectileMessageIDs.Count; i++ )
                Buffer.AddDelimiterAnd( this.HasAlreadyBeenHitByProjectileMessageIDs[i] );
        }

        // The -1 terminator ends the reader's loop; anything written after it would not be
        // consumed by DeserializeFrom.
        Buffer.AddDelimiterAnd( -1 );
    }

    /// <summary>
    /// Reads tags in a loop until -1 and returns the entity built from them. Section 1 must come
    /// first, because it creates the entity and sets the version that later cases check. An unknown
    /// tag throws with a dump of the buffer, and GameVersionIfLoadingPlayerOrNPCFromDisk is passed
    /// only to condition deserialization.
    /// </summary>
    public static GameEntity DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, Chunk Chunk,
        bool IsLoadingFromNetwork, out ZenmevelPoint DeserializedRawLocation, int GameVersionIfLoadingPlayerOrNPCFromDisk )
    {
        // Stays 0 until section 1 is read, so any version check before that point takes the oldest
        // branch.
        int gameEntitySerializationVersion = 0;

        GameEntity toReturn = null;
        // With this local flag false, neither debug log call runs.
        bool debug = false;
        if ( debug ) ZenmevelDebugging.ZenmevelDebugLog( "starting:" + InputBuffer.DebugOnly_GetRemainingContentsAsSeparateString(), Verbosity.Silent );

        bool alreadyGotFinalLocation = false;
        // If no section 1 arrives before -1, the out location stays (0,0).
        DeserializedRawLocation = ZenmevelPoint.ZeroZeroPoint;
        while ( !alreadyGotFinalLocation ) //since it's all delimited, this only for the sake of single-type file definitions
        {
            // Each pass reads one tag and then exactly that section's fields.
            int partType = InputBuffer.ReadInt32();
            if ( debug ) ZenmevelDebugging.ZenmevelDebugLog( "partType:" + partType + ":" + InputBuffer.DebugOnly_GetRemainingContentsAsSeparateString(), Verbosity.Silent );
            switch ( partType )
            {
                // The terminator sets the flag that breaks the loop after the switch.
                case -1:
                    alreadyGotFinalLocation = true;
                    break;
                // The entity is constructed with the given chunk, which may be null.
                case 1: //key fields, like category, primary key ID, and location
                    {
                        gameEntitySerializationVersion = InputBuffer.ReadInt32();
                        GameEntityType fullTypeInt = (GameEntityType)InputBuffer.ReadInt32();
                        long primaryKeyID = InputBuffer.ReadInt64();
                        toReturn = new GameEntity( primaryKeyID, fullTypeInt, Chunk );
                        DeserializedRawLocation = ZenmevelPoint.Create( InputBuffer.ReadInt32(), InputBuffer.ReadInt32() );
                        toReturn.CurrentScaleSim = InputBuffer.ReadFloat();
                        // The location is applied, skipping collision, only when the entity has a
                        // chunk; the prior location is set to match so the entity does not seem to
                        // move from an older spot. Chunkless entities still get the position
                        // through DeserializedRawLocation.
                        if ( toReturn.CurrentChunk != null )
                        {
                            toReturn.SetCurrentLocation( DeserializedRawLocation, CollisionType.SkipCollision, true );
                            if ( toReturn.ActorInstanceSubData != null )
                            {
                                toReturn.ActorInstanceSubData.PriorLocation = toReturn.currentLocation;
                                toReturn.ActorInstanceSubData.PriorLocationF = toReturn.currentLocation.ToZenmevelDoublePoint();
                            }
                        }
                        //we don't do this anymore, lets just disable 
                        if ( toReturn.StaticObjectInstanceSubData != null )
                            toReturn.StaticObjectInstanceSubData.SkipAllFurtherCollisionsOfThisWithOthers = true;

                        break;
                    }
                case 2: //Actor data, like the stance
                    // Both ints are always consumed so the stream stays aligned, and the actor sub
                    // data is dropped again if the type has no ActorSubData.
                    if ( toReturn.ActorInstanceSubData == null )
                        toReturn.ActorInstanceSubData = new GameEntityInstanceActorSubData( toReturn );
                    toReturn.ActorInstanceSubData.Stance = (ActorImageStance)InputBuffer.ReadInt32();
                    toReturn.ActorInstanceSubData.SetFacing( (ActorFacingDirection)InputBuffer.ReadInt32(), true );
                    if ( toReturn.TypeData.ActorSubData == null )
                        toReturn.ActorInstanceSubData = null;
                    break;
                case 3:
                    //integer to avoid precision issues
                    toReturn.lostStamina = InputBuffer.ReadInt32();
                    toReturn.OverridingAttackPower = InputBuffer.ReadFloat();
                    break;
                case 4:
                    {
                        // The player sub data is created on demand; the cooldown part of this case
                        // also writes into ActorInstanceSubData.
                        if ( toReturn.PlayerCharacterInstanceSubData == null )
                            toReturn.PlayerCharacterInstanceSubData = new GameEntityInstancePlayerCharacterSubData();
                        toReturn.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly = InputBuffer.ReadBool();
                        toReturn.PlayerCharacterInstanceSubData.WorldMapLocationSim.X = InputBuffer.ReadInt32();
                        toReturn.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y = InputBuffer.ReadInt32();
                        toReturn.PlayerCharacterInstanceSubData.RemainingSecondsOfPostDamageInvincibility = InputBuffer.ReadFloat();

                        toReturn.PlayerCharacterInstanceSubData.WorldMapNonIsometricCoordinatesNonSim =
                            Game.TranslateIsometricWorldMapTileCoordinatesToNonIsometricWorldMapCoordinates(
                            ZenmevelPoint.Create( toReturn.PlayerCharacterInstanceSubData.WorldMapLocationSim.X,
                                        toReturn.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y ) );

                        int count = InputBuffer.ReadInt32(); //this had to come first for processing or to test for null
                        // The cooldown list is replaced with a fresh list even when the count is
                        // 0; each entry is created with 0 and then its two saved times are set.
                        toReturn.ActorInstanceSubData.Cooldowns = new List<CooldownListEntry>();
                        for ( int i = 0; i < count; i++ )
                        {
                            CooldownListEntry cled = CooldownListEntry.Create( (CooldownType)InputBuffer.ReadInt32(), 0f );
                            cled.HighestRemainingCooldownSinceLastClear = InputBuffer.ReadFloat();
                            cled.RemainingCooldownUntilNextClear = InputBuffer.ReadFloat();
                            toReturn.ActorInstanceSubData.Cooldowns.Add( cled );
                        }
                        
                        break;
                    }
                case 5: //ongoing conditions
                    {
                        // Clearing means a second section 5 would replace the conditions rather
                        // than add to them.
                        if ( toReturn.OngoingConditions == null )
                            toReturn.OngoingConditions = new List<OngoingCondition>();
                        toReturn.OngoingConditions.Clear();

                        int count = InputBuffer.ReadInt32();
                        for ( int i = 0; i < count; i++ )
                        {
                            OngoingCondition cond = OngoingCondition.DeserializeFrom( InputBuffer, gameEntitySerializationVersion, IsLoadingFromNetwork, GameVersionIfLoadingPlayerOrNPCFromDisk );
                            // Each condition is always read from the buffer, but it is kept only
                            // when ProcessConditionAddedLogic returns true.
                            if ( cond.ProcessConditionAddedLogic( toReturn ) )
                                toReturn.OngoingConditions.Add( cond );
                        }
                        break;
                    }
                case 6:
                    // Before version 69 section 6 held one interjection as type, text, header and
                    // image name with no count, and an empty or null image name gives no image;
                    // from 69 a count is followed by that many interjections.
                    if ( gameEntitySerializationVersion < 69 )
                    {
                        TextInterjectionType type = (TextInterjectionType)InputBuffer.ReadInt32();
                        string text = InputBuffer.ReadString();
                        string header = InputBuffer.ReadString();
                        string imageName = InputBuffer.ReadString();

                        GameImage image = null;
                        if ( imageName != "" && imageName != null )
                            image = Game.Instance.GetGameImage( imageName, TextureWrapMode.Clamp, true );
                        toReturn.PlayerCharacterInstanceSubData.QueuedTextInterjections.Add( QueuedTextInterjection.Create( type, text, header, image ) );
                    }
                    else
                    {
                        int queuedTextIJCount = InputBuffer.ReadInt32();
                        for ( int i = 0; i < queuedTextIJCount; i++ )
                            toReturn.PlayerCharacterInstanceSubData.QueuedTextInterjections.Add( QueuedTextInterjection.DeserializeFrom( InputBuffer, gameEntitySerializationVersion ) );
                    }
                    break;
                case 8: //CreatedByEntityWithID
                    toReturn.CreatedByEntityWithID = InputBuffer.ReadInt64();
                    break;
                // Section 9 is written before section 10, so this loaded value is what the
                // fallback at the end of case 10 tests.
                case 9:
                    toReturn.CharacterInstanceSubData.DialogueType = (DialogueType)InputBuffer.ReadInt32();
                    break;
                case 10:
                    // The character sub data is created if the constructor did not provide it.
                    if ( toReturn.CharacterInstanceSubData == null )
                        toReturn.CharacterInstanceSubData = new GameEntityInstanceCharacterSubData();
                    toReturn.CharacterInstanceSubData.CharacterName = InputBuffer.ReadString();
                    toReturn.CharacterInstanceSubData.PortraitIndex = InputBuffer.ReadInt32();
                    toReturn.CharacterInstanceSubData.TypeAsUntransformedCharacter = (GameEntityType)InputBuffer.ReadInt32();
                    toReturn.CharacterInstanceSubData.RandomSeed = InputBuffer.ReadInt32();
                    toReturn.CharacterInstanceSubData.CurrentAmmo = InputBuffer.ReadInt32();
                    toReturn.CharacterInstanceSubData.MaxAmmo = InputBuffer.ReadInt32();
                    // Older versions wrote two extra ints here that now belong to section 13, so
                    // they are read and discarded to keep alignment: version 71 skips both,
                    // version 72 skips only the wall-crawler value, and 73 and later skip neither.
                    if ( gameEntitySerializationVersion < 72 ) //message to show... but that isn't a character thing, it is an actor thing
                    {
                        InputBuffer.ReadInt32();
                    }
                    if ( gameEntitySerializationVersion < 73 )
                    {
                        //wall crawler facing... but that is also an actor thing, not character
                        InputBuffer.ReadInt32();
                    }
                    // The concentration fields exist in section 10 only from version 74.
                    if ( gameEntitySerializationVersion >= 74 )
                    {
                        toReturn.CharacterInstanceSubData.CurrentConcentration = InputBuffer.ReadInt32();
                        toReturn.CharacterInstanceSubData.CurrentConcentrationCounter = InputBuffer.ReadInt32();
                    }

                    // The chase table is read only from disk; a count of 0 leaves the lookup as
                    // the constructor made it.
                    if ( !IsLoadingFromNetwork )
                    {
                        int chaseCount = InputBuffer.ReadInt32();
                        if ( chaseCount > 0 )
                        {
                            toReturn.CharacterInstanceSubData.RemainingSecondsToChaseWithoutLineOfSightByPlayerEntityID = ZenmevelSparseLookup<long, float>.Create();
                            for ( int i = 0; i < chaseCount; i++ )
                                toReturn.CharacterInstanceSubData.RemainingSecondsToChaseWithoutLineOfSightByPlayerEntityID.AddPair( InputBuffer.ReadInt64(), InputBuffer.ReadFloat() );
                        }
                    }
                    // Network data carries the two fade-in timers in place of the chase table.
                    if ( IsLoadingFromNetwork )
                    {
                        toReturn.CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn = InputBuffer.ReadFloat();
                        toReturn.CharacterInstanceSubData.HasBeenWaitingToFadeInFromMidSimSpawnFor = InputBuffer.ReadFloat();
                    }



                    // The fallback roll uses the same dialogue-set choice as
                    // CreateNewPostProcessing and draws from PermanentRandom, so loading can
                    // change that random's later sequence.
                    if ( toReturn.TypeData.ActorSubData != null 
                        //if the monster never picked a dialogue type, try to assign something so that clients will show the person speaking text
                        //I.E. if you load an old monster who was seemingly never test type
                        //OR if you load an old monster from version 26 or previous
                        && ( toReturn.CharacterInstanceSubData.DialogueType == DialogueType.None || gameEntitySerializationVersion < 27 ) )
                    {
                        DialogueType[] availableDialogueTypes = toReturn.TypeData.ActorSubData.AvailableDialogueTypes;

                        if ( toReturn.CharacterInstanceSubData.TypeAsUntransformedCharacter != GameEntityType.None &&
                             toReturn.CharacterInstanceSubData.TypeAsUntransformedCharacter !=
                             toReturn.TypeData.FinalType )
                        {
                            availableDialogueTypes = GameEntityTypeData.Lookup[(int)toReturn.CharacterInstanceSubData.TypeAsUntransformedCharacter].ActorSubData.AvailableDialogueTypes;
                        }

                        if ( availableDialogueTypes != null )
                            toReturn.CharacterInstanceSubData.DialogueType = availableDialogueTypes[Configuration.PermanentRandom.Next( 0, availableDialogueTypes.Length )];
                    }
                    break;
                // Section 13 reads the times as ints before version 71 and as floats afterwards;
                // the remaining fields follow in the order SerializeTo writes them.
                case 13: //Actor spawn data
                    if ( gameEntitySerializationVersion < 71 )
                    {
                        toReturn.ActorInstanceSubData.TimeToLive = InputBuffer.ReadInt32();
                        toReturn.ActorInstanceSubData.TimeLeftBeforeAppearing = InputBuffer.ReadInt32();
                    }
                    else
                    {
                        toReturn.ActorInstanceSubData.TimeToLive = InputBuffer.ReadFloat();
                        toReturn.ActorInstanceSubData.TimeLeftBeforeAppearing = InputBuffer.ReadFloat();
                    }
                    toReturn.ActorInstanceSubData.RemainingDistanceToLive = InputBuffer.ReadInt32();
                    toReturn.ActorInstanceSubData.MessageToShow = InputBuffer.ReadString();
                    toReturn.ActorInstanceSubData.OverridingLevel = InputBuffer.ReadInt32();
                    toReturn.ActorInstanceSubData.SpawnedAtTileRow = InputBuffer.ReadInt32();
                    toReturn.ActorInstanceSubData.SpawnedAtTileCol = InputBuffer.ReadInt32();
                    toReturn.ActorInstanceSubData.WallCrawlerFacing = (WallCrawlerFacing)InputBuffer.ReadInt32();

                    // The concentration bonus is read from version 73 and the caliber modifier
                    // from version 75.
                    if ( gameEntitySerializationVersion >= 73 )
                        toReturn.ActorInstanceSubData.ConcentrationBonusToThisSpell = InputBuffer.ReadInt32();
                    if ( gameEntitySerializationVersion >= 75 )
                        toReturn.ActorInstanceSubData.CaliberPercentModifierForThisSpell = InputBuffer.ReadInt32();

                    break;
                case 22: //Process things for networking
                    // Section 22 restores the target movement deltas into ActorInstanceSubData.
                    toReturn.ActorInstanceSubData.TargetMovementDeltaX = InputBuffer.ReadFloat();
                    toReturn.ActorInstanceSubData.TargetMovementDeltaY = InputBuffer.ReadFloat();
                    break;
                case 24: //ParentEntityID
                    // Only the ID is stored; the parent object is not looked up here.
                    toReturn.ParentEntityIDToFind = InputBuffer.ReadInt64();
                    break;
                case 26: //OriginalDXForSineMovementCalculation
                    toReturn.ActorInstanceSubData.OriginalDXForSineMovementCalculation = InputBuffer.ReadFloat();
                    toReturn.ActorInstanceSubData.OriginalDYForSineMovementCalculation = InputBuffer.ReadFloat();
                    break;
                case 27:
                    // Section 27 is written only over the network, so disk loads keep the
                    // constructor's values.
                    toReturn.SecondsSinceDeathByProcessedByServer = InputBuffer.ReadFloat();
                    toReturn.ToBeRemovedAfterShrinks = InputBuffer.ReadBool();
                    toReturn.DoNotSetDirectly_ToBeRemovedNow = InputBuffer.ReadBool();
                    break;
                case 29: //Process things for networking
                    toReturn.SetCurrentAIBehaviorFromIndex( InputBuffer.ReadInt32() );
                    break;
                case 30:
                    {
                        //this used to be aiMeleePhase, but it's no longer precomputed and is entirely transient instead,
                        //which is a thing that got changed on the melee AI style, so that it'll work better in net games
                        //and I then removed it from precomputation because it'd falsely flag for determinism
                        int count = InputBuffer.ReadInt32();
                        // The values are consumed and discarded so that later tags stay aligned.
                        for ( int i = 0; i < count; i++ )
                            InputBuffer.ReadInt32();
                        break;
                    }

                case 31:
                    {
                        // Any existing modifier list is replaced, not added to.
                        toReturn.ActorInstanceSubData.ProjectileModifiers = new List<OngoingConditionType>();
                        int count = InputBuffer.ReadInt32();
                        for ( int i = 0; i < count; i++ )
                            toReturn.ActorInstanceSubData.ProjectileModifiers.Add( (OngoingConditionType)InputBuffer.ReadInt32() );
                        break;
                    }

                case 32:
                    toReturn.CreatedByOriginalMessageID = InputBuffer.ReadInt32();
                    // Versions before 70 stored the hit-ID list inside section 32; the list is
                    // created only when at least one ID is present.
                    if ( gameEntitySerializationVersion < 70 )
                    {
                        int count = InputBuffer.ReadInt32();
                        for ( int i = 0; i < count; i++ )
                        {
                            if ( toReturn.HasAlreadyBeenHitByProjectileMessageIDs == null )
                                toReturn.HasAlreadyBeenHitByProjectileMessageIDs = new List<long>();
                            toReturn.HasAlreadyBeenHitByProjectileMessageIDs.Add( InputBuffer.ReadInt64() );
                        }
                    }
                    break;
                case 33:
                    {
                        // Section 33 adds to the list, creating it only when the count is above 0.
                        int count = InputBuffer.ReadInt32();
                        for ( int i = 0; i < count; i++ )
                        {
                            if ( toReturn.HasAlreadyBeenHitByProjectileMessageIDs == null )
                                toReturn.HasAlreadyBeenHitByProjectileMessageIDs = new List<long>();
                            toReturn.HasAlreadyBeenHitByProjectileMessageIDs.Add( InputBuffer.ReadInt64() );
                        }
                        break;
                    }

                default:
                    // An unknown tag throws with both the remaining and the whole buffer contents,
                    // so every tag SerializeTo writes needs a case here.
                    throw new Exception( "GameEntity.DeserializeFrom: invalid sectionOrdinal: " + partType + " remainder of buffer:" + Environment.NewLine + InputBuffer.DebugOnly_GetRemainingContentsAsSeparateString() + Environment.NewLine + Environment.NewLine + "entire buffer:" + Environment.NewLine + InputBuffer.DebugOnly_GetInternalBuffer() );
            }

            if ( alreadyGotFinalLocation )
                break;
        }

        // The primary key is split into a stamp and an unstamped ID, and the world's last-ID entry
        // for that stamp is raised to this ID and never lowered.
        int stampOfRemoteGUID = World.Instance.GetStampFromGameEntityID( toReturn.PrimaryKeyID );
        long winAttempt = World.Instance.GetGameEntityIDWithoutStamp( toReturn.PrimaryKeyID );
        if ( winAttempt > World.Instance.GlobalLastGameEntityPrimaryKeyID[stampOfRemoteGUID] )
            World.Instance.GlobalLastGameEntityPrimaryKeyID[stampOfRemoteGUID] = winAttempt;

        
        // Images are preloaded only for player characters.
        if ( toReturn.PlayerCharacterInstanceSubData != null )
            toReturn.PreloadAllImages();

        // Stats are recomputed after every section has been read, so they see the loaded
        // overriding level and conditions.
        toReturn.SetStatsAndOverridingLevelIfNeeded();
        if ( !IsLoadingFromNetwork && ( toReturn.TypeData.Category != GameEntityCategory.Actor || toReturn.TypeData.ActorSubData.MonsterScale > 0 ) ) //Player actors, or SpacePad level impassables, or other non-actor types, should not heal when loading from the disk
        {
            // On these disk loads the players-logged-on high-water mark is reset, and stamina is
            // restored to its true maximum unless the type opts out; network loads keep stamina as
            // sent.
            toReturn.LargestNumberOfPlayersLoggedOnAtTheSameTime = 0;

            if ( !toReturn.TypeData.ShouldNotHealWhenDeserializingFromDisk )
                toReturn.SetStaminaToTrueMax();
        }

        if ( !IsLoadingFromNetwork && toReturn.TypeData.Category == GameEntityCategory.Actor )
        {
            //this is a serialized innter melee state, but we don't serialize it anymore because otherwise it can falsely flag for determinism problems when it still works fine
            //set this so that clients and servers will both run the logic
            toReturn.ActorInstanceSubData.aiNonMovementSettingMelee_MayDoCheckMoveUntilActuallyMoves = true;
        }
        return toReturn;
    }

    public void CreateFloatingTextForMinorEvent( string Text, Color Color, float MovementSpeedY )
    {
        // Overloads default to a 2-second lifetime and no vertical offset.
        CreateFloatingTextForMinorEvent( Text, Color, MovementSpeedY, 2f, 0 );
    }
    public void CreateFloatingTextForMinorEvent( string Text, Color Color, float MovementSpeedY, float TimeToLive )
    {
        CreateFloatingTextForMinorEvent( Text, Color, MovementSpeedY, TimeToLive, 0 );
    }

    public void CreateFloatingTextForMinorEvent( string Text, Color Color, float MovementSpeedY, float TimeToLive, float YOffset )
    {
        // Empty or null text, or an entity with no chunk, creates nothing, because the text is
        // stored in the chunk's NonSimFloatingTexts.
        if ( Text == "" || Text == null || this.CurrentChunk == null )
            return;
        NonSimFloatingText nsft = NonSimFloatingText.Create( Text, BitmapFontType.CasinoHandwriting, 12f, MovementSpeedY, TimeToLive, DrawLayer.PreGUI_IngameFloatingText );
        // The text is centered on the entity's center of mass, with YOffset added to y only.
        nsft.LocationCenter = this.CalculateCenterOfMass( 0 ).ToVector2();
        nsft.LocationCenter.y += YOffset;
        nsft.Color = Color;
        CurrentChunk.NonSimFloatingTexts.Add( nsft );
    }
    public void CreateFloatingTextForMinorEventAtWeakspot( string Text, Color Color, float MovementSpeedY, int WeakspotIndex )
    {
        // Forwards to the weakspot overload with a 2-second lifetime.
        CreateFloatingTextForMinorEventAtWeakspot( Text, Color, MovementSpeedY, 2f, WeakspotIndex );
    }
}
