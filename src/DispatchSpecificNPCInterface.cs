/*
 * Lists the characters who can go on one dispatch mission type, lets the player pick one or more
 * of them page by page, and queues a dispatch ability for the group after a confirm popup. Show
 * records the mission type and calls SetSectionDisplay, which rebuilds the sorted candidate list
 * through ResetCurrentItems and then calls SetCurrentPage. SetCurrentPage recreates every control
 * via SetUpControls, fills one page of toggles and positions the buttons. Choices live in
 * selectedItems, so they carry over when the page changes, but a full reload clears them. The
 * confirm action from AddDelegate queues the ability and sets isWaitingOnResponseFromServer until
 * ReceiveNotificationFromServerOfOrderPerformed clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class DispatchSpecificNPCInterface : AbstractZenmevelWindow
{
    /// <summary>
    /// Private so that the static Instance is the only window; it can't be dragged but can be
    /// navigated by keyboard.
    /// </summary>
    private DispatchSpecificNPCInterface()
    {
        AllowsDragging = false;
        IsWindowBackgroundDrawn = true;
        AllowsKeyboardNavigation = true;
    }

    /// <summary>
    /// Drops candidates, choices and the pending-server flag so a new game starts without old
    /// dispatch state.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        distinctItemList.Clear();
        selectedItems.Clear();
        this.isWaitingOnResponseFromServer = false;
    }

    #region Instance Methods

    private int CurrentNumberOfRows
    {
        get
        {
            int result = ((Game.Instance.ActualHeight-210)/ButtonHeight); //210 is from the combination of this explicit vertical dressing off of ButtonHeight(load up to 30) and the add'l size
            // Capped so tall screens still show at most seven rows, e.g. a height of 1080 gives
            // (1080-210)/70 = 12, which is cut to 7; a height of 600 gives 390/70 = 5 by integer
            // division.
            if (result > AbsoluteMaxRows) result = AbsoluteMaxRows;
            return result;
        }
    }

    private const int ButtonWidth = 440;
    private const int ButtonHeight = 70;

    /// <summary>
    /// Always one column, so items per page equals the row count.
    /// </summary>
    private int CurrentNumberOfColumns
    {
        get
        {
                return 1;
        }
    }

    private int CurrentItemsPerPage
    {
        get
        {
            return this.CurrentNumberOfColumns * this.CurrentNumberOfRows;
        }
    }

    private ZenmevelButton btnPageBack = null;
    private ZenmevelButton btnPageForward = null;
    private ZenmevelButton btnUpLevel = null;
    private ZenmevelButton btnExecute = null;
    private ZenmevelDoubleBufferedLabel summaryLabel = null;
    /// <summary>
    /// One toggle button per candidate on the current page; it is recreated on every SetUpControls
    /// call.
    /// </summary>
    private ZenmevelButtonToggleSet_KeyboardNavigable<WorkingNPCMissionStats> referenceItems = null;
    private readonly ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();

    private const int AbsoluteMaxRows = 7;
    /// <summary>
    /// Discards the window content and builds every control again, then refreshes the keyboard map;
    /// SetCurrentPage calls this on each page change before it positions the controls.
    /// </summary>
    private void SetUpControls( int NumberOfItemsNeeded )
    {
        this.ClearAndResetWindowContent();
        referenceItems = AddKeyboardNavigableButtonToggleSet<WorkingNPCMissionStats>(ButtonWidth, 280, ZenmevelSize.Create(ButtonWidth, ButtonHeight),
            null,
            delegate (WorkingNPCMissionStats Item, bool NewState )
            {
                // Returning false rejects the toggle change. A character is refused when the
                // eligibility check gives a non-empty reason or when they are unwilling.
                if ( NewState )
                {
                    if (ForMissionTypeData.GetMayParticipateInMissionIn(World.Instance.FindDescriptorForNPC(Item.NPCID[0]), GetLocalTargetRegion()).Length > 0)
                        return false;
                    if ( !Item.IsNPCWillingToGoOnMission )
                        return false;
                    // Only added when absent, so toggling the same character twice doesn't
                    // duplicate it.
                    if ( !this.selectedItems.Contains( Item ) )
                    {
                        // While a tutorial step with a tile requirement is active, only one
                        // character may be chosen; a second one gets an explanation popup and is
                        // refused.
                        if (this.selectedItems.Count > 0 && World.Instance.GetCurrentTutorialRequirement().TileType != WorldMapTileType.None)
                        {
                            Popup.Instance.Show( Language.Current.GetValue( "CannotDispatchMultipleMembersAtOnceForTutorialStep_Header" ), Language.Current.GetValue( "CannotDispatchMultipleMembersAtOnceForTutorialStep_Description" ), false, OptOutType.None );
                            return false;
                        }
                        this.selectedItems.Add( Item );
                    }
                }
                else
                {
                    // Deselecting is always accepted.
                    if ( this.selectedItems.Contains( Item ) )
                        this.selectedItems.Remove( Item );
                }
                return true;
            },
            delegate( WorkingNPCMissionStats Item )
            {
                // Draws the first portrait at 0.4 scale, offset (-140, 38), with the button text
                // above it. Chosen characters get light yellow text and the rest get light blue.
                ZenmevelGUIContent ga = ZenmevelGUIContent.GetNextFree();
                ga.BottomImage = Item.Portrait.Count > 0 ? Item.Portrait[0] : null;
                ga.BottomImageScale = .4f;
                ga.BottomImageOffset.Y = 38;
                ga.BottomImageOffset.X = -140;
                ga.Text = Item.GetTextForDispatchSpecificNPCInterfaceButton();
                ga.TextSize = 13;
                ga.TextOffset.Y = -16;

                if ( this.referenceItems.GetIsItemSelected( Item ) )
                    ga.TextColor = ColorMath.LightYellow;
                else
                    ga.TextColor = ColorMath.LightBlue;
                // Same eligibility check as the selection handler. A non-empty reason is appended
                // in red on its own line so the button shows why it can't be picked. Unwilling
                // characters also get red secondary text, but nothing is appended.
                string whyCannotAfford = ForMissionTypeData.GetMayParticipateInMissionIn(World.Instance.FindDescriptorForNPC(Item.NPCID[0]), GetLocalTargetRegion() );
                if (whyCannotAfford.Length > 0)
                {
                    ga.SecondaryTextColor = ColorMath.LightRed;
                    ga.SecondaryText += "\n" + whyCannotAfford;
                } else if (Item.IsNPCWillingToGoOnMission)
                {
                    ga.SecondaryTextColor = ColorMath.White;
                } 
                else
                {
                    ga.SecondaryTextColor = ColorMath.LightRed;
                }
                return ga;
            });
        // Several characters may be chosen and sent together.
        this.referenceItems.AllowMultiSelect = true;
        this.BeginRow();
        this.btnPageBack = AddButton(100, 26, Language.Current.GetValue("DispatchInterface_Back"), delegate
        {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            // An index below zero or past the last page is clamped by SetCurrentPage.
            this.SetCurrentPage(currentPage - 1);
        });
        this.btnPageForward = AddButton(100, 26, Language.Current.GetValue("DispatchInterface_Forward"), delegate
        {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            this.SetCurrentPage(currentPage + 1);
        });
        this.EndRow();
        summaryLabel = AddDoubleBufferedLabel(200, 26, BitmapFontType.SommetBlackOutline, 14);
        // The confirm popup opens only when the combining pass set foundWillingNPC, that is when
        // at least one chosen character passed its checks.
        this.btnExecute = AddButton( 100, 26, Language.Current.GetValue("DispatchInterface_Execute"), delegate
        {
            bool foundWillingNPC;
            WorkingNPCMissionStats dataToCheckWith = GetCombinedStatsOfSelectedNPCs( out foundWillingNPC);
            if (foundWillingNPC)
            {
                ConfirmPopup.Instance.Show(Language.Current.GetValue("DispatchSpecificNPCInterface_Header"), tooltipBuffer.GetStringAndResetForNextUpdate(), OptOutType.None,
                    AddDelegate(dataToCheckWith), null, Language.Current.GetValue("DispatchSpecificNPCInterface_Confirm"),
                    Language.Current.GetValue("DispatchSpecificNPCInterface_Cancel"), true);
            }
        } );

        // Returns to the screen that opened this window: the world-map section of ReferenceMenu
        // when it came from the region menu, otherwise the mission list. Then it hides this
        // window.
        this.btnUpLevel = AddButton( 230, 26, Language.Current.GetValue( "DispatchInterface_BackToMissionSelect" ), delegate
		{
			Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            if (this.IsDirectlyFromInteractWithRegionMenu)
            {
                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                ReferenceMenu.Instance.IsFromWorldMapMenu = true;
                ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.WorldMap);
            }
            else
            {
				DispatchMissionInterface.Instance.ShouldBeDrawnNextGUIFrame = true; 
				DispatchMissionInterface.Instance.SetSectionDisplay( true );
            }
			this.ShouldBeDrawnNextGUIFrame = false;
		} );

        this.SetFromControls();

        // Rebuilt here because the controls the old map referred to have just been replaced.
        KeyboardNavigationMap = GetKeyboardNavigationMap();
    }

    private WorkingNPCMissionStats GetCombinedStatsOfSelectedNPCs(out bool foundWillingNPC)
    {
		// All selected characters must be willing and resolvable; the first failure returns null
		// for the whole group. The stats returned are built from the first descriptor, and the IDs
		// of the other selected characters are added to its NPCID list.
		List<WorkingNPCMissionStats> NPCsToCheckWith = this.selectedItems;
        // With nothing chosen the loop never runs, NPCs stays empty and Create is handed a null
        // descriptor.
        foundWillingNPC = false;
        List<NPCStateDescriptor> NPCs = new List<NPCStateDescriptor>();
        for (int j = 0; j < NPCsToCheckWith.Count; j++)
        {
            WorkingNPCMissionStats data1 = NPCsToCheckWith[j];
            if (!data1.IsNPCWillingToGoOnMission)
            {
                return null;
            }
            if (data1.NPCID.Count <= 0)
                return null;
            NPCStateDescriptor nssd = World.Instance.FindDescriptorForNPC(data1.NPCID[0]);
            if (nssd == null)
                return null;
            foundWillingNPC = true;
            NPCs.Add(nssd);

        }
        WorkingNPCMissionStats combined = WorkingNPCMissionStats.Create(NPCs.Count <= 0 ? null : NPCs[0], ForMissionTypeData, GetLocalTargetRegion(), true);
        if (combined != null)
        {
            // Starts at 1 because the first chosen character's descriptor is the one Create used;
            // Contains keeps each ID at most once.
            for (int k = 1; k < NPCsToCheckWith.Count; k++)
            {
                long otherID = NPCsToCheckWith[k].NPCID[0];
                if (!combined.NPCID.Contains(otherID))
                    combined.NPCID.Add(otherID);
            }
        }
        return combined;
    }



    /// <summary>
    /// Toolbar title, set from the mission type's name in SetSectionDisplay.
    /// </summary>
    private string HeaderText = "";
    public bool IsDirectlyFromInteractWithRegionMenu;
    public DispatchMissionTypeData ForMissionTypeData = null;
    /// <summary>
    /// Set once a dispatch is queued. While it is true the confirm action returns at once, so no
    /// second dispatch goes out before the server answers.
    /// </summary>
    public bool isWaitingOnResponseFromServer = false;

    protected override void SubclassInit()
    {
    }

    /// <summary>
    /// Hides the window on a multiplayer server, at game start, or during any multi-stage process.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        bool hasDispatched = ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ||
			                   Game.Instance.RunStatus == RunStatus.GameStart ) ||
                             Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None;
        if ( hasDispatched )
        {
            ShouldBeDrawnNextGUIFrame = false;
        }
    }

    /// <summary>
    /// Opt-out message shown once on the next render, then reset to None.
    /// </summary>
    private OptOutType ShowPopupOnNextRenderIfNeeded = OptOutType.None;
    protected override bool SubclassPreRender()
    {
        this.CenterWindow();

        if ( ShowPopupOnNextRenderIfNeeded != OptOutType.None )
        {
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PopUpOptOutDoNotWorryMessageIfLocalPlayer( ShowPopupOnNextRenderIfNeeded );
            ShowPopupOnNextRenderIfNeeded = OptOutType.None;
        }

        // Rebuilt every frame, with the chance format filled in with 100.
        summaryLabel.Buffer.EnsureResetForNextUpdate();
        summaryLabel.Buffer.Add( string.Format( Language.Current.GetValue( "DispatchMissionSummaryChance" ), 100 ) );

        return base.SubclassPreRender();
    }

    private readonly List<WorkingNPCMissionStats> distinctItemList = new List<WorkingNPCMissionStats>();

    /// <summary>
    /// Reloads candidates for the current mission type, which also clears choices, then shows the
    /// same page or the first one. Fade-in restarts at 0 only when the page isn't kept. With no
    /// mission data the old lists stay as they are.
    /// </summary>
    public void SetSectionDisplay( bool TryToRetainCurrentPage )
    {
        HeaderText = "";
        if ( ForMissionTypeData != null )
        {
            HeaderText = ForMissionTypeData.GetName();
            ResetCurrentItems( this.ForMissionTypeData );
        }
        if ( !TryToRetainCurrentPage )
            FadeInAmount = 0.0f;
		SetCurrentPage( TryToRetainCurrentPage ? this.currentPage : 0 );
    }

    private int currentPage = 0;
    private readonly List<WorkingNPCMissionStats> selectedItems = new List<WorkingNPCMissionStats>();
    /// <summary>
    /// Keeps the page in range 0 to numPages-1. For example, 17 candidates with 7 rows give
    /// ceil(17/7) = 3 pages, so a request for page 5 becomes page 2 and starts at item 14. With no
    /// candidates numPages is 0, the page becomes -1 and itemIndex is clamped back to 0.
    /// </summary>
    public void SetCurrentPage( int PageIndex )
    {
        this.currentPage = PageIndex;
        if ( this.currentPage < 0 ) this.currentPage = 0;

		int items				= this.CurrentItemsPerPage;
		int numPages			= Mathf.CeilToInt( (float)distinctItemList.Count / items );
		if ( this.currentPage >= numPages ) this.currentPage = numPages - 1;

		int itemIndex			= currentPage * items;
		if ( itemIndex < 0 ) itemIndex = 0;

		SetUpControls( distinctItemList.Count - itemIndex );

		// Back shows only after page 0, Forward only while another page exists.
		int								nextBackPage				= currentPage - 1;
		int								nextForwardPage				= currentPage + 1;
		if ( nextBackPage >= 0 ) btnPageBack.IsVisible				= true;
		else btnPageBack.IsVisible									= false;

		if ( nextForwardPage < numPages ) btnPageForward.IsVisible	= true;
		else btnPageForward.IsVisible								= false;
        btnUpLevel.IsVisible = true;


        this.ToolbarText = HeaderText;

        // A counter such as "(2/3)" is appended only when there is more than one page.
        int numPagesValueToDisplay = numPages;
		if ( numPagesValueToDisplay > 1 )
			this.ToolbarText += "    (" + (currentPage+1) + "/" + numPagesValueToDisplay + ")";

		int numItems = this.CurrentNumberOfRows;

		referenceItems.ClearItems();
		// Fills at most one page of rows; past the end of the list the loop only advances
		// itemIndex.
		for( int i = 0; i < numItems; i++ )
		{
			if ( itemIndex < distinctItemList.Count)
			{
                WorkingNPCMissionStats Item = this.distinctItemList[itemIndex];
				referenceItems.AddItem( Item );
				// Marks characters chosen on earlier visits so choices survive paging.
				if ( this.selectedItems.Contains( Item ) )
					referenceItems.AddSelectedItem( Item );
                // Unwilling characters get a disabled button, which GetKeyboardNavigationMap then
                // leaves out.
                referenceItems.SubControls[referenceItems.SubControls.Count - 1].IsEnabled = Item.IsNPCWillingToGoOnMission;
            }
			itemIndex++;
		}

        // Sized from the items actually added plus 30 of padding, e.g. a last page with 3 items is
        // 3*70+30 = 240 high.
        referenceItems.SetHeight(this.referenceItems.TotalItemCount * ButtonHeight + 30); //since the height is different from regular items


        // The page buttons sit 10 below the list and are centred as a pair. With two 100-wide
        // buttons, Back spans centre-102 to centre-2 and Forward starts 4 further right, at
        // centre+2.
        btnPageBack.childBounds.y       = this.referenceItems.childBounds.yMax + 10f;
		btnPageBack.childBounds.x       = this.referenceItems.childBounds.xMax - this.referenceItems.childBounds.width / 2f - this.btnPageBack.childBounds.width / 2f - this.btnPageForward.childBounds.width / 2f - 2f;
		btnPageForward.childBounds.y    = this.btnPageBack.childBounds.y;
		btnPageForward.childBounds.x    = this.btnPageBack.childBounds.xMax + 4f;

        // Summary, Execute and the back-to-missions button stack downward, each 10 below the one
        // before and each centred on the list.
        summaryLabel.childBounds.y = btnPageBack.childBounds.yMax + 10f;
        summaryLabel.childBounds.x = this.referenceItems.childBounds.xMax - this.referenceItems.childBounds.width / 2f - this.summaryLabel.childBounds.width / 2f;

        btnExecute.childBounds.y = summaryLabel.childBounds.yMax + 10f;
        btnExecute.childBounds.x = this.referenceItems.childBounds.xMax - this.referenceItems.childBounds.width / 2f - this.btnExecute.childBounds.width / 2f;

        btnUpLevel.childBounds.y = btnExecute.childBounds.yMax + 10f;
        btnUpLevel.childBounds.x = this.referenceItems.childBounds.xMax - this.referenceItems.childBounds.width / 2f - this.btnUpLevel.childBounds.width / 2f;

		this.SetFromControls( 0, 0 );

		KeyboardNavigationMap = GetKeyboardNavigationMap();
    }

    /// <summary>
    /// Cancel is routed to btnUpLevel by marking it as the control that last received a keyboard
    /// confirm. It is ignored while the confirm popup is set to draw, or when that button is hidden
    /// or disabled.
    /// </summary>
    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        switch ( Bind )
        {
            case KeyBind.Cancel:
			{
				if ( ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame )
					return false;
				if ( btnUpLevel.IsEnabled && btnUpLevel.IsVisible )
				{
					ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = btnUpLevel;
					return true;
				}
				return false;
			}
        }
        return false;
    }

    /// <summary>
    /// Builds the popup's confirm action, tied to the combined stats of the chosen group.
    /// </summary>
    private ZenmevelButtonClickDelegate AddDelegate(WorkingNPCMissionStats Data)
    {
        return delegate
        {
            if (isWaitingOnResponseFromServer) return;
            Region RegionToUse = GetLocalTargetRegion();
            if (RegionToUse == null) return; //shouldn't be possible, but be careful
            int expectedScrapCost;
			// Any returned result type means the dispatch would fail; the player then gets the
			// explanation and nothing is queued.
			List<AbilityUseResultType> ResultTypes 
				= DispatchMissionInterface.Instance.GetResultTypeIfDispatchMissionWereAttempted( this.ForMissionTypeData, RegionToUse, out expectedScrapCost );

            if (ResultTypes.Count > 0)
            { //there are errors, so explain them to the player in a pop-up.
				ZenmevelGUIManager.Instance.PlayInputRejectedSound();
				Popup.Instance.Show( "", ForMissionTypeData.GetErrorExplanationMessage( ResultTypes ), false, OptOutType.None ); 
                //yeah, we're done then. Don't send this one off.
            }
            else
            {
                ZenmevelGUIManager.Instance.PlayThatClickingSoundThatJalranoAlwaysAsksFor();
                // Magnitude carries the mission type as an int, TargetPoint the region's world
                // position, and NPCIDs every ID in Data, including those added when the group was
                // combined.
                QueuedAbilityUse Used = QueuedAbilityUse.Create( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create( AbilityType.SendNPCOnDispatchMission ) );
				Used.Magnitude				= (int)ForMissionTypeData.Type;
				Used.TargetPoint			=  RegionToUse.GetWorldCoordinatesAsZenmevelPoint();
                Used.NPCIDs = new List<long>();
                Used.NPCIDs.AddRange(Data.NPCID);
                Game.Instance.QueueAbilityUse( Used );
                isWaitingOnResponseFromServer = true;
            }
		};
	}

	/// <summary>
	/// Null on a server, at game start, or when the controlled entity has no player-character data;
	/// otherwise it is the region at that entity's world map location.
	/// </summary>
	public static Region GetLocalTargetRegion()
	{
		if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ) return null;   //paranoia check
		if ( Game.Instance.RunStatus == RunStatus.GameStart )					 return null;		 //paranoia check
		if ( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData == null )
			return null;

		return World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim );
	}

    /// <summary>
    /// True only for a region that exists and isn't corrupted; a warp point counts only when
    /// CountWarpPointsAsPurified is set.
    /// </summary>
    public static bool GetHasLocalTargetRegionBeenPurified(bool CountWarpPointsAsPurified)
    {
        Region toUse = GetLocalTargetRegion();
        if (toUse == null) return false;
        if (toUse.IsCorrupted) return false;
        if (!CountWarpPointsAsPurified && toUse.TypeData.BuildingType == GeneralBuildingType.WarpPoint) return false;
        return true;
    }

    /// <summary>
    /// Shared scratch list, cleared before and after each use so it never carries a descriptor into
    /// the next pass.
    /// </summary>
    private static readonly List<NPCStateDescriptor> tempList_ResetCurrentItems = new List<NPCStateDescriptor>();
    /// <summary>
    /// Rebuilds candidates: one entry for each descriptor flagged for the dispatch interface whose
    /// stats Create returns as non-null. Choices are cleared because the old entries are gone.
    /// </summary>
    public void ResetCurrentItems( DispatchMissionTypeData MissionTypeDataToResetFor )
    {
        this.distinctItemList.Clear();
        this.selectedItems.Clear();
        for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ )
        {
            NPCStateDescriptor nssd = World.Instance.NPCStateDescriptors[i];
            if ( !nssd.GetShouldBeShownOnDispatchInterface())
                continue;
            tempList_ResetCurrentItems.Clear();
            tempList_ResetCurrentItems.Add(nssd);
            WorkingNPCMissionStats data = WorkingNPCMissionStats.Create(tempList_ResetCurrentItems.Count <= 0 ? null : tempList_ResetCurrentItems[0], MissionTypeDataToResetFor, GetLocalTargetRegion(), true);
            tempList_ResetCurrentItems.Clear();
            if (data != null)
                this.distinctItemList.Add(data);
        }
        // Willing characters sort first; the operands are reversed so that true comes before
        // false. Ties fall back to the first name by string.CompareTo, with an empty name list
        // compared as an empty string. For example, a willing "Bo" precedes an unwilling "Al".
        this.distinctItemList.Sort(delegate( WorkingNPCMissionStats LeftItem, WorkingNPCMissionStats RightItem )
        {
            if ( LeftItem == RightItem )
                return 0;
            if ( LeftItem.IsNPCWillingToGoOnMission != RightItem.IsNPCWillingToGoOnMission )
                return RightItem.IsNPCWillingToGoOnMission.CompareTo( LeftItem.IsNPCWillingToGoOnMission );
            return (LeftItem.Name.Count > 0 ? LeftItem.Name[ 0 ] : "").CompareTo( RightItem.Name.Count > 0 ? RightItem.Name[ 0 ] : "" );
        } );
    }

    /// <summary>
    /// Server reply for a dispatch: clears the pending flag, refreshes the mission list and hides
    /// both windows. A non-empty message is shown in a popup whose close runs
    /// AfterMissionCompletionConfirmation; otherwise that method runs at once.
    /// </summary>
    public void ReceiveNotificationFromServerOfOrderPerformed( string ResultsMessage )
    {
        this.isWaitingOnResponseFromServer = false;
        DispatchMissionInterface.Instance.SetSectionDisplay( true );
        this.ShouldBeDrawnNextGUIFrame = false;
        DispatchMissionInterface.Instance.ShouldBeDrawnNextGUIFrame = false;
        if (ResultsMessage != "" && ResultsMessage != null)
            Popup.Instance.Show( Language.Current.GetValue( "DispatchMissionComplete_Header"), ResultsMessage, false, OptOutType.None, delegate () { this.AfterMissionCompletionConfirmation(); });
        else
            this.AfterMissionCompletionConfirmation();
    }

    public void AfterMissionCompletionConfirmation()
    {
        if ( Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer ) //paranoia check
        {
            // On turn 1 with no tutorial tile requirement, it queues the text interjection for
            // finishing the turn-1 mission.
            if (World.Instance.GameTurn == 1 && World.Instance.GetCurrentTutorialRequirement().TileType == WorldMapTileType.None)
            {//if not in a tutorial step, then we're done with the whole tutorial
                QueuedAbilityUse Used = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.StartTextInterjection));
                Used.TextInterjectionType = TextInterjectionType.AfterCompletedTurn1Mission;
                Game.Instance.QueueAbilityUse(Used);
            }
        }
    }

    /// <summary>
    /// Mission data is looked up by the enum's integer value; not retaining the page starts at page
    /// 0 with a fresh fade-in.
    /// </summary>
    public void Show( DispatchMissionType ForMissionType, bool IsDirectlyFromInteractWithRegionMenu )
    {
        if ( Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ) return; //paranoia check
        if ( Game.Instance.RunStatus == RunStatus.GameStart ) return; //paranoia check

        this.IsDirectlyFromInteractWithRegionMenu = IsDirectlyFromInteractWithRegionMenu;
        this.ShouldBeDrawnNextGUIFrame  = true;
		this.ForMissionTypeData         = DispatchMissionTypeData.Lookup[(int)ForMissionType];        
		this.SetSectionDisplay( false );
	}

    /// <summary>
    /// Clears all dispatch state before hiding the window.
    /// </summary>
    public void Close()
    {
		this.ReinitializeForNewGame();
		this.ShouldBeDrawnNextGUIFrame = false;
    }

    #endregion

    #region Other Methods

    /// <summary>
    /// Builds a two-column keyboard grid. Each enabled toggle takes a full row and the first one is
    /// the default focus. The page buttons use row SubControls.Count, so disabled toggles leave
    /// empty rows above them; Execute and the back button follow in the next two rows.
    /// </summary>
    private WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        WindowKeyNavigationMap map = WindowKeyNavigationMap.Create();

        ZenmevelButtonToggle_KeyboardNavigable<WorkingNPCMissionStats> toggleItem;
        int vPos = 0;
        for (int i = 0; i < referenceItems.SubControls.Count; i++)
        {
            toggleItem = referenceItems.SubControls[i];
            if (!toggleItem.IsEnabled)
                continue;
            map.AddControl(toggleItem, 0, vPos, 2, 1, vPos == 0);
            vPos++;
        }
        // With both page buttons shown each is one column wide (Back at column 0, Forward at 1).
        // With only one shown it spans both columns from column 0.
        int columnsPerButton = btnPageBack.IsVisible == btnPageForward.IsVisible ? 1 : 2; //only if one is visible does it get doubled, otherwise, half
        if (btnPageBack.IsVisible)
            map.AddControl(btnPageBack, 0, referenceItems.SubControls.Count, columnsPerButton, 1);
        if (btnPageForward.IsVisible)
            map.AddControl(btnPageForward, 2-columnsPerButton, referenceItems.SubControls.Count, columnsPerButton, 1);
        // Execute becomes the default focus only when there are no toggles to focus.
        map.AddControl(btnExecute, 0, referenceItems.SubControls.Count + 1, 2, 1, referenceItems.SubControls.Count == 0);
        map.AddControl(btnUpLevel, 0, referenceItems.SubControls.Count + 2, 2, 1);
        return map;
    }

    #endregion

    #region static Fields

    /// <summary>
    /// The single shared window used by the other menus.
    /// </summary>
    public static DispatchSpecificNPCInterface Instance = new DispatchSpecificNPCInterface();

    #endregion
}
