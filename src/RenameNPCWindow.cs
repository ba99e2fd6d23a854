/*
 * Modal popup that lets the player type a new name for one NPC. NPCToRename is the shared state:
 * it decides whether the window is drawn and supplies the entity being renamed. Show does nothing
 * while the window is already drawn; otherwise it resets the window, stores the descriptor, and
 * fills and focuses the textbox with the NPC's effective name. Confirm trims the text, queues a
 * RenameNPC ability only when the text differs from the stored character name, and then closes;
 * Cancel only closes. Closing runs the window's reinitialization, SubclassReinitializeForNewGame
 * clears NPCToRename, and PerformPreGUILogic keeps the window drawn only while that field is set.
 */
using System;
using UnityEngine;



/// <summary>
/// We only need this for a special case anyway
/// </summary>
public class RenameNPCWindow : AbstractZenmevelWindow
{
    private ZenmevelTextbox txtInput;
    private ZenmevelButton btnConfirm;
    private ZenmevelButton btnCancel;

    public NPCStateDescriptor NPCToRename = null;

    public static RenameNPCWindow Instance = new RenameNPCWindow();

    #region Constructor
    private RenameNPCWindow()
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.AllowsKeyboardNavigation = false;
        // Drawn on the GUI_LesserPopups3 layer and blocking other input while it is open.
        this.DrawLayer = DrawLayer.GUI_LesserPopups3;
    }
    #endregion

    protected override void SubclassReinitializeForNewGame()
    {
        this.NPCToRename = null;
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue("RenameNPCWindow_Header");

        this.txtInput = this.AddTextbox(300, 26, "");
        // Input is capped at 20 characters; trimming on confirm can shorten it further.
        this.txtInput.MaxTextLength = 20;

        this.BeginRow();
        this.btnCancel = this.AddButton(200, 26, Language.Current.GetValue("Cancel"), RenameNPCWindow_Cancel);
        this.btnConfirm = this.AddButton(200, 26, Language.Current.GetValue("RenameNPCWindow_Confirm"), RenameNPCWindow_Confirm);
        this.EndRow();

        this.SetFromControls();
        this.CenterWindow();
    }
    public void RenameNPCWindow_Cancel()
    {
        this.Close();
    }
    public void RenameNPCWindow_Confirm()
    {
        string newName = txtInput.GetText();

        newName = newName.Trim();

        // The trimmed text is compared with CharacterName using invariant-culture rules. A name
        // that is unchanged after trimming sends nothing, for example "  Bob " when the name is
        // "Bob".
        if (!newName.Equals(this.NPCToRename.Entity.CharacterInstanceSubData.CharacterName, System.StringComparison.InvariantCulture))
        {
            QueuedAbilityUse abilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
                                                                    Ability.Create(AbilityType.RenameNPC));
            // The NPC's entity key goes in SelectingNewCharacterID and the new text in
            // StringValueToActOn, while the ability is issued by the local player's controlled
            // entity.
            abilityUse.SelectingNewCharacterID = this.NPCToRename.Entity.PrimaryKeyID;
            abilityUse.StringValueToActOn = newName;
            Game.Instance.QueueAbilityUse(abilityUse);
        }

        this.Close();
    }

    public override void PerformPreGUILogic()
    {
        // Visibility follows NPCToRename every frame, so clearing that field is what hides the
        // window.
        this.ShouldBeDrawnNextGUIFrame = NPCToRename != null;
    }

    protected override void SubclassPreShow()
    {
        // The textbox is moved to the origin and both buttons are placed 10 below it (26 + 10 =
        // 36) before SetFromControls, so the window bounds are taken from this stacked layout.
        this.txtInput.childBounds.x = 0;
        this.txtInput.childBounds.y = 0;
        this.txtInput.SetText(this.NPCToRename.Entity.GetEffectiveEntityName());

        this.btnConfirm.childBounds.y = txtInput.childBounds.yMax + 10;
        this.btnCancel.childBounds.y = txtInput.childBounds.yMax + 10;

        SetFromControls();

        // Horizontal positions are set after the bounds are known; the textbox is centered at
        // (window width - 300) / 2.
        this.txtInput.childBounds.x = (this.Bounds.width - txtInput.childBounds.width) / 2;
        this.btnConfirm.childBounds.x = btnCancel.childBounds.xMax + 10;
        this.btnCancel.childBounds.x = (this.Bounds.width - btnConfirm.childBounds.width - btnCancel.childBounds.width - 10) / 2;
    }

    protected override bool SubclassPreRender()
    {
        CenterWindow();

        return base.SubclassPreRender();
    }

    public void Show(NPCStateDescriptor NPCToRename)
    {
        // A call made while the window is already drawn is ignored, so the rename in progress is
        // not replaced.
        if (!this.ShouldBeDrawnNextGUIFrame)
        {
            // Close runs first to clear leftover state; a null descriptor or a null entity then
            // leaves the window closed.
            Close();

            if (NPCToRename == null)
                return;
            if (NPCToRename.Entity == null)
                return;
            this.NPCToRename = NPCToRename;

            string name = this.NPCToRename.Entity.GetEffectiveEntityName();

            // PreShow is called directly if the window has not initialized yet, before the textbox
            // is used.
            if (!this.HasInitialized)
                this.PreShow();

            ShouldBeDrawnNextGUIFrame = true;
            txtInput.SetText(name);
            txtInput.SetFocus();
            this.SetFocus();
        }
    }

    public void Close()
    {
        // Only reinitializes; hiding then follows from PerformPreGUILogic once NPCToRename is
        // null.
        this.ReinitializeForNewGame();
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {

        switch (Bind)
        {
            // The Confirm and Cancel keys act like the two buttons, and both keys are always
            // consumed.
            case KeyBind.Confirm:
                this.RenameNPCWindow_Confirm();
                return true;

            case KeyBind.Cancel:
                this.RenameNPCWindow_Cancel();
                return true;
        }
        return false;
    }
}
