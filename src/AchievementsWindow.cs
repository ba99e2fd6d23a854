/*
 * Builds and runs the achievements window, a singleton with a row of tab labels, a scrolling grid
 * listing each displayable achievement, a completion summary label and an OK button. SubclassInit
 * lays out the controls once and files the grid and summary label under the Achievements tab in
 * tabSpecificControls. Show performs first-time setup through PreShow, hides every tab-specific
 * control, then reveals the chosen tab's controls, and that rebuilds the grid rows from saved game
 * settings. The grid has an extra Steam column only while SteamworksController.IsRunning, so the
 * header and the data rows must add cells under the same condition.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AchievementsWindow: AbstractZenmevelWindow
{
  /// <summary>
  /// The single shared window; the constructor is private, so every caller goes through this
  /// instance.
  /// </summary>
  public static AchievementsWindow Instance = new AchievementsWindow();

  /// <summary>
  /// A snapshot of one achievement's state, gathered in a first pass so the summary counts can be
  /// set before any grid row is added.
  /// </summary>
  public class AchievementStatus
  {
    public Achievement Achievement;
    
    public GameImage Icon;

    public bool Complete;
    public bool SteamComplete;
    public System.DateTime CompletionDate;

    public AchievementStatus( bool Complete, System.DateTime CompletionDate, bool SteamComplete, Achievement Achievement )
    {
      this.Achievement = Achievement;
      this.Complete = Complete;
      this.CompletionDate = CompletionDate;
      this.SteamComplete = SteamComplete;
      // The icon is fixed when the status is built; a later change to Complete does not switch it.
      this.Icon = this.Complete ? Achievement.OnImage: Achievement.OffImage;
    }
  }
  
  public enum AchievementsWindowTab
  {
    Achievements,
    Length
  }
  
  /// <summary>
  /// Also used as the minimum pixel height of the header row, every data row and the summary label.
  /// </summary>
  const int MAXIMUM_HIGH_SCORES_TO_SHOW = 20;
  const int GRID_HEIGHT = 395;
  const AchievementsWindowTab DEFAULT_TAB = AchievementsWindowTab.Achievements;

  /// <summary>
  /// The window cannot be dragged and hides the game HUD while it is drawn.
  /// </summary>
  AchievementsWindow()
  {
    this.AllowsDragging = false;
    this.SuppressesGameHUD = true;
  }

  #region ReinitializeForNewGame

  protected override void SubclassReinitializeForNewGame()
  {
  }

  #endregion

  #region Show/Switch/Activate
  /// <summary>
  /// Indexes tabButtons through its int value, so it must stay below the array length of 1.
  /// </summary>
  AchievementsWindowTab currentTab = AchievementsWindowTab.Achievements;

  #endregion
  
  readonly ZenmevelButton[] tabButtons = new ZenmevelButton[1];
  /// <summary>
  /// Maps each tab to the controls it owns so that switching tabs only toggles their IsVisible
  /// flags.
  /// </summary>
  Dictionary<AchievementsWindowTab, List<AbstractZenmevelControl>> tabSpecificControls = new Dictionary<AchievementsWindowTab,List<AbstractZenmevelControl>>();
  AchievementsWindowTab tabCurrentlyAddingControlsTo = AchievementsWindowTab.Achievements;

  /// <summary>
  /// Passing IsForPreShow true forces a full refresh even when NewTab equals the current tab.
  /// </summary>
  void SwitchToTab( AchievementsWindowTab NewTab, bool IsForPreShow )
  {
    if ( currentTab != NewTab || IsForPreShow )
    {
      tabButtons[(int)currentTab].RevertTextColorToDefault();

      currentTab = NewTab;

      tabButtons[(int)currentTab].TextColor = ColorMath.Yellow;

      // Everything is hidden first and the new tab shown after, so controls from the old tab never
      // stay visible.
      HideAllTabSpecificElements();
      ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();
      ShowElementsForTab( currentTab );
    }
  }

  /// <summary>
  /// Calling this twice for the same tab adds to the existing list rather than replacing it.
  /// </summary>
  void StartAddingControlsToTab( AchievementsWindowTab Tab )
  {
    tabCurrentlyAddingControlsTo = Tab;
    if ( !tabSpecificControls.ContainsKey( tabCurrentlyAddingControlsTo ) )
      tabSpecificControls.Add( tabCurrentlyAddingControlsTo, new List<AbstractZenmevelControl>() );

    StartNewAlternateContentForUnionedArea();
  }
  /// <summary>
  /// Throws KeyNotFoundException unless StartAddingControlsToTab has already registered the current
  /// tab.
  /// </summary>
  void AddControlToCurrentTab( AbstractZenmevelControl Control )
  {
    tabSpecificControls[ tabCurrentlyAddingControlsTo ].Add( Control );
  }

  void HideAllTabSpecificElements()
  {
    foreach ( KeyValuePair<AchievementsWindowTab, List<AbstractZenmevelControl>> pair in tabSpecificControls )
    {
      foreach ( AbstractZenmevelControl control in pair.Value )
        control.IsVisible = false;
    }
  }

  void ShowElementsForTab( AchievementsWindowTab Tab )
  {
    // The indexer throws for a tab that was never registered in SubclassInit.
    List<AbstractZenmevelControl> controls = tabSpecificControls[ Tab ];
    foreach ( AbstractZenmevelControl control in controls )
      control.IsVisible = true;

    // Showing the Achievements tab rebuilds the grid every time, so each opening reflects the
    // current settings.
    if ( Tab == AchievementsWindowTab.Achievements )
      PopulateAchievementsGrid();
  }

  protected override void SubclassInit()
  {
    ZenmevelLabel lastTabControl = null;
    BeginRow();
    // Adds one label per tab value below Length; with one tab, lastTabControl ends up as the
    // Achievements label.
    for ( AchievementsWindowTab i = 0; i < AchievementsWindowTab.Length; i++ )
    {
      AchievementsWindowTab capturedTab = i;
      lastTabControl = AddLabel( 120, 26, Language.Current.GetValue( "AchievementsWindowTab_" + i.ToString() ), BitmapFontType.SommetBlackOutline, 13 );
    }
    EndRow();

    EndLayoutHorizontalSectionAndStartAnother();
    BeginUnionedArea();

    StartAddingControlsToTab( AchievementsWindowTab.Achievements );

    {
      int labelX = 90;
      // The completion column is 90 wide; with Steam a second 90-wide column follows, so the name
      // columns start at 90+2+90+2 = 184, otherwise at 92.
      int completionDateX = labelX + 2 + (SteamworksController.IsRunning ? labelX + 2 : 0);
      int iconColumnWidth = 68;
      int achievementNameColumnWidth = 190;
      int achievementDescriptionColumnWidth = 320;
      // With Steam, 184+2+68+2+190+2+320 = 768 pixels; without it, 92+2+68+2+190+2+320 = 676.
      int totalScrollingGridWidth = completionDateX + 2 + iconColumnWidth + 2 + achievementNameColumnWidth + 2 + achievementDescriptionColumnWidth;

      int achievementsLabelX;
      AddControlToCurrentTab(this.achievementsGrid = AddZenmevelGrid( totalScrollingGridWidth, AchievementsWindow.GRID_HEIGHT ) );
      {
        ZenmevelGridRow headerRow = achievementsGrid.AddRow();
        headerRow.MinimumHeight = MAXIMUM_HIGH_SCORES_TO_SHOW;
        headerRow.MaximumHeight = 60;
        // Each header cell added needs a matching AddColumn whose minimum and maximum widths are
        // equal, which fixes that column's width.
        ZenmevelGridCell headerCell = headerRow.AddCell( Language.Current.GetValue( "Achievements_Complete" ), true );
        headerCell.ForegoundColor = ColorMath.LightYellow;
        headerCell.BackgroundColor = Color.black;
        ZenmevelGridColumnDefinition column = achievementsGrid.AddColumn();
        column.MinimumWidth = labelX;
        column.MaximumWidth = labelX;
        
        if ( SteamworksController.IsRunning )
        {
          headerCell = headerRow.AddCell( Language.Current.GetValue( "Achievements_Steam" ), true );
          headerCell.ForegoundColor = ColorMath.LightYellow;
          headerCell.BackgroundColor = Color.black;
          column = achievementsGrid.AddColumn();
          column.MinimumWidth = labelX;
          column.MaximumWidth = labelX;
        }

        // The icon column gets an empty header cell so that header cells stay aligned with the
        // columns.
        headerRow.AddCell( "", true ); // For icon
        column = achievementsGrid.AddColumn();
        column.MinimumWidth = iconColumnWidth;
        column.MaximumWidth = iconColumnWidth;
        
        headerCell = headerRow.AddCell( Language.Current.GetValue( "Achievements_Name" ), true );
        headerCell.ForegoundColor = ColorMath.LightYellow;
        headerCell.BackgroundColor = Color.black;
        column = achievementsGrid.AddColumn();
        column.MinimumWidth = achievementNameColumnWidth;
        column.MaximumWidth = achievementNameColumnWidth;
        
        headerCell = headerRow.AddCell( Language.Current.GetValue( "Achievements_Description" ), true );
        headerCell.ForegoundColor = ColorMath.LightYellow;
        headerCell.BackgroundColor = Color.black;
        column = achievementsGrid.AddColumn();
        column.MinimumWidth = achievementDescriptionColumnWidth;
        column.MaximumWidth = achievementDescriptionColumnWidth;
        // The summary label is given the full grid width so that it spans the grid.
        achievementsLabelX = totalScrollingGridWidth;
      }
      AddControlToCurrentTab(this.achievementsSummaryLabel = AddLabel( achievementsLabelX, MAXIMUM_HIGH_SCORES_TO_SHOW, "", BitmapFontType.SommetBlackOutline, 13 ) );
    }

    this.closeButton = this.AddButton( 200, 26, Language.Current.GetValue( "OK" ),
      delegate
      {
        this.ShouldBeDrawnNextGUIFrame = false;
      } );

    // SetFromControls runs before the centering below because that step reads base.Bounds.width.
    this.SetFromControls();
    lastTabControl.childBounds.x = base.Bounds.width / 2 - lastTabControl.childBounds.width / 2;
    lastTabControl.CenterHorizontally = true;
  }

  protected override void SubclassPreShow()
  {
    // The close button is moved to the bottom-right corner, after the window size is known.
    this.closeButton.childBounds.y = base.Bounds.height - this.closeButton.childBounds.height;
    this.closeButton.childBounds.x = base.Bounds.width - this.closeButton.childBounds.width;
    
    this.CenterWindow();
  }

  protected override bool SubclassPreRender()
  {
    // The window is re-centered on every render, so it stays centered if the screen size changes;
    // returning true lets rendering proceed.
    this.CenterWindow();
    return true;
  }

  ZenmevelLabel achievementsSummaryLabel = null;
  ZenmevelGrid achievementsGrid = null;
  
  ZenmevelButton closeButton = null;

  public void Show( AchievementsWindowTab Tab )
  {
    // A window that is already shown is left alone, so its tab and grid are not rebuilt.
    if ( this.ShouldBeDrawnNextGUIFrame )
    {
      return;
    }
    if ( !this.HasInitialized )
    {
      // PreShow runs only before the first showing, performing one-time setup.
      base.PreShow();
    }
    this.ShouldBeDrawnNextGUIFrame = true;

    // currentTab is set directly rather than through SwitchToTab, so tab button colors are not
    // touched here.
    this.currentTab = Tab;
    HideAllTabSpecificElements();
    ShowElementsForTab( currentTab );
  }

  void PopulateAchievementsGrid()
  {
    // The argument 1 matches the header being the first row added in SubclassInit, so the data
    // rows below are the ones being replaced.
    this.achievementsGrid.ClearRowCellContents( 1, true );

    bool completed = false;
    bool steamCompleted = false;
    int numCompleted = 0;
    int numTotal = 0;
    int numGoldTotal = 0;
    int numGoldCompleted = 0;
    int numSilverTotal = 0;
    int numSilverCompleted = 0;
    int numBronzeTotal = 0;
    int numBronzeCompleted = 0;
    int achievementTypeIndex = 0;
    AchievementType currentAchievementType;
    Achievement currentAchievement;
    List<AchievementStatus> achievementStatuses = new List<AchievementStatus>();
    for ( achievementTypeIndex = 0; achievementTypeIndex < Achievement.AchievementTypesInDisplayOrder.Count; achievementTypeIndex++ )
    {
      currentAchievementType = Achievement.AchievementTypesInDisplayOrder[achievementTypeIndex];
      // Types listed for display but missing from Achievement.Achievements are skipped.
      if ( !Achievement.Achievements.ContainsKey( currentAchievementType ) )
      {
        continue; // future-proof
      }
      currentAchievement = Achievement.Achievements[currentAchievementType];
      if (!currentAchievement.IsToBeDisplayed)
      {
        continue;
      }

      completed = false;
      steamCompleted = false;
      // An achievement counts as complete when the all-time statistics hold an entry for its type;
      // that entry's value is the completion date.
      if ( Game.Instance.GameSettings.AllTimeStatistics.Achievements.ContainsKey( currentAchievement.Type ) )
      {
        completed = true;
        numCompleted++;
      }

      if ( Game.Instance.GameSettings.CompletedAchievementsSteam.ContainsKey( currentAchievement.Type ) )
      {
        steamCompleted = true;
      }
      
      // Incomplete entries get DateTime.Now only as a filler, because their date cell is left
      // blank.
      achievementStatuses.Add( new AchievementStatus(
        completed, completed ? Game.Instance.GameSettings.AllTimeStatistics.Achievements[currentAchievement.Type] : DateTime.Now,
        steamCompleted, currentAchievement ) );
      numTotal++;
      switch (currentAchievement.Level)
      {
        case AchievementLevel.Gold:
          numGoldTotal++;
          if (completed)
          {
            numGoldCompleted++;
          }
          break;
        case AchievementLevel.Silver:
          numSilverTotal++;
          if (completed)
          {
            numSilverCompleted++;
          }
          break;
        case AchievementLevel.Bronze:
        // Any level other than Gold or Silver is counted as Bronze.
        default:
          numBronzeTotal++;
          if (completed)
          {
            numBronzeCompleted++;
          }
          break;
      }
    }

    // Only the overall count appears, such as "12/40" followed by the localized total text.
    achievementsSummaryLabel.SetText( numCompleted + "/" + numTotal + " " +
      Language.Current.GetValue( "Achievements_Header_Total" ) );
    ZenmevelGridRow row;
    ZenmevelGridCell cell;
    foreach (AchievementStatus achievementStatus in achievementStatuses)
    {
      row = achievementsGrid.AddRow();
      row.MinimumHeight = MAXIMUM_HIGH_SCORES_TO_SHOW;
      row.MaximumHeight = 200;
      
      // Cells are added in the same order as the header columns: completion date, optional Steam
      // flag, icon, name, description.
      cell = row.AddCell( ( achievementStatus.Complete ) ? achievementStatus.CompletionDate.ToShortDateString() : "", BitmapFontType.SommetBlackOutline, 10 );
      if (achievementStatus.Complete)
      {
        cell.ForegoundColor = ColorMath.LightGreen;
      }
      
      // This cell is added only when the Steam column was created in SubclassInit, so rows and
      // columns line up.
      if (SteamworksController.IsRunning)
      {
        cell = row.AddCell((achievementStatus.SteamComplete) ? Language.Current.GetValue("Yes") : "", BitmapFontType.SommetBlackOutline, 10);
      }
      
      cell = row.AddCell( achievementStatus.Icon );
      
      cell = row.AddCell( achievementStatus.Achievement.Name, BitmapFontType.SommetBlackOutline, 11 );
      if ( achievementStatus.Complete )
      {
        cell.ForegoundColor = ColorMath.LightGreen;
      }
      cell = row.AddCell( achievementStatus.Achievement.Description, BitmapFontType.SommetBlackOutline, 11 );
      if ( achievementStatus.Complete )
      {
        cell.ForegoundColor = ColorMath.LightGreen;
      }
    }
  }
  
  public void Close()
  {
    this.ShouldBeDrawnNextGUIFrame = false;
  }

  protected override bool CustomHandleKeyboard( KeyBind Bind )
  {
    // Cancel closes the window and returns true to report the key as handled; every other bind
    // returns false.
    if ( Bind == KeyBind.Cancel )
    {
      this.Close();
      return true;
    }

    return false;
  }
}
