using System.Collections.Generic;
using UnityEngine;

public partial class GameEntity
{
	private void DoPreemptiveVisualFadeOutAfterDetectingDeath(bool StopSimAndRenderImmediately)
	{
		this.DoPreemptiveFadeoutDueToDetectedDeath = true;
		if (StopSimAndRenderImmediately)
		{
			this.DoPreemptiveStopSimAndRenderDueToDetectedDeath = true;
			// Zero sim scale stops simulation at once rather than waiting for the fade.
			this.CurrentScaleSim = 0f;
		}
	}

	public void CalculateShouldSkipRendering()
	{
		if (this.ActorInstanceSubData != null)
		{
			if (this.CurrentChunk != null)
			{
				// Reset every call so a unit becomes visible again once the unit ahead of it is
				// gone.
				this.ActorInstanceSubData.ShouldSkipRendering = false;
				if (this.TypeData.ActorSubData.IsInvisibleIfAnotherUnitWithThisFlagExistsTowardTheParentNode)
				{
					// Direction toward the parent node; the default west is kept unless the parent
					// lies east or the door scan below says otherwise.
					bool trueIfLookingWest = true;
					if (this.CurrentChunk.Metadata.DungeonNode.ParentDirection == FourDirection.East)
					{
						trueIfLookingWest = false;
					}
					// Zero and -1 act as "not found"; the override below needs both positions to
					// be above zero.
					int rightmostCrateX = 0;
					int blockingRightmostCrateX = -1;
					List<GameEntity> gameEntities = this.CurrentChunk.GameEntities;
					for (int i = 0; i < gameEntities.Count; i++)
					{
						GameEntity gameEntity = gameEntities[i];
						if (gameEntity.TypeData.CollisionProfile.BossType != BossType.None)
						{
							if (gameEntity.CurrentLocation.X > rightmostCrateX)
							{
								rightmostCrateX = gameEntity.CurrentLocation.X;
							}
						}
						else if (gameEntity.TypeData.StaticObjectSubData != null && gameEntity.TypeData.StaticObjectSubData.DoorType != DoorType.None)
						{
							int cost;
							// Only doors whose far side is this chunk's parent node mark the
							// blocking position; other doors count like crates.
							DungeonNode linkedDungeonNodeBehindDoorSim = gameEntity.GetLinkedDungeonNodeBehindDoorSim(0, false, out cost, null);
							if (linkedDungeonNodeBehindDoorSim == this.CurrentChunk.Metadata.DungeonNode.ParentNode)
							{
								blockingRightmostCrateX = gameEntity.CurrentLocation.X;
							}
							else if (gameEntity.CurrentLocation.X > rightmostCrateX)
							{
								rightmostCrateX = gameEntity.CurrentLocation.X;
							}
						}
					}
					// A door leading to the parent node that lies east of every other crate or
					// door makes the parent direction east.
					if (blockingRightmostCrateX > 0 && rightmostCrateX > 0 && blockingRightmostCrateX > rightmostCrateX)
					{
						trueIfLookingWest = false;
					}
					for (int j = 0; j < gameEntities.Count; j++)
					{
						GameEntity otherEntity = gameEntities[j];
						// Hide this unit if any present unit with the same flag stands further
						// toward the parent, so only the nearest one to the parent renders.
						if (otherEntity.TypeData.Category == GameEntityCategory.Actor && otherEntity.TypeData.ActorSubData.IsInvisibleIfAnotherUnitWithThisFlagExistsTowardTheParentNode && ((trueIfLookingWest && otherEntity.CurrentLocation.X < this.CurrentLocation.X) || (!trueIfLookingWest && otherEntity.CurrentLocation.X > this.CurrentLocation.X)) && !otherEntity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
						{
							this.ActorInstanceSubData.ShouldSkipRendering = true;
							break;
						}
					}
				}
			}
		}
	}

	public bool CalculateIsAboveGroundWhereShouldNotShowFalling()
	{
		if (this.CurrentChunk == null)
		{
			return false;
		}
		ZenmevelPoint currentLocation = this.CurrentLocation;
		// Shift by 6 turns world units into 64-unit tile indices.
		int x = currentLocation.X >> 6;
		int tileY = currentLocation.Y >> 6;
		// Outside the tile grid no tile can be read, so the unit is treated as not above ground.
		if (x < 0 || tileY < 0 || x >= this.CurrentChunk.CurrentWidthInTiles || tileY >= this.CurrentChunk.CurrentHeightInTiles)
		{
			return false;
		}
		TileLayerTypeData layerTypeData = this.CurrentChunk.Tiles[tileY][x].GetLayerTypeData(TileLayerFunction.CenterWalls);
		if (!layerTypeData.CollisionProfile.IsAngled)
		{
			if (layerTypeData.CollisionProfile.IsGround || layerTypeData.CollisionProfile.IsFloor)
			{
				return true;
			}
			// Also check the tile just below, so a unit standing on a tile's top edge still
			// counts.
			tileY++;
			if (tileY >= this.CurrentChunk.CurrentHeightInTiles)
			{
				return false;
			}
			layerTypeData = this.CurrentChunk.Tiles[tileY][x].GetLayerTypeData(TileLayerFunction.CenterWalls);
			if (layerTypeData.CollisionProfile.IsGround || layerTypeData.CollisionProfile.IsFloor)
			{
				return true;
			}
		}
		// Reached when neither tile is ground or floor: true only if the last tile read is a
		// slope.
		return layerTypeData.CollisionProfile.IsAngled;
	}

	public float GetIntensityOfWindstormForMe()
	{
		if (this.CurrentChunk == null || this.CurrentChunk.GameEntitiesThatAreWindstormGenerators.Count == 0)
		{
			return 0f;
		}
		// Start far beyond any cutoff so that, with no rendered generator, the result falls
		// through to 0.
		float nearestDistance = 1000000f;
		float generatorDistance = 1000000f;
		for (int i = 0; i < this.CurrentChunk.GameEntitiesThatAreWindstormGenerators.Count; i++)
		{
			GameEntity gameEntity = this.CurrentChunk.GameEntitiesThatAreWindstormGenerators[i];
			if (gameEntity.GetShouldRender())
			{
				if (gameEntity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
				{
					if (gameEntity.SecondsSinceDeathByProcessedByServer > 5f)
					{
						// More than 5 seconds after death the generator counts as 100000 away, far
						// past the 2000 cutoff, so it adds no wind.
						generatorDistance = 100000f;
					}
					else
					{
						// Fading-out generator: 1200 times seconds-since-death divided by 1.5 is
						// added to the horizontal gap, e.g. 0.75 s after death adds 600, so its
						// reach shrinks over time.
						generatorDistance = (1f - (1.5f - gameEntity.SecondsSinceDeathByProcessedByServer) / 1.5f) * 1200f + Mathf.Abs((float)(gameEntity.CurrentLocation.X - this.CurrentLocation.X));
					}
				}
				else
				{
					generatorDistance = Mathf.Abs((float)(gameEntity.CurrentLocation.X - this.CurrentLocation.X));
				}
				if (generatorDistance < nearestDistance)
				{
					nearestDistance = generatorDistance;
				}
			}
		}
		// Only horizontal distance counts; vertical position never affects storm strength.
		if (nearestDistance < 800f)
		{
			return 1f;
		}
		if (nearestDistance > 2000f)
		{
			return 0f;
		}
		// Linear falloff between 800 and 2000 units of horizontal distance, e.g. 1400 away gives 1
		// - 600/1200 = 0.5.
		float intensity = 1f - (nearestDistance - 800f) / 1200f;
		if (intensity < 0f)
		{
			return 0f;
		}
		if (intensity > 1f)
		{
			return 1f;
		}
		return intensity;
	}

	private FourDirection CalculateIsBeingBlownInWindstorm()
	{
		// Result 0.2 or below is treated as no wind; FourDirection.Length is the "not blown"
		// value.
		if (this.TypeData.ActorSubData == null || this.GetEffectiveIsImmuneToWindstorms() || !this.TypeData.CollisionProfile.IsSpellActorForCollisions || this.TypeData.ActorSubData.MonsterScale > MonsterScale.Normal || this.GetIntensityOfWindstormForMe() <= 0.2f)
		{
			return FourDirection.Length;
		}
		if (!this.CurrentChunk.Region.WeatherTypeData.IsBlowingToLeft)
		{
			return FourDirection.East;
		}
		return FourDirection.West;
	}

	private WaterType CalculateIsInWater()
	{
		return this.CalculateIsInWater(this.CurrentLocation);
	}

	private WaterType CalculateIsInWater(int YOffset)
	{
		ZenmevelPoint currentLocation = this.CurrentLocation;
		currentLocation.Y += YOffset;
		return this.CalculateIsInWater(currentLocation);
	}

	private WaterType CalculateIsInWater(ZenmevelPoint LocationToCheckFrom)
	{
		// Checks at half the collision height above the given point, i.e. the body's middle, not
		// the feet.
		int halfCollisionHeight = this.GetEffectiveCollisionWithActorHeight() >> 1;
		ZenmevelPoint zenmevelPoint = LocationToCheckFrom;
		zenmevelPoint.Y -= halfCollisionHeight;
		int x = zenmevelPoint.X >> 6;
		int tileY = zenmevelPoint.Y >> 6;
		if (x < 0 || tileY < 0 || x >= this.CurrentChunk.CurrentWidthInTiles || tileY >= this.CurrentChunk.CurrentHeightInTiles)
		{
			return WaterType.None;
		}
		// Water is read from the BG layer, not from the wall layer.
		return this.CurrentChunk.Tiles[tileY][x].GetLayerTypeData(TileLayerFunction.BG).CollisionProfile.WaterType;
	}

	public DisplaySideType CalculateAngleBeingStoodOn(bool CareIfCanFly)
	{
		// Check straight below first, then 10 units east, then 10 units west, so the centre wins
		// over the sides.
		DisplaySideType doorDirection = this.CalculateAngleBeingStoodOnInner(0, 10, CareIfCanFly);
		if (doorDirection != DisplaySideType.None)
		{
			return doorDirection;
		}
		doorDirection = this.CalculateAngleBeingStoodOnInner(10, 10, CareIfCanFly);
		if (doorDirection != DisplaySideType.None)
		{
			return doorDirection;
		}
		doorDirection = this.CalculateAngleBeingStoodOnInner(-10, 10, CareIfCanFly);
		return doorDirection;
	}

	public DisplaySideType CalculateAngleBeingStoodOn(int XOffsetsOfSecondary, int YOffsetOfSecondary, bool CareIfCanFly)
	{
		DisplaySideType doorDirection = this.CalculateAngleBeingStoodOnInner(0, YOffsetOfSecondary, CareIfCanFly);
		if (doorDirection != DisplaySideType.None)
		{
			return doorDirection;
		}
		// With zero X offset the sides would repeat the centre check, so stop here.
		if (XOffsetsOfSecondary == 0)
		{
			return doorDirection;
		}
		doorDirection = this.CalculateAngleBeingStoodOnInner(XOffsetsOfSecondary, YOffsetOfSecondary, CareIfCanFly);
		if (doorDirection != DisplaySideType.None)
		{
			return doorDirection;
		}
		doorDirection = this.CalculateAngleBeingStoodOnInner(-XOffsetsOfSecondary, YOffsetOfSecondary, CareIfCanFly);
		return doorDirection;
	}

	private DisplaySideType CalculateAngleBeingStoodOnInner(int XOffset, int YOffsetOfSecondary, bool CareIfCanFly)
	{
		if (this.TypeData.ActorSubData == null)
		{
			return DisplaySideType.None;
		}
		if (this.CurrentChunk == null)
		{
			return DisplaySideType.None;
		}
		if (this.ActorInstanceSubData == null)
		{
			return DisplaySideType.None;
		}
		if (CareIfCanFly && this.GetEffectiveCanFly(false))
		{
			return DisplaySideType.None;
		}
		ZenmevelPoint currentLocation = this.CurrentLocation;
		int tileX = (currentLocation.X + XOffset) >> 6;
		int tileY = currentLocation.Y >> 6;
		if (tileX < 0 || tileY < 0 || tileX >= this.CurrentChunk.CurrentWidthInTiles || tileY >= this.CurrentChunk.CurrentHeightInTiles)
		{
			return DisplaySideType.None;
		}
		TileLayer layerOrNull = this.CurrentChunk.Tiles[tileY][tileX].GetLayerOrNull(TileLayerFunction.CenterWalls);
		if (layerOrNull != null && layerOrNull.TypeData.CollisionProfile.IsAngled)
		{
			DisplaySideType sideType = layerOrNull.SideType;
			// Only upward-facing slopes count as standing surfaces; other angled sides give None.
			if (sideType == DisplaySideType.NWAngled || sideType == DisplaySideType.NEAngled)
			{
				return layerOrNull.SideType;
			}
		}
		if (YOffsetOfSecondary == 0)
		{
			return DisplaySideType.None;
		}
		if (this.TypeData.CollisionProfile.CanCollideWithTopSolid)
		{
			// Units that can land on top-solid tiles check the row at the given Y offset; if that
			// row is the same one, it was already checked.
			int secondaryTileY = (currentLocation.Y + YOffsetOfSecondary) >> 6;
			if (secondaryTileY == tileY)
			{
				return DisplaySideType.None;
			}
			tileY = secondaryTileY;
		}
		else
		{
			// Units that cannot land on top-solid tiles always check exactly one row below.
			tileY++;
		}
		if (tileY >= this.CurrentChunk.CurrentHeightInTiles)
		{
			return DisplaySideType.None;
		}
		layerOrNull = this.CurrentChunk.Tiles[tileY][tileX].GetLayerOrNull(TileLayerFunction.CenterWalls);
		if (layerOrNull != null && layerOrNull.TypeData.CollisionProfile.IsAngled)
		{
			DisplaySideType sideType2 = layerOrNull.SideType;
			if (sideType2 == DisplaySideType.NWAngled || sideType2 == DisplaySideType.NEAngled)
			{
				return layerOrNull.SideType;
			}
		}
		return DisplaySideType.None;
	}

	public bool CalculateIsTouchingAtLeastOneBackgroundTile()
	{
		if (this.CurrentChunk == null)
		{
			return false;
		}
		return this.CurrentChunk.GetDoesRectangleOverlapAnyBackgroundTiles(this.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell));
	}

	public bool CalculateIsAdjacentToAtLeastOneSolidGroundTile(bool IncludeAngled, bool IncludeCrates)
	{
		if (this.CurrentChunk == null)
		{
			return false;
		}
		// The 4-unit grow lets tiles just touching the rectangle count as adjacent.
		return this.CurrentChunk.GetDoesRectangleOverlapAnySolidGroundTiles(this.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell).ExpandInAllDirections(4), IncludeAngled, IncludeCrates);
	}

	public bool CalculateIsAdjacentToAtLeastOneSolidGroundTileNotBelowIt(bool IncludeAngled, bool IncludeCrates)
	{
		if (this.CurrentChunk == null)
		{
			return false;
		}
		Chunk currentChunk = this.CurrentChunk;
		ZenmevelRectangle collisionRectangle = this.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell);
		collisionRectangle = collisionRectangle.ExpandInAllDirections(1);
		// Grown by 1, then by 4 more except downward, so the floor under the unit does not count.
		return currentChunk.GetDoesRectangleOverlapAnySolidGroundTiles(collisionRectangle.ExpandInAllDirectionsExceptDown(4), IncludeAngled, IncludeCrates);
	}

	public bool CalculateIsTouchingAnythingOtherThanSky()
	{
		if (this.CurrentChunk == null)
		{
			return false;
		}
		return this.CurrentChunk.GetDoesRectangleOverlapAnyNonEmptyTiles(this.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell));
	}

	public bool CalculateIsStandingOnSolidGroundForRemovalPurposes()
	{
		if (this.CurrentChunk == null)
		{
			// With no chunk or no tile below, report standing so the unit is never removed for
			// lack of ground.
			return true;
		}
		ZenmevelPoint currentLocation = this.CurrentLocation;
		// One unit below the feet: if that spot is blocked, the entity rests on something.
		currentLocation.Y++;
		Tile tileAtPoint = this.CurrentChunk.GetTileAtPoint(currentLocation.X, currentLocation.Y);
		if (tileAtPoint == null)
		{
			return true;
		}
		TileLayerTypeData layerTypeData = tileAtPoint.GetLayerTypeData(TileLayerFunction.CenterWalls);
		if (layerTypeData.CollisionProfile.IsFloor || layerTypeData.CollisionProfile.IsGround)
		{
			return true;
		}
		return false;
	}

	public void ReCalculateIsStandingOnSolidGround()
	{
		if (this.ActorInstanceSubData == null)
		{
			return;
		}
		if (this.TypeData.ActorSubData == null)
		{
			return;
		}
		// Only units that can jump or bounce off the ground need this flag; others keep their last
		// value.
		if (!this.GetEffectiveCanJump(true) && this.TypeData.ActorSubData.AmountOfTimeToRichochetUpwardOffGroundAfterTouching <= 0f)
		{
			return;
		}
		ZenmevelPoint currentLocation = this.CurrentLocation;
		currentLocation.Y++;
		bool isStandingOnSolidGround = this.CurrentChunk.GetIsValidLocationForExistingEntity(this, currentLocation, true, CollisionType.WithActor, CollisionFlags.None, true) != InvalidLocationTypeFlags.None;
		if (isStandingOnSolidGround)
		{
			this.ActorInstanceSubData.SecondsHasBeenTouchingSolidGround += Game.Instance.GameDeltaTime;
			// Ground only counts after it has been touched for the set time, so a brief touch
			// cannot start a jump.
			if (this.ActorInstanceSubData.SecondsHasBeenTouchingSolidGround < this.TypeData.ActorSubData.AmountOfTimeMustBeOnSolidGroundBeforeJumping)
			{
				isStandingOnSolidGround = false;
			}
		}
		else
		{
			// Leaving the ground resets the timer, so the time must build up again each landing.
			this.ActorInstanceSubData.SecondsHasBeenTouchingSolidGround = 0f;
		}
		this.ActorInstanceSubData.IsStandingOnSolidGround = isStandingOnSolidGround;
		if (isStandingOnSolidGround)
		{
			this.ActorInstanceSubData.HasEverTouchedGround = true;
			this.ActorInstanceSubData.HasTouchedGroundSinceLastSecondaryJump = true;
		}
	}

	public void ReCalculateIsStandingOnSolidGroundNoTopSolidAllowed()
	{
		if (this.ActorInstanceSubData == null)
		{
			return;
		}
		if (this.PlayerCharacterInstanceSubData == null)
		{
			// Units other than player characters make no top-solid distinction and copy the
			// general flag.
			this.ActorInstanceSubData.IsStandingOnSolidGroundNoTopSolidAllowed = this.ActorInstanceSubData.IsStandingOnSolidGround;
			return;
		}
		if (!this.ActorInstanceSubData.IsStandingOnSolidGround)
		{
			this.ActorInstanceSubData.IsStandingOnSolidGroundNoTopSolidAllowed = false;
			return;
		}
		ZenmevelPoint currentLocation = this.CurrentLocation;
		currentLocation.Y++;
		// Same probe as the ground check, but the last argument is false, so top-solid platforms
		// can give a different result.
		bool isStandingOnSolidGroundNoTopSolid = this.CurrentChunk.GetIsValidLocationForExistingEntity(this, currentLocation, true, CollisionType.WithActor, CollisionFlags.None, false) != InvalidLocationTypeFlags.None;
		this.ActorInstanceSubData.IsStandingOnSolidGroundNoTopSolidAllowed = isStandingOnSolidGroundNoTopSolid;
	}

	private bool CalculateCanWalkOrJumpUpInTargetDirection(bool CalculateTargetDirectionByWanderPoint)
	{
		return true;
	}

	private bool CalculateCanJumpUp()
	{
		if (this.ActorInstanceSubData.CurrentMovementRateX == 0f)
		{
			return false;
		}
		ZenmevelPoint WouldBePosition = this.CurrentLocation;
		if (this.ActorInstanceSubData.CurrentMovementRateX > 0f)
		{
			// Probe 5 units ahead in the direction of travel.
			WouldBePosition.X += 5;
		}
		else
		{
			WouldBePosition.X -= 5;
		}
		GameEntity gameEntity = null;
		if (this.CurrentChunk.GetIsValidLocationForExistingEntity(this, WouldBePosition, true, CollisionType.WithActor, CollisionFlags.None, true, out gameEntity) == InvalidLocationTypeFlags.None)
		{
			return true;
		}
		if (gameEntity != null)
		{
			// A character or monster directly ahead means the unit should not jump.
			if (gameEntity.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions)
			{
				return false;
			}
			gameEntity = null;
		}
		// Probes rise one 64-unit tile at a time, up to the configured height plus 2 tiles.
		for (int i = 0; i < this.TypeData.ActorSubData.NumberOfTilesHighToCheckForCanJump + 2; i++)
		{
			WouldBePosition.Y -= 64;
			if (this.CurrentChunk.GetIsValidLocationForExistingEntity(this, WouldBePosition, true, CollisionType.WithActor, CollisionFlags.None, true, out gameEntity) == InvalidLocationTypeFlags.None)
			{
				return true;
			}
			if (gameEntity != null)
			{
				// Only the unit with the larger PrimaryKeyID gives way, so two units blocking each
				// other do not both stop.
				if (gameEntity.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions && gameEntity.PrimaryKeyID < this.PrimaryKeyID)
				{
					return false;
				}
				gameEntity = null;
			}
		}
		return false;
	}

	private bool CalculateIsValidSpaceForMeForNumberOfTilesAbove(int NumberOfTiles)
	{
		ZenmevelPoint zenmevelPoint = this.CurrentLocation;
		for (int i = 0; i < NumberOfTiles; i++)
		{
			zenmevelPoint.Y -= 64;
			// Other characters and monsters are ignored; only terrain and other obstacles can
			// block the space above.
			if (this.CurrentChunk.GetIsValidLocationForExistingEntity(this, zenmevelPoint, true, CollisionType.WithActor, CollisionFlags.IgnoreCharactersWhenWeAreBothCharactersOrMonsters | CollisionFlags.IgnoreMonstersWhenWeAreBothCharactersOrMonsters, false) != InvalidLocationTypeFlags.None)
			{
				return false;
			}
		}
		return true;
	}

	public void ApplyNonSimEffectSpawningProfile(NonSimEffectSpawningProfile Profile, int NumberToApply)
	{
		ZenmevelPoint zenmevelPoint = this.CurrentLocation;
		float TargetRelativeFacingX = 0f;
		float TargetRelativeFacingY = 0f;
		// Facing sets the X direction only for actors; other entities and other facings pass 0,
		// and Y is always 0.
		if (this.TypeData.Category == GameEntityCategory.Actor)
		{
			switch (this.ActorInstanceSubData.Facing)
			{
			case ActorFacingDirection.East:
				TargetRelativeFacingX = 1f;
				break;
			case ActorFacingDirection.West:
				TargetRelativeFacingX = -1f;
				break;
			}
		}
		for (int i = 0; i < NumberToApply; i++)
		{
			// Passed by ref to each CreateEffect call and reset every time around the loop, so no
			// call sees a value changed by the one before.
			float accumulatedSeconds = 10000f;
			if (Profile.ShouldStayRelativeToEntity)
			{
				// Relative effects are placed at a zero offset from the entity, not at its world
				// position.
				Profile.CreateEffect(this, ZenmevelPoint.Create(0, 0), TargetRelativeFacingX, TargetRelativeFacingY, ref accumulatedSeconds);
			}
			else
			{
				Profile.CreateEffect(this.CurrentChunk, this, zenmevelPoint, TargetRelativeFacingX, TargetRelativeFacingY, ref accumulatedSeconds);
			}
		}
	}

	/// <summary>
	/// Runs before the per-step condition pass refills these totals; each field here must match a
	/// total set by that pass.
	/// </summary>
	public void ResetPerStepOngoingConditionEffects()
	{
		if (this.ActorInstanceSubData != null)
		{
			// Speed multipliers reset to 100 percent, not 0, so after the reset they leave speed
			// as it is.
			this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromOngoingConditions = 100;
			this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions = 100;
		}
		if (this.CharacterInstanceSubData != null)
		{
			this.CharacterInstanceSubData.TotalIncomingDamageModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.CurrentExtraYVelocityFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalExtraHealth = 0;
			this.CharacterInstanceSubData.TotalExtraAmmo = 0;
			this.CharacterInstanceSubData.TotalExtraConcentration = 0;
			this.CharacterInstanceSubData.TotalJumpModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalOutgoingDamageModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalPrimaryAttackDamageModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalSecondaryAttackDamageModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalSpecialAttackDamageModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalAmmoAttackDamageModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalShotSpeedModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalPrimaryAttackShotSpeedModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalSecondaryAttackShotSpeedModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalShotTimeToLiveModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalCooldownModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions_FromMission = 0;
			this.CharacterInstanceSubData.TotalFallingVelocityModifierPercentFromOngoingConditions_FromGeneral = 0;
			this.CharacterInstanceSubData.TotalRecoilModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalSwimmingPenaltyReductionPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalMaxHealthModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalMaxAmmoModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalExtraShotsFromOngoingConditions = 0;
			this.CharacterInstanceSubData.TotalCaliberModifierPercentFromOngoingConditions = 0;
			this.CharacterInstanceSubData.IsAbleToSeeMonstersOnMinimapFromOngoingConditions = false;
			this.CharacterInstanceSubData.IsEntityAbleToPowerslideFromOngoingConditions = false;
			this.CharacterInstanceSubData.IsEntityAbleToMiniatureFromOngoingConditions = false;
			this.CharacterInstanceSubData.IsEntityAbleToStormDashFromOngoingConditions = false;
			this.CharacterInstanceSubData.IsEntityAbleToWaterDashFromOngoingConditions = false;
			this.CharacterInstanceSubData.IsEntityAFloaterFromOngoingConditions = false;
			this.CharacterInstanceSubData.TotalAddedJumpsFromOngoingConditions = 0;
			// Scale cap resets to 1, not 0.
			this.CharacterInstanceSubData.MaximumScaleSimFromOngoingConditions = 1f;
		}
	}

	public void PostProcessPerStepOngoingConditionEffects()
	{
		this.hasEverRunOngoingConditionsCheck = true;
	}
}
