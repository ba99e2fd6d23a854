/*
 * Runs the single character-selection window: four portrait buttons, each above a column of stat
 * labels, and a top row with a time-period filter, a gender filter and a reroll button. A filter
 * change or a reroll queues a StartNewCharacterSelection ability use with the saved filters and
 * sets IsWaitingOnChoicesFromServer. The code here only reads and clears AvailableEntities; on
 * every render frame it turns that list into portraits, label text and background panels. Clicking
 * a slot opens the rename window for that entity. ActuallySendPickCharacterMessage queues
 * SelectNewCharacter and hides this window. SubclassInit must run before showing or rendering,
 * because those steps use the controls it creates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PickNewCharacterMenu : AbstractZenmevelWindow
{
    //singleton pattern
    public static PickNewCharacterMenu Instance = new PickNewCharacterMenu();
    //these settings are magic numbers just used for this window, nothing else
    private const int ENTITY_BUTTON_SIDE_LENGTH = 155;
    /// <summary>
    /// Width of each slot's label column, passed to AddEntityDescriptionLabelSet.
    /// </summary>
    private const int ENTITY_LABEL_SIDE_LENGTH = 200;
    /// <summary>
    /// Width and height limit used to size the minor-stats text within a label column.
    /// </summary>
    private const int ENTITY_LABEL_INNER_LENGTH = 185;


    /// <summary>
    /// Candidate characters, where entry i drives button i and label set i; only the first four are
    /// used, because there are four slots.
    /// </summary>
    public List<GameEntity> AvailableEntities = new List<GameEntity>();
    /// <summary>
    /// Set when a reroll request is queued; while it is true, DoReroll returns at once.
    /// </summary>
    public bool IsWaitingOnChoicesFromServer = false;
    /// <summary>
    /// Set once a pick is sent; it counts toward
    /// GetShouldDisallowFurtherRequestsToStartSelectionOfNewCharacter.
    /// </summary>
    public bool IsWaitingOnResultOfChoiceFromServer = false;

    PickNewCharacterMenu()
    {
        this.AllowsDragging = false;
        this.ShouldDrawUnderlyingBox = false;
        this.AllowsKeyboardNavigation = true;
        this.SuppressesGameHUD = true;
        this.ShouldDrawUnderlyingWhiteness = true;
    }
    /// <summary>
    /// Empties the candidate list and clears both wait flags, so a new game can reroll at once and
    /// shows no old choices.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
        for (int i = 0; i < AvailableEntities.Count; i++)
            AvailableEntities[i] = null;

        AvailableEntities.Clear();
        IsWaitingOnChoicesFromServer = false;
        IsWaitingOnResultOfChoiceFromServer = false;
    }
    /// <summary>
    /// One entry per slot, filled by SetButton during SubclassInit; the keyboard map refers to
    /// buttons[2].
    /// </summary>
    ZenmevelButton[] buttons = new ZenmevelButton[4];
    EntityDescriptionLabelSet[] labelSets = new EntityDescriptionLabelSet[4];

    ZenmevelSingleSelectDropdown<int> genderFilterOrdinalSelect = null;
    ZenmevelSingleSelectDropdown<TimePeriodData> timePeriodFilterSelect = null;
    ZenmevelButton rerollButton = null;

    /// <summary>
    /// Builds two rows: the filters with the reroll button, then four slot columns. The keyboard
    /// map is built last, because it needs buttons[2] to exist.
    /// </summary>
    protected override void SubclassInit()
    {
        this.BeginRow();
        // Starts with no items; SubclassPreShow fills them. A null item means "all" and is stored
        // as TimePeriod.None.
        this.timePeriodFilterSelect = this.AddSingleSelect<TimePeriodData>(400, 26, null,
            delegate (TimePeriodData Item)
            {
                TimePeriod newType;
                if (Item == null)
                    newType = TimePeriod.None;
                else
                    newType = Item.Type;
                // Rerolls only when the choice differs from the saved one, so choosing the current
                // value again sends no request.
                if (newType != Game.Instance.GameSettings.LastRequestedCharacterSelectTimePeriod)
                {
                    Game.Instance.GameSettings.LastRequestedCharacterSelectTimePeriod = newType;
                    DoReroll();
                }
            },
            delegate (TimePeriodData Item)
            {
                if (Item == null)
                    return Language.Current.GetValue("PickNewCharacterMenu_TimePeriodFilterLabel") + Language.Current.GetValue("PickNewCharacterMenu_TimePeriodFilter_All");
                else
                    return Language.Current.GetValue("PickNewCharacterMenu_TimePeriodFilterLabel") + Item.Name;
            }
            );
        // The display delegate maps -1 to all, 0 to male and 1 to female.
        this.genderFilterOrdinalSelect = this.AddSingleSelect<int>(250, 26, new int[] { -1, 0, 1 },
            delegate (int Item)
            {
                if (Item != Game.Instance.GameSettings.LastRequestedCharacterSelectGenderOrdinal)
                {
                    Game.Instance.GameSettings.LastRequestedCharacterSelectGenderOrdinal = Item;
                    DoReroll();
                }
            },
            delegate (int Item)
            {
                if (Item == 1)
                    return Language.Current.GetValue("PickNewCharacterMenu_GenderFilterLabel") + Language.Current.GetValue("PickNewCharacterMenu_GenderFilter_Female");
                else if (Item == 0)
                    return Language.Current.GetValue("PickNewCharacterMenu_GenderFilterLabel") + Language.Current.GetValue("PickNewCharacterMenu_GenderFilter_Male");
                else
                    return Language.Current.GetValue("PickNewCharacterMenu_GenderFilterLabel") + Language.Current.GetValue("PickNewCharacterMenu_GenderFilter_All");
            }
            );
        rerollButton = this.AddButton(80, 26, Language.Current.GetValue("PickNewCharacterMenu_Reroll"), delegate ()
        {
            DoReroll();
        });

        this.EndRow();
        this.BeginRow();
        // Slots start with no underlay or overlay; the portrait is set every frame as MiddleImage
        // instead.
        SetButton(0, null, null);
        SetButton(1, null, null);
        SetButton(2, null, null);
        SetButton(3, null, null);
        this.EndRow();

        this.SetFromControls();
        this.KeyboardNavigationMap = GetKeyboardNavigationMap();
    }


    /// <summary>
    /// Returns early while a request is outstanding, so quick filter changes don't stack requests.
    /// It closes an open rename window, whose entity may be replaced, and queues the request with
    /// the saved filters.
    /// </summary>
    void DoReroll()
    {
        if (Instance.IsWaitingOnChoicesFromServer)
            return;
        if (RenameNewCharacterWindow.Instance.ShouldBeDrawnNextGUIFrame)
            RenameNewCharacterWindow.Instance.Close();

        QueuedAbilityUse Use = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.StartNewCharacterSelection));
        Use.TargetTimePeriod = Game.Instance.GameSettings.LastRequestedCharacterSelectTimePeriod;
        Use.TargetGenderOrdinal = Game.Instance.GameSettings.LastRequestedCharacterSelectGenderOrdinal;
        Game.Instance.QueueAbilityUse(Use);
        Instance.IsWaitingOnChoicesFromServer = true;
    }
    /// <summary>
    /// Adds one slot column: a square button, a 10-pixel spacer and the label set. Each click
    /// handler captures its own ButtonIndex.
    /// </summary>
    void SetButton(int ButtonIndex, GameImage UnderlayImage, GameImage OverlayImage)
    {
        this.BeginVerticalGroupWithinRow();
        ZenmevelButton button = this.AddButton(ENTITY_BUTTON_SIDE_LENGTH, ENTITY_BUTTON_SIDE_LENGTH, "", delegate () { HandleOptionChosen(ButtonIndex); });
        buttons[ButtonIndex] = button;
        // The same image serves for both the normal and the highlighted state, so highlighting
        // never swaps the picture.
        button.UnselectedStyle = null;
        button.SelectedStyle = null;
        button.UnderlayImage = UnderlayImage;
        button.UnderlayImageToUseWhenHighlighted = UnderlayImage;
        button.OverlayImage = OverlayImage;
        button.OverlayImageToUseWhenHighlighted = OverlayImage;
        this.AddLabel(ENTITY_BUTTON_SIDE_LENGTH, 10, "");
        labelSets[ButtonIndex] = AddEntityDescriptionLabelSet(ButtonIndex, ENTITY_LABEL_SIDE_LENGTH);
        this.EndVerticalGroupWithinRow();
    }
    /// <summary>
    /// Ignores the click while the rename window is open, when there is no controlled entity, or
    /// when the slot has no candidate yet.
    /// </summary>
    void HandleOptionChosen(int Index)
    {
        if (RenameNewCharacterWindow.Instance.ShouldBeDrawnNextGUIFrame)
            return;
        if (Game.Instance.LocalPlayerAccount == null || Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null)
            return;
        if (Index < 0 || Index >= AvailableEntities.Count)
            return; //don't actually allow sending new character until there's one

        // Index was checked against AvailableEntities.Count above, so an empty slot does nothing.
        GameEntity e = AvailableEntities[Index];

        RenameNewCharacterWindow.Instance.Show(e);
    }
    /// <summary>
    /// Queues SelectNewCharacter with the picked entity's key, marks the pick as pending and hides
    /// this window.
    /// </summary>
    public void ActuallySendPickCharacterMessage(GameEntity EntityToPick)
    {
        QueuedAbilityUse Use = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.SelectNewCharacter));
        Use.SelectingNewCharacterID = EntityToPick.PrimaryKeyID;
        Game.Instance.QueueAbilityUse(Use);
        IsWaitingOnResultOfChoiceFromServer = true;
        Instance.ShouldBeDrawnNextGUIFrame = false;
    }

    public override void PerformPreGUILogic()
    {
    }
    /// <summary>
    /// Refills the time-period items, which start with a null "all" entry. A saved period is
    /// selected by indexing Lookup with its enum value. For None, the fallback picks the first
    /// item, the null. The gender dropdown restores the saved ordinal the same way and falls back
    /// to -1.
    /// </summary>
    protected override void SubclassPreShow()
    {
        timePeriodFilterSelect.SetItems(TimePeriodData.AllTimePeriodsWithCharactersAndLeadingNull);
        if (Game.Instance.GameSettings.LastRequestedCharacterSelectTimePeriod != TimePeriod.None)
            timePeriodFilterSelect.SetSelectedItem(TimePeriodData.Lookup[(int)Game.Instance.GameSettings.LastRequestedCharacterSelectTimePeriod]);
        timePeriodFilterSelect.SetSelectionToFirstItemIfCurrentlyNull();

        genderFilterOrdinalSelect.SetSelectedItem(Game.Instance.GameSettings.LastRequestedCharacterSelectGenderOrdinal);
        genderFilterOrdinalSelect.SetSelectionToFirstItemIfCurrentlyNull();
    }
    /// <summary>
    /// Runs every frame. A button gets a portrait only when its entity and that entity's
    /// CharacterInstanceSubData exist; otherwise it skips drawing. With two candidates, buttons 2
    /// and 3 are hidden.
    /// </summary>
    void InitializeSlotsFromNewLeftmostButtonEntityIndexEveryFrame()
    {
        if (buttons == null || this.AvailableEntities == null)
            return;

        for (int i = 0; i < buttons.Length; i++)
        {
            GameEntity e;
            ZenmevelButton b = buttons[i];
            if (b == null)
                continue;

            if (i < AvailableEntities.Count)
            {
                e = AvailableEntities[i];
                if (e != null && e.CharacterInstanceSubData != null)
                {
                    b.MiddleImage = e.TypeData.ActorSubData.GetPortraitImage(e.CharacterInstanceSubData.PortraitIndex);
                    b.SkipAllDrawing = false;
                }
                else
                {
                    b.MiddleImage = null;
                    b.SkipAllDrawing = true;
                }
            }
            else
            {
                b.MiddleImage = null;
                b.SkipAllDrawing = true;
            }
        }
    }


    protected override bool SubclassPreRender()
    {
        if (!ZenmevelGUIManager.Instance.GetDoesThisControlHaveKeyboardFocus(buttons[2]))
        {
        }
        return base.SubclassPreRender();
    }
    /// <summary>
    /// Refreshes the portraits, then stops if SubclassInit has not run yet. Otherwise it hides
    /// every label set and rewrites each one that has a non-null candidate. It then centers the
    /// window, draws a white panel behind each used column and centers the filter row.
    /// </summary>
    protected override void SubclassCustomRender(UnityRenderer R)
    {
        InitializeSlotsFromNewLeftmostButtonEntityIndexEveryFrame();
        if (rerollButton == null)
            return; //it hasn't been initialized yet!

        //reset things
        for (int i = 0; i < labelSets.Length; i++)
            if (labelSets[i] != null)
                labelSets[i].Hide();
        for (int i = 0; i < labelSets.Length; i++)
        {
            GameEntity characterEntity;
            if (i >= AvailableEntities.Count)
                break;

            characterEntity = AvailableEntities[i];
            if (characterEntity != null)
                WriteEntityDescriptionToLabel(characterEntity, labelSets[i]);
        }

        this.CenterWindow();
        for (int i = 0; i < labelSets.Length; i++)
        {
            EntityDescriptionLabelSet l;
            if (i >= AvailableEntities.Count)
                break;
            l = labelSets[i];

            // The panel is a fixed 160×115 and sits at the name label's offset within the window
            // box.
            R.Draw9PartSprite(Game.defPanelTextWhite,
                Mathf.RoundToInt(windowBoxBounds.x + l.NameLabel.childBounds.x),
                Mathf.RoundToInt(windowBoxBounds.y + l.NameLabel.childBounds.y),
                160, 115, true, DrawIn.ScreenUnits, ColorMath.White, DrawLayer);
        }


        // Total row width is the three widths plus two 5-pixel gaps. With a window 1000 wide and
        // widths of 400, 250 and 80, the width is 740. The filters then start at 130 and 535, and
        // reroll starts at 790.
        float desiredLength = timePeriodFilterSelect.childBounds.width + 5 + genderFilterOrdinalSelect.childBounds.width + 5 + rerollButton.childBounds.width;
        timePeriodFilterSelect.childBounds.x = (int)(this.Bounds.width / 2 - desiredLength / 2);
        genderFilterOrdinalSelect.childBounds.x = (int)timePeriodFilterSelect.childBounds.xMax + 5;
        rerollButton.childBounds.x = (int)genderFilterOrdinalSelect.childBounds.xMax + 5;
    }
    /// <summary>
    /// Holds one slot column's labels so they can be shown or hidden together.
    /// </summary>
    class EntityDescriptionLabelSet
    {
        public ZenmevelDoubleBufferedLabel NameLabel;
        public ZenmevelDoubleBufferedLabel ToughnessLabel;
        public ZenmevelDoubleBufferedLabel MagicalProwessLabel;
        public ZenmevelDoubleBufferedLabel AmmoLabel;
        public ZenmevelDoubleBufferedLabel MinorStatsLabel;
        public ZenmevelLabel MagicPoseLabel;

        /// <summary>
        /// Sets both IsVisible and IsEnabled on all six labels to the same value.
        /// </summary>
        void HideOrShowInner(bool NewValue)
        {
            this.NameLabel.IsVisible = this.NameLabel.IsEnabled = NewValue;
            this.ToughnessLabel.IsVisible = this.ToughnessLabel.IsEnabled = NewValue;
            this.MagicalProwessLabel.IsVisible = this.MagicalProwessLabel.IsEnabled = NewValue;
            this.AmmoLabel.IsVisible = this.AmmoLabel.IsEnabled = NewValue;
            this.MinorStatsLabel.IsVisible = this.MinorStatsLabel.IsEnabled = NewValue;
            this.MagicPoseLabel.IsVisible = this.MagicPoseLabel.IsEnabled = NewValue;
        }

        public void Hide()
        {
            HideOrShowInner(false);
        }
        public void Show()
        {
            HideOrShowInner(true);
        }
    }

    /// <summary>
    /// Shared by all columns. It grows to the tallest minor-stats label and never shrinks here, not
    /// even on reinitialization, so the columns stay the same height.
    /// </summary>
    float maxMinorStatsLabelHeight = 170f;
    /// <summary>
    /// Stacks, in the current vertical group, a 35-high name label, three 15-high stat labels with
    /// tooltips, the minor-stats label, a 10-high spacer and a 128-high pose image. Every label's
    /// click calls HandleOptionChosen(Index), so a click anywhere in the column picks that slot.
    /// </summary>
    EntityDescriptionLabelSet AddEntityDescriptionLabelSet(int Index, int Width)
    {
        EntityDescriptionLabelSet toReturn = new EntityDescriptionLabelSet();
        int nameLabelHeight = 35;
        int statLabelHeight = 15;
        int magicPoseLabelHeight = 128;
        toReturn.NameLabel = this.AddDoubleBufferedLabel(Width, nameLabelHeight, BitmapFontType.SommetBlackOutline, 13);
        toReturn.NameLabel.InnerColor = ColorMath.White;
        toReturn.NameLabel.SetClickDelegate(delegate () { HandleOptionChosen(Index); });

        toReturn.ToughnessLabel = this.AddDoubleBufferedLabel(Width, statLabelHeight, BitmapFontType.SommetBlackOutline, 13);
        toReturn.ToughnessLabel.SetMouseoverDelegate(delegate () { ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("PickNewCharacterMenuTooltip_Health"), TooltipLinePriorityType.Normal); });
        toReturn.ToughnessLabel.SetClickDelegate(delegate () { HandleOptionChosen(Index); });
        toReturn.MagicalProwessLabel = this.AddDoubleBufferedLabel(Width, statLabelHeight, BitmapFontType.SommetBlackOutline, 13);
        toReturn.MagicalProwessLabel.SetMouseoverDelegate(delegate () { ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("PickNewCharacterMenuTooltip_MagicalAttack"), TooltipLinePriorityType.Normal); });
        toReturn.MagicalProwessLabel.SetClickDelegate(delegate () { HandleOptionChosen(Index); });
        toReturn.AmmoLabel = this.AddDoubleBufferedLabel(Width, statLabelHeight, BitmapFontType.SommetBlackOutline, 13);
        toReturn.AmmoLabel.SetMouseoverDelegate(delegate () { ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("PickNewCharacterMenuTooltip_Ammo"), TooltipLinePriorityType.Normal); });
        toReturn.AmmoLabel.SetClickDelegate(delegate () { HandleOptionChosen(Index); });

        toReturn.MinorStatsLabel = this.AddDoubleBufferedLabel(Width, statLabelHeight, BitmapFontType.SommetBlackOutline, 12);
        toReturn.MinorStatsLabel.SetClickDelegate(delegate () { HandleOptionChosen(Index); });


        ZenmevelLabel pLabel = this.AddLabel(Width, 10, "");
        pLabel.SetClickDelegate(delegate () { HandleOptionChosen(Index); });
        toReturn.MagicPoseLabel = this.AddLabel(Width, magicPoseLabelHeight, "");
        toReturn.MagicPoseLabel.SetClickDelegate(delegate () { HandleOptionChosen(Index); });
        return toReturn;
    }
    /// <summary>
    /// Called every frame for each shown candidate. The health text is the normal max stamina
    /// divided by 100, shown with thousands separators. Its color compares the max stamina without
    /// bonuses against 100, 200, 300 and 500. Attack is shown as a whole percent, and ammo as a
    /// whole number.
    /// </summary>
    private void WriteEntityDescriptionToLabel(GameEntity Entity, EntityDescriptionLabelSet LabelSet)
    {
        LabelSet.Show();

        Entity.SetStatsAndOverridingLevelIfNeeded();

        LabelSet.NameLabel.Buffer.Add(Entity.GetEffectiveEntityName());

        LabelSet.ToughnessLabel.Buffer
            .Add("[#999999]").Add(Language.Current.GetValue("CharacterStats_Health")).Add(": [#ffffff]").Add((Entity.GetEffectiveMaxStamina(HealthMaxType.Normal) / 100f).ToString("#,##0"));
        LabelSet.ToughnessLabel.InnerColor = GetColorForComparison(Entity.GetEffectiveMaxStamina(HealthMaxType.NoBonusesOrMultipliers), 100f, 200f, 300f, 500f);

        LabelSet.MagicalProwessLabel.Buffer
            .Add("[#999999]").Add(Language.Current.GetValue("CharacterStats_Attack")).Add(": [#ffffff]").Add((Entity.GetEffectiveAttackStrengthPercentage() * 100).ToString("0")).Add("%");
        LabelSet.MagicalProwessLabel.InnerColor = GetColorForComparison(Entity.CharacterInstanceSubData.AttackPercentage, .75f, .9f, 1.2f, 1.5f);

        LabelSet.AmmoLabel.Buffer
            .Add("[#999999]").Add(Language.Current.GetValue("CharacterStats_Ammo")).Add(": [#ffffff]").Add(Entity.CharacterInstanceSubData.MaxAmmo.ToString("0"));
        LabelSet.AmmoLabel.InnerColor = GetColorForComparison(Entity.CharacterInstanceSubData.MaxAmmo, 10, 20, 40, 60);

        Entity.WriteMinorActorStatisticsToBuffer(LabelSet.MinorStatsLabel.Buffer, GameEntity.StatisticsOutputMode.PickNewCharacterMenu, false, false);
        LabelSet.MinorStatsLabel.SizeTextLabel(ENTITY_LABEL_INNER_LENGTH, ENTITY_LABEL_INNER_LENGTH);
        // Example: with the maximum at 170, a 190-high label raises it to 190, and a later
        // 150-high label is stretched to 190.
        if (LabelSet.MinorStatsLabel.childBounds.height > maxMinorStatsLabelHeight)
            maxMinorStatsLabelHeight = LabelSet.MinorStatsLabel.childBounds.height;
        else
            LabelSet.MinorStatsLabel.SetHeight(maxMinorStatsLabelHeight);

        LabelSet.MinorStatsLabel.Buffer.EnsureResetForNextUpdate();

        // Uses no pose image when there is no actor data or its main image is empty. Otherwise it
        // shows the magic-stance frame taken from the select counter, or frame 0 when there is no
        // counter.
        if (Entity.TypeData.ActorSubData == null || Entity.TypeData.ActorSubData.HasEmptyMainImage)
            LabelSet.MagicPoseLabel.Image = null;
        else
        {
            int frameLoc = 0;
            if (Entity.TypeData.ActorSubData != null && Entity.TypeData.ActorSubData.MagicPoseCounterForCharacterSelect != null)
                frameLoc = Entity.TypeData.ActorSubData.MagicPoseCounterForCharacterSelect.IntCount;
            LabelSet.MagicPoseLabel.Image = Entity.TypeData.ActorSubData.ImageSet.GetActorMainImage(ActorImageStance.Magic, frameLoc);
        }

        // Re-lays out and re-centers, because the label sizes may have changed above.
        SetFromControls();
        CenterWindow();
    }

    /// <summary>
    /// Checks run in order: above SecondGood, then above FirstGood, then at or below SecondBad,
    /// then at or below FirstBad, else white. For example, with the thresholds 10, 20, 40 and 60,
    /// an ammo of 50 gives LighterGreen and 15 gives LighterRed.
    /// </summary>
    private static Color GetColorForComparison(int Value, int FirstBadValue, int SecondBadValue, int FirstGoodValue, int SecondGoodValue)
    {
        if (Value > SecondGoodValue)
            return ColorMath.LessLightGreen;
        else if (Value > FirstGoodValue)
            return ColorMath.LighterGreen;
        else if (Value <= SecondBadValue)
            return ColorMath.LighterRed;
        else if (Value <= FirstBadValue)
            return ColorMath.LessLightRed;
        else
            return ColorMath.White;
    }

    /// <summary>
    /// Float version with the same order of checks. For attack, with 0.75, 0.9, 1.2 and 1.5, a
    /// value of 1.3 gives LighterGreen.
    /// </summary>
    private static Color GetColorForComparison(float Value, float FirstBadValue, float SecondBadValue, float FirstGoodValue, float SecondGoodValue)
    {
        if (Value > SecondGoodValue)
            return ColorMath.LessLightGreen;
        else if (Value > FirstGoodValue)
            return ColorMath.LighterGreen;
        else if (Value <= SecondBadValue)
            return ColorMath.LighterRed;
        else if (Value <= FirstBadValue)
            return ColorMath.LessLightRed;
        else
            return ColorMath.White;
    }


    /// <summary>
    /// Returns true while this window is showing or either server reply is still pending.
    /// </summary>
    public bool GetShouldDisallowFurtherRequestsToStartSelectionOfNewCharacter()
    {
        bool DoDisallow = (this.ShouldBeDrawnNextGUIFrame || this.IsWaitingOnResultOfChoiceFromServer || this.IsWaitingOnChoicesFromServer);
        return DoDisallow;
    }
    /// <summary>
    /// Handles no keys itself, so every binding goes to the base handling.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        return false;
    }

    /// <summary>
    /// The grid has a single cell, (0,0), holding the third button, which is also the default, so
    /// arrow movement has nowhere else to go.
    /// </summary>
    private WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        WindowKeyNavigationMap toReturn = WindowKeyNavigationMap.Create();

        toReturn.AddControl(buttons[2], 0, 0, 1, 1, true);

        return toReturn;
    }

}
