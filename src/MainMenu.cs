/*
 * Runs the game's main menu as one window whose buttons are grouped into a list per display
 * (outer, single-player, multiplayer, server launch), with only the current display's list shown.
 * SubclassInit creates every button once with its click delegate and then calls SetMenuDisplay,
 * which switches visibility, reloads the world folder names for the server-launch display and
 * rebuilds keyboard navigation. Each frame PerformPreGUILogic decides whether the menu is shown,
 * SubclassPreRender stacks and sizes the visible buttons and refreshes the updates and quick-load
 * buttons, and SubclassCustomRender draws the logo and two credits columns whose rise advances in
 * SubclassUpdateNonSim. New worlds go through StartGameButton_HandleClick, while loading runs
 * LoadOrBackupGame, then LoadGameInner, then DoActualStartWorldWithPlayerAccount.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Only one instance exists, created by the static Instance field through the private constructor;
/// the button delegates reach shared state through that field.
/// </summary>
public class MainMenu : AbstractZenmevelWindow
{
    #region Enumerations
    /// <summary>
    /// This defines the various displays on the Main Menu
    /// </summary>
    public enum MainMenuDisplay
    {
        /// <summary>
        /// Each value doubles as an index into MenuDisplayButtons, so order and count fix that
        /// array's layout; Length must stay last because it sizes the array and bounds the loops in
        /// SetMenuDisplay and SubclassInit, and every entry after OuterMenu receives the shared
        /// back button.
        /// </summary>
        OuterMenu,
        SinglePlayerMenu,
        MultiplayerMenu,
        LaunchMultiplayerWorldMenu,
        //IMPORTANT> Add new entries above this one
        Length,
    }
    #endregion

    #region Constants
    /// <summary>
    /// Page size of the server-launch world list and also the number of world slot buttons
    /// SubclassInit creates, so changing it changes both the paging arithmetic and the slot count.
    /// </summary>
    private const int ItemsPerLoadMenuPage = 10;
    /// <summary>
    /// Rise speed of the credits columns in screen units per second; SubclassUpdateNonSim
    /// multiplies it by the frame delta, so at 60 frames per second each column rises 0.25 units
    /// per frame.
    /// </summary>
    public const float columnScrollProgressStepPerSecond = 15f;
    /// <summary>
    /// Width reserved for the left credits column; SubclassPreRender subtracts it and the right
    /// width from the screen width before centering the buttons, and RenderCredits centers each
    /// line inside a 250-wide slot that matches these values.
    /// </summary>
    public const int TextScrollWidthLeft = 250;
    public const int TextScrollWidthRight = 250;
    /// <summary>
    /// Subtracted twice, once for each side, when SubclassPreRender works out the window's x
    /// position.
    /// </summary>
    public const int WindowPaddingHorizontal = 24;
    #endregion

    #region Instance
    /// <summary>
    /// Eagerly built singleton; the click delegates and the popup callbacks refer back to the menu
    /// through this field.
    /// </summary>
    public static MainMenu Instance = new MainMenu();

    /// <summary>
    /// The menu is fixed in place, draws its own background and accepts keyboard navigation; the
    /// underlying box is not drawn.
    /// </summary>
    private MainMenu()
    {
        this.AllowsDragging = false;
        this.IsWindowBackgroundDrawn = true;
        AllowsKeyboardNavigation = true;
        this.ShouldDrawUnderlyingBox = false;
    }

    /// <summary>
    /// No per-game state is reset here; what the menu shows is driven by SetMenuDisplay and the
    /// per-frame checks.
    /// </summary>
    protected override void SubclassReinitializeForNewGame()
    {
    }
    #endregion

    #region Variables
    /// <summary>
    /// Current display; indexes MenuDisplayButtons and selects behaviour in SetLoadMenuPage,
    /// SubclassPreRender, the back button handler and the keyboard map.
    /// </summary>
    private MainMenu.MainMenuDisplay menuDisplay = MainMenuDisplay.OuterMenu;

    #region Version
    /// <summary>
    /// Shown-last-frame flag, so PerformPreGUILogic resets the credits scroll exactly once when the
    /// menu goes from shown to hidden.
    /// </summary>
    public bool wasShownLastFrame = false;
    /// <summary>
    /// How far each credits column has risen; grows in SubclassUpdateNonSim only while the menu is
    /// shown and returns to zero when it hides.
    /// </summary>
    public float leftColScrollProgress = 0f;
    public float rightColScrollProgress = 0f;
    #endregion

    #region Menus
    /// <summary>
    /// Zero-based page into loadMenuWorldFiles; SetLoadMenuPage clamps it, and it can end at -1
    /// when the list is empty.
    /// </summary>
    private int loadMenuPage = 0;
    /// <summary>
    /// Bare folder names (not full paths) under the Worlds directory, refilled whenever the
    /// server-launch display opens.
    /// </summary>
    private List<String> loadMenuWorldFiles = new List<String>();
    /// <summary>
    /// Hidden unless update lists are non-empty; its two-line text is rebuilt each frame in
    /// SubclassPreRender.
    /// </summary>
    private ZenmevelButton btnUpdates = null;
    /// <summary>
    /// Text and visibility are set every frame from LastWorldFolder, so it starts with empty text.
    /// </summary>
    private ZenmevelButton btnQuickLoad = null;
    private ZenmevelButton btnLoadWorldMenuPageBack = null;
    private ZenmevelButton btnLoadWorldMenuPageForward = null;
    /// <summary>
    /// Fixed slots reused across pages; each slot's text is a world name, and its click handler
    /// reads that text back to know which world to launch.
    /// </summary>
    private ZenmevelButton[] btnLaunchMultiplayerWorldOnlyMenuItems = new ZenmevelButton[ItemsPerLoadMenuPage];
    /// <summary>
    /// One instance shared by every display except the outer menu, so it sits in several lists at
    /// once.
    /// </summary>
    private ZenmevelButton btnBackToOuter = null;
    private ZenmevelButton btnCreateNewWorld = null;
    /// <summary>
    /// Tracks which buttons are shown for which menu display
    /// </summary>
    private List<ZenmevelButton>[] MenuDisplayButtons = new List<ZenmevelButton>[(int)MainMenuDisplay.Length];
    /// <summary>
    /// Scratch list reused each frame by SubclassPreRender to collect visible buttons without
    /// allocating a new list.
    /// </summary>
    private List<ZenmevelButton> workingButtons = new List<ZenmevelButton>();
    #endregion

    /// <summary>
    /// Gap between the button window's right edge and the credits and logo area; read by
    /// SubclassPreRender and SubclassCustomRender.
    /// </summary>
    public int textAreaSpacing = 0;
    /// <summary>
    /// Cache so the disk check in GetDoesWorldExist runs only when LastWorldFolder changes instead
    /// of every frame.
    /// </summary>
    private string lastWorldFolderChecked = "";
    private bool lastWorldFolderExisted = false;
    #endregion

    #region Methods

    #region Menu control
    /// <summary>
    /// Change the display, which will affect what buttons are available
    /// </summary>
    public void SetMenuDisplay(MainMenuDisplay MenuDisplay)
    {
        this.menuDisplay = MenuDisplay;
        this.FadeInAmount = 0f;
        //First make sure all buttons are appropriately visible/invisible for this menu
        List<ZenmevelButton> listToUse;
        // Every list is hidden first because a button may belong to several lists (the back
        // button); hiding all then showing the target list leaves a shared button visible exactly
        // when the target includes it.
        for (int i = 0; i < MenuDisplayButtons.Length; i++)
        {
            listToUse = MenuDisplayButtons[i];
            for (int j = 0; j < listToUse.Count; j++)
            {
                listToUse[j].IsVisible = false;
            }
        }
        //Now show the buttons for this menu
        listToUse = MenuDisplayButtons[(int)MenuDisplay];
        for (int j = 0; j < listToUse.Count; j++)
        {
            listToUse[j].IsVisible = true;
        }
        
        //Reload the files as necessary
        switch (MenuDisplay)
        {
            // Only the server-launch display needs fresh data; the other displays just switch
            // visibility.
            case MainMenuDisplay.LaunchMultiplayerWorldMenu:
                //First the files
                Directory.CreateDirectory(Configuration.CurrentDirectory + "Worlds/"); //none yet on a new install
                String[] files = Directory.GetDirectories(Configuration.CurrentDirectory + "Worlds/");
                this.loadMenuWorldFiles.Clear();
                for (int i = 0; i < files.Length; i++)
                {
                    String name = Path.GetFileName(files[i]);
                    // Folders whose names begin with a dot are left out of the list.
                    if (name.StartsWith(".")) continue;
                    this.loadMenuWorldFiles.Add(name);
                }
                //Then the pages
                this.SetLoadMenuPage(0);
                break;
        }

        // Reapplies the stored fullscreen preference, which launching a server world turns off.
        if (Screen.fullScreen != Game.Instance.GameSettings.IsFullscreen)
            Screen.fullScreen = Game.Instance.GameSettings.IsFullscreen;

        // Must run after the visibility changes, since the map is built from the current display's
        // list.
        this.SetKeyboardNavigationMap();
    }//SetMenuDisplay

    /// <summary>
    /// Rebuilds navigation and places focus in column 0; the outer menu starts on row 1, past the
    /// updates button that is first in its list, while other displays start on row 0.
    /// </summary>
    private void SetKeyboardNavigationMap()
    {
        this.KeyboardNavigationMap = this.GetKeyboardNavigationMap();
        this.KeyboardNavigationMap.SetColumnManually(0);
        switch (this.menuDisplay)
        {
            case MainMenuDisplay.OuterMenu:
                this.KeyboardNavigationMap.SetRowManually(1);
                break;
            default:
                this.KeyboardNavigationMap.SetRowManually(0);
                break;
        }
    }//SetKeyboardNavigationMap

    /// <summary>
    /// This will set WHICH page you're on (indexing the world list), and then set buttons to appropriately reflect
    /// things like which worlds are being shown, whether you can go back or forwards, etc.
    /// </summary>
    public void SetLoadMenuPage(int PageIndex)
    {
        // Clamping example: 23 worlds give totalPages = ceil(2.3) = 3, so PageIndex 5 becomes 2
        // and -1 becomes 0; with no worlds totalPages is 0 and the page ends at -1.
        this.loadMenuPage = PageIndex;
        if (this.loadMenuPage < 0)
            this.loadMenuPage = 0;
        int totalPages = Mathf.CeilToInt(this.loadMenuWorldFiles.Count / (float)ItemsPerLoadMenuPage);
        if (this.loadMenuPage >= totalPages)
            this.loadMenuPage = totalPages - 1;
        int previousPageIndex = this.loadMenuPage - 1;
        int nextPageIndex = this.loadMenuPage + 1;
        // Page labels are one-based: on page index 1 of 3, the back button is formatted with 1 and
        // 3 and the forward button with 3 and 3; each button hides when there is no page in its
        // direction.
        if (previousPageIndex >= 0)
        {
            this.btnLoadWorldMenuPageBack.SetText(
                String.Format(Language.Current.GetValue("MainMen_btnLoadWorldBack"),
                    (previousPageIndex + 1),
                    totalPages));
            this.btnLoadWorldMenuPageBack.IsVisible = true;
        }
        else
            this.btnLoadWorldMenuPageBack.IsVisible = false;
        if (nextPageIndex < totalPages)
        {
            this.btnLoadWorldMenuPageForward.SetText(
                String.Format(Language.Current.GetValue("MainMen_btnLoadWorldForward"),
                    (nextPageIndex + 1),
                    totalPages));
            this.btnLoadWorldMenuPageForward.IsVisible = true;
        }
        else
            this.btnLoadWorldMenuPageForward.IsVisible = false;
        //Load in files until we reach that cap, and then start skipping slots
        //Keep track of new files, skipping current files where possible
        for (int i = 0; i < this.btnLaunchMultiplayerWorldOnlyMenuItems.Length; i++)
            this.btnLaunchMultiplayerWorldOnlyMenuItems[i].IsVisible = false;
        // First world index on the page, e.g. page 2 starts at 20; the clamp covers the -1 page
        // that an empty list produces.
        int fileIndex = this.loadMenuPage * ItemsPerLoadMenuPage;
        if (fileIndex < 0)
            fileIndex = 0;
        // Slots are filled only on the server-launch display; on any other display they stay
        // hidden from the loop above.
        switch (this.menuDisplay)
        {
            case MainMenuDisplay.LaunchMultiplayerWorldMenu:
                for (int i = 0; i < this.btnLaunchMultiplayerWorldOnlyMenuItems.Length; i++)
                {
                    // Slots past the end of the list stay hidden; on the last page of 23 worlds
                    // only slots 0 to 2 show.
                    if (fileIndex < this.loadMenuWorldFiles.Count)
                    {
                        this.btnLaunchMultiplayerWorldOnlyMenuItems[i].IsVisible = true;
                        this.btnLaunchMultiplayerWorldOnlyMenuItems[i].SetText(this.loadMenuWorldFiles[fileIndex]);
                    }

                    // Advances even for hidden slots, so slot i always maps to world index page
                    // times 10 plus i.
                    fileIndex++;
                }
                break;
        }
    }//SetLoadMenuPage
    #endregion

    #region Subclass Required Stuff
    /// <summary>
    /// Set up all buttons that we can at this time
    /// </summary>
    protected override void SubclassInit()
    {
        //Initialize each list
        for (int i = 0; i < this.MenuDisplayButtons.Length; i++)
        {
            // Each list must exist before the Add calls below and before SetMenuDisplay iterates
            // them all.
            this.MenuDisplayButtons[i] = new List<ZenmevelButton>();
        }

        //Keep track of what we're doing
        int CommonButtonWidth = 240;
        // Shared size for most buttons; the updates button uses height 60 to fit its two lines.
        int CommonButtonHeight = 40;
        ZenmevelButton buttonToUse;

        //Add in buttons for each list

        //Outer Menu
        //Button - Updates
        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(
            this.btnUpdates = AddButton(
            CommonButtonWidth, 60,
            Language.Current.GetValue("MainMen_btnUpdates"), BitmapFontType.Duel, delegate ()
            {
                // Opens the updater window on the next GUI frame; the main menu is not hidden
                // here.
                UpdaterLaunchWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
            }
        ));
        //Button - Quick Load
        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(
            this.btnQuickLoad = AddButton(
            CommonButtonWidth, CommonButtonHeight,
            "", BitmapFontType.Duel, delegate ()
            {
                // Quick load reuses the full load path with the remembered folder;
                // SubclassPreRender shows this button only when that folder holds a world file.
                this.LoadOrBackupGame(Game.Instance.GameSettings.LastWorldFolder);
            }
        ));
        //Button - Single Player
        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(
            AddButton(
            CommonButtonWidth, CommonButtonHeight,
            Language.Current.GetValue("MainMen_btnSinglePlayer"), BitmapFontType.Duel, delegate ()
            {
                // Switching display reruns visibility and keyboard setup through SetMenuDisplay.
                this.SetMenuDisplay(MainMenuDisplay.SinglePlayerMenu);
            }
        ));
        //Button - Multiplayer
        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(
            AddButton(
            CommonButtonWidth, CommonButtonHeight,
            Language.Current.GetValue("MainMen_btnMultiPlayer"), BitmapFontType.Duel, delegate ()
            {
                this.SetMenuDisplay(MainMenuDisplay.MultiplayerMenu);
            }
        ));
        //Button - Settings
        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(
            AddButton(
            CommonButtonWidth, CommonButtonHeight,
            Language.Current.GetValue("MainMen_btnSetting"), BitmapFontType.Duel, delegate ()
            {
                // Hides this window and opens settings; while settings is due to draw,
                // PerformPreGUILogic also keeps the menu hidden.
                this.ShouldBeDrawnNextGUIFrame = false;
                SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
            }
        ));
        //Button - Achievements
        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(
            AddButton(
            CommonButtonWidth, CommonButtonHeight,
            Language.Current.GetValue("MainMen_btnAchievements"), BitmapFontType.Duel, delegate ()
            {
                // Opens the achievements window on its achievements tab.
                AchievementsWindow.Instance.Show(AchievementsWindow.AchievementsWindowTab.Achievements);
            }
        ));
        //Button - What's New
        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(
            AddButton(
            CommonButtonWidth, CommonButtonHeight,
            Language.Current.GetValue("MainMen_btnWhatsNew"), BitmapFontType.Duel, delegate ()
            {
                // The empty catch keeps any launch exception from leaving the click handler.
                try
                {
                    // The address goes to the system's opener; without one the click does nothing.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://releasenotes.example/index.php?title=Valley_2_-_Beta_Release_Notes") { UseShellExecute = true });
                }
                catch { }
            }
        ));
        //Button - Quit
        this.MenuDisplayButtons[(int)MainMenuDisplay.OuterMenu].Add(
            AddButton(
            CommonButtonWidth, CommonButtonHeight,
            Language.Current.GetValue("MainMen_btnQuit"), BitmapFontType.Duel, delegate ()
            {
                // Asks the game to close immediately, with no confirmation.
                Game.Instance.ForceClose();
            }
        ));

        //Single-Player Menu
        this.MenuDisplayButtons[(int)MainMenuDisplay.SinglePlayerMenu].Add(
            this.btnCreateNewWorld = buttonToUse = AddButton(
            CommonButtonWidth, CommonButtonHeight,
            Language.Current.GetValue("MainMen_btnCreateNewWorld"), BitmapFontType.Duel, delegate ()
            {
                //Find the next empty world name
                String workingName = Language.Current.GetValue("WorldNameAutonumberPrefix");
                // Auto-numbering: if the plain name is taken, numbers 2, 3 and onward are tried,
                // e.g. with the plain name and number 2 both present the suggestion ends in 3; the
                // loop stops at 1000 even if that name exists, and the popup's existence check
                // below then rejects it.
                String workingFilename = Configuration.CurrentDirectory + "Worlds/" + workingName;
                if (Directory.Exists(workingFilename))
                {
                    workingFilename += " ";
                    workingName += " ";
                    int index = 2;
                    while (Directory.Exists(workingFilename + index) && index < 1000)
                        index++;
                    workingName += index;
                }
                //Show a popup, and then if you submit it with a valid name, start the game
                StartNewWorldPopup.Instance.Show(workingName,
                    delegate (String FolderName, CombatDifficultyLevel CombatDifficulty,
                    StrategicDifficultyLevel CitybuildingDifficulty, bool IsForQuickStartWorld)
                    {
                        // Returning false keeps the popup open; true accepts the name. Name
                        // validity is checked before the folder check, and an existing folder
                        // yields a popup naming it.
                        if (!Configuration.ValidateFilename(FolderName))
                            return false;
                        else if (Directory.Exists(Configuration.CurrentDirectory + "Worlds/" + FolderName))
                        {
                            Game.Instance.ShowInternalPopup("",
                                String.Format(Language.Current.GetValue("NewWorldNameAlreadyExists"), FolderName));
                            return false;
                        }
                        else
                        {
                            // Settings are saved before the world starts, so anything changed in
                            // the popup is kept even if the start fails later.
                            Game.Instance.GameSettings.SaveToDisk();
                            //Start the game
                            MainMenu.Instance.StartGameButton_HandleClick(FolderName, CombatDifficulty,
                                CitybuildingDifficulty, false, IsForQuickStartWorld);
                            return true;
                        }
                    });
            }
        ));
        // Hands off to the separate load window and hides this menu.
        this.MenuDisplayButtons[(int)MainMenuDisplay.SinglePlayerMenu].Add(
            AddButton(
            CommonButtonWidth, CommonButtonHeight,
            Language.Current.GetValue("MainMen_btnLoadWorld"), BitmapFontType.Duel, delegate ()
            {
                LoadGameMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
                MainMenu.Instance.ShouldBeDrawnNextGUIFrame = false;
            }
        ));

        //Click to make world for testing
        if (Game.Instance.IsDeveloperMode)
        {
            // The test-world button exists only when developer mode is on at initialization time.
            this.MenuDisplayButtons[(int)MainMenuDisplay.SinglePlayerMenu].Add(
                AddButton(
                    CommonButtonWidth, CommonButtonHeight,
                    Language.Current.GetValue("MainMen_btnCreateTestWorld"), BitmapFontType.Duel,
                    delegate ()
                    {
                        // Test worlds always use these fixed difficulties rather than asking the
                        // player.
                        CombatDifficultyLevel combatDifficulty = CombatDifficultyLevel.d3_Adept;
                        StrategicDifficultyLevel strategicDifficulty = StrategicDifficultyLevel.d3_Rook;

                        String testWorldName = Language.Current.GetValue("TestWorldName");
                        // Passes IsForTestWorld true and a fixed localized name;
                        // StartGameButton_HandleClick clears any folder of that name first, so the
                        // previous test world is replaced.
                        StartGameButton_HandleClick(testWorldName, combatDifficulty, strategicDifficulty, true, false);
                    }
            ));
        }//IsDeveloperMode

        //Multiplayer Menu
        //Button - Direct Connect
        this.MenuDisplayButtons[(int)MainMenuDisplay.MultiplayerMenu].Add(
            AddButton(
            CommonButtonWidth, CommonButtonHeight,
            Language.Current.GetValue("MainMen_btnMultiPlayerServerDirectConnect"), BitmapFontType.Duel, delegate ()
            {
                // Each of the three joining buttons checks trial mode first and shows a popup
                // explaining that multiplayer is unavailable instead of opening its window.
                if (Game.Instance.IsTrialModeEffective)
                {
                    Popup.Instance.Show(Language.Current.GetValue("NoMultiplayerInTrialMode_Header"),
                                Language.Current.GetValue("NoMultiplayerInTrialMode_Explanation"),
                                    false, OptOutType.None);
                }
                else
                {
                    this.ShouldBeDrawnNextGUIFrame = false;
                    DirectConnectWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                }
            }
        ));

        //Button - Find on LAN
        this.MenuDisplayButtons[(int)MainMenuDisplay.MultiplayerMenu].Add(
            AddButton(
            CommonButtonWidth, CommonButtonHeight,
            Language.Current.GetValue("MainMen_btnMultiPlayerServerOnLAN"), BitmapFontType.Duel, delegate ()
            {
                // Same trial-mode check as direct connect; otherwise this menu hides and the LAN
                // search window opens.
                if (Game.Instance.IsTrialModeEffective)
                {
                    Popup.Instance.Show(Language.Current.GetValue("NoMultiplayerInTrialMode_Header"),
                                Language.Current.GetValue("NoMultiplayerInTrialMode_Explanation"),
                                    false, OptOutType.None);
                }
                else
                {
                    this.ShouldBeDrawnNextGUIFrame = false;
                    FindLANGameWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                }
            }
        ));

        //Button - Find on Internet
        this.MenuDisplayButtons[(int)MainMenuDisplay.MultiplayerMenu].Add(
            AddButton(
            CommonButtonWidth, CommonButtonHeight,
            Language.Current.GetValue("MainMen_btnMultiPlayerServerOnInternet"), BitmapFontType.Duel, delegate ()
            {
                // Same trial-mode check; otherwise this menu hides and the internet game list
                // opens.
                if (Game.Instance.IsTrialModeEffective)
                {
                    Popup.Instance.Show(Language.Current.GetValue("NoMultiplayerInTrialMode_Header"),
                                Language.Current.GetValue("NoMultiplayerInTrialMode_Explanation"),
                                    false, OptOutType.None);
                }
                else
                {
                    this.ShouldBeDrawnNextGUIFrame = false;
                    FindInternetGames.Instance.ShouldBeDrawnNextGUIFrame = true;
                }
            }
        ));

        //Button - Launch a Server
        this.MenuDisplayButtons[(int)MainMenuDisplay.MultiplayerMenu].Add(
            AddButton(
            CommonButtonWidth, CommonButtonHeight,
            Language.Current.GetValue("MainMen_btnMultiPlayerLaunchServer"), BitmapFontType.Duel, delegate ()
            {
                // Opening this display reloads the world folder list and resets to page 0 through
                // SetMenuDisplay.
                MainMenu.Instance.SetMenuDisplay(MainMenuDisplay.LaunchMultiplayerWorldMenu);
            }
        ));

        //Launch Server World
        for (int i = 0; i < this.btnLaunchMultiplayerWorldOnlyMenuItems.Length; i++)
        {
            // Copies the loop variable so each delegate captures its own slot index instead of the
            // final value of i.
            int index = i;
            this.MenuDisplayButtons[(int)MainMenuDisplay.LaunchMultiplayerWorldMenu].Add(
                this.btnLaunchMultiplayerWorldOnlyMenuItems[i] = AddButton(
                CommonButtonWidth, CommonButtonHeight,
                "", BitmapFontType.Duel, delegate ()
                {
                    // The world name comes from the slot's own text as set by SetLoadMenuPage;
                    // double quotes are escaped so the name stays a single quoted argument.
                    String WorldFilename = MainMenu.Instance.btnLaunchMultiplayerWorldOnlyMenuItems[index].GetText();
                    if (WorldFilename != null)
                        WorldFilename = WorldFilename.Replace("\"", "\\\"");

                    //Go to the world folder and launch the game with these parameters while in server mode  
                    Screen.fullScreen = false;

                    // On Windows the game executable is started directly with server and world
                    // arguments; other platforms go through the open command, with -n for a new
                    // instance and --args passing the same flags.
                    if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
                    {
                        try
                        {
                            // Any launch exception is swallowed, so a failed launch leaves the
                            // menu as it was, apart from the fullscreen change above.
                            System.Diagnostics.Process.Start(Configuration.CurrentBaseDirectory + "Valley2.exe", " -server -world \"" + WorldFilename + "\"");
                        }
                        catch { }
                    }
                    else
                    {
                        try
                        {
                            System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo("open", "-a '" + Configuration.CurrentBaseDirectory + "Valley2.app' -n --args -server -world \"" + WorldFilename + "\"");
                            // Without the shell, the open command itself runs with the argument
                            // string built above.
                            info.UseShellExecute = false;
                            System.Diagnostics.Process.Start(info);
                        }
                        catch { }
                    }
                }
            ));
        }

        //Button - Page forward
        this.MenuDisplayButtons[(int)MainMenuDisplay.LaunchMultiplayerWorldMenu].Add(
            this.btnLoadWorldMenuPageForward = AddButton(CommonButtonWidth, CommonButtonHeight,
            "", BitmapFontType.Duel, delegate ()
            {
                // SetLoadMenuPage clamps the index, so stepping past the last page leaves the last
                // page showing.
                this.SetLoadMenuPage(this.loadMenuPage + 1);
            }));

        //Button - Page back
        this.MenuDisplayButtons[(int)MainMenuDisplay.LaunchMultiplayerWorldMenu].Add(
            this.btnLoadWorldMenuPageBack = AddButton(CommonButtonWidth, CommonButtonHeight,
            "", delegate ()
            {
                // Steps back a page; SetLoadMenuPage clamps below zero to the first page.
                this.SetLoadMenuPage(this.loadMenuPage - 1);
            }));
        
        //Back to outer
        this.btnBackToOuter = AddButton(CommonButtonWidth, CommonButtonHeight,
            Language.Current.GetValue("MainMen_btnBackToMainMenu"), BitmapFontType.Duel, delegate ()
        {
            // Back from the server-launch list goes to the multiplayer display; from any other
            // display it goes to the outer menu.
            if (MainMenu.Instance.menuDisplay == MainMenuDisplay.LaunchMultiplayerWorldMenu)
                MainMenu.Instance.SetMenuDisplay(MainMenuDisplay.MultiplayerMenu);
            else
                MainMenu.Instance.SetMenuDisplay(MainMenuDisplay.OuterMenu);
        }
            );

        //Since all of these menus have a back button, that is how we define one displayable on all of them
        for (int i = (int)MainMenuDisplay.SinglePlayerMenu; i < (int)MainMenuDisplay.Length; i++)
        {
            // Added last to each list, so the back button is the final row in every non-outer
            // display, the last visible button that SubclassPreRender sizes the window to.
            this.MenuDisplayButtons[i].Add(btnBackToOuter);
        }

        // Applies the outer-menu visibility and builds the first keyboard map; it comes after all
        // lists are filled so every button gets a defined visibility.
        this.SetMenuDisplay(MainMenuDisplay.OuterMenu);

        // Smaller text so the updates button fits its two lines.
        this.btnUpdates.CharacterSize = 10.5f;

        // The quick-load button shows the world name as main text and a smaller overlay label
        // above it.
        this.btnQuickLoad.CharacterSize = 12.0f;
        this.btnQuickLoad.OverlayCharacterSize = 10.5f;
    }//SubclassInit

    /// <summary>
    /// Starts a new world
    /// </summary>
    private void StartGameButton_HandleClick(String WorldFilename,
        CombatDifficultyLevel CombatDifficultyLevel, StrategicDifficultyLevel CitybuildingDifficulty,
        bool IsForTestWorld
        , bool IsForQuickStartWorld
        )
    {
        //Make sure there isn't an existing game in process (such as a test game some-odd area away)
        Game.Instance.ClearAllTraceOfExistingGame();

        //Set all starting parameters
        World.Instance.CurrentCombatDifficulty = CombatDifficultyLevel;
        // Combat difficulty is stored directly, strategic difficulty as its lookup entry; the
        // lowest-reached fields start equal to the chosen values.
        World.Instance.CurrentStrategicDifficulty = StrategicDifficultyLevelData.Lookup[(int)CitybuildingDifficulty];
        World.Instance.LowestCombatDifficulty = World.Instance.CurrentCombatDifficulty;
        World.Instance.LowestStrategicDifficulty = World.Instance.CurrentStrategicDifficulty.Type;
        World.Instance.WorldSize = WorldSize.Normal;
        World.Instance.IsTestWorld = IsForTestWorld;
        World.Instance.IsQuickStartWorld = IsForQuickStartWorld;
        World.Instance.WorldFilename = WorldFilename;
        // Any existing folder with this name is cleared first; if that fails, the path is shown
        // and the start stops, leaving the world fields set above in place.
        if (!World.Instance.DeleteWorldAtLocation(WorldFilename, false))
        {
            Game.Instance.ShowInternalPopup(Language.Current.GetValue("ErrorCouldNotClearWorldFolder"),
                Language.Current.GetValue("ErrorCouldNotClearWorldFolderDetails")
                + Configuration.CurrentDirectory + "Worlds/" + WorldFilename);
            return;
        }
        // Remembers the world for quick load, writing settings only when the folder actually
        // changed.
        if (Game.Instance.GameSettings.LastWorldFolder != WorldFilename)
        {
            Game.Instance.GameSettings.LastWorldFolder = WorldFilename;
            Game.Instance.GameSettings.SaveToDisk();
        }
        // Steps run in order: run status, pre-player world logic, a new player account and entity,
        // landmass generation, then the queued character selection.
        Game.Instance.SetRunStatus(RunStatus.Running);
        World.Instance.DoPrePlayerCreationInitialLogic();
        //Make the player account
        PlayerAccount playerAccount = PlayerAccount.CreateBrandNew(Game.Instance.LocalCustomerID,
            Game.Instance.GameSettings.UsernameCurrentlyInUse);
        // The account is installed before its entity is assigned, since the next line goes through
        // LocalPlayerAccount.
        Game.Instance.SetLocalPlayerAccount(playerAccount);
        //Create the player entity. Note that this doesn't save, since we haven't initialized the world at all as yet,
        //and so saving right now would have crazy effects
        Game.Instance.LocalPlayerAccount.WorldOwnerOnly_AssignNewEntity(GameEntityType.PlayerJustCreatedAccountIntermediateState, 0, 0, true);
        // The flag is raised only around landmass generation and cleared in finally, so an
        // exception during generation cannot leave it set.
        Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = true;
        try
        {
            World.Instance.GenerateNewWorldLandmass();
        }
        finally
        {
            Game.Instance.IsInInitialWorldRegionGenerationOrWorldUpgrade = false;
        }

        // Queues character selection for the new entity, prefilled with the last time period and
        // gender the player asked for.
        QueuedAbilityUse startCharacterSelectionAbilityUse = QueuedAbilityUse.Create(
            Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID,
            Ability.Create(AbilityType.StartNewCharacterSelection));
        startCharacterSelectionAbilityUse.TargetTimePeriod = Game.Instance.GameSettings.LastRequestedCharacterSelectTimePeriod;
        startCharacterSelectionAbilityUse.TargetGenderOrdinal = Game.Instance.GameSettings.LastRequestedCharacterSelectGenderOrdinal;
        Game.Instance.QueueAbilityUse(startCharacterSelectionAbilityUse);

        // The character menu waits for the choices the queued ability will supply.
        PickNewCharacterMenu.Instance.IsWaitingOnChoicesFromServer = true;

        // Drawing is held until assets finish loading.
        Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;

        // Play time is measured from here, after generation, not from the click.
        World.Instance.StartedPlayingAt = DateTime.Now;
    }//StartGameButton_HandleClick

    public bool GetDoesWorldExist(String WorldFilename)
    {
        // A world exists only if its folder holds world.dat; a folder without that file returns
        // false.
        String worldFolder = Configuration.CurrentDirectory + "Worlds/" + WorldFilename + "/";
        String worldFileName = worldFolder + "world.dat";
        if (!Directory.Exists(worldFolder) || !File.Exists(worldFileName))
            return false;
        else
            return true;
    }

    /// <summary>
    /// Either backup the particular game world, or load the particular game world. Having a single method
    /// that handles the choice keeps the UI clean
    /// </summary>
    public void LoadOrBackupGame(String WorldFilename)
    {
        // Checks run in order: world file present, filesystem lock claimed, then the optional
        // backup prompt; each failure shows a popup and stops.
        bool exists = this.GetDoesWorldExist(WorldFilename);
        if (!exists)
        {
            Game.Instance.ShowInternalPopup(Language.Current.GetValue("ErrorCouldNotLoadWorld"),
                    Language.Current.GetValue("ErrorCouldNotLoadWorldDetails")
                    + Configuration.CurrentDirectory + "Worlds/" + WorldFilename);
            return;
        }

        // The lock is claimed before the prompt, so both prompt answers continue with it already
        // held.
        if (!World.Instance.ClaimFilesystemLock(WorldFilename))
        {
            Popup.Instance.Show(Language.Current.GetValue("UnableToLoadWorldDueToFilesystemLock_Header"),
                String.Format(Language.Current.GetValue("UnableToLoadWorldDueToFilesystemLock_Explanation"),
                    World.Instance.GetWhatTheLockPathWouldBe(WorldFilename)),
                false, OptOutType.None, null);
            return;
        }

        if (Game.Instance.GameSettings.PromptForWorldFolderBackupOnLoad)
        {
            // Both answers load with transitions; they differ only in whether the world folder is
            // backed up first.
            ConfirmPopup.Instance.Show(Language.Current.GetValue("BackUpWorldFolder"),
                String.Format(Language.Current.GetValue("ConfirmBackUpWorldFolder"), WorldFilename),
                delegate ()
                {
                    //yes
                    MainMenu.Instance.LoadGameInner(WorldFilename, true, true, 0, "");
                }, delegate ()
                {
                    //no
                    MainMenu.Instance.LoadGameInner(WorldFilename, true, false, 0, "");
                },
                Language.Current.GetValue("BackUpWorldYes"),
                Language.Current.GetValue("BackUpWorldNo")
                );
        }
        else
        {
            MainMenu.Instance.LoadGameInner(WorldFilename, true, false, 0, "");
        }
    }//LoadOrBackupGame

    public void LoadGameInner(String WorldFilename, bool DoTransitions, bool BackupWorldFolder, int ForceUseCustomerID, string ForceUseUserName)
    {
        // Pending cross-chunk effects are cleared before loading so none queued earlier carry into
        // the loaded world.
        Game.Instance.QueuedCrossChunkEffects.Clear();
        if (!World.Instance.LoadWorldFromDisk(WorldFilename, BackupWorldFolder))
        {
            // The generic error is shown only if no popup is already due to draw.
            if (!Popup.Instance.ShouldBeDrawnNextGUIFrame)
            {
                Game.Instance.ShowInternalPopup(Language.Current.GetValue("ErrorCouldNotLoadWorld"),
                        Language.Current.GetValue("ErrorCouldNotLoadWorldDetails")
                        + Configuration.CurrentDirectory + "Worlds/" + WorldFilename);
            }
            return;
        }

        //Set last used world
        if (Game.Instance.GameSettings.LastWorldFolder != WorldFilename)
        {
            Game.Instance.GameSettings.LastWorldFolder = WorldFilename;
            Game.Instance.GameSettings.SaveToDisk();
        }

        World.Instance.StartedPlayingAt = System.DateTime.Now;
        PlayerAccount localPlayer = null;

        // A forced customer ID above zero and a non-empty username take priority; if no such
        // account is found, normal lookup follows. LoadOrBackupGame passes 0 and an empty name, so
        // it never uses this branch.
        if (ForceUseCustomerID > 0 && ForceUseUserName != "")
        {
            localPlayer = World.Instance.FindPlayerAccountByCustomerIDAndUsername(ForceUseCustomerID, ForceUseUserName);

            if (localPlayer != null)
            {
                DoActualStartWorldWithPlayerAccount(DoTransitions, localPlayer);
                return;
            }
        }

        // if not in debug mode (allow to skip to select username)
        if (!Game.Instance.IsDeveloperMode)
        {
            // try to find username and account of the same name
            localPlayer = World.Instance.FindPlayerAccountByCustomerIDAndUsername(Game.Instance.LocalCustomerID, Game.Instance.GameSettings.UsernameCurrentlyInUse);

            // if cannot find, try to find old account
            if (localPlayer == null)
            {
                // Falls back to an account saved under customer ID -1 with the same username, and
                // gives it the local ID unless that is also -1.
                localPlayer = World.Instance.FindPlayerAccountByCustomerIDAndUsername(-1, Game.Instance.GameSettings.UsernameCurrentlyInUse);
                // it turns out there was a old account, so reset the account id
                if (localPlayer != null)
                {
                    if (localPlayer.CustomerID == -1 && Game.Instance.LocalCustomerID != -1)
                    {
                        localPlayer.CustomerID = Game.Instance.LocalCustomerID;
                    }
                }
            }
        }

        // In developer mode the lookup above is skipped, so unless the forced branch returned,
        // localPlayer is null and the username popup always appears.
        if (localPlayer == null)
        {
            // fresh start (create a new player account)
            List<Pair<int, string>> matchingNamesToDisplay = World.Instance.FindIDUsernamePairsByCustomerID(Game.Instance.LocalCustomerID, Game.Instance.IsDeveloperMode);
            // The popup cannot be cancelled; the chosen ID and username pair goes to
            // DoActualStartWorldWithUsername.
            ChangeUsernamePopup.Instance.Show(matchingNamesToDisplay, DoActualStartWorldWithUsername, false /* can't cancel */);
            if (Game.Instance.QueuedCrossChunkEffects.Count > 0)
                Game.Instance.QueuedCrossChunkEffects.Clear();
        }
        else
            // found local username and have account
            DoActualStartWorldWithPlayerAccount(DoTransitions, localPlayer);
    }//LoadGameInner

    /// <summary>
    /// The chosen name becomes the current username only when the pair belongs to the local
    /// customer ID; a lookup that returns null is handled downstream by creating a new account.
    /// </summary>
    private static bool DoActualStartWorldWithUsername(Pair<int,string> IDUsernamePair)
    {
        if (IDUsernamePair.LeftItem == Game.Instance.LocalCustomerID)
            Game.Instance.GameSettings.UsernameCurrentlyInUse = IDUsernamePair.RightItem;
        return DoActualStartWorldWithPlayerAccount(true, World.Instance.FindPlayerAccountByCustomerIDAndUsername(IDUsernamePair.LeftItem, IDUsernamePair.RightItem));
    }

    private static bool DoActualStartWorldWithPlayerAccount(bool DoTransitions, PlayerAccount playerAccount)
    {
        Game.Instance.SetRunStatus(RunStatus.Running);
        // A missing account is replaced by a brand-new one with a fresh intermediate entity, the
        // same setup StartGameButton_HandleClick uses.
        if (playerAccount == null)
        {
            //for the rare times you aren't loading an account that actually exists, often because the underlying save is not compatible
            playerAccount = PlayerAccount.CreateBrandNew(Game.Instance.LocalCustomerID, Game.Instance.GameSettings.UsernameCurrentlyInUse);
            Game.Instance.SetLocalPlayerAccount(playerAccount);
            Game.Instance.LocalPlayerAccount.WorldOwnerOnly_AssignNewEntity(
                GameEntityType.PlayerJustCreatedAccountIntermediateState, 0, 0, true);
        }
        else

        {
            Game.Instance.SetLocalPlayerAccount(playerAccount);
        }

        // A multiplayer server process skips camera centering and distance calculation; each step
        // also needs its own data (chunk, character sub-data) to be present.
        if (Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
            && Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null)
        {
            if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk != null)
            {
                Game.Instance.CenterOnDirectlyControlledEntity();
            }
            if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData != null)
            {
                World.Instance.CalculateDistancesFromLocalCharacter(
                    Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.X,
                    Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.WorldMapLocationSim.Y, 1);
            }
        }
        //reset for itens from a save that has not been loaded in.
        if (Game.Instance.QueuedCrossChunkEffects.Count > 0)
            Game.Instance.QueuedCrossChunkEffects.Clear();

        //Enqueue movement to the saved place.
        if (Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null)
        {
            // With a saved chunk and region (neither -1), an ability is queued that enters that
            // chunk at the saved location, with a transition effect or a plain spawn depending on
            // DoTransitions; both IDs then reset to -1 so they are used once.
            if (Game.Instance.LocalPlayerAccount.SavedChunkID != -1 && Game.Instance.LocalPlayerAccount.SavedRegionID != -1)
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Loading saved chunk: " + Game.Instance.LocalPlayerAccount.SavedChunkID, Verbosity.Silent);
                QueuedAbilityUse enterNewChunkAbilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(DoTransitions ? AbilityType.PlayExitCrossChunkEffectFromMainMenu : AbilityType.SpawnInChunkWithoutTransitions));
                enterNewChunkAbilityUse.TargetChunkID = Game.Instance.LocalPlayerAccount.SavedChunkID;
                enterNewChunkAbilityUse.TargetRegionID = Game.Instance.LocalPlayerAccount.SavedRegionID;
                enterNewChunkAbilityUse.TargetPoint.X = Game.Instance.LocalPlayerAccount.deserializedCurrentlyControlledEntityLocation.X;
                enterNewChunkAbilityUse.TargetPoint.Y = Game.Instance.LocalPlayerAccount.deserializedCurrentlyControlledEntityLocation.Y;
                Game.Instance.LocalPlayerAccount.SavedChunkID = -1;
                Game.Instance.LocalPlayerAccount.SavedRegionID = -1;

                // All other queued uses are cancelled so this entry is the only ability pending.
                Game.Instance.CancelAllQueuedAbilityUses();
                Game.Instance.QueueAbilityUse(enterNewChunkAbilityUse);
            }
            else
            {
                // Without a saved chunk, only the exit effect from the main menu is queued.
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("No saved chunk to load!", Verbosity.Silent);
                QueuedAbilityUse chunkExitEffectAbilityUse = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.PlayExitCrossChunkEffectFromMainMenu));
                Game.Instance.CancelAllQueuedAbilityUses();
                Game.Instance.QueueAbilityUse(chunkExitEffectAbilityUse);
            }
        }
        // Drawing waits for assets only when transitions are wanted.
        if (DoTransitions)
            Game.Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;

        // Every window closes, including this menu, once the world is running.
        ZenmevelGUIManager.Instance.HideAllWindows();
        return true;
    }

    #endregion

    /// <summary>
    /// Keep the main menu forced in the display
    /// </summary>
    public override void PerformPreGUILogic()
    {
        // Any of these states hides the menu: server process, not at game start, a multi-stage
        // process running, items still loading, the loading window showing, init not started, or
        // the menu image fully faded.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer
            || Game.Instance.RunStatus != RunStatus.GameStart
            || Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None
            || Game.Instance.LoadingItems > 0
            || LoadingWindow.Instance.ShouldBeDrawnNextGUIFrame
            || !Game.Instance.HasStartedInit
            || Game.MainMenuImageAlpha <= 0f)
        {
            this.ShouldBeDrawnNextGUIFrame = false;
        }
        else
        {
            bool canDisplay = true;
            bool ignoreOtherWindows = false;
            if (!ignoreOtherWindows)
            {
                // Any other window due to draw hides the menu, unless that window is flagged as
                // not affecting others.
                foreach (AbstractZenmevelWindow window in ZenmevelGUIManager.Instance.AllWindows)
                {
                    if (window == this) continue;
                    if (!window.ShouldBeDrawnNextGUIFrame) continue;
                    if (window.DoesNotImpactOtherWindows) continue;

                    //We have another window open that would prevent us from drawing, so
                    //don't.
                    this.ShouldBeDrawnNextGUIFrame = false;
                    canDisplay = false;
                    break;
                }
            }

            if (canDisplay)
                this.ShouldBeDrawnNextGUIFrame = true;
        }//else if other game state stuff
        

        // The shown-last-frame flag detects the frame the menu disappears, so both credits columns
        // restart from the bottom the next time it shows.
        if (this.ShouldBeDrawnNextGUIFrame)
        {
            this.wasShownLastFrame = true;
        }
        else
        {
            if (this.wasShownLastFrame)
            {
                //If it was just disappearing, restart the display at the bottom of the text column
                this.leftColScrollProgress = 0f;
                this.rightColScrollProgress = 0f;
                this.wasShownLastFrame = false;
            }
        }
    }

    protected override void SubclassPreShow()
    {
        if (Game.Instance.RunStatus != RunStatus.GameStart)
            return;
    }

    /// <summary>
    /// Screen x where the left credits column starts; SubclassPreRender sets it from the window's
    /// right edge, and RenderCredits and the logo placement read it.
    /// </summary>
    public static int TextScrollOffsetLeft = 0;
    protected override bool SubclassPreRender()
    {
        // Only visible buttons are stacked and sized, so buttons hidden per frame (updates, quick
        // load, empty slots) leave no gaps.
        List<ZenmevelButton> buttonsToBeShowing = this.MenuDisplayButtons[(int)this.menuDisplay];
        //Make sure to only consider visible ones when sizing and aligning
        this.workingButtons.Clear();
        for(int i = 0; i < buttonsToBeShowing.Count; i++)
        {
            if (buttonsToBeShowing[i].IsVisible)
                this.workingButtons.Add(buttonsToBeShowing[i]);
        }
        //Set the size to align to the last visible button
        ZenmevelButton maxButton = workingButtons[workingButtons.Count - 1];
        // Example: a 1920-wide screen gives (1920 - 250 - 250) / 2 = 710, minus 48 padding = 662,
        // minus a 240-wide last button = 422; the result never drops below 6.
        int xValue = (Game.Instance.ActualWidth - TextScrollWidthLeft - TextScrollWidthRight) / 2;
        xValue -= WindowPaddingHorizontal * 2;
        xValue -= Mathf.CeilToInt(maxButton.childBounds.width);
        if (xValue < 6)
            xValue = 6;
        //Do all processing against master list
        float yValue = 0f;
        // yValue gathers each visible button's height plus 4, plus 20 after create-new-world, and
        // ends as the window's content height.
        for (int i = 0; i < this.workingButtons.Count; i++)
            this.AlignButton(this.workingButtons[i], 0f, ref yValue);
        // Window width follows the last visible button, which on non-outer displays is the shared
        // back button.
        this.SetWidth(Mathf.CeilToInt(maxButton.childBounds.width));
        this.SetHeight(Mathf.CeilToInt(yValue));
        this.SetX(xValue);
        // Centers the window vertically on the screen using its box height.
        this.SetY(Mathf.RoundToInt((Game.Instance.ActualHeight - this.windowBoxBounds.height) / 2f));

        // Shown only on the outer menu when official or beta updates are listed and none are
        // downloaded yet; the second line lists a count per kind, e.g. 2 official and 0 beta shows
        // only the official count.
        if ((Game.Instance.OfficialUpdates.Count > 0 || Game.Instance.BetaUpdates.Count > 0)
            && Game.Instance.DownloadedUpdates.Count == 0
            && this.menuDisplay == MainMenuDisplay.OuterMenu)
        {
            this.btnUpdates.IsVisible = true;
            this.btnUpdates.SetText(Language.FoundUpdates + "\n"
                + (Game.Instance.OfficialUpdates.Count > 0 ? (Game.Instance.OfficialUpdates.Count + " " + Language.Official + "   ") : "")
                + (Game.Instance.BetaUpdates.Count > 0 ? (Game.Instance.BetaUpdates.Count + " " + Language.Beta) : ""));
            this.btnUpdates.SetMouseoverDelegate(delegate ()
            {
                ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("UpdatesExplanation"), TooltipLinePriorityType.Normal);
            });
        }
        else
            this.btnUpdates.IsVisible = false;

        //Check to see if the last world folder still exists
        if (Game.Instance.GameSettings.LastWorldFolder == "")
            this.lastWorldFolderExisted = false;
        else if (this.lastWorldFolderChecked != Game.Instance.GameSettings.LastWorldFolder)
        {
            // The cache refreshes only when LastWorldFolder changes; an empty folder name means no
            // quick load without touching the disk.
            this.lastWorldFolderChecked = Game.Instance.GameSettings.LastWorldFolder;
            this.lastWorldFolderExisted = this.GetDoesWorldExist(Game.Instance.GameSettings.LastWorldFolder);
        }
        // Quick load shows only on the outer menu for a world that still exists, with its name as
        // main text.
        if (this.menuDisplay == MainMenuDisplay.OuterMenu && this.lastWorldFolderExisted)
        {
            this.btnQuickLoad.IsVisible = true;
            this.btnQuickLoad.SetText(Game.Instance.GameSettings.LastWorldFolder);
            this.btnQuickLoad.SetOverlayText(Language.Current.GetValue("MainMen_btnQuickLoad"));
            // The main text and overlay label are offset down and up so the two lines do not
            // overlap.
            this.btnQuickLoad.TextOffset.Y = 12;
            this.btnQuickLoad.OverlayTextOffset.Y = -7;
        }
        else
            this.btnQuickLoad.IsVisible = false;

        // Updated every frame, so the credits follow the window whenever its width or position
        // changes.
        TextScrollOffsetLeft = Mathf.RoundToInt(this.windowBoxBounds.xMax + this.textAreaSpacing);

        return base.SubclassPreRender();
    }

    /// <summary>
    /// Returns the kind of controls you can see currently in your settings. Used by the English string right now
    /// </summary>
    public static String GetCurrentControlsString()
    {
        GameSettings gs = Game.Instance.GameSettings;
        // Unknown modes fall through to the keyboard text; movement keys and the four ability keys
        // are joined into single format arguments.
        switch (Game.Instance.GameSettings.CurrentControlMode)
        {
            default:
            case ControlMode.KeyboardMode:
                return String.Format(Language.Current.GetValue("MainMen_KeyboardOnlyControls"),
                                    gs.GetHumanReadableBindingDescription(KeyBind.Ingame_Up_UKB2) + gs.GetHumanReadableBindingDescription(KeyBind.Ingame_Left_UKB2) + gs.GetHumanReadableBindingDescription(KeyBind.Ingame_Down_UKB2) + gs.GetHumanReadableBindingDescription(KeyBind.Ingame_Right_UKB2),
                                    gs.GetHumanReadableBindingDescription(KeyBind.Interact),
                                    gs.GetHumanReadableBindingDescription(KeyBind.Ingame_Jump),
                                    gs.GetHumanReadableBindingDescription(KeyBind.Ingame_UsePrimaryAbility_UKB1) + gs.GetHumanReadableBindingDescription(KeyBind.Ingame_UseSecondaryAbility_UKB2) + gs.GetHumanReadableBindingDescription(KeyBind.Ingame_UseSpecialAbility_UKB1) + gs.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAmmoAbility_UKB1),
                                    gs.GetHumanReadableBindingDescription(KeyBind.OpenMenu),
                                    gs.GetHumanReadableBindingDescription(KeyBind.Confirm),
                                    gs.GetHumanReadableBindingDescription(KeyBind.Cancel)
                                    );
            case ControlMode.GamepadAction:
                // Gamepad text uses short binding descriptions for interact and jump.
                return String.Format(Language.Current.GetValue("MainMen_GamepadControls"),
                                    gs.GetHumanReadableBindingDescription(KeyBind.Interact, ResponseType.Short),
                                    gs.GetHumanReadableBindingDescription(KeyBind.Ingame_Jump, ResponseType.Short),
                                    gs.GetHumanReadableBindingDescription(KeyBind.OpenMenu),
                                    gs.GetHumanReadableBindingDescription(KeyBind.Confirm),
                                    gs.GetHumanReadableBindingDescription(KeyBind.Cancel)
                                    );
        }
    }

    public override void SubclassUpdateNonSim(bool ShouldBeDrawnNextGUIFrame)
    {
        // Progress advances only while the menu is shown, so the credits freeze off screen and are
        // reset on hide.
        if (!ShouldBeDrawnNextGUIFrame) return;
        this.rightColScrollProgress += Game.Instance.GameDeltaTime * columnScrollProgressStepPerSecond;
        this.leftColScrollProgress += Game.Instance.GameDeltaTime * columnScrollProgressStepPerSecond;
    }

    /// <summary>
    /// The logo sits 50 units past the credits column start, 10 from the top, with its alpha
    /// following the menu image alpha.
    /// </summary>
    protected override void SubclassCustomRender(UnityRenderer R)
    {
        //Draw a logo
        R.DrawImage(Game.gameLogo, Mathf.RoundToInt(this.windowBoxBounds.xMax + this.textAreaSpacing + 50f)
            , 10, ColorMath.FromAlphaAndColor(ColorMath.White, Game.MainMenuImageAlpha),
            ShaderType.Normal, 0f, 0f, DrawFrom.UpperLeftScreen, DrawLayer.GUI_LowestFreestandingStuff);

        // Credits are drawn after the logo, on the same GUI layer.
        this.RenderCredits(R);
    }//SubclassCustomRender

    #region Credits text
    /// <summary>
    /// Renders the two scrolling credits columns
    /// </summary>
    public void RenderCredits(UnityRenderer R)
    {
        //We render two columns. Each line fades in as it rises past the bottom threshold,
        //and fades out again as it approaches the top threshold.

        Color alphaToUse;
        // Visible band for credits lines: on a 1080-high screen lines show between y 780 and y
        // 1020.
        float heightZeroThreshold = Game.Instance.ActualHeight - 300;
        float heightMaxThreshold = Game.Instance.ActualHeight - 60;
        float top, bottom, messageOffsetAmount, trueMessageAmount;
        float messageWidth, xOffset;
        int xToUse, yToUse;

        //SECTION: Render Each Column

        //START: Column One
        List<String> messages = this.GetScrollingStringsCol1();
        // The first line starts 20 above the band's lower edge minus the progress; each later line
        // is 20 lower, so later lines begin below the band and rise into it as progress grows.
        float yOffset = heightMaxThreshold - this.leftColScrollProgress - 20f;
        for (int i = 0; i < messages.Count; i++)
        {
            top = yOffset - heightZeroThreshold;
            bottom = heightMaxThreshold - yOffset;
            // Distance to the nearer band edge, positive only inside the band; within 40 of an
            // edge alpha ramps linearly, so 10 units from an edge gives alpha 0.25.
            messageOffsetAmount = top > bottom ? bottom : top;
            if (messageOffsetAmount > 0)
            {
                if (messageOffsetAmount < 40f)
                {
                    alphaToUse = ColorMath.FromAlphaAndColor(ColorMath.White, messageOffsetAmount / 40f);
                }
                else
                {
                    alphaToUse = ColorMath.White;
                }
                var actualSize = R.MeasureSpriteText(messages[i], BitmapFontType.CasinoHandwriting, 14f);
                trueMessageAmount = actualSize.Width;
                // Centers the measured text inside a 250-wide slot; a 150-wide line starts 50 in
                // from the column edge.
                messageWidth = (250f - trueMessageAmount) / 2f;
                xOffset = TextScrollOffsetLeft + messageWidth;
                xToUse = (int)(xOffset);
                yToUse = (int)(yOffset);
                R.DrawSpriteText(messages[i], xToUse, yToUse, 14f, alphaToUse, BitmapFontType.CasinoHandwriting, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
            }

            yOffset += 20f;
        }

        //START: Column Two
        messages = this.GetScrollingStringsCol2();
        // The second column uses its own progress and sits one 250-wide slot to the right of the
        // first.
        yOffset = heightMaxThreshold - this.rightColScrollProgress - 20f;

        for (int i = 0; i < messages.Count; i++)
        {
            top = yOffset - heightZeroThreshold;
            bottom = heightMaxThreshold - yOffset;
            // Same band test and fade as the first column.
            messageOffsetAmount = top > bottom ? bottom : top;
            if (messageOffsetAmount > 0)
            {
                if (messageOffsetAmount < 40f)
                {
                    alphaToUse = ColorMath.FromAlphaAndColor(ColorMath.White, messageOffsetAmount / 40f);
                }
                else
                {
                    alphaToUse = ColorMath.White;
                }
                var actualSize = R.MeasureSpriteText(messages[i], BitmapFontType.CasinoHandwriting, 14f);
                trueMessageAmount = actualSize.Width;
                messageWidth = (250f - trueMessageAmount) / 2f;
                // Offset by 250 from the left column start, then centered like the first column.
                xOffset = TextScrollOffsetLeft + 250 + messageWidth;
                xToUse = (int)(xOffset);
                yToUse = (int)(yOffset);
                R.DrawSpriteText(messages[i], xToUse, yToUse, 14f, alphaToUse, BitmapFontType.CasinoHandwriting, DrawIn.ScreenUnits, DrawLayer.GUI_LowestFreestandingStuff);
            }

            yOffset += 20f;
        }

    }//RenderCredits
    #endregion

    #region TextScroll: Sizing and Placement
    /// <summary>
    /// Aligns buttons
    /// </summary>
    private void AlignButton(ZenmevelButton ButtonToBeAligned, float ButtonX, ref float ButtonY)
    {
        // Hidden buttons are still placed, but only visible ones move y down, by their height plus
        // 4, with 20 extra below create-new-world.
        ButtonToBeAligned.childBounds.x = ButtonX;
        ButtonToBeAligned.childBounds.y = ButtonY;

        if (ButtonToBeAligned.IsVisible)
        {
            ButtonY += (ButtonToBeAligned.childBounds.height + 4);
            //Make space around create new game
            if (this.btnCreateNewWorld == ButtonToBeAligned)
                ButtonY += 20;
        }
    }
    #endregion

    #region TextScroll: Messages
    /// <summary>
    /// Contains all the upper credits text, which should stay at the upper left and scroll off
    /// </summary>
    List<String> scrollingStrings1 = null;
    private List<String> GetScrollingStringsCol1()
    {
		
        // Built once on first call and cached, so the localized headings are the ones current at
        // that moment.
        if (scrollingStrings1 == null)
        {
            scrollingStrings1 = new List<string>(22);
            scrollingStrings1.Add("ZENMEVEL GAMES, LLC");
            scrollingStrings1.Add(" ");
            scrollingStrings1.Add(Language.Current.GetValue("Intro_creditsDesign"));
            scrollingStrings1.Add("Jordan T. Reeve");
            scrollingStrings1.Add("Morgan Castell");
            scrollingStrings1.Add("Riley Ashdown");
            scrollingStrings1.Add(" ");
            scrollingStrings1.Add(Language.Current.GetValue("Intro_creditsProgramming"));
            scrollingStrings1.Add("Morgan Castell");
            scrollingStrings1.Add("Jordan T. Reeve");
            scrollingStrings1.Add(" ");
            scrollingStrings1.Add(Language.Current.GetValue("Intro_creditsMusicAndSound"));
            scrollingStrings1.Add("Tomas Oreland");
            scrollingStrings1.Add(" ");
            scrollingStrings1.Add(Language.Current.GetValue("Intro_creditsArtwork"));
            scrollingStrings1.Add("Copper Fox Art");
            scrollingStrings1.Add(" ");
            scrollingStrings1.Add(Language.Current.GetValue("Intro_creditsStoryAndWriting"));
            scrollingStrings1.Add("Jordan T. Reeve");
            scrollingStrings1.Add("Dana Whitfield");
            scrollingStrings1.Add(" ");
            scrollingStrings1.Add(Language.Current.GetValue("Intro_creditsMarketing"));
            scrollingStrings1.Add("Dana Whitfield");
            scrollingStrings1.Add(" ");
            scrollingStrings1.Add(Language.Current.GetValue("Intro_creditsQALead"));
            scrollingStrings1.Add("Riley Ashdown");
            scrollingStrings1.Add(" ");
            scrollingStrings1.Add(Language.Current.GetValue("Intro_creditsTitleTrackVocals"));
            scrollingStrings1.Add("Sky Oreland");
            scrollingStrings1.Add("Tomas Oreland");
            scrollingStrings1.Add(" ");
            scrollingStrings1.Add(Language.Current.GetValue("Intro_creditsLevelDesign"));
            scrollingStrings1.Add("Riley Ashdown");
            scrollingStrings1.Add("Jordan T. Reeve");
            scrollingStrings1.Add("Felix Marrow");
            scrollingStrings1.Add("stripedcomet");
            scrollingStrings1.Add("Abel \"Bronzebeetle\" Tarrow");
            scrollingStrings1.Add(" ");
            scrollingStrings1.Add(Language.Current.GetValue("Intro_creditsSpecialThanks"));
            scrollingStrings1.Add("Lena Reeve");
            scrollingStrings1.Add("Nora Castell");
            scrollingStrings1.Add("Sky Oreland");
            scrollingStrings1.Add("Ivy Whitfield");
            scrollingStrings1.Add("Clara Denholm");
            scrollingStrings1.Add("The Unity 3D Team");
            scrollingStrings1.Add("Oskar Halvard");
            scrollingStrings1.Add(" ");
            scrollingStrings1.Add(Language.Current.GetValue("Intro_creditsAdditionalArtwork"));
            scrollingStrings1.Add("Lucien Marchetti");
            scrollingStrings1.Add("Helix Texture Works");
            scrollingStrings1.Add("Wade Pemberton");
            scrollingStrings1.Add("Owen Latimer");
            scrollingStrings1.Add(" ");
            scrollingStrings1.Add(Language.Current.GetValue("Intro_creditsTitleTrackMastering"));
            scrollingStrings1.Add("Rex Calloway");
            scrollingStrings1.Add(" ");
            // This optional localized line and its spacer are added only when the value is
            // non-empty.
            String specials = Language.Current.GetValue("Intro_creditsSpecial");
            if (specials.Length > 0)
            {
                scrollingStrings1.Add(specials);
                scrollingStrings1.Add(" ");
            }
            scrollingStrings1.Add(" ");
            scrollingStrings1.Add(Language.Current.GetValue("Intro_copyright"));
            scrollingStrings1.Add(Language.Current.GetValue("Intro_creditsEnd"));
        }
        return scrollingStrings1;
    }//GetScrollingStringsCol1

    /// <summary>
    /// Contains all of the lower credits text, where we really don't have any control at all over
    /// what goes on since it comes from users other than us
    /// </summary>
    List<String> scrollingStrings2 = null;
    List<String> workingStrings = new List<String>();
    private List<String> GetScrollingStringsCol2()
    {
        // Built once and cached like the first column; the shuffle below therefore runs once per
        // menu instance.
        if (scrollingStrings2 == null)
        {
            scrollingStrings2 = new List<string>();
            scrollingStrings2.Add("COMMUNITY CREDITS");
            scrollingStrings2.Add(" ");
            scrollingStrings2.Add(Language.Current.GetValue("Intro_creditsAlphaTest"));
            // workingStrings is a scratch list, cleared before each name group and copied into the
            // column after shuffling.
            workingStrings.Clear();
            workingStrings.Add("Carl B. Hollister");
            workingStrings.Add("Neil Thomas Ardley");
            workingStrings.Add("Gavin Roth");
            workingStrings.Add("Hugh \"mildyak\"");
            workingStrings.Add("Sid \"@Z3RO\" Keller");
            workingStrings.Add("Beatrice Lorne");
            workingStrings.Add("Alchemy Sketch");
            workingStrings.Add("Peter Garrick");
            workingStrings.Add("Vorla");
            workingStrings.Add("Ian Fairley");
            workingStrings.Add("Lukas Brenner");
            workingStrings.Add("TwilightRover");
            workingStrings.Add("Nico Stavridis");
            workingStrings.Add("Quartzy");
            workingStrings.Add("SludgeQ");
            workingStrings.Add("Brynmor");
            workingStrings.Add("Tobbins");
            workingStrings.Add("Ravello");
            workingStrings.Add("velmoth");
            workingStrings.Add("Blazeon");
            workingStrings.Add("Pikewarden");
            workingStrings.Add("SleepyKid");
            workingStrings.Add("Baron Mittens");
            workingStrings.Add("Enzo Pellham-Ruiz");
            workingStrings.Add("Liam \"Wildfrost\" Barlow");
            workingStrings.Add("Anders Kivimaa");
            workingStrings.Add("Roland ter Horst");
            workingStrings.Add("Simon Dace");
            workingStrings.Add("R. Alan Brooks");
            workingStrings.Add("Fitz");
            workingStrings.Add("Gloomwell");
            workingStrings.Add("mrtollers");
            workingStrings.Add("kor7n");
            workingStrings.Add("Mumeiko");
            workingStrings.Add("Tora_Count");
            workingStrings.Add("Fennaro");
            workingStrings.Add("qqzzuu");
            workingStrings.Add("CleanRamen");
            workingStrings.Add("mirafonte");
            workingStrings.Add("VintageMadcap");
            workingStrings.Add("Walter Prine");
            workingStrings.Add("Hanae Torimi");
            workingStrings.Add("Cuffs");
            workingStrings.Add("Glen \"Newton\" Harte");
            workingStrings.Add("Amber_Red");
            workingStrings.Add("Jonas K.");
            workingStrings.Add("Bryce E Colbury");
            workingStrings.Add("Velinsky");
            workingStrings.Add("Ariel Shomer");
            workingStrings.Add("_Noir_Qzan");
            // Each group is shuffled with Configuration.PermanentRandom before being appended, so
            // the names under a heading vary in order while headings stay fixed.
            Configuration.Randomize<String>(workingStrings, Configuration.PermanentRandom);
            Configuration.Randomize<String>(workingStrings, Configuration.PermanentRandom);
            Configuration.Randomize<String>(workingStrings, Configuration.PermanentRandom);
            for (int i = 0; i < workingStrings.Count; i++)
                scrollingStrings2.Add(workingStrings[i]);

            scrollingStrings2.Add(" ");
            scrollingStrings2.Add(Language.Current.GetValue("Intro_creditsPlayers"));
            workingStrings.Clear();
            workingStrings.Add("faridnoor");
            workingStrings.Add("Gloomwell");
            workingStrings.Add("Fennaro");
            workingStrings.Add("mildyak");
            workingStrings.Add("kiwano");
            workingStrings.Add("velmoth");
            workingStrings.Add("Brelith");
            workingStrings.Add("gustmill");
            workingStrings.Add("Quartzy");
            workingStrings.Add("DustyJ");
            workingStrings.Add("thezfellow");
            workingStrings.Add("Fitz");
            workingStrings.Add("Benzoyl");
            workingStrings.Add("SleepyKid");
            workingStrings.Add("Mumeiko");
            workingStrings.Add("Doctor Hal4471");
            workingStrings.Add("Tovrin");
            workingStrings.Add("Dorrow");
            workingStrings.Add("omra");
            workingStrings.Add("d7xd7");
            workingStrings.Add("kor7n");
            workingStrings.Add("Duskveil");
            workingStrings.Add("Morrowsen");
            workingStrings.Add("brisaverde");
            workingStrings.Add("Kethrimos");
            workingStrings.Add("Allseer");
            workingStrings.Add("FluffyElk");
            workingStrings.Add("Grinning Wraith");
            workingStrings.Add("Vorla");
            workingStrings.Add("Tobbins");
            workingStrings.Add("Scratchmoro");
            workingStrings.Add("kbellwood");
            workingStrings.Add("GigglingLexicon");
            workingStrings.Add("Shardbreeze");
            workingStrings.Add("Plume");
            workingStrings.Add("stripedcomet");
            workingStrings.Add("Venrik");
            workingStrings.Add("Hyphen318");
            workingStrings.Add("Qorvan");
            workingStrings.Add("yuux");
            workingStrings.Add("Xolvane");
            workingStrings.Add("KazeRQ");
            workingStrings.Add("Wobblequirk");
            workingStrings.Add("Beatrice Lorne");
            workingStrings.Add("Bronzebeetle");
            workingStrings.Add("jenlor");
            workingStrings.Add("Dario");
            workingStrings.Add("odinsupreme");
            workingStrings.Add("Brelth");
            workingStrings.Add("CastilNY");
            workingStrings.Add("Grimsy");
            workingStrings.Add("TedBakerman");
            workingStrings.Add("alchemy_sketch");
            workingStrings.Add("Rafiel");
            workingStrings.Add("Bronzbeetle");
            workingStrings.Add("Valiant Wyvern");
            workingStrings.Add("TeraFork");
            workingStrings.Add("Poke7731");
            workingStrings.Add("lukasbrine");
            workingStrings.Add("Glexicon");
            workingStrings.Add("roland_ter_horst");
            workingStrings.Add("mrtollers");
            workingStrings.Add("Velmora");
            workingStrings.Add("toracount");
            workingStrings.Add("Qwylith");
            workingStrings.Add("Allsere");
            workingStrings.Add("Echidna");
            workingStrings.Add("Doctor Hal");
            workingStrings.Add("Noxilla");
            workingStrings.Add("keepsafe118");
            workingStrings.Add("Brandhelm");
            workingStrings.Add("matthiasdorne");
            workingStrings.Add("kelpodon");
            workingStrings.Add("Aquariel");
            workingStrings.Add("clockfuse");
            workingStrings.Add("Ull");
            workingStrings.Add("kemrulis");
            workingStrings.Add("Bloodmoth");
            workingStrings.Add("PaleCherub");
            // The second group is shuffled the same way as the first and appended with no trailing
            // spacer.
            Configuration.Randomize<String>(workingStrings, Configuration.PermanentRandom);
            Configuration.Randomize<String>(workingStrings, Configuration.PermanentRandom);
            Configuration.Randomize<String>(workingStrings, Configuration.PermanentRandom);
            for (int i = 0; i < workingStrings.Count; i++)
                scrollingStrings2.Add(workingStrings[i]);
        }
        return scrollingStrings2;
    }//GetScrollingStringsCol2
    #endregion

    #region Keyboard Control
    /// <summary>
    /// Gets an array layout for keyboard control
    /// </summary>
    private WindowKeyNavigationMap GetKeyboardNavigationMap()
    {
        // One column with one row per button in the current display's list in list order, hidden
        // buttons included, which is why SetKeyboardNavigationMap can aim at fixed rows.
        WindowKeyNavigationMap keys = WindowKeyNavigationMap.Create();
        List<ZenmevelButton> workingButtons = this.MenuDisplayButtons[(int)this.menuDisplay];
        for (int i = 0; i < workingButtons.Count; i++)
        {
            keys.AddControl(workingButtons[i], 0, i, 1, 1, false);
        }
        return keys;
    }//GetKeyboardNavigationMap

    /// <summary>
    /// Handle cancel on the keyboard
    /// </summary>
    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        // Cancel is turned into a confirm press on the back button when that button is enabled and
        // visible; returning false reports the key as not handled here.
        switch (Bind)
        {
            case KeyBind.Cancel:
                //In smaller menus, send to the back button
                if (this.btnBackToOuter.IsEnabled && this.btnBackToOuter.IsVisible)
                {
                    ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnBackToOuter;
                    return true;
                }
                return false;
            default:
                return false;
        }
    }//CustomHandleKeyboard
    #endregion
    #endregion
}//MainMenu
