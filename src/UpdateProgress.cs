/*
 * Singleton popup window for update downloads, drawn on the lesser-popups layer and never
 * auto-closed. SubclassInit builds a progress label and a Cancel button once. Before each render,
 * the label text is rebuilt from Game's current version and the counts of its pending and
 * downloaded update lists, and the window is recentred. Cancel works through Game's shared state:
 * it sets the cancel flag, empties the pending list, and hides the window.
 */
using System;


/// <summary>
/// Shown by Game.UpdateNonFixedAnimations while updates download: which version is coming down
/// and how many are left and done. Cancel stops after the download in progress and installs
/// nothing.
/// </summary>
public class UpdateProgress : AbstractZenmevelWindow
{
    public static UpdateProgress Instance = new UpdateProgress();

    private ZenmevelLabel lblProgress;
    private ZenmevelButton btnCancel;

    private UpdateProgress() : base()
    {
        this.IsPaletteStyleWindow = true;
        this.ShouldDrawUnderlyingBox = true;
        this.CanBeAutoClosed = false;
        this.DrawLayer = DrawLayer.GUI_LesserPopups;
    }

    protected override void SubclassInit()
    {
        this.ToolbarText = Language.Current.GetValue( "UpdateProgress_Header" );
        this.lblProgress = this.AddLabel( 400, 40, "" );
        this.btnCancel = this.AddButton( 200, 26, Language.Current.GetValue( "Cancel" ), HandleCancelClick );
        this.SetFromControls();
        // Centres the button across the window. This must come after SetFromControls, because that
        // call sets the Bounds width used here.
        this.btnCancel.childBounds.x = ( this.Bounds.width - this.btnCancel.childBounds.width ) / 2;
    }

    protected override bool SubclassPreRender()
    {
        Game game = Game.Instance;
        // The argument order (current version, updates left, updates done) must match the slots in
        // the localized format string.
        this.lblProgress.SetText( String.Format( Language.Current.GetValue( "UpdateProgress_Downloading" ),
            game.UpdateCurrentVersion, game.UpdatesToDownload.Count, game.DownloadedUpdates.Count ) );
        this.CenterWindow();

        return base.SubclassPreRender();
    }

    private void HandleCancelClick()
    {
        Game.Instance.HasCanceledUpdate = true;
        Game.Instance.UpdatesToDownload.Clear();
        this.ShouldBeDrawnNextGUIFrame = false;
    }
}
