/*
 * Turns a player entity's input into movement, jumps, ability uses and interactions, and on a
 * multiplayer server decides when each actor's state is queued for sending to nearby clients. The
 * client sync keeps one status entry per nearby player account in the actor's data and throttles
 * sends per account by that connection's round-trip time. Chunk changes go in two steps: a queued
 * ProcessChunkSwitch ability use is requested first, and the chunk, location and death flags are
 * applied later while that ability is being processed. Key presses waiting in the game's
 * pending-press array are cleared here once they are handled, so each press acts once.
 */
using System.Collections.Generic;

public partial class GameEntity
{
    /// <summary>
    /// Runs only on the multiplayer server, for actors in a chunk, and skips monsters that no
    /// player is near enough to process. It first adds an entry for every account whose controlled
    /// entity is in the same chunk. It then ages, prunes and possibly sends each entry. The owning
    /// account is skipped unless the actor has a MonsterScale, so an owner's own non-monster actor
    /// is never echoed back to it.
    /// </summary>
    public void CheckForNeedToUpdateClients()
    {
        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer) return;
        if (TypeData.Category != GameEntityCategory.Actor) return;
        if (CurrentChunk == null) return;
        if (CalculateIsMonster() && !CalculateIsWithinMaximumAIProcessingRangeOfAnyPlayer(false)) return;

        // Actors of these model types are simulated on each client, so the server sends them no
        // updates.
        switch (TypeData.ActorSubData.MultiplayerModelType)
        {
            case EntityMultiplayerModelType.MustBeSpawnedOnServerSimmedOnEachClient:
            case EntityMultiplayerModelType.MustBeSpawnedOnClientSimmedOnEachClient:
                return;
        }

        // Falls back to the account controlling the entity that created this one, so created
        // actors share the creator's owner exclusion.
        PlayerAccount owningAccount = GetAssociatedPlayerAccount();
        if (owningAccount == null && CreatedByEntityWithID >= 0L)
            owningAccount = World.Instance.GetPlayerControllingEntityID(CreatedByEntityWithID);

        List<EntityClientUpdateStatusEntry> entries = ActorInstanceSubData.UpdateStatusEntries;
        Chunk chunk = CurrentChunk;

        for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
        {
            PlayerAccount account = World.Instance.AllPlayerAccounts[i];
            if (owningAccount != null && account.PlayerPrimaryKeyID == owningAccount.PlayerPrimaryKeyID && TypeData.ActorSubData.MonsterScale == MonsterScale.None)
                continue;
            GameEntity controlledEntity = account.CurrentlyControlledEntity;
            // The match is by chunk key here. The pruning loop below compares chunk references.
            if (controlledEntity == null || controlledEntity.CurrentChunk == null || controlledEntity.CurrentChunk.ChunkPrimaryKeyID != chunk.ChunkPrimaryKeyID)
                continue;

            bool needsEntry;
            // The list is created lazily, only when a first nearby account is found, so actors
            // nobody watches keep a null list.
            if (entries == null)
            {
                needsEntry = true;
                entries = ActorInstanceSubData.UpdateStatusEntries = new List<EntityClientUpdateStatusEntry>();
            }
            else
            {
                bool found = false;
                // Linear search by account reference keeps at most one entry per account.
                for (int j = 0; j < entries.Count; j++)
                {
                    if (entries[j].PlayerAccount == account)
                    {
                        found = true;
                        break;
                    }
                }
                needsEntry = !found;
            }
            if (needsEntry)
                entries.Add(EntityClientUpdateStatusEntry.Create(account));
        }

        // A null list here means no account has ever been near this actor, so there is nothing to
        // age or send.
        if (entries == null) return;

        for (int i = 0; i < entries.Count; i++)
        {
            EntityClientUpdateStatusEntry entry = entries[i];
            PlayerAccount account = entry.PlayerAccount;
            // Time accrues before pruning, so a removed entry's timer is simply discarded with it.
            entry.SecondsSinceVeryLastTransmit += Game.Instance.GameDeltaTime;

            if (owningAccount != null && account.PlayerPrimaryKeyID == owningAccount.PlayerPrimaryKeyID && TypeData.ActorSubData.MonsterScale == MonsterScale.None)
            {
                // Decrementing i after RemoveAt keeps the next entry, which shifted into slot i,
                // from being skipped.
                entries.RemoveAt(i);
                i--;
                continue;
            }

            GameEntity controlledEntity = account.CurrentlyControlledEntity;
            // Entries are dropped as soon as the account's entity leaves this chunk. If it
            // returns, the first loop recreates a fresh entry.
            if (controlledEntity == null || controlledEntity.CurrentChunk == null || controlledEntity.CurrentChunk != chunk)
            {
                entries.RemoveAt(i);
                i--;
                continue;
            }

            // The minimum gap between sends for this account is its connection's round-trip time,
            // floored at 0.1 s. For example, a 0.04 s round trip still waits 0.1 s, while a 0.25 s
            // round trip waits 0.25 s.
            double minimumSecondsBetweenTransmits = NetworkServerWrapper.Instance.GetRoundTripTimeByConnectionIndex(account.CurrentConnectionIndex, 0f);
            if (minimumSecondsBetweenTransmits < 0.1f) minimumSecondsBetweenTransmits = 0.1f;

            // Both conditions are required. A changed actor still waits out the gap, and an
            // unchanged actor is never resent however long it has been.
            bool shouldTransmit = entry.CalculateHasBeenDirtiedSinceLastTransmit(this) && entry.SecondsSinceVeryLastTransmit > minimumSecondsBetweenTransmits;
            if (shouldTransmit)
            {
                account.QueueEntityUpdateFromServerToClient(this);
                // The previous interval is kept before the timer resets. The location, facing,
                // vertical target direction and behavior index at send time are then stored in the
                // entry.
                entry.SecondsSinceNextToLastTransmit = entry.SecondsSinceVeryLastTransmit;
                entry.SecondsSinceVeryLastTransmit = 0f;
                entry.LastLocation = CurrentLocation;
                entry.LastFacing = ActorInstanceSubData.Facing;
                entry.LastTargetYDirection = ActorInstanceSubData.CalculateTargetYDirection();
                entry.LastBehaviorPatternIndex = CalculateCurrentAIBehaviorIndex();
            }
        }
    }

    /// <summary>
    /// Returns true only for a static object whose entrance-definition array exists and contains
    /// the index. With a length of 3, indices 0 to 2 pass, and -1 and 3 fail.
    /// </summary>
    public bool GetHasEntranceIndex(int EntranceIndex)
    {
        if (TypeData.Category != GameEntityCategory.StaticObject) return false;
        if (TypeData.StaticObjectSubData.EntranceDefinitions == null) return false;
        if (EntranceIndex < 0) return false;
        if (TypeData.StaticObjectSubData.EntranceDefinitions.Length <= EntranceIndex) return false;
        return true;
    }

    /// <summary>
    /// Must be called while an ability that may queue a chunk switch is being processed. It only
    /// queues the switch; ActuallyPerformSwitchToChunk applies it when the queued use runs.
    /// </summary>
    public void EnqueueSwitchToChunk(Chunk Chunk, ZenmevelPoint SpawnPoint)
    {
        if (Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            ZenmevelDebugging.ProcessAssertionFailure("GameEntity.EnqueueSwitchToChunk called while Game.Instance.IsInAbilityDeserializationOrProcessing == null!");
        if (!Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.GetEffectiveTypeData().CanQueueProcessChunkSwitchAbilityUse)
            ZenmevelDebugging.ProcessAssertionFailure("GameEntity.EnqueueSwitchToChunk called while !Game.Instance.IsInAbilityDeserializationOrProcessing.TypeData.CanQueueProcessChunkSwitchAbilityUse!");

        QueuedAbilityUse use = QueuedAbilityUse.Create(PrimaryKeyID, Ability.Create(AbilityType.ProcessChunkSwitch));
        // A null chunk is encoded as region and chunk IDs of -1 and the zero point, so the given
        // spawn point is ignored in that case.
        if (Chunk == null)
        {
            use.TargetRegionID = -1;
            use.TargetChunkID = -1;
            use.TargetPoint = ZenmevelPoint.ZeroZeroPoint;
        }
        else
        {
            use.TargetRegionID = Chunk.RegionPrimaryKeyID;
            use.TargetChunkID = Chunk.ChunkPrimaryKeyID;
            use.TargetPoint = SpawnPoint;
        }
        Game.Instance.QueueAbilityUse(use);
    }

    /// <summary>
    /// Applies a chunk switch. The processing ability must be allowed to move player entities. In
    /// the client case, an ability that can only queue switches is accepted for entities other than
    /// the local player's.
    /// </summary>
    public void ActuallyPerformSwitchToChunk(Chunk Chunk, ZenmevelPoint SpawnPoint, AbilityUseResult Result)
    {
        if (Game.Instance.IsInAbilityDeserializationOrProcessing == null)
            ZenmevelDebugging.ProcessAssertionFailure("GameEntity.ActuallyPerformSwitchToChunk called while Game.Instance.IsInAbilityDeserializationOrProcessing == null!");
        if (!Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.GetEffectiveTypeData().CanActuallyChangeWhichChunkAPlayerEntityIsIn)
        {
            switch (Game.Instance.ProcessMode)
            {
                case ProcessMode.SinglePlayer:
                case ProcessMode.MultiplayerServer:
                    ZenmevelDebugging.ProcessAssertionFailure("GameEntity.ActuallyPerformSwitchToChunk called while !Game.Instance.IsInAbilityDeserializationOrProcessing.CanActuallyChangeWhichChunkAPlayerEntityIsIn in SinglePlayer/Server case.");
                    break;
                case ProcessMode.MultiplayerClient:
                    if (!Game.Instance.IsInAbilityDeserializationOrProcessing.Ability.GetEffectiveTypeData().CanQueueProcessChunkSwitchAbilityUse)
                    {
                        ZenmevelDebugging.ProcessAssertionFailure("GameEntity.ActuallyPerformSwitchToChunk called while !Game.Instance.IsInAbilityDeserializationOrProcessing.CanActuallyChangeWhichChunkAPlayerEntityIsIn and !CanQueueProcessChunkSwitchAbilityUse in Client case.");
                    }
                    else
                    {
                        PlayerAccount account = GetAssociatedPlayerAccount();
                        if (account != null && account.PlayerPrimaryKeyID == Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID)
                            ZenmevelDebugging.ProcessAssertionFailure("GameEntity.ActuallyPerformSwitchToChunk called while !Game.Instance.IsInAbilityDeserializationOrProcessing.CanActuallyChangeWhichChunkAPlayerEntityIsIn in Client case for local player entity.");
                    }
                    break;
            }
        }

        // A chunk with metadata but no dungeon node, or a node with no dungeon, is treated as no
        // chunk. The entity then goes to the world map instead.
        if (Chunk != null && Chunk.Metadata != null && (Chunk.Metadata.DungeonNode == null || Chunk.Metadata.DungeonNode.Dungeon == null))
            Chunk = null;

        // The world-map flag, the chunk and then the location are set in this order, and the
        // location is placed with flexible world collision.
        SetIsOnWorldMap(Chunk == null, false);
        SetCurrentChunk(Chunk, true, false);
        SetCurrentLocation(SpawnPoint, CollisionType.WithWorldFlexible, true);
        // Clears any pending removal, shrink and death-fadeout state, and restores scale to 1, so
        // an entity that died before switching arrives fully present.
        DoNotDirectlyCall_SetToBeRemovedNow(false);
        CurrentScaleSim = 1f;
        ToBeRemovedAfterShrinks = false;
        DoPreemptiveFadeoutDueToDetectedDeath = false;
        DoPreemptiveStopSimAndRenderDueToDetectedDeath = false;
        // Position correction is only done inside a chunk. World-map positions are left as given.
        if (CurrentChunk != null)
            FindValidLocationIfInvalidAndPlayer();
    }

    /// <summary>
    /// Shifting right by 6 floor-divides Y by 64, and the result is clamped into the chunk's rows.
    /// For example, Y = 130 gives 2, Y = -5 gives -1 and is clamped to 0, and a row past the bottom
    /// becomes CurrentHeightInTiles - 1. CurrentChunk must be non-null.
    /// </summary>
    public int GetTileRow()
    {
        int row = CurrentLocation.Y >> 6;
        if (row < 0) row = 0;
        if (row >= CurrentChunk.CurrentHeightInTiles) row = CurrentChunk.CurrentHeightInTiles - 1;
        return row;
    }

    /// <summary>
    /// Same floor-divide and clamp as GetTileRow, applied to X against the chunk's width. For
    /// example, X = 200 gives column 3.
    /// </summary>
    public int GetTileCol()
    {
        int col = CurrentLocation.X >> 6;
        if (col < 0) col = 0;
        if (col >= CurrentChunk.CurrentWidthInTiles) col = CurrentChunk.CurrentWidthInTiles - 1;
        return col;
    }

    /// <summary>
    /// Checked only for the local player's controlled entity in single-player or client mode, and
    /// not during game start. If the interjection's file entry or current page no longer exists,
    /// the interjection is ended.
    /// </summary>
    private void CheckForInvalidTextInterjection()
    {
        if (Game.Instance.RunStatus == RunStatus.GameStart) return;
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) return;
        if (PlayerCharacterInstanceSubData == null) return;
        if (PlayerCharacterInstanceSubData.InTextInterjection == TextInterjectionType.None) return;
        if (this != Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity) return;

        TextInterjectionTypeData interjectionTypeData = TextInterjectionTypeData.Lookup[(int)PlayerCharacterInstanceSubData.InTextInterjection];
        TextInterjectionEntry entry = interjectionTypeData.GetEntryByFilename(PlayerCharacterInstanceSubData.TextInterjectionFileName);
        if (entry == null || entry.GetPageByNumber(PlayerCharacterInstanceSubData.TextInterjectionPageNumber) == null)
        {
            QueuedAbilityUse use = QueuedAbilityUse.Create(PrimaryKeyID, Ability.Create(AbilityType.EndTextInterjection));
            use.TextInterjectionType = PlayerCharacterInstanceSubData.InTextInterjection;
            // Magnitude carries how many interjections are still queued behind this one.
            use.Magnitude = PlayerCharacterInstanceSubData.QueuedTextInterjections.Count;
            Game.Instance.QueueAbilityUse(use);
        }
    }

    /// <summary>
    /// Interact or Confirm, pressed once the page is typed out, turns the local player's interjection
    /// to its next page; past the last one CheckForInvalidTextInterjection ends it. Presses made while
    /// a page types are dropped.
    /// </summary>
    private void TurnTextInterjectionPageOnKeyPress()
    {
        if (PlayerCharacterInstanceSubData.InTextInterjection == TextInterjectionType.None) return;
        Game game = Game.Instance;
        InputSource[] pressed = game.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress;
        bool next = pressed[(int)KeyBind.Interact] != InputSource.None || pressed[(int)KeyBind.Confirm] != InputSource.None;
        pressed[(int)KeyBind.Interact] = pressed[(int)KeyBind.Confirm] = InputSource.None;
        if (!next || !game.TextInterjectionHaveReachedEndOfCurrentPage) return;
        game.TextInterjectionCharactersToShow = 0f;
        game.TextInterjectionHaveReachedEndOfCurrentPage = false;
        PlayerCharacterInstanceSubData.TextInterjectionPageNumber++;
    }

    /// <summary>
    /// Handles the local player's input each frame. The early returns are taken in order: halted by
    /// an interjection or pause, a GUI window taking keys, then the entity being absent or a menu
    /// open. After these, movement deltas are built, queued only when they change, and the pending
    /// presses for jump, direct ability binds and the bind at index 21 are handled.
    /// </summary>
    public void ProcessChangesFromDirectControlsForLocalPlayer()
    {
        if (TypeData.Category != GameEntityCategory.Actor) return;

        if (PlayerCharacterInstanceSubData != null)
        {
            // An open interjection or any kind of pause on the owning account halts control.
            bool isHalted = PlayerCharacterInstanceSubData.InTextInterjection != TextInterjectionType.None;
            PlayerAccount pauseAccount = GetAssociatedPlayerAccount();
            if (pauseAccount != null && (pauseAccount.IsThisPlayerDirectlyPaused || pauseAccount.LocalUseOnly_HaveRequestedLocalPauseSinceLastResponseToLocalPause))
                isHalted = true;
            if (isHalted)
            {
                // The forced flag makes vertical movement zero even when the actor is overriding a
                // zero vertical target.
                if (CurrentChunk != null) QueueMovementCommand(0f, 0f, true);
                TurnTextInterjectionPageOnKeyPress();
                return;
            }
        }

        Game game = Game.Instance;

        // While a GUI window takes keyboard input, and for 0.2 s after a window opens, these held
        // binds are cleared so the keys do not also act in the game.
        if (ZenmevelGUIManager.Instance.WindowTakingKeyboardInput != null || game.AmountOfTimeSinceWindowOpen < 0.2f)
        {
            game.ActiveKeyBinds[26] = InputSource.None;
            game.ActiveKeyBinds[27] = InputSource.None;
            game.ActiveKeyBinds[21] = InputSource.None;
            game.ActiveKeyBinds[35] = InputSource.None;
            game.ActiveKeyBinds[16] = InputSource.None;
            game.ActiveKeyBinds[17] = InputSource.None;
            game.ActiveKeyBinds[18] = InputSource.None;
            game.ActiveKeyBinds[19] = InputSource.None;
            game.ActiveKeyBinds[20] = InputSource.None;
            return;
        }

        // Ghost-mode toggles are honored only in test worlds or developer mode.
        if (World.Instance.IsTestWorld || game.IsDeveloperMode)
        {
            if (game.ActiveKeyBinds[26] != InputSource.None)
                TryToUseAbility(Ability.Create(AbilityType.SwitchToGhostMode), (GameEntity)null);
            if (game.ActiveKeyBinds[27] != InputSource.None)
                TryToUseAbility(Ability.Create(AbilityType.SwitchToNonGhostMode), (GameEntity)null);
        }

        float deltaX = 0f;
        float deltaY = 0f;

        // Movement is stopped here because both deltas are still 0, so any nonzero target is
        // reset. A waiting index-21 press is still consumed and can only revive a dead player.
        if (GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse) || SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame
            || InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame || EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame
            || ChatPopup.Instance.ShouldBeDrawnNextGUIFrame || RenameNPCWindow.Instance.ShouldBeDrawnNextGUIFrame
            || EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame || ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame
            || game.QueuedCrossChunkEffects.Count > 0)
        {
            if (deltaX != ActorInstanceSubData.TargetMovementDeltaX || deltaY != ActorInstanceSubData.TargetMovementDeltaY)
            {
                if (CurrentChunk != null) QueueMovementCommand(deltaX, deltaY, false);
            }
            if (game.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[21] != InputSource.None)
            {
                game.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[21] = InputSource.None;
                if (IsDeadPlayer) BringBackToLifeIfPlayer();
            }
            return;
        }

        PlayerAccount account = GetAssociatedPlayerAccount();
        float movementRate = GetEffectiveBaseMaximumMovementRate();
        // Holding the bind at index 35 cuts speed to a quarter, or an eighth for a testing ghost.
        // For example, a base rate of 400 becomes 100, or 50. A testing ghost that is not holding
        // it moves at a fixed 3200.
        if (game.ActiveKeyBinds[35] != InputSource.None)
        {
            if (IsTestingGhostPlayer) movementRate /= 8f;
            else movementRate /= 4f;
        }
        else if (IsTestingGhostPlayer)
            movementRate = 3200f;

        if (game.ActiveKeyBinds[13] != InputSource.None) deltaX += movementRate;
        if (game.ActiveKeyBinds[12] != InputSource.None) deltaX -= movementRate;

        // Flying actors get symmetric vertical control from binds 15 and 14. Grounded actors
        // instead use the jump rate and the rules below.
        if (GetEffectiveCanFly(false))
        {
            if (game.ActiveKeyBinds[15] != InputSource.None) deltaY -= movementRate;
            if (game.ActiveKeyBinds[14] != InputSource.None) deltaY += movementRate;
        }
        else
        {
            if (game.ActiveKeyBinds[16] != InputSource.None) deltaY -= GetEffectiveMaximumJumpRate();

            bool isHoldingPosition = game.ActiveKeyBinds[17] != 0 || game.ActiveKeyBinds[18] != 0 || game.ActiveKeyBinds[19] != 0
                || game.ActiveKeyBinds[20] != 0 || game.ActiveKeyBinds[35] != InputSource.None;

            // Bind 14 adds downward speed only without a jump held and while the current vertical
            // rate is not negative.
            if (game.ActiveKeyBinds[14] != 0 && game.ActiveKeyBinds[16] == 0 && ActorInstanceSubData.CurrentMovementRateY >= 0f)
                deltaY += movementRate;

            // Holding position (binds 17 to 20 or 35) together with bind 14 freezes horizontal
            // motion on ground or just after leaving it. With bind 15, it freezes only while
            // actually standing on ground.
            if (isHoldingPosition && game.ActiveKeyBinds[14] != 0
                && (ActorInstanceSubData.IsStandingOnSolidGround || ActorInstanceSubData.WasLastStandingOnSolidGround))
            {
                deltaX = 0f;
                ActorInstanceSubData.CurrentMovementRateX = 0f;
            }
            if (isHoldingPosition && game.ActiveKeyBinds[15] != 0 && ActorInstanceSubData.IsStandingOnSolidGround)
            {
                deltaX = 0f;
                ActorInstanceSubData.CurrentMovementRateX = 0f;
            }
        }

        if (ActorInstanceSubData != null && CurrentChunk != null)
        {
            // An active totem blockade node cancels all movement input.
            if (CurrentChunk.Metadata.DungeonNode.GetIsActiveTotemBlockadeNode())
            {
                deltaX = 0f;
                deltaY = 0f;
            }
            // Commands are queued only on change, so holding a key steady queues nothing new.
            if (deltaX != ActorInstanceSubData.TargetMovementDeltaX || deltaY != ActorInstanceSubData.TargetMovementDeltaY)
            {
                QueueMovementCommand(deltaX, deltaY, false);
                // The deltas are rounded, so 0.4 counts as not moving while 0.6 does.
                bool isMoving = UnityEngine.Mathf.RoundToInt(deltaX) != 0 || UnityEngine.Mathf.RoundToInt(deltaY) != 0;
                // The first real movement drops the chunk-entry invincibility. The pending-use
                // check stops this from being queued again each frame until it runs.
                if (isMoving && GetHasCondition(OngoingConditionType.JustEnteredChunkInvincibility)
                    && !game.GetAreThereAnyPendingAbilityUsesForEntity(this, new AbilityType[] { AbilityType.RemoveJustEnteredChunkInvincibilityFromPlayerEntity }))
                {
                    CurrentChunk.QueueAbilityUse(QueuedAbilityUse.Create(PrimaryKeyID, Ability.Create(AbilityType.RemoveJustEnteredChunkInvincibilityFromPlayerEntity)));
                }
            }
        }

        if (game.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[16] != InputSource.None)
        {
            bool isCurrentJumpDisabled = GetIsCurrentJumpDisabled();
            // When only this jump is disabled, the press spends a jump and restarts jump timing.
            // When every jump is disabled, the press tries the account's double-jump ability
            // instead. Either way the press is cleared.
            if (isCurrentJumpDisabled && !GetAreAllJumpsDisabled())
            {
                if (ActorInstanceSubData != null)
                {
                    ActorInstanceSubData.NumberOfJumpsUsed++;
                    ActorInstanceSubData.ElapsedJumpTimeThisJump = 0f;
                }
            }
            else if (isCurrentJumpDisabled && CurrentChunk != null && account != null)
            {
                Ability doubleJumpAbility = account.FindAbilityThatCanBeTriggeredByDoubleJump();
                TryToUseAbilityDirectlyFromItem(doubleJumpAbility);
            }
            game.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[16] = InputSource.None;
        }

        for (int i = 0; i < AbilityTypeData.KeyBindsThatCanDirectlyTriggerAbilities.Count; i++)
        {
            KeyBind bind = AbilityTypeData.KeyBindsThatCanDirectlyTriggerAbilities[i];
            InputSource source = game.ActiveKeyBinds[(int)bind];
            if (source == InputSource.None) continue;
            // Mouse presses over a shown GUI window are ignored so clicks on windows do not cast
            // abilities.
            if (source == InputSource.Mouse && ZenmevelGUIManager.Instance.GetIsZenmevelPointWithinAShownWindow(ZenmevelMouseInput.Instance.ScreenPoint)) continue;
            if (CurrentChunk != null && account != null)
            {
                Ability ability = account.FindAbilityThatCanBeTriggeredByKeyBind(bind);
                TryToUseAbilityFromItem(bind, ability, true, false, source, false);
            }
        }

        // The press is consumed first. Then exactly one action is taken, in priority order: revive
        // a dead player, recreate an invalid chunk, use an unlocked entrance, or interact with a
        // nearby entity.
        if (game.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[21] != InputSource.None)
        {
            game.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[21] = InputSource.None;
            bool interactionHandled = false;

            if (IsDeadPlayer)
            {
                interactionHandled = true;
                BringBackToLifeIfPlayer();
            }

            if (!interactionHandled && CurrentChunk != null && CurrentChunk.CalculateChunkIsInvalid(this))
            {
                interactionHandled = true;
                TryToUseAbility(Ability.Create(AbilityType.RecreateDefunctChunk), (GameEntity)null);
            }

            if (!interactionHandled && CurrentChunk != null)
            {
                int entranceIndex;
                // This step needs a chunk, so it is skipped when there is none.
                GameEntity entrance = CurrentChunk.GetCollidingEntrance(GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular), out entranceIndex);
                if (entrance != null)
                {
                    DungeonNode linkedNode = entrance.GetLinkedDungeonNodeBehindDoorNonSim(entranceIndex, false);
                    bool isLocked = false;
                    // A door leading to a node never generated in this region follows the
                    // unexplored-doors rule, and a generated node follows the all-doors rule.
                    // Without a linked node, only interior secret entrances and exits count as
                    // locked.
                    if (linkedNode != null)
                    {
                        if (!linkedNode.GetHasEverBeenGenerated(CurrentChunk.Region))
                            isLocked = CurrentChunk.CalculateAreUnexploredDoorsLocked(linkedNode);
                        else
                            isLocked = CurrentChunk.CalculateAreAllDoorsLocked(linkedNode);
                    }
                    else
                    {
                        switch (entrance.TypeData.StaticObjectSubData.DoorType)
                        {
                            case DoorType.InteriorSecretEntrance:
                            case DoorType.InteriorSecretExit:
                                isLocked = true;
                                break;
                        }
                    }

                    if (!isLocked)
                    {
                        AbilityType typeToUse = entrance.TypeData.StaticObjectSubData.EntranceAbilityType;
                        if (typeToUse != AbilityType.None)
                        {
                            // If a perk token is still in the chunk, the transition waits for a
                            // confirm popup. The delegate captures the entrance and its index so
                            // that a later confirm uses the same door.
                            bool perkTokenStillPresent = CurrentChunk.FindFirstGameEntityOfType(GameEntityType.PerkToken, AbsenteeType.FullSimulationChecking) != null;
                            if (perkTokenStillPresent)
                            {
                                string header = Language.Current.GetValue("ConfirmWithoutPickingUpPerkToken_Header");
                                string description = Language.Current.GetValue("ConfirmWithoutPickingUpPerkToken_Description");
                                ZenmevelButtonClickDelegate onConfirm = delegate
                                {
                                    TryToUseChunkTransitionAbility(typeToUse, entrance, entranceIndex, -1, false, false);
                                };
                                ConfirmPopup.Instance.Show(header, description, onConfirm, null);
                            }
                            else
                            {
                                TryToUseChunkTransitionAbility(typeToUse, entrance, entranceIndex, -1, false, false);
                            }
                            // The press counts as handled even when the transition is left to the
                            // popup, so no other interaction runs this frame.
                            interactionHandled = true;
                        }
                    }
                }
            }

            if (!interactionHandled && CurrentChunk != null)
            {
                GameEntity target = GetCollidingEntityWithInteractionPossibility();
                if (target != null)
                {
                    switch (target.TypeData.PlayerInteractionInterfaceType)
                    {
                        case PlayerInteractionInterfaceType.InteriorFastTravelExit:
                            interactionHandled = true;
                            TryToUseChunkTransitionAbility(AbilityType.ExitToParentDungeonFromInterior, (GameEntity)null, -1, -1, false, false);
                            break;
                        case PlayerInteractionInterfaceType.MageClassSelection:
                            interactionHandled = true;
                            MageClassSelectionWindow.Instance.Show(false, false);
                            break;
                        case PlayerInteractionInterfaceType.PlayGameEndingCutscene:
                            interactionHandled = true;
                            Cutscene.StartCutscene("EndGame");
                            break;
                        case PlayerInteractionInterfaceType.PerkSelection:
                            interactionHandled = true;
                            PerkSelectionWindow.Instance.Show(false, false);
                            break;
                        case PlayerInteractionInterfaceType.TreasureChest:
                            interactionHandled = true;
                            PlayerAccount chestAccount = GetAssociatedPlayerAccount();
                            if (chestAccount != null)
                            {
                                // A chest opens if this account has no equipment, or if no other
                                // player in the chunk is without equipment.
                                if (chestAccount.CurrentEquipment == null || !CurrentChunk.GetIsThereAnotherPlayerWithoutEquipmentInChunk(chestAccount))
                                {
                                    QueuedAbilityUse openChest = QueuedAbilityUse.Create(PrimaryKeyID, target.PrimaryKeyID, Ability.Create(AbilityType.OpenEquipmentChest));
                                    // The chest's key is cast to int and added to the chunk's
                                    // seed, so the same chest in the same chunk always gives the
                                    // same magnitude.
                                    openChest.Magnitude = (int)target.PrimaryKeyID + target.CurrentChunk.RandomSeedForGeneratingNonSerializedStuff;
                                    TryToUseAbility(openChest);
                                }
                            }
                            break;
                        case PlayerInteractionInterfaceType.TreasureChestAmmo:
                            interactionHandled = true;
                            TryToUseAbility(QueuedAbilityUse.Create(PrimaryKeyID, Ability.Create(AbilityType.OpenAmmoChest)));
                            break;
                        // An interaction-free entity may still transform. This path leaves
                        // interactionHandled false, which has no further effect here.
                        case PlayerInteractionInterfaceType.None:
                            if (target.TypeData.TransformsIntoUponPlayerInteraction != GameEntityType.None)
                                TryToUseAbility(Ability.Create(target.TypeData.AbilityTypeToUseWhenTransforming), target);
                            break;
                    }
                }
            }
        }

        // Runs every frame unless an early return was taken. Each call starts with
        // InputSource.None, which the helper treats as keyboard.
        ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UsePrimaryAbility_UKB1, account, InputSource.None);
        ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseSecondaryAbility_UKB2, account, InputSource.None);
        ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseSpecialAbility_UKB1, account, InputSource.None);
        ProcessChangesFromDirectControlsHelper(KeyBind.Ingame_UseAmmoAbility_UKB1, account, InputSource.None);
    }

    /// <summary>
    /// Logs the death, then queues equipment loss, placement at the respawn point and respawn
    /// processing, in that order. The last use is created with entity ID -1.
    /// </summary>
    private void BringBackToLifeIfPlayer()
    {
        Configuration.WriteToWorldEventLog("Player died: " + GetEffectiveEntityName());
        QueuedAbilityUse b = QueuedAbilityUse.Create(PrimaryKeyID, Ability.Create(AbilityType.LoseEquipment));
        Game.Instance.QueueAbilityUse(b);
        QueuedAbilityUse c = QueuedAbilityUse.Create(PrimaryKeyID, Ability.Create(AbilityType.PutPlayerAtRespawnPointWithoutFadeOut));
        Game.Instance.QueueAbilityUse(c);
        QueuedAbilityUse a = QueuedAbilityUse.Create(-1L, Ability.Create(AbilityType.ProcessPlayerRespawn));
        Game.Instance.QueueAbilityUse(a);
    }

    /// <summary>
    /// The horizontal target is always replaced. The vertical target is kept only when the actor
    /// overrides a zero vertical target, the new value is 0 and no pause forces it. For example,
    /// with the override set, (5, 0, false) leaves Y unchanged, while (5, 0, true) sets it to 0.
    /// </summary>
    private void QueueMovementCommand(float NewDX, float NewDY, bool ForceImpactOnDYDueToSimulationPause)
    {
        GameEntityInstanceActorSubData d = ActorInstanceSubData;
        if (d == null) return;
        d.TargetMovementDeltaX = NewDX;
        if (!d.IsOverridingZeroTargetMovementDeltaY || NewDY != 0f || ForceImpactOnDYDueToSimulationPause)
            d.TargetMovementDeltaY = NewDY;
    }

    /// <summary>
    /// Extends the collision box by twice its width toward the facing side, and makes it twice as
    /// tall centered on the original. With a 20-wide box facing West, X moves left by 40 and the
    /// width becomes 60. Other facings leave the box unchanged. AddedDistance then widens it on
    /// both sides.
    /// </summary>
    public GameEntity GetCollidingNPC(bool MustBeStandingStill, int AddedDistance)
    {
        ZenmevelRectangle a = GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular);
        int e = a.Width + a.Width;
        switch (ActorInstanceSubData.Facing)
        {
            case ActorFacingDirection.West:
                a.X = a.X - e;
                a.Width = a.Width + e;
                a.Y = a.Y - (a.Height >> 1);
                a.Height = a.Height + a.Height;
                break;
            case ActorFacingDirection.East:
                a.Width = a.Width + e;
                a.Y = a.Y - (a.Height >> 1);
                a.Height = a.Height + a.Height;
                break;
        }
        a.X = a.X - AddedDistance;
        a.Width = a.Width + (AddedDistance + AddedDistance);
        long b = -1L;
        // This entity's own key is passed only when it has no player data and its type can be an
        // NPC. Otherwise -1 is passed.
        if (PlayerCharacterInstanceSubData == null && TypeData.ActorSubData.GetCanBeNPC(true, false, false))
            b = PrimaryKeyID;
        return CurrentChunk.GetCollidingNPC(a, MustBeStandingStill, b);
    }

    public GameEntity GetCollidingHealer()
    {
        return CurrentChunk.GetCollidingHealer(this);
    }

    /// <summary>
    /// Uses the same facing-based extension as GetCollidingNPC, with no added distance.
    /// </summary>
    public GameEntity GetCollidingMessageObject()
    {
        ZenmevelRectangle b = GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular);
        int c = b.Width + b.Width;
        switch (ActorInstanceSubData.Facing)
        {
            case ActorFacingDirection.West:
                b.X = b.X - c;
                b.Width = b.Width + c;
                b.Y = b.Y - (b.Height >> 1);
                b.Height = b.Height + b.Height;
                break;
            case ActorFacingDirection.East:
                b.Width = b.Width + c;
                b.Y = b.Y - (b.Height >> 1);
                b.Height = b.Height + b.Height;
                break;
        }
        return CurrentChunk.GetCollidingMessageObject(b, this);
    }

    private GameEntity GetCollidingEntityWithInteractionPossibility()
    {
        return GetCollidingEntityWithInteractionPossibility(PlayerInteractionInterfaceType.None);
    }

    /// <summary>
    /// Extends the box by only one width toward the facing side, so a 20-wide box becomes 40 wide.
    /// Height is still doubled around the original center.
    /// </summary>
    public GameEntity GetCollidingEntityWithInteractionPossibility(PlayerInteractionInterfaceType RequiredInteractionType)
    {
        ZenmevelRectangle c = GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular);
        switch (ActorInstanceSubData.Facing)
        {
            case ActorFacingDirection.West:
                c.X = c.X - c.Width;
                c.Width = c.Width + c.Width;
                c.Y = c.Y - (c.Height >> 1);
                c.Height = c.Height + c.Height;
                break;
            case ActorFacingDirection.East:
                c.Width = c.Width + c.Width;
                c.Y = c.Y - (c.Height >> 1);
                c.Height = c.Height + c.Height;
                break;
        }
        return CurrentChunk.GetCollidingEntityWithInteractionPossibility(c, this, RequiredInteractionType);
    }

    public GameEntity GetCollidingEntityOfType(params GameEntityType[] EntityTypes)
    {
        ZenmevelRectangle b = GetCollisionRectangle(CollisionType.WithActor, CollisionFlavor.Regular);
        return CurrentChunk.GetCollidingEntityOfType(b, this, EntityTypes);
    }

    /// <summary>
    /// Picks the entity with the lowest current stamina among those that can be NPCs, have lost
    /// stamina and lie within Range by approximate distance. On a tie the earliest entity in the
    /// list is kept. Returns null if none qualify.
    /// </summary>
    public GameEntity FindLowestHealthPlayerOrNPCInRange(int Range)
    {
        GameEntity c = null;
        GameEntity b = null;
        for (int e = 0; e < CurrentChunk.GameEntities.Count; e++)
        {
            b = CurrentChunk.GameEntities[e];
            if (b.TypeData.ActorSubData == null || !b.TypeData.ActorSubData.GetCanBeNPC(true, true, true)) continue;
            if (b.GetLostStamina() <= 0f) continue;
            if (Mat.ApproxDistanceBetweenPointsFast(CurrentLocation, b.CurrentLocation, Range) > Range) continue;
            if (c == null || b.CurrentStamina < c.CurrentStamina) c = b;
        }
        return c;
    }

    /// <summary>
    /// Returns false without acting when there is no account, the player is paused or absent, the
    /// chunk is halted for pause, the entity is in its just-created state or is a dead player.
    /// Otherwise it maps one of four binds to the matching mage-class spell. Any other bind, or a
    /// missing spell, also returns false.
    /// </summary>
    private bool ProcessChangesFromDirectControlsHelper(KeyBind Bind, PlayerAccount Account, InputSource Source)
    {
        if (Account == null) return false;
        if (Account.IsThisPlayerPaused || GetIsConsideredAbsentFromChunk(AbsenteeType.NewAbilityUse)) return false;
        if (CurrentChunk != null && CurrentChunk.IsChunkSimulationHaltedBecauseAllPlayersPaused) return false;
        GameEntityType a = TypeData.FinalType;
        if (a == GameEntityType.PlayerJustCreatedAccountIntermediateState) return false;
        if (IsDeadPlayer) return false;
        if (Source == InputSource.None) Source = InputSource.Keyboard;
        Ability d = null;
        switch (Bind)
        {
            case KeyBind.Ingame_UsePrimaryAbility_UKB1:
                d = Account.MageClass.PrimarySpell;
                break;
            case KeyBind.Ingame_UseSecondaryAbility_UKB2:
                d = Account.MageClass.SecondarySpell;
                break;
            case KeyBind.Ingame_UseSpecialAbility_UKB1:
                d = Account.MageClass.SpecialSpell;
                break;
            case KeyBind.Ingame_UseAmmoAbility_UKB1:
                d = Account.MageClass.AmmoSpell;
                break;
        }
        if (d == null) return false;
        return TryToUseAbilityFromItem(Bind, d, false, false, Source, false);
    }
}
