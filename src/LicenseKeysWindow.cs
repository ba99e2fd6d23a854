/*
 * Popup that shows the licence status and lets the player enter a key. SubclassPreShow fills the
 * textbox from the saved setting and sets the status label. Apply saves the trimmed key and has
 * Game.CheckLicenseKey judge it; the window then either closes or stays open with an invalid-key
 * message. The Confirm and Cancel keys do the same as the two buttons.
 */
using System;


/// <summary>
/// Shows whether the game runs in trial mode and takes a licence key: the key is stored in the
/// settings and checked by Game.CheckLicenseKey, which alone decides whether trial mode ends.
/// </summary>
public class LicenseKeysWindow : AbstractZenmevelWindow
{
    public static LicenseKeysWindow Instance = new LicenseKeysWindow();

    private ZenmevelLabel lblState;
    private ZenmevelTextbox txtLicenseKey;
    private ZenmevelButton btnClose;
    private ZenmevelButton btnApply;

    private LicenseKeysWindow() : base()
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.DrawLayer = DrawLayer.GUI_LesserPopups3;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "LicenseKeysAndExpansions" );
        this.lblState = this.AddLabel( 400, 40, "" );
        this.AddAutosizedOneLineLabel( Language.Current.GetValue( "LicenseKeysWindow_EnterKey" ) );
        this.txtLicenseKey = this.AddTextbox( 400, 26, "" );
        // Caps the textbox at 50 characters.
        this.txtLicenseKey.MaxTextLength = 50;

        this.BeginRow();
        this.btnClose = this.AddButton( 198, 26, Language.Current.GetValue( "Cancel" ), HandleCloseClick );
        this.btnApply = this.AddButton( 198, 26, Language.Current.GetValue( "LicenseKeysWindow_Apply" ), HandleApplyClick );
        this.EndRow();

        this.SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        this.txtLicenseKey.SetText( Game.Instance.GameSettings.LicenseKey );
        this.ShowState();
    }

    private void ShowState()
    {
        // When licensed, the localized text is used as a format string with
        // Game.Instance.LocalCustomerID as its argument.
        if ( Game.Instance.IsTrialModeEffective )
            this.lblState.SetText( Language.Current.GetValue( "LicenseKeysWindow_TrialMode" ) );
        else
            this.lblState.SetText( String.Format( Language.Current.GetValue( "LicenseKeysWindow_Licensed" ), Game.Instance.LocalCustomerID ) );
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();

        return base.SubclassPreRender();
    }

    private void HandleApplyClick()
    {
        // Surrounding whitespace is trimmed, so a pasted key with spaces or a newline is stored as
        // the bare key.
        string key = this.txtLicenseKey.GetText().Trim();
        Game.Instance.GameSettings.LicenseKey = key;
        // The key is saved before it is checked. Even a rejected key therefore stays in the
        // settings and reappears the next time the window opens.
        Game.Instance.GameSettings.SaveToDisk();
        Game.Instance.CheckLicenseKey( key );
        // ShowState refreshes the label first. If trial mode is still in effect, the invalid-key
        // message then overwrites it.
        this.ShowState();
        if ( Game.Instance.IsTrialModeEffective )
        {
            ZenmevelGUIManager.Instance.PlayInputRejectedSound();
            this.lblState.SetText( Language.Current.GetValue( "LicenseKeysWindow_InvalidKey" ) );
        }
        else
            this.ShouldBeDrawnNextGUIFrame = false;
    }

    private void HandleCloseClick()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        switch ( Bind )
        {
            // Confirm applies the key and Cancel closes without saving. Returning true marks the
            // key as handled.
            case KeyBind.Confirm:
                HandleApplyClick();
                return true;
            case KeyBind.Cancel:
                HandleCloseClick();
                return true;
        }
        return false;
    }
}
