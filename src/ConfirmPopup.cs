using UnityEngine;


/// <summary>
/// A question with a confirm and a cancel button. Confirm runs the caller's confirm delegate,
/// cancel its cancel delegate (either may be null); both close the popup first.
/// </summary>
public class ConfirmPopup : AbstractZenmevelWindow
{
    public static ConfirmPopup Instance = new ConfirmPopup();

    private ZenmevelLabel label;
    private ZenmevelButton btnConfirm;
    private ZenmevelButton btnCancel;

    private string content = "";
    private ZenmevelButtonClickDelegate ConfirmClickedDelegate = null;
    private ZenmevelButtonClickDelegate CancelClickedDelegate = null;

    private ConfirmPopup() : base()
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.IsInterruptWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.DrawLayer = DrawLayer.GUI_MainPopupOnly;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.ToolbarText = "";
        this.content = "";
        this.ShouldBeDrawnNextGUIFrame = false;
        this.ConfirmClickedDelegate = null;
        this.CancelClickedDelegate = null;
    }

    protected override void SubclassInit()
    {
        this.label = this.AddLabel( 20, 20, this.content );

        this.BeginRow();
        this.btnConfirm = this.AddButton( 100, 26, Language.Current.GetValue( "Yes" ), HandleConfirmClick );
        this.btnCancel = this.AddButton( 100, 26, Language.Current.GetValue( "No" ), HandleCancelClick );
        this.EndRow();

        this.SetFromControls();
        this.CenterWindow();
        this.KeyboardNavigationMap = this.GetKeyboardNavigationMap();
    }

    protected override void SubclassPreShow()
    {
        string measuredText = content;
        ZenmevelSize measuredSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref measuredText, 550, BitmapFontType.SommetBlackOutline, 13 );
        this.label.childBounds.x = 20;
        this.label.childBounds.y = 20;
        this.label.childBounds.width = measuredSize.Width;
        this.label.childBounds.height = measuredSize.Height;
        this.label.SetText( measuredText, BitmapFontType.SommetBlackOutline, 13 );

        this.btnConfirm.childBounds.y = this.label.childBounds.yMax + 10;
        this.btnCancel.childBounds.y = this.btnConfirm.childBounds.y;

        // Sized first so the buttons can be centred as one group with a 10 gap.
        this.SetFromControls( 20, 20 );
        this.btnConfirm.childBounds.x = ( this.Bounds.width - this.btnConfirm.childBounds.width - this.btnCancel.childBounds.width - 10 ) / 2;
        this.btnCancel.childBounds.x = this.btnConfirm.childBounds.xMax + 10;
    }

    protected override bool SubclassPreRender()
    {
        // Recentred every frame because SubclassPreShow resizes the window to fit its contents.
        this.CenterWindow();

        return base.SubclassPreRender();
    }

    public void Show( string Caption, string Content, ZenmevelButtonClickDelegate ConfirmClickedDelegate )
    {
        Show( Caption, Content, OptOutType.None, ConfirmClickedDelegate, null, null, null, false );
    }

    public void Show( string Caption, string Content, ZenmevelButtonClickDelegate ConfirmClickedDelegate, ZenmevelButtonClickDelegate CancelClickedDelegate )
    {
        Show( Caption, Content, OptOutType.None, ConfirmClickedDelegate, CancelClickedDelegate, null, null, false );
    }

    public void Show( string Caption, string Content, ZenmevelButtonClickDelegate ConfirmClickedDelegate, ZenmevelButtonClickDelegate CancelClickedDelegate,
        string ConfirmButtonText, string CancelButtonText )
    {
        Show( Caption, Content, OptOutType.None, ConfirmClickedDelegate, CancelClickedDelegate, ConfirmButtonText, CancelButtonText, false );
    }

    /// <summary>
    /// Null button texts mean Yes and No. A question the player has opted out of is taken as
    /// confirmed without being shown. With IsKeyboardNavigable the arrow keys move between the two
    /// buttons and Confirm presses the one under the cursor; otherwise Confirm always confirms.
    /// </summary>
    public void Show( string Caption, string Content, OptOutType OptOutType, ZenmevelButtonClickDelegate ConfirmClickedDelegate, ZenmevelButtonClickDelegate CancelClickedDelegate,
        string ConfirmButtonText, string CancelButtonText, bool IsKeyboardNavigable )
    {
        if ( OptOutType != OptOutType.None && Game.Instance.GameSettings.OptOutStatuses[(int)OptOutType] == true )
        {
            if ( ConfirmClickedDelegate != null )
                ConfirmClickedDelegate();
            return;
        }

        // Close clears caption, content and delegates, so every field below is set after it.
        Close();

        if ( !HasInitialized )
            PreShow();

        this.ToolbarText = Caption;
        this.content = Content;
        this.ConfirmClickedDelegate = ConfirmClickedDelegate;
        this.CancelClickedDelegate = CancelClickedDelegate;
        this.AllowsKeyboardNavigation = IsKeyboardNavigable;
        this.ShouldBeDrawnNextGUIFrame = true;

        SetButtonText( this.btnConfirm, ConfirmButtonText ?? Language.Current.GetValue( "Yes" ) );
        SetButtonText( this.btnCancel, CancelButtonText ?? Language.Current.GetValue( "No" ) );

        SubclassPreShow();
        this.KeyboardNavigationMap = this.GetKeyboardNavigationMap();
    }

    private static void SetButtonText( ZenmevelButton Button, string Text )
    {
        Button.SetText( Text );
        Button.SetWidth( Mathf.Max( 100, ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer( Text, Button.FontType, Button.CharacterSize ).Width + 40 ) );
    }

    public void Close()
    {
        this.ReinitializeForNewGame();
    }

    public void HandleConfirmClick()
    {
        // Closed before the callback, so the callback may open this popup again with a new question.
        ZenmevelButtonClickDelegate toCall = this.ConfirmClickedDelegate;
        Close();
        if ( toCall != null )
            toCall();
    }

    public void HandleCancelClick()
    {
        ZenmevelButtonClickDelegate toCall = this.CancelClickedDelegate;
        Close();
        if ( toCall != null )
            toCall();
    }

    private WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        WindowKeyNavigationMap map = WindowKeyNavigationMap.Create();
        map.AddControl( btnConfirm, 0, 0, 1, 1, true );
        map.AddControl( btnCancel, 1, 0, 1, 1 );
        return map;
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        switch ( Bind )
        {
            case KeyBind.Confirm:
                // Keyboard navigation presses the button under the cursor instead.
                if ( this.AllowsKeyboardNavigation )
                    return false;
                HandleConfirmClick();
                return true;
            case KeyBind.Cancel:
                HandleCancelClick();
                return true;
        }
        return false;
    }
}
