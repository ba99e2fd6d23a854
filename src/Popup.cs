/*
 * A single shared modal message window shows a caption and word-wrapped text with an OK button.
 * When an opt-out category is given, it also shows a second button that records the opt-out and
 * saves the settings. Show skips display entirely if that category is already opted out; otherwise
 * it resets the window through Close, copies the arguments into fields, sizes the OK button, then
 * lays out the label and buttons in SubclassPreShow. Either button and the Cancel key lead to
 * HandleOKClick, which runs the optional callback and closes unless that callback set
 * SuppressAutoCloseFromClick.
 */
using UnityEngine;


public class Popup : AbstractZenmevelWindow
{
    /// <summary>
    /// Built once with the private constructor; every caller shares this window, so a new Show
    /// replaces whatever popup is currently open.
    /// </summary>
    public static Popup Instance = new Popup();

    private ZenmevelLabel label;
    private ZenmevelButton btnOK;
    private ZenmevelButton btnOKAndOptOut;
    /// <summary>
    /// Reset to false at each OK click; a callback passed to Show can set it true to keep the
    /// window open after the callback runs.
    /// </summary>
    public bool SuppressAutoCloseFromClick;

    private string content = "";
    public bool ShouldApplyDoNotWorryConditions = false;
    private OptOutType OptOutType = OptOutType.None;

    private ZenmevelButtonClickDelegate OkClickedDelegate = null;


    private Popup() : base()
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.IsInterruptWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.AllowsKeyboardNavigation = true;
        this.DrawLayer = DrawLayer.GUI_MainPopupOnly;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.ToolbarText = "";
        this.content = "";
        this.ShouldBeDrawnNextGUIFrame = false;
        this.ShouldApplyDoNotWorryConditions = false;
        this.OptOutType = OptOutType.None;
    }

    protected override void SubclassInit()
    {
        this.label = this.AddLabel( 20,20, this.content );
        this.label.childBounds.y = 40;

        btnOK = this.AddButton( 100, 26, Language.Current.GetValue("OK"), HandleOKClick );
        btnOKAndOptOut = this.AddButton( 100, 26, Language.Current.GetValue("OptOutAndOKButton"), HandleOKAndOptOutClick );
        // Width is the measured caption text plus 40 pixels of padding, the same rule Show applies
        // to the OK button.
        btnOKAndOptOut.SetWidth( ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer( Language.Current.GetValue("OptOutAndOKButton"), btnOKAndOptOut.FontType, btnOKAndOptOut.CharacterSize ).Width + 40 );

        this.SetFromControls();
        this.CenterWindow();
        this.KeyboardNavigationMap = this.GetKeyboardNavigationMap();
    }

    protected override void SubclassPreShow()
    {
        string measuredText = content;
        // Wraps the content at 550 wide, rewriting measuredText with line breaks; the label takes
        // the returned size so the buttons sit below the wrapped text.
        ZenmevelSize measuredSize = Game.Instance.renderer.MeasureAndWordWrapSpriteText( ref measuredText, 550, BitmapFontType.SommetBlackOutline, 13 );
        this.label.childBounds.x = 20;
        this.label.childBounds.y = 20;
        this.label.childBounds.width = measuredSize.Width;
        this.label.childBounds.height = measuredSize.Height;
        this.label.SetText( measuredText, BitmapFontType.SommetBlackOutline, 13 );

        btnOK.childBounds.y = label.childBounds.yMax + 10;
        btnOK.childBounds.x = label.childBounds.x;

        btnOKAndOptOut.IsEnabled = btnOKAndOptOut.IsVisible = (this.OptOutType != OptOutType.None);
        if ( btnOKAndOptOut.IsVisible )
        {
            // Centers both buttons as a pair with a 10-pixel gap: window width 400, OK 100 and
            // opt-out 160 give x = (400-100-160-10)/2 = 65, and the opt-out button starts at 175.
            btnOK.childBounds.x = ((this.Bounds.width - btnOK.childBounds.width) - btnOKAndOptOut.childBounds.width - 10) / 2;
            btnOKAndOptOut.childBounds.y = btnOK.childBounds.y;
            btnOKAndOptOut.childBounds.x = btnOK.childBounds.xMax + 10;
        }
        else btnOK.childBounds.x = ((this.Bounds.width - btnOK.childBounds.width)) / 2;

        // Fits the window around the controls after layout; the keyboard map is rebuilt here
        // because only now is the opt-out button's visibility known.
        this.SetFromControls( 20,20, true );
        this.KeyboardNavigationMap = this.GetKeyboardNavigationMap();
    }

    protected override bool SubclassPreRender()
    {
        // Recentering every render frame keeps the window centered after SubclassPreShow has
        // changed its size.
        this.CenterWindow();

        return base.SubclassPreRender();
    }

    public void Show( string Caption, string Content, bool ApplyDoNotWorryConditions, OptOutType OptOutType )
    {
        Show( Caption, Content, ApplyDoNotWorryConditions, OptOutType, null, null, false );
    }

    public void Show( string Caption, string Content, bool ApplyDoNotWorryConditions, OptOutType OptOutType, ZenmevelButtonClickDelegate OkClickedDelegate )
    {
        Show( Caption, Content, ApplyDoNotWorryConditions, OptOutType, OkClickedDelegate, null, false );
    }

    public void Show( string Caption, string Content, bool ApplyDoNotWorryConditions, OptOutType OptOutType, ZenmevelButtonClickDelegate OkClickedDelegate, string OkButtonText, bool OmitMouseSupport )
    {
        // An opted-out category returns before Close runs, so a popup already on screen stays
        // open.
        if ( OptOutType != OptOutType.None && Game.Instance.GameSettings.OptOutStatuses[(int)OptOutType] == true )
            return;
        
        // Clears caption, content and opt-out type from any previous popup before the new values
        // are stored.
        Close();

        if ( !HasInitialized )
            PreShow();//this is important, as when first made these will not be instantiated yet
        
        this.ToolbarText = Caption;
        this.content = Content;
        this.OkClickedDelegate = OkClickedDelegate;
        this.ShouldBeDrawnNextGUIFrame = true;
        this.ShouldApplyDoNotWorryConditions = ApplyDoNotWorryConditions;
        this.OptOutType = OptOutType;

        if ( OkButtonText == null )
            this.btnOK.SetText( Language.Current.GetValue( "OK" ) );
        else
            this.btnOK.SetText( OkButtonText );
        // A null OkButtonText falls back to the localized OK for both the label and the width
        // measurement.
        this.btnOK.SetWidth( ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer( OkButtonText ?? Language.Current.GetValue( "OK" ), this.btnOK.FontType, this.btnOK.CharacterSize ).Width + 40 );


        SubclassPreShow();
    }

    public void Close()
    {
        // Closing works only through the state reset, which clears ShouldBeDrawnNextGUIFrame so
        // the window stops drawing.
        this.ReinitializeForNewGame();
    }

    public void HandleOKClick()
    {
        // Cleared before the callback runs so a suppression from an earlier click does not carry
        // over.
        SuppressAutoCloseFromClick = false;
        if ( this.OkClickedDelegate != null)
            this.OkClickedDelegate();
        if( !SuppressAutoCloseFromClick )
            Popup.Instance.Close();
    }

    public void HandleOKAndOptOutClick()
    {
        if ( this.OptOutType == OptOutType.None )
            HandleOKClick();
        else
        {
            // Settings are written to disk only when the flag actually changes.
            if ( Game.Instance.GameSettings.OptOutStatuses[(int)OptOutType] == false )
            {
                Game.Instance.GameSettings.OptOutStatuses[(int)OptOutType] = true;
                Game.Instance.GameSettings.SaveToDisk();
            }
            HandleOKClick();
        }
    }

    

    private WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        WindowKeyNavigationMap map = WindowKeyNavigationMap.Create();

        // OK sits at cell (0,0); the opt-out button is added to its right at (1,0) only when
        // visible.
        map.AddControl( btnOK, 0,0, 1, 1, true );
        if ( btnOKAndOptOut.IsVisible )
            map.AddControl( btnOKAndOptOut, 1, 0, 1, 1 );

        return map;
    }


    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
            case KeyBind.Cancel:
                AbstractZenmevelControl activeControl = this.KeyboardNavigationMap.GetCurrentControl();
                // Cancel acts like a click on the focused button, defaulting to OK when nothing
                // has focus.
                if ( activeControl == null )
                    HandleOKClick(); //Do whichever is default anyway
                else if ( activeControl == this.btnOKAndOptOut )
                    HandleOKAndOptOutClick();
                else
                    HandleOKClick();
                // Returning true marks Cancel as handled; any other bind returns false.
                return true;
        }
        return false;
    }

}
