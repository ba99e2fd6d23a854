/*
 * Holds Game's shared static state and two updater coroutines. The state includes the singleton,
 * the HUD and GUI images, the 9-part style definitions filled in during init, frame and focus
 * counters, memory-check readings and scratch lists reused each step. downloadAndParseVersions
 * fetches the update list and hands its text to ParseUpdatesIntoList. downloadUpdates takes one
 * queued update at a time, saves it as a zip in the update cache and records it in
 * DownloadedUpdates. Both keep inProgressWWWCount raised while their request is pending. Warnings
 * 0219 and 0162 are silenced for the file and restored at its end.
 */
#pragma warning disable 0219
#pragma warning disable 0162
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using UnityEngine;

#region class Game
    public partial class Game {
		public static string[] VendorLines = null;
		public static string VendorURL = @"http://www.vendor.example/w/index.php/avww-buy";

		public static bool DEBUG_MODE = true;
		public static string StartingDirectory = "";
		public static bool COMMAND_LOG = false;

		// Singleton instance.
		public static readonly Game Instance = new Game();
		/// <summary>
		/// Scratch list for ProcessSimStep, which fills it with the chunks in memory, moves the
		/// local player's chunk to the front, and clears it before and after use, so no step sees
		/// another step's chunks.
		/// </summary>
		private static readonly List<Chunk> tempChunksToSim = new List<Chunk>();

		public static bool IS_STEAM_VERSION = false;
		public static bool IsUILess = false;
		public static string VendorCode = "";
		
		public static OtherAnimator animOblivionCrystal = null;
		public static bool HasHadPThreadError = false;
		public static GameImage imgPercentageBarSmallBackground = null;
		public static GameImage imgPercentageBarSmallForeground = null;
		public static GameImage imgPercentageBarBackground = null;
		public static GameImage imgPercentageBarForeground = null;
		public static GameImage imgBossHealthBar = null;
		public static GameImage imgBossHealthBarInner = null;
		public static GameImage imgHeart = null;
		public static GameImage imgHeartTransparent = null;
		public static GameImage imgEquipment = null;
		public static GameImage imgConcentration = null;
		public static GameImage imgConcentrationTransparent = null;
		public static GameImage imgNPCGrave = null;
		public static GameImage imgOverlordPointerBase = null;
		public static GameImage imgOverlordPointerOverlay = null;
		public static GameImage imgMercenaryOperator = null;
		public static GameImage imgSkelebotMainframePortrait = null;

		public static GameImage imgMainMenuLayer1 = null;
		public static GameImage imgMainMenuLayer2 = null;
		public static GameImage imgMainMenuLayer3 = null;
		public static GameImage imgMainMenuLayer4 = null;
		public static float MainMenuImageLayer1UVX = 0f;
		public static float MainMenuImageLayer2UVX = 0f;
		public static float MainMenuImageLayer3UVX = 0f;
		public static float MainMenuImageLayer4UVX = 0f;
		public static float MainMenuImageAlpha = 0f;
		public static GameImage imgUpArrow = null;

		public static GameImage guiButton = null;
		public static GameImage guiHighlighedMenuTab = null;
		public static GameImage guiHighlightedButton = null;
		public static GameImage guiHorizontalScrollbar = null;
		public static GameImage guiHorizontalScrollbarThumb = null;
		public static GameImage guiHorizontalSlider = null;
		public static GameImage guiHorizontalSliderThumb = null;
		public static GameImage guiHorizontalSliderThumbActive = null;
		public static GameImage guiMenuTab = null;
		public static GameImage guiPanel = null;
		public static GameImage guiPanelDarkness = null;
		public static GameImage guiPanelWhiteness = null;
		public static GameImage guiPanelTextWhite = null;
		public static GameImage guiPanelTextWhiteExtendsLeft = null;
		public static GameImage guiSingleSelectEntry = null;
		public static GameImage guiSingleSelectLabel = null;
		public static GameImage guiTextBox = null;
		public static GameImage guiTextboxActive = null;
		public static GameImage guiToggle = null;
		public static GameImage guiToggleOn = null;
		public static GameImage guiVerticalScrollbar = null;
		public static GameImage guiVerticalScrollbarThumb = null;

		/// <summary>
		/// These sixteen are created together in DoFirstFixedUpdateInitialization, and only while
		/// defPanel is still null, so that one field stands for the whole set being built.
		/// </summary>
		public static Sprite9PartMeshDefinition defPanel = null;
		public static Sprite9PartMeshDefinition defPanelTrans = null;
		public static Sprite9PartMeshDefinition defPanelTextWhite = null;
		public static Sprite9PartMeshDefinition defPanelTextWhiteExtendsLeft = null;
		public static Sprite9PartMeshDefinition defPanelDarkness = null;
		public static Sprite9PartMeshDefinition defPanelWhiteness = null;
		public static Sprite9PartMeshDefinition defButton = null;
		public static Sprite9PartMeshDefinition defButtonHighlighted = null;
		public static Sprite9PartMeshDefinition defMenuTab = null;
		public static Sprite9PartMeshDefinition defMenuTabHighlighted = null;
		public static Sprite9PartMeshDefinition defVerticalScrollbar = null;
		public static Sprite9PartMeshDefinition defVerticalScrollbarThumb = null;
		public static Sprite9PartMeshDefinition defHorizontalSlider = null;
		public static Sprite9PartMeshDefinition defTextbox = null;
		public static Sprite9PartMeshDefinition defSingleSelectLabel = null;
		public static Sprite9PartMeshDefinition defSingleSelectEntry = null;

		public static GameImage gameLogo = null;
		public static GameImage zenmevelLogo = null;
		public static GameImage vendorLogo = null;


		// Store the version number of the game here.
		public static string GameVersionString = 1.5.ToString( "0.000" );

		public static int numberOfFrames = 0;
		public static float AverageFramesPerSecond = 0;
		public static int[] FramesPerSecond = new int[4];

		public static int lastUpdateSecond = 0;

		public static bool ApplicationHasFocus = true;

		public static int NumberUpdateCallsSinceLastPostRender = 0;
		public static long NumberSkippedCallsWhileApplicationDoesNotHaveFocus = 0;

		public static long NumberEntityUpdatesInMultiplayer = 0;
		public static long NumberAbilityUsesInMultiplayer = 0;
        public static int OnGUICallsSinceApplicationLastGotFocus = 0;
        public static bool IsFirstOnGUICallOfGUIFrame = false;
        public static bool IsLastOnGUICallBeforeActualRepaint = false;

        /// <summary>
        /// Starts a minute before the process does rather than at it, so any elapsed-time test on
        /// it begins a minute old.
        /// </summary>
        public static System.DateTime lastCursorMovedTime = System.DateTime.Now.AddMinutes( -1 );
        public static ZenmevelPoint lastCursorPoint = ZenmevelPoint.ZeroZeroPoint;
		/// <summary>
		/// Both stay -1 until ProcessSelfChecking first takes a reading; after that the maximum
		/// only rises.
		/// </summary>
		public static long MaxWorkingSetOfProcess = -1;
		public static long WorkingSetSize = -1;
		/// <summary>
		/// Set 100 seconds back so the first ProcessSelfChecking call is already past its 10-second
		/// gap and takes a reading at once.
		/// </summary>
		private static DateTime lastProcessSelfCheck = DateTime.Now.AddSeconds( -100 );

		private static int drawCycleNonSim = 0;

		/// <summary>
		/// Scratch list for DrawWorldMap: it is filled once with the regions in view, so the
		/// background pass and the overlay pass walk the same set, and it is cleared afterwards.
		/// </summary>
		private static List<Region> regionsToDraw = new List<Region>();

		#region updates
			public static int LoadedUpdateWWWs = 0;
			public static int LoadedUpdateWWWErrors = 0;
			/// <summary>
			/// Both update lists are cleared before the request, so they stay empty if it fails.
			/// The file name comes from the settings when they are loaded, and the address is
			/// ZenmevelClubURLBase, then that name, then .xml.
			/// </summary>
			public IEnumerator downloadAndParseVersions() {
				isCheckingForUpdate = true;
				OfficialUpdates.Clear();
				BetaUpdates.Clear();

				// The finally clears isCheckingForUpdate even when the coroutine is stopped early
				// or parsing throws.
				try {
					string updateFilename = "Valley2UpdatesList";
					if ( Game.Instance.GameSettings != null ) updateFilename = Game.Instance.GameSettings.UpdateCheckFilenameWithoutExtension;

					string url = Game.Instance.ZenmevelClubURLBase + updateFilename + ".xml";
					using ( WWW www = new WWW( url ) ) {
						LoadedUpdateWWWs++;
						Game.Instance.inProgressWWWCount++;
						// Execution resumes here on a later frame, once the request has finished.
						yield return www;

						// A null error means success. Otherwise the error counter rises and the
						// error text is shown as a local message in light red, with both lists
						// left empty.
						if ( www.error == null ) {
							ParseUpdatesIntoList( www.text );
						} else {
							LoadedUpdateWWWErrors++;
							ZenmevelGUIManager.Instance.AddLocalMessage( www.error + "", ColorMath.LightRed );
						}

						Game.Instance.inProgressWWWCount--;
					}
				} finally {
					isCheckingForUpdate = false;
				}
			}
			/// <summary>
			/// Each run handles at most one update, the front of UpdatesToDownload, and removes it
			/// before the request starts; callers start the coroutine again for the next one.
			/// Nothing happens when the queue is empty or the UpdateWWW field is set.
			/// </summary>
			public IEnumerator downloadUpdates() {
				if ( UpdatesToDownload.Count > 0 && UpdateWWW == null ) {
					VersionData data = UpdatesToDownload[0];
					UpdatesToDownload.RemoveAt( 0 );
					using ( WWW UpdateWWW = new WWW( data.DownloadLocation ) ) {
						Game.Instance.inProgressWWWCount++;
						yield return UpdateWWW;

						// A request with an error leaves succeeded false, and an exception while
						// reading the result clears the whole queue, so no later updates are
						// tried.
						bool succeeded = false;
						if ( UpdateWWW != null ) {
							try {
								if ( UpdateWWW.error == null ) succeeded = true;
							} catch {
								UpdatesToDownload.Clear();
							}
						} else UpdatesToDownload.Clear();

						// A cancel during the download drops the result without saving it and
						// leaves the queue as it is.
						if ( succeeded && !HasCanceledUpdate ) {
							if ( UpdateWWW.error == null ) {
								// Saved as UpdateCacheFolder, then the version number, then .zip;
								// FileMode.Create replaces any earlier file of that name, so
								// downloading a version again overwrites it.
								using ( FileStream f = new FileStream( UpdateCacheFolder + data.VersionNumber + ".zip", FileMode.Create ) ) {
									f.Write( UpdateWWW.bytes, 0, UpdateWWW.bytes.Length );
									f.Close();
								}
								DownloadedUpdates.Add( data );
							} else UpdatesToDownload.Clear();
						}
					}

					Game.Instance.inProgressWWWCount--;

					UpdateWWW = null;
				}
			}
		#endregion

		private static ZenmevelSerializationBuffer tempBuffer_IfServerThenSendStringAsChatMessageToPlayer = new ZenmevelSerializationBuffer();
	}// end class Game
#endregion
#pragma warning restore 0219
#pragma warning restore 0162
