/*
 * Holds one active status effect on a GameEntity: its per-instance timers, stored powers and
 * gravity-well settings, with shared per-type settings reached through TypeData. Instances come
 * from Create, CreateCloneOf or DeserializeFrom, and SerializeTo writes fields in exactly the
 * order DeserializeFrom reads them back. When the condition is first attached,
 * ProcessConditionAddedLogic sets CurrentPower and OriginalPower. ProcessPerStepLogic then runs
 * every simulation step: it pulls hostile actors, runs the pulse and pulse-break timers, queues
 * pulse abilities, decides whether the condition has ended and adds its modifiers onto the
 * entity's totals. UpdateNonSim drives visual effects on non-server processes, and
 * PerformCleanupBeforeRemovalFromAffectedEntity stops those effects and queues any stopping
 * abilities.
 */
using System.Collections.Generic;
using Zenmevel.Front.Logic;
using UnityEngine;

namespace Zenmevel.Front.Logic {
    /// <summary>
    /// Per-instance mutable state lives in the public fields below. Type-wide settings such as
    /// duration, pulse timings, modifiers and end rules are read through TypeData, taken from
    /// OngoingConditionTypeData.Lookup by the type's integer value.
    /// </summary>
    public class OngoingCondition {
        public OngoingConditionTypeData TypeData;

        /// <summary>
        /// Keeping the constructor private means every instance goes through Create, CreateCloneOf
        /// or DeserializeFrom, each of which assigns TypeData. Every other method here dereferences
        /// TypeData, so an instance without it cannot be used.
        /// </summary>
        private OngoingCondition() {
            //just to hide these from other things
        }

        /// <summary>
        /// Seeds the timers from the type: SecondsRemaining starts at DurationInSeconds and
        /// AccumulatedMagnitude starts at StartingAccumulatedMagnitude. Powers and gravity-well
        /// values stay 0 until ProcessConditionAddedLogic runs or the caller assigns them.
        /// </summary>
        public static OngoingCondition Create( OngoingConditionType Type ) {
            OngoingCondition result = new OngoingCondition();
            result.TypeData = OngoingConditionTypeData.Lookup[(int)Type];
            result.SecondsRemaining = result.TypeData.DurationInSeconds;
            result.AccumulatedMagnitude = result.TypeData.StartingAccumulatedMagnitude;
            // The pulse-break lengths are drawn only for types whose MaxTimeOfPulseBreaks is above
            // 0. SerializeTo and DeserializeFrom use the same test, so all three agree on when
            // these fields exist. Each length is a NextFloat draw between the type's min and max,
            // so two conditions of the same type usually get different rhythms.
            if ( result.TypeData.MaxTimeOfPulseBreaks > 0f ) {
                result.TimeBetweenPulseBreaks = Configuration.PermanentRandom.NextFloat( result.TypeData.MinTimeBetweenPulseBreaks, result.TypeData.MaxTimeBetweenPulseBreaks );
                result.TimeOfPulseBreaks = Configuration.PermanentRandom.NextFloat( result.TypeData.MinTimeOfPulseBreaks, result.TypeData.MaxTimeOfPulseBreaks );
            }
            return result;
        }

        /// <summary>
        /// Makes a fresh condition of the same type through Create, so timers restart and
        /// pulse-break lengths are redrawn. Only the three gravity-well values carry over from
        /// OtherCondition. SecondsRemaining, powers, accumulated time and the effect-tracking lists
        /// all start fresh.
        /// </summary>
        public static OngoingCondition CreateCloneOf( OngoingCondition OtherCondition ) {
            OngoingCondition result = Create( OtherCondition.TypeData.Type );

            result.BaseGravityWellRadius = OtherCondition.BaseGravityWellRadius;
            result.BaseGravityWellEdgePullingForce = OtherCondition.BaseGravityWellEdgePullingForce;
            result.BaseGravityWellCenterAdditionalPullingForce = OtherCondition.BaseGravityWellCenterAdditionalPullingForce;

            return result;
        }

        /// <summary>
        /// Seconds accumulated toward the next pulse in ProcessPerStepLogic. It is zeroed when a
        /// pulse break begins and can go negative through the exhaust special case. For ThornSmash
        /// and RadiantSmash it is also subtracted from the entity's Y to size the emit.
        /// </summary>
        public float AccumulatedMagnitude = 0f;
        /// <summary>
        /// Counts down by GameDeltaTime only for types with a positive DurationInSeconds or
        /// IsDurationSetByInstance, and the condition ends at 0 or below. ExtendDurationWith adds
        /// to it, and GetCurrentAbilityToTriggerBasedOnTime derives elapsed time from it.
        /// </summary>
        public float SecondsRemaining = 0f;
        /// <summary>
        /// Seconds spent in the current phase of the pulse-break cycle, active or on break. It
        /// resets to 0 at each phase switch.
        /// </summary>
        public float TotalDurationThusFar = 0f;
        /// <summary>
        /// Length in seconds of an active phase before a pulse break begins.
        /// </summary>
        public float TimeBetweenPulseBreaks = 0f;
        /// <summary>
        /// Length in seconds of a pulse break, during which the pulse abilities are not queued.
        /// </summary>
        public float TimeOfPulseBreaks = 0f;
        public bool IsCurrentlyInPulseBreak = false;
        /// <summary>
        /// Set together by ProcessConditionAddedLogic from MovementSpeedModifierPercent.
        /// OriginalPower is what ProcessPerStepLogic adds to the movement-speed totals, so leaving
        /// both at 0 means no speed change.
        /// </summary>
        public int OriginalPower = 0;
        public int CurrentPower = 0;
        /// <summary>
        /// A radius above 0 turns on gravity-well pulling in ProcessPerStepLogic. The two forces
        /// are scaled by combat difficulty into local copies each step, so these stored values are
        /// never altered there. The sign of the edge force picks which popup spell actors get.
        /// </summary>
        public int BaseGravityWellRadius = 0;
        public int BaseGravityWellEdgePullingForce = 0;
        public int BaseGravityWellCenterAdditionalPullingForce = 0;
        public float PrototypeMultiplierFromEquipmentAttribute = -1f;

        /// <summary>
        /// The type id goes first because the reader needs TypeData to know whether the pulse-break
        /// fields follow. Any change to the order or the conditions here must be mirrored in
        /// DeserializeFrom.
        /// </summary>
        public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
            Buffer.Add( (int)this.TypeData.Type ).AddDelimiterAnd( this.AccumulatedMagnitude );
            Buffer.AddDelimiterAnd( this.SecondsRemaining );
            // TotalDurationThusFar and the three pulse-break fields are written under the same
            // MaxTimeOfPulseBreaks test, in the order DeserializeFrom reads them.
            if ( this.TypeData.MaxTimeOfPulseBreaks > 0f )
                Buffer.AddDelimiterAnd( this.TotalDurationThusFar );
            if ( this.TypeData.MaxTimeOfPulseBreaks > 0f ) {
                Buffer.AddDelimiterAnd( this.TimeBetweenPulseBreaks );
                Buffer.AddDelimiterAnd( this.TimeOfPulseBreaks );
                Buffer.AddDelimiterAnd( this.IsCurrentlyInPulseBreak );
            }
            // CurrentPower is written before OriginalPower, matching the read order in
            // DeserializeFrom.
            Buffer.AddDelimiterAnd( CurrentPower );
            Buffer.AddDelimiterAnd( OriginalPower );
            Buffer.AddDelimiterAnd( BaseGravityWellRadius );
            Buffer.AddDelimiterAnd( BaseGravityWellEdgePullingForce );
            Buffer.AddDelimiterAnd( BaseGravityWellCenterAdditionalPullingForce );
        }
        /// <summary>
        /// Rebuilds a condition from a buffer, using FromEntitySerializationVersion to decide which
        /// fields the data holds. Fields absent from older data keep their field defaults, unlike
        /// Create, which fills them from the type. Reads must stay in SerializeTo's order or every
        /// later field shifts.
        /// </summary>
        public static OngoingCondition DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, int FromEntitySerializationVersion, bool IsLoadingFromNetwork, int GameVersionIfLoadingFromDisk ) {
            OngoingCondition result = new OngoingCondition();

            // The type id is read first because the later checks on DurationInSeconds and
            // MaxTimeOfPulseBreaks need TypeData.
            result.TypeData = OngoingConditionTypeData.Lookup[InputBuffer.ReadInt32()];
            result.AccumulatedMagnitude = InputBuffer.ReadFloat();
            // The stored accumulator is always read to advance the buffer. When loading from
            // anything but the network, it is then replaced by the type's
            // StartingAccumulatedMagnitude, so pulse timing restarts after a disk load.
            if ( !IsLoadingFromNetwork ) 
                result.AccumulatedMagnitude = result.TypeData.StartingAccumulatedMagnitude;
            // From version 64 on, SecondsRemaining is always present, as SerializeTo writes it
            // unconditionally. Below 64 it is read only for types that count down, and other types
            // keep 0, which ProcessPerStepLogic never decrements for them.
            if ( FromEntitySerializationVersion >= 64 ||
                result.TypeData.DurationInSeconds > 0f || result.TypeData.IsDurationSetByInstance ) {
                result.SecondsRemaining = InputBuffer.ReadFloat();
            }
            // Pulse-break state exists only from version 50. Older data leaves all four fields at
            // their defaults, which the next block then repairs.
            if ( FromEntitySerializationVersion >= 50 ) {
                if ( result.TypeData.MaxTimeOfPulseBreaks > 0f )
                    result.TotalDurationThusFar = InputBuffer.ReadFloat();
                if ( result.TypeData.MaxTimeOfPulseBreaks > 0f ) {
                    result.TimeBetweenPulseBreaks = InputBuffer.ReadFloat();
                    result.TimeOfPulseBreaks = InputBuffer.ReadFloat();
                    result.IsCurrentlyInPulseBreak = InputBuffer.ReadBool();
                }
            }
            // Any phase length that is missing or not positive is redrawn with the same NextFloat
            // ranges Create uses. This covers pre-50 data and a stored 0, so the cycle in
            // ProcessPerStepLogic does not flip phase on every step.
            if ( result.TypeData.MaxTimeOfPulseBreaks > 0f ) {
                if ( result.TimeBetweenPulseBreaks <= 0f )
                    result.TimeBetweenPulseBreaks = Configuration.PermanentRandom.NextFloat( result.TypeData.MinTimeBetweenPulseBreaks, result.TypeData.MaxTimeBetweenPulseBreaks );
                if ( result.TimeOfPulseBreaks <= 0f )
                    result.TimeOfPulseBreaks = Configuration.PermanentRandom.NextFloat( result.TypeData.MinTimeOfPulseBreaks, result.TypeData.MaxTimeOfPulseBreaks );
            }
            // Versions 9 through 54 carry one extra Int32 that is read and discarded only to keep
            // the following reads aligned.
            if ( FromEntitySerializationVersion >= 9 && FromEntitySerializationVersion < 55 )
                InputBuffer.ReadInt32();
            // CurrentPower exists from version 39 and OriginalPower from version 40. Older data
            // leaves OriginalPower at 0, so the movement-speed branch in ProcessPerStepLogic adds
            // nothing.
            if ( FromEntitySerializationVersion >= 39 )
                result.CurrentPower = InputBuffer.ReadInt32();
            if ( FromEntitySerializationVersion >= 40 )
                result.OriginalPower = InputBuffer.ReadInt32();
            // Gravity-well values exist from version 52. Older data leaves the radius at 0, which
            // disables pulling.
            if ( FromEntitySerializationVersion >= 52 ) {
                result.BaseGravityWellRadius = InputBuffer.ReadInt32();
                result.BaseGravityWellEdgePullingForce = InputBuffer.ReadInt32();
                result.BaseGravityWellCenterAdditionalPullingForce = InputBuffer.ReadInt32();
            }
            
            return result;
        }

        /// <summary>
        /// Called when the condition is being attached. A false return rejects it, and true accepts
        /// it. The movement-speed setup runs before the rejection check, so a rejected condition
        /// may already have its powers set.
        /// </summary>
        public bool ProcessConditionAddedLogic( GameEntity AffectedEntity ) {
            bool hasDoneGenericActorMovementChange = false;
            if ( AffectedEntity.TypeData.Category == GameEntityCategory.Actor ) {
                // Actors only. CurrentPower takes the type's percent and is halved for
                // cold-resistant entities when the type is mitigated by cold resistance. Integer
                // division truncates toward zero, so -50 becomes -25 and -25 becomes -12.
                // OriginalPower then keeps that value for ProcessPerStepLogic.
                if ( TypeData.MovementSpeedModifierPercent != 0 ) {
                    if ( hasDoneGenericActorMovementChange )
                        ZenmevelDebugging.TellTheDeveloper( "OngoingCondition.ProcessConditionAddedLogic: condition had more than one effect that needs to use CurrentPower and OriginalPower! (" + this.TypeData.Type + ")");
                    hasDoneGenericActorMovementChange = true;
                    this.CurrentPower = TypeData.MovementSpeedModifierPercent;
                    if ( TypeData.IsMitigatedByColdResistance && AffectedEntity.TypeData.ActorSubData != null && AffectedEntity.TypeData.ActorSubData.ColdResistance >= 100 )
                        this.CurrentPower /= 2;
                    this.OriginalPower = this.CurrentPower;
                    // Zeroing both movement rates makes the slow take hold at once instead of
                    // letting existing momentum carry the entity.
                    if ( TypeData.ZeroesOutVelocityWhenApplied && AffectedEntity.ActorInstanceSubData != null ) {
                        AffectedEntity.ActorInstanceSubData.CurrentMovementRateX = 0;
                        AffectedEntity.ActorInstanceSubData.CurrentMovementRateY = 0;
                    }
                }
            }
            // Only FireDamageOverTime can be refused: it is rejected for player-character entities
            // whose type has HeatResistance of 100 or more. Every other case falls through to
            // true.
            switch( this.TypeData.Type ) {
                case OngoingConditionType.FireDamageOverTime:
                    if ( AffectedEntity.PlayerCharacterInstanceSubData != null ) {
                        if ( AffectedEntity.TypeData.ActorSubData != null && AffectedEntity.TypeData.ActorSubData.HeatResistance >= 100 )
                            return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Runs just before the condition is detached. It stops always-on visuals, queues the
        /// type's stopping ability if this process may request ability uses, and releases a charge
        /// ability for charge types.
        /// </summary>
        public void PerformCleanupBeforeRemovalFromAffectedEntity( GameEntity AffectedEntity ) {
            // spawnedAlwaysOnEffects stays null until UpdateNonSim first creates it.
            // KillAllExistingAlwaysOnEffects iterates it without its own check, so this guard is
            // required.
            if ( spawnedAlwaysOnEffects != null ) {
                KillAllExistingAlwaysOnEffects();
            }
            if ( TypeData.AbilityToApplyWhenStopping != null && AffectedEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() ) {
                // The queued use carries this condition's type in OngoingConditionTypeToRemove,
                // tying the stopping ability back to the condition being removed.
                QueuedAbilityUse use = QueuedAbilityUse.Create( AffectedEntity.PrimaryKeyID, TypeData.AbilityToApplyWhenStopping );
                use.OngoingConditionTypeToRemove = TypeData.Type;
                Game.Instance.QueueAbilityUse( use );
            }
            switch( this.TypeData.Type ) {
                case OngoingConditionType.StoneCharge:
                case OngoingConditionType.BoneCharge:
                case OngoingConditionType.WaterCharge:
                case OngoingConditionType.ElixirCharge:
                case OngoingConditionType.FeatheryCharge:
                // Charge release happens only on a non-server process and only for the entity the
                // local player controls. It fires the End*Charge level picked from elapsed time,
                // aimed at the point CalculateTargetPointFromKeybindsForAbility gives for that
                // ability. A None result queues nothing.
                if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
                    && AffectedEntity == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity ) {
                        AbilityType abilityType = GetCurrentAbilityToTriggerBasedOnTime();
                        if ( abilityType != AbilityType.None ) {
                            Ability ability = Ability.Create( abilityType );
                            QueuedAbilityUse use = QueuedAbilityUse.Create( AffectedEntity.PrimaryKeyID, ability );
                            use.TargetPoint = AffectedEntity.CalculateTargetPointFromKeybindsForAbility( ability );
                            Game.Instance.QueueAbilityUse( use );
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Maps elapsed charge time to one of four end abilities. Elapsed time is DurationInSeconds
        /// minus SecondsRemaining: above 2.9 gives level 4, above 1.9 level 3, above 0.9 level 2,
        /// otherwise level 1. For example, a duration of 5 with 3.5 remaining gives 1.5 elapsed and
        /// level 2. Non-charge types get AbilityType.None.
        /// </summary>
        public AbilityType GetCurrentAbilityToTriggerBasedOnTime() {
            AbilityType abilityType = AbilityType.None;
            switch( this.TypeData.Type ) {
                case OngoingConditionType.StoneCharge:
                case OngoingConditionType.BoneCharge:
                case OngoingConditionType.WaterCharge:
                case OngoingConditionType.ElixirCharge:
                case OngoingConditionType.FeatheryCharge:
                    // Elapsed time is computed, not stored. After ExtendDurationWith raises
                    // SecondsRemaining above DurationInSeconds, it goes negative: 5 minus 6 gives
                    // -1, which selects level 1.
                    float durationThusFar = TypeData.DurationInSeconds - SecondsRemaining;
                    if ( durationThusFar > 2.9f ) {
                        switch( this.TypeData.Type ) {
                            case OngoingConditionType.StoneCharge: abilityType = AbilityType.EndStoneCharge4; break;
                            case OngoingConditionType.BoneCharge: abilityType = AbilityType.EndBoneCharge4; break;
                            case OngoingConditionType.WaterCharge: abilityType = AbilityType.EndWaterCharge4; break;
                            case OngoingConditionType.ElixirCharge: abilityType = AbilityType.EndElixirCharge4; break;
                            case OngoingConditionType.FeatheryCharge: abilityType = AbilityType.EndFeatheryCharge4; break;
                        }
                    } else if ( durationThusFar > 1.9f ) {
                        switch( this.TypeData.Type ) {
                            case OngoingConditionType.StoneCharge: abilityType = AbilityType.EndStoneCharge3; break;
                            case OngoingConditionType.BoneCharge: abilityType = AbilityType.EndBoneCharge3; break;
                            case OngoingConditionType.WaterCharge: abilityType = AbilityType.EndWaterCharge3; break;
                            case OngoingConditionType.ElixirCharge: abilityType = AbilityType.EndElixirCharge3; break;
                            case OngoingConditionType.FeatheryCharge: abilityType = AbilityType.EndFeatheryCharge3; break;
                        }
                    } else if ( durationThusFar > 0.9f ) {
                        switch( this.TypeData.Type ) {
                            case OngoingConditionType.StoneCharge: abilityType = AbilityType.EndStoneCharge2; break;
                            case OngoingConditionType.BoneCharge: abilityType = AbilityType.EndBoneCharge2; break;
                            case OngoingConditionType.WaterCharge: abilityType = AbilityType.EndWaterCharge2; break;
                            case OngoingConditionType.ElixirCharge: abilityType = AbilityType.EndElixirCharge2; break;
                            case OngoingConditionType.FeatheryCharge: abilityType = AbilityType.EndFeatheryCharge2; break;
                        }
                    } else {
                        switch( this.TypeData.Type ) {
                            case OngoingConditionType.StoneCharge: abilityType = AbilityType.EndStoneCharge1; break;
                            case OngoingConditionType.BoneCharge: abilityType = AbilityType.EndBoneCharge1; break;
                            case OngoingConditionType.WaterCharge: abilityType = AbilityType.EndWaterCharge1; break;
                            case OngoingConditionType.ElixirCharge: abilityType = AbilityType.EndElixirCharge1; break;
                            case OngoingConditionType.FeatheryCharge: abilityType = AbilityType.EndFeatheryCharge1; break;
                        }
                    }
                    break;
            }
            return abilityType;
        }

        /// <summary>
        /// The charge level UpdateNonSim saw last time. It starts at the enum's default value, and
        /// a change from one value to another triggers the level-up sound.
        /// </summary>
        private AbilityType priorLinkedAbilityTypeToTrigger;
        /// <summary>
        /// Each timer list runs parallel, by index, to a list of effect-spawning profiles. A list
        /// is created when first needed and padded with 10000 per profile, and CreateEffect reads
        /// and updates each timer through ref.
        /// </summary>
        public List<float> AlwaysOnRepeatingNonSimEffectSpawningProfileAccumulatedSeconds = null;
        public List<float> PerFrameNonSimEffectSpawningProfileAccumulatedSeconds = null;
        public List<float> LinkedAbilityPerFrameNonSimEffectSpawningProfileAccumulatedSeconds = null;
        public List<float> OnTriggerNonSimEffectSpawningProfileAccumulatedSeconds = null;
        /// <summary>
        /// Makes the always-on effects spawn once per condition instance, on the first UpdateNonSim
        /// that gets past the early returns.
        /// </summary>
        private bool haveCheckedForStartingAlwaysOnEffects = false;
        /// <summary>
        /// Latches true the first time the entity's target movement is non-trivial. The EndsIf
        /// checks in ProcessPerStepLogic cannot end the condition before then, so an entity that
        /// starts standing still keeps it.
        /// </summary>
        private bool hasAffectedEntityDXOrDYEverBeenNonZero = false;

        /// <summary>
        /// Visual-only work for each frame. It spawns per-frame effects, plays a sound when the
        /// charge level changes, draws the linked ability's effects at the emission point, and
        /// spawns always-on effects once. It does nothing on a multiplayer server or while the
        /// entity has no chunk.
        /// </summary>
        public void UpdateNonSim( GameEntity AffectedEntity ) {
            GameEntity ent = AffectedEntity;
            if ( ent.CurrentChunk == null )
                return; //the thing we're trying to reference is being removed or re-added, so don't run this
            if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
                return;
            OngoingConditionTypeData data = this.TypeData;
            // Per-frame effects follow the entity when ShouldStayRelativeToEntity is set, and
            // otherwise are placed in the chunk at the entity's current location.
            if ( data.PerFrameNonSimEffectSpawningProfiles != null ) {
                if ( PerFrameNonSimEffectSpawningProfileAccumulatedSeconds == null )
                    PerFrameNonSimEffectSpawningProfileAccumulatedSeconds = new List<float>();
                while ( PerFrameNonSimEffectSpawningProfileAccumulatedSeconds.Count < data.PerFrameNonSimEffectSpawningProfiles.Count )
                    PerFrameNonSimEffectSpawningProfileAccumulatedSeconds.Add( 10000f ); //a very high number, to make the effects start right away
                for ( int i = 0; i < data.PerFrameNonSimEffectSpawningProfiles.Count; i++ ) {
                    float accumulatedSeconds = PerFrameNonSimEffectSpawningProfileAccumulatedSeconds[i];
                    NonSimEffectSpawningProfile prof = data.PerFrameNonSimEffectSpawningProfiles[i];
                    // The reduced-stimulation skip is inside the loop, so skipped profiles keep
                    // their timers unchanged and fire at once if the setting is turned off.
                    if ( data.NonSimEffectsDoNotFireWhenReducedStimulationIsOn && Game.Instance.GameSettings.ReduceVisualStimulation )
                        continue;
                    if ( prof.ShouldStayRelativeToEntity )
                        prof.CreateEffect( ent, 0, 0, ref accumulatedSeconds );
                    else
                        prof.CreateEffect( ent.CurrentChunk, ent, ent.CurrentLocation, 0, 0, ref accumulatedSeconds );
                    PerFrameNonSimEffectSpawningProfileAccumulatedSeconds[i] = accumulatedSeconds;
                }
            }
            // The first value seen is only recorded. Later, each change to a charge level plays
            // the sound once for the locally controlled entity, so 1 to 2 to 3 gives two sounds.
            // Non-charge types always return None, so they never reach the sound.
            AbilityType linkedAbilityType = GetCurrentAbilityToTriggerBasedOnTime();
            if ( priorLinkedAbilityTypeToTrigger == AbilityType.None ) {
                priorLinkedAbilityTypeToTrigger = linkedAbilityType;
            } else if ( priorLinkedAbilityTypeToTrigger != linkedAbilityType ) {
                priorLinkedAbilityTypeToTrigger = linkedAbilityType;
                // All twenty End*Charge values are listed, so any level change of any charge type
                // qualifies.
                switch( linkedAbilityType ) {
                    case AbilityType.EndStoneCharge1:
                    case AbilityType.EndBoneCharge1:
                    case AbilityType.EndWaterCharge1:
                    case AbilityType.EndElixirCharge1:
                    case AbilityType.EndStoneCharge2:
                    case AbilityType.EndBoneCharge2:
                    case AbilityType.EndWaterCharge2:
                    case AbilityType.EndElixirCharge2:
                    case AbilityType.EndStoneCharge3:
                    case AbilityType.EndBoneCharge3:
                    case AbilityType.EndWaterCharge3:
                    case AbilityType.EndElixirCharge3:
                    case AbilityType.EndStoneCharge4:
                    case AbilityType.EndBoneCharge4:
                    case AbilityType.EndWaterCharge4:
                    case AbilityType.EndElixirCharge4:
                    case AbilityType.EndFeatheryCharge1:
                    case AbilityType.EndFeatheryCharge2:
                    case AbilityType.EndFeatheryCharge3:
                    case AbilityType.EndFeatheryCharge4:
                        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
                          && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == AffectedEntity )
                            Game.Instance.PlaySound( "SonicPulse2", SoundType.GeneralSound );
                        break;
                }
            }
            // While charging, the effects of the entity type tied to the current end ability are
            // drawn each frame near the caster. This part reads TypeData.ActorSubData and
            // ActorInstanceSubData without null checks, so it expects an actor.
            if ( linkedAbilityType != AbilityType.None ) {
                AbilityTypeData linkedAbilityData = AbilityTypeData.Lookup[(int)linkedAbilityType];
                if ( linkedAbilityData.RelatedGameEntityType != GameEntityType.None ) {
                    GameEntityTypeData linkedAbilityRelatedEntityData = GameEntityTypeData.Lookup[(int)linkedAbilityData.RelatedGameEntityType];
                    if ( linkedAbilityRelatedEntityData.PerFrameNonSimEffectSpawningProfiles != null ) {
                        // One timer list serves every linked ability. It is padded only up to the
                        // largest profile count seen, so timers are reused by index when the
                        // level, and with it the related entity type, changes.
                        if ( LinkedAbilityPerFrameNonSimEffectSpawningProfileAccumulatedSeconds == null )
                            LinkedAbilityPerFrameNonSimEffectSpawningProfileAccumulatedSeconds = new List<float>();
                        while ( LinkedAbilityPerFrameNonSimEffectSpawningProfileAccumulatedSeconds.Count < linkedAbilityRelatedEntityData.PerFrameNonSimEffectSpawningProfiles.Count )
                            LinkedAbilityPerFrameNonSimEffectSpawningProfileAccumulatedSeconds.Add( 10000f ); //a very high number, to make the effects start right away
                        float targetAngle;
                        // Aim comes from keybinds for the locally controlled entity and from
                        // attempted movement for everyone else, so remote characters still point
                        // their charge visuals where they are heading.
                        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
                            AffectedEntity == Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity )
                            targetAngle = AffectedEntity.CalculateTargetAngleFromKeybinds();
                        else
                            targetAngle = AffectedEntity.CalculateTargetAngleFromAttemptedMovement();
                        // p is derived from CurrentLocation, the distance 1000 and targetAngle,
                        // and is passed as the aim point for the emission-point offset.
                        ZenmevelPoint p = Mat.GetPointFromCircleCenterD( AffectedEntity.CurrentLocation, 1000, targetAngle );
                        ZenmevelPoint linkedEntityLocation = AffectedEntity.TypeData.ActorSubData.GetEffectiveMagicEmissionPointOffset(
                            AffectedEntity.ActorInstanceSubData.Facing, AffectedEntity.CurrentScaleSim, AffectedEntity.CurrentHeightOnlyScaleSim,
                            AffectedEntity.CurrentLocation, p );
                        // The shift by one halves the collision height. The point is then moved 20
                        // units along the facing direction and 10 units down in Y. With a height
                        // of 80, Y drops by 40 and then rises by 10, a net change of -30.
                        linkedEntityLocation.Y -= (AffectedEntity.GetEffectiveCollisionWithActorHeight() >> 1);
                        if ( AffectedEntity.ActorInstanceSubData.Facing == ActorFacingDirection.East )
                            linkedEntityLocation.X += 20;
                        else
                            linkedEntityLocation.X -= 20;
                        linkedEntityLocation.Y += 10;
                        for ( int i = 0; i < linkedAbilityRelatedEntityData.PerFrameNonSimEffectSpawningProfiles.Count; i++ ) {
                            NonSimEffectSpawningProfile prof = linkedAbilityRelatedEntityData.PerFrameNonSimEffectSpawningProfiles[i];
                            float accumulatedSeconds = LinkedAbilityPerFrameNonSimEffectSpawningProfileAccumulatedSeconds[i];
                            prof.CreateEffect( AffectedEntity, linkedEntityLocation, 0, 0, ref accumulatedSeconds );
                            LinkedAbilityPerFrameNonSimEffectSpawningProfileAccumulatedSeconds[i] = accumulatedSeconds;
                        }
                    }
                }
            }
            // Runs only once per instance. Each profile's CreateEffect adds its new effects to the
            // static NewlyCreatedNonSimEffects list. They are copied into spawnedAlwaysOnEffects
            // and the static list is cleared before the next profile, so each effect is tracked
            // once and can be stopped at removal. The flag is set even if reduced stimulation
            // skipped every profile, so turning the setting off later does not spawn them.
            if ( !haveCheckedForStartingAlwaysOnEffects ) {
                ZenmevelPoint AffectedEntityLocation = ent.CurrentLocation;
                if ( data.AlwaysOnRepeatingNonSimEffectSpawningProfiles != null ) {
                    if ( AlwaysOnRepeatingNonSimEffectSpawningProfileAccumulatedSeconds == null )
                        AlwaysOnRepeatingNonSimEffectSpawningProfileAccumulatedSeconds = new List<float>();
                    while ( AlwaysOnRepeatingNonSimEffectSpawningProfileAccumulatedSeconds.Count < data.AlwaysOnRepeatingNonSimEffectSpawningProfiles.Count )
                        AlwaysOnRepeatingNonSimEffectSpawningProfileAccumulatedSeconds.Add( 10000f ); //a very high number, to make the effects start right away
                    for ( int i = 0; i < data.AlwaysOnRepeatingNonSimEffectSpawningProfiles.Count; i++ ) {
                        NonSimEffectSpawningProfile prof = data.AlwaysOnRepeatingNonSimEffectSpawningProfiles[i];
                        float accumulatedSeconds = AlwaysOnRepeatingNonSimEffectSpawningProfileAccumulatedSeconds[i];
                        // The tracking list is created before the reduced-stimulation skip, so
                        // cleanup finds an empty list rather than null once this block has run.
                        if ( spawnedAlwaysOnEffects == null )
                            spawnedAlwaysOnEffects = new List<NonSimEffect>();
                        if ( data.NonSimEffectsDoNotFireWhenReducedStimulationIsOn && Game.Instance.GameSettings.ReduceVisualStimulation )
                            continue;
                        if ( prof.ShouldStayRelativeToEntity )
                            prof.CreateEffect( ent, 0, 0, ref accumulatedSeconds );
                        else
                            prof.CreateEffect( ent.CurrentChunk, ent, AffectedEntityLocation, 0, 0, ref accumulatedSeconds );
                        //check to see if prior one just created any new effects
                        for ( int j = 0; j < NonSimEffectSpawningProfile.NewlyCreatedNonSimEffects.Count; j++ ) {
                            spawnedAlwaysOnEffects.Add( NonSimEffectSpawningProfile.NewlyCreatedNonSimEffects[j] );
                        }
                        NonSimEffectSpawningProfile.NewlyCreatedNonSimEffects.Clear();
                        AlwaysOnRepeatingNonSimEffectSpawningProfileAccumulatedSeconds[i] = accumulatedSeconds;
                    }
                }
                haveCheckedForStartingAlwaysOnEffects = true;
            }
        }

        /// <summary>
        /// Stops each tracked effect from looping, and flags it to die at once if the type asks for
        /// that. Clearing the list afterwards makes a second call do nothing.
        /// </summary>
        private void KillAllExistingAlwaysOnEffects() {
            for ( int i = 0; i < this.spawnedAlwaysOnEffects.Count; i++ ) {
                this.spawnedAlwaysOnEffects[i].StopLooping();
                if ( this.TypeData.RepeatingNonSimEffectsShouldDieImmediatelyWithEntity )
                    this.spawnedAlwaysOnEffects[i].NeedsToDieImmediately = true;
            }
            this.spawnedAlwaysOnEffects.Clear();
        }

        /// <summary>
        /// Holds the always-on effects spawned by UpdateNonSim. It stays null until that first
        /// spawn pass.
        /// </summary>
        private List<NonSimEffect> spawnedAlwaysOnEffects = null;

        /// <summary>
        /// If ProcessPerStepLogic is returning false, then this is what just always counts as being done with per frame logic too
        /// </summary>
        public bool ProcessPerStepLogic( GameEntity AffectedEntity ) {
            // Returns true while the condition should stay and false when the caller should remove
            // it. Each step in which it stays, it adds its modifiers onto the entity's totals with
            // +=, and nothing here subtracts them. Gravity, pulses and visuals run before the end
            // checks, and the modifiers are applied only if no check ended the condition.
            GameEntity ent = AffectedEntity;
            bool isComplete = false;
            bool processTrigger = false;

            // For these types the condition lasts only as long as the entity type's
            // StartingConditions still lists a condition of the same type. A missing entity, type
            // or list also ends it. These early returns skip every other step, including the
            // duration countdown.
            if ( this.TypeData.MustBePartOfStartingConditionsOrGetsRemoved ) {
                if ( AffectedEntity == null 
                    || AffectedEntity.TypeData == null
                    || AffectedEntity.TypeData.StartingConditions == null )
                {
                    isComplete = true;
                    return !isComplete;
                }
                bool matchingPriorConditionStillExists = false;
                //I am assuming that this is an edge case, so I am not just checking a flag of some kind 
                //that just says whether it's present or not
                for ( int i = 0; i < AffectedEntity.TypeData.StartingConditions.Count; i++ ) {
                    OngoingCondition subcondition = AffectedEntity.TypeData.StartingConditions[i];
                    if ( subcondition == null )
                        continue;
                    if ( subcondition.TypeData.Type == this.TypeData.Type ) {
                        matchingPriorConditionStillExists = true;
                        break;
                    }
                }
                if ( !matchingPriorConditionStillExists ) {
                    isComplete = true;
                    return !isComplete;
                }
            }

            // The gravity well works only while the entity is in a chunk. Forces are scaled by
            // difficulty into locals, for example edge 100 and center 40 on d5_Hero become 200 and
            // 60. Mathf.RoundToInt rounds halves to even, so an edge of 5 at 0.5 becomes 2.
            if ( BaseGravityWellRadius > 0 ) {
                if ( AffectedEntity.CurrentChunk != null ) {
                    int radius = BaseGravityWellRadius;
                    int edgeForce = BaseGravityWellEdgePullingForce;
                    int centerForce = BaseGravityWellCenterAdditionalPullingForce;

                    switch( World.Instance.CurrentCombatDifficulty ) {
                        case CombatDifficultyLevel.d1_Featherweight:
                            edgeForce = Mathf.RoundToInt( edgeForce * 0.5f );
                            centerForce = Mathf.RoundToInt( centerForce * 0.5f );
                            break;
                        case CombatDifficultyLevel.d2_Apprentice:
                            edgeForce = Mathf.RoundToInt( edgeForce * 0.75f );
                            centerForce = Mathf.RoundToInt( centerForce * 0.75f );
                            break;
                        case CombatDifficultyLevel.d3_Adept:
                            //nothing
                            break;
                        case CombatDifficultyLevel.d4_Skilled:
                            edgeForce = Mathf.RoundToInt( edgeForce * 1.5f );
                            centerForce = Mathf.RoundToInt( centerForce * 1.25f );
                            break;
                        case CombatDifficultyLevel.d5_Hero:
                            edgeForce = Mathf.RoundToInt( edgeForce * 2f );
                            centerForce = Mathf.RoundToInt( centerForce * 1.5f );
                            break;
                        case CombatDifficultyLevel.d6_MasterHero:
                            edgeForce = Mathf.RoundToInt( edgeForce * 2.5f );
                            centerForce = Mathf.RoundToInt( centerForce * 1.75f );
                            break;
                        case CombatDifficultyLevel.d7_TheChosenOne:
                            edgeForce = Mathf.RoundToInt( edgeForce * 3f );
                            centerForce = Mathf.RoundToInt( centerForce * 2f );
                            break;
                    }

                    // The pull is toward the affected entity's center of mass, and every distance,
                    // angle and line-of-sight test below uses this point.
                    ZenmevelPoint gravityWellCenter = AffectedEntity.CalculateCenterOfMass( 0 );
                    // Only hostile actors in the same chunk are pulled, and only if they can move,
                    // match the type's spell or non-spell setting, are not immune to gravity, and
                    // are neither absent nor invincible this frame.
                    for ( int i = 0; i < AffectedEntity.CurrentChunk.GameEntities.Count; i++ ) {
                        GameEntity otherEntity = AffectedEntity.CurrentChunk.GameEntities[i];
                        if ( otherEntity.TypeData.Category != GameEntityCategory.Actor )
                            continue;
                        if ( otherEntity.TypeData.ActorSubData.MaximumMovementRate <= 0 )
                            continue; //no pulling non-moving things
                        if ( otherEntity.TypeData.CollisionProfile.IsSpellActorForCollisions ) {
                            if ( !TypeData.IsGravWellThatAffectsSpellActors )
                                continue;
                        } else {
                            if ( !TypeData.IsGravWellThatAffectsNonSpellActors )
                                continue;
                        }
                        if ( otherEntity.TypeData.ActorSubData.IsImmuneToGravity )
                            continue;
                        if ( otherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereIShouldNotGoThroughSolidWallsAndStuff ) ||
                            otherEntity.ActorInstanceSubData.IsInvincibleThisFrame ) {
                            continue;
                        }
                        if ( otherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.NewAbilityUse ) ) //just to double-check that it's actually removed logically
                            continue;
                        if ( !AffectedEntity.GetIsHostileTo( otherEntity ) )
                            continue;
                        bool isCharacterOrMonsterForCollisions = otherEntity.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions;
                        // Targets at or beyond the radius are skipped. Inside it, factor is the
                        // remaining fraction raised to the fourth power. At radius 400 and
                        // distance 200, factor is 0.5 to the fourth, 0.0625, so edge 200 and
                        // center 60 give 203.75 times GameDeltaTime.
                        int distance = Mat.ApproxDistanceBetweenPointsFast( gravityWellCenter, otherEntity.CurrentLocation, radius );
                        if ( distance >= radius )
                            continue;
                        float factor = ((float)radius - (float)distance) / (float)radius;
                        factor *= factor;
                        factor *= factor;
                        float magnitude = edgeForce;
                        magnitude += factor * centerForce;
                        magnitude *= Game.Instance.GameDeltaTime;
                        double xChange;
                        double yChange = 0;
                        // Characters and monsters are pulled only if all four side points have
                        // line of sight to the center. Their X pull is a quarter of the full
                        // value. Y moves toward the center's Y at a fixed 50 per second, their own
                        // movement rates are zeroed, and their falling and jumping are disabled.
                        if ( isCharacterOrMonsterForCollisions && otherEntity.TypeData.ActorSubData != null ) {
                            //if the LOS is obscured by terrain height, don't do anything at all
                            if ( !AffectedEntity.CurrentChunk.GetIsThereLineOfSightBetweenPoints( gravityWellCenter, otherEntity.CalculateTopCenterPoint() ) )
                                continue;
                            if ( !AffectedEntity.CurrentChunk.GetIsThereLineOfSightBetweenPoints( gravityWellCenter, otherEntity.CalculateBottomCenterPoint() ) )
                                continue;
                            if ( !AffectedEntity.CurrentChunk.GetIsThereLineOfSightBetweenPoints( gravityWellCenter, otherEntity.CalculateRightCenterPoint() ) )
                                continue;
                            if ( !AffectedEntity.CurrentChunk.GetIsThereLineOfSightBetweenPoints( gravityWellCenter, otherEntity.CalculateLeftCenterPoint() ) )
                                continue;
                            float angle = (float)Mat.AngleBetweenPointsRadiansDouble( otherEntity.CurrentLocation, gravityWellCenter );
                            xChange = magnitude * Mathf.Cos( angle ) / 4f;

                            //per update, look at if this guy is above the gravity well, and then do something about that
                            if ( otherEntity.CurrentLocation.Y > gravityWellCenter.Y ) {
                                yChange = -50;
                                yChange *= Game.Instance.GameDeltaTime;
                            } else if ( otherEntity.CurrentLocation.Y < gravityWellCenter.Y ) {
                                yChange = 50;
                                yChange *= Game.Instance.GameDeltaTime;
                            }
                            // This flag is only ever set here, never cleared.
                            if ( otherEntity.ActorInstanceSubData != null )
                                otherEntity.ActorInstanceSubData.IsFallingAndJumpingCurrentlyDisabledByAnotherEntitysGravityWell = true;

                            if ( otherEntity.ActorInstanceSubData != null ) {
                                otherEntity.ActorInstanceSubData.CurrentMovementRateX = 0f;
                                otherEntity.ActorInstanceSubData.CurrentMovementRateY = 0f;
                            }
                        } else {
                            //try to push the character down TOO
                            if ( otherEntity.ActorInstanceSubData.CurrentMovementRateY > 0 && !otherEntity.TypeData.ActorSubData.GetEffectiveCanFly(otherEntity)  ) {
                                // Other actors that are rising, cannot fly, and are above the
                                // center lose twice their personal gravity times factor per second
                                // from their upward rate. The rate is floored at 0, so this stops
                                // the climb but never pushes them down.
                                if ( otherEntity.CurrentLocation.Y > gravityWellCenter.Y ) {
                                    otherEntity.ActorInstanceSubData.CurrentMovementRateY -= (
                                        otherEntity.GetEffectivePersonalGravityAcceleration( WaterType.None ) + 
                                        otherEntity.GetEffectivePersonalGravityAcceleration( WaterType.None ) ) * factor * Game.Instance.GameDeltaTime;
                                       if ( otherEntity.ActorInstanceSubData.CurrentMovementRateY < 0 )
                                            otherEntity.ActorInstanceSubData.CurrentMovementRateY = 0;
                                }
                            }
                            // These actors get the full magnitude split by the angle's cosine and
                            // sine, unlike the quarter-strength X used for characters.
                            float angle = (float) Mat.AngleBetweenPointsRadiansDouble( otherEntity.CurrentLocation, gravityWellCenter );
                            xChange = magnitude * Mathf.Cos( angle );
                            yChange = magnitude * Mathf.Sin( angle );
                        }
                        // The popup depends on the sign of the stored, unscaled edge force. A zero
                        // edge force shows nothing.
                        if ( otherEntity.TypeData.CollisionProfile.IsSpellActorForCollisions ) {
                            if ( this.BaseGravityWellEdgePullingForce < 0 )
                                otherEntity.DoGravitationalPopupOnCreatorIfPCreatorPlayer( "RepulsorField", 2 );
                            else if ( this.BaseGravityWellEdgePullingForce > 0 )
                                otherEntity.DoGravitationalPopupOnCreatorIfPCreatorPlayer( "AttractorField", 2 );
                        }
                        // Each axis change is passed through Mat.ClampMovement along with the
                        // entity's current coordinate and the center's coordinate on that axis,
                        // and the result is applied with actor collision.
                        xChange = Mat.ClampMovement( otherEntity.CurrentLocationF.X, gravityWellCenter.X, xChange );
                        yChange = Mat.ClampMovement( otherEntity.CurrentLocationF.Y, gravityWellCenter.Y, yChange );
                        otherEntity.AddToCurrentLocation( xChange, yChange, CollisionType.WithActor, MovementType.ActorMovement );
                    }
                }
            }

            // Alternates active and break phases. With TimeBetweenPulseBreaks 4 and
            // TimeOfPulseBreaks 1.5, pulses run from 0 to 4 seconds, pause until 5.5 seconds, then
            // run again. Entering a break zeroes the pulse accumulator, so the first pulse after a
            // break needs a full period. This block is gated on MaxTimeBetweenPulseBreaks, while
            // the phase lengths are drawn only when MaxTimeOfPulseBreaks is above 0.
            if ( TypeData.MaxTimeBetweenPulseBreaks > 0f ) {
                TotalDurationThusFar += Game.Instance.GameDeltaTime;
                if ( IsCurrentlyInPulseBreak ) {
                    if ( TotalDurationThusFar >= TimeOfPulseBreaks ) {
                        TotalDurationThusFar = 0f;
                        IsCurrentlyInPulseBreak = false;
                    }
                } else {
                    if ( TotalDurationThusFar >= TimeBetweenPulseBreaks ) {
                        TotalDurationThusFar = 0f;
                        IsCurrentlyInPulseBreak = true;
                        this.AccumulatedMagnitude = 0f;
                    }
                }
            }

            //process pulses
            if ( TypeData.AbilityToApplyPerPulseLevelless != null && TypeData.SecondsPerPulse > 0f && !IsCurrentlyInPulseBreak ) {
                // Pulse timer for the levelless ability: one pulse at most per step, then one
                // period is subtracted and the leftover is capped at two periods. With 0.5 seconds
                // per pulse and a 3-second step, the leftover 2.5 becomes 1.0. While the entity
                // has no chunk, nothing is subtracted and the timer grows without the cap.
                float delta = Game.Instance.GameDeltaTime;
                if ( delta != 0f ) {
                    AccumulatedMagnitude += Game.Instance.GameDeltaTime;
                    switch( this.TypeData.Type ) {
                        case OngoingConditionType.GeneratesMonsterHenchmanExhaust:
                            // This uses wall-clock seconds, not game time, so it depends on the
                            // system clock. Throughout each wall-clock second ending in 0, every
                            // step resets the timer to -4. The next pulse then needs more than
                            // SecondsPerPulse plus 4 seconds of game time after that second ends.
                            if ( System.DateTime.Now.Second % 10 == 0 ) //every 10 seconds, activate this, generating a bunch of magma pools under monsters that have the condition
                                AccumulatedMagnitude = -4;
                            break;
                    }
                    if ( AccumulatedMagnitude > TypeData.SecondsPerPulse ) {
                        if ( AffectedEntity.CurrentChunk != null ) {
                            // Exhaust pulses are withheld while the entity stands on solid ground,
                            // but the period is still consumed below.
                            bool continueMe = true;
                            switch( this.TypeData.Type ) {
                                case OngoingConditionType.GeneratesMonsterHenchmanExhaust:
                                    if ( AffectedEntity.ActorInstanceSubData.IsStandingOnSolidGround )
                                        continueMe = false;
                                    break;
                            }
                            // Only a process allowed to generate pulses for this entity queues
                            // one. A nonzero PulseAbilityMagnitude overrides the queued use's
                            // magnitude.
                            if ( AffectedEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayGenerateOngoingConditionPulsesForThisEntity() && continueMe ) {
                                QueuedAbilityUse pulse = QueuedAbilityUse.Create( AffectedEntity, AffectedEntity, TypeData.AbilityToApplyPerPulseLevelless );
                                if ( TypeData.PulseAbilityMagnitude != 0 )
                                    pulse.Magnitude = TypeData.PulseAbilityMagnitude; 
                                AffectedEntity.CurrentChunk.QueueAbilityUse( pulse );
                            }
                            // The period is subtracted whether or not a pulse was queued, so the
                            // timer advances the same on every process.
                            AccumulatedMagnitude -= TypeData.SecondsPerPulse;
                            if ( AccumulatedMagnitude > TypeData.SecondsPerPulse + TypeData.SecondsPerPulse )
                                AccumulatedMagnitude = TypeData.SecondsPerPulse + TypeData.SecondsPerPulse;
                        }
                    }
                }
            }
            // Same timer as the levelless pulse, but with no cap on the leftover. A type with both
            // abilities set adds GameDeltaTime to AccumulatedMagnitude twice per step, which
            // roughly doubles the pulse rate.
            if ( TypeData.AbilityToApplyPerPulseWithLevel != null && TypeData.SecondsPerPulse > 0f && !IsCurrentlyInPulseBreak ) {
                float delta = Game.Instance.GameDeltaTime;
                if ( delta != 0f ) {
                    AccumulatedMagnitude += Game.Instance.GameDeltaTime;
                    if ( AccumulatedMagnitude > TypeData.SecondsPerPulse ) {
                        if ( AffectedEntity.CurrentChunk != null ) {
                            if ( AffectedEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayGenerateOngoingConditionPulsesForThisEntity() ) {
                                QueuedAbilityUse pulse = QueuedAbilityUse.Create( AffectedEntity, AffectedEntity, TypeData.AbilityToApplyPerPulseWithLevel );
                                if ( TypeData.PulseAbilityMagnitude != 0 )
                                    pulse.Magnitude = TypeData.PulseAbilityMagnitude; 
                                AffectedEntity.CurrentChunk.QueueAbilityUse( pulse );
                            }
                            AccumulatedMagnitude -= TypeData.SecondsPerPulse;
                        }
                    }
                }
            }
            //process frame-based things that were not in the original design
            switch( this.TypeData.Type ) {
                case OngoingConditionType.FireDamageOverTime:
                case OngoingConditionType.FrostSlowing:
                case OngoingConditionType.RideTheLightning:
                case OngoingConditionType.GeneratesMagmaBlobsIfNotInSwitchRoom:
                case OngoingConditionType.ForcedIntoPlayerBatForm_Mission:
                    //nothing
                    break;
                case OngoingConditionType.JustEnteredChunkInvincibility:
                case OngoingConditionType.VisuallyFlamingPreForegroundNonSim:
                case OngoingConditionType.VisuallyIcyPreForegroundNonSim:
                case OngoingConditionType.VisuallyEsperLightningNonSim:
                case OngoingConditionType.VisuallyMiasmaPreForegroundNonSim:
                case OngoingConditionType.EmitLight:
                case OngoingConditionType.IsOnRobotHackingEscape:
                    processTrigger = true;
                    break;

                case OngoingConditionType.StoneCharge:
                case OngoingConditionType.BoneCharge:
                case OngoingConditionType.WaterCharge:
                case OngoingConditionType.ElixirCharge:
                case OngoingConditionType.FeatheryCharge:
                    if ( AffectedEntity != null )
                        AffectedEntity.StartCooldownFor( CooldownType.AbilityBarSpell, 0.2f, 1f );
                    break;
            }

            // On-trigger visuals use the same pad-with-10000 timers and placement rules as the
            // per-frame profiles, and are skipped on a multiplayer server.
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer ) {
                ZenmevelPoint AffectedEntityLocation = ent.CurrentLocation;
                if ( processTrigger && this.TypeData.OnTriggerNonSimEffectSpawningProfiles != null ) {
                    if ( OnTriggerNonSimEffectSpawningProfileAccumulatedSeconds == null )
                        OnTriggerNonSimEffectSpawningProfileAccumulatedSeconds = new List<float>();
                    while ( OnTriggerNonSimEffectSpawningProfileAccumulatedSeconds.Count < this.TypeData.OnTriggerNonSimEffectSpawningProfiles.Count )
                        OnTriggerNonSimEffectSpawningProfileAccumulatedSeconds.Add( 10000f ); //a very high number, to make the effects start right away
                    for ( int i = 0; i < this.TypeData.OnTriggerNonSimEffectSpawningProfiles.Count; i++ ) {
                        float accumulatedSeconds = OnTriggerNonSimEffectSpawningProfileAccumulatedSeconds[i];
                        NonSimEffectSpawningProfile prof = this.TypeData.OnTriggerNonSimEffectSpawningProfiles[i];
                        if ( this.TypeData.NonSimEffectsDoNotFireWhenReducedStimulationIsOn && Game.Instance.GameSettings.ReduceVisualStimulation )
                            continue;
                        if ( prof.ShouldStayRelativeToEntity )
                            prof.CreateEffect( ent, 0, 0, ref accumulatedSeconds );
                        else
                            prof.CreateEffect( ent.CurrentChunk, ent, AffectedEntityLocation, 0, 0, ref accumulatedSeconds );
                        OnTriggerNonSimEffectSpawningProfileAccumulatedSeconds[i] = accumulatedSeconds;
                    }
                }
            }

            // For example, a 3-second duration at 0.02 seconds per step ends after about 150
            // steps. Types without a duration never count down, so other rules must end them.
            if ( TypeData.DurationInSeconds > 0f || TypeData.IsDurationSetByInstance ) {
                SecondsRemaining -= Game.Instance.GameDeltaTime;
                if ( SecondsRemaining <= 0f )
                    isComplete = true;
            }
            // Only the local controlling process checks the secondary-fire binding. The condition
            // ends once that binding has no input source.
            if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
                    && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == AffectedEntity ) {
                if ( TypeData.EndsIfLocalTargetNotHoldingDownSecondaryFire && Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_UseSecondaryAbility_UKB2] == InputSource.None )
                    isComplete = true;
            }

            // Both movement rules share one latch, so movement on either axis arms both. For
            // example, an entity that starts at DX 0 keeps the condition; after DX reaches 5, a
            // later DX below 0.1 or ducking ends it.
            if ( ent.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity() ) {
                if ( TypeData.EndsIfTargetDXIsNear0OrDucking && ent.ActorInstanceSubData != null ) {
                    if ( Mathf.Abs( ent.ActorInstanceSubData.TargetMovementDeltaX ) < 0.1f
                      || ent.ActorInstanceSubData.IsDucking ) {
                        if ( this.hasAffectedEntityDXOrDYEverBeenNonZero )
                            isComplete = true;
                    } else 
                        this.hasAffectedEntityDXOrDYEverBeenNonZero = true;
                }
                if ( TypeData.EndsIfTargetDYIsNear0 && ent.ActorInstanceSubData != null ) {
                    if ( Mathf.Abs( ent.ActorInstanceSubData.TargetMovementDeltaY ) < 0.1f ) {
                        if ( this.hasAffectedEntityDXOrDYEverBeenNonZero )
                            isComplete = true;
                    } else 
                        this.hasAffectedEntityDXOrDYEverBeenNonZero = true;
                }
            }

            #region Check for things that are only valid if there's a mission or chunk effect present
            // The condition lasts while the chunk's lists still grant its type to this entity.
            // Checks run in order: player-controlled entities, monsters hostile to the monster
            // team, non-boss monsters hostile to the player team, then bosses hostile to the
            // player team. Having no chunk ends it.
            if ( !isComplete && TypeData.ComesFromMissionOrChunkEffect ) {
                bool matchingMissionOrChunkEffectFound = false;

                if ( AffectedEntity != null && AffectedEntity.CurrentChunk != null ) {
                    if ( !matchingMissionOrChunkEffectFound
                      && AffectedEntity.CurrentChunk.ConditionsAppliedToPlayersInChunk.Contains( this.TypeData.Type ) ) {
                        if ( AffectedEntity.GetIsDirectlyControlledByAnyPlayer() )
                            matchingMissionOrChunkEffectFound = true;
                    }

                    if ( !matchingMissionOrChunkEffectFound
                        && AffectedEntity.CurrentChunk.ConditionsAppliedToAlliedMinionsInChunk.Contains( this.TypeData.Type ) ) {
                        if ( AffectedEntity.TypeData.ActorSubData != null
                            && AffectedEntity.TypeData.ActorSubData.MonsterScale > MonsterScale.None
                            && AffectedEntity.GetIsHostileTo( AttackStance.IAmOnTheMonsterTeam ) ) {
                            matchingMissionOrChunkEffectFound = true;
                        }
                    }

                    if ( !matchingMissionOrChunkEffectFound
                      && AffectedEntity.CurrentChunk.ConditionsAppliedToEnemyNonBossMonstersInChunk.Contains( this.TypeData.Type ) ) {
                        if ( AffectedEntity.TypeData.ActorSubData != null
                         && AffectedEntity.TypeData.ActorSubData.MonsterScale > MonsterScale.None
                         && AffectedEntity.TypeData.CollisionProfile.BossType == BossType.None
                         && AffectedEntity.GetIsHostileTo( AttackStance.IAmOnThePlayerTeam ) ) {
                            matchingMissionOrChunkEffectFound = true;
                        }
                    }

                    if ( !matchingMissionOrChunkEffectFound 
                      && AffectedEntity.CurrentChunk.ConditionsAppliedToEnemyBossMonstersInChunk.Contains( this.TypeData.Type ) ) {
                        if ( AffectedEntity.TypeData.ActorSubData != null 
                            && AffectedEntity.TypeData.ActorSubData.MonsterScale > MonsterScale.None
                            && AffectedEntity.TypeData.CollisionProfile.BossType != BossType.None
                            && AffectedEntity.GetIsHostileTo( AttackStance.IAmOnThePlayerTeam ) ) {
                            matchingMissionOrChunkEffectFound = true;
                        }
                    }
                }
                
                if ( !matchingMissionOrChunkEffectFound )
                    isComplete = true;
            }
            #endregion Check for things that are only valid if there's a mission or chunk effect present

            #region Check for things that are only valid if there's a worldwide effect present
            // Expired world entries of this type are removed from the shared world list as they
            // are found, with i-- so the next entry is not skipped. This changes world state as a
            // side effect of a per-entity check.
            if ( !isComplete && TypeData.ComesFromWorldwideEffect ) {
                bool matchingWorldwideEffectFound = false;

                for ( int i = 0; i < World.Instance.CurrentWorldwidePlayerConditions.Count; i++ ) {
                    WorldwideOngoingConditionEntry entry = World.Instance.CurrentWorldwidePlayerConditions[i];
                    if ( entry.ConditionType != TypeData.Type )
                        continue;
                    if ( entry.GetRemainingTurns() <= 0 ) {
                        World.Instance.CurrentWorldwidePlayerConditions.RemoveAt( i );
                        i--;
                        continue;
                    }
                    matchingWorldwideEffectFound = true;
                    break;
                }

                if ( !matchingWorldwideEffectFound )
                    isComplete = true;
            }
            #endregion Check for things that are only valid if there's a worldwide effect present

            #region Check for things that are only valid if there's a perk effect present
            if ( !isComplete && TypeData.ComesFromPerk ) {
                bool matchingPerkEffectFound = false;

                if ( AffectedEntity != null ) {
                    PlayerAccount account = AffectedEntity.GetAssociatedPlayerAccount();
                    // Perk slots for levels 1 through World.Instance.Level are checked. The
                    // account is used without a null check, so this expects the entity to have an
                    // associated player account.
                    for ( int i = 0; i < World.Instance.Level; i++ ) {
                        PerkType perkType = account.GetPerkCurrentlyInUseForLevel( i + 1 );
                        if ( perkType == PerkType.None )
                            continue;
                        PerkTypeData perk = PerkTypeData.Lookup[(int)perkType];
                        if ( !perk.Effects.Contains( this.TypeData.Type ) )
                            continue;
                        matchingPerkEffectFound = true;
                        break;
                    }
                }

                if ( !matchingPerkEffectFound )
                    isComplete = true;
            }
            #endregion Check for things that are only valid if there's a perk effect present

            #region Check for things that are only valid if there's a feat effect present
            if ( !isComplete && TypeData.ComesFromFeat ) {
                bool matchingFeatEffectFound = false;

                if ( AffectedEntity != null ) {
                    PlayerAccount account = AffectedEntity.GetAssociatedPlayerAccount();
                    // The feat is found from the condition type. It counts only if such a feat
                    // exists and the account currently has it in use.
                    FeatType featTypeLinkedToEffect = FeatTypeData.FindFeatThatCausesEffect( this.TypeData.Type );
                    if ( featTypeLinkedToEffect != FeatType.None &&
                        account.GetIsFeatInUse( featTypeLinkedToEffect ) )
                        matchingFeatEffectFound = true;
                }

                if ( !matchingFeatEffectFound )
                    isComplete = true;
            }
            #endregion Check for things that are only valid if there's a feat effect present

            #region Check for things that are only valid if there's an equipment effect present
            if ( !isComplete && TypeData.ComesFromEquipment ) {
                bool matchingEquipmentEffectFound = false;

                if ( AffectedEntity != null ) {
                    PlayerAccount account = AffectedEntity.GetAssociatedPlayerAccount();
                    // Valid while the account's current equipment function lists this type in
                    // either of its two condition slots. No equipment ends the condition.
                    if ( account.CurrentEquipment != null ) {
                        EquipmentFunctionTypeData functionData = EquipmentFunctionTypeData.Lookup[(int)account.CurrentEquipment.Function];
                        if ( functionData.OngoingConditionType1 == this.TypeData.Type
                            || functionData.OngoingConditionType2 == this.TypeData.Type )
                            matchingEquipmentEffectFound = true;
                    }
                }

                if ( !matchingEquipmentEffectFound )
                    isComplete = true;
            }
            #endregion Check for things that are only valid if there's an equipment effect present

            #region Special: RobotHackingEscape
            // The condition ends once the chunk's region leaves the RobotHackingEscape status.
            // Without a chunk or region it stays.
            if ( !isComplete
                && this.TypeData.Type == OngoingConditionType.IsOnRobotHackingEscape
                && AffectedEntity.CurrentChunk != null
                && AffectedEntity.CurrentChunk.Region != null ) {
                if ( AffectedEntity.CurrentChunk.Region.SpecialStatus != RegionSpecialStatus.RobotHackingEscape )
                    isComplete = true;
            }
            #endregion Special: RobotHackingEscape

            // With ShouldBeAppliedToAllTargetsOfRelatedSpell set, modifiers apply only to entities
            // hostile to the player team. Otherwise they apply to every entity with the condition.
            if ( !isComplete ) {
                if ( !TypeData.ShouldBeAppliedToAllTargetsOfRelatedSpell || AffectedEntity.GetIsHostileTo( AttackStance.IAmOnThePlayerTeam ) ) {
                    // The factor is 1 except for equipment-sourced conditions on player characters
                    // with equipment. There it is the equipment attribute's EffectivenessPercent,
                    // used as a straight multiplier, so a value of 1.5 turns a 20 into 30.
                    float prototypeMultiplierAdjustment = 1;
                    if ( this.TypeData.ComesFromEquipment
                        && AffectedEntity.PlayerCharacterInstanceSubData != null ) {
                        PlayerAccount account = AffectedEntity.GetAssociatedPlayerAccount();
                        if ( account != null && account.CurrentEquipment != null ) {
                            //I am not reading from account.CurrentEquipment.PrototypeMultiplierFromAttribute because that
                            //is only updated if you get variance on the value now, not on startup of the mission
                            prototypeMultiplierAdjustment = EquipmentAttributeTypeData.Lookup[(int)account.CurrentEquipment.Attribute].EffectivenessPercent;
                        }
                    }
                    if ( AffectedEntity.TypeData.Category == GameEntityCategory.Actor ) {
                        if ( TypeData.MovementSpeedModifierPercent != 0 ) {
                            // Uses OriginalPower from ProcessConditionAddedLogic, not the type's
                            // percent. A negative amount is capped at -80 for equipment and added,
                            // and the running total is then raised to the actor type's minimum.
                            // For example, a total of -30 plus -60 gives -90, which a minimum of
                            // -75 lifts to -75.
                            if ( OriginalPower > 0 )
                                AffectedEntity.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromOngoingConditions += Mathf.RoundToInt( OriginalPower * prototypeMultiplierAdjustment );
                            else if ( OriginalPower < 0 ) {
                                int scaledAmount = Mathf.RoundToInt( OriginalPower * prototypeMultiplierAdjustment );
                                if ( TypeData.ComesFromEquipment && scaledAmount < -80 )
                                    scaledAmount = -80;
                                AffectedEntity.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions += scaledAmount;
                                if ( AffectedEntity.TypeData.ActorSubData.MinimumNegativeMoveSpeedMultiplierPercentFromOngoingConditions
                                    > AffectedEntity.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions ) {
                                    AffectedEntity.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions
                                        = AffectedEntity.TypeData.ActorSubData.MinimumNegativeMoveSpeedMultiplierPercentFromOngoingConditions;
                                }
                            }
                        }
                    }

                    if ( AffectedEntity.CharacterInstanceSubData != null ) {
                        if ( TypeData.IncomingDamageModifierPercent != 0 ) {
                            // Equipment-sourced penalties are floored at -80 after scaling. A type
                            // value of -100 at a factor of 0.9 scales to -90 and is stored as -80.
                            int scaledAmount = Mathf.RoundToInt( TypeData.IncomingDamageModifierPercent * prototypeMultiplierAdjustment );
                            if ( TypeData.ComesFromEquipment && scaledAmount < -80 )
                                scaledAmount = -80;
                            AffectedEntity.CharacterInstanceSubData.TotalIncomingDamageModifierPercentFromOngoingConditions += scaledAmount;
                        }
                        if ( TypeData.JumpModifierPercent != 0 ) {
                            int scaledAmount = Mathf.RoundToInt( TypeData.JumpModifierPercent * prototypeMultiplierAdjustment );
                            if ( TypeData.ComesFromEquipment && scaledAmount < -80 )
                                scaledAmount = -80;
                            AffectedEntity.CharacterInstanceSubData.TotalJumpModifierPercentFromOngoingConditions += scaledAmount;
                        }
                        if ( TypeData.OutgoingDamageModifierPercent != 0 ) {
                            int scaledAmount = Mathf.RoundToInt( TypeData.OutgoingDamageModifierPercent * prototypeMultiplierAdjustment );
                            if ( TypeData.ComesFromEquipment && scaledAmount < -80 )
                                scaledAmount = -80;
                            AffectedEntity.CharacterInstanceSubData.TotalOutgoingDamageModifierPercentFromOngoingConditions += scaledAmount;
                        }
                        if ( TypeData.PrimaryAttackDamageModifierPercent != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalPrimaryAttackDamageModifierPercentFromOngoingConditions += Mathf.RoundToInt( TypeData.PrimaryAttackDamageModifierPercent * prototypeMultiplierAdjustment );
                        if ( TypeData.SecondaryAttackDamageModifierPercent != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalSecondaryAttackDamageModifierPercentFromOngoingConditions += Mathf.RoundToInt( TypeData.SecondaryAttackDamageModifierPercent * prototypeMultiplierAdjustment );
                        if ( TypeData.SpecialAttackDamageModifierPercent != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalSpecialAttackDamageModifierPercentFromOngoingConditions += Mathf.RoundToInt( TypeData.SpecialAttackDamageModifierPercent * prototypeMultiplierAdjustment );
                        if ( TypeData.AmmoAttackDamageModifierPercent != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalAmmoAttackDamageModifierPercentFromOngoingConditions += Mathf.RoundToInt( TypeData.AmmoAttackDamageModifierPercent * prototypeMultiplierAdjustment );
                        if ( TypeData.ExtraHealth != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalExtraHealth += Mathf.RoundToInt( TypeData.ExtraHealth * prototypeMultiplierAdjustment );
                        if ( TypeData.ExtraAmmo != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalExtraAmmo += Mathf.RoundToInt( TypeData.ExtraAmmo * prototypeMultiplierAdjustment );
                        if ( TypeData.ExtraConcentration != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalExtraConcentration += Mathf.RoundToInt( TypeData.ExtraConcentration * prototypeMultiplierAdjustment );
                        if ( TypeData.ShotSpeedModifierPercent != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalShotSpeedModifierPercentFromOngoingConditions += Mathf.RoundToInt( TypeData.ShotSpeedModifierPercent * prototypeMultiplierAdjustment );
                        if ( TypeData.PrimaryAttackShotSpeedModifierPercent != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalPrimaryAttackShotSpeedModifierPercentFromOngoingConditions += Mathf.RoundToInt( TypeData.PrimaryAttackShotSpeedModifierPercent * prototypeMultiplierAdjustment );
                        if ( TypeData.SecondaryAttackShotSpeedModifierPercent != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalSecondaryAttackShotSpeedModifierPercentFromOngoingConditions += Mathf.RoundToInt( TypeData.SecondaryAttackShotSpeedModifierPercent * prototypeMultiplierAdjustment );
                        if ( TypeData.ShotTimeToLiveModifierPercent != 0 ) {
                            int scaledAmount = Mathf.RoundToInt( TypeData.ShotTimeToLiveModifierPercent * prototypeMultiplierAdjustment );
                            if ( TypeData.ComesFromEquipment && scaledAmount < -80 )
                                scaledAmount = -80;
                            AffectedEntity.CharacterInstanceSubData.TotalShotTimeToLiveModifierPercentFromOngoingConditions += scaledAmount;
                        }
                        if ( TypeData.CooldownModifierPercent != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalCooldownModifierPercentFromOngoingConditions += Mathf.RoundToInt( TypeData.CooldownModifierPercent * prototypeMultiplierAdjustment );
                        if ( TypeData.FallingVelocityModifierPercent_FromGeneral != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions_FromGeneral += Mathf.RoundToInt( TypeData.FallingVelocityModifierPercent_FromGeneral * prototypeMultiplierAdjustment );
                        if ( TypeData.FallingVelocityModifierPercent_FromMission != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions_FromMission += Mathf.RoundToInt( TypeData.FallingVelocityModifierPercent_FromMission * prototypeMultiplierAdjustment );
                        if ( TypeData.CaliberModifierPercent != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalCaliberModifierPercentFromOngoingConditions += Mathf.RoundToInt( TypeData.CaliberModifierPercent * prototypeMultiplierAdjustment );
                        if ( TypeData.RecoilModifierPercent != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalRecoilModifierPercentFromOngoingConditions += Mathf.RoundToInt( TypeData.RecoilModifierPercent * prototypeMultiplierAdjustment );
                        if ( TypeData.SwimmingPenaltyReductionPercent != 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalSwimmingPenaltyReductionPercentFromOngoingConditions += Mathf.RoundToInt( TypeData.SwimmingPenaltyReductionPercent * prototypeMultiplierAdjustment );
                        if ( TypeData.MaxHealthModifierPercent != 0 ) {
                            int scaledAmount = Mathf.RoundToInt( TypeData.MaxHealthModifierPercent * prototypeMultiplierAdjustment );
                            if ( TypeData.ComesFromEquipment && scaledAmount < -80 )
                                scaledAmount = -80;
                            // After the equipment floor, any source is held at -95 or higher, so
                            // max health and max ammo never drop by 100 percent or more from one
                            // condition.
                            if ( scaledAmount < -95 ) //always capping it for sure
                                scaledAmount = -95;
                            AffectedEntity.CharacterInstanceSubData.TotalMaxHealthModifierPercentFromOngoingConditions += scaledAmount;
                        }
                        if ( TypeData.MaxAmmoModifierPercent != 0 ) {
                            int scaledAmount = Mathf.RoundToInt( TypeData.MaxAmmoModifierPercent * prototypeMultiplierAdjustment );
                            if ( TypeData.ComesFromEquipment && scaledAmount < -80 )
                                scaledAmount = -80;
                            if ( scaledAmount < -95 ) //always capping it for sure
                                scaledAmount = -95;
                            AffectedEntity.CharacterInstanceSubData.TotalMaxAmmoModifierPercentFromOngoingConditions += scaledAmount;
                        }
                        if ( TypeData.ExtraShots != 0 ) {
                            int scaledAmount = Mathf.RoundToInt( TypeData.ExtraShots * prototypeMultiplierAdjustment );
                            // Equipment-sourced extra shots are at least 1 after scaling. An
                            // ExtraShots of 1 at a factor of 0.4 rounds to 0 and becomes 1.
                            if ( TypeData.ComesFromEquipment && scaledAmount < 1 )
                                scaledAmount = 1;
                            AffectedEntity.CharacterInstanceSubData.TotalExtraShotsFromOngoingConditions += scaledAmount;
                        }
                        // These ability flags are only ever set to true here, never cleared.
                        if ( TypeData.MakesChararaterAbleToSeeMonstersOnMinimap )
                            AffectedEntity.CharacterInstanceSubData.IsAbleToSeeMonstersOnMinimapFromOngoingConditions = true;
                        if ( TypeData.MakesEntityAbleToPowerslide )
                            AffectedEntity.CharacterInstanceSubData.IsEntityAbleToPowerslideFromOngoingConditions = true;
                        if ( TypeData.MakesEntityAbleToMiniature )
                            AffectedEntity.CharacterInstanceSubData.IsEntityAbleToMiniatureFromOngoingConditions = true;
                        if ( TypeData.MakesEntityAbleToStormDash )
                            AffectedEntity.CharacterInstanceSubData.IsEntityAbleToStormDashFromOngoingConditions = true;
                        if ( TypeData.MakesEntityAbleToWaterDash )
                            AffectedEntity.CharacterInstanceSubData.IsEntityAbleToWaterDashFromOngoingConditions = true;
                        if ( TypeData.MakesEntityFloat )
                            AffectedEntity.CharacterInstanceSubData.IsEntityAFloaterFromOngoingConditions = true;
                        // Only positive added jumps are applied. Negative values are ignored
                        // rather than subtracted.
                        if ( TypeData.AddedNumberOfJumps > 0 )
                            AffectedEntity.CharacterInstanceSubData.TotalAddedJumpsFromOngoingConditions += Mathf.RoundToInt( TypeData.AddedNumberOfJumps * prototypeMultiplierAdjustment );
                    }
                    // The extra Y velocities are assigned, not added, so several of these
                    // conditions on one entity do not stack and the last one processed wins.
                    switch( this.TypeData.Type ) {
                        case OngoingConditionType.RideTheLightning:
                            if ( AffectedEntity.CharacterInstanceSubData != null )
                                AffectedEntity.CharacterInstanceSubData.CurrentExtraYVelocityFromOngoingConditions = -700;
                            break;
                        case OngoingConditionType.LightningRocket:
                        case OngoingConditionType.FeatherFlight:
                            if ( AffectedEntity.CharacterInstanceSubData != null )
                                AffectedEntity.CharacterInstanceSubData.CurrentExtraYVelocityFromOngoingConditions = -2100;
                            break;
                        case OngoingConditionType.Miniature:
                            if ( AffectedEntity.CharacterInstanceSubData != null
                                && AffectedEntity.TypeData.ActorSubData != null )
                                AffectedEntity.CharacterInstanceSubData.MaximumScaleSimFromOngoingConditions = AffectedEntity.TypeData.ActorSubData.ScaleToSizeDownToFromMiniature;

                            break;
                        // When the smash lands on solid ground, it queues one emit sized by how
                        // far Y exceeds AccumulatedMagnitude, in steps of 200, capped at 4 and
                        // queued only at 1 or more. Y 1000 with 350 gives 650 divided by 200,
                        // 3.25, which rounds to 3. The condition ends on landing even when nothing
                        // is queued.
                        case OngoingConditionType.ThornSmash:
                        case OngoingConditionType.RadiantSmash:
                            if ( AffectedEntity.ActorInstanceSubData != null
                                && AffectedEntity.ActorInstanceSubData.IsStandingOnSolidGround ) {
                                if ( AffectedEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayGenerateOngoingConditionPulsesForThisEntity() ) {
                                    if ( AffectedEntity.CurrentChunk != null ) {
                                        AbilityType abilityTypeToUse = AbilityType.None;
                                        switch( this.TypeData.Type ) {
                                            case OngoingConditionType.ThornSmash:
                                                abilityTypeToUse = AbilityType.ThornSmashEmit;
                                                break;
                                            case OngoingConditionType.RadiantSmash:
                                                abilityTypeToUse = AbilityType.RadiantSmashEmit;
                                                break;
                                        }
                                        if ( abilityTypeToUse != AbilityType.None ) {
                                            int numLevels = Mathf.RoundToInt( (AffectedEntity.CurrentLocation.Y - this.AccumulatedMagnitude ) / 200f );
                                            if ( numLevels >= 1 ) {
                                                if ( numLevels > 4 )
                                                    numLevels = 4;
                                                QueuedAbilityUse use = QueuedAbilityUse.Create( AffectedEntity.PrimaryKeyID, Ability.Create( abilityTypeToUse ) );
                                                use.Magnitude = numLevels;
                                                AffectedEntity.CurrentChunk.QueueAbilityUse( use );
                                            }
                                        }
                                    }
                                }
                                isComplete = true;
                            }
                            break;
                    }
                }
            }
            return !isComplete;
        }
        #region Extension
        /// <summary>
        /// Adds only the other condition's remaining seconds; every other field is left alone. For
        /// example, 2 seconds plus 3 gives 5. For charge types this also lowers the elapsed time
        /// used to pick the end level.
        /// </summary>
        public void ExtendDurationWith( OngoingCondition OtherCondition ) {
            this.SecondsRemaining += OtherCondition.SecondsRemaining;
        }
        #endregion Extension
    }
}
