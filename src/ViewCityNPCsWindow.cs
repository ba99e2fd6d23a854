/*
 * Shows a paged grid of buttons, one per allied or rescuable city NPC, with portrait, name,
 * location, class and power, plus a footer of back, forward, up-a-level and close buttons. Show
 * calls SetSectionDisplay, which rebuilds and sorts npcsList from the world's NPC descriptors and
 * then calls SetCurrentPage. SetCurrentPage clamps the page, rebuilds the grid through
 * SetUpControls, fills each button, sizes the window and places the footer from right to left. The
 * row and column counts come from the current screen size, so the page size follows the
 * resolution. The keyboard navigation map is rebuilt on each page change.
 */
using Zenmevel.HotM.ExternalVis;
using System.Collections.Generic;
using UnityEngine;
using System;

//This window lets you view all city NPCs.
public class ViewCityNPCsWindow : AbstractZenmevelWindow
{
    #region Instance and Data
    public static ViewCityNPCsWindow Instance = new ViewCityNPCsWindow();

    /// <summary>
    /// Grid cell size in pixels; the row count from screen height is capped at AbsoluteMaxRows.
    /// </summary>
    private const int ButtonWidth = 450;
    private const int ButtonHeight = 140;
    private const int AbsoluteMaxRows = 8;

    private ZenmevelButton btnPageBack = null;
    private ZenmevelButton btnPageForward = null;
    private ZenmevelButton btnUpLevel = null;
    private ZenmevelButton btnClose = null;

    /// <summary>
    /// Buttons on the current page in layout order; SetUpControls rebuilds this list and
    /// SetCurrentPage fills it by index.
    /// </summary>
    private List<ZenmevelCraftingButton> referenceItems = new List<ZenmevelCraftingButton>();
    /// <summary>
    /// Filtered, name-sorted NPCs; pages are consecutive slices of this list.
    /// </summary>
    public readonly List<NPCStateDescriptor> npcsList = new List<NPCStateDescriptor>();

    /// <summary>
    /// While true, NPC button clicks return immediately; reset on reinitialization and when the
    /// server reports an order done.
    /// </summary>
    private bool isWaitingOnResponseFromServer = false;
    private int currentPage = 0;
    #endregion

    private ViewCityNPCsWindow()
    {
        this.AllowsDragging = false;
        this.IsWindowBackgroundDrawn = true;
        this.AllowsKeyboardNavigation = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.npcsList.Clear();
        ClearReferencesToAnyNPCSFromControls();
        this.isWaitingOnResponseFromServer = false;
    }

    /// <summary>
    /// Detaches the mouseover delegate from each button on the page, skipping null slots.
    /// </summary>
    private void ClearReferencesToAnyNPCSFromControls()
    {
        for (int i = 0; i < this.referenceItems.Count; i++)
        {
            if (this.referenceItems[i] == null)
                continue;
            this.referenceItems[i].SetMouseoverDelegate(null);
        }
    }

    /// <summary>
    /// Rows fit in the screen height minus a 210-pixel margin, capped at 8. For example, 1080
    /// pixels gives (1080 - 210) / 140 = 6 by integer division.
    /// </summary>
    private int CurrentNumberOfRows
    {
        get
        {
            int maxRows = ((Game.Instance.ActualHeight - 210) / ButtonHeight);
            if (maxRows > AbsoluteMaxRows )
                maxRows = AbsoluteMaxRows;
            return maxRows;
        }
    }
    /// <summary>
    /// Columns fit in the width minus an 80-pixel margin, at 460 pixels per button plus gap. For
    /// example, 1920 gives 1840 / 460 = 4, so a 1920x1080 screen shows 4 x 6 = 24 NPCs per page.
    /// </summary>
    private int CurrentNumberOfColumns
    {
        get
        {
            return ((Game.Instance.ActualWidth - 80) / (ButtonWidth + 10));
        }
    }
    private int CurrentItemsPerPage
    {
        get
        {
            return ( this.CurrentNumberOfColumns * this.CurrentNumberOfRows );
        }
    }

    /// <summary>
    /// Fills the grid column by column: when a column reaches rowsPerColumn buttons, a new layout
    /// column starts. For example, 10 items with 6 rows give columns of 6 and 4, so the outputs are
    /// 6 and 2. With zero items no buttons are made, the tallest column is 0 and the column count
    /// stays at 1.
    /// </summary>
    private void SetUpControls( int NumberOfItemsNeeded, out int highestItemInThisColumnValue, out int numberOfColumnsWithActualButtons )
    {
        ClearReferencesToAnyNPCSFromControls();
        ClearAndResetWindowContent();
        this.referenceItems.Clear();
        ZenmevelCraftingButton craftingButton;

        BeginUnionedArea(); //union all of these, so that they can all share a Y coord nicely

        int itemsPerPage = this.CurrentItemsPerPage;
        if (itemsPerPage > NumberOfItemsNeeded)
            itemsPerPage = NumberOfItemsNeeded;
        int rowsPerColumn = this.CurrentNumberOfRows;
        int currentRowInThisColumn = 0;
        highestItemInThisColumnValue = 0;
        numberOfColumnsWithActualButtons = 1;
        for (int i = 0; i < itemsPerPage; i++)
        {
            if (currentRowInThisColumn == rowsPerColumn)
            {
                //create a new column
                currentRowInThisColumn = 0;
                EndLayoutColumnAndStartAnother();
                numberOfColumnsWithActualButtons++;
            }
            craftingButton = this.AddCraftingButton(ButtonWidth, ButtonHeight, "", null);
            this.referenceItems.Add(craftingButton);
            currentRowInThisColumn++;
            if (currentRowInThisColumn > highestItemInThisColumnValue)
                highestItemInThisColumnValue = currentRowInThisColumn;
        }

        //Footer
        this.EndUnionedArea();
        BeginRow();
        // Back and forward only pass an offset page index; SetCurrentPage clamps it and rebuilds
        // the grid.
        this.btnPageBack = this.AddButton(150, 26, Language.Current.GetValue("ViewCityNPCsWindow_btnPageBack"),
            delegate()
            {
                Game.Instance.PlaySound("TabChange", SoundType.Interface);

                SetCurrentPage(this.currentPage - 1);
            });
        this.btnPageForward = this.AddButton(150, 26, Language.Current.GetValue("ViewCityNPCsWindow_btnPageForward"),
            delegate()
            {
                Game.Instance.PlaySound("TabChange", SoundType.Interface);

                SetCurrentPage(this.currentPage + 1);
            });
        // Returns to the developer window or to the reference menu's strategic overview, depending
        // on how the window was opened, then hides this window without calling Close.
        this.btnUpLevel = this.AddButton(150, 26, Language.Current.GetValue("ViewCityNPCsWindow_btnUpLevel"),
            delegate()
            {
                Game.Instance.PlaySound("TabChange", SoundType.Interface);

                //head on up a level
                if (this.IsCurrentlyInDeveloperHijinksWindowMode)
                    DeveloperHijinksWindow.Instance.Show();
                else
                {
                    ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                    ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.StrategicOverview);
                }

                this.ShouldBeDrawnNextGUIFrame = false;
            });
        // Close reinitializes the window as well as hiding it.
        this.btnClose = this.AddButton(150, 26, Language.Current.GetValue("ViewCityNPCsWindow_btnClose"),
            delegate()
            {
                Game.Instance.PlaySound("TabChange", SoundType.Interface); 
                this.Close();
            });
        EndRow();

        this.SetFromControls();
    }

    protected override void SubclassInit()
    {
    }

    /// <summary>
    /// Checked every frame, so the window hides as soon as the process becomes a server, the game
    /// returns to start, or a multi-stage process begins.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        bool shouldClose = (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart) ||
            Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None;

        if (shouldClose)
            this.ShouldBeDrawnNextGUIFrame = false;
    }

    /// <summary>
    /// Recentered on every pre-render, since SetCurrentPage can change the window size.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        this.CenterWindow();
        return base.SubclassPreRender();
    }

    private string HeaderText = "";
    /// <summary>
    /// Reloads the header and the NPC list, then shows a page. A fresh open resets the fade and
    /// goes to page 0; a refresh keeps the current page, which SetCurrentPage clamps if the list
    /// has shrunk.
    /// </summary>
    public void SetSectionDisplay(bool TryToRetainCurrentPage)
    {

        this.HeaderText = Language.Current.GetValue("ViewCityNPCsWindow_Header");
        this.ResetCurrentNPCs();
        if (!TryToRetainCurrentPage)
            this.FadeInAmount = 0f;
        this.SetCurrentPage(TryToRetainCurrentPage ? currentPage : 0);
    }

    /// <summary>
    /// Clamps the page to the range 0 to pageCount - 1. For example, 30 NPCs at 24 per page give
    /// pageCount = ceil(1.25) = 2, so a request for page 5 becomes page 1, which starts at item 24
    /// and needs 6 buttons. With an empty list, pageCount is 0 and the first item is forced back to
    /// 0.
    /// </summary>
    public void SetCurrentPage( int PageIndex )
    {
        this.currentPage = PageIndex;
        if ( this.currentPage < 0 )
            this.currentPage = 0;

        int itemsPerPage = this.CurrentItemsPerPage;
        int pageCount = Mathf.CeilToInt( (float)this.npcsList.Count / (float)itemsPerPage );
        if (this.currentPage >= pageCount)
            this.currentPage = pageCount - 1;

        int firstItemOnThisPage = this.currentPage * itemsPerPage;
        if (firstItemOnThisPage < 0)
            firstItemOnThisPage = 0;
        int maxItemInColumn;
        int numberOfColumnsWithActualButtons;
            
        // Passes the number of NPCs left from this page onward; SetUpControls caps that at one
        // page.
        SetUpControls( this.npcsList.Count - firstItemOnThisPage, out maxItemInColumn, out numberOfColumnsWithActualButtons );

        int prevInd = currentPage - 1;
        int nextInd = currentPage + 1;
        // Back shows only when a previous page exists, and forward only when the next index is
        // below the page count.
        if (prevInd >= 0)
            this.btnPageBack.IsVisible = true;
        else
            this.btnPageBack.IsVisible = false;

        if (nextInd < pageCount)
            this.btnPageForward.IsVisible = true;
        else
            this.btnPageForward.IsVisible = false;
            
        this.btnUpLevel.IsVisible = true;

        this.KeyboardNavigationMap = this.GetKeyboardNavigationMap(numberOfColumnsWithActualButtons,
            maxItemInColumn);

        this.ToolbarText = this.HeaderText;
        // The page indicator, such as "(2/3)", is added only when there is more than one page.
        if (pageCount > 1)
            this.ToolbarText = this.ToolbarText + "    (" + (( this.currentPage + 1 ) + "/" + pageCount + ")");

        float maxWidth = 0.0f;
        float maxHeight = 0.0f;
        string str1 = "";
        string str2 = "";
        //Iterate through and draw all items
        for (int i = 0; i < this.referenceItems.Count; i++)
        {
            if (firstItemOnThisPage >= this.npcsList.Count)
            {
                //none exist here
            }
            else
            {
                NPCStateDescriptor npcDesc = npcsList[firstItemOnThisPage];
                ZenmevelCraftingButton craftingButton = this.referenceItems[i];
                craftingButton.IsVisible = true;

                // The temporary buffer is released in finally, so it goes back even if a lookup in
                // between throws.
                ZenmevelCharacterBuffer buffer = ZenmevelCharacterBuffer.AcquireTemporaryBuffer();
                try
                {
                    buffer.Add(npcDesc.Entity.GetEffectiveEntityName());

                    NPCAllyData ally = npcDesc.AllyData;
                    if (ally != null)
                    {
                        // The colour tags grey out each label and show its value in white. The
                        // location, class and power lines are added only when ally data exists.
                        buffer.Add("\n[#999999]").Add(Language.Current.GetValue("CharacterStats_Location")).Add(": [#ffffff]").Add(ally.WorldMapLocation.ToString());

                        NPCClassTypeData classType = NPCClassTypeData.Lookup[(int)ally.ClassType];
                        buffer.Add("\n[#999999]").Add(string.Format(Language.Current.GetValue("CharacterStats_Class"), "[#ffffff]" + classType.Name));
                        buffer.Add("\n[#999999]").Add(string.Format(string.Format(Language.Current.GetValue("CharacterStats_Power"), "[#ffffff]" + ally.CurrentPower, classType.MaxPower)));
                    }

                    str1 = buffer.ToString();
                }
                finally
                {
                    ZenmevelCharacterBuffer.ReleaseTemporaryBuffer();
                }

                GameEntityTypeActorSubData subData = npcDesc.Entity.TypeData.ActorSubData;
                // The portrait is picked from the actor type's portrait set by this character's
                // portrait index.
                craftingButton.Image = subData.PortraitImages[npcDesc.Entity.CharacterInstanceSubData.PortraitIndex];
                craftingButton.MainText = str1;
                craftingButton.MainTextCharacterSize = 12.5f;
                craftingButton.MainTextXOffset = 70;
                craftingButton.SecondaryText = str2;
                craftingButton.SecondaryTextCharacterSize = 12.5f;
                craftingButton.SecondaryTextXOffset = 220;
                craftingButton.SetClickDelegate( this.AddDelegate( npcDesc.Entity.PrimaryKeyID ) );
                // Tracks the furthest right and bottom edges of the filled buttons to size the
                // window.
                if (craftingButton.childBounds.xMax > maxWidth)
                    maxWidth = craftingButton.childBounds.xMax;
                if (craftingButton.childBounds.yMax > maxHeight)
                    maxHeight = craftingButton.childBounds.yMax;
            }
            firstItemOnThisPage++;
        }
        
        //now position the bottom buttons
        float totalButtonWidth = 0.0f;
        if (btnPageBack.IsVisible)
            totalButtonWidth += btnPageBack.childBounds.width + 4;
        if (btnPageForward.IsVisible)
            totalButtonWidth += btnPageForward.childBounds.width + 4;
        if (btnUpLevel.IsVisible)
            totalButtonWidth += btnUpLevel.childBounds.width + 4;
        if (btnClose.IsVisible)
            totalButtonWidth += btnClose.childBounds.width + 4;
        if (totalButtonWidth > maxWidth)
            maxWidth = totalButtonWidth;

        // Adds the footer row plus a gap to the height, and SetHeight adds a further 20-pixel
        // margin. Subtracting the button height afterward leaves maxHeight at the footer row's top
        // Y.
        maxHeight += btnClose.childBounds.height + 4;

        this.SetWidth(Mathf.CeilToInt(maxWidth));
        this.SetHeight(Mathf.CeilToInt(maxHeight + 20f));

        maxHeight -= btnClose.childBounds.height;
        // Placed from the right edge leftward, so the visible buttons read back, forward,
        // up-a-level, close from left to right.
        this.AlignBottomButton(btnClose, ref maxWidth, maxHeight);
        this.AlignBottomButton(btnUpLevel, ref maxWidth, maxHeight);
        this.AlignBottomButton(btnPageForward, ref maxWidth, maxHeight);
        this.AlignBottomButton(btnPageBack, ref maxWidth, maxHeight);
    }
    /// <summary>
    /// Puts a visible button's right edge at x and its top at y, then moves x left past it and a
    /// 4-pixel gap. A hidden button takes no space.
    /// </summary>
    private void AlignBottomButton( ZenmevelButton Button, ref float x, float y )
    {
        if (!Button.IsVisible)
            return;
        x -= Button.childBounds.width;
        Button.childBounds.y = y;
        Button.childBounds.x = x;
        x -= 4;
    }
    /// <summary>
    /// Cancel is passed on when a popup or the rename window is open. Otherwise it is directed to
    /// the up-a-level button, or to close when up-a-level is unavailable, and the key press is
    /// consumed.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
        case KeyBind.Cancel:
            if (Popup.Instance.ShouldBeDrawnNextGUIFrame
                || RenameNPCWindow.Instance.ShouldBeDrawnNextGUIFrame)
                return false; //don't eat the keypress, pass it along

            if (this.btnUpLevel.IsEnabled && this.btnUpLevel.IsVisible)
            {
                ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnUpLevel;
                return true;
            }
            else if (this.btnClose.IsEnabled && this.btnClose.IsVisible)
            {
                ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnClose;
                return true;
            }
            return false;
        default:
            return false;
        }
    }

    /// <summary>
    /// Click handler built for one NPC ID; it returns at once while a server response is pending.
    /// </summary>
    private ZenmevelButtonClickDelegate AddDelegate( long NPCID )
    {
        return delegate()
            {
                if (this.isWaitingOnResponseFromServer)
                    return;
            };
    }

    /// <summary>
    /// Skips null descriptors and any the descriptor says not to show. It then drops entries with
    /// no entity, instance data or ally data, non-actors, dead or non-survivors, entities with no
    /// stamina left, types that can't be NPCs, and duplicates. The rest are sorted by effective
    /// name with string CompareTo; the same primary key compares equal.
    /// </summary>
    public void ResetCurrentNPCs()
    {
        this.npcsList.Clear();
        for (int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++)
        {
            NPCStateDescriptor desc = World.Instance.NPCStateDescriptors[i];

            if (desc == null || !desc.GetShouldBeShownOnCityNPCsWindow())
            {
                //this NPC shouldn't be shown in any capacity on the city NPC window, so skip it now
                continue;
            }
            else if (desc.Entity == null
                || desc.Entity.CharacterInstanceSubData == null
                || desc.AllyData == null
                || desc.Entity.TypeData.Category != GameEntityCategory.Actor
                || desc.AllyData.SurvivorState == SurvivorState.RecruitedButDeadSurvivor
                || desc.AllyData.SurvivorState == SurvivorState.NotSurvivor
                || desc.Entity.CurrentStamina <= 0f
                || !desc.Entity.TypeData.ActorSubData.GetCanBeNPC(true, true, true)
                || npcsList.Contains(desc))
            {
                //this is a spurious entity not meant to be in this collection, 
                //which is really meant for rescue-able or allied NPCs only
                continue;
            }
            npcsList.Add(desc);
        }
        npcsList.Sort(delegate(NPCStateDescriptor LeftItem, NPCStateDescriptor RightItem)
        {
            if (LeftItem.Entity.PrimaryKeyID == RightItem.Entity.PrimaryKeyID)
                return 0;
            return LeftItem.Entity.GetEffectiveEntityName().CompareTo(RightItem.Entity.GetEffectiveEntityName());
        });
    }

    /// <summary>
    /// Clears the pending flag so clicks work again, then refreshes the list while keeping the
    /// current page.
    /// </summary>
    public void ReceiveNotificationFromServerOfOrderPerformed()
    {
        this.isWaitingOnResponseFromServer = false;
        this.SetSectionDisplay(true);
    }
    public void ResetAfterUpdate()
    {
        this.SetSectionDisplay(true);
    }

    public bool IsCurrentlyInDeveloperHijinksWindowMode = false;
    /// <summary>
    /// Refuses to open on a server process or at game start. The stored mode flag decides where the
    /// up-a-level button goes.
    /// </summary>
    public void Show(bool IsCurrentlyInDeveloperHijinksWindowMode, bool unused)
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return; //not designed to allow clients to have this open
        if (Game.Instance.RunStatus == RunStatus.GameStart)
            return; //not designed to allow clients to have this open
        this.ShouldBeDrawnNextGUIFrame = true;
        this.IsCurrentlyInDeveloperHijinksWindowMode = IsCurrentlyInDeveloperHijinksWindowMode;
        this.SetSectionDisplay(false);
    }
    /// <summary>
    /// Reinitializes before hiding, which clears the NPC list and the button delegates.
    /// </summary>
    public void Close()
    {
        this.ReinitializeForNewGame();
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    /// <summary>
    /// Each visible footer button is added at starting slot x with a span of the next slot minus x,
    /// so a hidden button's slot is absorbed by the following visible one. All of them sit at row
    /// MaxNumberOfButtonsInOneColumn. Close is always added last, spanning to slot 4.
    /// </summary>
    private WindowKeyNavigationMap GetKeyboardNavigationMap(int NumberOfButtonColumns, int MaxNumberOfButtonsInOneColumn)
    {
        WindowKeyNavigationMap toReturn = WindowKeyNavigationMap.Create();
        
        int oneColumnDownIndex = 0;
        int currentRowInOneColumn = 0;
        for (int i = 0; i < this.referenceItems.Count; i++)
        {
            ZenmevelCraftingButton refItem = this.referenceItems[i];
            currentRowInOneColumn++;
            if ( currentRowInOneColumn >= MaxNumberOfButtonsInOneColumn)
            {
                currentRowInOneColumn = 0;
                oneColumnDownIndex++;
                continue;
            }
        }
        int x = 0;
        if ( btnPageBack.IsVisible)
        {
            toReturn.AddControl(btnPageBack, x, MaxNumberOfButtonsInOneColumn, 1 - x, 1, false);
            x = 1;
        }
        if ( btnPageForward.IsVisible)
        {
            toReturn.AddControl(btnPageForward, x, MaxNumberOfButtonsInOneColumn, 2 - x, 1, false);
            x = 2;
        }
        if (btnUpLevel.IsVisible)
        {
            toReturn.AddControl(btnUpLevel, x, MaxNumberOfButtonsInOneColumn, 3 - x, 1, false);
            x = 3;
        }
        toReturn.AddControl( btnClose, x, MaxNumberOfButtonsInOneColumn, 4 - x, 1, true);
        x = 4;
        

        return toReturn;
    }
}
