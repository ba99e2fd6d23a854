/*
 * Builds a settings window that lists each KeyBind with its keys. SubclassInit lays out the fixed
 * controls once. SubclassPreShow rebuilds the list from InputBindingSet.Current each time the
 * window opens, and it records each line in linesByBind by bind index. SubclassPreRender then uses
 * that array to recolour the lines every frame from Game.Instance.ActiveKeyBinds. Clicking a line,
 * the defaults button or Back hides this window and hands control to EditInputBindingWindow,
 * LoadInputBindingsPopup or SettingsMenu.
 */
using System;
using UnityEngine;


/// <summary>
/// Lists every key bind with its keys, opened from the settings. A bind held down right now is
/// lit, so the player can try the keys; clicking a bind opens EditInputBindingWindow for it.
/// </summary>
public class InputBindingsMenu : AbstractZenmevelWindow
{
    public static InputBindingsMenu Instance = new InputBindingsMenu();

    private ZenmevelButtonTextlineSet lstBindings;
    /// <summary>
    /// Indexed by (int)KeyBind. Slot 0 (None) is never filled, and every slot stays null until the
    /// first SubclassPreShow.
    /// </summary>
    private readonly TextLine[] linesByBind = new TextLine[(int)KeyBind.Length];

    private InputBindingsMenu() : base()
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
        this.ToolbarText = Language.Current.GetValue( "ViewControls" );
        this.AddAutosizedOneLineLabel( Language.Current.GetValue( "InputBindingsMenu_Instructions" ) );
        this.lstBindings = this.AddButtonTextlineSet( 600, 500, null, null );
        this.lstBindings.CenterTextHorizontally = false;

        this.BeginRow();
        this.AddButton( 296, 26, Language.Current.GetValue( "LoadControlDefaults" ), delegate
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            LoadInputBindingsPopup.Instance.Show();
        } );
        this.AddButton( 296, 26, Language.Current.GetValue( "Back" ), HandleBackClick );
        this.EndRow();

        this.SetFromControls();
    }

    /// <summary>
    /// The list is built again each time the menu shows, so it has any binding just changed.
    /// </summary>
    protected override void SubclassPreShow()
    {
        InputBindingSet bindings = InputBindingSet.Current;
        this.lstBindings.ClearItems();
        // Starts past None and stops before Length, so only real binds get a line.
        for ( KeyBind bind = KeyBind.None + 1; bind < KeyBind.Length; bind++ )
        {
            KeyBindData data = KeyBindData.GetDataForBind( bind );
            // Falls back to the enum name when the bind has no data or its name is empty.
            string name = data == null || string.IsNullOrEmpty( data.Name ) ? bind.ToString() : data.Name;
            TextLine line = new TextLine( name + ": " + bindings.GetKeysDescription( bind ), BitmapFontType.SommetBlackOutline, 14, ColorMath.MenuTextColor, 0 );
            // A for loop shares one bind variable across all iterations. Without this
            // per-iteration copy, every click delegate would see the final value, KeyBind.Length.
            KeyBind bindToEdit = bind;
            line.ClickDelegate = delegate
            {
                this.ShouldBeDrawnNextGUIFrame = false;
                EditInputBindingWindow.Instance.Show( bindToEdit );
            };
            if ( data != null && !string.IsNullOrEmpty( data.Description ) )
                line.MouseoverDelegate = delegate { ZenmevelGUIManager.Instance.AddLineToNextTooltip( data.Description ); };
            this.linesByBind[(int)bind] = line;
            this.lstBindings.AddItem( line );
        }
    }

    protected override bool SubclassPreRender()
    {
        for ( KeyBind bind = KeyBind.None + 1; bind < KeyBind.Length; bind++ )
        {
            // Skips lines that have not been built yet. A bind with any active input source is
            // drawn yellow, and the others use the menu colour.
            if ( this.linesByBind[(int)bind] != null )
                this.linesByBind[(int)bind].InnerColor = Game.Instance.ActiveKeyBinds[(int)bind] != InputSource.None ? ColorMath.Yellow : ColorMath.MenuTextColor;
        }
        this.CenterWindow();

        return base.SubclassPreRender();
    }

    private void HandleBackClick()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
        SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        // Returning true marks Cancel as handled here, so it acts like the Back button.
        if ( Bind == KeyBind.Cancel )
        {
            HandleBackClick();
            return true;
        }
        return false;
    }
}
