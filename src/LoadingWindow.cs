/*
 * Shows a centred progress label in a window that blocks play while assets load, while a
 * multi-stage process runs, or after a cross-chunk fade-out has stalled. PerformPreGUILogic
 * decides each frame whether the window should appear. It keeps that decision in
 * WouldBeShownIfNotBlocked, but holds the window back while a confirm, license-key or
 * connection-status window is due to draw. SubclassPreRender then picks the label text by
 * priority: the multi-stage message first, then the count of remaining items, then the
 * chunk-generation wait, then generic loading. Cached last values stop the first two texts from
 * being rebuilt when nothing has changed.
 */
using System;
using UnityEngine;

public class LoadingWindow : AbstractZenmevelWindow
{
    private ZenmevelLabel label;

    /// <summary>
    /// The constructor is private, so this field is the only instance.
    /// </summary>
    public static LoadingWindow Instance = new LoadingWindow();

    /// <summary>
    /// Holds the visibility decision before other windows are allowed to block it, so it stays
    /// readable even while the window is held back.
    /// </summary>
    public bool WouldBeShownIfNotBlocked = false;

    /// <summary>
    /// None and -1 cannot match a running process, so the first real step always differs and writes
    /// the label.
    /// </summary>
    private MultiStageProcessType lastMultiStageProcess = MultiStageProcessType.None;
    private int lastMultiStageProcessStep = -1;
    private string lastLabelText = "";
    /// <summary>
    /// The remaining-items branch only runs when the count is above zero, so the first real count
    /// never equals this starting 0.
    /// </summary>
    private int lastRemainingItems = 0;

    private LoadingWindow()
    {
        this.IsInterruptWindow = true;
        this.ShouldDrawUnderlyingDarkness = true;
        this.ShouldDrawUnderlyingBox = false;
        this.IsPaletteStyleWindow = true;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        
    }

    protected override void SubclassInit()
    {
        label = AddLabel(450, 75, "");
        label.CenterHorizontally = true;
        label.CenterVertically = true;
        // A loading screen must stay up until the loading conditions clear, never closed by
        // auto-close.
        CanBeAutoClosed = false;
        SetFromControls();
        CenterWindow();
    }

    protected override void SubclassPreShow()
    {
        // Clears the text from the previous showing so stale progress cannot flash before
        // SubclassPreRender writes new text.
        label.SetText("", BitmapFontType.Duel, 15);
        SetFromControls();
    }

    public override void PerformPreGUILogic()
    {
        int ri = Game.Instance.RemainingItems;
        // Shows for any multi-stage process or more than 100 remaining items. A smaller backlog
        // only shows when the game waits for all assets or is still at game start; for example, 50
        // items in normal play without the wait flag keeps it hidden.
        if (Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None || ri > 100 || (ri > 0 && Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw) || (ri > 0 && Game.Instance.RunStatus == RunStatus.GameStart))
            WouldBeShownIfNotBlocked = true;
        else
            WouldBeShownIfNotBlocked = false;

        // During a cross-chunk effect exit the window stays hidden, whatever the rules above
        // decided.
        if (Game.Instance.IsCrossChunkEffectExit)
            WouldBeShownIfNotBlocked = false;

        // Checked after the exit rule so it wins: a fade-out that finished over a second ago
        // without anything replacing it forces the window on.
        if (CrossChunkEffect.TimeSinceWasLastFinished > 1f && CrossChunkEffect.LastWasFadingOut)
            WouldBeShownIfNotBlocked = true;

        // These windows take precedence and suppress drawing only; WouldBeShownIfNotBlocked keeps
        // the raw decision.
        if (ConfirmPopup.Instance.ShouldBeDrawnNextGUIFrame
            || LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame
            || ConnectionStatusWindow.Instance.ShouldBeDrawnNextGUIFrame)
            ShouldBeDrawnNextGUIFrame = false;
        else
            ShouldBeDrawnNextGUIFrame = WouldBeShownIfNotBlocked;
    }

    protected override bool SubclassPreRender()
    {
        if (Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None)
        {
            // The text is rebuilt only when the message, the process or its step changes, so the
            // timestamp shows when the current step began.
            if (this.lastLabelText != Game.Instance.CurrentMultiStageProcessMessage ||
                this.lastMultiStageProcess != Game.Instance.CurrentMultiStageProcess ||
                this.lastMultiStageProcessStep != Game.Instance.CurrentMultiStageProcessStep)
            {
                this.lastLabelText = Game.Instance.CurrentMultiStageProcessMessage;
                this.lastMultiStageProcess = Game.Instance.CurrentMultiStageProcess;
                this.lastMultiStageProcessStep = Game.Instance.CurrentMultiStageProcessStep;

                // For example, message "Saving" at step 2 gives "Saving", then a new line with the
                // process name followed by " (2 - " and the current time ")". An empty message
                // drops the first line.
                string debug = (this.lastLabelText != "" ? this.lastLabelText + "\n" : "") + this.lastMultiStageProcess + " (" + this.lastMultiStageProcessStep + " - " + DateTime.Now + ")";
                if (!Application.isEditor)
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine(debug, Verbosity.Silent);
                label.SetText(debug, BitmapFontType.Duel, 15);
            }
        }
        else if (Game.Instance.RemainingItems > 0)
        {
            // The label is rewritten only when the count changes.
            if (this.lastRemainingItems != Game.Instance.RemainingItems)
            {
                this.lastRemainingItems = Game.Instance.RemainingItems;
                label.SetText(Language.Current.GetValue("Start_LoadingItemFromDisk") + Game.Instance.RemainingItems, BitmapFontType.Duel, 15);
            }
        }
        else if (CrossChunkEffect.TimeSinceWasLastFinished > 1f && CrossChunkEffect.LastWasFadingOut)
        {
            // Uses the same test that forced the window visible in PerformPreGUILogic.
            label.SetText(Language.Current.GetValue("Start_WaitingOnChunkGen"), BitmapFontType.Duel, 15);
        }
        else
        {
            label.SetText(Language.Current.GetValue("Start_LoadingGeneric"), BitmapFontType.Duel, 15);
        }
        // The text can change size every frame, so the window is recentred each time.
        CenterWindow();

        return true;
    }
}
