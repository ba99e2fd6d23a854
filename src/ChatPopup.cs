using System;
using UnityEngine;


/// <summary>
/// A line of chat, opened in game by the OpenChatPopup bind: the typed line goes out through
/// Game.ComposeAndSendIngameChat. The message log shows in full while it is open.
/// </summary>
public class ChatPopup : AbstractZenmevelWindow
{
    public static ChatPopup Instance = new ChatPopup();

    private ZenmevelTextbox txtChat;

    private ChatPopup() : base()
    {
        this.IsPopupAndShouldPreventOtherInput = true;
        this.IsPaletteStyleWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.DrawLayer = DrawLayer.GUI_LesserPopups3;
    }

    protected override void SubclassReinitializeForNewGame()
    {
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override void SubclassInit()
    {
        this.BeginRow();
        this.txtChat = this.AddTextbox( 500, 26, "" );
        this.txtChat.MaxTextLength = 200;
        this.AddButton( 100, 26, Language.Current.GetValue( "ChatPopup_Send" ), HandleSend );
        this.EndRow();

        this.SetFromControls();
    }

    /// <summary>
    /// Opens when the bind is newly pressed in a running game with no text being typed elsewhere.
    /// </summary>
    public override void PerformPreGUILogic()
    {
        if ( this.ShouldBeDrawnNextGUIFrame )
            return;
        Game game = Game.Instance;
        if ( game.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.OpenChatPopup_UKB2] == InputSource.None )
            return;
        game.DirectControlKeyBindsWaitingForHandlingSinceInitialKeyPress[(int)KeyBind.OpenChatPopup_UKB2] = InputSource.None;
        if ( game.RunStatus != RunStatus.Running || ZenmevelGUIManager.Instance.ActiveTextbox != null )
            return;
        this.Show();
    }

    public void Show()
    {
        if ( !this.HasInitialized )
            this.PreShow();
        this.txtChat.SetText( "" );
        this.ShouldBeDrawnNextGUIFrame = true;
        this.txtChat.SetFocus();
        this.SetFocus();
    }

    protected override bool SubclassPreRender()
    {
        // Just above the bottom edge, over the message log.
        this.SetPosition( Mathf.Round( ( Game.Instance.ActualWidth - this.Bounds.width ) / 2f ), Game.Instance.ActualHeight - this.Bounds.height - 40 );

        return base.SubclassPreRender();
    }

    private void HandleSend()
    {
        string text = this.txtChat.GetText().Trim();
        if ( text.Length > 0 )
            Game.Instance.ComposeAndSendIngameChat( text );
        this.ShouldBeDrawnNextGUIFrame = false;
    }

    protected override bool CustomHandleKeyboard( KeyBind Bind )
    {
        switch ( Bind )
        {
            case KeyBind.Confirm:
                HandleSend();
                return true;
            case KeyBind.Cancel:
                this.ShouldBeDrawnNextGUIFrame = false;
                return true;
        }
        return false;
    }
}
