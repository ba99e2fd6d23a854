/*
 * Draws a HUD panel in the world-map corner listing food, scrap, morale, population, three NPC
 * class counts and mercenary coins. Each entry is a caption with an icon below it and the value to
 * the right. GetShouldThisRender holds every visibility rule and is checked in PerformPreGUILogic,
 * in the pre-render hook and in SubclassPreRender, so the panel vanishes on the same frame any
 * condition fails. Each render takes labels from the custom-positioning base in order, stacks one
 * entry after another, then fits the window and pins it at 7,7. The static icon images are only
 * read here.
 */
using System;
using UnityEngine;

public class WorldMapResourcesWindow : CustomPositioningWindow
{
    public static WorldMapResourcesWindow Instance = new WorldMapResourcesWindow();

    public static GameImage imgFood = null;
    public static GameImage imgScrap = null;
    public static GameImage imgPopulation = null;
    public static GameImage imgMorale = null;
    public static GameImage imgCoin = null;
    public static GameImage imgNPCsSoldier = null;
    public static GameImage imgNPCsNormal = null;
    public static GameImage imgNPCsScout = null;

    private WorldMapResourcesWindow()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
        // Stays visible even while an interrupt window such as loading is up.
        this.ShowsEvenWhenHasInterruptWindow = true;
        this.OverrideBackgroundStyle = Game.defPanelTextWhite;
        this.DrawLayer = DrawLayer.PreGUI_LowestWorldMapPopups;
        this.CanBeAutoClosed = false;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        base.SubclassReinitializeForNewGame();
    }
    
    protected override void SubclassInit()
    {
        base.SubclassInit();
        SetFromControls();
    }

    public bool GetShouldThisRender()
    {

        // The account null checks come before the chained dereferences that follow, so a missing
        // account or entity returns false instead of throwing.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return false;
        else if (Game.Instance.RunStatus == RunStatus.GameStart)
            return false;
        else if (ZenmevelGUIManager.Instance.GetHasOpenGameHUDSuppressingWindow())
            return false;
        else if (ChangeUsernamePopup.Instance.ShouldBeDrawnNextGUIFrame)
            return false;
        else if (Game.Instance.LocalPlayerAccount == null)
            return false;
        else if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity == null)
            return false;
        else if (!Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly)
            return false;
        else if (EscapeMenu.Instance.ShouldBeDrawnNextGUIFrame)
            return false;
        else
            return true;
    }

    public override void PerformPreGUILogic()
    {
        ShouldBeDrawnNextGUIFrame = GetShouldThisRender();
        // Resets the window state every frame while hidden.
        if (!ShouldBeDrawnNextGUIFrame)
            ReinitializeForNewGame();

    }

    public override bool SubclassAlwaysRunThisBeforeAnyRenderCall_MayDecideNotToRender()
    {
        // Repeats the checks before any render call so the base render path never runs while the
        // panel should be hidden.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer
           || Game.Instance.RunStatus == RunStatus.GameStart)
            return false;

        if (!GetShouldThisRender())
            return false;

        return base.SubclassAlwaysRunThisBeforeAnyRenderCall_MayDecideNotToRender();
    }

    protected override bool SubclassPreRender()
    {
        base.SubclassPreRender();

        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer
            || Game.Instance.RunStatus == RunStatus.GameStart)
            return false;

        if (!GetShouldThisRender())
            return false;

        // Only the first four values take their colour from the turn record; NPC counts and coins
        // are always white.
        TurnEventsRecord ter = World.Instance.MostRecentTurnEventsRecord;
        HelperAddIconLabelValueSet(imgFood, Language.Current.GetValue("Resource_Food"), 12, World.Instance.StockpiledFood, 20, ter.GetColorForFoodValue());
        HelperAddIconLabelValueSet(imgScrap, Language.Current.GetValue("Resource_Scrap"), 12, World.Instance.StockpiledScrap, 20, ter.GetColorForScrapValue());
        HelperAddIconLabelValueSet(imgMorale, Language.Current.GetValue("Resource_Morale"),12, World.Instance.CurrentMorale, 20, ter.GetColorForMoraleValue());
        HelperAddIconLabelValueSet(imgPopulation, Language.Current.GetValue("Resource_Population"),11, World.Instance.GetTotalSurvivorPopulation(), 20, ter.GetColorForPopulationValue());

        HelperAddIconLabelValueSet(imgNPCsNormal, Language.Current.GetValue("Resource_NPCsNormal"), 11, World.Instance.GetTotalSurvivorPopulation(NPCClassType.Skirmisher), 20, ColorMath.White);
        HelperAddIconLabelValueSet(imgNPCsScout, Language.Current.GetValue("Resource_NPCsScout"), 11, World.Instance.GetTotalSurvivorPopulation(NPCClassType.Scout), 20, ColorMath.White);
        HelperAddIconLabelValueSet(imgNPCsSoldier, Language.Current.GetValue("Resource_NPCsSoldier"), 11, World.Instance.GetTotalSurvivorPopulation(NPCClassType.Soldier), 20, ColorMath.White);
        HelperAddIconLabelValueSet(imgCoin, Language.Current.GetValue("Resource_Coins"), 12, World.Instance.MercenaryCoinGlobalCounter, 20, ColorMath.White);

        // Fits the window to the entries placed during this render.
        SetFromControls(2, 0, true);

        // Pins the panel 7 units from the corner every frame instead of centring it.
        SetPosition(7, 7);
        return true;
    }

    

    /// <summary>
    /// Places one entry: a caption, then an icon bottom-justified beneath it, then the value to the
    /// icon's right, centred vertically, then 10 units of empty height. MinValueLabelWidth keeps
    /// narrow values from shrinking the column; for example, a value measuring 9 wide is widened to
    /// 20.
    /// </summary>
    private void HelperAddIconLabelValueSet(GameImage Icon, string Label, float LabelFontSize, int Value, int MinValueLabelWidth, Color ValueColor)
    {
        //Description
        ZenmevelDoubleBufferedLabel label = CustomPositioning_GetNextTextLabel();
        label.Buffer.Add(Label);
        label.SetFontType(BitmapFontType.CasinoHandwriting, LabelFontSize);
        label.CenterHorizontally = true;
        CustomPositioning_SizeTextLabel(label);
        CustomPositioning_PositionControl(label, CustomPositioning_Justification.Left);
        // Shifts the caption 8 units left after positioning.
        label.childBounds.x -= 8;

        //Icon
        ZenmevelLabel l = CustomPositioning_GetNextIconLabel();
        l.Image = Icon;
        l.CenterVertically = true;
        CustomPositioning_SizeIconLabel(l, 40, 40);
        CustomPositioning_PositionControl(l, CustomPositioning_Justification.BottomJustifiedAgainstLastControl);

        //Value
        ZenmevelDoubleBufferedLabel text = CustomPositioning_GetNextTextLabel();
        text.Buffer.Add(Value);
        text.SetFontType(BitmapFontType.CasinoHandwriting, 14);
        text.InnerColor = ValueColor;
        CustomPositioning_SizeTextLabel(text);
        if (text.childBounds.width < MinValueLabelWidth)
            text.childBounds.width = (float)MinValueLabelWidth;
        CustomPositioning_PositionControl(text, CustomPositioning_Justification.LeftJustifiedAgainstLastControlCenterVertically);
        text.childBounds.x -= 3;

        // Raises the caption and value 8 units after positioning, but leaves the icon where it is.
        label.childBounds.y -= 8;
        text.childBounds.y -= 8;

        //empty space
        CustomPositioning_SkipHeight(10);
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        // The panel handles no keys, so every bind passes through to other windows.
        return false;
    }
}
