/*
 * Runs the client side of a multiplayer session by handling each message the server sends. Each
 * message is GZip-decompressed when it is not empty, then switched on its type to handle the login
 * handshake, login refusals, the initial world load, entity and ability sync, pause, chat and
 * server-error notices. Most handlers read or write through a shared temporary serialization
 * buffer that is acquired and then released in a finally block. Login refusals and admin kicks
 * drop the process back to single-player and shut the network client down. Any exception inside a
 * handler is written to an error file instead of escaping. Chat text passes through two
 * AddIngameChatMessageRaw overloads: the first reads the sender and text, and the second formats a
 * timestamped line that stays on screen for 30 seconds.
 */
using System.Collections.Generic;
using System;
using db = UnityEngine.Debug;
using UnityEngine;
using System.IO;
using Ionic.Zip;


public partial class Game
{
    #region Multiplayer
    /// <summary>
    /// Entry point for every server-to-client message; the type picks the handler and Message
    /// carries that handler's payload.
    /// </summary>
    public void ClientReceivingData( NetworkMessageType Type, string Message )
    {
        // An empty message skips decompression, so payload-less notices such as a ping response
        // still reach their case; every other payload is expected to be GZip-compressed text.
        if ( Message != "" )
            Message = Compressor.DecompressStringGZip( Message, true );
        // Anything a handler throws, including a malformed payload or a failed lookup, is caught
        // below and logged with the type and raw message to ClientReceivingData.txt, so one bad
        // message does not abort the receive loop.
        try
        {
            switch ( Type )
            {
                case NetworkMessageType.C_ReceiveRequestForCustomerID:
                {
                    // The server's request for a customer ID is the first step of the handshake,
                    // so the process switches into client mode and clears the disconnected flag
                    // before replying.
                    Game.Instance.SetProcessMode( ProcessMode.MultiplayerClient );
                    DisconnectedFromServer = false;
                    string output;
                    // The buffer is a shared temporary one, so the string is captured inside the
                    // try and the release sits in finally, which runs even if serialization
                    // throws.
                    ZenmevelSerializationBuffer serializer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
                    try
                    {
                        // Field order here (customer ID, then version, then developer flag) is the
                        // order the server's S_ReceiveCustomerID handler must read them in.
                        serializer.Add( Instance.LocalCustomerID );
                        serializer.AddDelimiterAnd( GameVersion );
                        serializer.AddDelimiterAnd( IsDeveloperMode );
                        output = serializer.ToString();
                    }
                    finally
                    {
                        ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
                    }
                    NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_ReceiveCustomerID, output );
                    break;
                }
                case NetworkMessageType.C_RequestCredentials:
                {
                    // Payload layout: an Int32 count, then that many pairs of Int32 customer ID
                    // and string username. PrimaryUsername starts with ID -1 to mean no match has
                    // been found yet.
                    List<Pair<int, string>> PreviousUsernames = new List<Pair<int, string>>();
                    Pair<int, string> PrimaryUsername = Pair<int, string>.Create( -1, "" );
                    ZenmevelDeserializationBuffer deserializer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                    try
                    {
                        deserializer.ClearAndSwitchTo( Message );
                        int count = deserializer.ReadInt32();
                        for ( int i = 0; i < count; i++ )
                        {
                            Pair<int, string> nextPair = Pair<int, string>.Create( deserializer.ReadInt32(), deserializer.ReadString() );
                            PreviousUsernames.Add( nextPair );
                            // A pair counts as the primary one only when both its ID equals the
                            // local customer ID and its name equals the username currently in use.
                            // If several pairs match, the last one wins.
                            if ( nextPair.LeftItem == Instance.LocalCustomerID && nextPair.RightItem == Instance.GameSettings.UsernameCurrentlyInUse )
                                PrimaryUsername = nextPair;
                        }
                    }
                    finally
                    {
                        ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                    }
                    // A match is sent straight back without user input, except in developer mode,
                    // which always shows the picker. The picker gets the full list and calls
                    // DoActualSendCredentialsToServer with the user's choice.
                    if ( PrimaryUsername.LeftItem != -1 && !Instance.IsDeveloperMode )
                        DoActualSendCredentialsToServer( PrimaryUsername );
                    else
                        ChangeUsernamePopup.Instance.Show( PreviousUsernames, DoActualSendCredentialsToServer, true );
                    break;
                }
                case NetworkMessageType.C_ReconnectPlayer:
                {
                    // The payload is '|'-separated and only the first field, the player number, is
                    // used. A negative number means no reply is sent, and a non-numeric value
                    // throws into the outer catch.
                    string[] Split = Message.Split( '|' );
                    LocalPlayerNumber = Convert.ToInt32( Split[0] );
                    if ( LocalPlayerNumber >= 0 )
                        NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_RememberPlayerConnection, LocalPlayerNumber.ToString() );
                    break;
                }
                // The three refusals share one handler, and the localization key is built from the
                // enum name, e.g. "MessageToShowFor_" + C_NotifyOfRefusedLoginDueToBan.
                case NetworkMessageType.C_NotifyOfRefusedLoginDueToLackOfRoom:
                case NetworkMessageType.C_NotifyOfRefusedLoginDueToBan:
                case NetworkMessageType.C_NotifyOfRefusedLoginDueToTrialPlayer:
                {
                    string Output = Language.Current.GetValue( "MessageToShowFor_" + Type );
                    ZenmevelGUIManager.Instance.AddLocalMessage( Output, ColorMath.LightRed );
                    ConnectionStatusWindow.Instance.SetStatus( Output );

                    // The refusal teardown happens in this order: back to single-player, mark
                    // disconnected, then shut down the client. The same three steps end the other
                    // refusal cases.
                    Game.Instance.SetProcessMode( ProcessMode.SinglePlayer );
                    DisconnectedFromServer = true;
                    NetworkClientWrapper.Instance.ShutDown( false );
                    break;
                }
                case NetworkMessageType.C_NotifyOfAdminKick:
                {
                    // A kick sets the disconnected flag before QuitGameAndTransitionToMainMenu,
                    // which clears the game and shuts down both the client and server wrappers;
                    // the localized notice is queued after that teardown.
                    DisconnectedFromServer = true;
                    QuitGameAndTransitionToMainMenu();

                    string Output = Language.Current.GetValue( "MessageToShowFor_C_NotifyOfAdminKick" );
                    ZenmevelGUIManager.Instance.AddLocalMessage( Output, ColorMath.LightRed );
                    break;
                }
                case NetworkMessageType.C_NotifyOfRefusedLoginDueToPlayerAccountAlreadyInUse:
                {
                    // The payload is passed as the single format argument of the localized text.
                    string Output = string.Format( Language.Current.GetValue( "MessageToShowFor_C_NotifyOfRefusedLoginDueToPlayerAccountAlreadyInUse" ), Message );
                    ZenmevelGUIManager.Instance.AddLocalMessage( Output, ColorMath.LightRed );
                    ConnectionStatusWindow.Instance.SetStatus( Output );

                    Game.Instance.SetProcessMode( ProcessMode.SinglePlayer );
                    DisconnectedFromServer = true;
                    NetworkClientWrapper.Instance.ShutDown( false );
                    break;
                }
                case NetworkMessageType.C_NotifyOfRefusedLoginDueToVersionMismatch:
                {
                    // The payload is "mine,theirs"; a missing part displays as "?.???". For
                    // example, "1.2" gives Mine = "1.2" and Theirs = "?.???".
                    string[] Split = Message.Split( ',' );
                    string Mine = "?.???";
                    if ( Split.Length > 0 )
                        Mine = Split[0];
                    string Theirs = "?.???";
                    if ( Split.Length > 1 )
                        Theirs = Split[1];

                    string Output = string.Format( Language.Current.GetValue( "MessageToShowFor_C_NotifyOfRefusedLoginDueToVersionMismatch" ), Mine, Theirs );
                    ZenmevelGUIManager.Instance.AddLocalMessage( Output, ColorMath.LightRed );
                    ConnectionStatusWindow.Instance.SetStatus( Output );

                    Game.Instance.SetProcessMode( ProcessMode.SinglePlayer );
                    DisconnectedFromServer = true;
                    NetworkClientWrapper.Instance.ShutDown( false );
                    break;
                }
                case NetworkMessageType.C_SendWorldData:
                {
                    // World data is nested: the outer buffer holds one string that is itself
                    // GZip-compressed, and the inner buffer then yields the player number, slot,
                    // focus X, focus Y and the world metadata, in that order.
                    ZenmevelDeserializationBuffer bufferProxy = ZenmevelDeserializationBuffer.Create(Message);
                    string worldSection = bufferProxy.ReadString( );
                    ZenmevelDeserializationBuffer deserializer = ZenmevelDeserializationBuffer.Create( Compressor.DecompressStringGZip( worldSection, false ) );
                    int localPlayerNumber = deserializer.ReadInt32( );
                    int localPlayerSlot = deserializer.ReadInt32();
                    int focusX = deserializer.ReadInt32();
                    int focusY = deserializer.ReadInt32();
                    World.Instance.DeserializeWorldMetadataFrom( deserializer, true );
                    // The local account is looked up by primary ID only after the metadata has
                    // been read into World. If no account matches, the next line throws and the
                    // outer catch logs it.
                    Instance.SetRunStatus( RunStatus.Running );
                    SetLocalPlayerAccount( World.Instance.GetPlayerAccountByPrimaryID( localPlayerNumber ) );
                    Instance.LocalPlayerAccount.SlotOnServer = localPlayerSlot;

                    World.Instance.PerformPostWorldDeserializationDataPatchup();

                    // Cross-chunk effects queued before this load are discarded so they don't play
                    // against the freshly loaded world.
                    if ( Instance.QueuedCrossChunkEffects.Count > 0 )
                        Instance.QueuedCrossChunkEffects.Clear();

                    // A saved position needs both chunk and region IDs other than -1. In that case
                    // a spawn-in-chunk ability aimed at them and at the focus point is queued;
                    // otherwise the exit cross-chunk effect is queued. Both branches cancel all
                    // queued uses first, so this becomes the only pending one.
                    if ( Instance.LocalPlayerAccount.SavedChunkID != -1 && Instance.LocalPlayerAccount.SavedRegionID != -1 )
                    {
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Loading saved chunk: " + Instance.LocalPlayerAccount.SavedChunkID, Verbosity.Silent );
                        QueuedAbilityUse ability = QueuedAbilityUse.Create( Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.SpawnInChunkFromMainMenu ) );
                        ability.TargetChunkID = Instance.LocalPlayerAccount.SavedChunkID;
                        ability.TargetRegionID = Instance.LocalPlayerAccount.SavedRegionID;
                        ability.TargetPoint.X = focusX;
                        ability.TargetPoint.Y = focusY;
                        Instance.CancelAllQueuedAbilityUses();
                        Instance.QueueAbilityUse( ability );
                    }
                    else
                    {
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "No saved chunk to load!", Verbosity.Silent );
                        QueuedAbilityUse ability = QueuedAbilityUse.Create( Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.PlayExitCrossChunkEffectFromMainMenu ) );
                        Instance.CancelAllQueuedAbilityUses();
                        Instance.QueueAbilityUse( ability );
                    }

                    // Distances are only computed when the controlled entity has player-character
                    // subdata, using its world-map location as the origin.
                    if ( Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData != null )
                    {
                        World.Instance.CalculateDistancesFromLocalCharacter( Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.X,
                            Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y, 1 );
                    }

                    // Drawing waits until assets finish loading, and all open windows are hidden
                    // now that the world is in.
                    Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;
                    ZenmevelGUIManager.Instance.HideAllWindows();
                    break;
                }
                case NetworkMessageType.C_NotifyOfNewPlayerAccount:
                {
                    PlayerAccount NewAccount;
                    ZenmevelDeserializationBuffer deserializer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                    try
                    {
                        deserializer.ClearAndSwitchTo( Message );
                        // The new account is appended with no check for an existing entry with the
                        // same ID, so a repeated notice adds a second account.
                        NewAccount = PlayerAccount.DeserializeFrom( deserializer, 148, true, -1 );
                    }
                    finally
                    {
                        ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                    }
                    World.Instance.AllPlayerAccounts.Add( NewAccount );
                    break;
                }
                case NetworkMessageType.C_NotifyOfPlayerAccountTakingControlOfBrandNewEntity:
                {
                    int playerAccountID;
                    GameEntity newEntity;
                    ZenmevelPoint unusedPoint;
                    ZenmevelDeserializationBuffer deserializer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                    try
                    {
                        deserializer.ClearAndSwitchTo( Message );
                        // Payload layout: the Int32 account ID, then the serialized entity.
                        playerAccountID = deserializer.ReadInt32();
                        newEntity = GameEntity.DeserializeFrom( deserializer, null, true, out unusedPoint, -1 );//we're going to have to hope that it goes into the right chunk
                    }
                    finally
                    {
                        ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                    }
                    // If the account is unknown, the entity has still been deserialized but is not
                    // attached to anything; only a debug line records it.
                    PlayerAccount accountInQuestion = World.Instance.GetPlayerAccountByPrimaryID( playerAccountID );
                    if ( accountInQuestion != null )
                        accountInQuestion.SetCurrentlyControlledEntity( newEntity );
                    else
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "ClientReceivingData:C_NotifyOfPlayerAccountTakingControlOfBrandNewEntity: Player Account ID " +
                            playerAccountID + " is not known to this client", Verbosity.Displayed );
                    break;
                }
                case NetworkMessageType.C_SendEntityUpdates:
                {
                    // Updates are only applied in multiplayer while the local player controls an
                    // entity that is in a chunk; otherwise the whole message is ignored without
                    // being read.
                    if ( ProcessMode != ProcessMode.SinglePlayer && LocalPlayerAccount.CurrentlyControlledEntity != null )
                    {
                        Chunk chunk = Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
                        if ( chunk != null )
                        {
                            ZenmevelDeserializationBuffer deserializer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                            try
                            {
                                deserializer.ClearAndSwitchTo( Message );
                                int Count = deserializer.ReadInt32();
                                // The counter grows by the number of entries announced, whether or
                                // not a matching entity is found below.
                                NumberEntityUpdatesInMultiplayer += Count;
                                for ( int i = 0; i < Count; i++ )
                                {
                                    // Each entry starts with Int64 ID, Int32 update type, bool
                                    // facing, Int32 old X and Y, float turret rotation and Int32
                                    // stance; type-specific fields follow.
                                    long theID = deserializer.ReadInt64();
                                    EntityUpdateType type = (EntityUpdateType)deserializer.ReadInt32();
                                    // A true bool means facing east, false means facing west (as the sender writes it).
                                    ActorFacingDirection facing = ( deserializer.ReadBool() ? ActorFacingDirection.East : ActorFacingDirection.West );
                                    int oldX = deserializer.ReadInt32();
                                    int oldY = deserializer.ReadInt32();
                                    float previousShooterTurretRotationDegrees = deserializer.ReadFloat();
                                    ActorImageStance stance = (ActorImageStance)deserializer.ReadInt32();
                                    // These defaults stand in for fields that the update type does
                                    // not carry, and they are passed on unchanged for those types.
                                    int currentAIBehaviorIndex = -1;
                                    int oldRotationDegrees = 0; 
                                    int previousTargetID = 0;
                                    WallCrawlerFacing wallCrawlerFacing = WallCrawlerFacing.None;
                                    FourDirection wallCrawlerBaseDirection = FourDirection.Length;

                                    // Trailing fields by type: NormalActor reads a behavior index;
                                    // Player reads a target ID; RotationalEnemy reads behavior,
                                    // rotation and target; WallCrawler reads behavior, crawler
                                    // facing and base direction. An unknown type is logged and
                                    // reads nothing more, so the next entry starts right after the
                                    // stance.
                                    switch (type)
                                    {
                                        case EntityUpdateType.NormalActor:
                                            currentAIBehaviorIndex = deserializer.ReadInt32( );
                                            break;
                                        case EntityUpdateType.Player:
                                            previousTargetID = deserializer.ReadInt32();
                                            break;
                                        case EntityUpdateType.RotationalEnemy:
                                            currentAIBehaviorIndex = deserializer.ReadInt32();
                                            oldRotationDegrees = deserializer.ReadInt32( );
                                            previousTargetID = deserializer.ReadInt32( );
                                            break;
                                        case EntityUpdateType.WallCrawler:
                                            currentAIBehaviorIndex = deserializer.ReadInt32();
                                            wallCrawlerFacing = (WallCrawlerFacing) deserializer.ReadInt32();
                                            wallCrawlerBaseDirection = (FourDirection) deserializer.ReadInt32();
                                            break;
                                        default:
                                            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Unknown updateType " + type, Verbosity.Displayed );
                                            break;
                                    }

                                    // Entities are only looked up in the local player's current
                                    // chunk. Entries for entities not found there are skipped, and
                                    // because their fields were already read, the stream stays
                                    // aligned for the next entry.
                                    GameEntity entity = chunk.GetEntityByPrimaryKeyID( theID );
                                    if ( entity != null )
                                    {
                                        if ( entity.ActorInstanceSubData == null )
                                            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Tried to send an actor movement command to " + entity.TypeData.FinalType + "!", Verbosity.Displayed );
                                        else
                                        {
                                            // Facing and AI behavior are set before the smooth
                                            // correction starts, and the wall-crawler base
                                            // direction is set after it.
                                            entity.ActorInstanceSubData.TimeSinceLastFacingChange = 1000;
                                            entity.ActorInstanceSubData.SetFacing( facing, true );
                                            entity.SetCurrentAIBehaviorFromIndex( currentAIBehaviorIndex );
                                            entity.BeginSmoothUpdateToLocationCorrectionFromNetwork( oldX, oldY, oldRotationDegrees, previousTargetID, previousShooterTurretRotationDegrees, wallCrawlerFacing, stance );
                                            entity.ActorInstanceSubData.WallCrawlerBaseDirection = wallCrawlerBaseDirection;
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                            }
                        }
                    }
                    break;
                }
                case NetworkMessageType.C_NotifyOfAbilityUse:
                {
                    QueuedAbilityUse useToQueue;
                    ZenmevelDeserializationBuffer deserializer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                    try
                    {
                        deserializer.ClearAndSwitchTo( Message );
                        useToQueue = QueuedAbilityUse.DeserializeFrom( deserializer );
                    }
                    finally
                    {
                        ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                    }
                    // A use that fails to deserialize ends handling without queueing anything.
                    if ( useToQueue == null )
                        break;

                    // The use is marked as already processed and counted before it is queued.
                    useToQueue.HasAlreadyBeenProcessed = true;
                    NumberAbilityUsesInMultiplayer++;
                    Chunk ExecutionChunk = null;
                    if ( useToQueue.ExecutionContextChunkID >= 0 &&
                        useToQueue.ExecutionContextRegionID >= 0 )
                    {
                        ExecutionChunk = World.Instance.GetChunkByPrimaryKeyID( useToQueue.ExecutionContextChunkID, useToQueue.ExecutionContextRegionID, true );
                    }
                    // When the server echoes a use by the local player's own entity during play,
                    // and that ability can queue a chunk switch, the client stops waiting for its
                    // transition reply.
                    if ( ProcessMode == ProcessMode.MultiplayerClient && RunStatus != RunStatus.GameStart && useToQueue.UsingEntityID == LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID )
                    {
                        if ( useToQueue.Ability.GetEffectiveTypeData().CanQueueProcessChunkSwitchAbilityUse )
                        {
                            IsClientWaitingForResponseToSentChunkTransitionQueueingAbilityMessage = false;
                        }
                    }
                    
                    QueueAbilityUse( useToQueue );
                    // For uses this player sent, every pending entry with the same MessageID is
                    // removed; i-- keeps the loop from skipping the element that shifts into slot
                    // i after RemoveAt.
                    if ( ProcessMode == ProcessMode.MultiplayerClient && LocalPlayerAccount.PlayerPrimaryKeyID == useToQueue.SendingPlayerAccountID )
                    {
                        for ( int i = 0; i < queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.Count; i++ )
                        {
                            if ( queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse[i].MessageID == useToQueue.MessageID )
                            {
                                queuedAbilityUsesThisProcessHasSentAndIsWaitingOnResponse.RemoveAt( i );
                                i--;
                            }
                        }
                    }
                    break;
                }
                case NetworkMessageType.C_ReportPause:
                {
                    // "1" means the server is pausing; any other payload resumes the game by
                    // setting it to Running.
                    if ( Message == "1" )
                        this.IsPausing = true;
                    else
                        SetRunStatus( RunStatus.Running );
                    break;
                }
                // A ping response needs no handling beyond arriving.
                case NetworkMessageType.C_PingResponse:
                    break;
                case NetworkMessageType.C_ChatMessage:
                {
                    ZenmevelDeserializationBuffer deserializer = ZenmevelDeserializationBuffer.AcquireTemporaryBuffer();
                    try
                    {
                        deserializer.ClearAndSwitchTo( Message );
                        AddIngameChatMessageRaw( deserializer );
                    }
                    finally
                    {
                        ZenmevelDeserializationBuffer.ReleaseTemporaryBuffer();
                    }
                    break;
                }
                case NetworkMessageType.C_NotifyOfServerHadFatalError:
                {
                    Instance.HasLoggedServerUnhandledException = true;
                    break;
                }
                // Inventory actions have no client handler and are logged to the error file like
                // any unknown type.
                case NetworkMessageType.C_NotifyOfInventoryAction:
                default:
                {
                    Configuration.WriteToErrorFile( "ClientReceivingData.txt", "Unknown client message type", Type + "|" + Message );
                    break;
                }
            }
        }
        catch ( Exception e )
        {
            Configuration.WriteToErrorFile( "ClientReceivingData.txt", "Client Receiving Data:" + Type, Message + "\n\n" + e.ToString() );
        }
    }

    /// <summary>
    /// Used both for the automatic reply and as the username picker's callback. A pair carrying the
    /// local customer ID also becomes the username in use. The ID and then the name are sent as
    /// S_SendCredentials, and the method always returns true.
    /// </summary>
    private static bool DoActualSendCredentialsToServer( Pair<int, string> IDUsernamePair )
    {
        string Output;
        ZenmevelSerializationBuffer serializer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
        try
        {
            if ( IDUsernamePair.LeftItem == Instance.LocalCustomerID )
                Instance.GameSettings.UsernameCurrentlyInUse = IDUsernamePair.RightItem;
            serializer.Add( IDUsernamePair.LeftItem );
            serializer.AddDelimiterAnd( IDUsernamePair.RightItem );//this will just be UsernameCurrentlyInUse
            Output = serializer.ToString();
        }
        finally
        {
            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
        }
        NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_SendCredentials, Output );
        return true;
    }

    /// <summary>
    /// Tears the session down in this order: clear game state, return to GameStart, drop client
    /// mode back to single-player, draw the main menu next GUI frame, then shut down both the
    /// client and server network wrappers.
    /// </summary>
    public static void QuitGameAndTransitionToMainMenu()
    {
        Instance.ClearAllTraceOfExistingGame();
        Instance.SetRunStatus( RunStatus.GameStart );
        if ( Instance.ProcessMode == ProcessMode.MultiplayerClient )
            Instance.SetProcessMode( ProcessMode.SinglePlayer );
        MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        NetworkClientWrapper.Instance.ShutDown( false );
        NetworkServerWrapper.Instance.ShutDown( false );
    }

    public void AddIngameChatMessageRaw( ZenmevelDeserializationBuffer InputBuffer )
    {
        // The chat payload is an Int32 sender account ID followed by the message text.
        int FromPlayerAccountID = InputBuffer.ReadInt32();
        string ChatMessage = InputBuffer.ReadString();
        AddIngameChatMessageRaw( FromPlayerAccountID, ChatMessage );
    }
    private void AddIngameChatMessageRaw( int FromPlayerAccountID, string ChatMessage )
    {
        // Chat that arrives before a renderer exists, or while at GameStart, is dropped rather
        // than queued.
        if ( renderer == null || RunStatus == RunStatus.GameStart )
            return; //game not ready yet!
        PlayerAccount FromPlayerAccount = World.Instance.GetPlayerAccountByPrimaryID( FromPlayerAccountID );
        string PlayerTitle;
        // Sender ID -57 is shown with the localized ServerConsole title, an ID with no known
        // account shows as "?", and any other sender uses the account's display name.
        if ( FromPlayerAccountID == -57 )
            PlayerTitle = Language.Current.GetValue( "ServerConsole" );
        else if ( FromPlayerAccount == null )
            PlayerTitle = "?";
        else
            PlayerTitle = FromPlayerAccount.GetNameForShowingToOtherPlayers();
        
        // Color tags give a grey timestamp, a green sender and white text, for example
        // "[#999999]<time> [#26ff26]Name: [#ffffff]hi".
        string Message = "[#999999]" + Configuration.ToTimeWithSecondsString( DateTime.Now ) + " [#26ff26]" + PlayerTitle + ": [#ffffff]" + ChatMessage;
        TextLine asTextLine = new TextLine( Message, BitmapFontType.CasinoHandwriting, 13f, ColorMath.White );
        asTextLine.IsDisplayUntilSet = true;
        // The line is shown for 30 seconds from the moment it is added.
        asTextLine.DisplayUntil = DateTime.Now.AddSeconds( 30.0f );
        ZenmevelGUIManager.Instance.AddLocalMessage( asTextLine );
    }
    #endregion Multiplayer
}
