/*
 * Builds and runs the in-game pause window: a singleton with an outer menu of actions and an exit
 * submenu, plus side panels showing the controlled character's statistics, active world-wide
 * conditions, the mage class's four spells or the current controls. SubclassInit creates one
 * control list per display and fills it with buttons. SetMenuDisplay then shows only the chosen
 * list and rebuilds keyboard navigation from it. On each frame, SubclassPreRender toggles the
 * buttons that depend on game state and stacks the visible controls into a column, and
 * SubclassCustomRender draws the panels beside it. The statistics text is rebuilt at most once a
 * second. Every entry point first checks GetShouldNotShow, so the menu stays hidden on a
 * multiplayer server, at game start or during a multi-stage process.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class EscapeMenu : AbstractZenmevelWindow
{
	/// <summary>
	/// Selects which control list is shown; Length is not a real display but the count used to size
	/// MenuDisplayControls and to bound loops over it.
	/// </summary>
	public enum EscapeMenuDisplay
	{
		OuterMenu,
		ExitMenu,
		Length
	}

	/// <summary>
	/// Shared instance created with the private constructor; other code reaches the menu only
	/// through this field.
	/// </summary>
	public static EscapeMenu Instance = new EscapeMenu();

	public const int WindowPaddingHorizontal = 24;

	/// <summary>
	/// Font sizes for the spell name and spell description text in the mage class panel; measuring
	/// and drawing both use them, so the measured boxes match what is drawn.
	/// </summary>
	private const float MageClassNameFontSize = 16f;
	private const float MageClassDescriptionFontSize = 14f;

	#region members that don't need to be part of a save
	/// <summary>
	/// Current display; SetMenuDisplay, SubclassPreRender, SubclassCustomRender and
	/// GetKeyboardNavigationMap all read it to choose which list to use.
	/// </summary>
	EscapeMenuDisplay menuDisplay = EscapeMenuDisplay.OuterMenu;

	/// <summary>
	/// Back-to-outer button, kept in a field so CustomHandleKeyboard can check whether it is usable
	/// and route Cancel to it.
	/// </summary>
	ZenmevelButton btnBackToOuter = null;
	ZenmevelButton btnAbandonCharacter = null;
	ZenmevelButton btnDropEquipment = null;
	ZenmevelButton btnViewLastTurnEvents = null;

	/// <summary>
	/// One list of controls per EscapeMenuDisplay value, indexed by the enum's int value; the lists
	/// themselves are created in SubclassInit, so SetMenuDisplay must not run before it.
	/// </summary>
	List<AbstractZenmevelControl>[] MenuDisplayControls = new List<AbstractZenmevelControl>[(int)EscapeMenuDisplay.Length];
	
	/// <summary>
	/// Time of the last "saving" chat message; it starts at construction time, so no message
	/// appears in the first ten seconds after that.
	/// </summary>
	System.DateTime lastSavedEverythingMessage = System.DateTime.Now;
	#endregion
	#region working members
	/// <summary>
	/// Scratch list of the visible controls for the current display, cleared and refilled in
	/// SubclassPreRender on each frame instead of being created anew.
	/// </summary>
	List<AbstractZenmevelControl> workingButtons = new List<AbstractZenmevelControl>();
	#endregion

	#region non-saved members, that act like above
	/// <summary>
	/// The main statistics text is built in this buffer and copied into mainStats, which is what
	/// gets measured and drawn between refreshes.
	/// </summary>
	ZenmevelCharacterDoubleBuffer mainStatsDoubleBuffer = new ZenmevelCharacterDoubleBuffer();
	string mainStats;
	/// <summary>
	/// Buffer and cached text for the world-wide conditions box; an empty string means no box is
	/// drawn.
	/// </summary>
	ZenmevelCharacterDoubleBuffer worldPowerEffectsStatsDoubleBuffer = new ZenmevelCharacterDoubleBuffer();
	string continentPowerEffectStats;
	string currentControlsString = "";

	/// <summary>
	/// Starts an hour in the past so the first render passes the one-second check and fills the
	/// cached strings at once.
	/// </summary>
	System.DateTime lastStatsBufferUpdated = System.DateTime.Now.AddHours(-1);
	#endregion

	/// <summary>
	/// Private, so Instance is the only object; the menu sits at a fixed place, draws its own
	/// background and accepts keyboard navigation.
	/// </summary>
	EscapeMenu()
	{
		this.AllowsDragging = false;
		this.IsWindowBackgroundDrawn = true;
		this.AllowsKeyboardNavigation = true;
	}

	protected override void SubclassReinitializeForNewGame()
	{

	}

	/// <summary>
	/// Switches displays by hiding every control in every list and then showing the chosen list;
	/// the order matters because the notification label sits in more than one list and must end up
	/// visible.
	/// </summary>
	public void SetMenuDisplay( EscapeMenuDisplay MenuDisplay )
	{
		menuDisplay = MenuDisplay;

		// Resetting the fade makes the window fade in again on each switch.
		FadeInAmount = 0f;
		
		for ( int disp = 0; disp < this.MenuDisplayControls.Length; disp++ )
		{
			List<AbstractZenmevelControl> controlsForDisplay = this.MenuDisplayControls[disp];

			for ( int control = 0; control < controlsForDisplay.Count; control++ )
				controlsForDisplay[ control ].IsVisible = false;
		}

		List<AbstractZenmevelControl> controls = this.MenuDisplayControls[ (int)MenuDisplay ];

		for ( int control = 0; control < controls.Count; control++ )
		{
			controls[ control ].IsVisible = true;
		}

		// The navigation map is rebuilt here because GetKeyboardNavigationMap reads menuDisplay,
		// which has just changed.
		this.SetKeyboardNavigationMap();
	}

	/// <summary>
	/// Replaces the map and puts the keyboard focus on column 0, row 0, the first button of the new
	/// display.
	/// </summary>
	private void SetKeyboardNavigationMap()
	{
		this.KeyboardNavigationMap = this.GetKeyboardNavigationMap();
		this.KeyboardNavigationMap.SetColumnManually( 0 );
		this.KeyboardNavigationMap.SetRowManually( 0 );
	}

	/// <summary>
	/// Builds all controls once: each AddButton result goes into the list of the display it belongs
	/// to, and each delegate runs on click.
	/// </summary>
	protected override void SubclassInit()
	{
		// Each list must exist before any Add below and before SetMenuDisplay walks them.
		for ( int i = 0; i < (int)EscapeMenuDisplay.Length; i++ )
			this.MenuDisplayControls[ i ] = new List<AbstractZenmevelControl>();

		int buttonWidth = 240;
		int spacingForExitAllButtons = 40;

		//outer menu
		{
			// Opens the reference menu on its help section and hides this window for the next
			// frame.
			MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( this.AddButton( buttonWidth, spacingForExitAllButtons,
				Language.Current.GetValue("EscapeMen_btnHelp"),
				delegate
				{
					Game.Instance.PlaySound( "TabChange", SoundType.Interface );
					ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
					this.ShouldBeDrawnNextGUIFrame = false;
                    ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.Help);
				} ) );

			// Same as help but opens the strategic overview and clears IsFromWorldMapMenu before
			// choosing the section.
			MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( this.AddButton( buttonWidth, spacingForExitAllButtons,
				Language.Current.GetValue("EscapeMen_btnStrategicOverview"),
				delegate
				{
					Game.Instance.PlaySound( "TabChange", SoundType.Interface );
					ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
					this.ShouldBeDrawnNextGUIFrame = false;
					ReferenceMenu.Instance.IsFromWorldMapMenu = false;
                    ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.StrategicOverview);
				} ) );
		
			// Kept in a field because SubclassPreRender shows it only after the first turn.
			MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( this.btnViewLastTurnEvents = this.AddButton( buttonWidth, spacingForExitAllButtons,
				Language.Current.GetValue("Ref_ViewEventsFromLastTurn_Name"),
				delegate
				{
					Game.Instance.PlaySound( "TabChange", SoundType.Interface );
					TurnEventsDisplay.Instance.Show(false );
					this.ShouldBeDrawnNextGUIFrame = false;
				} ) );
			

			// Lists the perk in use at each level in a popup; it only works when the local account
			// controls an entity, otherwise it plays the buzz sound.
			MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( this.btnDropEquipment = this.AddButton( buttonWidth, spacingForExitAllButtons,
				Language.Current.GetValue("EscapeMen_btnViewMyPerks"),
				delegate
				{
					if (Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null)
					{
                        System.Text.StringBuilder buffer = new System.Text.StringBuilder();
                        // Levels 1 through 16 each get one line, made of the localized column
                        // header formatted with the level number, a colon and the perk text; a
                        // level with PerkType.None gets the header only.
                        for (int i = 1; i <= 16; i++)
                        {
		                    PerkType perkType = Game.Instance.LocalPlayerAccount.GetPerkCurrentlyInUseForLevel(i);
                            buffer.Append(string.Format(Language.Current.GetValue("PerkSelectionWindow_ColumnHeader"), i)).Append(": ");
                            if (perkType != PerkType.None)
                            {
                                PerkTypeData perkData = PerkTypeData.Lookup[(int)perkType];
                                string perkDescrip = perkData.GetDescription();
                                // Puts a multi-line description on one line: "\nA\nB" loses its
                                // leading newline and becomes "A   /   B".
                                if (perkDescrip.StartsWith("\n")) perkDescrip = perkDescrip.Substring(1);
                                perkDescrip = perkDescrip.Replace("\n", "   /   ");
                                buffer.Append(perkDescrip);
                            }
                            buffer.Append("\n");
                        }
                        Popup.Instance.Show(Language.Current.GetValue("EscapeMen_btnViewMyPerks"), buffer.ToString(), false, OptOutType.None);
					}
					else
						Game.Instance.PlaySound( "Buzz", SoundType.Interface );
				} ) );

			MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( this.AddButton( buttonWidth, spacingForExitAllButtons,
				Language.Current.GetValue("MainMen_btnSetting"),
				delegate
				{
					Game.Instance.PlaySound( "TabChange", SoundType.Interface );
					this.ShouldBeDrawnNextGUIFrame = false;
					SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
				} ) );

			// Asks for confirmation first; only the confirm delegate hides the menu and tries the
			// AbandonCharacter ability on the controlled entity.
			MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( this.btnAbandonCharacter = this.AddButton( buttonWidth, spacingForExitAllButtons,
				Language.Current.GetValue("EscapeMen_btnAbandonCharacter"),
				delegate
				{
					if (Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null)
						ConfirmPopup.Instance.Show( Language.Current.GetValue("ReallyAbandonCharacter"),
							Language.Current.GetValue("ConfirmAbandonCharacter"),
							delegate { this.ShouldBeDrawnNextGUIFrame = false; Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TryToUseAbility( Ability.Create( AbilityType.AbandonCharacter), null ); }, null );
					else
						Game.Instance.PlaySound( "Buzz", SoundType.Interface );
				} ) );

			// Shown only with equipment (see SubclassPreRender); the click repeats the equipment
			// check, then confirms before the LoseEquipment ability is tried.
			MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( this.btnDropEquipment = this.AddButton( buttonWidth, spacingForExitAllButtons,
				Language.Current.GetValue("EscapeMen_btnDropEquipment"),
				delegate
				{
					if (Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null &&
						Game.Instance.LocalPlayerAccount.CurrentEquipment != null )
						ConfirmPopup.Instance.Show( Language.Current.GetValue("ReallyDropEquipment"),
							Language.Current.GetValue("ConfirmDropEquipment"),
							delegate { this.ShouldBeDrawnNextGUIFrame = false; Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TryToUseAbility( Ability.Create( AbilityType.LoseEquipment), null ); }, null );
					else
						Game.Instance.PlaySound( "Buzz", SoundType.Interface );
				} ) );

			MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( this.AddButton( buttonWidth, spacingForExitAllButtons,
				Language.Current.GetValue("MainMen_btnAchievements"), delegate
				{
					Game.Instance.PlaySound( "TabChange", SoundType.Interface );
					this.ShouldBeDrawnNextGUIFrame = false;
					AchievementsWindow.Instance.Show( AchievementsWindow.AchievementsWindowTab.Achievements );
				} ) );

			// Goes to the exit submenu instead of quitting, so quitting always takes a second
			// click there.
			MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( this.AddButton( buttonWidth, spacingForExitAllButtons,
				Language.Current.GetValue("EscapeMen_btnExit"),
				delegate
				{
					Game.Instance.PlaySound( "TabChange", SoundType.Interface );
					this.SetMenuDisplay( EscapeMenuDisplay.ExitMenu );
				} ) );

			// Only hides the window; nothing else changes.
			MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( this.AddButton( buttonWidth, spacingForExitAllButtons,
				Language.Current.GetValue("EscapeMen_btnBackToGame"),
				delegate
				{
					Game.Instance.PlaySound( "TabChange", SoundType.Interface );
					this.ShouldBeDrawnNextGUIFrame = false;
				} ) );
		}

		//outer exit menu
		{
			// Both exit buttons call HandleQuit; the flag picks between leaving to the title and
			// closing the program.
			MenuDisplayControls[ (int)EscapeMenuDisplay.ExitMenu ].Add( this.AddButton( buttonWidth, spacingForExitAllButtons,
				Language.Current.GetValue("EscapeMen_System_Quit"),
				delegate
				{
					Game.Instance.PlaySound( "TabChange", SoundType.Interface );
					HandleQuit( false );
				} ) );

			MenuDisplayControls[ (int)EscapeMenuDisplay.ExitMenu ].Add( this.AddButton( buttonWidth, spacingForExitAllButtons,
				Language.Current.GetValue("EscapeMen_System_ExitToOS"),
				delegate
				{
					Game.Instance.PlaySound( "TabChange", SoundType.Interface );
					HandleQuit(true );
				} ) );
		}

		//universal stuff
		{
			// Made outside any list and added below, so the same button object is shared between
			// lists.
			btnBackToOuter = this.AddButton( buttonWidth, spacingForExitAllButtons,
				Language.Current.GetValue("EscapeMen_btnBackToEscapeMenu"),
				delegate
				{
					Game.Instance.PlaySound( "TabChange", SoundType.Interface );
					SetMenuDisplay( EscapeMenuDisplay.OuterMenu );
				} );

			ZenmevelLabel notificationLabel = this.AddAutosizedOneLineLabel(
				ColorMath.LightYellowString + Language.Current.GetValue("EscapeMen_ProgressIsAutomaticallySaved") +  ColorMath.WhiteString );

			// Starts at 1 to skip OuterMenu, so only the exit submenu gets the back button; the
			// shared label follows it there.
			for ( int i = 1; i < (int)EscapeMenuDisplay.Length; i++ )
			{
				MenuDisplayControls[ i ].Add( this.btnBackToOuter );
				MenuDisplayControls[ i ].Add( notificationLabel );
			}

			//add at the very end, so that it goes at the bottom of the outer menu ONLY
			this.MenuDisplayControls[ (int)EscapeMenuDisplay.OuterMenu ].Add( notificationLabel );
		}


		// Starts with the outer menu so visibility and keyboard navigation are consistent right
		// after init.
		this.SetMenuDisplay( EscapeMenuDisplay.OuterMenu );
	}

	/// <summary>
	/// Runs on each GUI frame and closes the menu if it became unusable while it was open.
	/// </summary>
	public override void PerformPreGUILogic()
	{
		if ( GetShouldNotShow() )
			ShouldBeDrawnNextGUIFrame = false;	
	}

	/// <summary>
	/// True on a multiplayer server process, while the run is at GameStart, or while any
	/// multi-stage process is under way.
	/// </summary>
	static bool GetShouldNotShow()
	{
		bool result = Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart ||
			Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None;

		return result;
	}

	/// <summary>
	/// Each opening resets to the outer menu and, in single player, saves the world right away.
	/// </summary>
	protected override void SubclassPreShow()
	{
		if ( GetShouldNotShow() )
			return;

		this.SetMenuDisplay( EscapeMenuDisplay.OuterMenu );

		if ( Game.Instance.ProcessMode == ProcessMode.SinglePlayer )
		{
			World.Instance.SaveEverythingRightNow();

			// The save runs on every opening, but the chat message appears at most once per ten
			// seconds; an opening 4 seconds after the last message saves quietly.
			if ( ( System.DateTime.Now - this.lastSavedEverythingMessage ).TotalSeconds > 10 )
			{
				ZenmevelGUIManager.Instance.AddLocalMessage( Language.Current.GetValue("EscapeMen_SavingMessage"),
					ColorMath.LightGray );
				this.lastSavedEverythingMessage = System.DateTime.Now;
			}
		}
    }
    /// <summary>
    /// Runs before each render: it returns false to skip drawing when the menu should not show,
    /// sets the buttons that depend on state, then stacks the visible controls and sizes and places
    /// the window.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        if (GetShouldNotShow())
            return false;
        
        // Abandoning needs an account, a controlled entity that is in a chunk, and the outer
        // display; in the exit submenu this is false, so these buttons stay hidden there.
        bool canAbandonCharacter = Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null &&
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null &&
            this.menuDisplay == EscapeMenuDisplay.OuterMenu;

        // Visibility set here on each frame overrides what SetMenuDisplay set for these buttons.
        btnAbandonCharacter.IsEnabled = btnAbandonCharacter.IsVisible = canAbandonCharacter;

        // Dropping equipment needs everything abandoning needs plus current equipment.
        btnDropEquipment.IsEnabled = btnDropEquipment.IsVisible = canAbandonCharacter && Game.Instance.LocalPlayerAccount.CurrentEquipment != null;

        // The last-turn events button appears only once GameTurn is above 1.
        btnViewLastTurnEvents.IsEnabled = btnViewLastTurnEvents.IsVisible = World.Instance.GameTurn > 1 &&
            this.menuDisplay == EscapeMenuDisplay.OuterMenu;

        // Only controls that are visible right now take space in the column.
        List<AbstractZenmevelControl> buttons = this.MenuDisplayControls[ (int)this.menuDisplay ];

        this.workingButtons.Clear();

        for ( int i = 0; i < buttons.Count; i++ )
        {
            if ( buttons[ i ].IsVisible )
                this.workingButtons.Add( buttons[ i ] );
        }

        // Takes the last visible control, which with the lists built in SubclassInit is the
        // notification label; its width sets the window width and offset, and an empty list would
        // throw here.
        AbstractZenmevelControl firstButton = this.workingButtons[ this.workingButtons.Count - 1 ];

        // Shifts the window left by the control's width but never below 30: a width of 240 gives
        // 60 - 240 = -180, which becomes 30.
        int buttonX = 60;
        buttonX -= Mathf.CeilToInt( firstButton.childBounds.width );

        if ( buttonX < 30 )
            buttonX = 30;

        // Running top edge; after the loop it equals the column height and becomes the window
        // height.
        float buttonYCur = 0;

        for ( int i = 0; i < this.workingButtons.Count; i++ )
        {
            AbstractZenmevelControl workingButton = this.workingButtons[ i ];

            if ( !workingButton.IsVisible )
                continue;

            AlignButton( this.workingButtons[i], 0, ref buttonYCur );
        }

        // Width and height come from the control column, and the window is then centered
        // vertically using windowBoxBounds.height.
        this.SetWidth( Mathf.CeilToInt( firstButton.childBounds.width ) );
        this.SetHeight( Mathf.CeilToInt( buttonYCur ) );
        this.SetX( buttonX );

        // For a 1080-pixel screen and a 500-pixel box this gives Y = 290.
        this.SetY( Mathf.RoundToInt( ( Game.Instance.ActualHeight - this.windowBoxBounds.height ) / 2 ) );

        return base.SubclassPreRender();
    }

    /// <summary>
    /// Draws the side panels beside the window: character statistics with portrait, world-wide
    /// conditions, and then either the mage class spells (outer menu) or the controls text (exit
    /// submenu).
    /// </summary>
    protected override void SubclassCustomRender( UnityRenderer R )
    {
        if ( GetShouldNotShow() )
            return;

		bool isOuter = this.menuDisplay == EscapeMenuDisplay.OuterMenu;

		if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null )
		{
			// yForStatsBox and statsHeightRestriction are computed here and not read again in this
			// method.
			int yForStatsBox = Mathf.RoundToInt( this.windowBoxBounds.yMax ) + 40;

			int statsHeightRestriction = Game.Instance.ActualHeight - yForStatsBox;
            // Rebuilds the cached strings at most once per second, since the drawing below only
            // uses the cached strings.
            if ((System.DateTime.Now - lastStatsBufferUpdated).TotalMilliseconds >= 1000)
            {
                lastStatsBufferUpdated = System.DateTime.Now;
                mainStatsDoubleBuffer.Clear();
                Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.WriteStatisticsToBuffer(mainStatsDoubleBuffer, GameEntity.StatisticsOutputMode.ForEscapeMenu, false);
                mainStatsDoubleBuffer.Add("\n\n");
                // The world statistics for the entity's current chunk follow the entity statistics
                // after a blank line.
                World.Instance.WriteStatisticsToBuffer(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk, mainStatsDoubleBuffer);
                mainStats = mainStatsDoubleBuffer.GetStringAndResetForNextUpdate();

                worldPowerEffectsStatsDoubleBuffer.Clear();
                {
                    // True means the heading has not been written yet; it is written before the
                    // first active condition, so with no active conditions the buffer stays empty
                    // and no box is drawn.
                    bool drewLabel = true;
                    for (int i = 0; i < World.Instance.CurrentWorldwidePlayerConditions.Count; i++)
                    {
                        WorldwideOngoingConditionEntry entry = World.Instance.CurrentWorldwidePlayerConditions[i];
                        // Conditions with zero or fewer remaining turns are skipped.
                        if (entry.GetRemainingTurns() <= 0)
                            continue;

                        if (drewLabel)
                        {
                            worldPowerEffectsStatsDoubleBuffer.Add(Language.Current.GetValue("ContinentWideEffects")).Add('\n');
                            drewLabel = false;
                        }

                        OngoingConditionTypeData.Lookup[(int)entry.ConditionType].EnchantOnly_WriteDescriptionToBuffer(worldPowerEffectsStatsDoubleBuffer, null, Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity, -1f);

                        // Each condition's description is followed by its remaining turns in
                        // brackets, such as " (3)".
                        worldPowerEffectsStatsDoubleBuffer.Add(" (");
                        worldPowerEffectsStatsDoubleBuffer.Add(entry.GetRemainingTurns());
                        worldPowerEffectsStatsDoubleBuffer.Add(")");
                    }
                }
                continentPowerEffectStats = worldPowerEffectsStatsDoubleBuffer.GetStringAndResetForNextUpdate();

                // The controls text is only refreshed while the exit submenu is open, and only on
                // a refresh tick, so it can lag a switch by up to a second.
                if (!isOuter)
                {
                    this.currentControlsString = MainMenu.GetCurrentControlsString();
                }
            }

			// Measured on each frame from the cached strings; the font and sizes must match the
			// DrawSpriteText calls below.
			ZenmevelSize textSize = Game.Instance.renderer.MeasureSpriteText( this.mainStats, BitmapFontType.SommetBlackOutline, 12 );
            ZenmevelSize worldPowerSize = Game.Instance.renderer.MeasureSpriteText( this.continentPowerEffectStats, BitmapFontType.SommetBlackOutline, 12 );
            ZenmevelSize controlsSize = Game.Instance.renderer.MeasureSpriteText(this.currentControlsString, BitmapFontType.SommetBlackOutline, 11);

			// A portrait is only looked up when the entity has actor, character and player
			// character sub-data.
			GameImage portrait = null;
			if ( Game.Instance.LocalPlayerAccount != null && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null &&
				Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TypeData.ActorSubData != null &&
				Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CharacterInstanceSubData != null &&
				Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData != null )
			{
				GameEntity entity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;

				GameEntityTypeData currentType = entity.TypeData;

				// A transformed character shows the portrait of its untransformed type, found by
				// the type it had before transforming.
				if ( entity.CharacterInstanceSubData.TypeAsUntransformedCharacter != GameEntityType.None &&
					entity.CharacterInstanceSubData.TypeAsUntransformedCharacter != currentType.FinalType )
				{
					//if we turned into a stone or something, we don't want to show that, since its too late to do anything about it
					currentType = GameEntityTypeData.Lookup[(int)entity.CharacterInstanceSubData.TypeAsUntransformedCharacter];
				}

				portrait = currentType.ActorSubData.GetPortraitImage( entity.CharacterInstanceSubData.PortraitIndex );
			}

			// The stats panels start 40 pixels right of the window's right edge, level with its
			// top.
			int x = Mathf.RoundToInt( this.windowBoxBounds.xMax + 40 );
			int y = Mathf.RoundToInt( this.windowBoxBounds.yMin );

			// Total height of the stats column: statistics, 20 spacing, conditions, and portrait
			// plus 5 when there is one.
			int desiredHeight = textSize.Height + 20 + worldPowerSize.Height + ( portrait == null ? 0 : portrait.DesiredImageSize + 5 );

			// Moves the column up to keep a 20-pixel bottom margin, but not above 20: height 720,
			// y 100 and desired 650 give 750 > 700, so y becomes 50.
			if ( y + desiredHeight > Game.Instance.ActualHeight - 20 )
			{
				y = Game.Instance.ActualHeight - 20 - desiredHeight;

				if ( y < 20 )
					y = 20;
			}

			// Nothing in the stats column is drawn unless the main statistics text is non-empty.
			if ( this.mainStats.Length > 0 )
			{
                // Tracks the right edge of the stats panels so the controls box can be skipped
                // when it would overlap them.
                int maxWidth = 0;
				// One background covers the portrait and statistics together, so it is taller by
				// the portrait height plus 5 when there is a portrait.
				Game.Instance.renderer.Draw9PartSprite( Game.defPanelTextWhite, x, y, textSize.Width,
					textSize.Height + ( portrait == null ? 0 : portrait.DesiredImageSize + 5 ), true, DrawIn.ScreenUnits, NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), DrawLayer.GUI_MainWindow_PopupUnderlays );

				if ( portrait != null )
				{
					// The portrait is centered horizontally over the statistics text, and the text
					// then starts below it.
					R.DrawImage( portrait, x + ( textSize.Width - portrait.DesiredImageSize ) / 2, y,
						NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), ShaderType.NormalImmuneToDiffuseOffsets, 0f, 0f,
						DrawFrom.UpperLeftScreen, DrawLayer.GUI_MainWindow_PopupUnderlays );
					y += portrait.DesiredImageSize + 5;
				}

				Game.Instance.renderer.DrawSpriteText( this.mainStats, x, y, 12,
					NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), BitmapFontType.SommetBlackOutline, SpriteText.Alignment_Type.Right, DrawIn.ScreenUnits, DrawLayer.GUI_MainWindow_PopupUnderlays );

                if (maxWidth < x + textSize.Width)
                    maxWidth = x + textSize.Width;
                
                y += textSize.Height;
				// The conditions box sits 20 pixels below the statistics text.
				int y2 = y + 20;

				if ( this.continentPowerEffectStats.Length > 0 )
				{
					Game.Instance.renderer.Draw9PartSprite( Game.defPanelTextWhite, x, y2, worldPowerSize.Width,
						worldPowerSize.Height, true, DrawIn.ScreenUnits, NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), DrawLayer.GUI_MainWindow_PopupUnderlays );

					Game.Instance.renderer.DrawSpriteText( this.continentPowerEffectStats, x, y2, 12,
						NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), BitmapFontType.SommetBlackOutline, SpriteText.Alignment_Type.Right, DrawIn.ScreenUnits, DrawLayer.GUI_MainWindow_PopupUnderlays );

                    if (maxWidth < x + worldPowerSize.Width)
                        maxWidth = x + worldPowerSize.Width;
                }

				//now, render the mage class if this is an outer display menu
				if ( isOuter )
				{
					MageClassTypeData mageClass = Game.Instance.LocalPlayerAccount.MageClass;

					// Descriptions are word wrapped to 450 pixels; the wrapped string is passed
					// back by ref and that is the version drawn later.
					int escapeMenuDescriptionColumnWidth = 450;

					int verticalSpacingBetweenItems = 10;
					int verticalSpacingBetweenIconAndDescription = 4;
					int horizontalSpacingBetweenIconAndName = 6;

					ZenmevelSize mageNameSize = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer( mageClass.Name, BitmapFontType.CasinoHandwriting, 21);

					// Each spell label has two lines: the spell name in a colour tag, then the
					// slot name and its current key binding in brackets.
					string primaryAbilityName = "[#ffcb15]" + mageClass.PrimarySpell.TypeData.GetAbilityName() + "[#ffffff]\n" + Language.Current.GetValue("PrimarySpell") + " (" + Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UsePrimaryAbility_UKB1) + ")";
					ZenmevelSize primaryAbilityNameSize = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer( primaryAbilityName, BitmapFontType.CasinoHandwriting, MageClassNameFontSize);
					string primaryAbilityDescription = mageClass.PrimarySpell.TypeData.GetAbilityDescription();
					ZenmevelSize primaryAbilityDescriptionDim = ZenmevelGUIManager.Instance.MeasureAndWordWrapSpriteTextViaRenderer( ref primaryAbilityDescription, BitmapFontType.SommetBlackOutlineForParagraphs, MageClassDescriptionFontSize,
						escapeMenuDescriptionColumnWidth);
					// Adds 5 pixels of width to each wrapped description.
					primaryAbilityDescriptionDim.Width += 5;

					string secondaryAbilityName = "[#ffcb15]" + mageClass.SecondarySpell.TypeData.GetAbilityName() + "[#ffffff]\n" + Language.Current.GetValue("SecondarySpell") + " (" + Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseSecondaryAbility_UKB2) + ")";
					ZenmevelSize secondaryAbilityNameSize = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer( secondaryAbilityName, BitmapFontType.CasinoHandwriting, MageClassNameFontSize);
					string secondaryAbilityDescription = mageClass.SecondarySpell.TypeData.GetAbilityDescription();
					ZenmevelSize secondaryAbilityDescriptionDim = ZenmevelGUIManager.Instance.MeasureAndWordWrapSpriteTextViaRenderer( ref secondaryAbilityDescription, BitmapFontType.SommetBlackOutlineForParagraphs, MageClassDescriptionFontSize,
						escapeMenuDescriptionColumnWidth);
					secondaryAbilityDescriptionDim.Width += 5;

					string specialAbilityName = "[#ffcb15]" + mageClass.SpecialSpell.TypeData.GetAbilityName() + "[#ffffff]\n" + Language.Current.GetValue("SpecialSpell") + " (" + Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseSpecialAbility_UKB1) + ")";
					ZenmevelSize specialAbilityNameSize = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer( specialAbilityName, BitmapFontType.CasinoHandwriting, MageClassNameFontSize);
					string specialAbilityDescription = mageClass.SpecialSpell.TypeData.GetAbilityDescription();
					ZenmevelSize specialAbilityDescriptionDim = ZenmevelGUIManager.Instance.MeasureAndWordWrapSpriteTextViaRenderer( ref specialAbilityDescription, BitmapFontType.SommetBlackOutlineForParagraphs, MageClassDescriptionFontSize,
						escapeMenuDescriptionColumnWidth);
					specialAbilityDescriptionDim.Width += 5;

					string ammoAbilityName = "[#ffcb15]" + mageClass.AmmoSpell.TypeData.GetAbilityName() + "[#ffffff]\n" + Language.Current.GetValue("AmmoSpell") + " (" + Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAmmoAbility_UKB1) + ")";
					ZenmevelSize ammoAbilityNameSize = ZenmevelGUIManager.Instance.MeasureSpriteTextViaRenderer( ammoAbilityName, BitmapFontType.CasinoHandwriting, MageClassNameFontSize);
					string ammoAbilityDescription = mageClass.AmmoSpell.TypeData.GetAbilityDescription();
					ZenmevelSize ammoAbilityDescriptionDim = ZenmevelGUIManager.Instance.MeasureAndWordWrapSpriteTextViaRenderer( ref ammoAbilityDescription, BitmapFontType.SommetBlackOutlineForParagraphs, MageClassDescriptionFontSize,
						escapeMenuDescriptionColumnWidth);
					ammoAbilityDescriptionDim.Width += 5;

					ZenmevelCharacterBuffer TooltipBuffer = new ZenmevelCharacterBuffer();
					// Panel height is built in the same order the helper draws: name height plus
					// 10, then for each spell icon height, 4, description height and 10, with no
					// trailing 10 after the last spell.
					ZenmevelSize mageClassDescriptions = ZenmevelSize.ZeroZeroInstance;
					//Tooltip Title
					mageClassDescriptions.Height += mageNameSize.Height;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					mageClassDescriptions.Width = Mathf.Max( mageClassDescriptions.Width, mageNameSize.Width );
					mageClassDescriptions.Height += 10;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					//Ability 1
					mageClassDescriptions.Height += mageClass.PrimarySpell.TypeData.AbilityIcon.ImageHeight;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					int mageClassDescriptionWidth = mageClass.PrimarySpell.TypeData.AbilityIcon.ImageWidth + horizontalSpacingBetweenIconAndName + primaryAbilityNameSize.Width;
					mageClassDescriptions.Width = Mathf.Max( mageClassDescriptions.Width, mageClassDescriptionWidth );
					mageClassDescriptions.Height += verticalSpacingBetweenIconAndDescription;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					mageClassDescriptions.Height += primaryAbilityDescriptionDim.Height;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					mageClassDescriptions.Width = Mathf.Max( primaryAbilityDescriptionDim.Width, mageClassDescriptionWidth );
					mageClassDescriptions.Height += verticalSpacingBetweenItems;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					//ability 2
					mageClassDescriptions.Height += mageClass.SecondarySpell.TypeData.AbilityIcon.ImageHeight;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					mageClassDescriptionWidth = mageClass.SecondarySpell.TypeData.AbilityIcon.ImageWidth + horizontalSpacingBetweenIconAndName + secondaryAbilityNameSize.Width;
					mageClassDescriptions.Width = Mathf.Max( mageClassDescriptions.Width, mageClassDescriptionWidth );
					mageClassDescriptions.Height += verticalSpacingBetweenIconAndDescription;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					mageClassDescriptions.Height += secondaryAbilityDescriptionDim.Height;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					mageClassDescriptions.Width = Mathf.Max( secondaryAbilityDescriptionDim.Width, mageClassDescriptionWidth );
					mageClassDescriptions.Height += verticalSpacingBetweenItems;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					//ability 3
					mageClassDescriptions.Height += mageClass.SpecialSpell.TypeData.AbilityIcon.ImageHeight;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					mageClassDescriptionWidth = mageClass.SpecialSpell.TypeData.AbilityIcon.ImageWidth + horizontalSpacingBetweenIconAndName + specialAbilityNameSize.Width;
					mageClassDescriptions.Width = Mathf.Max( mageClassDescriptions.Width, mageClassDescriptionWidth );
					mageClassDescriptions.Height += verticalSpacingBetweenIconAndDescription;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					mageClassDescriptions.Height += specialAbilityDescriptionDim.Height;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					mageClassDescriptions.Width = Mathf.Max( specialAbilityDescriptionDim.Width, mageClassDescriptionWidth );
					mageClassDescriptions.Height += verticalSpacingBetweenItems;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					//ability 4
					mageClassDescriptions.Height += mageClass.AmmoSpell.TypeData.AbilityIcon.ImageHeight;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					mageClassDescriptionWidth = mageClass.AmmoSpell.TypeData.AbilityIcon.ImageWidth + horizontalSpacingBetweenIconAndName + ammoAbilityNameSize.Width;
					mageClassDescriptions.Width = Mathf.Max( mageClassDescriptions.Width, mageClassDescriptionWidth );
					mageClassDescriptions.Height += verticalSpacingBetweenIconAndDescription;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					mageClassDescriptions.Height += ammoAbilityDescriptionDim.Height;
					TooltipBuffer.Add( System.Environment.NewLine ).Add( mageClassDescriptions.Height );
					mageClassDescriptions.Width = Mathf.Max( ammoAbilityDescriptionDim.Width, mageClassDescriptionWidth );

					// Placed so the panel's right and bottom edges sit 30 pixels in from the
					// screen edges.
					int mageClassText_CurrentX = Game.Instance.ActualWidth - 30 - mageClassDescriptions.Width;
					int mageClassText_CurrentY = Game.Instance.ActualHeight - 30 - mageClassDescriptions.Height;

					// The background is 18 pixels wider than the measured content.
					Game.Instance.renderer.Draw9PartSprite( Game.defPanelTextWhite, mageClassText_CurrentX, mageClassText_CurrentY, mageClassDescriptions.Width + ( 9 * 2 ), mageClassDescriptions.Height,
						true, DrawIn.ScreenUnits, NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), DrawLayer.GUI_MainWindow_PopupUnderlays );

					Game.Instance.renderer.DrawSpriteText( mageClass.Name, mageClassText_CurrentX, mageClassText_CurrentY, 21,
						NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), BitmapFontType.CasinoHandwriting, SpriteText.Alignment_Type.Center,
						 DrawIn.ScreenUnits, DrawLayer.GUI_MainWindow_PopupUnderlays );
					// Matches the name height plus 10 that was added to the panel height.
					mageClassText_CurrentY += mageNameSize.Height;
					mageClassText_CurrentY += 10;

					// Each call draws one spell and moves mageClassText_CurrentY down past it, so
					// the calls must stay in the same order as the height sum.
					Helper_RenderAbilityToClassDescription( verticalSpacingBetweenItems, verticalSpacingBetweenIconAndDescription, horizontalSpacingBetweenIconAndName, mageClassText_CurrentX, ref mageClassText_CurrentY, mageClass.PrimarySpell.TypeData.AbilityIcon,
						primaryAbilityName, primaryAbilityNameSize, primaryAbilityDescription, primaryAbilityDescriptionDim );

					Helper_RenderAbilityToClassDescription( verticalSpacingBetweenItems, verticalSpacingBetweenIconAndDescription, horizontalSpacingBetweenIconAndName, mageClassText_CurrentX, ref mageClassText_CurrentY, mageClass.SecondarySpell.TypeData.AbilityIcon,
						secondaryAbilityName, secondaryAbilityNameSize, secondaryAbilityDescription, secondaryAbilityDescriptionDim );

					Helper_RenderAbilityToClassDescription( verticalSpacingBetweenItems, verticalSpacingBetweenIconAndDescription, horizontalSpacingBetweenIconAndName, mageClassText_CurrentX, ref mageClassText_CurrentY, mageClass.SpecialSpell.TypeData.AbilityIcon,
						specialAbilityName, specialAbilityNameSize, specialAbilityDescription, specialAbilityDescriptionDim );

					Helper_RenderAbilityToClassDescription( verticalSpacingBetweenItems, verticalSpacingBetweenIconAndDescription, horizontalSpacingBetweenIconAndName, mageClassText_CurrentX, ref mageClassText_CurrentY, mageClass.AmmoSpell.TypeData.AbilityIcon,
						ammoAbilityName, ammoAbilityNameSize, ammoAbilityDescription, ammoAbilityDescriptionDim );
				}
                else if (this.currentControlsString.Length > 0)
                {
                    // Exit submenu: the controls text is anchored 10 pixels from the bottom-right
                    // corner of the screen.
                    int controlsX = Game.Instance.ActualWidth - 10 - controlsSize.Width;
                    int controlsY = Game.Instance.ActualHeight - 10 - controlsSize.Height;

                    // Drawn only if its left edge is right of every stats panel's right edge.
                    if (controlsX > maxWidth)
                    {
                        Game.Instance.renderer.Draw9PartSprite(Game.defPanelTextWhite, controlsX, controlsY, controlsSize.Width, controlsSize.Height, true, DrawIn.ScreenUnits, NonWindowFadeDisplayTypeData.Fade(NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White), DrawLayer.GUI_MainWindow_PopupUnderlays);

                        Game.Instance.renderer.DrawSpriteText(this.currentControlsString, controlsX, controlsY, 11, NonWindowFadeDisplayTypeData.Fade(NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White), BitmapFontType.SommetBlackOutline, SpriteText.Alignment_Type.Right, DrawIn.ScreenUnits, DrawLayer.GUI_MainWindow_PopupUnderlays);
                    }
                }
			}
		}
    }

    /// <summary>
    /// Draws one spell row (icon, name beside it, description below) and advances CurrentY by icon
    /// height, icon-description spacing, description height and item spacing.
    /// </summary>
    private static void Helper_RenderAbilityToClassDescription( int VerticalSpacingBetweenItems, int VerticalSpacingBetweenIconAndDescription, int HorizontalSpacingBetweenIconAndName,
        int CurrentX, ref int CurrentY, GameImage AbilityIcon, string AbilityName, ZenmevelSize AbilityNameSize, string AbilityDescription, ZenmevelSize AbilityDescriptionSize )
    {
        Game.Instance.renderer.DrawImage( AbilityIcon, CurrentX, CurrentY, DrawFrom.UpperLeftScreen, DrawLayer.GUI_MainWindow_PopupUnderlays );
        int AbilityNameX = CurrentX + AbilityIcon.SpriteWidth + HorizontalSpacingBetweenIconAndName;
        // Centers the name on the icon: a 32-pixel icon and 20-pixel name give an offset of 16 -
        // 10 = 6.
        int AbilityNameY = CurrentY + ( ( AbilityIcon.SpriteHeight / 2 ) - ( AbilityNameSize.Height / 2 ) );
        Game.Instance.renderer.DrawSpriteText( AbilityName, AbilityNameX, AbilityNameY, MageClassNameFontSize,
            NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), BitmapFontType.CasinoHandwriting, SpriteText.Alignment_Type.Left,
            DrawIn.ScreenUnits, DrawLayer.GUI_MainWindow_PopupUnderlays );
        CurrentY += AbilityIcon.SpriteHeight;
        CurrentY += VerticalSpacingBetweenIconAndDescription;
        Game.Instance.renderer.DrawSpriteText( AbilityDescription, CurrentX, CurrentY,
            MageClassDescriptionFontSize, NonWindowFadeDisplayTypeData.Fade( NonWindowFadeDisplayType.EscapeMenuPlayerStats, ColorMath.White ), BitmapFontType.SommetBlackOutlineForParagraphs,
            SpriteText.Alignment_Type.Left, DrawIn.ScreenUnits, DrawLayer.GUI_MainWindow_PopupUnderlays );
        CurrentY += AbilityDescriptionSize.Height;
        CurrentY += VerticalSpacingBetweenItems;
    }

    /// <summary>
    /// Puts a control at (ButtonX, ButtonY) and moves ButtonY down by its height plus 4 only if it
    /// is visible, so three visible 40-pixel buttons sit at 0, 44 and 88 and leave ButtonY at 132.
    /// </summary>
    static void AlignButton( AbstractZenmevelControl ButtonToBeAligned, float ButtonX, ref float ButtonY )
    {
        ButtonToBeAligned.childBounds.x = ButtonX;
        ButtonToBeAligned.childBounds.y = ButtonY;

        if ( ButtonToBeAligned.IsVisible )
            ButtonY += ( ButtonToBeAligned.childBounds.height + 4 );
    }
    
    /// <summary>
    /// Quits by queuing a quit ability rather than quitting directly; it reads the controlled
    /// entity's key, so it needs one.
    /// </summary>
    static void HandleQuit(bool ExitToOS)
    {
        // Only single player saves and releases the world's filesystem lock before leaving.
        if (Game.Instance.ProcessMode == ProcessMode.SinglePlayer)
        {
            World.Instance.SaveEverythingRightNow();

            World.Instance.ReleaseFilesystemLock();
        }

        // Both the client and the server network wrappers are shut down, whichever one is in use.
        NetworkClientWrapper.Instance.ShutDown( false );
        NetworkServerWrapper.Instance.ShutDown( false );

        QueuedAbilityUse quit = QueuedAbilityUse.Create( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
            Ability.Create( ExitToOS ? AbilityType.QuitGameAndExitToOS : AbilityType.QuitGame ) );
        // Other pending ability uses are cancelled first, so the quit is the only one queued.
        Game.Instance.CancelAllQueuedAbilityUses();
        Game.Instance.QueueAbilityUse( quit );
    }

    /// <summary>
    /// Adds only ZenmevelButton controls of the current display, in column 0, with the row taken
    /// from the control's index in the list; visibility is not checked, so state-hidden buttons are
    /// still added.
    /// </summary>
    WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        WindowKeyNavigationMap map = WindowKeyNavigationMap.Create();

        List<AbstractZenmevelControl> buttons = this.MenuDisplayControls[(int)this.menuDisplay];

        for ( int i = 0; i < buttons.Count; i++ )
        {
            if ( !( buttons[ i ] is ZenmevelButton ) )
                continue;

            map.AddControl( buttons[ i ], 0, i, 1, 1, false );
        }

        return map;
    }

    /// <summary>
    /// Handles Cancel only: in the exit submenu, where the back button is enabled and visible, it
    /// becomes the control last receiving a keyboard confirm press; elsewhere the menu closes.
    /// </summary>
    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        switch ( Bind )
        {
            case KeyBind.Cancel:
            {
                // Before SubclassInit the back button is null, and Cancel is left unhandled by
                // returning false.
                if ( this.btnBackToOuter != null )
                {
                    if ( this.btnBackToOuter.IsEnabled && this.btnBackToOuter.IsVisible )
                        ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnBackToOuter;
                    else
                        this.ShouldBeDrawnNextGUIFrame = false;

                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Opens the menu unless GetShouldNotShow says otherwise; SubclassPreShow and
    /// PerformPreGUILogic check the same thing again.
    /// </summary>
    public void Show()
    {
        if ( GetShouldNotShow() )
            return;

        this.ShouldBeDrawnNextGUIFrame = true;
    }
}
