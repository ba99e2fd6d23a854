/*
 * Runs the singleton window a multiplayer server shows: world name, connected players, server name
 * and player-limit settings, and the state of this server's listing on a master-server web
 * service. The GUI path (PerformPreGUILogic, SubclassPreShow, SubclassPreRender) reads state and
 * displays it. DoUpdateLogic, run outside the draw loop, posts an advertisement once
 * timeOfNextAdvertisement has passed and polls the listing to see whether this server appears.
 * Both paths share the timestamps and flags below, where a DateTime with zero ticks means the
 * event has not happened yet.
 */
using System;
using System.Collections.Generic;

public class ServerMainDisplay : AbstractZenmevelWindow
{
    /// <summary>
    /// Created eagerly, and the private constructor means this is the only instance.
    /// </summary>
    public static ServerMainDisplay Instance = new ServerMainDisplay();
    private ServerMainDisplay() //constructor
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.DrawLayer = DrawLayer.GUI_ServerDisplay;
    }

    ZenmevelLabel worldName, numberOfPlayersConnectedLabel;
    ZenmevelButtonTextlineSet connectedPlayersTextlineSet;
    ZenmevelToggle advertiseServerToggle;
    ZenmevelTextbox serverNameTextbox, maxConnectedPlayersTextbox;
    ZenmevelDoubleBufferedLabel advertisementStatusLabel;
    /// <summary>
    /// Starts true so the first render builds the list, and NotifyThatPlayerListHasChanged sets it
    /// again.
    /// </summary>
    bool playerListHasChangedSinceLastDraw = true;
    int numberOfConnectedPlayers = 0;

    /// <summary>
    /// The earliest time DoUpdateLogic may post again; zero ticks is already in the past, so a post
    /// is due at once.
    /// </summary>
    DateTime timeOfNextAdvertisement = new DateTime(0);
    DateTime timeOfLastAdvertisement = new DateTime(0);
    /// <summary>
    /// Set when a visibility poll is sent, and later polls are throttled to one per two minutes
    /// from this time.
    /// </summary>
    DateTime timeOfLastCheckToSeeIfAdvertised = new DateTime(0);
    /// <summary>
    /// True from sending a poll until its response has been parsed; meanwhile the status text shows
    /// a checking message.
    /// </summary>
    bool waitingOnResponseToCheckToSeeIfAdvertised = false;
    bool didSeeMyselfAdvertisedLastTimeIChecked = false;

    protected override void SubclassReinitializeForNewGame()
    {
        this.numberOfConnectedPlayers = 0;
    }

    protected override void SubclassInit()
    {
        AddLabel(250, 20, string.Format(Language.Current.GetValue("ServerGUI_Welcome"), Game.GameVersionString));
        // Empty labels act as spacers between the controls.
        AddLabel(10, 10, "");
        worldName = AddLabel(200, 20, "");
        AddLabel(10, 10, "");
        numberOfPlayersConnectedLabel = AddLabel(200, 20, "");
        connectedPlayersTextlineSet = AddButtonTextlineSet(300, 150, null, null);
        connectedPlayersTextlineSet.CenterTextHorizontally = false;

        AddLabel(20, 20, "");

        // Turning the toggle on posts at once, ignoring the schedule, but only while the server is
        // running; otherwise the next DoUpdateLogic posts when due. Turning it off sends the
        // takedown request.
        advertiseServerToggle = AddToggle(200, 20, Language.Current.GetValue("AdvertiseServerToggle"),
            delegate( bool NewValue )
            {
                if ( NewValue )
                {
                    if ( NetworkServerWrapper.Instance.IsServerRunning )
                        CheckForAdvertiseSelf( true );
                }
                else
                    StopAdvertisement();

                return true;
            } );
        BeginRow();
        AddLabel(90, 20, Language.Current.GetValue("ServerName"));
        serverNameTextbox = AddTextbox(200, 26, "");
        serverNameTextbox.OnChangeDelegate = delegate( string OldValue, string NewValue )
            {
                // A name longer than 30 characters is rejected by restoring the previous text.
                if ( NewValue.Length > 30 )
                {
                    serverNameTextbox.SetText( OldValue );
                    return;
                }

                Game.Instance.GameSettings.LastServerName = NewValue;
                Game.Instance.GameSettings.SaveToDisk();

                this.timeOfNextAdvertisement = DateTime.Now.AddSeconds( 5.0 ); //advertise about 5 seconds from when they stopped typing
            };
        EndRow();

        BeginRow();
        AddLabel(156, 20, Language.Current.GetValue("MaxConnectedPlayers"));
        maxConnectedPlayersTextbox = AddTextbox(50, 26, "");
        maxConnectedPlayersTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        // Limits the player count to between 1 and 200.
        maxConnectedPlayersTextbox.MinimumValueDelegate = delegate (ZenmevelTextbox textbox) { return 1; };
        maxConnectedPlayersTextbox.MaximumValueDelegate = delegate(ZenmevelTextbox textbox) { return 200; };
        maxConnectedPlayersTextbox.OnChangeDelegate = delegate( string OldValue, string NewValue )
            {
                // The parsed value goes straight into the setting, and text that does not parse
                // restores the old value.
                if ( !int.TryParse( NewValue, out Game.Instance.GameSettings.LastMaxConnectedPlayers ) )
                {
                    maxConnectedPlayersTextbox.SetText( OldValue );
                    return;
                }

                Game.Instance.GameSettings.SaveToDisk();

                this.timeOfNextAdvertisement = DateTime.Now.AddSeconds( 5.0 ); //advertise about 5 seconds from when they stopped typing
            };
        AddLabel(200, 20, Language.Current.GetValue("MaxConnectedPlayers_Note"));
        EndRow();

        AddLabel(10, 10, "");

        // Holds the advertisement status text, which is cleared and rebuilt on every render.
        this.advertisementStatusLabel = AddDoubleBufferedLabel( 600, 66 );

        BeginRow();
        ZenmevelLabel networkInfo = AddLabel( 156, 20, Language.Current.GetValue( "grpNetworkHelp" ) );
        networkInfo.SetMouseoverDelegate( delegate
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "lblNetworkingDetailedHelp" ) + "\n" + Language.Current.GetValue( "lnkPortForward" ) + "\n" + Language.Current.GetValue( "lnkWhatIsMyIP" ), TooltipLinePriorityType.Normal );
            } );
        AddButton( 100, 26, Language.Current.GetValue( "MainMen_btnSetting" ), delegate
            {
                SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            } );
        EndRow();

        SetFromControls();
    }

    public override void PerformPreGUILogic()
    {
        // Visible only on a multiplayer server, and hidden while a window that suppresses the game
        // HUD is open.
        if ( Game.Instance.ProcessMode != ProcessMode.MultiplayerServer || ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow() )
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        } else
        {
            this.ShouldBeDrawnNextGUIFrame = true;
        }
    }

    protected override void SubclassPreShow()
    {
        base.SubclassPreShow();
        // Loads the saved settings into the textboxes each time the window is shown.
        maxConnectedPlayersTextbox.SetText( Game.Instance.GameSettings.LastMaxConnectedPlayers.ToString() );
        serverNameTextbox.SetText( Game.Instance.GameSettings.LastServerName );
        // A blank saved name falls back to the world's file name, and that fallback is stored back
        // into the settings so posts carry a name.
        if ( serverNameTextbox.GetText() == null || serverNameTextbox.GetText().Trim().Length <= 0 )
            serverNameTextbox.SetText( World.Instance.WorldFilename );
        if ( Game.Instance.GameSettings.LastServerName == null || Game.Instance.GameSettings.LastServerName.Trim().Length <= 0 )
            Game.Instance.GameSettings.LastServerName = serverNameTextbox.GetText();
    }

    protected override bool SubclassPreRender()
    {
        worldName.SetText(World.Instance.WorldFilename);
        // The list is rebuilt only when a change was flagged, so ordinary frames just refresh the
        // labels.
        if (playerListHasChangedSinceLastDraw)
        {
            this.RefreshConnectedPlayersListAndCount();
            numberOfPlayersConnectedLabel.SetText(string.Format(Language.Current.GetValue("ServerMainDisplay_NumberOfPlayersConnected"), numberOfConnectedPlayers));
            playerListHasChangedSinceLastDraw = false;
        }

        advertisementStatusLabel.Buffer.Clear();
        if ( this.timeOfLastAdvertisement.Ticks == 0 )
            advertisementStatusLabel.Buffer.Add( Language.Current.GetValue( "ServerMainDisplay_ThisServerHasNotBeenAdvertisedSinceBeingStarted" ) );
        else
        {
            TimeSpan advTimeSpan = DateTime.Now - timeOfLastAdvertisement;
            // Minutes are the floored total and seconds the remainder, so a post 125 seconds ago
            // shows 2 and 5.
            advertisementStatusLabel.Buffer.Add( string.Format( Language.Current.GetValue( "ServerMainDisplay_ThisServerLastAdvertisedMinutesAndSecondsAgo" ), Math.Floor( advTimeSpan.TotalMinutes ).ToString( "0" ), advTimeSpan.Seconds.ToString( "0" ) ) );
            advertisementStatusLabel.Buffer.Add( '\n' );

            // Re-posting is reported as off when the toggle is off or no next time is set.
            if ( !this.advertiseServerToggle.GetIsOn() || this.timeOfNextAdvertisement.Ticks == 0 )
                advertisementStatusLabel.Buffer.Add( Language.Current.GetValue( "ServerMainDisplay_ThisServerIsSetToNotReadvertise" ) );
            else
            {
                TimeSpan advTimeSpan2 = this.timeOfNextAdvertisement - DateTime.Now;
                advertisementStatusLabel.Buffer.Add( string.Format( Language.Current.GetValue( "ServerMainDisplay_ThisServerWillReadvertiseInMinutesAndSeconds" ), Math.Floor( advTimeSpan2.TotalMinutes ).ToString( "0" ), advTimeSpan2.Seconds.ToString( "0" ) ) );
                advertisementStatusLabel.Buffer.Add( '\n' );

                //now for whether it is visible
                if ( this.timeOfLastCheckToSeeIfAdvertised.Ticks == 0 )
                    advertisementStatusLabel.Buffer.Add( Language.Current.GetValue( "ServerMainDisplay_ThisServerHasNotYetCheckedToSeeIfItIsAdvertised" ) );
                else if ( this.waitingOnResponseToCheckToSeeIfAdvertised )
                {
                    advertisementStatusLabel.Buffer.Add( Language.Current.GetValue( "ServerMainDisplay_CheckingToSeeIfAdvertisementIsPosted" ) );
                }
                else
                {
                    // Shows how long ago the last poll was answered; the yes or no answer comes
                    // from the poll callback.
                    TimeSpan timeSpan2 = DateTime.Now - this.timeOfLastCheckToSeeIfAdvertised;
                    if ( this.didSeeMyselfAdvertisedLastTimeIChecked )
                        advertisementStatusLabel.Buffer.Add( string.Format( Language.Current.GetValue( "ServerMainDisplay_LastCheckToSeeIfAdvertised_AnswerWasYes" ), Math.Floor( timeSpan2.TotalMinutes ).ToString( "0" ), timeSpan2.Seconds.ToString( "0" ) ) );
                    else
                        advertisementStatusLabel.Buffer.Add( string.Format( Language.Current.GetValue( "ServerMainDisplay_LastCheckToSeeIfAdvertised_AnswerWasNo" ), Math.Floor( timeSpan2.TotalMinutes ).ToString( "0" ), timeSpan2.Seconds.ToString( "0" ) ) );


                }
            }



            
        }
        
        SetFromControls();
        CenterWindow();
        
        return true;
    }



    //Note that this also atomically sets the number of connected players
    private void RefreshConnectedPlayersListAndCount()
    {
        // The count and the list are rebuilt from scratch, and only accounts flagged as connected
        // are counted and listed.
        this.numberOfConnectedPlayers = 0;
        connectedPlayersTextlineSet.ClearItems();
        for(int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
        {
            PlayerAccount account = World.Instance.AllPlayerAccounts[i];
            if (!account.DoNotReferenceOnClient_IsConnected)
                continue;
            this.numberOfConnectedPlayers++;
            connectedPlayersTextlineSet.AddItem(new TextLine(account.GetNameForShowingToOtherPlayers(), BitmapFontType.SommetBlackOutline, 13, ColorMath.White));
        }
    }

    public void NotifyThatPlayerListHasChanged()
    {
        playerListHasChangedSinceLastDraw = true;
    }

    private void CheckForAdvertiseSelf( bool InvokeRegardlessOfTime )
    {
        // Unless forced, nothing is sent while the scheduled time is still in the future.
        if ( !InvokeRegardlessOfTime && this.timeOfNextAdvertisement.CompareTo( DateTime.Now ) > 0 )
            return;

        // The schedule is reset before sending, so a forced post also pushes the next automatic
        // post five minutes out.
        this.timeOfNextAdvertisement = DateTime.Now.AddMinutes( 5.0 ); //advertise about 5 minutes from now

        //first, ensure that we have the latest player list
        this.RefreshConnectedPlayersListAndCount();

        //next, assemble the data to send
        List<Pair<String, String>> data = new List<Pair<string, string>>();
        // Each pair is a field name and its value; numbers and the difficulty enums are sent as
        // integer text.
        data.Add( Pair<String, String>.Create( "CurrentConnectedPlayers", this.numberOfConnectedPlayers.ToString() ) );
        data.Add( Pair<String, String>.Create( "MaxConnectedPlayers", Game.Instance.GameSettings.LastMaxConnectedPlayers.ToString() ) );
        data.Add( Pair<String, String>.Create( "TotalPlayerAccounts", World.Instance.AllPlayerAccounts.Count.ToString() ) );
        data.Add( Pair<String, String>.Create( "WorldLevel", World.Instance.Level.ToString() ) );
        data.Add( Pair<String, String>.Create( "TurnNumber", World.Instance.GameTurn.ToString() ) );
        data.Add( Pair<String, String>.Create( "ServerName", Game.Instance.GameSettings.LastServerName ) );
        data.Add( Pair<String, String>.Create( "PortNumber", Game.Instance.GameSettings.NetworkPort.ToString() ) );
        data.Add( Pair<String, String>.Create( "ActionDifficulty", ((int)World.Instance.CurrentCombatDifficulty).ToString() ) );
        data.Add( Pair<String, String>.Create( "StrategicDifficulty", ((int)World.Instance.CurrentStrategicDifficulty.Type).ToString() ) );

        // The development-test flag is added only when simulated latency is on.
        if ( Game.Instance.GameSettings.SimulateLatency )
            data.Add( Pair<String, String>.Create( "IsDevelopmentTest", Configuration.WriteBool( true ) ) );

        ZenmevelWebServices.Instance.InvokeWebService( "Valley2PostHostAdvertisement", data, null );
        // The post time is recorded as soon as the request is issued.
        this.timeOfLastAdvertisement = DateTime.Now;

        // Each post is appended to a log in the local application data folder.
        Configuration.AppendTextToFile( Configuration.GetLocalApplicationDataFolder() + "ServerPostingLog.txt",
            DateTime.Now + "\t sent post to master-server." + Environment.NewLine, 2 * 1024 * 1024 );
    }

    private void StopAdvertisement()
    {
        // Sends the takedown with no data and leaves the schedule alone; DoUpdateLogic stops
        // posting because the toggle is now off.
        ZenmevelWebServices.Instance.InvokeWebService( "Valley2StopHostAdvertisement", null, null );

        Configuration.AppendTextToFile( Configuration.GetLocalApplicationDataFolder() + "ServerPostingLog.txt",
            DateTime.Now + "\t sent post-takedown to master-server." + Environment.NewLine, 2 * 1024 * 1024 );
    }

    private void CheckForPollAdvertisementStatus()
    {
        // Returns until two minutes have passed since the last poll, and the zero-tick start time
        // lets the first poll through.
        if ( this.timeOfLastCheckToSeeIfAdvertised.AddMinutes( 2.0 ).CompareTo( DateTime.Now ) > 0 )
            return;

        //assemble the data to send
        List<Pair<String, String>> data = new List<Pair<string, string>>();
        // Asks for the first page with no filtering by free room or version, so this server's own
        // listing is not dropped.
        data.Add( Pair<String, String>.Create( "StartingPage", ( 0 ).ToString() ) );
        data.Add( Pair<String, String>.Create( "ExcludeRecordsWithNoRoom", Configuration.WriteBool( false ) ) );
        data.Add( Pair<String, String>.Create( "ExcludeRecordsWithDifferentVersion", Configuration.WriteBool( false ) ) );
        data.Add( Pair<String, String>.Create( "IsFromServerCheckingForOwnPresence", Configuration.WriteBool( true ) ) ); //so that our own other servers show up as well
        

        // The time and the waiting flag are set before the request, so the throttle and the status
        // text apply while the response is pending.
        this.timeOfLastCheckToSeeIfAdvertised = DateTime.Now;
        this.waitingOnResponseToCheckToSeeIfAdvertised = true;
        ZenmevelWebServices.Instance.InvokeWebService( "Valley2GetRecentHostAdvertisements", data, delegate( string ResultData )
        {
            // Rows are split on newlines and fields on '|'; a usable row needs at least eight
            // fields, with a marker in the first and the server name in the eighth.
            string[] rows = ResultData.Split( '\n' );
            foreach ( string row in rows )
            {
                string[] entries = row.Split('|');

                if ( entries.Length <= 7 )
                    continue; //a blank final '\n' may be here

                try
                {
                    if ( entries[0] != "SamePublicIPAsRequestor" )
                        continue; //we just want to know if we are there

                    string name = entries[7];
                    // Matches by exact name against the saved server name, among rows marked as
                    // coming from the same public IP.
                    if ( name != Game.Instance.GameSettings.LastServerName )
                        continue; //it's not us

                    //well, we found ourselves
                    this.didSeeMyselfAdvertisedLastTimeIChecked = true;
                    this.waitingOnResponseToCheckToSeeIfAdvertised = false;
                    Configuration.AppendTextToFile( Configuration.GetLocalApplicationDataFolder() + "ServerPostingLog.txt",
                        DateTime.Now + "\t checked that posting was visible on master server: Yes." + Environment.NewLine, 2 * 1024 * 1024 );
                }
                catch ( Exception e )
                {
                    // A row that throws while being read is reported and skipped.
                    ZenmevelDebugging.TellTheDeveloper( "Was Unable to parse this line as a server ad due to error; line: " + Environment.NewLine + row + Environment.NewLine + "error:" + e.Message );
                    continue;
                }
                // Leaves the callback at the first matching row, so No is recorded only after a
                // full pass finds no match.
                return;
            }

            this.didSeeMyselfAdvertisedLastTimeIChecked = false;
            this.waitingOnResponseToCheckToSeeIfAdvertised = false;
            Configuration.AppendTextToFile( Configuration.GetLocalApplicationDataFolder() + "ServerPostingLog.txt",
                DateTime.Now + "\t checked that posting was visible on master server: No." + Environment.NewLine, 2 * 1024 * 1024 );

        } );

    }

    //This is not part of the continual GUI draw loop! This is intended to be performed asynchronously
    public void DoUpdateLogic()
    {
        // Does nothing until the window has built its controls and the advertise toggle is on.
        if (!this.HasInitialized || this.advertiseServerToggle == null || !this.advertiseServerToggle.GetIsOn())
            return;

        CheckForAdvertiseSelf( false );

        // Polls only when the last post is more than 5 seconds old, so a post made just above is
        // not checked in the same call; before any post the age is huge and polling is allowed.
        if ( ( DateTime.Now - this.timeOfLastAdvertisement ).TotalSeconds > 5.0 )
            CheckForPollAdvertisementStatus();
    }
}
