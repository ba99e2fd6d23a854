/*
 * A singleton settings window lays out four tabs of controls once in SubclassInit and records
 * every tabbed control in a per-tab list, so switching tabs hides every recorded control and then
 * shows one tab's list. Each time the window is shown, SubclassPreShow copies the values in
 * Game.Instance.GameSettings into the controls, snapshots the three volumes and opens the Game
 * tab. Volume sliders write into GameSettings as they move, so the change can be heard at once;
 * Cancel, the Cancel key binding and the buttons that leave for controls screens write the
 * snapshot back. Save checks the window size, copies every control back into GameSettings, shuts
 * networking down if the port or MTU changed, writes the settings to disk and applies resolution
 * and vsync.
 */
using Ionic.Zip;
using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using UnityEngine;
using System.Linq;

public class SettingsMenu : AbstractZenmevelWindow
{
	/// <summary>
	/// The only instance, since the constructor is private; controls are not built until
	/// SubclassInit runs, so the control fields stay null before then.
	/// </summary>
	public static SettingsMenu Instance = new SettingsMenu();

	private SettingsMenu()
	{
		this.AllowsDragging = false;
		this.SuppressesGameHUD = true;
		this.AllowsKeyboardNavigation = false;
	}

	private const SettingsWindowTab DEFAULT_TAB = SettingsWindowTab.Game;

	/// <summary>
	/// The tab whose button is highlighted and whose controls are visible; it also indexes
	/// tabButtons, and SubclassPreShow resets it to Game on every show.
	/// </summary>
	private SettingsWindowTab currentTab = SettingsWindowTab.Game;
	/// <summary>
	/// One button per real tab, sized by the Length sentinel and indexed by the enum's integer
	/// value, so Game is 0 and Networking is 3.
	/// </summary>
	private readonly ZenmevelButton[] tabButtons = new ZenmevelButton[(int)SettingsWindowTab.Length];
	/// <summary>
	/// Filled only while SubclassInit runs. Controls added without AddControlToCurrentTab, such as
	/// the bottom row with Cancel and Save, are in no list and so are never hidden by tab
	/// switching.
	/// </summary>
	private Dictionary<SettingsWindowTab, List<AbstractZenmevelControl>> tabSpecificControls
		= new Dictionary<SettingsWindowTab, List<AbstractZenmevelControl>>();
	/// <summary>
	/// Cursor read by AddControlToCurrentTab; it starts at Game but has no list until
	/// StartAddingControlsToTab creates one.
	/// </summary>
	private SettingsWindowTab tabCurrentlyAddingControlsTo = SettingsWindowTab.Game;

	/// <summary>
	/// Tab order here is button order in the header row. A new tab also needs a localization key of
	/// its name plus "Settings" and a StartAddingControlsToTab call, or ShowElementsForTab will not
	/// find its list.
	/// </summary>
	private enum SettingsWindowTab
	{
		Game,
		Graphics,
		Audio,
		Networking,
		/// <summary>
		/// Sentinel count of tabs; it must stay last because loops and the tabButtons size run up
		/// to it.
		/// </summary>
		Length
	}

	private ZenmevelTextbox gameDataDirectoryTextbox = null;
	private ZenmevelToggle automaticallyCheckForUpdatesOnGameStartToggle = null;
	private ZenmevelToggle promptForWorldFolderBackupOnLoadToggle = null;
	private ZenmevelToggle enableMouseAimingToggle = null;
	private ZenmevelToggle allowSkippingOfTextInterjectionsWithCancelButtonToggle = null;
	private ZenmevelToggle alignCameraCloserToVerticalCenterOfPlayerToggle = null;
	private ZenmevelToggle askForConfirmationOfMoveOrdersToggle = null;
	private ZenmevelTextbox networkPortTextbox = null;
	private ZenmevelTextbox maximumTransmissionUnitTextbox = null;
	private ZenmevelTextbox usernameTextbox = null;
	private ZenmevelToggle useGameWindowSizeToggle = null;
	private ZenmevelTextbox gameWindowWidthTextbox = null;
	private ZenmevelTextbox gameWindowHeightTextbox = null;
	private ZenmevelToggle isFullscreenToggle = null;
	private ZenmevelSingleSelectDropdown<ScreenResolutionData> fullscreenResolutionDropdown = null;
	private ZenmevelSingleSelectDropdown<string> texturepackDropdown = null;
	private ZenmevelHorizontalSlider<int> fullscreenRefreshSlider = null;
	private ZenmevelToggle reduceVisualStimulationToggle = null;
	private ZenmevelToggle useVSyncToggle = null;
	private ZenmevelToggle showFPSInChatLogToggle = null;
	private ZenmevelToggle showImagesLoadingDuringGameplayInChatLogToggle = null;
	private ZenmevelToggle disableAdditiveBlendingToggle = null;
	private ZenmevelToggle disableWeatherPrecipitation1Toggle = null;
	private ZenmevelToggle disableWeatherPrecipitation2Toggle = null;
	private ZenmevelToggle disableWeatherPrecipitation3Toggle = null;
	private ZenmevelToggle disableParallaxBackgroundsToggle = null;
	private ZenmevelTextbox doubleTapMillisecondsTextbox = null;
	private ZenmevelToggle enableChatLogOffModeToggle = null;
	public ZenmevelSingleSelectDropdown<DesiredCompression> desiredCompressionDropdown = null;
	private ZenmevelHorizontalSlider<int> musicVolumeSlider = null;
	private ZenmevelHorizontalSlider<int> ambientTrackVolumeSlider = null;
	private ZenmevelHorizontalSlider<int> soundVolumeSlider = null;
	private ZenmevelToggle disableMusicToggle = null;
	private ZenmevelToggle disableSoundToggle = null;
	/// <summary>
	/// Set by the resolution dropdown's selection callback and by SubclassPreShow. It stays null
	/// when no list entry matches, and Save then leaves the stored fullscreen size unchanged.
	/// </summary>
	private ScreenResolutionData currentlySelectedFullscreenResolutionData = null;

	protected override void SubclassReinitializeForNewGame()
	{
	}

	/// <summary>
	/// Re-highlights the tab buttons and swaps which controls are visible. The early return skips
	/// work when the tab is already current, but SubclassPreShow passes IsForPreShow true so the
	/// highlight and visibility are reapplied even when the window reopens on the tab it already
	/// had.
	/// </summary>
	private void SwitchToTab(SettingsWindowTab NewTab, bool IsForPreShow)
	{
		if (this.currentTab == NewTab && !IsForPreShow)
			return;

		// Put the old tab's button back to normal colour and style before currentTab moves on, or
		// two buttons would stay highlighted.
		this.tabButtons[(int)this.currentTab].RevertTextColorToDefault();
		this.tabButtons[(int)this.currentTab].UnselectedStyle = Game.defMenuTab;

		this.currentTab = NewTab;

		// Highlight the new tab's button in yellow with the highlighted tab style.
		this.tabButtons[(int)this.currentTab].TextColor = ColorMath.Yellow;
		this.tabButtons[(int)this.currentTab].UnselectedStyle = Game.defMenuTabHighlighted;

		//do this last, so that we don't end up having a combobox
		//that is left open once a new window comes up
		this.HideAllTabSpecificElements();
		ZenmevelGUIManager.Instance.CloseExpandedDropdownAndActiveTextbox();

		// Runs after every tabbed control has been hidden, so exactly one tab's controls end up
		// visible.
		this.ShowElementsForTab(this.currentTab);
	}

	/// <summary>
	/// Points the cursor at a tab and creates its list on first use; calling it again for the same
	/// tab appends to that tab's list. It also begins a new alternate content in the unioned area,
	/// so each tab's layout starts over in the same region of the window.
	/// </summary>
	private void StartAddingControlsToTab(SettingsWindowTab Tab)
	{
		this.tabCurrentlyAddingControlsTo = Tab;
		if (!this.tabSpecificControls.ContainsKey(this.tabCurrentlyAddingControlsTo))
			this.tabSpecificControls.Add(this.tabCurrentlyAddingControlsTo, new List<AbstractZenmevelControl>());

		this.StartNewAlternateContentForUnionedArea();
	}

	/// <summary>
	/// Records a control under the tab the cursor points at; StartAddingControlsToTab must have run
	/// for that tab first, or the dictionary lookup throws KeyNotFoundException.
	/// </summary>
	private void AddControlToCurrentTab(AbstractZenmevelControl Control)
	{
		this.tabSpecificControls[this.tabCurrentlyAddingControlsTo].Add(Control);
	}

	/// <summary>
	/// Hides every control in every tab's list, not just the current tab's.
	/// </summary>
	private void HideAllTabSpecificElements()
	{
		foreach (KeyValuePair<SettingsWindowTab, List<AbstractZenmevelControl>> kvp in this.tabSpecificControls)
		{
			foreach (AbstractZenmevelControl control in kvp.Value)
				control.IsVisible = false;
		}
	}

	/// <summary>
	/// The indexer throws if the tab has no list; SubclassInit gives each of the four tabs one.
	/// </summary>
	private void ShowElementsForTab(SettingsWindowTab Tab)
	{
		List<AbstractZenmevelControl> controls = this.tabSpecificControls[Tab];
		foreach (AbstractZenmevelControl control in controls)
			control.IsVisible = true;
	}

	//remember these to make sure we can revert when appropriate
	private int StartingSoundVolume = 0;
	private int StartingMusicVolume = 0;
	private int StartingAmbientTrackVolume = 0;
	/// <summary>
	/// Snapshot taken at the end of SubclassPreShow, after the sliders were set from the same
	/// values, so it holds the volumes as they were when the window opened.
	/// </summary>
	private void RememberStartingVolume()
	{
		GameSettings GS = Game.Instance.GameSettings;
		this.StartingSoundVolume = GS.SoundVolume;
		this.StartingMusicVolume = GS.MusicVolume;
		this.StartingAmbientTrackVolume = GS.AmbientTrackVolume;
	}

	/// <summary>
	/// Undoes any live slider changes by writing the snapshot back into GameSettings; nothing is
	/// written to disk here.
	/// </summary>
	private void RevertToStartingVolume()
	{
		Game.Instance.GameSettings.SoundVolume = this.StartingSoundVolume;
		Game.Instance.GameSettings.MusicVolume = this.StartingMusicVolume;
		Game.Instance.GameSettings.AmbientTrackVolume = this.StartingAmbientTrackVolume;
	}

	/// <summary>
	/// Called from every volume slider's change callback and from the default-levels button. It
	/// reads all three sliders whichever one moved, and writes into GameSettings without saving, so
	/// the audio follows the sliders until Save or a revert.
	/// </summary>
	private void TemporarilyChangeRealVolume()
	{
		Game.Instance.GameSettings.SoundVolume = this.soundVolumeSlider.GetSelectedItem();
		Game.Instance.GameSettings.MusicVolume = this.musicVolumeSlider.GetSelectedItem();
		Game.Instance.GameSettings.AmbientTrackVolume = this.ambientTrackVolumeSlider.GetSelectedItem();
	}

	/// <summary>
	/// Builds the whole layout once: the tab header row, a unioned area holding all four tabs'
	/// controls, then a bottom row that every tab shares. Controls are left empty here;
	/// SubclassPreShow fills them.
	/// </summary>
	protected override void SubclassInit()
	{
		this.ToolbarText = Language.Current.GetValue("WindowHeader_Settings");

		//tabs
		this.BeginRow();
		// Walks the enum from Game up to, but not including, the Length sentinel.
		for (SettingsWindowTab tab = SettingsWindowTab.Game; tab < SettingsWindowTab.Length; ++tab)
		{
			// The for variable is shared across iterations, so each lambda needs its own copy;
			// capturing tab directly would make every button switch to Length and index past the
			// end of tabButtons.
			SettingsWindowTab tabForDelegate = tab;
			// The label key is the enum name plus "Settings", for example "AudioSettings".
			this.tabButtons[(int)tab] = this.AddButton(140, 26, Language.Current.GetValue(tab.ToString() + "Settings"), () => {
				this.SwitchToTab(tabForDelegate, false); } );
			this.tabButtons[(int)tab].UnselectedStyle = Game.defMenuTab;
			this.tabButtons[(int)tab].TextColor = ColorMath.AlmostWhite;
		}
		this.EndRow();

		// Starts a new horizontal section, so the tab content sits below the header row.
		this.EndLayoutHorizontalSectionAndStartAnother();

		// Opens the shared area that each StartAddingControlsToTab call adds alternate content to;
		// it is closed by EndUnionedArea after the Networking tab.
		this.BeginUnionedArea();

		#region First column of General tab
		this.StartAddingControlsToTab(SettingsWindowTab.Game);

		// Empty labels here and below are spacers that only take up layout space.
		this.AddControlToCurrentTab(this.AddLabel(30, 30, ""));

		// Leaves for the input bindings menu without saving, so live volume changes are reverted
		// first and this window is hidden.
		this.AddControlToCurrentTab(this.AddButton(360, 40, Language.Current.GetValue("ViewControls"), () => {
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			this.RevertToStartingVolume();
			this.ShouldBeDrawnNextGUIFrame = false;
			InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
		}));


		// Same exit pattern as View Controls, but it opens the popup for loading default bindings.
		this.AddControlToCurrentTab(this.AddButton(360, 40, Language.Current.GetValue("LoadControlDefaults"), () => {
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			this.RevertToStartingVolume();
			this.ShouldBeDrawnNextGUIFrame = false;
			LoadInputBindingsPopup.Instance.Show();
		}));

		this.AddControlToCurrentTab(this.AddLabel(30, 30, ""));

		// Toggles get no change callback; their state is only read when Save is pressed.
		this.AddControlToCurrentTab(this.automaticallyCheckForUpdatesOnGameStartToggle = this.AddToggle(360/*width*/, 20/*height*/, Language.Current.GetValue("chkAutomaticallyCheckForUpdates"), null));
		this.AddControlToCurrentTab(this.allowSkippingOfTextInterjectionsWithCancelButtonToggle = this.AddToggle(360/*width*/, 20/*height*/, Language.Current.GetValue("chkAllowSkippingOfTextInterjectionsWithCancelButton"), null));
		this.AddControlToCurrentTab(this.alignCameraCloserToVerticalCenterOfPlayerToggle = this.AddToggle(360/*width*/, 20/*height*/, Language.Current.GetValue("chkAlignCameraCloserToVerticalCenterOfPlayer"), null));
		this.AddControlToCurrentTab(this.askForConfirmationOfMoveOrdersToggle = this.AddToggle(360/*width*/, 20/*height*/, Language.Current.GetValue("askForConfirmationOfMoveOrdersToggle"), null));
		this.AddControlToCurrentTab(this.promptForWorldFolderBackupOnLoadToggle = this.AddToggle(360/*width*/, 20/*height*/, Language.Current.GetValue("chkPromptForWorldFolderBackupOnLoad"), null));

		this.AddControlToCurrentTab(this.enableMouseAimingToggle = this.AddToggle(360/*width*/, 20/*height*/, Language.Current.GetValue("chkEnableMouseAiming"), null));
		this.enableMouseAimingToggle.SetMouseoverDelegate(() => {
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("chkEnableMouseAiming_Tooltip")); } );

		// Kept so its vertical position can be matched with the opt-out reset button in the other
		// column.
		ZenmevelButton achievementsButton;
		this.AddControlToCurrentTab(achievementsButton = this.AddButton(360, 40, Language.Current.GetValue("MainMen_btnAchievements"), () => {
			ZenmevelGUIManager.Instance.PlayThatClickingSoundThatChrisAlwaysAsksFor();
			AchievementsWindow.Instance.Show(AchievementsWindow.AchievementsWindowTab.Achievements);
		}));


		// Starts the second column; the cursor still points at Game, so these controls belong to
		// the Game tab too.
		EndLayoutColumnAndStartAnother();
		#endregion

		#region Second column of General tab
		this.AddControlToCurrentTab(this.AddLabel(30, 30, ""));
		// Opens the license keys window on top; unlike View Controls it neither hides this window
		// nor reverts volumes.
		this.AddControlToCurrentTab(this.AddButton(360, 40, Language.Current.GetValue("LicenseKeysAndExpansions"), () => {
			LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame = true; } ));
		this.AddControlToCurrentTab(this.AddLabel(30, 70, ""));

		this.AddControlToCurrentTab(this.enableChatLogOffModeToggle = this.AddToggle(360/*width*/, 20/*height*/, Language.Current.GetValue("enableChatLogOffModeToggle"), null));
		this.enableChatLogOffModeToggle.SetMouseoverDelegate(() => {
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("enableChatLogOffModeToggle_Tooltip")); } );

		this.BeginRow();
		ZenmevelLabel doubleTapLabel = this.AddLabel(160, 26, Language.Current.GetValue("Settings_DoubleTapMilliseconds"), BitmapFontType.SommetLight, 14f, true);
		this.AddControlToCurrentTab(doubleTapLabel);
		doubleTapLabel.SetMouseoverDelegate(() => {
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DoubleTapMilliseconds_Tooltip")); });
		// Accepts integer text only; Save reads it with Convert.ToInt32 into
		// DoubleTapMilliseconds.
		this.AddControlToCurrentTab(this.doubleTapMillisecondsTextbox = this.AddTextbox(80, 26, ""));
		this.doubleTapMillisecondsTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
		this.doubleTapMillisecondsTextbox.SetMouseoverDelegate(() => {
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DoubleTapMilliseconds_Tooltip")); });
		this.EndRow();

		this.AddControlToCurrentTab(this.AddLabel(30, 30, ""));
		ZenmevelButton button;
		// Clears every opt-out flag in GameSettings at once when clicked, without waiting for
		// Save, and Cancel does not undo it. After creation the two buttons are moved to the lower
		// of their two y positions so the columns line up.
		this.AddControlToCurrentTab(button = this.AddButton(360, 40, Language.Current.GetValue("ResetMessageOptOuts"), () => {
			ZenmevelGUIManager.Instance.PlayThatClickingSoundThatChrisAlwaysAsksFor();
			for (int i = 0; i < Game.Instance.GameSettings.OptOutStatuses.Length; i++)
				Game.Instance.GameSettings.OptOutStatuses[i] = false;
		}));

		//sync these up so that the columns look good
		if (button.childBounds.y < achievementsButton.childBounds.y)
			button.childBounds.y = achievementsButton.childBounds.y;
		else
			achievementsButton.childBounds.y = button.childBounds.y;
		#endregion

		#region The Graphics tab
		// From here every control is recorded under the Graphics tab.
		this.StartAddingControlsToTab(SettingsWindowTab.Graphics);

		this.AddControlToCurrentTab(this.AddLabel(30, 15, ""));
		this.AddControlToCurrentTab(this.AddLabel(300, 20, Language.Current.GetValue("WindowSettings")));
		this.BeginRow();
		// One row holds the size-window toggle, the width box, an "x" label and the height box;
		// Save only accepts widths from 800 to 6000 and heights from 600 to 6000.
		this.AddControlToCurrentTab(this.useGameWindowSizeToggle = this.AddToggle(170, 20, Language.Current.GetValue("SizeWindow"), null));
		this.AddControlToCurrentTab(this.gameWindowWidthTextbox = this.AddTextbox(80, 26, ""));
		this.gameWindowWidthTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
		this.AddControlToCurrentTab(this.AddLabel(20, 26, "x", BitmapFontType.SommetLight, 14f, true));
		this.AddControlToCurrentTab(this.gameWindowHeightTextbox = this.AddTextbox(80, 26, ""));
		this.gameWindowHeightTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
		this.EndRow();

		this.AddControlToCurrentTab(this.AddLabel(300, 26, Language.Current.GetValue("Settings_FullscreenResolution")));
		// Created with no items; SubclassPreShow supplies ScreenResolutionData.List. Selecting an
		// entry only records it in currentlySelectedFullscreenResolutionData, which Save reads,
		// and each entry is shown by its Name.
		this.AddControlToCurrentTab(this.fullscreenResolutionDropdown = this.AddSingleSelect<ScreenResolutionData>(360, 26, null,
			(ScreenResolutionData NewSelection) =>
			{
				this.currentlySelectedFullscreenResolutionData = NewSelection;
			},
			(ScreenResolutionData Item) =>
			{
				return Item.Name;
			}));

		this.AddControlToCurrentTab(this.isFullscreenToggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_chkIsFullscreen"), null));
		this.isFullscreenToggle.SetMouseoverDelegate(() =>
				{
					ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_chkIsFullscreen_ToolTip"));
				});
		this.AddControlToCurrentTab(this.AddLabel(300, 26, Language.Current.GetValue("Settings_FullscreenRefresh")));
		// The refresh slider's items are the integers 0 through 299, each stored at the index
		// equal to its value.
		int[] refreshRates = new int[300];
		for (int i = 0; i < refreshRates.Length; i++)
			refreshRates[i] = i;
		this.AddControlToCurrentTab(this.fullscreenRefreshSlider = this.AddHorizontalSlider<int>(300, 20, 50, refreshRates, null, null));
		this.fullscreenRefreshSlider.SetMouseoverDelegate(() =>
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_FullscreenRefresh_Tooltip"));
		});

		this.AddControlToCurrentTab(this.AddLabel(300, 20, Language.Current.GetValue("desiredCompressionDropdown")));
		// The four compression choices are fixed; each is shown through the key
		// "DesiredCompression_Name_" plus its enum name, for example
		// "DesiredCompression_Name_LowCompressed".
		this.AddControlToCurrentTab(this.desiredCompressionDropdown = this.AddSingleSelect<DesiredCompression>(360, 26, new DesiredCompression[] { DesiredCompression.LowCompressed, DesiredCompression.MediumCompressed, DesiredCompression.SemiCompressed, DesiredCompression.HeavilyCompressed }, null,
			(DesiredCompression Item) =>
			{
				return Language.Current.GetValue("DesiredCompression_Name_" + Item);
			}));
		// Tooltips are per item, built the same way from "DesiredCompression_Description_" plus
		// the item name.
		this.desiredCompressionDropdown.SetItemMouseoverDelegate((DesiredCompression Item) =>
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("DesiredCompression_Description_" + Item), TooltipLinePriorityType.DropdownItem);
		});

		this.AddControlToCurrentTab(this.AddLabel(300, 26, Language.Current.GetValue("Settings_TexturePack")));
		// Items are texture pack folder names, added in SubclassPreShow and shown as they are; the
		// empty string stands for the default pack.
		this.AddControlToCurrentTab(this.texturepackDropdown = this.AddSingleSelect<string>(360, 26, null, null,
			(string Item) =>
			{
				return Item;
			}));
		this.texturepackDropdown.SetMouseoverDelegate(() =>
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_TexturePack_Tooltip"));
		});

		// Second Graphics column, holding the visual toggles, each with its own tooltip.
		EndLayoutColumnAndStartAnother();

		this.AddControlToCurrentTab(this.AddLabel(30, 15, ""));
		this.AddControlToCurrentTab(this.disableWeatherPrecipitation1Toggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_DisableWeatherPrecipitation1"), null));
		this.disableWeatherPrecipitation1Toggle.SetMouseoverDelegate(() =>
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DisableWeatherPrecipitation1_Tooltip"));
		});

		this.AddControlToCurrentTab(this.disableWeatherPrecipitation2Toggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_DisableWeatherPrecipitation2"), null));
		this.disableWeatherPrecipitation2Toggle.SetMouseoverDelegate(() =>
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DisableWeatherPrecipitation2_Tooltip"));
		});

		this.AddControlToCurrentTab(this.disableWeatherPrecipitation3Toggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_DisableWeatherPrecipitation3"), null));
		this.disableWeatherPrecipitation3Toggle.SetMouseoverDelegate(() =>
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DisableWeatherPrecipitation3_Tooltip"));
		});

		this.AddControlToCurrentTab(this.disableParallaxBackgroundsToggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_DisableParallaxBackgrounds"), null));
		this.disableParallaxBackgroundsToggle.SetMouseoverDelegate(() =>
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DisableParallaxBackgrounds_Tooltip"));
		});

		this.AddControlToCurrentTab(this.disableAdditiveBlendingToggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_DisableAdditiveBlending"), null));
		this.disableAdditiveBlendingToggle.SetMouseoverDelegate(() =>
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_DisableAdditiveBlending_Tooltip"));
		});

		this.AddControlToCurrentTab(this.reduceVisualStimulationToggle = this.AddToggle(360, 20, Language.Current.GetValue("ReduceVisualStimulationToggle"), null));
		this.reduceVisualStimulationToggle.SetMouseoverDelegate(() =>
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("ReduceVisualStimulationToggle_Tooltip"));
		});

		this.AddControlToCurrentTab(this.useVSyncToggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_UseVSync"), null));
		this.useVSyncToggle.SetMouseoverDelegate(() =>
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_UseVSync_Tooltip"));
		});


		this.AddControlToCurrentTab(this.showFPSInChatLogToggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_ShowFPSInChatLog"), null));
		this.showFPSInChatLogToggle.SetMouseoverDelegate(() =>
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_ShowFPSInChatLog_Tooltip"));
		});

		this.AddControlToCurrentTab(this.showImagesLoadingDuringGameplayInChatLogToggle = this.AddToggle(360, 20, Language.Current.GetValue("Settings_ShowImagesLoadingDuringGameplayInChatLog"), null));
		this.showImagesLoadingDuringGameplayInChatLogToggle.SetMouseoverDelegate(() =>
		{
			ZenmevelGUIManager.Instance.AddLineToNextTooltip(Language.Current.GetValue("Settings_ShowImagesLoadingDuringGameplayInChatLog_Tooltip"));
		});
		#endregion

		#region The Sound tab
		// From here controls are recorded under the Audio tab.
		this.StartAddingControlsToTab(SettingsWindowTab.Audio);

		this.AddControlToCurrentTab(this.AddLabel(30, 15, ""));
		this.BeginRow();
		this.AddControlToCurrentTab(this.AddLabel(200, 20, Language.Current.GetValue("MusicVolume")));
		// The music, ambient track and master sound sliders all pick from
		// Configuration.ValidVolumes, and each change goes straight into GameSettings through
		// TemporarilyChangeRealVolume.
		this.AddControlToCurrentTab(this.musicVolumeSlider = this.AddHorizontalSlider<int>(360, 20, 0, Configuration.ValidVolumes,
			(int NewItem) => { this.TemporarilyChangeRealVolume(); }, null));
		this.EndRow();

		this.BeginRow();
		this.AddControlToCurrentTab(this.AddLabel(200, 20, Language.Current.GetValue("AmbientTrackVolume")));
		this.AddControlToCurrentTab(this.ambientTrackVolumeSlider = this.AddHorizontalSlider<int>(360, 20, 0, Configuration.ValidVolumes,
			(int NewItem) => { this.TemporarilyChangeRealVolume(); }, null));
		this.EndRow();

		this.BeginRow();
		this.AddControlToCurrentTab(this.AddLabel(200, 20, Language.Current.GetValue("MasterSoundVolume")));
		this.AddControlToCurrentTab(this.soundVolumeSlider = this.AddHorizontalSlider<int>(360, 20, 0, Configuration.ValidVolumes,
			(int NewItem) => { this.TemporarilyChangeRealVolume(); }, null));
		this.EndRow();

		this.BeginRow();
		// Sets music to 70, ambient track to 60 and sound to 50, then pushes them live the way
		// dragging does; like any slider change they are reverted unless Save is pressed.
		this.AddControlToCurrentTab(this.AddButton(200, 26, Language.Current.GetValue("SetDefaultLevels"), () =>
		{
			this.musicVolumeSlider.SetSelectedItem(70);
			this.ambientTrackVolumeSlider.SetSelectedItem(60);
			this.soundVolumeSlider.SetSelectedItem(50);
			this.TemporarilyChangeRealVolume();
		}));

		// These two toggles only take effect on Save; turning music back on there also sets
		// WasMusicJustEnabled.
		this.AddControlToCurrentTab(this.disableMusicToggle = this.AddToggle(175, 20, Language.Current.GetValue("DisableMusic"), null));
		this.AddControlToCurrentTab(this.disableSoundToggle = this.AddToggle(175, 20, Language.Current.GetValue("DisableSound"), null));
		this.EndRow();
		#endregion

		#region The Networking Tab
		// From here controls are recorded under the Networking tab.
		this.StartAddingControlsToTab(SettingsWindowTab.Networking);

		this.AddControlToCurrentTab(this.AddLabel(30, 15, ""));
		this.BeginRow();
		this.AddControlToCurrentTab(this.AddLabel(250, 20, Language.Current.GetValue("NetworkPort")));
		this.AddControlToCurrentTab(this.networkPortTextbox = this.AddTextbox(70, 26, ""));
		this.networkPortTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
		// Limits the port to 0 through 65535, the full range of a 16-bit port number.
		this.networkPortTextbox.MinimumValueDelegate = (ZenmevelTextbox a) => { return 0; };
		this.networkPortTextbox.MaximumValueDelegate = (ZenmevelTextbox a) => { return 65535; };
		this.EndRow();

		this.BeginRow();
		this.AddControlToCurrentTab(this.AddLabel(250, 20, Language.Current.GetValue("MTU")));
		this.AddControlToCurrentTab(this.maximumTransmissionUnitTextbox = this.AddTextbox(70, 26, ""));
		this.maximumTransmissionUnitTextbox.ValidationType = ZenmevelTextboxValidationType.INTEGER;
		// The MTU box accepts 0 through 99999.
		this.maximumTransmissionUnitTextbox.MinimumValueDelegate = (ZenmevelTextbox a) => { return 0; };
		this.maximumTransmissionUnitTextbox.MaximumValueDelegate = (ZenmevelTextbox a) => { return 99999; };
		this.EndRow();

		this.BeginRow();
		this.AddControlToCurrentTab(this.AddLabel(180, 20, Language.Current.GetValue("Username")));
		this.AddControlToCurrentTab(this.usernameTextbox = this.AddTextbox(140, 26, ""));
		// Usernames are capped at 20 characters; Save does not store the name while running as a
		// multiplayer client.
		this.usernameTextbox.MaxTextLength = 20;
		this.EndRow();

		// Two spacer columns and a new horizontal section place the help text and link buttons
		// below the input fields.
		EndLayoutColumnAndStartAnother();

		this.AddControlToCurrentTab(this.AddLabel(30, 20, ""));

		EndLayoutColumnAndStartAnother();

		this.AddControlToCurrentTab(this.AddLabel(20, 30, ""));
		this.AddControlToCurrentTab(this.AddLabel(30, 46, ""));

		EndLayoutHorizontalSectionAndStartAnother();

		this.AddControlToCurrentTab(this.AddLabel(20, 30, ""));
		this.AddControlToCurrentTab(this.AddLabel(300, 20, Language.Current.GetValue("grpNetworkHelp"),
			BitmapFontType.SommetBlackOutline, 11f));

		this.AddControlToCurrentTab(this.AddAutosizedMultiLineLabel(Language.Current.GetValue("lblNetworkingDetailedHelp"),
			BitmapFontType.SommetBlackOutline, 11f, 750));

		this.BeginRow();
		// Each link button opens a web page through the operating system's shell; every exception
		// is swallowed, so a missing handler leaves the game running with nothing opened.
		this.AddControlToCurrentTab(this.AddButton(200, 20, Language.Current.GetValue("lnkPortForward"), () =>
		{
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			try { Process.Start(new ProcessStartInfo("http://portforward.com/help/portforwarding.htm") { UseShellExecute = true }); } catch { } //to the system's opener, if any
		}));
		this.AddControlToCurrentTab(this.AddButton(200, 20, Language.Current.GetValue("lnkWhatIsMyIP"), () =>
		{
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			try { Process.Start(new ProcessStartInfo("http://whatismyipaddress.com/") { UseShellExecute = true }); } catch { } //to the system's opener, if any
		}));
		this.AddControlToCurrentTab(this.AddButton(200, 20, Language.Current.GetValue("lnkAVWWTechSupport"), () =>
		{
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			try { Process.Start(new ProcessStartInfo("http://www.gamestudio.example/forums/index.php/board,93.0.html") { UseShellExecute = true }); } catch { } //to the system's opener, if any
		}));
		this.EndRow();

		// Closes the tabbed area; nothing added after this is in a tab list, so it stays visible
		// on every tab.
		this.EndUnionedArea();
		#endregion

		this.AddLabel(20, 10, "");
		this.BeginRow();
		this.AddLabel(300, 26, Language.Current.GetValue("GameDataDir")).CenterVertically = true;
		// Read-only display of Configuration.CurrentDirectory, filled in SubclassPreShow.
		this.gameDataDirectoryTextbox = this.AddTextbox(450, 26, "");
		this.gameDataDirectoryTextbox.IsEnabled = false;
		this.EndRow();

		this.BeginRow();
		this.AddLabel(440, 20, "");
		// Drops every unsaved edit: volumes are reverted in GameSettings, and the other controls
		// are simply refilled from GameSettings the next time the window is shown. The escape menu
		// reopens only during play and not when running as a multiplayer server.
		this.AddButton(150, 26, Language.Current.GetValue("Cancel"), () =>
		{
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			this.RevertToStartingVolume();
			this.ShouldBeDrawnNextGUIFrame = false;
			if (Game.Instance.RunStatus != RunStatus.GameStart
				&& Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
				EscapeMenu.Instance.Show();
		});
		// Checks the window size first and stops with a popup if it is out of range, storing
		// nothing and keeping the window open; otherwise it copies every control into
		// GameSettings, saves, applies the display changes and hides the window.
		this.AddButton(150, 26, Language.Current.GetValue("Save"), () =>
		{
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			GameSettings GS = Game.Instance.GameSettings;
			int windowWidth = Convert.ToInt32(this.gameWindowWidthTextbox.GetText());
			int windowHeight = Convert.ToInt32(this.gameWindowHeightTextbox.GetText());
			// Width must be 800 to 6000 inclusive: 1920 passes, 640 is rejected with the width
			// popup.
			if (windowWidth > 6000 || windowWidth < 800)
			{
				Game.Instance.ShowPopup(Language.Current.GetValue("InvalidSettings"), Language.Current.GetValue("InvalidWindowWidth"));
				return;
			}
			// Height must be 600 to 6000 inclusive: 1080 passes, 480 is rejected with the height
			// popup.
			if (windowHeight > 6000 || windowHeight < 600)
			{
				Game.Instance.ShowPopup(Language.Current.GetValue("InvalidSettings"), Language.Current.GetValue("InvalidWindowHeight"));
				return;
			}

			//if we're turning music back on from being off, make it play next chance we get
			if (!this.disableMusicToggle.GetIsOn() && GS.DisableMusic)
				Game.Instance.WasMusicJustEnabled = true;

			// Both flags compare against GameSettings before NetworkPort and
			// MaximumTransmissionUnit are overwritten further down; computed afterwards they would
			// always be false.
			bool wasNetworkReset = Convert.ToInt32(this.networkPortTextbox.GetText()) != GS.NetworkPort;
			bool wasMTUReset = Convert.ToInt32(this.maximumTransmissionUnitTextbox.GetText()) != GS.MaximumTransmissionUnit;

			#region alright, store the settings in the appropriate place
			GS.AutomaticallyCheckForUpdates = this.automaticallyCheckForUpdatesOnGameStartToggle.GetIsOn();
			GS.AllowSkippingOfTextInterjectionsWithCancelButton = this.allowSkippingOfTextInterjectionsWithCancelButtonToggle.GetIsOn();
			GS.AlignCameraCloserToVerticalCenterOfPlayer = this.alignCameraCloserToVerticalCenterOfPlayerToggle.GetIsOn();
			GS.ConfirmMoveOrders = this.askForConfirmationOfMoveOrdersToggle.GetIsOn();
			GS.PromptForWorldFolderBackupOnLoad = this.promptForWorldFolderBackupOnLoadToggle.GetIsOn();
			GS.EnableMouseAiming = this.enableMouseAimingToggle.GetIsOn();


            GS.SizeWindow = this.useGameWindowSizeToggle.GetIsOn();
			GS.WindowWidth = Convert.ToInt32(this.gameWindowWidthTextbox.GetText());
			GS.WindowHeight = Convert.ToInt32(this.gameWindowHeightTextbox.GetText());

			// Null means neither the saved nor the actual screen size matched a list entry, so the
			// saved fullscreen size is kept.
			if (this.currentlySelectedFullscreenResolutionData != null)
			{
				GS.FullscreenWidth = this.currentlySelectedFullscreenResolutionData.Width;
				GS.FullscreenHeight = this.currentlySelectedFullscreenResolutionData.Height;
			}

			// A pack change unloads every texture and re-reads particle configuration from disk;
			// picking the pack already in use skips that work.
			string newTexturePack = this.texturepackDropdown.GetSelectedItem();
			if (newTexturePack != GS.CurrentTexturePack)
			{
				GS.CurrentTexturePack = newTexturePack;
				Game.Instance.UnloadAllTextures();
				ParticlePatternData.ReadAllExternalConfigurationDataFromDisk();
			}

			GS.FullscreenPreferredRefreshRate = this.fullscreenRefreshSlider.GetSelectedItem();
			GS.IsFullscreen = this.isFullscreenToggle.GetIsOn();

			// Measured before UseVSync is overwritten, for the same reason as the network flags;
			// it is acted on after the window hides.
			bool vsyncNeedsReset = GS.UseVSync != this.useVSyncToggle.GetIsOn();
			GS.UseVSync = this.useVSyncToggle.GetIsOn();

			GS.ShowFPSInChatLog = this.showFPSInChatLogToggle.GetIsOn();
			GS.ShowImagesLoadingDuringGameplayInChatLog = this.showImagesLoadingDuringGameplayInChatLogToggle.GetIsOn();

			GS.DisableAdditiveBlending = this.disableAdditiveBlendingToggle.GetIsOn();
			GS.DisableWeatherPrecipitation1 = this.disableWeatherPrecipitation1Toggle.GetIsOn();
			GS.DisableWeatherPrecipitation2 = this.disableWeatherPrecipitation2Toggle.GetIsOn();
			GS.DisableWeatherPrecipitation3 = this.disableWeatherPrecipitation3Toggle.GetIsOn();
			GS.DisableParallaxBackgrounds = this.disableParallaxBackgroundsToggle.GetIsOn();

			GS.DoubleTapMilliseconds = Convert.ToInt32(this.doubleTapMillisecondsTextbox.GetText());

			GS.EnableChatLogOffMode = this.enableChatLogOffModeToggle.GetIsOn();
			
			GS.ReduceVisualStimulation = this.reduceVisualStimulationToggle.GetIsOn();

			GS.DesiredCompression = this.desiredCompressionDropdown.GetSelectedItem();

			// These match what the sliders already pushed live; storing them here is what makes
			// them part of the saved settings.
			GS.MusicVolume = this.musicVolumeSlider.GetSelectedItem();
			GS.AmbientTrackVolume = this.ambientTrackVolumeSlider.GetSelectedItem();
			GS.SoundVolume = this.soundVolumeSlider.GetSelectedItem();
			GS.DisableMusic = this.disableMusicToggle.GetIsOn();
			GS.DisableSound = this.disableSoundToggle.GetIsOn();
			GS.NetworkPort = Convert.ToInt32(this.networkPortTextbox.GetText());
			// A multiplayer client keeps its current username; other modes take the textbox text.
			if (Game.Instance.ProcessMode != ProcessMode.MultiplayerClient)
				GS.UsernameCurrentlyInUse = this.usernameTextbox.GetText();
			GS.MaximumTransmissionUnit = Convert.ToInt32(this.maximumTransmissionUnitTextbox.GetText());

			// A changed port or MTU shuts down both the client and server network wrappers.
			if (wasNetworkReset || wasMTUReset)
			{
				NetworkClientWrapper.Instance.ShutDown(true);
				NetworkServerWrapper.Instance.ShutDown(true);
			}
			#endregion

			// Writes to disk only after every field is assigned, then Game.SetScreenResolution
			// applies the display settings.
			GS.SaveToDisk();

			Game.SetScreenResolution();

			#region set all the volume levels
			//set the volume levels too
			this.StartingSoundVolume = GS.SoundVolume;
			// With the line above and below, the snapshot now equals the saved volumes, so a later
			// revert restores these values rather than the ones from before Save.
			this.StartingMusicVolume = GS.MusicVolume;
			this.StartingAmbientTrackVolume = GS.AmbientTrackVolume;
			#endregion

			//hide the window
			this.ShouldBeDrawnNextGUIFrame = false;

			// In Unity a vSyncCount of 1 waits for each vertical blank and 0 turns vsync off; it
			// is only touched when the setting actually changed.
			if ( vsyncNeedsReset )
			{
				if ( GS.UseVSync )
					QualitySettings.vSyncCount = 1;
				else
					QualitySettings.vSyncCount = 0;
			}
		});
		this.EndRow();

		this.SetFromControls();
	}

	/// <summary>
	/// Runs on every show, so edits that were never saved are overwritten by the values in
	/// GameSettings. The volume snapshot and the forced switch to the Game tab come last.
	/// </summary>
	protected override void SubclassPreShow()
	{
		GameSettings GS = Game.Instance.GameSettings;

		this.gameDataDirectoryTextbox.SetText(Configuration.CurrentDirectory);

		this.automaticallyCheckForUpdatesOnGameStartToggle.SetIsOn(GS.AutomaticallyCheckForUpdates);
		enableMouseAimingToggle.SetIsOn(GS.EnableMouseAiming);
		promptForWorldFolderBackupOnLoadToggle.SetIsOn(GS.PromptForWorldFolderBackupOnLoad);
		this.allowSkippingOfTextInterjectionsWithCancelButtonToggle.SetIsOn(GS.AllowSkippingOfTextInterjectionsWithCancelButton);
		this.alignCameraCloserToVerticalCenterOfPlayerToggle.SetIsOn(GS.AlignCameraCloserToVerticalCenterOfPlayer);
		this.doubleTapMillisecondsTextbox.SetText(GS.DoubleTapMilliseconds.ToString());
		this.enableChatLogOffModeToggle.SetIsOn(GS.EnableChatLogOffMode);
		this.askForConfirmationOfMoveOrdersToggle.SetIsOn(GS.ConfirmMoveOrders);

        useGameWindowSizeToggle.SetIsOn(GS.SizeWindow);

		isFullscreenToggle.SetIsOn(GS.IsFullscreen);

		// First picks the list entry matching the saved fullscreen size, then falls back to the
		// actual screen size, then to null. Example: saved 1920x1080 is missing from the list but
		// the screen is 1280x720, which is in it, so 1280x720 is selected.
		this.currentlySelectedFullscreenResolutionData = null;
		foreach (ScreenResolutionData data in ScreenResolutionData.List)
		{
			if (GS.FullscreenWidth == data.Width
				&& GS.FullscreenHeight == data.Height)
			{
				this.currentlySelectedFullscreenResolutionData = data;
				break;
			}
		}
		if (this.currentlySelectedFullscreenResolutionData == null)
		{
			foreach (ScreenResolutionData data in ScreenResolutionData.List)
			{
				if (Game.Instance.ActualWidth == data.Width
					&& Game.Instance.ActualHeight == data.Height)
				{
					this.currentlySelectedFullscreenResolutionData = data;
					break;
				}
			}
		}
		// Items are set before the selection so the selected entry can be found among them; the
		// selection may be null.
		this.fullscreenResolutionDropdown.SetItems(ScreenResolutionData.List);
		this.fullscreenResolutionDropdown.SetSelectedItem(this.currentlySelectedFullscreenResolutionData);
		
		// Lists the folders under TexturePacks in the current directory, with an empty entry first
		// for the default pack. If the saved pack is not among them, the selection falls back to
		// index 0, the default. If the folder does not exist, the dropdown is left as it was.
		string path = Configuration.CurrentDirectory + "/TexturePacks";
		if (Directory.Exists(path))
		{
			string[] dirs = Directory.GetDirectories(path);
			List<string> items = new List<string>();
			items.Add(""); //blank for the default one
			for (int i = 0; i < dirs.Length; i++)
			{
				string dirName = Path.GetFileName(dirs[i]);
				if (dirName.StartsWith("."))
				{
					continue; //.svn and the like
				}
				items.Add(dirName);
			}
			this.texturepackDropdown.SetItems(items);
			this.texturepackDropdown.SetSelectedItem(Game.Instance.GameSettings.CurrentTexturePack);
			if (this.texturepackDropdown.GetIndexOfSelection() < 0)
				this.texturepackDropdown.SetSelectedItemByIndex(0);
		}

		this.desiredCompressionDropdown.SetSelectedItem(GS.DesiredCompression);

		this.fullscreenRefreshSlider.SetSelectedItem(GS.FullscreenPreferredRefreshRate);
		this.gameWindowWidthTextbox.SetText(GS.WindowWidth.ToString());
		this.gameWindowHeightTextbox.SetText(GS.WindowHeight.ToString());
		this.reduceVisualStimulationToggle.SetIsOn(GS.ReduceVisualStimulation);
		this.useVSyncToggle.SetIsOn(GS.UseVSync);

		this.showFPSInChatLogToggle.SetIsOn(GS.ShowFPSInChatLog);
		this.showImagesLoadingDuringGameplayInChatLogToggle.SetIsOn(GS.ShowImagesLoadingDuringGameplayInChatLog);

		this.disableAdditiveBlendingToggle.SetIsOn(GS.DisableAdditiveBlending);
		this.disableWeatherPrecipitation1Toggle.SetIsOn(GS.DisableWeatherPrecipitation1);
		this.disableWeatherPrecipitation2Toggle.SetIsOn(GS.DisableWeatherPrecipitation2);
		this.disableWeatherPrecipitation3Toggle.SetIsOn(GS.DisableWeatherPrecipitation3);
		this.disableParallaxBackgroundsToggle.SetIsOn(GS.DisableParallaxBackgrounds);


		this.musicVolumeSlider.SetSelectedItem(GS.MusicVolume);
		this.ambientTrackVolumeSlider.SetSelectedItem(GS.AmbientTrackVolume);
		this.soundVolumeSlider.SetSelectedItem(GS.SoundVolume);
		this.disableMusicToggle.SetIsOn(GS.DisableMusic);
		this.disableSoundToggle.SetIsOn(GS.DisableSound);
		this.networkPortTextbox.SetText(GS.NetworkPort.ToString());
		this.usernameTextbox.SetText(GS.UsernameCurrentlyInUse);
		this.maximumTransmissionUnitTextbox.SetText(GS.MaximumTransmissionUnit.ToString());

		// Must follow the slider setup above and come before any slider change, so the snapshot
		// holds the opening values.
		this.RememberStartingVolume();

		// Forced, so the Game tab is highlighted and shown even if it was already the current tab.
		this.SwitchToTab(SettingsWindowTab.Game, true);
	}

	/// <summary>
	/// Re-centers the window on every render pass before the base class renders it.
	/// </summary>
	protected override bool SubclassPreRender()
	{
		this.CenterWindow();

		return base.SubclassPreRender();
	}

	/// <summary>
	/// Only hides the window; callers that need volumes reverted call RevertToStartingVolume first,
	/// as the Cancel key handler does.
	/// </summary>
	public void Close()
	{
		this.ShouldBeDrawnNextGUIFrame = false;
	}

	/// <summary>
	/// The Cancel key binding behaves like the Cancel button minus the sound and escape menu: it
	/// reverts volumes, hides the window and returns true so the key counts as handled. Any other
	/// bind returns false.
	/// </summary>
	protected override bool CustomHandleKeyboard(KeyBind Bind)
	{
		if (Bind == KeyBind.Cancel)
		{
			this.RevertToStartingVolume();
			this.Close();
			return true;
		}
		return false;
	}
}
