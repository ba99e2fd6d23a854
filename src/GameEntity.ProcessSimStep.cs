using System;
using System.Collections.Generic;
using UnityEngine;

public partial class GameEntity
{
    /// <summary>
    /// Runs one simulation step for this entity. Early returns: monsters out of AI range of every
    /// player, entities still waiting to appear (or whose parent is), entities already flagged for
    /// removal, dead players once scale and conditions are handled, and actors whose position is
    /// invalid and that die immediately. Everything after the first return depends on CurrentChunk
    /// being set.
    /// </summary>
    public void ProcessSimStep()
    {
        // Rendering skip state is recalculated before any early return, so it stays current even
        // for entities that skip the rest of the step, such as monsters far from every player or
        // entities still waiting to appear. Moving this call below the range gate would leave
        // far-off monsters with stale render state.
        CalculateShouldSkipRendering();

        // Monsters beyond AI range skip the whole step, including timers, so their cooldowns and
        // conditions freeze until a player comes near. A dying monster no longer shows, yet still
        // steps, so its health bar time runs out and it is removed.
        if ( CalculateIsMonster() && !this.ToBeRemovedAfterShrinks )
        {
            // The range test is made here with false, and again near the movement code with true.
            // A monster that fails this first test keeps its scale, timers, conditions, cooldowns
            // and position exactly as they were, because nothing else in the method runs for it on
            // this step.
            if ( !CalculateIsWithinMaximumAIProcessingRangeOfAnyPlayer(false) )
                    return;
        }


        // Resend thresholds, the interjection text check and night visibility are refreshed for
        // every entity that passes the range gate. They run before the appearance delay and the
        // death handling, so they also happen on steps that later return early for those reasons.
        UpdateResendThresholds();
            
        CheckForInvalidTextInterjection();
            
        UpdateNighttimeVisibility();

        // Prior location is captured before anything below can move the entity, so it always holds
        // the position from the start of this step.
        if (this.ActorInstanceSubData != null)
        {
            this.ActorInstanceSubData.PriorLocation = this.currentLocation;
            // The float position is stored together with the integer one, so both forms of the
            // prior location describe the same moment, taken before any movement, knockback,
            // snapping or correction further down can change the entity's place.
            this.ActorInstanceSubData.PriorLocationF = this.CurrentLocationF;
        }
            

        // Player invincibility handling reads chunk metadata, so the whole block is skipped while
        // the avatar has no chunk. Entities without player data never enter it; their just-entered
        // invincibility is handled by the removal request near the stance code.
        if ( this.PlayerCharacterInstanceSubData != null )
        {
            if ( this.CurrentChunk != null )
            {
                // Only a process allowed to request ability uses for this entity may add or remove
                // invincibility; other processes would queue duplicate requests.
                if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() )
                {
                    // The node type chooses between two rules. The armory and game-start nodes
                    // strip the condition whenever it appears, while every other node adds it
                    // while the player is reading a text interjection or a cutscene is running,
                    // and leaves it alone otherwise.
                    switch ( this.CurrentChunk.Metadata.DungeonNode.NodeType )
                    {
                        // These two node types strip the just-entered invincibility as soon as it
                        // is present; every other node instead grants it while a text interjection
                        // or cutscene is running.
                        case DungeonNodeType.OverlordKeepArmory:
                        case DungeonNodeType.OverlordKeepGameStart:
                            {
                                //dont allow anything in the weapon lab/armory to remove invincibility
                                if (this.GetHasCondition(OngoingConditionType.JustEnteredChunkInvincibility))
                                {
                                    // The condition is removed by trying an ability rather than by
                                    // editing the condition list, unlike the dead-player case
                                    // further down, which removes it directly with
                                    // RemoveAnyInstancesOfCondition. The check above keeps this
                                    // from being tried on steps when the condition is absent.
                                    this.TryToUseAbility(Ability.Create(AbilityType.RemoveJustEnteredChunkInvincibilityFromPlayerEntity));
                                }
                                break;
                            }
                        default:
                            {
                                // Cutscene.CurrentScene is a single global value, so any running
                                // cutscene counts for every player avatar stepped on a process
                                // allowed to request uses, not only for the avatar whose actions
                                // started it.
                                if (this.PlayerCharacterInstanceSubData.InTextInterjection != TextInterjectionType.None || Cutscene.CurrentScene != null)
                                {
                                    // The condition check keeps a new grant from being queued
                                    // every step while one is already active.
                                    if (!this.GetHasCondition(OngoingConditionType.JustEnteredChunkInvincibility))
                                    {
                                        // The added grant is the variant with a cooldown. Once the
                                        // condition is present, the check above stops further
                                        // grants until it is gone again, so a long interjection
                                        // gives one grant rather than one for every step.
                                        this.TryToUseAbility(Ability.Create(AbilityType.AddJustEnteredChunkInvincibilityWithCooldown));
                                    }
                                }
                                break;
                            }
                    }
                }
            }
        }
            

        // Only actors have an appearance delay. Entities without actor data go straight on to the
        // parent check, and so do actors whose delay is already zero or below.
        if ( this.ActorInstanceSubData != null )
        {
            // Entities with a pending appearance delay do nothing else until it runs out; the
            // delay counts down by game time each step.
            if ( this.ActorInstanceSubData.TimeLeftBeforeAppearing > 0f )
            {
                // Example: with 0.3 s left and 0.05 s steps, the value falls to 0.25, 0.2, 0.15,
                // 0.1 and 0.05 on five steps that all return early, and reaches about zero on the
                // sixth, which drops into the else branch and carries on with the rest of the
                // step.
                this.ActorInstanceSubData.TimeLeftBeforeAppearing -= Game.Instance.GameDeltaTime;
                if ( this.ActorInstanceSubData.TimeLeftBeforeAppearing > 0f )
                {
                    // While still waiting, a vanished creator zeroes the delay, so on the next
                    // step the entity appears immediately rather than after the full wait.
                    if ( this.CreatedByEntityWithID > 0 )
                    {
                        // Only a positive creator ID is looked up. An entity with no recorded
                        // creator keeps waiting out its full delay, since nothing here can cut it
                        // short. The lookup reads CurrentChunk without a check of its own.
                        GameEntity Creator = this.CurrentChunk.FindFirstGameEntityWithID(this.CreatedByEntityWithID, AbsenteeType.NewAbilityUse);
                        if ( Creator == null )
                            this.ActorInstanceSubData.TimeLeftBeforeAppearing = 0f; //if our creator left, immediately dissappear
                    }
                    // Returning here skips every later part of the step, including the health bar,
                    // freeze, post-damage invincibility and chase timers, so those all stay frozen
                    // while the entity waits, and scale does not grow until the delay ends.
                    return;
                }
                else
                {
                    // When the delay expires this step, the entity first snaps onto the entity it
                    // was meant to appear next to, then continues with the rest of the step.
                    if (this.ActorInstanceSubData.EntityToAppearNextToWhenTimeLeftBeforeAppearingExpires !=
                        null)
                    {
                        // SkipCollision places the entity on the target without testing for
                        // overlap. Any overlap is left to the invalid-position handling further
                        // down, which only runs for types and processes that are allowed to
                        // correct positions.
                        this.SetCurrentLocation(
                                this.ActorInstanceSubData.EntityToAppearNextToWhenTimeLeftBeforeAppearingExpires
                                    .CurrentLocation, CollisionType.SkipCollision, false);
                    }
                }
            }
        }
        // A child whose parent is still waiting to appear stays frozen too, so both appear
        // together.
        if ( this.parentEntity != null )
            if ( this.parentEntity.ActorInstanceSubData != null )
                if ( this.parentEntity.ActorInstanceSubData.TimeLeftBeforeAppearing > 0f )
                    return;


            
        // Only the local player's own avatar on a client is sent back to the world map from a
        // chunk with missing data; the server never does this for anyone.
        if ( this.CurrentChunk.IsChunkMissingRegionOrMetadataOrDungeonNodeOrDungeon &&
                 Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
                 Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this )
        {
            // The message text is read from the current language table under its key and shown in
            // light red. It is added on every step the chunk stays in this state, until the exit
            // request moves the avatar away.
            ZenmevelGUIManager.Instance.AddLocalMessage(Language.Current.GetValue("InvalidChunk"),
                ColorMath.LightRed);
            // The step is not ended after the exit is requested, so the rest of this step still
            // runs in the chunk with missing data. The request is made through the
            // chunk-transition helper rather than by queueing the ability directly.
            this.TryToUseChunkTransitionAbility(AbilityType.ExitToWorldMapChunk, null, -1, -1, false, false, true);
        }

        // This intro entity is set to face west here on every step it reaches this point. The
        // movement code later in the same step can still call SetFacing again if the entity moves,
        // so this only sets the facing it starts the step with.
        if ( this.TypeData.FinalType == GameEntityType.OverlordDemonaicaGameIntroPassive )
            this.ActorInstanceSubData.SetFacing( ActorFacingDirection.West, true );

        // Health bar and freeze-and-shake timers count down to zero and are clamped so they never
        // go negative.
        if ( this.RemainingTimeToShowHealthBarSim > 0f )
        {
            // Example: 1.5 s of health bar time at 0.02 s per step lasts about 75 steps. The
            // shrink-removal path below waits for this value to reach zero, so the same countdown
            // also controls how long a shrunk entity lingers before it is removed.
            this.RemainingTimeToShowHealthBarSim -= Game.Instance.GameDeltaTime;
            if ( this.RemainingTimeToShowHealthBarSim < 0f )
                this.RemainingTimeToShowHealthBarSim = 0f;
        }

        if ( this.RemainingFreezeAndShakeTime > 0f )
        {
            // While this is above zero, actors that cannot move during freeze and shake are held
            // still later in the step. The clamp to zero keeps the later greater-than-zero test
            // exact once the time is up, rather than leaving a small negative remainder.
            this.RemainingFreezeAndShakeTime -= Game.Instance.GameDeltaTime;
            if ( this.RemainingFreezeAndShakeTime < 0f )
                this.RemainingFreezeAndShakeTime = 0f;
        }

        // Only player avatars have these timers. When post-damage invincibility has run out, the
        // flash flag is forced off, so it cannot be left in the on state after the last toggle.
        if ( this.PlayerCharacterInstanceSubData != null )
        {
            if ( this.PlayerCharacterInstanceSubData.RemainingSecondsOfPostDamageInvincibility > 0f )
            {
                // The flash timer is advanced only inside this branch and is not reset in the
                // else, so its leftover carries over into the next invincibility period rather
                // than starting from zero.
                this.PlayerCharacterInstanceSubData.RemainingSecondsOfPostDamageInvincibility -= Game.Instance.GameDeltaTime;
                if ( this.PlayerCharacterInstanceSubData.RemainingSecondsOfPostDamageInvincibility < 0f )
                    this.PlayerCharacterInstanceSubData.RemainingSecondsOfPostDamageInvincibility = 0f;
                // The invincibility flash toggles every 0.05 s of game time; the remainder is
                // kept, so a 0.12 s step toggles once and carries 0.07 s forward instead of
                // dropping it.
                this.PlayerCharacterInstanceSubData.FlashTimerOfInvincibility += Game.Instance.GameDeltaTime;
                // A step shorter than 0.05 s may not toggle at all: at 0.02 s per step the timer
                // goes 0.02, 0.04, 0.06, toggles and keeps 0.01, so the flag flips about every two
                // or three steps.
                if ( this.PlayerCharacterInstanceSubData.FlashTimerOfInvincibility >= 0.05f )
                {
                    this.PlayerCharacterInstanceSubData.FlashTimerOfInvincibility -= 0.05f;
                    this.PlayerCharacterInstanceSubData.IsFlashTimerOfInvincibilityOn =
                        !this.PlayerCharacterInstanceSubData.IsFlashTimerOfInvincibilityOn;
                }
            }
            else
                this.PlayerCharacterInstanceSubData.IsFlashTimerOfInvincibilityOn = false;

            // Only overflow is trimmed here: 14 rounds against a maximum of 12 becomes 12, while 9
            // stays 9, unless the entity is a testing ghost player, which is set to the maximum
            // whatever its current ammo.
            if ( this.CharacterInstanceSubData != null )
            {
                // Ammo above the effective maximum is trimmed; a testing ghost player is refilled
                // to the maximum every step.
                if ( this.CharacterInstanceSubData.CurrentAmmo > this.GetEffectiveMaxAmmo() || this.IsTestingGhostPlayer )
                    this.CharacterInstanceSubData.CurrentAmmo = this.GetEffectiveMaxAmmo();
            }
        }

        // The per-player chase timers exist only for characters that have started one. Each timer
        // counts down on its own, so a character can keep chasing one player without sight after
        // its time for another has run out.
        if ( this.CharacterInstanceSubData != null &&
             this.CharacterInstanceSubData.RemainingSecondsToChaseWithoutLineOfSightByPlayerEntityID != null )
        {
            // Removing a pair shifts the later ones down, so i is stepped back to avoid skipping
            // the next entry.
            for ( int i = 0; i < this.CharacterInstanceSubData.RemainingSecondsToChaseWithoutLineOfSightByPlayerEntityID.GetPairCount(); i++ )
            {
                ZenmevelSparseLookupPair<long, float> chasePair =
                    this.CharacterInstanceSubData.RemainingSecondsToChaseWithoutLineOfSightByPlayerEntityID.GetPairByIndex( i );
                // Example: an entry with 0.03 s left loses 0.05 s this step, reaches -0.02 and is
                // removed, ending the chase without sight of that player. An entry with 0.08 s
                // left keeps 0.03 s for the next step.
                chasePair.Value -= Game.Instance.GameDeltaTime;
                if ( chasePair.Value <= 0f )
                {
                    this.CharacterInstanceSubData.RemainingSecondsToChaseWithoutLineOfSightByPlayerEntityID.RemovePairByKey( chasePair.Key );
                    i--;
                }
            }
        }

        // IsDeadPlayer is read once and reused, so the escape cleanup, the scale branch, the
        // invincibility removal, the out-of-time request and the early return below all see the
        // same answer even if something in between changes the player's state.
        bool isDeadPlayer = this.IsDeadPlayer;
        // A dead player caught in a robot hacking escape drops the condition and queues a fail
        // event for the whole region, so the escape does not outlive the player.
        if ( isDeadPlayer )
        {
            if ( this.CurrentChunk != null )
            {
                // The escape condition is handled only when the dead player has a chunk, since the
                // fail event needs the chunk's region ID. The condition is removed first, so the
                // fail is queued once rather than on every step the player stays dead.
                if ( this.GetHasCondition( OngoingConditionType.IsOnRobotHackingEscape ) )
                {
                    this.RemoveAnyInstancesOfCondition( OngoingConditionType.IsOnRobotHackingEscape );
                    // The fail use is created with -1 rather than this entity's ID, given the
                    // region as its target, and placed on the game's queue instead of the chunk's,
                    // so it is not tied to the dead avatar.
                    QueuedAbilityUse EscapeFirepower = QueuedAbilityUse.Create(-1, Ability.Create(AbilityType.FailRobotHacking));
                    EscapeFirepower.TargetRegionID = this.CurrentChunk.RegionPrimaryKeyID;
                    Game.Instance.QueueAbilityUse(EscapeFirepower);
                }
            }
        }

        // Scale branches are exclusive and checked in order: follow a shrinking or damage-sharing
        // parent, then run the death effect, then the AI target scale, then the full-size
        // override, then the normal grow-to-maximum.
        if ( this.parentEntity != null && ( this.TypeData.IgnoresDamageBecauseParentTakesIt || parentEntity.ToBeRemovedAfterShrinks || parentEntity.CurrentScaleSim < parentEntity.GetEffectiveMaxScaleSim() ) )
        {
            // The child copies its parent's scale, so it shrinks, grows and shares damage-driven
            // scaling with it. While this branch holds, the child's own death effect, AI target
            // scale, full-size override and growth branches are not checked at all.
            this.CurrentScaleSim = this.parentEntity.CurrentScaleSim;
        }
        else if ( this.ToBeRemovedAfterShrinks || DoPreemptiveFadeoutDueToDetectedDeath || DoPreemptiveStopSimAndRenderDueToDetectedDeath || SecondsSinceDeathByProcessedByServer >= 0f || isDeadPlayer )
        {
            // Death effects other than Shrink and DieImmediately match no case, so the entity
            // keeps its current scale and the step goes on to height scaling and the removal
            // check.
            switch ( this.TypeData.DeathEffect )
            {
                case DeathEffect.Shrink:
                    {
                        // Shrinking at 4 per second takes a full-size entity (scale 1) to zero in
                        // 0.25 s.
                        if ( this.CurrentScaleSim > 0f )
                            this.CurrentScaleSim -= 4f * Game.Instance.GameDeltaTime;
                        if ( this.CurrentScaleSim <= 0f )
                        {
                            this.CurrentScaleSim = 0f;
                            // Final removal waits until the health bar has finished showing, so
                            // the last damage stays visible first.
                            if ( this.ToBeRemovedAfterShrinks )
                            {
                                // Until the health bar time is used up, the entity stays at scale
                                // zero and returns on each step, while the health bar countdown
                                // near the top of the step keeps running. Only then is it actually
                                // removed.
                                if ( this.RemainingTimeToShowHealthBarSim <= 0f )
                                {
                                    // The three death flags are reset just before removal, so if
                                    // the entity were stepped again it would not come back into
                                    // this death branch through those flags.
                                    this.ToBeRemovedAfterShrinks = false;
                                    this.DoPreemptiveFadeoutDueToDetectedDeath = false;
                                    this.DoPreemptiveStopSimAndRenderDueToDetectedDeath = false;
                                    // Removal uses the stored removal data when there is one;
                                    // without it, the entity is marked for removal by calling the
                                    // direct setter with true.
                                    if ( this.CurrentRemovalData != null )
                                        this.CurrentRemovalData.ProcessRemovalNow(this);
                                    else
                                        this.DoNotDirectlyCall_SetToBeRemovedNow( true );
                                }
                            }
                        }
                    }
                    // Shrinking entities skip the rest of the step, even before reaching zero.
                    return;
                case DeathEffect.DieImmediately:
                    {
                        // Unlike Shrink, this case does not wait for the health bar or return. The
                        // removal is done at once and the step continues through height scaling
                        // until the removal-flag check after it.
                        this.ToBeRemovedAfterShrinks = false;
                        this.DoPreemptiveFadeoutDueToDetectedDeath = false;
                        this.DoPreemptiveStopSimAndRenderDueToDetectedDeath = false;
                        if ( this.CurrentRemovalData != null )
                            this.CurrentRemovalData.ProcessRemovalNow(this);
                        else
                            this.DoNotDirectlyCall_SetToBeRemovedNow( true );
                    }
                    break;
            }
        }
        else if ( this.ActorInstanceSubData != null &&
                  this.ActorInstanceSubData.aiCurrentBehavior != null &&
                  this.ActorInstanceSubData.aiCurrentBehavior.TargetScaleSim != 1f )
        {
            // AI-driven scale moves 2 per second toward the target and is clamped so it never
            // overshoots; shrinking is also floored at zero.
            if ( this.CurrentScaleSim < this.ActorInstanceSubData.aiCurrentBehavior.TargetScaleSim )
            {
                // Example: growing from 0.5 toward a target of 1.5 at 2 per second takes 0.5 s; at
                // 0.02 s per step that is 25 steps of 0.04, with the last one clamped onto the
                // target.
                this.CurrentScaleSim += 2f * Game.Instance.GameDeltaTime;
                if ( this.CurrentScaleSim >= this.ActorInstanceSubData.aiCurrentBehavior.TargetScaleSim )
                    this.CurrentScaleSim = this.ActorInstanceSubData.aiCurrentBehavior.TargetScaleSim;
            }
            else if ( this.CurrentScaleSim > this.ActorInstanceSubData.aiCurrentBehavior.TargetScaleSim )
            {
                // Shrinking toward a lower target is the mirror of growing, with the target as the
                // floor instead of the ceiling, so the scale settles exactly on the target either
                // way.
                this.CurrentScaleSim -= 2f * Game.Instance.GameDeltaTime;
                if ( this.CurrentScaleSim <= this.ActorInstanceSubData.aiCurrentBehavior.TargetScaleSim )
                    this.CurrentScaleSim = this.ActorInstanceSubData.aiCurrentBehavior.TargetScaleSim;
                if (this.CurrentScaleSim <= 0f)
                    this.CurrentScaleSim = 0f;
            }
        }
        else if ( this.TypeData.OverridesStartingScaleAndAlwaysStartsFullSized )
        {
            // This sets scale 1 on every step without reading GetEffectiveMaxScaleSim or testing
            // collisions, so these types cannot be held small by overlap, and a larger maximum has
            // no effect on them.
            this.CurrentScaleSim = 1f;
        }
        else
        {
            // Above the maximum, scale is cut down in a single step; below it, growth is gradual.
            // An entity pulled out of time does not grow at all while it stays out of time.
            float MaximumScale = this.GetEffectiveMaxScaleSim();
            if ( this.CurrentScaleSim > MaximumScale )
                this.CurrentScaleSim = MaximumScale;
            else if ( this.CurrentScaleSim < MaximumScale && !IsPulledOutOfTime )
            {
                // The old scale is saved first, so the collision test below can put it back
                // exactly, leaving the entity at the size it had at the start of this step.
                float lastCurrentScale = this.CurrentScaleSim;
                // A monster that spawned mid-simulation grows at 0.5 per second, so reaching scale
                // 1 takes about 2 s; spells grow at 18 and other entities at 6 per second.
                if (this.CharacterInstanceSubData != null && this.CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn > 0f)
                {
                    this.CurrentScaleSim += Game.Instance.GameDeltaTime / 2;
                }
                else
                {
                    // At 6 per second a normal entity grows from 0 to 1 in about 0.17 s, and a
                    // spell at 18 per second in about 0.06 s.
                    if (this.TypeData.CollisionProfile.IsSpellActorForCollisions)
                        this.CurrentScaleSim += 18f * Game.Instance.GameDeltaTime;
                    else
                        this.CurrentScaleSim += 6f * Game.Instance.GameDeltaTime;
                }
                // Clamping comes before the collision test, so the test checks the size the entity
                // will actually have, not an overshoot past the maximum.
                if ( this.CurrentScaleSim > MaximumScale )
                    this.CurrentScaleSim = MaximumScale;
                // Growth is undone if the larger body would overlap tiles or other entities, so an
                // entity never grows into a blocked spot; it tries again next step.
                if ( this.CurrentChunk.GetIsValidLocationForExistingEntity
                         ( this,
                           this.CurrentLocation, true, CollisionType.WithActor, CollisionFlags.None, false ) != InvalidLocationTypeFlags.None )
                {
                    //if we're on stuff, go back to how we were
                    this.CurrentScaleSim = lastCurrentScale;
                }
            }
        }

        if (this.CharacterInstanceSubData != null &&
            this.CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn > 0f)
        {
            // The fade-in timer starts only once the monster is full size, or after it has waited
            // 2 s, so a monster blocked from growing still finishes fading in.
            if ( this.CurrentScaleSim == 1f || this.CharacterInstanceSubData.HasBeenWaitingToFadeInFromMidSimSpawnFor >= 2f )
            {
                // Example: a mid-simulation spawn with 1 s of fade-in that is stuck at scale 0.6
                // waits 2 s, then counts its fade-in down over another second, staying invincible
                // throughout through the rebuild below.
                this.CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn -= Game.Instance.GameDeltaTime;
                if (this.CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn < 0f)
                    this.CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn = 0f;
            }
            else
            {
                // The wait counter grows only while the monster is below full size and has waited
                // under 2 s. It is not reset here, so once it reaches 2 s the fade-in keeps
                // counting down even if growth resumes.
                this.CharacterInstanceSubData.HasBeenWaitingToFadeInFromMidSimSpawnFor += Game.Instance.GameDeltaTime;
            }
        }

        // Height-only scale is handled for every entity that gets this far, including ones that
        // copied a parent's scale or followed an AI target, and it is adjusted independently of
        // the main scale.
        float CurrentTarget = this.CalculateTargetHeightOnlyScale();
        float lastCurrentHeightOnlyScale = this.CurrentHeightOnlyScaleSim;
        // didChange records whether any adjustment was tried, so the collision test below runs
        // only on steps where height actually moved toward the target.
        bool didChange = false;
        // Height-only scale moves 8 per second toward its target and is clamped so it never passes
        // the target.
        if ( this.CurrentHeightOnlyScaleSim < CurrentTarget )
        {
            didChange = true;
            // Example: from 0.5 to a target of 1 at 8 per second, a 0.02 s step adds 0.16, so the
            // target is reached on the fourth step, with that last step clamped.
            this.CurrentHeightOnlyScaleSim += 8f * Game.Instance.GameDeltaTime;
            if ( this.CurrentHeightOnlyScaleSim > CurrentTarget )
                this.CurrentHeightOnlyScaleSim = CurrentTarget;
        }
        else if ( this.CurrentHeightOnlyScaleSim > CurrentTarget )
        {
            didChange = true;
            this.CurrentHeightOnlyScaleSim -= 8f * Game.Instance.GameDeltaTime;
            if ( this.CurrentHeightOnlyScaleSim < CurrentTarget )
                this.CurrentHeightOnlyScaleSim = CurrentTarget;
        }
            
        // As with growth, a height change that would leave the entity overlapping something is
        // rolled back for this step.
        if ( didChange )
        {
            if ( this.CurrentChunk.GetIsValidLocationForExistingEntity
                    ( this,
                    this.CurrentLocation, true, CollisionType.WithActor, CollisionFlags.None, false ) != InvalidLocationTypeFlags.None )
            {
                //if we're on stuff, go back to how we were
                this.CurrentHeightOnlyScaleSim = lastCurrentHeightOnlyScale;
            }
        }
            

        //don't process them if they're about to poof
        if ( DoNotSetDirectly_ToBeRemovedNow )
            return;
            
        // Just-entered invincibility is removed from dead players before the per-step flag is
        // rebuilt, so a dead player never gets the flag from that condition. In the rebuild, a
        // type with InvincibleUntilTimeToLiveLessThan of 2 is protected while more than 2 s of
        // life remain; players in a text interjection and monsters still fading in are protected
        // too.
        if ( this.ActorInstanceSubData != null )
        {
            // Dead players lose just-entered invincibility so they cannot stay protected while
            // dead.
            if ( isDeadPlayer )
            {
                //don't let us linger on with invulnerability
                if (this.GetHasCondition(OngoingConditionType.JustEnteredChunkInvincibility))
                    this.RemoveAnyInstancesOfCondition(OngoingConditionType.JustEnteredChunkInvincibility);
            }

            //invincibility; may be modified by AI
            this.ActorInstanceSubData.IsInvincibleThisFrame = false;
            // Invincibility is rebuilt from zero each step; the first matching source wins, and
            // later code may still turn it on.
            if (this.IsTestingGhostPlayer)
                this.ActorInstanceSubData.IsInvincibleThisFrame = true;
            else if ( this.GetHasCondition(OngoingConditionType.JustEnteredChunkInvincibility) )
                this.ActorInstanceSubData.IsInvincibleThisFrame = true;
            else if ( this.TypeData.ActorSubData.InvincibleUntilTimeToLiveLessThan > 0f &&
                      this.TypeData.ActorSubData.InvincibleUntilTimeToLiveLessThan <
                      this.ActorInstanceSubData.TimeToLive )
                this.ActorInstanceSubData.IsInvincibleThisFrame = true;
            else if ( this.PlayerCharacterInstanceSubData != null &&
                      this.PlayerCharacterInstanceSubData.InTextInterjection != TextInterjectionType.None )
                this.ActorInstanceSubData.IsInvincibleThisFrame = true;
            else if ( this.CharacterInstanceSubData != null && this.CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn > 0f )
                this.ActorInstanceSubData.IsInvincibleThisFrame = true;

            // Player facing is always treated as long settled; other actors count time since their
            // last turn.
            if (this.PlayerCharacterInstanceSubData != null)
                this.ActorInstanceSubData.TimeSinceLastFacingChange = 1000f;
            else
                this.ActorInstanceSubData.TimeSinceLastFacingChange += Game.Instance.GameDeltaTime;
        }

        // Entities pulled out of time are invincible and request to come back only when no
        // cross-chunk effects or pending uses exist, so only one such request is ever in flight.
        if ( IsPulledOutOfTime )
        {
            // Entities pulled out of time take only this branch. Condition processing, cooldowns,
            // contacts, time-to-live and movement, which all sit in the else below, do not run for
            // them on this step.
            if ( this.ActorInstanceSubData != null )
                this.ActorInstanceSubData.IsInvincibleThisFrame = true;
                
            // A dead player may still ask to return, even though entities flagged for removal may
            // not. No queued cross-chunk effects may remain either, so the return waits until they
            // have cleared.
            if ( Game.Instance.QueuedCrossChunkEffects.Count <= 0 &&
                    (( this.ToBeRemovedAfterShrinks == false && DoNotSetDirectly_ToBeRemovedNow == false ) || isDeadPlayer) &&
                    this.CurrentChunk != null &&
                    Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity(this) == false &&
                    this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() )
            {
                // The request is placed on the chunk's queue under this entity's own ID; the
                // pending-use check in the condition above finds it there on later steps.
                this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.BringBackIntoTime)));
            }
        }
        else
        {
            // Dead players stop here, after scale and invincibility have been handled.
            if ( isDeadPlayer )
                return;

            // The popup timer stops counting at 20 s to avoid growing without limit.
            if ( this.PlayerCharacterInstanceSubData != null )
                if ( this.PlayerCharacterInstanceSubData.AmountOfTimeSinceLastGravitationalPopup < 20f )
                    this.PlayerCharacterInstanceSubData.AmountOfTimeSinceLastGravitationalPopup += Game.Instance.GameDeltaTime;

            // The condition sources below reach only characters whose type can be an NPC, has a
            // monster ally type, or is at least a minor monster. Other entities get nothing from
            // the worldwide and chunk lists, perks, feats or equipment.
            if ( this.CharacterInstanceSubData != null && this.TypeData.ActorSubData != null && ( this.TypeData.ActorSubData.GetCanBeNPC(false, false, false) || this.TypeData.ActorSubData.MonsterAllyType != MonsterAllyType.None || this.TypeData.ActorSubData.MonsterScale >= MonsterScale.Minor ) )
            {
                // Worldwide conditions go only to player-controlled entities. The shared world
                // list is pruned by whichever such entity is stepped first after an entry has
                // expired, so later entities never meet the expired entry.
                if ( World.Instance.CurrentWorldwidePlayerConditions.Count > 0 && this.GetIsDirectlyControlledByAnyPlayer() )
                {
                    // Worldwide entries are pruned when their turns run out; i is stepped back
                    // after each removal so no entry is skipped.
                    for ( int i = 0; i < World.Instance.CurrentWorldwidePlayerConditions.Count; i++ )
                    {
                        WorldwideOngoingConditionEntry entry = World.Instance.CurrentWorldwidePlayerConditions[i];
                        // Example: an entry with 0 turns left is removed here and never applied;
                        // an entry with 2 turns left is applied when this entity lacks that
                        // condition type.
                        if ( entry.GetRemainingTurns() <= 0 )
                        {
                            World.Instance.CurrentWorldwidePlayerConditions.RemoveAt(i);
                            i--;
                            continue;
                        }
                        // Existing conditions are not added again, so each condition type is
                        // applied at most once from each of these sources.
                        if (this.GetHasCondition(entry.ConditionType))
                            continue;
                        // A new condition object is created for each addition, so the world entry
                        // itself is not attached to the entity and can be removed from the world
                        // list independently.
                        this.AddOngoingCondition( OngoingCondition.Create( entry.ConditionType ) );
                    }
                }
                // Chunk-wide player conditions use the same one-per-type rule as worldwide ones,
                // but the chunk's list is never pruned here; its entries are applied for as long
                // as they are in it.
                if ( this.CurrentChunk.ConditionsAppliedToPlayersInChunk.Count > 0 && this.GetIsDirectlyControlledByAnyPlayer() )
                {
                    for ( int i = 0; i < this.CurrentChunk.ConditionsAppliedToPlayersInChunk.Count; i++ )
                    {
                        OngoingConditionType type = this.CurrentChunk.ConditionsAppliedToPlayersInChunk[i];
                        if (this.GetHasCondition(type))
                            continue;
                        this.AddOngoingCondition( OngoingCondition.Create( type ) );
                    }
                }
                // Chunk conditions go to different groups by hostility and boss type; minions use
                // hostility to the monster team, enemies use hostility to the player team.
                if (this.CurrentChunk.ConditionsAppliedToAlliedMinionsInChunk.Count > 0 && this.TypeData.Category == GameEntityCategory.Actor && this.TypeData.ActorSubData.MonsterScale > MonsterScale.None && this.GetIsHostileTo(AttackStance.IAmOnTheMonsterTeam))
                {
                    // Allied minions are actors with a monster scale that are hostile to the
                    // monster team; their conditions come from a separate chunk list and use the
                    // same skip for types already present.
                    for (int i = 0; i < this.CurrentChunk.ConditionsAppliedToAlliedMinionsInChunk.Count; i++)
                    {
                        OngoingConditionType type = this.CurrentChunk.ConditionsAppliedToAlliedMinionsInChunk[i];
                        if (this.GetHasCondition(type))
                            continue;
                        this.AddOngoingCondition(OngoingCondition.Create(type));
                    }
                }
                // Non-boss means BossType 0. The monster scale test keeps actors without a monster
                // scale, such as ordinary NPCs, out of both enemy lists.
                if (this.CurrentChunk.ConditionsAppliedToEnemyNonBossMonstersInChunk.Count > 0 && this.TypeData.Category == GameEntityCategory.Actor && this.TypeData.ActorSubData.MonsterScale > MonsterScale.None && this.TypeData.CollisionProfile.BossType == 0 && this.GetIsHostileTo(AttackStance.IAmOnThePlayerTeam))
                {
                    for (int i = 0; i < this.CurrentChunk.ConditionsAppliedToEnemyNonBossMonstersInChunk.Count; i++)
                    {
                        OngoingConditionType type = this.CurrentChunk.ConditionsAppliedToEnemyNonBossMonstersInChunk[i];
                        if (this.GetHasCondition(type))
                            continue;
                        this.AddOngoingCondition(OngoingCondition.Create(type));
                    }
                }
                // This matches the non-boss test except that BossType is nonzero, so a hostile
                // monster meets the test of exactly one of the two enemy lists, never both.
                if (this.CurrentChunk.ConditionsAppliedToEnemyBossMonstersInChunk.Count > 0 && this.TypeData.Category == GameEntityCategory.Actor && this.TypeData.ActorSubData.MonsterScale > MonsterScale.None && this.TypeData.CollisionProfile.BossType != 0 && this.GetIsHostileTo(AttackStance.IAmOnThePlayerTeam))
                {
                    for (int i = 0; i < this.CurrentChunk.ConditionsAppliedToEnemyBossMonstersInChunk.Count; i++)
                    {
                        OngoingConditionType type = this.CurrentChunk.ConditionsAppliedToEnemyBossMonstersInChunk[i];
                        if (this.GetHasCondition(type))
                            continue;
                        this.AddOngoingCondition(OngoingCondition.Create(type));
                    }
                }

                // Perks, feats and equipment are read from the associated player account; an
                // entity with no account gets none of them, and the three blocks each look the
                // account up again.
                if ( this.TypeData.ActorSubData.GetCanBeNPC( true, true, true ) )
                {
                    PlayerAccount account = this.GetAssociatedPlayerAccount();
                    if ( account != null )
                    {
                        // Perks are read for each level from 1 up to the world level; slots
                        // without a perk are skipped.
                        for ( int i = 0; i < World.Instance.Level; i++ )
                        {
                            // Levels are counted from 1, so with world level 3 the perks in use
                            // for levels 1, 2 and 3 are read, and a level with no perk chosen is
                            // passed over.
                            PerkType perkType = account.GetPerkCurrentlyInUseForLevel( i + 1 );
                            if ( perkType == PerkType.None )
                                continue;
                            // The lookup table is indexed by the perk type's integer value, and
                            // each perk may list several condition types, each added on its own.
                            PerkTypeData pt = PerkTypeData.Lookup[(int)perkType];
                            for ( int j = 0; j < pt.Effects.Count; j++ )
                            {
                                OngoingConditionType condType = pt.Effects[j];
                                if (this.GetHasCondition(condType))
                                    continue;
                                // Display-only effects are shown in menus but must never become
                                // real conditions.
                                if ( OngoingConditionTypeData.Lookup[(int)condType].IsDisplayOnlyEffect_DoNotApply )
                                    //cannot be applied, effectively
                                    continue;
                                this.AddOngoingCondition( OngoingCondition.Create( condType ) );
                            }
                        }
                    }
                }

                if ( this.TypeData.ActorSubData.GetCanBeNPC( true, true, true ) )
                {
                    PlayerAccount account = this.GetAssociatedPlayerAccount();
                    if ( account != null )
                    {
                        // Feat scan begins at Powerslide and runs to _LENGTH, so any feat type
                        // placed before Powerslide is never applied.
                        for ( int featNumber = (int)FeatType.Powerslide ; featNumber < (int)FeatType.Length ; featNumber++ )
                        {
                            // The loop counter is used both as the table index and, cast, as the
                            // feat type, so the feat table is indexed by the enum's integer values
                            // over that range.
                            FeatType featType = (FeatType)featNumber;
                            FeatTypeData pt = FeatTypeData.Lookup[featNumber];
                            // Feats the account is not using are skipped before their effect list
                            // is read.
                            if ( !account.GetIsFeatInUse( featType ) )
                                continue;
                            for ( int j = 0; j < pt.Effects.Count; j++ )
                            {
                                OngoingConditionType condType = pt.Effects[j];
                                if (this.GetHasCondition(condType))
                                    continue;
                                if ( OngoingConditionTypeData.Lookup[(int)condType].IsDisplayOnlyEffect_DoNotApply )
                                    //cannot be applied, effectively
                                    continue;
                                this.AddOngoingCondition( OngoingCondition.Create( condType ) );
                            }
                        }
                    }
                }

                // The account is looked up again for equipment, which also needs a current item
                // before any slot can be read.
                if ( this.TypeData.ActorSubData.GetCanBeNPC( true, true, true ) )
                {
                    PlayerAccount account = this.GetAssociatedPlayerAccount();
                    if ( account != null && account.CurrentEquipment != null )
                    {
                        // Equipment gives up to two conditions; each is added on its own, so one
                        // can apply even when the other is already present.
                        EquipmentFunctionTypeData eft = EquipmentFunctionTypeData.Lookup[
                            (int)account.CurrentEquipment.Function];
                        // The equipment function's data holds two condition slots, read through
                        // the function's integer value as the table index.
                        OngoingConditionType condType = eft.OngoingConditionType1,
                                             condType2 = eft.OngoingConditionType2;
                        if ( !this.GetHasCondition( condType ) )
                        {
                            if (!OngoingConditionTypeData.Lookup[(int)condType].IsDisplayOnlyEffect_DoNotApply)
                            {
                                this.AddOngoingCondition( OngoingCondition.Create( condType ) );
                            }
                        }
                        if ( !this.GetHasCondition( condType2 ) )
                        {
                            if (!OngoingConditionTypeData.Lookup[(int)condType2].IsDisplayOnlyEffect_DoNotApply)
                            {
                                this.AddOngoingCondition( OngoingCondition.Create( condType2 ) );
                            }
                        }
                    }
                }
            }

            //this happens AFTER the worldwide ones, so that those can be cleaned up correctly if the time has expired as of this step
            this.ResetPerStepOngoingConditionEffects();
            // A condition that reports it is finished cleans up before removal; i is stepped back
            // so the next condition is still processed this step.
            if ( this.OngoingConditions != null )
            {
                // Conditions are processed in list order, so an earlier condition's per-step logic
                // runs before a later one's within the same step.
                for ( int i = 0; i < this.OngoingConditions.Count; i++ )
                {
                    OngoingCondition oc = this.OngoingConditions[i];
                    // A false result from ProcessPerStepLogic ends the condition; a true result
                    // keeps it for the next step.
                    if ( oc.ProcessPerStepLogic( this ) == false )
                    {
                        // Cleanup is called while the condition is still in the list, just before
                        // it is taken out, so the cleanup can still see it attached to the entity.
                        oc.PerformCleanupBeforeRemovalFromAffectedEntity(this);
                        //don't apply it
                        OngoingConditions.RemoveAt( i );
                        i--;
                    }
                }
            }
            // Post-processing runs once after all surviving conditions have acted, closing the
            // reset, process and post sequence for this step.
            this.PostProcessPerStepOngoingConditionEffects();

            // An actor out of stamina skips the rest of its normal step; stats are refreshed
            // first, so a maximum raised this step can bring it back above zero before
            // self-destruct is queued.
            if ( this.CurrentStamina <= 0f && this.TypeData.Category == GameEntityCategory.Actor && !this.TypeData.ActorSubData.ShouldAlwaysBeInvincible )
            {
                // Stats are refreshed before the stamina test is repeated, so a maximum raised by
                // a condition this step can still keep the actor alive.
                this.SetStatsAndOverridingLevelIfNeeded();
                if (this.CurrentStamina <= 0f &&
                    //if there's a queued abilityuse to destroy it or we're already being destroyed, don't queue another one
                    !this.DoNotSetDirectly_ToBeRemovedNow &&
                    !this.ToBeRemovedAfterShrinks &&
                    !Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity(this,
                        AbilityType.SelfDestructNonImmediately) &&
                    this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() )
                {
                    // This queues the non-immediate self-destruct. The actor then skips ground
                    // checks, contacts, cooldowns, movement and the rest of the normal step, all
                    // of which sit in the else below.
                    this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.SelfDestructNonImmediately)));
                }
            }
            else
            {
                // Ground state is recalculated first, since the movement and stance code later in
                // this step reads whether the entity is standing on solid ground.
                this.ReCalculateIsStandingOnSolidGround();
                this.ReCalculateIsStandingOnSolidGroundNoTopSolidAllowed();
                this.CheckStatusOfDoNotWorryPopUpIfLocalPlayer();

                if ( this.ActorInstanceSubData != null  )
                {
                    if ( this.PlayerCharacterInstanceSubData != null )
                    {
                        // An avatar no player controls any longer loses its player data, so
                        // player-only logic later in the step no longer runs for it.
                        if ( World.Instance.GetPlayerControllingEntity( this ) == null )
                            this.PlayerCharacterInstanceSubData = null;
                    }

                    if (this.ActorInstanceSubData.GameEntityIDsDamageCooldowns != null  )
                    {
                        // Damage cooldowns are walked backward so entries can be removed while
                        // looping.
                        for ( int i = this.ActorInstanceSubData.GameEntityIDsDamageCooldowns.Count - 1; i >= 0; i-- )
                        {
                            RefPair<long, float> damageCooldown = this.ActorInstanceSubData.GameEntityIDsDamageCooldowns[i];
                            // Example: an entry at 0.04 loses 0.05 s this step, reaches -0.01 and
                            // is removed, ending the damage cooldown for that entity ID.
                            damageCooldown.RightItem -= Game.Instance.GameDeltaTime;
                            if ( damageCooldown.RightItem <= 0f )
                                this.ActorInstanceSubData.GameEntityIDsDamageCooldowns.RemoveAt( i );
                        }
                    }

                    // The modifier is recomputed from the type and region each step before the
                    // contact checks below multiply it, so their slow-downs and speed-ups do not
                    // build up across steps. With no chunk, a null region is passed.
                    this.ActorInstanceSubData.CurrentCalculatedSpeedModifier =
                        this.TypeData.CalculateMonsterSpellSpeedPercent(
                            this.CurrentChunk == null ? null : this.CurrentChunk.Region,
                            this.CalculateIsMonster() && !this.TypeData.ActorSubData.HasAnyRangedAttack );

                    // The same-type slowing check runs only for types that name a contact type,
                    // that have collision footprint tiles, and that are present for full
                    // simulation.
                    if ( this.TypeData.ActorSubData.SlowingWhenInContactWithType != GameEntityType.None &&
                            this.TilesUnderCollisionFootprint != null &&
                            this.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) == false )
                    {
                        // The cycle counter marks entities already visited this pass, so an entity
                        // under several footprint tiles is checked once. It wraps to zero past
                        // 20,000,000 so it never overflows.
                        EntityToEntityCollisionCheckCycleNonSim ++;
                        // Bumping the counter gives this scan a value no entity has marked yet, so
                        // marks left by earlier scans do not hide entities from this one.
                        if ( EntityToEntityCollisionCheckCycleNonSim > 20000000 )
                            EntityToEntityCollisionCheckCycleNonSim = 0;
                        // The two flags collect the result for one tile at a time and are cleared
                        // after that tile's multiplier has been applied.
                        bool FoundLaterEntity = false, FoundEarlierEntity = false;
                        for ( int i = 0; i < this.TilesUnderCollisionFootprint.Count; i++ )
                        {
                            Tile tile = this.TilesUnderCollisionFootprint[i];
                            if (tile == null ||tile.GameEntitiesWithCollisionFootprintOnThisTile == null ||
                                    tile.GameEntitiesWithCollisionFootprintOnThisTile.Count == 0 )
                                continue;
                            for ( int j = 0 ; j < tile.GameEntitiesWithCollisionFootprintOnThisTile.Count ; j++ )
                            {
                                GameEntity entity = tile.GameEntitiesWithCollisionFootprintOnThisTile[j];
                                if ( entity == this )
                                    continue;
                                // An entity already visited in this scan, through another
                                // footprint tile, is not checked again, so one neighbour cannot
                                // change the modifier twice.
                                if ( entity.LastEntityToEntityCollisionCheckCycleNonSim == EntityToEntityCollisionCheckCycleNonSim )
                                    continue;
                                entity.LastEntityToEntityCollisionCheckCycleNonSim = EntityToEntityCollisionCheckCycleNonSim;


                                // Only present entities with stamina above zero and the same
                                // slowing type are compared; others are passed over after being
                                // marked.
                                if ( entity.TypeData.ActorSubData == null ||
                                        entity.TypeData.ActorSubData.SlowingWhenInContactWithType !=
                                        this.TypeData.ActorSubData.SlowingWhenInContactWithType ||
                                        entity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) ||
                                        entity.CurrentStamina <= 0f ||
                                        entity == this )
                                    continue;
                                // Both rectangles are taken with the slowing collision type and
                                // the spell flavor, so overlap here can differ from ordinary actor
                                // contact.
                                if ( this.GetCollisionRectangle
                                         ( CollisionType.SlowingWhenInContactWithType,
                                           CollisionFlavor.EitherPartyIsASpell ).IntersectsWith
                                         ( entity.GetCollisionRectangle
                                               ( CollisionType.SlowingWhenInContactWithType,
                                                 CollisionFlavor.EitherPartyIsASpell ) ) )
                                {
                                    // Among overlapping entities of the same slowing type, an
                                    // older one (lower ID) slows this one to 25% speed, while only
                                    // newer ones speed it up by 25%. This makes touching groups
                                    // spread out in a fixed order.
                                    if ( entity.PrimaryKeyID > this.PrimaryKeyID )
                                        FoundLaterEntity = true;
                                    else if ( entity.PrimaryKeyID < this.PrimaryKeyID )
                                    {
                                        FoundEarlierEntity = true;
                                        // Finding an older entity ends this tile's list, since the
                                        // tile's result is then already the slow-down.
                                        break;
                                    }
                                }
                            }
                            // The multiplier is applied after each tile, so overlaps found on
                            // several tiles stack.
                            if ( FoundEarlierEntity )
                                this.ActorInstanceSubData.CurrentCalculatedSpeedModifier *= 0.25f;
                            else if ( FoundLaterEntity )
                                this.ActorInstanceSubData.CurrentCalculatedSpeedModifier *= 1.25f;
                            // Example: an older entity on one tile and only a newer one on another
                            // give 0.25 × 1.25 = 0.3125 times the base modifier.
                            FoundLaterEntity = false;
                            FoundEarlierEntity = false;
                        }
                    }
                    // Characters then check for contact with entities that slow all characters,
                    // again over their footprint tiles and with a fresh counter value.
                    if ( this.TypeData.CollisionProfile.IsCharacterForCollisions &&
                            this.TilesUnderCollisionFootprint != null &&
                            this.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) == false )
                    {
                        EntityToEntityCollisionCheckCycleNonSim++;
                        if (EntityToEntityCollisionCheckCycleNonSim > 20000000)
                            EntityToEntityCollisionCheckCycleNonSim = 0;
                        for ( int i = 0 ; i < this.TilesUnderCollisionFootprint.Count ; i++ )
                        {
                            Tile tile = this.TilesUnderCollisionFootprint[i];
                            if ( tile == null ||
                                    tile.GameEntitiesWithCollisionFootprintOnThisTile == null ||
                                    tile.GameEntitiesWithCollisionFootprintOnThisTile.Count == 0 )
                                continue;
                            for ( int j = 0 ; j < tile.GameEntitiesWithCollisionFootprintOnThisTile.Count ; j++ )
                            {
                                GameEntity entity = tile.GameEntitiesWithCollisionFootprintOnThisTile[j];
                                if ( entity == this )
                                    continue;
                                if ( entity.LastEntityToEntityCollisionCheckCycleNonSim == EntityToEntityCollisionCheckCycleNonSim )
                                    continue;
                                entity.LastEntityToEntityCollisionCheckCycleNonSim = EntityToEntityCollisionCheckCycleNonSim;
                                // Entities without actor data, with no slowing amount, absent for
                                // full simulation, or without stamina are skipped.
                                if ( entity.TypeData.ActorSubData == null ||
                                        entity.TypeData.ActorSubData.SlowsAllCharactersInContactWithThisByAmount <=
                                        0f ||
                                        entity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) ||
                                        entity.CurrentStamina <= 0f ||
                                        entity == this )
                                    continue;
                                // This test uses the ordinary actor collision type, unlike the
                                // same-type check above.
                                if ( this.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell ).IntersectsWith
                                         ( entity.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell ) ) )
                                {
                                    // Contact with a slowing entity scales speed and clamps
                                    // horizontal speed to the base maximum; only the first slowing
                                    // entity found counts.
                                    this.ActorInstanceSubData.CurrentCalculatedSpeedModifier *=
                                        entity.TypeData.ActorSubData
                                            .SlowsAllCharactersInContactWithThisByAmount;
                                    // Horizontal speed is clamped to the base maximum, without the
                                    // movement multiplier: with a base of 200, a rate of 300
                                    // becomes 200 and -300 becomes -200.
                                    float amountLimit = this.GetEffectiveBaseMaximumMovementRate();
                                    if ( this.ActorInstanceSubData.CurrentMovementRateX > amountLimit )
                                        this.ActorInstanceSubData.CurrentMovementRateX = amountLimit;
                                    if ( this.ActorInstanceSubData.CurrentMovementRateX < -amountLimit )
                                        this.ActorInstanceSubData.CurrentMovementRateX = -amountLimit;
                                    // The break leaves only this tile's list; the scan goes on to
                                    // the next tile, where a different slowing entity can multiply
                                    // the modifier again.
                                    break;
                                }
                            }
                        }
                    }

                    //monster-on-monster and monster-on-cleaver collisions
                    if ( this.CurrentChunk != null && this.TilesUnderCollisionFootprint != null &&
                            this.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) == false )
                    {
                        // Melee and cleave contact use a third scan with its own counter value, so
                        // entities visited by the slowing scans are checked again here.
                        EntityToEntityCollisionCheckCycleNonSim++;
                        if ( EntityToEntityCollisionCheckCycleNonSim > 20000000 )
                            EntityToEntityCollisionCheckCycleNonSim = 0;

                        // The four flags are worked out afresh for each neighbour; declaring them
                        // outside the loops only keeps them in scope for the whole scan.
                        bool iAmOwedAttack = false, theyAreOwedAttack = false, iAmOwedCleave = false, theyAreOwedCleave = false;

                        for ( int i = 0 ; i < this.TilesUnderCollisionFootprint.Count ; i++ )
                        {
                            Tile tile = this.TilesUnderCollisionFootprint[i];
                            if ( tile == null ||
                                    tile.GameEntitiesWithCollisionFootprintOnThisTile == null ||
                                    tile.GameEntitiesWithCollisionFootprintOnThisTile.Count == 0 )
                                continue;
                            for ( int j = 0 ; j < tile.GameEntitiesWithCollisionFootprintOnThisTile.Count ; j++ )
                            {
                                GameEntity entity = tile.GameEntitiesWithCollisionFootprintOnThisTile[j];
                                if ( entity == this )
                                    continue;
                                if ( entity.LastEntityToEntityCollisionCheckCycleNonSim == EntityToEntityCollisionCheckCycleNonSim )
                                    continue;
                                entity.LastEntityToEntityCollisionCheckCycleNonSim = EntityToEntityCollisionCheckCycleNonSim;

                                // Absent entities are marked as visited before this test, so they
                                // stay skipped for the rest of this scan.
                                if ( entity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking) )
                                    continue;

                                // Melee is checked both ways, so one pass between two entities
                                // settles hits in either direction; only entities on the same
                                // collision depth can hit each other.
                                iAmOwedAttack = this.CheckIfValidToMeleeOtherEntity(entity);
                                // Each side's validity test is made independently, so one entity
                                // may hit while the other does not.
                                theyAreOwedAttack = entity.CheckIfValidToMeleeOtherEntity(this);
                                if ( ( iAmOwedAttack || theyAreOwedAttack ) &&
                                        this.TypeData.EntityCollisionDepth == entity.TypeData.EntityCollisionDepth)
                                {
                                    // The overlap is measured from this entity's current location
                                    // with the melee flavor, and the same rectangle decides both
                                    // directions.
                                    ZenmevelRectangle collision = this.GetCollisionIntersectionWithEntity(this.CurrentLocation, CollisionType.WithActor, (int)CollisionFlavor.Melee, entity);
                                    // A zero-area overlap skips the hit, so the next pair is still
                                    // checked and several hits can land in the same step.
                                    if ( collision.Width <= 0 || collision.Height <= 0 )
                                    {
                                        //if there's no collision, just skip this immediately, so that we recalculate iamowedattack / theyreowedattack and allow multiple hits this frame
                                    } else
                                    {
                                        // When both are owed, this entity's hit is made before the
                                        // other's.
                                        if ( iAmOwedAttack )
                                            this.DoMeleeAgainstOtherEntityAfterAlreadyHavingCheckedValidity(
                                                entity );
                                        if ( theyAreOwedAttack )
                                            entity.DoMeleeAgainstOtherEntityAfterAlreadyHavingCheckedValidity(
                                                this );
                                    }
                                }

                                // Cleave uses the same two-way pattern as melee, with its own
                                // validity tests and collision flavor, and runs even when a melee
                                // hit was just made.
                                iAmOwedCleave = this.CheckIfValidToCleaveOtherEntity(entity);
                                theyAreOwedCleave = entity.CheckIfValidToCleaveOtherEntity(this);
                                if ( ( iAmOwedCleave || theyAreOwedCleave ) &&
                                        this.TypeData.EntityCollisionDepth == entity.TypeData.EntityCollisionDepth)
                                {
                                    ZenmevelRectangle collision = this.GetCollisionIntersectionWithEntity(this.CurrentLocation, CollisionType.WithActor, (int)CollisionFlavor.Cleave, entity);
                                    if ( collision.Width <= 0 || collision.Height <= 0 )
                                    {
                                        //if there's no collision, just skip this immediately, so that we recalculate iamowedattack / theyreowedattack and allow multiple hits this frame
                                    }
                                    else
                                    {
                                        if ( iAmOwedCleave )
                                            this.DoCleaveAgainstOtherEntityAfterAlreadyHavingCheckedValidity(
                                                entity );
                                        if ( theyAreOwedCleave )
                                            entity.DoCleaveAgainstOtherEntityAfterAlreadyHavingCheckedValidity(
                                                this );
                                    }
                                }
                            }
                        }
                    }


                    // Concentration is first clamped to the effective maximum, then gains whole
                    // levels from its counter.
                    if ( this.CharacterInstanceSubData != null )
                    {
                        // Example: concentration 7 with an effective maximum of 5 is cut to 5
                        // before any gain this step.
                        int effectiveConcentration = this.GetEffectiveMaxConcentration();
                        if (this.CharacterInstanceSubData.CurrentConcentration > effectiveConcentration )
                            this.CharacterInstanceSubData.CurrentConcentration = effectiveConcentration;

                        // Taking any damage resets the concentration counter, so progress toward
                        // the next level is lost.
                        if ( this.GetLostStamina() > 0f )
                            this.CharacterInstanceSubData.CurrentConcentrationCounter = 0;

                        // When GetLostStamina is above zero the counter is zeroed before
                        // conversion, so no level is gained from it this step.
                        int concentrationCounterPerLevel = this.CharacterInstanceSubData.ConcentrationCounterPerLevel;
                        // Each full block of the counter adds one concentration; a counter of 25
                        // with 10 per level gives 2 and leaves 5. A per-level value of zero or
                        // less would loop forever.
                        while ( this.CharacterInstanceSubData.CurrentConcentrationCounter >= concentrationCounterPerLevel )
                        {
                            this.CharacterInstanceSubData.CurrentConcentrationCounter -=
                                concentrationCounterPerLevel;
                            this.CharacterInstanceSubData.CurrentConcentration++;
                        }
                    }
                }


                // A creator that is gone or being removed is forgotten, so later creator checks
                // treat this entity as uncreated.
                if ( this.CreatedByEntityWithID != -1 )
                {
                    // With no chunk, myCreator stays null, so the creator ID is cleared too.
                    GameEntity myCreator = null;
                    if ( this.CurrentChunk != null )
                        myCreator = this.CurrentChunk.GetEntityByPrimaryKeyID( this.CreatedByEntityWithID );
                    if ( myCreator == null ||
                            myCreator.DoNotSetDirectly_ToBeRemovedNow ||
                            myCreator.ToBeRemovedAfterShrinks )
                        this.CreatedByEntityWithID = -1;
                }


                // This starts true and is cleared further down by action stances, freeze and
                // shake, or a monster out of AI range. When false, movement targets and
                // accelerations are zeroed.
                bool mayProcessNonCreationSimLogic = true;
                if ( this.TypeData.Category == GameEntityCategory.Actor )
                {
                    // Time-to-live counts down only after any required first touch of the ground,
                    // and, if configured, only while the entity is standing still.
                    if ( this.TypeData.ActorSubData.StartingTimeToLive > 0f &&
                         ( this.ActorInstanceSubData.HasEverTouchedGround ||
                           this.TypeData.ActorSubData.TimeToLiveDoesNotCountDownUntilGroundHasBeenTouched == false ) &&
                            ( this.TypeData.ActorSubData.TimeToLiveDoesNotCountDownIfMoving == false ||
                                    ( this.ActorInstanceSubData.CurrentMovementRateX == 0f &&
                                    this.ActorInstanceSubData.CurrentMovementRateY ==
                                    0f ) ) )
                    {
                        // Example: a 5 s life that counts only when still does not drop at all
                        // while either rate is nonzero, so a sliding spell keeps its full time
                        // until it stops.
                        this.ActorInstanceSubData.TimeToLive -= Game.Instance.GameDeltaTime;
                        // With DoNotDieWhenTimeToLiveExpires, time-to-live keeps falling below
                        // zero and nothing else happens here.
                        if ( this.ActorInstanceSubData.TimeToLive <= 0f &&
                             !this.TypeData.ActorSubData.DoNotDieWhenTimeToLiveExpires)
                        {
                            if ( this.CurrentChunk != null )
                            {
                                // Metamorphosis restores stamina and time-to-live so the new form
                                // starts fresh, instead of being destroyed.
                                if ( this.TypeData.ActorSubData.MetamorphosesIntoOnDeath !=
                                        GameEntityType.None &&
                                        this.TypeData.ActorSubData.OnlyMetamorphOnDeathIfControlledByPlayer == false )
                                {
                                    // The entity changes type in place, then gets full stamina and
                                    // its time-to-live reset to the starting value read from its
                                    // type data.
                                    this.NonPlayerActorEntityOnly_MetamorphoseOnDeath( this.TypeData.ActorSubData.MetamorphosesIntoOnDeath);
                                    this.SetStaminaToTrueMax();
                                    this.ActorInstanceSubData.TimeToLive =
                                        this.TypeData.ActorSubData.StartingTimeToLive;
                                }
                                else
                                {
                                    // Only a process allowed to request uses queues the
                                    // self-destruct, but every process starts the visual fade, so
                                    // the entity disappears locally at once.
                                    if (this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity())
                                        this.CurrentChunk.QueueAbilityUse(
                                            QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.SelfDestructImmediatelyFromTimeToLiveExpiration)));
                                    this.DoPreemptiveVisualFadeOutAfterDetectingDeath( false );
                                }
                            }
                        }
                    }
                    // The entity self-destructs unless it is less than the configured distance
                    // below at least one present player; with no players present it is always
                    // destroyed.
                    if ( this.TypeData.ActorSubData.DiesIfThisFarBelowTheLowestPlayer != 0 &&
                         this.CurrentChunk != null && this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() )
                    {
                        //figure out who the lowest player is
                        bool precedingLockPassed = false;
                        // Larger Y is lower, since jumps elsewhere in this step use negative Y for
                        // upward. Example: with a limit of 800, an entity at Y 1500 survives if a
                        // player is at Y 800 (700 apart) but not if the only player is at Y 600
                        // (900 apart).
                        for ( int i = 0; i < this.CurrentChunk.GameEntities.Count; i++ )
                        {
                            GameEntity ge = this.CurrentChunk.GameEntities[i];
                            if (!ge.GetIsDirectlyControlledByAnyPlayer())
                                continue;
                            // Players absent for new ability uses do not count, so a player
                            // leaving the chunk can trigger the self-destruct.
                            if ( ge.GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse) )
                                continue;
                            if ( this.CurrentLocation.Y - ge.CurrentLocation.Y <
                                 this.TypeData.ActorSubData.DiesIfThisFarBelowTheLowestPlayer )
                            {
                                precedingLockPassed = true;
                                break;
                            }
                        }
                        if ( !precedingLockPassed )
                            this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create( AbilityType.SelfDestructImmediatelyFromTimeToLiveExpiration)));
                    }
                    // Counts newer siblings from the same creator; once the limit is reached, the
                    // older entity zeroes its stamina and dies in a later step.
                    if ( this.TypeData.ActorSubData.DiesWhenThereAreAtLeastThisManyWithSameCreatorAsMeAndNewerThanMe > 0 )
                    {
                        if ( this.CreatedByEntityWithID > 0 )
                        {
                            // Newer means a higher primary key ID, so the entity never counts
                            // itself. Example: with a limit of 3, an entity whose creator made
                            // three more after it zeroes its stamina.
                            int found = 0;
                            for ( int i = 0; i < this.CurrentChunk.GameEntities.Count; i++ )
                            {
                                GameEntity unit = this.CurrentChunk.GameEntities[i];
                                if ( unit.CreatedByEntityWithID == this.CreatedByEntityWithID &&
                                        unit.PrimaryKeyID > this.PrimaryKeyID )
                                {
                                    found ++;
                                    if ( found >= this.TypeData.ActorSubData.DiesWhenThereAreAtLeastThisManyWithSameCreatorAsMeAndNewerThanMe )
                                    {
                                        this.SetStaminaToZero();
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // Processes that do not own this entity's movement only replay the smoothing
                    // queue and copy stance; local physics runs only on the owning process.
                    if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayDirectlySimulateMovementsOnThisClient() == false )
                    {
                        //just move according to the smoothing path
                        if ( this.ActorInstanceSubData.SmoothingQueue != null && this.ActorInstanceSubData.SmoothingQueue.Count > 0  )
                        {
                            // leftOver starts as the whole step's time; each queue element is
                            // handed the remaining count and may use part or all of the time.
                            float leftOver = Game.Instance.GameDeltaTime;
                            do
                            {
                                // The queue is consumed until the step's time is used up; an
                                // element returns true once fully traveled and is removed, so one
                                // step can cross several short elements.
                                if ( this.ActorInstanceSubData.SmoothingQueue.Peek().SimStepForGameEntity(this, this.ActorInstanceSubData.SmoothingQueue.Count, ref leftOver ) )
                                {
                                    // Removing a finished element lets the loop move on to the
                                    // next one with what time is left.
                                    this.ActorInstanceSubData.SmoothingQueue.Dequeue();
                                }
                                //there's still remaining time, because we were able to move along a queued element up to its full length AND we have more queued elements
                            } while ( leftOver > 0f && this.ActorInstanceSubData.SmoothingQueue.Count > 0 );
                        }
                        else
                        {
                            // With nothing queued, this copy is held still and marked as not
                            // moving by choice, so it does not drift on its last known rate.
                            this.ActorInstanceSubData.CurrentMovementRateX = 0f;
                            this.ActorInstanceSubData.CurrentMovementRateY = 0f;
                            this.ActorInstanceSubData.IsMovingOfOwnFreeWill = false;
                        }

                        // Ducking is worked out again on this copy, then the ducking stance is set
                        // before the soft outline and telegraph overrides.
                        this.RecalculateIsDucking();

                        if ( this.ActorInstanceSubData.IsDucking )
                        {
                            this.ActorInstanceSubData.SetDuckingStance();
                        }
                        if ( this.ActorInstanceSubData.SoftOutlineStance != ActorImageStance.Standing &&
                            (
                                    this.TypeData.ActorSubData.GetCanBeNPC( true, true, false ) == false
                                    ||
                                    this.ActorInstanceSubData.IsMovingStance == false
                                    ||
                                    this.ActorInstanceSubData.SoftOutlineStance != ActorImageStance.Magic ) )
                            //an NPC will always use whatever they modified their movement to be
                            this.ActorInstanceSubData.Stance = this.ActorInstanceSubData.SoftOutlineStance;
                        // Telegraphing is applied last in this branch, so it wins over the ducking
                        // and soft outline stances. This is the only place in this method where
                        // the telegraph timer counts down.
                        if ( this.ActorInstanceSubData.RemainingTelegraphingTime > 0f )
                        {
                            this.ActorInstanceSubData.Stance = ActorImageStance.Magic;
                            this.ActorInstanceSubData.RemainingTelegraphingTime -=
                                Game.Instance.GameDeltaTime;
                        }
                    }
                    else
                    {
                        this.RecalculateIsDucking();
                        // The edge flip applies only to non-boss types with the override flag, and
                        // only in ground-level chunks.
                        if ( this.TypeData.ActorSubData.TurnsAroundOverrideWhenOffSideOfGroundLevelChunk &&
                             this.TypeData.CollisionProfile.BossType == BossType.None &&
                             this.CurrentChunk != null && this.CurrentChunk.GetIsGroundLevelChunk() )
                        {
                            // On ground-level chunks, target movement is flipped when the body
                            // reaches a side edge, so the actor walks back toward the middle.
                            if ( this.CurrentLocation.X - this.TypeData.BaseCollisionWithActorHalfWidth <= 0 )
                            {
                                // Only a target heading further out is flipped; an entity already
                                // heading inward keeps its target. Example: half-width 20 at X 15
                                // puts the left side at -5, so a target of -100 becomes 100.
                                if ( this.ActorInstanceSubData != null &&
                                     this.ActorInstanceSubData.TargetMovementDeltaX < 0f )
                                    this.ActorInstanceSubData.TargetMovementDeltaX =
                                        -this.ActorInstanceSubData.TargetMovementDeltaX;
                            }
                            else if ( this.CurrentLocation.X + this.TypeData.BaseCollisionWithActorHalfWidth >=
                                      this.CurrentChunk.CurrentWidthInPixels )
                            {
                                if ( this.ActorInstanceSubData != null &&
                                     this.ActorInstanceSubData.TargetMovementDeltaX > 0f )
                                    this.ActorInstanceSubData.TargetMovementDeltaX =
                                        -this.ActorInstanceSubData.TargetMovementDeltaX;
                            }
                        }


                        //block movement procedural logic if we've been requested to stop movements unilaterally
                        if ( !this.ActorInstanceSubData.IsFallingAndJumpingCurrentlyDisabledByAnotherEntitysGravityWell )
                        {
                            // Knockback decay and movement are skipped while another entity's
                            // gravity well has disabled falling and jumping.
                            if ( this.ActorInstanceSubData.KnockbackRate > 0f )
                            {
                                // Above 400 knockback decays by 5 times its own value per second,
                                // which is fast; below that it drops by a flat 3000 per second. It
                                // resets to zero along with its angle.
                                if ( this.ActorInstanceSubData.KnockbackRate > 400f )
                                    this.ActorInstanceSubData.KnockbackRate -=
                                        this.ActorInstanceSubData.KnockbackRate * 5f *
                                        Game.Instance.GameDeltaTime;
                                else
                                    this.ActorInstanceSubData.KnockbackRate -= 3000f * Game.Instance.GameDeltaTime;
                                // Example: knockback 1000 loses 1000 × 5 × 0.02 = 100 in a 0.02 s
                                // step, while 300 loses a flat 60.
                                if ( this.ActorInstanceSubData.KnockbackRate < 0f )
                                {
                                    this.ActorInstanceSubData.KnockbackRate = 0f;
                                    this.ActorInstanceSubData.KnockbackAngle = 0f;
                                }
                            }

                            // Knockback that survives the decay moves the entity only while it is
                            // present for new ability uses.
                            if ( this.ActorInstanceSubData.KnockbackRate > 0f &&
                                 !this.GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse) )
                            {
                                //on the ground, kick at chunk barriers
                                if ( this.CurrentChunk.GetIsGroundLevelChunk()  &&
                                     ( this.CurrentLocation.X < 192 ||
                                       this.CurrentLocation.X >
                                       this.CurrentChunk.CurrentWidthInPixels - 192 ) )
                                {
                                    // Within 192 px of either side of a ground-level chunk,
                                    // knockback is cancelled instead of applied.
                                    this.ActorInstanceSubData.KnockbackRate = 0f;
                                    this.ActorInstanceSubData.KnockbackAngle = 0f;
                                }
                                else
                                {
                                    // Math.Cos and Math.Sin take radians: at angle 0 the push is
                                    // along +X only, so rate 500 over 0.02 s moves 10 px right.
                                    float newX = ( this.ActorInstanceSubData.KnockbackRate *
                                                   (float)Math.Cos( this.ActorInstanceSubData.KnockbackAngle ) *
                                                   Game.Instance.GameDeltaTime );
                                    float newY = ( this.ActorInstanceSubData.KnockbackRate *
                                                   (float)Math.Sin( this.ActorInstanceSubData.KnockbackAngle ) *
                                                   Game.Instance.GameDeltaTime );

                                    // The push is applied with the actor collision type and the
                                    // actor movement kind, the same as ordinary walking.
                                    this.AddToCurrentLocation( newX,
                                                                        newY,
                                                                        CollisionType.WithActor,
                                                                        MovementType.ActorMovement );
                                }
                            }


                            if ( this.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions &&
                                 this.GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse) == false )
                            {
                                // A character in the DuckHold stance is not moved by its windblown
                                // rate.
                                if ( this.ActorInstanceSubData.WindblownRate != 0f &&
                                     this.ActorInstanceSubData.Stance != ActorImageStance.DuckHold )
                                {
                                    // Within 192 px of either chunk side, wind does not move
                                    // characters.
                                    if ( this.CurrentLocation.X < 192 ||
                                         this.CurrentLocation.X >
                                         this.CurrentChunk.CurrentWidthInPixels - 192 )
                                    {
                                        //do nothing!
                                    }
                                    else if ( ( this.ActorInstanceSubData.IsOverridingZeroTargetMovementDeltaY ||
                                          this.ActorInstanceSubData.AmountOfTimeAtLastXPosition >= 0.25f ) &&
                                         !this.GetIsDirectlyControlledByAnyPlayer() )
                                    {
                                        //block windstorm's effects from unsticking monsters
                                    }
                                    else
                                    {
                                    // Wind moves only horizontally: a rate of 60 over 0.05 s is 3
                                    // px.
                                    float newX = this.ActorInstanceSubData.WindblownRate * Game.Instance.GameDeltaTime;
                                    this.AddToCurrentLocation( newX,
                                                                        0,
                                                                        CollisionType.WithActor,
                                                                        MovementType.ActorMovement );
                                    }
                                }
                            }
                            else if ( this.TypeData.CollisionProfile.IsSpellActorForCollisions &&
                                      this.GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse) == false )
                            {
                                // Spells are blown regardless of stance or distance from the chunk
                                // sides.
                                if ( this.ActorInstanceSubData.WindblownRate != 0f )
                                {
                                    float newX = this.ActorInstanceSubData.WindblownRate *
                                                 Game.Instance.GameDeltaTime;
                                    this.AddToCurrentLocation( newX,
                                                                        0,
                                                                        CollisionType.WithActor,
                                                                        MovementType.ActorMovement );
                                    // The windstorm hint is only shown during the first turns of
                                    // the world.
                                    if ( World.Instance.GameTurn < 3 )
                                        this.DoGravitationalPopupOnCreatorIfPCreatorPlayer(
                                            "WindstormComment",
                                            3 );
                                }
                            }
                        }
                    }

                    // Spell cancelling, touch abilities, the damage timer and position correction
                    // all need this entity to be present for new ability uses.
                    if ( !this.GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse))
                    {
                        // Indestructible hostile spells cancel each other: each takes the other's
                        // caliber as damage, and any spell whose damage reaches its own caliber is
                        // destroyed. A hit with equal caliber destroys both.
                        if ( this.TypeData.CollisionProfile.IsSpellActorForCollisions &&
                             this.TypeData.Category == GameEntityCategory.Actor &&
                             this.TypeData.CanBeDestroyed == false &&
                             this.TilesUnderCollisionFootprint != null )
                        {
                            ZenmevelRectangle rect = this.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell);
                            // Example: spells of caliber 3 and 5 meet. The caliber 5 spell takes 3
                            // and survives; the caliber 3 spell takes 5, at least its own 3, and
                            // is destroyed.
                            int caliber = this.GetMyCaliber();
                            for ( int i = 0 ; i < this.TilesUnderCollisionFootprint.Count ; i++ )
                            {
                                Tile tile = this.TilesUnderCollisionFootprint[i];
                                if ( tile.GameEntitiesWithCollisionFootprintOnThisTile == null )
                                    continue;
                                for ( int j = 0 ; j < tile.GameEntitiesWithCollisionFootprintOnThisTile.Count ; j++ )
                                {
                                    GameEntity entity = tile.GameEntitiesWithCollisionFootprintOnThisTile[j];
                                    // IDs are compared here instead of references, so any object
                                    // with this entity's ID is skipped.
                                    if ( entity.PrimaryKeyID == this.PrimaryKeyID )
                                        continue;
                                    if ( !entity.TypeData.CollisionProfile.IsSpellActorForCollisions )
                                        continue;
                                    if ( entity.ActorInstanceSubData == null )
                                        continue;
                                    if ( entity.TypeData.CanBeDestroyed )
                                        continue;
                                    // Only hostile pairs cancel; two spells of one side pass
                                    // through each other.
                                    if ( entity.GetIsHostileTo( this ) == false )
                                        continue;
                                    if ( entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
                                        continue;
                                    // Skips pairs where one spell's extended stance matches the
                                    // other's team, as the inline comment says.
                                    if ( this.TypeData.CollisionProfile.ExtendedAttackStanceForSpellCollisions ==
                                            entity.TypeData.CollisionProfile.AttackStance ||
                                            entity.TypeData.CollisionProfile
                                                .ExtendedAttackStanceForSpellCollisions ==
                                            this.TypeData.CollisionProfile.AttackStance )
                                        continue; //ignore monsters colliding with spells from w/e team they're not part of

                                    ZenmevelRectangle rect2 = entity.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell);
                                    bool hitting = rect.IntersectsWith( rect2 );
                                    if ( !hitting )
                                        continue;

                                    int caliber2 = entity.GetMyCaliber();

                                    // Damage taken is added on every contact and is not reset in
                                    // this method, so overlap on later steps, or with several
                                    // spells at once, keeps adding to it: a caliber 5 spell
                                    // touching two caliber 3 spells in one step takes 6.
                                    entity.ActorInstanceSubData.LocalCaliberDamageTakenBySpell += caliber;
                                    this.ActorInstanceSubData.LocalCaliberDamageTakenBySpell += caliber2;

                                    if ( caliber2 <= entity.ActorInstanceSubData.LocalCaliberDamageTakenBySpell )
                                    {
                                        // Effects on four layers and the main image are copied to
                                        // debris before the entity fades, so its visuals are
                                        // handed over first.
                                        entity.Helper_CopyEntityNonSimEffectsToDyingDebris(entity.CurrentChunk.NonSimEffectsBetweenParallax1And2);
                                        entity.Helper_CopyEntityNonSimEffectsToDyingDebris(entity.CurrentChunk.NonSimEffectsBackground);
                                        entity.Helper_CopyEntityNonSimEffectsToDyingDebris(entity.CurrentChunk.NonSimEffectsPreCentral);
                                        entity.Helper_CopyEntityNonSimEffectsToDyingDebris(entity.CurrentChunk.NonSimEffectsPreForeground);
                                        entity.Helper_CopyMainImageToDebrisIfActor();
                                        // The other spell's self-destruct goes on its own chunk's
                                        // queue, followed by its visual fade.
                                        entity.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(entity.PrimaryKeyID, Ability.Create(AbilityType.SelfDestructImmediatelyFromTimeToLiveExpiration)));
                                        entity.DoPreemptiveVisualFadeOutAfterDetectingDeath(false);
                                    }

                                    if ( caliber <= this.ActorInstanceSubData.LocalCaliberDamageTakenBySpell )
                                    {
                                        this.Helper_CopyEntityNonSimEffectsToDyingDebris(this.CurrentChunk.NonSimEffectsBetweenParallax1And2);
                                        this.Helper_CopyEntityNonSimEffectsToDyingDebris(this.CurrentChunk.NonSimEffectsBackground);
                                        this.Helper_CopyEntityNonSimEffectsToDyingDebris(this.CurrentChunk.NonSimEffectsPreCentral);
                                        this.Helper_CopyEntityNonSimEffectsToDyingDebris(this.CurrentChunk.NonSimEffectsPreForeground);
                                        this.Helper_CopyMainImageToDebrisIfActor();
                                        this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.SelfDestructImmediatelyFromTimeToLiveExpiration)));
                                        this.DoPreemptiveVisualFadeOutAfterDetectingDeath(false);
                                        // The first-time tip about a blocked spell is queued only
                                        // by processes other than multiplayer clients, and only
                                        // until the owner has seen it once.
                                        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient )
                                        {
                                            // Only spells with a recorded creator lead to the tip,
                                            // and only when that creator is controlled by a
                                            // player.
                                            if ( this.CreatedByEntityWithID != -1 )
                                            {
                                                PlayerAccount owner = World.Instance.GetPlayerControllingEntityID(this.CreatedByEntityWithID);
                                                if ( owner != null )
                                                {
                                                    if ( !owner.EncounteredOneTimeInterjectionTypes.Contains(TextInterjectionType.FirstTimeSpellBlockedByEnemy ) )
                                                    {
                                                        // The interjection is queued for the owner's current
                                                        // avatar, not the spell, and on the game queue.
                                                        QueuedAbilityUse myQueuedAbilityUse = QueuedAbilityUse.Create(owner.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.StartTextInterjection ));
                                                        myQueuedAbilityUse.TextInterjectionType = TextInterjectionType.FirstTimeSpellBlockedByEnemy;
                                                        Game.Instance.QueueAbilityUse(myQueuedAbilityUse);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Touching a static object with a touch ability makes this character use
                        // that ability on itself every step the two overlap, unless it is
                        // invincible.
                        if ( this.TypeData.Category == GameEntityCategory.Actor &&
                             this.TilesUnderCollisionFootprint != null &&
                             this.TypeData.ActorSubData.GetCanBeNPC( true, true, false ) &&
                             this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayIssueTouchingStaticObjectAbilitiesForThisEntity() &&
                             this.ActorInstanceSubData != null &&
                             !this.ActorInstanceSubData.IsInvincibleThisFrame )
                        {
                            // The static-object scan has its own counter value; every entity met
                            // is marked before filtering, so each is examined once however many
                            // tiles it shares.
                            EntityToEntityCollisionCheckCycleNonSim ++;
                            if ( EntityToEntityCollisionCheckCycleNonSim > 20000000 )
                                EntityToEntityCollisionCheckCycleNonSim = 0;
                            ZenmevelRectangle rect = this.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular );
                            for ( int i = 0 ; i < this.TilesUnderCollisionFootprint.Count ; i++ )
                            {
                                Tile tile = this.TilesUnderCollisionFootprint[i];
                                if ( tile.GameEntitiesWithCollisionFootprintOnThisTile == null )
                                    continue;
                                for ( int j = 0 ; j < tile.GameEntitiesWithCollisionFootprintOnThisTile.Count ; j++ )
                                {
                                    GameEntity entity = tile.GameEntitiesWithCollisionFootprintOnThisTile[j];
                                    if ( entity.LastEntityToEntityCollisionCheckCycleNonSim ==
                                         EntityToEntityCollisionCheckCycleNonSim )
                                        continue;
                                    entity.LastEntityToEntityCollisionCheckCycleNonSim =
                                        EntityToEntityCollisionCheckCycleNonSim;
                                    // Only static objects with a touch ability take part; the
                                    // object's type decides which ability this character tries.
                                    if ( entity == this || entity.TypeData.Category != GameEntityCategory.StaticObject )
                                        continue;
                                    if ( entity.TypeData.StaticObjectSubData
                                             .TouchingPlayersUseThisOnThemselves == AbilityType.None )
                                        continue;
                                    if ( entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
                                        continue;
                                    ZenmevelRectangle rect2 = entity.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular );
                                    if ( rect.IntersectsWith( rect2 ) )
                                        this.TryToUseAbility(
                                            Ability.Create( entity
                                                .TypeData.StaticObjectSubData
                                                .TouchingPlayersUseThisOnThemselves ) );
                                }
                            }
                        }

                        //do generic auto-ability logic
                        if ( this.TypeData.Category == GameEntityCategory.Actor && this.TilesUnderCollisionFootprint != null && this.TypeData.ActorSubData.UsesSpecialAbilityOnTouchingThisEntityType != GameEntityType.None )
                        {
                            // A threshold of zero or less checks at once; otherwise checks start
                            // only once time-to-live drops below it. Example: threshold 1 with a 3
                            // s life starts checking about 2 s in.
                            if ( this.TypeData.ActorSubData.DoesNotCheckForTouchSpecialAbilityUntilTimeToLiveLessThan <= 0 ||
                                 this.ActorInstanceSubData.TimeToLive < this.TypeData.ActorSubData.DoesNotCheckForTouchSpecialAbilityUntilTimeToLiveLessThan )
                            {
                                EntityToEntityCollisionCheckCycleNonSim ++;
                                if ( EntityToEntityCollisionCheckCycleNonSim > 20000000 )
                                    EntityToEntityCollisionCheckCycleNonSim = 0;
                                ZenmevelRectangle rect = this.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular );
                                for ( int i = 0 ; i < this.TilesUnderCollisionFootprint.Count ; i++ )
                                {
                                    Tile tile = this.TilesUnderCollisionFootprint[i];
                                    if ( tile.GameEntitiesWithCollisionFootprintOnThisTile == null )
                                        continue;
                                    for ( int j = 0 ; j < tile.GameEntitiesWithCollisionFootprintOnThisTile.Count ; j++ )
                                    {
                                        GameEntity entity = tile.GameEntitiesWithCollisionFootprintOnThisTile[j];
                                        if ( entity.LastEntityToEntityCollisionCheckCycleNonSim ==
                                             EntityToEntityCollisionCheckCycleNonSim )
                                            continue;
                                        entity.LastEntityToEntityCollisionCheckCycleNonSim =
                                            EntityToEntityCollisionCheckCycleNonSim;
                                        // The neighbour must match the type named by this actor's
                                        // data exactly; the ability used comes from a separate
                                        // field.
                                        if ( entity == this ||
                                             entity.TypeData.FinalType !=
                                             this.TypeData.ActorSubData
                                                 .UsesSpecialAbilityOnTouchingThisEntityType )
                                            continue;
                                        if ( entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
                                            continue;
                                        ZenmevelRectangle rect2 = entity.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular );
                                        // A touch-triggered special ability is queued only while
                                        // none is pending, so lasting contact does not stack
                                        // requests.
                                        if ( rect.IntersectsWith( rect2 ) &&
                                             !Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity( this,
                                            this.TypeData.ActorSubData.SpecialAbilityTypeForTouchingSpecialEntityType ) )
                                            this.CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(this.PrimaryKeyID, entity.PrimaryKeyID,
                                                Ability.Create( this.TypeData.ActorSubData.SpecialAbilityTypeForTouchingSpecialEntityType ) ) );
                                    }
                                }
                            }
                        }

                        // The damage-check timer grows here, but it is tested and reset only after
                        // position correction below.
                        this.ActorInstanceSubData.TimeSinceLastLocationalDamageCheck +=
                            Game.Instance.GameDeltaTime;

                        // Picks the single process responsible for position correction: everyone
                        // in single player, the server for non-players, and each client for its
                        // own avatar.
                        bool amTheSiC;
                        switch ( Game.Instance.ProcessMode )
                        {
                            case ProcessMode.SinglePlayer:
                                amTheSiC = true;
                                break;
                            case ProcessMode.MultiplayerServer:
                                amTheSiC = this.PlayerCharacterInstanceSubData == null;
                                break;
                            case ProcessMode.MultiplayerClient:
                                amTheSiC = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this;
                                break;
                            default:
                                // Any other process mode corrects no positions.
                                amTheSiC = false;
                                break;
                        }
                        if ( amTheSiC &&
                             this.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions &&
                             this.TypeData.ActorSubData.CanCorrectInvalidPositions &&
                             !this.TypeData.SkipsAllCollisionsFromSelf &&
                             !this.IsTestingGhostPlayer )
                        {
                            GameEntity collidedEntityIfAny = null;
                            // The trapped flag is cleared at the start of every check, so it stays
                            // set only on steps where the position is still bad.
                            this.ActorInstanceSubData.IsCurrentlyTrappedInInvalidPosition = false;
                            // X at or below zero is treated as invalid, whatever the collision
                            // result.
                            if ( this.CurrentLocation.X <= 0 ||
                                 this.CurrentChunk.GetIsValidLocationForExistingEntity( this, this.CurrentLocation, true, CollisionType.WithActor, CollisionFlags.None, false, out collidedEntityIfAny ) !=
                                 InvalidLocationTypeFlags.None )
                            {
                                // Types that die on a bad position do not try to move free.
                                if ( this.TypeData.ActorSubData.DiesImmediatelyWhenPositionIsInvalid )
                                {
                                    if (!this.DoNotSetDirectly_ToBeRemovedNow &&
                                        !this.ToBeRemovedAfterShrinks &&
                                        !Game.Instance
                                            .GetAreThereAnyPendingAbilityUsesForEntity(this,
                                                AbilityType
                                                    .SelfDestructImmediatelyWithoutExplosions))
                                    {
                                        this.CurrentChunk.QueueAbilityUse(
                                            QueuedAbilityUse.Create( this.PrimaryKeyID,
                                                                     Ability.Create(
                                                                         AbilityType
                                                                             .SelfDestructImmediatelyWithoutExplosions ) ) );
                                    }
                                    // The step ends here even when the self-destruct was already
                                    // pending, so the actor does nothing more while in the bad
                                    // spot.
                                    return;
                                }
                                else
                                {
                                    //try to wriggle free
                                    int yAdjust = -1;
                                    // By default the search walks upward one pixel at a time, Y
                                    // minus 1, with no X change.
                                    int xAdjust = 0;
                                    // The iteration count is also the farthest distance in pixels
                                    // the search can move the entity in one step.
                                    int maximumIterations = 10;
                                    // Up to 256 one-pixel steps are tried when stuck inside a
                                    // character, a monster, a floater or nothing known; otherwise
                                    // only 10.
                                    if ( collidedEntityIfAny == null || collidedEntityIfAny.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions ||
                                         collidedEntityIfAny.TypeData.ActorSubData != null && collidedEntityIfAny.GetEffectiveFloatsInWater() )
                                        maximumIterations = 256;
                                    // Flyers and floaters move up by default, or down when the
                                    // blocker is above them; walkers step sideways away from the
                                    // blocker first.
                                    bool mayFly = this.TypeData.ActorSubData.GetCanBeNPC( true, true, false ) ||
                                                  this.GetEffectiveFloatsInWater();
                                    if ( mayFly )
                                    {
                                        // Flyers move down only when the blocker is above them
                                        // (smaller Y) and is not a floater; a floater blocking
                                        // from above still leaves them moving up.
                                        if ( collidedEntityIfAny != null &&
                                             collidedEntityIfAny.CurrentLocation.Y <
                                             this.CurrentLocation.Y &&
                                             ( collidedEntityIfAny.TypeData.ActorSubData == null ||
                                               !collidedEntityIfAny.GetEffectiveFloatsInWater() ) )
                                            yAdjust = 1;
                                    }
                                    else
                                    {
                                        if ( collidedEntityIfAny != null )
                                        {
                                            // Walkers step away from the blocker: one to the left
                                            // (smaller X) sends them right, +1; otherwise left,
                                            // -1.
                                            if ( collidedEntityIfAny.CurrentLocation.X <
                                                 this.CurrentLocation.X )
                                                xAdjust = 1;
                                            else
                                                xAdjust = -1;
                                            // A Y step of 0 marks the sideways search, which the
                                            // vertical retry below tests for.
                                            yAdjust = 0;
                                        }
                                    }

                                    // The flag is set before searching and cleared only when a new
                                    // spot is found and applied.
                                    this.ActorInstanceSubData
                                        .IsCurrentlyTrappedInInvalidPosition = true;

                                    bool wasValid = false;
                                    // The trial point moves cumulatively from the current spot, so
                                    // after n tries it sits n pixels away.
                                    ZenmevelPoint tempLocation =
                                        this.CurrentLocation;
                                    for ( int i = 0; i < maximumIterations; i++ )
                                    {
                                        tempLocation.Y += yAdjust;
                                        tempLocation.X += xAdjust;
                                        InvalidLocationTypeFlags
                                            type = this.CurrentChunk.GetIsValidLocationForExistingEntity(
                                                this,
                                                tempLocation,
                                                true,
                                                CollisionType.WithActor,
                                                CollisionFlags.KeepsCheckingEvenAfterFoundEntityToCollideWith, false);
                                        // The first trial point with no collision flags is taken.
                                        if ( type == InvalidLocationTypeFlags.None )
                                        {
                                            wasValid = true;
                                            break;
                                        }

                                        // Hitting tiles ends the search, since moving further in
                                        // that direction cannot get free.
                                        if ( ( type &
                                               InvalidLocationTypeFlags
                                                   .CollidedWithTiles ) ==
                                             InvalidLocationTypeFlags
                                                 .CollidedWithTiles ||
                                             ( type &
                                               InvalidLocationTypeFlags
                                                   .CollidedWithTiles ) ==
                                             InvalidLocationTypeFlags
                                                 .CollidedWithTiles )
                                        {
                                            //we got stuck and can't go any lower!
                                            break;
                                        }
                                    }

                                    // A walker that fails to step sideways tries vertically from
                                    // its original spot.
                                    if ( !mayFly && !wasValid && yAdjust == 0 )
                                    {
                                        //failed to go sideways, try vertically instead
                                        xAdjust = 0;
                                        yAdjust = -1;
                                        // The vertical retry starts again from the original spot,
                                        // not from where the sideways search stopped.
                                        tempLocation = this.CurrentLocation;
                                        // It goes up by default and down when the blocker is
                                        // above; unlike the flyer rule, a floating blocker is not
                                        // excepted here.
                                        if ( collidedEntityIfAny != null &&
                                             collidedEntityIfAny.CurrentLocation.Y <
                                             this.CurrentLocation.Y )
                                            yAdjust = 1;
                                        for ( int i = 0; i < maximumIterations; i++ )
                                        {
                                            tempLocation.Y += yAdjust;
                                            tempLocation.X += xAdjust;
                                            InvalidLocationTypeFlags
                                                type = this.CurrentChunk.GetIsValidLocationForExistingEntity(
                                                    this,
                                                    tempLocation,
                                                    true,
                                                    CollisionType.WithActor,
                                                    CollisionFlags.KeepsCheckingEvenAfterFoundEntityToCollideWith, false);
                                            if ( type == InvalidLocationTypeFlags.None )
                                            {
                                                wasValid = true;
                                                break;
                                            }

                                            if ( ( type &
                                                   InvalidLocationTypeFlags
                                                       .CollidedWithTiles ) ==
                                                 InvalidLocationTypeFlags
                                                     .CollidedWithTiles ||
                                                 ( type &
                                                   InvalidLocationTypeFlags
                                                       .CollidedWithTiles ) ==
                                                 InvalidLocationTypeFlags
                                                     .CollidedWithTiles )
                                            {
                                                //we got stuck and still can't go any lower!
                                                break;
                                            }
                                        }
                                    }

                                    if ( wasValid )
                                    {
                                        this.ActorInstanceSubData
                                            .IsCurrentlyTrappedInInvalidPosition = false;
                                        this.ActorInstanceSubData
                                            .IsCurrentlyTrappedInInvalidPosition = false;
                                        // The found spot is applied with SkipCollision, since it
                                        // was just tested as valid.
                                        this.SetCurrentLocation( tempLocation,
                                                                 CollisionType.SkipCollision, false );
                                        if ( this.ActorInstanceSubData != null )
                                            this.ActorInstanceSubData.PointHasBeenFallingSince = -1;
                                    }
                                    else if ( this.CurrentLocation.X <= 0 ||
                                              ( ( this.ActorInstanceSubData != null && this.ActorInstanceSubData.AbsoluteTimeSinceXWasDifferent > 12f ) ) )
                                    {
                                        //find a safe location
                                        tempLocation =
                                            this.CurrentChunk
                                                .GetRandomLocationForNewEntityOfType(
                                                    this.TypeData.FinalType,
                                                    FindLocationType.ForBossORNPC,
                                                    CollisionFlags.None,
                                                    this.CalculatePlayerCollisionType(),
                                                    300,
                                                    false,
                                                    SortMethod.Random,
                                                    Override.ForceAbsolutelyAnywhere,
                                                    Configuration.PermanentRandom );
                                        // A returned X of 0 or less counts as no spot found, and
                                        // the entity stays where it is. This fallback is reached
                                        // at once for X at or below 0, or after more than 12 s
                                        // without moving 200 px sideways.
                                        if ( tempLocation.X > 0 )
                                        {
                                            this.ActorInstanceSubData
                                                .IsCurrentlyTrappedInInvalidPosition =
                                                false;
                                            this.SetCurrentLocation(
                                                tempLocation,
                                                CollisionType
                                                    .SkipCollision, false );
                                            if ( this.ActorInstanceSubData != null )
                                                this.ActorInstanceSubData.PointHasBeenFallingSince = -1;
                                        }
                                    }
                                    else if ( this.TypeData.ActorSubData != null && this.TypeData.ActorSubData.SuicidesWhenPositionIsInvalid )
                                    {
                                        // Only non-player entities self-destruct for being stuck,
                                        // and the pending check keeps it to one request at a time.
                                        if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity()
                                            && this.PlayerCharacterInstanceSubData == null && !this.DoNotSetDirectly_ToBeRemovedNow &&
                                            !this.ToBeRemovedAfterShrinks &&
                                            !Game.Instance
                                                .GetAreThereAnyPendingAbilityUsesForEntity(this,
                                                    AbilityType
                                                        .EntityStuckAndSelfDestructed))
                                            this.CurrentChunk.QueueAbilityUse(
                                                QueuedAbilityUse.Create(this.PrimaryKeyID,Ability.Create(AbilityType.EntityStuckAndSelfDestructed)));
                                    }
                                }
                            }
                        }

                        // The stuck timer resets only after moving more than 200 px sideways from
                        // the reference point.
                        if ( Math.Abs( this.ActorInstanceSubData.XPositionFromWhichAbsoluteTimeDifferenceIsChecked - this.CurrentLocation.X ) > 200 )
                        {
                            // Example: reference X 500 and current X 720 differ by 220, so the
                            // timer resets and 720 becomes the reference; wandering between 400
                            // and 600 never resets it.
                            this.ActorInstanceSubData.AbsoluteTimeSinceXWasDifferent = 0f;
                            this.ActorInstanceSubData.XPositionFromWhichAbsoluteTimeDifferenceIsChecked = this.CurrentLocation.X;
                        }
                        else
                        {
                            this.ActorInstanceSubData.AbsoluteTimeSinceXWasDifferent +=
                                Game.Instance.GameDeltaTime;
                        }

                        // Lava, cold and heat damage are checked at most once per second of game
                        // time.
                        if ( this.ActorInstanceSubData.TimeSinceLastLocationalDamageCheck >= 1f )
                        {
                            // Resetting to zero rather than subtracting 1 s drops the excess, so
                            // checks come at least 1 s apart.
                            this.ActorInstanceSubData.TimeSinceLastLocationalDamageCheck = 0f;
                            if ( this.TypeData.CanBeDestroyed &&
                                    this.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions &&
                                    ( this.TypeData.ActorSubData == null ||
                                      this.TypeData.CollisionProfile.BossType == BossType.None ) )
                            {
                                //do lava damage if use is in lava
                                WaterType waterType = this.CalculateIsInWater();
                                // Only lava causes damage here; other water types match no case.
                                switch ( waterType )
                                {
                                    case WaterType.Lava:
                                        if ( !this.TypeData.ActorSubData.IsImmuneToLava )
                                        {
                                            // The local player's avatar queues the player version
                                            // of damage; every other entity, and everything on the
                                            // server, uses the non-player version.
                                            if ( Game.Instance.ProcessMode !=
                                                    ProcessMode.MultiplayerServer &&
                                                    Game.Instance.LocalPlayerAccount
                                                        .CurrentlyControlledEntity
                                                        .PrimaryKeyID == this.PrimaryKeyID )
                                            {
                                                // The player version goes on the chunk queue, as
                                                // does the non-player one below.
                                                this.CurrentChunk.QueueAbilityUse(
                                                    QueuedAbilityUse.Create(
                                                        this.PrimaryKeyID, Ability.Create(AbilityType.PlayerEntityTakeLavaDamage1Over5)));
                                            }
                                            else
                                            {
                                                this.CurrentChunk.QueueAbilityUse(
                                                    QueuedAbilityUse.Create(
                                                        this.PrimaryKeyID, Ability.Create(AbilityType.NonPlayerEntityTakeLavaDamage1Over5)));
                                            }
                                        }
                                        break;
                                }
                            }

                            // Cold and heat damage apply only to types without a monster scale
                            // that are not spawners.
                            if ( this.TypeData.ActorSubData.MonsterScale <= MonsterScale.None && this.TypeData.ActorSubData.MonsterSpawnerType == MonsterSpawnerType.None )
                            {
                                // Cold needs severity strictly above resistance: severity 3
                                // against resistance 3 does nothing.
                                if ( this.CurrentChunk != null &&
                                        this.TypeData.CanBeDestroyed &&
                                        this.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions)
                                {
                                    //take cold damage, heat damage, etc
                                    if ( this.CurrentChunk.ColdSeverity >
                                            this.TypeData.ActorSubData.ColdResistance &&
                                            ( this.TypeData.ActorSubData == null ||
                                              this.TypeData.CollisionProfile.BossType == BossType.None ) )
                                    {
                                        //cold damage
                                        if ( World.Instance.GetTotalNumberOfColdDispersalTowers() <= 0 &&
                                                !this.GetHasConditionThatPreventsAmbientColdDamage() )
                                        {
                                            // Only the local avatar on a non-server process queues
                                            // cold damage; there is no non-player branch, so other
                                            // entities and servers queue none here.
                                            if ( Game.Instance.ProcessMode !=
                                                    ProcessMode.MultiplayerServer &&
                                                    Game.Instance.LocalPlayerAccount
                                                        .CurrentlyControlledEntity
                                                        .PrimaryKeyID == this.PrimaryKeyID )
                                            {
                                                QueuedAbilityUse entry = QueuedAbilityUse.Create(
                                                    this.PrimaryKeyID,
                                                    Ability.Create( AbilityType.PlayerEntityTakeAmbientColdDamage ) );
                                                // Damage magnitude is the excess over resistance;
                                                // severity 5 against resistance 3 deals 2.
                                                entry.Magnitude = this.CurrentChunk.ColdSeverity -
                                                                  this.TypeData.ActorSubData
                                                                      .ColdResistance;
                                                this.CurrentChunk.QueueAbilityUse( entry );

                                                // The first-time region tip is shown only for chunks
                                                // the player has not visited yet.
                                                if (!Game.Instance.LocalPlayerAccount.VisitedChunkIDs.Contains(this.CurrentChunk.ChunkPrimaryKeyID) )
                                                {
                                                    // The interjection data decides whether the chunk is
                                                    // logged as visited; when it is not logged, the tip
                                                    // is queued again on each later check in this chunk.
                                                    TextInterjectionTypeData temp = TextInterjectionTypeData.Lookup[102]; 
                                                    if ( temp.ShouldLogVisitedChunk )
                                                        Game.Instance.LocalPlayerAccount.VisitedChunkIDs.Add(
                                                             this.CurrentChunk.ChunkPrimaryKeyID );
                                                    QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(
                                                        this.PrimaryKeyID,
                                                        Ability.Create( AbilityType.StartTextInterjection ) );
                                                    queuedAbilityUse.TextInterjectionType = TextInterjectionType.FirstTimeTakingColdDamageInRegion;
                                                    Game.Instance.QueueAbilityUse(queuedAbilityUse);
                                                }
                                            }
                                        }
                                    }

                                    // Heat follows the same rules as cold, including damage for
                                    // the local avatar only.
                                    if ( this.CurrentChunk.HeatSeverity >
                                            this.TypeData.ActorSubData.HeatResistance &&
                                            ( this.TypeData.ActorSubData == null ||
                                              this.TypeData.CollisionProfile.BossType == BossType.None ) )
                                    {
                                        //heat damage
                                        if ( World.Instance.GetTotalNumberOfHeatDispersalTowers() <= 0 &&
                                                !this.GetHasConditionThatPreventsAmbientHeatDamage() )
                                        {
                                            if ( Game.Instance.ProcessMode !=
                                                    ProcessMode.MultiplayerServer &&
                                                    Game.Instance.LocalPlayerAccount
                                                        .CurrentlyControlledEntity
                                                        .PrimaryKeyID == this.PrimaryKeyID )
                                            {
                                                QueuedAbilityUse entry = QueuedAbilityUse.Create(
                                                    this.PrimaryKeyID,
                                                    Ability.Create( AbilityType.PlayerEntityTakeAmbientHeatDamage ) );
                                                // Example: heat severity 4 against resistance 1
                                                // gives magnitude 3.
                                                entry.Magnitude = this.CurrentChunk.HeatSeverity -
                                                                  this.TypeData.ActorSubData
                                                                      .HeatResistance;
                                                this.CurrentChunk.QueueAbilityUse( entry );

                                                // The visited list is shared with the cold tip, so
                                                // once either logs the chunk, neither first-time tip
                                                // is queued there again.
                                                if (!Game.Instance.LocalPlayerAccount.VisitedChunkIDs.Contains(this.CurrentChunk.ChunkPrimaryKeyID) )
                                                {
                                                    TextInterjectionTypeData temp = TextInterjectionTypeData.Lookup[103]; 
                                                    if ( temp.ShouldLogVisitedChunk )
                                                        Game.Instance.LocalPlayerAccount.VisitedChunkIDs.Add(
                                                             this.CurrentChunk.ChunkPrimaryKeyID );
                                                    QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(
                                                        this.PrimaryKeyID,
                                                        Ability.Create( AbilityType.StartTextInterjection ) );
                                                    queuedAbilityUse.TextInterjectionType = TextInterjectionType.FirstTimeTakingHeatDamageInRegion;
                                                    Game.Instance.QueueAbilityUse(queuedAbilityUse);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Pickups and healers need this entity to be present for new ability uses.
                    if ( !this.GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse) )
                    {
                        // Only player avatars look up an associated account here; non-players get
                        // null and skip the pickup block.
                        PlayerAccount player = this.PlayerCharacterInstanceSubData == null
                            ? null
                            : this.GetAssociatedPlayerAccount();
                        //uses slower checking
                        if ( Game.Instance.RunStatus !=
                                RunStatus.GameStart &&
                                player != null &&
                                ( Game.Instance.ProcessMode !=
                                ProcessMode.MultiplayerClient || Game.Instance.LocalPlayerAccount == player ) )
                        {
                            // The rectangle here is built with an extra argument of 20, unlike the
                            // NPC pickup search below, which uses the plain rectangle.
                            ZenmevelRectangle checkRect = this.GetCollisionRectangle(this.CurrentLocation, CollisionType.WithActor, CollisionFlavor.Regular, 20 ) ;
                            // The search is limited to the four drop types that can be picked up
                            // automatically.
                            List<GameEntity> colliders = this.CurrentChunk.GetAllCollidingEntitiesOfType( checkRect , CollisionType.WithActor, GameEntityType.MinorHealingAttractiveDrop, GameEntityType.MinorAttractiveAmmoDrop, GameEntityType.PerkToken, GameEntityType.MercenaryCoin);
                            for ( int i = 0; i < colliders.Count; i++ )
                            {
                                GameEntity potentialDrop = colliders[i];
                                // Drops absent for full simulation are skipped.
                                if (potentialDrop.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
                                    continue;
                                AbilityType autodropPickup;
                                switch ( potentialDrop.TypeData.FinalType )
                                {
                                    case GameEntityType.MinorHealingAttractiveDrop:
                                        autodropPickup = AbilityType.MinorHealFromAttractiveDrop;
                                        // A healing drop goes only to the player or NPC with the
                                        // lowest health within 1000.
                                        if ( potentialDrop.FindLowestHealthPlayerOrNPCInRange(1000) != this )
                                            continue;
                                        break;
                                    case GameEntityType.MinorAttractiveAmmoDrop:
                                        autodropPickup = AbilityType.MinorAmmoIncreaseFromAttractiveDrop;
                                        break;
                                    case GameEntityType.MercenaryCoin:
                                        autodropPickup = AbilityType.PickUpMercenaryCoin;
                                        break;
                                    case GameEntityType.PerkToken:
                                        autodropPickup = AbilityType.PickUpPerkToken;
                                        break;
                                    default:
                                        autodropPickup = AbilityType.None;
                                        break;
                                }

                                if ( autodropPickup != AbilityType.None )
                                {
                                    // The pickup use names both this entity and the drop.
                                    this.CurrentChunk.QueueAbilityUse( QueuedAbilityUse.Create(this, potentialDrop, Ability.Create( autodropPickup ) ) );
                                    // Clients hide the drop at once so it does not linger until
                                    // the server confirms.
                                    if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
                                        potentialDrop.DoPreemptiveVisualFadeOutAfterDetectingDeath(false);
                                }
                            }
                            colliders.Clear();

                            //healers are only for players
                            if ( Game.Instance.ProcessMode !=
                                    ProcessMode.MultiplayerServer &&
                                    ( this.GetLostStamina() > 0f ||
                                      GetHasAnyHarmfulConditions() ) )
                            {
                                // Healers are sought only off the server, and only when this
                                // entity has lost stamina or has a harmful condition.
                                GameEntity healer = this.GetCollidingHealer();
                                if ( healer != null && healer.TypeData.ActorSubData != null && healer.TypeData.ActorSubData.HealingAbilityAppliedToCollidingPlayers != AbilityType.None )
                                {
                                    // The healer's ability is tried with both entities named, so
                                    // both are known to the use.
                                    this.TryToUseAbility( QueuedAbilityUse.Create(this, healer,
                                                                                  Ability.Create( healer
                                                                                      .TypeData.ActorSubData
                                                                                      .HealingAbilityAppliedToCollidingPlayers ) ) );
                                }
                            }
                        }

                        // Non-player NPC types pick up healing drops too, under a different
                        // ability that heals a non-player entity.
                        if ( this.PlayerCharacterInstanceSubData == null &&
                                this.TypeData.ActorSubData != null && this.TypeData.ActorSubData.GetCanBeNPC( true, true, true ) )
                        {
                            if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() )
                            {
                                // NPCs search with the plain collision rectangle, without the
                                // extra argument used for players.
                                ZenmevelRectangle checkRect = this.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular );
                                List<GameEntity> colliders = this.CurrentChunk.GetAllCollidingEntitiesOfType( checkRect , CollisionType.WithActor, GameEntityType.MinorHealingAttractiveDrop);
                                for ( int i = 0; i < colliders.Count; i++ )
                                {
                                    GameEntity potentialDrop = colliders[i];
                                    // Here drops are skipped by their removal flags rather than by
                                    // the absence check used for players.
                                    if ( potentialDrop.ToBeRemovedAfterShrinks ||
                                         potentialDrop.DoNotSetDirectly_ToBeRemovedNow )
                                        continue;

                                    AbilityType autodropPickup;
                                    switch ( potentialDrop.TypeData.FinalType )
                                    {
                                        case GameEntityType.MinorHealingAttractiveDrop:
                                            autodropPickup = AbilityType.MinorHealFromAttractiveDrop_HealingNonPlayerEntity;
                                            if ( potentialDrop.FindLowestHealthPlayerOrNPCInRange(1000) != this )
                                                continue;
                                            break;
                                        default:
                                            autodropPickup = AbilityType.None;
                                            break;
                                    }

                                    if ( autodropPickup != AbilityType.None )
                                    {
                                        //the check for whether requester can actually target the drop is done standalone since it has no immediate benefit
                                        if (AbilityTypeData.Lookup[(int)autodropPickup].DoesNotRequireTargetingPermissionNetworkingPurposes ||
                                            potentialDrop.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesTargetingThisEntity())
                                        {
                                            this.CurrentChunk.QueueAbilityUse(
                                                QueuedAbilityUse.Create( this, potentialDrop, Ability.Create( autodropPickup ) ) );
                                        }
                                        // The drop fades locally even when no request is sent.
                                        potentialDrop.DoPreemptiveVisualFadeOutAfterDetectingDeath(false);
                                    }
                                }
                                colliders.Clear();
                            }
                        }
                    }
                }

                // Cooldowns advance here, after every contact and pickup request above, and only
                // for entities that got this far in the step.
                this.UpdateCooldowns();

                if ( this.TypeData.Category == GameEntityCategory.Actor )
                {
                    // Type-level invincibility is added last, after all per-step sources.
                    if ( !ActorInstanceSubData.IsInvincibleThisFrame )
                        ActorInstanceSubData.IsInvincibleThisFrame =
                            TypeData.ActorSubData.ShouldAlwaysBeInvincible;

                    // Actors flagged this way stay invincible while another present actor with the
                    // same flag is farther right; the left-side check also ignores entities at X
                    // at or below zero.
                    if ( !ActorInstanceSubData.IsInvincibleThisFrame &&
                         TypeData.ActorSubData.IsInvincibleIfAnotherUnitWithThisFlagExistsToTheRight )
                    {
                        // Every entity in the chunk is scanned, not just neighbours, so distance
                        // does not matter, only X order.
                        for ( int i = 0 ; i < CurrentChunk.GameEntities.Count ; i++ )
                        {
                            GameEntity entity = CurrentChunk.GameEntities[i];
                            if ( entity.TypeData.Category != GameEntityCategory.Actor )
                                continue;
                            if ( !entity.TypeData.ActorSubData
                                    .IsInvincibleIfAnotherUnitWithThisFlagExistsToTheRight )
                                continue;
                            // Entities at the same X do not count, so two flagged actors at equal
                            // X leave each other without this invincibility.
                            if ( entity.CurrentLocation.X <= CurrentLocation.X )
                                continue;
                            if ( entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking ) )
                                continue;
                            ActorInstanceSubData.IsInvincibleThisFrame = true;
                            break;
                        }
                    }

                    if ( !ActorInstanceSubData.IsInvincibleThisFrame &&
                         TypeData.ActorSubData.IsInvincibleIfAnotherUnitWithThisFlagExistsToTheLeft )
                    {
                        for ( int i = 0 ; i < CurrentChunk.GameEntities.Count ; i++ )
                        {
                            GameEntity entity = CurrentChunk.GameEntities[i];
                            if ( entity.TypeData.Category != GameEntityCategory.Actor )
                                continue;
                            if ( !entity.TypeData.ActorSubData
                                    .IsInvincibleIfAnotherUnitWithThisFlagExistsToTheLeft )
                                continue;
                            if ( entity.CurrentLocation.X >= CurrentLocation.X )
                                continue;
                            if ( entity.GetIsConsideredAbsentFromChunk( AbsenteeType.FullSimulationChecking) )
                                continue;
                            if ( entity.CurrentLocation.X <= 0 )
                                continue;
                            ActorInstanceSubData.IsInvincibleThisFrame = true;
                            break;
                        }
                    }

                }

                if ( this.TypeData.Category == GameEntityCategory.Actor )
                {
                    // Targets are dropped when missing, absent for targeting, invincible this
                    // step, or in another chunk, so the homing code below starts from a checked
                    // target.
                    if ( this.ActorInstanceSubData != null )
                    {
                        //make sure that any references are still valid, and null out if not
                        if ( this.ActorInstanceSubData.PursuingTarget == null ||
                            this.ActorInstanceSubData.PursuingTarget
                                .GetIsConsideredAbsentFromChunk( AbsenteeType.MostPessimisticForTargeting )
                            || this.ActorInstanceSubData.PursuingTarget
                                .ActorInstanceSubData != null &&
                            this.ActorInstanceSubData.PursuingTarget.ActorInstanceSubData
                                .IsInvincibleThisFrame ||
                            this.ActorInstanceSubData.PursuingTarget.CurrentChunk !=
                            this.CurrentChunk )
                            this.ActorInstanceSubData.PursuingTarget = null;
                        if ( this.ActorInstanceSubData.FiringAtTarget == null ||
                            this.ActorInstanceSubData.FiringAtTarget
                                .GetIsConsideredAbsentFromChunk( AbsenteeType.MostPessimisticForTargeting )
                            || this.ActorInstanceSubData.FiringAtTarget
                                .ActorInstanceSubData != null &&
                            this.ActorInstanceSubData.FiringAtTarget.ActorInstanceSubData
                                .IsInvincibleThisFrame ||
                            this.ActorInstanceSubData.FiringAtTarget.CurrentChunk !=
                            this.CurrentChunk )
                            this.ActorInstanceSubData.FiringAtTarget = null;
                    }

                    // Rates are rounded, so a drift of 0.4 in X counts as no movement.
                    bool someKindOfMovement = false;
                    if ( this.PlayerCharacterInstanceSubData == null )
                    {
                        // Upward movement counts, but downward does not, so falling alone does not
                        // remove a non-player's just-entered invincibility.
                        if ( Mathf.RoundToInt( this.ActorInstanceSubData.CurrentMovementRateX ) != 0 ||
                             Mathf.RoundToInt(this.ActorInstanceSubData.CurrentMovementRateY) < 0 )
                            someKindOfMovement = true;
                    }

                    // A non-standing soft outline stance stops types that are halted by action
                    // stances.
                    if ( this.ActorInstanceSubData.SoftOutlineStance != ActorImageStance.Standing &&
                         this.TypeData.ActorSubData.IsStoppedFromMovingByActionStances )
                        mayProcessNonCreationSimLogic = false;

                    // Freeze and shake zeroes the current rates as well as blocking new movement,
                    // unless the type can still move.
                    if ( this.RemainingFreezeAndShakeTime > 0f &&
                         !this.TypeData.ActorSubData.CanStillMoveDuringFreezeAndShakeTime )
                    {
                        mayProcessNonCreationSimLogic = false;
                        this.ActorInstanceSubData.CurrentMovementRateX = 0f;
                        this.ActorInstanceSubData.CurrentMovementRateY = 0f;
                    }

                    // The range test here passes true, unlike the one at the top of the step; a
                    // monster failing it is held still.
                    if ( this.CalculateIsMonster() &&
                        !this.CalculateIsWithinMaximumAIProcessingRangeOfAnyPlayer(true))
                    {
                        mayProcessNonCreationSimLogic = false;
                        this.ActorInstanceSubData.CurrentMovementRateX = 0f;
                        this.ActorInstanceSubData.CurrentMovementRateY = 0f;
                    }

                    //super laggy, don't let it show up falling when you're not
                    if ( Game.Instance.GameDeltaTime != 0f )
                    {
                        // Homing only steers while there is a pursuing target and the homing flag
                        // is set.
                        if ( this.ActorInstanceSubData.PursuingTarget != null &&
                             this.ActorInstanceSubData.IsCurrentlyHoming )
                        {
                            if (this.ActorInstanceSubData.PursuingTarget.GetIsConsideredAbsentFromChunk( AbsenteeType.MostPessimisticForTargeting )
                                || this.ActorInstanceSubData.PursuingTarget.CurrentChunk ==
                                null
                                || this.ActorInstanceSubData.PursuingTarget.CurrentChunk !=
                                this.CurrentChunk )
                            {
                                this.ActorInstanceSubData.PursuingTarget = null;
                                this.ActorInstanceSubData.IsCurrentlyHoming = false;
                            }
                            else
                            {
                                // The current heading comes from the target movement vector, not
                                // the actual movement rate.
                                double currentAngle = Mat.AngleBetweenPointsRadiansDouble(
                                    this.CurrentLocation.X,
                                    this.CurrentLocation.Y,
                                    this.CurrentLocation.X +
                                    this.ActorInstanceSubData
                                        .TargetMovementDeltaX,
                                    this.CurrentLocation.Y +
                                    this.ActorInstanceSubData
                                        .TargetMovementDeltaY );

                                bool changingAngle = false;
                                ZenmevelPoint targetColBase;
                                // The aim point is the target's center of mass worked out with
                                // this entity's own collision height.
                                targetColBase = this
                                    .ActorInstanceSubData.PursuingTarget
                                    .CalculateCenterOfMass(this.GetEffectiveCollisionWithActorHeight());
                                double destAngle = Mat
                                    .AngleBetweenPointsRadiansDouble( this.CurrentLocation.X,
                                                                     this.CurrentLocation.Y,
                                                                     targetColBase.X,
                                                                     targetColBase.Y );
                                // Example: heading 2.97 rad and destination -2.97 rad give a raw
                                // turn of -5.94; adding 2π gives about 0.34, a short turn the
                                // other way.
                                double angleToTurn = destAngle - currentAngle;
                                // The turn is wrapped into the range -π to π so homing always
                                // takes the shorter way round.
                                if ( angleToTurn > Math.PI )
                                    angleToTurn = -( ( Math.PI + Math.PI ) - angleToTurn );
                                else if ( angleToTurn < -Math.PI )
                                    angleToTurn = ( Math.PI + Math.PI ) + angleToTurn;

                                // The type's turn limit can be replaced by a per-instance override
                                // when that is above zero.
                                float max = this.TypeData.ActorSubData.MaximumHomingRadiansChangePerSecond;
                                if ( this.ActorInstanceSubData
                                        .OverridingMaximumHomingRadiansChangePerSecond >
                                        0f )
                                    max = this.ActorInstanceSubData
                                        .OverridingMaximumHomingRadiansChangePerSecond;



                                if ( this.TypeData.ActorSubData.AllowsAnyTargetAngleWhenMovementSpeedBelow > 0f )
                                {
                                    // The same X value is added twice; the result is compared with
                                    // the low-speed threshold, and below it homing may turn
                                    // freely.
                                    if ( Math.Abs( this.ActorInstanceSubData.LastMovedXAdjusted ) +
                                         Math.Abs( this.ActorInstanceSubData.LastMovedXAdjusted ) <
                                         this.TypeData.ActorSubData.AllowsAnyTargetAngleWhenMovementSpeedBelow )
                                    {
                                        // A limit of 10000 rad per second lets the entity face any
                                        // way within one step.
                                        max = 10000f;
                                    }
                                }

                                // checkMax is a working copy, so ramping and the poor-angle cut
                                // below do not change the base limit used for the first test.
                                float checkMax = max;

                                //figure out if we are in the default angular range; if so, then just course correct
                                if ( this.ActorInstanceSubData
                                        .SecondsRemainingForPoorAngularTurn <=
                                        0f )
                                {
                                    // This first test uses the base limit, not checkMax, to decide
                                    // whether a turn counts as wide.
                                    float maximumHomingModification =
                                        max *
                                        Game.Instance
                                            .GameDeltaTime;
                                    if ( Math.Abs( angleToTurn ) <=
                                            maximumHomingModification )
                                    {
                                        //we can just do this without a turn
                                    }
                                    else if ( angleToTurn < 0 )
                                        changingAngle = true;
                                    else if ( angleToTurn > 0 )
                                        changingAngle = true;

                                    // A wide turn builds up turn time; a turn within one step's
                                    // allowance resets it, so ramping starts over next time.
                                    if ( changingAngle )
                                    {
                                        this.ActorInstanceSubData
                                                .SecondsDuringCurrentMaximumAngularTurn +=
                                            Game.Instance.GameDeltaTime;
                                        // The longer a wide turn lasts, the faster the entity can
                                        // turn, rising linearly: with base 2, increased 6 and 1 s
                                        // to reach it, 0.5 s into a turn gives 4. This value
                                        // multiplies the turn limit rather than replacing it.
                                        if ( this.TypeData.ActorSubData
                                                .IncreasedMaximumHomingRadiansChangePerSecond >
                                                max )
                                        {
                                            //for ethereals, this ensures they don't immediately do a hard turn around; they try to smooth it out by piecing off of the initial velocity before committing to a hard turn
                                            float increaseAmount;
                                            if ( this.ActorInstanceSubData
                                                    .SecondsDuringCurrentMaximumAngularTurn >=
                                                    this.TypeData.ActorSubData
                                                        .SecondsToReachIncreasedMaximumHomingRadiansFromTurning )
                                                increaseAmount =
                                                    this.TypeData.ActorSubData
                                                        .IncreasedMaximumHomingRadiansChangePerSecond;
                                            else
                                            {
                                                float originalValue = max;
                                                float diff =
                                                    this.TypeData.ActorSubData
                                                        .IncreasedMaximumHomingRadiansChangePerSecond -
                                                    max;
                                                float percentage =
                                                    ( ( this.ActorInstanceSubData
                                                        .SecondsDuringCurrentMaximumAngularTurn ) /
                                                    ( this.TypeData.ActorSubData
                                                          .SecondsToReachIncreasedMaximumHomingRadiansFromTurning ) );
                                                increaseAmount = originalValue +
                                                                 ( ( diff ) * percentage );
                                            }
                                            // With those numbers, checkMax becomes 2 × 4 = 8 rad
                                            // per second; after the full ramp time it is 2 × 6 =
                                            // 12.
                                            checkMax *= increaseAmount;
                                        }
                                    }
                                    else
                                        this.ActorInstanceSubData
                                            .SecondsDuringCurrentMaximumAngularTurn = 0f;
                                }
                                else
                                {
                                    // During a poor-angle turn, turning is limited to one fifth.
                                    checkMax /= 5f;
                                }

                                // Example: checkMax 3 and a 0.02 s step allow 0.06 rad of turning
                                // this step.
                                float maximumHomingModification2 =
                                    checkMax * Game.Instance.GameDeltaTime;
                                double newAngle;
                                // If the remaining turn fits within the allowance, the heading
                                // snaps straight to the destination.
                                if ( Math.Abs( angleToTurn ) <=
                                        maximumHomingModification2 )
                                    newAngle = destAngle;
                                else if ( angleToTurn < 0 )
                                    newAngle = currentAngle -
                                               maximumHomingModification2;
                                else if ( angleToTurn > 0 )
                                    newAngle = currentAngle +
                                               maximumHomingModification2;
                                else
                                    newAngle = currentAngle;

                                //set target movement depending on the destination turning amount
                                if ( newAngle != currentAngle )
                                {
                                    // Target speed is the base maximum times the effective
                                    // multiplier.
                                    float maximumSpeed =
                                        this
                                            .GetEffectiveBaseMaximumMovementRate() *
                                        this
                                            .GetEffectiveMaximumMovementRateMultiplier();
                                    // Target velocity is set to full speed in the new direction,
                                    // so homing keeps its speed while turning.
                                    this.ActorInstanceSubData
                                            .TargetMovementDeltaX =
                                        (float)( maximumSpeed *
                                                 Math.Cos( newAngle ) );
                                    this.ActorInstanceSubData
                                            .TargetMovementDeltaY =
                                        (float)( maximumSpeed *
                                                 Math.Sin( newAngle ) );
                                }
                            }
                        }

                        if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayDirectlySimulateMovementsOnThisClient() )
                        {
                            // The gravity-well flag is copied here because it is cleared further
                            // down, before the stance code reads the copy.
                            bool shouldFallDueToGravityWell = false;
                            if ( this.ActorInstanceSubData != null &&
                                 this.ActorInstanceSubData
                                     .IsFallingAndJumpingCurrentlyDisabledByAnotherEntitysGravityWell )
                                shouldFallDueToGravityWell = true;

                            // The poor-angle turn timer counts down only on the process that moves
                            // this entity, and is clamped at zero.
                            if ( this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn > 0f )
                            {
                                this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn -=
                                    Game.Instance.GameDeltaTime;
                                if ( this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn < 0f )
                                    this.ActorInstanceSubData.SecondsRemainingForPoorAngularTurn = 0f;
                            }

                            // Vertical movement uses primarySimMin and horizontal movement
                            // secondarySimMin; only the vertical one can be cut short by the jump
                            // limit below.
                            float primarySimMin = Game.Instance.GameDeltaTime;
                            float secondarySimMin = Game.Instance.GameDeltaTime;

                            // Types whose movement degrades on solid ground lose their whole
                            // target movement once on, or recently on, the ground.
                            if ( this.TypeData.ActorSubData.AllMovementDegradesWhenStandingOnSolidGround &&
                                ( this.ActorInstanceSubData
                                      .WasLastStandingOnSolidGround ||
                                  this.ActorInstanceSubData
                                      .IsStandingOnSolidGround ||
                                  this
                                      .CalculateIsStandingOnSolidGroundForRemovalPurposes() ) )
                            {
                                this.ActorInstanceSubData.TargetMovementDeltaX = 0f;
                                this.ActorInstanceSubData.TargetMovementDeltaY = 0f;
                            }

                            // FourDirection.Length stands for not being blown; water or being out
                            // of time forces that value.
                            WaterType waterType = this.CalculateIsInWater();
                            FourDirection isBeingBlown =
                                this.CalculateIsBeingBlownInWindstorm();
                            if ( waterType != WaterType.None ||
                                this.IsPulledOutOfTime )
                                //if you're in water, or you are pulled out of time (too intense for windstorms), you can't be blown
                                isBeingBlown = FourDirection.Length;
                            if ( isBeingBlown != FourDirection.Length &&
                                !this.TypeData.ActorSubData
                                    .IsImmuneToBeingWindblown )
                            {
                                // Base caps are 60 for non-spells in standing, magic, run, walk or
                                // duck-hold stances, 200 in other stances, and 600 for spells.
                                float maximumSpeedFromTraits = 60f;
                                if ( this.TypeData.CollisionProfile
                                        .IsSpellActorForCollisions )
                                {
                                    maximumSpeedFromTraits = 600f;
                                }
                                else
                                {
                                    switch ( this.ActorInstanceSubData.Stance )
                                    {
                                        case ActorImageStance.Standing:
                                        case ActorImageStance
                                            .Magic: //treat it like standing; good for telegraphing guys
                                        case ActorImageStance.Run:
                                        case ActorImageStance.Walk:
                                        case ActorImageStance
                                            .DuckHold: //permit ducking; this is basically for the player avatars only
                                            break;
                                        default:
                                            maximumSpeedFromTraits =
                                                200f; //allow a little more ripping when they're not in movement stances, since this is generally "you already moved to attack/cast..."
                                            break;
                                    }
                                }

                                //adjust for the intensity of the storm
                                float
                                    intensity =
                                        this
                                            .GetIntensityOfWindstormForMe();
                                // Example: at intensity 0.5 a walking character is capped at 30
                                // and a spell at 300.
                                maximumSpeedFromTraits *= intensity;

                                // Acceleration toward the cap also scales with intensity.
                                float accelerationTowardBlowingSpeed =
                                    intensity *
                                    this.TypeData.ActorSubData
                                        .PersonalWindblownAcceleration;
                                if ( this.ActorInstanceSubData.Stance ==
                                     ActorImageStance.DuckHold )
                                {
                                    //basically reset, and get immediately pushed back until we get out of it
                                    if ( this.ActorInstanceSubData.WindblownRate > 0f )
                                    {
                                        // Ducking pulls the blown rate toward ±1, not zero: rate
                                        // 50 with acceleration 100 over 0.02 s becomes 48, and the
                                        // clamp stops it at 1.
                                        this.ActorInstanceSubData.WindblownRate -=
                                            accelerationTowardBlowingSpeed *
                                            Game.Instance.GameDeltaTime;
                                        if ( this.ActorInstanceSubData.WindblownRate < 1f )
                                            this.ActorInstanceSubData.WindblownRate = 1f;
                                    }
                                    else if ( this.ActorInstanceSubData.WindblownRate < 0f )
                                    {
                                        this.ActorInstanceSubData.WindblownRate +=
                                            accelerationTowardBlowingSpeed *
                                            Game.Instance.GameDeltaTime;
                                        if ( this.ActorInstanceSubData.WindblownRate > -1f )
                                            this.ActorInstanceSubData.WindblownRate = -1f;
                                    }
                                }
                                else
                                {
                                    switch ( isBeingBlown )
                                    {
                                        case FourDirection.West:
                                            // Example with a cap of 60 blowing west: -75 is beyond
                                            // -70, so it eases back by the acceleration; -65 snaps
                                            // to -60; -30 keeps speeding up westward.
                                            if ( this.ActorInstanceSubData.WindblownRate <
                                                 -maximumSpeedFromTraits )
                                            {
                                                if ( this.ActorInstanceSubData.WindblownRate >
                                                     -( maximumSpeedFromTraits +
                                                        10f ) )
                                                    this.ActorInstanceSubData.WindblownRate =
                                                        -maximumSpeedFromTraits;
                                                else
                                                    this.ActorInstanceSubData.WindblownRate +=
                                                        accelerationTowardBlowingSpeed *
                                                        Game.Instance.GameDeltaTime;
                                            }
                                            else
                                                this.ActorInstanceSubData.WindblownRate -=
                                                    accelerationTowardBlowingSpeed *
                                                    Game.Instance.GameDeltaTime;
                                            break;
                                        case FourDirection.East:
                                            // East mirrors west: less than 10 above the cap snaps
                                            // to the cap, further above eases back, and below the
                                            // cap speeds up.
                                            if ( this.ActorInstanceSubData.WindblownRate >
                                                 maximumSpeedFromTraits )
                                            {
                                                if ( this.ActorInstanceSubData.WindblownRate <
                                                     maximumSpeedFromTraits + 10f )
                                                    this.ActorInstanceSubData.WindblownRate =
                                                        maximumSpeedFromTraits;
                                                else
                                                    this.ActorInstanceSubData.WindblownRate -=
                                                        accelerationTowardBlowingSpeed *
                                                        Game.Instance.GameDeltaTime; 
                                            }
                                            else
                                                this.ActorInstanceSubData.WindblownRate +=
                                                    accelerationTowardBlowingSpeed *
                                                    Game.Instance.GameDeltaTime;
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                //reset windblown rate towards zero no matter what
                                if ( this.ActorInstanceSubData.WindblownRate > 0f )
                                {
                                    // Without wind the rate decays toward zero at the type's own
                                    // acceleration, not scaled by intensity, and stops exactly at
                                    // zero.
                                    this.ActorInstanceSubData.WindblownRate -=
                                        this.TypeData.ActorSubData
                                            .PersonalWindblownAcceleration *
                                        Game.Instance.GameDeltaTime;
                                    if ( this.ActorInstanceSubData.WindblownRate < 0f )
                                        this.ActorInstanceSubData.WindblownRate = 0f;
                                }
                                else if ( this.ActorInstanceSubData.WindblownRate < 0f )
                                {
                                    this.ActorInstanceSubData.WindblownRate +=
                                        this.TypeData.ActorSubData
                                            .PersonalWindblownAcceleration *
                                        Game.Instance.GameDeltaTime;
                                    if ( this.ActorInstanceSubData.WindblownRate > 0f )
                                        this.ActorInstanceSubData.WindblownRate = 0f;
                                }
                            }

                            // Flyers do not take acceleration movements such as gravity; jumping
                            // needs the sim logic permission and the type's jump ability.
                            bool canFly = this.GetEffectiveCanFly( false );
                            bool canTakeAccelerationMovements = mayProcessNonCreationSimLogic &&
                                                                !canFly;
                            bool canJump = mayProcessNonCreationSimLogic &&
                                           this.GetEffectiveCanJump(false);
                            if ( this.ActorInstanceSubData != null )
                            {
                                // A gravity well disables flight, falling and jumping for this
                                // step only; the flag is cleared here and must be set again each
                                // step.
                                if ( this.ActorInstanceSubData.IsFallingAndJumpingCurrentlyDisabledByAnotherEntitysGravityWell )
                                {
                                    canFly = false;
                                    canTakeAccelerationMovements = false;
                                    canJump = false;
                                }

                                this.ActorInstanceSubData.IsFallingAndJumpingCurrentlyDisabledByAnotherEntitysGravityWell = false;
                            }

                            // A flyer's jump count is reset every step.
                            if ( canFly )
                                this.ActorInstanceSubData.NumberOfJumpsUsed = 0; //can't be used for gravity negation if you're flying

                            // While the ground-touch flag is set, the richochet runs instead of Y
                            // degradation; the two never apply on the same step.
                            if ( this.ActorInstanceSubData.HasTouchedGroundSinceLastSecondaryJump )
                            {
                                // After touching ground, a richochet pushes the entity upward for
                                // the set time while it is still moving sideways.
                                if ( this.TypeData.ActorSubData
                                             .AmountOfTimeToRichochetUpwardOffGroundAfterTouching >
                                         0 &&
                                     Mathf.Abs( (float)this.ActorInstanceSubData
                                                            .LastMovedXAdjusted ) > .1f )
                                {
                                    // The richochet only runs while sideways speed is above 0.1,
                                    // and its time keeps building until the set duration.
                                    this.ActorInstanceSubData
                                            .AmountOfTimeInCurrentRichochet +=
                                        Game.Instance.GameDeltaTime;
                                    if ( this.ActorInstanceSubData
                                            .TargetMovementDeltaY > 0 )
                                        this.ActorInstanceSubData
                                                .TargetMovementDeltaY =
                                            0f; //it's falling, so zero it
                                    // Example: richochet speed 500 over 0.02 s lowers target Y by
                                    // 10 each step, after any downward target was zeroed.
                                    this.ActorInstanceSubData
                                            .TargetMovementDeltaY -=
                                        this.TypeData.ActorSubData
                                            .SpeedAtWhichToRichochetUpwardOffGroundAfterTouching *
                                        Game.Instance.GameDeltaTime;
                                    if ( this.ActorInstanceSubData
                                                .AmountOfTimeInCurrentRichochet >=
                                         this.TypeData.ActorSubData
                                             .AmountOfTimeToRichochetUpwardOffGroundAfterTouching )
                                    {
                                        // When the duration is reached, the timer and flag are
                                        // cleared, so degradation resumes on the next step.
                                        this.ActorInstanceSubData
                                                .AmountOfTimeInCurrentRichochet =
                                            0f;
                                        this.ActorInstanceSubData
                                                .HasTouchedGroundSinceLastSecondaryJump =
                                            false;
                                    }
                                }
                            }
                            else
                            {
                                // Degradation raises target Y each second, pulling the aim
                                // downward, and more so once the ground has been touched if the
                                // extra value is set.
                                if ( this.TypeData.ActorSubData
                                        .YMovementDegradation > 0 )
                                    this.ActorInstanceSubData.TargetMovementDeltaY +=
                                        this.TypeData.ActorSubData
                                            .YMovementDegradation *
                                        Game.Instance.GameDeltaTime;
                                if ( this.ActorInstanceSubData.HasEverTouchedGround &&
                                     this.TypeData.ActorSubData
                                         .YMovementDegradationAdditionalAfterHasEverTouchedGround >
                                     0 )
                                    this.ActorInstanceSubData.TargetMovementDeltaY +=
                                        this.TypeData.ActorSubData
                                            .YMovementDegradationAdditionalAfterHasEverTouchedGround *
                                        Game.Instance.GameDeltaTime;
                            }

                            // A floater in water gets acceleration movements back even if it could
                            // fly.
                            if ( this.GetEffectiveFloatsInWater() && waterType != WaterType.None )
                            {
                                canFly = false;
                                canTakeAccelerationMovements = true;
                            }

                            // Types without behavior patterns that bounce set a full upward jump
                            // target whenever they move sideways and jumping is allowed.
                            if ( this.TypeData.ActorSubData.BehaviorPatterns == null &&
                                 this.TypeData.ActorSubData.BouncesWhenMovingHorizontally &&
                                 this.ActorInstanceSubData.TargetMovementDeltaX != 0f &&
                                 !this.GetIsCurrentJumpDisabled() )
                            {
                                //launch upwards, going completely around
                                this.ActorInstanceSubData.TargetMovementDeltaY =
                                    -this.GetEffectiveMaximumJumpRate();
                            }

                            // Targets are copied into locals, so the changes below apply to this
                            // step only and leave the stored targets alone.
                            float targetMovementX = this.ActorInstanceSubData.TargetMovementDeltaX;
                            // A blocked jump turns the vertical target into zero for jumpers.
                            float targetMovementY =
                                ( canJump && this.GetIsCurrentJumpDisabled() )
                                    ? 0f
                                    : this.ActorInstanceSubData.TargetMovementDeltaY;
                            // Condition-driven extra Y velocity is added on top of the target.
                            if ( this.CharacterInstanceSubData != null &&
                                this.CharacterInstanceSubData
                                        .CurrentExtraYVelocityFromOngoingConditions != 0 )
                                targetMovementY += this.CharacterInstanceSubData
                                    .CurrentExtraYVelocityFromOngoingConditions;
                            // Without permission for non-creation sim logic, both targets become
                            // zero.
                            if ( !mayProcessNonCreationSimLogic )
                            {
                                targetMovementX = 0f;
                                targetMovementY = 0f;
                            }

                            //launch upwards if we are a jumper
                            if ( canJump )
                            {
                                // Example: a maximum jump time of 0.3 s with 0.25 s used cuts a
                                // 0.1 s vertical step to 0.05 s, though the full 0.1 s is still
                                // added to the jump time.
                                if ( this.ActorInstanceSubData.TargetMovementDeltaY < 0f &&
                                    !this.GetIsCurrentJumpDisabled() )
                                {
                                    float allowedStepTime =
                                        this.GetEffectiveMaximumElapsedJumpTime() -
                                        this.ActorInstanceSubData
                                            .ElapsedJumpTimeThisJump;
                                    // The vertical step is cut to the jump time left, so a jump
                                    // never lasts longer than its maximum.
                                    if ( primarySimMin > allowedStepTime )
                                        primarySimMin = allowedStepTime;
                                    this.ActorInstanceSubData.ElapsedJumpTimeThisJump +=
                                        Game.Instance.GameDeltaTime;
                                }

                                // Water dash resets jump time while in water, so the jump can
                                // continue.
                                if ( this.GetEffectiveIsAbleToWaterDash() &&
                                     waterType != WaterType.None )
                                    //reset the jump time if we are using waterdash
                                    this.ActorInstanceSubData.ElapsedJumpTimeThisJump = 0f;
                            }

                            // The movement block runs when there is current speed, a target, or
                            // gravity to take; a flyer at rest with no targets skips it.
                            if ( this.ActorInstanceSubData.CurrentMovementRateX != 0f ||
                                this.ActorInstanceSubData.CurrentMovementRateY !=
                                0f ||
                                canTakeAccelerationMovements ||
                                targetMovementX != 0f ||
                                targetMovementY != 0f )
                            {
                                // The movement multiplier scales the X target here and the Y
                                // target only for flyers.
                                float maxMulti =
                                    this.GetEffectiveMaximumMovementRateMultiplier();
                                targetMovementX *= maxMulti;

                                if ( this.TypeData.ActorSubData
                                             .ForwardMovementSpeedMultiplier != 1f ||
                                     this.TypeData.ActorSubData
                                             .BackwardMovementSpeedMultiplier != 1f)
                                {
                                    // Direction multipliers compare travel with facing: moving
                                    // east while facing east uses forward, otherwise backward.
                                    if ( this.ActorInstanceSubData.CurrentMovementRateX > 0f )
                                    {
                                        // Example: moving east while facing west uses the backward
                                        // multiplier, so 0.5 halves the target.
                                        if (this.ActorInstanceSubData.Facing ==
                                            ActorFacingDirection
                                                .East)
                                            targetMovementX *= this.TypeData.ActorSubData
                                                .ForwardMovementSpeedMultiplier;
                                        else
                                            targetMovementX *= this.TypeData.ActorSubData
                                                .BackwardMovementSpeedMultiplier;
                                    }
                                    else if ( this.ActorInstanceSubData.CurrentMovementRateX < 0f )
                                    {
                                        if (this.ActorInstanceSubData.Facing ==
                                            ActorFacingDirection
                                                .West)
                                            targetMovementX *= this.TypeData.ActorSubData
                                                .ForwardMovementSpeedMultiplier;
                                        else
                                            targetMovementX *= this.TypeData.ActorSubData
                                                .BackwardMovementSpeedMultiplier;
                                    }
                                }

                                if ( canFly )
                                {
                                    // Flyers with no maximum movement rate are held still
                                    // vertically.
                                    if ( this.TypeData.ActorSubData.MaximumMovementRate <= 0f ) //should be moot
                                    {
                                        targetMovementY = 0;
                                        this.ActorInstanceSubData.CurrentMovementRateY = 0;
                                    }
                                    else
                                        targetMovementY *= maxMulti;
                                }

                                // Deceleration is looked up with true, acceleration with false.
                                float acceleration = this
                                    .GetEffectiveLateralMovementAcceleration(false);
                                float decceleration = this
                                    .GetEffectiveLateralMovementAcceleration(true);
                                // Jumpers use the jump acceleration for rising, flyers their
                                // lateral acceleration, and others none.
                                float flightAcceleration =
                                    ( canJump
                                        ? this.TypeData.ActorSubData.JumpAcceleration
                                        //ghosts and such
                                : canFly
                                    ? acceleration
                                    : 0f );
                                // Gravity applies to entities taking acceleration movements;
                                // flyers use their lateral acceleration for descending instead.
                                float gravityAcceleration =
                                    ( canTakeAccelerationMovements
                                        ? this.GetEffectivePersonalGravityAcceleration(
                                            waterType )
                                : canFly
                                    ? acceleration
                                    : 0f );
                                float minimumJumpRate = ( canJump
                                                              ? this.TypeData.ActorSubData
                                                                  .MinimumJumpRate
                                                              : 0f );

                                // Flyers that can make abrupt turns drop to zero at once on
                                // reversing or when input stops.
                                bool movementRateXInvertsAutomatically = canFly &&
                                                                         this.TypeData
                                                                             .ActorSubData
                                                                             .CanMakeAbruptTurnsWhileFlying;
                                // Without sim logic permission, acceleration and rising are
                                // zeroed, but gravity is kept for entities that take acceleration
                                // movements, so they can still fall.
                                if ( !mayProcessNonCreationSimLogic )
                                {
                                    acceleration = 0;
                                    flightAcceleration = 0;
                                    if ( !canTakeAccelerationMovements )
                                        gravityAcceleration = 0;
                                    minimumJumpRate = 0;
                                }

                                if ( this.ActorInstanceSubData.IsDucking )
                                {
                                    targetMovementX = 0f;
                                    // Example: braking at 20000 per second over 0.02 s removes
                                    // 400, stopping most speeds within one step.
                                    decceleration = 20000f;
                                }
                                else
                                {
                                    //avatars are REALLY slow when they're shrinking
                                    if ( this.PlayerCharacterInstanceSubData != null && this.CurrentHeightOnlyScaleSim < 1f && this.CurrentHeightOnlyScaleSim < this.CalculateTargetHeightOnlyScale() )
                                        targetMovementX = 0f;
                                }

                                // Testing ghost players get fixed high accelerations and abrupt
                                // turning, and no minimum jump rate.
                                if ( IsTestingGhostPlayer )
                                {
                                    acceleration = 3000f;
                                    decceleration = 4000f;
                                    flightAcceleration = 3000f;
                                    gravityAcceleration = 3000f;
                                    minimumJumpRate = 0f;
                                    movementRateXInvertsAutomatically = true;
                                }

                                // AI flyers and spells scale acceleration by how much of their top
                                // speed they are aiming for; half speed gives half acceleration.
                                if ( ( this.TypeData.CollisionProfile
                                            .IsSpellActorForCollisions || canFly) &&
                                        this.TypeData.ActorSubData.MaximumMovementRate>0 &&
                                        this.TypeData.ActorSubData.CanUseAdjustedAngularMovements &&
                                        this.PlayerCharacterInstanceSubData == null)
                                {
                                    float absoluteTargetMovementX =
                                        Mathf.Abs( this.ActorInstanceSubData.TargetMovementDeltaX );
                                    float absoluteTargetMovementY =
                                        Mathf.Abs( this.ActorInstanceSubData.TargetMovementDeltaY );
                                    // Example: maximum 200 with target X 50 gives a quarter of the
                                    // X acceleration; targets above the maximum count as 1.
                                    float percentageOfMaxX = absoluteTargetMovementX > 0f
                                        ? absoluteTargetMovementX / this.TypeData.ActorSubData.MaximumMovementRate
                                        : 0f;
                                    float percentageOfMaxY = absoluteTargetMovementY > 0f
                                        ? absoluteTargetMovementY / this.TypeData.ActorSubData.MaximumMovementRate
                                        : 0f;
                                    if ( percentageOfMaxX > 1f )
                                        percentageOfMaxX = 1f;
                                    if (percentageOfMaxY>1f)
                                        percentageOfMaxY = 1f;
                                    acceleration *= percentageOfMaxX;
                                    flightAcceleration *= percentageOfMaxY;
                                    gravityAcceleration *= percentageOfMaxY;
                                }

                                // Horizontal speed moves toward the target; reversing brakes at
                                // three times the normal rate and stops at zero for that step.
                                if ( targetMovementX > 0f )
                                {
                                    if ( this.ActorInstanceSubData.CurrentMovementRateX < 0f )
                                    {
                                        if ( movementRateXInvertsAutomatically )
                                            this.ActorInstanceSubData.CurrentMovementRateX =
                                                0f;
                                        else
                                        {
                                            // Reversing direction slows down at three times the
                                            // normal braking rate.
                                            this.ActorInstanceSubData.CurrentMovementRateX +=
                                                /*sliding bonus*/
                                                ( decceleration + decceleration +
                                                  decceleration ) * secondarySimMin;
                                            // Example: at -100 with target 150, braking 500 over
                                            // 0.02 s adds 30, giving -70; if it would pass zero it
                                            // is held at 0.
                                            if ( this.ActorInstanceSubData.CurrentMovementRateX >
                                                 0f )
                                                this.ActorInstanceSubData.CurrentMovementRateX =
                                                    0f;
                                        }
                                    }
                                    else
                                    {
                                        if ( this.ActorInstanceSubData.CurrentMovementRateX >
                                             targetMovementX )
                                        {
                                            this.ActorInstanceSubData.CurrentMovementRateX -=
                                                acceleration * secondarySimMin;
                                            if ( this.ActorInstanceSubData.CurrentMovementRateX <
                                                 targetMovementX )
                                                this.ActorInstanceSubData.CurrentMovementRateX =
                                                    targetMovementX;
                                        }
                                        else
                                        {
                                            // Example: from 50 toward 150 with acceleration 1000
                                            // over 0.02 s, speed becomes 70; it never passes 150.
                                            this.ActorInstanceSubData.CurrentMovementRateX +=
                                                acceleration * secondarySimMin;
                                            if ( this.ActorInstanceSubData.CurrentMovementRateX >
                                                 targetMovementX )
                                                this.ActorInstanceSubData.CurrentMovementRateX =
                                                    targetMovementX;
                                        }
                                    }
                                }
                                else if ( targetMovementX < 0f )
                                {
                                    // Leftward movement mirrors the rightward case.
                                    if ( this.ActorInstanceSubData.CurrentMovementRateX > 0f )
                                    {
                                        if ( movementRateXInvertsAutomatically )
                                            this.ActorInstanceSubData.CurrentMovementRateX =
                                                0f;
                                        else
                                        {
                                            this.ActorInstanceSubData.CurrentMovementRateX -=
                                                ( decceleration + decceleration +
                                                  decceleration ) * secondarySimMin;
                                            if ( this.ActorInstanceSubData.CurrentMovementRateX <
                                                 0f )
                                                this.ActorInstanceSubData.CurrentMovementRateX =
                                                    0f;
                                        }
                                    }
                                    else
                                    {
                                        if ( this.ActorInstanceSubData.CurrentMovementRateX <
                                             targetMovementX )
                                        {
                                            this.ActorInstanceSubData.CurrentMovementRateX +=
                                                acceleration * secondarySimMin;
                                            if ( this.ActorInstanceSubData.CurrentMovementRateX >
                                                 targetMovementX )
                                                this.ActorInstanceSubData.CurrentMovementRateX =
                                                    targetMovementX;
                                        }
                                        else
                                        {
                                            this.ActorInstanceSubData.CurrentMovementRateX -=
                                                acceleration * secondarySimMin;
                                            if ( this.ActorInstanceSubData.CurrentMovementRateX <
                                                 targetMovementX )
                                                this.ActorInstanceSubData.CurrentMovementRateX =
                                                    targetMovementX;
                                        }
                                    }
                                }
                                else
                                {
                                    //slowly bring speed back to 0, since we have no lateral input
                                    if ( movementRateXInvertsAutomatically )
                                        this.ActorInstanceSubData.CurrentMovementRateX = 0f;
                                    else if ( this.ActorInstanceSubData.CurrentMovementRateX >
                                              0f )
                                    {
                                        // With no horizontal target, speed falls toward zero at
                                        // the braking rate.
                                        this.ActorInstanceSubData.CurrentMovementRateX -=
                                            decceleration * secondarySimMin;
                                        if ( this.ActorInstanceSubData.CurrentMovementRateX <
                                             0f )
                                            this.ActorInstanceSubData.CurrentMovementRateX =
                                                0f;
                                    }
                                    else
                                    {
                                        this.ActorInstanceSubData.CurrentMovementRateX +=
                                            decceleration * secondarySimMin;
                                        if ( this.ActorInstanceSubData.CurrentMovementRateX >
                                             0f )
                                            this.ActorInstanceSubData.CurrentMovementRateX =
                                                0f;
                                    }
                                }

                                // A fixed gravity rate on spells replaces vertical movement
                                // entirely.
                                if ( this.TypeData.CollisionProfile.IsSpellActorForCollisions && this.TypeData.ActorSubData.PersonalGravityFixedRate != 0 )
                                {
                                    // Fixed gravity on a spell overrides all vertical movement and
                                    // marks it as not on ground.
                                    this.ActorInstanceSubData.CurrentMovementRateY =
                                        this.TypeData.ActorSubData.PersonalGravityFixedRate;
                                    this.ActorInstanceSubData.WasLastStandingOnSolidGround = false;
                                }
                                else if ( targetMovementY > 0f && canFly )
                                {
                                    // A flyer with a downward target accelerates at its descending
                                    // rate up to the target.
                                    this.ActorInstanceSubData.CurrentMovementRateY +=
                                        gravityAcceleration * primarySimMin;
                                    if ( this.ActorInstanceSubData.CurrentMovementRateY >
                                         targetMovementY )
                                        this.ActorInstanceSubData.CurrentMovementRateY =
                                            targetMovementY;
                                }
                                else if ( targetMovementY < 0f )
                                {
                                    if ( this.ActorInstanceSubData.CurrentMovementRateY > 0f )
                                    {
                                        // A downward rate is zeroed before jumping, so a jump
                                        // starts fresh.
                                        if ( movementRateXInvertsAutomatically || canJump)
                                        {
                                            this.ActorInstanceSubData.CurrentMovementRateY =
                                                0f; //have to reset this to t-shoot jumps
                                        }
                                    }

                                    // Example: minimum jump rate 300, target -500, rising
                                    // acceleration 2000 over 0.02 s: the rate goes from 0 to -40,
                                    // is pushed to -300, and stays above -500.
                                    this.ActorInstanceSubData.CurrentMovementRateY -=
                                        flightAcceleration * primarySimMin;
                                    // Upward speed is kept at least at the minimum jump rate and
                                    // at most at the target.
                                    if ( this.ActorInstanceSubData.CurrentMovementRateY >
                                         -minimumJumpRate )
                                        this.ActorInstanceSubData.CurrentMovementRateY =
                                            -minimumJumpRate;
                                    if ( this.ActorInstanceSubData.CurrentMovementRateY <
                                         targetMovementY )
                                        this.ActorInstanceSubData.CurrentMovementRateY =
                                            targetMovementY;

                                    // While rising, the fall start point follows the current Y, so
                                    // a fall is measured from where rising last ran.
                                    this.ActorInstanceSubData.PointHasBeenFallingSince =
                                        this.CurrentLocation.Y;
                                }
                                else
                                {
                                    //slowly bring speed back to 0, since we have no vertical input and aren't falling
                                    if ( canFly )
                                    {
                                        // A flyer with no vertical target settles toward zero at
                                        // twice its acceleration.
                                        if ( movementRateXInvertsAutomatically )
                                            this.ActorInstanceSubData.CurrentMovementRateY =
                                                0f;
                                        else if ( this.ActorInstanceSubData.CurrentMovementRateY >
                                                  0f )
                                        {
                                            this.ActorInstanceSubData.CurrentMovementRateY -=
                                                ( acceleration + acceleration ) *
                                                primarySimMin;
                                            if ( this.ActorInstanceSubData.CurrentMovementRateY <
                                                 0f )
                                                this.ActorInstanceSubData.CurrentMovementRateY =
                                                    0f;
                                        }
                                        else
                                        {
                                            this.ActorInstanceSubData.CurrentMovementRateY +=
                                                ( acceleration + acceleration ) *
                                                primarySimMin;
                                            if ( this.ActorInstanceSubData.CurrentMovementRateY >
                                                 0f )
                                                this.ActorInstanceSubData.CurrentMovementRateY =
                                                    0f;
                                        }
                                    }
                                    else
                                    {
                                        //so interestingly enough, this should actually be able to take place for stuff like ethereals, and the only thing that prevents it is the standing-on-solid-ground test
                                        if ( this.TypeData.ActorSubData.PersonalGravityFixedRate != 0 )
                                        {
                                            // Non-flyers with a fixed gravity rate fall at exactly
                                            // that rate when off ground and stop on it.
                                            if ( !this.ActorInstanceSubData
                                                      .IsStandingOnSolidGround )
                                            {
                                                this.ActorInstanceSubData
                                                        .CurrentMovementRateY =
                                                    this.TypeData.ActorSubData
                                                        .PersonalGravityFixedRate;
                                                this.ActorInstanceSubData
                                                        .WasLastStandingOnSolidGround =
                                                    false;
                                            }
                                            else
                                            {
                                                this.ActorInstanceSubData
                                                        .CurrentMovementRateY = 0f;
                                                this.ActorInstanceSubData
                                                        .WasLastStandingOnSolidGround =
                                                    true;
                                            }
                                        }
                                        else if ( gravityAcceleration > 0f )
                                        {
                                            //doesn't continue if you're standing on solid ground, or in water
                                            if ( this.GetEffectiveFloatsInWater() && waterType != WaterType.None) //let potential floaters quickly decelerate and swim back up, for instance; do it for players but not AI; AI is more goofy
                                            {
                                                //water? stop falling and get into a decel-to-rest state
                                                int futureCheckY =
                                                    Mathf.FloorToInt
                                                    ( this.ActorInstanceSubData.CurrentMovementRateY +
                                                      this.ActorInstanceSubData.CurrentMovementRateY +
                                                      this.ActorInstanceSubData
                                                          .CurrentMovementRateY );
                                                // Three times the current rate is floored and held
                                                // to at most -5: rate 10 gives 30, which becomes -5;
                                                // rate -10 gives -30 and stays.
                                                if ( futureCheckY > -5 )
                                                    futureCheckY =
                                                        -5; //if it's negative, but not super negative, just go towards zero, so that it goes below the critical water level to help calculate isInWater correctly
                                                // If that point is still in water, the floater rises
                                                // at 200; otherwise vertical speed stops.
                                                if ( this.CalculateIsInWater( futureCheckY ) !=
                                                     WaterType.None )
                                                {
                                                    this.ActorInstanceSubData
                                                            .CurrentMovementRateY =
                                                        -200f;
                                                    this.ActorInstanceSubData
                                                            .WasLastStandingOnSolidGround =
                                                        false;
                                                }
                                                else
                                                {
                                                    this.ActorInstanceSubData
                                                            .CurrentMovementRateY =
                                                        0f;
                                                    this.ActorInstanceSubData
                                                            .WasLastStandingOnSolidGround =
                                                        false;
                                                }
                                            }
                                            else if ( !this.ActorInstanceSubData
                                                           .IsStandingOnSolidGround )
                                            {
                                                if ( this.ActorInstanceSubData
                                                        .WasLastStandingOnSolidGround )
                                                {
                                                    //this trick helped to fix an exploit where someone would jump against the roof and then touch the floor again, and they'd just fly forever
                                                    if ( this.ActorInstanceSubData
                                                            .CurrentMovementRateY == 0 )
                                                        this.ActorInstanceSubData
                                                                .CurrentMovementRateY =
                                                            400f; //force them DOWN, so they can't keep falling infinitely now
                                                }

                                                // Example: gravity 1200 over 0.02 s adds 24 a step
                                                // until the maximum gravity rate for the water type
                                                // caps it.
                                                this.ActorInstanceSubData
                                                    .CurrentMovementRateY +=
                                                    gravityAcceleration * primarySimMin;
                                                if ( this.ActorInstanceSubData
                                                        .CurrentMovementRateY >
                                                     this.GetEffectiveMaxGravityRate(
                                                         waterType ) )
                                                    this.ActorInstanceSubData
                                                            .CurrentMovementRateY =
                                                        this
                                                            .GetEffectiveMaxGravityRate(
                                                                waterType );
                                                this.ActorInstanceSubData
                                                        .WasLastStandingOnSolidGround =
                                                    false;
                                            }
                                            else
                                            {
                                                // On solid ground vertical speed is zeroed and the
                                                // ground flag is recorded for the next step.
                                                this.ActorInstanceSubData
                                                        .WasLastStandingOnSolidGround =
                                                    true;
                                                this.ActorInstanceSubData
                                                        .CurrentMovementRateY = 0f;
                                            }
                                        }
                                    }
                                }
                            }


                            // Telegraphing with a stopping type clears all last-moved values and
                            // skips the move entirely.
                            if ( this.ActorInstanceSubData.RemainingTelegraphingTime > 0f &&
                                this.TypeData.ActorSubData.IsStoppedFromMovingByTelegraphing ) //freeze during telegraph time; should be usually true if it's > 0
                            {
                                this.ActorInstanceSubData.LastMovedXUnadjusted = 0d;
                                this.ActorInstanceSubData.LastMovedYUnadjusted = 0d;
                                this.ActorInstanceSubData.LastMovedXAdjusted = 0d;
                                this.ActorInstanceSubData.LastMovedYAdjusted = 0d;
                                this.ActorInstanceSubData.IsMovingOfOwnFreeWill = false;
                                this.ActorInstanceSubData.Stance = ActorImageStance.Magic;
                            }
                            else if ( this.ActorInstanceSubData
                                          .CurrentMovementRateX !=
                                      0 ||
                                     this.ActorInstanceSubData
                                         .CurrentMovementRateY !=
                                     0 ||
                                     isBeingBlown != FourDirection.Length)
                            {
                                //movement goes here; clear this first
                                this.ActorInstanceSubData.LastMovedXUnadjusted = 0d;
                                this.ActorInstanceSubData.LastMovedYUnadjusted = 0d;
                                this.ActorInstanceSubData.LastMovedXAdjusted = 0d;
                                this.ActorInstanceSubData.LastMovedYAdjusted = 0d;
                                // Rates are copied into locals, so the water penalties below slow
                                // this step's move without changing the stored rates.
                                float currentMovementRateX = this.ActorInstanceSubData
                                    .CurrentMovementRateX;
                                float currentMovementRateY = this.ActorInstanceSubData
                                    .CurrentMovementRateY;

                                switch ( waterType )
                                {
                                    case WaterType.AcidWaterPool:
                                    case WaterType.AcidWaterOcean:
                                        if ( this.PlayerCharacterInstanceSubData != null  )
                                        {
                                            // Acid water slows movement more as the swim penalty
                                            // grows; sinking is slowed more than rising.
                                            bool isHeavy =
                                                this
                                                    .GetIsCharacterHeavyOrTryingToMoveDown();
                                            // Only player avatars are slowed in acid water.
                                            float swimMulti =
                                                this
                                                    .GetEffectiveSwimmingPenaltyMultiplier();

                                            currentMovementRateX /=
                                                0.8f + ( 0.8f * swimMulti );
                                            if ( canTakeAccelerationMovements )
                                            {
                                                // Example: with swim multiplier 1, horizontal speed
                                                // is divided by 1.6, heavy sinking by 6, light
                                                // sinking by 10, and rising by 1.2.
                                                if ( currentMovementRateY > 0f )
                                                {
                                                    //lots down, just a little up
                                                    if ( isHeavy )
                                                        currentMovementRateY /=
                                                            1.4f +
                                                            ( 4.6f * swimMulti );
                                                    else
                                                        currentMovementRateY /=
                                                            3.4f +
                                                            ( 6.6f * swimMulti );
                                                }
                                                else
                                                    currentMovementRateY /=
                                                        0.6f + ( 0.6f * swimMulti );
                                            }
                                            else
                                                currentMovementRateY /=
                                                    0.8f + ( 0.8f * swimMulti );
                                        }

                                        break;
                                    // Types immune to lava move normally in it.
                                    case WaterType.Lava:
                                        if ( !this.TypeData.ActorSubData.IsImmuneToLava )
                                        {
                                            bool isHeavy =
                                                this
                                                    .GetIsCharacterHeavyOrTryingToMoveDown();
                                            // Lava divides horizontal speed by 4 and falling by 15
                                            // or 20.
                                            currentMovementRateX /= 4f;
                                            if ( canTakeAccelerationMovements )
                                            {
                                                if ( currentMovementRateY > 0f )
                                                {
                                                    //lots down, just a little up
                                                    if ( isHeavy )
                                                        currentMovementRateY /= 15f;
                                                    else
                                                        currentMovementRateY /= 20f;
                                                }
                                                else
                                                    currentMovementRateY /= 3f;
                                            }
                                            else
                                                currentMovementRateY /= 4f;
                                        }

                                        break;
                                }

                                // The position before the move is saved, so blocking and
                                // last-moved values can be worked out afterward.
                                double currentX = this.CurrentLocationF.X;
                                double currentY = this.CurrentLocationF.Y;
                                float xShift =
                                    ( (float)( currentMovementRateX *
                                               secondarySimMin ) );
                                // Example: rate Y 300 plus secondary gravity 50 over 0.02 s gives
                                // 7 px down.
                                float yShift =
                                    ( (float)( ( currentMovementRateY +
                                                 this.TypeData.ActorSubData
                                                     .SecondaryGravityFixedRate ) *
                                               primarySimMin ) );
                                if ( this.TypeData.ActorSubData
                                             .SineWaveDisplacementAtMaximumTimeToLive !=
                                     0f ||
                                     this.TypeData.ActorSubData
                                             .AdditionalSineWaveDisplacementAtNoRemainingTimeToLive !=
                                     0f )
                                {
                                    //do a sine/cosine wave movement
                                    if ( this.TypeData.ActorSubData.StartingTimeToLive > 0f &&
                                         this.TypeData.ActorSubData
                                                 .SineWaveDisplacementPeriod > 0 )
                                    {
                                        float myOriginalPerpendicularAngle =
                                            this.ActorInstanceSubData
                                                .OriginalDYForSineMovementCalculation;
                                        // The pair (DY, -DX) is at right angles to the original
                                        // direction (DX, DY).
                                        float myOriginalDeviationAngle =
                                            -this.ActorInstanceSubData
                                                 .OriginalDXForSineMovementCalculation;
                                        if ( myOriginalPerpendicularAngle !=
                                                 0 || myOriginalDeviationAngle !=
                                                 0 )
                                        {
                                            // Example: original direction (4, 3) gives the pair
                                            // (3, -4); their sizes sum to 7, so the shares are 3/7
                                            // and -4/7.
                                            float sum =
                                                Mathf.Abs( myOriginalPerpendicularAngle ) +
                                                Mathf.Abs( myOriginalDeviationAngle );
                                            // The sine offset runs perpendicular to the original
                                            // direction, with a period of
                                            // SineWaveDisplacementPeriod seconds; displacement
                                            // grows as time-to-live runs out.
                                            float pc = myOriginalPerpendicularAngle / sum;
                                            float dc = myOriginalDeviationAngle / sum;
                                            float startingTimeToLive =
                                                this.CalculateStartingTimeToLive(
                                                    this.CurrentChunk );
                                            float elapsed = startingTimeToLive -
                                                            this.ActorInstanceSubData
                                                                .TimeToLive;
                                            float
                                                maxDisplacement =
                                                    this.TypeData.ActorSubData
                                                        .SineWaveDisplacementAtMaximumTimeToLive;
                                            if ( this.TypeData.ActorSubData
                                                         .AdditionalSineWaveDisplacementAtNoRemainingTimeToLive !=
                                                 0f )
                                            {
                                                // Example: base 10 and additional 20, halfway
                                                // through life, give 10 + 20 × 0.5 = 20.
                                                maxDisplacement +=
                                                    this.TypeData.ActorSubData
                                                        .AdditionalSineWaveDisplacementAtNoRemainingTimeToLive *
                                                    ( elapsed / (float)
                                                          startingTimeToLive );
                                            }

                                            // Example: with a 0.5 s period, 0.25 s elapsed gives
                                            // 2π × 0.25 / 0.5 = π, where the sine is zero.
                                            float rotationsElapsed =
                                                elapsed * ( (float)Math.PI + (float)Math.PI );
                                            float rotationsPerSecond = rotationsElapsed /
                                                                       this.TypeData
                                                                           .ActorSubData
                                                                           .SineWaveDisplacementPeriod;
                                            float sin =
                                                Mathf.Sin( rotationsPerSecond );

                                            float
                                                primaryMovement =
                                                    maxDisplacement * sin;
                                            // The sine value is added to this step's shift, so it
                                            // acts as a push each step rather than a fixed offset
                                            // from a base path.
                                            xShift += pc * primaryMovement;
                                            yShift += dc * primaryMovement;
                                        }
                                    }
                                }

                                if (this.TypeData.ActorSubData.MirrorsPositionChangesOfCreatedBy &&
                                    this.CreatedByEntityWithID > -1 &&
                                    this.CurrentChunk != null)
                                {
                                    GameEntity entity =
                                        this.CurrentChunk.GetEntityByPrimaryKeyID(
                                            this.CreatedByEntityWithID);
                                    if (entity != null &&
                                        this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayDirectlySimulateMovementsOnThisClient())
                                    {
                                        ZenmevelPoint currentPoint =
                                            entity.CalculateCenterOfMass(
                                                this.TypeData.BaseCollisionWithActorHeight);
                                        // A stored position equal to the zero point counts as not
                                        // yet known, so the first step only records the creator's
                                        // position.
                                        if (this.ActorInstanceSubData.LastKnownPositionOfCreator ==
                                            ZenmevelPoint.ZeroZeroPoint)
                                            this
                                                .ActorInstanceSubData.LastKnownPositionOfCreator =
                                                currentPoint;
                                        else
                                        {
                                            // Example: the creator moves 5 right and 2 down; this
                                            // entity moves 10 or 15 right and 4 down.
                                            int xDif =
                                                currentPoint.X -
                                                this.ActorInstanceSubData
                                                    .LastKnownPositionOfCreator.X;
                                            int yDif =
                                                currentPoint.Y -
                                                this.ActorInstanceSubData
                                                    .LastKnownPositionOfCreator.Y;
                                            // Creator movement is doubled vertically, and doubled
                                            // or tripled horizontally.
                                            yDif += yDif;

                                            if (this.TypeData.ActorSubData
                                                .MirrorsPositionChangesOfCreatedByAddsThirdOnHorizontal)
                                                xDif += xDif + xDif;
                                            else
                                                xDif += xDif;

                                            if (xDif != 0 || yDif != 0)
                                                this.AddToCurrentLocation(
                                                    xDif,
                                                    yDif,
                                                    CollisionType.WithActor,
                                                    MovementType.ActorMovement);
                                            // The new creator position is stored whether or not a
                                            // move was made.
                                            this.ActorInstanceSubData.LastKnownPositionOfCreator =
                                                currentPoint;
                                        }
                                    }
                                }


                                // canGhostMove holds the body still while its player is paused;
                                // the rest of the movement bookkeeping still runs, recording no
                                // change.
                                bool canGhostMove = false;
                                if (this.PlayerCharacterInstanceSubData != null)
                                {
                                    PlayerAccount account =
                                        this.GetAssociatedPlayerAccount();
                                    if (account != null)
                                    {
                                        // Paused players do not move their body.
                                        if (account.IsThisPlayerDirectlyPaused ||
                                            account
                                                .LocalUseOnly_HaveRequestedLocalPauseSinceLastResponseToLocalPause)
                                        {
                                            canGhostMove = true;
                                        }
                                    }
                                }

                                if (!canGhostMove)
                                    this.AddToCurrentLocation( xShift, yShift,
                                                                        CollisionType
                                                                            .WithActor, MovementType.ActorMovement );


                                // This compares integer X, so the stuck time grows whenever X
                                // stays on the same pixel.
                                if ( this.ActorInstanceSubData.LastXPosition ==
                                     this.CurrentLocation.X )
                                    this.ActorInstanceSubData
                                            .AmountOfTimeAtLastXPosition +=
                                        Game.Instance.GameDeltaTime;
                                else
                                {
                                    this.ActorInstanceSubData.LastXPosition =
                                        this.CurrentLocation.X;
                                    this.ActorInstanceSubData.AmountOfTimeAtLastXPosition = 0f;
                                }

                                // Being blocked vertically clears Y speed, so it does not keep
                                // building up against a ceiling or floor.
                                if ( currentY == this.CurrentLocationF.Y )
                                {
                                    //blocked on Y; the sim system for x and y separately will allow something to go fully right/left but then get blocked vertically. This prevents treating the full movement as if it had still happened when that's the case.
                                    currentMovementRateY = 0f;
                                    this.ActorInstanceSubData.LastMovedYUnadjusted = 0d;
                                    this.ActorInstanceSubData.LastMovedYAdjusted = 0d;
                                    // Only jumpers get the ledge handling below.
                                    if ( canJump )
                                    {
                                        // With a vertical target set, vertical speed is dropped at
                                        // once when blocked.
                                        if ( this.ActorInstanceSubData.TargetMovementDeltaY != 0f )
                                            this.ActorInstanceSubData.CurrentMovementRateY = 0f;
                                            //so we don't follow them down towards the ground; it'd look really bad
                                        else
                                        {
                                            //allow a little pop up, if the FE people were dumb enough to paint the line so that they can't just walk onto it
                                            if ( this.ActorInstanceSubData.CurrentMovementRateY <
                                                 0f )
                                                this.ActorInstanceSubData.CurrentMovementRateY =
                                                    0f; //don't directly zero
                                            // An AI stuck in place for 0.01 s or more tries a hop
                                            // over the ledge.
                                            if ( this.PlayerCharacterInstanceSubData == null &&
                                                 this.ActorInstanceSubData
                                                         .AmountOfTimeAtLastXPosition >= 0.01f &&
                                                 !this.GetIsCurrentJumpDisabled() &&
                                                 this.CalculateCanJumpUp() )
                                            {
                                                // The hop sets a full jump and flags it, so the
                                                // target is kept until X changes again.
                                                this.ActorInstanceSubData
                                                        .IsOverridingZeroTargetMovementDeltaY = true;
                                                this.ActorInstanceSubData
                                                        .TargetMovementDeltaY =
                                                    -this
                                                        .GetEffectiveMaximumJumpRate();
                                            }
                                        }
                                    }
                                }

                                if ( this.ActorInstanceSubData.IsOverridingZeroTargetMovementDeltaY )
                                {
                                    // Once X changes again the hop is cancelled with a tiny upward
                                    // speed.
                                    if ( currentX != this.CurrentLocationF.X )
                                    {
                                        this.ActorInstanceSubData
                                                .IsOverridingZeroTargetMovementDeltaY =
                                            false; //reset this once it's no longer wedged against a slope
                                        this.ActorInstanceSubData.TargetMovementDeltaY =
                                            0f;
                                        this.ActorInstanceSubData.CurrentMovementRateY =
                                            -2f; //should be vanishingly small
                                    }
                                }

                                //start calculating facing
                                if ( currentMovementRateX > 0f )
                                    this.ActorInstanceSubData.SetFacing(
                                        ActorFacingDirection.East );
                                else if ( currentMovementRateX < 0f )
                                    this.ActorInstanceSubData.SetFacing(
                                        ActorFacingDirection.West );

                                // Unadjusted values are the raw distance moved this step,
                                // including any blocking.
                                this.ActorInstanceSubData.LastMovedXUnadjusted = this
                                                                                     .CurrentLocationF.X -
                                                                                 currentX;
                                this.ActorInstanceSubData.LastMovedYUnadjusted = this
                                                                                     .CurrentLocationF.Y -
                                                                                 currentY;
                                // Adjusted movement is per second; 3 px in a 0.05 s step gives 60.
                                this.ActorInstanceSubData.LastMovedXAdjusted = ( this
                                                                                     .CurrentLocationF.X -
                                                                                 currentX ) /
                                                                               Game.Instance
                                                                                   .GameDeltaTime;
                                this.ActorInstanceSubData.LastMovedYAdjusted = ( this
                                                                                     .CurrentLocationF.Y -
                                                                                 currentY ) /
                                                                               Game.Instance
                                                                                   .GameDeltaTime;
                                // The last nonzero rates keep the most recent movement direction
                                // even through steps with no movement.
                                if ( currentMovementRateY != 0f )
                                    this.ActorInstanceSubData.LastNonZeroMovedY =
                                        currentMovementRateY;
                                if ( currentMovementRateX != 0f )
                                    this.ActorInstanceSubData.LastNonZeroMovedX =
                                        currentMovementRateX;

                                // Falling counts as chosen when the entity moved down and either
                                // takes no acceleration movements or is not on solid ground.
                                bool fallingByWill =
                                    this.ActorInstanceSubData.LastMovedYUnadjusted>0 &&
                                        ( !canTakeAccelerationMovements ||
                                      !this.ActorInstanceSubData
                                          .IsStandingOnSolidGround );
                                // Free-will movement is true whenever X speed is nonzero or Y
                                // speed is negative (rising); otherwise it takes the falling
                                // result.
                                this.ActorInstanceSubData.IsMovingOfOwnFreeWill =
                                    !( currentMovementRateX == 0f && !( currentMovementRateY < 0f ) )
                                        ? true
                                        : fallingByWill;


                                if (!canGhostMove)
                                {
                                    if (this.ActorInstanceSubData.IsMovingOfOwnFreeWill)
                                    {
                                        // Run is the default moving stance; jumpers may change it
                                        // to Jump or Fall below.
                                        this.ActorInstanceSubData.Stance =
                                            ActorImageStance.Run;
                                        if (canJump)
                                        {
                                            if (this.TypeData.ActorSubData
                                                .GetCanBeNPC(true, true, false))
                                            {
                                                // Rising shows the Jump stance.
                                                if (this.ActorInstanceSubData
                                                        .CurrentMovementRateY < 0f)
                                                    this.ActorInstanceSubData.Stance =
                                                        ActorImageStance.Jump;
                                                else if (fallingByWill)
                                                {
                                                    // A moving jumper just above ground keeps the Run
                                                    // stance instead of Fall when jumping is not
                                                    // disabled.
                                                    if (this.ActorInstanceSubData
                                                        .LastMovedXUnadjusted != 0 &&
                                                        !this
                                                            .GetIsCurrentJumpDisabled() &&
                                                        this
                                                            .CalculateIsAboveGroundWhereShouldNotShowFalling()
                                                    )
                                                        //for those no-jump monsters
                                                        this.ActorInstanceSubData.Stance =
                                                            ActorImageStance.Run;
                                                    else
                                                        this.ActorInstanceSubData.Stance =
                                                            ActorImageStance.Fall;
                                                }
                                            }
                                            else
                                            {
                                                if (this.ActorInstanceSubData
                                                        .CurrentMovementRateY < 0f)
                                                    this.ActorInstanceSubData.Stance =
                                                        ActorImageStance.Jump;
                                                else
                                                {
                                                    if (this.ActorInstanceSubData
                                                            .LastMovedXUnadjusted != 0 &&
                                                        !this.GetIsCurrentJumpDisabled() &&
                                                        this
                                                            .CalculateIsAboveGroundWhereShouldNotShowFalling()
                                                    )
                                                        //for those no-jump monsters
                                                        this.ActorInstanceSubData.Stance =
                                                            ActorImageStance.Run;
                                                    else
                                                        this.ActorInstanceSubData.Stance =
                                                            ActorImageStance.Fall;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //we are not moving of our own free will
                                        this.ActorInstanceSubData.Stance =
                                            ActorImageStance.Standing;
                                    }

                                    // Ducking overrides the stance set above.
                                    if ( this.ActorInstanceSubData.IsDucking )
                                        this.ActorInstanceSubData.SetDuckingStance(); //reset from Run back to default
                                }
                            }
                            else
                            {
                                //we're not doing anything
                                this.ActorInstanceSubData.IsMovingOfOwnFreeWill = false;
                                // With no movement at all, the entity stands or ducks.
                                if ( this.ActorInstanceSubData.IsDucking )
                                    this.ActorInstanceSubData.SetDuckingStance();
                                else
                                    this.ActorInstanceSubData.Stance =
                                        ActorImageStance.Standing;
                            }

                            // A gravity well forces the Fall stance over anything above.
                            if ( shouldFallDueToGravityWell )
                                this.ActorInstanceSubData.Stance = ActorImageStance.Fall;

                            if ( this.ActorInstanceSubData.RemainingTelegraphingTime >
                                 0f ) //freeze during telegraph time, but do it last so that it can overwrite the stance value above
                                this.ActorInstanceSubData.Stance = ActorImageStance.Magic;
                        }
                    }

                    //decide what stance we're in for animation purposes
                    if ( this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayDirectlySimulateMovementsOnThisClient() )
                    {
                        // Stance clean-up here runs only on the owning process; other processes
                        // took their stance from the smoothing path.
                        if ( this.ActorInstanceSubData.Stance == ActorImageStance.Run )
                        {
                            float currentMovement =
                                Mathf.Abs( this.ActorInstanceSubData.CurrentMovementRateX );
                            // Slow running is shown as walking.
                            if ( currentMovement <
                                 this.TypeData.ActorSubData.MovementConsideredAWalkBefore )
                                this.ActorInstanceSubData.Stance = ActorImageStance.Walk;
                        }

                        // A blown entity that would stand is shown ducking instead.
                        if ( this.ActorInstanceSubData.Stance ==
                             ActorImageStance.Standing &&
                             this.ActorInstanceSubData.WindblownRate != 0f )
                            //force them into some other stance, it's distracting otherwise
                            this.ActorInstanceSubData.Stance = ActorImageStance.DuckHold;
                        // Stances without an image fall back to Magic.
                        if ( this.ActorInstanceSubData.Stance == ActorImageStance.Fall &&
                             this.TypeData.ActorSubData.ImageSet.GetActorMainImage(
                                 ActorImageStance.Fall, 0 ) ==
                             null )
                            this.ActorInstanceSubData.Stance = ActorImageStance.Magic;
                        // Jump without an image also falls back to Magic.
                        if ( this.ActorInstanceSubData.Stance == ActorImageStance.Jump &&
                             this.TypeData.ActorSubData.ImageSet.GetActorMainImage(
                                 ActorImageStance.Jump, 0 ) ==
                             null )
                            this.ActorInstanceSubData.Stance = ActorImageStance.Magic;

                        if ( this.ActorInstanceSubData.SoftOutlineStance !=
                             ActorImageStance.Standing &&
                             ( this.TypeData.ActorSubData.GetCanBeNPC( true, true, false ) ==
                               false ||
                               this.ActorInstanceSubData.IsMovingStance == false ||
                               this.ActorInstanceSubData.SoftOutlineStance !=
                               ActorImageStance.Magic ) )
                            //an NPC will always use whatever they modified their movement to be
                            this.ActorInstanceSubData.Stance = this.ActorInstanceSubData.SoftOutlineStance;

                        // On the owning process, mercenaries show the Fall stance, set after the
                        // soft outline override.
                        if ( GetHasCondition( OngoingConditionType.IsMercenary ) )
                            this.ActorInstanceSubData.Stance = ActorImageStance.Fall;

                        // A non-player that starts moving loses its spawn invincibility; one
                        // request is queued at a time.
                        if ( this.PlayerCharacterInstanceSubData == null && Game.Instance.ProcessMode != ProcessMode.MultiplayerClient && GetHasCondition(OngoingConditionType.JustEnteredChunkInvincibility) && someKindOfMovement != false )
                        {
                            // Non-players lose spawn invincibility once they move, but clients do
                            // not ask for it.
                            if ( !Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity(this
                                     , AbilityType.RemoveInvincibilityFromNonPlayerEntity) )
                                this.CurrentChunk.QueueAbilityUse(
                                    QueuedAbilityUse.Create( this.PrimaryKeyID,
                                                             Ability.Create(AbilityType
                                                                 .RemoveInvincibilityFromNonPlayerEntity ) ) );
                        }
                    }

                    //if JumpDisabled, enforce jump disabled requirements, especially for AIs who would otherwise jump
                    if ( this.GetIsCurrentJumpDisabled() )
                    {
                        // A jump-disabled entity drops any hop target set by the ledge logic.
                        if ( this.ActorInstanceSubData.IsOverridingZeroTargetMovementDeltaY )
                            this.ActorInstanceSubData
                                    .TargetMovementDeltaY = 0f;

                        // So, this is a very explicit hack targeting particularly things like Red Tulips which jump
                        // But are designated as not jumping so they detect cliffs.
                        //This forces something that lands to be in a "not jumping" state
                        if ( this.ActorInstanceSubData.CurrentMovementRateY >= 0 )
                        {
                            if ( this.ActorInstanceSubData.IsStandingOnSolidGround )
                            {
                                // On landing, jump counters and reckless leaping are cleared.
                                this.ActorInstanceSubData.ElapsedJumpTimeThisJump = 0;
                                this.ActorInstanceSubData.NumberOfJumpsUsed = 0;
                                this.ActorInstanceSubData
                                        .IsOverridingZeroTargetMovementDeltaY = false;
                                this.ActorInstanceSubData.aiIsLeapingRecklessly = false;
                            }
                        }
                    }
                    else
                    {
                        //pop up if standing on a block when we're jumpable but not movingX
                        if ( this.TypeData.ActorSubData.JumpAcceleration > 0f &&
                             this.ActorInstanceSubData.TargetMovementDeltaY == 0f )
                        {
                            // Any vertical speed on solid ground uses up the jump time, blocking
                            // repeated jumps.
                            if ( Mathf.RoundToInt(this.ActorInstanceSubData.CurrentMovementRateY) !=
                                 0 &&
                                 !this.CalculateIsAboveGroundWhereShouldNotShowFalling() )
                            {
                                //give them a falling penalty if they're on the ground, to prevent infinitely punching them up; the "shouldn'tshowfalling" condition is for those who fame off a roof, so that they'll have just one deficit jump off the AAAAAAaaaaa
                                this.ActorInstanceSubData.ElapsedJumpTimeThisJump =
                                    this.GetEffectiveMaximumElapsedJumpTime();
                            }
                            else if ( this.ActorInstanceSubData.CurrentMovementRateY <
                                      0f )
                            {
                                // Rising without a target also uses up the jump time.
                                this.ActorInstanceSubData.ElapsedJumpTimeThisJump =
                                    this.GetEffectiveMaximumElapsedJumpTime();
                            }
                        }
                    }
                }

                // A ParentEntityIDToFind of -1 means no lookup is pending.
                if (this.ParentEntityIDToFind >= 0 && this.CurrentChunk != null)
                {
                    // The parent is looked up by ID only once; the pending ID is cleared even if
                    // no entity was found.
                    if (this.CurrentChunk.GameEntitiesByID.ContainsKey(this.ParentEntityIDToFind) )
                        this.ParentEntity = this.CurrentChunk.GameEntitiesByID[this.ParentEntityIDToFind];
                    this.ParentEntityIDToFind = -1;
                }
                // The child is snapped to the parent's position plus its type offset, without
                // collision tests.
                if ( this.ParentEntity != null )
                {
                    //x y startoffset
                    int xStartOffset = this.ParentEntity.currentLocation.X;
                    // The offset is mirrored when the parent faces west and can flip its image.
                    if ( this.ParentEntity.TypeData.Category != GameEntityCategory.Actor ||
                         this.ParentEntity.ActorInstanceSubData.Facing ==
                         ActorFacingDirection.East ||
                         this.ParentEntity.TypeData.ActorSubData.CanFlipImageBasedOnFacing == false )
                        xStartOffset += this.TypeData.ThisExtraPieceLocationOffsetX;
                    else
                        xStartOffset -= this.TypeData.ThisExtraPieceLocationOffsetX;
                    // Example: a parent at X 100 facing west, able to flip, with an X offset of 20
                    // puts the child at 80; facing east, at 120.
                    int yStartOffset = this.ParentEntity.currentLocation.Y +
                                           this.TypeData.ThisExtraPieceLocationOffsetY;
                    // The location is set only when it differs, so an unmoving child is not moved
                    // again.
                    if ( this.currentLocation.X != xStartOffset || this.currentLocation.Y !=
                                                                       yStartOffset )
                        this.SetCurrentLocation( ZenmevelPoint.Create( xStartOffset, yStartOffset),
                                                     CollisionType.SkipCollision, false );
                }

                // Effects are spawned only off the server and only when the entity renders.
                if ( this.TypeData.PerFrameNonSimEffectSpawningProfiles != null &&
                     this.TypeData.PerFrameNonSimEffectSpawningProfiles.Count > 0 &&
                     Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && this.GetShouldRender() )
                {
                    bool isGhostPlayerArrayExempt = false;
                    if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient && Game.Instance.RunStatus != RunStatus.GameStart)
                    {
                        if (this.TypeData.CollisionProfile.IsImmuneToMonstersForCollisions)
                        {
                            // A stamp that is nonzero and not the local slot + 1 marks another
                            // player, whose effects are skipped.
                            int playerStamp = World.Instance.GetStampFromGameEntityID(this.PrimaryKeyID);
                            //if the playerStamp is not zero and it is not us, it's a ghost player
                            if (playerStamp != 0 && playerStamp != Game.Instance.LocalPlayerAccount.SlotOnServer + 1)
                                isGhostPlayerArrayExempt = true;
                        }
                    }

                    if ( !isGhostPlayerArrayExempt )
                    {
                        // Example: charge level 2 runs all profiles three times in one step.
                        int iterations = 1;
                        if ( this.TypeData.Category == GameEntityCategory.Actor  )
                        {
                            // Each charge level spawns one extra round of effects.
                            if ( this.ActorInstanceSubData.ChargeLevel > 0 )
                                iterations += this.ActorInstanceSubData.ChargeLevel;
                        }
                        // The accumulator list is created when first needed and padded with 10000,
                        // so there is one entry per profile, matched by index.
                        if ( this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds == null )
                            this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds =
                                new List<float>();
                        while ( this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds.Count <
                                this.TypeData.PerFrameNonSimEffectSpawningProfiles.Count )
                            this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds.Add(10000f);
                        for ( int iLoop = 0 ; iLoop < iterations ; iLoop++ )
                        {
                            for ( int i = 0;
                               i < this.TypeData.PerFrameNonSimEffectSpawningProfiles.Count;
                               i++ )
                            {
                                NonSimEffectSpawningProfile profile =
                                    this.TypeData.PerFrameNonSimEffectSpawningProfiles[i];
                                float currentElapsed =
                                    this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds[i];
                                // Relative profiles take the entity; others also take the chunk
                                // and current location, and both get the last movement per second.
                                if ( profile.ShouldStayRelativeToEntity )
                                    profile.CreateEffect( this,
                                                     this.ActorInstanceSubData == null ? 0f : (float)
                                                             this.ActorInstanceSubData
                                                                 .LastMovedXAdjusted,
                                                     this.ActorInstanceSubData == null ? 0f : (float)
                                                             this.ActorInstanceSubData
                                                                 .LastMovedYAdjusted,
                                                     ref currentElapsed );
                                else
                                    profile.CreateEffect( this.CurrentChunk,
                                                     this,
                                                     this.CurrentLocation,
                                                     this.ActorInstanceSubData == null ? 0f : (float)
                                                             this.ActorInstanceSubData
                                                                 .LastMovedXAdjusted,
                                                     this.ActorInstanceSubData == null ? 0f : (float)
                                                             this.ActorInstanceSubData
                                                                 .LastMovedYAdjusted,
                                                     ref currentElapsed );
                                // The accumulator is written back after each call, so the next
                                // pass or step continues from it.
                                this.PerFrameNonSimEffectSpawningProfileAccumulatedSeconds[i] =
                                    currentElapsed;
                            }
                        }
                    }
                }

                // Only the local avatar on a non-server process, in a ground-level chunk not built
                // like an interior, wider or taller than 4 tiles, with no transition reply
                // pending, can leave by the sides; the pending check stops repeat requests.
                if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this &&
                    this.CurrentChunk.GetIsGroundLevelChunk() &&
                    !this.CurrentChunk.Metadata.DungeonNode.IsExteriorGeneratedLikeInterior &&
                    (this.CurrentChunk.CurrentWidthInTiles > 4 ||
                     this.CurrentChunk.CurrentHeightInTiles > 4)
                    && Game.Instance.IsClientWaitingForResponseToSentChunkTransitionQueueingAbilityMessage == false
                    )
                {
                    //no changerooming allowed when you can't even go anywhere
                    ZenmevelRectangle rect = this.GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.Regular );
                    ZenmevelRectangle transitionDeadZone;
                    // A 128 px margin on each side: an avatar whose box is fully outside the
                    // middle zone leaves for the world map.
                    transitionDeadZone.X = 128;
                    transitionDeadZone.Y = 0;
                    // Example: a 1024 px chunk gives a middle zone from X 128 to 896; a box from X
                    // 100 to 120 misses it and triggers the exit.
                    transitionDeadZone.Width =
                        this.CurrentChunk.CurrentWidthInPixels -
                        ( 128 + 128 );
                    transitionDeadZone.Height =
                        this.CurrentChunk.CurrentHeightInPixels;
                    if ( !rect.IntersectsWith( transitionDeadZone ) )
                    {
                        //on the left or right edge, on a ground level, and not standing in the "dead zone"; transition to the overworld
                        this.TryToUseChunkTransitionAbility(
                            AbilityType.ExitToWorldMapChunk, null, -1, -1, false, false );
                    }
                }


                //deal with TTL for player effects, which are used to optionally shorten cooldowns of special weapons
                if ( this.ActorInstanceSubData != null && this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayInitiateTimeToLifeShorteningAbilityChanges() )
                {
                    // Movement is rounded to whole pixels, so a shift under 0.5 px counts as
                    // stationary.
                    if ((int)
                            Math.Round( Math.Max( Math.Abs( this.ActorInstanceSubData.LastMovedXUnadjusted ),
                                                 Math.Abs( this.ActorInstanceSubData.LastMovedYUnadjusted ) ) ) ==
                        0 )
                        this.ActorInstanceSubData.TimeHasBeenStationary +=
                            Game.Instance.GameDeltaTime;
                    else
                        this.ActorInstanceSubData.TimeHasBeenStationary = 0f;

                    // A spell that stands still for more than 0.4 s loses its remaining
                    // time-to-live.
                    if ( this.TypeData.CollisionProfile.IsSpellActorForCollisions &&
                         this.ActorInstanceSubData.TimeHasBeenStationary > 0.4f &&
                         this.TypeData.ActorSubData != null &&
                         this.TypeData.ActorSubData.TimeToLiveIsShortenedByRemainingStationaryIfSpell )
                        this.ActorInstanceSubData.TimeToLive =
                            0f;
                }
            }
        }
    }
}
