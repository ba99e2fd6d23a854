/// <summary>
/// Builds the updater prompt afresh each time it is shown: an explanation label and three buttons
/// to download the update, run the external updater, or return to the main menu. The content is
/// cleared first so repeated shows do not stack controls.
/// </summary>
public class UpdaterLaunchWindow : AbstractZenmevelWindow
{
  public static UpdaterLaunchWindow Instance = new UpdaterLaunchWindow();
  private UpdaterLaunchWindow()
  {
  }

  protected override void SubclassReinitializeForNewGame()
  {
  }
  protected override void SubclassInit()
  {
    this.ToolbarText = Language.Current.GetValue( "UpdateLaunchWindowH" );
  }

  protected override void SubclassPreShow()
  {
    ClearAndResetWindowContent();
    // Called before the tooltip reads UpdaterFile and UpdaterArguments. The updater button calls
    // it again just before RunExternalUpdater.
    Game.Instance.SetUpdaterVariables();

    AddLabel( 450, 120, Language.Current.GetValue( "UpdateLaunchWindowExplanation" ) );
    AddButton( 450, 26, Language.Current.GetValue( "UpdateLaunchDownload" ), delegate () {
      Game.Instance.StartUpdateProcess();
    } );

    AddButton( 450, 26, Language.Current.GetValue( "UpdateLaunchUpdater" ), ( delegate () {
      Game.Instance.SetUpdaterVariables();
      Game.Instance.RunExternalUpdater( true );
    } ) ).SetMouseoverDelegate( delegate () {
      ZenmevelGUIManager.Instance.AddLineToNextTooltip( Language.Current.GetValue( "UpdatePackageMessage1" ) +
        Game.Instance.UpdaterFile + Game.Instance.UpdaterArguments +
        "\n\n" + Language.Current.GetValue( "UpdatePackageMessage2" ), TooltipLinePriorityType.Normal );
    } );

    AddButton( 450, 26, Language.Current.GetValue( "Cancel" ), delegate () {
      // Cancel closes the window and asks the main menu to draw on the next frame (the menu stays
      // hidden while another window is open).
      this.ShouldBeDrawnNextGUIFrame = false;
      MainMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
    } );

    SetFromControls();
    CenterWindow();
  }
}
