/*
 * Builds a paged grid of buttons for the dispatch missions that the NPC in the local target region
 * can be sent on, and queues the chosen mission as an ability use. Show or SetSectionDisplay
 * rebuilds the mission list through ResetCurrentItems, and SetCurrentPage then lays out buttons
 * through SetUpControls, fills each from the list, marks ineligible ones red with no click action,
 * and sizes the window. A click goes through SendMission, which checks eligibility again and sets
 * a waiting flag on DispatchSpecificNPCInterface that blocks further sends until the flag is
 * cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DispatchMissionInterface : AbstractZenmevelWindow {
    private const int ButtonWidth = 500;
    private const int ButtonHeight = 70;
    private const int AbsoluteMaxRows = 8;

    public static DispatchMissionInterface Instance = new DispatchMissionInterface();
    /// <summary>
    /// One static list is reused by every eligibility check and cleared at each call, so a returned
    /// list holds valid data only until the next check; callers read it at once.
    /// </summary>
    private static readonly List<AbilityUseResultType> tempResultList_GetResultTypeIfDispatchMissionWereAttempted = new List<AbilityUseResultType>();

    private ZenmevelButton btnClose = null;
    private readonly List<ZenmevelCraftingButton> referenceItems = new List<ZenmevelCraftingButton>();
    private readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();
    public readonly List<DispatchMissionTypeData> distinctItemList = new List<DispatchMissionTypeData>();
    private string HeaderText = "";
    private int currentPage = 0;
    private OptOutType ShowPopupOnNextRenderIfNeeded = OptOutType.None;

    private DispatchMissionInterface() {
        AllowsDragging = false;
        IsWindowBackgroundDrawn = true;
        AllowsKeyboardNavigation = true;
    }

    protected override void SubclassReinitializeForNewGame() {
        distinctItemList.Clear();
        // Clearing the waiting flag lets SendMission queue a mission again.
        DispatchSpecificNPCInterface.Instance.isWaitingOnResponseFromServer = false;
    }

    private int CurrentNumberOfRows {
        get {
            // Rows are whatever fits in the window height minus 210 pixels, at 70 pixels each,
            // capped at 8; e.g. a height of 720 gives 510 / 70 = 7 rows, and 1080 gives 12, capped
            // to 8.
            int rows = (Game.Instance.ActualHeight - 210) / ButtonHeight;
            if (rows > AbsoluteMaxRows) rows = AbsoluteMaxRows;
            return rows;
        }
    }

    private int CurrentNumberOfColumns {
        get {
            // Columns fill the width minus 80 pixels in 510-pixel steps; e.g. a width of 1920
            // gives 1840 / 510 = 3 columns.
            return (Game.Instance.ActualWidth - 80) / 510;
        }
    }

    /// <summary>
    /// E.g. 3 columns by 7 rows gives 21 buttons per page.
    /// </summary>
    private int CurrentItemsPerPage {
        get {
            return CurrentNumberOfColumns * CurrentNumberOfRows;
        }
    }

    private void SetUpControls(int NumberOfItemsNeeded) {
        ClearAndResetWindowContent();
        referenceItems.Clear();
        BeginUnionedArea();
        int itemCount = CurrentItemsPerPage;
        // Only as many buttons as this page needs are created, so the last page may hold fewer
        // than a full grid.
        if (itemCount > NumberOfItemsNeeded) itemCount = NumberOfItemsNeeded;
        int rowsPerColumn = CurrentNumberOfRows;
        int rowInColumn = 0;
        for (int i = 0; i < itemCount; i++) {
            // When a column holds rowsPerColumn buttons a new layout column starts, so buttons
            // fill top to bottom, then left to right.
            if (rowInColumn == rowsPerColumn) {
                rowInColumn = 0;
                EndLayoutColumnAndStartAnother();
            }
            ZenmevelCraftingButton button = AddCraftingButton(ButtonWidth, ButtonHeight, "", null);
            referenceItems.Add(button);
            rowInColumn++;
        }
        EndUnionedArea();
        btnClose = AddButton(100, 26, Language.Current.GetValue("DispatchInterface_Cancel"), new ZenmevelButtonClickDelegate(delegate() {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            Close();
        }));
        SetFromControls();
        CenterWindow();
        // Built while the buttons have no style yet; SetCurrentPage rebuilds the map once the
        // buttons are styled.
        KeyboardNavigationMap = GetKeyboardNavigationMap();
    }

    protected override void SubclassInit() {
    }

    public override void PerformPreGUILogic() {
        // The window is kept hidden on a multiplayer server, at game start and during any
        // multi-stage process.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart || Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None) {
            ShouldBeDrawnNextGUIFrame = false;
        }
    }

    protected override bool SubclassPreRender() {
        // While the region details window is not drawn, the window stays centered and the
        // keyboard-highlighted mission's description is shown as a tooltip just below it.
        if (!RegionActualDetailsAboutTheRegionWindow.Instance.ShouldBeDrawnNextGUIFrame) {
            CenterWindow();
            DispatchMissionTypeData highlighted = GetHighlightedMissionTypeData();
            if (highlighted != null) {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(highlighted.GetDescription(), TooltipLinePriorityType.Normal, Mathf.RoundToInt(Bounds.x), Mathf.RoundToInt(Bounds.yMax + 4f));
            }
        }
        // The opt-out popup is one-shot: it is shown once, then the field is reset.
        if (ShowPopupOnNextRenderIfNeeded != OptOutType.None) {
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PopUpOptOutDoNotWorryMessageIfLocalPlayer(ShowPopupOnNextRenderIfNeeded);
            ShowPopupOnNextRenderIfNeeded = OptOutType.None;
        }
        return base.SubclassPreRender();
    }

    public void SetSectionDisplay(bool TryToRetainCurrentPage) {
        HeaderText = "";
        ResetCurrentItems();
        // Without retaining the page, the fade-in restarts and the view goes back to page 0.
        if (!TryToRetainCurrentPage) FadeInAmount = 0f;
        SetCurrentPage(TryToRetainCurrentPage ? currentPage : 0);
    }

    public void SetCurrentPage(int PageIndex) {
        currentPage = PageIndex;
        if (currentPage < 0) currentPage = 0;
        int itemsPerPage = CurrentItemsPerPage;
        // E.g. 45 missions at 21 per page gives ceil(2.14) = 3 pages.
        int pageCount = Mathf.CeilToInt((float)distinctItemList.Count / (float)itemsPerPage);
        // With an empty list pageCount is 0, so currentPage becomes -1; itemIndex is then -21 and
        // is clamped to 0, and SetUpControls(0) creates no mission buttons.
        if (currentPage >= pageCount) currentPage = pageCount - 1;
        int itemIndex = currentPage * itemsPerPage;
        if (itemIndex < 0) itemIndex = 0;
        // E.g. on page index 2 of 45 missions, itemIndex is 42 and 3 buttons are made.
        SetUpControls(distinctItemList.Count - itemIndex);
        ToolbarText = HeaderText;
        // The page counter, e.g. "(3/3)", appears only when there is more than one page.
        if (pageCount > 1) {
            ToolbarText = ToolbarText + "    (" + (currentPage + 1) + "/" + pageCount + ")";
        }
        float maxX = 0f;
        float maxY = 0f;
        for (int i = 0; i < referenceItems.Count; i++) {
            if (itemIndex < distinctItemList.Count) {
                DispatchMissionTypeData data = distinctItemList[itemIndex];
                ZenmevelCraftingButton button = referenceItems[i];
                button.IsVisible = true;
                button.Image = data.Icon;
                button.MainTextCharacterSize = 13f;
                bool canExecute = true;
                int expectedScrapCost;
                List<AbilityUseResultType> results = GetResultTypeIfDispatchMissionWereAttempted(data, DispatchSpecificNPCInterface.GetLocalTargetRegion(), out expectedScrapCost);
                // Any result entry means the mission cannot run.
                if (results.Count > 0) canExecute = false;
                button.SetMouseoverDelegate(new ZenmevelControlMouseoverDelegate(delegate() {
                    if (Popup.Instance.ShouldBeDrawnNextGUIFrame) return;
                    ZenmevelGUIManager.Instance.AddLineToNextTooltip(data.GetDescription(), TooltipLinePriorityType.Normal);
                }));
                button.MainText = data.GetTextForDispatchMissionInterfaceButton(canExecute, expectedScrapCost);
                if (canExecute) {
                    button.SelectedStyle = Game.defButtonHighlighted;
                    button.UnselectedStyle = Game.defButton;
                    button.ErrorColor = ColorMath.White;
                    button.SetClickDelegate(new ZenmevelButtonClickDelegate(delegate() {
                        SendMission(data);
                    }));
                } else {
                    // A null SelectedStyle marks an ineligible button; GetKeyboardNavigationMap
                    // skips such buttons.
                    button.SelectedStyle = null;
                    button.UnselectedStyle = null;
                    button.ErrorColor = ColorMath.LightRed;
                    button.SetClickDelegate(null);
                    button.ErrorText = data.GetErrorExplanationMessage(results);
                    button.SetMouseoverDelegate(null);
                }
                // The farthest right and bottom edges of the buttons set the window size below.
                if (button.childBounds.xMax > maxX) maxX = button.childBounds.xMax;
                if (button.childBounds.yMax > maxY) maxY = button.childBounds.yMax;
            }
            itemIndex++;
        }
        float closeWidth = 0f;
        if (btnClose.IsVisible) closeWidth += btnClose.childBounds.width + 4f;
        if (closeWidth > maxX) maxX = closeWidth;
        // Room for the close button is added below the buttons, with 20 more pixels of height, and
        // the button is then placed at the bottom and centered horizontally.
        maxY += btnClose.childBounds.height + 4f;
        SetWidth(Mathf.CeilToInt(maxX));
        SetHeight(Mathf.CeilToInt(maxY + 20f));
        maxY -= btnClose.childBounds.height;
        btnClose.childBounds.y = maxY;
        btnClose.childBounds.x = Bounds.width / 2f - btnClose.childBounds.width / 2f;
        KeyboardNavigationMap = GetKeyboardNavigationMap();
    }

    private static void SendMission(DispatchMissionTypeData data) {
        // The waiting flag stops a second send before the server has answered.
        if (DispatchSpecificNPCInterface.Instance.isWaitingOnResponseFromServer) return;
        Region region = DispatchSpecificNPCInterface.GetLocalTargetRegion();
        if (region == null) return;
        NPCStateDescriptor npc = region.GetNPCHereOrNull();
        if (npc == null) return;
        int expectedScrapCost;
        // Eligibility is checked again at click time instead of relying on how the button was
        // styled.
        List<AbilityUseResultType> results = Instance.GetResultTypeIfDispatchMissionWereAttempted(data, region, out expectedScrapCost);
        if (results.Count > 0) {
            ZenmevelGUIManager.Instance.PlayInputRejectedSound();
            Popup.Instance.Show("", data.GetErrorExplanationMessage(results), false, OptOutType.None);
        } else {
            ZenmevelGUIManager.Instance.PlayThatClickingSoundThatJalranoAlwaysAsksFor();
            QueuedAbilityUse use = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.SendNPCOnDispatchMission));
            // The mission type travels as the ability's Magnitude, the region's world point as its
            // target, and the NPC's key as the only NPC ID.
            use.Magnitude = (int)data.Type;
            use.TargetPoint = region.GetWorldCoordinatesAsZenmevelPoint();
            use.NPCIDs = new List<long>();
            use.NPCIDs.Add(npc.Entity.PrimaryKeyID);
            Game.Instance.QueueAbilityUse(use);
            // Set after queuing, so further clicks are ignored until the flag is cleared.
            DispatchSpecificNPCInterface.Instance.isWaitingOnResponseFromServer = true;
        }
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind) {
        switch (Bind) {
            case KeyBind.Cancel:
                // Cancel is ignored while a confirm popup is shown; otherwise it is routed as a
                // confirm press on the close button.
                if (ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame) return false;
                if (btnClose.IsEnabled && btnClose.IsVisible) {
                    ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = btnClose;
                    return true;
                } else {
                    return false;
                }
        }
        return false;
    }

    public List<AbilityUseResultType> GetResultTypeIfDispatchMissionWereAttempted(DispatchMissionTypeData Data, Region TargetRegion, out int ExpectedScrapCost) {
        tempResultList_GetResultTypeIfDispatchMissionWereAttempted.Clear();
        bool shouldBeHidden;
        // Results are written into the shared list; the hidden flag is thrown away here because
        // only the blocking reasons and the scrap cost are needed.
        Data.GetIsEligibleToExecute(TargetRegion.GetNPCHereOrNull(), false, TargetRegion, tempResultList_GetResultTypeIfDispatchMissionWereAttempted, out shouldBeHidden, out ExpectedScrapCost, null);
        return tempResultList_GetResultTypeIfDispatchMissionWereAttempted;
    }

    public void ResetCurrentItems() {
        distinctItemList.Clear();
        List<AbilityUseResultType> results = tempResultList_GetResultTypeIfDispatchMissionWereAttempted;
        // Walks the numeric mission types from ScavengeResources up to 52, skipping invalid and
        // hidden types, and the Contains check keeps a data object from being listed twice.
        for (DispatchMissionType type = DispatchMissionType.ScavengeResources; (int)type < 53; type++) {
            DispatchMissionTypeData data = DispatchMissionTypeData.Lookup[(int)type];
            if (data.IsNotValidType) continue;
            bool shouldBeHidden;
            int expectedScrapCost;
            data.GetIsEligibleToExecute(DispatchSpecificNPCInterface.GetLocalTargetRegion().GetNPCHereOrNull(), false, DispatchSpecificNPCInterface.GetLocalTargetRegion(), results, out shouldBeHidden, out expectedScrapCost, null);
            if (shouldBeHidden) continue;
            if (distinctItemList.Contains(data)) continue;
            // The name is cached in WorkingName so that sorting does not call GetName at each
            // comparison.
            data.WorkingName = data.GetName();
            distinctItemList.Add(data);
        }
        // The list is sorted by WorkingName with string.CompareTo, which compares by the current
        // culture.
        distinctItemList.Sort(delegate(DispatchMissionTypeData LeftItem, DispatchMissionTypeData RightItem) {
            if (LeftItem == RightItem) return 0;
            return LeftItem.WorkingName.CompareTo(RightItem.WorkingName);
        });
    }

    public void Show() {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) return;
        if (Game.Instance.RunStatus == RunStatus.GameStart) return;
        ShouldBeDrawnNextGUIFrame = true;
        SetSectionDisplay(false);
    }

    public void Close() {
        // Closing resets the window state and hands over to the ReferenceMenu's world map section.
        ReinitializeForNewGame();
        ShouldBeDrawnNextGUIFrame = false;
        ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        ReferenceMenu.Instance.IsFromWorldMapMenu = true;
        ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.WorldMap);
    }

    private WindowKeyNavigationMap GetKeyboardNavigationMap() {
        WindowKeyNavigationMap map = WindowKeyNavigationMap.Create();
        int row = 0;
        bool anyEnabled = false;
        for (int i = 0; i < referenceItems.Count; i++) {
            ZenmevelCraftingButton button = referenceItems[i];
            // Only eligible buttons enter the map, on consecutive rows, and the first of them gets
            // the initial focus.
            if (button.SelectedStyle == null) continue;
            map.AddControl(button, 0, row, 1, 1, row == 0);
            if (button.IsEnabled) anyEnabled = true;
            row++;
        }
        // The close button sits on the row after all buttons and gets the initial focus when no
        // eligible button is enabled.
        map.AddControl(btnClose, 0, referenceItems.Count, 1, 1, !anyEnabled);
        return map;
    }

    public DispatchMissionTypeData GetHighlightedMissionTypeData() {
        if (KeyboardNavigationMap == null) return null;
        ZenmevelCraftingButton button = KeyboardNavigationMap.GetCurrentControl() as ZenmevelCraftingButton;
        if (button == null) return null;
        if (!referenceItems.Contains(button)) return null;
        // Maps the focused button back into the full list through the page offset; e.g. button 4
        // on page 1 with 21 per page is index 25.
        int index = currentPage * CurrentItemsPerPage + referenceItems.IndexOf(button);
        if (index < 0 || index >= distinctItemList.Count) return null;
        return distinctItemList[index];
    }
}
