using System;
using System.Collections.Generic;
using UnityEngine;

public partial class GameEntity {
	public void TryToExplodeAgainstOtherEntity(GameEntity OtherEntity) {
		// Once this entity has exploded, every later contact is ignored.
		if(DoPreemptiveFadeoutDueToDetectedDeath)
			return;

		if(ActorInstanceSubData == null || CurrentChunk == null) return;
		if(TypeData.ActorSubData.AbilityToApplyOnExplosion == null) return;

		if(!TypeData.ActorSubData.AbilityToApplyOnExplosion.TypeData.DoesNotRequireTargetingPermissionNetworkingPurposes &&
		   !OtherEntity.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesTargetingThisEntity()) return;

		if(!GetCanMeleeOrCleaveOtherEntity(OtherEntity)) return;
		// Reference comparison, so a user-defined == operator on GameEntity is skipped.
		if((object)OtherEntity == (object)this || OtherEntity.DoNotSetDirectly_ToBeRemovedNow || OtherEntity.CurrentStamina <= 0) return;
		if(OtherEntity.GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse) ||
		   GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse)) return;

		if(OtherEntity.IsInvincible) return;
		if(OtherEntity.PlayerCharacterInstanceSubData != null && OtherEntity.PlayerCharacterInstanceSubData.RemainingSecondsOfPostDamageInvincibility > 0) return;

		if(OtherEntity.ActorInstanceSubData != null && OtherEntity.ActorInstanceSubData.IsInvincibleThisFrame &&
		   OtherEntity.TypeData.ActorSubData != null && OtherEntity.TypeData.ActorSubData.GetCanBeNPC(false, false, false)) return;
		
		//can't explode if cooling down
		if(GetIsStillOnCooldown(TypeData.ActorSubData.AbilityToApplyOnExplosion.TypeData)) return;

		if(OtherEntity.ActorInstanceSubData != null && OtherEntity.ActorInstanceSubData.ShouldSkipRendering) {
			//can't hit something invisible.  Similar to below; needed to prevent pets from attacking a cloaker from outside
			return;
		}

		if(ActorInstanceSubData != null && ActorInstanceSubData.ShouldSkipRendering) {
			return;
		}

		//if this is being targeted by its death explosion, and is something that we would do a fancier check to hit as a spell,
		//then we should make sure that those latter checks apply to how this works too.  Which means, we just blocked
		//the die-explosion and didn't hit the target at all.  Needed for the overworld ranged pet trying to hit something
		//over a wall, for instance.
		if(OtherEntity != null && OtherEntity.TypeData.ActorSubData != null && OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckWhileTelegraphing != TextInterjectionType.None && OtherEntity.ActorInstanceSubData != null && OtherEntity.ActorInstanceSubData.RemainingTelegraphingTime <= 0f) {
			// The tooltip shows at most once per 1300 ms per target. The block itself still
			// happens every time, and only the timestamp update is throttled. All four block
			// branches below share this one LastBlockedSpellWhenNotTelegraphing timestamp, so a
			// block of one kind also mutes the others.
			bool activateTooltip = (DateTime.Now - OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing).TotalMilliseconds > 1300;
			//trigger a generic block instead, and reset the otherentity to remove the possiblitity for damage
			OtherEntity.TriggerSpellHitOnWeakspot(GetAffectedWeakspotFromCollisionWith(OtherEntity), this, 100f);
			if(activateTooltip) {
				OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing = DateTime.Now;
				CreateFloatingTextForMinorEvent(Language.Current.GetValue("BlockedByNotTelegraphing"), ColorMath.LightRed, 14f, 0.75f);
				TellLocalPlayerAboutBlockedByNotTelegraphing(OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckWhileTelegraphing);
			}

			//reset
			OtherEntity = null;
		}

		//needed for oblisks
		if(OtherEntity != null && OtherEntity.TypeData.ActorSubData != null && OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckByGettingThisClose > 0 && OtherEntity.FindNearestPlayerDistance() > OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckByGettingThisClose) {
			bool activateTooltip = (DateTime.Now - OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing).TotalMilliseconds > 1300;
			OtherEntity.TriggerSpellHitOnWeakspot(GetAffectedWeakspotFromCollisionWith(OtherEntity), this, 100f);
			if(activateTooltip) {
				OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing = DateTime.Now;
				CreateFloatingTextForMinorEvent(Language.Current.GetValue("BlockedByNotBeingCloseEnough"), ColorMath.LightRed, 14f, 0.75f);
			}

			//reset
			OtherEntity = null;
		}
		{
			// The speed is the absolute value of X plus Y, not a vector length. Opposite
			// components cancel: rates of +5 and -5 read as 0, so such a target counts as not
			// moving.
			if(OtherEntity != null && OtherEntity.TypeData.ActorSubData != null && OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckWhileMovingAtLeastThisSpeed > 0 && OtherEntity.ActorInstanceSubData != null && OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckWhileMovingAtLeastThisSpeed > Math.Abs(OtherEntity.ActorInstanceSubData.CurrentMovementRateX + OtherEntity.ActorInstanceSubData.CurrentMovementRateY)) {
				bool activateTooltip = (DateTime.Now - OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing).TotalMilliseconds > 1300;
				OtherEntity.TriggerSpellHitOnWeakspot(GetAffectedWeakspotFromCollisionWith(OtherEntity), this, 100f);
				if(activateTooltip) {
					OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing = DateTime.Now;
					CreateFloatingTextForMinorEvent(Language.Current.GetValue("BlockedByNotMovingFastEnough"), ColorMath.LightRed, 14f, 0.75f);
					TellLocalPlayerAboutBlockedByNotTelegraphing(OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckWhileMovingAtLeastASpeed);
				}

				//reset
				OtherEntity = null;
			}
			// This compares against the raw TypeData caliber, not GetMyCaliber, so concentration
			// bonuses and the promotion to Ultimate for overlord creators do not help clear this
			// bar.
			if(OtherEntity != null && OtherEntity.TypeData.ActorSubData != null && OtherEntity.TypeData.ActorSubData.CanOnlyBeStruckBySpellsWithACaliberOfAtLeast > TypeData.ActorSubData.Caliber) {
				bool activateTooltip = (DateTime.Now - OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing).TotalMilliseconds > 1300;
				OtherEntity.TriggerSpellHitOnWeakspot(GetAffectedWeakspotFromCollisionWith(OtherEntity), this, 100f);
				if(activateTooltip) {
					OtherEntity.ActorInstanceSubData.LastBlockedSpellWhenNotTelegraphing = DateTime.Now;
					CreateFloatingTextForMinorEvent(Language.Current.GetValue("BlockedByTooLowOfACaliber"), ColorMath.LightRed, 14f, 0.75f);
				}

				//reset
				OtherEntity = null;
			}

			//sometimes, due to the calculation below, and ALSO due to the custom overhead of collision with weakspots, this may reference an entity that is
			//the same party as us, like in the Cythraul fight with the two overseers that were both dying simultaneously
			//have to check that here now
			if(OtherEntity != null && GetIsOtherEntityImmuneToFriendlyFireFromMe(OtherEntity)) OtherEntity = null;

			// From here on OtherEntity may be null. Every call below has to accept a null target:
			// the weakspot lookup returns -1 and the knockback angle returns 0.
			LogMeleeOrCleaveAgainstOtherEntity(OtherEntity, 1f);

			//start off with this
			QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(this, OtherEntity, TypeData.ActorSubData.AbilityToApplyOnExplosion);
			//calculate the weakspot within it that this would hit, for better knockback
			queuedAbilityUse.AffectedWeakspotIndex = GetAffectedWeakspotFromCollisionWith(OtherEntity);
			// The knockback angle in radians is stored in FloatMagnitude.
			queuedAbilityUse.FloatMagnitude = CalculateKnockbackAngle(OtherEntity, TypeData.ActorSubData.AbilityToApplyOnExplosion.TypeData);
			CurrentChunk.QueueAbilityUse(queuedAbilityUse);
			// Set only after the ability is queued. The guard at the top then stops any second
			// explosion from this entity.
			DoPreemptiveFadeoutDueToDetectedDeath = true;
		}
	}

	/// <summary>
	/// Returns the index into the target's Weakspots list that this hit lands on, or -1 for a null
	/// target, a non-actor target, a target with no weakspots, or when no weakspot qualifies. The
	/// first qualifying weakspot in list order wins, so list order sets priority when several
	/// overlap.
	/// </summary>
	private int GetAffectedWeakspotFromCollisionWith(GameEntity OtherEntity) {
		if(OtherEntity == null) return -1;

		if(OtherEntity.TypeData.Category == GameEntityCategory.Actor && OtherEntity.TypeData.ActorSubData.Weakspots.Count > 0) {
			ZenmevelRectangle myRect = GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell);
			int myArea = myRect.Width * myRect.Height;
			ZenmevelRectangle otherRect = OtherEntity.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell);
			ZenmevelRectangle wholeIntersection = myRect.GetIntersectionWith(otherRect);
			int wholeIntersectionArea = wholeIntersection.Width * wholeIntersection.Height;
			//it is effectively impossible to hit anything from a lot of angles if the weakspot areas are NOT intersecting at all
			//rather than try to engineer a fix for that, let's instead just compare the intersection area of the main two, and compare that to the
			//intersection area between it and the weakspot; if the weakspot covers more than some minimum amount, we'll call it a hit, and
			//otherwise we'll assume that it is an ignoring-weakspots hit, and just use the main thing.
			int minimumWeakspotIntersectionArea = wholeIntersectionArea >> 1;

			for(int i = 0; i < OtherEntity.TypeData.ActorSubData.Weakspots.Count; i++) {
				Weakspot weakspot = OtherEntity.TypeData.ActorSubData.Weakspots[i];
				
				ZenmevelRectangle weakspotRect = weakspot.GetEffectiveRectangle(OtherEntity);
				
				if(!weakspot.TypeData.IsAggressivelyCollided) {
					//if it is NOT aggressively collided, we should expect that one the attack has a bigger rectangle than the weakspot
					//if that's true, we should use an attack-bigger-than-weakspot compare, aka a full override, to check this
					//otherwise, an attack-smaller-than-weakspot case will let us compare the intersections between the weakspot
					//and the attacker as a fuzzy 50% threshold thing
					int weakspotArea = weakspotRect.Width * weakspotRect.Height;
					// An attack larger than a non-aggressive weakspot never selects it. Only
					// aggressively collided weakspots can be hit by a bigger attack.
					if(myArea > weakspotArea) continue;
				}

				ZenmevelRectangle intersection = myRect.GetIntersectionWith(weakspotRect);
				int intersectionArea = intersection.Width * intersection.Height;
				// Any overlap at all is enough for an aggressively collided weakspot. Other
				// weakspots need more than half of the whole overlap. The test is strictly
				// greater, so exactly half does not count.
				if((weakspot.TypeData.IsAggressivelyCollided && intersectionArea > 0) || intersectionArea > minimumWeakspotIntersectionArea) {
					return i;
				}
			}
		}

		return -1;
	}

	/// <summary>
	/// Returns radians from this entity's reference point to the target's center of mass. It
	/// returns 0 for a null target, which happens whenever the explosion was blocked above.
	/// </summary>
	public float CalculateKnockbackAngle(GameEntity TargetEntity, AbilityTypeData AbilityTypeData) {
		if(TargetEntity == null) return 0; //shouldn't hit, probably a logic error, but just to be safe

		ZenmevelPoint targetCOM = TargetEntity.CalculateCenterOfMass(0);
		//adjust because otherwise, airborne creatures drop too fast
		if(!TargetEntity.GetEffectiveCanFly(true) &&
		  TargetEntity.CalculateIsAboveGroundWhereShouldNotShowFalling() &&
		  AbilityTypeData.KnockbackHeightOffsetMultiplier != 1f &&
		  TypeData.ActorSubData.MonsterScale != MonsterScale.None)
			targetCOM.Y = CurrentLocation.Y - Mathf.RoundToInt(GetEffectiveCollisionWithActorHeight() * AbilityTypeData.KnockbackHeightOffsetMultiplier);
		
		ZenmevelPoint myCOM = CurrentLocation;
		// A spell measures from its first simulated point this session instead of its current
		// spot.
		if(TypeData.CollisionProfile.IsSpellActorForCollisions) {
			//if it is a spell, then don't use the pity point, use the real very first point, to be fair
			myCOM = ActorInstanceSubData.FirstSimmedPointThisSession;
		}
		//otherwise for particles and for particles without a special TypeData, we'll just use the current location

		//let's see how this handles just making all things always come from oldest creator, for stuff like AOEs
		//at the point of final impact
		//upstream, I replaced a bunch of times where AOEs were caused with the oldest creator (since that's what GetPartyName uses)
		GameEntity avgCOMWithEntity = FindOldestCreator();

		// When an oldest creator exists, it overrides both the current location and the spell's
		// first point. The spell's own position matters only when it has no creator.
		if(avgCOMWithEntity != null) myCOM = avgCOMWithEntity.CalculateCenterOfMass(0);

		double angle = Mat.AngleBetweenPointsRadiansDouble(myCOM.X, myCOM.Y, targetCOM.X, targetCOM.Y);

		return (float)angle;
	}

	///<summary> Lets the network tell us where to move to. Good for lag compensation. </summary>
	public void AcceptLocationCorrectionFromNetwork(double LocationCorrectionX, double LocationCorrectionY, bool SkipRemainingTimeToLiveReduction) {
		//Set this before we give the new location, so we can check on the difference
		double oldX = CurrentLocationF.X;
		// The old location must be read before ActuallySetLocation, because
		// ReduceRemainingDistanceToLive measures the distance moved from it.
		double oldY = CurrentLocationF.Y;
		
		ActuallySetLocation(LocationCorrectionX, LocationCorrectionY);

		//already handled for smoothing'd versions in GameEntityActor
		if(!SkipRemainingTimeToLiveReduction)
			ReduceRemainingDistanceToLive(oldX, oldY);

		//This should prevent problems with brief jitter on entering new sectors
		if(ActorInstanceSubData != null) {
			// The prior location is set equal to the new one, so the next frame sees no movement
			// delta from this jump.
			ActorInstanceSubData.PriorLocation = currentLocation;
			ActorInstanceSubData.PriorLocationF = currentLocation.ToZenmevelDoublePoint();
		}

		// This runs last so partitioning uses the corrected location.
		RefreshSpatialPartitioning();
	}

	public void BeginSmoothUpdateToLocationCorrectionFromNetwork(int LocationCorrectionX, int LocationCorrectionY, int TargetXDirection, int TargetYDirection, float AmountOfTimeTaken, WallCrawlerFacing WallCrawlerFacing, ActorImageStance Stance) {
		if(ActorInstanceSubData == null) {
			ZenmevelDebugging.TellTheDeveloper("Tried to call BeginSmoothUpdateToLocationCorrectionFromNetwork on " + TypeData.FinalType + "!");
			return;
		}
		
		int xDistanceFromCurrent = LocationCorrectionX - currentLocation.X;
		int yDistanceFromCurrent = LocationCorrectionY - currentLocation.Y;

		// Corrections more than 2000 units away on either axis, or any current coordinate at or
		// below 0, teleport at once instead of being smoothed. Both limits are inclusive of the
		// zero edge, so a current X or Y of exactly 0 also teleports.
		if(Math.Abs(xDistanceFromCurrent) > 2000 ||
		   Math.Abs(yDistanceFromCurrent) > 2000 ||
		   currentLocation.X <= 0 ||
		   currentLocation.Y <= 0) {
			//if it is really far away from their last place, just teleport instead
			//also, we should always teleport if location isn't already valid, and is properly set
			AcceptLocationCorrectionFromNetwork(LocationCorrectionX, LocationCorrectionY, true);

			//still apply these, though, so they don't get stuck at 0,0
			ActorInstanceSubData.TargetMovementDeltaX = TargetXDirection;
			// Movement targets are applied only on the teleport path. On the smoothing path they
			// travel inside the queued entry.
			ActorInstanceSubData.TargetMovementDeltaY = TargetYDirection;
		}
		else {
			if(ActorInstanceSubData.SmoothingQueue == null)
				ActorInstanceSubData.SmoothingQueue = new Queue<SmoothingQueueData>();
			
			// The queue is created lazily. Entries are consumed elsewhere in arrival order, each
			// carrying the current location as its starting point.
			ActorInstanceSubData.SmoothingQueue.Enqueue(
				SmoothingQueueData.Create(
					ZenmevelPoint.Create(LocationCorrectionX, LocationCorrectionY),
					TargetXDirection,
					TargetYDirection,
					CurrentLocation,
					AmountOfTimeTaken,
					WallCrawlerFacing,
					Stance));
		}
	}

	public bool GetIsThereAnyChanceOfIntersectionBetweenTheseEntities(GameEntity OtherEntity) {
		return GetIsThereAnyChanceOfIntersectionBetweenTheseEntities(CurrentLocation, OtherEntity);
	}
	
	/// <summary>
	/// A cheap box prefilter with a 10-unit margin that uses base sizes and ignores scale. It may
	/// return true when there is no real hit, but callers rely on false meaning no hit. The Y tests
	/// treat the location as the bottom edge with height extending upward, to smaller Y.
	/// </summary>
	public bool GetIsThereAnyChanceOfIntersectionBetweenTheseEntities(ZenmevelPoint ProposedLocation, GameEntity OtherEntity) {
		if(OtherEntity == null || (object)OtherEntity == (object)this) return false;
		
		//just make sure they are really close, which covers 99% of cases.
		ZenmevelPoint TheirCheckLocation = OtherEntity.CurrentLocation;
		
		if(ProposedLocation.Y - this.TypeData.BaseCollisionWithActorHeight - 10 > TheirCheckLocation.Y) return false;
		if(TheirCheckLocation.Y - OtherEntity.TypeData.BaseCollisionWithActorHeight - 10 > ProposedLocation.Y) return false;
		if(ProposedLocation.X - this.TypeData.BaseCollisionWithActorHalfWidth - 10 > TheirCheckLocation.X + OtherEntity.TypeData.BaseCollisionWithActorHalfWidth) return false;
		if(TheirCheckLocation.X - OtherEntity.TypeData.BaseCollisionWithActorHalfWidth - 10 > ProposedLocation.X + this.TypeData.BaseCollisionWithActorHalfWidth) return false;		

		return true;
	}
	
	///<summary> This frankenstein function borrows pieces from the two similarly-named versions, since we generally won't have an entity for something.
	///Note that if we end up wanting to use an entity for things anyway, GetIsThereAnyChanceOfIntersectionBetweenTheseEntities(ZenmevelPoint ProposedLocation, GameEntity OtherEntity) can
	///also work well. </summary>
	public bool GetIsThereAnyChanceOfIntersectionBetweenThisEntityAndAnotherEntityType(ZenmevelPoint OtherEntityLocation, GameEntityTypeData OtherEntityTypeData) {
		// An X at or below 0 is treated as an unset location and never intersects.
		if(OtherEntityTypeData == null || OtherEntityLocation.X <= 0) return false;
		
		ZenmevelPoint OurCheckLocation = CurrentLocation;

		if(OurCheckLocation.Y - this.TypeData.BaseCollisionWithActorHeight - 10 > OtherEntityLocation.Y) return false;
		if(OtherEntityLocation.Y - OtherEntityTypeData.BaseCollisionWithActorHeight - 10 > OurCheckLocation.Y) return false;
		if(OurCheckLocation.X - this.TypeData.BaseCollisionWithActorHalfWidth - 10 > OtherEntityLocation.X + OtherEntityTypeData.BaseCollisionWithActorHalfWidth) return false;
		if(OtherEntityLocation.X - OtherEntityTypeData.BaseCollisionWithActorHalfWidth - 10 > OurCheckLocation.X + this.TypeData.BaseCollisionWithActorHalfWidth) return false;		

		return true;
	}
	
	///<summary> Gets the rectangle of intersection between the two given entities, using the current position of this entity to compare but relying on the other entity to return it's own current position. </summary>
	public ZenmevelRectangle GetCollisionIntersectionWithEntity(CollisionType CollisionType, GameEntity Entity) {
		return GetCollisionIntersectionWithEntity(CurrentLocation, CollisionType, 0, Entity);
	}
	
	///<summary> Gets the rectangle of intersection between the two given entities. Also allows optionally overriding the location we want to check against. </summary>
	public ZenmevelRectangle GetCollisionIntersectionWithEntity(ZenmevelPoint ProposedLocation, CollisionType CollisionType, GameEntity Entity) {
		return GetCollisionIntersectionWithEntity(ProposedLocation, CollisionType, 0, Entity);
	}
	
	///<summary> Version of GetCollisionIntersectionWithEntity(ZenmevelPoint ProposedLocation, CollisionType CollisionType, GameEntity Entity) that also allows applying an extra buffer.
	///Not sure if this will be used anywhere, but exists for completeness' sake. </summary>
	public ZenmevelRectangle GetCollisionIntersectionWithEntity(ZenmevelPoint ProposedLocation, CollisionType CollisionType, int ExtraBuffer, GameEntity OtherEntity) {
		// Returns the shared all-zeros rectangle when the prefilter rules out contact.
		if(!GetIsThereAnyChanceOfIntersectionBetweenTheseEntities(ProposedLocation, OtherEntity)) return ZenmevelRectangle.AllZerosInstance;

		CollisionFlavor collisionFlavor = CollisionFlavor.Regular;

		//also allow oblisks to hit characters, since they have some impact on spell systems that makes them inconsistent if not
		if(OtherEntity.TypeData.CollisionProfile.IsSpellActorForCollisions ||
		   TypeData.CollisionProfile.IsSpellActorForCollisions)
			collisionFlavor = CollisionFlavor.EitherPartyIsASpell;

		//not using GetIsTreatedAsSpellActor because that handles only a disjunction of nulls, and not the types that aren't nulls
		if(OtherEntity.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions &&
		   TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions)
			collisionFlavor = CollisionFlavor.EitherPartyIsASpell;

		// This check runs last, so it overrides both promotions to EitherPartyIsASpell above.
		if(TypeData.CollisionProfile.IsNeverTreatedAsEitherPartyIsASpellWhenOtherEntityIsACharacterAndCollidingFromSelf &&
		   OtherEntity.TypeData.CollisionProfile.IsCharacterForCollisions)
			collisionFlavor = CollisionFlavor.Regular;
		
		return GetCollisionRectangle(ProposedLocation, CollisionType, collisionFlavor, ExtraBuffer).GetIntersectionWith(OtherEntity.GetCollisionRectangle(OtherEntity.CurrentLocation, CollisionType, collisionFlavor, ExtraBuffer));
	}
	
	///<summary> Overload of GetCollisionRectangle(ZenmevelPoint ProposedLocation, CollisionType CollisionType, CollisionFlavor CollisionFlavor) that doesn't require you to specify a location to check for. </summary>
	public ZenmevelRectangle GetCollisionRectangle(CollisionType CollisionType, CollisionFlavor CollisionFlavor) {
		return GetCollisionRectangle(CurrentLocation, CollisionType, CollisionFlavor);
	}
	
	///<summary> Allows storing just one point for both x and y, while returning an ZenmevelRectangle that uses the Base width of the entity for both width and height.
	///Primarily this is useful for the intersection functions (GetCollisionIntersectionWithActor and GetCollisionIntersectionWithEntity) that take just one ZenmevelPoint. </summary>
	public ZenmevelRectangle GetCollisionRectangle(ZenmevelPoint ProposedLocation, CollisionType CollisionType, CollisionFlavor CollisionFlavor) {
		return TypeData.GetCollisionRectangle(ProposedLocation.X, ProposedLocation.Y, CurrentScaleSim, CurrentHeightOnlyScaleSim, CollisionType, CollisionFlavor);
	}

	///<summary> Overload of GetCollisionRectangle(ZenmevelPoint ProposedLocation, CollisionType CollisionType, CollisionFlavor CollisionFlavor) that also allows an extra buffer cost to be applied.
	///Not sure if this will be used anywhere, but exists for completeness' sake. </summary>	
	public ZenmevelRectangle GetCollisionRectangle(ZenmevelPoint ProposedLocation, CollisionType CollisionType, CollisionFlavor CollisionFlavor, int ExtraBuffer) {
		return TypeData.GetCollisionRectangle(ProposedLocation.X, ProposedLocation.Y, CurrentScaleSim, CurrentHeightOnlyScaleSim, CollisionType, CollisionFlavor, ExtraBuffer);
	}

	///<summary> This converts from the parsed and cached version of how things work, to the more formal numeric version. Allows
	/// easy balance tuning. Probably has about zero overhead in release versions of the game. </summary>
	public int GetMyCaliber() {
		// Returns the enum value as an int, plus bonuses that scale with the caliber tier.
		SpellCaliber caliber = TypeData.ActorSubData.Caliber;
		GameEntity parent = FindOldestCreator();
		if(parent != null) {
			if(parent.TypeData.CollisionProfile.BossType == BossType.OverlordInvincible ||
			   parent.TypeData.CollisionProfile.BossType == BossType.OverlordWithHealthBar) {
				// Spells whose oldest creator is an overlord boss are promoted to Ultimate.
				// Ultimate has no switch case, so the extra stays 0 and both bonuses below are
				// skipped.
				caliber = SpellCaliber.Ultimate;
			}
		}

		int baseCaliberNumber = (int)caliber;
		int concentrationExtraPowerFromImplement = 0;
		switch(caliber) {
			case SpellCaliber.Low:
				// The per-tier extra scales by 100 each step. For example with Normal, a percent
				// modifier of 25 adds RoundToInt(10000 * 0.25) = 2500.
				concentrationExtraPowerFromImplement = 100;
				break;
			case SpellCaliber.Normal:
				concentrationExtraPowerFromImplement = 10000;
				break;
			case SpellCaliber.High:
				concentrationExtraPowerFromImplement = 1000000;
				break;

		}
		if(ActorInstanceSubData != null) {
			if(ActorInstanceSubData.ConcentrationBonusToThisSpell > 0 && concentrationExtraPowerFromImplement > 0)
				baseCaliberNumber = baseCaliberNumber + (concentrationExtraPowerFromImplement * Configuration.GetSpellCaliberForTier(ActorInstanceSubData.ConcentrationBonusToThisSpell) / 100);
			if(ActorInstanceSubData.CaliberPercentModifierForThisSpell != 0 && concentrationExtraPowerFromImplement > 0)
				baseCaliberNumber = baseCaliberNumber + Mathf.RoundToInt((float)concentrationExtraPowerFromImplement * ((float)ActorInstanceSubData.CaliberPercentModifierForThisSpell / 100f));
		}

		return baseCaliberNumber;
	}
}
