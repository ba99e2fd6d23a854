/*
 * Runs the window that lists games hosted on the internet. It asks a host advertisement web
 * service for one page of up to 100 servers, parses the reply into ServerEntryForFindInternetGames
 * records, and draws them into a sortable grid with a connect cell on each row. The filter
 * toggles, header sorting, Try Again and the paging buttons restart the lookup by calling
 * StopDiscovery and then StartDiscovery, which clears the list and calls GetInternetServers. Two
 * fields are shared state: GetInternetServersWaitingOnResult blocks most new requests and drives
 * the blinking message until the callback clears it, and GetInternetServersLastPageToLoad drives
 * paging and the status label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FindInternetGames : AbstractZenmevelWindow {

    
    /// <summary>
    /// Single shared window instance; the private constructor keeps other code from creating more.
    /// </summary>
    public static FindInternetGames Instance = new FindInternetGames();
    /// <summary>
    /// Page size used in the paging math: a reply with this many entries is taken to mean that more
    /// pages may follow.
    /// </summary>
    private const int MAX_HOSTS_PER_PAGE = 100;

    //instance fields:
    private bool TryingToDisplayOnNarrowResolution = false;
    private ZenmevelLabel lblMessage = null;

    /// <summary>
    /// Entries of the current page in reply order; StartDiscovery clears it and the web service
    /// callback fills it.
    /// </summary>
    private List<ServerEntryForFindInternetGames> ServerEntryList = new List<ServerEntryForFindInternetGames>();
    private ZenmevelGrid hostListGrid = null;
    /// <summary>
    /// Time of the last blink step of lblMessage in SubclassPreRender.
    /// </summary>
    private DateTime lastColorChangeTime = DateTime.Now;
    
    private ZenmevelButton pagingPreviousButton = null;
    private ZenmevelButton pagingNextButton = null;
    private ZenmevelLabel pagingStatusLabel = null;

    private ZenmevelToggle excludeRecordsWithNoRoomToggle = null;
    private ZenmevelToggle excludeRecordsWithDifferentVersionToggle = null;
    private ZenmevelTextbox serverNameFilterTextbox = null;

    /// <summary>
    /// Current sort sent to the service; it stays None until a sortable header is clicked and is
    /// reset each time the window is shown.
    /// </summary>
    private HostAdvertisementSortOption LastSortOption = HostAdvertisementSortOption.None;
    private bool LastSortUsingDescending = false;

    private FindInternetGames() {}

    protected override void SubclassReinitializeForNewGame() {
    }
    protected override void SubclassInit() {
        int IndentWidthOnLeft = 10;
        int GridWidth = 910;

        // With these widths the cutoff is 910 + 20 + 50 = 980 pixels: on a narrower screen the
        // grid shrinks to 730 and the cell fonts drop from 14 to 11.
        TryingToDisplayOnNarrowResolution = Game.Instance.ActualWidth < GridWidth + (IndentWidthOnLeft * 2) + 50;
        
        ToolbarText = Language.Current.GetValue("MultiplayerMenuFindInternet");

        lblMessage = AddLabel(400, 26, "");

        hostListGrid = AddZenmevelGrid(TryingToDisplayOnNarrowResolution ? 730: GridWidth, 300);//fills based entirely on definitions;
        {
            ZenmevelGridRow rowOne = hostListGrid.AddRow();
            rowOne.MinimumHeight = 20;
            rowOne.MaximumHeight = 60;
            // Header order here must match the order in which RefreshHostListGridFromData fills
            // cells with its k index; the Connect column passes None, so its header gets no sort
            // click.
            AddHostListGridColumn(rowOne, "HostAdvertisement_Connect", HostAdvertisementSortOption.None, 100);
            AddHostListGridColumn(rowOne, "HostAdvertisement_ServerName", HostAdvertisementSortOption.ServerName, 200);
            AddHostListGridColumn(rowOne, "HostAdvertisement_Players", HostAdvertisementSortOption.NumberOfConnectedPlayers, 80);
            AddHostListGridColumn(rowOne, "HostAdvertisement_TotalPlayerAccounts", HostAdvertisementSortOption.NumberOfPlayerAccounts, 80);
            AddHostListGridColumn(rowOne, "HostAdvertisement_WorldLevel", HostAdvertisementSortOption.WorldLevel, 80);
            AddHostListGridColumn(rowOne, "HostAdvertisement_ActionDifficulty", HostAdvertisementSortOption.ActionDifficulty, 100);
            AddHostListGridColumn(rowOne, "HostAdvertisement_StrategicDifficulty", HostAdvertisementSortOption.StrategicDifficulty, 100);
            AddHostListGridColumn(rowOne, "HostAdvertisement_TurnNumber", HostAdvertisementSortOption.TurnNumber, 80);
            AddHostListGridColumn(rowOne, "HostAdvertisement_Version", HostAdvertisementSortOption.GameVersion, 80);
        }

        AddLabel(100, 20, "");
        excludeRecordsWithNoRoomToggle = AddToggle(200, 20, Language.Current.GetValue("excludeRecordsWithNoRoomToggle"),
            delegate(bool val) {
                // While a request is pending the change is answered with false; otherwise
                // discovery restarts at page 0, so the new filter applies from the first page.
                if (GetInternetServersWaitingOnResult)
                    return false;
                StopDiscovery();
                StartDiscovery(0);
                return true;
            });
        excludeRecordsWithDifferentVersionToggle = AddToggle(200, 20, Language.Current.GetValue("excludeRecordsWithDifferentVersionToggle"), 
            delegate(bool val) {
                if (GetInternetServersWaitingOnResult)
                    return false;
                StopDiscovery();
                StartDiscovery(0);
                return true;
            });
        {
            BeginRow();
            AddLabel(150, 20, Language.Current.GetValue("ServerNameFilter"));
            // The filter text is read only when the next request is built, so typing alone does
            // not refresh the list.
            serverNameFilterTextbox = AddTextbox(200, 26, "");
            serverNameFilterTextbox.MaxTextLength = 20;
            EndRow();
        }
        {
            BeginRow();
            AddButton(80, 26, Language.Current.GetValue("Back"), ProcessClick_Back);
            AddLabel(20, 26, "");
            // Ignored while a request is pending; otherwise it reloads page 0 and drops the page
            // currently shown.
            AddButton(80, 26, Language.Current.GetValue("TryAgain"), delegate() { if (!GetInternetServersWaitingOnResult) {
                        StopDiscovery();
                        StartDiscovery(0);
                    }
                }
            );
            AddLabel(30, 20, "");
            // Goes back one page only when no request is pending and the current page is above 0.
            pagingPreviousButton = AddButton(50, 26, Language.Current.GetValue("HostGrid_Previous"), delegate() { if (!GetInternetServersWaitingOnResult && GetInternetServersLastPageToLoad > 0) {
                        StopDiscovery();
                        StartDiscovery(GetInternetServersLastPageToLoad - 1);
                    }
            } );
            AddLabel(20, 26, "");
            // Moves forward only when the current page came back full (100 entries), since a
            // shorter page is taken as the last one; the short.MaxValue check caps the page
            // number.
            pagingNextButton = AddButton(50, 26, Language.Current.GetValue("HostGrid_Next"), delegate() { if (!GetInternetServersWaitingOnResult &&
                                                                                            GetInternetServersLastPageToLoad < short.MaxValue &&
                                                                                            ServerEntryList.Count >= MAX_HOSTS_PER_PAGE) {
                        StopDiscovery();
                        StartDiscovery(GetInternetServersLastPageToLoad + 1);
                    }
            } );
            EndRow();
        }
        pagingStatusLabel = AddLabel(200, 26, "");

        SetFromControls();
        CenterWindow();
    }
    /// <summary>
    /// Adds one header cell and its fixed-width column definition; when SortOption is not None, it
    /// also makes the header clickable for sorting.
    /// </summary>
    private ZenmevelGridColumnDefinition AddHostListGridColumn(ZenmevelGridRow HeaderRow, string ColumnHeadLabelLocaKey,
                                                                HostAdvertisementSortOption SortOption, int Width) {
        ZenmevelGridCell cellHeader = HeaderRow.AddCell( Language.Current.GetValue(ColumnHeadLabelLocaKey),
                BitmapFontType.SommetBlackOutline, TryingToDisplayOnNarrowResolution ? 11f : 14f );//usual cell properties
        cellHeader.ForegoundColor = ColorMath.LightYellow;
        cellHeader.BackgroundColor = Color.black;

        ZenmevelGridColumnDefinition cellDef = HeaderRow.Table.AddColumn();//col needs to be created before creation of the button in the header, so it can receive the click event
        // Equal minimum and maximum fix the column at exactly Width pixels.
        cellDef.MinimumWidth = Width;
        cellDef.MaximumWidth = Width;
        cellDef.PaddingWidth = 10;

        if (SortOption != HostAdvertisementSortOption.None) {
            cellHeader.ClickDelegate = delegate() {
                // Clicking the same column again flips the direction, while a different column
                // starts ascending. For example, clicking ServerName, ServerName, then Players
                // gives ascending, then descending, then ascending by players.
                if (LastSortOption == SortOption)
                    LastSortUsingDescending = !LastSortUsingDescending;
                else
                    LastSortUsingDescending = false;
                LastSortOption = SortOption;

                // The service does the sorting, so any sort change reloads from page 0.
                StopDiscovery();
                StartDiscovery(0);
            };
        }
        
        return cellDef;
    }

    /// <summary>
    /// Empties the data rows and hides the paging controls until a refresh decides whether they
    /// apply; it passes 1, the index just after the header row that SubclassInit adds first.
    /// </summary>
    private void ClearHostListGrid() {
        hostListGrid.ClearRowCellContents(1, true);

        pagingStatusLabel.IsVisible = false;
        pagingNextButton.IsVisible = false;
        pagingPreviousButton.IsVisible = false;
    }
    /// <summary>
    /// Localized yes/no text, loaded on the first grid refresh.
    /// </summary>
    private string gridCellYes = null, gridCellNo = null;
    private Color yesColor = ColorMath.LightGreen, noColor = ColorMath.LightOrange;
    /// <summary>
    /// Rebuilds the data rows from ServerEntryList, one row per entry with a cell for every column
    /// definition, then sets paging visibility and the status text.
    /// </summary>
    private void RefreshHostListGridFromData() {
        ClearHostListGrid();

        if (gridCellYes == null || gridCellNo == null) {
            gridCellYes = Language.Current.GetValue("HostListGridCellYes");
            gridCellNo = Language.Current.GetValue("HostListGridCellNo");
        }
        
        for (int i = 0; i < ServerEntryList.Count; i++) {
            ZenmevelGridRow row = hostListGrid.AddRow();

            row.MinimumHeight = 20;
            row.MaximumHeight = 200;
            for (int j = 0; j < hostListGrid.ColumnDefinitions.Count; j++) {
                row.AddCell( "", 
                        BitmapFontType.SommetBlackOutline, TryingToDisplayOnNarrowResolution ? 11f : 14f );//usual cell properties
            }
            
            ServerEntryForFindInternetGames entry = ServerEntryList[i];
            // k walks the columns in the header order set in SubclassInit.
            int k = 0; //index of column being set
            
            row.Cells[k].Text = Language.Current.GetValue("Connect");//Connect
            // Per-row copy captured by the click delegate, so each Connect cell acts on its own
            // entry.
            ServerEntryForFindInternetGames entryForDelegate = entry;
            row.Cells[k].ClickDelegate = delegate() {
                // Checks run in this order: missing entry, the same-public-IP marker set while
                // parsing, version mismatch, then a full server; the client connects only when all
                // of them pass.
                if (entryForDelegate == null) {
                    Popup.Instance.Show( Language.Current.GetValue("NoServerSelected"),
                                            Language.Current.GetValue("MustSelectServer"), false, OptOutType.None );
                } else if (entryForDelegate.ServerName == "HadSamePublicIP") {
                    Popup.Instance.Show( Language.Current.GetValue("CannotConnectToServer"),
                                            Language.Current.GetValue("CannotConnectToServer_HadSamePublicIP"), false,
                                            OptOutType.None );
                } else if (entryForDelegate.GameVersion != Game.GameVersion) {
                    Popup.Instance.Show( Language.Current.GetValue("CannotConnectToServer"),
                                            Language.Current.GetValue("CannotConnectToServer_GameVersionMismatch"),
                                            false, OptOutType.None );
                } else if (entryForDelegate.CurrentConnectedPlayers >= entryForDelegate.MaxConnectedPlayers) {
                    Popup.Instance.Show( Language.Current.GetValue("CannotConnectToServer"),
                                            Language.Current.GetValue("CannotConnectToServer_ServerIsFull"), false,
                                            OptOutType.None );
                } else {
                    StopDiscovery();//just to make it tidy
                    ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame = true;//open this window to show user that the client is connecting to the server
                    // A negative advertised port falls back to the port in the local game
                    // settings.
                    int port = entryForDelegate.PortNumber;
                    if (port < 0)
                        port = Game.Instance.GameSettings.NetworkPort;
                    NetworkClientWrapper.Instance.ConnectClient(
                                    entryForDelegate.ServerName, port );
                }
            };
            k++;
            // The ServerName column shows the advertised message; ServerName itself holds the
            // address used for connecting.
            row.Cells[k].Text = entry.ServerMessage;//Server Message (name)
            k++;
            // Shown as current/max, for example 3/8.
            row.Cells[k].Text = entry.CurrentConnectedPlayers.ToString() + '/' + entry.MaxConnectedPlayers.ToString();
            k++;
            row.Cells[k].Text = entry.TotalPlayerAccounts.ToString();
            k++;
            row.Cells[k].Text = entry.WorldLevel.ToString();
            k++;
            // The difficulty enum's name completes the localization key.
            row.Cells[k].Text = Language.Current.GetValue("CombatDifficulty_JustTheName_" + entry.ActionDifficulty);
            k++;
            row.Cells[k].Text = Language.Current.GetValue("CitybuildingDifficulty_JustTheName_" + entry.StrategicDifficulty);
            k++;
            row.Cells[k].Text = entry.TurnNumber.ToString();
            k++;
            // Versions are stored times 1000, so 1234 shows as 1.234.
            row.Cells[k].Text = (entry.GameVersion / 1000f).ToString("0.000");
            //advance k to the next field which will exist
            k++;
        }

        if (ServerEntryList.Count > 0) {
            pagingStatusLabel.IsVisible = true;
            // Next shows only for a full page, and Previous only past page 0.
            pagingNextButton.IsVisible = ServerEntryList.Count >= MAX_HOSTS_PER_PAGE;
            pagingPreviousButton.IsVisible = GetInternetServersLastPageToLoad > 0;
            // The first index is zero-based: page 2 with 100 entries reads 200 through 300, and
            // page 0 with 37 entries reads 0 through 37.
            int firstShowing = GetInternetServersLastPageToLoad * MAX_HOSTS_PER_PAGE;
            int lastShowing = firstShowing + ServerEntryList.Count;
            pagingStatusLabel.SetText( Language.Current.GetValue("HostGridShowing") + ' ' + firstShowing + ' ' +
                Language.Current.GetValue("HostGridThrough") + ' ' + lastShowing,
                pagingStatusLabel.FontType, 13f );
        } else {
            pagingStatusLabel.IsVisible = false;
            pagingNextButton.IsVisible = false;
            pagingPreviousButton.IsVisible = false;
        }
    }
    /// <summary>
    /// Shows yes or no for the server's value, coloured green when it matches the local value and
    /// orange when it differs.
    /// </summary>
    private void AssignYesNoTextAndColorToCell(ZenmevelGridCell Cell, bool TheirValue, bool MyValue) {
        Cell.Text = TheirValue ? gridCellYes : gridCellNo;
        Cell.ForegoundColor = TheirValue == MyValue ? yesColor : noColor;
    }

    /// <summary>
    /// While a request is pending, lblMessage alternates between two colours every 500 ms; once no
    /// request is pending, it is set back to AlmostWhite.
    /// </summary>
    protected override bool SubclassPreRender() {
        if (GetInternetServersWaitingOnResult) {
            if ((DateTime.Now - lastColorChangeTime).TotalMilliseconds > 500) {
                lastColorChangeTime = DateTime.Now;
                if (lblMessage.InnerColor == ColorMath.AlmostWhite)
                    lblMessage.InnerColor = ColorMath.LightYellow;
                else
                    lblMessage.InnerColor = ColorMath.AlmostWhite;
            }
        } else {
            lblMessage.InnerColor = ColorMath.AlmostWhite;
        }
        return true;
    }
    /// <summary>
    /// Runs each time the window opens: it resets the sort, requests page 0, and right-aligns the
    /// paging controls 10 pixels from the window edge, with Previous placed 10 pixels to the left
    /// of Next.
    /// </summary>
    protected override void SubclassPreShow() {
        //inits sort on window display
        LastSortOption = HostAdvertisementSortOption.None;
        LastSortUsingDescending = false;

        StartDiscovery(0);

        pagingNextButton.childBounds.x = Bounds.width - 10f - pagingNextButton.childBounds.width;
        pagingPreviousButton.childBounds.x = pagingNextButton.childBounds.xMin - 10f - pagingPreviousButton.childBounds.width;
        pagingStatusLabel.childBounds.x = Bounds.width - 10f - pagingStatusLabel.childBounds.width;
    }

    //things that are actions for the window:
    private void ProcessClick_Back() {	
        // Hides every window, then flags the main menu to be drawn on the next GUI frame.
        ZenmevelGUIManager.Instance.HideAllWindows();	
        MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;	
    }

    //Trying to contact the global host advertisement service
    public void StartDiscovery(int StartingGridPage) {
        // Clears the grid and the list before the request, so old entries never mix with the new
        // page.
        ClearHostListGrid();
        ServerEntryList.Clear();

        lblMessage.SetText(Language.Current.GetValue("FindingInternetServers"), BitmapFontType.SommetBlackOutline, 13);

        GetInternetServers(StartingGridPage);//calls the webservice
    }
    /// <summary>
    /// Does not cancel the request; it only sets the result message from ServerEntryList, using red
    /// "none found" text when the list is empty. Handlers call it just before StartDiscovery, which
    /// then overwrites the message.
    /// </summary>
    public void StopDiscovery() {
        if (ServerEntryList.Count == 0) {
            lblMessage.SetText(Language.Current.GetValue("NoServersFound"), BitmapFontType.SommetBlackOutline, 13);
            lblMessage.InnerColor = ColorMath.LightRed;
        } else {
            lblMessage.SetText(Language.Current.GetValue("SearchComplete"), BitmapFontType.SommetBlackOutline, 13);
            lblMessage.InnerColor = ColorMath.AlmostWhite;
        }
    }

    /// <summary>
    /// Set while a request is outstanding; the toggles, Try Again and the paging buttons do nothing
    /// while it is set, and SubclassPreRender blinks the message.
    /// </summary>
    private bool GetInternetServersWaitingOnResult = false;
    /// <summary>
    /// Zero-based page of the last request, used by the paging buttons and the status label.
    /// </summary>
    private int GetInternetServersLastPageToLoad = 0;
    private void GetInternetServers(int PageToLoad) {
        // Both fields are set before the call, so the page and the waiting state are already in
        // place when the callback runs.
        GetInternetServersLastPageToLoad = PageToLoad;
        GetInternetServersWaitingOnResult = true;

        // Request parameters as name/value pairs; booleans go through Configuration.WriteBool.
        List<Pair<string, string>> elements = new List<Pair<string, string>>();
        elements.Add( Pair<string,string>.Create("StartingPage", PageToLoad.ToString()) );
        elements.Add( Pair<string,string>.Create("ExcludeRecordsWithNoRoom", Configuration.WriteBool(excludeRecordsWithNoRoomToggle.GetIsOn())) );
        elements.Add( Pair<string,string>.Create("ExcludeRecordsWithDifferentVersion", Configuration.WriteBool(excludeRecordsWithDifferentVersionToggle.GetIsOn())) );
        elements.Add( Pair<string,string>.Create("ExcludeServerNamesNotContaining", serverNameFilterTextbox.GetText()) );
        elements.Add( Pair<string,string>.Create("SortOption", LastSortOption.ToString()) );
        elements.Add( Pair<string,string>.Create("SortUsingDescending", Configuration.WriteBool(LastSortUsingDescending)) );
        // The extra flag is sent only when latency simulation is on in the local settings.
        if (Game.Instance.GameSettings.SimulateLatency)
            elements.Add( Pair<string,string>.Create("IsDevelopmentTest", Configuration.WriteBool(true)) );
        
        ZenmevelWebServices.Instance.InvokeWebService( "Valley2GetRecentHostAdvertisements", elements,
                    delegate(string ResultData) {
            // Clearing and parsing happen under a lock on the grid.
            lock (hostListGrid) {
                ClearHostListGrid();

                // Reply format: one server per line, with fields split by '|'.
                string[] resultArray = ResultData.Split('\n');//server line separator
                foreach (string resultString in resultArray) {
                    string[] componentArray = resultString.Split('|');//field separator
                    // Only lines with 11 or more fields are parsed; shorter lines, including a
                    // blank trailing one, are skipped without a log.
                    if (componentArray.Length > 10) {
                        try {
                            string ipAddressString;
                            // The service can send this marker instead of an address; it becomes
                            // HadSamePublicIP, which the Connect click refuses.
                            if (componentArray[0] == "SamePublicIPAsRequestor")
                                ipAddressString = "HadSamePublicIP";
                            else
                                ipAddressString = new System.Net.IPAddress( Convert.ToInt32(componentArray[0]) ).ToString();
                            // Fields 1 to 8 must convert, or the catch below logs the line and
                            // drops it.
                            short gameVersion = Convert.ToInt16(componentArray[1]);
                            short currentConnectedPlayers = Convert.ToInt16(componentArray[2]);
                            short maxConnectedPlayers = Convert.ToInt16(componentArray[3]);
                            int totalPlayerAccounts = Convert.ToInt32(componentArray[4]);
                            int worldLevel = Convert.ToInt32(componentArray[5]);
                            int turnNumber = Convert.ToInt32(componentArray[6]);
                            string serverMessage = componentArray[7];
                            int portNumber = Convert.ToInt32(componentArray[8]);
                            int temp;
                            // Difficulties are handled more leniently: an unparsable value
                            // defaults to d3_Adept or d3_Rook instead of dropping the line.
                            if (!int.TryParse(componentArray[9], out temp))
                                temp = (int)CombatDifficultyLevel.d3_Adept;
                            CombatDifficultyLevel actionDifficulty = (CombatDifficultyLevel)temp;
                            if (!int.TryParse(componentArray[10], out temp))
                                temp = (int)StrategicDifficultyLevel.d3_Rook;
                            StrategicDifficultyLevel strategicDifficulty = (StrategicDifficultyLevel)temp;

                            // A sound plays for each entry parsed.
                            Game.Instance.PlaySound("CraftingRecipeLearned", SoundType.Interface);
                            ServerEntryList.Add(new ServerEntryForFindInternetGames(ipAddressString, serverMessage,
                                                                                gameVersion, currentConnectedPlayers, maxConnectedPlayers, totalPlayerAccounts,
                                                                                worldLevel, turnNumber, portNumber, actionDifficulty, strategicDifficulty));
                        } catch (Exception ex) {
                            // A bad line is logged and skipped; the rest of the reply still loads.
                            ZenmevelDebugging.ZenmevelDebugLog("Was Unable to parse this line as a server ad due to error; line: " + System.Environment.NewLine + resultString + System.Environment.NewLine + "error:" + ex.Message, Verbosity.Displayed);
                        }
                    }
                }
            }
            // After parsing, the waiting flag is cleared, the grid is rebuilt from the list, and
            // the result message is set.
            GetInternetServersWaitingOnResult = false;
            RefreshHostListGridFromData();
            StopDiscovery();
        });
    }
}
