using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Singleton window that shows up to three columns of seven warp buttons each and pages through the
/// points one column at a time.
/// </summary>
public class WarpPointWindow : AbstractZenmevelWindow
{
    private const int WarpButtonWidth = 260;
    private const int WarpButtonHeight = 30;
    private const int WarpButtonsPerList = 7;
    private const int ListsToShowAtOnce = 3;
    /// <summary>
    /// Shared single instance; the private constructor stops other copies from being made.
    /// </summary>
    public static WarpPointWindow Instance = new WarpPointWindow();

    private WarpPointWindow()
    {
        this.AllowsDragging = false;
        this.IsWindowBackgroundDrawn = true;
        this.AllowsKeyboardNavigation = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    private ZenmevelButton btnClose = null;
    private List<List<ZenmevelButton>> warpButtonLists = new List<List<ZenmevelButton>>();
    protected override void SubclassInit()
    {
        this.ToolbarText = string.Format(Language.Current.GetValue("WarpPointWindow_Header"), 1, 1 );

        base.BeginRow();
            for ( int q = 0; q < ListsToShowAtOnce; q++ )
            {
                List<ZenmevelButton> list = new List<ZenmevelButton>();
                base.BeginVerticalGroupWithinRow();
                for ( int w = 0; w < WarpButtonsPerList; w++)
                {
                    // An invisible label goes between buttons as vertical spacing, but not above
                    // the first one.
                    if (w > 0)//skip first label
                        base.AddLabel(10, 1, "").IsVisible = false;
                    ZenmevelButton btn = base.AddButton(WarpButtonWidth, WarpButtonHeight, "", null);
                    btn.OverlayImageCenterBeforeOffset = true;
                    list.Add( btn );
                }
                base.EndVerticalGroupWithinRow();
                base.AddLabel(10, 10, "").IsVisible = false;//spacer within row
                this.warpButtonLists.Add(list);
            }

        base.EndRow();

        btnClose = base.AddButton(100, 26, Language.Current.GetValue("WarpPointWindow_btnClose"), delegate()
        {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            this.Close();
        });
        base.AddLabel(10, 16, "").IsVisible = false;//bottom margin

        // Lays out the controls first so that Bounds.width is known when the close button is
        // centered.
        this.SetFromControls();

        this.btnClose.childBounds.x = this.Bounds.width / 2f - this.btnClose.childBounds.width / 2f;
        this.KeyboardNavigationMap = GetKeyboardNavigationMap(true, false);
    }

    public override void PerformPreGUILogic()
    {
        bool shouldClose = false;
        // Closes itself on a multiplayer server, when no game is running, or while a multi-stage
        // process is active.
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer
             || Game.Instance.RunStatus == RunStatus.GameStart
             || Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None )
        {
            shouldClose = true;
        }

        if ( shouldClose )
            this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override bool SubclassPreRender()
    {
        this.ToolbarText = string.Format(Language.Current.GetValue("WarpPointWindow_Header"), this.currentListIndex + 1, GetNumberOfWarpPointLists() );

        this.CenterWindow();

        return base.SubclassPreRender();
    }

    /// <summary>
    /// Always call this after the buttons have been properly set up with base.SubclassPreRender()!
    /// </summary>
    public void SetCurrentListIndex(int ListIndex, bool FromPreShow)
    {
        // The index is the first column shown; it is clamped to 0 and to the last list. With no
        // warp points it ends up at -1.
        this.currentListIndex = ListIndex;
        
        //Some sanity checks
        if (this.currentListIndex < 0)
            this.currentListIndex = 0;
        int numberOfListsInTotal = GetNumberOfWarpPointLists();
        if (this.currentListIndex >= numberOfListsInTotal)
            this.currentListIndex = numberOfListsInTotal - 1;

        // The cursor runs through the warp points in order across every button; the first null
        // hides that button and all the ones after it.
        int cursor = Mathf.Max(0, this.currentListIndex) * WarpButtonsPerList;
        bool foundTheVeryEnd = false;
        for (int i = 0; i < this.warpButtonLists.Count; i++)
        {
            List<ZenmevelButton> buttonList = this.warpButtonLists[i];

            for (int j = 0; j < buttonList.Count; j++)
            {
                ZenmevelButton btn = buttonList[j];

                Region nextPoint;
                if (!foundTheVeryEnd)
                {
                    // Each column shows warp points in order starting at the first point of the
                    // list at currentListIndex.
                    nextPoint = World.Instance.GetPurifiedWarpPointByIndex(cursor);
                    cursor++;
                }
                else
                    nextPoint = null;

                if ( nextPoint == null )
                {
                    foundTheVeryEnd = true;
                    btn.IsVisible = false;
                }
                else
                {
                    btn.IsVisible = true;
                    btn.SetText(nextPoint.RegionName);
                    btn.SetClickDelegate(this.AddDelegate(nextPoint.GetWorldCoordinatesAsZenmevelPoint()));
                }
            }
        }

        //This little dance is necessary because if the button that currently has focus somehow goes from enabled
        // to disabled before we do our set from controls (typically by clicking a button that somehow has
        // the 'keyboardshortcutconfirm' tag, and which caused a list to change), then the button will be resized
        // but not reposition correctly
        this.btnClose.IsVisible = false;//hide btn
        // Lays the controls out with the close button hidden and space reserved below, then places
        // the button 14 pixels above the bottom edge, centered.
        this.SetFromControls( 0, (int)(this.btnClose.childBounds.height + 14 ), true );//reposition the other controls
        this.btnClose.IsVisible = true;//show btn
        this.btnClose.childBounds.y = this.Bounds.height - this.btnClose.childBounds.height - 14;
        this.btnClose.childBounds.x = this.Bounds.width / 2f - this.btnClose.childBounds.width / 2f;

        // The map is rebuilt because the set of visible buttons may have changed.
        this.KeyboardNavigationMap = GetKeyboardNavigationMap(false, FromPreShow);
    }

    private static int GetNumberOfWarpPointLists()
    {
        int totalCount = World.Instance.GetTotalNumberOfPurifiedWarpPoints();
        // Rounds up, so 15 points make 3 lists of seven.
        int listsNeeded = Mathf.CeilToInt( ((float)totalCount) / ((float)WarpButtonsPerList) );
        return listsNeeded;
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        switch ( Bind )
        {
        case KeyBind.Cancel:
        {
            if (Popup.Instance.ShouldBeDrawnNextGUIFrame) //don't intercept if the popup is actually taking over -- it'll shortcut back to us if appropriate
                return false;

            // Both branches report the key as handled, so Cancel never falls through while no
            // popup is showing.
            if (this.btnClose.IsEnabled && this.btnClose.IsVisible)
            {
                //simulate a delayed btnClose press
                ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnClose;
                return true;
            }
            return true;
        }
        case KeyBind.Ingame_Right_UKB2:
            {
                if (Popup.Instance.ShouldBeDrawnNextGUIFrame) //don't intercept if the popup is actually taking over -- it'll shortcut back to us if appropriate
                    return false;

                // The index lookups below assume at least two columns; ListsToShowAtOnce is 3.
                if (this.KeyboardNavigationMap == null || (this.warpButtonLists == null ) || !(this.KeyboardNavigationMap.GetCurrentControl() is ZenmevelButton))
                        return false;

                //check the last index control
                if (this.warpButtonLists[this.warpButtonLists.Count - 1].Contains((ZenmevelButton)this.KeyboardNavigationMap.GetCurrentControl()))
                    //if already on the last index control, do nothing
                    return true;
                // Paging starts only from the second-to-last column; from the last column the key
                // is swallowed.
                if (!this.warpButtonLists[this.warpButtonLists.Count - 2].Contains((ZenmevelButton)this.KeyboardNavigationMap.GetCurrentControl()))
                    //not on the right, so get out!
                    return false;
                //otherwise, if there is another list to right, go to it!
                if (this.currentListIndex < (GetNumberOfWarpPointLists()-ListsToShowAtOnce))
                {
                    Game.Instance.PlaySound("TabChange", SoundType.Interface);
                    this.SetCurrentListIndex((this.currentListIndex + 1), false);
                    return true;
                }
                else
                    return false;
            }
        case KeyBind.Ingame_Left_UKB2:
            {
                if (Popup.Instance.ShouldBeDrawnNextGUIFrame) //don't intercept if the popup is actually taking over -- it'll shortcut back to us if appropriate
                    return false;

                if (this.KeyboardNavigationMap == null || (this.warpButtonLists == null) || !(this.KeyboardNavigationMap.GetCurrentControl() is ZenmevelButton))
                    return false;

                //check the first index control
                if (this.warpButtonLists[0].Contains((ZenmevelButton)this.KeyboardNavigationMap.GetCurrentControl()))
                    //if already on the first index control, do nothing
                    return true;
                // Paging starts only from the second column; from the first column the key is
                // swallowed.
                if (!this.warpButtonLists[1].Contains((ZenmevelButton)this.KeyboardNavigationMap.GetCurrentControl()))
                    //not on the left, so get out!
                    return false;
                //otherwise, if there is another list to the left, go to it!
                if (this.currentListIndex > 0)
                {
                    Game.Instance.PlaySound("TabChange", SoundType.Interface);
                    this.SetCurrentListIndex((this.currentListIndex - 1), false);
                    return true;
                }
                else
                    return false;
            }
        }
        return false;
    }

    /// <summary>
    /// Captures the destination per button, so each click moves the player to its own point.
    /// </summary>
    private ZenmevelButtonClickDelegate AddDelegate( ZenmevelPoint DestinationPoint )
    {
        return delegate()
        {
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.UpdateEntityWorldMapLocation(DestinationPoint, true);
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            this.Close();
        };
    }

    protected override void SubclassPreShow()
    {
        // Runs at each show, so the window always opens at the first list and rebuilds its layout
        // and the close button position.
        this.SetCurrentListIndex(0, true);//MOVED here from reset, so that btnClosed refreshes too
    }

    public bool IsCurrentlyInDeveloperHijinksWindowMode = false;
    public void Show( bool IsCurrentlyInDeveloperHijinksWindowMode)
    {
        // Show does nothing on a multiplayer server or during game start.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return;
        if (Game.Instance.RunStatus == RunStatus.GameStart)
            return;

        this.ShouldBeDrawnNextGUIFrame = true;
        this.IsCurrentlyInDeveloperHijinksWindowMode = IsCurrentlyInDeveloperHijinksWindowMode;

        this.FadeInAmount = 0f;
    }

    public void Close()
    {
        // Resets through the base class before hiding.
        this.ReinitializeForNewGame();

        this.ShouldBeDrawnNextGUIFrame = false;
    }

    private int currentListIndex = 0;

    private WindowKeyNavigationMap GetKeyboardNavigationMap( bool FromInit, bool FromPreShow )
    {
        WindowKeyNavigationMap map = WindowKeyNavigationMap.Create();
        for (int i = 0; i < this.warpButtonLists.Count; i++)
        {
            for (int j = 0; j < this.warpButtonLists[i].Count; j++)
                if (this.warpButtonLists[i][j].IsVisible)
                    map.AddControl( this.warpButtonLists[i][j], i, j, 1, 1, false );
        }
        // The close button sits in the row under the buttons and spans all three columns.
        map.AddControl( btnClose, 0, WarpButtonsPerList, 3, 1, true );
        return map;
    }
}
