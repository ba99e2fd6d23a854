/*
 * Shows a single shared popup with an address box and a port box that accepts only integers from 1
 * to 65535, and refills the port from the game settings each time it opens. Connect trims the
 * address and, if it is empty, plays a rejection sound; otherwise it shows the connection status
 * window and passes the address and parsed port to the network client. Back hides this window and
 * reopens the main menu. The Confirm and Cancel keys call the same two handlers.
 */
using System;


/// <summary>
/// Connects to a server by its address and port, from the multiplayer menu. The window stays
/// under ConnectionStatusWindow while the client connects, so a failed try can be corrected.
/// </summary>
public class DirectConnectWindow : AbstractZenmevelWindow
{
    public static DirectConnectWindow Instance = new DirectConnectWindow();

    private ZenmevelTextbox txtAddress;
    private ZenmevelTextbox txtPort;

    private DirectConnectWindow() : base()
    {
        this.IsPaletteStyleWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.DrawLayer = DrawLayer.GUI_LesserPopups;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        // A new game starts with this window hidden.
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "MainMen_btnMultiPlayerServerDirectConnect" );
        this.AddAutosizedOneLineLabel( Language.Current.GetValue( "DirectConnectWindow_Address" ) );
        this.txtAddress = this.AddTextbox( 400, 26, "" );
        this.AddAutosizedOneLineLabel( Language.Current.GetValue( "DirectConnectWindow_Port" ) );
        this.txtPort = this.AddTextbox( 100, 26, "" );
        this.txtPort.ValidationType = ZenmevelTextboxValidationType.INTEGER;
        // 1 to 65535 is the valid port range; 0 is left out.
        this.txtPort.MinimumValueDelegate = delegate { return 1; };
        this.txtPort.MaximumValueDelegate = delegate { return 65535; };

        this.BeginRow();
        this.AddButton( 198, 26, Language.Current.GetValue( "Back" ), HandleBackClick );
        this.AddButton( 198, 26, Language.Current.GetValue( "DirectConnectWindow_Connect" ), HandleConnectClick );
        this.EndRow();

        this.SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        // Refilled on every show, so an edited port goes back to the saved setting when the window
        // is reopened.
        this.txtPort.SetText( Game.Instance.GameSettings.NetworkPort.ToString() );
        this.txtAddress.SetFocus();
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();

        return base.SubclassPreRender();
    }

    private void HandleConnectClick()
    {
        string address = this.txtAddress.GetText().Trim();
        if ( address.Length == 0 )
        {
            ZenmevelGUIManager.Instance.PlayInputRejectedSound();
            return;
        }
        // This window is not hidden here, so it stays drawn beneath the status window while the
        // client connects.
        ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
        NetworkClientWrapper.Instance.ConnectClient( address, Convert.ToInt32( this.txtPort.GetText() ) );
    }

    private void HandleBackClick()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
        MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        switch ( Bind )
        {
            case KeyBind.Confirm:
                HandleConnectClick();
                return true;
            case KeyBind.Cancel:
                HandleBackClick();
                return true;
        }
        // Binds other than Confirm and Cancel are reported as not handled.
        return false;
    }
}
