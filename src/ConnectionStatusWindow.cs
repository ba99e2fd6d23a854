using UnityEngine;


/// <summary>
/// Shown while the client connects to a server: the latest status (connecting, or why the server
/// refused) and a button that gives up on the connection. Closed with the other windows once the
/// world arrives.
/// </summary>
public class ConnectionStatusWindow : AbstractZenmevelWindow
{
    public static ConnectionStatusWindow Instance = new ConnectionStatusWindow();

    private ZenmevelLabel lblStatus;
    private ZenmevelButton btnCancel;

    private string status = "";

    private ConnectionStatusWindow() : base()
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.DrawLayer = DrawLayer.GUI_LesserPopups3;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
        this.status = "";
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "ConnectionStatusWindow_Header" );
        this.lblStatus = this.AddLabel( 400, 20, "" );
        this.btnCancel = this.AddButton( 200, 26, Language.Current.GetValue( "Cancel" ), HandleCancelClick );
    }

    protected override void SubclassPreShow()
    {
        if ( this.status == "" )
            this.status = Language.Current.GetValue( "ConnectionStatusWindow_Connecting" );
        this.LayOutStatus();
    }

    private void LayOutStatus()
    {
        string measuredText = this.status;
        ZenmevelSize measuredSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref measuredText, 400, BitmapFontType.SommetBlackOutline, 14 );
        this.lblStatus.childBounds.x = 0;
        this.lblStatus.childBounds.y = 0;
        this.lblStatus.childBounds.width = Mathf.Max( 400, measuredSize.Width );
        this.lblStatus.childBounds.height = measuredSize.Height;
        this.lblStatus.SetText( measuredText, BitmapFontType.SommetBlackOutline, 14 );
        this.btnCancel.childBounds.y = this.lblStatus.childBounds.yMax + 10;
        this.SetFromControls();
        this.btnCancel.childBounds.x = ( this.Bounds.width - this.btnCancel.childBounds.width ) / 2;
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();

        return base.SubclassPreRender();
    }

    /// <summary>
    /// Shows Status in place of the previous one.
    /// </summary>
    public void SetStatus( string Status )
    {
        this.status = Status;
        if ( this.HasInitialized )
            this.LayOutStatus();
    }

    /// <summary>
    /// Gives up on the connection, or on a server that already refused: the client stops and the
    /// game is single player again.
    /// </summary>
    private void HandleCancelClick()
    {
        NetworkClientWrapper.Instance.ShutDown( false );
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerClient )
            Game.Instance.SetProcessMode( ProcessMode.SinglePlayer );
        this.ReinitializeForNewGame();
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        if ( Bind == KeyBind.Cancel )
        {
            HandleCancelClick();
            return true;
        }
        return false;
    }
}
