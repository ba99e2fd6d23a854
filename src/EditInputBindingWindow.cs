using System;
using UnityEngine;


/// <summary>
/// Changes one bind to the next key the player presses (InputBindingSet.SetNewKey), or clears
/// its keys, then saves the bindings and goes back to InputBindingsMenu. Mouse buttons are not
/// taken, so the window's own buttons can be clicked.
/// </summary>
public class EditInputBindingWindow : AbstractZenmevelWindow
{
    public static EditInputBindingWindow Instance = new EditInputBindingWindow();

    private static KeyCode[] keysThatCanBeBound = null;

    private ZenmevelLabel lblPrompt;
    private ZenmevelLabel lblCurrentKeys;
    private KeyBind BindToEdit = KeyBind.None;

    private EditInputBindingWindow() : base()
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.DrawLayer = DrawLayer.GUI_LesserPopups3;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
        this.BindToEdit = KeyBind.None;
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "EditInputBindingWindow_Header" );
        this.lblPrompt = this.AddLabel( 400, 20, "" );
        this.lblCurrentKeys = this.AddLabel( 400, 20, "" );

        this.BeginRow();
        this.AddButton( 198, 26, Language.Current.GetValue( "EditInputBindingWindow_ClearKeys" ), delegate
        {
            InputBindingSet.Current.ClearKeys( this.BindToEdit );
            this.SaveAndGoBack();
        } );
        this.AddButton( 198, 26, Language.Current.GetValue( "Cancel" ), GoBack );
        this.EndRow();

        this.SetFromControls();
    }

    public void Show( KeyBind Bind )
    {
        if ( !this.HasInitialized )
            this.PreShow();
        this.BindToEdit = Bind;
        KeyBindData data = KeyBindData.GetDataForBind( Bind );
        string name = data == null || string.IsNullOrEmpty( data.Name ) ? Bind.ToString() : data.Name;
        this.lblPrompt.SetText( String.Format( Language.Current.GetValue( "EditInputBindingWindow_PressKey" ), name ) );
        this.lblCurrentKeys.SetText( String.Format( Language.Current.GetValue( "EditInputBindingWindow_CurrentKeys" ), InputBindingSet.Current.GetKeysDescription( Bind ) ) );
        this.ShouldBeDrawnNextGUIFrame = true;
        this.SetFocus();
    }

    /// <summary>
    /// Waits for a key to go down while the window is shown.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        if ( !this.ShouldBeDrawnNextGUIFrame || this.BindToEdit == KeyBind.None )
            return;
        if ( keysThatCanBeBound == null )
        {
            keysThatCanBeBound = Array.FindAll( (KeyCode[])Enum.GetValues( typeof( KeyCode ) ),
                delegate( KeyCode Key ) { return Key != KeyCode.None && ( Key < KeyCode.Mouse0 || Key > KeyCode.Mouse6 ); } );
        }
        for ( int i = 0; i < keysThatCanBeBound.Length; i++ )
        {
            if ( !Input.GetKeyDown( keysThatCanBeBound[i] ) )
                continue;
            InputBindingSet.Current.SetNewKey( this.BindToEdit, keysThatCanBeBound[i] );
            this.SaveAndGoBack();
            return;
        }
    }

    private void SaveAndGoBack()
    {
        InputBindingSet.Current.SaveToDisk();
        this.GoBack();
    }

    private void GoBack()
    {
        this.ReinitializeForNewGame();
        InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    }

    /// <summary>
    /// Every bind is kept from the other windows while a key is awaited: the key pressed is for
    /// the binding, not for what it is bound to now.
    /// </summary>
    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        return true;
    }
}
