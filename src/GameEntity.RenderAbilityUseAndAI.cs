using System;
using UnityEngine;

public partial class GameEntity {
    /// <summary>
    /// How long a monster shows that it is about to fire before the shot goes.
    /// </summary>
    private const float SecondsToTelegraphAbility = 0.75f;

    #region Simulation role
    /// <summary>
    /// What this process does for this entity. Single player simulates everything; in multiplayer
    /// it follows who controls or created the entity and the entity type's multiplayer model. The
    /// multiplayer answer is kept until NotifyOfNeedToReevaluateProcessRoleInSimulation.
    /// </summary>
    public EntitySimulationProcessRole GetRoleOfThisProcessInSimulatingThisEntity()
    {
        if (Game.Instance.ProcessMode == ProcessMode.SinglePlayer)
            return EntitySimulationProcessRole.PrimarySimulation;
        if (this.calculatedEntitySimulationProcessRole == EntitySimulationProcessRole.NotYetComputed)
            this.calculatedEntitySimulationProcessRole = this.CalculateRoleOfThisProcessInSimulatingThisEntity();
        return this.calculatedEntitySimulationProcessRole;
    }

    private EntitySimulationProcessRole CalculateRoleOfThisProcessInSimulatingThisEntity()
    {
        bool isServer = Game.Instance.ProcessMode == ProcessMode.MultiplayerServer;
        PlayerAccount controller = this.GetAssociatedPlayerAccount();
        if (controller != null)
        {
            if (!isServer && controller == Game.Instance.LocalPlayerAccount)
                return EntitySimulationProcessRole.PrimarySimulation;
            return isServer ? EntitySimulationProcessRole.ProcessMovementUpdatesAndAsTargetOnly : EntitySimulationProcessRole.ProcessMovementUpdatesOnly;
        }
        if (this.TypeData.Category != GameEntityCategory.Actor)
            return isServer ? EntitySimulationProcessRole.PrimarySimulation : EntitySimulationProcessRole.ProcessAsTargetOnly;

        bool wasSpawnedByThisClient = false;
        if (!isServer && this.CreatedByEntityWithID >= 0)
            wasSpawnedByThisClient = World.Instance.GetPlayerControllingEntityID(this.CreatedByEntityWithID) == Game.Instance.LocalPlayerAccount;

        switch (this.TypeData.ActorSubData.MultiplayerModelType)
        {
            case EntityMultiplayerModelType.MustBeSpawnedOnServerSimmedOnEachClient:
                return isServer ? EntitySimulationProcessRole.PrimarySimulation : EntitySimulationProcessRole.SecondarySimulation;
            case EntityMultiplayerModelType.MustBeSpawnedOnClientSimmedOnEachClient:
                return wasSpawnedByThisClient ? EntitySimulationProcessRole.PrimarySimulation : EntitySimulationProcessRole.SecondarySimulation;
            case EntityMultiplayerModelType.MustBeSpawnedOnClientSimmedOnSPAWNINGClientONLYBECAREFUL:
                if (isServer) return EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly;
                return wasSpawnedByThisClient ? EntitySimulationProcessRole.PrimarySimulation : EntitySimulationProcessRole.ProcessMovementUpdatesOnly;
            case EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClientAndOnServer:
                return isServer ? EntitySimulationProcessRole.PrimarySimulation : EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly;
            case EntityMultiplayerModelType.MustBeSpawnedOnServerAIOnServerCollidedOnEachClientButNOTServer:
                return isServer ? EntitySimulationProcessRole.SimulateAIAndTileCollisionAndAllowServerToIssueCommandsTargetingThisOnly : EntitySimulationProcessRole.ProcessMovementUpdatesAndActorCollisionAndAsTargetOnly;
        }
        return isServer ? EntitySimulationProcessRole.PrimarySimulation : EntitySimulationProcessRole.ProcessAsTargetOnly;
    }

    public bool GetIsDirectlyControlledByAnyPlayer()
    {
        return this.GetAssociatedPlayerAccount() != null;
    }
    #endregion

    #region Display
    public bool GetShouldRender()
    {
        if (this.CurrentChunk == null) return false;
        if (this.DoNotSetDirectly_ToBeRemovedNow || this.DoPreemptiveStopSimAndRenderDueToDetectedDeath) return false;
        if (this.ActorInstanceSubData != null)
        {
            if (this.ActorInstanceSubData.ShouldSkipRendering) return false;
            if (this.ActorInstanceSubData.TimeLeftBeforeAppearing > 0f) return false;
        }
        if (this.GetIsConsideredAbsentFromChunk(AbsenteeType.Display)) return false;
        return true;
    }

    /// <summary>
    /// White, faded while a monster fades in after spawning, while a nighttime-only creature is
    /// dimmed, and on alternate flashes of a player's post-damage invincibility.
    /// </summary>
    public Color GetEntityDiffuseColor()
    {
        float alpha = 1f;
        if (this.ActorInstanceSubData != null)
            alpha *= Mathf.Clamp01(this.ActorInstanceSubData.CurrentNighttimeAlpha);
        if (this.CharacterInstanceSubData != null && this.CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn > 0f)
            alpha *= 1f - Mathf.Clamp01(this.CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn / 1.5f);
        if (this.PlayerCharacterInstanceSubData != null && this.PlayerCharacterInstanceSubData.IsFlashTimerOfInvincibilityOn)
            alpha *= 0.5f;
        if (alpha >= 1f) return ColorMath.White;
        return ColorMath.FromAlphaAndColor(ColorMath.White, alpha);
    }

    /// <summary>
    /// Draws the entity's main image where it stands, turned as it is, and its health bar while that shows.
    /// </summary>
    public void Render(UnityRenderer R)
    {
        if (!this.GetShouldRender()) return;
        if (this.CurrentScaleSim <= 0f) return;

        IGameImage img = null;
        float rotation = this.TypeData.BaseRotationDegrees + this.AdditionalRotationDegrees;
        ShaderType shader = ShaderType.Normal;
        bool flipX = false, flipY = false;
        if (this.TypeData.Category == GameEntityCategory.Actor)
        {
            GameEntityInstanceActorSubData actorData = this.ActorInstanceSubData;
            if (this.TypeData.ActorSubData.ImageSet == null) return;
            img = this.TypeData.ActorSubData.ImageSet.GetActorMainImage(actorData.Stance, actorData.CurrentAnimationIndex);
            shader = this.TypeData.ActorSubData.ImageSet.Shader;
            rotation += actorData.CurrentRotationFromStandingOnAngledSurface + actorData.CurrentRotationFromBeingWallCrawler;
            flipX = actorData.Facing == ActorFacingDirection.West && this.TypeData.ActorSubData.CanFlipImageBasedOnFacing;
            if (this.TypeData.ActorSubData.RotatesImageToMatchMovement)
                rotation = actorData.CurrentRotationFromTargetMovementDegrees;
        }
        else if (this.TypeData.Category == GameEntityCategory.StaticObject)
        {
            OtherAnimator[][] animatorsByStatus = this.TypeData.StaticObjectSubData.AnimatorsByRegionStatus;
            if (animatorsByStatus == null || animatorsByStatus.Length <= 0) return;
            RegionSpecialStatus status = RegionSpecialStatus.None;
            if (this.CurrentChunk.Region != null) status = this.CurrentChunk.Region.SpecialStatus;
            if (animatorsByStatus[(int)status] == null) status = RegionSpecialStatus.None;
            OtherAnimator[] animators = animatorsByStatus[(int)status];
            if (animators == null || animators.Length <= 0) return;
            img = animators[0].Image;
            shader = this.TypeData.StaticObjectSubData.Shader;
            rotation += this.StaticObjectInstanceSubData.WindstormRotationDegrees;
            flipX = this.StaticObjectInstanceSubData.MirrorOnXAxis;
            flipY = this.StaticObjectInstanceSubData.MirrorOnYAxis;
        }
        if (img == null) return;
        while (rotation < 0f) rotation += 360f;
        while (rotation >= 360f) rotation -= 360f;

        int x = this.CurrentLocation.X + this.GetMainImageOffsetX();
        int y = this.CurrentLocation.Y + this.GetMainImageOffsetY() + this.LastExtraOffsetY - (this.TypeData.BaseCollisionWithActorHeight >> 1);
        R.DrawImage(img, x, y, this.GetEntityDiffuseColor(), shader, rotation, 0f, flipX, flipY, false, DrawFrom.CenterGameUnits, DrawLayer.Entities_Central_RegularAndOverlay);

        // A recently hurt entity shows its health for a while.
        if (this.RemainingTimeToShowHealthBarSim > 0f)
            this.RenderHealthBar(R, false, false, DrawLayer.PreGUI_IngameHealthBars);
    }
    #endregion

    #region Ability use
    public bool TryToUseAbility(Ability Ability)
    {
        return this.TryToUseAbility(Ability, (GameEntity)null);
    }

    public bool TryToUseAbility(Ability Ability, GameEntity Target)
    {
        return this.TryToUseAbility(QueuedAbilityUse.Create(this, Target, Ability));
    }

    /// <summary>
    /// Aimed uses (from the keyboard or mouse) carry the point they are aimed at.
    /// </summary>
    public bool TryToUseAbility(Ability Ability, GameEntity Target, ZenmevelPoint TargetPoint)
    {
        QueuedAbilityUse use = QueuedAbilityUse.Create(this, Target, Ability);
        use.OriginPoint = this.CurrentLocation;
        use.TargetPoint = TargetPoint;
        return this.TryToUseAbility(use);
    }

    /// <summary>
    /// Queues the use unless its rules refuse it now: a resend already pending, a cooldown still
    /// running, not enough ammo (or the wrong time of day), or this process may not ask for
    /// abilities for this entity. False, and nothing changed, when refused.
    /// </summary>
    public bool TryToUseAbility(QueuedAbilityUse Use)
    {
        if (Use == null || Use.Ability == null || Use.Ability.TypeData == null) return false;
        Ability ability = Use.Ability;
        if (this.GetHasRemainingResendThresholdGreaterThanZero(ability)) return false;
        if (this.GetIsStillOnCooldown(ability)) return false;
        if (!ability.GetCanBeUsedAtThisTime(this)) return false;
        if (!this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity()) return false;
        return this.TryToUseAbilityWhileIgnoringResendsAndAnyOtherNormalFactors(Use);
    }

    /// <summary>
    /// Queues the use with no checks, in this entity's chunk if it is in one.
    /// </summary>
    public bool TryToUseAbilityWhileIgnoringResendsAndAnyOtherNormalFactors(QueuedAbilityUse Use)
    {
        if (Use == null || Use.Ability == null) return false;
        if (Use.UsingEntityID <= 0) Use.UsingEntityID = this.PrimaryKeyID;
        this.StartResendThresholdFor(Use.Ability);
        AbilityTypeData data = Use.Ability.GetEffectiveTypeData();
        // Uses that every client or the whole region processes run outside any chunk.
        if (this.CurrentChunk != null && !data.MustBeProcessedByAllClients && !data.ShouldBeSentToAllPlayersInRegion)
            this.CurrentChunk.QueueAbilityUse(Use);
        else
            Game.Instance.QueueAbilityUse(Use);
        return true;
    }

    public void TryToUseChunkTransitionAbility(AbilityType Type, GameEntity Entrance)
    {
        this.TryToUseChunkTransitionAbility(Type, Entrance, -1, -1, false, false, false);
    }

    public void TryToUseChunkTransitionAbility(AbilityType Type, GameEntity Entrance, int EntranceIndex, int TargetChunkID, bool IgnoreResendThreshold, bool IgnorePendingUses)
    {
        this.TryToUseChunkTransitionAbility(Type, Entrance, EntranceIndex, TargetChunkID, IgnoreResendThreshold, IgnorePendingUses, false);
    }

    /// <summary>
    /// Asks to move this entity to another chunk or to the world map. A transition already
    /// waiting for this entity is not asked for twice; one that gets a player out of an invalid
    /// chunk goes to the front of the queue.
    /// </summary>
    public void TryToUseChunkTransitionAbility(AbilityType Type, GameEntity Entrance, int EntranceIndex, int TargetChunkID, bool IgnoreResendThreshold, bool IgnorePendingUses, bool IsToResolveBeingStuckInInvalidChunk)
    {
        if (Type == AbilityType.None) return;
        Ability ability = Ability.Create(Type);
        if (!IgnorePendingUses && Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity(this, Type)) return;
        if (!IgnoreResendThreshold && !IsToResolveBeingStuckInInvalidChunk && this.GetHasRemainingResendThresholdGreaterThanZero(ability)) return;

        QueuedAbilityUse use = QueuedAbilityUse.Create(this.PrimaryKeyID, Entrance == null ? -1 : Entrance.PrimaryKeyID, ability);
        use.TargetEntranceIndex = EntranceIndex;
        use.TargetChunkID = TargetChunkID;
        use.OriginPoint = this.CurrentLocation;
        this.StartResendThresholdFor(ability);
        if (this.CurrentChunk != null && !IsToResolveBeingStuckInInvalidChunk)
            this.CurrentChunk.QueueAbilityUse(use);
        else
            Game.Instance.QueueAbilityUse(use, IsToResolveBeingStuckInInvalidChunk);
    }

    /// <summary>
    /// Starts a monster's wind-up before a ranged attack: every process shows the wind-up, and the
    /// ability fires at the target when it runs out (CheckForAIOrders).
    /// </summary>
    public void TryToBeginTelegraphingAbility(AbilityType Type, GameEntity Target)
    {
        if (this.ActorInstanceSubData == null || Type == AbilityType.None) return;
        if (!this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesForThisEntity()) return;
        QueuedAbilityUse use = QueuedAbilityUse.Create(this, Target, Ability.Create(AbilityType.BeginTelegraphingForAbilityType));
        use.AbilityTypeToTelegraph = Type;
        this.TryToUseAbilityWhileIgnoringResendsAndAnyOtherNormalFactors(use);
    }

    /// <summary>
    /// Called by the BeginTelegraphingForAbilityType ability on every process.
    /// </summary>
    public void BeginTelegraphingAbility(AbilityType Type, GameEntity Target)
    {
        if (this.ActorInstanceSubData == null) return;
        this.ActorInstanceSubData.IsTelegraphingForAbilityType = Type;
        this.ActorInstanceSubData.ProvisionalTargetOfTelegraphedAbility = Target == null ? -1 : Target.PrimaryKeyID;
        this.ActorInstanceSubData.FiringAtTarget = Target;
        this.ActorInstanceSubData.RemainingTelegraphingTime = SecondsToTelegraphAbility;
        this.ActorInstanceSubData.Stance = ActorImageStance.Magic;
    }
    #endregion

    #region World map
    /// <summary>
    /// Moves the player's character to another world-map tile; other processes hear of it through
    /// AnnounceChangeInWorldMapPosition. A teleport also moves the shown position at once.
    /// </summary>
    public void UpdateEntityWorldMapLocation(ZenmevelPoint NewLocation, bool IsTeleport)
    {
        if (this.PlayerCharacterInstanceSubData == null) return;
        this.PlayerCharacterInstanceSubData.SetWorldMapLocation(NewLocation, IsTeleport);
        if (Game.Instance.ProcessMode != ProcessMode.SinglePlayer)
        {
            QueuedAbilityUse use = QueuedAbilityUse.Create(this.PrimaryKeyID, Ability.Create(AbilityType.AnnounceChangeInWorldMapPosition));
            use.TargetPoint = NewLocation;
            use.Magnitude = IsTeleport ? 1 : 0;
            Game.Instance.QueueAbilityUse(use);
        }
    }
    #endregion

    #region AI targeting
    /// <summary>
    /// Whether a monster or NPC simulated here may chase this entity. The Include* flags say which
    /// kinds the chaser is after; FollowsAnyone takes any living actor, FollowsMonsters only
    /// monsters, FollowsByStance those hostile to the chaser's side.
    /// </summary>
    public bool AI_GetIsValidChaseTargetForEntitySimulatedByThisProcess(bool IncludePlayers, bool IncludeNPCs, bool IncludeEnemies, bool IsHarmlessDropTarget,
        bool FollowsAnyone, bool FollowsMonsters, bool FollowsByStance, bool AllowsFriendlyFire, ActorFacingDirection ChaserFacing, int ChaserX,
        bool MustBeInFrontOfChaser, int ChunkID, GameEntity ChasingMonsterOrNull, bool ChaserCollidesWithNonWaterOrLava)
    {
        if (this == ChasingMonsterOrNull) return false;
        if (this.TypeData.Category != GameEntityCategory.Actor) return false;
        if (this.CurrentChunk == null || this.CurrentChunk.ChunkPrimaryKeyID != ChunkID) return false;
        if (this.DoNotSetDirectly_ToBeRemovedNow || this.ToBeRemovedAfterShrinks || this.CurrentStamina <= 0) return false;
        if (this.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForTargeting)) return false;
        if (!this.GetRoleOfThisProcessInSimulatingThisEntity().GetMayRequestAbilityUsesTargetingThisEntity()) return false;
        if (this.TypeData.CollisionProfile.IsSpellActorForCollisions) return false;
        if (this.ActorInstanceSubData != null && this.ActorInstanceSubData.IsInvincibleThisFrame && !IsHarmlessDropTarget) return false;
        if (MustBeInFrontOfChaser)
        {
            if (ChaserFacing == ActorFacingDirection.East && this.CurrentLocation.X < ChaserX) return false;
            if (ChaserFacing == ActorFacingDirection.West && this.CurrentLocation.X > ChaserX) return false;
        }

        bool isPlayer = this.PlayerCharacterInstanceSubData != null;
        bool isMonster = this.CalculateIsMonster();
        bool isNPC = !isPlayer && !isMonster && this.TypeData.ActorSubData.GetCanBeNPC(false, false, false);
        if (IncludePlayers && isPlayer) return true;
        if (IncludeNPCs && isNPC) return true;
        if (IncludeEnemies && isMonster) return true;

        if (FollowsAnyone) return isPlayer || isNPC || isMonster;
        if (FollowsMonsters) return isMonster;
        if (FollowsByStance && ChasingMonsterOrNull != null)
        {
            if (ChasingMonsterOrNull.GetIsHostileTo(this)) return true;
            if (AllowsFriendlyFire && (isPlayer || isMonster)) return true;
        }
        return false;
    }

    /// <summary>
    /// Whether a monster simulated here may fire at this entity, given the shooter's side.
    /// SpacedBuildingsOnly shooters fire only at flying things.
    /// </summary>
    public bool AI_GetIsValidTargetToFireAtForEntitySimulatedByThisProcess(bool IncludeEnemies, bool IncludeSpacedBuildingsOnly, AttackStance ShooterStance)
    {
        if (this.TypeData.Category != GameEntityCategory.Actor) return false;
        if (this.DoNotSetDirectly_ToBeRemovedNow || this.ToBeRemovedAfterShrinks || this.CurrentStamina <= 0) return false;
        if (this.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForTargeting)) return false;
        if (this.TypeData.CollisionProfile.IsSpellActorForCollisions) return false;
        if (this.TypeData.CollisionProfile.AttackStance == AttackStance.LovesEveryone) return false;
        if (this.ActorInstanceSubData != null && this.ActorInstanceSubData.IsInvincibleThisFrame) return false;
        if (IncludeSpacedBuildingsOnly && !this.TypeData.ActorSubData.GetEffectiveCanFly(this)) return false;
        if (this.PlayerCharacterInstanceSubData != null || this.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnThePlayerTeam)
            return this.GetIsHostileTo(ShooterStance);
        if (IncludeEnemies && this.CalculateIsMonster())
            return ShooterStance == AttackStance.HatesEveryone || this.GetIsHostileTo(ShooterStance);
        return false;
    }

    /// <summary>
    /// Turns the movement the behaviour chose into this frame's movement command: towards the
    /// chase target when pursuing, straight on when it may not turn, towards a wander point when
    /// wandering; otherwise the deltas the behaviour gave.
    /// </summary>
    private void CheckForAIMovementOrdersInner(float TargetMovementDeltaX, float TargetMovementDeltaY, bool AddLastStationaryMovementRate, float MovementForEstimates,
        bool WanderAI, bool PursuingAI, bool MayChangeDirection, bool UpdateHomingMode, bool ApplyHorizontalGravityAsTargetDelta, bool ApplyVerticalGravityAsTargetDelta,
        bool ThisIsDirectOverride, float AngleOverrideHorizontalMovementDelta, bool IgnorePoorAngularTurn, float AngleOverrideVerticalMovementDelta, bool CanFly, MonsterAIType MonsterAI)
    {
        GameEntityInstanceActorSubData d = this.ActorInstanceSubData;
        if (d == null) return;
        if (this.GetIsDirectlyControlledByAnyPlayer()) return;

        if (ThisIsDirectOverride)
        {
            this.QueueMovementCommand(TargetMovementDeltaX, TargetMovementDeltaY, false);
            return;
        }
        // After a hit the actor keeps going the way it was until its poor turn is over.
        if (!IgnorePoorAngularTurn && d.SecondsRemainingForPoorAngularTurn > 0f) return;
        if (d.RemainingTelegraphingTime > 0f && this.TypeData.ActorSubData.IsStoppedFromMovingByTelegraphing)
        {
            this.QueueMovementCommand(0f, 0f, false);
            return;
        }

        float dx = TargetMovementDeltaX;
        float dy = TargetMovementDeltaY;
        if (AngleOverrideHorizontalMovementDelta != 0f || AngleOverrideVerticalMovementDelta != 0f)
        {
            dx = AngleOverrideHorizontalMovementDelta;
            dy = AngleOverrideVerticalMovementDelta;
        }

        if (UpdateHomingMode)
            d.IsCurrentlyHoming = PursuingAI && d.PursuingTarget != null;

        ZenmevelPoint self = this.CalculateCenterOfMass(0);
        if (PursuingAI && MayChangeDirection && d.PursuingTarget != null)
        {
            ZenmevelPoint target = d.PursuingTarget.CalculateCenterOfMass(0);
            int diffX = target.X - self.X;
            int diffY = target.Y - self.Y;
            dx = diffX > 4 ? MovementForEstimates : diffX < -4 ? -MovementForEstimates : 0f;
            if (CanFly)
                dy = diffY > 4 ? MovementForEstimates : diffY < -4 ? -MovementForEstimates : 0f;
        }
        else if (PursuingAI && !MayChangeDirection && dx == 0f)
        {
            dx = d.Facing == ActorFacingDirection.West ? -MovementForEstimates : MovementForEstimates;
        }
        else if (WanderAI)
        {
            d.aiTimeRemainingBeforePickNextWanderPoint -= Game.Instance.GameDeltaTime;
            bool reached = d.aiWanderPoint != ZenmevelPoint.ZeroZeroPoint && Math.Abs(d.aiWanderPoint.X - self.X) <= 8 && (!CanFly || Math.Abs(d.aiWanderPoint.Y - self.Y) <= 8);
            if (d.aiWanderPoint == ZenmevelPoint.ZeroZeroPoint || reached || d.aiTimeRemainingBeforePickNextWanderPoint <= 0f)
            {
                float minTime = 8f, maxTime = 20f;
                if (d.aiCurrentBehavior != null)
                {
                    minTime = d.aiCurrentBehavior.MinimumTimeBetweenWanderPointChanges;
                    maxTime = d.aiCurrentBehavior.MaximumTimeBetweenWanderPointChanges;
                }
                d.aiTimeRemainingBeforePickNextWanderPoint = UnityEngine.Random.Range(minTime, maxTime);
                int wanderX = self.X + UnityEngine.Random.Range(-320, 321);
                int wanderY = CanFly ? self.Y + UnityEngine.Random.Range(-192, 193) : self.Y;
                if (this.CurrentChunk != null)
                {
                    wanderX = Mathf.Clamp(wanderX, 64, this.CurrentChunk.CurrentWidthInPixels - 64);
                    wanderY = Mathf.Clamp(wanderY, 64, this.CurrentChunk.CurrentHeightInPixels - 64);
                }
                d.SetAIWanderPoint(this, ZenmevelPoint.Create(wanderX, wanderY));
            }
            // Wandering is at half speed.
            float wanderSpeed = MovementForEstimates * 0.5f;
            int wdx = d.aiWanderPoint.X - self.X;
            int wdy = d.aiWanderPoint.Y - self.Y;
            dx = wdx > 8 ? wanderSpeed : wdx < -8 ? -wanderSpeed : 0f;
            dy = CanFly ? (wdy > 8 ? wanderSpeed : wdy < -8 ? -wanderSpeed : 0f) : dy;
        }

        this.QueueMovementCommand(dx, dy, false);
    }
    #endregion

    #region Conditions and messages
    public bool GetHasConditionThatPreventsAmbientColdDamage()
    {
        return this.GetHasCondition(OngoingConditionType.AmbientColdImmunity_Equipment_0);
    }

    public bool GetHasConditionThatPreventsAmbientHeatDamage()
    {
        return this.GetHasCondition(OngoingConditionType.AmbientHeatImmunity_Equipment_0);
    }

    /// <summary>
    /// Tells the local player not to worry about something that just happened on its own, with a
    /// button to stop being told.
    /// </summary>
    public void PopUpOptOutDoNotWorryMessageIfLocalPlayer(OptOutType OptOutType)
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) return;
        if (Game.Instance.LocalPlayerAccount == null || Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != this) return;
        Popup.Instance.Show(Language.Current.GetValue("DoNotWorry_" + OptOutType + "_Header"), Language.Current.GetValue("DoNotWorry_" + OptOutType + "_Body"), true, OptOutType);
    }

    /// <summary>
    /// A "do not worry" popup stays only while the local player is away from the action; it closes
    /// once the player's character is simulating in a chunk.
    /// </summary>
    public void CheckStatusOfDoNotWorryPopUpIfLocalPlayer()
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) return;
        if (Game.Instance.LocalPlayerAccount == null || Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != this) return;
        if (this.CurrentChunk == null) return;
        if (Popup.Instance.ShouldBeDrawnNextGUIFrame && Popup.Instance.ShouldApplyDoNotWorryConditions)
            Popup.Instance.Close();
    }
    #endregion
}
