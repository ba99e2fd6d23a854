using System;
using System.Linq;
using UnityEngine;


public partial class GameEntity
{
    /// <summary>
    /// Decides whether a move to (ProposedX, ProposedY) counts as coming down onto a tile whose top
    /// is at OtherY. Entities that ignore top-solid constraints always return true. Flying, rising,
    /// or non-actor entities return false.
    /// </summary>
    public bool CalculateIsThisFallingFromAboveTile( int ProposedX, int ProposedY, int OtherY )
    {
        if ( TypeData.CollisionProfile.IgnoresAllTopSolidConstraints == true ) return true; //characters ignore this condition
        if ( ActorInstanceSubData == null || TypeData.ActorSubData == null ) return false;
        if ( GetEffectiveCanFly( false ) == true ) return false;
        // A negative Y rate disqualifies the move, so only a rate of zero or above can count as
        // falling onto the tile.
        if ( ActorInstanceSubData.CurrentMovementRateY < 0 )
            return false;

        int checkY;
        // When the proposed point is the current one, the crossing is measured from PriorLocation
        // to the current Y. Otherwise it is measured from the current Y to the proposed Y.
        // Example: with OtherY 10, current Y 8 and proposed Y 12, the result is true because 12 >=
        // 10 and 8 <= 10.
        if ( ProposedX == CurrentLocation.X && ProposedY == CurrentLocation.Y )
        { //we are indeed describing the current existing tile, so base it on the current location
            checkY = CurrentLocation.Y;
            return ( checkY >= OtherY &&
                     ActorInstanceSubData.PriorLocation.Y <= OtherY );
        }
        else
        {
            checkY = ProposedY;
            return ( checkY >= OtherY &&
                     CurrentLocation.Y <= OtherY );
        }
    }
    public bool CalculateIsThisFallingFromAboveEntity( ZenmevelPoint ProposedLocation, GameEntity OtherEntity )
    {
        return CalculateIsThisFallingFromAboveEntity( ProposedLocation.X, ProposedLocation.Y, OtherEntity );
    }
    /// <summary>
    /// Returns true whenever OtherEntity is not top-solid-only, so callers get true for every
    /// ordinary solid. A null OtherEntity gives false.
    /// </summary>
    public bool CalculateIsThisFallingFromAboveEntity( int ProposedX, int ProposedY, GameEntity OtherEntity )
    {
        if ( OtherEntity == null ) return false;
        if ( TypeData.CollisionProfile.IgnoresAllTopSolidConstraints == true ) return true; //characters ignore this condition
        if ( OtherEntity.TypeData.CollisionProfile.IsTopSolidOnly == false ) return true; //otherEntity isn't top-solid, so nothing is special
        if ( ActorInstanceSubData == null || TypeData.ActorSubData == null ) return false;
        if ( GetEffectiveCanFly( false ) == true ) return false;
        if ( ActorInstanceSubData.CurrentMovementRateY < 0 )
            return false;

        // The platform spans from Y minus its effective height up to Y. Example: Y 40 and height 6
        // accept proposed Y values 34 through 40 inclusive.
        int effectiveHeight = OtherEntity.GetEffectiveCollisionWithActorHeight();
        int upperY = OtherEntity.CurrentLocation.Y;
        int lowerY = OtherEntity.CurrentLocation.Y - effectiveHeight;

        if ( ProposedY >= lowerY && ProposedY <= upperY )
            return true;

        return false;
    }

    /// <summary>
    /// This is a bit expensive for performance, but needed to know whether there's a collision when first trying to calculate movement.  Later the other version of it is cheaper.
    /// Also, it alters this entity, which is another reason that it only runs at that point.
    /// </summary>
    public bool IsValidToCollideWithOtherEntity( GameEntity OtherEntity, ZenmevelPoint ProposedLocation, bool CanBeFallingFromAbove, CollisionType CollisionType, CollisionFlags CollisionFlags, ref int LowestTopSolidY )
    {
        return IsValidToCollideWithOtherEntity( OtherEntity, ProposedLocation, GetAttackStance(), CanBeFallingFromAbove, CollisionType, CollisionFlags, ref LowestTopSolidY );
    }
    /// <summary>
    /// This is the version of it used when you already have an attackstance set, so that it's not likely to end up being called twice on the same entity in the same function
    /// </summary>
    public bool IsValidToCollideWithOtherEntity( GameEntity OtherEntity, ZenmevelPoint ProposedLocation, AttackStance ThisAttackStance, bool CanBeFallingFromAbove, CollisionType CollisionType, CollisionFlags CollisionFlags, ref int LowestTopSolidY )
    {
        if ( GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereIShouldNotGoThroughSolidWallsAndStuff ) ||
            OtherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.CollisionsWhereOtherEntitiesShouldNotBeBlockedByMe ) )
            return false;

        // A scale of zero or below, or any recorded death time (0 or more), removes the entity
        // from collision on either side.
        if ( CurrentScaleSim <= 0 || OtherEntity.CurrentScaleSim <= 0 ) return false;
        if ( SecondsSinceDeathByProcessedByServer >= 0 || OtherEntity.SecondsSinceDeathByProcessedByServer >= 0 ) return false;

        // The two invincibility checks are asymmetric. The first can be overridden by the hostile
        // entity's profile flag ContinuesToCollideWithInvinciblePlayers, but the second has no
        // such override.
        if ( PlayerCharacterInstanceSubData != null && PlayerCharacterInstanceSubData.RemainingSecondsOfPostDamageInvincibility > 0
             && OtherEntity.GetIsHostileTo( this )
             && OtherEntity.TypeData.CollisionProfile.ContinuesToCollideWithInvinciblePlayers == false )
            return false; //this does tangentially block hostile entities from passing through players who are invincible after damage

        if ( OtherEntity.PlayerCharacterInstanceSubData != null && OtherEntity.PlayerCharacterInstanceSubData.RemainingSecondsOfPostDamageInvincibility > 0
             && GetIsHostileTo( OtherEntity ) )
            return false;
        

        //this monster is freshly spawned, so hurry up and become semisolid already
        if (( CharacterInstanceSubData != null )
            && ( CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn > 0 ) )
        {
            if ( OtherEntity.TypeData.CollisionProfile.IsSpellActorForCollisions == true )
                return false;
            if ( OtherEntity.TypeData.CollisionProfile.IsCharacterForCollisions == true )
                return false;
        }
        if ( ( OtherEntity.CharacterInstanceSubData != null )
              && ( OtherEntity.CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn > 0 ) )
        {
            if ( TypeData.CollisionProfile.IsSpellActorForCollisions == true )
                return false;
            if ( TypeData.CollisionProfile.IsCharacterForCollisions == true )
                return false;
        }

        if ( OtherEntity.ActorInstanceSubData != null
            && OtherEntity.ActorInstanceSubData.ShouldSkipRendering == true )
            return false;
        // The 0.4 alpha threshold applies in both directions and only makes spell actors skip
        // collision. Non-spell collisions with night-camouflaged entities still happen.
        if ( OtherEntity.ActorInstanceSubData != null
            && OtherEntity.ActorInstanceSubData.CurrentNighttimeAlpha <= 0.4f
            && TypeData.CollisionProfile.IsSpellActorForCollisions == true )
            return false; //stuff with insane night camo does not collide with spells
        
        if ( ActorInstanceSubData != null
            && ActorInstanceSubData.CurrentNighttimeAlpha <= 0.4f
            && OtherEntity.TypeData.CollisionProfile.IsSpellActorForCollisions == true )
            return false; //stuff with insane night camo does not collide with spells
        

        bool otherIsFallingFromAbove = CanBeFallingFromAbove && CalculateIsThisFallingFromAboveEntity( ProposedLocation, OtherEntity );
        bool thisIsMovingDownward = ActorInstanceSubData != null && ActorInstanceSubData.CurrentMovementRateY < 0;
        PlayerCollisionType ThisPlayerCollisionType = this.CalculatePlayerCollisionType();
        PlayerCollisionType OtherPlayerCollisionType = OtherEntity.CalculatePlayerCollisionType();

        // The higher of the two player collision types is used, so the stricter value from either
        // side governs the CollidesWith test.
        PlayerCollisionType PlayerCollisionTypeToUse = ( ThisPlayerCollisionType > OtherPlayerCollisionType
                                                            ? ThisPlayerCollisionType
                                                            : OtherPlayerCollisionType );

        if ( !TypeData.CollidesWith( OtherEntity.TypeData, EffectiveEntityCollisionDepth, OtherEntity.EffectiveEntityCollisionDepth, otherIsFallingFromAbove, thisIsMovingDownward, CollisionType, CollisionFlags, PlayerCollisionTypeToUse ) )
            return false;

        // The self check comes after CollidesWith, so CollidesWith may be called with the same
        // entity on both sides.
        if ( OtherEntity == this )
            return false;

        if ( TypeData.CanCollideWithCreator == false && OtherEntity.PrimaryKeyID == CreatedByEntityWithID )
            return false;
        if ( OtherEntity.TypeData.CanCollideWithCreator == false && PrimaryKeyID == OtherEntity.CreatedByEntityWithID )
            return false;
        if ( ParentEntity != null && ParentEntity.PrimaryKeyID == OtherEntity.PrimaryKeyID ) // these two bits prevent entities from really ever colliding with a character group from the same character's player-controlled entity; it's as if their allegence reaches that deep
            return false;
        if ( OtherEntity.ParentEntity != null && OtherEntity.ParentEntity.PrimaryKeyID == PrimaryKeyID ) // these two bits prevent entities from really ever colliding with a character group from the same character's player-controlled entity; it's as if their allegence reaches that deep
            return false;

        // Entities whose movement this process may not collide locally are skipped only when the
        // caller sets this flag.
        if ( ( CollisionFlags & CollisionFlags.IgnoreEntitiesThatAreHavingTheirMovementPlayedBack ) == CollisionFlags.IgnoreEntitiesThatAreHavingTheirMovementPlayedBack )
        {
            if ( OtherEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayNotDoLocalCollisionForThisEntity() == true )
                return false;
        }

        //we may bounce off of eachother if we're friendly, but we shouldn't be able to stop eachother from attacking -- except for friendly monsters, who really ought to be allowed to do that now and again
        if ( !TypeData.CanCollideWithActorsOfTheSameAllegianceAsTheCreator || !OtherEntity.TypeData.CanCollideWithActorsOfTheSameAllegianceAsTheCreator )
        {
            if ( OtherEntity.TypeData.Category == GameEntityCategory.Actor &&
               TypeData.Category == GameEntityCategory.Actor
                && ThisAttackStance != AttackStance.Neutral
                && OtherEntity.GetAttackStance() == ThisAttackStance )
                return false;
            if ( OtherEntity.TypeData.Category == GameEntityCategory.Actor &&
               TypeData.Category == GameEntityCategory.Actor
                && ThisAttackStance != AttackStance.Neutral
                && OtherEntity.GetAttackStance() == ThisAttackStance )
                return false;
        }
        
        if ( otherIsFallingFromAbove && OtherEntity.TypeData.CollisionProfile.IsTopSolidOnly
             && this.TypeData.CollisionProfile.CanCollideWithTopSolid )
        {
            int effectiveHeight = OtherEntity.GetEffectiveCollisionWithActorHeight();
            int topSideOfTile = OtherEntity.CurrentLocation.Y - effectiveHeight;

            // LowestTopSolidY keeps the smallest platform top seen, stored one below it. Example:
            // a top of 34 under a current value of 50 stores 33. It is updated even when the
            // collision is rejected later.
            if ( topSideOfTile < LowestTopSolidY )
                LowestTopSolidY = topSideOfTile - 1;
        }


        // With CollisionType.WithActor, an actor whose type has a cleave or explosion ability is
        // never collided with directly unless its type allows it.
        if ( CollisionType == CollisionType.WithActor )
        {
            if ( OtherEntity.TypeData.ActorSubData != null && 
                OtherEntity.TypeData.ActorSubData.AllowCollisionsWithEntityEvenIfExplosiveOrCleaving == false )
            {
                if ( OtherEntity.TypeData.ActorSubData.AbilityToApplyOnCleave != null
                    || OtherEntity.TypeData.ActorSubData.AbilityToApplyOnExplosion != null )
                    return false; //this is marked as explosive; these cannot be collided with directly, since they will do their thing
            }
        }

        //here we have a special case for top-solid things, that makes it so that the current tick's movement is not executed if it moves to be over the 
        //top-solid terrain during an upwards movement for the entity in question, because we internally want to prevent them from "teleporting" onto top-solid
        //terrain from a lower Y, especially in the case of if they are beneath it, instead of only if they are standing on it OR moving down.  
        //This check will also fail for any terrain that isn't top-solid only, obviously, which protects the jumping there as well.
        if ( OtherEntity.TypeData.CollisionProfile.IsTopSolidOnly
             && this.TypeData.CollisionProfile.CanCollideWithTopSolid
             && ActorInstanceSubData != null
             && ActorInstanceSubData.TargetMovementDeltaY > 0 )
        {
            // Records the current Y as the falling start point, then cancels this step's move onto
            // top-solid terrain while the target delta is upward.
            ActorInstanceSubData.PointHasBeenFallingSince = this.CurrentLocation.Y;
            return false; //just stop this movement
        }
        
        return true;
    }


    public void TryToCleaveOtherEntityAllInOneStep( GameEntity OtherEntity )
    {
        // The check must pass before the action runs, because the action assumes its state is
        // valid.
        if (CheckIfValidToCleaveOtherEntity( OtherEntity ) ) //the first half is a bottleneck all calls to this must go through
            DoCleaveAgainstOtherEntityAfterAlreadyHavingCheckedValidity( OtherEntity ); //the second half should not be called more than once, since it assumes sanity
    }
    public bool CheckIfValidToCleaveOtherEntity( GameEntity OtherEntity )
    {
        if ( ActorInstanceSubData == null
            || CurrentChunk == null )
            return false;
        // TypeData.ActorSubData is read without a null check. Only ActorInstanceSubData being
        // non-null is tested first.
        if ( TypeData.ActorSubData.AbilityToApplyOnCleave == null )
            return false; //this cannot cleave anything
        if ( GetCanMeleeOrCleaveOtherEntity( OtherEntity ) == false )
            return false;

        // Targets that are this entity, marked for removal, or at zero or negative stamina are
        // never struck.
        if ( OtherEntity == this
             || OtherEntity.DoNotSetDirectly_ToBeRemovedNow 
             || OtherEntity.CurrentStamina <= 0 )
            return false;
        //no use of not OtherEntity.IsEnabled, since it is assumed the caller checked that
        if ( OtherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.NewAbilityUse ) ||
             GetIsConsideredAbsentFromChunk( AbsenteeType.NewAbilityUse ) )
            return false;

        if ( GetIsOtherEntityImmuneToFriendlyFireFromMe( OtherEntity ) )
            return false;

        if ( GetIsStillOnCooldown( TypeData.ActorSubData.AbilityToApplyOnCleave.TypeData ) )
            return false;

        if ( OtherEntity.ActorInstanceSubData != null && OtherEntity.ActorInstanceSubData.ShouldSkipRendering == true )
            return false;
        if ( ActorInstanceSubData != null && ActorInstanceSubData.ShouldSkipRendering == true )
            return false;

        return true;
    }
    private void DoCleaveAgainstOtherEntityAfterAlreadyHavingCheckedValidity( GameEntity OtherEntity )
    {
        // The cleave is logged with a fixed 1 second, and this happens before the invincibility
        // check, so strikes on an invincible target are still logged.
        LogMeleeOrCleaveAgainstOtherEntity( OtherEntity, 1 );
        if ( OtherEntity.ActorInstanceSubData != null &&
           OtherEntity.ActorInstanceSubData.IsInvincibleThisFrame )
            return;

        bool allowsTextInterjection;

        //extra complexity to avoid melee/cleave attacks for being diverted by the character's telegraph/retarget status ... i do not want melees/cleaves to have to worry about where the character's mouse or joystick points and go awry, so to speak
        if ( OtherEntity.TypeData.ActorSubData != null
             && OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckWhileTelegraphing != TextInterjectionType.None
             && OtherEntity.ActorInstanceSubData != null
             && OtherEntity.ActorInstanceSubData.RemainingTelegraphingTime <= 0 )
        {
            // The weakspot flicker fires on every blocked cleave, but the text fires at most once
            // per 1300 ms per target because the timestamp is rewritten only when text is shown.
            // The same throttle and the same timestamp field are shared by all four blocked
            // branches.
            allowsTextInterjection = ( DateTime.Now - OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing ).TotalMilliseconds > 1300;
            OtherEntity.TriggerSpellHitOnWeakspot( GetAffectedWeakspotFromCollisionWith( OtherEntity ), this, 100 ); //just to simulate some flickering, so it's more obvious that it was blocked above it
            if ( allowsTextInterjection )
            {
                OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing = DateTime.Now;
                CreateFloatingTextForMinorEvent( Language.Current.GetValue( "BlockedByNotTelegraphing" ), ColorMath.LightRed, 14, 0.75f );
                TellLocalPlayerAboutBlockedByNotTelegraphing( OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckWhileTelegraphing );
            }
        }
        else if ( OtherEntity.TypeData.ActorSubData != null
        && OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckByGettingThisClose > 0
        && OtherEntity.FindNearestPlayerDistance() > OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckByGettingThisClose )
        {
            allowsTextInterjection = ( DateTime.Now - OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing ).TotalMilliseconds > 1300;
            OtherEntity.TriggerSpellHitOnWeakspot( GetAffectedWeakspotFromCollisionWith( OtherEntity ), this, 100 ); //just to simulate some flickering, so it's more obvious that it was blocked above it
            if ( allowsTextInterjection )
            {
                OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing = DateTime.Now;
                CreateFloatingTextForMinorEvent( Language.Current.GetValue( "BlockedByNotBeingCloseEnough" ), ColorMath.LightRed, 14, 0.75f );
            }
        }
        else if ( OtherEntity.TypeData.ActorSubData != null
            && OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckWhileMovingAtLeastThisSpeed > 0
            && OtherEntity.ActorInstanceSubData != null
            && OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckWhileMovingAtLeastThisSpeed > Math.Abs( OtherEntity.ActorInstanceSubData.CurrentMovementRateX + OtherEntity.ActorInstanceSubData.CurrentMovementRateY ) )
        {
            allowsTextInterjection = ( DateTime.Now - OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing ).TotalMilliseconds > 1300;
            OtherEntity.TriggerSpellHitOnWeakspot( GetAffectedWeakspotFromCollisionWith( OtherEntity ), this, 100 ); //just to simulate some flickering, so it's more obvious that it was blocked above it
            if ( allowsTextInterjection )
            {
                OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing = DateTime.Now;
                CreateFloatingTextForMinorEvent( Language.Current.GetValue( "BlockedByNotMovingFastEnough" ), ColorMath.LightRed, 14, 0.75f );
                TellLocalPlayerAboutBlockedByNotTelegraphing( OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckWhileMovingAtLeastASpeed );
            }
        }
        else if ( OtherEntity.TypeData.ActorSubData != null &&
           OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckBySpellsWithACaliberOfAtLeast > TypeData.ActorSubData.Caliber )
        {
            allowsTextInterjection = ( DateTime.Now - OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing ).TotalMilliseconds > 1300;
            OtherEntity.TriggerSpellHitOnWeakspot( GetAffectedWeakspotFromCollisionWith( OtherEntity ), this, 100 ); //just to simulate some flickering, so it's more obvious that it was blocked above it
            if ( allowsTextInterjection )
            {
                OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing = DateTime.Now;
                CreateFloatingTextForMinorEvent( Language.Current.GetValue( "BlockedByTooLowOfACaliber" ), ColorMath.LightRed, 14, 0.75f );
            }
        }
        else
        {
            // Only this branch queues the ability. Every branch above only flickers the target and
            // may show text, and no damage is applied.
            QueuedAbilityUse queuedUse = QueuedAbilityUse.Create( this, OtherEntity, TypeData.ActorSubData.AbilityToApplyOnCleave );
            queuedUse.AffectedWeakspotIndex = GetAffectedWeakspotFromCollisionWith( OtherEntity );
            // FloatMagnitude carries the knockback angle from CalculateKnockbackAngle, not a
            // damage amount.
            queuedUse.FloatMagnitude = CalculateKnockbackAngle( OtherEntity, TypeData.ActorSubData.AbilityToApplyOnCleave.TypeData );
            CurrentChunk.QueueAbilityUse( queuedUse );
        }
    }
    /// <summary>
    /// Queues a one-time interjection for the local player when this entity was created by the
    /// player's controlled entity. Exits when no run is active, on a multiplayer server, or when
    /// that interjection type has already been encountered.
    /// </summary>
    private void TellLocalPlayerAboutBlockedByNotTelegraphing( TextInterjectionType TellLocalPlayerAboutBlockedByNotTelegraphingType )
    {
        if ( Game.Instance.RunStatus == RunStatus.GameStart )
            return;
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            return;
        if ( CreatedByEntityWithID != Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID )
            return;
        if ( Game.Instance.LocalPlayerAccount.EncounteredOneTimeInterjectionTypes.Contains( TellLocalPlayerAboutBlockedByNotTelegraphingType ) )
            return;
        QueuedAbilityUse textInterjection = QueuedAbilityUse.Create( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.StartTextInterjection ) );
        textInterjection.TextInterjectionType = TellLocalPlayerAboutBlockedByNotTelegraphingType;
        Game.Instance.QueueAbilityUse( textInterjection );
    }
    private void TellLocalPlayerAboutBlockedByShieldingWeakspot( GameEntity CreatingEntity )
    {
        if ( Game.Instance.RunStatus == RunStatus.GameStart )
            return;
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer )
            return;
        // This compares entities by reference, while the telegraph variant compares
        // CreatedByEntityWithID with the primary key.
        if ( CreatingEntity != Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity )
            return;
        if ( TypeData.ActorSubData == null || TypeData.ActorSubData.TellLocalPlayerAboutBlockedByShieldingWeakspot == TextInterjectionType.None )
            return;
        if ( Game.Instance.LocalPlayerAccount.EncounteredOneTimeInterjectionTypes.Contains( TypeData.ActorSubData.TellLocalPlayerAboutBlockedByShieldingWeakspot ) )
            return;
        QueuedAbilityUse textInterjection = QueuedAbilityUse.Create( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.StartTextInterjection ) );
        textInterjection.TextInterjectionType = TypeData.ActorSubData.TellLocalPlayerAboutBlockedByShieldingWeakspot;
        Game.Instance.QueueAbilityUse( textInterjection );
    }


    public void TryToMeleeOtherEntityAllInOneStep( GameEntity OtherEntity )
    {
        if ( CheckIfValidToMeleeOtherEntity( OtherEntity ) ) //the first half is a bottleneck all calls to this must go through
            DoMeleeAgainstOtherEntityAfterAlreadyHavingCheckedValidity( OtherEntity ); //the second half should not be called more than once, since it assumes sanity
    }
    public bool CheckIfValidToMeleeOtherEntity( GameEntity OtherEntity )
    {
        if ( ActorInstanceSubData == null
            || CurrentChunk == null )
            return false;
        if ( ActorInstanceSubData.aiCurrentBehavior == null
            || ActorInstanceSubData.aiCurrentBehavior.MeleeAttack == null
            || ActorInstanceSubData.aiCurrentBehavior.MeleeAttack.RawType == AbilityType.None )
            return false; //this cannot melee anything

        //we only allow this ability to be used against targeting that has been given explicit permission -- this prevents double and triple melees
        if (ActorInstanceSubData.aiCurrentBehavior.MeleeAttack.DoesNotRequireTargetingPermissionNetworkingPurposes == false
            && OtherEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesTargetingThisEntity() == false )
            return false;
        if ( GetCanMeleeOrCleaveOtherEntity( OtherEntity ) == false )
            return false;

        if ( OtherEntity == this
             || OtherEntity.DoNotSetDirectly_ToBeRemovedNow
             || OtherEntity.CurrentStamina <= 0 )
            return false;
        //no use of not OtherEntity.IsEnabled, since it is assumed the caller checked that
        if ( OtherEntity.GetIsConsideredAbsentFromChunk( AbsenteeType.NewAbilityUse ) ||
             GetIsConsideredAbsentFromChunk( AbsenteeType.NewAbilityUse ) )
            return false;

        if ( GetIsOtherEntityImmuneToFriendlyFireFromMe( OtherEntity ) )
            return false;

        if ( TypeData.ActorSubData.CanUseMeleeAgainstSpells == false )
        {
            if ( OtherEntity.TypeData.CollisionProfile.IsSpellActorForCollisions == true )
                return false;
        }

        // Targets with the LovesEveryone stance can never be meleed, whatever their allegiance.
        if ( OtherEntity.TypeData.CollisionProfile.AttackStance == AttackStance.LovesEveryone )
            return false; //some things cannot be struck cruelly

        // The melee ability type is indexed by its raw enum value, so RawType must be within the
        // lookup table's bounds.
        AbilityTypeData mod = AbilityTypeData.Lookup[(int)ActorInstanceSubData.aiCurrentBehavior.MeleeAttack.RawType];
        if ( GetIsStillOnCooldown(mod) )
            return false;
        if ( OtherEntity.ActorInstanceSubData != null && OtherEntity.ActorInstanceSubData.ShouldSkipRendering == true )
            return false;
        if ( ActorInstanceSubData != null && ActorInstanceSubData.ShouldSkipRendering == true )
            return false;

        return true;
    }
    private void DoMeleeAgainstOtherEntityAfterAlreadyHavingCheckedValidity( GameEntity OtherEntity )
    {
        // The same lookup passed the cooldown check in CheckIfValidToMeleeOtherEntity. Calling
        // this without that check skips the null guards on aiCurrentBehavior and MeleeAttack.
        AbilityTypeData mod = AbilityTypeData.Lookup[(int)ActorInstanceSubData.aiCurrentBehavior.MeleeAttack.RawType];
        // 0.5 s is the floor for the logged cooldown. Entries shorter than this never lower it,
        // and with no cooldowns it stays 0.5.
        float cooldownSeconds = 0.5f;
        //we use the longest cooldown that can possibly be attached
        if ( mod.Cooldowns != null )
        {
            for ( int i = 0; i < mod.Cooldowns.Length; i++ ) 
            {
                AbilityTypeCooldownEntry cooldown = mod.Cooldowns[i];
                if ( cooldown.GetEffectiveCooldownFor( this, mod, null ) > cooldownSeconds )
                    cooldownSeconds = cooldown.GetEffectiveCooldownFor( this, mod, null );
            }
        }
        // The melee is logged, and so charged, before the invincibility and blocking checks. A
        // blocked or absorbed strike still counts against the cooldown.
        LogMeleeOrCleaveAgainstOtherEntity( OtherEntity, cooldownSeconds );
        if ( OtherEntity.ActorInstanceSubData != null &&
           OtherEntity.ActorInstanceSubData.IsInvincibleThisFrame )
            return;

        bool allowsTextInterjection;

        // The order of these branches sets which reason the player sees. The telegraph rule wins
        // over distance, distance wins over speed, and speed wins over caliber, and only the first
        // rule that fails is reported.
        if ( OtherEntity.TypeData.ActorSubData != null 
             && OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckWhileTelegraphing != TextInterjectionType.None 
            && OtherEntity.ActorInstanceSubData != null 
            && OtherEntity.ActorInstanceSubData.RemainingTelegraphingTime <= 0 )
        {
            // Applies to every blocked branch below: the weakspot hit with magnitude 100 and the
            // flicker fire on every blocked strike, but the floating text and interjection fire at
            // most once per 1300 ms per target. Example: blocked strikes at 0, 500 and 1400 ms
            // show text at 0 and 1400 only, because the timestamp is rewritten only when text is
            // shown.
            allowsTextInterjection = (DateTime.Now - OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing).TotalMilliseconds > 1300;
            OtherEntity.TriggerSpellHitOnWeakspot( GetAffectedWeakspotFromCollisionWith( OtherEntity ), this, 100 ); //just to simulate some flickering, so it's more obvious that it was blocked above it
            if ( allowsTextInterjection )
            {
                OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing = DateTime.Now;
                CreateFloatingTextForMinorEvent( Language.Current.GetValue( "BlockedByNotTelegraphing" ), ColorMath.LightRed, 14, 0.75f );
                TellLocalPlayerAboutBlockedByNotTelegraphing( OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckWhileTelegraphing );
            }
        }
        else if ( OtherEntity.TypeData.ActorSubData != null
            && OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckByGettingThisClose > 0 
            && OtherEntity.FindNearestPlayerDistance() > OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckByGettingThisClose )
        {
            allowsTextInterjection = ( DateTime.Now - OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing ).TotalMilliseconds > 1300;
            OtherEntity.TriggerSpellHitOnWeakspot( GetAffectedWeakspotFromCollisionWith( OtherEntity ), this, 100 ); //just to simulate some flickering, so it's more obvious that it was blocked above it
            if ( allowsTextInterjection )
            {
                OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing = DateTime.Now;
                CreateFloatingTextForMinorEvent( Language.Current.GetValue( "BlockedByNotBeingCloseEnough" ), ColorMath.LightRed, 14, 0.75f );
            }
        }
        else if ( OtherEntity.TypeData.ActorSubData != null
            && OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckWhileMovingAtLeastThisSpeed > 0
            && OtherEntity.ActorInstanceSubData != null
            && OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckWhileMovingAtLeastThisSpeed > Math.Abs( OtherEntity.ActorInstanceSubData.CurrentMovementRateX + OtherEntity.ActorInstanceSubData.CurrentMovementRateY ) )
        {
            allowsTextInterjection = ( DateTime.Now - OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing ).TotalMilliseconds > 1300;
            OtherEntity.TriggerSpellHitOnWeakspot( GetAffectedWeakspotFromCollisionWith( OtherEntity ), this, 100 ); //just to simulate some flickering, so it's more obvious that it was blocked above it
            if ( allowsTextInterjection )
            {
                OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing = DateTime.Now;
                CreateFloatingTextForMinorEvent( Language.Current.GetValue( "BlockedByNotMovingFastEnough" ), ColorMath.LightRed, 14, 0.75f );
                // This passes the value of CanOnlyBeStruckWhileMovingAtLeastASpeed to the
                // interjection, while the test above uses
                // CanOnlyBeStruckWhileMovingAtLeastThisSpeed.
                TellLocalPlayerAboutBlockedByNotTelegraphing( OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckWhileMovingAtLeastASpeed );
            }
        }
        else if ( OtherEntity.TypeData.ActorSubData != null &&
           OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckBySpellsWithACaliberOfAtLeast > TypeData.ActorSubData.Caliber )
        {
            allowsTextInterjection = ( DateTime.Now - OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing ).TotalMilliseconds > 1300;
            OtherEntity.TriggerSpellHitOnWeakspot( GetAffectedWeakspotFromCollisionWith( OtherEntity ), this, 100 ); //just to simulate some flickering, so it's more obvious that it was blocked above it
            if ( allowsTextInterjection )
            {
                OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing = DateTime.Now;
                CreateFloatingTextForMinorEvent( Language.Current.GetValue( "BlockedByTooLowOfACaliber" ), ColorMath.LightRed, 14, 0.75f );
            }
        }
        else
        {
            QueuedAbilityUse queuedUse = QueuedAbilityUse.Create( this, OtherEntity, Ability.Create( ActorInstanceSubData.aiCurrentBehavior.MeleeAttack.RawType ) );
            queuedUse.AffectedWeakspotIndex = GetAffectedWeakspotFromCollisionWith( OtherEntity );
            queuedUse.FloatMagnitude = CalculateKnockbackAngle( OtherEntity, mod );
            CurrentChunk.QueueAbilityUse( queuedUse );


            // Only a melee that actually lands resets the turn timers and starts the poor-turn
            // window from the type's value. Blocked strikes leave the attacker's turning
            // untouched.
            ActorInstanceSubData.SecondsDuringCurrentMaximumAngularTurn = 0;
            ActorInstanceSubData.SecondsRemainingForPoorAngularTurn = TypeData.ActorSubData.SecondsRemainingForPoorAngularTurnAfterHit;
        }
    }
}
