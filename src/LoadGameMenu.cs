/*
 * Shows a list of saved worlds and lets the player load, back up or delete one. Each subfolder of
 * the Worlds directory under Configuration.CurrentDirectory counts as a save and is listed with
 * its last write time. SubclassPreShow builds that list, and the delete path calls it again after
 * removing a folder. Selection lives in the toggle set; the Load button, a left double-click and
 * the Cancel keybind all route into the handlers here. The static tempFileDataList is scratch
 * space shared by listing, deleting and loading, and each of them clears it before use.
 */
using System;
using System.Collections.Generic;
using System.IO;

public class LoadGameMenu : AbstractZenmevelWindow
{
    public static LoadGameMenu Instance = new LoadGameMenu();

    private static readonly List<FileData> tempFileDataList = new List<FileData>();

    public class FileData
    {
        public string Filename;
        public DateTime LastUpdated;

        public FileData(string Filename, DateTime LastUpdated)
        {
            this.Filename = Filename;
            this.LastUpdated = LastUpdated;
        }
    }

    private ZenmevelButtonToggleSet<FileData> saveGameToggleSet = null;
    private ZenmevelButton cancelButton = null;

    private LoadGameMenu()
    {
        AllowsDragging = false;
       
    }

    protected override void SubclassReinitializeForNewGame()
    {
    }

    protected override void SubclassInit()
    {
        ToolbarText = Language.Current.GetValue("WindowHeader_LoadGame");
        // A left double-click with at most one item selected adds the item and tries to load. Any
        // other click replaces the selection with just this item.
        saveGameToggleSet = AddButtonToggleSet(800, 400, ZenmevelSize.Create(400, 26), null, delegate(FileData Item, bool IsDoubleClick)
        {
            if (ZenmevelMouseInput.Instance.ForGUI_GetClickType() == ClickType.Left && IsDoubleClick && saveGameToggleSet.SelectedItemCount <= 1)
            {
                saveGameToggleSet.AddSelectedItem(Item);
                HandleRequestToActuallyLoadGame();
            }
            else
            {
                saveGameToggleSet.ClearSelection();
                saveGameToggleSet.AddSelectedItem(Item);
            }
        }, delegate(FileData Item)
        {
            // Builds one row: the folder name in light green shifted left, and the last write time
            // shifted right, both raised 4 pixels.
            ZenmevelGUIContent content = ZenmevelGUIContent.GetNextFree();
            content.Text = Item.Filename;
            content.TextColor = ColorMath.LightGreen;
            content.TextOffset.X -= 100;
            content.TextOffset.Y -= 4;
            content.SecondaryText = Item.LastUpdated.ToString();
            content.SecondaryTextOffset.X += 50;
            content.SecondaryTextOffset.Y -= 4;
            return content;
        });

        BeginRow();
        cancelButton = AddButton(100, 26, Language.Current.GetValue("Cancel"), delegate
        {
            ShouldBeDrawnNextGUIFrame = false;
        });

        // Spacer sized so the row matches the list width. It subtracts the four buttons and three
        // 20-pixel gaps (520 in all), so a list 800 wide gives a spacer of 280.
        AddLabel((int)saveGameToggleSet.childBounds.width - 100 - 20 - 120 - 20 - 100 - 20 - 140, 20, "");
        AddButton(120, 26, Language.Current.GetValue("CreateBackup"), delegate
        {
            FileData fileData = saveGameToggleSet.GetFirstSelectedItemOrNull();
            if (fileData == null)
            {
                Popup.Instance.Show(Language.Current.GetValue("CannotBackupWithoutSelectedSave"), "", false, OptOutType.None);
            }
            else
            {
                Game.Instance.PlaySound("TabChange", SoundType.Interface);
                string backupSavedAs = World.Instance.BackupWorldFromDisk(fileData.Filename);
                // A success popup appears only when a non-empty name is returned, and that name
                // fills the localized message.
                if (backupSavedAs != "")
                    Popup.Instance.Show(string.Format(Language.Current.GetValue("BackupSuccessful"), backupSavedAs), "", false, OptOutType.None);
            }
        });

        AddLabel(20, 20, "");
        AddButton(100, 26, Language.Current.GetValue("Delete"), delegate
        {
            Game.Instance.PlaySound("TabChange", SoundType.Interface);
            tempFileDataList.Clear();
            tempFileDataList.AddRange(saveGameToggleSet.GetSelectedItems());
            // Deletion needs exactly one selected save; none or several just show a notice.
            if (tempFileDataList.Count != 1)
            {
                Game.Instance.ShowModelessPopup(Language.Current.GetValue("NoSave"), Language.Current.GetValue("DeleteNoSaveSelected"));
            }
            else
            {
                // The name is copied before the confirm popup because tempFileDataList may be
                // cleared and refilled by other handlers before the user confirms.
                string fileToDelete = tempFileDataList[0].Filename;
                ConfirmPopup.Instance.Show(string.Format(Language.Current.GetValue("DeleteSave"), fileToDelete), "", delegate
                {
                    // Removes the whole world folder recursively, then reruns SubclassPreShow so
                    // the list no longer shows it.
                    Directory.Delete(Configuration.CurrentDirectory + "Worlds/" + fileToDelete, true);
                    SubclassPreShow();
                }, null);
            }
        });

        AddLabel(20, 20, "");
        AddButton(140, 26, Language.Current.GetValue("Load"), delegate
        {
            HandleRequestToActuallyLoadGame();
        });
        EndRow();
        SetFromControls();
    }

    protected override void SubclassPreShow()
    {
        // Any exception while reading the disk is swallowed. SetItems is then skipped and the list
        // keeps its previous items.
        try
        {
            string worldDirectory = Configuration.CurrentDirectory + "Worlds/";
            if (!Directory.Exists(worldDirectory)) Directory.CreateDirectory(worldDirectory);
            string[] allFoundWorldFiles = Directory.GetDirectories(worldDirectory);
            tempFileDataList.Clear();
            for (int i = 0; i < allFoundWorldFiles.Length; i++)
            {
                string directoryNameWithoutPath = Path.GetFileName(allFoundWorldFiles[i]);
                if (!directoryNameWithoutPath.StartsWith("."))
                    tempFileDataList.Add(new FileData(directoryNameWithoutPath, File.GetLastWriteTime(allFoundWorldFiles[i])));
            }

            saveGameToggleSet.SetItems(tempFileDataList);
        }
        catch (Exception)
        {
        }
    }

    protected override bool SubclassPreRender()
    {
        CenterWindow();

        return true;
    }

    private void HandleRequestToActuallyLoadGame()
    {
        tempFileDataList.Clear();
        tempFileDataList.AddRange(saveGameToggleSet.GetSelectedItems());
        // Loading goes ahead only with exactly one selection and while RunStatus is GameStart;
        // otherwise the request does nothing.
        if (tempFileDataList.Count == 1)
        {
            if (Game.Instance.RunStatus == RunStatus.GameStart)
            {
                ShouldBeDrawnNextGUIFrame = false;
                MainMenu.Instance.LoadOrBackupGame(tempFileDataList[0].Filename);
            }
        }
    }

    protected override bool CustomHandleKeyboard(KeyBind Bind)
    {
        switch (Bind)
        {
        case KeyBind.Cancel:
            // Cancel is forwarded to the cancel button as its keyboard confirm. Before
            // SubclassInit has created the button, the key is left unhandled.
            if (cancelButton != null)
            {
                ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = cancelButton;
                return true;
            }
            return false;
        }

        return false;
    }
}
