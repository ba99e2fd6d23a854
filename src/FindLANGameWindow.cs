/*
 * Lists the servers found by LAN discovery and connects to one when it is clicked. Opening the
 * window and the Refresh button both clear the list, reset the listed count to -1 and restart
 * discovery through NetworkClientWrapper. Each render compares that count with the number of
 * discovered servers and rebuilds the whole list when they differ. Back and the Cancel key shut
 * the client wrapper down and return to the main menu.
 */
using System;
using System.Net;


/// <summary>
/// Lists the servers on the local network that answered NetworkClientWrapper's discovery (which
/// MainCameraLogic checks every frame); clicking one connects to it.
/// </summary>
public class FindLANGameWindow : AbstractZenmevelWindow
{
    public static FindLANGameWindow Instance = new FindLANGameWindow();

    private ZenmevelLabel lblSearching;
    private ZenmevelButtonTextlineSet lstServers;
    /// <summary>
    /// -1 can never equal a list Count, so the first render after a search rebuilds the list and
    /// sets the searching label's visibility.
    /// </summary>
    private int serversListed = -1;

    private FindLANGameWindow() : base()
    {
        this.IsPaletteStyleWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.DrawLayer = DrawLayer.GUI_LesserPopups;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "MainMen_btnMultiPlayerServerOnLAN" );
        this.lblSearching = this.AddLabel( 400, 20, Language.Current.GetValue( "FindLANGameWindow_Searching" ) );
        this.lstServers = this.AddButtonTextlineSet( 400, 200, null, null );

        this.BeginRow();
        this.AddButton( 198, 26, Language.Current.GetValue( "Back" ), HandleBackClick );
        this.AddButton( 198, 26, Language.Current.GetValue( "FindLANGameWindow_Refresh" ), StartSearch );
        this.EndRow();

        this.SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        this.StartSearch();
    }

    private void StartSearch()
    {
        this.lstServers.ClearItems();
        // Without this reset, a new search that finds as many servers as the last one (say 2 and
        // 2) would leave the just-cleared list empty.
        this.serversListed = -1;
        NetworkClientWrapper.Instance.StartLANDiscovery();
    }

    /// <summary>
    /// The list is built again whenever another server has answered.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        NetworkClientWrapper client = NetworkClientWrapper.Instance;
        if ( this.serversListed != client.DiscoveredLANServers.Count )
        {
            this.serversListed = client.DiscoveredLANServers.Count;
            this.lstServers.ClearItems();
            for ( int i = 0; i < client.DiscoveredLANServers.Count; i++ )
            {
                string serverName = client.DiscoveredLANServers[i].LeftItem;
                // Declared inside the loop, so each click delegate captures its own endpoint
                // rather than the last one.
                IPEndPoint server = client.DiscoveredLANServers[i].RightItem;
                TextLine line = new TextLine( serverName + " (" + server + ")", BitmapFontType.SommetBlackOutline, 14, ColorMath.MenuTextColor );
                line.ClickDelegate = delegate
                {
                    ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                    NetworkClientWrapper.Instance.ConnectClient( server.Address.ToString(), server.Port );
                };
                this.lstServers.AddItem( line );
            }
            // The searching text shows only while no server has answered.
            this.lblSearching.IsVisible = this.serversListed == 0;
        }
        // Runs on every render, not only after a rebuild.
        this.CenterWindow();

        return base.SubclassPreRender();
    }

    private void HandleBackClick()
    {
        // Stops the discovery; there is no connection yet to drop.
        NetworkClientWrapper.Instance.ShutDown( false );
        this.ShouldBeDrawnNextGUIFrame = false;
        MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        if ( Bind == KeyBind.Cancel )
        {
            HandleBackClick();
            // True marks the Cancel key as handled; any other bind is left to the caller.
            return true;
        }
        return false;
    }
}
