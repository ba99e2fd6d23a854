/*
 * Carries out the non-combat abilities of a player's character: pickups and chests, respawning,
 * text interjections, exploring points of interest, account and world changes, transformation,
 * choosing a new character and quitting. TryExecuteInner_PlayerCharacterAbility switches on the
 * ability's raw type and returns true for every type it handles, failed or not, and false only
 * when neither the switch nor the transmogrify check applies. Pickups end by removing the
 * picked-up entity. Character selection takes two uses that share the static
 * characterChoicesByAskingEntityID: StartNewCharacterSelection stores the offered characters, and
 * SelectNewCharacter must come after it to take one and send it to the respawn point. Random picks
 * are seeded from the message ID, so the same message gives the same picks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Ability
{
    /// <summary>
    /// The abilities of a player's character that are not shots or hits: picking things up,
    /// chests, respawning, text interjections, choosing a character, quitting. Returns false
    /// (and leaves Outcome unset) for any other ability.
    /// </summary>
    private bool TryExecuteInner_PlayerCharacterAbility( GameEntity UsingEntity, GameEntity TargetEntity, QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result, out AbilityUseResultType Outcome )
    {
        // Success is the default so that cases which cannot fail just return; each failing case
        // overwrites Outcome before returning.
        Outcome = AbilityUseResultType.Success;
        switch ( this.TypeData.RawType )
        {
            #region Pickups and chests
            case AbilityType.MinorHealFromAttractiveDrop:
            case AbilityType.MinorHealFromAttractiveDrop_HealingNonPlayerEntity:
                // A null user fails but still returns true, so the caller treats the ability as
                // handled rather than as an unknown type.
                if ( UsingEntity == null ) { Outcome = AbilityUseResultType.FailedDueToMissingTargetEntity; return true; }
                // A healing drop gives back a tenth of the character's health.
                UsingEntity.AddToStamina( UsingEntity.GetEffectiveMaxStamina( HealthMaxType.Normal ) * 0.1f, StaminaChangeType.Healing );
                Helper_RemovePickedUpEntity( TargetEntity );
                return true;
            case AbilityType.MinorAmmoIncreaseFromAttractiveDrop:
                if ( UsingEntity == null ) { Outcome = AbilityUseResultType.FailedDueToMissingTargetEntity; return true; }
                // Integer division with a floor of 1: an effective max ammo of 25 gives 2, and a
                // max of 5 gives 0, which is raised to 1.
                UsingEntity.AddToAmmo( Math.Max( 1, UsingEntity.GetEffectiveMaxAmmo() / 10 ) );
                Helper_RemovePickedUpEntity( TargetEntity );
                return true;
            case AbilityType.PickUpMercenaryCoin:
            case AbilityType.AddMercenaryCoinToGlobalCounter:
                // The counter lives on World, so these types need no user and cannot fail on a
                // null one.
                World.Instance.AddMercenaryCoinToGlobalCounter();
                Helper_RemovePickedUpEntity( TargetEntity );
                return true;
            case AbilityType.PickUpPerkToken:
            case AbilityType.UnlockNewPerk:
            {
                PerkType perk = World.Instance.GetNewPerkTypeToUnlock( World.Instance.WorldLevel );
                // None means nothing is left to unlock at this world level; the token entity is
                // still removed.
                if ( perk != PerkType.None )
                    World.Instance.UnlockNewPerk( perk );
                Helper_RemovePickedUpEntity( TargetEntity );
                return true;
            }
            case AbilityType.UnlockNewFeat:
                // This case and the three after it change only World state and remove no entity.
                World.Instance.UnlockNewFeat( World.Instance.GetNewFeatTypeToUnlock() );
                return true;
            case AbilityType.IncreaseWorldLevel:
                World.Instance.WorldLevel++;
                return true;
            case AbilityType.MarkWorldMapAsHavingBeenVisited:
                World.Instance.HasWorldMapEverBeenVisited = true;
                return true;
            case AbilityType.SmashOblivionCrystal:
                World.Instance.HasOblivionCrystalBeenSmashed = true;
                return true;
            case AbilityType.HeartbeatMessageWhilePlayerIsOnWorldMap:
                // Returning true here keeps this type from reaching the transmogrify check and the
                // false return.
                return true;
            case AbilityType.OpenEquipmentChest:
            case AbilityType.GenerateAndEquipEquipment:
            {
                PlayerAccount account = UsingEntity == null ? null : UsingEntity.GetAssociatedPlayerAccount();
                if ( account == null ) { Outcome = AbilityUseResultType.FailedDueToMissingTargetEntity; return true; }
                // Magnitude is the seed when nonzero, otherwise the message ID: Magnitude 0 with
                // MessageID 812 gives seed 812. The new piece replaces any current equipment
                // outright.
                int seed = QueuedAbilityUse.Magnitude != 0 ? QueuedAbilityUse.Magnitude : QueuedAbilityUse.MessageID;
                account.CurrentEquipment = EquipmentPiece.CreateBrandNewFromRandomSeed( seed );
                Helper_RemovePickedUpEntity( TargetEntity );
                return true;
            }
            case AbilityType.LoseEquipment:
            {
                PlayerAccount account = UsingEntity == null ? null : UsingEntity.GetAssociatedPlayerAccount();
                // With no account this does nothing and still reports Success, unlike the chest
                // cases.
                if ( account != null )
                    account.CurrentEquipment = null;
                return true;
            }
            case AbilityType.OpenAmmoChest:
                if ( UsingEntity == null ) { Outcome = AbilityUseResultType.FailedDueToMissingTargetEntity; return true; }
                // Unlike the drops, the chest entity is left in place; only the user's ammo
                // changes.
                UsingEntity.FullyRestoreAmmo();
                return true;
            #endregion

            #region Respawning
            case AbilityType.PutPlayerAtRespawnPointWithoutFadeOut:
                // The helper's result becomes the outcome, so its failures pass straight through.
                Outcome = this.Helper_PutAtRespawnPoint( UsingEntity, Result );
                return true;
            case AbilityType.ProcessPlayerRespawn:
                // Every dead player comes back with full health and ammo and no harmful conditions.
                for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
                {
                    // The loop covers every player account and ignores UsingEntity, so any user
                    // can trigger respawn for all dead players.
                    GameEntity entity = World.Instance.AllPlayerAccounts[i].CurrentlyControlledEntity;
                    if ( entity == null || !entity.IsDeadPlayer ) continue;
                    entity.FullyRestoreHealthAndAmmoAndRemoveNegativeConditions();
                    entity.SecondsSinceDeathByProcessedByServer = -1f;
                }
                return true;
            case AbilityType.BringBackIntoTime:
                if ( UsingEntity == null ) { Outcome = AbilityUseResultType.FailedDueToMissingTargetEntity; return true; }
                // The flag is cleared for any user, but only a dead player is moved; a living one
                // stays where it is.
                UsingEntity.IsPulledOutOfTime = false;
                if ( UsingEntity.IsDeadPlayer )
                    Outcome = this.Helper_PutAtRespawnPoint( UsingEntity, Result );
                return true;
            #endregion

            #region Text interjections
            case AbilityType.StartTextInterjection:
            {
                // A one-time type shows once for each player: later requests are dropped.
                PlayerAccount account = UsingEntity == null ? null : UsingEntity.GetAssociatedPlayerAccount();
                // The lookup is indexed by the interjection type cast to int. Without an account
                // the one-time check is skipped entirely.
                if ( account != null && TextInterjectionTypeData.Lookup[(int)QueuedAbilityUse.TextInterjectionType].IsOneTimePerPlayer )
                {
                    if ( account.EncounteredOneTimeInterjectionTypes.Contains( QueuedAbilityUse.TextInterjectionType ) ) return true;
                    // The type is recorded before the helper runs, so it counts as encountered
                    // even if the helper then finds no entry and returns early.
                    account.EncounteredOneTimeInterjectionTypes.Add( QueuedAbilityUse.TextInterjectionType );
                }
                Helper_StartTextInterjection( UsingEntity, QueuedAbilityUse );
                return true;
            }
            case AbilityType.EndTextInterjection:
            {
                if ( UsingEntity == null || UsingEntity.PlayerCharacterInstanceSubData == null ) { Outcome = AbilityUseResultType.FailedDueToMissingTargetEntity; return true; }
                GameEntityInstancePlayerCharacterSubData pc = UsingEntity.PlayerCharacterInstanceSubData;
                // Clearing first means that with an empty queue the character simply leaves the
                // interjection.
                pc.InTextInterjection = TextInterjectionType.None;
                // The next queued interjection, if any, starts where this one ends.
                if ( pc.QueuedTextInterjections.Count > 0 )
                {
                    QueuedTextInterjection next = pc.QueuedTextInterjections[0];
                    // Index 0 is taken and removed, and Helper_StartTextInterjection appends at
                    // the end, so queued interjections play in the order they were requested.
                    pc.QueuedTextInterjections.RemoveAt( 0 );
                    pc.InTextInterjection = next.Type;
                    pc.TextInterjectionFileName = next.FileName;
                    pc.TextInterjectionPageNumber = next.CurrentPageNumber;
                    pc.TextInterjectionTargetName = next.TargetName;
                    pc.TextInterjectionTargetPortrait = next.TargetPortrait;
                }
                return true;
            }
            #endregion

            #region Exploring
            case AbilityType.TriggerExplorationOfPointsOfInterestInRectangle:
            {
                // The rectangle runs from the origin point to the target point (the user's screen).
                if ( UsingEntity == null || UsingEntity.CurrentChunk == null ) { Outcome = AbilityUseResultType.FailedDueToMissingTargetEntity; return true; }
                ZenmevelPoint from = QueuedAbilityUse.OriginPoint, to = QueuedAbilityUse.TargetPoint;
                // Width and height are the differences between the two points: origin (10,20) and
                // target (50,80) give a rectangle at (10,20) of size 40 by 60.
                foreach ( Tile tile in UsingEntity.CurrentChunk.GetAllTilesOverlappedByRectangle( ZenmevelRectangle.Create( from.X, from.Y, to.X - from.X, to.Y - from.Y ) ) )
                {
                    // Only Unexplored tiles change; tiles in any other state are left as they are.
                    if ( tile.PointOfInterestType == TilePointOfInterestType.Unexplored )
                        tile.PointOfInterestType = TilePointOfInterestType.Explored;
                }
                return true;
            }
            #endregion

            #region Player account and strategic state
            case AbilityType.TakeHitToMorale:
                // Magnitude is subtracted as given, so a negative Magnitude raises morale.
                World.Instance.CurrentMorale -= QueuedAbilityUse.Magnitude;
                return true;
            case AbilityType.UnlockNewMageClassTier:
                // The tier only ever rises: with a current tier of 3, a Magnitude of 2 leaves it
                // at 3.
                if ( QueuedAbilityUse.Magnitude > World.Instance.HighestAvailableMageClassTier )
                    World.Instance.HighestAvailableMageClassTier = QueuedAbilityUse.Magnitude;
                return true;
            case AbilityType.ChangeMageClass:
            case AbilityType.ChangePerkForLevel:
            case AbilityType.ToggleFeat:
            case AbilityType.RenamePlayerAccount:
            {
                PlayerAccount account = UsingEntity == null ? null : UsingEntity.GetAssociatedPlayerAccount();
                if ( account == null ) { Outcome = AbilityUseResultType.FailedDueToMissingTargetEntity; return true; }
                // Repeating the switch lets all four types share one account lookup and one
                // failure path.
                switch ( this.TypeData.RawType )
                {
                    case AbilityType.ChangeMageClass:
                        // Magnitude is used directly as the index into the mage class lookup.
                        account.MageClass = MageClassTypeData.Lookup[QueuedAbilityUse.Magnitude];
                        break;
                    case AbilityType.ChangePerkForLevel:
                        // X is the 1-based level, Y the perk.
                        account.SetPerkForLevel( QueuedAbilityUse.TargetPoint.X, (PerkType)QueuedAbilityUse.TargetPoint.Y );
                        break;
                    case AbilityType.ToggleFeat:
                        // The feat's current state is read and the opposite written, so two uses
                        // cancel out.
                        account.SetFeatInUse( (FeatType)QueuedAbilityUse.Magnitude, !account.GetIsFeatInUse( (FeatType)QueuedAbilityUse.Magnitude ) );
                        break;
                    case AbilityType.RenamePlayerAccount:
                        account.Username = QueuedAbilityUse.StringValueToActOn;
                        break;
                }
                return true;
            }
            case AbilityType.UndoNPCMove:
            {
                if ( QueuedAbilityUse.NPCIDs == null || QueuedAbilityUse.NPCIDs.Count == 0 ) { Outcome = AbilityUseResultType.FailedDueToNotBeingAbleToFindNPC; return true; }
                // Only the first NPC ID is used; any others are ignored.
                NPCStateDescriptor npc = World.Instance.FindDescriptorForNPC( QueuedAbilityUse.NPCIDs[0] );
                if ( npc == null || npc.AllyData == null ) { Outcome = AbilityUseResultType.FailedDueToNotBeingAbleToFindNPC; return true; }
                if ( !npc.AllyData.IsAllowedToUndoMove ) { Outcome = AbilityUseResultType.FailedDueToHasAlreadyActed; return true; }
                // Undone, the move no longer counts as the survivor's action this turn.
                npc.AllyData.WorldMapLocation = npc.AllyData.PointToUndoTowards;
                // Clearing the flag allows a single undo per move.
                npc.AllyData.IsAllowedToUndoMove = false;
                npc.AllyData.HasActedThisTurn = false;
                // The resync runs only after the location and flags have changed, so it carries
                // the undone state.
                Helper_ResyncStrategyGameData( QueuedAbilityUse, Result );
                return true;
            }
            #endregion

            #region Transforming the player's character
            case AbilityType.UntransformPlayer:
                if ( UsingEntity == null || UsingEntity.CharacterInstanceSubData == null ) { Outcome = AbilityUseResultType.FailedDueToMissingTargetEntity; return true; }
                // Nothing happens unless an untransformed type is recorded and differs from the
                // current type; otherwise the case still succeeds.
                if ( UsingEntity.CharacterInstanceSubData.TypeAsUntransformedCharacter != GameEntityType.None &&
                     UsingEntity.CharacterInstanceSubData.TypeAsUntransformedCharacter != UsingEntity.TypeData.FinalType )
                    UsingEntity.PlayerEntityOnlyMetamorphoseInto( UsingEntity.CharacterInstanceSubData.TypeAsUntransformedCharacter, true, false, true, true, Result );
                return true;
            #endregion

            #region Choosing and leaving a character
            case AbilityType.StartNewCharacterSelection:
                Outcome = this.Helper_StartNewCharacterSelection( UsingEntity, QueuedAbilityUse );
                return true;
            case AbilityType.SelectNewCharacter:
                Outcome = this.Helper_SelectNewCharacter( UsingEntity, QueuedAbilityUse, Result );
                return true;
            case AbilityType.AbandonCharacter:
            {
                PlayerAccount account = UsingEntity == null ? null : UsingEntity.GetAssociatedPlayerAccount();
                if ( account == null ) { Outcome = AbilityUseResultType.FailedDueToMissingTargetEntity; return true; }
                // Equipment is cleared even when the character is not in a chunk and so is not
                // removed.
                account.CurrentEquipment = null;
                if ( UsingEntity.CurrentChunk != null )
                    UsingEntity.ProcessFirstStageOfRemoval( new RemovalData( UsingEntity, false, false ), true );
                // A new character selection is queued only on a process that is not a multiplayer
                // server, and only for its local account.
                if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && account == Game.Instance.LocalPlayerAccount )
                    this.Helper_QueueCharacterSelection( UsingEntity );
                return true;
            }
            case AbilityType.QuitGame:
            case AbilityType.QuitGameAndExitToOS:
                // A multiplayer server reports Success without quitting.
                if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ) return true;
                if ( this.TypeData.RawType == AbilityType.QuitGameAndExitToOS )
                    Application.Quit();
                else
                    Game.QuitGameAndTransitionToMainMenu();
                return true;
            #endregion
        }
        // Reached only by types no case above returned on; the ability's TransmogrifiesUserInto
        // decides whether it applies.
        if ( this.TypeData.TransmogrifiesUserInto != GameEntityType.None && UsingEntity != null && UsingEntity.CharacterInstanceSubData != null )
        {
            // A second use by a character this ability already transformed turns it back.
            GameEntityType untransformed = UsingEntity.CharacterInstanceSubData.TypeAsUntransformedCharacter;
            bool isTransformedByThis = untransformed != GameEntityType.None && untransformed != UsingEntity.TypeData.FinalType;
            // If the untransformed type is A and the character is now B, it turns back into A with
            // no cooldown or ammo cost; if it is A, it turns into the ability's type and pays
            // them.
            UsingEntity.PlayerEntityOnlyMetamorphoseInto( isTransformedByThis ? untransformed : this.TypeData.TransmogrifiesUserInto, true, false, true, true, Result );
            if ( !isTransformedByThis )
                this.Helper_StartCooldownsAndSpendAmmo( UsingEntity );
            return true;
        }
        // False tells the caller that this group of abilities does not cover the type.
        return false;
    }

    private static void Helper_RemovePickedUpEntity( GameEntity PickedUp )
    {
        // A missing entity, or one not in a chunk, has nothing to remove, so the pickup still
        // succeeds.
        if ( PickedUp == null || PickedUp.CurrentChunk == null ) return;
        PickedUp.ProcessFirstStageOfRemoval( new RemovalData( PickedUp, false, false ), true );
    }

    /// <summary>
    /// Sends the character to the respawn chunk of the starting region (the world map's origin).
    /// </summary>
    private AbilityUseResultType Helper_PutAtRespawnPoint( GameEntity UsingEntity, AbilityUseResult Result )
    {
        if ( UsingEntity == null )
            return AbilityUseResultType.FailedDueToMissingTargetEntity;
        // The starting region is the one at world map coordinates (0,0).
        Region region = World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates( 0, 0 );
        if ( region == null )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindTargetRegion;
        int chunkID = region.GetGroundLevelChunkIDToSpawnIn( true, false, Result );
        AbilityUseResultType earlyOut;
        // When the chunk is null, earlyOut holds the failure to report.
        Chunk chunk = GetChunkIfExistsOrGenerateItOnServerOrNullOnClient( UsingEntity, chunkID, Result, region, true, out earlyOut );
        if ( chunk == null )
            return earlyOut;
        ZenmevelPoint spawn = ZenmevelPoint.ZeroZeroPoint;
        // Only the process generating the result looks up a fallback point; others start from
        // (0,0) and take the point Helper_ShareSpawnPoint returns.
        if ( Result.IsBeingGeneratedByThisProcess )
            spawn = chunk.FindFallbackSpawnPoint();
        spawn = Helper_ShareSpawnPoint( spawn, Result );
        if ( UsingEntity.PlayerCharacterInstanceSubData != null )
            UsingEntity.PlayerCharacterInstanceSubData.SetWorldMapLocation( ZenmevelPoint.Create( region.WorldMapCoordinateX, region.WorldMapCoordinateY ), true );
        // The switch is enqueued rather than done at once, so the entity moves after this ability
        // completes.
        UsingEntity.EnqueueSwitchToChunk( chunk, spawn );
        return AbilityUseResultType.Success;
    }

    private static void Helper_StartTextInterjection( GameEntity UsingEntity, QueuedAbilityUse QueuedAbilityUse )
    {
        // These early returns are silent: the method returns nothing, so the caller's outcome
        // stays Success.
        if ( UsingEntity == null || UsingEntity.PlayerCharacterInstanceSubData == null ) return;
        if ( QueuedAbilityUse.TextInterjectionType == TextInterjectionType.None ) return;
        TextInterjectionTypeData data = TextInterjectionTypeData.Lookup[(int)QueuedAbilityUse.TextInterjectionType];
        if ( data == null ) return;
        // Seeded by the message, so every process picks the same entry.
        TextInterjectionEntry entry = data.GetRandomEntry( new MersenneTwister( QueuedAbilityUse.MessageID ), UsingEntity.GetAssociatedPlayerAccount() );
        if ( entry == null ) return;
        // A boss's interjection wins its achievement for the player it plays to.
        if ( data.TriggersAchievement != AchievementType.None && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == UsingEntity )
            Achievement.ImmediatelyMarkComplete( data.TriggersAchievement );

        GameEntityInstancePlayerCharacterSubData pc = UsingEntity.PlayerCharacterInstanceSubData;
        // A character already in an interjection gets this one queued with no portrait, and
        // EndTextInterjection starts it later.
        if ( pc.InTextInterjection != TextInterjectionType.None )
        {
            pc.QueuedTextInterjections.Add( QueuedTextInterjection.Create( QueuedAbilityUse.TextInterjectionType, entry.EntryName, QueuedAbilityUse.TextInterjectionTargetName, null ) );
            return;
        }
        pc.InTextInterjection = QueuedAbilityUse.TextInterjectionType;
        pc.TextInterjectionFileName = entry.EntryName;
        // A fresh interjection starts on page 1 with no target portrait.
        pc.TextInterjectionPageNumber = 1;
        pc.TextInterjectionTargetName = QueuedAbilityUse.TextInterjectionTargetName;
        pc.TextInterjectionTargetPortrait = null;
    }

    private void Helper_QueueCharacterSelection( GameEntity UsingEntity )
    {
        // The new use targets the same entity and reuses the period and gender last requested in
        // the game settings.
        QueuedAbilityUse use = QueuedAbilityUse.Create( UsingEntity.PrimaryKeyID, Ability.Create( AbilityType.StartNewCharacterSelection ) );
        use.TargetTimePeriod = Game.Instance.GameSettings.LastRequestedCharacterSelectTimePeriod;
        use.TargetGenderOrdinal = Game.Instance.GameSettings.LastRequestedCharacterSelectGenderOrdinal;
        Game.Instance.QueueAbilityUse( use );
    }

    /// <summary>
    /// The characters offered by the last StartNewCharacterSelection, by the ID of the entity that
    /// asked; SelectNewCharacter takes one of them.
    /// </summary>
    private static readonly Dictionary<long, List<GameEntity>> characterChoicesByAskingEntityID = new Dictionary<long, List<GameEntity>>();

    /// <summary>
    /// Offers four playable characters, of the asked-for time period and gender if given, each with
    /// a name and rolled stats; the asking player's picker shows them.
    /// </summary>
    private AbilityUseResultType Helper_StartNewCharacterSelection( GameEntity UsingEntity, QueuedAbilityUse QueuedAbilityUse )
    {
        if ( UsingEntity == null )
            return AbilityUseResultType.FailedDueToMissingTargetEntity;
        List<GameEntityType> candidates = new List<GameEntityType>();
        // The scan starts at 1, so the type at index 0 is never offered.
        for ( int i = 1; i < GameEntityTypeData.Lookup.Length; i++ )
        {
            GameEntityTypeData data = GameEntityTypeData.Lookup[i];
            if ( data == null || data.ActorSubData == null || !data.ActorSubData.GetCanBeNPC( false, true, false ) ) continue;
            // The period filter applies only when both a period was asked for and the type is
            // limited to one; unlimited types pass any period.
            if ( QueuedAbilityUse.TargetTimePeriod != TimePeriod.None && data.ActorSubData.LimitedToTimePeriod != TimePeriod.None &&
                 data.ActorSubData.LimitedToTimePeriod != QueuedAbilityUse.TargetTimePeriod ) continue;
            // A negative ordinal means any gender; 1 keeps female types, and any other ordinal
            // keeps the rest, so 0 keeps types whose IsFemale is false.
            if ( QueuedAbilityUse.TargetGenderOrdinal >= 0 && data.ActorSubData.IsFemale != ( QueuedAbilityUse.TargetGenderOrdinal == 1 ) ) continue;
            candidates.Add( (GameEntityType)i );
        }
        // With no candidates, nothing is stored and no menu is updated.
        if ( candidates.Count == 0 )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindNPC;

        MersenneTwister random = new MersenneTwister( QueuedAbilityUse.MessageID );
        List<GameEntity> choices = new List<GameEntity>();
        for ( int i = 0; i < 4; i++ )
        {
            // Candidates are never removed, so the same type can be offered more than once.
            GameEntityType type = candidates[random.Next( 0, candidates.Count )];
            GameEntity choice = GameEntity.CreateNewPlayableEntityInNonChunkSpace( World.Instance.GetNextGameEntityPrimaryKeyID( type ), type, 0, 0 );
            if ( choice.CharacterInstanceSubData == null )
                choice.CharacterInstanceSubData = new GameEntityInstanceCharacterSubData();
            // Every draw comes from the one generator, so adding or reordering a draw here changes
            // all later picks for the same message ID.
            choice.CharacterInstanceSubData.RandomSeed = random.Next( 1, int.MaxValue );
            choice.CharacterInstanceSubData.TypeAsUntransformedCharacter = type;
            string lastName = choice.TypeData.ActorSubData.GetRandomLastName();
            // Trim covers an empty part: an empty first name with the last name "Ash" gives "Ash",
            // not " Ash".
            choice.CharacterInstanceSubData.CharacterName = ( choice.TypeData.ActorSubData.GetRandomFirstName() + " " + lastName ).Trim();
            choice.SetStatsAndOverridingLevelIfNeeded();
            choice.FullyRestoreAmmo();
            choices.Add( choice );
        }
        // Stored under the asker's ID, replacing any earlier offer, for SelectNewCharacter to
        // read.
        characterChoicesByAskingEntityID[UsingEntity.PrimaryKeyID] = choices;

        // Only the local controller's picker is filled; on a server the choices just wait in the
        // dictionary.
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == UsingEntity )
        {
            PickNewCharacterMenu.Instance.AvailableEntities.Clear();
            PickNewCharacterMenu.Instance.AvailableEntities.AddRange( choices );
            PickNewCharacterMenu.Instance.IsWaitingOnChoicesFromServer = false;
            PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        }
        return AbilityUseResultType.Success;
    }

    /// <summary>
    /// The player takes one of the characters offered and starts at the respawn point.
    /// </summary>
    private AbilityUseResultType Helper_SelectNewCharacter( GameEntity UsingEntity, QueuedAbilityUse QueuedAbilityUse, AbilityUseResult Result )
    {
        if ( UsingEntity == null )
            return AbilityUseResultType.FailedDueToMissingTargetEntity;
        PlayerAccount account = UsingEntity.GetAssociatedPlayerAccount();
        if ( account == null )
            return AbilityUseResultType.FailedDueToMissingTargetEntity;
        List<GameEntity> choices;
        GameEntity chosen = null;
        if ( characterChoicesByAskingEntityID.TryGetValue( UsingEntity.PrimaryKeyID, out choices ) )
        {
            // The ID from the queued use is matched against the stored choices; a later match
            // overwrites an earlier one.
            for ( int i = 0; i < choices.Count; i++ )
                if ( choices[i].PrimaryKeyID == QueuedAbilityUse.SelectingNewCharacterID )
                    chosen = choices[i];
        }
        if ( chosen == null )
            return AbilityUseResultType.FailedDueToNotBeingAbleToFindNPC;
        // The offer is dropped only once a choice matched, so it cannot be taken twice.
        characterChoicesByAskingEntityID.Remove( UsingEntity.PrimaryKeyID );

        // The account takes the new character before it is sent to the respawn point, and keeps it
        // even if the respawn fails.
        account.SetCurrentlyControlledEntity( chosen );
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && account == Game.Instance.LocalPlayerAccount )
        {
            PickNewCharacterMenu.Instance.IsWaitingOnResultOfChoiceFromServer = false;
            PickNewCharacterMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
        }
        // The respawn result becomes this ability's outcome.
        return this.Helper_PutAtRespawnPoint( chosen, Result );
    }
}
