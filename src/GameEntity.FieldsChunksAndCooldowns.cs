/*
 * Holds per-instance state for a game entity and the logic that keeps it attached to chunks,
 * answers whether it counts as absent, and tracks ability resend thresholds and cooldowns.
 * CreateNew validates the ID and calls the private constructor, which builds the category
 * sub-data, joins the chunk through SetCurrentChunk and adds starting conditions; CreateNew then
 * settles scale, location and NPC data. SetCurrentChunk detaches the entity from the old chunk's
 * list and ID map, runs local-player fades and text interjections, and attaches it to the new
 * chunk. Cooldowns and resend thresholds are timed lists: Start methods only ever lengthen
 * entries, and the Update methods count them down by GameDeltaTime and drop expired ones.
 */
using System.Collections.Generic;
using System;

public partial class GameEntity
{
    #region Variable Declarations

    #region Instance Data

    private float lostStamina = 0f;

    /// <summary>
    /// Stays -1 unless CreateNew is given a creator and the actor type does not set
    /// IsNeverConsideredCreatedByAnotherEntity; then it holds the creator's PrimaryKeyID.
    /// </summary>
    public long CreatedByEntityWithID = -1;

    /// <summary>
    /// Null until a condition is added; SetCurrentChunk checks for null before scanning it.
    /// </summary>
    public List<OngoingCondition> OngoingConditions = null;

    /// <summary>
    /// The constructor fills Actor sub-data for the Actor category and StaticObject sub-data for
    /// the StaticObject category. Many methods treat a null sub-data as meaning the entity is not
    /// of that kind.
    /// </summary>
    public GameEntityInstanceActorSubData ActorInstanceSubData = null;
    public GameEntityInstanceStaticObjectSubData StaticObjectInstanceSubData = null;
    /// <summary>
    /// Not assigned by the code in this file, but its presence is what the player-only branches of
    /// the chunk, visit-time and world-map methods test for.
    /// </summary>
    public GameEntityInstancePlayerCharacterSubData PlayerCharacterInstanceSubData = null;
    /// <summary>
    /// Created for actors whose type can be an NPC or has a MonsterScale above None.
    /// GetEffectiveMaxScaleSim falls back to the base maximum when it is null.
    /// </summary>
    public GameEntityInstanceCharacterSubData CharacterInstanceSubData = null;

    /// <summary>
    /// A value of zero or less makes the entity absent for several absentee types. CreateNew sets
    /// it from StartingScale and then applies the type's overrides.
    /// </summary>
    public float CurrentScaleSim = 1f;
    public float CurrentHeightOnlyScaleSim = 1f;
    public long ParentEntityIDToFind = -1L;
    /// <summary>
    /// Copied from CreateNew's CreatedByMessageID; -1 is its default.
    /// </summary>
    public int CreatedByOriginalMessageID = -1;
    public List<long> HasAlreadyBeenHitByProjectileMessageIDs = null;
    /// <summary>
    /// Negative means the server has not processed a death. Any value of zero or more makes the
    /// entity absent for full simulation, targeting, minimap and the less pessimistic simulation
    /// type.
    /// </summary>
    public float SecondsSinceDeathByProcessedByServer = -1f;
    public float CurrentLightIntensity = 0f;
    public float CurrentLightAmount = 0f;
    public bool HasBeenLitThisFrame = false;
    public bool HasAlreadyRunDeathShrapnelAbilitySim = false;
    public bool IsFlashingUp = false;
    public float FlashAmount = 0f;
    public float RemainingTimeToShowHealthBarSim = 0f;
    public int LastExtraOffsetY = 0;
    public float OverridingAttackPower = -1f;

    /// <summary>
    /// When true, the entity counts as absent for both collision absentee types and for targeting,
    /// regardless of anything else.
    /// </summary>
    public bool IsTestingGhostPlayer = false;
    /// <summary>
    /// Read and written only when there is no parent entity; otherwise the property forwards to the
    /// parent.
    /// </summary>
    private bool doNotSetDirectly_hasBeenDamagedByAnyPlayerSim = false;

    /// <summary>
    /// Only actors with a positive JumpAcceleration can jump, and an entity that can currently fly
    /// cannot. The flag is passed straight through to GetEffectiveCanFly.
    /// </summary>
    public bool GetEffectiveCanJump( bool IgnoreInstanceSpecificConsiderations )
    {
        if (this.TypeData.Category != GameEntityCategory.Actor)
            return false;
        if (this.TypeData.ActorSubData.JumpAcceleration <= 0f)
            return false;
        if (this.GetEffectiveCanFly(IgnoreInstanceSpecificConsiderations))
            return false;
        return true;
    }

    /// <summary>
    /// Returns the smaller of the base maximum and the cap from ongoing conditions. For example, a
    /// base of 1.5 with a condition cap of 1.2 gives 1.2, while a cap of 2 gives 1.5.
    /// </summary>
    public float GetEffectiveMaxScaleSim()
    {
        if (this.CharacterInstanceSubData == null)
            return this.MaximumBaseScaleSim;
        if (this.CharacterInstanceSubData.MaximumScaleSimFromOngoingConditions < this.MaximumBaseScaleSim)
            return this.CharacterInstanceSubData.MaximumScaleSimFromOngoingConditions;
        return this.MaximumBaseScaleSim;
    }

    /// <summary>
    /// Reads and writes go to ParentEntity whenever there is one, which recurses up the chain. The
    /// whole chain therefore shares a single value, stored on the topmost entity.
    /// </summary>
    public bool HasBeenDamagedByAnyPlayerSim
    {
        get
        {
            if (this.ParentEntity != null)
                return this.ParentEntity.HasBeenDamagedByAnyPlayerSim;
            return doNotSetDirectly_hasBeenDamagedByAnyPlayerSim;
        }
        set
        {
            if (this.ParentEntity != null)
                this.ParentEntity.HasBeenDamagedByAnyPlayerSim = value;
            else
                doNotSetDirectly_hasBeenDamagedByAnyPlayerSim = value;
        }
    }

    /// <summary>
    /// Order matters here. Dead or paused players and ghost test players are caught first, and can
    /// return true even for the wall-collision type that later returns false outright. Next, the
    /// per-type switch returns early for some types. Finally, the general removal, time, parent and
    /// death checks apply to every type that has not returned yet.
    /// </summary>
    public bool GetIsConsideredAbsentFromChunk( AbsenteeType AbsenteeType )
    {
        switch ( AbsenteeType )
        {
            case AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe:
            case AbsenteeType.CollisionsWhereIShouldNotGoThroughSolidWallsAndStuff:
            case AbsenteeType.FullSimulationChecking:
            case AbsenteeType.NewAbilityUse:
            case AbsenteeType.MostPessimisticForTargeting:
            case AbsenteeType.MostPessimisticForLighting:
            case AbsenteeType.MostPessimisticForMinimap:
                // Applies only to the listed types, so Display, ExistingAbilityCompletions and the
                // less pessimistic simulation type ignore player death and pause here.
                if (this.IsDeadPlayer)
                    return true;
                if (this.PlayerCharacterInstanceSubData != null)
                {
                    // A player character with no associated account is not treated as paused.
                    PlayerAccount account = this.GetAssociatedPlayerAccount();
                    if (account != null && account.IsThisPlayerPaused)
                        return true;
                }
                break;
        }

        switch (AbsenteeType)
        {
            case AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe:
            case AbsenteeType.CollisionsWhereIShouldNotGoThroughSolidWallsAndStuff:
            case AbsenteeType.MostPessimisticForTargeting:
                if (this.IsTestingGhostPlayer)
                    return true;
                break;
        }

        switch ( AbsenteeType )
        {
            case AbsenteeType.ExistingAbilityCompletions:
                //If you're absent you don't get to finish your abilities or respond to the statuses/collisions caused by your abilities. Affirmatively say that you do anyhow.
                return false;
            case AbsenteeType.CollisionsWhereIShouldNotGoThroughSolidWallsAndStuff:
                //We only allow the player controlled entity through solid wall collisions for now only for the sake of simplified math,
                //which avoids vector projections hopefully. Further reason to consider this paricularly special is because movement for players is still using the old way
                return false;
            case AbsenteeType.Display:
            {
                    // Only on a process other than the multiplayer server, after GameStart, and
                    // only for the entity the local account controls. Returning false here also
                    // skips every general check below, including pending removal and parent
                    // absence.
                    if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
                    {
                        if (Game.Instance.RunStatus != RunStatus.GameStart)
                        {
                            if (Game.Instance.LocalPlayerAccount != null)
                            {
                                if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this)
                                    return false;
                            }
                        }
                    }
                    //Allow local players to keep rendering while in their death animations

                    if ( DoPreemptiveFadeoutDueToDetectedDeath && this.CurrentScaleSim <= 0f )
                        return true;
                    // Breaking out means Display still goes through the general checks below.
                    break;
                }
            case AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe:
                //If the more permissive rules refuse entry here, the more restrictive rules should ALSO, to avoid double-processing. Note that none of the below are true
                //then, so no repeat.
                if ( DoPreemptiveFadeoutDueToDetectedDeath && this.CurrentScaleSim <= 0f )
                    return true;
                break;
            case AbsenteeType.FullSimulationChecking:
            case AbsenteeType.MostPessimisticForTargeting:
            case AbsenteeType.MostPessimisticForMinimap:
                // Any single death signal makes the entity absent here: a preemptive fadeout, a
                // scale shrunk to zero, or a death the server has processed.
                if ( DoPreemptiveFadeoutDueToDetectedDeath )
                    return true;
                if ( this.CurrentScaleSim <= 0f )
                    return true;
                if ( SecondsSinceDeathByProcessedByServer >= 0f )
                    return true;
                break;
            // Only a death the server has processed counts here; a local fadeout or zero scale
            // does not.
            case AbsenteeType.LessPessimisticForSimulationWaitsToHearFromServer:
                if ( SecondsSinceDeathByProcessedByServer >= 0f )
                    return true;
                break;
        }

        // The general checks from here on apply to every absentee type that did not return above.
        if (this.DoNotSetDirectly_ToBeRemovedNow || this.ToBeRemovedAfterShrinks)
            return true;

        if (this.IsPulledOutOfTime)
            return true;

        if (this.ActorInstanceSubData != null && this.ActorInstanceSubData.TimeLeftBeforeAppearing > 0)
            return true;

        // Uses the private parent field and recurses with the same absentee type, so absence
        // anywhere up the chain propagates down.
        if (this.parentEntity != null && this.parentEntity.GetIsConsideredAbsentFromChunk(AbsenteeType))
            return true;

        if ( DoPreemptiveStopSimAndRenderDueToDetectedDeath )
            return true;

        // Static objects flagged this way count as absent once their chunk's region is no longer
        // corrupted.
        if (TypeData.StaticObjectSubData != null &&
            TypeData.StaticObjectSubData.IsConsideredAbsentIfRegionIsPurified && 
            CurrentChunk != null && !CurrentChunk.Region.IsCorrupted)
            return true;

        return false;
    }

    /// <summary>
    /// Matches entries with GetIsSameAbilityAs, not by reference. A missing list means no threshold
    /// is active.
    /// </summary>
    public bool GetHasRemainingResendThresholdGreaterThanZero( Ability Ability )
    {
        if (ResendThresholds == null)
            return false;
        ResendThresholdEntry entry;
        for (int i = 0; i < ResendThresholds.Count; i++)
        {
            entry = ResendThresholds[i];
            if (entry.Ability.GetIsSameAbilityAs(Ability) &&
                entry.RemainingTimeUntilResendIsAllowed > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each entry is read into a local, decremented, and written back so the new value is stored.
    /// Expired entries are removed and i is stepped back so the entry that shifts into slot i is
    /// not skipped. For example, entries of 0.05 and 1.0 with a delta of 0.1: the first becomes
    /// -0.05 and is removed, and the second becomes 0.9.
    /// </summary>
    private void UpdateResendThresholds()
    {
        if (ResendThresholds == null)
            return;
        ResendThresholdEntry entry;
        for (int i = 0; i < ResendThresholds.Count; i++)
        {
            entry = ResendThresholds[i];
            entry.RemainingTimeUntilResendIsAllowed -= Game.Instance.GameDeltaTime;
            ResendThresholds[i] = entry;
            if (entry.RemainingTimeUntilResendIsAllowed <= 0)
            {
                ResendThresholds.RemoveAt(i);
                --i;
            }
        }
    }

    /// <summary>
    /// The list is created before the duration check, so a zero or negative duration still leaves
    /// an empty list but adds no entry.
    /// </summary>
    public void StartResendThresholdFor( Ability Ability )
    {
        if (ResendThresholds == null)
            ResendThresholds = new List<ResendThresholdEntry>();

        float duration = Ability.TypeData.ResendThresholdInSeconds;
        if (duration <= 0)
            return;

        ResendThresholdEntry entry;
        for (int i = 0; i < ResendThresholds.Count; i++)
        {
            entry = ResendThresholds[i];
            if (entry.Ability.GetIsSameAbilityAs(Ability))
            {
                // An existing threshold is only ever lengthened. An entry with 2s left stays at 2s
                // when a new 1.5s threshold starts.
                if (entry.RemainingTimeUntilResendIsAllowed < duration)
                {
                    entry.RemainingTimeUntilResendIsAllowed = duration;
                    ResendThresholds[i] = entry;
                }
                return;
            }
        }
        // Reached only when no matching entry exists; the local is reused to build the new entry.
        entry.Ability = Ability;
        entry.RemainingTimeUntilResendIsAllowed = duration;
        ResendThresholds.Add(entry);
    }

    /// <summary>
    /// Does nothing for an entity without a chunk. The chunk-removal hook runs before the entity
    /// leaves the chunk's list and ID map, and the existence-removal hook runs after.
    /// </summary>
    public void RemoveFromExistence()
    {
        if (this.CurrentChunk == null)
            return;
        this.PerformPreRemovalFromChunkLogic();
        this.CurrentChunk.GameEntities.Remove(this);
        if (this.CurrentChunk.GameEntitiesByID.ContainsKey(this.PrimaryKeyID))
            this.CurrentChunk.GameEntitiesByID.Remove(this.PrimaryKeyID);
        this.PerformPreRemovalFromExistenceLogic();
        this.CurrentRemovalData = null;
    }

    /// <summary>
    /// Passing the current chunk is a no-op. A null NewChunk detaches the entity without attaching
    /// it anywhere, and the local-player branch treats that as heading to the world map.
    /// </summary>
    public void SetCurrentChunk( Chunk NewChunk, bool UseCrossChunkFadesAndLoadingIfNeeded, bool FadeInOnly )
    {
        if (this.currentChunk == NewChunk)
            return;

        if (this.ActorInstanceSubData != null)
        {
            // Falling state and the StormDash and RideTheLightning conditions are cleared before
            // any detach work.
            this.ActorInstanceSubData.PointHasBeenFallingSince = -1;
            this.RemoveAnyInstancesOfCondition(OngoingConditionType.StormDash);
            this.RemoveAnyInstancesOfCondition(OngoingConditionType.RideTheLightning);
        }

        // The last partitioning point belongs to the old chunk, so it is reset to the zero point.
        this.lastSpatialPartitioningPoint = ZenmevelPoint.ZeroZeroPoint;

        if (this.currentChunk != null)
        {
            this.PerformPreRemovalFromChunkLogic();
            // A chunk flagged for dumping only raises an assertion failure; the move still goes
            // ahead.
            if (this.currentChunk.ShouldBeDumpedFromMemory)
                ZenmevelDebugging.ProcessAssertionFailure("SetCurrentChunk: currentChunk's ShouldBeDumpedFromMemory flag is set!");
            this.currentChunk.GameEntities.Remove(this);
            if (this.currentChunk.GameEntitiesByID.ContainsKey(this.PrimaryKeyID))
                this.currentChunk.GameEntitiesByID.Remove(this.PrimaryKeyID);
        }

        // Runs only for the locally controlled entity, off the multiplayer server, after
        // GameStart, and when the caller asks for fades. Queued effects that are not fading out
        // are dropped, so only fade-outs already under way survive before the fade into NewChunk
        // is queued.
        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
            Game.Instance.RunStatus != RunStatus.GameStart &&
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this &&
            UseCrossChunkFadesAndLoadingIfNeeded)
        {
            Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;
            for (int i = 0; i < Game.Instance.QueuedCrossChunkEffects.Count; i++)
            {
                if (!Game.Instance.QueuedCrossChunkEffects[i].IsFadingOut)
                {
                    Game.Instance.QueuedCrossChunkEffects.RemoveAt(i);
                    i--;
                }
            }
            Game.Instance.AddQueuedCrossChunkEffect(new CrossChunkEffect(NewChunk, false));

            if (NewChunk == null && this.PlayerCharacterInstanceSubData != null && this.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly)
            {
                // Shown only while the account has not yet encountered this interjection type, on
                // turn 1 with dispatches remaining.
                if (World.Instance.GameTurn == 1 && World.Instance.RemainingDispatches > 0 &&
                    !Game.Instance.LocalPlayerAccount.EncounteredOneTimeInterjectionTypes.Contains(TextInterjectionType.JustReachedWorldMap_Turn1_ConvertTileToClinic))
                {
                    QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.StartTextInterjection));
                    abilityUse.TextInterjectionType = TextInterjectionType.JustReachedWorldMap_Turn1_ConvertTileToClinic;
                    Game.Instance.QueueAbilityUse(abilityUse);
                }
            }

            if (NewChunk != null && NewChunk.Metadata != null)
            {
                // Entry statistics are skipped while the controlled entity is still in the
                // just-created-account intermediate state.
                if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TypeData.FinalType != GameEntityType.PlayerJustCreatedAccountIntermediateState)
                    StatisticSet.RecordChunkEntry(NewChunk.Metadata.DungeonNode.NodeType, NewChunk.Region.TypeData);

                // The room's own interjection, shown once per chunk where its type logs the visit.
                TextInterjectionType entering = NewChunk.Metadata.DungeonNode.GetTextInterjectionUponEntering(NewChunk);
                // When the interjection's type does not log visits, the chunk ID is never added,
                // so that interjection is queued again on every entry.
                if (entering != TextInterjectionType.None && !Game.Instance.LocalPlayerAccount.VisitedChunkIDs.Contains(NewChunk.ChunkPrimaryKeyID))
                {
                    if (TextInterjectionTypeData.Lookup[(int)entering].ShouldLogVisitedChunk)
                        Game.Instance.LocalPlayerAccount.VisitedChunkIDs.Add(NewChunk.ChunkPrimaryKeyID);
                    QueuedAbilityUse enteringUse = QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.StartTextInterjection));
                    enteringUse.TextInterjectionType = entering;
                    Game.Instance.QueueAbilityUse(enteringUse);
                }
            }
        }

        // Knockback and wind rates are zeroed so momentum from the old chunk does not carry over.
        // The visit time is recorded before the entity joins the list.
        if (NewChunk != null)
        {
            if (NewChunk.ShouldBeDumpedFromMemory)
                ZenmevelDebugging.ProcessAssertionFailure("SetCurrentChunk: NewChunk's ShouldBeDumpedFromMemory flag is set!");
            if (this.ActorInstanceSubData != null)
            {
                this.ActorInstanceSubData.WindblownRate = 0f;
                this.ActorInstanceSubData.KnockbackAngle = 0f;
                this.ActorInstanceSubData.KnockbackRate = 0f;
            }
            NewChunk.HasRunSimStepSinceLastSave = false;
            this.SetChunkLastVisitedTime(NewChunk);
            NewChunk.GameEntities.Add(this);
            // On a duplicate ID, the entity is still in GameEntities but is left out of
            // GameEntitiesByID, and an assertion failure is raised.
            if (NewChunk.GameEntitiesByID.ContainsKey(this.PrimaryKeyID))
                ZenmevelDebugging.ProcessAssertionFailure("Error in SetCurrentChunk: tried to add entity with ID that is already present! " + this.TypeData.FinalType + ":" + this.PrimaryKeyID);
            else
                NewChunk.GameEntitiesByID.Add(this.PrimaryKeyID, this);
            this.SetIsOnWorldMap(false, FadeInOnly);
        }

        // Any entity a player controls triggers a world save when its chunk changes.
        if (World.Instance.GetPlayerControllingEntity(this) != null)
            Game.Instance.NeedToSaveWorldToDisk = true;

        // Only non-null, non-empty dialogue is cleared.
        if (this.CharacterInstanceSubData != null &&
            this.CharacterInstanceSubData.CurrentDialogue.String != null &&
            this.CharacterInstanceSubData.CurrentDialogue.String != "")
            this.CharacterInstanceSubData.CurrentDialogue.String = null;

        // Assigned only after detach and attach, so the hooks and checks above still see the old
        // chunk in currentChunk.
        this.currentChunk = NewChunk;

        if (this.currentChunk != null &&
            Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
            Game.Instance.RunStatus != RunStatus.GameStart &&
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this)
        {
            this.currentChunk.PreloadChunkImages();
            this.PreloadAllImages();
        }

        // Called even when the new chunk is null.
        this.AddJustEnteredChunkInvincibilityIfPlayer(this.currentChunk);

        if (this.OngoingConditions != null)
        {
            OngoingCondition condition;
            // Walks backwards so RemoveAt does not shift entries that are still unvisited. Each
            // condition leaves the list before its cleanup runs.
            for (int i = this.OngoingConditions.Count - 1; i >= 0; i--)
            {
                condition = this.OngoingConditions[i];
                if (condition != null && condition.TypeData != null && condition.TypeData.EndsWhenSwitchingChunks)
                {
                    this.OngoingConditions.RemoveAt(i);
                    condition.PerformCleanupBeforeRemovalFromAffectedEntity(this);
                }
            }
        }
    }

    /// <summary>
    /// Only entities with player sub-data are affected, and they must also carry actor sub-data,
    /// because its movement fields are reset unconditionally.
    /// </summary>
    public void AddJustEnteredChunkInvincibilityIfPlayer( Chunk NewChunk )
    {
        if (this.PlayerCharacterInstanceSubData == null)
            return;

        this.ActorInstanceSubData.CurrentMovementRateX = 0f;
        this.ActorInstanceSubData.CurrentMovementRateY = 0f;
        this.ActorInstanceSubData.NumberOfJumpsUsed = 0;
        this.ActorInstanceSubData.TargetMovementDeltaY = 0f;
        this.ActorInstanceSubData.TargetMovementDeltaX = 0f;

        PlayerAccount account = this.GetAssociatedPlayerAccount();
        if (account == null)
            return;

        // On a multiplayer client no ability is used, whatever these checks find; only the
        // movement reset above applies there.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
        {
            if (Game.Instance.RunStatus == RunStatus.GameStart)
                return;
            if (account.PlayerPrimaryKeyID != Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID)
                return;
        }

        // Out of AI processing range of every player, the entity gains just-entered invincibility;
        // within range, the server-side removal ability is used instead. Both go through the path
        // that ignores resends and other usual checks.
        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerClient)
        {
            if (!this.CalculateIsWithinMaximumAIProcessingRangeOfAnyPlayer(true, false))
                this.TryToUseAbilityWhileIgnoringResendsAndAnyOtherNormalFactors(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.AddJustEnteredChunkInvincibility)));
            else
                this.TryToUseAbilityWhileIgnoringResendsAndAnyOtherNormalFactors(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.RemoveJustEnteredChunkInvincibilityFromPlayerEntityFromServer)));
        }
    }

    /// <summary>
    /// A time one day before now stands for "no known visit". It is returned for a null chunk, for
    /// entities failing the player and NPC-capability checks, and for chunks with no record.
    /// </summary>
    public DateTime GetChunkLastVisitedTime( Chunk C )
    {
        if (this.PlayerCharacterInstanceSubData == null || this.TypeData.ActorSubData == null ||
            !this.TypeData.ActorSubData.GetCanBeNPC(true, true, true) || C == null)
            return DateTime.Now.AddDays(-1d);

        int chunkID = C.ChunkPrimaryKeyID;
        Pair<int, DateTime> visit;
        for (int i = 0; i < this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes.Count; i++)
        {
            visit = this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes[i];
            if (visit.LeftItem == chunkID)
                return visit.RightItem;
        }
        return DateTime.Now.AddDays(-1d);
    }

    /// <summary>
    /// C must not be null, since its ID is read unconditionally; SetCurrentChunk only calls this
    /// with a non-null chunk.
    /// </summary>
    public void SetChunkLastVisitedTime( Chunk C )
    {
        if (this.PlayerCharacterInstanceSubData == null || this.TypeData.ActorSubData == null ||
            !this.TypeData.ActorSubData.GetCanBeNPC(true, true, true))
            return;

        int chunkID = C.ChunkPrimaryKeyID;
        Pair<int, DateTime> visit;
        for (int i = 0; i < this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes.Count; i++)
        {
            visit = this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes[i];
            // Prunes other chunks' entries older than 10 seconds. For example, after visits to A
            // at t and B at t+5, entering C at t+12 drops A (12s old), keeps B (7s old), and then
            // adds C.
            if (visit.LeftItem != chunkID && (DateTime.Now - visit.RightItem).TotalSeconds > 10d)
            {
                this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes.Count; i++)
        {
            visit = this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes[i];
            if (visit.LeftItem == chunkID)
            {
                visit.RightItem = DateTime.Now;
                // The pair is written back so the refreshed time is stored in the list.
                this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes[i] = visit;
                return;
            }
        }
        this.PlayerCharacterInstanceSubData.ChunkLastVisitedTimes.Add(Pair<int, DateTime>.Create(chunkID, DateTime.Now));
    }

    /// <summary>
    /// Entities without player sub-data are ignored. For the locally controlled entity going to the
    /// world map, queued effects that are not fading out are dropped and a fade to a null chunk is
    /// queued.
    /// </summary>
    public void SetIsOnWorldMap( bool ShouldGoToWorldMap, bool FadeInOnly )
    {
        if (this.PlayerCharacterInstanceSubData == null)
            return;

        this.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly = ShouldGoToWorldMap;

        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
            Game.Instance.RunStatus != RunStatus.GameStart &&
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this &&
            ShouldGoToWorldMap)
        {
            Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;
            for (int i = 0; i < Game.Instance.QueuedCrossChunkEffects.Count; i++)
            {
                if (!Game.Instance.QueuedCrossChunkEffects[i].IsFadingOut)
                {
                    Game.Instance.QueuedCrossChunkEffects.RemoveAt(i);
                    i--;
                }
            }
            Game.Instance.AddQueuedCrossChunkEffect(new CrossChunkEffect(null, false));
        }

        // Unlike the fade block, this has no RunStatus check, so during GameStart the unload flag
        // is still set.
        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this &&
            ShouldGoToWorldMap)
        {
            Game.Instance.ShouldUnloadImagesOnNextWorldMapLoad = true;
        }
    }

    /// <summary>
    /// True when the actor has any entry with time left that shares any cooldown type with this
    /// ability type. Missing type data, cooldown arrays or actor cooldown lists all give false.
    /// </summary>
    public bool GetIsStillOnCooldown( AbilityTypeData AbilityTypeData )
    {
        if (AbilityTypeData == null || AbilityTypeData.Cooldowns == null)
            return false;
        if (this.ActorInstanceSubData == null || this.ActorInstanceSubData.Cooldowns == null)
            return false;

        AbilityTypeCooldownEntry typeCooldown;
        CooldownListEntry cooldown;
        for (int i = 0; i < AbilityTypeData.Cooldowns.Length; i++)
        {
            typeCooldown = AbilityTypeData.Cooldowns[i];
            for (int j = 0; j < this.ActorInstanceSubData.Cooldowns.Count; j++)
            {
                cooldown = this.ActorInstanceSubData.Cooldowns[j];
                if (cooldown.CooldownType == typeCooldown.CooldownType && cooldown.RemainingCooldownUntilNextClear > 0f)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Decided by the entry with the most remaining time; no matching entry means not on cooldown.
    /// </summary>
    public bool GetIsStillOnCooldown( Ability BaseAbility )
    {
        CooldownListEntry cooldown = this.GetMostSignificantCooldownEntry(BaseAbility);
        if (cooldown == null)
            return false;
        return cooldown.RemainingCooldownUntilNextClear > 0f;
    }

    /// <summary>
    /// Gives the fraction of the cooldown still remaining. An entry started at 4s with 1s left
    /// gives 0.25. It returns 1 when there is no cooldown data or no matching entry.
    /// </summary>
    public float GetCooldownPercentageFor( Ability BaseAbility )
    {
        if (this.ActorInstanceSubData == null || this.ActorInstanceSubData.Cooldowns == null)
            return 1f;
        CooldownListEntry cooldown = this.GetMostSignificantCooldownEntry(BaseAbility);
        if (cooldown != null)
            return cooldown.RemainingCooldownUntilNextClear / cooldown.HighestRemainingCooldownSinceLastClear;
        return 1f;
    }

    /// <summary>
    /// Among the actor's entries whose type matches any of the ability's cooldown types, keeps the
    /// one with the most time left. For example, matches at 0.5s and 2s return the 2s entry.
    /// Abilities flagged to skip cooldown checks always get null.
    /// </summary>
    public CooldownListEntry GetMostSignificantCooldownEntry( Ability BaseAbility )
    {
        if (this.ActorInstanceSubData == null || this.ActorInstanceSubData.Cooldowns == null)
            return null;
        if (BaseAbility.TypeData.ExplcitlyDoesNotCheckCooldowns)
            return null;

        CooldownListEntry mostSignificant = null;
        AbilityTypeCooldownEntry typeCooldown;
        CooldownListEntry cooldown;
        for (int i = 0; i < BaseAbility.TypeData.Cooldowns.Length; i++)
        {
            typeCooldown = BaseAbility.TypeData.Cooldowns[i];
            for (int j = 0; j < this.ActorInstanceSubData.Cooldowns.Count; j++)
            {
                cooldown = this.ActorInstanceSubData.Cooldowns[j];
                if (cooldown.CooldownType == typeCooldown.CooldownType)
                {
                    if (mostSignificant == null || mostSignificant.RemainingCooldownUntilNextClear < cooldown.RemainingCooldownUntilNextClear)
                        mostSignificant = cooldown;
                }
            }
        }
        return mostSignificant;
    }

    /// <summary>
    /// Same count-down pattern as the resend thresholds: each entry is written back, and any at
    /// zero or below is removed, with i stepped back. After an update, every remaining entry has
    /// positive time left.
    /// </summary>
    public void UpdateCooldowns()
    {
        if (this.ActorInstanceSubData == null || this.ActorInstanceSubData.Cooldowns == null)
            return;
        CooldownListEntry cooldown;
        for (int i = 0; i < this.ActorInstanceSubData.Cooldowns.Count; i++)
        {
            cooldown = this.ActorInstanceSubData.Cooldowns[i];
            cooldown.RemainingCooldownUntilNextClear -= Game.Instance.GameDeltaTime;
            this.ActorInstanceSubData.Cooldowns[i] = cooldown;
            if (cooldown.RemainingCooldownUntilNextClear <= 0f)
            {
                this.ActorInstanceSubData.Cooldowns.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// The list is created before the skip flag is checked, so skipped abilities still leave an
    /// empty list. Each cooldown type of the ability gets its own effective length, scaled by
    /// CooldownMultiplier; types whose effective length is zero or less are not started.
    /// </summary>
    public void StartCooldownFor( Ability Ability, float CooldownMultiplier )
    {
        if (this.ActorInstanceSubData == null)
            return;
        if (this.ActorInstanceSubData.Cooldowns == null)
            this.ActorInstanceSubData.Cooldowns = new List<CooldownListEntry>();
        if (Ability.TypeData.ExplcitlyDoesNotCheckCooldowns)
            return;

        float effectiveCooldown;
        AbilityTypeCooldownEntry typeCooldown;
        for (int i = 0; i < Ability.TypeData.Cooldowns.Length; i++)
        {
            typeCooldown = Ability.TypeData.Cooldowns[i];
            effectiveCooldown = typeCooldown.GetEffectiveCooldownFor(this, Ability.TypeData, Ability.Modifiers);
            if (effectiveCooldown > 0f)
                this.StartCooldownFor(typeCooldown.CooldownType, effectiveCooldown * CooldownMultiplier, Ability.TypeData.CooldownDifficultyEffectiveness);
        }
    }

    /// <summary>
    /// Requires actor sub-data with a non-null Cooldowns list, which the Ability overload ensures.
    /// For entities whose type cannot be an NPC, the length is scaled by a per-difficulty factor
    /// times CooldownDifficultyEffectiveness. For example, a 2s cooldown on Hero with an
    /// effectiveness of 0.4 gives 2 * 2.5 * 0.4 = 2s. Difficulties not listed leave the length
    /// unchanged.
    /// </summary>
    public void StartCooldownFor( CooldownType CooldownType, float CooldownLength, float CooldownDifficultyEffectiveness )
    {
        bool isNPC = this.TypeData.ActorSubData != null && this.TypeData.ActorSubData.GetCanBeNPC(true, true, true);
        if (!isNPC)
        {
            switch (World.Instance.CurrentCombatDifficulty)
            {
                case CombatDifficultyLevel.d1_Featherweight:
                    CooldownLength *= 5.5f * CooldownDifficultyEffectiveness;
                    break;
                case CombatDifficultyLevel.d2_Apprentice:
                    CooldownLength *= 4.5f * CooldownDifficultyEffectiveness;
                    break;
                case CombatDifficultyLevel.d3_Adept:
                    CooldownLength *= 3.5f * CooldownDifficultyEffectiveness;
                    break;
                case CombatDifficultyLevel.d4_Skilled:
                    CooldownLength *= 3f * CooldownDifficultyEffectiveness;
                    break;
                case CombatDifficultyLevel.d5_Hero:
                    CooldownLength *= 2.5f * CooldownDifficultyEffectiveness;
                    break;
                case CombatDifficultyLevel.d6_MasterHero:
                    CooldownLength *= 2f * CooldownDifficultyEffectiveness;
                    break;
                case CombatDifficultyLevel.d7_TheChosenOne:
                    CooldownLength *= 1.5f * CooldownDifficultyEffectiveness;
                    break;
            }
        }

        // An existing entry of the same type is only lengthened, never shortened.
        // HighestRemainingCooldownSinceLastClear rises with it, so GetCooldownPercentageFor stays
        // at or below 1.
        bool foundExisting = false;
        CooldownListEntry cooldown;
        for (int i = 0; i < this.ActorInstanceSubData.Cooldowns.Count; i++)
        {
            cooldown = this.ActorInstanceSubData.Cooldowns[i];
            if (cooldown.CooldownType == CooldownType)
            {
                if (cooldown.RemainingCooldownUntilNextClear < CooldownLength)
                {
                    cooldown.RemainingCooldownUntilNextClear = CooldownLength;
                    if (cooldown.HighestRemainingCooldownSinceLastClear < CooldownLength)
                        cooldown.HighestRemainingCooldownSinceLastClear = CooldownLength;
                }
                foundExisting = true;
            }
        }
        if (!foundExisting)
            this.ActorInstanceSubData.Cooldowns.Add(CooldownListEntry.Create(CooldownType, CooldownLength));
    }

    /// <summary>
    /// Non-actors get -1; actors get their type's StartingTimeToLive.
    /// </summary>
    public float CalculateStartingTimeToLive( Chunk ForChunk )
    {
        if (this.TypeData.ActorSubData == null)
            return -1f;
        return this.TypeData.ActorSubData.StartingTimeToLive;
    }

    #endregion

    #region Nonserializable

    /// <summary>
    /// The base cap used by GetEffectiveMaxScaleSim.
    /// </summary>
    public float MaximumBaseScaleSim = 1f;
    /// <summary>
    /// Read-only; the chunk changes only through SetCurrentChunk.
    /// </summary>
    public Chunk CurrentChunk => this.currentChunk;
    private Chunk currentChunk = null;
    public List<Tile> TilesUnderCollisionFootprint = null;
    public Tile TileBeingStoodJustOver = null;
    public RemovalData CurrentRemovalData = null;


    private EntitySimulationProcessRole calculatedEntitySimulationProcessRole = EntitySimulationProcessRole.NotYetComputed;


    /// <summary>
    /// Either removal flag makes the entity absent for every type that reaches the general checks.
    /// </summary>
    public bool DoNotSetDirectly_ToBeRemovedNow = false;

    public bool ToBeRemovedAfterShrinks = false;

    #region Absentee Types
    /// <summary>
    /// These three flags feed GetIsConsideredAbsentFromChunk. The stop-sim-and-render flag applies
    /// to every type that reaches the general checks, while the fadeout flag matters only for
    /// specific types.
    /// </summary>
    public bool IsPulledOutOfTime = false;
    public bool DoPreemptiveFadeoutDueToDetectedDeath = false;
    public bool DoPreemptiveStopSimAndRenderDueToDetectedDeath = false;
    private int LastEntityToEntityCollisionCheckCycleNonSim = -1;
    public int LastChunkToEntityCollisionCheckCycleNonSim = -1;

    public List<float> PerFrameNonSimEffectSpawningProfileAccumulatedSeconds = null;

    #endregion

    public string WarningText = null;
    public string DebugText = null;
    public ZenmevelRectangle DebugLastMeleeCollisionRectangle = ZenmevelRectangle.AllZerosInstance;
    public int LargestNumberOfPlayersLoggedOnAtTheSameTime = 0;
    public List<GameEntity> ChildEntities = null;
    private GameEntity parentEntity = null;
    public float AdditionalRotationDegrees = 0f;
    public float RotationSpeed = 0f;

    public float SecondsSinceLastAutomaticFloatingTextEmission = 1000f;

    public float RemainingFreezeAndShakeTime = 0f;

    /// <summary>
    /// Created on first use by StartResendThresholdFor.
    /// </summary>
    private List<ResendThresholdEntry> ResendThresholds = null;

    public float TimeOnscreenUntilNextIntermittentSoundEffectNonSim = 10000f;
    private ZenmevelPoint lastSpatialPartitioningPoint = ZenmevelPoint.ZeroZeroPoint;

    public CollisionType nextCollisionType = CollisionType.SkipCollision;
    public bool hasPendingCollisionCheck = false;
    private bool hasEverRunOngoingConditionsCheck = false;

    public float TimeSinceLastDamagePopup = 5f; 
    public float TimeSinceLastDamageOrHealthAdded = 5f; 
    public float AmountOfDamageAccumulatedSinceLastDamagePopup = 0f; 
    public float AmountOfHealingAccumulatedSinceLastDamagePopup = 0f; 
    #endregion

    #endregion

    #region Method Definitions
    /// <summary>
    /// Private; entities are built through CreateNew. The type data is looked up by the enum's
    /// integer value.
    /// </summary>
    private GameEntity(long PrimaryKeyID, GameEntityType Type, Chunk Chunk)
    {
        this.PrimaryKeyID = PrimaryKeyID;
        this.TypeData = GameEntityTypeData.Lookup[(int) Type];

        #region Initialization of Special Data

        switch (this.TypeData.Category)
        {
            case GameEntityCategory.Actor:
                this.ActorInstanceSubData = new GameEntityInstanceActorSubData(this);
                // Character sub-data is created for types that can be an NPC under the all-false
                // check, or that have a monster scale.
                if (TypeData.ActorSubData.GetCanBeNPC(false, false, false) || TypeData.ActorSubData.MonsterScale > MonsterScale.None)
                    CharacterInstanceSubData = new GameEntityInstanceCharacterSubData();

                if (TypeData.ActorSubData.StartingTimeToLive > 0)
                    this.ActorInstanceSubData.TimeToLive = CalculateStartingTimeToLive(Chunk); 
                if (TypeData.ActorSubData.StartingRemainingDistanceToLive > 0)
                    this.ActorInstanceSubData.RemainingDistanceToLive = TypeData.ActorSubData.StartingRemainingDistanceToLive;

                if (TypeData.ActorSubData.StartingOutIsJumpDisabled)
                {
                    this.ActorInstanceSubData.ElapsedJumpTimeThisJump = 1000f;
                }
                break;
            case GameEntityCategory.StaticObject:
                this.StaticObjectInstanceSubData = new GameEntityInstanceStaticObjectSubData(this);
                break;
        }

        #endregion

        // The entity joins its chunk here, without fades, before CreateNew sets its creator, scale
        // or location. SetCurrentChunk therefore sees the default scale of 1.
        if (Chunk != null)
            this.SetCurrentChunk(Chunk, false, false);

        if (this.TypeData.StartingConditions != null)
        { 
            // Each starting condition from the type data goes through CreateCloneOf before being
            // added.
            for (int i = 0; i < this.TypeData.StartingConditions.Count; i++)
                this.AddOngoingCondition(OngoingCondition.CreateCloneOf(this.TypeData.StartingConditions[i]));
        }

    }

    #region Initialization
    /// <summary>
    /// IDs of zero or less are logged and then thrown as an exception. The steps run in a fixed
    /// order: construct and join the chunk, record the creator, resolve scale, place with
    /// collision, add NPC data, post-process, then apply the final scale override.
    /// </summary>
    public static GameEntity CreateNew(long EntityIDFromChunkOwner, GameEntityType Type, ZenmevelPoint Location, float StartingScale, GameEntity CreatedBy, Chunk Chunk, CreationCollision CreationCollision, int CreatedByMessageID)
    {
        if ( EntityIDFromChunkOwner <= 0L )
        {
            Configuration.WriteToInfoFile("NegativeOneInvestigation.txt", "In GameEntity::CreateNew:" + EntityIDFromChunkOwner, true, 2097152);
            throw new Exception("In GameEntity::CreateNew:" + EntityIDFromChunkOwner);
        }
        GameEntity entity = new GameEntity(EntityIDFromChunkOwner, Type, Chunk);

        if (CreatedBy != null && (entity.TypeData.ActorSubData == null || !entity.TypeData.ActorSubData.IsNeverConsideredCreatedByAnotherEntity) )
        {
            entity.CreatedByEntityWithID = CreatedBy.PrimaryKeyID;
        }
        entity.CreatedByOriginalMessageID = CreatedByMessageID;

        #region Initial Scale

        // Scale resolution works like this: StartingScale 1 with a creator and a created-by scale
        // of 0.3 becomes 0.3. Spell actors and full-size types then reset it to 1.
        entity.CurrentScaleSim = StartingScale;
        if (CreatedBy != null)
        {
            if (entity.TypeData.StartingScaleWhenCreatedByNotNull < entity.CurrentScaleSim)
                entity.CurrentScaleSim = entity.TypeData.StartingScaleWhenCreatedByNotNull;
        }

        if (entity.TypeData.CollisionProfile.IsSpellActorForCollisions)
            entity.CurrentScaleSim = 1f;

        if (entity.TypeData.OverridesStartingScaleAndAlwaysStartsFullSized)
            entity.CurrentScaleSim = 1f;

        #endregion

        // Collision is skipped when the caller says it was already tested or the type skips all
        // collisions on creation; otherwise the type's starting world collision type is used.
        entity.SetCurrentLocation(Location, 
            (CreationCollision == CreationCollision.SkipBecauseAlreadyTested ? CollisionType.SkipCollision : 
                (entity.TypeData.SkipsAllCollisionsWhenCreatedOnly ? CollisionType.SkipCollision : entity.TypeData.WithWorldStartingCollisionType)), 
            true);

        AddNPCDataIfNotAlreadyHeld(entity);
        entity.CreateNewPostProcessing();

        // Applied after post-processing, so a non-negative value here overrides every earlier
        // scale decision.
        if (entity.TypeData.StartingScaleRegardlessOfCreatedBy >= 0)
            entity.CurrentScaleSim = entity.TypeData.StartingScaleRegardlessOfCreatedBy;

        return entity;
    }


    #endregion
    #endregion
}
