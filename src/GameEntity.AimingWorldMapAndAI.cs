/*
 * Turns player input into aim angles and target points for abilities, and issues ability uses only
 * when the relevant key state is set. Handles world-map controls: movement multipliers, ghost-mode
 * switches, and the Interact key that either orders the selected NPC to move or opens the
 * reference menu. Also supplies the AI's range, friendly-fire and melee-cooldown checks, plus the
 * per-frame behavior switching that ends in FigureOutPursuitTargetsForAIAndThenContinue. The
 * methods share Game.Instance.ActiveKeyBinds (keys held now),
 * Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress (presses not yet
 * consumed), World.Instance.MovingNPCID and the actor's damage-cooldown list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class GameEntity
{
    /// <summary>
    /// Reduces the sign of the attempted movement delta to a compass angle in degrees. Because of
    /// the diagonal rule below, it only ever returns 0, 90, 180 or 270.
    /// </summary>
    public float CalculateTargetAngleFromAttemptedMovement()
    {
        int dirH = 0;
        // Only the sign matters. A delta of -0.2 and one of -50 both give -1.
        if (ActorInstanceSubData.TargetMovementDeltaX < 0)
            dirH = -1;
        if (ActorInstanceSubData.TargetMovementDeltaX > 0)
            dirH = 1;

        int dirV = 0;
        // A positive Y delta maps to dirV -1, which the table reads as 90. Ducking suppresses only
        // this upward case, so a negative Y delta still yields 270 while ducking.
        if (ActorInstanceSubData.TargetMovementDeltaY > 0 && !ActorInstanceSubData.IsDucking)
            dirV = -1;
        if (ActorInstanceSubData.TargetMovementDeltaY < 0)
            dirV = 1;

        // When both axes are set, vertical wins. Example: delta (3, -2) gives dirH 1 and dirV 1,
        // dirH is cleared, and the result is 270.
        if (dirH != 0 && dirV != 0)
            dirH = 0;

        // With no movement, the angle comes from the facing of the local player's currently
        // controlled entity, which may differ from this entity.
        if (dirH == 0 && dirV == 0)
        {
            if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.ActorInstanceSubData.Facing == ActorFacingDirection.West)
                dirH = -1;
            else
                dirH = 1;
        }

        float angle = 0;

        // Eight directions in 45-degree steps, counterclockwise from 0 for east, with dirV -1
        // taken as the upper half. Example: dirH -1 and dirV -1 give 135.
        if (dirH == 1 && dirV == 0)
            angle = 0;
        else if (dirH == 1 && dirV == -1)
            angle = 45;
        else if (dirH == 0 && dirV == -1)
            angle = 90;
        else if (dirH == -1 && dirV == -1)
            angle = 135;
        else if (dirH == -1 && dirV == 0)
            angle = 180;
        else if (dirH == -1 && dirV == 1)
            angle = 225;
        else if (dirH == 0 && dirV == 1)
            angle = 270;
        else if (dirH == 1 && dirV == 1)
            angle = 315;

        return angle;
    }
    /// <summary>
    /// Builds the aim angle from the four direction keybinds. Unlike the movement-based version,
    /// diagonals survive here. It also turns this entity to face the chosen horizontal side, so
    /// merely computing an aim can change Facing.
    /// </summary>
    public float CalculateTargetAngleFromKeybinds()
    {
        int dirH = 0;
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Left_UKB2] != InputSource.None)
            dirH = -1;
        // Right is tested after left, so holding both gives 1.
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Right_UKB2] != InputSource.None)
            dirH = 1;

        int dirV = 0;
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Up_UKB2] != InputSource.None)
            dirV = -1;
        // Down is tested after up, so holding both gives 1, which maps to 270.
        if (Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Down_UKB2] != InputSource.None)
            dirV = 1;

        // The ducking rule only cancels a straight-up aim. Up plus left while ducking still gives
        // 135.
        if (dirH == 0 && ActorInstanceSubData.IsDucking && dirV < 0) //can't aim up if ducking
            dirV = 0;

        // Falls back to the local controlled entity's facing, so releasing all keys keeps the aim
        // on the side already faced.
        if (dirH == 0 && dirV == 0)
        {
            if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.ActorInstanceSubData.Facing == ActorFacingDirection.West)
                dirH = -1;
            else
                dirH = 1;
        }

        // SetFacing is called only when the side actually changes.
        if (dirH < 0)
        {
            if (ActorInstanceSubData.Facing != ActorFacingDirection.West)
                ActorInstanceSubData.SetFacing(ActorFacingDirection.West);
        }
        else if (dirH > 0)
        {
            if (ActorInstanceSubData.Facing != ActorFacingDirection.East)
                ActorInstanceSubData.SetFacing(ActorFacingDirection.East);
        }

        float angle = 0;

        // Same mapping as in the movement version. Example: left and down held give dirH -1 and
        // dirV 1, so 225.
        if (dirH == 1 && dirV == 0)
            angle = 0;
        else if (dirH == 1 && dirV == -1)
            angle = 45;
        else if (dirH == 0 && dirV == -1)
            angle = 90;
        else if (dirH == -1 && dirV == -1)
            angle = 135;
        else if (dirH == -1 && dirV == 0)
            angle = 180;
        else if (dirH == -1 && dirV == 1)
            angle = 225;
        else if (dirH == 0 && dirV == 1)
            angle = 270;
        else if (dirH == 1 && dirV == 1)
            angle = 315;

        return angle;
    }
    /// <summary>
    /// With mouse aiming on, returns the mouse world point unchanged. Otherwise it starts at the
    /// local controlled entity's center of mass, adds the type's magic emission offset and the
    /// ability's TargetEmissionOffset, then moves 1000 units further out along the aim angle. The
    /// result is a distant point on the aim line rather than a point at the hand.
    /// </summary>
    public ZenmevelPoint CalculateTargetPointFromKeybindsForAbility(Ability A)
    {
        ZenmevelPoint targetPoint = ZenmevelPoint.ZeroZeroPoint;
        if (Game.Instance.GameSettings.EnableMouseAiming)
            targetPoint = ZenmevelMouseInput.Instance.WorldPoint;
        else
        {
            // This runs before GetEffectiveMagicEmissionPointOffset reads
            // ActorInstanceSubData.Facing. The offset therefore uses the facing this call may have
            // just set.
            float angle = CalculateTargetAngleFromKeybinds();
            //now we take the character's actual origin point
            targetPoint = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CalculateCenterOfMass(0);
            // The emission offset is looked up against the point Mat.GetPointFromCircleCenterD
            // gives for radius 1000 at this angle around CurrentLocation.
            ZenmevelPoint offsetToLookup = TypeData.ActorSubData.GetEffectiveMagicEmissionPointOffset(ActorInstanceSubData.Facing, CurrentScaleSim, CurrentHeightOnlyScaleSim, CurrentLocation, Mat.GetPointFromCircleCenterD(CurrentLocation, 1000, angle));
            targetPoint.X += offsetToLookup.X;
            targetPoint.Y += offsetToLookup.Y;

            targetPoint.X += A.TypeData.TargetEmissionOffset.X;
            targetPoint.Y += A.TypeData.TargetEmissionOffset.Y;

            // Projects from the offset emission point, not from the center of mass, so the aim
            // line starts where the ability is emitted.
            targetPoint = Mat.GetPointFromCircleCenterD(targetPoint, 1000, angle);
        }
        return targetPoint;
    }
    /// <summary>
    /// Blocks entities in the just-created state, dead players, entities in halted chunks and
    /// absent entities. Then decides whether the bound key counts as pressed, and if so tries the
    /// ability at the keybind-derived target point. Returns true when the ability was tried,
    /// whatever TryToUseAbility reports, and false when the key state did not allow it.
    /// </summary>
    public bool TryToUseAbilityFromItem(KeyBind Bind, Ability A, bool ForceKeyDown, bool ForceKeyUp, InputSource Source, bool IsFromClickingAbilitySlot)
    {
        switch (TypeData.FinalType)
        {
            case GameEntityType.PlayerJustCreatedAccountIntermediateState:
                return false; //this is the circumstance where no start position is picked, and a random one is used
        }
        if (IsDeadPlayer) return false;
        // Only an entity that has a chunk can be stopped here; a chunkless entity passes this
        // check.
        if (CurrentChunk != null && CurrentChunk.IsChunkSimulationHaltedBecauseAllPlayersPaused) return false;
        if (GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse)) return false;

        if (A == null) return false;

        // The target point is computed before the key test. When mouse aiming is off, this can
        // update Facing even if the method then returns false.
        ZenmevelPoint targetPoint = CalculateTargetPointFromKeybindsForAbility(A);

        //we need to check BEFORE we issue the ability, because it changes the activekeybinds afterward
        bool usingImmediateCheck = false;
        bool waitingForKeyUp = false;
        // ForceKeyDown skips both key arrays.
        if (ForceKeyDown)
            usingImmediateCheck = true;
        else if (A.TypeData.OnlyTriggeredByFirstKeyPress)
        {
            // First-press abilities read the pending-press array instead of held keys, so holding
            // the key does not refire them.
            usingImmediateCheck = Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)Bind] != InputSource.None;
            waitingForKeyUp = true;
        }
        else
            usingImmediateCheck = Game.Instance.ActiveKeyBinds[(int)Bind] != InputSource.None;
        
        if (usingImmediateCheck)
        {
            TryToUseAbility(A, null, targetPoint);
            // The pending press is consumed only after the ability is tried, and only for
            // first-press abilities.
            if (waitingForKeyUp)
                Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)Bind] = InputSource.None;
            return true;
        }
        else
            return false; //don't mess with activekeybinds if we can't do the command
    }
    //This is just for things like the bring back into time that automatically can go off
    public bool TryToUseAbilityDirectlyFromItem(Ability A)
    {
        if (A == null) return false;

        switch (TypeData.FinalType)
        {
            case GameEntityType.PlayerJustCreatedAccountIntermediateState:
                return false; //this is the circumstance where no start position is picked, and a random one is used
        }
        if (IsDeadPlayer) return false;
        if (GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse)) return false;

        return TryToUseAbility(A, null);
    }


    /// <summary>
    /// Runs once per call for player-character actors and picks the first matching case:
    /// keyboard-taking window or recently opened window, not on the world map, a menu or text
    /// interjection showing, pulled out of time, or normal world-map control. Every case except the
    /// early return on absence sets the X and Y multipliers, so movement stops whenever control is
    /// taken away.
    /// </summary>
    public void ProcessChangesFromDirectControlsForWorldMap()
    {
        if (TypeData.Category != GameEntityCategory.Actor) return;
        if (PlayerCharacterInstanceSubData == null) return;


        // A window taking keyboard input, or any window opened less than 0.2 seconds ago, marks
        // the world-map and ghost keybinds released. Those keys then read as not held for later
        // checks.
        if (ZenmevelGUIManager.Instance.WindowTakingKeyboardInput != null ||
            Game.Instance.AmountOfTimeSinceWindowOpen < 0.2f)
        {
            Game.Instance.ActiveKeyBinds[(int)KeyBind.SwitchToGhostMode_UKB1] = InputSource.None;
            Game.Instance.ActiveKeyBinds[(int)KeyBind.SwitchToNonGhostMode_UKB1] = InputSource.None;

            Game.Instance.ActiveKeyBinds[(int)KeyBind.WorldMap_ZoomIn] = InputSource.None;
            Game.Instance.ActiveKeyBinds[(int)KeyBind.WorldMap_ZoomOut] = InputSource.None;

            Game.Instance.ActiveKeyBinds[(int)KeyBind.WorldMap_PanUp] = InputSource.None;
            Game.Instance.ActiveKeyBinds[(int)KeyBind.WorldMap_PanDown] = InputSource.None;
            Game.Instance.ActiveKeyBinds[(int)KeyBind.WorldMap_PanLeft] = InputSource.None;
            Game.Instance.ActiveKeyBinds[(int)KeyBind.WorldMap_PanRight] = InputSource.None;
            Game.Instance.ActiveKeyBinds[(int)KeyBind.WorldMap_CenterOnPlayer] = InputSource.None;

            PlayerCharacterInstanceSubData.WorldMapMovementSpeedXMultiplierNonSim = 0;
            PlayerCharacterInstanceSubData.WorldMapMovementSpeedYMultiplierNonSim = 0;
        }
        else if (!PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly)
        {
            PlayerCharacterInstanceSubData.WorldMapMovementSpeedXMultiplierNonSim = 0;
            PlayerCharacterInstanceSubData.WorldMapMovementSpeedYMultiplierNonSim = 0;
        }
        else if (SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame ||
            InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame ||
            EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame ||
            EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame ||
            ChatPopup.Instance.ShouldBeDrawnNextGUIFrame ||
            RenameNPCWindow.Instance.ShouldBeDrawnNextGUIFrame ||

            ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame ||
            PlayerCharacterInstanceSubData.InTextInterjection != TextInterjectionType.None)
        {
            PlayerCharacterInstanceSubData.WorldMapMovementSpeedXMultiplierNonSim = 0;
            PlayerCharacterInstanceSubData.WorldMapMovementSpeedYMultiplierNonSim = 0;
            // Off the chunks, where no sim step checks the interjection, its end is checked here.
            TurnTextInterjectionPageOnKeyPress();
            CheckForInvalidTextInterjection();
        }
        else if (IsPulledOutOfTime)
        {
            // Queues BringBackIntoTime only while the entity is off every chunk and not being
            // removed. There must be no queued cross-chunk effects and no pending ability use for
            // this entity, and this process's role must allow requesting ability uses for it.
            if (Game.Instance.QueuedCrossChunkEffects.Count <= 0
                && !ToBeRemovedAfterShrinks
                && !DoNotSetDirectly_ToBeRemovedNow
                && CurrentChunk == null
                && !Game.Instance.GetAreThereAnyPendingAbilityUsesForEntity(this)
                && EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesForThisEntity(GetRoleOfThisProcessInSimulatingThisEntity()))
            {
                Game.Instance.QueueAbilityUse(QueuedAbilityUse.Create(PrimaryKeyID, Ability.Create(AbilityType.BringBackIntoTime)));
            }
            PlayerCharacterInstanceSubData.WorldMapMovementSpeedXMultiplierNonSim = 0;
            PlayerCharacterInstanceSubData.WorldMapMovementSpeedYMultiplierNonSim = 0;
        }
        else
        {
            // This return comes before the multipliers are reset, so an absent entity keeps
            // whatever multipliers the previous call left.
            if (GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse)) return;


            bool wantsUp, wantsDown, wantsLeft, wantsRight;

            // Zeroed first so that releasing every key stops movement on the next call.
            PlayerCharacterInstanceSubData.WorldMapMovementSpeedXMultiplierNonSim = 0;
            PlayerCharacterInstanceSubData.WorldMapMovementSpeedYMultiplierNonSim = 0;
            wantsUp = Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Up_UKB2] != InputSource.None;
            wantsDown = Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Down_UKB2] != InputSource.None;
            // Down wins over up. The Y sign here is -1 for down and 1 for up, the opposite of the
            // aim code's dirV convention.
            if (wantsDown) PlayerCharacterInstanceSubData.WorldMapMovementSpeedYMultiplierNonSim = -1;
            else if (wantsUp) PlayerCharacterInstanceSubData.WorldMapMovementSpeedYMultiplierNonSim = 1;

            wantsRight = Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Right_UKB2] != InputSource.None;
            wantsLeft = Game.Instance.ActiveKeyBinds[(int)KeyBind.Ingame_Left_UKB2] != InputSource.None;
            // Right wins over left.
            if (wantsRight) PlayerCharacterInstanceSubData.WorldMapMovementSpeedXMultiplierNonSim = 1;
            else if (wantsLeft) PlayerCharacterInstanceSubData.WorldMapMovementSpeedXMultiplierNonSim = -1;

            // Ghost switching works only in a test world or developer mode. If both presses are
            // pending, SwitchToGhostMode is tried first, then SwitchToNonGhostMode.
            if (World.Instance.IsTestWorld || Game.Instance.IsDeveloperMode)
            {
                if (Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.SwitchToGhostMode_UKB1] != InputSource.None)
                {
                    TryToUseAbility(Ability.Create(AbilityType.SwitchToGhostMode), null);
                    //no need to set this to None because we set it to none a bit down anyway
                }
                if (Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.SwitchToNonGhostMode_UKB1] != InputSource.None)
                {
                    TryToUseAbility(Ability.Create(AbilityType.SwitchToNonGhostMode), null);
                    //no need to set this to None because we set it to none a bit down anyway
                }
            }


            // Both ghost presses are consumed on every call, even when the mode check above did
            // not act on them.
            Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.SwitchToGhostMode_UKB1] = InputSource.None;
            Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.SwitchToNonGhostMode_UKB1] = InputSource.None;

            // Interact is consumed on every call. It acts only when no direction key is held: with
            // an NPC selected it tries a move order, otherwise it opens the reference menu at its
            // world-map section.
            if (Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.Interact] != InputSource.None)
            {
                Game.Instance.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.Interact] = InputSource.None;
                if (PlayerCharacterInstanceSubData.WorldMapMovementSpeedXMultiplierNonSim == 0
                    && PlayerCharacterInstanceSubData.WorldMapMovementSpeedYMultiplierNonSim == 0)
                {
                    if (World.Instance.MovingNPCID != -1)
                        TryDoActualWorldMapMovementOrderForLocalPlayer();
                    else
                    {
                        ReferenceMenu.Instance.IsFromWorldMapMenu = true;
                        ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                        ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.WorldMap);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Orders the NPC in World.Instance.MovingNPCID to the local target region. It refuses with a
    /// buzz when the world reports an error key, or when the RallySurvivors eligibility check
    /// returns anything but Unknown. Otherwise it performs the move, after a confirm popup if the
    /// setting asks for one.
    /// </summary>
    public static void TryDoActualWorldMapMovementOrderForLocalPlayer()
    {
        Region localRegion = DispatchSpecificNPCInterface.GetLocalTargetRegion();
        if (localRegion == null) return;

        string errorKeyIfAny = World.Instance.GetErrorLocaKeyPreventingConfirmationOfNPCMoveOrder(localRegion);
        // When an error key is reported, the order is refused with a buzz only; the key itself is
        // not shown.
        if (errorKeyIfAny != "")
        {
            // Buzzes are rate-limited through a timestamp shared with ChunkNonGUIHUD. Example: two
            // refused presses 0.5 seconds apart produce one buzz; a third at 0.9 seconds produces
            // another.
            if ((DateTime.Now - ChunkNonGUIHUD.LastEarlyAbilityFailErrorMessageTime).TotalSeconds > 0.80f)
            {
                ChunkNonGUIHUD.LastEarlyAbilityFailErrorMessageTime = DateTime.Now;
                Game.Instance.PlaySound("Buzz", SoundType.Interface);
            }
        }
        else
        {
            NPCStateDescriptor espd = World.Instance.FindDescriptorForNPC(World.Instance.MovingNPCID);
            if (espd != null)
            {
                bool isSpecificlyEligible;
                int dispatchRange;
                AbilityUseResultType useResult = DispatchMissionTypeData.Lookup[(int)DispatchMissionType.RallySurvivors].GetIsEligibleToExecute(espd, true, localRegion, null, out isSpecificlyEligible, out dispatchRange, null);
                // Unknown is the result treated as eligible; every other AbilityUseResultType is a
                // refusal.
                if (useResult != AbilityUseResultType.Unknown)
                {
                    if ((DateTime.Now - ChunkNonGUIHUD.LastEarlyAbilityFailErrorMessageTime).TotalSeconds > 0.80f)
                    {
                        ChunkNonGUIHUD.LastEarlyAbilityFailErrorMessageTime = DateTime.Now;
                        Game.Instance.PlaySound("Buzz", SoundType.Interface);
                    }
                    if (useResult == AbilityUseResultType.FailedDueToConflictsWithTutorialRequirements)
                    {
                        TutorialRequirementSet s = World.Instance.GetCurrentTutorialRequirement();
                        // The explanatory popup appears only for tutorial conflicts whose
                        // requirement names a tile type. Other refusals only buzz.
                        if (s.TileType != WorldMapTileType.None)
                        {
                            Popup.Instance.Show(Language.Current.GetValue("CannotMoveThere"), Language.Current.GetValue(s.WhyYouCannotDoOtherDispatchLocaKey), false, OptOutType.None);
                        }
                    }
                }
                else
                {
                    // The delegate captures localRegion now, but Helper_ActuallyDoMoveOrder reads
                    // World.Instance.MovingNPCID when it runs. The NPC sent is whichever is
                    // selected at confirmation time.
                    if (Game.Instance.GameSettings.ConfirmMoveOrders)
                        ConfirmPopup.Instance.Show(Language.Current.GetValue("ConfirmMoveOrder_Header"), Language.Current.GetValue("ConfirmMoveOrder_Body"), delegate { Helper_ActuallyDoMoveOrder(localRegion); }, null);
                    else
                    {
                        Helper_ActuallyDoMoveOrder(localRegion);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Queues a SendNPCOnDispatchMission use for the local controlled entity. Magnitude carries the
    /// RallySurvivors mission type and the target point is the region's world coordinates.
    /// </summary>
    private static void Helper_ActuallyDoMoveOrder(Region localRegion)
    {
        ZenmevelGUIManager.Instance.PlayThatClickingSoundThatJalranoAlwaysAsksFor();

        QueuedAbilityUse queuedAbilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.SendNPCOnDispatchMission));
        queuedAbilityUse.Magnitude = (int)DispatchMissionType.RallySurvivors;
        queuedAbilityUse.TargetPoint = localRegion.GetWorldCoordinatesAsZenmevelPoint();
        queuedAbilityUse.NPCIDs = new List<long>();
        // The NPC list always holds exactly the one currently selected NPC.
        queuedAbilityUse.NPCIDs.Add(World.Instance.MovingNPCID);
        Game.Instance.QueueAbilityUse(queuedAbilityUse);
        // Clearing the selection means the next Interact press opens the reference menu instead of
        // ordering again.
        World.Instance.MovingNPCID = -1;
    }





    /// <summary>
    /// Decides whether the damaged range variants apply. The ParentEntity != this test stops an
    /// entity that is its own parent from recursing forever. Example for the stamina case: 0.4 lost
    /// stamina rounds to 0 and counts as undamaged; 0.6 rounds to 1 and counts as damaged.
    /// </summary>
    public bool GetIsConsideredDamagedForRangePurposes()
    {
        if (ParentEntity != null && ParentEntity != this)
            return ParentEntity.GetIsConsideredDamagedForRangePurposes(); //for lasers, use the parent's stamina
        else if (TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnTheMonsterTeam)
            return this.HasBeenDamagedByAnyPlayerSim; //monster types get a special flag, because many deal 0 damage as part of their behavior, like for spitting acid, so we can't use stamina
        else
            return Mathf.RoundToInt(GetLostStamina()) > 0; //stamina is basically fine for everyone else
    }

    /// <summary>
    /// Starts from the base start or stop range, then raises it to at least the collision height
    /// and at least the full width (twice the half width). Optionally it also raises it to the
    /// firing range. Example: base 50, height 64, half width 40 gives 64 then 80; a firing range of
    /// 300 then makes it 300.
    /// </summary>
    public int GetEffectivePursuitRangeForTarget(GameEntity PursuitTargetEntity, bool CanUseFiringRangeIfLargerThanPursuitRange)
    {
        bool IsAlreadyTargetingThisTarget = (ActorInstanceSubData.PursuingTarget == PursuitTargetEntity);

        int PursuitRange = AI_GetBasePursuitRange(IsAlreadyTargetingThisTarget);

        bool IsDamaged = GetIsConsideredDamagedForRangePurposes();

        PursuitRange = Mathf.RoundToInt(PursuitRange);
        if (PursuitRange < TypeData.BaseCollisionWithActorHeight) //can't be too tight
            PursuitRange = TypeData.BaseCollisionWithActorHeight;
        if (PursuitRange < TypeData.BaseCollisionWithActorHalfWidth + TypeData.BaseCollisionWithActorHalfWidth) //can't be too tight
            PursuitRange = TypeData.BaseCollisionWithActorHalfWidth + TypeData.BaseCollisionWithActorHalfWidth;

        if (CanUseFiringRangeIfLargerThanPursuitRange
            && ActorInstanceSubData.aiCurrentBehavior != null)
        {
            int firingRange = ActorInstanceSubData.aiCurrentBehavior.RangedFiringRange;
            // The damaged firing range replaces the normal one, using the same damaged test as the
            // base range.
            if (IsDamaged)
                firingRange = ActorInstanceSubData.aiCurrentBehavior.RangedFiringRangeWhenDamaged;

            firingRange = Mathf.RoundToInt(firingRange);

            if(firingRange > PursuitRange)
                PursuitRange = firingRange;
        }
        return PursuitRange;
    }
    /// <summary>
    /// Pursues only a target within the effective range, which excludes firing range here. For
    /// non-boss types with MonsterScale above 1, it also needs line of sight between the two
    /// centers of mass.
    /// </summary>
    public bool AI_GetShouldPursueEntity(GameEntity PursuitTargetEntity)
    {
        if (PursuitTargetEntity == null) return false; //not pursuing if no target exists
        if (ActorInstanceSubData == null) return false; //not pursuing if we don't have an actordata object

        bool IsAlreadyTargetingThisTarget = (ActorInstanceSubData.PursuingTarget == PursuitTargetEntity);

        // Passing false keeps firing range out, so a ranged attacker does not start chasing
        // something merely because it could shoot it.
        int PursuitRange = GetEffectivePursuitRangeForTarget(PursuitTargetEntity, false);
        if (PursuitRange <= 0) return false; //not pursuing if it isn't valid

        if (Mat.VeryBasicWrongRange(CurrentLocation, PursuitTargetEntity.CurrentLocation) > PursuitRange) return false; //not pursuing if too distant
        // Relies on BossType ordering: every value declared before Henchman gets the line-of-sight
        // test.
        if (TypeData.CollisionProfile.BossType < BossType.Henchman)
        { //don't do this for bosses, but do it for regular enemies
            if ((int)TypeData.ActorSubData.MonsterScale > 1)
            { //only do this for non-tiny monsters
                if (!CurrentChunk.GetIsThereLineOfSightBetweenPoints(CalculateCenterOfMass(0), PursuitTargetEntity.CalculateCenterOfMass(0))) return false;
            }
        }

        return true;
    }

    #region Mod helper methods
    /// <summary>
    /// Returns one of four behavior fields: the start range when acquiring a new target and the
    /// stop range while already pursuing it, each with a damaged variant. Returns 0 without a
    /// current behavior, though the caller's size clamps can raise that.
    /// </summary>
    private int AI_GetBasePursuitRange(bool IsAlreadyTargetingThisTarget)
    {
        if (this.ActorInstanceSubData == null || this.ActorInstanceSubData.aiCurrentBehavior == null)
            return 0; //not pursuing if it isn't valid

        bool IsDamaged = GetIsConsideredDamagedForRangePurposes();
        if (IsDamaged)
        {
            if (IsAlreadyTargetingThisTarget)
                return ActorInstanceSubData.aiCurrentBehavior.PursuitStopRangeWhenDamaged;
            else
                return ActorInstanceSubData.aiCurrentBehavior.PursuitStartRangeWhenDamaged;
        }
        else
        {
            if (IsAlreadyTargetingThisTarget)
                return ActorInstanceSubData.aiCurrentBehavior.PursuitStopRange;
            else
                return ActorInstanceSubData.aiCurrentBehavior.PursuitStartRange;
        }
    }
    /// <summary>
    /// Returns true when this entity's hits should not harm Target, and false when damage is
    /// allowed or Target is null. The checks run in order and the first true wins: spell against
    /// static object, creator links, matching team stance, this entity loving everyone, then the
    /// friendly-fire flags.
    /// </summary>
    public bool GetIsOtherEntityImmuneToFriendlyFireFromMe(GameEntity Target)
    {
        if (Target == null) return false;

        // Applies when one party is a spell actor and the other a static object, in either order.
        // The outcome is decided by Target's stance; when no case matches, the later general
        // checks still run.
        if ((this.TypeData.CollisionProfile.IsSpellActorForCollisions && Target.TypeData.CollisionProfile.IsStaticObjectForCollisions)
            || (Target.TypeData.CollisionProfile.IsSpellActorForCollisions && this.TypeData.CollisionProfile.IsStaticObjectForCollisions))
        {
            switch (Target.TypeData.CollisionProfile.AttackStance)
            {
                case AttackStance.LovesEveryone:
                    return true; //if something loves everyone, it doesn't hurt a spell attack
                case AttackStance.IAmOnTheMonsterTeam:
                    switch (this.TypeData.CollisionProfile.AttackStance)
                    {
                        case AttackStance.IAmOnTheMonsterTeam:
                        case AttackStance.LovesEveryone:
                            return true;
                    }
                    break;
                case AttackStance.IAmOnThePlayerTeam:
                    switch (this.TypeData.CollisionProfile.AttackStance)
                    {
                        case AttackStance.IAmOnThePlayerTeam:
                        case AttackStance.LovesEveryone:
                            return true;
                    }
                    break;
            }
        }

        // Checked in both directions, so a type that cannot collide with its creator neither harms
        // nor is harmed by that creator.
        if (!this.TypeData.CanCollideWithCreator && Target.PrimaryKeyID == this.CreatedByEntityWithID) return true;
        if (!Target.TypeData.CanCollideWithCreator && this.PrimaryKeyID == Target.CreatedByEntityWithID) return true;

        switch (this.TypeData.CollisionProfile.AttackStance)
        {
            case AttackStance.IAmOnTheMonsterTeam:
                if (Target.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnTheMonsterTeam) return true;
                break;
            case AttackStance.IAmOnThePlayerTeam:
                if (Target.TypeData.CollisionProfile.AttackStance == AttackStance.IAmOnThePlayerTeam) return true;
                break;
            case AttackStance.LovesEveryone:
                return true;
            case AttackStance.HatesEveryone:
                break;
        }
        if (!this.TypeData.CanCollideWithActorsOfTheSameAllegianceAsTheCreator || !Target.TypeData.CanCollideWithActorsOfTheSameAllegianceAsTheCreator)
        { //if friendly fire of either party is turned off, then don't do anything
            // Only actor pairs sharing a stance qualify, and DontCommonlyEngage is excluded. Two
            // HatesEveryone actors are therefore immune here when either one has friendly fire
            // off.
            if (Target.TypeData.Category == GameEntityCategory.Actor
                && this.TypeData.Category == GameEntityCategory.Actor
                && this.TypeData.CollisionProfile.AttackStance != AttackStance.DontCommonlyEngage
                && Target.TypeData.CollisionProfile.AttackStance == this.TypeData.CollisionProfile.AttackStance)
                return true;
            if (Target.TypeData.Category == GameEntityCategory.Actor
                && this.TypeData.Category == GameEntityCategory.Actor
                && this.TypeData.CollisionProfile.AttackStance != AttackStance.DontCommonlyEngage
                && Target.TypeData.CollisionProfile.AttackStance == this.TypeData.CollisionProfile.AttackStance)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Hard gates come first: on a multiplayer server players cannot hit players, and
    /// indestructible, invincible or post-hit-invincible targets are refused. Against targets that
    /// are not characters or monsters, attackers that are not player traps face extra rules. Wall
    /// crawlers never hit them, and idle monsters of scale above 1 skip them. Non-flying non-spell
    /// attackers need the target's top to be more than 32 below their Y value. Example: at Y 500, a
    /// top of 460 is allowed and a top of 470 is refused.
    /// </summary>
    public bool GetCanMeleeOrCleaveOtherEntity(GameEntity Target)
    {
        if (Target == null || ActorInstanceSubData == null) return false;
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer && Target.PlayerCharacterInstanceSubData != null) return false; //players canNOT hit each other on the server
        if (!Target.TypeData.CanBeDestroyed) return false; //can't target things that aren't destroyable
        if (Target.IsInvincible) return false; //can't hit things that are invincible
        if (Target.PlayerCharacterInstanceSubData != null && Target.PlayerCharacterInstanceSubData.RemainingSecondsOfPostDamageInvincibility > 0) return false; //can't hit players that are invulnerable from the last hit


        if (!TypeData.CollisionProfile.IsPlayerTrapForCollisions)
        {
            if (Target.TypeData.ActorSubData == null || !Target.TypeData.CollisionProfile.IsCharacterOrMonsterForCollisions)
            {
                if (TypeData.CollisionProfile.MonsterClass == MonsterClass.WallCrawler)
                    return false;

                if (ActorInstanceSubData.PursuingTarget == null && ActorInstanceSubData.FiringAtTarget == null
                    && TypeData.ActorSubData != null
                    && (int)TypeData.ActorSubData.MonsterScale > 1)
                    return false;

                if (GetEffectiveCanFly(true) == false && !TypeData.CollisionProfile.IsSpellActorForCollisions)
                {
                    if (Target.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell).Top >= this.CurrentLocation.Y - 32)
                        return false;
                }
            }
        }

        // A missing list means no cooldowns are recorded yet, so the hit is allowed.
        if (ActorInstanceSubData.GameEntityIDsDamageCooldowns == null) return true; //if there are no damage cooldowns, then we can automatically just assume that this is fine, as that logic here is just there to prevent hitting too fast

        RefPair<long, float> pair;
        // Any entry for the target blocks the hit; the stored time is not compared here.
        for (int i = 0; i < this.ActorInstanceSubData.GameEntityIDsDamageCooldowns.Count; i++)
        {
            pair = this.ActorInstanceSubData.GameEntityIDsDamageCooldowns[i];
            if (pair.LeftItem == Target.PrimaryKeyID) return false; //this entity is on cooldown for melee hits
        }

        return true;
    }

    /// <summary>
    /// Records or extends a per-target hit cooldown, creating the list on first use. An existing
    /// entry keeps the larger time: stored 0.3 with a new 0.5 becomes 0.5, and a new 0.2 leaves it
    /// at 0.3. So there is at most one entry per target ID.
    /// </summary>
    public void LogMeleeOrCleaveAgainstOtherEntity(GameEntity Target, float AmountOfTimeToLog)
    {
        if (Target == null || ActorInstanceSubData == null) return;
        if (this.ActorInstanceSubData.GameEntityIDsDamageCooldowns == null)
            this.ActorInstanceSubData.GameEntityIDsDamageCooldowns = new List<RefPair<long, float>>();
        RefPair<long, float> pair;
        for (int i = 0; i < this.ActorInstanceSubData.GameEntityIDsDamageCooldowns.Count; i++)
        {
            pair = this.ActorInstanceSubData.GameEntityIDsDamageCooldowns[i];
            if (pair.LeftItem == Target.PrimaryKeyID)
            {
                if (AmountOfTimeToLog > pair.RightItem)
                    pair.RightItem = AmountOfTimeToLog;
                return;
            }
        }
        this.ActorInstanceSubData.GameEntityIDsDamageCooldowns.Add(new RefPair<long, float>(Target.PrimaryKeyID, AmountOfTimeToLog));
    }

    /// <summary>
    /// Both process-role permissions must allow the attack. The targeting permission is skipped
    /// when the ability type says it needs none. After that, overlapping actor collision rectangles
    /// are enough to use the touch ability.
    /// </summary>
    public bool AI_ShouldUseTouchRangeAbility(GameEntity Target, AbilityType TouchRangeAbility)
    {
        if (Target == null || TouchRangeAbility == AbilityType.None)
            return false;

        if (!EntitySimulationProcessRoleExtensionMethods.GetMayIssueMeleeAttackAICommandsForThisEntity(this.GetRoleOfThisProcessInSimulatingThisEntity()))
            return false;

        if (!AbilityTypeData.Lookup[(int)TouchRangeAbility].DoesNotRequireTargetingPermissionNetworkingPurposes
            && !EntitySimulationProcessRoleExtensionMethods.GetMayRequestAbilityUsesTargetingThisEntity(Target.GetRoleOfThisProcessInSimulatingThisEntity()))
            return false;

        if (this.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell)
            .IntersectsWith(Target.GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.EitherPartyIsASpell)))
            return true;

        return false;
    }
    /// <summary>
    /// FireRangedAndFlee and Flee count as fleeing, but only on a process allowed to issue
    /// non-melee AI commands.
    /// </summary>
    public bool AI_ShouldFlee(AIAction Action)
    {
        if (!EntitySimulationProcessRoleExtensionMethods.GetMayIssueNonMeleeAttackAICommandsForThisEntity(this.GetRoleOfThisProcessInSimulatingThisEntity()))
            return false;
        switch (Action)
        {
            case AIAction.FireRangedAndFlee:
            case AIAction.Flee:
                return true;
        }
        return false;
    }
    /// <summary>
    /// Pursue and FireRangedAndPursue count as pursuing, under the same process permission as
    /// AI_ShouldFlee.
    /// </summary>
    public bool AI_ShouldPursue(AIAction Action)
    {
        if (!EntitySimulationProcessRoleExtensionMethods.GetMayIssueNonMeleeAttackAICommandsForThisEntity(this.GetRoleOfThisProcessInSimulatingThisEntity()))
            return false;
        switch (Action)
        {
            case AIAction.Pursue:
            case AIAction.FireRangedAndPursue:
                return true;
        }
        return false;
    }
    #endregion

    /// <summary>
    /// Per-frame AI entry for actors that have behavior patterns, are not player-controlled and are
    /// present. This process must be allowed to propagate their movement; the mid-spawn fade must
    /// be over; and monsters must be near a player. Only a process allowed to issue non-melee
    /// commands changes the behavior. Others use whatever behavior is already set and return if
    /// there is none.
    /// </summary>
    public void CheckForAIOrders()
    {
        if (TypeData.Category != GameEntityCategory.Actor) return;
        if (ActorInstanceSubData == null) return;

        if (TypeData.ActorSubData.HasNoBehaviorPatterns) return;

        if (GetIsDirectlyControlledByAnyPlayer()) return; // don't do any of this if we're directly under player control



        if (GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse)) return;

        if (!EntitySimulationProcessRoleExtensionMethods.GetMayPropogateOwnMovementUpdatesForThisEntity(this.GetRoleOfThisProcessInSimulatingThisEntity())) return;

        if (CharacterInstanceSubData != null && CharacterInstanceSubData.RemainingMonsterFadeInFromMidSimSpawn > 0) return;

        // Monsters away from every player are skipped entirely. The invincibility check is on, so
        // invincible non-ghost players do not keep monsters active.
        if (CalculateIsMonster() && !CalculateIsWithinMaximumAIProcessingRangeOfAnyPlayer(true)) return;

        bool effectiveCanFly = GetEffectiveCanFly(false);


        bool doSwitch;
        if (EntitySimulationProcessRoleExtensionMethods.GetMayIssueNonMeleeAttackAICommandsForThisEntity(this.GetRoleOfThisProcessInSimulatingThisEntity()))
        {
            doSwitch = false;
            // A switch happens when there is no behavior, when a non-sticky behavior has run more
            // than 10 seconds, or when health leaves the behavior's band.
            if (ActorInstanceSubData.aiCurrentBehavior == null) //if it's null, we need to set a default
                doSwitch = true;
            else if (!ActorInstanceSubData.aiCurrentBehavior.StaysOnThisPatternUntilInvalid
                        && ActorInstanceSubData.aiTotalTimeSinceCurrentBehaviorWasDifferent > 10) // switch every N seconds
                doSwitch = true;
            else
            {
                // The health check runs only if some pattern of this type defines a health limit,
                // which avoids computing a percentage that could never trigger a switch.
                if (CalculateHasHealthBasedBehaviorTransitions()) //we don't want to calculate this unless we actually need it
                {
                    if (ActorInstanceSubData.aiCurrentBehavior.MinimumHealthPercentage >= 0
                        || ActorInstanceSubData.aiCurrentBehavior.MaximumHealthPercentage >= 0)
                    {
                        // Example: stamina 30 of max 120 gives 25 percent. A
                        // MinimumHealthPercentage of 40 then triggers a switch. Negative limits
                        // mean no limit.
                        int hpPercent = Mathf.RoundToInt(this.CurrentStamina * 100 / GetEffectiveMaxStamina(HealthMaxType.Normal));

                        if (ActorInstanceSubData.aiCurrentBehavior.MinimumHealthPercentage >= 0
                            && hpPercent < ActorInstanceSubData.aiCurrentBehavior.MinimumHealthPercentage)
                            doSwitch = true;
                        else if (ActorInstanceSubData.aiCurrentBehavior.MaximumHealthPercentage >= 0
                            && hpPercent > ActorInstanceSubData.aiCurrentBehavior.MaximumHealthPercentage)
                            doSwitch = true;
                    }
                }
            }

            {
                if (doSwitch)
                {
                    // The timer resets on every switch and otherwise accumulates game delta time,
                    // so the 10-second rule counts from the last switch.
                    ActorInstanceSubData.aiTotalTimeSinceCurrentBehaviorWasDifferent = 0;
                    ActorInstanceSubData.aiCurrentBehavior = TypeData.ActorSubData.GetRandomBehaviorPattern(CurrentChunk, this);
                }
                else
                    ActorInstanceSubData.aiTotalTimeSinceCurrentBehaviorWasDifferent += Game.Instance.GameDeltaTime;
            }
        }

        if (ActorInstanceSubData.aiCurrentBehavior == null) return;

        MonsterAIType aiType = ActorInstanceSubData.aiCurrentBehavior.AIType_DoNotReferenceDirectly;
        // Mercenaries always use NPCPathingFollower. The stored behavior is left unchanged; only
        // this call's AI type is overridden.
        if (GetHasCondition(OngoingConditionType.IsMercenary))
            aiType = MonsterAIType.NPCPathingFollower;
        FigureOutPursuitTargetsForAIAndThenContinue(aiType, effectiveCanFly);
    }

    #region Mod helper methods
    /// <summary>
    /// Same as the two-argument overload with CareAboutShouldRender set to true, so entities that
    /// should not render are never processed.
    /// </summary>
    private bool CalculateIsWithinMaximumAIProcessingRangeOfAnyPlayer(bool CareAboutInvincibility)
    {
        return CalculateIsWithinMaximumAIProcessingRangeOfAnyPlayer(CareAboutInvincibility, true);
    }
    /// <summary>
    /// True as soon as one other player's controlled entity is in the same non-null chunk and
    /// within 2000 by Mat.VeryBasicWrongRange. When CareAboutInvincibility is set, an invincible
    /// player counts only if it is a testing ghost player.
    /// </summary>
    private bool CalculateIsWithinMaximumAIProcessingRangeOfAnyPlayer(bool CareAboutInvincibility, bool CareAboutShouldRender)
    {
        if (CareAboutShouldRender && !GetShouldRender()) return false;

        bool isValid = false;
        PlayerAccount player;
        for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
        {
            player = World.Instance.AllPlayerAccounts[i];
            if (player.CurrentlyControlledEntity == null) continue;
            // An entity under a player's control does not keep itself in range.
            if (player.CurrentlyControlledEntity == this) continue; //don't count our self!
            if (player.CurrentlyControlledEntity.CurrentChunk == null) continue;
            if (player.CurrentlyControlledEntity.CurrentChunk != CurrentChunk) continue;
            if (Mat.VeryBasicWrongRange(player.CurrentlyControlledEntity.CurrentLocation, CurrentLocation) > 2000) continue;

            if (player.CurrentlyControlledEntity.IsInvincible && CareAboutInvincibility
                && !player.CurrentlyControlledEntity.IsTestingGhostPlayer) continue;

            isValid = true;
            break;
        }
        return isValid;
    }


    /// <summary>
    /// Scans all patterns on every call; one pattern with a non-negative minimum or maximum is
    /// enough.
    /// </summary>
    private bool CalculateHasHealthBasedBehaviorTransitions()
    {
        if (TypeData.ActorSubData == null || TypeData.ActorSubData.BehaviorPatterns == null) return false;

        BehaviorPattern p;
        for (int i = 0; i < TypeData.ActorSubData.BehaviorPatterns.Count; i++)
        {
            p = TypeData.ActorSubData.BehaviorPatterns[i];
            if (p.MinimumHealthPercentage >= 0
                || p.MaximumHealthPercentage >= 0)
                return true; //if this guy has health limits, we can switch based on health and thus this actually matters
        }
        return false;
    }

    /// <summary>
    /// True if any player entity in this chunk that is not invincible this frame and not absent for
    /// targeting is horizontally closer than Range. It must also not be more than 30 above this
    /// entity by Y. Example: at Y 400, a player at Y 375 counts (405 is not below 400), but one at
    /// Y 360 is skipped (390 is below 400).
    /// </summary>
    public bool CalculateIfPlayerWithinXRangeAndLowerThanMe(int Range)
    {
        PlayerAccount p;
        GameEntity e;
        for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
        {
            p = World.Instance.AllPlayerAccounts[i];
            if (p == null) continue;
            e = p.CurrentlyControlledEntity;
            if (e == null) continue;
            if (e.CurrentChunk != CurrentChunk
                || e.ActorInstanceSubData.IsInvincibleThisFrame
                || e.GetIsConsideredAbsentFromChunk(AbsenteeType.MostPessimisticForTargeting)) continue; //ignore

            if (e.CurrentLocation.Y + 30 < this.CurrentLocation.Y) continue;

            // The comparison is strict, so a player exactly Range away horizontally does not
            // count.
            if (Mathf.Abs(e.CurrentLocation.X - this.CurrentLocation.X) < Range)
                return true; //we found at least 1 that is lower (remember that lower is bigger number!) and close enough to us in the x axis to count
        }
        return false;
    }
    #endregion
}
