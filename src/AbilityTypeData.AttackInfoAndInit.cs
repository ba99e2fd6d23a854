/*
 * Gives each mage spell one power rating, FinalAttackQuotient. The rating is built from base
 * attack, cooldown or ammo, shot count and projectile traits taken from the spell's related game
 * entity type, and the spells are then ranked and written to a CSV for tuning. Initialize must run
 * first to fill the static Lookup. PostInitializeAll then calls CalculateAttackInfo on every
 * entry, which fills atk, collects the qualifying spells into PlayerAttackSpells and sorts them.
 * CalculateAttackInfo also reads the entity-type and ability lookups, so those must be ready by
 * then. At hit time, ApplyOnHitConditionsToTarget spreads conditions across an entity's parent and
 * child tree, using a shared static list of visited IDs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;
using Object = UnityEngine.Object;

public partial class AbilityTypeData {
    /// <summary>
    /// CalculateAttackInfo uses the largest BaseAmountOfCooldownNotForInGameUse among these entries
    /// as the spell's cooldown; it reads this array without a null check whenever the tier and
    /// BaseAttack are both positive.
    /// </summary>
    public AbilityTypeCooldownEntry[] Cooldowns;
    public GameImage AbilityIcon;
    /// <summary>
    /// Raw power before any division or multipliers; only spells with this above zero and a tier
    /// above zero ever get an atk.
    /// </summary>
    private float BaseAttack;
    public MageClassType IsUsedByMageClassType;
    /// <summary>
    /// Must be above zero for CalculateAttackInfo to do anything; tiers 2 to 5 also pick the
    /// self-damage weight.
    /// </summary>
    public int IsUsedByMageClassOfTier;
	public bool UsesAmmo;
	public int AmmoRequired;
    public bool UsesKnockback;
    /// <summary>
    /// Copied into atk.KnockbackRate when this ability is the one found to deal damage and
    /// UsesKnockback is set.
    /// </summary>
    public int KnockbackRate;
    /// <summary>
    /// Created lazily by AddConditionToApplyToTarget; every entry is applied to each hit target
    /// without filtering.
    /// </summary>
    public List<OngoingConditionType> ConditionTypesAppliedToTargets;
    /// <summary>
    /// Set from a particle pattern by AddNonSimEffectSpawningProfileListsFromParticlePattern and
    /// walked by the preload and unload methods.
    /// </summary>
    public List<NonSimEffectSpawningProfile> OnTriggerNonSimEffectSpawningProfiles;
    public OngoingConditionType RelatedOngoingConditionType = OngoingConditionType.None;
    /// <summary>
    /// The four firing-pattern fields drive the shot count: each loop counts one shot per angle
    /// from the start, stepping by DegreesPerShift, while the angle stays below the maximum.
    /// </summary>
    public int FiringPattern_StartingAngle;
    public int FiringPattern_MaximumAngle;
    public int FiringPattern_DegreesPerShift;
    public int FiringPattern_NumberOfLoops;

    /// <summary>
    /// When set, the spell gets a 0.75 multiplier and receives no speed or range bonus in
    /// CalculateAttackInfo.
    /// </summary>
    public bool UsesMeleeStyleFiring;
    /// <summary>
    /// A value above 1 becomes the shot count directly and takes precedence over the firing
    /// pattern.
    /// </summary>
    public int NumberOfStraightShotProjectiles;
    /// <summary>
    /// Multiplies the final shot count by this value plus one.
    /// </summary>
    public int NumberOfTimeDelayedCopies;
    /// <summary>
    /// Subtracted, times the tier's self-damage weight, from BaseAttack before the division by ammo
    /// or cooldown.
    /// </summary>
    public int AmountToSelfDamageCaster;

    public GameEntityType RelatedGameEntityType;

    /// <summary>
    /// Backing field for MultiplayerModelType; the setter expects it to move from NotSet to a real
    /// value exactly once.
    /// </summary>
    AbilityMultiplayerModelType multiplayerModelType = AbilityMultiplayerModelType.NotSet;

    /// <summary>
    /// Base deviance that CalculateMonsterOnlyAttacksIfRangeIs_AllowedDeviance scales by combat
    /// difficulty.
    /// </summary>
    int OnlyAttacksIfRangeIs_AllowedDeviance = 24;

    public AbilityType BaseType; //for variants, we want to know the root ability
    /// <summary>
    /// Stays null until CalculateAttackInfo accepts the spell; PostInitializeAll treats a non-null
    /// value as marking a player attack spell.
    /// </summary>
    public AttackInfo atk;
    /// <summary>
    /// Holds the inputs and factors of the power rating; every multiplier defaults to 1, so a trait
    /// that does not apply leaves the final product unchanged.
    /// </summary>
    public class AttackInfo {
        /// <summary>
        /// BaseAttack divided by the longest cooldown; it appears only in the CSV and not in the
        /// final quotient.
        /// </summary>
        public float BaseDPS;
        /// <summary>
        /// BaseAttack divided by AmmoRequired; it is only reported in the CSV.
        /// </summary>
        public float BaseDPA;
        public float MaxCooldown;
        /// <summary>
        /// Product of the adjusted base attack, the shot count and all multipliers; the value
        /// ranked and reported.
        /// </summary>
        public float FinalAttackQuotient;
        public float AreaOfEffectMultiplier = 1f;
        public float KnockbackMultiplier = 1f;
        public float MeleeMultiplier = 1f;
        public bool IsSimpleHoming;
        public bool IsPathingHoming;
        public bool ReturnsToCaster;
        public float HomingMultiplier = 1f;
        public bool IsCleaving;
        public float CleavingMultiplier = 1f;
        public bool SlidesAlongGround;
        public float SlidingMultiplier = 1f;
        /// <summary>
        /// Defaults to 1; a firing pattern resets it to 0 and counts from there.
        /// </summary>
        public int FinalNumberOfShots = 1;
        public int KnockbackRate;
        public float MovementSpeed;
        public float SpeedMultiplier = 1f;
        public float TimeToLive;
        public float MaximumDistanceTraveled;
        public float RangeMultiplier = 1f;
        public float ShotSize;
        public float ShotSizeMultiplier = 1f;
        /// <summary>
        /// Chosen by tier, then forced to 0 when the spell does not damage its caster, so the CSV
        /// shows no weight for such spells.
        /// </summary>
        public float SelfDamagingHealthWeight;
    }
    /// <summary>
    /// Returns 0 for spells with no atk, so callers get a neutral value before PostInitializeAll or
    /// for non-player abilities.
    /// </summary>
    public float GetFinalAttackQuotient() {
        if ( atk != null ) return atk.FinalAttackQuotient;
        return 0;
    }
    /// <summary>
    /// Builds atk only for tiered spells with positive BaseAttack. It derives the shot count and
    /// the projectile's speed, life, range and size from the related entity type's actor data, and
    /// finds the ability that actually deals damage. It turns each trait into a multiplier,
    /// subtracts any weighted self-damage and divides by ammo or cooldown. The final quotient is
    /// the product of all of these.
    /// </summary>
    public void CalculateAttackInfo() {
        if ( IsUsedByMageClassOfTier > 0
             && BaseAttack > 0 ) {
            //only mage spells
            float longestCooldown = 0;
            // Keeps the maximum across all entries; an empty array leaves the cooldown at 0.
            for ( int i = 0; i < Cooldowns.Length; i++ ) {
                AbilityTypeCooldownEntry entry = Cooldowns[i];
                if ( entry.BaseAmountOfCooldownNotForInGameUse > longestCooldown ) {
                    longestCooldown = entry.BaseAmountOfCooldownNotForInGameUse;
                }
            }
            atk = new AttackInfo();
            // Example: BaseAttack 120 with a longest cooldown of 0.5 gives a BaseDPS of 240.
            atk.BaseDPS = BaseAttack / longestCooldown;
            atk.MaxCooldown = longestCooldown;
			// Per-ammo value is computed when either flag says the spell consumes ammo.
			if ( AmmoRequired > 0 || UsesAmmo ) atk.BaseDPA = BaseAttack / AmmoRequired;

            // A straight multi-shot count wins; otherwise a firing pattern with a positive step is
            // expanded into a counted number of shots.
            if ( NumberOfStraightShotProjectiles > 1 ) {
                //do not penalize, but don't re-apply, either.  Power needs to match your expectation of how many bullets got fired
                atk.FinalNumberOfShots = NumberOfStraightShotProjectiles;
            } else if ( FiringPattern_DegreesPerShift > 0 ) {
                //if you shoot tons of shots, that is OVERALL better than the above, since it is not sitting
                //in a corner losing accuracy.  Therefore, let's actually measure the total projectiles it would spit
                //out to factor that in.  the cost is already accounting for cooldown, so this is a true up
                atk.FinalNumberOfShots = 0;
                // Example: start 0, maximum 360, step 45 and 2 loops visit angles 0 to 315, eight
                // per loop, giving 16 shots. A start at or above the maximum adds no shots.
                for ( int i = 0; i < FiringPattern_NumberOfLoops; i++ ) {

                    for ( int j = FiringPattern_StartingAngle; j < FiringPattern_MaximumAngle; j += FiringPattern_DegreesPerShift ) {
                        atk.FinalNumberOfShots++;
                    }
                }

                //while you should always have at least 1
                //nonetheless, you might or might not have more, since having 64 might be a bad idea.

                switch ( RawType ) {

                    // The pattern-shot multipliers below scale down spells whose counted shots
                    // spread over an area; for example, 16 shots at 0.5 count as 8 in the product.
                    case AbilityType.Flameout:
                    case AbilityType.SplashBack:
                    case AbilityType.InsectExplosion:
                    case AbilityType.BlindingFlash:
                    case AbilityType.Updraft:
                    case AbilityType.Upthrust:
                    case AbilityType.ThicketFlash:
                    case AbilityType.EntropyExplosion:
                    case AbilityType.ForestExplosion:
                    case AbilityType.AshExplosion:
                    case AbilityType.BeakerExplosion:
                    case AbilityType.WindExplosion:
                    case AbilityType.EnergyGlobe:
                    case AbilityType.MonsterHenchmanEntropyExplosion:
                        atk.AreaOfEffectMultiplier = 0.5f;
                        break;

                    case AbilityType.IceCross:
                    case AbilityType.FlowerX:
                    case AbilityType.FeatherTrident:
                    case AbilityType.ZephyrTrident:
                    case AbilityType.WaterTrident:
                    case AbilityType.FireTrident:
                    case AbilityType.IceTrident:
                    case AbilityType.StormCross:
                    case AbilityType.StoneCross:
                    case AbilityType.ThornCross:
                    case AbilityType.SunCross:
                    case AbilityType.ThornSmashEmit:
                    case AbilityType.RadiantSmashEmit:
                        atk.AreaOfEffectMultiplier = 0.5f;
                        break;

                    // These two get 0.75, a milder cut than the bursts and crosses above.
                    case AbilityType.MeteorShower:
                    case AbilityType.Rockslide:
                        atk.AreaOfEffectMultiplier = 0.75f;
                        break;

                    case AbilityType.ExplosiveCrescent:
                    case AbilityType.ForestCrescent:
                    case AbilityType.LightCrescent:
                    case AbilityType.IcyCrescent:
                    case AbilityType.DoomCrescent:
                        // Crescents are cut hardest, so 20 counted shots at 0.1 weigh as 2.
                        atk.AreaOfEffectMultiplier = 0.1f;
                        break;

                    case AbilityType.WaterRing:
                    case AbilityType.MeteorStorm:
                    case AbilityType.BoltImplosion:
                        atk.AreaOfEffectMultiplier = 0.3f;
                        break;

                    case AbilityType.CleftSmoglet:
                    case AbilityType.CleftGust:
                    case AbilityType.CleftTimbers:
                    case AbilityType.CleftCinders:
                    case AbilityType.CleftNest:
                    case AbilityType.StoneV:
                    case AbilityType.LucentV:
                        atk.AreaOfEffectMultiplier = 0.4f;
                        break;

                    // The only pattern given a multiplier above 1, increasing its counted shots.
                    case AbilityType.LightningStorm:
                        atk.AreaOfEffectMultiplier = 1.5f;
                        break;

                    case AbilityType.EnergySpray:
                    case AbilityType.EnergyBombBurst:
                    case AbilityType.Hydroburst:
                        atk.AreaOfEffectMultiplier = 0.85f;
                        break;

                    // Any other patterned spell keeps AreaOfEffectMultiplier at 1 and only logs
                    // that no value is set.
                    default:
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "AreaOfEffectMultiplier not defined for " + RawType + ".", Verbosity.Displayed );
                        break;
                }
            }
            if ( NumberOfTimeDelayedCopies > 0 ) {
                // Example: 16 pattern shots with 2 delayed copies become 48; a single shot with 2
                // copies becomes 3.
                atk.FinalNumberOfShots *= ( NumberOfTimeDelayedCopies + 1 );
            }


            // When ActorSubData is null, speed, lifetime, distance and size all stay 0 and the
            // homing, cleaving and sliding flags stay false.
            GameEntityTypeData geType = GameEntityTypeData.Lookup[(int)RelatedGameEntityType];
            if ( geType.ActorSubData != null ) {
                // Side effect on shared entity data: an entity fired by an ammo spell is marked as
                // ammo-based.
                if ( AmmoRequired > 0 ) geType.ActorSubData.IsAmmoBasedSpell = true;
                
                if ( geType.ActorSubData.AbilityToApplyOnCleave != null ) atk.IsCleaving = true;
                // An entity that cleaves or explodes only on hitting another entity, not terrain,
                // is rated as sliding along the ground.
                if ( geType.ActorSubData.CleavesOnCollisionWithEntityOnly || geType.ActorSubData.ExplodesOnCollisionWithEntityOnly ) atk.SlidesAlongGround = true; //impacting entity but not terrain

                atk.MovementSpeed = geType.ActorSubData.MaximumMovementRate;
                atk.TimeToLive = geType.ActorSubData.StartingTimeToLive;
                atk.MaximumDistanceTraveled = Convert.ToSingle( geType.ActorSubData.StartingRemainingDistanceToLive );
                // Full width (twice the half width) times height; for example, half width 20 and
                // height 40 give 1600, the threshold used for the size bonus below.
                atk.ShotSize = ( geType.BaseCollisionWithActorHalfWidth + geType.BaseCollisionWithActorHalfWidth ) * geType.BaseCollisionWithActorHeight;

                // The damaging ability is searched in order: the explosion ability, then the
                // cleave ability, then the first pattern with a melee attack, then the death
                // shrapnel ability.
                AbilityTypeData DealDamageAbility = null;
                if ( geType.ActorSubData.AbilityToApplyOnExplosion != null ) DealDamageAbility = geType.ActorSubData.AbilityToApplyOnExplosion.TypeData;
                else if ( geType.ActorSubData.AbilityToApplyOnCleave != null ) DealDamageAbility = geType.ActorSubData.AbilityToApplyOnCleave.TypeData;
                if ( DealDamageAbility == null && geType.ActorSubData.BehaviorPatterns != null ) {
                    for ( int i = 0; i < geType.ActorSubData.BehaviorPatterns.Count; i++ ) {
                        BehaviorPattern pattern = geType.ActorSubData.BehaviorPatterns[i];
                        if ( pattern.MeleeAttack != null ) {
                            DealDamageAbility = pattern.MeleeAttack;
                            break;
                        }
                    }
                }
                if ( DealDamageAbility == null && geType.DeathShrapnelAbility != AbilityType.None ) {
                    DealDamageAbility = AbilityTypeData.Lookup[(int)geType.DeathShrapnelAbility];
                }
                // Only the knockback rate is taken from the damaging ability; a missing one is
                // logged and leaves KnockbackRate at 0.
                if ( DealDamageAbility == null ) {
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "No AbilityUsedWhenDamaging for " + RawType + " found!", Verbosity.Displayed );
                } else {
                    if ( DealDamageAbility.UsesKnockback ) {
                        atk.KnockbackRate = DealDamageAbility.KnockbackRate;
                    }
                }

                // Each behavior pattern is checked for logged warnings and sets homing flags;
                // several patterns can set several flags.
                if ( geType.ActorSubData.BehaviorPatterns != null ) {
                    for ( int i = 0; i < geType.ActorSubData.BehaviorPatterns.Count; i++ ) {
                        BehaviorPattern pattern = geType.ActorSubData.BehaviorPatterns[i];
                        // Logs when a cleaving or exploding entity with no melee attack uses one
                        // of the pursuing or staying-near AI types, as the message describes for
                        // multiplayer.
                        if ( ( geType.ActorSubData.AbilityToApplyOnCleave != null || geType.ActorSubData.AbilityToApplyOnExplosion != null ) && pattern.MeleeAttack == null ) {
                            //if cleaves or explodes
                            switch ( pattern.AIType_DoNotReferenceDirectly ) {
                                case MonsterAIType.Pursuing:
                                case MonsterAIType.PursuingOrStationaryNonAttacker:
                                case MonsterAIType.PathingFlying:
                                case MonsterAIType.PursuingClosestHostileOnly:
                                case MonsterAIType.PursuingWithHoming:
                                case MonsterAIType.StaysNearCreator:
                                case MonsterAIType.PursuingOrStationary:
                                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Homing Behavior (type=" + pattern.AIType_DoNotReferenceDirectly + ") on Entity (type=" + geType.BaseTypeIgnoringElite + ") with no melee attack (meaning it will fail to hit in MP)!", Verbosity.Displayed );
                                    break;
                            }
                        }
                        // The three checks log spells whose entity defines fixed melee or ranged
                        // power, which the messages say will not scale with level.
                        if ( pattern.MeleeAttack != null
                             && pattern.MeleeAttackPower > 0 ) ZenmevelDebugging.ZenmevelDebugLogSingleLine( "MeleeAttack defined for " + RawType + " -- bad idea since this won't scale up with levels!", Verbosity.Displayed );
                        if ( pattern.RangedAttackAboveHalfHealth != null
                             && pattern.RangedAttackPower > 0 ) ZenmevelDebugging.ZenmevelDebugLogSingleLine( "RangedAttackAboveHalfHealth defined for " + RawType + " -- bad idea since this won't scale up with levels!", Verbosity.Displayed );
                        if ( pattern.RangedAttackBelowHalfHealth != null
                             && pattern.RangedAttackPower > 0 ) ZenmevelDebugging.ZenmevelDebugLogSingleLine( "RangedAttackBelowHalfHealth defined for " + RawType + " -- bad idea since this won't scale up with levels!", Verbosity.Displayed );
                        // The AI type sets the simple-homing, pathing-homing or returns-to-caster
                        // flag; non-moving types set nothing and unknown types are logged.
                        switch ( pattern.AIType_DoNotReferenceDirectly ) {
                            case MonsterAIType.Pursuing:
                            case MonsterAIType.PursuingClosestHostileOnly:
                            case MonsterAIType.PursuingWithHoming:
                                atk.IsSimpleHoming = true;
                                break;
                            case MonsterAIType.PathingFlying:
                                atk.IsPathingHoming = true;
                                break;
                            case MonsterAIType.StaysNearCreator:
                                atk.ReturnsToCaster = true;
                                break;

                            case MonsterAIType.NonPursuing:
                            case MonsterAIType.NonMovementSetting:
                                //do nothing
                                break;
                            default:
                                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "No definition for MonsterAIType." + pattern.AIType_DoNotReferenceDirectly + " in CalculateAttackInfo!", Verbosity.Displayed );
                                break;
                        }
                    }
                }
            }
            //apply the above info to the final value
            //melee ignores range
            if ( UsesMeleeStyleFiring ) atk.MeleeMultiplier = 0.75f;


            // This 1.5 and the sliding 1.25 can be reset to 1 below when the range bonus is small.
            if ( atk.IsCleaving ) {
                atk.CleavingMultiplier = 1.5f;
            }

            if ( atk.SlidesAlongGround ) {
                atk.SlidingMultiplier = 1.25f;
            }

            if ( atk.KnockbackRate > 0 ) {

                // Example: knockback 1200 gives 1 + 0.1 × (1200 / 2400) = 1.05.
                atk.KnockbackMultiplier += 0.1f * ( atk.KnockbackRate / 2400f );
            }
            // The speed and range bonuses require a non-melee spell whose projectile is fast (over
            // 100) or lives longer than 0.11 seconds.
            if ( !UsesMeleeStyleFiring //melee/instant style ignores range
                 && ( atk.MovementSpeed > 100 || atk.TimeToLive > 0.11f ) ) {

                // Example: speed 500 gives 1 + 0.2 × 0.5 = 1.1.
                atk.SpeedMultiplier += 0.2f * ( atk.MovementSpeed / 1000f );

                // Distance is lifetime times speed, capped by a positive maximum distance; a zero
                // product falls back to the maximum distance.
                float distance = atk.TimeToLive * atk.MovementSpeed;
                if ( distance <= 0 || ( distance > atk.MaximumDistanceTraveled && atk.MaximumDistanceTraveled > 0 ) ) distance = atk.MaximumDistanceTraveled;
                // Example: lifetime 2 at speed 500 gives 1000, and a cap of 800 gives 800, so the
                // range multiplier is 1 + 0.3 × 0.5 = 1.15.
                atk.RangeMultiplier += 0.3f * ( distance / 1600f );
            }
            if ( atk.ShotSize > 1600 ) {
                // Example: size 3200 moves the multiplier by 0.1, down to 0.9 when the entity has
                // vertical movement degradation and up to 1.1 otherwise.
                if ( geType.ActorSubData != null && geType.ActorSubData.YMovementDegradation > 0 ) atk.ShotSizeMultiplier -= ( 0.05f * ( atk.ShotSize / 1600f ) );
                else atk.ShotSizeMultiplier += ( 0.05f * ( atk.ShotSize / 1600f ) );
            }

            // Only one homing bonus applies, checked in the order simple, pathing,
            // returns-to-caster, even when several flags are set.
            if ( atk.IsSimpleHoming ) {
                atk.HomingMultiplier = 1.5f;
            } else if ( atk.IsPathingHoming ) {
                atk.HomingMultiplier = 2.5f;
            } else if ( atk.ReturnsToCaster ) {
                atk.HomingMultiplier = 1.5f;
            }
			
			//If there is no range, don't give a bonus for speed or cleaving, because it doesn't matter
			if (atk.RangeMultiplier <= 1.1f) {
				// A range multiplier of 1.1 or less means a distance of about 533 or less, or no
				// range bonus at all; speed, cleave and slide bonuses are then cancelled.
				if (atk.SpeedMultiplier > 1) atk.SpeedMultiplier = 1f;
				if (atk.CleavingMultiplier > 1) atk.CleavingMultiplier = 1f;
				if (atk.SlidingMultiplier > 1) atk.SlidingMultiplier = 1f;
			}
			
			
			#region Revised player self damage to a reasonable value, based on examination of monster self-damage
			// Tiers 2, 3 and 5 use shared constants and tier 4 uses 6; any other tier, including
			// 1, uses 1.
			switch (IsUsedByMageClassOfTier) {
			case 2:
				atk.SelfDamagingHealthWeight = StandardPlayerSelfDamagingHealthWeightTier2;
				break;
			case 3:
				atk.SelfDamagingHealthWeight = StandardPlayerSelfDamagingHealthWeightTier3;
				break;
			case 4:
				atk.SelfDamagingHealthWeight = 6f;
				break;
			case 5:
				atk.SelfDamagingHealthWeight = StandardPlayerSelfDamagingHealthWeightTier5;
				break;
			default:
				atk.SelfDamagingHealthWeight = 1f;
				break;
			}
			#endregion
			
            
            //combos that are super-effective
            if ( atk.CleavingMultiplier > 1.0f ) {
                // Homing is doubled only when the cleave bonus survived the range cap; for
                // example, 1.5 becomes 3.
                if ( atk.HomingMultiplier > 1.0f ) atk.HomingMultiplier *= 2; //we really want this
            }
            float FinalBaseAttack = BaseAttack;
            // Example: BaseAttack 100 with self-damage 5 at weight 6 leaves 70.
            if ( AmountToSelfDamageCaster > 0 ) FinalBaseAttack -= ( AmountToSelfDamageCaster * atk.SelfDamagingHealthWeight );
			else atk.SelfDamagingHealthWeight = 0f;
			
			#region Divide by ammo or cooldown
			// Ammo spells divide by ammo per use and others by the longest cooldown, so the two
			// kinds are rated on different bases.
			if (AmmoRequired > 0) FinalBaseAttack /= AmmoRequired;
			else FinalBaseAttack /= atk.MaxCooldown;
			#endregion Divide by ammo or cooldown

            // Example: 70 divided by 2 ammo gives 35; with 3 shots and a cleave bonus of 1.5 and
            // all else 1, the quotient is 157.5.
            atk.FinalAttackQuotient = FinalBaseAttack
                                                                * atk.FinalNumberOfShots
                                                                * atk.MeleeMultiplier
                                                                * atk.CleavingMultiplier
                                                                * atk.SlidingMultiplier
                                                                * atk.HomingMultiplier
                                                                * atk.AreaOfEffectMultiplier
                                                                * atk.KnockbackMultiplier
                                                                * atk.SpeedMultiplier
                                                                * atk.RangeMultiplier
                                                                * atk.ShotSizeMultiplier;
        }
    }
    /// <summary>
    /// Creates the list on first use, then appends; duplicates are kept and each one is applied.
    /// </summary>
    private void AddConditionToApplyToTarget( OngoingConditionType OngoingConditionType ) {
        if ( ConditionTypesAppliedToTargets == null ) ConditionTypesAppliedToTargets = new List<OngoingConditionType>();
        ConditionTypesAppliedToTargets.Add( OngoingConditionType );
    }
    /// <summary>
    /// Adds this ability's own conditions to the target, plus any ability or projectile modifiers
    /// flagged for all targets of the spell. It then recurses into the parent and each child not
    /// yet visited, so a whole linked group of entities receives them exactly once per top-level
    /// call.
    /// </summary>
    public void ApplyOnHitConditionsToTarget( GameEntity TargetEntity, List<OngoingConditionType> AbilityModifiers, List<OngoingConditionType> ProjectileModifiers, List<long> EntityIDsAlreadyImpactedInThisApplication ) {
        bool needsCleanup = false;
        // Only the top-level call passes null; it borrows the shared static list and alone clears
        // it at the end.
        if ( EntityIDsAlreadyImpactedInThisApplication == null ) {
            //this is the first entity in the hierarchy and we should record its id so we don't double-apply to its own chilren and parents
            needsCleanup = true;
            tempList_ApplyOnHitConditionsToTarget.Clear();
            EntityIDsAlreadyImpactedInThisApplication = tempList_ApplyOnHitConditionsToTarget;
        }

        // The ability's own conditions are applied unconditionally, unlike the modifiers below.
        List<OngoingConditionType> ConditionsToApply = ConditionTypesAppliedToTargets;

        //not from monsters, since this is a simple ability, and monsters have a large number of abilities
        //as it is, but for the player this is the single location where everything collides
        //so we're doing the full hit load here after all.  The above is just some pre-made ones
        OngoingCondition ocInstance;
        int i;
        if ( ConditionsToApply != null ) {
            for ( i = 0; i < ConditionsToApply.Count; i++ ) {
                ocInstance = OngoingCondition.Create( ConditionsToApply[i] );

                TargetEntity.AddOngoingCondition( ocInstance );
                // Floating text is shown only when the condition has a non-empty localization key.
                if ( ocInstance.TypeData.FloatingTextOnAddedToEntityLocaKey != "" )
                    TargetEntity.CreateFloatingTextForMinorEvent( Language.Current.GetValue( ocInstance.TypeData.FloatingTextOnAddedToEntityLocaKey ), ColorMath.LightRed, StandardPlayerSelfDamagingHealthWeightTier5, 2.5f );
            }
        }
        OngoingConditionTypeData ocType;
        if ( AbilityModifiers != null ) {
            for ( i = 0; i < AbilityModifiers.Count; i++ ) {
                ocType = OngoingConditionTypeData.Lookup[(int)AbilityModifiers[i]];
                // Modifiers not marked for all targets of the spell are skipped here.
                if ( !ocType.ShouldBeAppliedToAllTargetsOfRelatedSpell ) continue;
                ocInstance = OngoingCondition.Create( ocType.Type );

                TargetEntity.AddOngoingCondition( ocInstance );
                if ( ocInstance.TypeData.FloatingTextOnAddedToEntityLocaKey != "" )
                    TargetEntity.CreateFloatingTextForMinorEvent( Language.Current.GetValue( ocInstance.TypeData.FloatingTextOnAddedToEntityLocaKey ), ColorMath.LightRed, StandardPlayerSelfDamagingHealthWeightTier5, 2.5f );
            }
        }
        if ( ProjectileModifiers != null ) {
            for ( i = 0; i < ProjectileModifiers.Count; i++ ) {
                ocType = OngoingConditionTypeData.Lookup[(int)ProjectileModifiers[i]];
                if ( !ocType.ShouldBeAppliedToAllTargetsOfRelatedSpell ) continue;
                ocInstance = OngoingCondition.Create( ocType.Type );
                    
                TargetEntity.AddOngoingCondition( ocInstance );
                if ( ocInstance.TypeData.FloatingTextOnAddedToEntityLocaKey != "" )
                    TargetEntity.CreateFloatingTextForMinorEvent( Language.Current.GetValue( ocInstance.TypeData.FloatingTextOnAddedToEntityLocaKey ), ColorMath.LightRed, StandardPlayerSelfDamagingHealthWeightTier5, 2.5f );
            }
        }


        // The ID is recorded before recursing, so a child that points back to this parent stops
        // instead of looping.
        EntityIDsAlreadyImpactedInThisApplication.Add( TargetEntity.PrimaryKeyID );
        // The parent is visited if it has not been seen yet in this application.
        if ( TargetEntity.ParentEntity != null
             && !EntityIDsAlreadyImpactedInThisApplication.Contains( TargetEntity.ParentEntity.PrimaryKeyID ) ) ApplyOnHitConditionsToTarget( TargetEntity.ParentEntity, AbilityModifiers, ProjectileModifiers, EntityIDsAlreadyImpactedInThisApplication );
        if ( TargetEntity.ChildEntities != null ) {
            for ( i = 0; i < TargetEntity.ChildEntities.Count; i++ ) {
                GameEntity ge = TargetEntity.ChildEntities[i];
                // Null children are skipped, as are children already visited.
                if ( ge != null
                     && !EntityIDsAlreadyImpactedInThisApplication.Contains( ge.PrimaryKeyID ) ) ApplyOnHitConditionsToTarget( ge, AbilityModifiers, ProjectileModifiers, EntityIDsAlreadyImpactedInThisApplication );
            }
        }
        // Clearing here keeps IDs from this hit out of the next top-level call that reuses the
        // static list.
        if ( needsCleanup ) tempList_ApplyOnHitConditionsToTarget.Clear();
    }


    /// <summary>
    /// Guarded by HasInitialized, so repeated calls do nothing after the first.
    /// </summary>
    public static void Initialize() {
        if ( HasInitialized ) return;
        HasInitialized = true;

        AbilityTypeData newEntry;
        // One entry is created for every value from None up to, but not including, Length, so the
        // lookup can be indexed directly by the enum value.
        for ( AbilityType type = AbilityType.None; type < AbilityType.Length; type++ ) {
            newEntry = new AbilityTypeData( type );
            AbilityTypeData.Lookup[(int)type] = newEntry;
        }
    }
    /// <summary>
    /// Clears and rebuilds PlayerAttackSpells, computing atk for every entry. Spells are ranked by
    /// power, and outside a multiplayer server the table is written to AttackInfo.csv.
    /// </summary>
    public static void PostInitializeAll() {
        PlayerAttackSpells.Clear();
        AbilityTypeData atd;
        for ( int i = 0; i < AbilityTypeData.Lookup.Length; i++ ) {
            atd = AbilityTypeData.Lookup[i];
            if ( atd != null ) {
                atd.CalculateAttackInfo();
                if ( atd.atk != null ) PlayerAttackSpells.Add( atd );
            }
        }
        // Sorts in descending order of FinalAttackQuotient, so the strongest spell comes first.
        PlayerAttackSpells.Sort( delegate(AbilityTypeData A, AbilityTypeData B) {
            //so we need an equation to guess at the power of these.
            //how powerful should it be?  well, magnify that appropriately
            if ( A == null ) return -1;
            if ( B == null ) return 1;
            if ( A.atk == null ) return -1;
            if ( B.atk == null ) return 1;
            float aVal = A.atk.FinalAttackQuotient;
            float bVal = B.atk.FinalAttackQuotient;
            if ( aVal > bVal ) {
                return -1;
            } else if ( aVal == bVal ) {
                return 0;
            } else {
                return 1;
            }
        } );

        // The CSV is built and written only when the process is not a multiplayer server.
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer ) {
            StringBuilder sb = new StringBuilder();
            // Column letters used in the formulas below follow this header: D FinalIngame, E
            // WorkingFinal, I ShotCount, J Atk, K Ammo, R Cooldown, T to AB the multipliers, AC
            // SelfDamage and AD SelfDamageWeight.
            sb.AppendLine( "Class,Tier,Spell,FinalIngame,WorkingFinal,Diff,DPS,DPA,ShotCount,Atk,Ammo,Knockback,Caliber,Speed,TTL,MaxDist,ShotSize,Cooldown,,MeleeMult,CleaveMult,SlideMult,HomingMult,AOEMult,KnockMult,SpeedMult,RangeMult,SizeMult,SelfDamage,SelfDamageWeight" );
            // Spreadsheet row numbers start at 2 because row 1 holds the header.
            int l = 2;
            for ( int i = 0; i < PlayerAttackSpells.Count; i++ ) {
                atd = PlayerAttackSpells[i];
                if ( atd.atk == null ) continue;
                sb.Append( atd.IsUsedByMageClassType ).Append( "," );
                sb.Append( atd.IsUsedByMageClassOfTier ).Append( "," );
                sb.Append( atd.RawType.ToString() ).Append( "," );
                sb.Append( atd.atk.FinalAttackQuotient.ToString( "0.##" ) ).Append( "," );
                // Column E is a spreadsheet formula that rebuilds the quotient from this row's
                // cells, so edited cells recalculate.
                sb.Append( "=" );

                // Example for row 5 with ammo and self-damage: =((J5-(AD5*AC5))/K5)*I5 followed by
                // the non-neutral multiplier cells.
                if ( atd.AmmoRequired > 0 ) {
                    sb.Append( "(" );
                    if ( atd.AmountToSelfDamageCaster > 0 ) {
                        sb.Append( "(" );
                        sb.Append( "J" ).Append( l ); sb.Append( "-(" );
                        sb.Append( "AD" ).Append( l ); sb.Append( "*" );//AD
                        sb.Append( "AC" ).Append( l ); sb.Append( "))" );//AC
                    } else sb.Append( "J" ).Append( l );

                    sb.Append( "/" );
                    sb.Append( "K" ).Append( l );//K
                    sb.Append( ")" );
                } else {
                    // Spells without ammo divide by the cooldown in column R instead of the ammo
                    // in column K.
                    sb.Append( "(" );
                    if ( atd.AmountToSelfDamageCaster > 0 ) {
                        sb.Append( "(" );
                        sb.Append( "J" ).Append( l ); sb.Append( "-(" );
                        sb.Append( "AD" ).Append( l ); sb.Append( "*" );//AD
                        sb.Append( "AC" ).Append( l ); sb.Append( "))" );//AC
                    } else sb.Append( "J" ).Append( l );

                    sb.Append( "/" );
                    sb.Append( "R" ).Append( l );//R
                    sb.Append( ")" );
                }
                // A multiplier cell is referenced only when its value is not 1, matching
                // WriteFloat, which leaves those cells blank.
                sb.Append( "*" ).Append( "I" ).Append( l );//I
                if ( atd.atk.MeleeMultiplier != 1 ) sb.Append( "*" ).Append( "T" ).Append( l );
                if ( atd.atk.CleavingMultiplier != 1 ) sb.Append( "*" ).Append( "U" ).Append( l );
                if ( atd.atk.SlidingMultiplier != 1 ) sb.Append( "*" ).Append( "V" ).Append( l );
                if ( atd.atk.HomingMultiplier != 1 ) sb.Append( "*" ).Append( "W" ).Append( l );
                if ( atd.atk.AreaOfEffectMultiplier != 1 ) sb.Append( "*" ).Append( "X" ).Append( l );
                if ( atd.atk.KnockbackMultiplier != 1 ) sb.Append( "*" ).Append( "Y" ).Append( l );
                if ( atd.atk.SpeedMultiplier != 1 ) sb.Append( "*" ).Append( "Z" ).Append( l );
                if ( atd.atk.RangeMultiplier != 1 ) sb.Append( "*" ).Append( "AA" ).Append( l );
                if ( atd.atk.ShotSizeMultiplier != 1 ) sb.Append( "*" ).Append( "AB" ).Append( l );
                sb.Append( "," );
                GameEntityTypeData data = GameEntityTypeData.Lookup[(int)atd.RelatedGameEntityType];
                // Column F shows the formula result minus the in-game value.
                sb.Append( "=E" ).Append( l ).Append( "-D" ).Append( l ).Append( "," );//can't get final in a single formula
                sb.Append( WriteFloat( atd.atk.BaseDPS ) ).Append( "," );
                // DPA and Ammo cells are left empty for spells that do not use ammo, keeping the
                // columns aligned.
                if ( atd.UsesAmmo ) sb.Append( WriteFloat( atd.atk.BaseDPA ) ).Append( "," ); else sb.Append( "," );
                sb.Append( atd.atk.FinalNumberOfShots.ToString() ).Append( "," );
                sb.Append( atd.BaseAttack.ToString( "0.##" ) ).Append( "," );
                if ( atd.UsesAmmo ) sb.Append( atd.AmmoRequired.ToString( "0" ) ).Append( "," ); else sb.Append( "," );
                sb.Append( WriteInt( atd.atk.KnockbackRate ) ).Append( "," );
                if ( data.ActorSubData != null ) sb.Append( data.ActorSubData.Caliber );
                sb.Append( "," );
                sb.Append( WriteFloat2( atd.atk.MovementSpeed ) ).Append( "," );
                sb.Append( atd.atk.TimeToLive.ToString( "0.##" ) ).Append( "," );
                sb.Append( WriteFloat2( atd.atk.MaximumDistanceTraveled ) ).Append( "," );
                sb.Append( atd.atk.ShotSize.ToString( "0.##" ) ).Append( "," );
                sb.Append( atd.atk.MaxCooldown.ToString( "0.###" ) ).Append( "," );
                // Empty column S separates the raw inputs from the multipliers.
                sb.Append( "," );
                sb.Append( WriteFloat( atd.atk.MeleeMultiplier ) ).Append( "," );
                sb.Append( WriteFloat( atd.atk.CleavingMultiplier ) ).Append( "," );
                sb.Append( WriteFloat( atd.atk.SlidingMultiplier ) ).Append( "," );
                sb.Append( WriteFloat( atd.atk.HomingMultiplier ) ).Append( "," );
                sb.Append( WriteFloat( atd.atk.AreaOfEffectMultiplier ) ).Append( "," );
                sb.Append( WriteFloat( atd.atk.KnockbackMultiplier ) ).Append( "," );
                sb.Append( WriteFloat( atd.atk.SpeedMultiplier ) ).Append( "," );
                sb.Append( WriteFloat( atd.atk.RangeMultiplier ) ).Append( "," );
                sb.Append( WriteFloat( atd.atk.ShotSizeMultiplier ) ).Append( "," );
                sb.Append( WriteInt( atd.AmountToSelfDamageCaster ) ).Append( "," );
                sb.Append( WriteFloat2( atd.atk.SelfDamagingHealthWeight ) ).Append( "," );
                sb.AppendLine();
                // Advances the row number to match the next line written.
                l++;
            }
            Configuration.WriteToInfoFile( "AttackInfo.csv", sb.ToString(), false, 0 );
        }
    }
    /// <summary>
    /// Writes 1 as an empty cell so neutral multipliers stand out; other values are rounded to at
    /// most two decimals.
    /// </summary>
    private static string WriteFloat( float F ) {
        if ( F == 1f ) return "";
        return F.ToString( "0.##" );
    }
    /// <summary>
    /// Zero and negative values become empty cells.
    /// </summary>
    private static string WriteInt( int I ) {
        if ( I <= 0 ) return "";
        return I.ToString();
    }
    /// <summary>
    /// Values at or below the given threshold become empty cells.
    /// </summary>
    private static string WriteInt( int I, int IgnoreBelow ) {
        if ( I <= IgnoreBelow ) return "";
        return I.ToString();
    }
    /// <summary>
    /// Non-positive values become empty; others use the default float format without rounding.
    /// </summary>
    private static string WriteFloat2( float F2 ) {
        if ( F2 <= 0 ) return "";
        return F2.ToString();
    }
    /// <summary>
    /// Loads images for every linked resource: spawning profiles, the related condition and entity
    /// type, applied conditions and the icon.
    /// </summary>
    public void PreloadAllImages() {
        if ( OnTriggerNonSimEffectSpawningProfiles != null ) {
            for ( int i = 0; i < OnTriggerNonSimEffectSpawningProfiles.Count; i++ )
                OnTriggerNonSimEffectSpawningProfiles[i].TypeData.PreloadAllImages();
        }

        if ( RelatedOngoingConditionType != OngoingConditionType.None )
            OngoingConditionTypeData.Lookup[(int)RelatedOngoingConditionType].PreloadAllImages();

        if ( RelatedGameEntityType != GameEntityType.None )
            GameEntityTypeData.Lookup[(int)RelatedGameEntityType].PreloadAllImages();

        if ( ConditionTypesAppliedToTargets != null ) {
            for ( int i = 0; i < ConditionTypesAppliedToTargets.Count; i++ )
                OngoingConditionTypeData.Lookup[(int)ConditionTypesAppliedToTargets[i]].PreloadAllImages();
        }

        if ( AbilityIcon != null ) AbilityIcon.CheckIfNeedsToLoad();
    }
    /// <summary>
    /// Unloads only the spawning-profile images; the other resources that PreloadAllImages loads
    /// are not touched here.
    /// </summary>
    public void UnloadAllImages() {
        if ( OnTriggerNonSimEffectSpawningProfiles != null ) {
            for ( int i = 0; i < OnTriggerNonSimEffectSpawningProfiles.Count; i++ )
                OnTriggerNonSimEffectSpawningProfiles[i].TypeData.UnloadAllImages();
        }
    }
    /// <summary>
    /// Takes the pattern's on-trigger profile list, falling back to its per-frame list when that is
    /// null or empty; the field then refers to the pattern data's list object.
    /// </summary>
    public void AddNonSimEffectSpawningProfileListsFromParticlePattern( ParticlePattern Pattern ) {
        ParticlePatternData data = ParticlePatternData.Lookup[(int)Pattern];
        if ( data == null ) return;
        OnTriggerNonSimEffectSpawningProfiles = data.OnTriggerNonSimEffectSpawningProfiles;
        if ( OnTriggerNonSimEffectSpawningProfiles == null
             || OnTriggerNonSimEffectSpawningProfiles.Count == 0 )
            OnTriggerNonSimEffectSpawningProfiles = data.PerFrameNonSimEffectSpawningProfiles;
    }
    /// <summary>
    /// Switches on BaseType, so variants share their root ability's duration; any ability not
    /// listed lasts 0.
    /// </summary>
    public float GetEffectiveSecondsEffectLasts() {
        switch ( BaseType) {
            case AbilityType.RideTheLightning: return 0.42f;
            case AbilityType.LightningRocket: 
            case AbilityType.FeatherFlight: return 0.4f;
        }
        return 0;
    }

    /// <summary>
    /// With the default 24: Monster 24, Featherweight 72, Apprentice 48, Adept 48, Skilled and Hero
    /// 32, and 24 for the top two levels or any other value.
    /// </summary>
    public int CalculateMonsterOnlyAttacksIfRangeIs_AllowedDeviance() {
        switch (World.Instance.CurrentCombatDifficulty) {
			case CombatDifficultyLevel.d0_Monster:
				return OnlyAttacksIfRangeIs_AllowedDeviance;
            case CombatDifficultyLevel.d1_Featherweight:
                return OnlyAttacksIfRangeIs_AllowedDeviance + OnlyAttacksIfRangeIs_AllowedDeviance + OnlyAttacksIfRangeIs_AllowedDeviance;
            case CombatDifficultyLevel.d2_Apprentice:
                // Integer math multiplies before dividing, so 72 × 2 / 3 gives exactly 48.
                return (OnlyAttacksIfRangeIs_AllowedDeviance + OnlyAttacksIfRangeIs_AllowedDeviance + OnlyAttacksIfRangeIs_AllowedDeviance) * 2 / 3;
            case CombatDifficultyLevel.d3_Adept:
                return OnlyAttacksIfRangeIs_AllowedDeviance + OnlyAttacksIfRangeIs_AllowedDeviance;
            case CombatDifficultyLevel.d4_Skilled:
            case CombatDifficultyLevel.d5_Hero:
                return (OnlyAttacksIfRangeIs_AllowedDeviance + OnlyAttacksIfRangeIs_AllowedDeviance) * 2 / 3;
            case CombatDifficultyLevel.d6_MasterHero:
            case CombatDifficultyLevel.d7_TheChosenOne:
                return OnlyAttacksIfRangeIs_AllowedDeviance;
        }

        return OnlyAttacksIfRangeIs_AllowedDeviance;
    }
         
    /// <summary>
    /// The getter reports an assertion failure in single player; the setter reports one if a value
    /// was already set or if NotSet is passed.
    /// </summary>
    public AbilityMultiplayerModelType MultiplayerModelType {
        get {
            if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayer ) ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData.MultiplayerModelType_get called while Game.Instance.ProcessMode == ProcessMode.SinglePlayer!" );

            return multiplayerModelType;
        }
        set {
            if ( multiplayerModelType != AbilityMultiplayerModelType.NotSet ) ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData.MultiplayerModelType_set called while multiplayerModelType != AbilityMultiplayerModelType.NotSet!" );
            if ( value == AbilityMultiplayerModelType.NotSet ) ZenmevelDebugging.ProcessAssertionFailure( "AbilityTypeData.MultiplayerModelType_set called with value == AbilityMultiplayerModelType.NotSet!" );
            
            multiplayerModelType = value;
        }
    }
}
