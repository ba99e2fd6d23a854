/*
 * Developer and cheat panel whose dropdown and buttons each build a QueuedAbilityUse and hand it
 * to Game.Instance.QueueAbilityUse instead of changing game state directly. SubclassInit creates
 * every control with its own delegate. It keeps references to the advance-turn and world-level
 * buttons so that SubclassPreRender can rewrite their captions every frame. Show opens the panel
 * only outside the game-start phase and only in developer mode or when cheats are enabled, and it
 * sets the class dropdown back to the local player's current class; Close only hides the panel. A
 * few extra buttons that act locally (image reload, test cutscene, achievements) are added only
 * when developer mode is on at the time SubclassInit runs.
 */
using System;
using UnityEngine;

public class DeveloperHijinksWindow : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance, built when the type is initialized; the constructor is private, so
    /// callers always go through this field.
    /// </summary>
    public static DeveloperHijinksWindow Instance = new DeveloperHijinksWindow();

    /// <summary>
    /// Kept as a field, unlike most buttons, because SubclassPreRender replaces its caption every
    /// frame with the current turn number.
    /// </summary>
    private ZenmevelButton btnAdvanceTurn;
    /// <summary>
    /// Kept for the same reason as btnAdvanceTurn; its caption is replaced every frame with the
    /// world level.
    /// </summary>
    private ZenmevelButton btnIncreaseWorldLevel;

    //making this null is fine, due to this being a singleton class
    private ZenmevelSingleSelectDropdown<MageClassTypeData> classSelect = null;

    private DeveloperHijinksWindow()
    {
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        IsPaletteStyleWindow = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    /// <summary>
    /// Builds all controls in the order they appear, each 250 by 26. Every action button only
    /// queues an ability; none of them changes world state here.
    /// </summary>
    protected override void SubclassInit()
    {
        #region Mage Class Dropdown and Buttons
        //Gets relevant update info (such as class names) from mage class lookups
        classSelect = this.AddSingleSelect<MageClassTypeData>(
            250, 26, MageClassTypeData.Lookup,
            delegate (MageClassTypeData Item) //OnChange
            {
                // A null item, the None and Length entries and the class the player already has
                // are all ignored. Setting the dropdown to the present class, as SubclassInit and
                // Show do, therefore queues nothing even if that fires OnChange.
                if (Item != null &&
                    Item.Type != MageClassType.None &&
                    Item.Type != MageClassType.Length &&
                    Item.Type != Game.Instance.LocalPlayerAccount.MageClass.Type)
                {
                    //Important: when they select a different mage class via dev hijinks, change THEIR mage class
                    QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
                                                                            Ability.Create(AbilityType.ChangeMageClass));
                    // The chosen class is sent as its enum value in Magnitude, so a class whose
                    // Type is 3 is sent as 3.
                    abilityUse.Magnitude = (int)Item.Type;

                    Game.Instance.QueueAbilityUse(abilityUse);
                }
            },
            delegate (MageClassTypeData Item) //OnFormat
            {
                // Null and None both show the placeholder text; every other entry shows "Class: "
                // followed by its Name.
                if (Item == null || Item.Type == MageClassType.None)
                {
                    return "(None, does nothing)";
                }
                return "Class: " + Item.Name;
            }
        );

        //Select the local player's current mage class
        classSelect.SetSelectedItem(Game.Instance.LocalPlayerAccount.MageClass);

        this.AddButton(250, 26, "Unlock Next Mage Class Tier", delegate
        {
            // World-wide actions like this one pass -1 as the entity key, while the actions
            // further down that act on the player's character pass its PrimaryKeyID.
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(-1, Ability.Create(AbilityType.UnlockNewMageClassTier));
            // Asks for the tier one above the highest the world already offers: with
            // HighestAvailableMageClassTier at 2, the ability carries 3.
            abilityUse.Magnitude = World.Instance.HighestAvailableMageClassTier + 1;

            Game.Instance.QueueAbilityUse(abilityUse);
        });
        #endregion

        this.AddButton(250, 26, "Unlock New Perk", delegate
        {
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(-1, Ability.Create(AbilityType.UnlockNewPerk));
            Game.Instance.QueueAbilityUse(abilityUse);
        });

        this.AddButton(250, 26, "Unlock New Feat", delegate
        {
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(-1, Ability.Create(AbilityType.UnlockNewFeat));
            Game.Instance.QueueAbilityUse(abilityUse);
        });

        btnIncreaseWorldLevel = this.AddButton(250, 26, "Increase World Level", delegate
        {
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(-1, Ability.Create(AbilityType.IncreaseWorldLevel));
            Game.Instance.QueueAbilityUse(abilityUse);
        });

        this.AddButton(250, 26, "Purify Region (Use On World Map)", delegate
        {
            // Inside a chunk the region comes from that chunk. On the world map, where
            // CurrentChunk is null, it is looked up from the character's world map position. If
            // neither gives a region, nothing is queued.
            GameEntity playerCharacter = Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity;
            Region regionToPurify = null;
            if (playerCharacter.CurrentChunk != null)
                regionToPurify = playerCharacter.CurrentChunk.Region;
            else
                regionToPurify = World.Instance.FindRegionAtWorldMapLocationInWorldMapCoordinates(playerCharacter.PlayerCharacterInstanceSubData.WorldMapLocationSim);

            if (regionToPurify != null)
            {
                QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(-1, Ability.Create(AbilityType.PurifyRegion));
                abilityUse.TargetRegionID = regionToPurify.RegionPrimaryKeyID;
                Game.Instance.QueueAbilityUse(abilityUse);
            }
        });

        this.btnAdvanceTurn = AddButton(250, 26, "Advance Turn", delegate
        {
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(-1, Ability.Create(AbilityType.AdvanceTurnRaw));

            Game.Instance.QueueAbilityUse(abilityUse);
        });

        this.AddButton(250, 26, "Get Random Equipment", delegate
        {
            // Equipment generation needs the character to be inside a chunk, so the button does
            // nothing while CurrentChunk is null.
            if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk == null)
            {
                return; //disable on world map
            }

            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.GenerateAndEquipEquipment));
            abilityUse.Magnitude = Configuration.PermanentRandom.Next(); // intentionally unseeded version -- don't allow exploiters to reroll items!

            Game.Instance.QueueAbilityUse(abilityUse);
        });

        this.AddButton(250, 26, "Smash Oblivion Crystal", delegate
        {
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(-1, Ability.Create(AbilityType.SmashOblivionCrystal));
            
            Game.Instance.QueueAbilityUse(abilityUse);
        });

        this.AddButton(250, 26, "Smash A Stratospheric Citadel", delegate
        {
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(-1, Ability.Create(AbilityType.DevOnly_SmashStratosphericCitadel));

            Game.Instance.QueueAbilityUse(abilityUse);
        });

        this.AddButton(250, 26, "Jump To Last Chunk In Current Dungeon", delegate
        {
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
                                                                  Ability.Create(AbilityType.DevOnly_JumpToLastChunkInCurrentDungeon));

            Game.Instance.QueueAbilityUse(abilityUse);
        });

        this.AddButton(250, 26, "Murder All Bosses In Chunk", delegate
        {
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
                                                                  Ability.Create(AbilityType.DevOnly_MurderAllBossesPresent));

            Game.Instance.QueueAbilityUse(abilityUse);
        });

        this.AddButton(250, 26, "Smite Non-Overlord World Map Monsters", delegate
        {
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
                                                                  Ability.Create(AbilityType.DevOnly_KillAllWorldMapMonsters));

            Game.Instance.QueueAbilityUse(abilityUse);
        });

        this.AddButton(250, 26, "Add New Resistance Member", delegate
        {
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
                                                                  Ability.Create(AbilityType.DevOnly_AddFreeSurvivor));

            Game.Instance.QueueAbilityUse(abilityUse);
        });

        this.AddButton(250, 26, "Fully Heal All Survivors", delegate
        {
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
                                                                  Ability.Create(AbilityType.DevOnly_FullyHealAllSurvivors));

            Game.Instance.QueueAbilityUse(abilityUse);
        });

        this.AddButton(250, 26, "Free Mass-Purify Amp Pulse", delegate
        {
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
                                                                  Ability.Create(AbilityType.DevOnly_FreeMassPurify));

            Game.Instance.QueueAbilityUse(abilityUse);

        });

        // Buttons in this block exist only if developer mode was on when SubclassInit ran;
        // enabling cheats alone does not add them.
        if (Game.Instance.IsDeveloperMode)
        {
            this.AddButton(250, 26, "Reload LayerBases Images", delegate
            {
                //mostly useful for rapid iteration on art designing the owner lines
                for(int i=0;i<TileLayerTypeData.Lookup.Length;i++)
                {
                    // Walks every TileLayerTypeData slot, skips null entries and calls
                    // UnloadAllImages(true) on the rest, then posts a yellow local message.
                    TileLayerTypeData data = TileLayerTypeData.Lookup[i];
                    if(data != null)
                        data.UnloadAllImages(true);
                }

                ZenmevelGUIManager.Instance.AddLocalMessage("Reloaded LayerBases Images", ColorMath.Yellow);
            });

            this.AddButton(250, 26, "Dev Test Cutscene", delegate
            {
                // Hides this panel before the test cutscene starts.
                this.ShouldBeDrawnNextGUIFrame = false;
                Cutscene.StartTestCutscene();
            });

            this.AddButton(250, 26, "Unlock One Achievement", delegate
            {
                // Steps through achievement values from UnusedDoNotRecycle1 up to but not
                // including Length. It marks the first one that is not yet complete and returns,
                // so each press completes exactly one achievement; once all are complete, a press
                // does nothing.
                for (AchievementType achievementToAttempt = AchievementType.UnusedDoNotRecycle1; (int)achievementToAttempt < (int)AchievementType.Length; achievementToAttempt = (AchievementType)((int)achievementToAttempt + 1))
                {
                    if (!Achievement.GetIsAlreadyComplete(achievementToAttempt))
                    {
                        Achievement.ImmediatelyMarkComplete(achievementToAttempt);
                        return;
                    }
                }
            });
        }
        

        this.SetFromControls();
        // Once every control has been added, the window is placed at 7, 7.
        this.SetX(7); this.SetY(7);
    }

    protected override bool SubclassPreRender()
    {
        // Captions are rebuilt each frame from world state, for example "Turn 12" and "Lvl 4", so
        // they follow changes made by the queued abilities.
        btnAdvanceTurn.SetText("Turn " + World.Instance.GameTurn);
        btnIncreaseWorldLevel.SetText("Lvl " + World.Instance.WorldLevel);
        return base.SubclassPreRender();
    }

    public void Show()
    {
        // Nothing happens during the game-start phase, or when neither developer mode nor the
        // world's cheats are on.
        if (Game.Instance.RunStatus == RunStatus.GameStart) return;
        if (!Game.Instance.IsDeveloperMode && !World.Instance.CheatsAreCurrentlyEnabled) return;


        ShouldBeDrawnNextGUIFrame = true;

        // Resets the dropdown to the player's current class each time the panel opens, since the
        // class may have changed after init; classSelect stays null until SubclassInit has run.
        if (classSelect != null)
            classSelect.SetSelectedItem(Game.Instance.LocalPlayerAccount.MageClass);
    }

    public void Close()
    {
        // Only hides the panel; the controls and the dropdown selection are left as they are.
        ShouldBeDrawnNextGUIFrame = false;
    }
}
