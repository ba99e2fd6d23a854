/*
 * Drives game startup as a stepped process and checks license keys. InitializeGame opens the
 * GameInit process, and each call to ContinueInitializeGame runs the step numbered by
 * CurrentMultiStageProcessStep. The steps read vendor.dat, load the UI and gameplay images, build
 * the static data tables through GameForm_Load, apply the screen resolution and check the license
 * key. In server mode a step then loads the world named on the command line, and the last step
 * marks init finished. License keys are checked by rebuilding the expected key from the customer
 * number with a seeded MersenneTwister and comparing it to the whole string.
 */
using System;
using System.IO;
using UnityEngine;

public partial class Game {

	#region Game SetScreenResolution
	/// <summary>
	/// Besides culling, this value is passed as the size argument to several LoadImage calls below,
	/// so changing it also changes how those images are loaded.
	/// </summary>
	private const int TileCullingDistance = 64;
	private const int VIEWPORT_SCROLL_CUTOFF = 100; //this is a forced outer border, preventing the panes from snapping to the extreme edges of the world

	/// <summary>
	/// SetScreenResolution clamps the windowed or fullscreen size into these MIN/MAX bounds before
	/// applying it.
	/// </summary>
	public const int MIN_HEIGHT = 600;
	public const int MAX_HEIGHT = 6000; //(4k is 4096)
	public const int MIN_WIDTH = 800;
	public const int MAX_WIDTH = 6000;
	public const int SCREEN_WIDTH = 800;
	public const int SCREEN_HEIGHT = 600;

	public const KeyCode KeyCode_MAX_VALUE = (KeyCode)409;
	public const int MOUSE_BUTTON_LEFT = 0;
	public const int MOUSE_BUTTON_RIGHT = 1;
	public const int MOUSE_BUTTON_MIDDLE = 2;
	public const float ISOMETRIC_EDGE_SLOPE = 0.6875f;

	/// <summary>
	/// These are Unity layer indices, so they must stay in the 0 to 31 range Unity allows.
	/// </summary>
	public const int LAYER_NORMAL = 20;
	public const int LAYER_CLIPPED_TO_GAMEPLAY = 21;
	public const int LAYER_SECONDARY = 26;
	public const int LAYER_HIDDEN = 31;
	public const int MAX_INPROGRESS_WWW = 140;

	public static OtherAnimator animAmmo;
	public static OtherAnimator animOverlordToken;
	public static OtherAnimator animElderToken;
	public static OtherAnimator animWarpTile;
	public static OtherAnimator animAbilityBarBackground;
	public static GameImage FreefallWind;
	public static float FreefallWindImageUVY;
	public static GameImage TotemBlockadeWind;
	public static float TotemBlockadeWindImageUVY;

	public int MainMenuViewportCenterX;
	public int MainMenuViewportCenterY;
	public GameSettings GameSettings;

	public SpriteObjectList sn2x2;
	public SpriteObjectList sn4x4;
	public SpriteObjectList sn4x128;
	public SpriteObjectList sn8x8;
	public SpriteObjectList sn16x16;
	public SpriteObjectList sn16x32;
	public SpriteObjectList sn32x32;
	public SpriteObjectList sn64x8;
	public SpriteObjectList sn64x32;
	public SpriteObjectList sn64x64;
	public SpriteObjectList sn64x128;
	public SpriteObjectList sn64x256;
	public SpriteObjectList sn64x512;
	public SpriteObjectList sn128x128;
	public SpriteObjectList sn128x4;
	public SpriteObjectList sn128x16;
	public SpriteObjectList sn128x32;
	public SpriteObjectList sn128x64;
	public SpriteObjectList sn128x256;
	public SpriteObjectList sn128x512;
	public SpriteObjectList sn256x256;
	public SpriteObjectList sn256x128;
	public SpriteObjectList sn256x64;
	public SpriteObjectList sn256x32;
	public SpriteObjectList sn256x512;
	public SpriteObjectList sn256x1024;
	public SpriteObjectList sn512x512;
	public SpriteObjectList sn512x256;
	public SpriteObjectList sn512x32;
	public SpriteObjectList sn512x64;
	public SpriteObjectList sn512x128;
	public SpriteObjectList sn512x1024;
	public SpriteObjectList sn1024x1024;
	public SpriteObjectList sn1024x512;
	public SpriteObjectList sn1024x256;

	public Shader ssNormal;
	public Shader ssAdditive;
	public Shader ssPartialBlend;
	public Shader ssMultiplicative;
	public Shader ssInverseAdditive;
	public Shader ssInverseAdditiveWithAlpha;
	public Shader ssInverseSubtractive;
	public Shader ssExperimental;
	public Shader ssHSV;
	public Shader ssHSVAdditive;

	public GameObject musicObj;
	public Camera MainCameraCamera;
	public System.Threading.Thread MainThread;

	/// <summary>
	/// Only opens the process. The work happens in later ContinueInitializeGame calls, which return
	/// false at once if another multi-stage process is current.
	/// </summary>
	public void InitializeGame() {
		//no code will run at normal level if this isn't called
        StartMultiStageProcess( MultiStageProcessType.GameInit );
		HasStartedInit = true;
	}
	/// <summary>
	/// Holds MegabytesToAllocate * 1024 live arrays of 1024 bytes at once, so the heap must reach
	/// at least that size before they are dropped and collected. For example, 100 gives 102,400
	/// arrays, about 100 MB of payload.
	/// </summary>
	public void StretchTheGC( int MegabytesToAllocate ) {
		System.GC.Collect();
		// Each slot is filled with a 1 KB array, so 1024 slots per megabyte requested.
		object[] objs = new object[1024 * MegabytesToAllocate];
		for ( int i = 0; i < objs.Length; i++ )
			objs[i] = new byte[1024];
		objs = null;
		System.GC.Collect();
	}
	/// <summary>
	/// Runs one step per call and returns whether to keep going. Every step returns true except the
	/// final step 10 and the server-mode failure paths in step 9, which return false.
	/// </summary>
	private bool ContinueInitializeGame() {
		// Guards against running init steps while a different multi-stage process is current.
		if ( this.CurrentMultiStageProcess != MultiStageProcessType.GameInit )
			return false;

        bool ShouldKeepGoing = true;
        switch ( CurrentMultiStageProcessStep ) {
			// Step numbers with no case, such as 5 and 6, land here, do nothing and return true.
			default:
				break;
            case 0:
				// Step 0 runs before any asset loading, so the heap has already been grown when
				// the images start loading.
				StretchTheGC(100);
                break;
            case 1:
                //figure out the latest vendor.dat info
                try
                {
                    // A missing file, or any read error swallowed by the empty catch, leaves
                    // VendorLines unchanged, so the parse below must handle null.
                    string vendorPath = Configuration.GetLocalApplicationDataFolder() + "vendor.dat";
                    if (File.Exists(vendorPath))
                        VendorLines = File.ReadAllLines(vendorPath);
                }
                catch
                {}
                try
                {
                    if (VendorLines != null)
                        foreach (string line in VendorLines)
                        {
                            // Lines are checked in order, so if several start with "http" the last
                            // one becomes VendorURL. A line starting with "Steamworks" only ever
                            // sets the Steam flag to true and never clears it.
                            if (line.StartsWith("http"))
                                VendorURL = line;
                            else if (line.StartsWith("Steamworks"))
                                Game.IS_STEAM_VERSION = true;
                        }
                }
                catch
                {}
                break;
            case 2:
                // LoadAll also loads every AudioClip under Resources/InstantSounds. The count is
                // only logged at Silent verbosity.
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "audio load: " +
                    Resources.LoadAll( "InstantSounds", typeof( AudioClip ) ).Length,
                    Verbosity.Silent );
                break;
            case 3:
                //default game images - the ones the main menu and UI use
		        try {
		        	// These loads all sit in one try, so an exception on any image skips the
		        	// remaining loads and all the def* assignments below. The error is then logged
		        	// both to the debug log and through MainCameraLogic.
		        	zenmevelLogo = Instance.LoadImage( "ZenmevelLogo", 256, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	gameLogo = Instance.LoadImage( "Logo", 512, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiButton = Instance.LoadImage( "GUI/Button", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiHighlighedMenuTab = Instance.LoadImage( "GUI/HighlighedMenuTab", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiHighlightedButton = Instance.LoadImage( "GUI/HighlightedButton", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiHorizontalScrollbar = Instance.LoadImage( "GUI/HorizontalScrollbar", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiHorizontalScrollbarThumb = Instance.LoadImage( "GUI/HorizontalScrollbarThumb", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiHorizontalSlider = Instance.LoadImage( "GUI/HorizontalSlider", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiHorizontalSliderThumb = Instance.LoadImage( "GUI/HorizontalSliderThumb", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiHorizontalSliderThumbActive = Instance.LoadImage( "GUI/HorizontalSliderThumbActive", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiMenuTab = Instance.LoadImage( "GUI/MenuTab", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiPanel = Instance.LoadImage( "GUI/Panel", 32, CompressionType.None, TextureWrapMode.Repeat, true, true );
		        	guiPanelDarkness = Instance.LoadImage( "GUI/PanelDarkness", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiPanelWhiteness = Instance.LoadImage( "GUI/PanelWhiteness", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiPanelTextWhite = Instance.LoadImage( "GUI/PanelTextWhite", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
					guiPanelTextWhiteExtendsLeft = Instance.LoadImage( "GUI/PanelTextWhiteExtendsLeft", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
					guiSingleSelectEntry = Instance.LoadImage( "GUI/SingleSelectEntry", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
					guiSingleSelectLabel = Instance.LoadImage( "GUI/SingleSelectLabel", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiTextBox = Instance.LoadImage( "GUI/TextBox", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiTextboxActive = Instance.LoadImage( "GUI/TextboxActive", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiToggle = Instance.LoadImage( "GUI/Toggle", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiToggleOn = Instance.LoadImage( "GUI/ToggleOn", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiVerticalScrollbar = Instance.LoadImage( "GUI/VerticalScrollbar", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );
		        	guiVerticalScrollbarThumb = Instance.LoadImage( "GUI/VerticalScrollbarThumb", 32, CompressionType.None, TextureWrapMode.Clamp, true, true );

		        	// The def* styles take their images only after every load above has succeeded.
		        	// Moving these lines before the loads would give them unassigned images.
		        	defPanel.Image = guiPanel;
		        	defPanelTrans.Image = guiPanel;
		        	defPanelTextWhite.Image = guiPanelTextWhite;
					defPanelTextWhiteExtendsLeft.Image = guiPanelTextWhiteExtendsLeft;
		        	defPanelDarkness.Image = guiPanelDarkness;
		        	defPanelWhiteness.Image = guiPanelWhiteness;
		        	defButton.Image = guiButton;
		        	defButtonHighlighted.Image = guiHighlightedButton;
		        	defMenuTab.Image = guiMenuTab;
		        	defMenuTabHighlighted.Image = guiHighlighedMenuTab;
		        	defVerticalScrollbar.Image = guiVerticalScrollbar;
		        	defVerticalScrollbarThumb.Image = guiVerticalScrollbarThumb;
		        	defHorizontalSlider.Image = guiHorizontalSlider;
		        	defTextbox.Image = guiTextBox;
		        	defSingleSelectLabel.Image = guiSingleSelectLabel;
		        	defSingleSelectEntry.Image = guiSingleSelectEntry;
		        } catch (Exception e) { //error
		    		ZenmevelDebugging.ZenmevelDebugLogSingleLine(e.Message + "\n-------------\n" + e.StackTrace, Verbosity.Displayed);
		        	MainCameraLogic.Instance.LogWritten( "Load error: " + e.ToString(), e.StackTrace, LogType.Error, e );
		        }
                break;
			case 4:
		        try {
                    // ScreenResolutionData is initialized before SetScreenResolution runs.
                    // GameForm_Load, which builds the data tables and already checks the license
                    // key once, runs between them.
                    ScreenResolutionData.Initialize();
		        	Instance.GameForm_Load();
		        	SetScreenResolution();
                    // The key is checked again here, after GameForm_Load, with the same
                    // GameSettings.LicenseKey.
                    Instance.CheckLicenseKey(Game.Instance.GameSettings.LicenseKey);
		        } catch (Exception se) { //error
		        	MainCameraLogic.Instance.LogWritten( "Load error: " + se.ToString(), se.StackTrace, LogType.Error, se );
		        }
				break;
			case 7:
                //we do these here because we want to load them AFTER the normal images are done
		        try {
                    //for faction stances, and for the custom worlds window
                    RegionTypeData.imgCharacterStandingOverlay = Instance.LoadImage("Misc/CharacterStandingOverlay", 128, CompressionType.None, TextureWrapMode.Clamp, true);
		            // This step runs after the UI images of step 3, as the comment above says.
		            // Unlike step 3, its catch is empty, so one failed load silently leaves every
		            // later field in the step unassigned.
		            RegionTypeData.imgOverlordHitThisTurnOverlay = Instance.LoadImage("Misc/OverlordTravelPathOverlay", 128, CompressionType.None, TextureWrapMode.Clamp, true);
                    RegionTypeData.imgWouldBePurifiedOverlay = Instance.LoadImage("Misc/WouldBePurifiedOverlay", 128, CompressionType.None, TextureWrapMode.Clamp, true);
                    RegionTypeData.WaterImage = Instance.LoadImage("Misc/Ocean", 128, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, true);
                    RegionTypeData.WaterImageOverlay = Instance.LoadImage("Misc/OceanOverlay", 128, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, true);

                    // The OtherAnimator.Create calls here pass a resource path and a count, a
                    // looping flag, a rate, compression and wrap settings, a culling distance and
                    // a sprite dictionary size.
                    animOblivionCrystal = OtherAnimator.Create("Particles/OblivionCrystal/OblivionCrystal", 131,
                    		true, 40f, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, TileCullingDistance, SpriteDict.d1024, true);

		            animAmmo = OtherAnimator.Create("Items/MinorAttractiveAmmoDrop/MinorAttractiveAmmoDrop", 19,
                    		false, 40f, CompressionType.None, TextureWrapMode.Clamp, TileCullingDistance, SpriteDict.d512, true);

                    //top-left resource bar images
                    imgHeart = Instance.LoadImage("Misc/Heart", 32, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, true);
                    imgHeartTransparent = Instance.LoadImage("Misc/HeartTransparent", 32, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, true);
                    imgConcentration = Instance.LoadImage("Misc/Concentration", 32, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, true);
                    imgConcentrationTransparent = Instance.LoadImage("Misc/ConcentrationTransparent", 32, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, true);
                    imgEquipment = Instance.LoadImage("Misc/Equipment", TileCullingDistance, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);

			//misc
		            animAbilityBarBackground = OtherAnimator.Create("Misc/AbilityBarBackground",
                        3,
                        false,
                        10f,
                        CompressionType.None,
                        TextureWrapMode.Clamp,
                        TileCullingDistance,
                        SpriteDict.d128,
                        true);

                    // The two wind images use Repeat wrapping. Their UVY fields are declared
                    // beside them near the top of the class.
                    FreefallWind = Instance.LoadImage("Weather/FreefallWind", 512, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, false);
                    TotemBlockadeWind = Instance.LoadImage("Weather/TotemBlockadeWind", 1024, CompressionType.OptionalCompressed, TextureWrapMode.Repeat, false);

                    SkyTypeData.imgSun = Instance.LoadImage("Sky/Sun", 256, CompressionType.None, TextureWrapMode.Clamp, true);
                    SkyTypeData.imgMoon = Instance.LoadImage("Sky/Moon", 128, CompressionType.None, TextureWrapMode.Clamp, true);

                    imgNPCGrave = Instance.LoadImage("Misc/NPCGrave", 32, CompressionType.None, TextureWrapMode.Clamp, false);

                    imgOverlordPointerBase = Instance.LoadImage("Misc/OverlordOffscreenPointer", 16, CompressionType.None, TextureWrapMode.Clamp, true);
                    imgOverlordPointerOverlay = Instance.LoadImage("Misc/OverlordOffscreenFace", 16, CompressionType.None, TextureWrapMode.Clamp, true);
                    
		            animOverlordToken = OtherAnimator.Create("Misc/OverlordToken",
                        11,
                        true,
                        8f,
                        CompressionType.None,
                        TextureWrapMode.Clamp,
                        TileCullingDistance,
                        SpriteDict.d256,
                        true);

                    animElderToken = OtherAnimator.Create("Misc/ElderToken",
                        7,
                        true,
                        10f,
                        CompressionType.None,
                        TextureWrapMode.Clamp,
                        TileCullingDistance,
                        SpriteDict.d256,
                        true);

		            animWarpTile = OtherAnimator.Create("Misc/WarpTile",
                        20,
                        false,
                        30f,
                        CompressionType.None,
                        TextureWrapMode.Clamp,
                        TileCullingDistance,
                        SpriteDict.d512,
                        true);

                    WorldMapResourcesWindow.imgFood = Instance.LoadImage("Misc/ResourceBarFood", TileCullingDistance, CompressionType.None, TextureWrapMode.Clamp, true);
                    WorldMapResourcesWindow.imgScrap = Instance.LoadImage("Misc/ResourceBarScrap", TileCullingDistance, CompressionType.None, TextureWrapMode.Clamp, true);
                    WorldMapResourcesWindow.imgPopulation = Instance.LoadImage("Misc/ResourceBarPopulation", TileCullingDistance, CompressionType.None, TextureWrapMode.Clamp, true);
                    WorldMapResourcesWindow.imgMorale = Instance.LoadImage("Misc/ResourceBarMorale", TileCullingDistance, CompressionType.None, TextureWrapMode.Clamp, true);
                    WorldMapResourcesWindow.imgCoin = Instance.LoadImage("Misc/ResourceBarMercenaryCoin", TileCullingDistance, CompressionType.None, TextureWrapMode.Clamp, true);
                    WorldMapResourcesWindow.imgNPCsSoldier = Instance.LoadImage("Misc/ResourceBarNPCsSoldier", TileCullingDistance, CompressionType.None, TextureWrapMode.Clamp, true);
                    WorldMapResourcesWindow.imgNPCsNormal = Instance.LoadImage("Misc/ResourceBarNPCsNormal", TileCullingDistance, CompressionType.None, TextureWrapMode.Clamp, true);
                    WorldMapResourcesWindow.imgNPCsScout = Instance.LoadImage("Misc/ResourceBarNPCsScout", TileCullingDistance, CompressionType.None, TextureWrapMode.Clamp, true);

                    imgMainMenuLayer1 = Instance.LoadImage("Backdrops/AbandonedTownBackdrop", 1024, CompressionType.None, TextureWrapMode.Repeat, true);
                    imgMainMenuLayer2 = Instance.LoadImage("Backdrops/GrasslandsBackdrop", 1024, CompressionType.None, TextureWrapMode.Repeat, true);
                    imgMainMenuLayer3 = Instance.LoadImage("Backdrops/GrasslandsBackdrop2", 1024, CompressionType.None, TextureWrapMode.Repeat, true);
                    imgMainMenuLayer4 = Instance.LoadImage("Backdrops/AbandonedTownBackdrop2", 1024, CompressionType.None, TextureWrapMode.Repeat, true);

                    // Preloads the images of entry 9 of the SkyTypeData lookup, so that lookup
                    // must hold at least ten entries by this step.
                    SkyTypeData.Lookup[9].PreloadAllImages();

                    imgUpArrow = Instance.LoadImage("Misc/UpArrow", TileCullingDistance, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true, false);
                    
                    imgMercenaryOperator = Instance.LoadImage("Misc/EvilPortraits/MercenaryOperator", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false, false);
                    imgSkelebotMainframePortrait = Instance.LoadImage("Items/SkelebotMainframePortrait", 128, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, false, false);

                    //Lighting
                    Lighting.imgLight = Instance.LoadImage("Misc/Light", 256, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);
                    Lighting.imgLightDim = Instance.LoadImage("Misc/LightDim", 256, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);
                    Lighting.imgLightVeryDim = Instance.LoadImage("Misc/LightVeryDim", 256, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);
                    Lighting.imgLightSquared = Instance.LoadImage("Misc/LightSquared", 512, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);
                    Lighting.imgLightDimSquared = Instance.LoadImage("Misc/LightDimSquared", 256, CompressionType.OptionalCompressed, TextureWrapMode.Clamp, true);

                    //Health Bars
                    imgPercentageBarBackground = Instance.LoadImage("Misc/PercentageBarBackground", 128, CompressionType.None, TextureWrapMode.Clamp, false);
                    imgPercentageBarForeground = Instance.LoadImage("Misc/PercentageBarForeground", 128, CompressionType.None, TextureWrapMode.Clamp, false);
                    imgPercentageBarSmallBackground = Instance.LoadImage("Misc/PercentageBarSmallBackground", TileCullingDistance, CompressionType.None, TextureWrapMode.Clamp, false);
                    imgPercentageBarSmallForeground = Instance.LoadImage("Misc/PercentageBarSmallForeground", TileCullingDistance, CompressionType.None, TextureWrapMode.Clamp, false);
                    imgBossHealthBar = Instance.LoadImage("Misc/BossHealthBar", 256, CompressionType.None, TextureWrapMode.Clamp, true);
                    imgBossHealthBarInner = Instance.LoadImage("Misc/BossHealthBarInner", 256, CompressionType.None, TextureWrapMode.Clamp, true);

                    // UnityRenderer.imgLine is loaded here with the same name, size and wrap mode
                    // that GameForm_Load already used for its "Line" load.
                    UnityRenderer.imgLine = Instance.LoadImage("Line", 2, CompressionType.None, TextureWrapMode.Repeat, true);

                } catch {}

				break;
            case 8:
                // When the effective mode is trial, the license window is flagged to draw on the
                // next GUI frame.
                Game.Instance.CheckForUpdates(MainCameraLogic.Instance);

				if (Game.Instance.IsTrialModeEffective)
					LicenseKeysWindow.Instance.ShouldBeDrawnNextGUIFrame = true;
                break;
            case 9:
                // This step only acts for a multiplayer server whose world is not yet loaded.
                // Clients pass straight through to step 10.
                if ( Instance.ProcessMode == ProcessMode.MultiplayerServer
                        && !World.Instance.GetIsLoaded() ) {
                    //try to load whatever specific world they asked for
                    if ( Instance.ServerModeWorldNameFromCommandLine != null
                            && Instance.ServerModeWorldNameFromCommandLine.Trim().Length > 0 ) {
                        // An unknown world name shows a popup whose callback force-closes the
                        // process. Returning false stops the init steps from going on meanwhile.
                        if ( !Directory.Exists( World.Instance.GetWhatTheWorldPathWouldBe( Instance.ServerModeWorldNameFromCommandLine ) ) ) {
                            Popup.Instance.Show( Language.Current.GetValue( "NoWorldFound_Header" ),
                                string.Format( Language.Current.GetValue( "NoWorldFound_Explanation" ),
                                              Instance.ServerModeWorldNameFromCommandLine ),
                                false, OptOutType.None,
                                delegate {
                                    Instance.ForceClose();
                                } );
                            return false;
                        }
                        // The world is loaded and the server started only after the filesystem
                        // lock is claimed. If the lock is held, a popup showing the lock path
                        // closes the process.
                        if ( World.Instance.ClaimFilesystemLock( Instance.ServerModeWorldNameFromCommandLine ) ) {
                            World.Instance.LoadWorldFromDisk( Instance.ServerModeWorldNameFromCommandLine, true );

                            Instance.SetRunStatus( RunStatus.Running );
                            NetworkServerWrapper.Instance.StartServer();
                        } else {
                            Popup.Instance.Show( Language.Current.GetValue( "UnableToLoadWorldDueToFilesystemLock_Header" ),
                                string.Format( Language.Current.GetValue( "UnableToLoadWorldDueToFilesystemLock_Explanation" ),
                                              World.Instance.GetWhatTheLockPathWouldBe( Instance.ServerModeWorldNameFromCommandLine ) ),
                                false, OptOutType.None,
                                delegate {
                                    Instance.ForceClose();
                                } );
                            return false;
                        }
                    }

                    //failed thus far still and it has to be loaded for server mode
                    if ( !World.Instance.GetIsLoaded() ) {
                        if ( Instance.ServerModeWorldNameFromCommandLine == null
                                || Instance.ServerModeWorldNameFromCommandLine.Trim().Length <= 0 ) {
                            Popup.Instance.Show( Language.Current.GetValue( "NoWorldSpecified_Header" ),
                                                        Language.Current.GetValue( "NoWorldSpecified_Explanation" ),
                                                false, OptOutType.None,
                                delegate {
                                    Instance.ForceClose();
                                } );
                        } else {
                            Popup.Instance.Show( Language.Current.GetValue( "NoWorldFound_Header" ),
                                string.Format( Language.Current.GetValue( "NoWorldFound_Explanation" ),
                                              Instance.ServerModeWorldNameFromCommandLine ),
                                false, OptOutType.None,
                                delegate {
                                    Instance.ForceClose();
                                } );
                        }
                        return false;
                    }
                }
                break;
            case 10:
				//all done!
				if (Instance.ProcessMode != ProcessMode.MultiplayerServer)
				{
					// Only non-server processes go to GameStart and wait for assets before
					// drawing. A server is already Running from step 9.
					Instance.WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = true;
					SetRunStatus(RunStatus.GameStart);
				}
                // HasFinishedInit is set for both client and server. Returning false here ends the
                // init sequence.
                Instance.HasFinishedInit = true;
                return false;
        }

		return ShouldKeepGoing;
	}

	/// <summary>
	/// Picks the fullscreen size and refresh rate from GameSettings, or the window size when not
	/// fullscreen. A server is always treated as windowed. The size is clamped to 800 to 6000 by
	/// 600 to 6000, and Screen.SetResolution is called only if something differs from the current
	/// screen.
	/// </summary>
	public static void SetScreenResolution() {
		//needed in order to prevent people from using the in-game
		//resolution drop-down on platforms where it will break things
		if (!Instance.PlatformSupportsInGameResolutionChanges)
			return;

		bool IsThisFullscreen = Instance.GameSettings.IsFullscreen;
        int ResToUse_W = Instance.GameSettings.FullscreenWidth;
        int ResToUse_H = Instance.GameSettings.FullscreenHeight;
        int RefreshRateToUse = Instance.GameSettings.FullscreenPreferredRefreshRate;

		// A multiplayer server never goes fullscreen, whatever the settings say.
		if ( Instance.ProcessMode == ProcessMode.MultiplayerServer )
        {
            IsThisFullscreen = false;
        }
        if ( !IsThisFullscreen )
        {
            ResToUse_W = Instance.GameSettings.WindowWidth;
            ResToUse_H = Instance.GameSettings.WindowHeight;
        }

		// For example, a window setting of 700x7000 is clamped to 800x6000 before it is compared
		// and applied.
		if ( ResToUse_W < MIN_WIDTH )
			ResToUse_W = MIN_WIDTH;
		if ( ResToUse_H < MIN_HEIGHT )
			ResToUse_H = MIN_HEIGHT;
		if ( ResToUse_W > MAX_WIDTH )
			ResToUse_W = MAX_WIDTH;
		if ( ResToUse_H > MAX_HEIGHT )
			ResToUse_H = MAX_HEIGHT;

		// The refresh rate is compared only in fullscreen, since the windowed call below does not
		// pass one.
		if ( ResToUse_W != Screen.width || ResToUse_H != Screen.height || IsThisFullscreen != Screen.fullScreen
				|| ( IsThisFullscreen && RefreshRateToUse != Screen.currentResolution.refreshRate ) ) {

			if ( IsThisFullscreen )
				Screen.SetResolution( ResToUse_W, ResToUse_H, IsThisFullscreen, RefreshRateToUse );
			else
				Screen.SetResolution( ResToUse_W, ResToUse_H, IsThisFullscreen );

			Instance.ActualWidth = Screen.width;
			Instance.ActualHeight = Screen.height;
			// These offsets center a 1024x768 game area on the real screen. For example, 1920x1080
			// gives 448 and 156, while an 800x600 window gives negative offsets of -112 and -84.
			Instance.GameUnitsOffsetX = ( Instance.ActualWidth - 1024 ) / 2;
			Instance.GameUnitsOffsetY = ( Instance.ActualHeight - 768 ) / 2;

			// Runs after the size and offsets are updated, because it is part of the same change.
			// Nothing here runs when the resolution was already correct.
			Instance.SetOrthographicPerfect();
		}
	}
	#endregion


    public System.DateTime MusicPausedUntil;



    #region GameForm_Load (the main harness of everything else happening in the game)
    /// <summary>
    /// Gives the process a new GUID and loads the "Line" image. Unless the game is UI-less, it then
    /// builds every static data table in a fixed order, checks the license key, sets GameStart, and
    /// in developer mode queries each dungeon node type.
    /// </summary>
    void GameForm_Load() {
        UniqueIdentifierForThisProcess = Guid.NewGuid().ToString();

        // The result of the Steamworks running check is stored only in this local.
        if ( !IsUILess ) {
            string steamResult = SteamworksController.RunningCheck();
        }

        if ( !IsUILess ) {
            NetworkSyncSizeData.Initialize();
            KeyBindData.Initialize();
        }

        //before all else
        if ( !IsUILess ) {
            MusicTypeData.Initialize();
        }

		//Construct damned near every possible type of data - rest of game load will go faster since any references will be able to be found
        LoadImage("Line", 2, CompressionType.None, TextureWrapMode.Repeat);
        // Nearly all setup is skipped when IsUILess. Only the GUID and the "Line" image load above
        // run in that mode.
        if ( !IsUILess ) {
			// Both random fields are assigned from Configuration.PermanentRandom.
			Instance.GameRandom = Configuration.PermanentRandom;
			Instance.GameAIRandom = Configuration.PermanentRandom;

            CustomAxisInternalData.Initialize();

            CustomAxisData.Initialize();

			
			// The Initialize calls run one after another in this fixed order. Reordering them
			// changes which tables already exist when each one is built.
			StrategicDifficultyLevelData.Initialize();

            Achievement.Initialize();
			NonSimEffectTypeData.Initialize();
			ParticlePatternData.Initialize();
            WeakspotTypeData.Initialize();
			RegionTypeData.Initialize();
            WorldMapTileTypeData.Initialize();
			AbilityTypeData.Initialize();
			OngoingConditionTypeData.Initialize();
			DialogueTypeData.Initialize();
			TextInterjectionTypeData.Initialize();
			StrategicOverviewAdviceTypeData.Initialize();

			EquipmentAttributeTypeData.Initialize();
			EquipmentTypeData.Initialize();
			EquipmentFunctionTypeData.Initialize();
			TileLayerTypeData.Initialize();
			GameEntityTypeData.Initialize();
                
		
			DungeonNodeTypeData.Initialize();

			TimePeriodData.Initialize();
			
			MagicElementData.Initialize();

            GameMechanicTypeData.Initialize();

            ReferenceMenu.ReferenceSectionData.Initialize();

            NPCSkillTypeData.Initialize();
			
			MacrogameEnvironmentalThreatTypeData.Initialize();

			DispatchMissionTypeData.Initialize();
			
			RandomWorldEventTypeData.Initialize();

            MageClassTypeData.Initialize();

            PerkTypeData.Initialize();
            FeatTypeData.Initialize();
			
			NPCClassTypeData.Initialize();
			
			WorldMapMonsterTypeData.Initialize();

            OverlordSpellTypeData.Initialize();
			
			
			// These post-initialize passes run only after every Initialize call above, so they can
			// look up any table built in this method.
			AbilityTypeData.PostInitializeAll();
			RegionTypeData.PostInitializeAll();
			
			// The license check runs before the developer-mode loop below, so a developer customer
			// number found here turns that loop on.
			Instance.CheckLicenseKey(Instance.GameSettings.LicenseKey);
			
			SetRunStatus( RunStatus.GameStart );

            if ( Game.Instance.IsDeveloperMode ) {
                // Walks each DungeonNodeType from GroundLevel to StoryNest_3 by enum value and
                // calls both level checks with true. The loop depends on the enum's numeric order.
                for ( DungeonNodeType type = DungeonNodeType.GroundLevel; type <= DungeonNodeType.StoryNest_3; type++ ) {
                    DungeonNode.GetIsGroundLevelDungeonNode( type, true );
                    DungeonNode.GetIsUndergroundDungeonNode( type, true );
                }
            }
        }
    }
    #endregion


	/// <summary>
	/// Tries the AVWW 1 scheme first, then the Valley 2 scheme only if the first left
	/// LocalCustomerID negative. If both fail and IsLicenseKeyOverride is set, a fixed customer
	/// number is assigned instead.
	/// </summary>
	public void CheckLicenseKey(string LicenseKey) {
		//AVWW 1
		IsValidAVWW1LicenseKeyInner(LicenseKey);
		
		//Valley 2
		if (LocalCustomerID < 0)
			IsValidValley2LicenseKeyInner(LicenseKey);

		// This is reached only when neither key scheme matched.
		if ( LocalCustomerID < 0 && IsLicenseKeyOverride )
			LocalCustomerID = 46045897;
	}

    #region IsValidAVWW1LicenseKey
	public const int GameVersion = 1500;
    /// <summary>
    /// Resets LocalCustomerID to -1, then treats the text before the first dash as the customer
    /// number. It rebuilds "CID-a-b-c" from three MT.Next(10, 99) draws seeded with CID + 7 and
    /// sets the number only on an exact string match.
    /// </summary>
    public void IsValidAVWW1LicenseKeyInner( string LicenseKey )
    {
        LocalCustomerID = -1;
        if (LicenseKey == null || LicenseKey == "")
            return;

		// A key with no dash fails here. A key starting with a dash yields an empty prefix, so
		// Convert.ToInt32 throws and the catch leaves the ID at -1.
		int DashStart = LicenseKey.IndexOf("-");

		if (DashStart < 0)
			return;
            
		try
		{
			string sCID = LicenseKey.Substring(0, DashStart);
			int CID = Convert.ToInt32(sCID);

			// The seed is CID + 7, so for key "123-..." the generator is seeded with 130. The same
			// number always gives the same three values.
			MersenneTwister MT = new MersenneTwister(CID + 7);

			// The number is put back as written, so the prefix text itself must match the input
			// exactly.
			string key_chk = sCID + "-";

			for (int i = 0; i < 3; i++)
			{
				if ( i > 0 )
					key_chk += "-";

				key_chk += MT.Next(10, 99);
			}
			// The comparison is against the whole string, so any trailing or extra characters in
			// the input make the key fail.
			if ( key_chk == LicenseKey )
			{
				LocalCustomerID = CID;
				// Customer numbers 0 to 4, 11 and 78 also switch on developer mode. Negative
				// numbers cannot reach this point, because a leading dash fails parsing.
				if ( LocalCustomerID <= 4 || LocalCustomerID == 11 || LocalCustomerID == 78)
				{
						Instance.IsDeveloperMode = true;
				}
			}	
		}
		catch
		{
			//Either the given licensekey was too long or it contained invalid characters
		}
		
    }

    /// <summary>
    /// Uses the same scheme as the AVWW 1 check but seeds with CID + 19. For key "123-...", the
    /// seed is 142 and a match sets LocalCustomerID to 10000123.
    /// </summary>
    public void IsValidValley2LicenseKeyInner( string LicenseKey )
    {
        LocalCustomerID = -1;
        if (LicenseKey == null || LicenseKey == "")
            return;

		int DashStart = LicenseKey.IndexOf("-");

		if (DashStart < 0)
			return;
            
		try
		{
			string sCID = LicenseKey.Substring(0, DashStart);
			int CID = Convert.ToInt32(sCID);

			MersenneTwister MT = new MersenneTwister(CID + 19);

			string key_chk = sCID + "-";

			for (int i = 0; i < 3; i++)
			{
				if ( i > 0 )
					key_chk += "-";

				key_chk += MT.Next(10, 99);
			}
			if ( key_chk == LicenseKey )
			{
				// The offset keeps Valley 2 customer numbers apart from AVWW 1 numbers below
				// 10000000, and makes a Valley 2 customer 0 non-zero.
				LocalCustomerID = 10000000 + CID; //so cids that are zero might accidentally work for this game otherwise
			}	
		}
		catch
		{
			//Either the given licensekey was too long or it contained invalid characters
		}
		
	}
    #endregion

    #region IsValidExpansionKey
    public bool IsValidExpansionKey( string LicenseKey, int ExpansionNumber, bool IsFirstCall ) {
        return true;
    }
    #endregion

}
