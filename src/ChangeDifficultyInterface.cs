/*
 * Lets the player set new combat and city-building difficulty levels for the current world from
 * two dropdowns. SubclassInit builds the controls once, and SubclassPreShow loads the world's
 * current levels into them each time the window opens. Only the OK button writes the choices back
 * to World.Instance. OK, the Cancel button and the Cancel key bind all close this window and
 * reopen ReferenceMenu.
 */
using System;


/// <summary>
/// Changes the combat and strategic difficulty of the world in play, from the reference menu.
/// The lowest difficulty the world has ever been played at follows any lowering.
/// </summary>
public class ChangeDifficultyInterface : AbstractZenmevelWindow
{
    /// <summary>
    /// The single shared window; the private constructor means no other instance can be created.
    /// </summary>
    public static ChangeDifficultyInterface Instance = new ChangeDifficultyInterface();

    private ZenmevelSingleSelectDropdown<CombatDifficultyLevel> cboCombatDifficultyLevel;
    private ZenmevelSingleSelectDropdown<StrategicDifficultyLevel> cboStrategicDifficultyLevel;

    private ChangeDifficultyInterface() : base()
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
        this.ToolbarText = Language.Current.GetValue( "Ref_ChangeDifficulty_Name" );

        // The same choices and texts as StartNewWorldPopup.
        this.AddAutosizedOneLineLabel( Language.Current.GetValue( "CombatDifficulty" ) );
        // The selection delegate is empty, so changing a dropdown alters nothing in the world
        // until OK is pressed. Each item's text comes from a language key built from the enum
        // name.
        this.cboCombatDifficultyLevel = this.AddSingleSelect( 500, 26, new[] {
                    CombatDifficultyLevel.d1_Featherweight,
                    CombatDifficultyLevel.d2_Apprentice,
                    CombatDifficultyLevel.d3_Adept,
                    CombatDifficultyLevel.d4_Skilled,
                    CombatDifficultyLevel.d5_Hero,
                    CombatDifficultyLevel.d6_MasterHero,
                    CombatDifficultyLevel.d7_TheChosenOne
                },
            delegate ( CombatDifficultyLevel NewSelection ) { },
            delegate ( CombatDifficultyLevel Item ) { return Language.Current.GetValue( "CombatDifficulty_Name_" + Item ); } );

        this.AddAutosizedOneLineLabel( Language.Current.GetValue( "CitybuildingDifficulty" ) );
        this.cboStrategicDifficultyLevel = this.AddSingleSelect( 500, 26, new[] {
                    StrategicDifficultyLevel.d1_Pawn,
                    StrategicDifficultyLevel.d2_Knight,
                    StrategicDifficultyLevel.d3_Rook,
                    StrategicDifficultyLevel.d4_Queen,
                    StrategicDifficultyLevel.d5_Overlord
                },
            delegate ( StrategicDifficultyLevel NewSelection ) { },
            delegate ( StrategicDifficultyLevel Item ) { return Language.Current.GetValue( "CitybuildingDifficulty_Name_" + Item ); } );

        this.BeginRow();
        this.AddButton( 248, 26, Language.Current.GetValue( "Cancel" ), GoBack );
        this.AddButton( 248, 26, Language.Current.GetValue( "OK" ), HandleOKClick );
        this.EndRow();

        // Sizes the window from the controls added above, so any control added after this line
        // would not be counted.
        this.SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        // Runs on every opening, so the dropdowns show the world's current settings rather than
        // the last unconfirmed picks.
        this.cboCombatDifficultyLevel.SetSelectedItem( World.Instance.CurrentCombatDifficulty );
        // With no strategic difficulty set, the second dropdown keeps whatever it showed before.
        if ( World.Instance.CurrentStrategicDifficulty != null )
            this.cboStrategicDifficultyLevel.SetSelectedItem( World.Instance.CurrentStrategicDifficulty.Type );
    }

    protected override bool SubclassPreRender()
    {
        this.CenterWindow();

        return base.SubclassPreRender();
    }

    private void HandleOKClick()
    {
        World world = World.Instance;
        CombatDifficultyLevel combat = this.cboCombatDifficultyLevel.GetSelectedItem();
        StrategicDifficultyLevel strategic = this.cboStrategicDifficultyLevel.GetSelectedItem();
        world.CurrentCombatDifficulty = combat;
        // The world stores the strategic level as a data object found by the enum's int value, so
        // Lookup has to be indexed in the enum's order.
        world.CurrentStrategicDifficulty = StrategicDifficultyLevelData.Lookup[(int)strategic];
        // These checks compare the enums' numeric order, so a smaller value counts as a lower
        // difficulty. Picking Apprentice after the world was once played at Featherweight leaves
        // the lowest at Featherweight.
        if ( combat < world.LowestCombatDifficulty )
            world.LowestCombatDifficulty = combat;
        if ( strategic < world.LowestStrategicDifficulty )
            world.LowestStrategicDifficulty = strategic;
        this.GoBack();
    }

    private void GoBack()
    {
        // Hiding this window and flagging ReferenceMenu together hands control straight back to
        // the menu on the next GUI frame.
        this.ShouldBeDrawnNextGUIFrame = false;
        ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        // Only Cancel is handled. Returning true consumes the bind, and every other bind is passed
        // on.
        if ( Bind == KeyBind.Cancel )
        {
            GoBack();
            return true;
        }
        return false;
    }
}
