/*
 * Lets the player rename a newly chosen starting character and their profile before the character
 * pick is sent. Show stores the entity and fills both textboxes; PerformPreGUILogic keeps the
 * window visible only while that entity is set, and Close clears it through
 * ReinitializeForNewGame. Confirm queues rename requests for whichever names changed, then sends
 * the pick for the entity; Cancel closes without sending it.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class RenameNewCharacterWindow : AbstractZenmevelWindow {
    public static RenameNewCharacterWindow Instance = new RenameNewCharacterWindow();

    #region Controls

    private ZenmevelLabel lblCharacterName;
    private ZenmevelTextbox txtCharacterName;
    private ZenmevelLabel lblProfileName;
    private ZenmevelTextbox txtProfileName;
    private ZenmevelButton btnConfirm;
    private ZenmevelButton btnCancel;

    #endregion

    /// <summary>
    /// The only visibility switch: non-null shows the window, and resetting for a new game nulls
    /// it.
    /// </summary>
    public GameEntity EntityToRename = null;

    #region Constructor

    /// <summary>
    /// Drawn in the lesser popup layer over a darkened backdrop and cannot be dragged.
    /// </summary>
    private RenameNewCharacterWindow() {
        IsPaletteStyleWindow = true;

        AllowsDragging = false;

        ShouldDrawUnderlyingDarkness = true;

        this.DrawLayer = DrawLayer.GUI_LesserPopups;
    }

    #endregion

    protected override void SubclassReinitializeForNewGame() {
        EntityToRename = null;
    }

    protected override void SubclassInit() {        
        ToolbarText = "";
                
        BeginRow();
        lblCharacterName = AddLabel(160, 26, Language.Current.GetValue("RenameCharacterWindow_txtCharacterNameLabel"));
        lblCharacterName.CenterVertically = true;
        txtCharacterName = AddTextbox(300, 26, "");
        // Both name boxes accept at most 20 characters.
        txtCharacterName.MaxTextLength = 20;
        EndRow();

        BeginRow();
        lblProfileName = AddLabel(160, 26, Language.Current.GetValue("RenameCharacterWindow_txtProfileNameLabel1"));
        lblProfileName.CenterVertically = true;
        txtProfileName = AddTextbox(300, 26, "");
        txtProfileName.MaxTextLength = 20;
        EndRow();

        AddLabel(160, 26, Language.Current.GetValue("RenameCharacterWindow_txtProfileNameLabel2"), BitmapFontType.SommetLight, 12);

        // Empty 20-by-10 label that only adds vertical space before the buttons.
        AddLabel(20,10,"");

        BeginRow();
        btnCancel = AddButton(200, 26, Language.Current.GetValue("Cancel"), RenameNewCharacterWindow_Cancel);
        btnConfirm = AddButton(200, 26, Language.Current.GetValue("RenameNewCharacterWindow_Confirm"), RenameNewCharacterWindow_Confirm);
        EndRow();
        
        SetFromControls();

        CenterWindow();
    }

    public void RenameNewCharacterWindow_Cancel() {
        Close();
    }

    /// <summary>
    /// Names are trimmed, then compared with invariant culture; a request is queued only for a name
    /// that differs, issued by the entity the local account currently controls. The settings
    /// username changes as soon as the account rename is queued. The pick is sent whether or not
    /// anything was renamed.
    /// </summary>
    public void RenameNewCharacterWindow_Confirm() {
        string NewName = txtCharacterName.GetText();
        NewName = NewName.Trim();
        if (!NewName.Equals(EntityToRename.CharacterInstanceSubData.CharacterName, StringComparison.InvariantCulture)) {
            QueuedAbilityUse Rename = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
                                                              Ability.Create(AbilityType.RenameStartingCharacter));
            Rename.SelectingNewCharacterID = EntityToRename.PrimaryKeyID;
            Rename.StringValueToActOn = NewName;
            Game.Instance.QueueAbilityUse(Rename);
        }

        string NewPlayerName = txtProfileName.GetText();
        NewPlayerName = NewPlayerName.Trim();
        if (!NewPlayerName.Equals(Game.Instance.LocalPlayerAccount.Username, StringComparison.InvariantCulture)) {
            QueuedAbilityUse Rename = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
                                                              Ability.Create(AbilityType.RenamePlayerAccount));
            Rename.StringValueToActOn = NewPlayerName;
            Game.Instance.QueueAbilityUse(Rename);
            // Loading a world finds this player's account by the username in the settings.
            Game.Instance.GameSettings.UsernameCurrentlyInUse = NewPlayerName;
        }

        PickNewCharacterMenu.Instance.ActuallySendPickCharacterMessage(EntityToRename);
        Close();
    }

    public override void PerformPreGUILogic() {
        ShouldBeDrawnNextGUIFrame = EntityToRename != null;
    }

    /// <summary>
    /// Centres the two buttons with a 10-pixel gap: in a 500-wide window with 200-wide buttons the
    /// pair spans 410, so Cancel starts at 45 and Confirm at 255.
    /// </summary>
    protected override void SubclassPreShow() {
        txtCharacterName.SetText(EntityToRename.GetEffectiveEntityName());
        txtProfileName.SetText(Game.Instance.LocalPlayerAccount.Username);

        float TotalWidthOfButtons = btnConfirm.childBounds.width + 10 + btnCancel.childBounds.width;
        float MiddleX = (Bounds.width / 2);

        float NewX = MiddleX - (TotalWidthOfButtons / 2);
        btnCancel.childBounds.x = NewX;
        btnConfirm.childBounds.x = btnCancel.childBounds.xMax + 10;
    }

    protected override bool SubclassPreRender() {
        CenterWindow();
        return base.SubclassPreRender();
    }

    /// <summary>
    /// Ignored while already showing or for a null entity; PreShow runs first if the window has not
    /// initialized. Focus goes to the profile box and then the character box, so the character name
    /// ends up focused.
    /// </summary>
    public void Show(GameEntity EntityToRename) {
        if (ShouldBeDrawnNextGUIFrame) return;

        if (EntityToRename == null) return;
        this.EntityToRename = EntityToRename;

        string EntityName = this.EntityToRename.GetEffectiveEntityName();

        if (!HasInitialized)
            PreShow();
        
        ZenmevelGUIManager.Instance.HideAnyVisibleInterruptWindows();
        
        ShouldBeDrawnNextGUIFrame = true;

        txtProfileName.SetText(Game.Instance.LocalPlayerAccount.Username);
        txtProfileName.SetFocus();

        txtCharacterName.SetText(EntityName);
        txtCharacterName.SetFocus();

        SetFocus();
    }

    public void Close() {
        ReinitializeForNewGame();
    }    
   
    /// <summary>
    /// Confirm and Cancel keys act like the two buttons; every other key passes through.
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind) {
        
        switch (Bind) {
            case KeyBind.Confirm:
                RenameNewCharacterWindow_Confirm();
                return true;
            case KeyBind.Cancel:
                RenameNewCharacterWindow_Cancel();
                return true;
            default:
                return false;
        }

    }
}
