using UnityEngine;

/// <summary>
/// The underlying type is byte, so every value must fit in 0 to 255. A value is presumably sent as
/// one byte, so renumbering breaks peers that still use the old numbers.
/// </summary>
public enum NetworkMessageType : byte {
  //0, just leave as unknown
  None=0,
  //1, player name check by some request from the client at the start (later. now they just enter in their name which is presumed valid)
  C_LobbyPlayerNameCheck=1,
  //2, lobby player connecting to the server is saying "yo, it's me, I'm connecting".
  S_LobbyPlayerConnecting=2,
  //3, the client needs a player number assigned, and given back the LobbyPlayerConnectInit by the server once gotten
  C_LobbyPlayerNumberAssigned=3,

  //4, the client is notifying the server that the game is already full(possibly because they just connected in the time it took
  //for the server to receive the sent player number
  C_LobbyGameIsFull=4,
  S_LobbyPlayerInit=5,//[OLD]MsgType.LobbyPlayerConnectInit. info regarding the player's own player number, UID, and client ID,
  //and also the client version check bool
  C_LobbyPlayerUpdate=6,//[OLD]MsgType.LobbyPlayerUpdate. the player is updating info, information is applied to the corresponding player data
  S_LobbyPlayerUpdate=7,//[OLD]MsgType.LobbyPlayerUpdateBroadcast. info regarding another player number, uid, team
  C_LobbyMapUpdate=8,//[OLD]MsgType.LobbyMapUpdate. map seed and map type(eg how large the map is, how many powers). can also
  //be used to update if the host clicks the "random map seed" button
  S_LobbyChatMessage=9,//[OLD]MsgType.LobbyChatMessage. a chat message sent on the lobby screen
  C_LobbyChatMessage=10,//[OLD]MsgType.LobbyChatMessageClientToServer. a chat message sent on the lobby screen
  /// <summary>
  /// The version check rides on the connecting message. It is not sent from component start-up, as
  /// the note below explains.
  /// </summary>
  C_LobbyVersionCheck=11,//[OLD]MsgType.LobbyVersionCheck. the client tells its game version to the server,
  //and has the version(OR NOT) set in LobbyClientData. NOTE: this used to use a method called on start by the client
  //which sent the version number reliably to the server. Unfortunately, this often stopped working for no apparent reason
  //on the final build(including failing to work at all). When this failure happened I tried everything from using
  //SendCommand instead of SendCommandBatched to using longer waits between starting the main menu scene and calling
  //ComponentInitWork replacement(done in Update, checked off by a bool value instead of getting added to the system node),
  //but nothing worked except using the current method, wherein the version check is tacked onto the lobby player connecting message.
  //I did manage to get .1f working reliably for the old version of the component initializer(ie it worked on the final build exe),
  //but I chose not to use that since I could not replicate the failure on the local Unity Editor, thus cannot test anything.
  //OVERALL, DO NOT use Start or Awake or Init in a component to send a message to the server, as they aren't guaranteed
  //to work. USE Update with a done state once the message is sent.
  
  
  S_LobbyQueryAllPlanetControl=12,//[OLD]MsgType.ServerPlanetControlGlobalNumberQuery. query all the planet controllers
  //on the server so they can be sent to all clients on the next pre-game data sync
  C_BeginGameFromLobby=13,//[OLD]MsgType.LobbyBeginGameFromLobby. host player sends this to the server, the server starts
  //generating the worldwide data and then syncs it out to each of the players
  C_LobbyPlanetControlChange=14,//[OLD]MsgType.LobbyPlanetControlChange. tell the server to change the planetcontroller
  //numbers and let it echo back so that all clients know the new value
  S_PlanetControlChangeRequest=15,//[OLD]MsgType.ServerPlanetControl= only called when someone claims to be a controller and the planetcrystal for that player number is zeroed out(done serverside)
  /// <summary>
  /// The receiving client drops to the main menu with an error dialog.
  /// </summary>
  C_ForceDisconnect=16,//[OLD]MsgType.DisconnectForce. disconnect, error dialog saying "the server kicked you" and sending you back to the main menu
  C_ReconnectPlayer=17,//[OLD]MsgType.Reconnect. when in-game and the lobby player data was already ready and waiting for your ip(ie you disconnected and had to reconnect, the server sends you all your saved data)
  /// <summary>
  /// Entries marked as deprecated keep their numbers, so the remaining values do not shift.
  /// </summary>
  S_RequestFullSync=18,//[OLD]Deprecated by post-socket-change model. tell the client to go ahead and do the pre-game sync
  C_ClearEntireGame=19,//[OLD]Deprecated by post-socket-change model. tell the client to release all objects and players in preparation for a pre-game sync
  C_SyncPlanet=20,//[OLD]Deprecated by post-socket-change model. tell the client to fill out a planet
  C_SyncForegroundObjects=21,//[OLD]Deprecated by post-socket-change model. tell the client to fill out an entity used during pre-game sync
  C_SyncPlayer=22,//[OLD]Deprecated by post-socket-change model. tell the client to fill out a player data object that is either corresponding to a lobby player or a randomly generated npc
  C_SyncComplete=23,//[OLD]Deprecated by post-socket-change model. tell the client that the sync is all done and the application is ready to load and begin(switch scene).
  S_RememberPlayerConnection=24,//[OLD]MsgType.LobbyPlayerConnectingActualPlayer. Somebody is rejoining the game with their old player number, it has been
  //identified and stored, and will be used to remind them which game they are in(if the lobby is empty).
  C_TurnTimer=25,//[OLD]MsgType.GameTurnTimer. tell all players what turn it is, give them info about when the next turn begins, etc.
  S_TurnStarting=26,//[OLD]Deprecated by post-socket-change model. tells whether the player is the active turn or inactive turn, and checks if the whole server is ready to begin the turn
  C_LobbyReadinessUpdate=27,//[OLD]MsgType.LobbyReadinessChangeClientToServer. tell the server whether the player is ready or not
  S_LobbyReadinessUpdate=28,//[OLD]MsgType.LobbyReadinessChangeFromServerToClients. tell the players whether other players are ready or not
  S_ReportPause=29,//[OLD]MsgType.GamePauseRequest. clicked pause on menu, tell the player this player is who is attempting to pause to show a notice
  C_ReportPause=30,//[OLD]MsgType.GamePauseAction. someone has clicked pause in the game menu and the server is telling the client to do it
  S_ChatMessage=31,//[OLD]MsgType.ChatMessage. A text chat message, either from a player or the special player called Server; displayed in chat box
  C_ChatMessage=32,//[OLD]MsgType.ChatMessage. ALSO a text chat message, from the client to the server, not displayed anywhere - broadcast back to everyone though
  C_LobbyGameOptionsUpdate=33,//[OLD]MsgType.SettingChange. tell the server to update the lobby data object and propagate that out to the other lobby players
  C_FullSync=34,//[OLD]Deprecated by post-socket-change model. performs a full sync, so the server is telling the client to clear all objects and players and prepare to receive resync information
  S_RequestSpeedChange=35,//[OLD]MsgType.PlayerTurnExtend. adds to the player's turn portion of game turn speed (player controlled, for slowing down or receiving limited game extensions
  /// <summary>
  /// This value is held as a placeholder so the numbers after it stay fixed.
  /// </summary>
  C_Unused=36,
  C_PingResponse=37,//[OLD]MsgType.Ping. the server sends out a ping message, asking all clients to return it to them so they can determine the latency
  C_PreSync=38,//[OLD]Deprecated by post-socket-change model. server is about to tell this client to prepare for pregame data sync, so do whatever you need to do to free RAM or whatever
  /// <summary>
  /// The numbering skips from 38 to 40. A new member needs a number that no existing member already
  /// uses.
  /// </summary>
  C_GameBeingGeneratedByHost=40,//[OLD]Deprecated by post-socket-change model. Update the load progress on the main loading bar
  S_LoadProgress=41,
  C_LoadProgress=42,//[OLD]Deprecated by post-socket-change model. Update the load progress on the main server's loading bar
  C_SyncLegacyJournalEntry=43,//[OLD]Deprecated by post-socket-change model. Sync out the values in the constant/permanent collection for this player
  C_SyncOptions=44,//[OLD]Deprecated by post-socket-change model. Sync out the values in the options/preferences collection for this player
  /// <summary>
  /// This is always sent together with the server's lobby readiness change.
  /// </summary>
  S_LobbyQueryAllData=45,//[OLD]query all lobby data on the server so it can be resent out to all of the players. Always done the same as (server) LobbyReadinessChange
  C_SyncJournalEntry=46,//[OLD]Deprecated by post-socket-change model. Sync out the values in the current journal and value time series for this player
  C_SyncGalaxyWideStateVariables=47,//[OLD]sync out GameStateCollectorData that has to do with galaxy wide state change things, like the time of day, the turn number, etc.
  C_RequestCredentials=48,//[OLD]Deprecated by post-socket-change model. tells the player to generate their credentials, so they need to numeric and text login code and send them to the server
  S_SendCredentials=49,
  /// <summary>
  /// New connections receive the world data so they can use the macrogame state.
  /// </summary>
  C_SendWorldData=50,//Send the world data out to the new connections so they can access the macrogame data
  /// <summary>
  /// Ability use goes as a request to the server, and the result comes back as a notification. The
  /// same pattern is used for inventory actions.
  /// </summary>
  S_RequestAbilityUse=51, C_NotifyOfAbilityUse=52, C_SendEntityUpdates=53,
  S_RequestInventoryAction=54,C_NotifyOfInventoryAction=55,
  C_NotifyOfNewPlayerAccount=56,
  //notifies of a new local player account that the server needs to set up its entity for.
  C_NotifyOfPlayerAccountTakingControlOfBrandNewEntity=57,
  /// <summary>
  /// Each refusal reason below has its own type, so the client can tell why a login was rejected.
  /// </summary>
  C_NotifyOfRefusedLoginDueToPlayerAccountAlreadyInUse=58,
  S_SendUpdateOnLocalClientPlayerEntity=59,
  C_NotifyOfRefusedLoginDueToVersionMismatch=60,
  C_NotifyOfRefusedLoginDueToLackOfRoom=61,
  C_NotifyOfAdminKick=62,
  C_NotifyOfRefusedLoginDueToBan=63,
  C_NotifyOfRefusedLoginDueToTrialPlayer=64,
  C_NotifyOfServerHadFatalError=65,
  C_ReceiveRequestForCustomerID=66,
  /// <summary>
  /// The trailing comma is legal in C#. A new member can be added after it without editing this
  /// line.
  /// </summary>
  S_ReceiveCustomerID=67
  ,
}
