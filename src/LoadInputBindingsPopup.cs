/*
 * Popup that lists the shipped binding sets by file name. Show rebuilds the list on every call,
 * with one line per .txt file in InputBindingSet.GetShippedSetFolder(), and then makes the window
 * visible. Clicking a line loads that set through InputBindingSet.LoadShippedSet and returns to
 * SettingsMenu; the Cancel button and key return there too.
 */
using System;
using System.IO;
using UnityEngine;


/// <summary>
/// Lists the sets of bindings shipped with the game (the files of InputBindings/ in the data
/// folder); the one clicked replaces the player's bindings. Goes back to the settings either way.
/// </summary>
public class LoadInputBindingsPopup : AbstractZenmevelWindow
{
    public static LoadInputBindingsPopup Instance = new LoadInputBindingsPopup();

    private ZenmevelButtonTextlineSet lstSets;

    private LoadInputBindingsPopup() : base()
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
        this.ToolbarText = Language.Current.GetValue( "LoadControlDefaults" );
        this.AddAutosizedOneLineLabel( Language.Current.GetValue( "LoadInputBindingsPopup_Instructions" ) );
        this.lstSets = this.AddButtonTextlineSet( 400, 200, null, null );
        this.AddButton( 400, 26, Language.Current.GetValue( "Cancel" ), GoBack );
        this.SetFromControls();
    }

    public void Show()
    {
        // Runs PreShow first when the window has not yet initialized, before lstSets is used
        // below.
        if ( !this.HasInitialized )
            this.PreShow();

        this.lstSets.ClearItems();
        // Each opening starts at the top of a freshly emptied list.
        this.lstSets.ResetScrollPosition();
        string folder = InputBindingSet.GetShippedSetFolder();
        // A missing folder yields an empty list rather than an exception.
        string[] files = Directory.Exists( folder ) ? Directory.GetFiles( folder, "*.txt" ) : new string[0];
        // Sorted without regard to case, so the order does not depend on the order
        // Directory.GetFiles returns.
        Array.Sort( files, StringComparer.OrdinalIgnoreCase );
        for ( int i = 0; i < files.Length; i++ )
        {
            // setName is declared inside the loop body, so each click delegate captures its own
            // file name.
            string setName = Path.GetFileNameWithoutExtension( files[i] );
            TextLine line = new TextLine( setName, BitmapFontType.SommetBlackOutline, 14, ColorMath.MenuTextColor );
            line.ClickDelegate = delegate
            {
                InputBindingSet.LoadShippedSet( setName );
                this.GoBack();
            };
            this.lstSets.AddItem( line );
        }
        this.ShouldBeDrawnNextGUIFrame = true;
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();

        return base.SubclassPreRender();
    }

    private void GoBack()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
        SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        if ( Bind == KeyBind.Cancel )
        {
            GoBack();
            return true;
        }
        return false;
    }
}
