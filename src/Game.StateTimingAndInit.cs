using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class Game {
    #region Process and run state
    /// <summary>
    /// Single player until the command line asks for a server or a server asks this process for
    /// its credentials. Written only through SetProcessMode.
    /// </summary>
    public ProcessMode ProcessMode = ProcessMode.SinglePlayer;
    /// <summary>
    /// What the main menu and the game loop read; written through SetRunStatus.
    /// </summary>
    public RunStatus RunStatus = RunStatus.GameStart;
    /// <summary>
    /// The traffic light the update server reports while on the main menu. It is kept apart from
    /// RunStatus, which it would otherwise turn into Running or Paused.
    /// </summary>
    public ServerRunStatus ServerRunStatus = ServerRunStatus.Green;

    public void SetProcessMode( ProcessMode Mode ) {
        this.ProcessMode = Mode;
    }

    private bool needToSaveWorldToDisk = false;
    private bool needToSaveRegionsToDisk = false;

    public string ServerModeWorldNameFromCommandLine = null;
    public string UniqueIdentifierForThisProcess = "";
    public bool TestMode = false;
    public bool PlatformSupportsInGameResolutionChanges = true;
    public bool IsInInitialWorldRegionGenerationOrWorldUpgrade = false;
    public MersenneTwister GameRandom;
    public MersenneTwister GameAIRandom;
    public Language Language {
        get { return Language.Current; }
    }
    #endregion

    #region Timing
    /// <summary>
    /// Seconds simulated by this step. MainCameraLogic adds up short frames until 0.01 s and caps
    /// a step at 0.5 s.
    /// </summary>
    public float GameDeltaTime = 0f;
    public bool LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = false;
    public float NonSimTime = 0f;
    public float CurrentNonSimJumpRotation = 0f;
    public int CurrentNonSimCycle = 0;
    public int GameSecond = 0;
    private float gameSecondPartial = 0f;
    public bool IsPausing = false;
    public bool IsRunningCycle = false;
    public bool FreezeGameLoop = false;
    /// <summary>
    /// -1 runs every step, 0 holds the simulation, a positive count runs that many steps of
    /// DebuggingStepGameDeltaTime each.
    /// </summary>
    public int NumberOfDebuggingStepsRemaining = -1;
    public float DebuggingStepGameDeltaTime = 0.02f;
    public float SecondsSinceProcessHasProcessedAnAbilityThatKeepsTheWorldClockGoing = 0f;
    public bool WorldClockShouldBeRunning = true;

    /// <summary>
    /// One simulation step: the queued ability uses, then every chunk in memory, then the world
    /// clock and the periodic saves. Returns true when an ability use unloaded the world (a quit to
    /// the main menu), which ends the cycle there.
    /// </summary>
    private bool ProcessSimStep() {
        ProcessQueuedAbilityUses();
        if ( !World.Instance.GetIsLoaded() )
            return true;

        tempChunksToSim.Clear();
        tempChunksToSim.AddRange( World.Instance.ChunksInMemory );
        // The local player's chunk goes first: a chunk with no player in it drops the key presses
        // still waiting to be handled (Chunk.ProcessSimStep), so they must reach the player before.
        Chunk localChunk = LocalPlayerAccount == null || LocalPlayerAccount.CurrentlyControlledEntity == null ? null : LocalPlayerAccount.CurrentlyControlledEntity.CurrentChunk;
        if ( localChunk != null && tempChunksToSim.Remove( localChunk ) )
            tempChunksToSim.Insert( 0, localChunk );
        // A local player on the world map is in no chunk: its keys are handled here, before any
        // chunk drops them.
        if ( localChunk == null && ProcessMode != ProcessMode.MultiplayerServer && LocalPlayerAccount != null && LocalPlayerAccount.CurrentlyControlledEntity != null )
            LocalPlayerAccount.CurrentlyControlledEntity.ProcessChangesFromDirectControlsForWorldMap();
        for ( int i = 0; i < tempChunksToSim.Count; i++ ) {
            Chunk chunk = tempChunksToSim[i];
            if ( chunk.ShouldBeDumpedFromMemory )
                continue;
            chunk.ProcessSimStep();
        }
        tempChunksToSim.Clear();

        bool isNewGameSecond = false;
        gameSecondPartial += GameDeltaTime;
        while ( gameSecondPartial >= 1f ) {
            gameSecondPartial -= 1f;
            GameSecond++;
            isNewGameSecond = true;
        }

        if ( WorldClockShouldBeRunning ) {
            World.Instance.AccumulatedPartialElapsedSeconds += GameDeltaTime;
            while ( World.Instance.AccumulatedPartialElapsedSeconds >= 1f ) {
                World.Instance.AccumulatedPartialElapsedSeconds -= 1f;
                World.Instance.WorldSecondActuallyPlayed++;
            }
        }

        //saving to disk happens at most once a game second
        World.Instance.CheckForChunksNeedingSavedToDisk( isNewGameSecond, false );
        World.Instance.CheckForRegionInteriorsNeedingSavedToDisk( isNewGameSecond, false );
        if ( isNewGameSecond && ProcessMode != ProcessMode.MultiplayerClient ) {
            if ( NeedToSaveWorldToDisk ) {
                NeedToSaveWorldToDisk = false;
                World.Instance.SaveWorldToDisk();
            }
            if ( NeedToSaveRegionsToDisk ) {
                NeedToSaveRegionsToDisk = false;
                World.Instance.SaveRegionsToDisk();
            }
        }
        return false;
    }

    /// <summary>
    /// Every ten seconds at most: remembers the working set, and the largest seen.
    /// </summary>
    public static void ProcessSelfChecking() {
        if ( DateTime.Now.Subtract( lastProcessSelfCheck ).TotalSeconds < 10 )
            return;
        lastProcessSelfCheck = DateTime.Now;
        WorkingSetSize = Environment.WorkingSet;
        if ( WorkingSetSize > MaxWorkingSetOfProcess )
            MaxWorkingSetOfProcess = WorkingSetSize;
    }
    #endregion

    #region Init
    public bool HasStartedInit = false;
    public bool HasFinishedInit = false;

    /// <summary>
    /// The first thing the camera's start does: the display, the renderer and the sound slots,
    /// before the sprite lists are built.
    /// </summary>
    public void DoFirstFixedUpdateInitialization() {
        MainThread = System.Threading.Thread.CurrentThread;
        StartingDirectory = Configuration.CurrentDirectory;
        PlatformSupportsInGameResolutionChanges = Application.platform != RuntimePlatform.OSXWebPlayer &&
            Application.platform != RuntimePlatform.WindowsWebPlayer;
        if ( renderer == null )
            renderer = new UnityRenderer();
        InitializeDisplayVariablesFromDeviceDimensions();

        //the 9-part styles of the GUI: border sizes in texture pixels of the 32x32 GUI images; init step 3 gives them their images
        if ( defPanel == null ) {
            defPanel = new Sprite9PartMeshDefinition( 8, 8, 8, 8 );
            defPanelTrans = new Sprite9PartMeshDefinition( 8, 8, 8, 8 );
            defPanelTextWhite = new Sprite9PartMeshDefinition( 8, 8, 8, 8 );
            defPanelTextWhiteExtendsLeft = new Sprite9PartMeshDefinition( 8, 8, 8, 8 );
            defPanelDarkness = new Sprite9PartMeshDefinition( 0, 0, 0, 0 );
            defPanelWhiteness = new Sprite9PartMeshDefinition( 0, 0, 0, 0 );
            defButton = new Sprite9PartMeshDefinition( 6, 6, 6, 6 );
            defButtonHighlighted = new Sprite9PartMeshDefinition( 6, 6, 6, 6 );
            defMenuTab = new Sprite9PartMeshDefinition( 6, 6, 6, 6 );
            defMenuTabHighlighted = new Sprite9PartMeshDefinition( 6, 6, 6, 6 );
            defVerticalScrollbar = new Sprite9PartMeshDefinition( 4, 4, 4, 4 );
            defVerticalScrollbarThumb = new Sprite9PartMeshDefinition( 4, 4, 4, 4 );
            defHorizontalSlider = new Sprite9PartMeshDefinition( 4, 4, 4, 4 );
            defTextbox = new Sprite9PartMeshDefinition( 4, 4, 4, 4 );
            defSingleSelectLabel = new Sprite9PartMeshDefinition( 4, 4, 4, 4 );
            defSingleSelectEntry = new Sprite9PartMeshDefinition( 4, 4, 4, 4 );
        }
    }

    /// <summary>
    /// Settings and language: everything the first GUI frame reads; and the sky table, which the
    /// main-menu backdrop animates from the first frame on (init step 4 builds the other tables).
    /// </summary>
    public void LoadFirstCriticalData() {
        if ( GameSettings == null )
            GameSettings = GameSettings.LoadFromDisk();
        if ( Language.Current == null )
            global::Language.Initialize( "English" );
        SkyTypeData.Initialize();
    }
    #endregion

    #region Multi-stage process
    public MultiStageProcessType CurrentMultiStageProcess = MultiStageProcessType.None;
    public int CurrentMultiStageProcessStep = 0;
    public string CurrentMultiStageProcessMessage = "";
    private MultiStageProcessType lastGUIMultiStageProcess = MultiStageProcessType.None;

    public void StartMultiStageProcess( MultiStageProcessType Type ) {
        CurrentMultiStageProcess = Type;
        CurrentMultiStageProcessStep = 0;
        CurrentMultiStageProcessMessage = Type.ToString();
    }

    /// <summary>
    /// Runs the current step; a step that answers false ends the process.
    /// </summary>
    public void ContinueMultiStageProcess() {
        bool keepGoing;
        switch ( CurrentMultiStageProcess ) {
            case MultiStageProcessType.GameInit:
                keepGoing = ContinueInitializeGame();
                break;
            default:
                keepGoing = false;
                break;
        }
        if ( keepGoing ) {
            CurrentMultiStageProcessStep++;
        } else {
            CurrentMultiStageProcess = MultiStageProcessType.None;
            CurrentMultiStageProcessStep = 0;
            CurrentMultiStageProcessMessage = "";
        }
    }

    public void SetLastGUIMultiStageProcess() {
        lastGUIMultiStageProcess = CurrentMultiStageProcess;
    }
    #endregion

    #region Loading counters
    public int inProgressWWWCount = 0;
    public int LoadingItems = 0;
    public int LoadingImageCount = 0;
    public int LoadingHighPriorityItems = 0;
    public bool WaitUntilAllAssetsAreLoadedBeforeTryingToDraw = false;
    public int WaitUntilAllAssetsAreLoadedBeforeTryingToDrawSuccessCount = 0;
    public bool ShouldUnloadImagesOnNextWorldMapLoad = false;

    /// <summary>
    /// Images still waiting to load or loading.
    /// </summary>
    public int RemainingItems {
        get { return GameImage.LoadingGameImages.Count; }
    }

    /// <summary>
    /// For the images a dedicated server needs too (its windows use the GUI images).
    /// </summary>
    public GameImage LoadImage( string ImageName, int SizeWidthHeight, CompressionType Compression, TextureWrapMode WrapMode, bool ShouldLoadEvenOnServer ) {
        return LoadImage( ImageName, SizeWidthHeight, Compression, WrapMode, ShouldLoadEvenOnServer, false );
    }

    /// <summary>
    /// A high-priority image is loaded before any normal one still waiting.
    /// </summary>
    public GameImage LoadImage( string ImageName, int SizeWidthHeight, CompressionType Compression, TextureWrapMode WrapMode, bool ShouldLoadEvenOnServer, bool IsHighPriorityLoad ) {
        GameImage image = LoadImage( ImageName, SizeWidthHeight, Compression, WrapMode, 0, ShouldLoadEvenOnServer );
        if ( IsHighPriorityLoad )
            image.IsHighPriorityLoad = true;
        return image;
    }

    /// <summary>
    /// Fills the list with the frames found in the animation's folder, in name order.
    /// </summary>
    public void FillAnimationList( List<GameImage> Images, string AnimatorPath, int SizeWidthHeight, bool LoadColorMask, CompressionType Compression, TextureWrapMode WrapMode ) {
        string folder = Configuration.CurrentDirectory + "Images/" + AnimatorPath;
        if ( !Directory.Exists( folder ) )
            return;
        List<string> names = new List<string>();
        foreach ( string file in Directory.GetFiles( folder ) ) {
            string name = Path.GetFileNameWithoutExtension( file );
            if ( !LoadColorMask && name.EndsWith( "ColorMask" ) )
                continue;
            if ( !names.Contains( name ) )
                names.Add( name );
        }
        names.Sort( StringComparer.Ordinal );
        for ( int i = 0; i < names.Count; i++ )
            Images.Add( LoadImage( AnimatorPath + "/" + names[i], SizeWidthHeight, Compression, WrapMode ) );
    }

    public void UnloadAllTextures() {
        foreach ( GameImage img in GameImage.GameImagesClamp.Values )
            if ( img != null ) img.UnloadTexture();
        foreach ( GameImage img in GameImage.GameImagesRepeat.Values )
            if ( img != null ) img.UnloadTexture();
    }
    #endregion

    #region Licence
    /// <summary>
    /// Set by CheckLicenseKey; below zero means no valid key.
    /// </summary>
    public int LocalCustomerID = -1;
    public bool IsDeveloperMode = false;
    /// <summary>
    /// Never true: no build of this program overrides the key check.
    /// </summary>
    public bool IsLicenseKeyOverride {
        get { return false; }
    }
    /// <summary>
    /// Trial restrictions apply whenever no valid key was found.
    /// </summary>
    public bool IsTrialModeEffective {
        get { return LocalCustomerID < 0; }
    }
    public string RegistrationKeyBase64 {
        get {
            if ( GameSettings == null || string.IsNullOrEmpty( GameSettings.LicenseKey ) )
                return "";
            return Convert.ToBase64String( System.Text.Encoding.UTF8.GetBytes( GameSettings.LicenseKey ) );
        }
    }
    public string PlayerGeneratedID {
        get { return UniqueIdentifierForThisProcess; }
    }
    #endregion
}
