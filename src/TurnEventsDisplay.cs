/*
 * Summarises the most recent turn as five category buttons: food, scrap, morale, resistance forces
 * and overlord forces. Each button gets its text and colour from the turn record and the world
 * state. A detail panel lists the turn events of whichever button has keyboard focus, thirteen per
 * page, and clicking the focused button advances the page, wrapping back to the first. Category
 * membership comes from the static event-type arrays, and one event type can belong to several
 * categories. Paging state is cleared while hidden, and cancelling a window opened automatically
 * on reaching the world map can open the strategic overview next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TurnEventsDisplay : AbstractZenmevelWindow
{
    /// <summary>
    /// The constructor is private, so this field is the only instance.
    /// </summary>
    public static TurnEventsDisplay Instance = new TurnEventsDisplay();

    /// <summary>
    /// Must match the categories in GetCategoryEventsForCategoryIndex; any index of 4 or more maps
    /// to overlord forces.
    /// </summary>
    private const int NUMBER_OF_CATEGORY_BUTTONS = 5;
    private const int CategoryButtonWidth = 200;
    private const int CategoryButtonHeight = 70;

    /// <summary>
    /// Page size for the detail panel; page n starts at match n * 13.
    /// </summary>
    private const int MaxLinesPerDetailPage = 13;

    /// <summary>
    /// Membership lists are only tested with Contains, so an event type may appear in several
    /// categories, and a type listed twice in one array shows no differently.
    /// </summary>
    private static TurnEventType[] eventTypes_Food = new TurnEventType[]
    {
        TurnEventType.FoodAndScrapScavengedByNPC,
        TurnEventType.JustFoodScavengedByNPC,
        TurnEventType.FoodEatenByNPC,
        TurnEventType.FoodProducedByNPC,
        TurnEventType.NPCDidNotHaveEnoughFood,
        TurnEventType.NPCOnFarmButNotReadyToWork,
        TurnEventType.NPCOnTileWithFoodScavengingButNotReadyToScavenge,
        TurnEventType.FoodCouldNotKeepDueToLackOfStorage
    };

    private static TurnEventType[] eventTypes_Scrap = new TurnEventType[]
    {
        TurnEventType.FoodAndScrapScavengedByNPC,
        TurnEventType.JustScrapScavengedByNPC,
        TurnEventType.ScrapProducedByNPC,
        TurnEventType.NPCOnFactoryButNotReadyToWork,
        TurnEventType.NPCOnTileWithScrapScavengingButNotReadyToScavenge,
        TurnEventType.ScrapCouldNotKeepDueToLackOfStorage,
        TurnEventType.NPCSpentScrapConvertingTile
    };

    private static TurnEventType[] eventTypes_Morale = new TurnEventType[]
    {
        TurnEventType.NPCDidNotHaveEnoughFood,

        TurnEventType.NPCKilledByTileDebuff,
        TurnEventType.NPCKilledByShelterRoll,
        TurnEventType.MoraleGainDueToStillBeingAlive,

        TurnEventType.MonsterSlainByNPC,
        TurnEventType.NPCKilledByTileDebuff,
        TurnEventType.NPCKilledByShelterRoll,
        TurnEventType.NPCKilledByMonster,
        TurnEventType.NPCKilledByOverlord,
        TurnEventType.NPCRescuedSurvivor,
        TurnEventType.CityHallGeneratedSurvivor,

        TurnEventType.OverlordEmergedFromLair,

        TurnEventType.NPCConvertedTile,
        TurnEventType.NPCConvertedTileWithMoraleGain,

        TurnEventType.NPCUsedFocalTower,
        TurnEventType.NPCUsedPyramid,
        TurnEventType.NPCUsedAmpTower,

        TurnEventType.PlayerDeathMoraleLoss,
        TurnEventType.LevelUpMoraleGain,

        TurnEventType.NPCKilledByPostOblivionCrystalPlayerDeath,

        TurnEventType.TileDestroyedByOverlordWithMoraleLoss,
        TurnEventType.TileDestroyedByMonsterWithMoraleLoss,
        TurnEventType.TileDestroyedByNPCWithMoraleGain
    };

    private static TurnEventType[] eventTypes_ResistanceForces = new TurnEventType[]
    {
        TurnEventType.AdjacentTilesDestroyedByNPC,
        TurnEventType.TileDestroyedByNPC,
        TurnEventType.NPCHurtByTileDebuff,
        TurnEventType.NPCHurtByShelterRoll,
        TurnEventType.NPCHurtByMonster,
        TurnEventType.NPCKilledByTileDebuff,
        TurnEventType.NPCKilledByShelterRoll,
        TurnEventType.NPCKilledByMonster,
        TurnEventType.NPCKilledByOverlord,
        TurnEventType.NPCRescuedSurvivor,
        TurnEventType.CityHallGeneratedSurvivor,
        TurnEventType.NPCConvertedTile,
        TurnEventType.NPCConvertedTileWithMoraleGain,
        TurnEventType.NPCUsedFocalTower,
        TurnEventType.NPCUsedPyramid,
        TurnEventType.NPCUsedAmpTower,
        TurnEventType.PlayerDeathMoraleLoss,
        TurnEventType.LevelUpMoraleGain,
        TurnEventType.NPCKilledByPostOblivionCrystalPlayerDeath,
        TurnEventType.TileDestroyedByNPCWithMoraleGain
    };

    private static TurnEventType[] eventTypes_OverlordForces = new TurnEventType[]
    {
        TurnEventType.OverlordEmergedFromLair,
        TurnEventType.TileDestroyedByMonster,
        TurnEventType.TileDestroyedByOverlord,
        TurnEventType.NPCHurtByTileDebuff,
        TurnEventType.NPCKilledByTileDebuff,
        TurnEventType.MonsterSlainByNPC,
        TurnEventType.NPCHurtByMonster,
        TurnEventType.NPCKilledByMonster,
        TurnEventType.NPCKilledByOverlord,
        TurnEventType.OverlordSummonedMonsters,
        TurnEventType.OverlordSummonedMonstersFromDeepGate,
        TurnEventType.OverlordCastRegionDebuffSpell,
        TurnEventType.OverlordCastRegionDebuffSpellOnStratosphericCitadel,
        TurnEventType.NPCUsedPyramid,
        TurnEventType.TileDestroyedByOverlordWithMoraleLoss,
        TurnEventType.TileDestroyedByMonsterWithMoraleLoss,
        TurnEventType.OverlordEmergingInXTurnsAnnoucement
    };

    /// <summary>
    /// Zero-based page within the focused category's matching events.
    /// </summary>
    private int CurrentDetailPageIndex = 0;
    /// <summary>
    /// Compared by reference with the shared static arrays to detect whether the focused category
    /// changed since the last frame; null means no category was focused.
    /// </summary>
    private TurnEventType[] LastCategoryEvents = null;

    /// <summary>
    /// Set by Show and read on Cancel to decide whether to chain into the reference menu.
    /// </summary>
    public bool WasOpenedAutomaticallyAfterReachingTheWorldMap = false;

    private List<ZenmevelButton> categoryButtons = new List<ZenmevelButton>();

    private ZenmevelDoubleBufferedLabel selectedCategoryElaborationLabel = null;

    private TurnEventsDisplay()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        // Drawn in the popup layer, before the GUI pass.
        this.DrawLayer = DrawLayer.PreGUI_Popups;
        this.IsWindowBackgroundDrawn = true;
        this.AllowsKeyboardNavigation = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        // Returns paging to the first page with no remembered category, so the next showing starts
        // fresh.
        this.CurrentDetailPageIndex = 0;
        this.LastCategoryEvents = null;
    }
    
    protected override void SubclassInit()
    {
        ToolbarText = Language.Current.GetValue("TurnEventsDisplay_Header");

        // The instruction text has the current Cancel key binding inserted into its localised
        // format.
        ZenmevelLabel label = AddAutosizedOneLineLabel(String.Format(Language.Current.GetValue("TurnEventsDisplay_Instructions"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Cancel)), BitmapFontType.SommetBlackOutline, 12);

        ZenmevelButton btn;
        for (int i = 0; i < NUMBER_OF_CATEGORY_BUTTONS; i++)
        {
            // Buttons start with empty text; SubclassPreRender sets their text and colour every
            // frame.
            categoryButtons.Add(btn = AddButton(CategoryButtonWidth, CategoryButtonHeight, "", null));
            btn.CharacterSize = 12.5f;
            btn.IsMainTextCentered = false;
            btn.TextOffset.X = 12;
            // Copies the loop variable because a for-loop variable is shared by all the delegates,
            // which would otherwise all see 5.
            int indexForDelegate = i;
            btn.SetClickDelegate(delegate ()
            {
                // Clicking the button that is already focused advances the page, and
                // SubclassPreRender wraps an overrun back to page 0. Clicking another button only
                // moves focus to it, and the new category is picked up next frame.
                if (this.LastCategoryEvents == GetCategoryEventsForCategoryIndex(indexForDelegate))
                {
                    this.CurrentDetailPageIndex++;
                }
                else
                {
                    if (this.KeyboardNavigationMap != null)
                    {
                        this.KeyboardNavigationMap.SetColumnManually(0);    
                        this.KeyboardNavigationMap.SetRowManually(indexForDelegate);
                    }
                }
            });
        }

        //blank space on right, center column (we use grid since windows already being designed around two column layouts with this)
        AddLabel(20, 8, "");
        // The empty labels act as spacer columns between the buttons and the detail panel.
        EndLayoutColumnAndStartAnother();

        AddLabel(20, 20, "");
        EndLayoutColumnAndStartAnother();

        // The panel spans from the top of the first button to the bottom of the last, so it
        // matches the button column; the buttons are already laid out by this point.
        float height = categoryButtons[categoryButtons.Count - 1].childBounds.yMax - categoryButtons[0].childBounds.yMin;
        selectedCategoryElaborationLabel = AddDoubleBufferedLabel(600, Mathf.RoundToInt(height));
        selectedCategoryElaborationLabel.SetFontType(BitmapFontType.SommetBlackOutline, 14);
        // Aligns the panel top with the first button rather than wherever the column layout placed
        // it.
        selectedCategoryElaborationLabel.childBounds.y = categoryButtons[0].childBounds.yMin;


        SetFromControls();

        // Centres the instruction label only after SetFromControls has fixed the window width.
        label.childBounds.x = Bounds.width / 2f - label.childBounds.width / 2f;

        // Built after the buttons exist, because the map is filled from categoryButtons.
        KeyboardNavigationMap = GetKeyboardNavigationMap();
    }

    /// <summary>
    /// Returns the shared static arrays, not copies, so the reference comparison against
    /// LastCategoryEvents works.
    /// </summary>
    private TurnEventType[] GetCategoryEventsForCategoryIndex(int indexForDelegate)
    {
        switch(indexForDelegate)
        {
            case 0: return eventTypes_Food;
            case 1: return eventTypes_Scrap;
            case 2: return eventTypes_Morale;
            case 3: return eventTypes_ResistanceForces;
            default:
              return eventTypes_OverlordForces;
        }
    }

    public override void PerformPreGUILogic()
    {
        // Resets paging every frame while hidden.
        if (!ShouldBeDrawnNextGUIFrame)
            ReinitializeForNewGame();
    }

    protected override bool SubclassPreRender()
    {
        base.SubclassPreRender();

        // Nothing is drawn on a multiplayer server or at game start.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer
            || Game.Instance.RunStatus == RunStatus.GameStart)
            return false;

        TurnEventsRecord ter = World.Instance.MostRecentTurnEventsRecord;

        // Stays null when no button has focus, which skips the detail rebuild below and stores
        // null as the last category.
        TurnEventType[] selectedCategoryEvents = null;

        //food
        ZenmevelButton button = categoryButtons[0];
        TurnEventType[] curTypes = GetCategoryEventsForCategoryIndex(0);
        Color col;
        string labelStr;
        // Food priority: starvation (red), then consuming more than produced (yellow), then an
        // exact zero balance (yellow), else growing (green). Each localised string chooses which
        // of the delta, shortage and consumed values it shows.
        if (ter.WasMoraleDeductedDueToFoodShortage)
        {
            col = ColorMath.LightRed;
            labelStr = Language.Current.GetValue("EndTurnSummary_Food_Starvation");
        }
        else if (ter.ConsumedMoreFoodThanProduced)
        {
            col = ColorMath.LightYellow;
            labelStr = Language.Current.GetValue("EndTurnSummary_Food_DwindlingStockpiles");
        }
        else if (ter.TotalDeltaFood == 0)
        {
            col = ColorMath.LightYellow;
            labelStr = Language.Current.GetValue("EndTurnSummary_Food_ExactBalance");
        }
        else
        {
            col = ColorMath.LightGreen;
            labelStr = Language.Current.GetValue("EndTurnSummary_Food_GrowingStockpiles");
        }
        button.SetText(String.Format(labelStr
            , ter.TotalDeltaFood
            , ter.TotalFoodShortage
            , ter.TotalFoodConsumed));
        button.DiffuseColor = col;
        // The button with keyboard focus becomes the category for the detail panel.
        if (this.KeyboardNavigationMap.GetCurrentControl() == button)
        {
            selectedCategoryEvents = curTypes;
        }

        //scrap
        button = categoryButtons[1];
        curTypes = eventTypes_Scrap;
        // No scrap change splits on stockpile size; for example, a delta of 0 with 80 stockpiled
        // gives the low-stockpile text, and 100 or more gives plain no-income. Any negative delta
        // is yellow and any positive delta is green.
        if (ter.TotalDeltaScrap == 0)
        {
            if (World.Instance.StockpiledScrap < 100)
            {
                col = ColorMath.LightYellow;
                labelStr = Language.Current.GetValue("EndTurnSummary_Scrap_NoIncomeAndStockpileLow");
            }
            else
            {
                col = ColorMath.LightYellow;
                labelStr = Language.Current.GetValue("EndTurnSummary_Scrap_NoIncome");
            }
        }
        else if (ter.TotalDeltaScrap < 0)
        {
            col = ColorMath.LightYellow;
            labelStr = Language.Current.GetValue("EndTurnSummary_Scrap_StockpileDecreasing");
        }
        else
        {
            col = ColorMath.LightGreen;
            labelStr = Language.Current.GetValue("EndTurnSummary_Scrap_Income");
        }
        button.SetText(String.Format(labelStr
            , ter.TotalDeltaScrap));
        button.DiffuseColor = col;
        if (this.KeyboardNavigationMap.GetCurrentControl() == button)
        {
            selectedCategoryEvents = curTypes;
        }

        //morale
        button = categoryButtons[2];
        curTypes = eventTypes_Morale;
        // Starvation wins over the morale level. Otherwise morale below 40 is red, 40 to 79 yellow
        // and 80 or more green; for example, morale 40 gives the medium yellow text.
        if (ter.WasMoraleDeductedDueToFoodShortage)
        {
            col = ColorMath.LightRed;
            labelStr = Language.Current.GetValue("EndTurnSummary_Morale_Starvation");
        }
        else if (World.Instance.CurrentMorale < 40)
        {
            col = ColorMath.LightRed;
            labelStr = Language.Current.GetValue("EndTurnSummary_Morale_Low");
        }
        else if (World.Instance.CurrentMorale < 80)
        {
            col = ColorMath.LightYellow;
            labelStr = Language.Current.GetValue("EndTurnSummary_Morale_Medium");
        }
        else
        {
            col = ColorMath.LightGreen;
            labelStr = Language.Current.GetValue("EndTurnSummary_Morale_High");
        }
        button.SetText(String.Format(labelStr
            , ter.TotalDeltaMorale));
        button.DiffuseColor = col;
        if (this.KeyboardNavigationMap.GetCurrentControl() == button)
        {
            selectedCategoryEvents = curTypes;
        }

        //resistance forces
        button = categoryButtons[3];
        curTypes = eventTypes_ResistanceForces;
        // Checked in order: any casualties (red), population growth (green), damage taken
        // (yellow), fewer than 4 survivors (yellow), else OK (green). For example, 1 casualty plus
        // 3 new survivors still shows red.
        if (ter.TotalCasualties > 0)
        {
            col = ColorMath.LightRed;
            labelStr = Language.Current.GetValue("EndTurnSummary_Resistance_TookCasualties");
        }
        else if (ter.TotalDeltaPopulation > 0)
        {
            col = ColorMath.LightGreen;
            labelStr = Language.Current.GetValue("EndTurnSummary_Resistance_Growing");
        }
        else if (ter.ResistanceTookDamage)
        {
            col = ColorMath.LightYellow;
            labelStr = Language.Current.GetValue("EndTurnSummary_Resistance_TookDamage");
        }
        else if (World.Instance.GetTotalSurvivorPopulation() < 4)
        {
            col = ColorMath.LightYellow;
            labelStr = Language.Current.GetValue("EndTurnSummary_Resistance_Shorthanded");
        }
        else
        {
            col = ColorMath.LightGreen;
            labelStr = Language.Current.GetValue("EndTurnSummary_Resistance_OK");
        }
        button.SetText(String.Format(labelStr
            , ter.TotalDeltaPopulation
            , ter.TotalCasualties));
        button.DiffuseColor = col;
        if (this.KeyboardNavigationMap.GetCurrentControl() == button)
        {
            selectedCategoryEvents = curTypes;
        }

        //overlord forces
        button = categoryButtons[4];
        curTypes = eventTypes_OverlordForces;
        // A dead overlord is green. With monsters on the map, any overlorded region makes it red,
        // otherwise yellow. With no monsters, an overlorded region is red, and none at all is
        // green.
        if (World.Instance.HasDemonaicaBeenKilled)
        {
            col = ColorMath.LightGreen;
            labelStr = Language.Current.GetValue("EndTurnSummary_OverlordForces_OverlordIsDead");
        }
        else if (World.Instance.AllWorldMapMonsters.Count > 0)
        {
            if (World.Instance.GetTotalNumberOfOverlordedRegions() > 0)
            {
                col = ColorMath.LightRed;
                labelStr = Language.Current.GetValue("EndTurnSummary_OverlordForces_SummonedMonstersAndOverlord");
            }
            else
            {
                col = ColorMath.LightYellow;
                labelStr = Language.Current.GetValue("EndTurnSummary_OverlordForces_SummonedMonsters");
            }
        }
        else if (World.Instance.GetTotalNumberOfOverlordedRegions() > 0)
        {
            col = ColorMath.LightRed;
            labelStr = Language.Current.GetValue("EndTurnSummary_OverlordForces_OverlordOut");
        }
        else
        {
            col = ColorMath.LightGreen;
            labelStr = Language.Current.GetValue("EndTurnSummary_OverlordForces_OverlordStillInLair");
        }
        // Given the same population and casualty arguments as the resistance button; the localised
        // text decides which it shows.
        button.SetText(String.Format(labelStr
            , ter.TotalDeltaPopulation
            , ter.TotalCasualties));
        button.DiffuseColor = col;
        if (this.KeyboardNavigationMap.GetCurrentControl() == button)
        {
            selectedCategoryEvents = curTypes;
        }

        if (selectedCategoryEvents != null)
        {
            // The first pass counts every match so paging can tell whether more events remain.
            int eventCount = 0;
            TurnEvent e;
            for (int i = 0; i < ter.Events.Count; i++)
            {
                e = ter.Events[i];
                if (!selectedCategoryEvents.Contains(e.Type)) continue;

                eventCount++;
            }

            // A newly focused category always starts at its first page.
            if (this.LastCategoryEvents != selectedCategoryEvents)
                this.CurrentDetailPageIndex = 0;

            int startingIndex = this.CurrentDetailPageIndex * MaxLinesPerDetailPage;
            // Wraps the page once it starts past the last event. For example, with 20 matches,
            // page 0 shows 1 to 13 plus a "more" prompt, page 1 shows 14 to 20 plus a "first
            // events" prompt, and page 2 starts at 26, which exceeds 20, so it resets to page 0.
            if (startingIndex > 0 && startingIndex > eventCount)
            {
                this.CurrentDetailPageIndex = 0;
                startingIndex = 0;
            }

            // The buffer is cleared and refilled each frame for the focused category.
            this.selectedCategoryElaborationLabel.Buffer.EnsureResetForNextUpdate();
            int currentlyShownDetailIndex = 0;
            int numberOfEventsShown = 0;
            // The second pass skips the matches before startingIndex, then adds at most 13
            // descriptions.
            for (int i = 0; i < ter.Events.Count && numberOfEventsShown < MaxLinesPerDetailPage; i++)
            {
                e = ter.Events[i];
                if (!selectedCategoryEvents.Contains(e.Type)) continue;

                if (currentlyShownDetailIndex < startingIndex)
                {
                    currentlyShownDetailIndex++;
                    continue;
                }

                numberOfEventsShown++;

                // The newline goes before each entry except the first, so there is no trailing
                // separator.
                if (!selectedCategoryElaborationLabel.Buffer.GetIsEmpty())
                    selectedCategoryElaborationLabel.Buffer.Add("\n");
                selectedCategoryElaborationLabel.Buffer.Add(e.GetTextualDescription());
            }
            // More matches lie past this page, so the prompt tells the player that Confirm shows
            // the next page.
            if (startingIndex + numberOfEventsShown < eventCount)
            {
                if (!selectedCategoryElaborationLabel.Buffer.GetIsEmpty())
                    selectedCategoryElaborationLabel.Buffer.Add("\n");
                selectedCategoryElaborationLabel.Buffer.Add(String.Format(Language.Current.GetValue("TurnEventsDisplay_PressConfirmToShowMoreEvents"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Confirm)));
            }
            else if (this.CurrentDetailPageIndex > 0)
            {
                // This is the last page of several, so the prompt says Confirm returns to the
                // first page, which the wrap above does.
                if (!selectedCategoryElaborationLabel.Buffer.GetIsEmpty())
                    selectedCategoryElaborationLabel.Buffer.Add("\n");
                selectedCategoryElaborationLabel.Buffer.Add(String.Format(Language.Current.GetValue("TurnEventsDisplay_PressConfirmToShowFirstEvents"), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Confirm)));
            }
            
        }
        // Stored even when null, so focusing a category again later counts as a change and starts
        // at page 0.
        this.LastCategoryEvents = selectedCategoryEvents;

        // Refits the window to the rebuilt text every frame.
        SetFromControls(0, 0, true);

        CenterWindow();

        return true;
    }

    private WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        WindowKeyNavigationMap map = WindowKeyNavigationMap.Create();
        for(int i = 0; i < categoryButtons.Count; i++)
        {
            // All buttons sit in column 0, one per row, with the first button as the default
            // focus.
            map.AddControl(categoryButtons[i], 0, i, 1, 1, i == 0);
        }
        return map;
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
            case KeyBind.Cancel:
                // Cancel is left unhandled while the popup is showing, so the popup gets it
                // instead.
                if (Popup.Instance.ShouldBeDrawnNextGUIFrame)
                    return false;

                Game.Instance.PlaySound("TabChange", SoundType.Interface);
                ShouldBeDrawnNextGUIFrame = false;
                // Only an automatic opening on reaching the world map chains into the strategic
                // overview, and only if the player has not opted out.
                if (this.WasOpenedAutomaticallyAfterReachingTheWorldMap)
                {
                    if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
                        && Game.Instance.RunStatus != RunStatus.GameStart)
                    {
                        if (!Game.Instance.GameSettings.OptOutStatuses[(int)OptOutType.AutomaticallyDisplayingStrategicOverview])
                        {
                            ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                            ReferenceMenu.Instance.IsFromWorldMapMenu = false;
                            ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.StrategicOverview);

                            // Tells the local player how to opt out of this automatic display.
                            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PopUpOptOutDoNotWorryMessageIfLocalPlayer(OptOutType.AutomaticallyDisplayingStrategicOverview);
                        }
                    }
                    // Cleared so a later manual close does not chain again.
                    this.WasOpenedAutomaticallyAfterReachingTheWorldMap = false;
                }
                return true;
        }
        // Any other key is left to default handling.
        return false;
    }

    public void Show(bool IsAutomaticShowUponReachingWorldMap)
    {
        ShouldBeDrawnNextGUIFrame = true;
        this.WasOpenedAutomaticallyAfterReachingTheWorldMap = IsAutomaticShowUponReachingWorldMap;

        // Resets focus to row 0, the food category.
        if (this.KeyboardNavigationMap != null)
            this.KeyboardNavigationMap.SetRowManually(0);
    }
}
