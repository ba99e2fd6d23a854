/*
 * Shows a small popup pinned to the bottom-left of the world map that describes the region under
 * the local player's character. It lists the region name, then either an NPC-move confirmation
 * prompt or the turn, difficulty and shelter-wound text, then the region's map image, a row of
 * icons for things found there, and perk-token progress. PerformPreGUILogic decides each frame
 * whether the popup should show, and it clears the shared working lists while hidden.
 * SubclassPreRender lays controls out in order through the CustomPositioning helpers, then resizes
 * the window and anchors it to the screen corner. GetRegionDetailWindowEntriesFor fills one static
 * list that it clears and reuses on every call.
 */
using ExcelLibrary.SpreadSheet;
using System.Collections.Generic;

public class RegionDetailWindow : CustomPositioningWindow
{
    /// <summary>
    /// Minimum width in pixels. It is applied after init and twice per pre-render: once before
    /// layout, and again after SetFromControls has shrunk the window to fit its controls.
    /// </summary>
    private const int DESIRED_MINIMUM_WIDTH = 200;

    /// <summary>
    /// Single shared instance; the constructor is private, so this is the only way to reach the
    /// window.
    /// </summary>
    public static RegionDetailWindow Instance = new RegionDetailWindow();
    private ZenmevelCharacterDoubleBuffer tooltipBuffer = new ZenmevelCharacterDoubleBuffer();

    /// <summary>
    /// Fixed style for the popup: a palette window that can't be dragged or auto-closed, drawn on
    /// the lowest world-map popup layer.
    /// </summary>
    private RegionDetailWindow()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.CanBeAutoClosed = false;
    }

    /// <summary>
    /// The working lists are static, so clearing them here also empties any list a caller got from
    /// GetRegionDetailWindowEntriesFor.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        base.SubclassReinitializeForNewGame();
        workingGameEntityTypeCounts.Clear();
        workingRegionDetailWindowEntryList.Clear();
    }

    protected override void SubclassInit()
    {
        base.SubclassInit();
        // Sizes the window to its controls first, so the minimum-width check below compares
        // against the real laid-out width.
        this.SetFromControls();
        if (this.Bounds.width < DESIRED_MINIMUM_WIDTH)
            this.SetWidth(DESIRED_MINIMUM_WIDTH);
    }

    /// <summary>
    /// The checks run in order and the first one that matches hides the window; it is shown only
    /// when none of them match.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
        {
            this.ShouldBeDrawnNextGUIFrame = false; //doesn't logically apply
        }
        else if (Game.Instance.RunStatus == RunStatus.GameStart)
        {
            this.ShouldBeDrawnNextGUIFrame = false; //doesn't logically apply
        }
        else if (ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow())
        {
            this.ShouldBeDrawnNextGUIFrame = false; //we want to hide the info window if we're in any window that would also suppress the gamehud
        }
        else if (ChangeUsernamePopup.Instance.ShouldBeDrawnNextGUIFrame)
        {
            this.ShouldBeDrawnNextGUIFrame = false; //don't draw it over the change username popup
        }
        else if (Game.Instance.LocalPlayerAccount == null)
        {
            //make sure we're a real player
            this.ShouldBeDrawnNextGUIFrame = false;
        }
        else if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null)
        {
            //make sure we're a real player, though I think this is fully covered by the above
            this.ShouldBeDrawnNextGUIFrame = false;
        }
        else if (!Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly)
        {
            //make sure we're on the world map - these numbers are all invalid if we're not
            this.ShouldBeDrawnNextGUIFrame = false;
        }
        else if (EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame)
        {
            //don't show if we're escaping or a window is covering us
            this.ShouldBeDrawnNextGUIFrame = false;
        }
        else
        {
            this.ShouldBeDrawnNextGUIFrame = true;
        }
        // A hidden window reinitializes on every frame it stays hidden, which clears the static
        // working lists.
        if (!this.ShouldBeDrawnNextGUIFrame)
            ReinitializeForNewGame();
    }

    /// <summary>
    /// Returns false, drawing nothing, when there is no local player or controlled entity.
    /// Otherwise it looks up the region at the character's sim world-map location, builds the
    /// layout and returns true.
    /// </summary>
    protected override bool SubclassPreRender()
    {
        base.SubclassPreRender();
        if (Game.Instance.LocalPlayerAccount == null
            || Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null)
            return false; //shouldn't get here in this case, but play it safe
        Region region = null;
        GameEntity playerEntity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
        region = World.Instance.FindRegionAtWorldMapLocationOnlyAfterGenerated(playerEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim);

        if (this.Bounds.width < DESIRED_MINIMUM_WIDTH)
            this.SetWidth(DESIRED_MINIMUM_WIDTH);

        if (region == null)
        {
            //this is most commonly the case when showing mission booth
            //they ... shouldn't have anything to put up here
        }
        else
        {
            // A 1-pixel-wide label placed with Left justification starts a fresh line, and the
            // following controls justify against it.
            ZenmevelDoubleBufferedLabel label = CustomPositioning_GetNextTextLabel();
            label.SetWidth(1);
            CustomPositioning_PositionControl(label, CustomPositioning_Justification.Left);

            //we want to snag this now because it's compressed
            float topYValue = label.childBounds.y;
            float maxWidth = label.childBounds.xMax;

            label = CustomPositioning_GetNextTextLabel();
            label.Buffer.Add(region.RegionName);
            label.SetFontType(BitmapFontType.CasinoHandwriting, 17);
            CustomPositioning_SizeTextLabel(label);
            CustomPositioning_PositionControl(label, CustomPositioning_Justification.LeftJustifiedAgainstLastControlAlignVertically);

            int basicShelterRoll = region.GetBasicShelterRollWoundChance();

            // A MovingNPCID other than -1 means an NPC move order is pending, so the
            // confirm/cancel prompt replaces the usual instructions.
            if (World.Instance.MovingNPCID != -1)
            {
                label = CustomPositioning_GetNextTextLabel();
                string validationText = World.Instance.GetErrorLocaKeyPreventingConfirmationOfNPCMoveOrder(region);
                string confirmStr;
                // An empty validation key means the move is allowed and the standard prompt is
                // used. Otherwise the error key itself is looked up. Either text is formatted with
                // the Confirm binding as {0} and the Cancel binding as {1}.
                if (validationText != "")
                    confirmStr = validationText;
                else
                    confirmStr = "MovingNPC_ConfirmOrCancelMessage";
                label.Buffer.Add(string.Format(Language.Current.GetValue(confirmStr),
                    //need to do these separatetly because of the [spansHere] that is used, which shouldn't be localized
                    Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Confirm),
                    Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Cancel)));
                label.SetFontType(BitmapFontType.SommetBlackOutlineForParagraphs, 13);
                CustomPositioning_SizeTextLabel(label);
                CustomPositioning_PositionControl(label, CustomPositioning_Justification.BottomJustifiedAgainstLastControl, 0, 10);
                if (maxWidth < label.childBounds.xMax)
                    maxWidth = label.childBounds.xMax;
            }
            else
            {
                label = CustomPositioning_GetNextTextLabel();

                playerEntity = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
                // Format arguments: {0} is the Confirm binding, {1} the world turn, {2} the
                // difficulty percent, {3} the basic shelter wound chance. For example, a scaling
                // factor of 1.25 times a displayed multiplier of 0.8 gives 1.0, which times 100
                // rounds to 100.
                label.Buffer.Add(string.Format(Language.Current.GetValue("WorldMapHUD_TooltipInstructions"),
                    Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Confirm),
                    World.Instance.GameTurn,
                    UnityEngine.Mathf.RoundToInt(World.Instance.GetWorldTurnScalingFactorForEnemyStrength(region, false) *
                    region.TypeData.RegionTypeData.DisplayedRegionDifficultyMultiplier * 100f),
                    basicShelterRoll
                    ));
                label.SetFontType(BitmapFontType.SommetBlackOutlineForParagraphs, 13);
                CustomPositioning_SizeTextLabel(label);
                CustomPositioning_PositionControl(label, CustomPositioning_Justification.BottomJustifiedAgainstLastControl, 0, 10);
                if (maxWidth < label.childBounds.xMax)
                    maxWidth = label.childBounds.xMax;
            }

            // Shows the region type's basic world-map image at 148x64, with its text still drawn
            // and the texture nudged by the offsets.
            ZenmevelLabel iconLbl = this.CustomPositioning_GetNextIconLabel();

            iconLbl.Image = region.TypeData.WorldMapImageBasic;
            iconLbl.SetWidth(148);
            iconLbl.SetHeight(64);
            iconLbl.TextureOffsetY = -24;
            iconLbl.TextureOffsetX = 10;
            iconLbl.ShouldDrawTextEvenWhenImageNotNull = true;
            iconLbl.CenterHorizontally = true;
            iconLbl.CenterVertically = true;
            CustomPositioning_PositionControl(iconLbl, CustomPositioning_Justification.LeftJustifiedAgainstLastControlCenterVertically);

            // Passes -1 and a four-space separator. The list that comes back is the shared static
            // working list, so it is read completely here before anything else calls the builder.
            List<RegionDetailWindowEntry> entries = RegionDetailWindow.GetRegionDetailWindowEntriesFor(region, -1, "    ");

            for (int i = 0; i < entries.Count; i++)
            {
                RegionDetailWindowEntry entry = entries[i];

                // Entries with no icon, or whose icon still needs loading or has no texture yet,
                // are left out of this layout.
                if (entry.Icon == null || entry.Icon.CheckIfNeedsToLoad())
                    continue;

                UnityEngine.Texture2D curTexture = entry.Icon.GetTexture();
                if (curTexture == null)
                    continue;
                iconLbl = this.CustomPositioning_GetNextIconLabel();

                iconLbl.Image = entry.Icon;
                iconLbl.CenterVertically = true;
                iconLbl.CenterHorizontally = true;
                iconLbl.SetText(entry.Name, BitmapFontType.SommetBlackOutline, 13);
                iconLbl.TextureOffsetY = -28;
                iconLbl.ShouldDrawTextEvenWhenImageNotNull = true;
                this.CustomPositioning_SizeTextLabel(iconLbl);
                // Grows the icon label to fit its content but never shrinks it below the size it
                // already has.
                this.CustomPositioning_SizeIconLabelOnlyIfIncreasing(iconLbl);
                this.CustomPositioning_PositionControl(iconLbl, CustomPositioning_Justification.LeftJustifiedAgainstLastControlCenterVertically);
            }
        }
        //END if
        if ( region != null && region.TypeData.ExpectedNumberOfPerkTokens > 0)
        {
            ZenmevelDoubleBufferedLabel label = this.CustomPositioning_GetNextTextLabel();
            label.Buffer.Add(string.Format(Language.Current.GetValue("CollectedPerkTokens"), region.PerkTokensPickedUpHere, region.TypeData.ExpectedNumberOfPerkTokens));
            label.SetFontType(BitmapFontType.SommetBlackOutlineForParagraphs, 13);
            this.CustomPositioning_SizeTextLabel(label);
            this.CustomPositioning_PositionControl(label, CustomPositioning_Justification.Left);
        }
        // Shrinks the window to its controls, enforces the minimum width, then anchors it 7 pixels
        // from the left and bottom. For example, on a 1080-pixel-high screen a 200-pixel-high
        // window sits at y = 1080 - 200 - 7 = 873.
        this.SetFromControls(0, 0, true);
        if (this.Bounds.width < DESIRED_MINIMUM_WIDTH)
            this.SetWidth(DESIRED_MINIMUM_WIDTH);
        this.SetPosition(7f, Game.Instance.ActualHeight - this.Bounds.height - 7f);
        return true;
    }

    /// <summary>
    /// Static working lists shared by every caller; both are cleared on reinitialization.
    /// </summary>
    private static List<Pair<GameEntity, int>> workingGameEntityTypeCounts = new List<Pair<GameEntity, int>>();
    private static List<RegionDetailWindowEntry> workingRegionDetailWindowEntryList = new List<RegionDetailWindowEntry>();

    /// <summary>
    /// Builds the entries in a fixed order: unrecruited survivor, world-map monster, overlord or
    /// elder token, graves, environmental threat, then other players (multiplayer client only).
    /// Every kind except the monster is dropped when its icon is null. It returns the shared static
    /// list, which the next call clears.
    /// </summary>
    public static List<RegionDetailWindowEntry> GetRegionDetailWindowEntriesFor( Region RegionToCheck, int overrideShowMissionID, string MissionExpirationSeperator )
    {
        List<RegionDetailWindowEntry> toReturn = RegionDetailWindow.workingRegionDetailWindowEntryList;
        toReturn.Clear();

        RegionDetailWindowEntry doubleBuffer;
        // None means the region has no survivor to rescue. Otherwise the enum value, cast to int,
        // indexes the class lookup table.
        if (RegionToCheck.HasUnrecruitedSurvivor != NPCClassType.None)
        {
            NPCClassTypeData data = NPCClassTypeData.Lookup[(int)RegionToCheck.HasUnrecruitedSurvivor];
            doubleBuffer = RegionDetailWindowEntry.Create();
            doubleBuffer.Icon = data.UnrecruitedImage;
            if (doubleBuffer.Icon != null)
            {
                doubleBuffer.Name = Language.Current.GetValue("RescuableNPC_Name");
                doubleBuffer.Description = Language.Current.GetValue("RescuableNPC_Description");
                toReturn.Add(doubleBuffer);
            }
        }

        WorldMapMonster monster = RegionToCheck.GetWorldMapMonsterHereOrNull();
        IGameImage ignore;
        if (monster != null)
        {
            doubleBuffer = RegionDetailWindowEntry.Create();
            // The extra image returned through the out parameter is not needed here.
            doubleBuffer.Icon = monster.GetCurrentImageForWorldMap(out ignore);
            // The name is formatted with the monster type's name as {0} and its movement rate as
            // {1}.
            doubleBuffer.Name = string.Format(Language.Current.GetValue("WorldMapMonster_Moves"), monster.TypeData.Name, monster.TypeData.MovementRate);
            doubleBuffer.Description = monster.TypeData.Description;
            toReturn.Add(doubleBuffer);
        }


        // A token is listed only until Demonaica has been killed. Once the Oblivion Crystal has
        // been smashed, the elder token takes the overlord token's place.
        if (RegionToCheck.HasOverlordToken
            && !World.Instance.HasDemonaicaBeenKilled)
        {
            if (World.Instance.HasOblivionCrystalBeenSmashed)
            {
                doubleBuffer = RegionDetailWindowEntry.Create();
                doubleBuffer.Icon = Game.animElderToken.Image;
                if (doubleBuffer.Icon != null)
                {
                    doubleBuffer.Name = Language.Current.GetValue("ElderToken_Name");
                    doubleBuffer.Description = Language.Current.GetValue("ElderToken_Description");
                    toReturn.Add(doubleBuffer);
                }
            }
            else
            {
                doubleBuffer = RegionDetailWindowEntry.Create();
                doubleBuffer.Icon = Game.animOverlordToken.Image;
                if (doubleBuffer.Icon != null)
                {
                    doubleBuffer.Name = Language.Current.GetValue("OverlordToken_Name");
                    doubleBuffer.Description = Language.Current.GetValue("OverlordToken_Description");
                    toReturn.Add(doubleBuffer);
                }
            }
        }

        if (RegionToCheck.NPCsKilledHere.Count > 0)
        {
            doubleBuffer = RegionDetailWindowEntry.Create();
            doubleBuffer.Icon = Game.imgNPCGrave;
            if (doubleBuffer.Icon != null)
            {
                // Two or more deaths use the plural text with the count filled in; exactly one
                // uses the singular text.
                if (RegionToCheck.NPCsKilledHere.Count > 1)
                {
                    doubleBuffer.Name = string.Format(Language.Current.GetValue("NPCMultipleGraves_Name"), RegionToCheck.NPCsKilledHere.Count);
                    doubleBuffer.Description = Language.Current.GetValue("NPCMultipleGraves_Description");
                }
                else
                {
                    doubleBuffer.Name = Language.Current.GetValue("NPCSingleGrave_Name");
                    doubleBuffer.Description = Language.Current.GetValue("NPCSingleGrave_Description");
                }
                toReturn.Add(doubleBuffer);
            }
        }

        MacrogameEnvironmentalThreat macrogameEnvironmentalThreat = RegionToCheck.GetMacrogameEnvironmentalThreatBasedHere();
        if (macrogameEnvironmentalThreat != null)
        {
            doubleBuffer = RegionDetailWindowEntry.Create();
            doubleBuffer.Icon = macrogameEnvironmentalThreat.TypeData.WorldMapIcon;

            if (doubleBuffer.Icon != null)
            {
                doubleBuffer.Name = macrogameEnvironmentalThreat.TypeData.Name;
                doubleBuffer.Description = macrogameEnvironmentalThreat.TypeData.Description;
                toReturn.Add(doubleBuffer);
            }
        }

        // On a multiplayer client, every other active account whose character's sim coordinates
        // exactly match this region is listed by its display name, using the Soldier class's
        // unrecruited image. The local player is skipped by primary key.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
        {
            //let's see if there's another player here
            for( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
            {
                PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                if (!account.ServerSaysThisPlayerAccountIsActiveNonSim)
                    continue;
                if (account.PlayerPrimaryKeyID == Game.Instance.LocalPlayerAccount.PlayerPrimaryKeyID)
                    continue; //that's us

                GameEntity otherGuy = account.CurrentlyControlledEntity;
                if (otherGuy == null)
                    continue;
                if (otherGuy.PlayerCharacterInstanceSubData == null)
                    continue;

                //we compare the sim-ups directly, because none of this is valid for scrying
                if (otherGuy.PlayerCharacterInstanceSubData.WorldMapLocationSim.X != RegionToCheck.WorldMapCoordinateX)
                    continue;
                if (otherGuy.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y != RegionToCheck.WorldMapCoordinateY)
                    continue;

                //well, they're here then
                doubleBuffer = RegionDetailWindowEntry.Create();
                doubleBuffer.Icon = NPCClassTypeData.Lookup[(int)NPCClassType.Soldier].UnrecruitedImage;

                if (doubleBuffer.Icon != null)
                {
                    doubleBuffer.Name = account.GetNameForShowingToOtherPlayers();
                    doubleBuffer.Description = Language.Current.GetValue("AnotherPlayer");
                    toReturn.Add(doubleBuffer);
                }
            }
        }

        return toReturn;
    }

    /// <summary>
    /// Returns false for every binding, so this window never consumes a key press.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        return false;
    }

}
