/*
 * Shows a grid of perk buttons, one column per level and up to four perks per column, and lets the
 * local player pick which perk is active for each level. SetCurrentLevelIndex sets which six
 * consecutive levels are shown, refreshes each button's image, visibility and click action from
 * world and account data, and rebuilds the keyboard navigation map. Clicking a button queues a
 * ChangePerkForLevel ability rather than changing the perk directly;
 * ReceiveNotificationFromServerOfChange then redraws the same levels. Left and right keys scroll
 * the visible levels by one when the cursor sits in the second column from either edge, and
 * PreRender shows the name and description of whichever perk button has keyboard focus.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class PerkSelectionWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared window; the constructor is private, so every caller goes through this
    /// instance.
    /// </summary>
    public static PerkSelectionWindow Instance = new PerkSelectionWindow();

    private const int PerkButtonWidth = 84;
    private const int PerkButtonHeight = 84;

    /// <summary>
    /// Row count of each column; GetKeyboardNavigationMap also uses it as the row index of the
    /// close button, one row below the last perk.
    /// </summary>
    private const int PerkButtonsPerLevel = 4;

    /// <summary>
    /// Number of level columns built in SubclassInit; the keyboard scroll check compares against a
    /// literal 6 that must stay equal to this.
    /// </summary>
    private const int LevelsToShowAtOnce = 6;

    ZenmevelButton btnClose = null;

    /// <summary>
    /// One header label per column, kept at the same index as the matching inner list of
    /// perkButtonLists.
    /// </summary>
    List<ZenmevelLabel> perkButtonListLabels = new List<ZenmevelLabel>();

    /// <summary>
    /// Outer index is the column (0 to 5) and inner index is the row (0 to 3); column c always
    /// shows level currentLevelIndex + c + 1.
    /// </summary>
    List<List<ZenmevelButton>> perkButtonLists = new List<List<ZenmevelButton>>();

    ZenmevelDoubleBufferedLabel selectedPerkDescriptionLabel_PerkName = null;
    ZenmevelDoubleBufferedLabel selectedPerkDescriptionLabel_PerkDescription = null;

    public bool IsCurrentlyInDeveloperHijinksWindowMode = false;

    /// <summary>
    /// Zero-based offset of the first visible level, so 0 means the first column shows level 1.
    /// </summary>
    int currentLevelIndex = 0;

    /// <summary>
    /// While false, SubclassInit builds the two description labels and SubclassPreRender fills
    /// them; when true those labels are never created, and each access to them is behind the same
    /// check.
    /// </summary>
    bool makeFitOnKeithsMonitor = false;

    /// <summary>
    /// Remembered from Show so Close can return to the reference menu's world map.
    /// </summary>
    bool IsFromRegionInterationMenu = false;

    private PerkSelectionWindow() : base()
    {
        this.AllowsDragging = false;
        this.IsWindowBackgroundDrawn = true;
        this.AllowsKeyboardNavigation = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        // SubclassPreRender replaces this text every frame with the unformatted header.
        ToolbarText = string.Format(Language.Current.GetValue("PerkSelectionWindow_Header"), 1, 1);

        BeginRow();
        for (int Level = 0; Level < LevelsToShowAtOnce; Level++)
        {
            List<ZenmevelButton> buttonRow = new List<ZenmevelButton>();

            // Each level becomes a vertical group inside one row: header label on top, then the
            // perk buttons stacked below it.
            BeginVerticalGroupWithinRow();

            ZenmevelLabel levelLabel;
            // Header text starts empty; SetCurrentLevelIndex fills it in and hides it for columns
            // with no perks.
            perkButtonListLabels.Add(levelLabel = AddLabel(PerkButtonWidth - 20, 20, "", BitmapFontType.SommetBlackOutline, 12f));
            levelLabel.childBounds.x += 2f;
            levelLabel.CenterHorizontally = true;

            for (int Index = 0; Index < PerkButtonsPerLevel; Index++)
            {
                // Thin empty label used as a vertical spacer between stacked buttons, placed
                // before every button but the first.
                if (Index > 0)
                    AddLabel(10, 1, "");
                ZenmevelButton button;
                buttonRow.Add(button = AddButton(PerkButtonWidth, PerkButtonHeight, "", null));
                button.OverlayImageCenterBeforeOffset = true;
            }

            this.EndVerticalGroupWithinRow();
            // Empty label that spaces the columns apart horizontally.
            AddLabel(10, 10, "");

            perkButtonLists.Add(buttonRow);
        }
        EndRow();

        if (!makeFitOnKeithsMonitor)
        {
            this.selectedPerkDescriptionLabel_PerkName = AddDoubleBufferedLabel(300, 20);
            this.selectedPerkDescriptionLabel_PerkName.SetFontType(BitmapFontType.SommetBlackOutline, 18f);
            this.selectedPerkDescriptionLabel_PerkName.InnerColor = ColorMath.LightYellow;
            this.selectedPerkDescriptionLabel_PerkName.CenterHorizontally = true;

            float descriptionSize = 14.0f;
            this.selectedPerkDescriptionLabel_PerkDescription = AddDoubleBufferedLabel(300, 60);
            this.selectedPerkDescriptionLabel_PerkDescription.SetFontType(BitmapFontType.SommetBlackOutline, descriptionSize);
        }
        this.btnClose = AddButton(100, 26, Language.Current.GetValue("PerkSelectionWindow_btnClose"), delegate { Game.Instance.PlaySound("TabChange", SoundType.Interface); this.Close(); });
        AddLabel(10, 16, "");

        // Sizes the window from its controls, so Bounds.width is known only after this call and
        // the centring below must come after it.
        SetFromControls();

        if (!makeFitOnKeithsMonitor)
        {
            // Centres each control by hand from the window width; for example a 600 wide window
            // and a 300 wide label give x = 150.
            this.selectedPerkDescriptionLabel_PerkName.childBounds.x = this.Bounds.width / 2.0f - this.selectedPerkDescriptionLabel_PerkName.childBounds.width / 2.0f;
            this.selectedPerkDescriptionLabel_PerkDescription.childBounds.x = this.Bounds.width / 2.0f - this.selectedPerkDescriptionLabel_PerkDescription.childBounds.width / 2.0f;
            this.btnClose.childBounds.x = this.Bounds.width / 2.0f - this.btnClose.childBounds.width / 2.0f;
        }

        // Built with FromInit true, so no earlier focus is kept and the close button gets the
        // initial focus.
        this.KeyboardNavigationMap = this.GetKeyboardNavigationMap(true, false);
    }

    public override void PerformPreGUILogic()
    {
        // Hidden on a multiplayer server, at game start, or while a multi-stage process runs, even
        // if Show was called earlier.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart || Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None)
        {
            this.ShouldBeDrawnNextGUIFrame = false;
            return;
        }
    }

    protected override bool SubclassPreRender()
    {
        this.ToolbarText = string.Format(Language.Current.GetValue("PerkSelectionWindow_Header"));
        if (!this.makeFitOnKeithsMonitor)
        {
            // The double-buffered labels are cleared each frame and refilled, so they stay empty
            // whenever no perk button has focus.
            this.selectedPerkDescriptionLabel_PerkName.Buffer.EnsureResetForNextUpdate();
            this.selectedPerkDescriptionLabel_PerkDescription.Buffer.EnsureResetForNextUpdate();
            PerkTypeData perkData = this.GetHighlightedPerkData();
            if (perkData != null)
            {
                this.selectedPerkDescriptionLabel_PerkName.Buffer.Add(perkData.Name);
                this.selectedPerkDescriptionLabel_PerkDescription.Buffer.Add(perkData.GetDescription());
            }
        }

        // Recentred every frame so the window stays centred if the screen size changes.
        this.CenterWindow();

        return base.SubclassPreRender();
    }

    public void SetCurrentLevelIndex(int LevelIndex, bool FromPreShow)
    {
        this.currentLevelIndex = LevelIndex;
        // Clamped into 0 to World.Instance.Level - 1; for example at world level 10
        // SubclassPreShow passes 10 - 6 = 4, so the columns show levels 5 to 10, while at world
        // level 3 it passes -3, which becomes 0.
        if (this.currentLevelIndex < 0)
            this.currentLevelIndex = 0;
        int maxPerkLevelsAvailable = World.Instance.Level;
        if (this.currentLevelIndex >= maxPerkLevelsAvailable)
            this.currentLevelIndex = maxPerkLevelsAvailable - 1;

        //now, actually draw things!
        for (int Column = 0; Column < this.perkButtonLists.Count; Column++)
        {
            List<ZenmevelButton> buttonRow = this.perkButtonLists[Column];
            bool hasPerk = false;
            for (int Row = 0; Row < buttonRow.Count; Row++)
            {
                ZenmevelButton button = buttonRow[Row];
                // Levels are one-based here, hence the + 1 added to the zero-based offset and
                // column.
                PerkType perkForButton = World.Instance.GetPerkOfLevelAndIndex(currentLevelIndex + Column + 1, Row);
                // A button is hidden when its slot has no perk or its level is above the current
                // world level; with offset 0 at world level 3, columns 4 to 6 are fully hidden.
                if (perkForButton == PerkType.None || (currentLevelIndex + Column + 1) > maxPerkLevelsAvailable)
                {
                    button.IsVisible = false;
                    continue;
                }

                hasPerk = true;
                PerkTypeData perkData = PerkTypeData.Lookup[(int)perkForButton];

                button.IsVisible = true;

                // The full image marks the perk the local account is using for this level; every
                // other perk of the level shows its disabled image.
                if (Game.Instance.LocalPlayerAccount.GetPerkCurrentlyInUseForLevel(currentLevelIndex + Column + 1) == perkData.Type)
                    button.OverlayImage = perkData.PerkImage;
                else
                    button.OverlayImage = perkData.PerkDisabledImage;
                // The click action is rebuilt on every refresh because the level it captures
                // changes whenever the visible range scrolls.
                button.SetClickDelegate(AddDelegate(currentLevelIndex + Column + 1, perkForButton, Column, Row));
            }

            if (hasPerk)
            {
                this.perkButtonListLabels[Column].IsVisible = true;
                // A column's header shows only if at least one of its buttons is visible.
                this.perkButtonListLabels[Column].SetText(string.Format(Language.Current.GetValue("PerkSelectionWindow_ColumnHeader"), (currentLevelIndex + Column + 1)));
            }
            else
            {
                this.perkButtonListLabels[Column].IsVisible = false;
            }
        }
        // Rebuilt because visibility may have changed; outside PreShow the control that had focus
        // keeps it, so after a scroll the same button now stands for the next level over.
        this.KeyboardNavigationMap = this.GetKeyboardNavigationMap(false, FromPreShow);
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
            case KeyBind.Cancel:
                {
                    // While a popup is showing, the key is left for other handlers to process.
                    if (Popup.Instance.ShouldBeDrawnNextGUIFrame)
                        return false;
                    if (btnClose.IsEnabled && btnClose.IsVisible)
                    {
                        // Cancel is passed to the close button as if it received the confirm
                        // press; the key is consumed even when the close button is disabled or
                        // hidden.
                        ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = btnClose;
                        return true;
                    }
                    return true;
                }
            case KeyBind.Ingame_Right_UKB2:
                {
                    if (Popup.Instance.ShouldBeDrawnNextGUIFrame)
                        return false;
                    // Scrolling applies only while the cursor is on a button; otherwise the base
                    // handling decides.
                    if (this.KeyboardNavigationMap == null || this.perkButtonLists == null || !(this.KeyboardNavigationMap.GetCurrentControl() is ZenmevelButton))
                        return false;
                    if (!this.KeyboardNavigationMap.GetControlExistsInDirectionWithoutWrappingAround(WindowKeyNavigationDirection.Right))
                        return true;
                    // In the last column the key is consumed without moving, so focus cannot leave
                    // the grid to the right.
                    if (this.perkButtonLists[this.perkButtonLists.Count - 1].Contains((ZenmevelButton)this.KeyboardNavigationMap.GetCurrentControl()))
                        return true;
                    if (this.perkButtonLists[this.perkButtonLists.Count - 2].Contains((ZenmevelButton)this.KeyboardNavigationMap.GetCurrentControl()))
                    {
                        // Scrolls only while levels remain past the last column; for example at
                        // world level 10 an offset of 3 shows levels 4 to 9, and since 3 < 4 it
                        // becomes 4, showing 5 to 10.
                        if (this.currentLevelIndex < World.Instance.Level - 6)
                        {
                            Game.Instance.PlaySound("TabChange", SoundType.Interface);
                            this.SetCurrentLevelIndex(this.currentLevelIndex + 1, false);
                            return true;
                        }
                    }
                    // Returning false lets the base navigation move the cursor one column
                    // normally.
                    return false;
                }
            case KeyBind.Ingame_Left_UKB2:
                {
                    if (Popup.Instance.ShouldBeDrawnNextGUIFrame)
                        return false;
                    if (this.KeyboardNavigationMap == null || this.perkButtonLists == null || !(this.KeyboardNavigationMap.GetCurrentControl() is ZenmevelButton))
                        return false;
                    if (!this.KeyboardNavigationMap.GetControlExistsInDirectionWithoutWrappingAround(WindowKeyNavigationDirection.Left))
                        return true;
                    // Mirror of the right-key case: the first column blocks further movement, and
                    // the second column scrolls back one level while the offset is above 0.
                    if (this.perkButtonLists[0].Contains((ZenmevelButton)this.KeyboardNavigationMap.GetCurrentControl()))
                        return true;
                    if (this.perkButtonLists[1].Contains((ZenmevelButton)this.KeyboardNavigationMap.GetCurrentControl()))
                    {
                        if (this.currentLevelIndex > 0)
                        {
                            Game.Instance.PlaySound("TabChange", SoundType.Interface);
                            this.SetCurrentLevelIndex(this.currentLevelIndex - 1, false);
                            return true;
                        }
                    }
                    return false;
                }
        }

        return false;
    }

    /// <summary>
    /// Builds a button's click action, capturing the one-based level, the perk and the button's
    /// grid cell.
    /// </summary>
    private ZenmevelButtonClickDelegate AddDelegate(int Level, PerkType PerkType, int Column, int Row)
    {
        return delegate
        {
            // Moves keyboard focus to the clicked cell so mouse and keyboard selection stay the
            // same.
            this.KeyboardNavigationMap.SetColumnManually(Column);
            this.KeyboardNavigationMap.SetRowManually(Row);
            QueuedAbilityUse queuedUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.ChangePerkForLevel));
            // The ability's target point carries the data: X is the level and Y is the perk type's
            // integer value.
            queuedUse.TargetPoint.X = Level;
            queuedUse.TargetPoint.Y = (int)PerkType;
            Game.Instance.QueueAbilityUse(queuedUse);
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
        };
    }

    protected override void SubclassPreShow()
    {
        int maxPerkLevelsAvailable = World.Instance.Level;
        // Opens on the six highest levels; lower world levels are clamped to 0 inside
        // SetCurrentLevelIndex.
        this.SetCurrentLevelIndex(maxPerkLevelsAvailable - LevelsToShowAtOnce, true);
    }

    public void Show(bool IsCurrentlyInDeveloperHijinksWindowMode, bool IsFromRegionInterationMenu)
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return;
        if (Game.Instance.RunStatus == RunStatus.GameStart)
            return;

        this.IsFromRegionInterationMenu = IsFromRegionInterationMenu;

        this.ShouldBeDrawnNextGUIFrame = true;
        this.IsCurrentlyInDeveloperHijinksWindowMode = IsCurrentlyInDeveloperHijinksWindowMode;

        // Restarting the fade at 0 makes the window fade in each time it is shown.
        this.FadeInAmount = 0f;
    }

    private PerkTypeData GetHighlightedPerkData()
    {
        for (int Column = 0; Column < this.perkButtonLists.Count; Column++)
        {
            for (int Row = 0; Row < this.perkButtonLists[Column].Count; Row++)
            {
                ZenmevelButton button = this.perkButtonLists[Column][Row];
                // Only a button with keyboard focus counts, so mouse hover alone does not change
                // the description.
                if (!ZenmevelGUIManager.Instance.GetDoesThisControlHaveKeyboardFocus(button))
                    continue;
                PerkType perkType = World.Instance.GetPerkOfLevelAndIndex(currentLevelIndex + Column + 1, Row);
                // Skips None and any value outside the enum's range before indexing the lookup
                // table.
                if (perkType <= PerkType.None || perkType >= PerkType.Length)
                    continue;
                return PerkTypeData.Lookup[(int)perkType];
            }
        }
        return null;
    }

    public void Close()
    {
        // Resets the window's base state on every close before it is hidden.
        this.ReinitializeForNewGame();
        this.ShouldBeDrawnNextGUIFrame = false;
        if (this.IsFromRegionInterationMenu)
        {
            ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            ReferenceMenu.Instance.IsFromWorldMapMenu = true;
            ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.WorldMap);
        }
    }

    public void ReceiveNotificationFromServerOfChange()
    {
        // Redraws the same level range so the images reflect the perk now in use after the queued
        // change is applied.
        this.SetCurrentLevelIndex(this.currentLevelIndex, false);
    }

    private WindowKeyNavigationMap GetKeyboardNavigationMap(bool FromInit, bool FromPreShow)
    {
        WindowKeyNavigationMap map = WindowKeyNavigationMap.Create();
        AbstractZenmevelControl focusedControl = null;
        if (!FromInit)
        {
            if (this.KeyboardNavigationMap != null)
                focusedControl = this.KeyboardNavigationMap.GetCurrentControl();
            // On opening, focus goes to the in-use perk of the highest visible level that has one,
            // searching columns from right to left.
            if (FromPreShow && Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
            {
                bool controlFound = false;
                for (int Column = this.perkButtonLists.Count - 1; Column >= 0; Column--)
                {
                    PerkType perkCurrentlyInUse = Game.Instance.LocalPlayerAccount.GetPerkCurrentlyInUseForLevel(currentLevelIndex + Column + 1);
                    if (perkCurrentlyInUse == PerkType.None)
                        continue;
                    for (int Row = 0; Row < this.perkButtonLists[Column].Count; Row++)
                    {
                        if (World.Instance.GetPerkOfLevelAndIndex(currentLevelIndex + Column + 1, Row) != perkCurrentlyInUse)
                            continue;
                        focusedControl = this.perkButtonLists[Column][Row];
                        controlFound = true;
                        break;
                    }
                    if (controlFound)
                        break;
                }
            }
        }
        // Hidden buttons are left out of the map, so keyboard movement skips empty slots.
        for (int Column = 0; Column < this.perkButtonLists.Count; Column++)
        {
            for (int Row = 0; Row < this.perkButtonLists[Column].Count; Row++)
                if (this.perkButtonLists[Column][Row].IsVisible)
                    map.AddControl(this.perkButtonLists[Column][Row], Column, Row, 1, 1, focusedControl == this.perkButtonLists[Column][Row]);
        }
        // The close button is added once per column in the row below the perks, so moving down
        // from any column reaches it; only the column 0 entry is marked focused, and only when no
        // other control held focus.
        for (int Column = 0; Column < this.perkButtonLists.Count; Column++)
            map.AddControl(this.btnClose, Column, PerkButtonsPerLevel, 1, 1, Column == 0 && (focusedControl == null || focusedControl == btnClose));
        return map;
    }
}
