/*
 * Shows up to four unlocked feats as image buttons so that the local player can switch each one; a
 * click queues a ToggleFeat ability for the controlled entity rather than changing state directly.
 * SubclassInit lays the buttons out in one row, with a name label, a description label and a close
 * button below. RefreshButtonContents fills each button i from World.Instance.GetFeatOfIndex(i)
 * and hides empty slots; it runs before showing and whenever the server reports a change. Each
 * frame SubclassPreRender shows the name and description of the feat button that has keyboard
 * focus, and PerformPreGUILogic hides the window when feats are unavailable. The keyboard
 * navigation map is rebuilt after every refresh so that it covers only the visible buttons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FeatSelectionWindow : AbstractZenmevelWindow
{
    public static FeatSelectionWindow Instance = new FeatSelectionWindow();

    private const int FeatButtonWidth = 120;
    private const int FeatButtonHeight = 120;

    private ZenmevelButton btnClose = null;
    List<ZenmevelButton> featButtons = new List<ZenmevelButton>();

    private ZenmevelDoubleBufferedLabel selectedFeatDescriptionLabel_FeatName = null;
    private ZenmevelDoubleBufferedLabel selectedFeatDescriptionLabel_FeatDescription = null;

    public bool IsCurrentlyInDeveloperHijinksWindowMode = false;

    /// <summary>
    /// Number of feat buttons, and so the number of feat slot indices read, 0 to 3; the close
    /// button's navigation span also uses it.
    /// </summary>
    int NumberOfFeatButtons = 4;

    #region Constructor
    private FeatSelectionWindow()
    {
        this.AllowsDragging = false;
        this.IsWindowBackgroundDrawn = true;
        this.AllowsKeyboardNavigation = true;
    }
    #endregion

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        ToolbarText = Language.Current.GetValue("FeatSelectionWindow_Header");

        BeginRow();
        for (int i = 0; i < NumberOfFeatButtons; i++)
        {
            // Every button except the first gets a blank 10 by 10 label in front of it as a spacer
            // within the row.
            if (i > 0)
                AddLabel(10, 10, "");
            this.featButtons.Add(
                //width and height correspond to button size and text size
                AddButton(FeatButtonWidth, FeatButtonHeight, "", null));
        
            this.featButtons[i].CharacterSize = 12.50f;
            this.featButtons[i].IsMainTextCentered = false;
            this.featButtons[i].TextOffset.X = 10;
            this.featButtons[i].TextOffset.Y = FeatButtonHeight - 66;       //decrease to move text up (in terms of arcenutil, increase to lower text down)
            // With 120 by 120 buttons, the text offset works out to 10, 54 and the overlay image
            // offset to 30, 20, applied without centering the image first.
            this.featButtons[i].OverlayImageCenterBeforeOffset = false;
            this.featButtons[i].OverlayImageOffset.X = FeatButtonWidth - 90;    //decrease to shift button left (in terms of arcenutil, increase to shift button right)
            this.featButtons[i].OverlayImageOffset.Y = FeatButtonHeight - 100;   //decrease to move button up (in terms of arcenutil, increase to move button down)
        }
        EndRow();


        selectedFeatDescriptionLabel_FeatName = this.AddDoubleBufferedLabel(400, 20);
        selectedFeatDescriptionLabel_FeatName.SetFontType(BitmapFontType.SommetBlackOutline, 18);
        selectedFeatDescriptionLabel_FeatName.InnerColor = ColorMath.LightYellow;
        selectedFeatDescriptionLabel_FeatName.CenterHorizontally = true;

        float descFontSpace = 14;
        selectedFeatDescriptionLabel_FeatDescription = this.AddDoubleBufferedLabel(400, 100);
        selectedFeatDescriptionLabel_FeatDescription.SetFontType(BitmapFontType.SommetBlackOutline, descFontSpace);

        btnClose = this.AddButton(80, 26, Language.Current.GetValue("FeatSelectionWindow_btnClose"), () =>
        {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            this.Close();
        });
        this.AddLabel(10, 16, "");

        this.SetFromControls();

        // Each of the three lower controls is centered after SetFromControls has fixed Bounds,
        // using x = window width / 2 - control width / 2. For example, a 400 wide label in a 510
        // wide window starts at 55.
        this.selectedFeatDescriptionLabel_FeatName.childBounds.x = Bounds.width / 2 - this.selectedFeatDescriptionLabel_FeatName.childBounds.width / 2;
        this.selectedFeatDescriptionLabel_FeatDescription.childBounds.x = Bounds.width / 2 - this.selectedFeatDescriptionLabel_FeatDescription.childBounds.width / 2;
        btnClose.childBounds.x = Bounds.width / 2 - btnClose.childBounds.width / 2;

        // The first map is built with FromInit true, so no earlier current control is read and
        // feat button 0 starts selected if it is visible.
        KeyboardNavigationMap = GetKeyboardNavigationMap(true, false);
    }

    public override void PerformPreGUILogic()
    {
        // Feats count as locked on a multiplayer server, during the game-start phase, while a
        // multi-stage process is running, or when slot 0 holds no feat. Any of these hides the
        // window; nothing here shows it again.
        bool closeBecauseFeatsLocked = Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ||
                                        Game.Instance.RunStatus == RunStatus.GameStart ||
                                        Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None ||
                                        World.Instance.GetFeatOfIndex(0) == FeatType.None;
        bool closeIfConfigSaysFeatsAreLocked = closeBecauseFeatsLocked;

        if (closeIfConfigSaysFeatsAreLocked)
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        }
    }
    protected override bool SubclassPreRender()
    {
        ToolbarText = Language.Current.GetValue("FeatSelectionWindow_Header");

        // Both buffers are cleared each frame, so the labels stay empty when no feat button has
        // focus.
        selectedFeatDescriptionLabel_FeatName.Buffer.EnsureResetForNextUpdate();
        selectedFeatDescriptionLabel_FeatDescription.Buffer.EnsureResetForNextUpdate();

        FeatTypeData data = this.GetHighlightedFeatData();
        if (data != null)
        {
            selectedFeatDescriptionLabel_FeatName.Buffer.Add(data.Name);
            selectedFeatDescriptionLabel_FeatDescription.Buffer.Add(data.GetDescription());
        }

        // The window is re-centered every frame.
        CenterWindow();

        return base.SubclassPreRender();
    }

    public void RefreshButtonContents( bool FromPreShow )
    {
        FeatType unlockedFeat;
        FeatTypeData data;
        ZenmevelButton button;
        string featName;
        // Button i always shows the feat in slot i, so buttons and slots share one index.
        for (int i = 0; i < this.featButtons.Count; i++)
        {
            button = this.featButtons[i];
            unlockedFeat = World.Instance.GetFeatOfIndex(i);
            if (unlockedFeat == FeatType.None)
            {
                button.IsVisible = false;
                continue;
            }
            data = FeatTypeData.Lookup[(int)unlockedFeat];

            button.IsVisible = true;
            button.OverlayImage = data.FeatImage;
            //wrap text behind image
            featName = data.Name;
            // The name is wrapped to the button width minus 10, which is 110 for a 120 wide
            // button, using the button's font and its 12.5 character size.
            ZenmevelGUIManager.Instance.MeasureAndWordWrapSpriteTextViaRenderer(
                ref featName, button.FontType, button.CharacterSize, Mathf.RoundToInt(button.childBounds.width - 10));
            button.SetText(featName);
            // Green marks a feat the local player currently has in use; white marks one that is
            // shown but not in use.
            button.TextColor = 
                Game.Instance.LocalPlayerAccount.GetIsFeatInUse(data.Type) ? 
                    ColorMath.LightGreen : 
                    ColorMath.White;
            // The delegate comes from AddDelegate so that each button captures its own FeatType
            // parameter. A lambda here would capture unlockedFeat, which is one variable declared
            // outside the loop, and every button would then see its last value.
            button.SetClickDelegate(AddDelegate(unlockedFeat));
        }

        // Rebuilt after visibility changes so that hidden buttons drop out of keyboard navigation;
        // the control that was current before is kept when it is still in the map.
        KeyboardNavigationMap = GetKeyboardNavigationMap(false, FromPreShow);
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
            case KeyBind.Cancel:
                // While the Popup is drawn, Cancel is reported as unhandled so that it can be
                // dealt with elsewhere.
                if (Popup.Instance.ShouldBeDrawnNextGUIFrame)
                    return false;

                // Otherwise Cancel is always consumed. When the close button is enabled and
                // visible, it is recorded as the control that last received a keyboard confirm
                // press.
                if (btnClose.IsEnabled && btnClose.IsVisible)
                {
                    ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = btnClose;
                    return true;
                }
                return true;
        }
        return false;
    }

    private ZenmevelButtonClickDelegate AddDelegate( FeatType FeatType )
    {
        return delegate 
        {
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
                                                                    Ability.Create(AbilityType.ToggleFeat));
            // The chosen feat is sent as its enum value in Magnitude, from the controlled entity's
            // key.
            abilityUse.Magnitude = (int)FeatType;

            Game.Instance.QueueAbilityUse(abilityUse);

            // The sound plays on the click itself, before any change comes back from the server.
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
        };
    }

    protected override void SubclassPreShow()
    {
        RefreshButtonContents(true);
    }

    /// <summary>
    /// Marks the window for drawing and stores the mode flag; nothing happens on a multiplayer
    /// server or during game start.
    /// </summary>
    public void Show(bool IsCurrentlyInDeveloperHijinksWindowMode)
    {
        //don't allow it in multiplayer, because there's nothing to choose
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            return;

        //never allow it in the tutorial, because it would steal focus from the tutorial thing
        if (Game.Instance.RunStatus == RunStatus.GameStart)
            return;

        this.ShouldBeDrawnNextGUIFrame = true;
        this.IsCurrentlyInDeveloperHijinksWindowMode = IsCurrentlyInDeveloperHijinksWindowMode;

        // FadeInAmount is reset to 0 on every Show, so each opening starts from no fade.
        FadeInAmount = 0;
    }
    private FeatTypeData GetHighlightedFeatData()
    {
        ZenmevelButton button;
        FeatType unlockedFeat;
        for (int i = 0; i < this.featButtons.Count; i++)
        {
            button = this.featButtons[i];
            // Only a button with keyboard focus counts, and the first one in slot order wins; null
            // is returned when none qualifies.
            if (!ZenmevelGUIManager.Instance.GetDoesThisControlHaveKeyboardFocus(button))
            {
                continue;
            }

            unlockedFeat = World.Instance.GetFeatOfIndex(i);
            // Only the range Powerslide through Miniature is looked up; focused feats outside it
            // show no description.
            if (unlockedFeat >= FeatType.Powerslide && unlockedFeat <= FeatType.Miniature)
            {
                return FeatTypeData.Lookup[(int)unlockedFeat];
            }
        }
        return null;
    }

    public void Close()
    {
        // Closing resets this window, hides it and reopens ReferenceMenu on its world map section,
        // so leaving always returns to that menu.
        this.ReinitializeForNewGame();
        this.ShouldBeDrawnNextGUIFrame = false;
        ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
        ReferenceMenu.Instance.IsFromWorldMapMenu = true;
        ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.WorldMap);
    }

    public void ReceiveNotificationFromServerOfChange()
    {
        // Refreshes visibility, names, colors and click delegates after the server reports a
        // change.
        RefreshButtonContents(false);
    }

    private WindowKeyNavigationMap GetKeyboardNavigationMap(bool FromInit, bool FromPreShow)
    {
        WindowKeyNavigationMap map = WindowKeyNavigationMap.Create();

        AbstractZenmevelControl currentControl = null;
        // During init there is no earlier map, so currentControl stays null.
        if (!FromInit)
        {
            if (this.KeyboardNavigationMap != null)
                currentControl = this.KeyboardNavigationMap.GetCurrentControl();
        }

        // Feat buttons go in row 0 at column i, each 1 by 1. A button is marked current if it was
        // current in the old map, or, for button 0, when there was no current control.
        for( int i = 0; i < featButtons.Count; i++ )
            if ( featButtons[i].IsVisible )
                map.AddControl(featButtons[i], i, 0, 1, 1, currentControl == null && i == 0 || currentControl == featButtons[i]);

        // The close button sits in row 1 and spans all NumberOfFeatButtons columns, so it is
        // reachable below every feat button.
        map.AddControl(btnClose, 0, 1, NumberOfFeatButtons, 1, currentControl == btnClose);

        return map;
    }
}
