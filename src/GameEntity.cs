/*
 * Holds the per-instance rules of a game entity: its position and the points derived from it, its
 * collision size, its health (stamina), and its movement limits. Each rule layers instance state
 * over the shared type data in TypeData and the optional actor, character and player-character
 * sub-data. Getters start from type base values, then apply instance scale, ongoing-condition
 * percentages, world scaling and player-count scaling. Health is stored only as lostStamina, so
 * CurrentStamina follows any change to GetEffectiveMaxStamina. Damage and healing pass through
 * AddToStaminaInner, which may forward to a parent, trigger out-of-control or metamorphosis
 * handling, and queue ability uses when a player dies. Positions are anchored at the entity's
 * bottom, so the point helpers subtract height to reach its middle or top.
 */
using System;
using UnityEngine;

using Object = UnityEngine.Object;

public partial class GameEntity
{

  public const int GAME_ENTITY_SERIALIZATION_VERSION = 76;
  
  #region Fields

  /// <summary>
  /// Identity of this entity. Queued ability uses carry it, and the death handling compares it with
  /// the local player's controlled entity to decide whether this is the local player.
  /// </summary>
  public readonly long PrimaryKeyID;

  /// <summary>
  /// Type data that most getters start from. It is public and mutable, so a transformed character
  /// can point here at a different type than GetBaseTypeData returns.
  /// </summary>
  public GameEntityTypeData TypeData;
  
  /// <summary>
  /// Integer position, readable only through CurrentLocation; SetCurrentLocation and
  /// AddToCurrentLocation change it through SetCurrentLocationInner.
  /// </summary>
  private ZenmevelPoint currentLocation;
  /// <summary>
  /// Fractional position. AddToCurrentLocation adds its deltas to this value rather than to the
  /// integer point, so sub-unit movement accumulates across calls.
  /// </summary>
  public ZenmevelDoublePoint CurrentLocationF;

  #endregion

    /// <summary>
    /// Returns the type the character had before any transformation. That is the untransformed type
    /// from character data when it is set and differs from the current base type; otherwise it is
    /// TypeData.
    /// </summary>
    public GameEntityTypeData GetBaseTypeData()
    {
        // All three checks are needed: no character data, a None untransformed type, or a type
        // equal to the current base type each mean there is no transformation to undo.
        if (this.CharacterInstanceSubData != null &&
            this.CharacterInstanceSubData.TypeAsUntransformedCharacter != GameEntityType.None && 
            this.CharacterInstanceSubData.TypeAsUntransformedCharacter != this.TypeData.BaseTypeIgnoringElite)
            return GameEntityTypeData.Lookup[(int)this.CharacterInstanceSubData.TypeAsUntransformedCharacter];
        return this.TypeData;
    }

    /// <summary>
    /// True when a player is flagged as on the world map, or when pending removal data says the
    /// entity should go there.
    /// </summary>
    public bool GetIsOnlyMovingToWorldMapCalculated()
    {
        if ( this.PlayerCharacterInstanceSubData != null &&
            this.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly)
            return true;
        if (this.CurrentRemovalData != null && this.CurrentRemovalData.ShouldGoToWorldMap)
            return true;
        return false;
    }

    /// <summary>
    /// Computes a height-only scale factor for actors. A height shrink from
    /// AmountToOffsetImagesAndShrinkHeightY first gives a partial factor, and ducking or the
    /// mercenary condition then scale that factor down further. Non-actors always get 1.
    /// </summary>
    public float CalculateTargetHeightOnlyScale()
    {
        if ( this.ActorInstanceSubData != null )
        {
            float partialHeightIgnoreAmount = 1;
            // The shrink applies only when the offset is at least 1 and the type has a positive
            // collision height, which also avoids dividing by zero below.
            if(
              this.ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY >= 1 &&
              this.TypeData.BaseCollisionWithActorHeight > 0 )
            {
                // Example: base height 40 and offset 10 give a new height of 30, so the partial
                // factor is 30/40 = 0.75. If the offset is 40 or more, the new height is not
                // positive and the factor stays 1.
                float newHeight = this.TypeData.BaseCollisionWithActorHeight - this.ActorInstanceSubData.AmountToOffsetImagesAndShrinkHeightY;
                if(newHeight > 0)
                    partialHeightIgnoreAmount = newHeight / this.TypeData.BaseCollisionWithActorHeight;
            }
            // Ducking is checked before the mercenary condition, so a ducking mercenary gets 0.5
            // times the partial factor, not 0.4. With the 0.75 example, ducking returns 0.375.
            if( this.ActorInstanceSubData.IsDucking )
                return 0.5f * partialHeightIgnoreAmount;
            if( this.GetHasCondition(OngoingConditionType.IsMercenary) )
                return 0.4f * partialHeightIgnoreAmount;
            return 1f * partialHeightIgnoreAmount;
        }
        return 1f;
    }

    /// <summary>
    /// Actor collision height after both current scales, rounded to an integer. Example: base 40,
    /// height-only scale 0.75 and overall scale 1 give 30.
    /// </summary>
    public int GetEffectiveCollisionWithActorHeight()
    {
        // When both scales are exactly 1, the unrounded base value is returned directly.
        if( this.CurrentHeightOnlyScaleSim != 1 ||
            this.CurrentScaleSim != 1)
            return Mathf.RoundToInt(this.TypeData.BaseCollisionWithActorHeight * this.CurrentHeightOnlyScaleSim * this.CurrentScaleSim );
        return this.TypeData.BaseCollisionWithActorHeight;
    }

    /// <summary>
    /// Half-width scales only by the overall scale and not by the height-only scale. Example: base
    /// half-width 12 at scale 1.5 rounds to 18.
    /// </summary>
    public int GetEffectiveCollisionWithActorHalfWidth()
    {
        if (this.CurrentScaleSim != 1)
            return Mathf.RoundToInt(this.TypeData.BaseCollisionWithActorHalfWidth * this.CurrentScaleSim);
        return this.TypeData.BaseCollisionWithActorHalfWidth;
    }
    
    /// <summary>
    /// For players whose X coordinate is zero or negative, moves them to a random valid spot in
    /// their current chunk. Non-players and entities without a chunk are left where they are.
    /// </summary>
    public void FindValidLocationIfInvalidAndPlayer()
    {
        if (this.PlayerCharacterInstanceSubData == null)
            return;
        if (this.CurrentChunk == null)
            return;
        // Seeding the shared chunk random generator with the chunk's key makes the search repeat
        // the same sequence for the same chunk. The second call below reuses the generator without
        // reseeding, so it continues that sequence.
        if (this.CurrentLocation.X <= 0)
        {
            //not sure why this happens,
            // and eventually we want to fix whatever gets
            // us into trouble in the first place
            Chunk.workingRandom.ReinitializeWithSeed(this.CurrentChunk.ChunkPrimaryKeyID);
            
            //also PlayerCollisionType.FromInvinciblePlayer makes NO SENSE here. This should probably be FromActivePlayer, but we don't want to change things for this sudden hotfix.
            this.SetCurrentLocation(
              this.CurrentChunk.GetRandomLocationForNewEntityOfType(
                this.TypeData.FinalType, 
                FindLocationType.NonBossORNPC, 
                CollisionFlags.IgnoreCharactersWhenWeAreBothCharactersOrMonsters| CollisionFlags.IgnoreMonstersWhenWeAreBothCharactersOrMonsters,
                PlayerCollisionType.FromInvinciblePlayer,
                500,
                false,
                SortMethod.Random, 
                Override.None,
                Chunk.workingRandom), 
              CollisionType.WithActor, 
              true);
            // If the normal search still left X at zero or below, the search is repeated with
            // ForceAbsolutelyAnywhere; that override is the only argument that differs between the
            // two calls.
            if (this.CurrentLocation.X <= 0)
            {
                this.SetCurrentLocation(
                    this.CurrentChunk.GetRandomLocationForNewEntityOfType(
                        this.TypeData.FinalType,
                        FindLocationType.NonBossORNPC,
                        CollisionFlags.IgnoreCharactersWhenWeAreBothCharactersOrMonsters | CollisionFlags.IgnoreMonstersWhenWeAreBothCharactersOrMonsters,
                        PlayerCollisionType.FromInvinciblePlayer,
                        500,
                        false,
                        SortMethod.Random,
                        Override.ForceAbsolutelyAnywhere,
                        Chunk.workingRandom),
                    CollisionType.WithActor,
                    true);
            }
        }
    }
    /// <summary>
    /// Read-only view of the integer position; there is no setter, so all writes go through the
    /// SetCurrentLocation overloads or AddToCurrentLocation.
    /// </summary>
    public ZenmevelPoint CurrentLocation 
    { 
        get 
        {
            return this.currentLocation;
        } 
    }
    /// <summary>
    /// Both overloads place the entity with MovementType.WorldSetup; only AddToCurrentLocation lets
    /// the caller pick the movement type.
    /// </summary>
    public void SetCurrentLocation( ZenmevelPoint Location, CollisionType CollisionType, bool CanCenterCamera )
    {
        this.SetCurrentLocationInner(Location.X, Location.Y, CollisionType, CanCenterCamera, MovementType.WorldSetup);
    }
    public void SetCurrentLocation(Vector2 LocationF, CollisionType CollisionType, bool CanCenterCamera)
    {
        this.SetCurrentLocationInner(LocationF.x, LocationF.y, CollisionType, CanCenterCamera, MovementType.WorldSetup);
    }
    /// <summary>
    /// Moves by a fractional delta starting from CurrentLocationF, then charges the distance moved
    /// against the entity's remaining distance to live. Camera centering is always off for this
    /// kind of move.
    /// </summary>
    public void AddToCurrentLocation(double XDiff, double YDiff, CollisionType CollisionType, MovementType MovementType)
    {
        double newX = this.CurrentLocationF.X + XDiff;
        // X is clamped to at least 1 and Y is not clamped, which keeps X away from the
        // zero-or-below range that FindValidLocationIfInvalidAndPlayer treats as invalid.
        if (newX < 1)
            newX = 1;
        double newY = this.CurrentLocationF.Y + YDiff;
        double oldX = this.CurrentLocationF.X;
        double oldY = this.CurrentLocationF.Y;
        this.SetCurrentLocationInner( 
          newX,
          newY,
          CollisionType, 
          false,
          MovementType);
        // Old coordinates are saved before the move so the travelled distance can be measured
        // after SetCurrentLocationInner has updated the position.
        this.ReduceRemainingDistanceToLive(oldX, oldY);
    }

    /// <summary>
    /// Applies only to types with a positive starting distance to live. It subtracts the distance
    /// from the old coordinates to the new integer location, and once the budget reaches zero it
    /// queues self-destruction and starts a fade-out.
    /// </summary>
    public void ReduceRemainingDistanceToLive( double OldX, double OldY )
    {
        if (this.TypeData.ActorSubData.StartingRemainingDistanceToLive > 0)
        {
            // Distance is Manhattan-style: absolute X change plus absolute Y change. Example: old
            // (10, 5) and new (13, 7) cost 5, or 3 when the type skips Y movement.
            double xDiff = Math.Abs(OldX - this.CurrentLocation.X);
            double yDiff = Math.Abs(OldY - this.CurrentLocation.Y);
            double totalAdjustment = xDiff + (this.TypeData.ActorSubData.SkipCountingYMovementsIntoRemainingDistanceToLive
                                               ? 0
                                               : yDiff);
            // A move of zero length returns early, so staying still never triggers the expiry
            // checks below.
            if (totalAdjustment <= 0) return;
            this.ActorInstanceSubData.RemainingDistanceToLive -= totalAdjustment;
            // The expiry branch runs on every move while the value stays at or below zero. This is
            // not limited to the move that crosses zero.
            if (this.ActorInstanceSubData.RemainingDistanceToLive <= 0)
            {
                if (this.CurrentChunk != null)
                {
                    // Only a process allowed to request ability uses for this entity queues the
                    // self-destruct; the visual fade-out below runs on any process that has the
                    // chunk.
                    if (this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity())
                        this.CurrentChunk.QueueAbilityUse(
                            QueuedAbilityUse.Create(
                                this.PrimaryKeyID, 
                                Ability.Create(AbilityType.SelfDestructImmediatelyFromTimeToLiveExpiration)));
                    this.DoPreemptiveVisualFadeOutAfterDetectingDeath(false);
                }
            }
        }
    }
    /// <summary>
    /// Encodes the current AI behaviour as its precalculated index for use with
    /// SetCurrentAIBehaviorFromIndex. -1 means none and is also returned for players, whose
    /// behaviour is never encoded.
    /// </summary>
    public int CalculateCurrentAIBehaviorIndex()
    {
        if( this.ActorInstanceSubData == null || this.ActorInstanceSubData.aiCurrentBehavior == null)
            return -1;
        if( this.PlayerCharacterInstanceSubData != null )
            return -1;
        return this.ActorInstanceSubData.aiCurrentBehavior.PrecalculatedIndex;
    }
    /// <summary>
    /// Non-players get None, and players are split by whether their actor is invincible this frame.
    /// </summary>
    public PlayerCollisionType CalculatePlayerCollisionType()
    {
        if (this.PlayerCharacterInstanceSubData == null) return PlayerCollisionType.None;
        if (this.ActorInstanceSubData != null && this.ActorInstanceSubData.IsInvincibleThisFrame) return PlayerCollisionType.FromInvinciblePlayer;
        return PlayerCollisionType.FromActivePlayer;
    }
    /// <summary>
    /// Inverse of CalculateCurrentAIBehaviorIndex. Players, negative indexes and out-of-range
    /// indexes are ignored and leave the current behaviour unchanged.
    /// </summary>
    public void SetCurrentAIBehaviorFromIndex( int Index )
    {
        if (this.ActorInstanceSubData == null || this.PlayerCharacterInstanceSubData != null || Index < 0)
            return;
        // The range check uses Count <= Index, so for a list of 4 patterns the valid indexes are 0
        // to 3.
        if(this.TypeData.ActorSubData == null || this.TypeData.ActorSubData.BehaviorPatterns == null || this.TypeData.ActorSubData.BehaviorPatterns.Count <= Index)
            return;
        this.ActorInstanceSubData.aiCurrentBehavior =
            this.TypeData.ActorSubData.BehaviorPatterns[Index];
    }

    /// <summary>
    /// Returns the vertical middle of this entity, moved down by half the attacker height so that a
    /// new entity of that height is centred there. Example: location Y 100 and effective height 40
    /// give 80; an attacker height of 10 adds 5, giving 85.
    /// </summary>
    public ZenmevelPoint CalculateCenterOfMass( int HeightOfAttacker )
    {
        ZenmevelPoint attackerCenterOfMass = this.CurrentLocation;
        // Halving uses a right shift, so odd heights round down: 41 gives 20.
        int attackerHalfHeight = this.GetEffectiveCollisionWithActorHeight() >> 1;
        attackerCenterOfMass.Y -= attackerHalfHeight;
        if( HeightOfAttacker != 0 )
            attackerCenterOfMass.Y += (HeightOfAttacker >> 1);
        return attackerCenterOfMass;
    }

    /// <summary>
    /// Finds a spawn centre in front of this entity for a new entity of the given size. The start
    /// point is its own middle, adjusted for the new entity's height, then actors add their magic
    /// emission offset. A new entity wider than this one is pushed out toward the facing side.
    /// </summary>
    public ZenmevelPoint CalculateForwardFacingCenterOfMass(int HeightOfNewEntity, int HalfWidthOfNewEntity)
    {

        // Entities without actor data are treated as facing East.
        ActorFacingDirection facing = ActorFacingDirection.East;
        if( this.ActorInstanceSubData != null)
            facing = this.ActorInstanceSubData.Facing;
        int attackerHalfHeight = this.GetEffectiveCollisionWithActorHeight() >> 1;
        ZenmevelPoint attackerCenterOfMass = this.CurrentLocation;
        attackerCenterOfMass.Y -= attackerHalfHeight;
        attackerCenterOfMass.Y += (HeightOfNewEntity >> 1);
        int attackerHalfWidth = this.GetEffectiveCollisionWithActorHalfWidth();
        // Actor types add the emission-point offset, computed for the current facing and both
        // scales against a zero target point.
        if (this.TypeData.Category == GameEntityCategory.Actor)
        {
            ZenmevelPoint heightAdjust = this.TypeData.ActorSubData.GetEffectiveMagicEmissionPointOffset(this.ActorInstanceSubData.Facing, 
              this.CurrentScaleSim, 
              this.CurrentHeightOnlyScaleSim,
              this.CurrentLocation, 
              ZenmevelPoint.ZeroZeroPoint);
            attackerCenterOfMass.X += heightAdjust.X;
            attackerCenterOfMass.Y += heightAdjust.Y;
        }
        // Example: new half-width 20 against this entity's 12 gives 8, added to X when facing East
        // and subtracted otherwise. A narrower or equal new entity causes no horizontal shift.
        int difference = HalfWidthOfNewEntity - attackerHalfWidth;
        if (difference > 0)
        {
            if (facing == ActorFacingDirection.East)
                attackerCenterOfMass.X += difference; //assuming we'll be it East, but otherwise
            else
                attackerCenterOfMass.X -= difference;
        }
        return attackerCenterOfMass;
    }

    /// <summary>
    /// Like CalculateForwardFacingCenterOfMass, but the emission offset is aimed at TargetPoint.
    /// The side that extra width and height push toward is chosen by where the target lies relative
    /// to the start point.
    /// </summary>
    public ZenmevelPoint CalculateCenterOfMassTowardTargetPoint(int HeightOfNewEntity, int HalfWidthOfNewEntity, ZenmevelPoint TargetPoint )
    {
        int attackerHalfHeight = this.GetEffectiveCollisionWithActorHeight() >> 1;
        int attackerHalfWidth = this.GetEffectiveCollisionWithActorHalfWidth();
        ZenmevelPoint attackerCenterOfMass = this.CurrentLocation;
        attackerCenterOfMass.Y -= attackerHalfHeight;
        attackerCenterOfMass.Y += (HeightOfNewEntity >> 1);
        if (this.TypeData.Category == GameEntityCategory.Actor)
        {
            ZenmevelPoint heightAdjust = this.TypeData.ActorSubData.GetEffectiveMagicEmissionPointOffset(this.ActorInstanceSubData.Facing, 
              this.CurrentScaleSim, 
              this.CurrentHeightOnlyScaleSim,
              this.CurrentLocation, 
              TargetPoint);
            attackerCenterOfMass.X += heightAdjust.X;
            attackerCenterOfMass.Y += heightAdjust.Y;
        }
        // A target exactly level with the start point in X gets no horizontal push even when the
        // new entity is wider.
        int attackerWidthDifference = HalfWidthOfNewEntity - attackerHalfWidth;
        if (attackerWidthDifference > 0 )
        {
            if (TargetPoint.X > attackerCenterOfMass.X)
                attackerCenterOfMass.X += attackerWidthDifference; //assuming we'll be it East, but otherwise
            else if (TargetPoint.X < attackerCenterOfMass.X)
                attackerCenterOfMass.X -= attackerWidthDifference;
        }
        int newEntityHeightOffset = HeightOfNewEntity >> 1; //remember that entities have their anchor at the bottom
        // Example: new height 60 gives an offset of 30; against an attacker half-height of 20 that
        // is 10, added to Y when the target is below in screen terms (larger Y) and subtracted
        // when it is above.
        int difference = newEntityHeightOffset - attackerHalfHeight;
        if (difference > 0)
        {
            if (TargetPoint.Y > attackerCenterOfMass.Y)
                attackerCenterOfMass.Y += difference;
            else if (TargetPoint.Y < attackerCenterOfMass.Y)
                attackerCenterOfMass.Y -= difference;
        }
        return attackerCenterOfMass;
    }


    /// <summary>
    /// Top centre is the bottom anchor raised by the full effective height, since a smaller Y is
    /// higher.
    /// </summary>
    public ZenmevelPoint CalculateTopCenterPoint()
    {
        ZenmevelPoint attackerCenterOfMass = this.CurrentLocation;
        attackerCenterOfMass.Y -= this.GetEffectiveCollisionWithActorHeight();
        return attackerCenterOfMass;
    }
    public ZenmevelPoint CalculateBottomCenterPoint()
    {
        ZenmevelPoint attackerCenterOfMass = this.CurrentLocation;
        return attackerCenterOfMass;
    }
    /// <summary>
    /// Left and right centre points sit at half height and one half-width to either side, using the
    /// same scaled sizes as collision.
    /// </summary>
    public ZenmevelPoint CalculateLeftCenterPoint()
    {
        ZenmevelPoint retVal = this.CurrentLocation;
        retVal.Y -= (this.GetEffectiveCollisionWithActorHeight() >> 1);
        retVal.X -= this.GetEffectiveCollisionWithActorHalfWidth();
        return retVal;
    }
    public ZenmevelPoint CalculateRightCenterPoint()
    {
        ZenmevelPoint retVal = this.CurrentLocation;
        retVal.Y -= (this.GetEffectiveCollisionWithActorHeight() >> 1);
        retVal.X += this.GetEffectiveCollisionWithActorHalfWidth();
        return retVal;
    }
    /// <summary>
    /// Prefers a non-empty character name; a null or empty name falls back to the type's name.
    /// </summary>
    public string GetEffectiveEntityName()
    {
      if (this.CharacterInstanceSubData != null &&
        this.CharacterInstanceSubData.CharacterName != null &&
        this.CharacterInstanceSubData.CharacterName.Length > 0)
        return this.CharacterInstanceSubData.CharacterName;
      return this.TypeData.Name;
    }

    /// <summary>
    /// Collision depth comes from type data only; no instance state changes it.
    /// </summary>
    public GameEntityDepth EffectiveEntityCollisionDepth
    {
        get
        {
            return this.TypeData.EntityCollisionDepth;
        }
    }

#region Health and Stamina

  /// <summary>
  /// Scales health for monster-like entities by the peak number of players logged on together: each
  /// player beyond the first adds 30% of the base 1. Example: 3 players give 1 + 2 × 0.3 = 1.6.
  /// Players always get 1.
  /// </summary>
  public float GetCharacterHealthMultiplier()
  {
    float healthMultiplier = 1.0f;

    if ( this.PlayerCharacterInstanceSubData != null)
        return 1f;
    
    bool isLikelyNPC = false;
    bool deservesMultiplayerModification = false;
    // Likely-NPC types count as NPCs if they can be NPCs or have any monster ally type, and NPCs
    // never scale. Monster scale, a spawner type or any behaviour pattern marks an actor as
    // deserving scaling.
    if( this.TypeData.ActorSubData != null ) {
        isLikelyNPC = this.TypeData.ActorSubData.GetCanBeNPC(true,true,false);
        if(!isLikelyNPC)
            isLikelyNPC = this.TypeData.ActorSubData.MonsterAllyType > MonsterAllyType.None;
        deservesMultiplayerModification = this.TypeData.ActorSubData.MonsterScale > MonsterScale.None ||
                                  this.TypeData.ActorSubData.MonsterSpawnerType > MonsterSpawnerType.None ||
                                  (this.TypeData.ActorSubData.BehaviorPatterns != null &&
                                   this.TypeData.ActorSubData.BehaviorPatterns.Count > 0);
    }
    // Static objects also qualify when touching players makes them use an ability on themselves,
    // or when their type says health scales like monster health.
    if( !deservesMultiplayerModification &&
      this.TypeData.StaticObjectSubData != null &&
      this.TypeData.StaticObjectSubData.TouchingPlayersUseThisOnThemselves != AbilityType.None )
      deservesMultiplayerModification = true;
    if (!deservesMultiplayerModification &&
        this.TypeData.StaticObjectSubData != null &&
        this.TypeData.StaticObjectSubData.HealthShouldScaleLikeMonsterHealth )
          deservesMultiplayerModification = true;
    // Both conditions must hold, so a type that qualifies but is NPC-like stays at 1.
    if (!isLikelyNPC && deservesMultiplayerModification)
    {
      if (this.LargestNumberOfPlayersLoggedOnAtTheSameTime > 1)
      {
        float toAdd = healthMultiplier * ((float) (this.LargestNumberOfPlayersLoggedOnAtTheSameTime - 1) * 0.3f);
        healthMultiplier += toAdd;
      }
    }

    return healthMultiplier;
  }

  /// <summary>
  /// Stamina to check for damage decisions. For types that pass health changes to their parent it
  /// is the parent's stamina, matching where AddToStaminaInner sends the change.
  /// </summary>
  public float CurrentStaminaOfEntityOfRelevanceForDamage
  {
    get
    {
      if (this.TypeData.PassesAllHealthChangesToParentEntity && this.ParentEntity != null)
        return this.ParentEntity.CurrentStamina;
      return this.CurrentStamina;
    }
  }

  /// <summary>
  /// Compares twice the current stamina with the normal maximum; example: 49 of 100 gives 98 &lt;
  /// 100, so true, while exactly 50 gives false.
  /// </summary>
  public bool GetIsHealthConsideredBelowHalf()
  {
    float myStamina = CurrentStamina;
    // Exactly half is not below half.
    if (myStamina + myStamina < GetEffectiveMaxStamina(HealthMaxType.Normal))
      return true;
    return false;
  }

  /// <summary>
  /// True for a player who has taken some damage and sits at 1 stamina or less. CurrentStamina
  /// never reports below 1 for players, so 1 is the effective dead value.
  /// </summary>
  public bool IsDeadPlayer
  {
    get
    {
      if( this.PlayerCharacterInstanceSubData == null ) return false; 
      if( this.TypeData.FinalType == GameEntityType.PlayerJustCreatedAccountIntermediateState) return false;
      if (!this.hasEverRunOngoingConditionsCheck)
        return false; //do not do the following conditions until we KNOW we've run them
      // lostStamina > 0 keeps an undamaged player whose maximum is 1 or less from counting as
      // dead.
      if( this.lostStamina > 0 && this.CurrentStamina <= 1 ) return true;
      return false;
    }
  }

  /// <summary>
  /// Actor invincibility comes from the per-frame flag or the nighttime alpha; three special types
  /// also become invincible once the game is lost or trial limits are reached. AddToStamina uses
  /// this to drop damage.
  /// </summary>
  public bool IsInvincible
  {
    get
    {
      if( this.ActorInstanceSubData != null)
      {
        if (this.ActorInstanceSubData.IsInvincibleThisFrame) return true;
        if (this.ActorInstanceSubData.CurrentNighttimeAlpha <= 0.4f ) return true; //make monsters super invincible, so that they will get a heads up that night is coming
      }
      // Trial limits mean trial mode together with either game turn 20 or later, or a world level
      // above 3.
      switch( this.TypeData.BaseTypeIgnoringElite )
      {
        case GameEntityType.WindstormGenerator:
          if (World.Instance.GameHasBeenLost ||
              (World.Instance.GameTurn >= 20 && Game.Instance.IsTrialModeEffective) ||
              (World.Instance.WorldLevel > 3 && Game.Instance.IsTrialModeEffective))
            return true;
          break;
        // A switch blockade is also invincible while its chunk still has any Switch entity under
        // full simulation checking.
        case GameEntityType.SwitchBlockade:
          if (this.CurrentChunk != null && this.CurrentChunk.GetCountOfEntitiesOfType(GameEntityType.Switch, AbsenteeType.FullSimulationChecking) > 0)
            return true;
          if (World.Instance.GameHasBeenLost ||
              (World.Instance.GameTurn >= 20 && Game.Instance.IsTrialModeEffective) ||
              (World.Instance.WorldLevel > 3 && Game.Instance.IsTrialModeEffective))
            return true;
          break;
        case GameEntityType.LevelUpTotem:
          if (World.Instance.GameHasBeenLost ||
              (World.Instance.GameTurn >= 20 && Game.Instance.IsTrialModeEffective) ||
              (World.Instance.WorldLevel > 3 && Game.Instance.IsTrialModeEffective))
            return true;
          break;
      }
      return false;
    }
  }

  /// <summary>
  /// Derived from the normal maximum minus lostStamina; example: max 100 and lost 30 give 70.
  /// </summary>
  public float CurrentStamina
  {
    get
    {
      float mStamina = GetEffectiveMaxStamina(HealthMaxType.Normal);
      //this condition captures a case in which the entity is doing something weird
      if (mStamina <= 0)
        mStamina = this.lostStamina + 1;
      float retVal = mStamina - this.lostStamina;
      // Players are floored at 1, so a player's reported stamina never goes below 1 even when the
      // loss exceeds the maximum.
      if (this.PlayerCharacterInstanceSubData != null && retVal < 1) retVal = 1f;
      return retVal;
    }
  }
  /// <summary>
  /// Negative amounts are damage and are dropped while IsInvincible is true; healing always goes
  /// through.
  /// </summary>
  public void AddToStamina( float AmountToAdd, StaminaChangeType StaminaChangeType )
  {
    if( AmountToAdd < 0 && this.IsInvincible )
      return;
    this.AddToStaminaInner(AmountToAdd, StaminaChangeType);
  }
  /// <summary>
  /// Applies a stamina change here or at the parent, then handles damage side effects: hit flash,
  /// out-of-control or metamorphosis at zero stamina, concentration loss and player death
  /// consequences.
  /// </summary>
  private void AddToStaminaInner( float AmountToAdd, StaminaChangeType StaminaChangeType )
  {
    // A child that ignores damage drops the change entirely while its parent is present; once the
    // parent counts as absent, the child takes the change itself.
    if (this.TypeData.IgnoresDamageBecauseParentTakesIt &&
      this.ParentEntity != null &&
      !this.ParentEntity.GetIsConsideredAbsentFromChunk(AbsenteeType.HealthChangesAfterEntityIsDead))
      return;
    // Forwarding entities never keep a change. If the parent is null or absent, the change is
    // lost. The self check stops a self-parented entity from recursing.
    if( this.TypeData.PassesAllHealthChangesToParentEntity && this.ParentEntity != this )
    {
        if( this.ParentEntity != null &&
          !this.ParentEntity.GetIsConsideredAbsentFromChunk(AbsenteeType.HealthChangesAfterEntityIsDead))
            this.ParentEntity.AddToStaminaInner(AmountToAdd, StaminaChangeType);
        return;
    }
    // Death state is captured before the change so the death consequences below fire only on the
    // transition into death.
    bool wasDead = IsDeadPlayer;
    // Subtracting the amount means damage (negative) grows the loss, and clamping at zero stops
    // healing from going above the maximum.
    this.lostStamina -= AmountToAdd;
    if (this.lostStamina < 0)
      this.lostStamina = 0;
    if( AmountToAdd < 0 )
    {
      // Any damage restarts the hit flash from zero.
      this.IsFlashingUp = true;
      this.FlashAmount = 0;
      // Zero-stamina handling needs an actor that either has an out-of-control condition or
      // metamorphoses on death for all controllers. It also needs the ongoing-conditions check to
      // have run at least once.
      if( this.TypeData.Category == GameEntityCategory.Actor &&
        (this.TypeData.ActorSubData.OutOfControlCondition != OngoingConditionType.None ||
        (this.TypeData.ActorSubData.MetamorphosesIntoOnDeath != GameEntityType.None &&
         !this.TypeData.ActorSubData.OnlyMetamorphOnDeathIfControlledByPlayer)) &&
        this.CurrentStamina <= 0 &&
        this.hasEverRunOngoingConditionsCheck)
      {
        if( this.TypeData.ActorSubData.OutOfControlCondition != OngoingConditionType.None)
        {
          // Out-of-control entities are left with exactly 1 stamina instead of dying; example: max
          // 100 gives lost 99. The condition is added only if it is not already present.
          this.lostStamina = this.GetEffectiveMaxStamina(HealthMaxType.Normal) - 1;
          if (this.lostStamina < 0)
            this.lostStamina = 0;
          if ( !this.GetHasCondition(this.TypeData.ActorSubData.OutOfControlCondition))
            AddOngoingCondition( 
              OngoingCondition.Create(
                this.TypeData.ActorSubData.OutOfControlCondition));
        }
        else if (this.TypeData.ActorSubData.MetamorphosesIntoOnDeath != GameEntityType.None &&
                 !this.TypeData.ActorSubData.OnlyMetamorphOnDeathIfControlledByPlayer )
        {
            // The name pop-up guards only the floating text; the metamorphosis below always runs
            // in this branch.
            if(this.TypeData.PopsUpNameOnDeath )
            this.CreateFloatingTextForMinorEvent(
                this.TypeData.Name, 
                ColorMath.LightYellow, 
                12, 3, 20);
                
            // After metamorphosing, stamina is restored to full and the time to live is reset to
            // the type's starting value.
            this.NonPlayerActorEntityOnly_MetamorphoseOnDeath(
                this.TypeData.ActorSubData.MetamorphosesIntoOnDeath);
            this.lostStamina = 0;
            this.ActorInstanceSubData.TimeToLive = this.TypeData.ActorSubData.StartingTimeToLive;
        }
      }
      // Only these three damage sources take concentration, one point per hit and never below
      // zero.
      switch (StaminaChangeType)
      {
        case StaminaChangeType.NormalEnemyAtack:
        case StaminaChangeType.ReflectedDamage:
        case StaminaChangeType.AmbientOrLavaDamage:
          if (this.CharacterInstanceSubData != null && this.CharacterInstanceSubData.CurrentConcentration > 0)
            this.CharacterInstanceSubData.CurrentConcentration--;
          break;
      }
        
      // Runs once per death: before the change the player was alive, now they are dead, and
      // conditions have been checked at least once.
      if( !wasDead && 
          this.IsDeadPlayer &&
          this.hasEverRunOngoingConditionsCheck)
      {
        if (this.CharacterInstanceSubData != null)
          this.CharacterInstanceSubData.CurrentConcentration = 0;

        // The death statistic is recorded only outside the multiplayer server, and only when this
        // entity is the local player's controlled entity.
        if(Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID )
          StatisticSet.RecordDeath(this.TypeData.FinalType);

        // Difficulty sets the morale cost of a death: Adept to Hero cost 1, MasterHero 2, and
        // TheChosenOne 3. Lower difficulties skip this block, so nothing is queued.
        if (World.Instance.CurrentCombatDifficulty >= CombatDifficultyLevel.d3_Adept)
        {
          int moraleHit = 0;
          switch (World.Instance.CurrentCombatDifficulty)
          {
            case CombatDifficultyLevel.d3_Adept:
            case CombatDifficultyLevel.d4_Skilled:
            case CombatDifficultyLevel.d5_Hero:
              moraleHit = 1;
              break;
            case CombatDifficultyLevel.d6_MasterHero:
              moraleHit = 2;
              break;
            case CombatDifficultyLevel.d7_TheChosenOne:
              moraleHit = 3;
              break;
          }

          if (moraleHit > 0)
          {
            // The text interjection goes only to the local player who died, on non-server
            // processes.
            if(Game.Instance.ProcessMode != ProcessMode.MultiplayerServer &&
                Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID == this.PrimaryKeyID )
            {
              QueuedAbilityUse toQueue = QueuedAbilityUse.Create(
                this.PrimaryKeyID,
                Ability.Create(AbilityType.StartTextInterjection));
              toQueue.TextInterjectionType = TextInterjectionType.PlayerHasDiedWhenItCostsAStrategicTurn;
              Game.Instance.QueueAbilityUse(toQueue);
            }
            // The morale hit is queued by any process except a multiplayer client, with -1 as the
            // source id and the difficulty cost as its magnitude.
            if( Game.Instance.ProcessMode != ProcessMode.MultiplayerClient )
            {
                float ticks = 1;
                ticks *= World.Instance.WorldSizeTurnDifficulityIncreaseMultiplierOpposite();
                QueuedAbilityUse hitMorale = QueuedAbilityUse.Create(
                  -1,
                  Ability.Create(AbilityType.TakeHitToMorale));
                hitMorale.Magnitude = moraleHit;
                Game.Instance.QueueAbilityUse(hitMorale);
            }
          }
        }        
      }
    }
    // Changes applied to this entity, healing included, show the health bar for 2; changes dropped
    // or forwarded by the early returns do not.
    this.RemainingTimeToShowHealthBarSim = 2f;
  }
  /// <summary>
  /// Skips the invincibility check in AddToStamina, so damage applies even to invincible entities.
  /// </summary>
  public void FromChunkOwner_AddToStamina(float AmountToAdd, StaminaChangeType StaminaChangeType)
  {
    this.AddToStaminaInner(AmountToAdd, StaminaChangeType);
  }


  public void SetStaminaToTrueMax()
  {
    this.lostStamina = 0;
  }

  /// <summary>
  /// Sets the loss so that stamina becomes the given fraction of the normal max; example: 0.25 of
  /// 200 gives lost 150. The fraction is not clamped.
  /// </summary>
  public void SetStaminaToPercent(float PortionOutOf1)
  {
    float max = this.GetEffectiveMaxStamina(HealthMaxType.Normal);
    float newLevel = max * PortionOutOf1;
    this.lostStamina = max - newLevel;
  }

  /// <summary>
  /// Clamps the target to between 0 and the normal maximum before converting it to a loss; example:
  /// 250 against max 200 becomes full health.
  /// </summary>
  public void SetStaminaTo(float NewStamina)
  {
    float max = this.GetEffectiveMaxStamina(HealthMaxType.Normal);
    if (NewStamina > max) NewStamina = max;
    if( NewStamina < 0 ) NewStamina = 0;
    this.lostStamina = max - NewStamina;
  }

  /// <summary>
  /// Sets loss to the full maximum; players still read as 1 through CurrentStamina.
  /// </summary>
  public void SetStaminaToZero()
  {
    this.lostStamina = this.GetEffectiveMaxStamina(HealthMaxType.Normal);
  }

  public float GetLostStamina()
  {
    return this.lostStamina;
  }

  /// <summary>
  /// Builds max stamina in stages. A character's own max replaces the type's base, extra health and
  /// condition percentages apply for Normal, monster-like entities without a player account get
  /// world-turn scaling, and the player-count multiplier applies last.
  /// </summary>
  public float GetEffectiveMaxStamina(HealthMaxType MaxType)
  {
    float baseHealth = this.TypeData.InherentMaxStamina;
    float totalExtra = 0;
    if (this.CharacterInstanceSubData != null )
    {
      // A character max of zero or below keeps the type's inherent max as the base.
      if (this.CharacterInstanceSubData.MaxStamina > 0)
        baseHealth = this.CharacterInstanceSubData.MaxStamina;
      switch( MaxType )
      {
        case HealthMaxType.Normal:
          totalExtra = this.CharacterInstanceSubData.TotalExtraHealth;
          // The condition multiplier applies to base plus extras, and only the increase above base
          // is kept as extra. Example: base 100, extra 20, +50% gives 120 × 1.5 − 100 = 80, for a
          // max of 180.
          if (this.CharacterInstanceSubData.TotalMaxHealthModifierPercentFromOngoingConditions != 0)
              totalExtra = ((totalExtra + baseHealth) * this.GetEffectiveMaxHealthModifierPercentFromOngoingConditions()) - baseHealth;
          break;
        case HealthMaxType.NoBonusesOrMultipliers:
          break;
      }
    }
    float toReturn = totalExtra;
    // Both branches add the base. Only entities without an associated player account can receive
    // world scaling, and only when they count as monsters or their static data says health scales
    // like monster health.
    if (this.GetAssociatedPlayerAccount() != null)
      toReturn += baseHealth;
    else
    {
      toReturn += baseHealth;
      // World scaling uses the current chunk's region, or null when the entity has no chunk.
      if (this.CalculateIsMonster() ||
          //they use monster health
          (this.TypeData.StaticObjectSubData != null &&
           this.TypeData.StaticObjectSubData.HealthShouldScaleLikeMonsterHealth))
      {
        toReturn *= World.Instance.GetWorldTurnScalingFactorForEnemyStrength(
            this.CurrentChunk == null ? null : this.CurrentChunk.Region, true);
      }
    }
  
    // NoBonusesOrMultipliers skips only the character extras; world scaling and the player-count
    // multiplier still apply.
    toReturn *= this.GetCharacterHealthMultiplier();
    return toReturn;
  }
  public int CalculateNumberOfUpgradeStonesNeededForNextHealthMultiplier()
  {
    return 20;
  }
  /// <summary>
  /// Max ammo is base plus extras, then scaled by the condition multiplier and rounded; example: 10
  /// + 5 at −20% gives 12. Non-characters get 0.
  /// </summary>
  public int GetEffectiveMaxAmmo()
  {
    if( this.CharacterInstanceSubData == null ) return 0;
    int toReturn = this.CharacterInstanceSubData.MaxAmmo;
    toReturn += this.CharacterInstanceSubData.TotalExtraAmmo;
    // The multiplier is read only when the condition percentage is non-zero, because its getter
    // returns 0 in that case.
    if (this.CharacterInstanceSubData.TotalMaxAmmoModifierPercentFromOngoingConditions != 0)
        toReturn = Mathf.RoundToInt(toReturn * this.GetEffectiveMaxAmmoModifierPercentFromOngoingConditions());
    return toReturn;
  }
  /// <summary>
  /// Characters start at 3 concentration plus any extras; non-characters get 0.
  /// </summary>
  public int GetEffectiveMaxConcentration()
  {
    if (this.CharacterInstanceSubData == null) return 0;
    int toReturn = 3 + this.CharacterInstanceSubData.TotalExtraConcentration;
    return toReturn;
  }
  /// <summary>
  /// Non-actors and non-characters attack at full strength; characters use their own percentage,
  /// floored at 0.01.
  /// </summary>
  public float GetEffectiveAttackStrengthPercentage()
  {
    if( this.TypeData.ActorSubData == null ||
        this.CharacterInstanceSubData == null)
        return 1.0f;
    float retVal =  this.CharacterInstanceSubData.AttackPercentage;
    if (retVal < 0.01f)
      retVal = 0.01f;
    return retVal;
  }
  public int CalculateNumberOfUpgradeStonesNeededForNextMagicalAttackUpgrade()
  {
    return 10;
  }
#endregion

#region Damage and Healing
  
  /// <summary>
  /// Large or bigger monsters divide incoming damage by their current scale; example: 30 damage at
  /// scale 1.5 becomes 20. Characters then add the condition modifier; example: 10 at +25% becomes
  /// 12.5.
  /// </summary>
  public float CalculateEffectiveIncomingDamage(float IncomingDamage)
  {
    if( this.TypeData.ActorSubData != null &&
        this.TypeData.ActorSubData.MonsterScale >= MonsterScale.Large )
      IncomingDamage = IncomingDamage / this.CurrentScaleSim;
    if (this.CharacterInstanceSubData == null)
      return IncomingDamage;

    float toReturn = IncomingDamage;
    // The modifier is a signed fraction, so a negative result reduces damage.
    float modifier = IncomingDamage * this.GetEffectiveIncomingDamageModifierPercentFromOngoingConditions();
    toReturn += modifier;

    return toReturn;
  }
  /// <summary>
  /// Turns the summed condition percentage into a fraction added to damage. Positive values convert
  /// directly; example: 25 gives 0.25. Zero, or no character data, gives 0.
  /// </summary>
  public float GetEffectiveIncomingDamageModifierPercentFromOngoingConditions()
  {
    if (this.CharacterInstanceSubData != null &&
        this.CharacterInstanceSubData.TotalIncomingDamageModifierPercentFromOngoingConditions != 0)
    {
        if (this.CharacterInstanceSubData.TotalIncomingDamageModifierPercentFromOngoingConditions > 0)
        {
            return (float)this.CharacterInstanceSubData.TotalIncomingDamageModifierPercentFromOngoingConditions / 100f;
        }
        else
        {
            //negative case. For some reason, this needs to be transformed in this particular way.
            int oldPercent = this.CharacterInstanceSubData.TotalIncomingDamageModifierPercentFromOngoingConditions;
            // Example: −50 gives 100/150 − 1 ≈ −0.33, so reductions have diminishing effect, and
            // −400 gives 100/500 − 1 = −0.8.
            float trans = (100f / (100f - oldPercent)) - 1f;
            // Damage can be reduced by at most 80%.
            if (trans < -0.8f)
                trans = -0.8f;
            return trans;
        }
    }
    else return 0;
  }
  /// <summary>
  /// Returns a multiplier, not an added fraction: +50 gives 1.5 and −30 gives 0.7, floored at 0.01.
  /// It returns 0 when the percentage is zero, so callers must check for zero first, as
  /// GetEffectiveMaxStamina does.
  /// </summary>
  public float GetEffectiveMaxHealthModifierPercentFromOngoingConditions()
  {
    if (this.CharacterInstanceSubData != null &&
        this.CharacterInstanceSubData.TotalMaxHealthModifierPercentFromOngoingConditions != 0)
    {
        //go with 100 + total percentage, no matter what. No reason to make this more complicated.
        float retVal = (float) (100 + this.CharacterInstanceSubData.TotalMaxHealthModifierPercentFromOngoingConditions) / 100f;
        if (retVal < 0.01f)
            retVal = 0.01f;
        return retVal;
    }
    else return 0;
  }

  /// <summary>
  /// Same conversion as the max-health multiplier and the same 0-when-unset return, which
  /// GetEffectiveMaxAmmo guards against.
  /// </summary>
  public float GetEffectiveMaxAmmoModifierPercentFromOngoingConditions()
  {
    if (this.CharacterInstanceSubData != null &&
        this.CharacterInstanceSubData.TotalMaxAmmoModifierPercentFromOngoingConditions != 0)
    {
        //go with 100 + total percentage, no matter what. No reason to make this more complicated.
        float retVal = (float)(100 + this.CharacterInstanceSubData.TotalMaxAmmoModifierPercentFromOngoingConditions) / 100f;
        if (retVal < 0.01f)
            retVal = 0.01f;
        return retVal;
    }
    else return 0;
  }
  /// <summary>
  /// Extra shots from conditions; 0 for non-characters or when none are present.
  /// </summary>
  public int GetEffectiveExtraShotsFromOngoingConditions()
  {
    if (this.CharacterInstanceSubData != null &&
        this.CharacterInstanceSubData.TotalExtraShotsFromOngoingConditions != 0)
          return this.CharacterInstanceSubData.TotalExtraShotsFromOngoingConditions;
    else return 0;
  }
  /// <summary>
  /// Lateral acceleration for actors: a base or post-threshold value, optionally replaced by a
  /// deceleration value, then adjusted by move-speed percentages. Only acceleration is multiplied
  /// by the current speed modifier. Non-actors get 0.
  /// </summary>
  public float GetEffectiveLateralMovementAcceleration(bool IsForDeceleration)
  {
    if (this.TypeData.Category != GameEntityCategory.Actor) return 0;

    float toReturn = this.TypeData.ActorSubData.MovementAcceleration;
    // Once the absolute horizontal speed passes the slow-after threshold, the after-slowing
    // acceleration replaces the base.
    if( this.TypeData.ActorSubData.MovementAccelerationSlowsAfter < Mathf.Abs( this.ActorInstanceSubData.CurrentMovementRateX ) )
    {
        toReturn = this.TypeData.ActorSubData.MovementAccelerationAfterSlowingPoint;
    }
    // A positive deceleration value overrides the selection above only when deceleration is
    // requested.
    if (IsForDeceleration && this.TypeData.ActorSubData.MovementDeceleration > 0)
      toReturn = this.TypeData.ActorSubData.MovementDeceleration;

    // Each percentage other than 100 adds the type's base acceleration times that percentage over
    // 100. After each addition the result is floored at half the base acceleration.
    if (!this.TypeData.ActorSubData.IsImmuneToBonusMoveSpeedMultipliers)
    {
        if (this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromOngoingConditions != 100)
        {
            toReturn += this.TypeData.ActorSubData.MovementAcceleration * (this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromOngoingConditions / 100f);
            if (toReturn < this.TypeData.ActorSubData.MovementAcceleration / 2f)
                toReturn = this.TypeData.ActorSubData.MovementAcceleration / 2f;
        }
        if (this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromPermanentSources != 100)
        {
            toReturn += this.TypeData.ActorSubData.MovementAcceleration * (this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromPermanentSources / 100f);
            if (toReturn < this.TypeData.ActorSubData.MovementAcceleration / 2f)
                toReturn = this.TypeData.ActorSubData.MovementAcceleration / 2f;
        }
        if (this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions != 100)
        {
            toReturn += this.TypeData.ActorSubData.MovementAcceleration * (this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions / 100f);
            if (toReturn < this.TypeData.ActorSubData.MovementAcceleration / 2f)
                toReturn = this.TypeData.ActorSubData.MovementAcceleration / 2f;
        }
        if (this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromPermanentSources != 100)
        {
            toReturn += this.TypeData.ActorSubData.MovementAcceleration * (this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromPermanentSources / 100f);
            if (toReturn < this.TypeData.ActorSubData.MovementAcceleration / 2f)
                toReturn = this.TypeData.ActorSubData.MovementAcceleration / 2f;
        }
    }

    // Testing ghost players override everything with a fixed 2000, before the speed modifier is
    // applied.
    if (this.IsTestingGhostPlayer)
      toReturn = 2000;

    if (IsForDeceleration)
      return toReturn;
    return toReturn * this.ActorInstanceSubData.CurrentCalculatedSpeedModifier;
  }
  /// <summary>
  /// Top speed for actors, scaled by the current speed modifier. The mercenary condition returns
  /// 300 before the ghost check, so a mercenary ghost gets 300.
  /// </summary>
  public float GetEffectiveBaseMaximumMovementRate()
  {
    if (this.TypeData.Category != GameEntityCategory.Actor) return 0;
    if (this.GetHasCondition(OngoingConditionType.IsMercenary)) return 300;
    if (this.IsTestingGhostPlayer)
      return 2400f;
    // Types that need a child to move stay at 0 until some non-absent child has a type that allows
    // its parent to move; the first match stops the scan.
    if (this.TypeData.NotAbleToMoveWithoutAppropriateChildEntity)
    {
        bool mayMove = false;
        if (this.ChildEntities != null)
            for (int childIndex = 0; childIndex < this.ChildEntities.Count; childIndex++)
            {
                GameEntity childEntity = this.ChildEntities[childIndex];
                if (childEntity.GetIsConsideredAbsentFromChunk(AbsenteeType.FullSimulationChecking))
                    continue;
                if (childEntity.TypeData.IfPresentAllowsParentToMove)
                {
                    mayMove = true;
                    break;
                }
            }
        if (!mayMove)
            return 0;
    }
    float toReturn = this.TypeData.ActorSubData.MaximumMovementRate;
    return toReturn * this.ActorInstanceSubData.CurrentCalculatedSpeedModifier;
  }
  /// <summary>
  /// Multiplies the four move-speed percentages together, unlike the additive handling in the
  /// acceleration getter; example: 150 and 80 give 1.5 × 0.8 = 1.2. Non-actors get 0.
  /// </summary>
  public float GetEffectiveMaximumMovementRateMultiplier()
  {
    if (this.TypeData.Category != GameEntityCategory.Actor) return 0;
    float toReturn = 1f;

    if( this.TypeData.Category == GameEntityCategory.Actor && 
        !this.TypeData.ActorSubData.IsImmuneToBonusMoveSpeedMultipliers)
    {
        if (this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromOngoingConditions != 100)
            toReturn *= this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromOngoingConditions / 100f;
        if (this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromPermanentSources != 100)
            toReturn *= this.ActorInstanceSubData.BonusPositiveMoveSpeedMultiplierPercentFromPermanentSources / 100f;
        if (this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions != 100)
            toReturn *= this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromOngoingConditions / 100f;
        if (this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromPermanentSources != 100)
            toReturn *= this.ActorInstanceSubData.BonusNegativeMoveSpeedMultiplierPercentFromPermanentSources / 100f;
    }
    // The current AI behaviour's speed modifier applies even to types immune to the bonus
    // multipliers, and the result is floored at 0.
    if( this.ActorInstanceSubData != null && 
        this.ActorInstanceSubData.aiCurrentBehavior != null )
      toReturn *= this.ActorInstanceSubData.aiCurrentBehavior.MovementSpeedModifier;

    if (toReturn < 0) toReturn = 0;
    return toReturn;
  }

  /// <summary>
  /// Passing null instead of this makes the type-level check ignore instance state; testing ghost
  /// players can always fly.
  /// </summary>
  public bool GetEffectiveCanFly(bool IgnoreInstanceSpecificConsiderations)
  {
    if (this.TypeData.Category != GameEntityCategory.Actor) return false;
    if (this.IsTestingGhostPlayer) return true;

    return this.TypeData.ActorSubData.GetEffectiveCanFly(IgnoreInstanceSpecificConsiderations ? null : this);
  }
#endregion

}
