/*
 * Shows a side panel describing a world-map region or tile type, visible only alongside the
 * world-map resources window. Each frame PerformPreGUILogic picks the mode: a bare tile type when
 * the dispatch interface highlights a mission that targets one, otherwise the local target region
 * with its debuff, danger level, stationed allies and work schedule. SubclassPreRender gathers
 * that data, stacks labels through the custom-positioning helpers, then sizes the window and
 * places it beside the dispatch interface or the reference menu, shifting that window left when
 * space runs short. GetWorkScheduleStrings feeds the schedule section from a shared static list.
 */
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class RegionActualDetailsAboutTheRegionWindow : CustomPositioningWindow {
    /// <summary>
    /// Single shared instance; the constructor is private, so every caller goes through this field.
    /// </summary>
    public static RegionActualDetailsAboutTheRegionWindow Instance = new RegionActualDetailsAboutTheRegionWindow();
    /// <summary>
    /// Width set before each layout, and restored after layout if the controls come out narrower.
    /// </summary>
    public const int FixedWidth = 350;
    /// <summary>
    /// Reset to None at the start of every PerformPreGUILogic and set only when the dispatch
    /// interface highlights a mission with a target tile type. While it is not None, rendering
    /// shows just the generic tile image, name and description, and the window is placed beside the
    /// dispatch interface.
    /// </summary>
    public WorldMapTileType DisplayingOverrideTypeForDispatchInterface = WorldMapTileType.None;
    /// <summary>
    /// Reused by every GetWorkScheduleStrings call, which clears it first, so a returned list stays
    /// valid only until the next call.
    /// </summary>
    private static readonly List<Pair<DispatchMissionTypeData, string>> tempList_GetWorkScheduleStrings = new List<Pair<DispatchMissionTypeData, string>>();

    #region Constructor

    /// <summary>
    /// Palette-style popup in the pre-GUI popup layer that cannot be dragged or auto-closed;
    /// whether it shows is recomputed every frame by PerformPreGUILogic.
    /// </summary>
    private RegionActualDetailsAboutTheRegionWindow() {
        IsPaletteStyleWindow = true;
        AllowsDragging = false;
        OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.DrawLayer = DrawLayer.PreGUI_Popups;
        CanBeAutoClosed = false;
    }

    #endregion

    protected override void SubclassReinitializeForNewGame() {
        base.SubclassReinitializeForNewGame();
    }

    protected override void SubclassInit() {
        base.SubclassInit();
        
        // SubclassPreRender resets the width to FixedWidth and recomputes the size from its
        // controls each time it draws, so this size is replaced by the first render.
        SetWidth(600);
        SetHeight(400);
    }
    
    /// <summary>
    /// Decides visibility in priority order: hidden whenever the world-map resources window is
    /// hidden; otherwise the dispatch interface is checked first, then the reference menu's
    /// world-map section, and last an NPC being dragged on the map (MovingNPCID other than -1).
    /// </summary>
    public override void PerformPreGUILogic() {
        DisplayingOverrideTypeForDispatchInterface = WorldMapTileType.None;
        //if we're not showing, we're not showing.
        if ( !WorldMapResourcesWindow.Instance.ShouldBeDrawnNextGUIFrame ) {
            ShouldBeDrawnNextGUIFrame = false;
        } else if ( DispatchMissionInterface.Instance.ShouldBeDrawnNextGUIFrame ) {
            // With no highlighted mission, or one whose target is None, the window hides even if
            // the reference menu is also open, because this branch is taken first.
            DispatchMissionTypeData MissionTypeData = DispatchMissionInterface.Instance.GetHighlightedMissionTypeData();
            if ( MissionTypeData != null && MissionTypeData.TargetTileType != WorldMapTileType.None ) {
                ShouldBeDrawnNextGUIFrame = true;
                DisplayingOverrideTypeForDispatchInterface = MissionTypeData.TargetTileType;
            } else
                ShouldBeDrawnNextGUIFrame = false;
        } else if ( ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame &&
                    ReferenceMenu.Instance.Section == ReferenceMenu.ReferenceSection.WorldMap ) {
            ShouldBeDrawnNextGUIFrame = true;
            DisplayingOverrideTypeForDispatchInterface = WorldMapTileType.None;
        } else //check if we should just be showing due to drag
            if ( World.Instance.MovingNPCID != -1 )
            ShouldBeDrawnNextGUIFrame = true;
        else
            ShouldBeDrawnNextGUIFrame = false;        
        // Every frame the window is hidden it is also reset through ReinitializeForNewGame, not
        // only flagged as not drawn.
        if ( !ShouldBeDrawnNextGUIFrame ) ReinitializeForNewGame();
    }

    /// <summary>
    /// Gathers the data for the current mode, lays the controls out top to bottom, then sizes and
    /// places the window; returning false skips drawing.
    /// </summary>
    protected override bool SubclassPreRender() {
        base.SubclassPreRender();
        // Nothing is drawn on a multiplayer server process or while the run status is GameStart.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer || Game.Instance.RunStatus == RunStatus.GameStart)
            return false;

        // Stays null when no ally qualifies, which is how the stationed-allies section is skipped
        // below.
        List<NPCStateDescriptor> AlliesHere = null;

        string toDoHeader = null;
        List<Pair<DispatchMissionTypeData, string>> schedule = null;
        OverlordSpellType debuffType = OverlordSpellType.None;
        int debuffTurnsLeft = 0;
        WorldMapTileTypeData Type;

        // In override mode the allies, schedule and debuff values keep their null or None
        // defaults, so those sections are never drawn.
        if ( DisplayingOverrideTypeForDispatchInterface != WorldMapTileType.None) {
            //completely generic: just the local background image & description
            Type = WorldMapTileTypeData.Lookup[(int)DisplayingOverrideTypeForDispatchInterface];
        } else {
            Region RegionToDisplay = DispatchSpecificNPCInterface.GetLocalTargetRegion();
            // Only a region with an active debuff sets debuffType, and that value alone gates the
            // debuff section below.
            if ( RegionToDisplay.DebuffedByOverlordSpellType != OverlordSpellType.None ) {
                debuffType = RegionToDisplay.DebuffedByOverlordSpellType;
                debuffTurnsLeft = RegionToDisplay.RemainingDebuffTurns;
            }

            Type = DispatchSpecificNPCInterface.GetLocalTargetRegion().TypeData;

            //build person name list
            for ( int i = 0; i < World.Instance.NPCStateDescriptors.Count; i++ ) {
                NPCStateDescriptor Item = World.Instance.NPCStateDescriptors[i];
                if ( Item.AllyData == null ) continue;

                if ( Item.AllyData.SurvivorState != SurvivorState.RecruitedSurvivor )
                    continue;

                if ( Item.AllyData.WorldMapLocation != RegionToDisplay.GetWorldCoordinatesAsZenmevelPoint() )
                    continue;
                
                if ( AlliesHere == null ) AlliesHere = new List<NPCStateDescriptor>();
                AlliesHere.Add( Item );
            }
            
            // Also yields the localization key later used as the schedule section's header.
            schedule = GetWorkScheduleStrings(RegionToDisplay, out toDoHeader);
        }

        //now we have the data; now we draw!
        SetWidth( FixedWidth );

        ZenmevelLabel Label = CustomPositioning_GetNextIconLabel();
        Label.Image = Type.WorldMapImageBasic;
        Label.SetWidth( 148 );
        Label.SetHeight( 88 );
        Label.TextureOffsetY = -20;
        Label.TextureOffsetX = 10;
        Label.ShouldDrawTextEvenWhenImageNotNull = true;
        Label.CenterHorizontally = true;
        Label.CenterVertically = true;
        CustomPositioning_PositionControl( Label, CustomPositioning_Justification.Center );

        // Type name in the handwriting font, centered under the image, followed by a 4-pixel gap
        // and the left-aligned description.
        ZenmevelDoubleBufferedLabel DescLabel = CustomPositioning_GetNextTextLabel();
        DescLabel.Buffer.Add( Type.Name );
        DescLabel.SetFontType( BitmapFontType.CasinoHandwriting, 15 );
        CustomPositioning_SizeTextLabel( DescLabel );          
        CustomPositioning_PositionControl( DescLabel, CustomPositioning_Justification.Center );

        CustomPositioning_SkipHeight( 4 );

        DescLabel = CustomPositioning_GetNextTextLabel();
        DescLabel.Buffer.Add( Type.GetDescription() );
        DescLabel.SetFontType( BitmapFontType.SommetBlackOutline, 14 );
        CustomPositioning_SizeTextLabel( DescLabel );          
        CustomPositioning_PositionControl( DescLabel, CustomPositioning_Justification.Left );
        
        // Perk-token progress, shown only for a region whose type expects at least one token; the
        // format receives the count picked up here and the expected count, e.g. 2 and 5.
        if ( DisplayingOverrideTypeForDispatchInterface == WorldMapTileType.None ) {
            Region RegionToDisplay = DispatchSpecificNPCInterface.GetLocalTargetRegion();
            if ( RegionToDisplay != null ) {
                if ( RegionToDisplay.TypeData.ExpectedNumberOfPerkTokens > 0 ) {
                    CustomPositioning_SkipHeight( 6 );

                    DescLabel = CustomPositioning_GetNextTextLabel();
                    DescLabel.Buffer.Add(
                        string.Format(
                            Language.Current.GetValue( "CollectedPerkTokens" ),
                            RegionToDisplay.PerkTokensPickedUpHere,
                            RegionToDisplay.TypeData.ExpectedNumberOfPerkTokens
                        )
                    );
                    DescLabel.SetFontType( BitmapFontType.SommetBlackOutline, 14 );
                    CustomPositioning_SizeTextLabel( DescLabel );
                    CustomPositioning_PositionControl( DescLabel, CustomPositioning_Justification.Left );

                    CustomPositioning_SkipHeight( 6 );
                }
            }
        }

        if ( DisplayingOverrideTypeForDispatchInterface == WorldMapTileType.None ) {
            Region RegionToDisplay = DispatchSpecificNPCInterface.GetLocalTargetRegion();
            if ( RegionToDisplay != null ) {
                // The wound chance picks a color tag by threshold: 75 and above, 50 to 74, 25 to
                // 49, 1 to 24, and 0 or below each get their own tag. For example 30 takes the
                // third tag. The number and a percent sign follow the tag.
                int CurrentPower = RegionToDisplay.GetBasicShelterRollWoundChance();

                DescLabel = CustomPositioning_GetNextTextLabel();
                
                DescLabel.Buffer.Add( Language.Current.GetValue( "DangerLevelForNPCs" ) );
                DescLabel.Buffer.Add( " " );
                    
                if ( CurrentPower >= 75 )
                    DescLabel.Buffer.Add( "[#fe2626]" );
                else if ( CurrentPower >= 50 )
                    DescLabel.Buffer.Add( "[#ff5b5b]" );
                else if ( CurrentPower >= 25 )
                    DescLabel.Buffer.Add( "[#ff8282]" );
                else if ( CurrentPower > 0 )
                    DescLabel.Buffer.Add( "[#82baff]" );
                else
                    DescLabel.Buffer.Add( "[#368ffc]" );
                
                DescLabel.Buffer.Add( CurrentPower );
                DescLabel.Buffer.Add( "%" );
                
                DescLabel.SetFontType( BitmapFontType.SommetBlackOutline, 14 );
                CustomPositioning_SizeTextLabel( DescLabel );
                CustomPositioning_PositionControl( DescLabel, CustomPositioning_Justification.Left );
            }
        }
        
        // Drawn only when the spell type's region debuff image exists and has finished loading;
        // otherwise the section is left out for that frame with nothing in its place.
        if ( debuffType != OverlordSpellType.None ) {
            OverlordSpellTypeData Type2 = OverlordSpellTypeData.Lookup[(int)debuffType];

            if ( Type2.RegionDebuffAnimator.Image != null && !Type2.RegionDebuffAnimator.Image.CheckIfNeedsToLoad() ) {
                CustomPositioning_SkipHeight( 8 );
                
                // Icon at 40% scale, the debuff name with turns left placed to its right and
                // centered vertically on it, and the description placed beneath.
                Label = CustomPositioning_GetNextIconLabel();
                Label.Image = Type2.RegionDebuffAnimator.Image;
                CustomPositioning_SizeScaledIconLabel( Label, 0.4f );                
                CustomPositioning_PositionControl( Label, CustomPositioning_Justification.Left );
                
                DescLabel = CustomPositioning_GetNextTextLabel();
                DescLabel.Buffer.Add( Type2.RegionDebuffName ).Add(
                    string.Format(
                        Language.Current.GetValue( "DebuffTurnsLeft" ),
                        debuffTurnsLeft )
                );
                DescLabel.SetFontType( BitmapFontType.SommetBlackOutline, 14 );
                CustomPositioning_SizeTextLabel( DescLabel );
                CustomPositioning_PositionControl( DescLabel, CustomPositioning_Justification.LeftJustifiedAgainstLastControlCenterVertically );

                DescLabel = CustomPositioning_GetNextTextLabel();
                DescLabel.Buffer.Add( Type2.RegionDebuffDescription );
                DescLabel.SetFontType( BitmapFontType.SommetBlackOutline, 14 );
                CustomPositioning_SizeTextLabel( DescLabel );
                CustomPositioning_PositionControl( DescLabel, CustomPositioning_Justification.BottomJustifiedAgainstLastControl );
            }
        }
        
        // A header, then for each ally a 40%-scale portrait with the name to its right and the
        // class line and the power-against-class-maximum line stacked beneath the name.
        if ( AlliesHere != null ) {
            CustomPositioning_SkipHeight( 6 );
            DescLabel = CustomPositioning_GetNextTextLabel();
            DescLabel.Buffer.Add( Language.Current.GetValue( "NPCStationedHere" ) );
            DescLabel.SetFontType( BitmapFontType.SommetBlackOutline, 14 );
            CustomPositioning_SizeTextLabel( DescLabel );
            CustomPositioning_PositionControl(
                DescLabel,
                CustomPositioning_Justification.Left );

            for ( int i = 0; i < AlliesHere.Count; i++ ) {
                NPCStateDescriptor ally = AlliesHere[i];

                CustomPositioning_SkipHeight( 8 );
                Label = CustomPositioning_GetNextIconLabel();
                // The portrait comes from the entity's stored portrait index into its type's
                // portrait images.
                Label.Image = ally.Entity.TypeData.ActorSubData.PortraitImages[ally.Entity.CharacterInstanceSubData.PortraitIndex];
                CustomPositioning_SizeScaledIconLabel( Label, 0.4f );
                CustomPositioning_PositionControl( Label, CustomPositioning_Justification.Left );

                DescLabel = CustomPositioning_GetNextTextLabel();
                DescLabel.Buffer.Add( ally.Entity.GetEffectiveEntityName() );
                DescLabel.SetFontType( BitmapFontType.SommetBlackOutline, 13 );
                CustomPositioning_SizeTextLabel( DescLabel );
                CustomPositioning_PositionControl(
                    DescLabel,
                    CustomPositioning_Justification.
                        LeftJustifiedAgainstLastControlAlignVertically );

                NPCClassTypeData ChClass = NPCClassTypeData.Lookup[(int)ally.AllyData.ClassType];

                DescLabel = CustomPositioning_GetNextTextLabel();
                DescLabel.Buffer.Add(
                    string.Format(
                        Language.Current.GetValue( "CharacterStats_Class" ),
                        ChClass.Name ) );
                DescLabel.SetFontType( BitmapFontType.SommetBlackOutline, 13 );
                CustomPositioning_SizeTextLabel( DescLabel );
                CustomPositioning_PositionControl(
                    DescLabel,
                    CustomPositioning_Justification.BottomJustifiedAgainstLastControl );

                DescLabel = CustomPositioning_GetNextTextLabel();
                DescLabel.Buffer.Add(
                    string.Format(
                        Language.Current.GetValue( "CharacterStats_Power" ),
                        ally.AllyData.CurrentPower,
                        ChClass.MaxPower ) );
                DescLabel.SetFontType( BitmapFontType.SommetBlackOutline, 13 );
                CustomPositioning_SizeTextLabel( DescLabel );
                CustomPositioning_PositionControl(
                    DescLabel,
                    CustomPositioning_Justification.BottomJustifiedAgainstLastControl );
            }
        }
        
        if ( schedule != null && schedule.Count > 0 ) {
            CustomPositioning_SkipHeight( 8 );
            DescLabel = CustomPositioning_GetNextTextLabel();
            DescLabel.Buffer.Add( Language.Current.GetValue( toDoHeader ) );
            DescLabel.SetFontType( BitmapFontType.SommetBlackOutline, 14 );
            CustomPositioning_SizeTextLabel( DescLabel );
            CustomPositioning_PositionControl(
                DescLabel,
                CustomPositioning_Justification.Left );

            // Counts turns ahead for each entry: it rises by one after every entry, but a
            // free-action mission first steps it back one so it shares the previous entry's turn.
            // For example Arrive, then a free mission, then another mission give 0, 0 and 1: this
            // turn, this turn, and next turn (GameTurn + 1). A free mission first in the list
            // reaches -1, which is also labelled this turn. Entries without mission data never
            // step back.
            int TurnsFromNow = 0;
            for ( int i = 0; i < schedule.Count; i++ ) {
                Pair<DispatchMissionTypeData, string> Pair = schedule[i];
                if (Pair.LeftItem != null && Pair.LeftItem.GetEffectiveIsFreeAction())
                    TurnsFromNow--;

                string TurnsFromNowText;
                switch (TurnsFromNow){
                    case -1:
                    case 0:
                        TurnsFromNowText = string.Format( Language.Current.GetValue( "WorkScheduleTimingPrefix_ThisTurn" ), World.Instance.GameTurn );
                        break;
                    case 1:
                        TurnsFromNowText = string.Format( Language.Current.GetValue( "WorkScheduleTimingPrefix_NextTurn" ), World.Instance.GameTurn + TurnsFromNow );
                        break;
                    default:
                        TurnsFromNowText = string.Format( Language.Current.GetValue( "WorkScheduleTimingPrefix_FurtherTurns" ), World.Instance.GameTurn + TurnsFromNow );
                        break;
                }

                DescLabel = CustomPositioning_GetNextTextLabel();
                DescLabel.Buffer.Add(TurnsFromNowText);
                DescLabel.SetFontType( BitmapFontType.SommetBlackOutline, 14 );
                CustomPositioning_SizeTextLabel( DescLabel );
                CustomPositioning_PositionControl(
                    DescLabel,
                    CustomPositioning_Justification.Left );

                DescLabel = CustomPositioning_GetNextTextLabel();
                // Entry text to the right of its timing prefix, aligned with it vertically.
                DescLabel.Buffer.Add(Pair.RightItem);
                DescLabel.SetFontType( BitmapFontType.SommetBlackOutline, 14 );
                CustomPositioning_SizeTextLabel( DescLabel );
                CustomPositioning_PositionControl(
                    DescLabel,
                    CustomPositioning_Justification.
                        LeftJustifiedAgainstLastControlAlignVertically );

                TurnsFromNow++;
            }
        }

        // Sizes the window from the controls just placed; a result narrower than FixedWidth is
        // widened back to it.
        SetFromControls(0, 0, true);

        if ( Bounds.width < FixedWidth ) {
            SetWidth( FixedWidth );
        }

        // Centering sets the position, and one of the branches below then replaces its X.
        CenterWindow();

        float ActualOrTargetWindowX, NewHypotheticalX, PotentialOverlap;

        //check for special location overrides
        if ( World.Instance.MovingNPCID != -1 )
            SetX( Mathf.RoundToInt( Game.Instance.ActualWidth - Bounds.width - 10 ) );
        else if ( DisplayingOverrideTypeForDispatchInterface != WorldMapTileType.None ) {
            // Needs room for its own width plus 100 right of the dispatch interface. Example: on a
            // 1920-wide screen with the interface ending at 1600 the room is 320; a 350-wide
            // window needs 450, so the interface moves 130 left (xMax 1470) and this window goes
            // 30 past it, at 1500.
            ActualOrTargetWindowX = Game.Instance.ActualWidth - DispatchMissionInterface.Instance.Bounds.xMax;
            NewHypotheticalX = Bounds.width + 100;
            PotentialOverlap = (ActualOrTargetWindowX - NewHypotheticalX);
            if ( PotentialOverlap < 0 ) //pushed if necessary, but no expandy
            {
                DispatchMissionInterface.Instance.SetX( Mathf.RoundToInt( DispatchMissionInterface.Instance.Bounds.x + PotentialOverlap ) );
            }

            SetX( Mathf.RoundToInt( DispatchMissionInterface.Instance.Bounds.xMax + 30 ) );
        } else {
            // Same placement against the reference menu, used when there is neither a drag nor a
            // dispatch override.
            ActualOrTargetWindowX = Game.Instance.ActualWidth - ReferenceMenu.Instance.Bounds.xMax;
            NewHypotheticalX = Bounds.width + 100;
            PotentialOverlap = (ActualOrTargetWindowX - NewHypotheticalX);
            if ( PotentialOverlap < 0 ) //pushed if necessary, but no expandy
            {
                ReferenceMenu.Instance.SetX( Mathf.RoundToInt( ReferenceMenu.Instance.Bounds.x + PotentialOverlap ) );
            }

            SetX( Mathf.RoundToInt( ReferenceMenu.Instance.Bounds.xMax + 30 ) );
        }

        return true;
    }
    
    /// <summary>
    /// Picks the preamble key and a leading line: no NPC or no ally data gives an Arrive line, an
    /// NPC that has already acted gives a Rest line, and otherwise there is no leading line.
    /// Leading lines carry no mission data.
    /// </summary>
    private List<Pair<DispatchMissionTypeData, string>> GetWorkScheduleStrings(Region RegionToProcess, out string PreambleLocaKey) {
        tempList_GetWorkScheduleStrings.Clear();

        NPCStateDescriptor Local = RegionToProcess.GetNPCHereOrNull();
        if (Local == null || Local.AllyData == null) {
            PreambleLocaKey = "WorkSchedulePreamble_NoNPCPresent";
            tempList_GetWorkScheduleStrings.Add(Pair< DispatchMissionTypeData, string>.Create(null, Language.Current.GetValue( "WorkSchedule_Arrive" )));
        } else if (Local.AllyData.HasActedThisTurn) {
            PreambleLocaKey = "WorkSchedulePreamble_NPCHasActed";
            tempList_GetWorkScheduleStrings.Add(Pair< DispatchMissionTypeData, string>.Create(null, Language.Current.GetValue( "WorkSchedule_Rest" )));
        } else {
            PreambleLocaKey = "WorkSchedulePreamble_Normal";
        }

        // Implicitly performed mission types are visited in priority order, so the schedule lists
        // them in that order.
        for (int i = 0; i < DispatchMissionTypeData.ImplicitlyPerformedMissionTypesByPriority.Length; i++) {
            DispatchMissionType MissionType = DispatchMissionTypeData.ImplicitlyPerformedMissionTypesByPriority[i];
            DispatchMissionTypeData Type = DispatchMissionTypeData.Lookup[(int)MissionType];

            bool UsableResult;
            int TurnsRemaining;
            // Only a mission whose eligibility check returns Unknown is listed, with button text
            // built from the TurnsRemaining that check reports; any other result skips it.
            if (Type.GetIsEligibleToExecute(null, false, RegionToProcess, null, out UsableResult, out TurnsRemaining, null) != AbilityUseResultType.Unknown)
                continue;
            
            tempList_GetWorkScheduleStrings.Add(Pair<DispatchMissionTypeData, string>.Create(Type, Type.GetTextForDispatchMissionInterfaceButton(true, TurnsRemaining)));
        }

        // An empty list, possible only in the normal case with no listed missions, gets a single
        // Idle line.
        if (tempList_GetWorkScheduleStrings.Count == 0)
            tempList_GetWorkScheduleStrings.Add(Pair<DispatchMissionTypeData, string>.Create(null, Language.Current.GetValue( "WorkSchedule_Idle" )));
        
        return tempList_GetWorkScheduleStrings;
    }
    
    /// <summary>
    /// Cancel is consumed, except while an NPC is being dragged, when returning false passes it on;
    /// every other bind passes through.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind) {
        switch (Bind) {
            case KeyBind.Cancel:
                if (World.Instance.MovingNPCID != -1)
                    return false;
                
                return true;
            default:
                return false;
        }
    }
}
