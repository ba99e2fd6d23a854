/*
 * Lets the player pick which account name to play under, either from a list of ID and name pairs
 * supplied by the caller or by typing a new one. Show stores the list, the callback and whether
 * cancelling is allowed, then rebuilds the controls from them. Every choice, whether clicked or
 * typed, ends in HandleChoice. HandleChoice passes the pair to the callback and closes the popup
 * unless the callback returns false. Closing runs the window's new-game reset, which drops the
 * stored list and callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Asks which player account to play as: one of the customer ID and username pairs the caller
/// found, or a new name typed in (which goes with the local customer ID). The chosen pair is
/// handed to the caller's delegate; the popup closes when that returns true.
/// </summary>
public class ChangeUsernamePopup : AbstractZenmevelWindow
{
    public static ChangeUsernamePopup Instance = new ChangeUsernamePopup();

    private ZenmevelLabel lblExisting;
    private ZenmevelButtonTextlineSet lstExisting;
    private ZenmevelLabel lblNewName;
    private ZenmevelTextbox txtNewName;
    private ZenmevelButton btnCancel;
    private ZenmevelButton btnConfirm;

    /// <summary>
    /// A null or empty list hides the existing-accounts section entirely.
    /// </summary>
    private List<Pair<int, string>> IDUsernamePairs = null;
    /// <summary>
    /// When null, any choice closes the popup at once.
    /// </summary>
    private Func<Pair<int, string>, bool> UsernameChosenDelegate = null;
    private bool CanCancel = false;

    private ChangeUsernamePopup() : base()
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.DrawLayer = DrawLayer.GUI_MainPopupOnly;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
        this.IDUsernamePairs = null;
        this.UsernameChosenDelegate = null;
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "ChangeUsernamePopup_Header" );

        this.lblExisting = this.AddLabel( 400, 20, Language.Current.GetValue( "ChangeUsernamePopup_PickExisting" ) );
        this.lstExisting = this.AddButtonTextlineSet( 400, 150, null, null );
        this.lblNewName = this.AddLabel( 400, 20, Language.Current.GetValue( "ChangeUsernamePopup_NewName" ) );
        this.txtNewName = this.AddTextbox( 400, 26, "" );
        // The same limit and character rule as the username in the settings.
        this.txtNewName.MaxTextLength = 20;
        this.txtNewName.ValidationType = ZenmevelTextboxValidationType.SERIALIZATION_SAFE_TEXT;

        this.BeginRow();
        this.btnCancel = this.AddButton( 198, 26, Language.Current.GetValue( "Cancel" ), Close );
        this.btnConfirm = this.AddButton( 198, 26, Language.Current.GetValue( "OK" ), HandleNewNameConfirm );
        this.EndRow();

        this.SetFromControls();
        this.CenterWindow();
    }

    protected override void SubclassPreShow()
    {
        bool hasExisting = this.IDUsernamePairs != null && this.IDUsernamePairs.Count > 0;
        this.lblExisting.IsVisible = hasExisting;
        this.lstExisting.IsVisible = hasExisting;
        // Without cancelling, the Cancel button is both hidden and disabled, so the player must
        // make a choice.
        this.btnCancel.IsVisible = this.btnCancel.IsEnabled = this.CanCancel;

        // The list is rebuilt on every show, so earlier entries never pile up and the scroll
        // starts at the top.
        this.lstExisting.ClearItems();
        this.lstExisting.ResetScrollPosition();
        if ( hasExisting )
        {
            for ( int i = 0; i < this.IDUsernamePairs.Count; i++ )
            {
                // A fresh local on each pass gives every click delegate its own pair, rather than
                // all of them sharing the last one.
                Pair<int, string> pair = this.IDUsernamePairs[i];
                TextLine line = new TextLine( pair.RightItem, BitmapFontType.SommetBlackOutline, 14, ColorMath.MenuTextColor );
                line.ClickDelegate = delegate { HandleChoice( pair ); };
                this.lstExisting.AddItem( line );
            }
        }
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();

        return base.SubclassPreRender();
    }

    public void Show( List<Pair<int, string>> IDUsernamePairs, Func<Pair<int, string>, bool> UsernameChosenDelegate, bool CanCancel )
    {
        // Clears any earlier request first, so a pending callback from a previous Show can never
        // fire for this one.
        Close();

        // Builds the controls on first use, since the textbox below must exist before SetText is
        // called.
        if ( !this.HasInitialized )
            this.PreShow();

        this.IDUsernamePairs = IDUsernamePairs;
        this.UsernameChosenDelegate = UsernameChosenDelegate;
        this.CanCancel = CanCancel;
        this.txtNewName.SetText( Game.Instance.GameSettings.UsernameCurrentlyInUse );
        this.ShouldBeDrawnNextGUIFrame = true;
        // Called after the fields are set, because it reads them to decide what to show.
        this.SubclassPreShow();
        this.txtNewName.SetFocus();
        this.SetFocus();
    }

    public void Close()
    {
        this.ReinitializeForNewGame();
    }

    private void HandleNewNameConfirm()
    {
        string name = this.txtNewName.GetText().Trim();
        // A blank or all-space name is refused with a sound, and the popup stays open.
        if ( name.Length == 0 )
        {
            ZenmevelGUIManager.Instance.PlayInputRejectedSound();
            return;
        }
        // A typed name that is one of the listed accounts of this customer picks that account.
        if ( this.IDUsernamePairs != null )
        {
            for ( int i = 0; i < this.IDUsernamePairs.Count; i++ )
            {
                Pair<int, string> pair = this.IDUsernamePairs[i];
                // The match needs both the local customer ID and the exact, case-sensitive name. A
                // listed name under another ID therefore becomes a new pair with the local ID.
                if ( pair.LeftItem == Game.Instance.LocalCustomerID && pair.RightItem == name )
                {
                    HandleChoice( pair );
                    return;
                }
            }
        }
        HandleChoice( Pair<int, string>.Create( Game.Instance.LocalCustomerID, name ) );
    }

    private void HandleChoice( Pair<int, string> IDUsernamePair )
    {
        // A false result from the callback keeps the popup open, so the player can choose again.
        if ( this.UsernameChosenDelegate == null || this.UsernameChosenDelegate( IDUsernamePair ) )
            Close();
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        switch ( Bind )
        {
            case KeyBind.Confirm:
                // Confirm always takes the typed-name path, even while the list of existing
                // accounts is shown.
                HandleNewNameConfirm();
                return true;
            case KeyBind.Cancel:
                // The Cancel key is consumed even when cancelling is not allowed, so it cannot
                // reach other handlers.
                if ( this.CanCancel )
                    Close();
                return true;
        }
        return false;
    }
}
