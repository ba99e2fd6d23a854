/*
 * Runs the per-tick targeting for AI-driven actors and then hands control on:
 * FigureOutPursuitTargetsForAIAndThenContinue decides the pursuit target, then calls
 * MaybeFireAtTargetAILogicInnerAndThenContinue, which picks a ranged target and runs the telegraph
 * countdown before calling CheckForAISpecificActionsInner. The state they share is in
 * ActorInstanceSubData (PursuingTarget, FiringAtTarget, the telegraph fields, turn timers), and
 * two scratch lists, workingPotentialPursuitTargets and workingPotentialFiringTargets, which are
 * cleared before each scan. A separate routine fades an actor's night-time alpha in or out
 * depending on whether a player in the same chunk can see it. GetEffectiveCurrentRangedAttack
 * supplies the health-dependent attack that the firing step uses.
 */
using System;
using System.Xml.Serialization;
using System.IO;

using System.Linq;

public partial class GameEntity {
    #region Monster AI

    /// <summary>
    /// Builds three local flags from the AI type, the time to live, line of sight and drop type,
    /// then uses them to keep, replace or clear PursuingTarget. NPCPathingFollower bypasses the
    /// flags and picks players and command flares itself. Every path ends by calling the firing
    /// step, so this method is the entry to the whole pursue, fire and act chain.
    /// </summary>
    private void FigureOutPursuitTargetsForAIAndThenContinue( MonsterAIType monsterAI, bool canFly )
    {
        // By default nothing is searched, a target that cannot be pursued is dropped, and any
        // valid candidate may be picked at random. Each later step only adjusts these three flags.
        bool findPlayerTargetIfNone = false;
        bool shouldClearTargetingWhenCannotPursue = true;
        bool shouldOnlyPursueClosestTarget = false;

        // isMonster is also passed into the chase-target validity check below as this or null, so
        // non-monsters hand that check no self reference.
        bool isMonster = CalculateIsMonster();
        if ( isMonster )
            UpdateLineOfSightOnPlayers();

        // Only the pursuing-style AI types listed first turn on searching.
        // PursuingClosestHostileOnly also switches to nearest-target selection. Every other type
        // leaves searching off, so with the default clear flag it loses any target further down.
        switch ( monsterAI )
        {
            case MonsterAIType.Pursuing:
            case MonsterAIType.PursuingOrStationaryNonAttacker:
            case MonsterAIType.LinearFlyingDiving://: since it's homing, but only in the first location
            case MonsterAIType.PathingFlying:
            case MonsterAIType.StaysNearCreator:
            case MonsterAIType.PursuingWithHoming:
            case MonsterAIType.PursuingOrStationary:
                findPlayerTargetIfNone = true;
                break;
            case MonsterAIType.PursuingClosestHostileOnly:
                findPlayerTargetIfNone = true;
                shouldOnlyPursueClosestTarget = true;
                break;
            case MonsterAIType.NPCPathingFollower:
            case MonsterAIType.ChangeForm:
            case MonsterAIType.NonPursuingFiresAtSkyboundEnemiesOnly:
            case MonsterAIType.WallCrawler:
            case MonsterAIType.LinearFlying:
            default:
                break;
        }
        // A positive NoTargetingUntilTimeToLiveLessThan delays targeting until little life is
        // left. For example, with a threshold of 3 and TimeToLive 10 searching is turned off; once
        // TimeToLive falls below 3 it stays on.
        if ( this.TypeData.ActorSubData.NoTargetingUntilTimeToLiveLessThan > 0.0f && this.TypeData.ActorSubData.NoTargetingUntilTimeToLiveLessThan < this.ActorInstanceSubData.TimeToLive )
            findPlayerTargetIfNone = false; //save that until it nears the end of its life, then toss out the baddies!

        bool isOutOfSight = false;
        // An existing target is kept: no new search and no clearing. This only applies when
        // searching was still enabled, so a time-to-live delay or a non-pursuing AI type skips
        // this and, with clearing still on, loses the target later.
        if ( findPlayerTargetIfNone && this.ActorInstanceSubData.PursuingTarget != null )
        {
            findPlayerTargetIfNone = false;//we actually have a target, so we don't need to keep shopping around
            shouldClearTargetingWhenCannotPursue = false;//but don't clear our target either - we actually need to go after the guy and murder him. Only a very few NPCs have this option on.

            // Only non-boss actors larger than Normal scale give up on a target they cannot see.
            // They count out-of-sight GameDeltaTime, and at 5.0 they turn searching and clearing
            // back on and restart the count. A locked-on actor still keeps its target through the
            // test at the search step.
            if ( this.TypeData.CollisionProfile.BossType <= BossType.NotABoss && this.TypeData.ActorSubData.MonsterScale > MonsterScale.Normal )
            {
                bool hasLoS = this.CurrentChunk.GetIsThereLineOfSightBetweenPoints( this.CalculateCenterOfMass( 0 ), this.ActorInstanceSubData.PursuingTarget.CalculateCenterOfMass( 0 ) );
                if ( !hasLoS )
                {
                    isOutOfSight = true;
                    this.ActorInstanceSubData.TimePursuingEnemyHasBeenOutOfSight += Game.Instance.GameDeltaTime;
                    if ( this.ActorInstanceSubData.TimePursuingEnemyHasBeenOutOfSight >= 5.0f )//arbitrary
                    {
                        findPlayerTargetIfNone = true;
                        shouldClearTargetingWhenCannotPursue = true;
                        this.ActorInstanceSubData.TimePursuingEnemyHasBeenOutOfSight = 0.0f;
                    }
                }                
            }
        }
        // Any tick where the target was seen, or where no check ran, resets the count, so the 5.0
        // must be spent out of sight without a break.
        if ( !isOutOfSight )
            this.ActorInstanceSubData.TimePursuingEnemyHasBeenOutOfSight = 0.0f;

        //drops get special pursuit
        switch ( this.TypeData.FinalType )
        {
            // Attractive drops throw away their target and lock on each call and always search
            // again, so they re-choose whom to float toward on every tick.
            case GameEntityType.MinorHealingAttractiveDrop:
            case GameEntityType.MinorAttractiveAmmoDrop:
                findPlayerTargetIfNone = true;
                shouldClearTargetingWhenCannotPursue = true;
                this.ActorInstanceSubData.IsLockedOntoChaseTargetUntilWeDie = false;
                this.ActorInstanceSubData.PursuingTarget = null;
                break;
        }

        // NPCPathingFollower turns off both the search and the clearing below, and picks its own
        // target. That target is the nearest player mech in this chunk that is not invincible this
        // frame and not counted as absent for targeting. If no player qualifies the target stays
        // null.
        switch ( monsterAI )
        {
            case MonsterAIType.NPCPathingFollower:
                findPlayerTargetIfNone = false;
                shouldClearTargetingWhenCannotPursue = false;
                ActorInstanceSubData.PursuingTarget = null;

                //start off by shopping around for non-dead players, and if none are available
                //then we can just wander around aimlessly
                int closestPlayerDistance = -1;
                for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
                {
                    PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                    if (account == null)
                        continue; //should never happen, but just in case right after starting the game.
                    GameEntity playerMech = account.CurrentlyControlledEntity;
                    if ( playerMech == null )
                        continue;

                    if ( playerMech.CurrentChunk != this.CurrentChunk )
                        continue;

                    if ( playerMech.ActorInstanceSubData.IsInvincibleThisFrame )
                        continue;

                    if (playerMech.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForTargeting))
                        continue;                    

                    int dist = Mat.ApproxDistanceBetweenPointsFast( this.CurrentLocation, playerMech.CurrentLocation );
                    // The first qualifying player is taken whatever the -1 start value is, and
                    // later ones replace it only when strictly closer. On a tie in distance, the
                    // player earlier in AllPlayerAccounts wins.
                    if ( ActorInstanceSubData.PursuingTarget == null || dist < closestPlayerDistance )
                    {
                        ActorInstanceSubData.PursuingTarget = playerMech;
                        closestPlayerDistance = dist;
                    }
                }
                break;
            default:
                break;
        }

        // Searching can still be off here for the NPC follower, for a delayed time to live, or for
        // a kept target. In those cases control goes to the clearing branch instead.
        if ( findPlayerTargetIfNone )
        {
            // && binds tighter than ||, so this reads as (may switch and not locked) or no target
            // at all. An actor that never switches, or is locked until death, only searches again
            // once its target is null.
            if ( !this.TypeData.ActorSubData.NeverSwitchesChaseTarget && !this.ActorInstanceSubData.IsLockedOntoChaseTargetUntilWeDie || ActorInstanceSubData.PursuingTarget == null )
            {
                // The target is cleared before searching, so if every branch below finds nothing,
                // the actor ends the tick with no target.
                ActorInstanceSubData.PursuingTarget = null;
                // All include flags start false and only the two drop types set any of them. For
                // other actors, the stance flags passed below decide who counts as valid.
                bool includePlayers = false;
                bool includeNPCs = false;
                bool includeEnemies = false;
                bool isHarmlessDropTarget = false;
                bool seeksLowestHealthTarget = false;

                // Healing drops go to the lowest-health player or NPC within 1000. Ammo drops
                // consider players and mark themselves as a harmless drop target.
                switch ( this.TypeData.FinalType )
                {
                    case GameEntityType.MinorHealingAttractiveDrop:
                        seeksLowestHealthTarget = true;
                        break;
                    case GameEntityType.MinorAttractiveAmmoDrop:
                        includePlayers = true;
                        isHarmlessDropTarget = true;
                        break;
                }

                bool allowsFriendlyFireWhenPursuing = false;
                // Friendly fire while pursuing is only passed in the last stance branch, so it
                // only matters for actors whose FollowStance matches none of the three named
                // stances.
                switch ( monsterAI )
                {
                    case MonsterAIType.LinearFlyingDiving://: since it's homing, but only in the first location
                        allowsFriendlyFireWhenPursuing = true;
                        break;
                    default:
                        break;
                }

                // The candidate pool is chosen by FollowStance, and the fifth to seventh boolean
                // arguments of the validity check change with it. A candidate must pass that check
                // and also AI_GetShouldPursueEntity.
                if ( seeksLowestHealthTarget )
                    ActorInstanceSubData.PursuingTarget = FindLowestHealthPlayerOrNPCInRange( 1000 );
                else if ( this.TypeData.CollisionProfile.FollowStance == FollowStance.FollowsAnyone )
                {
                    // The pick is uniform at random among valid candidates: Next(0, Count)
                    // excludes Count, so any index from 0 to Count-1 can come up. This runs on
                    // every search tick, so the chosen target can change from one tick to the
                    // next.
                    workingPotentialPursuitTargets.Clear();
                    GameEntity possibleTarget = null;
                    for ( int i = 0; i < this.CurrentChunk.GameEntities.Count; i++ )
                    {
                        possibleTarget = this.CurrentChunk.GameEntities[i];
                        if ( !possibleTarget.AI_GetIsValidChaseTargetForEntitySimulatedByThisProcess( includePlayers, includeNPCs, includeEnemies, isHarmlessDropTarget, true, false, false, false, this.ActorInstanceSubData.Facing, this.CurrentLocation.X, false, this.CurrentChunk.ChunkPrimaryKeyID, isMonster ? this : null, this.TypeData.CollisionProfile.CollidesWithNonWaterOrLava ) )
                            continue;
                        if ( this.AI_GetShouldPursueEntity( possibleTarget ) )
                            workingPotentialPursuitTargets.Add( possibleTarget );
                    }
                    if ( workingPotentialPursuitTargets.Count > 0 )
                    {
                        this.ActorInstanceSubData.PursuingTarget = workingPotentialPursuitTargets[Configuration.PermanentRandom.Next( 0, workingPotentialPursuitTargets.Count )];
                        workingPotentialPursuitTargets.Clear();
                    }
                }
                else if ( this.TypeData.CollisionProfile.FollowStance == FollowStance.FollowsMonsters )
                {
                    // This is the same scan with the sixth boolean set instead of the fifth. It is
                    // the only branch that honours the closest-only flag.
                    workingPotentialPursuitTargets.Clear();
                    GameEntity possibleTarget = null;
                    for ( int i = 0; i < this.CurrentChunk.GameEntities.Count; i++ )
                    {
                        possibleTarget = this.CurrentChunk.GameEntities[i];
                        if ( !possibleTarget.AI_GetIsValidChaseTargetForEntitySimulatedByThisProcess( includePlayers, includeNPCs, includeEnemies, isHarmlessDropTarget, false, true, false, false, this.ActorInstanceSubData.Facing, this.CurrentLocation.X, false, this.CurrentChunk.ChunkPrimaryKeyID, isMonster ? this : null, this.TypeData.CollisionProfile.CollidesWithNonWaterOrLava ) )
                            continue;
                        if ( this.AI_GetShouldPursueEntity( possibleTarget ) )
                            workingPotentialPursuitTargets.Add( possibleTarget );
                    }


                    if ( workingPotentialPursuitTargets.Count > 0 )
                    {
                        // The closest candidate by approximate distance wins, and ties keep the
                        // earlier entity in the chunk list. Unlike the random path, this one
                        // leaves the list filled; it is cleared again before the next scan.
                        if ( shouldOnlyPursueClosestTarget )
                        {//this version is for pursuing-or-stationary guys who should prioritize their visible pursuers, but otherwise not bounce around
                            this.ActorInstanceSubData.PursuingTarget = null;
                            // The large start value is only a fallback, because the first
                            // candidate is always taken through the null test.
                            int cascadingBestDistance = 1000000000;
                            for ( int i = 0; i < workingPotentialPursuitTargets.Count; i++ )
                            {
                                GameEntity candidate = workingPotentialPursuitTargets[i];
                                int dist = Mat.ApproxDistanceBetweenPointsFast( this.CurrentLocation, candidate.CurrentLocation );
                                if ( ActorInstanceSubData.PursuingTarget == null || dist < cascadingBestDistance )
                                {
                                    ActorInstanceSubData.PursuingTarget = candidate;
                                    cascadingBestDistance = dist;
                                }
                            }
                        }
                        else
                        {//this one is for everyone who always wants to have a target
                            this.ActorInstanceSubData.PursuingTarget = workingPotentialPursuitTargets[Configuration.PermanentRandom.Next( 0, workingPotentialPursuitTargets.Count )];
                            workingPotentialPursuitTargets.Clear();
                        }
                    }
                }
                else if ( this.TypeData.CollisionProfile.FollowStance == FollowStance.FollowsCreator )
                {
                    // The actor follows the first entity in the chunk whose PrimaryKeyID matches
                    // CreatedByEntityWithID. If the creator is not in this chunk, the target stays
                    // null.
                    GameEntity possibleTarget = null;
                    for ( int i = 0; i < this.CurrentChunk.GameEntities.Count; i++ )
                    {
                        possibleTarget = this.CurrentChunk.GameEntities[i];
                        if ( possibleTarget.PrimaryKeyID == this.CreatedByEntityWithID )
                        {
                            this.ActorInstanceSubData.PursuingTarget = possibleTarget;
                            break;
                        }
                    }
                }
                else //should never happen - players or NPCs or neutral monsters or terrain saying who to follow
                {
                    // Any other stance sets the seventh boolean and passes
                    // allowsFriendlyFireWhenPursuing, then picks at random like the FollowsAnyone
                    // branch.
                    workingPotentialPursuitTargets.Clear();
                    GameEntity possibleTarget = null;
                    for ( int i = 0; i < this.CurrentChunk.GameEntities.Count; i++ )
                    {
                        possibleTarget = this.CurrentChunk.GameEntities[i];
                        if ( !possibleTarget.AI_GetIsValidChaseTargetForEntitySimulatedByThisProcess( includePlayers, includeNPCs, includeEnemies, isHarmlessDropTarget, false, false, true, allowsFriendlyFireWhenPursuing, this.ActorInstanceSubData.Facing, this.CurrentLocation.X, false, this.CurrentChunk.ChunkPrimaryKeyID, isMonster ? this : null, this.TypeData.CollisionProfile.CollidesWithNonWaterOrLava ) )
                            continue;
                        if ( this.AI_GetShouldPursueEntity( possibleTarget ) )
                            workingPotentialPursuitTargets.Add( possibleTarget );
                    }

                    if ( workingPotentialPursuitTargets.Count > 0 )
                    {
                        this.ActorInstanceSubData.PursuingTarget = workingPotentialPursuitTargets[Configuration.PermanentRandom.Next( 0, workingPotentialPursuitTargets.Count )];
                        workingPotentialPursuitTargets.Clear();
                    }
                }
            }
        }
        else
        {
            // This is reached when no search is allowed. The target and homing are dropped unless
            // an earlier step kept them, as when a live target exists or the AI is
            // NPCPathingFollower.
            if ( shouldClearTargetingWhenCannotPursue )
            {
                ActorInstanceSubData.PursuingTarget = null;
                ActorInstanceSubData.IsCurrentlyHoming = false;
            }
        }

        // While the target is closer than the configured distance, the max-turn time goes back to
        // zero and the poor-turn timer is refilled on every tick. The timer therefore only starts
        // to run down once the actor moves back out of that distance.
        if ( this.TypeData.ActorSubData.UsePoorAngularTurnAfterGetsWithinDistanceOfPursuer > 0 && this.ActorInstanceSubData.PursuingTarget != null )
            if ( Mat.ApproxDistanceBetweenPointsFast( this.CurrentLocation, this.ActorInstanceSubData.PursuingTarget.CurrentLocation ) < this.TypeData.ActorSubData.UsePoorAngularTurnAfterGetsWithinDistanceOfPursuer )
            {
                this.ActorInstanceSubData.SecondsDuringCurrentMaximumAngularTurn = 0.0f;
                this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn = this.TypeData.ActorSubData.SecondsRemainingForPoorAngularTurnAfterHit;
            }

        switch (monsterAI)
        {
            case MonsterAIType.NPCPathingFollower:
                findPlayerTargetIfNone = false;
                shouldClearTargetingWhenCannotPursue = false;

                //see if there's any command flares and head for those
                GameEntity closestCommandFlare = null;
                int closestCommandFlareDistance = -1;
                // A NPCPathingFollower prefers the nearest command flare in its chunk over the
                // player it picked earlier. Flares marked absent for targeting, and flares farther
                // than 1000, are ignored. If no flare qualifies, the player target stays.
                for ( int i = 0; i < this.CurrentChunk.GameEntities.Count; i++ )
                {
                    GameEntity possibleFlare = CurrentChunk.GameEntities[i];
                    if ( possibleFlare == null || possibleFlare.TypeData.FinalType != GameEntityType.CommandFlare )
                        continue;
                    if ( possibleFlare.GetIsConsideredAbsentFromChunk( AbsenteeType.MostPessimisticForTargeting ) )
                        continue;

                    int dist = Mat.ApproxDistanceBetweenPointsFast( this.CurrentLocation, possibleFlare.CurrentLocation, -1 );
                    // For example, a flare at distance 1200 is skipped even if it is the only one,
                    // while flares at 400 and 900 both pass and the one at 400 is chosen.
                    if (dist > 1000) //Monsters should never bother with commands that are more than this distance away. They will wander, or attack the mechs who follow them.
                        continue;

                    if ( closestCommandFlare == null || dist < closestCommandFlareDistance )
                    {
                        closestCommandFlare = possibleFlare;
                        closestCommandFlareDistance = dist;
                    }
                }
                if ( closestCommandFlare != null )
                    ActorInstanceSubData.PursuingTarget = closestCommandFlare;

                break;
            default:
                break;
        }

        if ( ActorInstanceSubData.PursuingTarget != null )
        {
            //if the thing must face one and only one time after deserialization, since we only define one target post deserialization, then do this.
            if ( TypeData.ActorSubData.CanOnlyChangeFacingOnceAfterDeserializationFromDisk && !ActorInstanceSubData.HaveFacedChaseTarget )
            {
                // The actor faces West when it stands to the right of its target, and East
                // otherwise, including when both share the same X. HaveFacedChaseTarget then stops
                // it from turning again.
                if ( this.CurrentLocation.X > ActorInstanceSubData.PursuingTarget.CurrentLocation.X )
                    ActorInstanceSubData.SetFacing( ActorFacingDirection.West, true );
                else
                    ActorInstanceSubData.SetFacing( ActorFacingDirection.East, true );
                ActorInstanceSubData.HaveFacedChaseTarget = true;
            }
        }


        // This call runs whatever happened above, including when no target was found.
        MaybeFireAtTargetAILogicInnerAndThenContinue(monsterAI, canFly);
    }

    private void UpdateLineOfSightOnPlayers()
    {
    }

    private void UpdateNighttimeVisibility()
    {
        // Actors with no night-time range set, or with no instance data, leave their alpha
        // untouched.
        if ( this.TypeData.ActorSubData == null || this.TypeData.ActorSubData.NighttimeRangeBeyondWhichCannotBeSeen <= 0 )
            return;
        if ( this.ActorInstanceSubData == null ) //I guess sometimes this is happening. Not sure on the mechanic. So, just skipping
            return;

        bool canBeSeen = false;
        // In daytime the actor always counts as seen. At night it needs a player mech in the same
        // chunk, within range, with a line of sight to it.
        if ( !World.Instance.GetIsCurrentTimeOfDayDuringNightForSpellModifierPurposesSim() )
            canBeSeen = true;
        else
        {
            ZenmevelPoint fromPoint = this.CalculateCenterOfMass( 0 );
            for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
            {
                PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                if ( account.CurrentlyControlledEntity == null )
                    continue;
                if ( account.CurrentlyControlledEntity.CurrentChunk == null )
                    continue;
                if ( account.CurrentlyControlledEntity.CurrentChunk != this.CurrentChunk )
                    continue;
                // Only mechs farther than the range are skipped, so a mech exactly at the range
                // distance still gets the sight test.
                if ( Mat.ApproxDistanceBetweenPointsFast( account.CurrentlyControlledEntity.CurrentLocation, this.CurrentLocation, this.TypeData.ActorSubData.NighttimeRangeBeyondWhichCannotBeSeen ) > this.TypeData.ActorSubData.NighttimeRangeBeyondWhichCannotBeSeen )
                    continue;
                // Sight runs from this actor's centre of mass to the top, bottom, right and left
                // centre points of the mech. The first clear line is enough, and the loop stops at
                // the first player who can see.
                if ( this.CurrentChunk.GetIsThereLineOfSightBetweenPoints( fromPoint, account.CurrentlyControlledEntity.CalculateTopCenterPoint() )
                    || this.CurrentChunk.GetIsThereLineOfSightBetweenPoints( fromPoint, account.CurrentlyControlledEntity.CalculateBottomCenterPoint() )
                    || this.CurrentChunk.GetIsThereLineOfSightBetweenPoints( fromPoint, account.CurrentlyControlledEntity.CalculateRightCenterPoint() )
                    || this.CurrentChunk.GetIsThereLineOfSightBetweenPoints( fromPoint, account.CurrentlyControlledEntity.CalculateLeftCenterPoint() ) )
                {
                    canBeSeen = true;
                    break;
                }
            }
        }

        if ( canBeSeen )
        {
            // The alpha moves by GameDeltaTime per tick and is clamped to the range 0 to 1. A full
            // fade takes 1.0 of total delta, for example four ticks of 0.25.
            this.ActorInstanceSubData.CurrentNighttimeAlpha += Game.Instance.GameDeltaTime;
            if ( this.ActorInstanceSubData.CurrentNighttimeAlpha >= 1.0f )
                this.ActorInstanceSubData.CurrentNighttimeAlpha = 1.0f;
        }
        else
        {
            this.ActorInstanceSubData.CurrentNighttimeAlpha -= Game.Instance.GameDeltaTime;
            if ( this.ActorInstanceSubData.CurrentNighttimeAlpha <= 0.0f )
                this.ActorInstanceSubData.CurrentNighttimeAlpha = 0.0f;
        }
    }

    public bool MonsterOnly_GetHasLineOnPlayerEntityID( long PlayerEntityID )
    {
        return true;
    }

    public AbilityTypeData GetEffectiveCurrentRangedAttack()
    {
        // A null is returned when the instance data, the actor type data or the current behavior
        // is missing. The attack picked can itself be null, and the caller treats that as having
        // no ranged attack.
        if ( this.ActorInstanceSubData == null
            || this.TypeData.ActorSubData == null
            || this.ActorInstanceSubData.aiCurrentBehavior == null )
            return null;
        bool isHealthBelowHalf = this.GetIsHealthConsideredBelowHalf();
        if ( isHealthBelowHalf )
            return this.ActorInstanceSubData.aiCurrentBehavior.RangedAttackBelowHalfHealth;
        else
            return this.ActorInstanceSubData.aiCurrentBehavior.RangedAttackAboveHalfHealth;
    }

    /// <summary>
    /// Target selection and the telegraph countdown both run only when this process may issue
    /// non-melee attack commands for the actor. The trapped check and the hand-off to
    /// CheckForAISpecificActionsInner run in every case.
    /// </summary>
    private void MaybeFireAtTargetAILogicInnerAndThenContinue( MonsterAIType monsterAI, bool canFly )
    {
        if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayIssueNonMeleeAttackAICommandsForThisEntity() )
        {
            AbilityTypeData possibleRangedAttack = GetEffectiveCurrentRangedAttack();
            // Speed is the sum of the absolute last adjusted X and Y moves. For example, moves of
            // 1 and -1 give 2.
            double currentSpeed = Math.Abs( ActorInstanceSubData.LastMovedXAdjusted ) + Math.Abs( ActorInstanceSubData.LastMovedYAdjusted );
            // A new shot is looked for only when an attack exists and no telegraph is counting
            // down. A positive speed floor must also be strictly exceeded: with a floor of 2, the
            // speed 2 above launches nothing.
            if ( possibleRangedAttack != null
                && ActorInstanceSubData.RemainingTelegraphingTime <= 0.0f
                && ( this.TypeData.ActorSubData.LaunchNoRangedAttacksWhenSpeedIsLessThan <= 0.0f
                    || currentSpeed > this.TypeData.ActorSubData.LaunchNoRangedAttacksWhenSpeedIsLessThan ) )
            {
                // FiringAtTarget is reset at the start of every selection, so it stays null when
                // nothing qualifies.
                ActorInstanceSubData.FiringAtTarget = null;
                workingPotentialFiringTargets.Clear();

                // Only monster-team and hate-everyone stances include enemies. Other stances leave
                // that to the stance value passed into the validity check.
                bool includeEnemies = false;
                switch ( this.TypeData.CollisionProfile.AttackStance )
                {
                    case AttackStance.IAmOnTheMonsterTeam:
                    case AttackStance.HatesEveryone:
                        includeEnemies = true;
                        break;
                    default:
                        break;
                }

                bool includeSpacedBuildingsOnly = false;
                switch ( monsterAI )
                {
                    case MonsterAIType.NonPursuingFiresAtSkyboundEnemiesOnly:
                        includeSpacedBuildingsOnly = true;
                        break;
                    default:
                        break;
                }


                ZenmevelPoint ourPoint = this.CalculateCenterOfMass( 0 );
                // The damaged firing range applies once lost stamina rounds to at least 1. For
                // example, 0.4 rounds to 0 and keeps the normal range, while 1.2 switches to
                // RangedFiringRangeWhenDamaged.
                int firingDistance = ActorInstanceSubData.aiCurrentBehavior.RangedFiringRange;
                if ( UnityEngine.Mathf.RoundToInt( this.GetLostStamina() ) > 0 )
                    firingDistance = ActorInstanceSubData.aiCurrentBehavior.RangedFiringRangeWhenDamaged;
                GameEntity possibleTarget = null;
                for ( int i = 0; i < CurrentChunk.GameEntities.Count; i++ )
                {
                    possibleTarget = CurrentChunk.GameEntities[i];
                    // If the attack needs targeting permission, entities that this process may not
                    // target with ability requests are skipped.
                    if (!possibleRangedAttack.DoesNotRequireTargetingPermissionNetworkingPurposes && !possibleTarget.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesTargetingThisEntity())
                        continue;
                    if ( !possibleTarget.AI_GetIsValidTargetToFireAtForEntitySimulatedByThisProcess( includeEnemies, includeSpacedBuildingsOnly, this.TypeData.CollisionProfile.AttackStance ) )
                        continue;

                    int rangedAttackDistance = UnityEngine.Mathf.RoundToInt( firingDistance );
                    ZenmevelPoint targetPoint = possibleTarget.CalculateCenterOfMass( 0 );
                    // A target must be strictly inside the range and also in clear line of sight
                    // from centre of mass to centre of mass.
                    if ( Mat.ApproxDistanceBetweenPointsFast( ourPoint, targetPoint, rangedAttackDistance ) < rangedAttackDistance )
                    {
                        //here, check, do we have an unblocked line of sight to the target? if not, skip
                        bool hasLoS = this.CurrentChunk.GetIsThereLineOfSightBetweenPoints( ourPoint, targetPoint );
                        if ( !hasLoS )
                            continue;//can't shoot them if you can't see 'em!

                        workingPotentialFiringTargets.Add( possibleTarget );
                    }
                }

                //If we somehow didn't find anything - because the target probably isn't a player - 
                //but we're really damaged, and we're a boss, then go ahead and try to attack anything
                //in our entire chunk!
                if ( workingPotentialFiringTargets.Count == 0 && this.lostStamina > 0 && this.TypeData.CollisionProfile.BossType > BossType.NotABoss )
                    for ( int i = 0; i < CurrentChunk.GameEntities.Count; i++ )
                    {
                        possibleTarget = CurrentChunk.GameEntities[i];
                        if ( !possibleRangedAttack.DoesNotRequireTargetingPermissionNetworkingPurposes && !possibleTarget.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesTargetingThisEntity() )
                            continue;
                        if ( !possibleTarget.AI_GetIsValidTargetToFireAtForEntitySimulatedByThisProcess( includeEnemies, includeSpacedBuildingsOnly, this.TypeData.CollisionProfile.AttackStance ) )
                            continue;

                        int rangedAttackDistance = UnityEngine.Mathf.RoundToInt( firingDistance );
                        ZenmevelPoint targetPoint = possibleTarget.CalculateCenterOfMass( 0 );
                        if ( Mat.ApproxDistanceBetweenPointsFast( ourPoint, targetPoint, rangedAttackDistance ) < rangedAttackDistance )
                            workingPotentialFiringTargets.Add( possibleTarget );
                    }

                // One target is picked uniformly at random, and a telegraph for the attack's
                // RawType is started against it. The shot itself is only requested once the
                // countdown below ends.
                if ( workingPotentialFiringTargets.Count > 0 )
                {
                    ActorInstanceSubData.FiringAtTarget = workingPotentialFiringTargets[Configuration.PermanentRandom.Next( 0, workingPotentialFiringTargets.Count )];
                    this.TryToBeginTelegraphingAbility( possibleRangedAttack.RawType, ActorInstanceSubData.FiringAtTarget );

                    workingPotentialFiringTargets.Clear();
                }
            }

            // The countdown lies outside the selection block, so it keeps running on ticks where
            // no new shot can be chosen.
            if ( ActorInstanceSubData.RemainingTelegraphingTime > 0.0f )
            {
                ActorInstanceSubData.RemainingTelegraphingTime -= Game.Instance.GameDeltaTime;
                if ( ActorInstanceSubData.RemainingTelegraphingTime <= 0.0f )
                {
                    ActorInstanceSubData.RemainingTelegraphingTime = 0.0f;
                    if ( this.ActorInstanceSubData.IsTelegraphingForAbilityType != AbilityType.None )
                    {
                        if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() )
                        {
                            // The provisional target is looked up by ID in this chunk. If it has
                            // gone, the current FiringAtTarget is used instead, and the shot is
                            // skipped when neither exists or when a needed targeting permission is
                            // missing.
                            GameEntity target = this.CurrentChunk.GetEntityByPrimaryKeyID( this.ActorInstanceSubData.ProvisionalTargetOfTelegraphedAbility );
                            if ( target == null )
                                target = ActorInstanceSubData.FiringAtTarget;
                            if ( target != null && ( AbilityTypeData.Lookup[(int)this.ActorInstanceSubData.IsTelegraphingForAbilityType].DoesNotRequireTargetingPermissionNetworkingPurposes || target.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesTargetingThisEntity() ) )
                                this.TryToUseAbility( Ability.Create( this.ActorInstanceSubData.IsTelegraphingForAbilityType ), target );
                            // After a shot, attackers with this option set get the poor turn
                            // timer. The timer is refilled even when the shot was skipped for lack
                            // of a target.
                            if ( this.TypeData.ActorSubData.UsePoorAngularTurnAfterRangedAttacks )
                                this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn = this.TypeData.ActorSubData.SecondsRemainingForPoorAngularTurnAfterHit;
                        }
                        // The telegraph type and provisional target are always reset, even when
                        // this process may not request the ability, so a finished telegraph is
                        // never acted on twice.
                        ActorInstanceSubData.IsTelegraphingForAbilityType = AbilityType.None;
                        ActorInstanceSubData.ProvisionalTargetOfTelegraphedAbility = -1;
                    }
                }
            }
        }

        // An actor stuck in an invalid position stops here, after targeting and firing, and skips
        // the AI-specific movement and actions.
        if ( ActorInstanceSubData.IsCurrentlyTrappedInInvalidPosition )
            return; //don't try to move when invalidly placed! Or, at least, don't do any special logic

        CheckForAISpecificActionsInner( monsterAI, canFly );
    }
    #endregion //Monster AI


}
