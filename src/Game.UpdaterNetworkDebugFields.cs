using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public partial class Game {
    #region Networking
    public bool DisconnectedFromServer = false;
    /// <summary>
    /// A client on the world map tells the server it is still there every few seconds.
    /// </summary>
    public float SecondsSinceThisClientHasSentHeartbeatMessageToServerWhileOnWorldMap = 0f;
    public bool HasLoggedServerUnhandledException = false;
    public bool NetworkOutputOn = false;
    /// <summary>
    /// The name the update server knows this game by.
    /// </summary>
    public string GameNameForNetwork = "Game";
    #endregion

    #region Updater
    public readonly List<VersionData> OfficialUpdates = new List<VersionData>();
    public readonly List<VersionData> BetaUpdates = new List<VersionData>();
    public readonly List<VersionData> UpdatesToDownload = new List<VersionData>();
    public readonly List<VersionData> DownloadedUpdates = new List<VersionData>();
    /// <summary>
    /// The update being downloaded; null when none is.
    /// </summary>
    public UnityWebRequest UpdateWWW = null;
    public int UpdateCurrentVersion = 0;
    public string UpdaterFile = "";
    public string UpdaterArguments = "";
    public bool UpdaterNoShell = false;
    public string UpdateCacheFolder = "";
    public bool HasCanceledUpdate = false;
    private bool isCheckingForUpdate = false;
    private bool hasExternalBeenRun = false;
    public bool NewerStuffExists = false;
    public bool HasDownloadedRunStatusYet = false;
    public int MaxModTextSizeToKeep = 0;
    public readonly List<ScenarioMetadata> RelatedGameActsOnly = new List<ScenarioMetadata>();
    public readonly Dictionary<string, int> OnlyLoadedDLCInTheList = new Dictionary<string, int>();
    /// <summary>
    /// Update files on the server are named after this key and the platform.
    /// </summary>
    public string GameVersionKeyString = "Game";

    public string ArgPlatformString {
        get { return "ArgPlatform=" + Application.platform.ToString(); }
    }
    public string ArgVersionString {
        get { return "ArgVersion=" + GameVersion; }
    }

    /// <summary>
    /// The server part of the updates address in the settings: scheme, host and port.
    /// </summary>
    public string ZenmevelClubURLBase {
        get {
            Uri updates;
            if ( GameSettings == null || !Uri.TryCreate( GameSettings.UpdatesURL, UriKind.Absolute, out updates ) )
                return "";
            return updates.GetLeftPart( UriPartial.Authority ) + "/";
        }
    }
    #endregion

    #region Debug and errors
    public bool DebugOutputOn = false;
    public bool DebugShowCollisionBoxes = false;
    public bool DebugShowBaseTileLayerInfo = false;
    public bool DebugShowCTLTileLayerInfo = false;
    public bool DebugHideGhost = false;
    public string DebugText = "";
    public bool HasLoggedUnhandledException = false;
    #endregion
}
