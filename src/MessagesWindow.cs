/*
 * Builds the short list of status lines shown in the top-right message log each GUI frame, and
 * sizes the window to fit them. PerformPreGUILogic clears the shared messageTextLines list and
 * appends lines in a fixed order: trial, error, missing-image, latency, tutorial, pause, FPS and
 * alert lines, then the GUI manager's local messages. It also decides whether the window is drawn
 * at all. SubclassPreRender reads that same list to size the header and button set, and then hands
 * the list to the button set. Most lines are static TextLine objects built the first time they are
 * needed and reused across frames, so usually only their drawn text changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MessagesWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Sole instance of the window; the constructor is private, so every caller goes through this
    /// field.
    /// </summary>
    public static MessagesWindow Instance = new MessagesWindow();

    private ZenmevelLabel header = null;
    private static TextLine errorLine;
    private static TextLine serverErrorLine;
    private static TextLine missingImagesLine1;
    private static TextLine missingImagesLine2;
    private static TextLine latencySimLine;
    private static TextLine pausedAllPlayersChunkLine;
    private static TextLine tutorialLine1;
    private static TextLine tutorialLine2;
    private static TextLine pausedThisPlayerLine;
    private static TextLine missionAlertLine;
    private static TextLine fpsDisplayLine;
    private static TextLine remainingTimeToPlayLine;
    private static TextLine trialExpiredLine;
    /// <summary>
    /// Count that missingImagesLine1 was last built with, so that line is rebuilt only when the
    /// number of missing images changes.
    /// </summary>
    private static int lastNumberOfMissingImages = 0;
    private ZenmevelButtonTextlineSet buttonSet = null;
    /// <summary>
    /// Rebuilt from scratch in every PerformPreGUILogic and read by SubclassPreRender; because it
    /// is static, it is also cleared when a new game starts.
    /// </summary>
    private static readonly List<TextLine> messageTextLines = new List<TextLine>();

    private MessagesWindow() : base()
    {
        // These flags make the window a non-interactive overlay: it cannot be dragged, takes no
        // mouse input, is not auto-closed, and is drawn even while an interrupt window is open.
        IsPaletteStyleWindow = true;
        AllowsDragging = false;
        IsTooltipStyleWindow = true;
        DoesNotImpactOtherWindows = true;
        CanReceiveMouseInput = false;
        ShowsEvenWhenHasInterruptWindow = true;
        CanBeAutoClosed = false;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.DrawLayer = DrawLayer.GUI_MessagesWindow;
        CanBeAutoClosed = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        // Drops lines collected during the previous game, since the static list would otherwise
        // carry them into the new one.
        messageTextLines.Clear();
    }

    protected override void SubclassInit()
    {
        // The header and button set are created at x 300 with empty content; SubclassPreRender
        // sets the header text, widths and height every frame.
        this.header = AddLabel(300, 2, "", BitmapFontType.CasinoHandwriting, 13.0f);
        this.header.CenterHorizontally = true;
        this.header.InnerColor = ColorMath.White;

        this.buttonSet = AddButtonTextlineSet(300, 115, null, null);
        this.buttonSet.CenterTextHorizontally = false;

        SetFromControls();
    }

    public void ResetScrollPosition()
    {
        // Guarded because the button set exists only after SubclassInit has run.
        if (buttonSet != null)
            buttonSet.ResetScrollPosition();
    }

    public MessageLogScale EffectiveMessageLogScale
    {
        get
        {
            // An open chat popup forces the Full scale, so the whole log, including expired
            // messages, is shown while chatting.
            if ( ChatPopup.Instance.ShouldBeDrawnNextGUIFrame )
                return MessageLogScale.Full;
            return ZenmevelGUIManager.Instance.CurrentMessageLogScale;
        }
    }

    public override void PerformPreGUILogic()
    {
        // Nothing happens until the game has finished initializing, and the previous visibility
        // flag is left as it was.
        if ( !Game.Instance.HasFinishedInit )
            return;
        // Emptied at the start of every frame, so the list is empty at the first check and
        // developer mode with the log scale Off hides the window before any line is collected.
        MessagesWindow.messageTextLines.Clear();
        if ( Game.Instance.IsDeveloperMode && MessagesWindow.messageTextLines.Count == 0 && this.EffectiveMessageLogScale == MessageLogScale.Off )
        {
            this.ShouldBeDrawnNextGUIFrame = false;//just so that it doesn't shift
        }
        else if ( ChangeUsernamePopup.Instance.ShouldBeDrawnNextGUIFrame )
        {
            // The window is likewise hidden while the change-username popup, or the class window
            // for initial character creation, is drawn.
            this.ShouldBeDrawnNextGUIFrame = false;//just so that it doesn't shift
        }
        else if ( MageClassSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame && MageClassSelectionWindow.Instance.IsForInitialCharacterCreation )
        {
            this.ShouldBeDrawnNextGUIFrame = false;//just so that it doesn't shift
        }
        else
        {
            // Remaining trial time is shown only while the game is running and a positive minute
            // limit is set.
            if ( Game.Instance.IsTrialModeEffective && Game.Instance.RunStatus == RunStatus.Running && Game.Instance.GameSettings.NumberOfMinutesToAllowPlay > 0 )
            {
                // Seconds left equal the start time plus the allowed minutes, minus now. For
                // example, 60 allowed and 50 played gives about 600; once past the limit, the
                // negative result is clamped to 0.
                int seconds = Mathf.RoundToInt((float)(World.Instance.StartedPlayingAt.AddMinutes( Game.Instance.GameSettings.NumberOfMinutesToAllowPlay ) - DateTime.Now).TotalSeconds);
                if ( seconds < 0 )
                    seconds = 0;
                if ( remainingTimeToPlayLine == null )
                    remainingTimeToPlayLine = new TextLine( "", BitmapFontType.CasinoHandwriting, 13.0f, ColorMath.White );
                remainingTimeToPlayLine.SetDrawnText( string.Format( Language.Current.GetValue( "RemainingTimeToPlay" ), Configuration.ToMinutesString(seconds) ) );
                MessagesWindow.messageTextLines.Add( remainingTimeToPlayLine );
            }

            //only triggers on the local client
            bool isControlledChunkSimHaltedForAll = false;
            bool isControlledChunkHaltedForClientOnly = false;
            Chunk currentlyControlledChunk = null;
            // Pause state is read only on a client past the game-start stage, because the local
            // player's controlled entity is dereferenced here. currentlyControlledChunk also
            // decides, further down, which alert source is used.
            if ( Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
            {
                if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null )
                {
                    currentlyControlledChunk = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
                    if ( Game.Instance.LocalPlayerAccount.IsThisPlayerPaused )
                        isControlledChunkHaltedForClientOnly = true;
                    if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk.IsChunkSimulationHaltedBecauseAllPlayersPaused )
                        isControlledChunkSimHaltedForAll = true;
                }
            }

            // Trial expiry shows from turn 20 on, or above world level 3. For example, turn 5 at
            // level 4 qualifies, while turn 19 at level 3 does not.
            if ( Game.Instance.IsTrialModeEffective && ( World.Instance.GameTurn >= 20 || World.Instance.WorldLevel > 3 ) )
            {
                if ( trialExpiredLine == null )
                    trialExpiredLine = new TextLine( Language.Current.GetValue( "TrialExpired" ), BitmapFontType.CasinoHandwriting, 13.0f, ColorMath.LightRed );
                MessagesWindow.messageTextLines.Add( trialExpiredLine );
            }

            if ( Game.Instance.HasLoggedUnhandledException )
            {
                if (errorLine == null)
                    errorLine = new TextLine(Language.Current.GetValue("HasHadFatalError"), BitmapFontType.CasinoHandwriting, 13.0f, ColorMath.LightRed);
                MessagesWindow.messageTextLines.Add(errorLine);
            }

            if (Game.Instance.HasLoggedServerUnhandledException)
            {
                if (serverErrorLine == null)
                    serverErrorLine = new TextLine(Language.Current.GetValue("ServerHasHadAFatalError"), BitmapFontType.CasinoHandwriting, 13.0f, ColorMath.LightRed);
                MessagesWindow.messageTextLines.Add(serverErrorLine);
            }

            if ( GameImage.NumberOfMissingImages > 0 )
            {
                // Rebuilt when the count changes: for example, 3 and then 5 missing images
                // produces a new line reading 5. The second line depends only on whether
                // Steamworks is running, so it is built once.
                if ( MessagesWindow.missingImagesLine1 == null || MessagesWindow.lastNumberOfMissingImages != GameImage.NumberOfMissingImages )
                {
                    MessagesWindow.lastNumberOfMissingImages = GameImage.NumberOfMissingImages;
                    MessagesWindow.missingImagesLine1 = new TextLine(string.Format(Language.Current.GetValue("MissingImages1"), GameImage.NumberOfMissingImages), BitmapFontType.CasinoHandwriting, 13.0f, ColorMath.LightRed);
                }
                MessagesWindow.messageTextLines.Add(MessagesWindow.missingImagesLine1);
                if (MessagesWindow.missingImagesLine2 == null)
                    MessagesWindow.missingImagesLine2 = new TextLine(Language.Current.GetValue(SteamworksController.IsRunning ? "MissingImages2Steam" : "MissingImages2Normal"), BitmapFontType.CasinoHandwriting, 13.0f, ColorMath.LightRed);
                MessagesWindow.messageTextLines.Add(MessagesWindow.missingImagesLine2);
            }

            if ( Game.Instance.GameSettings.SimulateLatency )
            {
                if ( MessagesWindow.latencySimLine == null )
                    MessagesWindow.latencySimLine = new TextLine("Network latency simulation is on!  If you're seeing this in a release build, the developers really messed up.", BitmapFontType.CasinoHandwriting, 13.0f, ColorMath.LightRed);
                MessagesWindow.messageTextLines.Add(MessagesWindow.latencySimLine);
            }

            // Tutorial lines appear only for a client player on the world map. A requirement with
            // a non-empty message key takes precedence; otherwise two follow-up lines show during
            // the first three turns of a non-quick-start world.
            if ( Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly )
            {
                if ( MessagesWindow.tutorialLine1 == null )
                    MessagesWindow.tutorialLine1 = new TextLine("", BitmapFontType.CasinoHandwriting, 13.0f, ColorMath.Yellow);
                if ( MessagesWindow.tutorialLine2 == null )
                    MessagesWindow.tutorialLine2 = new TextLine("", BitmapFontType.CasinoHandwriting, 13.0f, ColorMath.Yellow);
                TutorialRequirementSet req = World.Instance.GetCurrentTutorialRequirement();
                if ( req.MessageLogLocaKey != "" )
                {
                    MessagesWindow.tutorialLine1.SetDrawnText(string.Format(Language.Current.GetValue(req.MessageLogLocaKey), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Confirm)));
                    MessagesWindow.messageTextLines.Add(MessagesWindow.tutorialLine1);
                }
                else if ( World.Instance.GameTurn <= 3 && !World.Instance.IsQuickStartWorld )
                {
                    MessagesWindow.tutorialLine1.SetDrawnText(string.Format(Language.Current.GetValue("TutorialPostStepsMesssageLogEntry1"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenReference_StrategicOverview)));
                    MessagesWindow.messageTextLines.Add(MessagesWindow.tutorialLine1);
                    MessagesWindow.tutorialLine2.SetDrawnText(string.Format(Language.Current.GetValue("TutorialPostStepsMesssageLogEntry2")));
                    MessagesWindow.messageTextLines.Add(MessagesWindow.tutorialLine2);
                }
            }

            // The all-players halt takes precedence, so at most one pause line is added even when
            // both flags are set.
            if (isControlledChunkSimHaltedForAll)
            {
                if (MessagesWindow.pausedAllPlayersChunkLine == null)
                    MessagesWindow.pausedAllPlayersChunkLine = new TextLine(Language.Current.GetValue("LocalChunkPausedAllPlayers"), BitmapFontType.CasinoHandwriting, 13.0f, ColorMath.Yellow);
                MessagesWindow.messageTextLines.Add(MessagesWindow.pausedAllPlayersChunkLine);
            }
            else if ( isControlledChunkHaltedForClientOnly )
            {
                if (MessagesWindow.pausedThisPlayerLine == null)
                    MessagesWindow.pausedThisPlayerLine = new TextLine(Language.Current.GetValue("LocalChunkPausedThisPlayerOnly"), BitmapFontType.CasinoHandwriting, 13.0f, ColorMath.Yellow);
                MessagesWindow.messageTextLines.Add(MessagesWindow.pausedThisPlayerLine);
            }

            // The FPS line shows the average frame rate, the summed indirect renderer, text and
            // extra draw counts, the summed direct counts, and the material set count last
            // recorded by DelayedRenderer.
            if ( Game.Instance.GameSettings != null && Game.Instance.GameSettings.ShowFPSInChatLog )
            {
                if ( fpsDisplayLine == null )
                    fpsDisplayLine = new TextLine("", BitmapFontType.CasinoHandwriting, 13.0f, ColorMath.White);
                fpsDisplayLine.SetDrawnText(string.Format(Language.FPS,
                    Game.AverageFramesPerSecond.ToString("0.0"),
                    DelayedRenderer.LastIndirect_RendererCount + DelayedRenderer.LastIndirect_TextCount + DelayedRenderer.LastExtraDrawCallCount,
                    DelayedRenderer.LastDirect_RendererCount + DelayedRenderer.LastDirect_TextCount,
                    DelayedRenderer.LastDirect_MaterialSetCount));
                MessagesWindow.messageTextLines.Add(fpsDisplayLine);
            }

            // The temporary buffer is released in finally, so it is returned even if writing the
            // alert throws. A controlled chunk writes its enchant-effect alert; without one the
            // world alert is used, and an empty buffer adds no line.
            ZenmevelCharacterBuffer tempBuffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
            try
            {
                if (currentlyControlledChunk != null)
                    currentlyControlledChunk.WriteEnchantEffectAlertToBuffer(tempBuffer);
                else
                    World.Instance.WriteWorldAlertToBuffer(tempBuffer);
                if (!tempBuffer.GetIsEmpty())
                {
                    if (missionAlertLine == null)
                        missionAlertLine = new TextLine("", BitmapFontType.CasinoHandwriting, 13.0f, ColorMath.Yellow);
                    missionAlertLine.SetDrawnText(tempBuffer.ToString());
                    MessagesWindow.messageTextLines.Add(missionAlertLine);
                }
            }
            finally
            {
                ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
            }

            // With no status lines and the log set to Off, the window hides and local messages are
            // not touched.
            if ( MessagesWindow.messageTextLines.Count == 0 && this.EffectiveMessageLogScale == MessageLogScale.Off )
            {
                this.ShouldBeDrawnNextGUIFrame = false;
                return;
            }
            if (this.EffectiveMessageLogScale != MessageLogScale.Off)
            {
                DateTime now = DateTime.Now;
                // Each local message gets a display deadline of 10 seconds after the first frame
                // in which the log is visible, and its new flag is cleared; messages already
                // stamped keep their deadline.
                for (int i = 0; i < ZenmevelGUIManager.Instance.LocalMessages.Count; i++)
                {
                    TextLine l = ZenmevelGUIManager.Instance.LocalMessages[i];
                    if (l.IsNew)
                        l.IsNew = false;
                    if (!l.IsDisplayUntilSet)
                    {
                        l.DisplayUntil = DateTime.Now.AddSeconds(10.0);
                        l.IsDisplayUntilSet = true;
                    }
                }

                TextLine line = null;
                for (int i = 0; i < ZenmevelGUIManager.Instance.LocalMessages.Count; i++)
                {
                    line = ZenmevelGUIManager.Instance.LocalMessages[i];
                    // Normal scale skips messages past their deadline, while Full shows every
                    // message. For example, a message stamped 30 seconds ago appears only in Full.
                    if (line.DisplayUntil < now && this.EffectiveMessageLogScale != MessageLogScale.Full)
                        continue;
                    MessagesWindow.messageTextLines.Add(line);
                }
            }

            // Even with the log visible, collecting nothing hides the window.
            if ( MessagesWindow.messageTextLines.Count == 0 )
            {
                this.ShouldBeDrawnNextGUIFrame = false;
                return;
            }

            this.ShouldBeDrawnNextGUIFrame = true;
        }
    }

    protected override bool SubclassPreRender()
    {
        // Height starts at the button set's last content height and is capped per scale: Full
        // keeps it 40 pixels under the screen height (728 on a 768-tall screen), and Normal caps
        // it at 115. Any other scale leaves both the height and the header text untouched.
        float height = this.buttonSet.LastMaxInnerY;
        MessageLogScale EffectiveScale = this.EffectiveMessageLogScale;
        switch ( EffectiveScale )
        {
            case MessageLogScale.Full:
                if ( height > Game.Instance.ActualHeight - 40 )
                    height = Game.Instance.ActualHeight - 40;
                this.header.SetText(string.Format(Language.Current.GetValue("FullMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)));
                break;
            case MessageLogScale.Normal:
                if ( height > 115 )
                    height = 115;
                this.header.SetText(string.Format(Language.Current.GetValue("NormalMessageLog"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.MarkAllLocalMessagesAsNew)));
                break;
        }
        this.buttonSet.SetHeight( height );

        // Width is the largest of 100, the header's measured text width and each line's width,
        // rounded by Mat.RoundToMultiple to a multiple of 40. The same width plus a fixed 31
        // pixels goes to both the button set and the header.
        int maxWidth = 100;
        int headerSize = Game.Instance.renderer.MeasureSpriteText(header.GetText(), header.FontType, header.CharacterSize).Width;
        if ( maxWidth < headerSize )
            maxWidth = headerSize;
       
        for ( int i = 0; i < messageTextLines.Count; i++ )
        {
            TextLine line = messageTextLines[i];
            if ( line.TextSize.Width > maxWidth )
                maxWidth = line.TextSize.Width;
        }
        maxWidth = Mat.RoundToMultiple( maxWidth, 40 );
        this.buttonSet.SetWidth( maxWidth + 26 + 5 );
        this.header.SetWidth( maxWidth + 26 + 5 );

        // SetFromControls runs on the resized controls before Bounds.width is read, placing the
        // window 12 pixels in from the right edge and 14 from the top.
        SetFromControls();
        SetPosition(Game.Instance.ActualWidth - Bounds.width - 12, 14);
        // The list built in PerformPreGUILogic becomes the button set's items.
        this.buttonSet.SetItems( messageTextLines );
        return true;
    }
}
