using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Game {
    #region Cross-chunk effects
    /// <summary>
    /// Fades between chunks, played strictly in order from the head.
    /// </summary>
    public readonly List<CrossChunkEffect> QueuedCrossChunkEffects = new List<CrossChunkEffect>();
    private bool hasUpdatedCrossChunkEffects = false;

    public void AddQueuedCrossChunkEffect( CrossChunkEffect Effect ) {
        QueuedCrossChunkEffects.Add( Effect );
    }

    /// <summary>
    /// True while the effect at the head of the queue is fading out of a chunk.
    /// </summary>
    public bool IsCrossChunkEffectExit {
        get { return QueuedCrossChunkEffects.Count > 0 && QueuedCrossChunkEffects[0].IsFadingOut; }
    }
    #endregion

    #region HUD text and text interjections
    public readonly List<NonSimFloatingText> HUDNonSimFloatingTexts = new List<NonSimFloatingText>();
    private readonly ZenmevelCharacterDoubleBuffer textInterjectionBuffer = new ZenmevelCharacterDoubleBuffer();
    /// <summary>
    /// How far the typewriter has got into the current page, in characters (fractional between
    /// frames).
    /// </summary>
    public float TextInterjectionCharactersToShow = 0f;
    public bool TextInterjectionHaveReachedEndOfCurrentPage = false;

    /// <summary>
    /// Not while a cutscene plays, a chunk fade runs or the screen waits for its images.
    /// </summary>
    private bool GetAreTextInterjectionsAllowedToDrawRightNow() {
        if ( Cutscene.CurrentScene != null )
            return false;
        if ( QueuedCrossChunkEffects.Count > 0 )
            return false;
        return !WaitUntilAllAssetsAreLoadedBeforeTryingToDraw;
    }
    #endregion

    #region Popups and news
    public void ShowPopup( string Caption, string Content ) {
        Popup.Instance.Show( Caption, Content, false, OptOutType.None );
    }

    /// <summary>
    /// A message from the program itself (updater, connection), not from the game world.
    /// </summary>
    public void ShowInternalPopup( string Caption, string Content ) {
        Popup.Instance.Show( Caption, Content, false, OptOutType.None );
    }

    /// <summary>
    /// A popup that does not hold up whatever is running; it only informs.
    /// </summary>
    public void ShowModelessPopup( string Caption, string Content ) {
        Popup.Instance.Show( Caption, Content, false, OptOutType.None );
    }

    private readonly Queue<KeyValuePair<string, ZenmevelButtonClickDelegate>> nonBlockingPopups = new Queue<KeyValuePair<string, ZenmevelButtonClickDelegate>>();

    /// <summary>
    /// Shown once no other popup is on screen.
    /// </summary>
    public void QueueNonBlockingPopup( string Content, ZenmevelButtonClickDelegate OkClickedDelegate ) {
        nonBlockingPopups.Enqueue( new KeyValuePair<string, ZenmevelButtonClickDelegate>( Content, OkClickedDelegate ) );
    }

    private void ShowNextNonBlockingPopupIfFree() {
        if ( nonBlockingPopups.Count == 0 || Popup.Instance.ShouldBeDrawnNextGUIFrame )
            return;
        KeyValuePair<string, ZenmevelButtonClickDelegate> next = nonBlockingPopups.Dequeue();
        Popup.Instance.Show( "", next.Key, false, OptOutType.None, next.Value );
    }

    /// <summary>
    /// The news the update server sends for the main menu.
    /// </summary>
    public readonly MainMenuNewsData MainMenuNews = new MainMenuNewsData();
    public string GuiHeader = "";
    public string GuiPoster = "";

    /// <summary>
    /// True when the news line shown so far gives way to a different one.
    /// </summary>
    private bool new_news_GUI_is_blanking( string ShownText, string NewText ) {
        return ( ShownText ?? "" ) != ( NewText ?? "" );
    }
    #endregion

    #region Chat
    /// <summary>
    /// The sender is the server console on a dedicated server, else the local player.
    /// </summary>
    public void ComposeAndSendIngameChat( string Text ) {
        ZenmevelSerializationBuffer buffer = ZenmevelSerializationBuffer.AcquireTemporaryBuffer();
        try {
            if ( ProcessMode == ProcessMode.MultiplayerServer || LocalPlayerAccount == null )
                buffer.Add( -57 );
            else
                buffer.Add( LocalPlayerAccount.PlayerPrimaryKeyID );
            buffer.AddDelimiterAnd( Text );
            SendIngameChat( buffer );
        } finally {
            ZenmevelSerializationBuffer.ReleaseTemporaryBuffer();
        }
    }

    /// <summary>
    /// The buffer holds the sender's account ID and the text. A client hands it to the server; the
    /// server passes it to every player; every process but a client shows it at once.
    /// </summary>
    public void SendIngameChat( ZenmevelSerializationBuffer Buffer ) {
        switch ( ProcessMode ) {
            case ProcessMode.MultiplayerClient:
                NetworkClientWrapper.Instance.SendMessageToServer( NetworkMessageType.S_ChatMessage, Buffer.ToString() );
                return;
            case ProcessMode.MultiplayerServer:
                World.Instance.ServerOnlySendToAllPlayers( NetworkMessageType.C_ChatMessage, Buffer );
                break;
        }
        AddIngameChatMessageRaw( ZenmevelDeserializationBuffer.Create( Buffer.ToString() ) );
    }
    #endregion

    #region Audio
    public GameMusic currentMusic = null;
    public MusicTypeData currentMusicTypeData = null;
    /// <summary>
    /// The ambient loop of the current weather; weather brings none at present.
    /// </summary>
    public GameMusic currentAmbientTrack = null;
    public bool WasMusicJustEnabled = false;
    private readonly Dictionary<string, RefPair<AudioClip, DateTime>> InstantSounds = new Dictionary<string, RefPair<AudioClip, DateTime>>();
    /// <summary>
    /// Pooled copies of the scene's audio object; a sound plays on the first one not playing.
    /// </summary>
    public readonly GameObject[] soundObjs = new GameObject[16];
    /// <summary>
    /// The audio objects the music tracks made.
    /// </summary>
    public readonly List<GameObject> audioObjects = new List<GameObject>();
    #endregion
}
