/*
 * Lets the local player pick a mage class, one tier at a time, in a singleton window. SubclassInit
 * builds a fixed column of class buttons, a stack of description labels and a row of close and
 * page buttons once. SetCurrentTierIndex refills those same buttons for one tier and rebuilds the
 * keyboard navigation map. SubclassPreRender runs every frame: it refills the labels from
 * whichever class button has keyboard focus and tints the player's current class gold. Clicking a
 * class queues a ChangeMageClass ability and calls Close, which may reopen the world map menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class MageClassSelectionWindow : AbstractZenmevelWindow
{
	/// <summary>
	/// The constructor is private, so every caller shares this one instance.
	/// </summary>
	public static MageClassSelectionWindow Instance = new MageClassSelectionWindow();
	private MageClassSelectionWindow()
	{
		this.AllowsDragging = false;
		this.IsWindowBackgroundDrawn = true;
		this.AllowsKeyboardNavigation = true;
	}

	/// <summary>
	/// Pixel size of each class button; the spell icon offsets set in SubclassInit are placed
	/// inside this area.
	/// </summary>
	private const int ClassButtonWidth = 280;
	private const int ClassButtonHeight = 140;

	#region buttons and input
	ZenmevelButton btnPageBack = null;
	ZenmevelButton btnPageForward = null;
	ZenmevelButton btnClose = null;
	/// <summary>
	/// One button per slot on a tier page, reused for every tier. A button's index here is both the
	/// index passed to GetClassOfTierAndIndex and its row in the keyboard navigation map.
	/// </summary>
	List<ZenmevelButton> classButtons = new List<ZenmevelButton>();
	#endregion

	#region Cache Data
	/// <summary>
	/// Labels for the focused class's details; SubclassPreRender clears and refills them every
	/// frame.
	/// </summary>
	ZenmevelDoubleBufferedLabel selectedClassDescriptionLabel_ClassName = null;
	ZenmevelDoubleBufferedLabel selectedClassDescriptionLabel_PrimarySpellName = null;
	ZenmevelDoubleBufferedLabel selectedClassDescriptionLabel_PrimarySpellDescription = null;
	ZenmevelDoubleBufferedLabel selectedClassDescriptionLabel_SecondarySpellName = null;
	ZenmevelDoubleBufferedLabel selectedClassDescriptionLabel_SecondarySpellDescription = null;
	ZenmevelDoubleBufferedLabel selectedClassDescriptionLabel_SpecialSpellName = null;
	ZenmevelDoubleBufferedLabel selectedClassDescriptionLabel_SpecialSpellDescription = null;
	ZenmevelDoubleBufferedLabel selectedClassDescriptionLabel_AmmoSpellName = null;
	ZenmevelDoubleBufferedLabel selectedClassDescriptionLabel_AmmoSpellDescription = null;

	/// <summary>
	/// Read once in SubclassInit, then copied to ToolbarText on each tier change.
	/// </summary>
	string HeaderText = "";
	#endregion

	#region Initialization
	/// <summary>
	/// Specifies whether we're currently viewing any inspection window.
	/// </summary>
	public bool IsCurrentlyInDeveloperHijinksWindowMode = false;

	/// <summary>
	/// We lock the player into choosing their mage class when first making a character.
	/// </summary>
	public bool IsForInitialCharacterCreation = false;

	/// <summary>
	/// Zero-based page index, but GetClassOfTierAndIndex is always given currentTierIndex + 1.
	/// SetCurrentTierIndex clamps it to at most HighestAvailableMageClassTier - 1.
	/// </summary>
	int currentTierIndex = 0;
	/// <summary>
	/// Only read when SubclassInit creates the buttons, so changing it later does not add or remove
	/// buttons.
	/// </summary>
	int ClassButtonsPerTier = 5;
	#region Reinitialization
	protected override void SubclassReinitializeForNewGame()
	{
	}
	#endregion
	protected override void SubclassInit()
	{
		// At 140 pixels per button, five buttons make a 700 pixel column and four make 560, which
		// is what lets the close row fit on short screens.
		if (Game.Instance.IsDeveloperMode && Game.Instance.ActualHeight < 768)
			ClassButtonsPerTier = 4; //something special for developers with smaller res, so they can still see the close button, since developers all seem to have big monitors

		this.HeaderText = Language.Current.GetValue("MageClassSelectionWindow_Header");
		ZenmevelButton btn;
		// Puts the four spell icons in a 2x2 grid to the right of the class image: (138,4),
		// (206,4), (138,68) and (206,68).
		int spellIconXWidth = 138, secondColumnXOffset = 68, row1Y = 4, row2Y = 68; //position for the spell icons within the button
		for (int i = 0; i < ClassButtonsPerTier; i++)
		{
			#region Button Creation and Setup
			// A for loop shares one variable across iterations, so without this copy every
			// delegate would see the final value of i.
			int closureIndex_i = i;
			// Hovering a button moves keyboard selection to column 0 and that button's row,
			// matching the rows set in GetKeyboardNavigationMap.
			ZenmevelControlMouseoverDelegate mouseoverDelegateForThis = delegate
			{
				if (KeyboardNavigationMap != null)
				{
					KeyboardNavigationMap.SetColumnManually(0);
					KeyboardNavigationMap.SetRowManually(closureIndex_i);
				}
			};

			// Created with no text and no click handler; SetCurrentTierIndex fills in the images
			// and click delegate for each tier.
			classButtons.Add(btn = this.AddButton(MageClassSelectionWindow.ClassButtonWidth, MageClassSelectionWindow.ClassButtonHeight, "", null));
			btn.CharacterSize = 12.5f;
			btn.IsMainTextCentered = false; //we make more room for the image and the 4 sub-images
			btn.TextOffset.X = spellIconXWidth;
			// The negative offset moves the text up into the top area of the button, to the right
			// of the class image.
			btn.TextOffset.Y = -112;
			btn.OverlayImageCenterBeforeOffset = false;
			btn.OverlayImageOffset.X = 6;
			btn.OverlayImageOffset.Y = 4;
			btn.IsMiddleImageCentered = false;
			btn.MiddleImageOffset.X = spellIconXWidth;
			btn.MiddleImageOffset.Y = row1Y;
			btn.IsMiddleImage2Centered = false;
			btn.MiddleImage2Offset.X = spellIconXWidth + secondColumnXOffset;
			btn.MiddleImage2Offset.Y = row1Y;
			btn.IsMiddleImage3Centered = false;
			btn.MiddleImage3Offset.X = spellIconXWidth;
			btn.MiddleImage3Offset.Y = row2Y;
			btn.IsMiddleImage4Centered = false;
			btn.MiddleImage4Offset.X = spellIconXWidth + secondColumnXOffset;
			btn.MiddleImage4Offset.Y = row2Y;
			btn.SetMouseoverDelegate(mouseoverDelegateForThis);
			#endregion
		}

		// Empty labels used as spacers before new layout columns, so the description labels sit to
		// the right of the buttons.
		this.AddLabel(20, 8, "");
		this.EndLayoutColumnAndStartAnother();

		this.AddLabel(20, 20, "");
		this.EndLayoutColumnAndStartAnother();

		// Width 500 matches maxSelectedDescriptionWidth in SubclassPreRender.
		this.selectedClassDescriptionLabel_ClassName = this.AddDoubleBufferedLabel(500, 20);
		this.selectedClassDescriptionLabel_ClassName.SetFontType(BitmapFontType.CasinoHandwriting, 20);
		this.selectedClassDescriptionLabel_ClassName.InnerColor = ColorMath.LightYellow;
		this.selectedClassDescriptionLabel_ClassName.CenterHorizontally = true;
		float smallerFont = 16f, smallestFont = 15f;
		this.selectedClassDescriptionLabel_PrimarySpellName = this.AddDoubleBufferedLabel(500, 20);
		this.selectedClassDescriptionLabel_PrimarySpellName.SetFontType(BitmapFontType.CasinoHandwriting, smallerFont);
		this.selectedClassDescriptionLabel_PrimarySpellDescription = this.AddDoubleBufferedLabel(500, 100);
		this.selectedClassDescriptionLabel_PrimarySpellDescription.SetFontType(BitmapFontType.SommetBlackOutlineForParagraphs, smallestFont);
		this.selectedClassDescriptionLabel_SecondarySpellName = this.AddDoubleBufferedLabel(500, 20);
		this.selectedClassDescriptionLabel_SecondarySpellName.SetFontType(BitmapFontType.CasinoHandwriting, smallerFont);
		this.selectedClassDescriptionLabel_SecondarySpellDescription = this.AddDoubleBufferedLabel(500, 100);
		this.selectedClassDescriptionLabel_SecondarySpellDescription.SetFontType(BitmapFontType.SommetBlackOutlineForParagraphs, smallestFont);
		this.selectedClassDescriptionLabel_SpecialSpellName = this.AddDoubleBufferedLabel(500, 20);
		this.selectedClassDescriptionLabel_SpecialSpellName.SetFontType(BitmapFontType.CasinoHandwriting, smallerFont);
		this.selectedClassDescriptionLabel_SpecialSpellDescription = this.AddDoubleBufferedLabel(500, 100);
		this.selectedClassDescriptionLabel_SpecialSpellDescription.SetFontType(BitmapFontType.SommetBlackOutlineForParagraphs, smallestFont);
		this.selectedClassDescriptionLabel_AmmoSpellName = this.AddDoubleBufferedLabel(500, 20);
		this.selectedClassDescriptionLabel_AmmoSpellName.SetFontType(BitmapFontType.CasinoHandwriting, smallerFont);
		this.selectedClassDescriptionLabel_AmmoSpellDescription = this.AddDoubleBufferedLabel(500, 100);
		this.selectedClassDescriptionLabel_AmmoSpellDescription.SetFontType(BitmapFontType.SommetBlackOutlineForParagraphs, smallestFont);

		this.BeginRow();
		this.btnClose = this.AddButton(80, 26, Language.Current.GetValue("MageClassSelectionWindow_btnClose"), delegate
		{
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			this.Close();
		});

		this.btnPageBack = this.AddButton(130, 26, Language.Current.GetValue("MageClassSelectionWindow_btnPageBack"), delegate
		{
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			// SetCurrentTierIndex clamps the index, so stepping back from page 0 stays on page 0.
			this.SetCurrentTierIndex(this.currentTierIndex - 1, false);
		});

		//next page
		this.btnPageForward = this.AddButton(126, 26, Language.Current.GetValue("MageClassSelectionWindow_btnPageForward"), delegate
		{
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			this.SetCurrentTierIndex(this.currentTierIndex + 1, false);
		});
		this.EndRow();

		//force to the correct position
		this.btnClose.childBounds.y = this.classButtons[ClassButtonsPerTier - 1].childBounds.yMax - this.btnClose.childBounds.height;
		this.btnPageBack.childBounds.y = this.btnClose.childBounds.y;
		this.btnPageForward.childBounds.y = this.btnClose.childBounds.y;

		this.SetFromControls();
		// FromInit is true, so no control is carried over and the close button gets the initial
		// selection.
		this.KeyboardNavigationMap = this.GetKeyboardNavigationMap(true, false);
	}

	#endregion

	#region Logic & Input
	/// <summary>
	/// Hides the window when running as a multiplayer server, at GameStart, or while a multi-stage
	/// process is active, whatever else asked for it to be drawn.
	/// </summary>
	public override void PerformPreGUILogic()
	{
		if(!(Game.Instance.ProcessMode != ProcessMode.MultiplayerServer && Game.Instance.RunStatus != RunStatus.GameStart) || Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None)
			this.ShouldBeDrawnNextGUIFrame = false; //don't pre-render this or other things in the pre-show phase - to ensure this window hasn't incorrectly activated
	}

	protected override bool SubclassPreRender()
	{
		#region Reset caches
		// Every buffer is cleared first, so text from the last frame does not pile up, and
		// sections for spells a class lacks stay empty.
		this.selectedClassDescriptionLabel_ClassName.Buffer.EnsureResetForNextUpdate();
		this.selectedClassDescriptionLabel_PrimarySpellName.Buffer.EnsureResetForNextUpdate();
		this.selectedClassDescriptionLabel_PrimarySpellDescription.Buffer.EnsureResetForNextUpdate();
		this.selectedClassDescriptionLabel_SecondarySpellName.Buffer.EnsureResetForNextUpdate();
		this.selectedClassDescriptionLabel_SecondarySpellDescription.Buffer.EnsureResetForNextUpdate();
		this.selectedClassDescriptionLabel_SpecialSpellName.Buffer.EnsureResetForNextUpdate();
		this.selectedClassDescriptionLabel_SpecialSpellDescription.Buffer.EnsureResetForNextUpdate();
		this.selectedClassDescriptionLabel_AmmoSpellName.Buffer.EnsureResetForNextUpdate();
		this.selectedClassDescriptionLabel_AmmoSpellDescription.Buffer.EnsureResetForNextUpdate();
		#endregion

		// Null when no class button has focus, for example when the close button is selected; then
		// all description labels stay blank.
		MageClassTypeData singleData = this.GetHighlightedMageClassData();
		#region selected mage class description
		if (singleData != null)
		{
			#region class description label
			// Labels are stacked downward. Each spell name goes 20 pixels below the previous label
			// and its description sits directly under it. For example, if the class name ends at
			// y=40, the primary spell name starts at y=60.
			int maxSelectedDescriptionWidth = 500, maxSelectedDescriptionHeight = 500, descriptionPadding = 20;
			// Only shown sections move lastLabel, so a missing spell leaves no gap.
			ZenmevelDoubleBufferedLabel lastLabel = null; //keep track of the previous label for UI positions
			this.selectedClassDescriptionLabel_ClassName.Buffer.Add(singleData.Name);
			this.selectedClassDescriptionLabel_ClassName.SizeTextLabel(maxSelectedDescriptionWidth, maxSelectedDescriptionHeight);
			lastLabel = this.selectedClassDescriptionLabel_ClassName;
			if (singleData.PrimarySpell.TypeData.RawType != AbilityType.None)
			{
				// The spell name is tinted with the [#ffcb15] tag; [#ffffff] switches back to
				// white for the slot title and key binding.
				this.selectedClassDescriptionLabel_PrimarySpellName.Buffer.Add("[#ffcb15]");
				this.selectedClassDescriptionLabel_PrimarySpellName.Buffer.Add(singleData.PrimarySpell.TypeData.GetAbilityName());
				this.selectedClassDescriptionLabel_PrimarySpellName.Buffer.Add("[#ffffff]" + "   -   " + Language.Current.GetValue("PrimarySpell") + " (" + Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UsePrimaryAbility_UKB1) + ")");
				this.selectedClassDescriptionLabel_PrimarySpellName.SizeTextLabel(maxSelectedDescriptionWidth, maxSelectedDescriptionHeight);
				this.selectedClassDescriptionLabel_PrimarySpellName.childBounds.y = lastLabel.childBounds.yMax + descriptionPadding;
				lastLabel = this.selectedClassDescriptionLabel_PrimarySpellName;
				this.selectedClassDescriptionLabel_PrimarySpellDescription.Buffer.Add(singleData.PrimarySpell.TypeData.GetAbilityDescription());
				this.selectedClassDescriptionLabel_PrimarySpellDescription.SizeTextLabel(maxSelectedDescriptionWidth, maxSelectedDescriptionHeight);
				this.selectedClassDescriptionLabel_PrimarySpellDescription.childBounds.y = lastLabel.childBounds.yMax;
				lastLabel = this.selectedClassDescriptionLabel_PrimarySpellDescription;
			}
			// Same steps as the primary section, using the secondary slot title and key binding.
			if (singleData.SecondarySpell.TypeData.RawType != AbilityType.None)
			{
				this.selectedClassDescriptionLabel_SecondarySpellName.Buffer.Add("[#ffcb15]");
				this.selectedClassDescriptionLabel_SecondarySpellName.Buffer.Add(singleData.SecondarySpell.TypeData.GetAbilityName());
				this.selectedClassDescriptionLabel_SecondarySpellName.Buffer.Add("[#ffffff]" + "   -   " + Language.Current.GetValue("SecondarySpell") + " (" + Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseSecondaryAbility_UKB2) + ")");
				this.selectedClassDescriptionLabel_SecondarySpellName.SizeTextLabel(maxSelectedDescriptionWidth, maxSelectedDescriptionHeight);
				this.selectedClassDescriptionLabel_SecondarySpellName.childBounds.y = lastLabel.childBounds.yMax + descriptionPadding;
				lastLabel = this.selectedClassDescriptionLabel_SecondarySpellName;
				this.selectedClassDescriptionLabel_SecondarySpellDescription.Buffer.Add(singleData.SecondarySpell.TypeData.GetAbilityDescription());
				this.selectedClassDescriptionLabel_SecondarySpellDescription.SizeTextLabel(maxSelectedDescriptionWidth, maxSelectedDescriptionHeight);
				this.selectedClassDescriptionLabel_SecondarySpellDescription.childBounds.y = lastLabel.childBounds.yMax;
				lastLabel = this.selectedClassDescriptionLabel_SecondarySpellDescription;
			}
			// Same steps again, with the special slot's title and key binding.
			if (singleData.SpecialSpell.TypeData.RawType != AbilityType.None)
			{
				this.selectedClassDescriptionLabel_SpecialSpellName.Buffer.Add("[#ffcb15]");
				this.selectedClassDescriptionLabel_SpecialSpellName.Buffer.Add(singleData.SpecialSpell.TypeData.GetAbilityName());
				this.selectedClassDescriptionLabel_SpecialSpellName.Buffer.Add("[#ffffff]" + "   -   " + Language.Current.GetValue("SpecialSpell") + " (" + Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseSpecialAbility_UKB1) + ")");
				this.selectedClassDescriptionLabel_SpecialSpellName.SizeTextLabel(maxSelectedDescriptionWidth, maxSelectedDescriptionHeight);
				this.selectedClassDescriptionLabel_SpecialSpellName.childBounds.y = lastLabel.childBounds.yMax + descriptionPadding;
				lastLabel = this.selectedClassDescriptionLabel_SpecialSpellName;
				this.selectedClassDescriptionLabel_SpecialSpellDescription.Buffer.Add(singleData.SpecialSpell.TypeData.GetAbilityDescription());
				this.selectedClassDescriptionLabel_SpecialSpellDescription.SizeTextLabel(maxSelectedDescriptionWidth, maxSelectedDescriptionHeight);
				this.selectedClassDescriptionLabel_SpecialSpellDescription.childBounds.y = lastLabel.childBounds.yMax;
				lastLabel = this.selectedClassDescriptionLabel_SpecialSpellDescription;
			}
			// Last section; it places itself under whatever section came before, whichever spells
			// were skipped.
			if (singleData.AmmoSpell.TypeData.RawType != AbilityType.None)
			{
				this.selectedClassDescriptionLabel_AmmoSpellName.Buffer.Add("[#ffcb15]");
				this.selectedClassDescriptionLabel_AmmoSpellName.Buffer.Add(singleData.AmmoSpell.TypeData.GetAbilityName());
				this.selectedClassDescriptionLabel_AmmoSpellName.Buffer.Add("[#ffffff]" + "   -   " + Language.Current.GetValue("AmmoSpell") + " (" + Game.Instance.GameSettings.GetHumanReadableBindingDescription(KeyBind.Ingame_UseAmmoAbility_UKB1) + ")");
				this.selectedClassDescriptionLabel_AmmoSpellName.SizeTextLabel(maxSelectedDescriptionWidth, maxSelectedDescriptionHeight);
				this.selectedClassDescriptionLabel_AmmoSpellName.childBounds.y = lastLabel.childBounds.yMax + descriptionPadding;
				lastLabel = this.selectedClassDescriptionLabel_AmmoSpellName;
				this.selectedClassDescriptionLabel_AmmoSpellDescription.Buffer.Add(singleData.AmmoSpell.TypeData.GetAbilityDescription());
				this.selectedClassDescriptionLabel_AmmoSpellDescription.SizeTextLabel(maxSelectedDescriptionWidth, maxSelectedDescriptionHeight);
				this.selectedClassDescriptionLabel_AmmoSpellDescription.childBounds.y = lastLabel.childBounds.yMax;
				lastLabel = this.selectedClassDescriptionLabel_AmmoSpellDescription;
			}
			#endregion
		}
		#endregion

		#region highlight current mage class
		//highlight the button that the player is currently in
		MageClassType localPlayerActualClass = MageClassType.None;
		// The player's class is read only in a running, non-server game; otherwise it stays None.
		if (Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
			localPlayerActualClass = Game.Instance.LocalPlayerAccount.MageClass.Type;
		for (int i = 0; i < classButtons.Count; i++)
		{
			ZenmevelButton thisBtn = classButtons[i];
			// SetCurrentTierIndex makes every button visible, so this only matters if visibility
			// is changed somewhere else.
			if (!thisBtn.IsVisible)
				continue; //ignore those that aren't on the current page

			MageClassType thisBtnClass = Game.Instance.LocalPlayerAccount.GetClassOfTierAndIndex(this.currentTierIndex + 1, i);
			MageClassTypeData thisBtnClassData = MageClassTypeData.Lookup[(int)thisBtnClass];
			bool isThisBtnTheCurrentClassForThePlayer = localPlayerActualClass == thisBtnClass;
			// Set every frame, so the gold tint follows the player's class if it changes while the
			// window is open.
			thisBtn.DiffuseColor = isThisBtnTheCurrentClassForThePlayer ? ColorMath.Gold : ColorMath.White;
		}
		#endregion

		// Re-centered every frame, because label sizes change with the focused class.
		this.CenterWindow(); //always center
		return base.SubclassPreRender();
	}

	/// <summary>
	/// Clamps the page, shows or hides the page buttons, refills every class button for the tier
	/// and rebuilds the navigation map. With FromPreShow true, focus moves to the player's current
	/// class.
	/// </summary>
	public void SetCurrentTierIndex(int TierIndex, bool FromPreShow)
	{
		//set up the page buttons - may go below 0 or above the player's capability, so just use a group of 5 that is active currently
		this.currentTierIndex = TierIndex;
		if (this.currentTierIndex < 0)
			this.currentTierIndex = 0;

		#region selection bounds
		int highestTierAvailable = World.Instance.HighestAvailableMageClassTier; //when class types are locked, we don't want tier 8, tier 4, or maybe even tier 1 if locked
		// Example with HighestAvailableMageClassTier = 3: valid indices are 0 to 2, so a request
		// for 5 becomes 2 and a request for -1 becomes 0.
		if (this.currentTierIndex >= highestTierAvailable)
			this.currentTierIndex = highestTierAvailable - 1;
		int firstPage = 0;
		int lastPage = highestTierAvailable - 1;

		// Back shows only when a page exists before this one, and forward only when one exists
		// after. With three tiers, page 0 hides back and page 2 hides forward.
		int previousArrayIndex = this.currentTierIndex - 1;
		int nextArrayIndex = this.currentTierIndex + 1;
		if (previousArrayIndex >= firstPage)
			this.btnPageBack.IsVisible = true;
		else
			this.btnPageBack.IsVisible = false;

		if (nextArrayIndex <= lastPage)
			this.btnPageForward.IsVisible = true;
		else
			this.btnPageForward.IsVisible = false;
		#endregion

		this.ToolbarText = this.HeaderText;

		for (int i = 0; i < this.classButtons.Count; i++)
		{
			MageClassType classTypeForTierAndIndex = Game.Instance.LocalPlayerAccount.GetClassOfTierAndIndex(TierIndex + 1, i);
			MageClassTypeData dataForTierAndIndex = MageClassTypeData.Lookup[(int)classTypeForTierAndIndex];
			ZenmevelButton classButton = this.classButtons[i];
			// Each button is made visible. Empty spell slots get a null image so icons from the
			// previous tier do not remain.
			classButton.IsVisible = true;
			classButton.OverlayImage = dataForTierAndIndex.ClassImage;
			if (dataForTierAndIndex.PrimarySpell.TypeData.RawType == AbilityType.None)
				classButton.MiddleImage = null;
			else
				classButton.MiddleImage = dataForTierAndIndex.PrimarySpell.TypeData.AbilityIcon;
			if (dataForTierAndIndex.SecondarySpell.TypeData.RawType == AbilityType.None)
				classButton.MiddleImage2 = null;
			else
				classButton.MiddleImage2 = dataForTierAndIndex.SecondarySpell.TypeData.AbilityIcon;
			if (dataForTierAndIndex.SpecialSpell.TypeData.RawType == AbilityType.None)
				classButton.MiddleImage3 = null;
			else
				classButton.MiddleImage3 = dataForTierAndIndex.SpecialSpell.TypeData.AbilityIcon;
			if (dataForTierAndIndex.AmmoSpell.TypeData.RawType == AbilityType.None)
				classButton.MiddleImage4 = null;
			else
				classButton.MiddleImage4 = dataForTierAndIndex.AmmoSpell.TypeData.AbilityIcon;
			// Each call to AddDelegate captures its own class value, so each button commits the
			// class it shows.
			classButton.SetClickDelegate(this.AddDelegate(classTypeForTierAndIndex));//class closure - can't use "class" implicitly
		}

		// Rebuilt here because the page buttons' visibility may just have changed.
		this.KeyboardNavigationMap = this.GetKeyboardNavigationMap(false, FromPreShow);
	}

	/// <summary>
	/// Cancel activates the close button instead of closing directly. It is ignored while a popup
	/// is shown, so the popup handles it.
	/// </summary>
	protected override bool CustomHandleKeyboard(KeyBind Bind)
	{
		switch (Bind)
		{
			case KeyBind.Cancel:

				#region no back because we've already got stuff to close with
				if (Popup.Instance.ShouldBeDrawnNextGUIFrame)
					return false; //NEVER handle it out from underneath a popup!

				if (this.btnClose.IsEnabled && this.btnClose.IsVisible)
				{
					// Marks the close button as the control that took the confirm press; returning
					// true consumes the key.
					ZenmevelGUIManager.Instance.ControlLastReceivingKeyboardConfirmPress = this.btnClose;
					return true;
				}
				return false;
				#endregion
		}
		return false;
	}
	/// <summary>
	/// The click queues a ChangeMageClass ability for the player's controlled entity, with the
	/// class enum's integer value as Magnitude, then plays a sound and closes. This needs
	/// CurrentlyControlledEntity to be set.
	/// </summary>
	private ZenmevelButtonClickDelegate AddDelegate(MageClassType ClassType)
	{
		return () =>
		{
			QueuedAbilityUse ability = QueuedAbilityUse.Create(Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PrimaryKeyID, Ability.Create(AbilityType.ChangeMageClass));
			ability.Magnitude = (int)ClassType;
			Game.Instance.QueueAbilityUse(ability);
			Game.Instance.PlaySound("TabChange", SoundType.Interface);
			this.Close();
		};
	}
	#endregion

	#region Visibility and Navigability

	#region Showing and Hiding

	/// <summary>
	/// Note that this SubclassPreShow is just doing the set up this has to do to show the window, and not the code that will lead into drawing it.  Showing for real is farther down!
	/// </summary>
	protected override void SubclassPreShow()
	{
		#region redraw current tier display
		// Opens on the highest unlocked tier. FromPreShow is true so focus lands on the player's
		// class if that class is on this tier.
		int highestTierAvailable = World.Instance.HighestAvailableMageClassTier; //when class types are locked, we don't want tier 8, tier 4, or maybe even tier 1 if locked
		this.SetCurrentTierIndex(highestTierAvailable - 1, true);

		#endregion
	}

	/// <summary>
	/// Ignored under the same server and GameStart conditions that PerformPreGUILogic hides on. The
	/// two flags are kept for Close to decide whether to reopen the world map menu.
	/// </summary>
	public void Show(bool IsCurrentlyInDeveloperHijinksWindowMode, bool IsForInitialCharacterCreation)
	{
		if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer
			|| Game.Instance.RunStatus == RunStatus.GameStart)
			return;
		this.ShouldBeDrawnNextGUIFrame = true;
		this.IsCurrentlyInDeveloperHijinksWindowMode = IsCurrentlyInDeveloperHijinksWindowMode;
		this.IsForInitialCharacterCreation = IsForInitialCharacterCreation;
		// Resetting to zero makes the window fade in again.
		this.FadeInAmount = 0; //required to refade in the window
	}
	#endregion

	#region navigation helpers
	/// <summary>
	/// Returns the class data for the first class button with keyboard focus. It skips None and
	/// values at or past Length, so the Lookup index stays in range. Returns null if no class
	/// button has focus.
	/// </summary>
	private MageClassTypeData GetHighlightedMageClassData()
	{
		for (int i = 0; i < this.classButtons.Count; i++)
		{
			ZenmevelButton btn = this.classButtons[i];
			if (!ZenmevelGUIManager.Instance.GetDoesThisControlHaveKeyboardFocus(btn))
				continue;

			MageClassType itemType = Game.Instance.LocalPlayerAccount.GetClassOfTierAndIndex(this.currentTierIndex + 1, i);
			if (itemType <= MageClassType.None || itemType >= MageClassType.Length)
				continue;

			return MageClassTypeData.Lookup[(int)itemType];
		}
		return null;
	}
	#endregion

	#region Closing
	/// <summary>
	/// Resets and hides the window. The short-circuited checks then test each link of
	/// CurrentlyControlledEntity before it is dereferenced. Only a normal, non-creation,
	/// non-developer close on the world map reopens the reference menu.
	/// </summary>
	public void Close()
	{
		this.ReinitializeForNewGame();
		this.ShouldBeDrawnNextGUIFrame = false;
		if (!this.IsForInitialCharacterCreation
		&& !this.IsCurrentlyInDeveloperHijinksWindowMode
		&& Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer
		&& Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity != null
		&& Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData != null
		&& Game.Instance.LocalPlayerAccount.CurrentlyControlledEntity.PlayerCharacterInstanceSubData.IsOnWorldMap_DoNotSetDirectly)
		{
			//means we are on the world map, so we need to re-trigger the world map menu
			ReferenceMenu.Instance.ShouldBeDrawnNextGUIFrame = true;
			ReferenceMenu.Instance.IsFromWorldMapMenu = true;
			// Reopens the reference menu on its world map section.
			ReferenceMenu.Instance.SetSectionDisplay(ReferenceMenu.ReferenceSection.WorldMap);
		}
	}
	#endregion

	#region keyboard navigation
	/// <summary>
	/// Builds the keyboard grid: class buttons in column 0, one per row, and the close and page
	/// buttons on the row of the last class button. The current selection is carried over unless
	/// FromInit is true.
	/// </summary>
	private WindowKeyNavigationMap GetKeyboardNavigationMap(bool FromInit, bool FromPreShow)
	{
		WindowKeyNavigationMap returnVal = WindowKeyNavigationMap.Create();
		AbstractZenmevelControl currentControl = null;
		if (!FromInit)
		{
			if (this.KeyboardNavigationMap != null)
				currentControl = this.KeyboardNavigationMap.GetCurrentControl();

			// If the selected page button has just been hidden (the first or last page was
			// reached), selection moves to the other page button. For example, paging forward onto
			// the last page moves focus to back.
			if (currentControl == this.btnPageForward && !this.btnPageForward.IsVisible)
				currentControl = this.btnPageBack;
			if (currentControl == this.btnPageBack && !this.btnPageBack.IsVisible)
				currentControl = this.btnPageForward;

			// When opening, selection is replaced by the player's current class button if that
			// class appears on this tier.
			if (FromPreShow && Game.Instance.RunStatus != RunStatus.GameStart && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer)
			{
				MageClassTypeData localPlayerActualClass = Game.Instance.LocalPlayerAccount.MageClass;
				for (int i = 0; i < classButtons.Count; i++)
				{
					MageClassType thisBtnClass = Game.Instance.LocalPlayerAccount.GetClassOfTierAndIndex(this.currentTierIndex + 1, i);
					if (thisBtnClass == localPlayerActualClass.Type)
					{
						currentControl = classButtons[i];
						break;
					}
				}
			}
		}

		for (int i = 0; i < this.classButtons.Count; i++)
			returnVal.AddControl(this.classButtons[i], 0, i, 4, 1, currentControl == this.classButtons[i]);

		// The close button takes the selection when nothing else claimed it.
		returnVal.AddControl(this.btnClose, 1, this.classButtons.Count - 1, 1, 1, currentControl == null || currentControl == this.btnClose);
		if (this.btnPageBack.IsVisible)
		{
			returnVal.AddControl(this.btnPageBack, 2, this.classButtons.Count - 1, 1, 1, currentControl == this.btnPageBack);
			if (this.btnPageForward.IsVisible)
				returnVal.AddControl(this.btnPageForward, 3, this.classButtons.Count - 1, 1, 1, currentControl == this.btnPageForward);
		}
		else
		{
			// With back hidden, forward moves into column 2 so no empty column is left.
			if (this.btnPageForward.IsVisible)
				returnVal.AddControl(this.btnPageForward, 2, this.classButtons.Count - 1, 2, 1, currentControl == this.btnPageForward);
		}
		return returnVal;
	}
	#endregion

	#endregion
}
