/*
 * Carries out a queued ability use, either in the process that generates its result or in a
 * process that plays that result back, which Result.IsBeingGeneratedByThisProcess tells apart.
 * TryExecuteInner sends each specially handled ability type to a case or helper and passes every
 * other type first to TryExecuteInner_PlayerCharacterAbility and then to
 * Helper_ExecuteFromTypeData. The generating process makes the choices (spawn points, spawned
 * entities, world snapshots) and records them in Result, and playback reads them back so every
 * process ends up in the same state. Chunk transitions return DeferExecution until HasFadedOut
 * reports the fade is done, so the same use is run again on a later pass. Melee sweeps share the
 * static workingMeleeTargets list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Ability
{
    /// <summary>
    /// Carries out the ability for the process that generates its result and for every process
    /// that plays it back. Abilities with their own handling are listed below; every other ability
    /// does what its data says: one with a related entity type (a shot, a summon) spawns that entity
    /// aimed at the target, one used on a target hits it with the standard damage and conditions,
    /// one with a related ongoing condition puts that condition on its user.
    /// </summary>
    private AbilityUseResultType TryExecuteInner( GameEntity UsingEntity, GameEntity TargetEntity, QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result )
    {
        // Every case in this switch returns, so a type handled here never reaches the
        // player-character or type-data handling after the switch.
        switch ( this.TypeData.RawType )
        {
            // None succeeds without touching any state.
            case AbilityType.None:
                return AbilityUseResultType.Success;

            #region Strategic (world map) turn
            // The turn logic runs before the resync, so the generating process captures the world
            // after the turn has advanced. Other processes run their own turn logic and then apply
            // the attached snapshot over it.
            case AbilityType.AdvanceTurnRaw:
                Helper_DoAdvanceTurnLogic( QueuedAbilityUse.MessageID, Result );
                Helper_ResyncStrategyGameData( QueuedAbilityUse, Result );
                return AbilityUseResultType.Success;
            // The helper walks each NPC in the use and stops at the first one that fails or
            // returns a final result.
            case AbilityType.SendNPCOnDispatchMission:
                return this.Helper_SendNPCsOnDispatchMission( UsingEntity, QueuedAbilityUse, Result );
            case AbilityType.PurifyRegion:
            {
                // A missing region fails before any coin is spent.
                Region region = World.Instance.GetRegionByPrimaryKeyID( QueuedAbilityUse.TargetRegionID );
                if ( region == null )
                    return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion;
                // A mercenary purification carries its coin cost in Magnitude.
                if ( QueuedAbilityUse.Magnitude > 0 )
                {
                    // Worked example: with 30 coins and a Magnitude of 50 the use fails and
                    // nothing changes; with 50 and 50 the counter drops to 0. A Magnitude of zero
                    // or less skips the cost entirely.
                    if ( World.Instance.MercenaryCoinGlobalCounter < QueuedAbilityUse.Magnitude )
                        return AbilityUseResultType.FailedDueToInvalidPurchaseType;
                    World.Instance.MercenaryCoinGlobalCounter -= QueuedAbilityUse.Magnitude;
                }
                // The region is marked clean and recorded in Result before the world-wide checks
                // run, so those checks see it as purified.
                region.IsCorrupted = false;
                Result.AddUpdatedRegion( region );
                // As after a mass purification: tiles that follow purified neighbours go with it,
                // and the land near purified ground is scouted.
                World.Instance.CheckAllRegionsForAutoPurification( false );
                World.Instance.CheckAllRegionsForAutoScouting();
                // The resync comes last so the snapshot includes the purified region and any tiles
                // purified or scouted along with it.
                Helper_ResyncStrategyGameData( QueuedAbilityUse, Result );
                return AbilityUseResultType.Success;
            }
            #endregion

            #region Chunk transitions
            // Both exit types use the same handler, which ignores the target entity.
            case AbilityType.ExitToWorldMapChunk:
            case AbilityType.ExitToWorldMapSpell:
                return this.Helper_ExitToWorldMap( UsingEntity, Result );
            // The three ground-level types differ only in the entrance tile behavior that
            // Helper_EnterGroundLevelChunk searches for when generating.
            case AbilityType.EnterGroundLevelChunkOfCurrentRegion:
            case AbilityType.EnterGroundLevelChunkMovingInward:
            case AbilityType.EnterGroundLevelChunkMovingOutward:
                return this.Helper_EnterGroundLevelChunk( UsingEntity, Result );
            // A door target leads to the chunk behind that door; with no target entity, the
            // character leaves for the parent dungeon's first chunk.
            case AbilityType.EnterLinkedChunkThroughDoor:
            case AbilityType.EnterLinkedChunkViaOpenPassage:
            case AbilityType.ExitToParentDungeonFromInterior:
                return this.Helper_EnterLinkedChunk( UsingEntity, TargetEntity, QueuedAbilityUse, Result );
            // RecreateDefunctChunk also ignores a given target point when generating, and
            // SpawnInChunkWithoutTransitions skips the fade wait.
            case AbilityType.SpawnInChunkFromMainMenu:
            case AbilityType.SpawnInChunkFromInGame:
            case AbilityType.SpawnInChunkWithoutTransitions:
            case AbilityType.RecreateDefunctChunk:
                return this.Helper_SpawnInChunk( UsingEntity, QueuedAbilityUse, Result );
            // The user must exist before the fade is checked, so a missing user fails at once
            // instead of being deferred.
            case AbilityType.PlayExitCrossChunkEffectFromMainMenu:
                if ( UsingEntity == null )
                    return AbilityUseResultType.FailedDueToMissingTargetEntity;
                // HasFadedOut gets true as its second argument here, the same value
                // Helper_SpawnInChunk passes for SpawnInChunkFromMainMenu.
                if ( !this.HasFadedOut( UsingEntity, true, false, Result ) )
                    return AbilityUseResultType.DeferExecution;
                // With a saved place the character goes back into it; otherwise it stays on the
                // world map.
                if ( QueuedAbilityUse.TargetChunkID >= 0 && QueuedAbilityUse.TargetRegionID >= 0 )
                    return this.Helper_SpawnInChunk( UsingEntity, QueuedAbilityUse, Result );
                // Without both a chunk ID and a region ID of zero or more, the use succeeds and
                // the character stays where it is.
                return AbilityUseResultType.Success;
            // An entity already outside any chunk succeeds with nothing to remove.
            case AbilityType.ProcessDisconnectionOfPlayerControllingEntity:
                if ( UsingEntity == null )
                    return AbilityUseResultType.FailedDueToMissingTargetEntity;
                if ( UsingEntity.CurrentChunk != null )
                    UsingEntity.ProcessFirstStageOfRemoval( new RemovalData( UsingEntity, false, true ), true );
                return AbilityUseResultType.Success;
            // A negative TargetChunkID leaves the chunk null and passes it on, the same null that
            // Helper_ExitToWorldMap queues for the world map. A non-negative ID that can't be
            // found fails instead.
            case AbilityType.ProcessChunkSwitch:
            {
                if ( UsingEntity == null )
                    return AbilityUseResultType.FailedDueToMissingTargetEntity;
                Chunk chunk = null;
                if ( QueuedAbilityUse.TargetChunkID >= 0 )
                {
                    chunk = World.Instance.GetChunkByPrimaryKeyID( QueuedAbilityUse.TargetChunkID, QueuedAbilityUse.TargetRegionID, true );
                    if ( chunk == null )
                        return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetChunk;
                }
                UsingEntity.ActuallyPerformSwitchToChunk( chunk, QueuedAbilityUse.TargetPoint, Result );
                return AbilityUseResultType.Success;
            }
            #endregion

            #region Entity state
            // The flag is true only for SwitchToGhostMode. While it is set,
            // Helper_StartCooldownsAndSpendAmmo spends no ammo.
            case AbilityType.SwitchToGhostMode:
            case AbilityType.SwitchToNonGhostMode:
                if ( UsingEntity == null )
                    return AbilityUseResultType.FailedDueToMissingTargetEntity;
                UsingEntity.IsTestingGhostPlayer = this.TypeData.RawType == AbilityType.SwitchToGhostMode;
                return AbilityUseResultType.Success;
            // The condition is added only when it is absent, so repeated uses don't stack it, but
            // the cooldown starts on every successful use.
            case AbilityType.AddJustEnteredChunkInvincibility:
            case AbilityType.AddJustEnteredChunkInvincibilityWithCooldown:
                if ( UsingEntity == null )
                    return AbilityUseResultType.FailedDueToMissingTargetEntity;
                if ( !UsingEntity.GetHasCondition( OngoingConditionType.JustEnteredChunkInvincibility ) )
                    UsingEntity.AddOngoingCondition( OngoingCondition.Create( OngoingConditionType.JustEnteredChunkInvincibility ) );
                this.Helper_StartCooldownsAndSpendAmmo( UsingEntity );
                return AbilityUseResultType.Success;
            // Every instance of the condition is removed, so any stacked copies go too.
            case AbilityType.RemoveJustEnteredChunkInvincibilityFromPlayerEntity:
            case AbilityType.RemoveJustEnteredChunkInvincibilityFromPlayerEntityFromServer:
                if ( UsingEntity == null )
                    return AbilityUseResultType.FailedDueToMissingTargetEntity;
                UsingEntity.RemoveAnyInstancesOfCondition( OngoingConditionType.JustEnteredChunkInvincibility );
                return AbilityUseResultType.Success;
            // The condition type to drop comes from the queued use, not from the ability's type
            // data.
            case AbilityType.StopUsingOngoingCondition:
                if ( UsingEntity == null )
                    return AbilityUseResultType.FailedDueToMissingTargetEntity;
                UsingEntity.RemoveAnyInstancesOfCondition( QueuedAbilityUse.OngoingConditionTypeToRemove );
                return AbilityUseResultType.Success;
            // TargetEntity is passed through as it is and may be null.
            case AbilityType.BeginTelegraphingForAbilityType:
                if ( UsingEntity == null )
                    return AbilityUseResultType.FailedDueToMissingTargetEntity;
                UsingEntity.BeginTelegraphingAbility( QueuedAbilityUse.AbilityTypeToTelegraph, TargetEntity );
                return AbilityUseResultType.Success;
            // A use with no target entity type succeeds without changing the entity's form.
            case AbilityType.NonPlayerChangeForm:
                if ( UsingEntity == null )
                    return AbilityUseResultType.FailedDueToMissingTargetEntity;
                if ( QueuedAbilityUse.TargetEntityType != GameEntityType.None )
                    UsingEntity.NonPlayerActorEntityOnly_MetamorphoseDueToChangeFormAbility( QueuedAbilityUse.TargetEntityType );
                return AbilityUseResultType.Success;
            // Only player characters carry a world map location, so entities without that sub data
            // fail. Any nonzero Magnitude turns the second argument into true.
            case AbilityType.AnnounceChangeInWorldMapPosition:
                if ( UsingEntity == null || UsingEntity.PlayerCharacterInstanceSubData == null )
                    return AbilityUseResultType.FailedDueToMissingTargetEntity;
                UsingEntity.PlayerCharacterInstanceSubData.SetWorldMapLocation( QueuedAbilityUse.TargetPoint, QueuedAbilityUse.Magnitude != 0 );
                return AbilityUseResultType.Success;
            case AbilityType.RenameNPC:
            case AbilityType.RenamePlayerCharacter:
            case AbilityType.RenameStartingCharacter:
            {
                // The use names the entity to rename: for a starting character one of those offered
                // to its user, for a survivor its entity.
                GameEntity toRename = TargetEntity ?? UsingEntity;
                List<GameEntity> choices;
                if ( this.TypeData.RawType == AbilityType.RenameStartingCharacter )
                {
                    // The choices listed under the user's key are searched for
                    // SelectingNewCharacterID. The loop doesn't break, so the last match wins, and
                    // no match leaves toRename null, which fails.
                    toRename = null;
                    if ( UsingEntity != null && characterChoicesByAskingEntityID.TryGetValue( UsingEntity.PrimaryKeyID, out choices ) )
                        for ( int i = 0; i < choices.Count; i++ )
                            if ( choices[i].PrimaryKeyID == QueuedAbilityUse.SelectingNewCharacterID )
                                toRename = choices[i];
                }
                else if ( this.TypeData.RawType == AbilityType.RenameNPC )
                {
                    // For an NPC, SelectingNewCharacterID names the NPC and its descriptor gives
                    // the entity, so the target entity and the user are ignored.
                    NPCStateDescriptor npc = World.Instance.FindDescriptorForNPC( QueuedAbilityUse.SelectingNewCharacterID );
                    toRename = npc == null ? null : npc.Entity;
                }
                if ( toRename == null )
                    return AbilityUseResultType.FailedDueToMissingTargetEntity;
                // StringValueToActOn carries the new name.
                toRename.RenameCharacter( QueuedAbilityUse.StringValueToActOn );
                return AbilityUseResultType.Success;
            }
            #endregion

            // All five spawning types go to one helper, which switches on the type again.
            case AbilityType.DoChunkMonsterSpawning:
            case AbilityType.DoRobotEscapeChunkMonsterSpawning:
            case AbilityType.DoOverlordKeepSwitchRoomChunkMonsterSpawning:
            case AbilityType.DoLevelUpTotemHitChunkMonsterSpawning:
            case AbilityType.DoOblivionCrystalMassHitChunkMonsterSpawning:
                return this.Helper_ChunkMonsterSpawning( QueuedAbilityUse, Result );
            // This static helper doesn't use the user or the target.
            case AbilityType.SpawnNonSimEffectsForEnvironmentalThreatAttackProfile:
                return Helper_SpawnEffectsForEnvironmentalThreat( QueuedAbilityUse );

            #region Damage from the surroundings (the user takes it)
            case AbilityType.PlayerEntityTakeLavaDamage1Over5:
            case AbilityType.NonPlayerEntityTakeLavaDamage1Over5:
            case AbilityType.PlayerEntityTakeAmbientHeatDamage:
            case AbilityType.PlayerEntityTakeAmbientColdDamage:
            case AbilityType.PlayerEntityTakeAmbientWindDamage:
            {
                if ( UsingEntity == null )
                    return AbilityUseResultType.FailedDueToMissingTargetEntity;
                // Lava takes a fifth of the entity's health; cold, heat and wind take the excess
                // of the chunk's severity over the entity's resistance, carried in Magnitude.
                int damage = QueuedAbilityUse.Magnitude;
                // Worked example: a maximum stamina of 23 gives 23 / 5 = 4.6, which rounds up to
                // 5, so any entity with positive maximum stamina loses at least 1.
                if ( this.TypeData.RawType == AbilityType.PlayerEntityTakeLavaDamage1Over5 || this.TypeData.RawType == AbilityType.NonPlayerEntityTakeLavaDamage1Over5 )
                    damage = Mathf.CeilToInt( UsingEntity.GetEffectiveMaxStamina( HealthMaxType.Normal ) / 5f );
                // An ambient use with a Magnitude of zero or less (resistance at or above the
                // severity) succeeds without any hit.
                if ( damage <= 0 )
                    return AbilityUseResultType.Success;
                // The dead state is read before the damage is applied, so the damage handling can
                // tell a fresh death from a hit on a corpse.
                bool wasAlreadyDead = UsingEntity.CurrentStamina <= 0;
                // The null attacker and a weakspot index of -1 mark damage from the surroundings,
                // and the amount is passed explicitly.
                UsingEntity.ProcessBeingSubjectToStandardAbility( this, null, wasAlreadyDead, -1, damage, StaminaChangeType.AmbientOrLavaDamage, Result );
                UsingEntity.ReportOnDamageDealtAllProcesses( this, null, -1, Result );
                // The death check comes after the damage report, with no killer.
                UsingEntity.ProcessPotentialDeathAfterBeingSubjectToAbility( null );
                return AbilityUseResultType.Success;
            }
            #endregion

            #region Removal and death
            // All six types remove the user the same way; only the time-to-live expiration asks
            // for immediate removal.
            case AbilityType.SelfDestructImmediatelyFromTimeToLiveExpiration:
            case AbilityType.SelfDestructNonImmediately:
            case AbilityType.PostOutOfControlSelfDestruct:
            case AbilityType.EntityStuckAndSelfDestructed:
            case AbilityType.SelfImplodeNoisy:
            case AbilityType.DebugDestroy:
                if ( UsingEntity == null )
                    return AbilityUseResultType.FailedDueToMissingTargetEntity;
                UsingEntity.ProcessFirstStageOfRemoval( new RemovalData( UsingEntity, true, false ), this.TypeData.RawType == AbilityType.SelfDestructImmediatelyFromTimeToLiveExpiration );
                return AbilityUseResultType.Success;
            // This case differs from the ones above in the second RemovalData argument and in
            // always asking for immediate removal.
            case AbilityType.SelfDestructImmediatelyWithoutExplosions:
                if ( UsingEntity == null )
                    return AbilityUseResultType.FailedDueToMissingTargetEntity;
                UsingEntity.ProcessFirstStageOfRemoval( new RemovalData( UsingEntity, false, false ), true );
                return AbilityUseResultType.Success;
            // Both types reset the death timer, but only the in-chunk type drops items and, for
            // monsters, records a kill by type and boss type.
            case AbilityType.ProcessDeathInChunkConsequences:
            case AbilityType.Macrogame_ProcessPreDeathConsequences:
                if ( UsingEntity == null )
                    return AbilityUseResultType.FailedDueToMissingTargetEntity;
                if ( this.TypeData.RawType == AbilityType.ProcessDeathInChunkConsequences )
                {
                    UsingEntity.CheckForDroppingItemsOnDeath( Result );
                    if ( UsingEntity.CalculateIsMonster() )
                        StatisticSet.RecordKill( UsingEntity.TypeData.Type, UsingEntity.TypeData.CollisionProfile.BossType );
                }
                UsingEntity.SecondsSinceDeathByProcessedByServer = 0f;
                return AbilityUseResultType.Success;
            #endregion
        }

        // A type not handled above goes first to the player-character handler, which returns true
        // and fills outcome when it handled the use. Anything else is carried out from its type
        // data.
        AbilityUseResultType outcome;
        if ( this.TryExecuteInner_PlayerCharacterAbility( UsingEntity, TargetEntity, QueuedAbilityUse, Result, out outcome ) )
            return outcome;
        return this.Helper_ExecuteFromTypeData( UsingEntity, TargetEntity, QueuedAbilityUse, Result );
    }

    #region Handling implied by the type data
    /// <summary>
    /// The checks run in priority order: a related entity type wins over everything, then a
    /// transformation target, then a direct hit, then a melee sweep, then a condition on the user.
    /// For example, an ability with both a related entity type and a target spawns its entity and
    /// never hits the target directly.
    /// </summary>
    private AbilityUseResultType Helper_ExecuteFromTypeData( GameEntity UsingEntity, GameEntity TargetEntity, QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result )
    {
        if ( this.TypeData.RelatedGameEntityType != GameEntityType.None )
            return this.Helper_SpawnRelatedEntities( UsingEntity, TargetEntity, QueuedAbilityUse, Result );

        // Interacting with something that changes when a player uses it (a lock, a cage...).
        if ( TargetEntity != null && TargetEntity.TypeData.TransformsIntoUponPlayerInteraction != GameEntityType.None &&
             TargetEntity.TypeData.AbilityTypeToUseWhenTransforming == this.TypeData.RawType )
        {
            // Static objects and actors turn into the new type through different calls. This path
            // returns without starting cooldowns or spending ammo.
            if ( TargetEntity.TypeData.Category == GameEntityCategory.StaticObject )
                TargetEntity.StaticEntityOnly_MetamorphoseInto( TargetEntity.TypeData.TransformsIntoUponPlayerInteraction, Result );
            else
                TargetEntity.ActorEntityOnly_MetamorphoseInto_Replace( TargetEntity.TypeData.TransformsIntoUponPlayerInteraction );
            return AbilityUseResultType.Success;
        }

        // A direct hit lands on the target alone, even when the ability is melee-style.
        if ( TargetEntity != null )
        {
            this.Helper_HitTarget( UsingEntity, TargetEntity, QueuedAbilityUse, Result );
            this.Helper_StartCooldownsAndSpendAmmo( UsingEntity );
            // A monster whose hit is its end goes with it.
            if ( this.TypeData.RawType == AbilityType.MonsterMeleeHitSelfDestruct && UsingEntity != null && UsingEntity != TargetEntity )
                UsingEntity.ProcessFirstStageOfRemoval( new RemovalData( UsingEntity, true, false ), false );
            return AbilityUseResultType.Success;
        }

        // A melee-style attack aimed at nothing in particular hits whatever stands in front of its user.
        if ( this.TypeData.UsesMeleeStyleFiring && UsingEntity != null && UsingEntity.CurrentChunk != null && UsingEntity.ActorInstanceSubData != null )
        {
            // Reaching this point takes a melee-style ability with no target, whose user is an
            // actor inside a chunk.
            this.Helper_HitEverythingInFrontOf( UsingEntity, QueuedAbilityUse, Result );
            this.Helper_StartCooldownsAndSpendAmmo( UsingEntity );
            return AbilityUseResultType.Success;
        }

        // When nothing above applied, the ability at most puts its condition on the user.
        // Cooldowns still start, and with no user the use succeeds having done nothing.
        if ( UsingEntity != null && this.TypeData.RelatedOngoingConditionType != OngoingConditionType.None )
            UsingEntity.AddOngoingCondition( OngoingCondition.Create( this.TypeData.RelatedOngoingConditionType ) );
        if ( UsingEntity != null )
            this.Helper_StartCooldownsAndSpendAmmo( UsingEntity );
        return AbilityUseResultType.Success;
    }

    /// <summary>
    /// Shared by every Ability instance and cleared at the start and end of each sweep, so it holds
    /// no entities between calls.
    /// </summary>
    private static readonly List<GameEntity> workingMeleeTargets = new List<GameEntity>();

    /// <summary>
    /// The reach of a melee-style attack: the user's body widened by one body width towards the side
    /// it faces and doubled in height around its centre (as GameEntity's interaction reach). Each
    /// entity there that the user may strike (GetCanMeleeOrCleaveOtherEntity, not on its own side)
    /// takes the standard hit.
    /// </summary>
    private void Helper_HitEverythingInFrontOf( GameEntity UsingEntity, QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result )
    {
        // Worked example: a body at X=100, Y=50, 20 wide and 40 tall, facing east, reaches X 100
        // to 140 and Y 30 to 110. Facing west it reaches X 80 to 120 instead. The vertical centre
        // stays at 70 either way.
        ZenmevelRectangle reach = UsingEntity.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular );
        if ( UsingEntity.GetFacing() == ActorFacingDirection.West )
            reach.X = reach.X - reach.Width;
        reach.Width = reach.Width + reach.Width;
        reach.Y = reach.Y - ( reach.Height >> 1 );
        reach.Height = reach.Height + reach.Height;

        // Clearing first drops anything a sweep that didn't finish could have left behind.
        workingMeleeTargets.Clear();
        List<GameEntity> entities = UsingEntity.CurrentChunk.GameEntities;
        for ( int i = 0; i < entities.Count; i++ )
        {
            GameEntity other = entities[i];
            // The user itself, entities already being removed and entities with no stamina are
            // never struck.
            if ( other == UsingEntity || other.DoNotSetDirectly_ToBeRemovedNow || other.CurrentStamina <= 0 )
                continue;
            if ( other.GetIsConsideredAbsentFromChunk( AbsenteeType.NewAbilityUse ) )
                continue;
            // Entities the user can't melee or cleave, and those protected from its friendly fire,
            // are skipped before the costlier rectangle test.
            if ( !UsingEntity.GetCanMeleeOrCleaveOtherEntity( other ) || UsingEntity.GetIsOtherEntityImmuneToFriendlyFireFromMe( other ) )
                continue;
            // Both rectangles use the same collision type and flavor, so the reach is compared
            // like for like.
            if ( !reach.IntersectsWith( other.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular ) ) )
                continue;
            workingMeleeTargets.Add( other );
        }
        // Hitting may remove an entity from the chunk's list, so the targets are gathered first.
        for ( int i = 0; i < workingMeleeTargets.Count; i++ )
            this.Helper_HitTarget( UsingEntity, workingMeleeTargets[i], QueuedAbilityUse, Result );
        // Clearing again lets the struck entities be released once the sweep ends.
        workingMeleeTargets.Clear();
    }

    /// <summary>
    /// The standard hit: damage (or healing) and on-hit conditions through
    /// ProcessBeingSubjectToStandardAbility, knockback for abilities that use it, then death.
    /// </summary>
    private void Helper_HitTarget( GameEntity UsingEntity, GameEntity TargetEntity, QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result )
    {
        // Read before the hit, as in the environmental-damage case, so a target that was already
        // dead is reported as such.
        bool wasAlreadyDead = TargetEntity.CurrentStamina <= 0;
        // A user hitting itself is recorded as self damage.
        StaminaChangeType changeType = UsingEntity == TargetEntity ? StaminaChangeType.SelfDamage : StaminaChangeType.NormalEnemyAtack;
        // The explicit amount here is 0, where the environmental-damage case passes its own
        // computed value.
        TargetEntity.ProcessBeingSubjectToStandardAbility( this, UsingEntity, wasAlreadyDead, QueuedAbilityUse.AffectedWeakspotIndex, 0, changeType, Result );
        TargetEntity.ReportOnDamageDealtAllProcesses( this, UsingEntity, QueuedAbilityUse.AffectedWeakspotIndex, Result );
        // Knockback needs a positive rate, an actor target and a target other than the user. Its
        // angle comes from the use's FloatMagnitude.
        if ( this.TypeData.UsesKnockback && this.TypeData.KnockbackRate > 0 && TargetEntity.ActorInstanceSubData != null && UsingEntity != TargetEntity )
        {
            TargetEntity.ActorInstanceSubData.KnockbackRate = this.TypeData.KnockbackRate;
            TargetEntity.ActorInstanceSubData.KnockbackAngle = QueuedAbilityUse.FloatMagnitude;
        }
        // The death check runs last, with the user passed along as the one who struck.
        TargetEntity.ProcessPotentialDeathAfterBeingSubjectToAbility( UsingEntity );
    }

    /// <summary>
    /// Spawns the ability's entity (its shot, explosion, summon) from the user's emission point,
    /// moving towards the target point at the entity type's speed: several at once for multi-shot
    /// abilities and fan patterns. Playback takes the entities the generating process made.
    /// </summary>
    private AbilityUseResultType Helper_SpawnRelatedEntities( GameEntity UsingEntity, GameEntity TargetEntity, QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result )
    {
        // The chunk is taken from the user, then from the target, then from the use's
        // execution-context IDs. The first one found wins.
        Chunk chunk = UsingEntity != null ? UsingEntity.CurrentChunk : null;
        if ( chunk == null && TargetEntity != null )
            chunk = TargetEntity.CurrentChunk;
        if ( chunk == null && QueuedAbilityUse.ExecutionContextChunkID >= 0 )
            chunk = World.Instance.GetChunkByPrimaryKeyID( QueuedAbilityUse.ExecutionContextChunkID, QueuedAbilityUse.ExecutionContextRegionID, true );
        if ( chunk == null )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetChunk;

        // On playback, nothing is aimed or spawned here: each entity the generating process
        // recorded is added to the chunk, and cooldowns and ammo are charged as usual.
        if ( !Result.IsBeingGeneratedByThisProcess )
        {
            while ( Result.GetHasMoreNewlySpawnedEntities() )
                Result.GetNextNewlySpawnedEntityAndAddThemToChunk( chunk );
            if ( UsingEntity != null ) this.Helper_StartCooldownsAndSpendAmmo( UsingEntity );
            return AbilityUseResultType.Success;
        }

        GameEntityType typeToSpawn = this.TypeData.RelatedGameEntityType;
        // The spawn type's data is looked up by the enum's integer value.
        GameEntityTypeData spawnTypeData = GameEntityTypeData.Lookup[(int)typeToSpawn];

        ZenmevelPoint targetPoint = QueuedAbilityUse.TargetPoint;
        // A target point of (0,0) counts as unset: it becomes the target's centre of mass, or a
        // point 1000 px ahead of the user. For example, a user centred at X=300 facing west aims
        // at X=-700.
        if ( targetPoint == ZenmevelPoint.ZeroZeroPoint )
        {
            if ( TargetEntity != null )
                targetPoint = TargetEntity.CalculateCenterOfMass( 0 );
            else if ( UsingEntity != null )
            {
                targetPoint = UsingEntity.CalculateCenterOfMass( 0 );
                targetPoint.X += UsingEntity.GetFacing() == ActorFacingDirection.West ? -1000 : 1000;
            }
        }

        // The queued origin is kept only when there is no user, since a user's own emission point
        // replaces it.
        ZenmevelPoint origin = QueuedAbilityUse.OriginPoint;
        ActorFacingDirection facing = ActorFacingDirection.East;
        if ( UsingEntity != null )
        {
            facing = UsingEntity.GetFacing();
            // Facing follows the target's side of the user's location; a target at exactly the
            // same X keeps the current facing.
            if ( targetPoint.X < UsingEntity.CurrentLocation.X ) facing = ActorFacingDirection.West;
            else if ( targetPoint.X > UsingEntity.CurrentLocation.X ) facing = ActorFacingDirection.East;
            // Shots leave from the user's centre, moved by its type's emission offset.
            origin = UsingEntity.CalculateCenterOfMass( 0 );
            if ( UsingEntity.TypeData.ActorSubData != null )
            {
                ZenmevelPoint offset = UsingEntity.TypeData.ActorSubData.GetEffectiveMagicEmissionPointOffset( facing, UsingEntity.CurrentScaleSim, UsingEntity.CurrentHeightOnlyScaleSim, UsingEntity.CurrentLocation, targetPoint );
                origin.X += offset.X;
                origin.Y += offset.Y;
            }
        }
        // Length is neither West nor East, so it becomes East.
        if ( facing == ActorFacingDirection.Length ) facing = ActorFacingDirection.East;

        // The angle is in radians, measured from the origin to the target point.
        double baseAngle = Math.Atan2( targetPoint.Y - origin.Y, targetPoint.X - origin.X );
        List<double> angles = new List<double>();
        // A fan pattern lays out fixed angles from StartingAngle up to, but not including,
        // MaximumAngle, and ignores the aim. For example, 0 to 360 in steps of 90 with 2 loops
        // gives 0, 90, 180, 270 twice, so 8 shots. The step has to be positive for the loop to
        // end.
        if ( this.TypeData.FiringPattern_DegreesPerShift > 0 )
        {
            for ( int loop = 0; loop < Math.Max( 1, this.TypeData.FiringPattern_NumberOfLoops ); loop++ )
                for ( int degrees = this.TypeData.FiringPattern_StartingAngle; degrees < this.TypeData.FiringPattern_MaximumAngle; degrees += this.TypeData.FiringPattern_DegreesPerShift )
                    angles.Add( degrees * Mathf.Deg2Rad );
        }
        else
        {
            // Worked example: 3 shots get offsets of -5, 0 and +5 degrees around the aim, and 2
            // shots get -2.5 and +2.5, because the centring uses floating-point division.
            int shots = Math.Max( 1, this.TypeData.NumberOfStraightShotProjectiles );
            if ( UsingEntity != null && UsingEntity.CharacterInstanceSubData != null )
                shots += UsingEntity.CharacterInstanceSubData.TotalExtraShotsFromOngoingConditions;
            // Extra straight shots fan out five degrees apart around the aim.
            for ( int i = 0; i < shots; i++ )
                angles.Add( baseAngle + ( i - ( shots - 1 ) / 2.0 ) * 5.0 * Mathf.Deg2Rad );
        }

        // Only actor spawn types move; anything else gets zero speed, so dx and dy are 0.
        float speed = spawnTypeData.ActorSubData != null ? spawnTypeData.ActorSubData.MaximumMovementRate : 0f;
        GameEntity homingTarget = TargetEntity;
        // Every shot from this use gets the same creation message ID, so each of them blocks
        // repeat hits against the same message.
        int messageID = this.GetMessageIDForEntityCreation( UsingEntity, QueuedAbilityUse );
        for ( int i = 0; i < angles.Count; i++ )
        {
            // For example, an angle of 0 at speed 8 gives dx 8 and dy 0, and an angle of pi gives
            // dx -8.
            float dx = (float)Math.Cos( angles[i] ) * speed;
            float dy = (float)Math.Sin( angles[i] ) * speed;
            GameEntity shot;
            // An actor shot moving left faces West whatever the user faces. Non-actor spawns go
            // through the overload that runs normal collision.
            if ( spawnTypeData.Category == GameEntityCategory.Actor )
                shot = chunk.ResultGenerationOnly_AddNewEntity( typeToSpawn, origin, 1f, UsingEntity, dx < 0f ? ActorFacingDirection.West : facing, ActorImageStance.Standing,
                    dx, dy, homingTarget, Configuration.PermanentRandom, CreationCollision.SkipBecauseAlreadyTested, messageID );
            else
                shot = chunk.ResultGenerationOnly_AddNewEntity( typeToSpawn, origin, 1f, Configuration.PermanentRandom, UsingEntity, CreationCollision.DoNormalCollision, messageID );
            // The starting velocity is kept for sine movement before the creator's time-to-live,
            // projectile and shot-speed modifiers are applied.
            if ( shot.ActorInstanceSubData != null )
            {
                shot.ActorInstanceSubData.OriginalDXForSineMovementCalculation = dx;
                shot.ActorInstanceSubData.OriginalDYForSineMovementCalculation = dy;
                if ( UsingEntity != null )
                {
                    this.ApplyCreatorTimeToLiveModifiers( UsingEntity, shot );
                    this.PassAlongAppropriateProjectileModifiers( UsingEntity, shot );
                    this.ApplyCreatorShotSpeedModifiers( UsingEntity, shot );
                }
            }
            // Recording each shot lets playback add these same entities, as at the start of this
            // method.
            Result.AddNewlySpawnedEntity( shot );
        }

        // The caster's own consequences come after every shot exists: modifiers, the Magic stance
        // unless the ability is melee-style, any self damage, then cooldowns and ammo.
        if ( UsingEntity != null )
        {
            this.PassAlongAppropriateModifiersToCaster( UsingEntity );
            if ( UsingEntity.ActorInstanceSubData != null && this.TypeData.UsesMeleeStyleFiring == false )
                UsingEntity.ActorInstanceSubData.Stance = ActorImageStance.Magic;
            if ( this.TypeData.AmountToSelfDamageCaster > 0 )
                UsingEntity.AddToStamina( -this.TypeData.AmountToSelfDamageCaster, StaminaChangeType.SelfDamage );
            this.Helper_StartCooldownsAndSpendAmmo( UsingEntity );
        }
        return AbilityUseResultType.Success;
    }

    /// <summary>
    /// The cost of a use that went ahead: the ability's cooldowns start and its ammo is spent.
    /// </summary>
    private void Helper_StartCooldownsAndSpendAmmo( GameEntity UsingEntity )
    {
        // Handlers call this with a possibly null user, so a null user is a no-op.
        if ( UsingEntity == null ) return;
        // Cooldowns start only when the type data lists at least one.
        if ( this.TypeData.Cooldowns != null && this.TypeData.Cooldowns.Length > 0 )
            UsingEntity.StartCooldownFor( this, 1f );
        // Worked example: with 3 ammo and 5 required, the count drops to -2 and is clamped to 0.
        // Ghost players and entities without character sub data spend nothing.
        if ( this.TypeData.AmmoRequired > 0 && UsingEntity.CharacterInstanceSubData != null && !UsingEntity.IsTestingGhostPlayer )
        {
            UsingEntity.CharacterInstanceSubData.CurrentAmmo -= this.TypeData.AmmoRequired;
            if ( UsingEntity.CharacterInstanceSubData.CurrentAmmo < 0 )
                UsingEntity.CharacterInstanceSubData.CurrentAmmo = 0;
        }
    }
    #endregion

    /// <summary>
    /// Monsters the chunk spawns while it is being played (the chunk's own spawning routines);
    /// playback takes the monsters the generating process spawned.
    /// </summary>
    private AbilityUseResultType Helper_ChunkMonsterSpawning( QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result )
    {
        // The chunk comes from the execution-context IDs, not from an entity, because chunk
        // spawning has no user.
        Chunk chunk = World.Instance.GetChunkByPrimaryKeyID( QueuedAbilityUse.ExecutionContextChunkID, QueuedAbilityUse.ExecutionContextRegionID, true );
        if ( chunk == null )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetChunk;
        // Playback adds the monsters the generating process recorded, without running the chunk's
        // spawning routines again.
        if ( !Result.IsBeingGeneratedByThisProcess )
        {
            while ( Result.GetHasMoreNewlySpawnedEntities() )
                Result.GetNextNewlySpawnedEntityAndAddThemToChunk( chunk );
            return AbilityUseResultType.Success;
        }
        // The default branch covers both the level-up totem and the crystal-mass types.
        switch ( this.TypeData.RawType )
        {
            case AbilityType.DoChunkMonsterSpawning:
                chunk.DoPostCreationMonsterSpawn( true, Result );
                break;
            case AbilityType.DoRobotEscapeChunkMonsterSpawning:
                chunk.DoRobotHackingEscapeMonsterSpawn( Result );
                break;
            case AbilityType.DoOverlordKeepSwitchRoomChunkMonsterSpawning:
                chunk.DoOverlordKeepSwitchRoomChunkMonsterSpawn( Result );
                break;
            default:
                // One monster per hit on the totem or the crystal mass.
                chunk.DoLevelUpTotemHitMonsterSpawn( 1, Result );
                break;
        }
        return AbilityUseResultType.Success;
    }

    /// <summary>
    /// Shows the warning effects of an environmental threat's attack that has just triggered in
    /// the chunk: at the local player for effects that follow an entity, otherwise across the top
    /// of the chunk where the attack will come from.
    /// </summary>
    private static AbilityUseResultType Helper_SpawnEffectsForEnvironmentalThreat( QueuedAbilityUse QueuedAbilityUse )
    {
        // The effects are non-sim, so a multiplayer server succeeds without spawning any.
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            return AbilityUseResultType.Success;
        Chunk chunk = World.Instance.GetChunkByPrimaryKeyID( QueuedAbilityUse.ExecutionContextChunkID, QueuedAbilityUse.ExecutionContextRegionID, false );
        if ( chunk == null )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetChunk;
        ChunkEnvironmentalThreatData threatData = chunk.GetDataForEnvironmentalThreat( QueuedAbilityUse.TargetMacrogameEnvironmentalThreatID );
        // A missing threat or an attack profile index outside 0 to InternalListSize - 1 ends the
        // use as a success with no effects, not as a failure.
        if ( threatData == null || QueuedAbilityUse.EnvironmentalThreatAttackProfileIndex < 0 ||
             QueuedAbilityUse.EnvironmentalThreatAttackProfileIndex >= threatData.Threat.TypeData.AttackProfiles.InternalListSize )
            return AbilityUseResultType.Success;
        EnvironmentalThreatAttackProfile profile = threatData.Threat.TypeData.AttackProfiles.GetInternalListItemAtIndex( QueuedAbilityUse.EnvironmentalThreatAttackProfileIndex );
        // The local player counts only while it is in this chunk, so effects that follow an entity
        // fall back to the chunk's top centre.
        GameEntity localPlayer = Game.Instance.LocalPlayerAccount == null ? null : Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
        if ( localPlayer != null && localPlayer.CurrentChunk != chunk )
            localPlayer = null;
        for ( int i = 0; i < profile.OnTriggerNonSimEffectProfiles.Count; i++ )
        {
            NonSimEffectSpawningProfile effectProfile = profile.OnTriggerNonSimEffectProfiles[i];
            // A fresh value is passed by ref to each effect.
            float dueNow = 10000f;
            if ( effectProfile.ShouldStayRelativeToEntity && localPlayer != null )
                effectProfile.CreateEffect( localPlayer, 0f, 0f, ref dueNow );
            else
                effectProfile.CreateEffect( chunk, null, ZenmevelPoint.Create( chunk.CurrentWidthInPixels >> 1, 0 ), 0f, 0f, ref dueNow );
        }
        return AbilityUseResultType.Success;
    }

    #region Chunk transitions
    /// <summary>
    /// Records the spawn point when generating, and reads it back when playing the result back, so
    /// every process puts the entity in the same place.
    /// </summary>
    private static ZenmevelPoint Helper_ShareSpawnPoint( ZenmevelPoint Point, AbilityUseResult Result )
    {
        if ( Result.IsBeingGeneratedByThisProcess )
        {
            Result.EnterChunkLocationX = Point.X;
            Result.EnterChunkLocationY = Point.Y;
            return Point;
        }
        // On playback, Point is ignored, which is why callers can pass (0,0) from processes that
        // didn't compute a spawn point.
        return ZenmevelPoint.Create( Result.EnterChunkLocationX, Result.EnterChunkLocationY );
    }

    private AbilityUseResultType Helper_ExitToWorldMap( GameEntity UsingEntity, AbilityUseResult Result )
    {
        if ( UsingEntity == null )
            return AbilityUseResultType.FailedDueToMissingTargetEntity;
        // The exit is deferred until the fade completes, and the switch is queued only after that.
        if ( !this.HasFadedOut( UsingEntity, false, false, Result ) )
            return AbilityUseResultType.DeferExecution;
        // A null chunk with (0,0) sends the entity to the world map.
        UsingEntity.EnqueueSwitchToChunk( null, ZenmevelPoint.ZeroZeroPoint );
        // Coming back to the world map from a region ends the strategic turn, whose summary shows
        // on reaching the map. The keep, where characters start out, is no such trip.
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient && UsingEntity.CurrentChunk != null && UsingEntity.CurrentChunk.Region != null &&
             UsingEntity.CurrentChunk.Region.TypeData.TileType != WorldMapTileType.EvilOverlordsKeep )
            Game.Instance.QueueAbilityUse( QueuedAbilityUse.Create( -1L, Ability.Create( AbilityType.AdvanceTurnRaw ) ) );
        // The turn use is queued separately, so it runs on its own later pass rather than within
        // this exit.
        return AbilityUseResultType.Success;
    }

    private AbilityUseResultType Helper_EnterGroundLevelChunk( GameEntity UsingEntity, AbilityUseResult Result )
    {
        if ( UsingEntity == null || UsingEntity.PlayerCharacterInstanceSubData == null )
            return AbilityUseResultType.FailedDueToMissingTargetEntity;
        // Only regions that have already been generated are found, so standing over ungenerated
        // land fails.
        Region region = World.Instance.FindRegionAtWorldMapLocationOnlyAfterGenerated( UsingEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim );
        if ( region == null )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion;
        // The region is checked before the fade, so a missing region fails at once instead of
        // waiting for a fade.
        if ( !this.HasFadedOut( UsingEntity, false, false, Result ) )
            return AbilityUseResultType.DeferExecution;
        int chunkID = region.GetGroundLevelChunkIDToSpawnIn( false, false, Result );
        AbilityUseResultType earlyOut;
        // When no chunk comes back, the helper's own result is returned as it stands.
        Chunk chunk = GetChunkIfExistsOrGenerateItOnServerOrNullOnClient( UsingEntity, chunkID, Result, region, true, out earlyOut );
        if ( chunk == null )
            return earlyOut;
        ZenmevelPoint spawn = ZenmevelPoint.ZeroZeroPoint;
        // Only the generating process searches for an outdoor entrance: outward or inward by type,
        // falling back to the chunk's fallback point when none is found.
        if ( Result.IsBeingGeneratedByThisProcess )
        {
            TileBehaviorType entrance = this.TypeData.RawType == AbilityType.EnterGroundLevelChunkMovingOutward ? TileBehaviorType.OutdoorCrossChunkOutward : TileBehaviorType.OutdoorCrossChunkInward;
            spawn = chunk.FindOutdoorPointToSpawnAt( entrance, true, Result );
            if ( spawn == ZenmevelPoint.ZeroZeroPoint )
                spawn = chunk.FindFallbackSpawnPoint();
        }
        spawn = Helper_ShareSpawnPoint( spawn, Result );
        UsingEntity.EnqueueSwitchToChunk( chunk, spawn );
        return AbilityUseResultType.Success;
    }

    private AbilityUseResultType Helper_EnterLinkedChunk( GameEntity UsingEntity, GameEntity Door, QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result )
    {
        if ( UsingEntity == null || UsingEntity.CurrentChunk == null )
            return AbilityUseResultType.FailedDueToMissingTargetEntity;
        // The link is resolved within the user's current region.
        Region region = UsingEntity.CurrentChunk.Region;
        DungeonNode node;
        if ( Door != null )
        {
            int entranceIndexToFind;
            node = Door.GetLinkedDungeonNodeBehindDoorSim( QueuedAbilityUse.TargetEntranceIndex, false, out entranceIndexToFind, Result );
        }
        else
        {
            // No door: leave the interior for the first chunk of the dungeon it belongs to.
            DungeonNode current = UsingEntity.CurrentChunk.Metadata == null ? null : UsingEntity.CurrentChunk.Metadata.DungeonNode;
            // The parent is looked up by ParentDungeonID; when none is found, the current dungeon
            // itself is used.
            DungeonMetadata parent = current == null || current.Dungeon == null ? null : region.FindDungeonByID( current.Dungeon.ParentDungeonID );
            if ( parent == null && current != null && current.Dungeon != null )
                parent = current.Dungeon;
            // Its first node is the destination, and an empty node list leaves no destination, so
            // the use fails.
            node = parent == null || parent.DungeonNodeList.Count == 0 ? null : parent.DungeonNodeList[0];
        }
        if ( node == null )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetChunkMetadata;
        // The destination is resolved before the fade, so an unresolvable link fails at once.
        if ( !this.HasFadedOut( UsingEntity, false, false, Result ) )
            return AbilityUseResultType.DeferExecution;
        // Only the generating process creates missing chunk metadata for the node.
        if ( Result.IsBeingGeneratedByThisProcess )
            ChunkMetadata.CreateFromDungeonNodeIfNotExists( node, region );
        AbilityUseResultType earlyOut;
        Chunk chunk = GetChunkIfExistsOrGenerateItOnServerOrNullOnClient( UsingEntity, node.ChunkID, Result, region, true, out earlyOut );
        if ( chunk == null )
            return earlyOut;
        ZenmevelPoint spawn = ZenmevelPoint.ZeroZeroPoint;
        if ( Result.IsBeingGeneratedByThisProcess )
        {
            // The matching entrance on the far side gives the spawn point through its first
            // entrance definition; otherwise the chunk's fallback point is used.
            GameEntity otherSide = Door == null ? null : chunk.GetEntityWithEntranceToSpawnAt( Door );
            if ( otherSide != null && otherSide.TypeData.StaticObjectSubData.EntranceDefinitions != null && otherSide.TypeData.StaticObjectSubData.EntranceDefinitions.Length > 0 )
                spawn = otherSide.TypeData.StaticObjectSubData.EntranceDefinitions[0].GetSpawnPoint( otherSide );
            else
                spawn = chunk.FindFallbackSpawnPoint();
        }
        spawn = Helper_ShareSpawnPoint( spawn, Result );
        UsingEntity.EnqueueSwitchToChunk( chunk, spawn );
        return AbilityUseResultType.Success;
    }

    private AbilityUseResultType Helper_SpawnInChunk( GameEntity UsingEntity, QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result )
    {
        if ( UsingEntity == null )
            return AbilityUseResultType.FailedDueToMissingTargetEntity;
        int regionID = QueuedAbilityUse.TargetRegionID;
        int chunkID = QueuedAbilityUse.TargetChunkID;
        // A negative region ID falls back to both IDs of the chunk the user is in, replacing the
        // queued chunk ID too.
        if ( regionID < 0 && UsingEntity.CurrentChunk != null )
        {
            regionID = UsingEntity.CurrentChunk.RegionPrimaryKeyID;
            chunkID = UsingEntity.CurrentChunk.ChunkPrimaryKeyID;
        }
        Region region = World.Instance.GetRegionByPrimaryKeyID( regionID );
        if ( region == null )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion;
        // SpawnInChunkWithoutTransitions never waits for a fade; the main-menu type passes true to
        // HasFadedOut.
        if ( this.TypeData.RawType != AbilityType.SpawnInChunkWithoutTransitions && !this.HasFadedOut( UsingEntity, this.TypeData.RawType == AbilityType.SpawnInChunkFromMainMenu, false, Result ) )
            return AbilityUseResultType.DeferExecution;
        AbilityUseResultType earlyOut;
        Chunk chunk = GetChunkIfExistsOrGenerateItOnServerOrNullOnClient( UsingEntity, chunkID, Result, region, true, out earlyOut );
        if ( chunk == null )
            return earlyOut;
        ZenmevelPoint spawn = QueuedAbilityUse.TargetPoint;
        // A queued point is kept unless it is (0,0) or the chunk is being recreated, in which case
        // the fallback point is used.
        if ( Result.IsBeingGeneratedByThisProcess && ( spawn == ZenmevelPoint.ZeroZeroPoint || this.TypeData.RawType == AbilityType.RecreateDefunctChunk ) )
            spawn = chunk.FindFallbackSpawnPoint();
        spawn = Helper_ShareSpawnPoint( spawn, Result );
        UsingEntity.EnqueueSwitchToChunk( chunk, spawn );
        return AbilityUseResultType.Success;
    }
    #endregion

    #region Strategic
    private AbilityUseResultType Helper_SendNPCsOnDispatchMission( GameEntity UsingEntity, QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result )
    {
        // The destination is found from the target point in world map coordinates.
        Region targetRegion = World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates( QueuedAbilityUse.TargetPoint );
        if ( targetRegion == null )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion;
        if ( QueuedAbilityUse.NPCIDs == null || QueuedAbilityUse.NPCIDs.Count == 0 )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindNPC;
        // The player who gave the order hears back: the dispatch windows unlock and close, and the
        // mission's results text shows.
        bool isLocalOrder = Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && UsingEntity != null &&
            Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == UsingEntity;
        // Only the last non-empty message is shown. For example, if the first NPC reports text and
        // the second reports none, the first NPC's text is shown.
        string lastResultsMessage = "";
        for ( int i = 0; i < QueuedAbilityUse.NPCIDs.Count; i++ )
        {
            NPCStateDescriptor npc = World.Instance.FindDescriptorForNPC( QueuedAbilityUse.NPCIDs[i] );
            // An NPC that can't be found ends the use at once, after any earlier NPCs in the list
            // were already handled and before the resync.
            if ( npc == null )
                return AbilityUseResultType.FailedDueToNotBeingAbleToFindNPC;
            string resultsMessage;
            AbilityUseResultType resultType = TryExecuteInner_SendNPCOnDispatchMissionHelper( UsingEntity, npc, targetRegion, QueuedAbilityUse, Result, out resultsMessage );
            // Unknown means this NPC went ahead. Any other value is final: it is returned at once
            // and unlocks the local dispatch window.
            if ( resultType != AbilityUseResultType.Unknown )
            {
                if ( isLocalOrder )
                    DispatchSpecificNPCInterface.Instance.isWaitingOnResponseFromServer = false;
                return resultType;
            }
            if ( !string.IsNullOrEmpty( resultsMessage ) )
                lastResultsMessage = resultsMessage;
        }
        // The resync runs only after every NPC was sent, so the snapshot includes all of them.
        Helper_ResyncStrategyGameData( QueuedAbilityUse, Result );
        if ( isLocalOrder )
            DispatchSpecificNPCInterface.Instance.ReceiveNotificationFromServerOfOrderPerformed( lastResultsMessage );
        return AbilityUseResultType.Success;
    }
    #endregion
}
