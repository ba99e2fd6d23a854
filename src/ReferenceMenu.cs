/*
 * Builds and shows a paged, nested menu of clickable entries for the world map, character
 * management, the strategic overview and the help tips. ReferenceSectionData.Initialize fills a
 * static lookup with one section object per ReferenceSection value. SetSectionDisplay picks a
 * section, and SetCurrentPage has that section's PreShow rebuild its ReferenceData list from the
 * current world state. SetUpControls then recreates the window's buttons for one page. The page
 * loop copies each entry's text, overlay and click delegate onto a button, sizes the window from
 * the button bounds, right-aligns the bottom row and builds a keyboard grid. Entries that link to
 * other sections call back into SetSectionDisplay, and ParentSection drives the Up button.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Single-instance window: the constructor is private, and all code here reaches the window through
/// Instance, including the delegates built inside ReferenceSectionData.
/// </summary>
public class ReferenceMenu : AbstractZenmevelWindow
{
    /// <summary>
    /// Upper bound on rows per column, applied in CurrentNumberOfRows however tall the screen is;
    /// for example a 1080-pixel screen would allow (1080 - 210) / 40 = 21 rows, which this caps to
    /// 16.
    /// </summary>
    private const int AbsoluteMaxRows = 16;
    public static ReferenceMenu Instance = new ReferenceMenu();
    /// <summary>
    /// Set to true by the world map's Strategic Overview and Manage Your Character entries before
    /// they switch section; the StrategicOverview case of PreShow reads it to decide whether its Up
    /// button leads back to the world map.
    /// </summary>
    public bool IsFromWorldMapMenu = false;

    /// <summary>
    /// Fixed window behaviour: not draggable, background drawn, keyboard-navigable, and the game
    /// HUD stays visible while the menu is open.
    /// </summary>
    private ReferenceMenu()
    {
        this.AllowsDragging = false;
        this.IsWindowBackgroundDrawn = true;
        this.AllowsKeyboardNavigation = true;
        this.SuppressesGameHUD = false;
    }

    /// <summary>
    /// Nothing needs resetting per new game, because PreShow rebuilds each section's entries from
    /// world state whenever a page is shown.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
    }

    #region Data

    /// <summary>
    /// One menu section: its title, an optional parent for the Up button, and the entry list that
    /// PreShow regenerates. Instances live in the static Lookup indexed by ReferenceSection and are
    /// created once by Initialize.
    /// </summary>
    public class ReferenceSectionData
    {
        /// <summary>
        /// One slot per enum value before Length. Slots stay null until Initialize runs, so
        /// Add(ReferenceSection) and SetCurrentPage would dereference null if called before it.
        /// </summary>
        public static ReferenceSectionData[] Lookup = new ReferenceSectionData[(int)ReferenceSection.Length];
        /// <summary>
        /// Guards Initialize so that repeated calls keep the existing section objects.
        /// </summary>
        private static bool HasInitialized = false;
        public string SectionTitle;
        /// <summary>
        /// Length acts as "no parent": SetCurrentPage hides the Up button and the Up click does
        /// nothing. The WorldMap case never assigns this field, so that section keeps this default.
        /// </summary>
        public ReferenceSection ParentSection = ReferenceSection.Length;
        public ReferenceSection Section = ReferenceSection.Length;
        public List<ReferenceData> Data = new List<ReferenceData>();
        public ReferenceSectionData(ReferenceSection Section)
        {
            this.Section = Section;
            // The title key is built from the enum name, so Tips_Combat reads
            // Ref_Tips_Combat_Name; the title is read only here, at construction.
            this.SectionTitle = Language.Current.GetValueOnce("Ref_" + Section + "_Name");
        }
        /// <summary>
        /// Rebuilds Data from scratch for the current world state. SetCurrentPage calls this on
        /// every page change, so the entries and the values their delegates capture reflect the
        /// moment the page is shown. Every case except WorldMap also sets ParentSection.
        /// </summary>
        public void PreShow()
        {
            // Clearing first stops entries from a previous showing from piling up, since every
            // case below only appends.
            this.Data.Clear();

            switch ( this.Section )
            {
                #region Map
                case ReferenceSection.WorldMap:
                    {
                        // Region of the current local target; it may be null, and each later use
                        // of it below checks for null first.
                        Region local = DispatchSpecificNPCInterface.GetLocalTargetRegion();

                        // Passing this section makes the helper add a movement-order entry rather
                        // than entering movement mode straight away.
                        DoMovementModeControlsOrAction( this );

                        if ( World.Instance.GameTurn != 2 || World.Instance.GetCurrentTutorialRequirement().TileType == WorldMapTileType.None ) //as long as we're not on turn 2, always allow the ability to undo movement; if we are on turn 2, then disable it once the tutorial has passed
                        {
                            if ( local != null )
                            {
                                var npc = local.GetNPCHereOrNull();
                                if ( npc != null )
                                {
                                    // Example: on turn 3 with the tutorial still requiring a tile
                                    // type, the entry shows only if the NPC has acted; on turn 2
                                    // with no tutorial tile, it shows whether or not the NPC
                                    // acted. IsAllowedToUndoMove must hold in every case.
                                    if ( npc.AllyData.IsAllowedToUndoMove &&
                                         ((npc.AllyData.HasActedThisTurn && World.Instance.GameTurn >= 3)
                                            || (World.Instance.GameTurn >= 2 && World.Instance.GetCurrentTutorialRequirement().TileType == WorldMapTileType.None ) ) )  //only show if we performed an action this turn; or if we are fine to just choose undo a movement order anywhere
                                    {
                                        string cannotLocaExtension = "";
                                        bool shouldShowCannotPopupOnClick = false;
                                        // Looks up the region at the NPC's recorded undo point; if
                                        // that region is missing or already holds an NPC, the undo
                                        // is blocked.
                                        var stateRequestedToUndoTo = World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates( npc.AllyData.PointToUndoTowards );
                                        if ( stateRequestedToUndoTo == null || stateRequestedToUndoTo.GetNPCHereOrNull() != null )
                                        {
                                            cannotLocaExtension = "_CannotDueToNPCAlreadyThere";
                                            shouldShowCannotPopupOnClick = true;
                                        }

                                        // Blocked and unblocked states share one base key. The
                                        // blocked text is
                                        // Ref_UndoMovementOrder_CannotDueToNPCAlreadyThere, and
                                        // its popup text sits under that key plus
                                        // _PopupExplanation.
                                        string actionLocaKey = "Ref_UndoMovementOrder" + cannotLocaExtension;
                                        
                                        string popupLocaKey = "";
                                        if ( shouldShowCannotPopupOnClick )
                                            popupLocaKey = actionLocaKey + "_PopupExplanation";

                                        // The localized text takes the NPC's name as its {0}
                                        // argument; the empty second part keeps this a single-line
                                        // button.
                                        this.Add( String.Format( Language.Current.GetValue( actionLocaKey ), npc.Entity.GetEffectiveEntityName() ),
                                            "",
                                            delegate
                                            {
                                                // popupLocaKey is captured, so the blocked state
                                                // computed while the page was built decides the
                                                // click; no fresh check is made here.
                                                if ( popupLocaKey.Length > 0 )
                                                    Popup.Instance.Show( Language.Current.GetValue( "CannotUndo_Header" ),
                                                                     String.Format( Language.Current.GetValue( popupLocaKey ), npc.Entity.GetEffectiveEntityName() ), false, OptOutType.None );
                                                else
                                                {
                                                    // The undo is queued as an ability owned by the
                                                    // entity the local player controls. It carries the
                                                    // NPC's current WorldMapLocation as the target point
                                                    // and the NPC's ID as the only entry in NPCIDs.
                                                    QueuedAbilityUse qau = QueuedAbilityUse.Create(
                                                        Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
                                                        Ability.Create( AbilityType.UndoNPCMove ) );

                                                    qau.TargetPoint = npc.AllyData.WorldMapLocation;
                                                    qau.NPCIDs = new List<long>();
                                                    qau.NPCIDs.Add( npc.Entity.PrimaryKeyID );

                                                    //queue the undo of the move
                                                    Game.Instance.QueueAbilityUse( qau );

                                                    // The menu closes once the undo is queued.
                                                    ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
                                                }
                                            }
                                        );
                                    }
                                }
                            }
                        }

                        // Dispatch entries appear only once the local target region counts as
                        // purified.
                        if ( DispatchSpecificNPCInterface.GetHasLocalTargetRegionBeenPurified( true ) )
                        {
                            // Refreshes distinctItemList so the counts below describe this region
                            // as it is now.
                            DispatchMissionInterface.Instance.ResetCurrentItems();
                            // Cases: two or more mission types, or a single type that is not
                            // RallySurvivors, produce a general entry that opens the mission
                            // chooser. Exactly one RallySurvivors item falls to the else branch.
                            // An empty list adds nothing.
                            if ( DispatchMissionInterface.Instance.distinctItemList.Count > 1
                                    || ( DispatchMissionInterface.Instance.distinctItemList.Count == 1
                                            && DispatchMissionInterface.Instance.distinctItemList[0].Type != DispatchMissionType.RallySurvivors ) )
                            {
                                // --- Dispatches
                                var region = DispatchSpecificNPCInterface.GetLocalTargetRegion();
                                // The label depends on the region's transformation targets: any
                                // entry in CanBeTransformedInto means the build-structure text,
                                // otherwise the activate-power text.
                                string keyToShow;
                                if ( region.TypeData.CanBeTransformedInto.Count > 0 )
                                    keyToShow = "Ref_DispatchMissions_BuildStructure_Name";
                                else
                                    keyToShow = "Ref_DispatchMissions_ActivatePower_Name";

                                // With no dispatches left, the entry is still added but
                                // relabelled; clicking it then shows the already-dispatched popup.
                                this.Add( Language.Current.GetValue( World.Instance.RemainingDispatches == 0 ? "Ref_AlreadyDispatchedThisTurn_Name" : keyToShow ),
                                        "",
                                        delegate
                                        {
                                            // The blocking reason is recomputed at click time from
                                            // the live tutorial and dispatch state, not from the
                                            // state when the page was built.
                                            string cannotLocaExtension = "";

                                            Region localRegion = DispatchSpecificNPCInterface.GetLocalTargetRegion();
                                            if ( localRegion != null )
                                            {
                                                //this is the tutorial. if you're in it, don't allow it to be one of the bad choices (military base, etc)
                                                TutorialRequirementSet req = World.Instance.GetCurrentTutorialRequirement();
                                                // During the tutorial, dispatching is allowed only
                                                // from the required tile type; any other tile
                                                // reports the tutorial's own explanation key.
                                                if ( req.TileType != WorldMapTileType.None && req.TileType != localRegion.TypeData.TileType )
                                                    cannotLocaExtension = req.WhyYouCannotDoOtherDispatchLocaKey;
                                            }
                                            // This check runs after the tutorial test, so running
                                            // out of dispatches overrides the tutorial reason.
                                            if ( World.Instance.RemainingDispatches == 0 )
                                                cannotLocaExtension = "CannotDispatch_HaveAlreadyDispatchedThisTurn";

                                            if ( cannotLocaExtension.Length > 0 )
                                                Popup.Instance.Show( Language.Current.GetValue( "CannotDispatch_Header" ), Language.Current.GetValue( cannotLocaExtension ), false, OptOutType.None );
                                            else
                                            {
                                                //show the actual dispatch window which lets you choose the time
                                                DispatchMissionInterface.Instance.Show();
                                                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
                                            }
                                        }
                                    );
                            }
                            else if ( DispatchMissionInterface.Instance.distinctItemList.Count == 1 )
                            {
                                // Here the single mission is RallySurvivors, so the entry opens
                                // its NPC picker directly instead of the general chooser.
                                var onlyItem = DispatchMissionInterface.Instance.distinctItemList[0];
                                bool valid = true;
                                int rawMax;
                                // Each returned reason is a cause for which the mission would not
                                // go ahead, and rawMax is passed on to the button text. Any reason
                                // at all keeps the entry off the page.
                                var reasons = DispatchMissionInterface.Instance.GetResultTypeIfDispatchMissionWereAttempted( onlyItem,
                                                                    DispatchSpecificNPCInterface.GetLocalTargetRegion(),
                                                                    out rawMax );
                                
                                if ( reasons.Count > 0 )
                                    valid = false;
                                
                                // valid is always true inside this branch. The text is prefixed
                                // with a colour tag so it stands out from the plain entries.
                                if ( valid )
                                    this.Add( "[#fdff59]" + onlyItem.GetTextForDispatchMissionInterfaceButton( valid, rawMax ),
                                        "",
                                        delegate
                                        {
                                            string cannotLocaExtension = "";

                                            Region localRegion = DispatchSpecificNPCInterface.GetLocalTargetRegion();
                                            if ( localRegion != null )
                                            {
                                                //this is the tutorial. if you're in it, don't allow it to be one of the bad choices (military base, etc)
                                                TutorialRequirementSet req = World.Instance.GetCurrentTutorialRequirement();
                                                // Same tutorial and dispatch-count checks as the
                                                // general dispatch entry, repeated at click time.
                                                if ( req.TileType != WorldMapTileType.None && req.TileType != localRegion.TypeData.TileType )
                                                    cannotLocaExtension = req.WhyYouCannotDoOtherDispatchLocaKey;
                                            }
                                            if ( World.Instance.RemainingDispatches == 0 )
                                                cannotLocaExtension = "CannotDispatch_HaveAlreadyDispatchedThisTurn";

                                            if ( cannotLocaExtension.Length > 0 )
                                                Popup.Instance.Show( Language.Current.GetValue( "CannotDispatch_Header" ), Language.Current.GetValue( cannotLocaExtension ), false, OptOutType.None );
                                            else
                                            {
                                                //show the actual dispatch window which lets you choose the time
                                                DispatchSpecificNPCInterface.Instance.Show( onlyItem.Type, true );
                                                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
                                            }
                                        } );
                            }
                        }

                        // Entering the region is offered only outside the tutorial; the handler
                        // re-reads the tutorial requirement when clicked.
                        if ( World.Instance.GetCurrentTutorialRequirement().TileType == WorldMapTileType.None )
                            this.Add( Language.Current.GetValue( "Ref_EnterRegion_Name" ),
                                            "",
                                            delegate
                                            {
                                                // Looks up the region under the player character's
                                                // WorldMapLocationSim rather than the local target
                                                // region; if no region is found, the click does
                                                // nothing.
                                                var regionHere = World.Instance.FindRegionAtWorldMapLocationOnlyAfterGenerated( Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim );
                                                if ( regionHere != null )
                                                {
                                                    // Warp points open their own window instead of a
                                                    // ground-level chunk.
                                                    if ( regionHere.TypeData.BuildingType == GeneralBuildingType.WarpPoint )
                                                    {
                                                        //close this window, and show the warp point window
                                                        ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
                                                        WarpPointWindow.Instance.Show( false );
                                                    }
                                                    else
                                                    {
                                                        bool valid = true;

                                                        //this is the tutorial. if you're in it, don't allow it to be one of the bad choices (military base, etc)
                                                        TutorialRequirementSet req = World.Instance.GetCurrentTutorialRequirement();
                                                        // The requirement is fetched again at click time, so
                                                        // a tutorial that has become active blocks entry
                                                        // with its own explanation.
                                                        if ( req.TileType != WorldMapTileType.None )
                                                        {
                                                            valid = false;
                                                            Popup.Instance.Show( Language.Current.GetValue( "CannotEnterTile_Header" ), Language.Current.GetValue( req.WhyYouCannotGoSideviewLocaKey ), false, OptOutType.None );
                                                        }
                                                        else
                                                        {
                                                            // Entering an uncorrupted region whose type is not
                                                            // sensible to enter asks for confirmation. valid is
                                                            // cleared so the direct entry below is skipped, and
                                                            // the confirm delegate performs the transition
                                                            // instead.
                                                            if ( !regionHere.IsCorrupted &&
                                                                    !regionHere.TypeData.IsSensibleToEnterWhenNotCorrupted)
                                                            {
                                                                //let the player know what they're getting into
                                                                valid = false;
                                                                // The confirmation body receives the readable
                                                                // binding for OpenReference_StrategicOverview as its
                                                                // {0} argument.
                                                                ConfirmPopup.Instance.Show(
                                                                    Language.Current.GetValue( "ConfirmEnteringNonCorruptRegionWhenNotSensible_Header" ),
                                                                    String.Format( Language.Current.GetValue( "ConfirmEnteringNonCorruptRegionWhenNotSensible_Body" ), Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.OpenReference_StrategicOverview) ), delegate
                                                                    {
                                                                        //close this window, and show the region subterrain
                                                                        ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
                                                                        Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TryToUseChunkTransitionAbility(
                                                                            AbilityType.EnterGroundLevelChunkOfCurrentRegion, null );
                                                                    } );
                                                            }
                                                        }

                                                        // valid is still true here only when neither the
                                                        // tutorial check nor the confirmation path took
                                                        // over.
                                                        if ( valid )
                                                        {
                                                            //close this window, and show the region subterrain
                                                            ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
                                                            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.TryToUseChunkTransitionAbility(
                                                                AbilityType.EnterGroundLevelChunkOfCurrentRegion, null );
                                                        }
                                                    }
                                                }
                                        } );
                        // Keeps this window open and switches it to StrategicOverview.
                        // IsFromWorldMapMenu is set first so that the section's PreShow gives it
                        // WorldMap as parent.
                        this.Add( Language.Current.GetValue( "Ref_CheckYourStrategicOverview_Name" ),
                                        "",
                                        delegate
                                        {
                                            //show the strategic overview section
                                            ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                                            ReferenceMenu.Instance.IsFromWorldMapMenu = true;
                                            ReferenceMenu.Instance.SetSectionDisplay( ReferenceMenu.ReferenceSection.StrategicOverview );
                                        } );

                        // Uses local only when a local target region exists, like the undo block above.
                        if ( local != null && local.IsCorrupted &&
                                ( World.Instance.CheatsAreCurrentlyEnabled || ( Game.Instance.IsDeveloperMode && World.Instance.IsTestWorld ) ) )
                            this.Add( Language.Current.GetValue( "Ref_CheatPurify" ),
                                            "",
                                            delegate
                                            {
                                                // The target is fetched again at click time; if it
                                                // is now null, nothing is queued but the menu still
                                                // closes.
                                                var region = DispatchSpecificNPCInterface.GetLocalTargetRegion();
                                                if ( region != null )
                                                {
                                                    // The purify ability is created with -1 as its user
                                                    // ID and carries only the region's key as its
                                                    // target.
                                                    QueuedAbilityUse qau = QueuedAbilityUse.Create( -1, Ability.Create( AbilityType.PurifyRegion ) );
                                                    qau.TargetRegionID = region.RegionPrimaryKeyID;
                                                    Game.Instance.QueueAbilityUse( qau );
                                                    //dispatch the actual purify action
                                                }
                                                //close this window
                                                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
                                            } );

                        // Character management is hidden while the tutorial requires a tile type.
                        if ( World.Instance.GetCurrentTutorialRequirement().TileType == WorldMapTileType.None )
                        {
                            this.Add( Language.Current.GetValue( "Ref_ManageYourCharacter2_Name" ), "", delegate
                            {
                                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                                // Sets the same flag as the strategic overview link, although
                                // ManageYourCharacter sets its parent to WorldMap regardless.
                                ReferenceMenu.Instance.IsFromWorldMapMenu = true;
                                ReferenceMenu.Instance.SetSectionDisplay( ReferenceMenu.ReferenceSection.ManageYourCharacter );
                            } );
                        }

                        if ( World.Instance.GameTurn > 1
                                && World.Instance.GetCurrentTutorialRequirement().TileType == WorldMapTileType.None )
                        {
                            // Mercenary purify needs a corrupted local region whose type allows
                            // indirect purification. The label depends on whether
                            // MercenaryCoinGlobalCounter has reached 100, and 100 is also passed
                            // as {0}, so a counter of 99 shows the "cannot" text.
                            if ( local != null && local.IsCorrupted
                                && local.TypeData.CanBeIndirectlyPurified )
                                this.Add( String.Format( Language.Current.GetValue( World.Instance.MercenaryCoinGlobalCounter >= 100 ? "Ref_MercenaryPurifyCan" : "Ref_MercenaryPurifyCannot" ), 100 ),
                                        "",
                                        delegate
                                        {
                                            // The counter is checked again when clicked; with
                                            // fewer than 100 coins a popup explains why, and the
                                            // menu stays open.
                                            if ( World.Instance.MercenaryCoinGlobalCounter >= 100 )
                                            {
                                                var region = DispatchSpecificNPCInterface.GetLocalTargetRegion();
                                                if ( region != null )
                                                {
                                                    QueuedAbilityUse qau = QueuedAbilityUse.Create( -1, Ability.Create( AbilityType.PurifyRegion ) );
                                                    qau.TargetRegionID = region.RegionPrimaryKeyID;
                                                    // Magnitude carries the 100-coin cost on the queued
                                                    // purify, whereas the cheat purify sets no
                                                    // magnitude.
                                                    qau.Magnitude = 100;
                                                    Game.Instance.QueueAbilityUse( qau );
                                                    //dispatch the actual purify action
                                                }
                                                //close this window
                                                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
                                            }
                                            else
                                                Popup.Instance.Show( Language.Current.GetValue( "CannotMercenaryPurify_Header" ),
                                                                     String.Format( Language.Current.GetValue( "CannotMercenaryPurify_Body" ), 100 ), false, OptOutType.None );
                                        } );
                        }
                    }
                    break;
                #endregion Map
                #region Manage Your Character
                case ReferenceSection.ManageYourCharacter:
                    {
                        // Up from character management always returns to the world map.
                        this.ParentSection = ReferenceSection.WorldMap;

                        // Class, perk and feat choices appear only after turn 1 and outside the
                        // tutorial.
                        if ( World.Instance.GameTurn > 1
                                && World.Instance.GetCurrentTutorialRequirement().TileType == WorldMapTileType.None )
                        {
                            this.Add( Language.Current.GetValue( "Ref_MageClassSelection_Name" ), "", delegate
                            {
                                //close this window, and set mage class
                                MageClassSelectionWindow.Instance.Show( false, false );
                                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
                            } );

                            this.Add( Language.Current.GetValue( "Ref_PerkSelection_Name" ), "", delegate
                            {
                                //close this window, and set perks
                                PerkSelectionWindow.Instance.Show( false, true );
                                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
                            } );

                            // The feat entry is listed only while feats are available, and the
                            // click re-checks the count before opening the feat window.
                            if ( World.Instance.AvailableFeats.Count > 0 )
                                this.Add( Language.Current.GetValue( "Ref_FeatSelection_Name" ), "", delegate
                                {
                                    //show the feat selection
                                    if ( World.Instance.AvailableFeats.Count > 0 )
                                        FeatSelectionWindow.Instance.Show( false );
                                } );
                        }

                        // Changing difficulty is offered whenever the tutorial is not requiring a
                        // tile. The click flags the difficulty interface for drawing and hides
                        // this menu.
                        if ( World.Instance.GetCurrentTutorialRequirement().TileType == WorldMapTileType.None )
                            this.Add( Language.Current.GetValue( "Ref_ChangeDifficulty_Name" ), "", delegate
                            {
                                //close this window, and set difficulty
                                ChangeDifficultyInterface.Instance.ShouldBeDrawnNextGUIFrame = true;
                                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
                            } );
                    }
                    break;
                #endregion Manage Your Character
                #region Strategic Overview
                case ReferenceSection.StrategicOverview:
                    {
                        // Opened from the world map, the section gets an Up button back to it;
                        // opened any other way, Length means there is no Up button.
                        if ( ReferenceMenu.Instance.IsFromWorldMapMenu )
                            this.ParentSection = ReferenceSection.WorldMap;
                        else
                            this.ParentSection = ReferenceSection.Length;

                        if ( World.Instance.GameTurn > 1 ) //on the first turn, this will all be zeros, and that doesn't tell you anything useful
                            this.Add( Language.Current.GetValue( "Ref_ViewEventsFromLastTurn_Name" ), "", delegate
                            {
                                //close this window, and show the turn history interface
                                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
                                TurnEventsDisplay.Instance.Show( false );
                            } );

                        // --- Overview of each section we can reference
                        for ( StrategicOverviewAdviceType adviceType = 0; adviceType < StrategicOverviewAdviceType.Length; adviceType++ )
                        {
                            // Each advice type decides for itself whether to add entries to this
                            // section. Lookup is read for every value below Length, so every slot
                            // must be filled.
                            StrategicOverviewAdviceTypeData data = StrategicOverviewAdviceTypeData.Lookup[(int)adviceType];
                            data.CheckForAddingToOverview( this );
                        }
                    }
                    break;
                #endregion Strategic Overview
                #region Help
                case ReferenceSection.Help:
                    {
                        // Help is a root section with no parent. Its entries are links that switch
                        // to each tips section through Add(ReferenceSection).
                        this.ParentSection = ReferenceSection.Length;
                        // Buttons appear in the order of these calls, not in enum order.
                        this.Add( ReferenceSection.Tips_Combat );
                        this.Add( ReferenceSection.Tips_CharacterProgression );
                        this.Add( ReferenceSection.Tips_StrategyGame );
                        this.Add( ReferenceSection.Tips_Equipment );
                        this.Add( ReferenceSection.Tips_Multiplayer );
                        this.Add( ReferenceSection.Tips_MultiplayerGeneralCommands );
                        this.Add( ReferenceSection.Tips_MultiplayerAdminCommands );
                    }
                    break;
                #endregion Help
                #region Tips for the Strategy Game
                case ReferenceSection.Tips_StrategyGame:
                    {
                        // Each tip's key becomes the button text and its value the popup body,
                        // through the Add(string, string) overload; entries follow the
                        // dictionary's enumeration order.
                        this.ParentSection = ReferenceSection.Help;
                        foreach ( var kv in Language.CurrentTips_StrategyGame.Dictionary )
                        {
                            this.Add( kv.Key, kv.Value );
                        }
                    }
                    break;
                #endregion Tips for the Strategy Game
                #region Tips for Equipment
                case ReferenceSection.Tips_Equipment:
                    {
                        // Same pattern as the other tips sections: parent Help, and one popup
                        // button per dictionary entry.
                        this.ParentSection = ReferenceSection.Help;
                        foreach ( var kv in Language.CurrentTips_Equipment.Dictionary )
                        {
                            this.Add( kv.Key, kv.Value );
                        }
                    }
                    break;
                #endregion Tips for Equipment
                #region Tips for Combat
                case ReferenceSection.Tips_Combat:
                    {
                        this.ParentSection = ReferenceSection.Help;
                        foreach ( var kv in Language.CurrentTips_Combat.Dictionary )
                        {
                            this.Add( kv.Key, kv.Value );
                        }
                    }
                    break;
                #endregion Tips for Combat
                #region Tips for Character Progression
                case ReferenceSection.Tips_CharacterProgression:
                    {
                        this.ParentSection = ReferenceSection.Help;
                        foreach ( var kv in Language.CurrentTips_CharacterProgression.Dictionary )
                        {
                            this.Add( kv.Key, kv.Value );
                        }
                    }
                    break;
                #endregion Tips for Character Progression
                #region Tips for Multiplayer
                case ReferenceSection.Tips_Multiplayer:
                    {
                        this.ParentSection = ReferenceSection.Help;
                        foreach ( var kv in Language.CurrentTips_Multiplayer.Dictionary )
                        {
                            this.Add( kv.Key, kv.Value );
                        }
                    }
                    break;
                #endregion Tips for Multiplayer
                #region Tips for General Multiplayer Commands
                case ReferenceSection.Tips_MultiplayerGeneralCommands:
                    {
                        this.ParentSection = ReferenceSection.Help;
                        foreach ( var kv in Language.CurrentTips_MultiplayerGeneralCommands.Dictionary )
                        {
                            this.Add( kv.Key, kv.Value );
                        }
                    }
                    break;
                #endregion Tips for General Multiplayer Commands
                #region Tips for Admin Multiplayer Commands
                case ReferenceSection.Tips_MultiplayerAdminCommands:
                    {
                        this.ParentSection = ReferenceSection.Help;
                        foreach ( var kv in Language.CurrentTips_MultiplayerAdminCommands.Dictionary )
                        {
                            this.Add( kv.Key, kv.Value );
                        }
                    }
                    break;
                    #endregion Tips for Admin Multiplayer Commands
            }
        }

        /// <summary>
        /// Either performs or offers the "select resistance member for movement order" action for
        /// the NPC on the local target region. A null argument acts at once through
        /// Helper_DoTryEnterMovementMode; a section instead receives a button that does so when
        /// clicked. Nothing happens on turn 2 during the tutorial, when there is no target region,
        /// or when no NPC is there.
        /// </summary>
        public static void DoMovementModeControlsOrAction( ReferenceSectionData ReferenceSectionOrNullIfShouldDoActionImmediately )
        {
            if ( World.Instance.GameTurn != 2 || World.Instance.GetCurrentTutorialRequirement().TileType == WorldMapTileType.None )
            {
                Region local = DispatchSpecificNPCInterface.GetLocalTargetRegion();
                if ( local != null )
                {
                    var npc = local.GetNPCHereOrNull();
                    if ( npc != null )
                    {
                        string cannotLocaExtension = "";
                        bool shouldShowCannotPopupOnClick = false;
                        // An NPC that has already acted this turn gets the "cannot" variant: the
                        // key becomes
                        // Ref_SelectResistanceMemberForMovementOrder_CannotDueToHasActed, and a
                        // click shows that key plus _PopupExplanation.
                        if ( npc.AllyData.HasActedThisTurn )
                        {
                            cannotLocaExtension = "_CannotDueToHasActed";
                            shouldShowCannotPopupOnClick = true;
                        }

                        string actionLocaKey = "Ref_SelectResistanceMemberForMovementOrder" + cannotLocaExtension;
                                                
                        string popupLocaKey = "";
                        if ( shouldShowCannotPopupOnClick )
                            popupLocaKey = actionLocaKey + "_PopupExplanation";

                        // Copied into locals so the delegate captures the values computed now.
                        var forDelegate = npc;
                        var popupForDelegate = popupLocaKey;
                        if ( ReferenceSectionOrNullIfShouldDoActionImmediately == null )
                        {
                            Helper_DoTryEnterMovementMode( forDelegate, popupForDelegate );
                        }
                        else
                        {
                            ReferenceSectionOrNullIfShouldDoActionImmediately.Add(
                                String.Format( Language.Current.GetValue( actionLocaKey ), npc.Entity.GetEffectiveEntityName() ),
                                "",
                                delegate
                                {
                                    Helper_DoTryEnterMovementMode( forDelegate, popupForDelegate );
                                } );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A non-empty popup key means the move was blocked when the entry was built, so only the
        /// explanation is shown. Otherwise the NPC's ID becomes the moving NPC and the menu closes.
        /// </summary>
        private static void Helper_DoTryEnterMovementMode( NPCStateDescriptor npc, string popupLocaKey )
        {
            if ( popupLocaKey.Length > 0 )
                Popup.Instance.Show( Language.Current.GetValue( "CannotMove_Header" ),
                                String.Format( Language.Current.GetValue( popupLocaKey ), npc.Entity.GetEffectiveEntityName() ), false, OptOutType.None );
            else
            {
                //dispatch the actual move mode thing that sets which one is significant
                World.Instance.MovingNPCID = npc.Entity.PrimaryKeyID;

                ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
            }
        }

        /// <summary>
        /// Action-entry overloads: Display is the main text, Display2 is appended or overlaid, and
        /// every entry draws a button background.
        /// </summary>
        public void Add( string Display, ZenmevelButtonClickDelegate OnClick )
        {
            this.Data.Add( new ReferenceData( Display, "", false, true, OnClick ) );
        }
        public void Add( string Display, string Display2, ZenmevelButtonClickDelegate OnClick )
        {
            this.Data.Add( new ReferenceData( Display, Display2, false, true, OnClick ) );
        }
        public void Add( string Display, string Display2, bool IsPart2OverlayText, ZenmevelButtonClickDelegate OnClick )
        {
            this.Data.Add( new ReferenceData( Display, Display2, IsPart2OverlayText, true, OnClick ) );
        }

        /// <summary>
        /// Unlike the three-argument overload, the second string here is not display text. It is
        /// the body of an internal popup shown on click, with Display as the popup's title.
        /// </summary>
        public void Add( string Display, string DisplayString )
        {
            this.Data.Add( new ReferenceData( Display, "", false, true, delegate
            {
                Game.Instance.ShowInternalPopup( Display, DisplayString );
            } ) );
        }
        public void AddTwoLineDisplay( string DisplayLine1, string DisplayLine2, string DisplayString, bool ShouldShowButtonBackground )
        {
            this.Data.Add( new ReferenceData( DisplayLine1, DisplayLine2, true, ShouldShowButtonBackground, delegate
            {
                Game.Instance.ShowInternalPopup( DisplayLine1, DisplayString );
            } ) );
        }
        /// <summary>
        /// Link entry to another section, labelled with that section's title from Lookup; a click
        /// switches the window to it at page 0.
        /// </summary>
        public void Add( ReferenceSection Section )
        {
            this.Data.Add( new ReferenceData( ReferenceSectionData.Lookup[(int)Section].SectionTitle, "", false, true, delegate
            {
                ReferenceMenu.Instance.SetSectionDisplay( Section );
            } ) );
        }
        
        /// <summary>
        /// Same link, but with extra text as the second part, optionally drawn as overlay.
        /// </summary>
        public void Add( ReferenceSection Section, string DisplayP2, bool IsPart2OverlayText )
        {
            var sectionTitle = ReferenceSectionData.Lookup[(int)Section].SectionTitle;
            this.Data.Add( new ReferenceData( sectionTitle,
                DisplayP2,
                IsPart2OverlayText, true, delegate
            {
                ReferenceMenu.Instance.SetSectionDisplay( Section );
            } ) );
        }
        /// <summary>
        /// Creates every section object once. It has to run before any page is shown, because
        /// SetCurrentPage and the link overloads read Lookup.
        /// </summary>
        public static void Initialize()
        {
            if ( ReferenceSectionData.HasInitialized ) return;
            ReferenceSectionData.HasInitialized = true;
            
            // Iterates from WorldMap up to the value before Length, so every slot of Lookup gets
            // an object; any enum value added before Length gets a slot automatically.
            for ( ReferenceSection section = ReferenceSection.WorldMap; section < ReferenceSection.Length; section++ )
            {
                ReferenceSectionData data = new ReferenceSectionData( section );
                ReferenceSectionData.Lookup[ (int) section ] = data;
                
            }
        }
    }

    /// <summary>
    /// One entry as the page loop uses it: text, an optional second part, a click handler and
    /// display flags.
    /// </summary>
    public class ReferenceData
    {
        public string DisplayPart1;
        public string DisplayPart2;
        public ZenmevelButtonClickDelegate OnClick;
        /// <summary>
        /// When true, DisplayPart2 is drawn as small overlay text below the main text; when false,
        /// both parts are joined into one word-wrapped label.
        /// </summary>
        public bool IsPart2OverlayText = false;
        public bool ShouldShowButtonBackground = false;
        public ReferenceData( string DisplayPart1, string DisplayPart2, bool IsPart2OverlayText, bool ShouldShowButtonBackground, ZenmevelButtonClickDelegate OnClick )
        {
            this.DisplayPart1 = DisplayPart1;
            this.DisplayPart2 = DisplayPart2;
            this.IsPart2OverlayText = IsPart2OverlayText;
            this.ShouldShowButtonBackground = ShouldShowButtonBackground;
            this.OnClick = OnClick;
        }
    }

    
    /// <summary>
    /// Section identifiers. Length is both the count that sizes Lookup and a "none" marker for
    /// ParentSection and the window's current section.
    /// </summary>
    public enum ReferenceSection
    {
        WorldMap,
        StrategicOverview,
        Help,
        Tips_Combat,
        Tips_Equipment,
        Tips_CharacterProgression,
        Tips_StrategyGame,
        Tips_Multiplayer,
        Tips_MultiplayerGeneralCommands,
        Tips_MultiplayerAdminCommands,
        ManageYourCharacter,
        Length,
    };

    #endregion Data

    /// <summary>
    /// Stays Length until the first SetSectionDisplay; SubclassInit uses that to pick WorldMap on
    /// the first showing.
    /// </summary>
    private ReferenceSection section = ReferenceSection.Length;
    private int currentPage = 0;
    /// <summary>
    /// Switching section restarts the fade-in and returns to page 0, which rebuilds the section's
    /// entries and controls.
    /// </summary>
    public void SetSectionDisplay( ReferenceSection Section )
    {
        this.section = Section;
        this.FadeInAmount = 0f;
        this.SetCurrentPage( 0 );
    }

    public ReferenceSection Section
    {
        get
        {
            return this.section;
        }
    }
    

    /// <summary>
    /// Shows one page of the current section. It rebuilds the entries through PreShow, works out
    /// the page count, recreates controls for that page's items, fills them, then sizes and lays
    /// out the window. Negative indices clamp to 0, and indices past the end clamp to the last
    /// page.
    /// </summary>
    public void SetCurrentPage( int PageIndex )
    {
        this.currentPage = PageIndex;
        if ( this.currentPage < 0 ) this.currentPage = 0;

        ReferenceSectionData data = ReferenceSectionData.Lookup[(int)this.section];
        data.PreShow();

        CurrentButtonHeight = 40;
        // The multiplayer command tips use 480-pixel buttons; every other section uses 360.
        CurrentButtonWidth = ( this.section == ReferenceSection.Tips_MultiplayerGeneralCommands || this.section == ReferenceSection.Tips_MultiplayerAdminCommands ) ? 480 : 360;

        var itemsPerPage = this.CurrentItemsPerPage;

        // Example: 70 entries with 64 per page gives ceil(70 / 64) = 2 pages, and a request for a
        // third page clamps to index 1.
        var numberOfPages = Mathf.CeilToInt( (float)data.Data.Count / (float)itemsPerPage );

        // With no entries, numberOfPages is 0, so the page becomes -1. firstIndex is then pulled
        // back to 0 below, which leaves no entry buttons and both paging buttons hidden.
        if ( !(this.currentPage < numberOfPages) )
            this.currentPage = numberOfPages - 1;

        int firstIndex = this.currentPage * itemsPerPage;
        if ( firstIndex < 0 ) firstIndex = 0;

        int maxNumberOfButtonsInOneColumn, numberOfButtonColumns;
        // Only the entries from firstIndex onward are passed, and SetUpControls caps that at one
        // page. Example: page index 1 of 70 entries gives 6 buttons. This call also recreates the
        // bottom buttons, which must exist before their visibility is set below.
        this.SetUpControls( data.Data.Count - firstIndex, out maxNumberOfButtonsInOneColumn, out numberOfButtonColumns );

        int lastPageNumber = this.currentPage - 1;
        int nextPageNumber = this.currentPage + 1;
        if ( lastPageNumber >= 0 )
            btnPageBack.IsVisible = true;
        else
            btnPageBack.IsVisible = false;
        if ( nextPageNumber < numberOfPages )
            btnPageForward.IsVisible = true;
        else
            btnPageForward.IsVisible = false;

        // Up is shown only when the section has a parent.
        if ( data.ParentSection != ReferenceSection.Length )
            btnUpLevel.IsVisible = true;
        else
            btnUpLevel.IsVisible = false;

        // Built after button visibility is settled, because the map's bottom row depends on which
        // paging and Up buttons are visible.
        this.KeyboardNavigationMap = this.GetKeyboardNavigationMap( numberOfButtonColumns, maxNumberOfButtonsInOneColumn );

        this.ToolbarText = data.SectionTitle;
        // Multi-page sections add a counter, for example (2/2) on the second of two pages.
        if ( numberOfPages > 1 )
            this.ToolbarText += "    (" + ( this.currentPage + 1 ) + "/" + numberOfPages + ")";

        float MaxX = 0f, MaxY = 0f;

        //loop through to the ones we actually want
        ReferenceData current;
        // referenceItems holds one button per entry on this page, so firstIndex walks the matching
        // entries; the bounds check stops a short page from reading past Data.
        for ( int i = 0; i < this.referenceItems.Count; i++ )
        {
            if ( firstIndex < data.Data.Count )
            {
                current = data.Data[firstIndex];

                ZenmevelButton button = this.referenceItems[i];
                button.IsVisible = true;

                if ( current.IsPart2OverlayText )
                {
                    button.OverlayCharacterSize = 12f;
                    button.OverlayTextOffset = ZenmevelPoint.Create( 0, 18 );
                    button.SetText( current.DisplayPart1 );
                    button.SetOverlayText( current.DisplayPart2 );
                    button.IsMainTextWordWrapped = false;
                }
                else
                {
                    // Without overlay the two parts are joined, so an empty second part leaves the
                    // main text unchanged.
                    button.SetText( current.DisplayPart1 + current.DisplayPart2 );
                    button.IsMainTextWordWrapped = true;
                    button.SetOverlayText( "" );
                }
                button.SetClickDelegate( current.OnClick );
                // No background means a null unselected style.
                if ( current.ShouldShowButtonBackground )
                    button.UnselectedStyle = Game.defButton;
                else
                    button.UnselectedStyle = null;

                // MaxX and MaxY track the far edges of the entry buttons and are later used to
                // size the window.
                if ( button.childBounds.xMax > MaxX )
                    MaxX = button.childBounds.xMax;
                if ( button.childBounds.yMax > MaxY )
                    MaxY = button.childBounds.yMax;
            }
            firstIndex++;
        }

        // Sums the widths of the visible bottom buttons, each plus 4 spacing; four visible buttons
        // 150 wide give 616. The window widens to fit if this exceeds the width of the entry area.
        float bottomButtonX = 0;
        if ( this.btnPageBack.IsVisible )
            bottomButtonX += this.btnPageBack.childBounds.width + 4;
        if ( this.btnPageForward.IsVisible )
            bottomButtonX += this.btnPageForward.childBounds.width + 4;
        if ( this.btnUpLevel.IsVisible )
            bottomButtonX += this.btnUpLevel.childBounds.width + 4;
        if ( this.btnClose.IsVisible )
            bottomButtonX += this.btnClose.childBounds.width + 4;
        if ( bottomButtonX > MaxX )
            MaxX = bottomButtonX;
        
        // Reserves one bottom-row height plus 4 spacing; the extra 20 added when setting the
        // height is a bottom margin.
        MaxY += this.btnClose.childBounds.height + 4;

        this.SetWidth( Mathf.CeilToInt( MaxX ) );
        this.SetHeight( Mathf.CeilToInt( MaxY + 20 ) );

        // Brings MaxY back to the content bottom plus 4, which becomes the y of the bottom row.
        MaxY -= this.btnClose.childBounds.height;

        // Buttons are placed from the right edge leftward in this order, so Close ends up
        // rightmost and Back leftmost. Example: MaxX 740 puts Close at 590 and Up at 436, each
        // step subtracting the width and 4.
        this.AlignBottomButton( this.btnClose, ref MaxX, MaxY );
        this.AlignBottomButton( this.btnUpLevel, ref MaxX, MaxY );
        this.AlignBottomButton( this.btnPageForward, ref MaxX, MaxY );
        this.AlignBottomButton( this.btnPageBack, ref MaxX, MaxY );

        // The instructions label spans the final window width so that its centering uses the sized
        // window.
        this.lblInstructions.SetWidth( this.Bounds.width );
    }
    
    /// <summary>
    /// Hidden buttons are skipped and take no space; x moves left past the button and 4 pixels of
    /// padding, ready for the next call.
    /// </summary>
    private void AlignBottomButton( ZenmevelButton Button, ref float x, float y )
    {
        if ( Button.IsVisible )
        {
            x -= Button.childBounds.width;

            Button.childBounds.y = y;
            Button.childBounds.x = x;

            x -= 4; //add some padding
        }
    }

    /// <summary>
    /// SetUpControls recreates these controls every time, so the references are valid only for the
    /// current page.
    /// </summary>
    private ZenmevelLabel lblInstructions = null;
    private ZenmevelButton btnPageBack = null;
    private ZenmevelButton btnPageForward = null;
    private ZenmevelButton btnUpLevel = null;
    private ZenmevelButton btnClose = null;

    private int CurrentNumberOfRows
    {
        get
        {
            // Screen height minus 210 reserved pixels, divided by the button height and capped at
            // AbsoluteMaxRows; a 720-pixel screen gives 510 / 40 = 12 rows.
            int rows = (Game.Instance.ActualHeight - 210) / CurrentButtonHeight;
            if ( rows > AbsoluteMaxRows )
                rows = AbsoluteMaxRows;
            return rows;
        }
    }
    private int CurrentNumberOfColumns
    {
        get
        {
            // Screen width minus 80, divided by the button width plus 10 spacing; a 1920-pixel
            // screen gives 1840 / 370 = 4 columns of 360, or 1840 / 490 = 3 columns of 480.
            return (Game.Instance.ActualWidth - 80) / (CurrentButtonWidth + 10);
        }
    }
    /// <summary>
    /// Example: 4 columns of 16 rows gives 64 entries per page.
    /// </summary>
    private int CurrentItemsPerPage
    {
        get
        {
            // Depends on CurrentButtonWidth and CurrentButtonHeight, which SetUpControls changes
            // per section, so SetCurrentPage sets those for the chosen section before reading
            // this.
            return this.CurrentNumberOfColumns * this.CurrentNumberOfRows;
        }
    }

    /// <summary>
    /// Initial values only; SetCurrentPage and SetUpControls both overwrite them with a height of
    /// 40 and a width of 360 or 480.
    /// </summary>
    private int CurrentButtonWidth = 360;
    private int CurrentButtonHeight = 36;
    /// <summary>
    /// Clears all window content and rebuilds it for the current page: the instructions label, a
    /// column-by-column grid of blank entry buttons, then the bottom button row. The out values
    /// report the tallest column and the number of columns used, which feed the keyboard map. With
    /// 16 rows and 20 items, the columns hold 16 and 4, giving 16 and 2.
    /// </summary>
    private void SetUpControls( int NumberOfItemsNeeded, out int highestItemInThisColumnValue, out int numberOfColumnsWithActualButtons )
    {
        this.ClearAndResetWindowContent();

        switch ( this.section )
        {
            case ReferenceSection.Tips_MultiplayerGeneralCommands:
            case ReferenceSection.Tips_MultiplayerAdminCommands:
            {
                CurrentButtonHeight = 40;
                CurrentButtonWidth = 480;
            }
                break;
            default:
            {
                CurrentButtonHeight = 40;
                CurrentButtonWidth = 360;
            }
                break;
        }

        // The instructions text appears only on the strategic overview, which also reserves 26
        // pixels for it; other sections get an empty 2-pixel label.
        this.lblInstructions = this.AddLabel( CurrentButtonWidth, this.section == ReferenceSection.StrategicOverview ? 26 : 2, this.section == ReferenceSection.StrategicOverview ? Language.Current.GetValue("ReferenceMenuInstructions") : "", BitmapFontType.SommetBlackOutline, 12f );
        lblInstructions.CenterHorizontally = true;

        this.referenceItems.Clear();

        this.BeginUnionedArea(); //everything here is the same size, and should render consistently, but we are going to backfill the unused ones

        var itemsPerPage = this.CurrentItemsPerPage;
        // Builds only as many buttons as there are remaining entries, and never more than one
        // page.
        if ( itemsPerPage > NumberOfItemsNeeded ) itemsPerPage = NumberOfItemsNeeded;

        int numberOfRows = this.CurrentNumberOfRows;

        int currentY = 0;

        highestItemInThisColumnValue = 0;
        // The column count starts at one even when there are zero items.
        numberOfColumnsWithActualButtons = 1;

        ZenmevelButton button;

        // When a column reaches numberOfRows, a new layout column starts. The buttons are blank
        // here and are filled in by SetCurrentPage.
        for ( int i = 0; i < itemsPerPage; i++ )
        {
            if ( currentY == numberOfRows )
            {
                currentY = 0;
                this.EndLayoutColumnAndStartAnother();
                numberOfColumnsWithActualButtons++;
            }

            button = this.AddButton( CurrentButtonWidth, CurrentButtonHeight, "", null );

            this.referenceItems.Add( button );

            currentY++;

            if ( currentY > highestItemInThisColumnValue )
                highestItemInThisColumnValue = currentY;
        }

        this.EndUnionedArea();
        
        this.BeginRow();

        this.AddLabel( 80, 60, "" ); //a way to make sure the width is right - it will position itself

        // The page buttons move one page either way and rely on SetCurrentPage to clamp at both
        // ends.
        btnPageBack = this.AddButton( 150, 26, Language.Current.GetValue( "ReferenceMen_btnPageBack" ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            Instance.SetCurrentPage( Instance.currentPage - 1 );
        } );
        btnPageForward = this.AddButton( 150, 26, Language.Current.GetValue( "ReferenceMen_btnPageForward" ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            Instance.SetCurrentPage( Instance.currentPage + 1 );
        } );
        // Goes to the current section's parent; with no parent nothing changes, and SetCurrentPage
        // hides the button in that case.
        btnUpLevel = this.AddButton( 150, 26, Language.Current.GetValue( "ReferenceMen_btnUpLevel" ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            var data = ReferenceSectionData.Lookup[(int)Instance.section];
            if ( data != null )
            {
                if ( data.ParentSection != ReferenceSection.Length )
                    Instance.SetSectionDisplay( data.ParentSection );
            }
        } );
        // Hides the whole menu.
        btnClose = this.AddButton( 150, 26, Language.Current.GetValue( "ReferenceMen_btnClose" ), delegate
        {
            Game.Instance.PlaySound( "TabChange", SoundType.Interface );
            this.ShouldBeDrawnNextGUIFrame = false;
        } );

        this.EndRow();

        // Sizes the window from the added controls and centres it; SetCurrentPage later resets the
        // size from the measured button bounds.
        this.SetFromControls();
        this.CenterWindow();
    }
    
    public override void PerformPreGUILogic()
    {
        // Hides the menu on a multiplayer server, at game start, or while any multi-stage process
        // runs: the negated clause is true when either of the first two conditions holds.
        bool hideMe = !(Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart) || Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None;
        if ( hideMe ) this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override void SubclassInit()
    {
        if ( section == ReferenceSection.Length ) //first time, set up the window
            this.SetSectionDisplay( ReferenceSection.WorldMap );
    }
    protected override void SubclassPreShow()
    {
    }
    protected override bool SubclassPreRender()
    {
        // Re-centres the window every frame, except while the region details window is showing.
        if ( !RegionActualDetailsAboutTheRegionWindow.Instance.ShouldBeDrawnNextGUIFrame )
            this.CenterWindow();
        return base.SubclassPreRender();
    }
    /// <summary>
    /// Cancel acts like pressing Up when that button is visible and enabled, and otherwise like
    /// Close, by marking the button as having received a keyboard confirm. Any other key is
    /// reported as not handled.
    /// </summary>
    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        switch ( Bind )
        {
            case KeyBind.Cancel:
                if ( this.btnUpLevel.IsEnabled && this.btnUpLevel.IsVisible )
                {
                    ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnUpLevel;
                    return true;
                }
                else if ( this.btnClose.IsEnabled && this.btnClose.IsVisible )
                {
                    ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnClose;
                    return true;
                }
                return false; //not handled
        }
        return false;
    }

    /// <summary>
    /// Entry buttons of the current page in creation order, which runs column by column; both the
    /// page loop and the keyboard map rely on that order.
    /// </summary>
    List<ZenmevelButton> referenceItems = new List<ZenmevelButton>();
    /// <summary>
    /// Builds a grid in which each entry button is two cells wide in its column, and the bottom
    /// buttons share the row below the tallest column. Example with everything visible: Back at
    /// cell 0, Forward at 1, Close at 2 and Up at 3, each one cell wide.
    /// </summary>
    private WindowKeyNavigationMap GetKeyboardNavigationMap( int NumberOfButtonColumns, int MaxNumberOfButtonsInOneColumn )
    {
        WindowKeyNavigationMap toReturn = WindowKeyNavigationMap.Create();
        int i = 0;
        int offsetX = 0;
        int offsetY = 0;
        ZenmevelButton button;
        for ( i = 0; i < this.referenceItems.Count; i++ )
        {
            button = this.referenceItems[i];
            // The final flag is true only for the first entry.
            toReturn.AddControl( button,
                offsetX * 2, offsetY, 2, 1, i == 0 );
            offsetY++;
            if ( offsetY >= MaxNumberOfButtonsInOneColumn )
            {
                offsetY = 0;
                offsetX++;
            }
        }

        int lastXPositioning = 0;
        if ( this.btnPageBack.IsVisible )
        {
            // Widths are chosen so the bottom buttons cover cells 0 to 4: Forward spans from
            // wherever Back ended up to cell 2, so without Back it covers cells 0 and 1.
            toReturn.AddControl( this.btnPageBack, lastXPositioning, MaxNumberOfButtonsInOneColumn, 1 - lastXPositioning, 1, false );
            lastXPositioning = 1;
        }
        if ( this.btnPageForward.IsVisible )
        {
            toReturn.AddControl( this.btnPageForward, lastXPositioning, MaxNumberOfButtonsInOneColumn, 2 - lastXPositioning, 1, false );
            lastXPositioning = 2;
        }

        // Close stretches to cell 3 when Up is visible and to cell 4 when it is not; with no
        // entries, Close receives the final flag instead.
        int nextXPositioning = 3;
        nextXPositioning += this.btnUpLevel.IsVisible ? 0 : 1;

        toReturn.AddControl( this.btnClose, lastXPositioning, MaxNumberOfButtonsInOneColumn, nextXPositioning - lastXPositioning, 1, this.referenceItems.Count == 0 );
        lastXPositioning = nextXPositioning;

        if ( this.btnUpLevel.IsVisible )
        {
            toReturn.AddControl( this.btnUpLevel, lastXPositioning, MaxNumberOfButtonsInOneColumn, 4 - lastXPositioning, 1, false );
            lastXPositioning = 4;
        }

        return toReturn;
    }
}
