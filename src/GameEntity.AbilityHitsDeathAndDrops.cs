using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Permissions;
using UnityEngine;
using System.Xml.Serialization;

public partial class GameEntity
{
    /// <summary>
    /// AffectedWeakspotIndex below zero means no weakspot was hit. A nonzero OverrideBaseDamage
    /// replaces the computed base strength. Result decides whether this call calculates the outcome
    /// or replays one that is already recorded.
    /// </summary>
    public void ProcessBeingSubjectToStandardAbility(Ability Ability, GameEntity EntityUsingAbility, bool WasThisEntityAlreadyDeadBeforeAbility, int AffectedWeakspotIndex, int OverrideBaseDamage, StaminaChangeType StaminaChangeType, AbilityUseResult Result)
    {
        // Scan hits never deal damage. Every other base type goes through the damage path in the
        // default case.
        switch (Ability.TypeData.BaseType)
        {
            case AbilityType.ScanHit:

                // Only actors with a MonsterScale of Minor or larger react to a scan. Scanning any
                // other entity does nothing.
                if ( TypeData.ActorSubData != null && TypeData.ActorSubData.MonsterScale >= MonsterScale.Minor )
                {
                    
                    // The first scan of a FinalType is recorded through StatisticSet and shown in
                    // green text. Later scans of that type show yellow text instead.
                    if ( !World.Instance.GetHasMonsterTypeEverBeenScanned( TypeData.FinalType ) )
                    {
                        StatisticSet.RecordScan( TypeData.FinalType );
                        CreateFloatingTextForMinorEvent( Language.Current.GetValue( "ScanHit_NewlyScannedEnemy" ), ColorMath.LightGreen, 12f, 3f );
                    }
                        
                    else
                        CreateFloatingTextForMinorEvent( Language.Current.GetValue( "ScanHit_AlreadyScannedEnemy" ), ColorMath.LightYellow, 14f, 2.5f );
                }
                
                break;
            
            default:
                // Entities that cannot be destroyed skip everything below, including the death
                // check.
                if (TypeData.CanBeDestroyed) 
                {
                    Weakspot AffectedWeakspot = null;
                    // The index is used only for actors and only when it lies inside the Weakspots
                    // list. An out-of-range index is treated as no weakspot rather than an error.
                    if ( AffectedWeakspotIndex >= 0 && TypeData.Category == GameEntityCategory.Actor )
                        if ( AffectedWeakspotIndex < TypeData.ActorSubData.Weakspots.Count )
                            AffectedWeakspot = TypeData.ActorSubData.Weakspots[AffectedWeakspotIndex]; //reference out, as we may destroy it

                    //if there is a weakspot, but it is only specific to an element, and then the element does not match...  then don't use the weakspot
                    if ( AffectedWeakspot != null )
                        if ( AffectedWeakspot.TypeData.TriggeredByElement != MagicElement.None
                             && Ability.TypeData.Element != AffectedWeakspot.TypeData.TriggeredByElement )
                            AffectedWeakspot = null;
            
                    // Only MonsterMeleeHitVampiric sets this flag. The attacker is later healed by
                    // exactly the stamina the target lost.
                    bool IsAttackingWithVampiricHealingAttack = false;
                    switch ( Ability.TypeData.BaseType )
                        {case AbilityType.MonsterMeleeHitVampiric: IsAttackingWithVampiricHealingAttack = true;break;}
                    // Looks up the entity that created the attacker in this chunk. It stays null
                    // when there is no creator id, no chunk, or no match. It is used to attribute
                    // hits to players and to route shield messages, interjections and weakspot
                    // counters.
                    GameEntity ParentOfEntityUsingAbility = null;
                    if ( EntityUsingAbility != null && EntityUsingAbility.CreatedByEntityWithID >= 0 && CurrentChunk != null )
                        ParentOfEntityUsingAbility = CurrentChunk.GetEntityByPrimaryKeyID( EntityUsingAbility.CreatedByEntityWithID );

                    // Both branches below assign all of these outputs before the shared code after
                    // them reads any of them.
                    float DamageOrHealingDoneToTarget;
                    bool ReflectedNonZeroDamage;
                    bool WasCriticalHit;
                    bool WasDamageBlockedByRecentlyHitInvincibility;
                    bool DidDamageCauseRecentlyHitInvincibility;
                    // Only the generating process calculates. Its outcome is written into Result
                    // for other processes to replay.
                    if ( Result.IsBeingGeneratedByThisProcess )
                    {

                        // The stamina before the hit is kept so the real change can be measured
                        // after AddToStamina, rather than trusting the requested amount.
                        float RawCurrentStamina = CurrentStaminaOfEntityOfRelevanceForDamage;
                        //don't bother to do anything if the entity is already dead
                        if (RawCurrentStamina <= 0) return;
                        //adjust the damage
                        float FinalDamageBeforeReductions = 0;
                        // Base damage comes from the first available source: the override, then
                        // the attacker's strength, then the chunk's enemy strength, and finally
                        // the world scaling factor times 10.
                        if (OverrideBaseDamage != 0)
                            FinalDamageBeforeReductions = OverrideBaseDamage;
                        else if (EntityUsingAbility != null)
                            FinalDamageBeforeReductions = Ability.TypeData.GetEffectiveAttackStrengthForEntity(EntityUsingAbility, EntityUsingAbility.PrimaryKeyID == PrimaryKeyID, Ability.Modifiers);
                        else if (CurrentChunk != null)
                            FinalDamageBeforeReductions = Ability.TypeData.GetEffectiveEnemyAttackStrengthForChunk(CurrentChunk);
                        else
                            FinalDamageBeforeReductions = World.Instance.GetWorldTurnScalingFactorForEnemyStrength(null, false) * 10;
                        // Flooring at 0.01 means a zero or negative base can never turn into
                        // healing at this stage.
                        if (FinalDamageBeforeReductions < 0.01f) FinalDamageBeforeReductions = 0.01f;
                        //then take concentration into account, if applicable
                        if (EntityUsingAbility != null && EntityUsingAbility.ActorInstanceSubData != null)
                        {
                            // Each point of concentration adds 35 percent. For example, a bonus of
                            // 2 gives a multiplier of 1.7, so a base of 10 becomes 17.
                            if (EntityUsingAbility.ActorInstanceSubData.ConcentrationBonusToThisSpell > 0)
                            {
                                float Multiplier = 1 + (EntityUsingAbility.ActorInstanceSubData.ConcentrationBonusToThisSpell * 0.35f);
                                FinalDamageBeforeReductions *= Multiplier;
                            }
                        }
                        // A base of exactly 0.01 skips the reductions.
                        // CalculateEffectiveIncomingDamage may return a negative value, which
                        // means healing. Either sign is kept at a magnitude of at least 0.01 so a
                        // tiny result never collapses to zero.
                        if (FinalDamageBeforeReductions > 0.01f)
                        {
                            FinalDamageBeforeReductions = CalculateEffectiveIncomingDamage(FinalDamageBeforeReductions);
                            if (FinalDamageBeforeReductions >= 0)
                            {
                                if (FinalDamageBeforeReductions < 0.01f)
                                    FinalDamageBeforeReductions = 0.01f;
                            }
                            else {
                                if (FinalDamageBeforeReductions > -0.01f)
                                    FinalDamageBeforeReductions = -0.01f;
                            }
                        }

                        //even if this is healing, we may be striking a weakspot -- and may reduce it to 0

                        if ( AffectedWeakspot != null )
                        {
                            // A multiplier below 100 reduces damage. Attackers whose actor data
                            // has CutsThroughDamageReductionWeakspots skip that reduction, and the
                            // weakspot is then dropped entirely, so it also fires no triggers.
                            // Otherwise the multiplier is applied: 150 gives 1.5 times the damage,
                            // and 0 gives none.
                            bool ShouldCompletelyIgnoreWeakspot = false;
                            if (AffectedWeakspot.TypeData.DamageMultiplierTimes100 != 100)
                            {
                                if (AffectedWeakspot.TypeData.DamageMultiplierTimes100 < 100
                                    && EntityUsingAbility != null && EntityUsingAbility.TypeData.ActorSubData != null
                                        && EntityUsingAbility.TypeData.ActorSubData.CutsThroughDamageReductionWeakspots )
                                    ShouldCompletelyIgnoreWeakspot = true;
                                else
                                    FinalDamageBeforeReductions *= (AffectedWeakspot.TypeData.DamageMultiplierTimes100 / 100.0f);
                            }

                            // This case only informs the local player through the creator entity.
                            // The change to the damage itself comes from the multiplier above.
                            switch ( AffectedWeakspot.TypeData.Type )
                            {
                                case WeakspotType.ReduceDamageToZero:
                                    if ( !ShouldCompletelyIgnoreWeakspot && TypeData.ActorSubData != null && ParentOfEntityUsingAbility != null )
                                        TellLocalPlayerAboutBlockedByShieldingWeakspot(ParentOfEntityUsingAbility);                                        
                                    break;
                            }

                            //we are ignoring this weakspot, Eg Overlord Slayer will ignore damage reductions
                            if ( ShouldCompletelyIgnoreWeakspot )
                                AffectedWeakspot = null;
                        }

                        //invincibility judging, as well as basic stuff for zero damage and the like
                        if ( ActorInstanceSubData != null && ActorInstanceSubData.IsInvincibleThisFrame )
                            FinalDamageBeforeReductions = 0;                                
                        //allow for crits now                                                       
                        if ( FinalDamageBeforeReductions > 0.01f )
                        {
                            // Crit chance comes from the attacker's ProjectileModifiers and falls
                            // back to the ability's own modifiers when that sum is zero. Next(0,
                            // 100) gives 0 to 99, so a chance of 25 succeeds on 25 of the 100
                            // outcomes. A crit doubles the damage. Healing and near-zero damage
                            // never crit.
                            int CritChance = 0;
                            if ( EntityUsingAbility != null && EntityUsingAbility.ActorInstanceSubData != null )
                                CritChance = OngoingConditionTypeData.GetTotalCriticalHitChanceModifierFromModifierList( EntityUsingAbility.ActorInstanceSubData.ProjectileModifiers );
                            if ( CritChance == 0 )
                                CritChance = OngoingConditionTypeData.GetTotalCriticalHitChanceModifierFromModifierList( Ability.Modifiers );

                            if ( CritChance > 0 && Configuration.PermanentRandom.Next( 0, 100 ) < CritChance )
                            {
                                WasCriticalHit = true;
                                FinalDamageBeforeReductions *= 2;
                            }                                                        
                            else
                                WasCriticalHit = false;
                        }
                        else
                            WasCriticalHit = false;

                                                
                        GameEntityTypeData BaseData = GetBaseTypeData();
                        float FinalDamage = FinalDamageBeforeReductions;
                        // If the target has ReflectsDamage_Mission, the full damage is queued as
                        // MonsterReflectDamage against the entity of every player present in this
                        // chunk, and the target itself takes nothing. ReflectedNonZeroDamage is
                        // set even when no player qualified.
                        if (FinalDamage > 0 && GetHasCondition( OngoingConditionType.ReflectsDamage_Mission ) && CurrentChunk != null)
                        {
                            for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
                            {
                                PlayerAccount Player = World.Instance.AllPlayerAccounts[i];
                                if (Player.CurrentlyControlledEntity != null
                                    && Player.CurrentlyControlledEntity.CurrentChunk == CurrentChunk
                                    && !Player.CurrentlyControlledEntity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                                {
                                    QueuedAbilityUse Reflect = QueuedAbilityUse.Create(-1, Player.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.MonsterReflectDamage));
                                    Reflect.FloatMagnitude = FinalDamage;
                                    CurrentChunk.QueueAbilityUse(Reflect);
                                    
                                }
                            }
                            ReflectedNonZeroDamage = true;
                            FinalDamageBeforeReductions = 0;
                            FinalDamage = 0;
                        }
                        else
                            ReflectedNonZeroDamage = false;
                        

                        // Player characters use a post-hit invincibility timer, but only for
                        // NormalEnemyAtack changes above 5 damage. Other entities instead block
                        // repeat hits that share the attacker's CreatedByOriginalMessageID.
                        WasDamageBlockedByRecentlyHitInvincibility = false;
                        DidDamageCauseRecentlyHitInvincibility = false;
                        if ( PlayerCharacterInstanceSubData != null )
                        {
                            bool DamageHasSpecificTimeRequirements = false;
                            switch ( StaminaChangeType )
                            {
                                case StaminaChangeType.NormalEnemyAtack:
                                        DamageHasSpecificTimeRequirements = true;
                                        break;
                            }
                            if ( FinalDamage > 5 && DamageHasSpecificTimeRequirements ) //avoid on AOE stuff
                            {
                                // While the timer runs, the hit is dropped and reported as
                                // blocked. Otherwise this hit starts the timer.
                                if ( PlayerCharacterInstanceSubData.RemainingSecondsOfPostDamageInvincibility > 0 )
                                {
                                    FinalDamage = 0;
                                    FinalDamageBeforeReductions = 0;
                                    WasDamageBlockedByRecentlyHitInvincibility = true;
                                }
                                else
                                {
                                    PlayerCharacterInstanceSubData.RemainingSecondsOfPostDamageInvincibility = World.Instance.InvincibilityTime;
                                    DidDamageCauseRecentlyHitInvincibility = true;
                                }
                            }
                        }
                        else if ( EntityUsingAbility != null && EntityUsingAbility.CreatedByOriginalMessageID != -1 )
                        {
                            // The list is created on first use. A second hit carrying the same
                            // message id deals nothing and is reported as blocked.
                            if ( HasAlreadyBeenHitByProjectileMessageIDs == null || !HasAlreadyBeenHitByProjectileMessageIDs.Contains( EntityUsingAbility.CreatedByOriginalMessageID ) )
                            {
                                if ( HasAlreadyBeenHitByProjectileMessageIDs == null )
                                    HasAlreadyBeenHitByProjectileMessageIDs = new List<long>();
                                HasAlreadyBeenHitByProjectileMessageIDs.Add( EntityUsingAbility.CreatedByOriginalMessageID );
                            }
                            else
                            {
                                FinalDamage = 0;
                                FinalDamageBeforeReductions = 0;
                                //so that we don't frech ourselves endlessly with reflect damage, and the like
                                WasDamageBlockedByRecentlyHitInvincibility = true; 
                            }
                        }


                        // Hitting an invincible WindstormGenerator queues a text interjection for
                        // the player-linked attacker. If the attacker is not player-linked, the
                        // interjection goes to the player-linked creator of that attacker.
                        if ( TypeData.BaseTypeIgnoringElite == GameEntityType.WindstormGenerator && IsInvincible )
                        {
                            GameEntity HittingEntity = null;
                            if ( EntityUsingAbility != null && EntityUsingAbility.GetAssociatedPlayerAccount() != null )
                                HittingEntity = EntityUsingAbility;
                            else if ( ParentOfEntityUsingAbility != null && ParentOfEntityUsingAbility.GetAssociatedPlayerAccount() != null )
                                HittingEntity = ParentOfEntityUsingAbility;
                            if ( HittingEntity != null )
                            {
                                if ( Result.IsBeingGeneratedByThisProcess )
                                {
                                    QueuedAbilityUse Interjection = QueuedAbilityUse.Create( HittingEntity.PrimaryKeyID, Ability.Create( AbilityType.StartTextInterjection ) );
                                    Interjection.TextInterjectionType = TextInterjectionType.AttackedAnInvincibleWindstormGenerator;
                                    Game.Instance.QueueAbilityUse( Interjection );
                                }
                            }
                        }
                        
                        //reduce stats now

                        
                        AddToStamina( -FinalDamage, StaminaChangeType );
                        // The change is measured from the stamina actually lost, so any limit
                        // applied inside AddToStamina is reflected. A positive value means damage
                        // and a negative value means healing. For example, 30 before and 10 after
                        // gives 20.
                        DamageOrHealingDoneToTarget = RawCurrentStamina - CurrentStaminaOfEntityOfRelevanceForDamage;
                        if ( IsAttackingWithVampiricHealingAttack && EntityUsingAbility != null )
                            EntityUsingAbility.AddToStamina( DamageOrHealingDoneToTarget, StaminaChangeType.Healing );

                        // Records the amount, the flags, whether stamina ended at or below zero,
                        // and whether no stamina is missing. The replaying processes use these.
                        Result.RecordDamageDoneToTarget( DamageOrHealingDoneToTarget, CurrentStamina <= 0, GetLostStamina() <= 0, ReflectedNonZeroDamage, WasCriticalHit, WasDamageBlockedByRecentlyHitInvincibility, DidDamageCauseRecentlyHitInvincibility );

                        // Any change or reflection caused by a player character, or by an entity a
                        // player character created, marks this entity as damaged by a player.
                        if ( DamageOrHealingDoneToTarget != 0 || ReflectedNonZeroDamage )
                        {
                            if ((EntityUsingAbility != null && EntityUsingAbility.PlayerCharacterInstanceSubData != null)
                                    || (ParentOfEntityUsingAbility != null && ParentOfEntityUsingAbility.PlayerCharacterInstanceSubData != null) )
                                HasBeenDamagedByAnyPlayerSim = true;
                        }

                        
                        //special spawning stuff when certain entities are hit
                        if ( DamageOrHealingDoneToTarget > 0 && CurrentChunk != null )
                        {
                            // Each damaging hit on a LevelUpTotem or an OblivionCrystalMass queues
                            // one chunk-wide monster-spawning ability.
                            switch ( TypeData.BaseTypeIgnoringElite )
                            {
                                case GameEntityType.LevelUpTotem:                                    
                                    CurrentChunk.QueueAbilityUse( QueuedAbilityUse.Create( -1, Ability.Create( AbilityType.DoLevelUpTotemHitChunkMonsterSpawning ) ) );
                                    break;
                                case GameEntityType.OblivionCrystalMass:                                    
                                    CurrentChunk.QueueAbilityUse( QueuedAbilityUse.Create( -1, Ability.Create( AbilityType.DoOblivionCrystalMassHitChunkMonsterSpawning ) ) );
                                    break;
                            }                            
                        }
                    }
                    else
                    {
                        // Replay path: the recorded amount and flags are taken as they are, and
                        // nothing is recalculated.
                        RecordedDamageConsequence Consequence = Result.GetRecordedDamageConsequence();
                        //bring data over from the other
                        ReflectedNonZeroDamage = Consequence.ReflectedNonZeroDamage;
                        WasCriticalHit = Consequence.WasCriticalHit;
                        WasDamageBlockedByRecentlyHitInvincibility = Consequence.WasDamageBlockedByRecentlyHitInvincibility;
                        DidDamageCauseRecentlyHitInvincibility = Consequence.DidDamageCauseRecentlyHitInvincibility;

                        DamageOrHealingDoneToTarget = Consequence.DamageOrHealingDoneToTarget;

                        //then just apply the damage for the calcs, period
                        FromChunkOwner_AddToStamina( -DamageOrHealingDoneToTarget, StaminaChangeType );
                        if ( IsAttackingWithVampiricHealingAttack && EntityUsingAbility != null )
                            EntityUsingAbility.FromChunkOwner_AddToStamina( DamageOrHealingDoneToTarget, StaminaChangeType.Healing );

                        if ( DamageOrHealingDoneToTarget != 0 || ReflectedNonZeroDamage )
                        {
                            if ((EntityUsingAbility != null && EntityUsingAbility.PlayerCharacterInstanceSubData != null)
                                    || (ParentOfEntityUsingAbility != null && ParentOfEntityUsingAbility.PlayerCharacterInstanceSubData != null) )
                                HasBeenDamagedByAnyPlayerSim = true;
                        }

                        //various other checks that could actually mess things up if run simulates ... we need to make sure the other side ALSO triggered it
                        if ( Consequence.TargetHadLessThanOrEqualToZeroHealthAfterChange )
                            SetStaminaToZero();
                        // Forcing exact zero or full stamina from the recorded flags makes this
                        // copy's end state match the generating side's, even if the replayed
                        // amount would leave it slightly different.
                        if ( Consequence.TargetHadMaxHealthAfterChange )
                            SetStaminaToTrueMax();
                    }
                    // On-hit conditions apply for any nonzero change, healing included. They use
                    // the ability's modifiers plus the attacker's ProjectileModifiers when the
                    // attacker is an actor.
                    if ( DamageOrHealingDoneToTarget != 0 )
                    {                        
                        {
                            List<OngoingConditionType> AttackerOnGoingConditions = null;
                            if ( EntityUsingAbility != null && EntityUsingAbility.ActorInstanceSubData != null )
                                AttackerOnGoingConditions = EntityUsingAbility.ActorInstanceSubData.ProjectileModifiers;
                            Ability.TypeData.ApplyOnHitConditionsToTarget( this, Ability.Modifiers, AttackerOnGoingConditions, null );
                        }
                        

                        //stuff that should only happen if there is damage rather than healing
                        if ( DamageOrHealingDoneToTarget > 0 )
                        {
                            // Monsters larger than Normal scale get their configured
                            // freeze-and-shake time after each damaging hit.
                            if ( TypeData.ActorSubData != null && TypeData.ActorSubData.MonsterScale > MonsterScale.Normal )
                            {
                                RemainingFreezeAndShakeTime = TypeData.ActorSubData.AmountOfFreezeAndShakeTime;
                            }                            

                            // A character whose untransformed type differs from its current type
                            // has been transformed. Damage queues UntransformPlayer, but only from
                            // a process allowed to request abilities for it, and only when the
                            // entity is in a chunk.
                            if (CharacterInstanceSubData != null && CharacterInstanceSubData.TypeAsUntransformedCharacter != GameEntityType.None
                                && CharacterInstanceSubData.TypeAsUntransformedCharacter != TypeData.FinalType)
                            {
                                if (EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesForThisEntity(GetRoleOfThisProcessInSimulatingThisEntity()))
                                {
                                    if (CurrentChunk != null)
                                    {
                                        QueuedAbilityUse UntransformPlayer = QueuedAbilityUse.Create( PrimaryKeyID, Ability.Create( AbilityType.UntransformPlayer ) );                                        
                                        CurrentChunk.QueueAbilityUse(UntransformPlayer);
                                    }
                                }
                            }

                            if ( PlayerCharacterInstanceSubData != null )
                            {
                                //when taking damage, equipment takes stress
                                PlayerAccount Player = GetAssociatedPlayerAccount();
                                if ( Player != null && Player.CurrentEquipment != null)
                                {
                                    // Damage accumulates as equipment stress, and each full 100
                                    // costs one Sturdiness. For example, 40 accumulated plus 250
                                    // damage makes 290, which costs 2 Sturdiness and leaves 90.
                                    Player.CurrentEquipment.CurrentDamageAccumulated += DamageOrHealingDoneToTarget;
                                    while( Player.CurrentEquipment.CurrentDamageAccumulated >= 100 )
                                    {
                                        Player.CurrentEquipment.Sturdiness--;
                                        Player.CurrentEquipment.CurrentDamageAccumulated -= 100;
                                    }
                                    if(Player.CurrentEquipment.CurrentDamageAccumulated < 0)
                                        Player.CurrentEquipment.CurrentDamageAccumulated = 0;
                                    // LoseEquipment is queued on every damaging hit while
                                    // Sturdiness is at or below zero, and only by a process
                                    // allowed to request abilities.
                                    if(Player.CurrentEquipment.Sturdiness <= 0)
                                    {
                                        if (EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesForThisEntity(GetRoleOfThisProcessInSimulatingThisEntity()))
                                        {
                                            QueuedAbilityUse LoseEquipment = QueuedAbilityUse.Create( PrimaryKeyID, Ability.Create( AbilityType.LoseEquipment ) );
                                            Game.Instance.QueueAbilityUse( LoseEquipment );
                                        }
                                    }
                                }
                            }

                        }
                    }

                    // Runs on both paths with the measured amount. The weakspot is null here if it
                    // was out of range, filtered by element, or ignored.
                    TriggerSpellHitOnWeakspot( AffectedWeakspot, EntityUsingAbility, DamageOrHealingDoneToTarget );
                    
                    // Sets the timer again so a replaying process also starts it from the recorded
                    // flag.
                    if ( DidDamageCauseRecentlyHitInvincibility && PlayerCharacterInstanceSubData != null )
                        PlayerCharacterInstanceSubData.RemainingSecondsOfPostDamageInvincibility = World.Instance.InvincibilityTime;                        

                    // Crit text and hit sounds are client-only. The sound plays only when this
                    // entity is the local player's own character.
                    if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && WasCriticalHit )
                    {
                        CreateFloatingTextForMinorEvent( Language.Current.GetValue( "TookCriticalHit" ), ColorMath.Orange, 10, 2, 20 );
                    }

                    if ( TypeData.ActorSubData != null && PlayerCharacterInstanceSubData != null
                        && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == this )
                    {
                        if ( TypeData.ActorSubData.HitDamageSoundEffects != null )
                        {
                            // Next(0, Length) picks any entry of the sound list with equal chance.
                            string SoundEffect = TypeData.ActorSubData.HitDamageSoundEffects[Configuration.PermanentRandom.Next(0, TypeData.ActorSubData.HitDamageSoundEffects.Length)];
                            Game.Instance.PlayInstantSound( SoundEffect, SoundType.GeneralSound, false );
                        }
                            
                    }                               
                    // The death check runs last, after the stamina and condition changes above.
                    ProcessPotentialDeathAfterBeingSubjectToAbility( EntityUsingAbility );
                }
                break;
        }
    }

    /// <summary>
    /// Resolves the index by the same range rules as the main handler, but without the element
    /// filter, and then delegates to the weakspot overload.
    /// </summary>
    public void TriggerSpellHitOnWeakspot( int affectedWeakspotIndex, GameEntity Attacker, float damageDone )
    {
        Weakspot AffectedWeakspot = null;
        if ( affectedWeakspotIndex >= 0 && TypeData.Category == GameEntityCategory.Actor )
            if ( affectedWeakspotIndex < TypeData.ActorSubData.Weakspots.Count )
                AffectedWeakspot = TypeData.ActorSubData.Weakspots[affectedWeakspotIndex];
        TriggerSpellHitOnWeakspot( AffectedWeakspot, Attacker, damageDone );
    }

    /// <summary>
    /// A null weakspot does nothing. Otherwise it applies the weakspot's condition, may fire an
    /// ability, and always shows hit text.
    /// </summary>
    public void TriggerSpellHitOnWeakspot( Weakspot affectedWeakspot, GameEntity Attacker, float damageDone )
    {
        if ( affectedWeakspot != null )
        {
            {
                GameEntity ParentOfEntityUsingAbility = null;
                if ( Attacker != null && Attacker.CreatedByEntityWithID >= 0 && CurrentChunk != null )
                    ParentOfEntityUsingAbility = CurrentChunk.GetEntityByPrimaryKeyID( Attacker.CreatedByEntityWithID );
            


                if ( affectedWeakspot.TypeData.OngoingConditionTypeToApply != OngoingConditionType.None )
                {
                    OngoingCondition ConditionToApply = OngoingCondition.Create( affectedWeakspot.TypeData.OngoingConditionTypeToApply );
                    // The condition goes to ParentEntity only when the weakspot asks for that and
                    // a parent exists. Otherwise it lands on this entity.
                    if ( affectedWeakspot.TypeData.ApplyOngoingConditionToParentEntityInsteadOfSelf && ParentEntity != null )
                        ParentEntity.AddOngoingCondition( ConditionToApply );
                    else
                        AddOngoingCondition( ConditionToApply );
                }

                AbilityType AbilityToUse = affectedWeakspot.TypeData.AbilityToUseWhenDamaged;
                switch ( affectedWeakspot.TypeData.Type )
                {
                    // Counterattack weakspots replace AbilityToUseWhenDamaged with the actor's
                    // counterattack type. If that type is None, a log line is written and nothing
                    // fires.
                    case WeakspotType.TriggerCounterAttack:
                        AbilityToUse = TypeData.ActorSubData.CounterattackAbilityType;
                        if ( TypeData.ActorSubData.CounterattackAbilityType == AbilityType.None )
                            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "No counter-attack ability defined for " + TypeData.FinalType, Verbosity.Displayed );
                        break;
                }

                // Abilities fire only on positive damage and never on a multiplayer client.
                if ( AbilityToUse != AbilityType.None && Game.Instance.ProcessMode != ProcessMode.MultiplayerClient && damageDone > 0 )
                {
                    // When the attacker has a creator, this entity uses the ability directly
                    // against that creator. Otherwise the ability is queued in the chunk with
                    // Magnitude set to the damage rounded up, so 12.3 gives 13.
                    if ( ParentOfEntityUsingAbility != null )                        
                        TryToUseAbility( Ability.Create( AbilityToUse ), ParentOfEntityUsingAbility );
                    else
                    {
                        QueuedAbilityUse Counter = QueuedAbilityUse.Create(PrimaryKeyID, Ability.Create(AbilityToUse));
                        Counter.Magnitude = Mathf.CeilToInt( damageDone );
                        CurrentChunk.QueueAbilityUse(Counter);
                    }
                }

                affectedWeakspot.CreateFloatingTextForHit(this);
            }
        }
    }

    /// <summary>
    /// Returns 10000 when no player qualifies. Players in another chunk, invincible this frame, or
    /// counted as absent for targeting are skipped. Distances are approximate.
    /// </summary>
    public int FindNearestPlayerDistance()
    {
        int NearestDistance = 10000;
        for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
        {
            PlayerAccount Account = World.Instance.AllPlayerAccounts[i];
            if ( Account == null ) continue;
            GameEntity ControlledEntity = Account.CurrentlyControlledEntity;
            if ( ControlledEntity == null ) continue;
            if ( ControlledEntity.CurrentChunk != CurrentChunk ) continue;
            if ( ControlledEntity.ActorInstanceSubData.IsInvincibleThisFrame ) continue;
            if ( ControlledEntity.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForTargeting) ) continue;
            int Distance = Mat.ApproxDistanceBetweenPointsFast( this.CurrentLocation, ControlledEntity.CurrentLocation );
            if (Distance < NearestDistance)
                NearestDistance = Distance;
        }
        return NearestDistance;
    }

    /// <summary>
    /// Follows the creator chain starting from this entity's direct creator and takes at most five
    /// further steps. If a link cannot be found, the walk stays on the last entity found. It
    /// returns null only when the direct creator is missing.
    /// </summary>
    public GameEntity FindOldestCreator()
    {
        GameEntity Result = null;
        if (this != null && CreatedByEntityWithID >= 0 && CurrentChunk != null)
            Result = CurrentChunk.GetEntityByPrimaryKeyID(CreatedByEntityWithID);

        GameEntity TempEntity = Result;
        int SafetyCounter = 0;
        while (TempEntity != null
                && TempEntity.CreatedByEntityWithID >= 0
                && CurrentChunk != null
                && SafetyCounter < 5)
        {
            GameEntity NewTempEntity = CurrentChunk.GetEntityByPrimaryKeyID(TempEntity.CreatedByEntityWithID);
            if (NewTempEntity != null)
                TempEntity = NewTempEntity;
            SafetyCounter++;
        }

        return TempEntity;
    }

    /// <summary>
    /// Shows the popup on the top of the creator chain only if that is a player character and at
    /// least 12 seconds have passed since its last popup. The key is MessageBase plus a random
    /// index from 0 to MaxIndexInclusive inclusive. With a maximum of 2, that gives one of three
    /// suffixes.
    /// </summary>
    public void DoGravitationalPopupOnCreatorIfPCreatorPlayer(string MessageBase, int MaxIndexInclusive)
    {
        GameEntity TempEntity = FindOldestCreator();

        if (TempEntity != null
                && TempEntity.PlayerCharacterInstanceSubData != null
                && TempEntity.PlayerCharacterInstanceSubData.AmountOfTimeSinceLastGravitationalPopup >= 12f)
        {
            TempEntity.PlayerCharacterInstanceSubData.AmountOfTimeSinceLastGravitationalPopup = 0;
            TempEntity.CreateFloatingTextForMinorEvent(Language.Current.GetValue(MessageBase + Configuration.PermanentRandom.NextInclus(0, MaxIndexInclusive)), ColorMath.LightYellow, 12f, 3f, 20);
        }
    }

    public void ProcessPotentialDeathAfterBeingSubjectToAbility( GameEntity EntityUsingAbility )
    {
        // Entities that pass health changes to their parent leave the death decision to that
        // parent.
        if ( TypeData.PassesAllHealthChangesToParentEntity && ParentEntity != null )
        {
            ParentEntity.ProcessPotentialDeathAfterBeingSubjectToAbility( EntityUsingAbility );
        }
        else
        {

            // Death needs both stamina at or below zero and at least one completed
            // ongoing-conditions check. Sounds and effects are skipped on a multiplayer server,
            // but removal runs on every process.
            if (CurrentStamina <= 0 && hasEverRunOngoingConditionsCheck)
            {
                if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
                {
                    // Hits from spawned entities are credited to their creator when that creator
                    // is still in the chunk.
                    GameEntity RealEntityUsingAbility = EntityUsingAbility;
                    if (EntityUsingAbility != null && EntityUsingAbility.CreatedByEntityWithID >= 0
                            && CurrentChunk.GameEntitiesByID.ContainsKey(EntityUsingAbility.CreatedByEntityWithID))
                        RealEntityUsingAbility = CurrentChunk.GameEntitiesByID[EntityUsingAbility.CreatedByEntityWithID];

                    // Death sounds play only for scaled monsters killed by an actor that passes
                    // GetCanBeNPC and GetShouldPlaySounds.
                    if ( TypeData.ActorSubData != null && TypeData.ActorSubData.MonsterScale > MonsterScale.None
                        && RealEntityUsingAbility != null && RealEntityUsingAbility.TypeData.ActorSubData != null
                        && RealEntityUsingAbility.TypeData.ActorSubData.GetCanBeNPC(true, true, false)
                        && RealEntityUsingAbility.GetShouldPlaySounds(false, true) )
                    {
                        NonSimEffect TempExplosionEffect;
                        // Overlords get a spell sound and a teleport effect, except the final
                        // Demonaica fight, which only plays an explosion. A henchman gets the
                        // teleport effect when GetFirstBossInChunk finds a boss; otherwise it gets
                        // the normal kill sound.
                        switch (TypeData.CollisionProfile.BossType)
                        {
                            case BossType.OverlordWithHealthBar:
                            case BossType.OverlordInvincible:
                                switch (TypeData.FinalType)
                                {
                                    case GameEntityType.OverlordDemonaicaThirdFinalFight:
                                        Game.Instance.PlaySound("Explosion", SoundType.GeneralSound);
                                        break;
                                    default:
                                        Game.Instance.PlaySound("ForestSpell1", SoundType.GeneralSound);
                                        TempExplosionEffect = NonSimEffect.Create(NonSimEffectType.Teleport, 64, this.CurrentLocation, 0, 0, 0, 0, ColorMath.White, 40, false, ShaderType.Normal, false, false, 1);
                                        TempExplosionEffect.PositionedRelativeToEntity = this;
                                        CurrentChunk.NonSimEffectsPreCentral.Add(TempExplosionEffect);
                                        break;
                                }                                
                                break;
                            case BossType.Henchman:
                                if (CurrentChunk.GetFirstBossInChunk(this, AbsenteeType.FullSimulationChecking) != null)
                                {
                                    Game.Instance.PlaySound("ForestSpell1", SoundType.GeneralSound);
                                    TempExplosionEffect = NonSimEffect.Create(NonSimEffectType.Teleport, 64, this.CurrentLocation, 0, 0, 0, 0, ColorMath.White, 40, false, ShaderType.Normal, false, false, 1);
                                    TempExplosionEffect.PositionedRelativeToEntity = this;
                                    CurrentChunk.NonSimEffectsPreCentral.Add(TempExplosionEffect);
                                }
                                else
                                {
                                    Game.Instance.PlaySound("EnemyKill", SoundType.GeneralSound);
                                }
                                break;
                            default:
                                Game.Instance.PlaySound("EnemyKill", SoundType.GeneralSound);
                                break;

                        }
                    }


                    
                }
                // Starts removal on the same condition that triggers the sounds above.
                ProcessFirstStageOfRemoval(new RemovalData(this, true, false), false);
            }

            // The player death sound is client-only.
            if ( IsDeadPlayer && GetShouldPlaySounds( false, false) && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
            {
                Game.Instance.PlaySound("PlayerDied", SoundType.GeneralSound);
            }
        }
    }

    

    /// <summary>
    /// Works from the recorded consequence, so every process sees the same amount. A zero change
    /// returns at once. A non-positive value counts as healing.
    /// </summary>
    public void ReportOnDamageDealtAllProcesses(Ability Ability, GameEntity EntityUsingAbility, int WeakspotIndex, AbilityUseResult Result)
    {
        RecordedDamageConsequence Consequence = Result.GetRecordedDamageConsequence();
        if (Consequence.DamageOrHealingDoneToTarget == 0) return;

        bool IsHealth= false;
        float Change = Consequence.DamageOrHealingDoneToTarget;
        if (Consequence.DamageOrHealingDoneToTarget <= 0)
            IsHealth= true;
        // For attractive-drop pickups, the recorded value is negated and treated as healing.
        switch (Ability.TypeData.RawType)
        {
            case AbilityType.MinorHealFromAttractiveDrop:
            case AbilityType.MinorHealFromAttractiveDrop_HealingNonPlayerEntity:
            case AbilityType.MinorAmmoIncreaseFromAttractiveDrop:
                IsHealth= true;
                Change = -Change;
                break;
        }

        // Melee counterattacks need damage, a process allowed to request abilities, a
        // CounterAttacksWithMeleeWhenTakesDamage actor, and a current behavior that has a melee
        // attack.
        if ( !IsHealth && EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesForThisEntity(GetRoleOfThisProcessInSimulatingThisEntity()) )
        {
            //now that the damage is calculated and sent to the server, the monster should respond
            if ( TypeData.ActorSubData != null && TypeData.ActorSubData.CounterAttacksWithMeleeWhenTakesDamage
                    && ActorInstanceSubData != null && ActorInstanceSubData.aiCurrentBehavior != null && ActorInstanceSubData != null && ActorInstanceSubData.aiCurrentBehavior.MeleeAttack != null 
                    && CurrentChunk != null )
            {
                QueuedAbilityUse Counter = QueuedAbilityUse.Create(PrimaryKeyID, Ability.Create(ActorInstanceSubData.aiCurrentBehavior.MeleeAttack.BaseType));
                CurrentChunk.QueueAbilityUse(Counter);
            }
        }
        // Servers stop here, since the popup totals are only used for display.
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ) return;
        ReportOnDamageDealt(Ability, Change, EntityUsingAbility, Result);
    }

    /// <summary>
    /// HealthChange is positive for damage and negative for healing
    /// </summary>
    private void ReportOnDamageDealt(Ability Ability, float HealthChange, GameEntity EntityUsingAbility, AbilityUseResult Result)
    {
        if ( !CalculateIsMonster() && ActorInstanceSubData == null && !TypeData.DoesHealthPopupsLikeMonster ) //don't bother with floating text unless it is a monster
            return;
        
        // Damage adds to one total. Healing is subtracted from the other, so it also grows as a
        // positive number.
        if (HealthChange == 0)
            return;

        //accumulate the amount of damage
        if (HealthChange > 0)
            AmountOfDamageAccumulatedSinceLastDamagePopup += HealthChange;
        else
            AmountOfHealingAccumulatedSinceLastDamagePopup -= HealthChange;
        
        //reset the time since last damage popup to zero so the popup appears later
        TimeSinceLastDamageOrHealthAdded = 0;
    }

    /// <summary>
    /// Returns true only for actors with no ally type and with character instance data, where
    /// either the scale is above Normal or the spawner type is above None.
    /// </summary>
    public bool CalculateIsMonster()
    {
        if ( TypeData.ActorSubData == null || TypeData.ActorSubData.MonsterAllyType > MonsterAllyType.None
          || CharacterInstanceSubData == null
          || ( TypeData.ActorSubData.MonsterScale <= MonsterScale.Normal && TypeData.ActorSubData.MonsterSpawnerType <= MonsterSpawnerType.None ) )
            return false;
        else
            return true;
    }

    /// <summary>
    /// Stat allocations apply only to characters. Non-stat allocations apply to every entity.
    /// </summary>
    public void SetStatsAndOverridingLevelIfNeeded()
    {
        if (CharacterInstanceSubData != null)
            CharacterInstanceSubData.ProcedurallyApplyStatAllocations(this);
        ProcedurallyApplyNonStatAllocations();
    }

    /// <summary>
    /// Players and entities outside a chunk never drop anything. The generating process picks a
    /// drop type and stores it in Result, and other processes reuse that stored type.
    /// </summary>
    public void CheckForDroppingItemsOnDeath( AbilityUseResult Result )
    {
        if ( CurrentChunk == null || PlayerCharacterInstanceSubData != null ) return;                    
            
        GameEntityType TypeOfDrops;
        if ( Result.IsBeingGeneratedByThisProcess )
        {
            if ( CurrentRemovalData != null && !CurrentRemovalData.ShouldTriggerExplosionAnimationsAndItemDrops ) return; //don't bother so much if it is already going to get deleted

            // The first matching rule wins. A health-drop multiplier always gives healing drops.
            // Non-monsters, entities barred from dropping, and henchmen drop nothing. Overlords
            // drop remains only in the final Demonaica fight. AlwaysDropsAmmunition gives ammo.
            // Otherwise Next(0, 3) gives ammo on one of three outcomes and healing on the other
            // two.
            if ( TypeData.DropsHealthOnDeathEvenIfNotMonsterMultiplier > 0 )
                TypeOfDrops = GameEntityType.MinorHealingAttractiveDrop;
            else if ( !CalculateIsMonster() || ( TypeData.ActorSubData != null && TypeData.ActorSubData.IsDisallowedFromDroppingStuffOnDeath ) )
                TypeOfDrops = GameEntityType.None;
            else if ( TypeData.ActorSubData != null && TypeData.CollisionProfile.BossType == BossType.Henchman )                
                TypeOfDrops = GameEntityType.None;
            else if ( TypeData.ActorSubData != null  && TypeData.CollisionProfile.BossType == BossType.OverlordWithHealthBar )                
            {
                switch ( TypeData.FinalType )
                {
                    case GameEntityType.OverlordDemonaicaThirdFinalFight:
                        TypeOfDrops = GameEntityType.DemonaicaRemains;
                        break;
                    default:
                        TypeOfDrops = GameEntityType.None;
                        break;
                }
            }                
            else if ( TypeData.ActorSubData != null && TypeData.ActorSubData.AlwaysDropsAmmunition > 0 )
                TypeOfDrops = GameEntityType.MinorAttractiveAmmoDrop;
            else if ( Configuration.PermanentRandom.Next( 0, 3 ) == 0 )
                TypeOfDrops = GameEntityType.MinorAttractiveAmmoDrop;
            else
                TypeOfDrops = GameEntityType.MinorHealingAttractiveDrop;
                    

            Result.RandomlySelectedItemDropType = TypeOfDrops;
        }
        else
        {
            TypeOfDrops = Result.RandomlySelectedItemDropType;
        }
        // The concentration reward below also stops here when nothing drops.
        if ( TypeOfDrops == GameEntityType.None ) return;

        
        //concentration boost, first                    
        if ( TypeData.ActorSubData != null && TypeData.ActorSubData.MonsterScale >= MonsterScale.Minor && TypeData.ActorSubData.MonsterAllyType == MonsterAllyType.None )
        {
            // Each player at full stamina in the chunk gains 1 counter point, or 3 if the dead
            // entity is a boss. A wounded player's counter resets to zero instead.
            int ConcentrationToAdd = 1;
            if ( TypeData.CollisionProfile.BossType > BossType.None )
                ConcentrationToAdd += 2;
            for ( int i = 0; i < CurrentChunk.GameEntities.Count; i++ )
            {
                GameEntity CheckPlayer = CurrentChunk.GameEntities[i];
                if ( CheckPlayer.PlayerCharacterInstanceSubData == null || CheckPlayer.CharacterInstanceSubData == null ) continue;
                if ( CheckPlayer.GetLostStamina() > 0 )
                {
                    CheckPlayer.CharacterInstanceSubData.CurrentConcentrationCounter = 0;
                    continue;
                }

                CheckPlayer.CharacterInstanceSubData.CurrentConcentrationCounter += ConcentrationToAdd;
                int ConcentrationTarget = CheckPlayer.CharacterInstanceSubData.ConcentrationCounterPerLevel;
                // Each full ConcentrationCounterPerLevel turns into one concentration point. For
                // example, a counter of 4 plus 3 with 5 per level gives one point and leaves 2.
                // Reaching the effective maximum clamps concentration and clears the counter.
                while ( CheckPlayer.CharacterInstanceSubData.CurrentConcentrationCounter >= ConcentrationTarget )
                {
                    CheckPlayer.CharacterInstanceSubData.CurrentConcentrationCounter -= ConcentrationTarget;
                    CheckPlayer.CharacterInstanceSubData.CurrentConcentration++;
                }
                ConcentrationTarget = CheckPlayer.GetEffectiveMaxConcentration();
                if ( CheckPlayer.CharacterInstanceSubData.CurrentConcentration >= ConcentrationTarget )
                {
                    CheckPlayer.CharacterInstanceSubData.CurrentConcentrationCounter = 0;
                    CheckPlayer.CharacterInstanceSubData.CurrentConcentration = ConcentrationTarget;
                }
            }
        }

        if ( Result.IsBeingGeneratedByThisProcess )
        {
            {
                // Drops land at random points in the collision rectangle, with its height cut by
                // 10 so they fall inside the body.
                ZenmevelRectangle CollisionRectangle = GetCollisionRectangle( CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell );
                CollisionRectangle.Height -= 10;
            
            
                // A healing drop count of 1 to 3 is scaled by HealthDropQuantityMultiplier, then
                // tripled for henchmen or multiplied by six for overlords with health bars. Ammo
                // uses AlwaysDropsAmmunition or 1. Coins are 5, and any other type uses
                // DefaultDeathDropCount.
                int NumberToSpawn = 0;
                switch (TypeOfDrops)
                {
                    case GameEntityType.MinorHealingAttractiveDrop:
                        NumberToSpawn = Configuration.PermanentRandom.NextInclus(1, 3);
                        if ( TypeData.ActorSubData != null && TypeData.ActorSubData.HealthDropQuantityMultiplier != 1 )
                                NumberToSpawn = Mathf.RoundToInt( TypeData.ActorSubData.HealthDropQuantityMultiplier * NumberToSpawn );                        
                        if ( TypeData.ActorSubData != null && TypeData.CollisionProfile.BossType != BossType.None )                            
                        {
                            switch ( TypeData.CollisionProfile.BossType )
                            {
                                case BossType.Henchman:
                                    NumberToSpawn *= 3;
                                    break;
                                case BossType.OverlordWithHealthBar:
                                    NumberToSpawn *= 6;
                                    break;
                            }
                        }
                        break;

                    case GameEntityType.MinorAttractiveAmmoDrop:
                        if ( TypeData.ActorSubData != null && TypeData.ActorSubData.AlwaysDropsAmmunition > 0 )
                            NumberToSpawn = TypeData.ActorSubData.AlwaysDropsAmmunition; //pretty small, too
                        else
                            NumberToSpawn = 1;
                        break;

                    case GameEntityType.MercenaryCoin:
                        NumberToSpawn = 5; //pretty small, too                        
                        break;

                    default:
                        NumberToSpawn = TypeData.DefaultDeathDropCount;
                        break;
                }

                // This multiplier scales the count after everything above. For example, 2 times
                // 1.5 rounds to 3.
                if ( TypeData.DropsHealthOnDeathEvenIfNotMonsterMultiplier > 0 )
                    NumberToSpawn = Mathf.RoundToInt( TypeData.DropsHealthOnDeathEvenIfNotMonsterMultiplier * NumberToSpawn );

                for ( int i = 0; i < NumberToSpawn; i++ )
                {
                    // Next excludes the upper bound, so points fall short of Right and Bottom.
                    // Points at X zero or below are skipped, so fewer drops appear near the left
                    // edge.
                    ZenmevelPoint RandomLocation = ZenmevelPoint.Create( Configuration.PermanentRandom.Next( CollisionRectangle.X, CollisionRectangle.Right ),
                    Configuration.PermanentRandom.Next( CollisionRectangle.Y, CollisionRectangle.Bottom ) );
                    if ( RandomLocation.X <= 0 ) continue; //clipped off the map

                    // Each new entity and its location are recorded in Result so replaying
                    // processes place the same entities.
                    GameEntity Result2 = CurrentChunk.ResultGenerationOnly_AddNewEntity(TypeOfDrops, RandomLocation, 1, Configuration.PermanentRandom, CreationCollision.SkipBecauseAlreadyTested, -1);
                    Result.AddDroppedItemEntity( Result2, Result2.CurrentLocation );
                }
            }
        }
        else
        {
            ZenmevelPoint CorrectionPoint;
            // Replay path: the recorded entities are added to the chunk in order and snapped to
            // their recorded locations until the result returns null.
            GameEntity EntityToPlacePrivately = Result.GetNextDroppedItemEntityOrNullIfLastEntity( out CorrectionPoint );
            while ( EntityToPlacePrivately != null )
            {
                CurrentChunk.ResultPlaybackOnly_AddExistingEntity(EntityToPlacePrivately);
                EntityToPlacePrivately.AcceptLocationCorrectionFromNetwork( CorrectionPoint.X, CorrectionPoint.Y, true );
                EntityToPlacePrivately = Result.GetNextDroppedItemEntityOrNullIfLastEntity( out CorrectionPoint );
            }                
        }
    }
}
