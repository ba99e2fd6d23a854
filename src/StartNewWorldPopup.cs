/*
 * Shows a popup that collects a new world's name, combat and strategic difficulty and a
 * quick-start flag, then passes them to a callback the caller supplies. SubclassInit builds the
 * controls once. SubclassPreShow stacks them vertically, centres them and resets the selections to
 * their defaults. Show stores the callback and the starting name. StartNewWorldPopup_OK invokes
 * the callback and closes the popup only if it returns true, or if no callback was set.
 */
using System;

public class StartNewWorldPopup : AbstractZenmevelWindow
{
    /// <summary>
    /// Single shared instance; the constructor is private, so callers go through this field.
    /// </summary>
    public static StartNewWorldPopup Instance = new StartNewWorldPopup();

    #region Subclass controls setup and reset
    /// <summary>
    /// Set by Show and cleared on new-game reinit, so OK after a reinit only closes the popup
    /// instead of calling an earlier game's callback.
    /// </summary>
    private StartNewWorldPopupInputDelegate InputSubmittedDelegate = null;
    private ZenmevelLabel worldNameLabel;
    private ZenmevelLabel worldCommentsLabel;
    private ZenmevelTextbox txtWorldName;
    private ZenmevelSingleSelectDropdown<CombatDifficultyLevel> cboCombatDifficultyLevel;
    private ZenmevelSingleSelectDropdown<StrategicDifficultyLevel> cboStrategicDifficultyLevel;
    private ZenmevelToggle chkQuickStart;
    private ZenmevelButton btnConfirm;
    private ZenmevelButton btnCancel;

    private StartNewWorldPopup()
    {
        this.IsPaletteStyleWindow = true;
        this.AllowsDragging = false;
    }
    protected override void SubclassReinitializeForNewGame()
    {
        this.InputSubmittedDelegate = null;
    }
    protected override void SubclassInit()
    {
        // Opts out of auto-closing; the code here hides the popup only through Cancel or an
        // accepted OK.
        this.CanBeAutoClosed = false;

        // Created with empty text; SubclassPreShow fills it and sizes it after measuring the
        // wrapped string.
        worldNameLabel = this.AddLabel(20, 20, "");

        txtWorldName = this.AddTextbox(300, 26, "");
        txtWorldName.MaxTextLength = 20;

        // The selection-changed callback is empty because the value is only read when OK is
        // pressed. The display callback builds a localization key from the enum name, e.g.
        // d3_Adept gives "CombatDifficulty_Name_d3_Adept".
        cboCombatDifficultyLevel = this.AddSingleSelect(500, 26, null,
            delegate (CombatDifficultyLevel NewSelection)
            {
            },
            delegate (CombatDifficultyLevel Item)
            {
                return Language.Current.GetValue("CombatDifficulty_Name_" + Item);
            }
        );
        cboCombatDifficultyLevel.SetItems(new[] {
                    CombatDifficultyLevel.d1_Featherweight,
                    CombatDifficultyLevel.d2_Apprentice,
                    CombatDifficultyLevel.d3_Adept,
                    CombatDifficultyLevel.d4_Skilled,
                    CombatDifficultyLevel.d5_Hero,
                    CombatDifficultyLevel.d6_MasterHero,
                    CombatDifficultyLevel.d7_TheChosenOne
                });
        // Default selection here; SubclassPreShow reselects the same value on each show.
        cboCombatDifficultyLevel.SetSelectedItem(CombatDifficultyLevel.d3_Adept);
        cboCombatDifficultyLevel.SetMouseoverDelegate(delegate ()
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("CombatDifficultyLevel_Tooltip"), TooltipLinePriorityType.DropdownItem);
        });

        cboStrategicDifficultyLevel = this.AddSingleSelect(500, 26, null,
            delegate (StrategicDifficultyLevel NewSelection)
            {
            },
            delegate (StrategicDifficultyLevel Item)
            {
                return Language.Current.GetValue("CitybuildingDifficulty_Name_" + Item);
            }
        );
        cboStrategicDifficultyLevel.SetItems(new[] {
                    StrategicDifficultyLevel.d1_Pawn,
                    StrategicDifficultyLevel.d2_Knight,
                    StrategicDifficultyLevel.d3_Rook,
                    StrategicDifficultyLevel.d4_Queen,
                    StrategicDifficultyLevel.d5_Overlord
                });
        cboStrategicDifficultyLevel.SetSelectedItem(StrategicDifficultyLevel.d3_Rook);
        cboStrategicDifficultyLevel.SetMouseoverDelegate(delegate ()
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("CitybuildingDifficultyLevel_Tooltip"), TooltipLinePriorityType.DropdownItem);
        });
        // Only the strategic dropdown gets per-item tooltips, keyed the same way as its display
        // names.
        cboStrategicDifficultyLevel.SetItemMouseoverDelegate(delegate (StrategicDifficultyLevel Item)
        {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("CitybuildingDifficulty_Tooltip_" + Item), TooltipLinePriorityType.DropdownItem);
        });

        // The toggle callback's return value decides whether the change is accepted. Turning it
        // off is always accepted. Turning it on is refused and opens a confirmation instead.
        chkQuickStart = AddToggle(200, 26, Language.Current.GetValue("StartNewWorldPopup_chkQuickStart"),
            delegate (bool NewValue)
            {
                if (NewValue)
                {
                    //do not allow it
                    ConfirmPopup.Instance.Show(Language.Current.GetValue("ConfirmQuickStart_Header"),
                       Language.Current.GetValue("ConfirmQuickStart_Body"),
                       delegate ()
                       {
                           // Only the confirm branch turns the toggle on; the cancel callback is
                           // null, so cancelling leaves it off.
                           this.chkQuickStart.SetIsOn(true);
                       }, null,
                       Language.Current.GetValue("ConfirmQuickStart_Confirm"), Language.Current.GetValue("ConfirmQuickStart_Cancel")
                       );

                    return false;
                }
                //allow it
                return true;
            }
            );

        // The Cancel and OK buttons are added between BeginRow and EndRow, which groups them as a
        // single row.
        this.BeginRow();
        btnCancel = AddButton(200, 26, Language.Current.GetValue("Cancel"), delegate()
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        });
        btnConfirm = AddButton(200, 26, Language.Current.GetValue("OK"), this.StartNewWorldPopup_OK);
        this.EndRow();
        worldCommentsLabel = this.AddLabel(20, 20, "");

        this.SetFromControls();
        this.CenterWindow();
    }
    /// <summary>
    /// If a callback is set, the popup stays open when it returns false, so the callback can reject
    /// the input and let the user edit it. If no callback is set, OK just closes the popup.
    /// </summary>
    public void StartNewWorldPopup_OK()
    {
        if (this.InputSubmittedDelegate != null)
        {
            if (this.InputSubmittedDelegate(txtWorldName.GetText(), cboCombatDifficultyLevel.GetSelectedItem(), cboStrategicDifficultyLevel.GetSelectedItem(), chkQuickStart.GetIsOn()))
            {
                this.ShouldBeDrawnNextGUIFrame = false;
            }
        }
        else
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        }
    }

    /// <summary>
    /// The label text is word-wrapped to 450 wide, and the label takes the measured size. Each
    /// control is then placed 10 units below the previous control's yMax, so a taller wrapped label
    /// pushes everything below it down.
    /// </summary>
    protected override void SubclassPreShow()
    {
        String nameText = Language.Current.GetValue("WhatToNameNewWorld");
        ZenmevelSize size = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref nameText, 450, BitmapFontType.CasinoHandwriting, 15.0f);
        worldNameLabel.childBounds.width = size.Width;
        worldNameLabel.childBounds.height = size.Height;
        worldNameLabel.SetText(nameText, BitmapFontType.CasinoHandwriting, 15.0f);

        txtWorldName.childBounds.y = worldNameLabel.childBounds.yMax + 10;
        txtWorldName.childBounds.x = worldNameLabel.childBounds.x;
        cboCombatDifficultyLevel.childBounds.y = txtWorldName.childBounds.yMax + 10;
        cboCombatDifficultyLevel.childBounds.x = txtWorldName.childBounds.x;
        cboStrategicDifficultyLevel.childBounds.y = cboCombatDifficultyLevel.childBounds.yMax + 10;
        cboStrategicDifficultyLevel.childBounds.x = cboCombatDifficultyLevel.childBounds.x;
        chkQuickStart.childBounds.y = cboStrategicDifficultyLevel.childBounds.yMax + 10;
        chkQuickStart.childBounds.x = cboStrategicDifficultyLevel.childBounds.x;
        this.btnCancel.childBounds.y = chkQuickStart.childBounds.yMax + 10;
        btnConfirm.childBounds.y = chkQuickStart.childBounds.yMax + 10;
        // The comments label goes below the buttons and is measured and wrapped the same way as
        // the name label.
        worldCommentsLabel.childBounds.y = btnConfirm.childBounds.yMax + 10;
        nameText = Language.Current.GetValue("NewWorldComments");
        size = Game.Instance.renderer.MeasureAndWordWrapSpriteText(ref nameText, 450, BitmapFontType.CasinoHandwriting, 15.0f);
        worldCommentsLabel.childBounds.width = size.Width;
        worldCommentsLabel.childBounds.height = size.Height;
        worldCommentsLabel.SetText(nameText, BitmapFontType.CasinoHandwriting, 15.0f);

        // The horizontal centring below reads this.Bounds.width, so it follows this call, which is
        // made once all sizes and positions are set.
        this.SetFromControls();

        // Centres each control in the window, e.g. window width 600 and textbox width 300 give x =
        // 150.
        txtWorldName.childBounds.x = (this.Bounds.width - txtWorldName.childBounds.width) / 2f;
        cboCombatDifficultyLevel.childBounds.x = (this.Bounds.width - cboCombatDifficultyLevel.childBounds.width) / 2f;
        cboStrategicDifficultyLevel.childBounds.x = (this.Bounds.width - cboStrategicDifficultyLevel.childBounds.width) / 2f;
        chkQuickStart.childBounds.x = (this.Bounds.width - chkQuickStart.childBounds.width) / 2f;
        // Centres both buttons as one block with a 10-unit gap between them. With width 600 and
        // two 200-wide buttons, Cancel x = (600 - 200 - 200 - 10) / 2 = 95, and Confirm x = 295 +
        // 10 = 305.
        this.btnCancel.childBounds.x = (this.Bounds.width - btnConfirm.childBounds.width - btnCancel.childBounds.width - 10) / 2f;
        btnConfirm.childBounds.x = btnCancel.childBounds.xMax + 10;

        // Each show resets the difficulties to Adept and Rook and clears quick start, so earlier
        // choices do not carry over.
        CombatDifficultyLevel eDifficultyLevel = CombatDifficultyLevel.d3_Adept;
        StrategicDifficultyLevel eCitybuildingDifficultyLevel = StrategicDifficultyLevel.d3_Rook;
        cboCombatDifficultyLevel.SetSelectedItem(eDifficultyLevel);
        cboStrategicDifficultyLevel.SetSelectedItem(eCitybuildingDifficultyLevel);
        chkQuickStart.SetIsOn(false);
    }
    protected override bool SubclassPreRender()
    {
        // Recentred every render, so the popup stays centred even if its size or the screen
        // changes.
        this.CenterWindow();
        return base.SubclassPreRender();
    }
    #endregion

    #region Logic
    /// <summary>
    /// Shows the popup with StartingText in the name box. When the popup is already visible, the
    /// call returns at once, keeping the existing text and callback.
    /// </summary>
    public void Show(string StartingText, StartNewWorldPopupInputDelegate InputSubmittedDelegate)
    {
        if (this.ShouldBeDrawnNextGUIFrame)
        {
            return;
        }
        // PreShow runs here only before the first initialization.
        if (!this.HasInitialized)
        {
            this.PreShow();
        }
        this.ShouldBeDrawnNextGUIFrame = true;
        this.txtWorldName.SetText(StartingText);
        this.txtWorldName.SetFocus();
        this.InputSubmittedDelegate = InputSubmittedDelegate;
        this.txtWorldName.SetFocus();
        // Makes the name box the GUI manager's active textbox, together with the focus calls.
        ZenmevelGUIManager.Instance.ActiveTextbox = this.txtWorldName;
        this.SetFocus();
    }
    #endregion
}
