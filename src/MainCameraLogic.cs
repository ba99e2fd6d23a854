using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

/**
 * The purpose of this object is to ensure that we can keep an object alive
 * even when loading new scenes, because it is marked as persistent.
 * Each scene will have an identical object pre-placed that exposes references
 * to the sprites that are unique to that scene.  That object, being tied to the
 * scene, will be destroyed when we switch, but this MainCamera object will remain
 * alive, always, thus being a good place to, for example, keep references to
 * all singletons, and run communications for them.
 * 
 * In order for this to be useful, all scenes must be build such that the
 * MainCamera GameObject is present, and has the simple default Unity IntroCamera stuff on it.
 */
public class MainCameraLogic : MonoBehaviour
{
    #region init
    public bool HasHadError = false;
    public static bool HasStarted = false;
    public static MainCameraLogic Instance = null;

    //styles
    public GUIStyle StyleLightNormal;
    public GUIStyle StyleLightNormalNowrap;
    public GUIStyle StyleLightSmall;
    public GUIStyle StyleBlackSemiSmall;
    public GUIStyle StyleBlackSmall;
    public GUIStyle StyleBlackTiny;
    public GUIStyle StyleBlackSemiTiny;
    public GUIStyle StyleChatText;
    public GUISkin CurrentSkin;

    void Start()
    {
        Instance = this;
        RegisterLogCallback();

        // Update keeps running when the window is unfocused, which the server and network handling
        // depend on.
        Application.runInBackground = true;
        Application.backgroundLoadingPriority = ThreadPriority.High;
    }

    void OnEnable()
    {
        RegisterLogCallback();
    }
    private void RegisterLogCallback()
    {
        // Unity keeps one log handler, so registering again replaces it instead of adding another.
        Application.RegisterLogCallback(new Application.LogCallback(LogWrittenFromUnity));
    }

    private void StartInternal()
    {
        if (HasStarted || HasHadError)
            return;

        string[] args = Environment.GetCommandLineArgs();
        // Once "-world" has been seen, every later argument other than the two flags is taken as
        // the world name, so the last one wins.
        bool nextArgIsWorldName = false;
        for (int i = 0; i < args.Length; i++)
        {
            ZenmevelDebugging.ZenmevelDebugLog(i + ":" + args[i], Verbosity.Silent);
            if (args[i] == "-server")
                Game.Instance.SetProcessMode(ProcessMode.MultiplayerServer);
            else if (args[i] == "-world")
                nextArgIsWorldName = true;
            else if (nextArgIsWorldName)
                Game.Instance.ServerModeWorldNameFromCommandLine = args[i];
        }

        Debug.Log(
            "graphicsShaderLevel:" + SystemInfo.graphicsShaderLevel +
            "\ngraphicsDeviceID:" + SystemInfo.graphicsDeviceID +
            "\ngraphicsDeviceName:" + SystemInfo.graphicsDeviceName +
            "\ngraphicsDeviceVendor:" + SystemInfo.graphicsDeviceVendor +
            "\ngraphicsDeviceVendorID:" + SystemInfo.graphicsDeviceVendorID +
            "\ngraphicsDeviceVersion:" + SystemInfo.graphicsDeviceVersion +
            "\ngraphicsMemorySize:" + SystemInfo.graphicsMemorySize +
            "\ngraphicsPixelFillrate:" + SystemInfo.graphicsPixelFillrate +
            "\noperatingSystem:" + SystemInfo.operatingSystem +
            "\nprocessorCount:" + SystemInfo.processorCount +
            "\nprocessorType:" + SystemInfo.processorType +
            "\nsupportsImageEffects:" + SystemInfo.supportsImageEffects +
            "\nsupportsRenderTextures:" + SystemInfo.supportsRenderTextures +
            "\nsupportsShadows:" + SystemInfo.supportsShadows +
            "\nsupportsVertexPrograms:" + SystemInfo.supportsVertexPrograms +
            "\nsystemMemorySize:" + SystemInfo.systemMemorySize
        );

        Instance = this; //somehow we're not initialized sometimes, which creates a lot of problems
        // This is set before the try block, so a failure during setup is logged once and is not
        // retried every frame.
        HasStarted = true;
        try
        {
            Game.Instance.DoFirstFixedUpdateInitialization(); //this has to go first so we know whether counterfactual mode, our mod build, etc

            // In every list here, the second and fourth arguments are half of the first and third.
            // For example, 64x32 passes 64, 32, 32, 16.
            Game.Instance.sn2x2 = new SpriteObjectList( 2, 1, 2, 1);
            Game.Instance.sn4x4 = new SpriteObjectList( 4, 2, 4, 2);
            Game.Instance.sn4x128 = new SpriteObjectList( 4, 2, 128, 64);
            Game.Instance.sn8x8 = new SpriteObjectList( 8, 4, 8,4);
            Game.Instance.sn16x16 = new SpriteObjectList( 16, 8, 16,8);
            Game.Instance.sn16x32 = new SpriteObjectList( 16, 8, 32,16);
            Game.Instance.sn32x32 = new SpriteObjectList( 32, 16, 32,16);
            Game.Instance.sn64x8 = new SpriteObjectList( 64, 32, 8,4);
            Game.Instance.sn64x32 = new SpriteObjectList( 64, 32, 32,16);
            Game.Instance.sn64x64 = new SpriteObjectList( 64, 32, 64,32);
            Game.Instance.sn64x128 = new SpriteObjectList( 64, 32, 128, 64);
            Game.Instance.sn64x256 = new SpriteObjectList( 64, 32, 256, 128);
            Game.Instance.sn64x512 = new SpriteObjectList( 64, 32, 512, 256);
            Game.Instance.sn128x4 = new SpriteObjectList( 128, 64, 4, 2);
            Game.Instance.sn128x128 = new SpriteObjectList( 128, 64, 128, 64);
            Game.Instance.sn128x64 = new SpriteObjectList( 128, 64, 64, 32);
            Game.Instance.sn128x16 = new SpriteObjectList( 128, 64, 16, 8);
            Game.Instance.sn128x32 = new SpriteObjectList( 128, 64, 32, 16);
            Game.Instance.sn128x256 = new SpriteObjectList( 128, 64, 256, 128);
            Game.Instance.sn128x512 = new SpriteObjectList( 128, 64, 512, 256);
            Game.Instance.sn256x256 = new SpriteObjectList( 256, 128, 256, 128);
            Game.Instance.sn256x128 = new SpriteObjectList( 256, 128, 128, 64);
            Game.Instance.sn256x64 = new SpriteObjectList( 256, 128, 64, 32);
            Game.Instance.sn256x32 = new SpriteObjectList( 256, 128, 32, 16);
            Game.Instance.sn256x512 = new SpriteObjectList( 256, 128, 512, 256);
            Game.Instance.sn256x1024 = new SpriteObjectList( 256, 128, 1024, 512);
            Game.Instance.sn512x512 = new SpriteObjectList( 512, 256, 512, 256);
            Game.Instance.sn512x256 = new SpriteObjectList( 512, 256, 256, 128);
            Game.Instance.sn512x128 = new SpriteObjectList( 512, 256, 128, 64);
            Game.Instance.sn512x32 = new SpriteObjectList( 512, 256, 32, 16);
            Game.Instance.sn512x64 = new SpriteObjectList( 512, 256, 64, 32);
            Game.Instance.sn512x1024 = new SpriteObjectList( 512, 256, 1024, 512);
            Game.Instance.sn1024x1024 = new SpriteObjectList( 1024, 512, 1024, 512);
            Game.Instance.sn1024x512 = new SpriteObjectList( 1024, 512, 512, 256);
            Game.Instance.sn1024x256 = new SpriteObjectList( 1024, 512, 256, 128);

            Lighting.Instance.screenSizeSprite = new SpriteObject(128, 128, 128, 128);
            Lighting.Instance.extraLightingSprite256 = new SpriteObject(256, 128, 256, 128);
            Lighting.Instance.extraLightingSprite512 = new SpriteObject(512, 256, 512, 256);
            Lighting.Instance.extraLightingSprite1024 = new SpriteObject(1024, 512, 1024, 512);

            // Shader.Find returns null when a shader with that name is not included in the build,
            // so a missing shader shows up later rather than here.
            Game.Instance.ssNormal = Shader.Find("Sprite Shader Main");
            Game.Instance.ssAdditive = Shader.Find("Sprite Shader Additive");
            Game.Instance.ssPartialBlend = Shader.Find("Sprite Shader Partial Blend");
            Game.Instance.ssMultiplicative = Shader.Find("Sprite Shader Multiplicative");
            Game.Instance.ssInverseAdditive = Shader.Find("Sprite Shader Inverse Additive");
            Game.Instance.ssInverseAdditiveWithAlpha = Shader.Find("Sprite Shader Inverse Additive With Alpha");
            Game.Instance.ssInverseSubtractive = Shader.Find("Sprite Shader Inverse Subtractive");
            Game.Instance.ssExperimental = Shader.Find("Sprite Shader Experimental");
            Game.Instance.ssHSV = Shader.Find("Sprite Shader HSV");
            Game.Instance.ssHSVAdditive = Shader.Find("Sprite Shader HSV Additive");

            // Each sound slot is a clone of the scene object named "audio". If that object is
            // missing, Instantiate throws and the rest of this block is skipped.
            Game.Instance.musicObj = GameObject.Find("audio");
            for (int i = 0; i < Game.Instance.soundObjs.Length; i++)
            {
                Game.Instance.soundObjs[i] = (GameObject)Instantiate( Game.Instance.musicObj );
            }

            Game.Instance.MainCameraCamera = gameObject.camera;
            Game.Instance.MainCameraCamera.backgroundColor = Color.black;
            Game.Instance.MainCameraCamera.clearFlags = CameraClearFlags.SolidColor;
            
        }
        catch (Exception e)
        {
            LogWritten("StartInternal: " + e.ToString(), e.StackTrace, LogType.Error, e);
        }

        // This runs outside the try block. It runs even if the setup above threw, and an exception
        // here is not passed to LogWritten.
        Game.Instance.LoadFirstCriticalData();
    }


    #endregion

    #region error logging


    private readonly List<string> errorMessagesReceivedFromUnityDuringThisExecution = new List<string>();

    //Unity calls this, not us, when Debug.Log* is called
    public void LogWrittenFromUnity(string LogString, string StackTrace, LogType Type)
    {
        // Outside the editor, each distinct message is forwarded only once per run. In the editor
        // every repeat is forwarded and added to the list again.
        if ( Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
        {
            //this gets spammed like whoa, so only report once per error per session
            if ( errorMessagesReceivedFromUnityDuringThisExecution.Contains(LogString))
                return;
        }
        errorMessagesReceivedFromUnityDuringThisExecution.Add(LogString);
        
        LogWritten(LogString, StackTrace, Type, null, true);
    }

    //this gets called by the desktop class when there is an exception bubbling up to the top
    public void LogWritten(string LogString, string StackTrace, LogType Type, System.Exception Cause)
    {
        LogWritten(LogString, StackTrace, Type, Cause, false);
    }
    public void LogWritten(string LogString, string StackTrace, LogType Type, System.Exception Cause, bool CameFromUnity)
    {
        // Only errors, asserts and exceptions are written. Logs and warnings are dropped here.
        switch (Type)
        {
            case LogType.Warning:
            case LogType.Log:
                break;
            default:
                {
                    // The first time this error appears, resource counters are added to the
                    // message and the player is warned. Every later report of it leaves the switch
                    // before the file write, so it is recorded only once.
                    if (LogString.Contains("pthread_getschedparam"))
                    {
                        if ( Game.HasHadPThreadError )
                            break; //just skip ahead so we don't spam this sort of thing
                        else
                        {
                            // The format "#,##0" groups thousands, for example 1234567 as
                            // "1,234,567", using the current culture's separator.
                            LogString = LogString + " (audioObjects: " + Game.Instance.audioObjects.Count +
                                ", inProgressWWWs: " + Game.Instance.inProgressWWWCount + ", GC.GetTotalMemory: " + System.GC.GetTotalMemory(false).ToString("#,##0") + 
                                ", LoadedTextureWWWs: " + GameImage.LoadedTextureWWWs.ToString("#,##0") + " [" + GameImage.LoadedTextureWWWErrors.ToString("#,##0") + "]" +
                                ", LoadedMusicWWWs: " + GameMusic.LoadedMusicWWWs.ToString("#,##0") + " [" + GameMusic.LoadedMusicWWWErrors.ToString("#,##0") + "]" +
                                ", LoadedAmbientWWWs: " + GameAmbientTrack.LoadedAmbientWWWs.ToString("#,##0") + " [" + GameAmbientTrack.LoadedAmbientWWWErrors.ToString("#,##0") + "]" +
                                ", LoadedWebServiceWWWs: " + ZenmevelWebServices.LoadedWebServiceWWWs.ToString("#,##0") + " [" + ZenmevelWebServices.LoadedWebServiceWWWErrors.ToString("#,##0") + "]" +
                                ", LoadedUpdateWWWs: " + Game.LoadedUpdateWWWs.ToString("#,##0") + " [" + Game.LoadedUpdateWWWErrors.ToString("#,##0") + "]" +
                                ")";
                            Game.HasHadPThreadError = true;
                            ZenmevelGUIManager.Instance.AddLocalMessage("Sound disabled by pthread_getschedparam error!  Advice: save your game and restart the program asap.", ColorMath.LightRed);
                        }
                    }

                    string outputThis = "-----------\r\n" + (LogString == null ? "" : (LogString + "\r\n")) + "Stack Trace: " + (StackTrace == null ? "" : StackTrace) + "\r\n";
                    ZenmevelDebugging.ZenmevelDebugLog(outputThis, Verbosity.Silent);

                    if (CameFromUnity)
                        Configuration.WriteToErrorFile("ErrorsReportedByEngine.txt", "ErrorsReportedByEngine", outputThis);
                    else
                    {
                        //we'll only report the FIRST character crashed, which will generally fix the world
                        if (!Game.Instance.HasLoggedUnhandledException)
                        {
                            Game.Instance.HasLoggedUnhandledException = true;
                            if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
                            {
                                ZenmevelSerializationBuffer buffer = new ZenmevelSerializationBuffer();
                                World.Instance.ServerOnlySendToAllPlayers(NetworkMessageType.C_NotifyOfServerHadFatalError, buffer);
                            }
                        }

                        Configuration.WriteToErrorFile("UnhandledErrors.txt", "", outputThis);
                    }
                    break;
                }
        }
    }
    private static bool hasAlerted = false;
    /// <summary>
    /// The first call only sets the flag. The exit happens on the second call.
    /// </summary>
    private static void AlertAndClose(string LogString, LogType Type)
    {
        if (hasAlerted)
        {
            ExitAndOpen();
        }
        else
            hasAlerted = true; //wait until we get the chance to close out properly
    }
    private static void ExitAndOpen()
    {
        try
        {
            // Failing to open the error file must not stop ForceClose, so any exception is
            // swallowed.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Configuration.GetLocalApplicationDataFolder() + "UnhandledErrors.txt") { UseShellExecute = true });
        }
        catch
        {
        }
        Game.Instance.ForceClose();
    }

    private void OnGUI()
    {
        if (!Game.ApplicationHasFocus)
        {
            Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();
            return;
        }
        if (SteamworksController.IsOverlayActive)
            Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();

        GUI.depth = 1;

        if (!Game.ApplicationHasFocus)
            return;

        if (!HasStarted || HasHadError)
            return;
        Game.Instance.InitializeGUIIfNotInitialized();

        // Layout is the first event of a GUI frame and Repaint is the last, which these two flags
        // rely on.
        Game.IsFirstOnGUICallOfGUIFrame = Event.current.rawType == EventType.Layout;
        Game.IsLastOnGUICallBeforeActualRepaint = Event.current.rawType == EventType.Repaint;
        if ( Game.IsLastOnGUICallBeforeActualRepaint )
            Game.Instance.SetLastGUIMultiStageProcess();


        // OnApplicationFocus resets the counter to 0. Mouse input is then ignored for the first 21
        // OnGUI calls after regaining focus.
        if ( Game.OnGUICallsSinceApplicationLastGotFocus > 20 && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
            Game.Instance.CheckMouseInputFromGUIBeforeDrawGUI();

        // The cursor is visible if any of these hold and hidden otherwise. It is written only when
        // it changes.
        if (Game.Instance.GameSettings.EnableMouseAiming ||
            ZenmevelGUIManager.Instance.GetHasOpenTextboxOrDropdownWindow() ||
            ZenmevelGUIManager.Instance.GetHasOpenWindow(false, true, true) || //it ignores the one window (CVT), which would otherwise always cause cursor invis
            SettingsMenu.Instance.ShouldBeDrawnNextGUIFrame ||
            EditInputBindingWindow.Instance.ShouldBeDrawnNextGUIFrame ||
            InputBindingsMenu.Instance.ShouldBeDrawnNextGUIFrame ||
            AchievementsWindow.Instance.ShouldBeDrawnNextGUIFrame ||
            Game.Instance.DebugOutputOn || Game.Instance.RunStatus == RunStatus.GameStart ||
            Game.Instance.ProcessMode == ProcessMode.MultiplayerServer ||
            (MageClassSelectionWindow.Instance.ShouldBeDrawnNextGUIFrame && MageClassSelectionWindow.Instance.IsForInitialCharacterCreation) ||
            TurnEventsDisplay.Instance.ShouldBeDrawnNextGUIFrame)
        {
            if (!Screen.showCursor)
                Screen.showCursor = true;
        }
        else
        {
            if (Screen.showCursor)
                Screen.showCursor = false;
        }

        try
        {
            // Drawing waits until settings and language have loaded.
            if (Game.Instance.GameSettings != null && Language.Current != null)
            {
                ZenmevelGUIManager.Instance.EnsureSkinIsSet(CurrentSkin);
                ZenmevelGUIManager.Instance.DrawGUI();
                DelayedRenderer.RunInputForAll();
            }
        }
        catch (Exception e)
        {
            LogWritten("OnGUI: " + e.ToString(), e.StackTrace, LogType.Error, e);
        }


        if ( Game.OnGUICallsSinceApplicationLastGotFocus > 20 && Game.Instance.ProcessMode != ProcessMode.MultiplayerServer )
            Game.Instance.CheckMouseInputFromGUIAfterDrawGUI();

        if (ZenmevelRawGUIManager.Instance.DebugDisplayOn)
            ZenmevelRawGUIManager.Instance.DrawAllEnabledScreenZones(Game.Instance.renderer);

        Game.OnGUICallsSinceApplicationLastGotFocus++;
        // The cap keeps the counter from overflowing in long sessions while staying well above the
        // threshold of 20.
        if (Game.OnGUICallsSinceApplicationLastGotFocus > 10000)
            Game.OnGUICallsSinceApplicationLastGotFocus = 10000;
        
    }
    #endregion

    #region updates etc

    void Update()
    {
        MainUpdateLogic();
        ActuallyRender();

        Game.ProcessSelfChecking();
    }

    void MainUpdateLogic()
    {
        ZenmevelMouseInput.Instance.UpdateMouseLocationFromUpdate();

        // The server display updates before the started and error checks, so it keeps running once
        // the server is up.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer && 
            NetworkServerWrapper.Instance != null && 
            NetworkServerWrapper.Instance.IsServerRunning && 
            World.Instance != null &&
            ServerMainDisplay.Instance.ShouldBeDrawnNextGUIFrame)
        {
            ServerMainDisplay.Instance.DoUpdateLogic();
        }

        //This needs to run even if the application does not have focus
        Game.Instance.CheckPauseStatus();

        if (HasHadError)
            return;

        if (!HasStarted)
        {
            // Setup happens on the first Update rather than in Start, and that frame does nothing
            // else.
            StartInternal();
            return;
        }

        if (Game.Instance == null) 
            return;

        Game.Instance.UpdateStreaming();

        // The clear flags are set again every frame in case something else changed them.
        if (!Game.Instance.MainCameraCamera.clearFlags.Equals(CameraClearFlags.SolidColor))
            Game.Instance.MainCameraCamera.clearFlags = CameraClearFlags.SolidColor;
      
        try
        {
            //the timing here is pretty delicate.  we can't do it in the GUI or the start methods, as this Update need to come first
            //however, we can only do it in the fixed update, where it has guaranteed to have been updated, and just assumed it was updated properly in start
            //that leaves this as the only place to do it.
            int width = Mathf.CeilToInt(camera.pixelWidth);
            int height = Mathf.CeilToInt(camera.pixelHeight);
            if (Game.Instance.ActualWidth != width || Game.Instance.ActualHeight != height)
            {
                Game.Instance.ActualWidth = width;
                Game.Instance.ActualHeight = height;

                // This centres a 1024x768 area on the screen. At 1920x1080 the offsets are 448 and
                // 156. At 800x600 they are -112 and -84. Integer division drops the half, so a
                // width of 1025 gives 0.
                Game.Instance.GameUnitsOffsetX = (Game.Instance.ActualWidth - 1024) / 2;
                Game.Instance.GameUnitsOffsetY = (Game.Instance.ActualHeight - 768) / 2;

                Game.Instance.InitializeDisplayVariablesFromDeviceDimensions();
            }
            Game.Instance.SetOrthographicPerfect();
        }
        catch (Exception e)
        {
            LogWritten("FixedUpdate: " + e.ToString(), e.StackTrace, LogType.Error, e);
        }
        


        // While a multi-stage process runs, music and ambient tracks are paused again on every
        // frame.
        if (Game.Instance.CurrentMultiStageProcess != MultiStageProcessType.None)
        {
            Game.Instance.ContinueMultiStageProcess();
            if (Game.Instance.currentMusic != null)
            {
                Game.Instance.currentMusic.Pause(0.2f);
            }
            if (Game.Instance.currentAmbientTrack != null)
            {
                Game.Instance.currentAmbientTrack.Pause(0.2f);
            }
            
        }

        if (Game.numberOfFrames < 4)
        {
            Game.numberOfFrames++;
            RegisterLogCallback();
            //the first few frames are when the error logging hooks into the debug messages
            //so we don't want any of the normal logic running in case we need to print errors
            //so let it run a few first
        }

        if (!Game.Instance.HasStartedInit)
            Game.Instance.InitializeGame();

        // The remaining count is read before RunFrame, so the display logic below uses the count
        // from before this step.
        int numberOfItemsRemaining = Game.Instance.RemainingItems;

        // In server mode the frame rate is set to 60 on every Update.
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerServer)
            Application.targetFrameRate = 60;

        // If the previous frame was skipped for being too short, its time is kept and this frame's
        // time is added to it. Example: frames of 0.004 s, 0.004 s and 0.004 s add up to 0.004,
        // then 0.008 (both skipped), then 0.012, which takes a step.
        if (!Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall)
            Game.Instance.GameDeltaTime = 0f;//need to clear it out if we're not going to go through the condition below this trimester!

        Game.Instance.GameDeltaTime += Time.deltaTime;
        if (Game.Instance.GameDeltaTime < 0.01f)
            Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = true;
        else
            Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall = false;



        if (Game.OnGUICallsSinceApplicationLastGotFocus > 20)
        {
            Game.Instance.CheckInput();
        }
        else
        {
            //this happens every time we get refocus, clearing up all the old junk
            Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();
        }


        if (!Game.IsUILess)
        {
            SteamworksController.PerCycleCheck();
            NetworkClientWrapper.Instance.CheckClient();
            NetworkServerWrapper.Instance.CheckServer();
            NetworkClientWrapper.Instance.DiscoveryStatusCheck();
        }

        // Skipped short frames still run input, Steam and network checks above this line. Only the
        // animation, ping and game-step work below waits for enough time to build up.
        if (Game.Instance.LastStepWasSkippedDueToGameDeltaTimeBeingTooSmall)
            return;


        //otherwise we're good and take a step forward
        bool willCalculateThisFrame = true;
        // The step counter has three meanings. 0 means no step runs, though timing and display
        // still update. A positive value counts down and replaces the delta with
        // DebuggingStepGameDeltaTime, which the 0.5 cap still applies to. -1 runs every step.
        if (Game.Instance.NumberOfDebuggingStepsRemaining == 0)
            willCalculateThisFrame = false;
        if (Game.Instance.NumberOfDebuggingStepsRemaining > 0)
        {
            Game.Instance.NumberOfDebuggingStepsRemaining--;
            Game.Instance.GameDeltaTime = Game.Instance.DebuggingStepGameDeltaTime;
        }
        //else -1, which we leave "as is" to mean infinite




        Game.Instance.UpdateNonFixedAnimations();

        Game.Instance.DoNetworkHandling();
        SteamworksController.PerCycleCheck();
        Game.Instance.PingHandling();

        // This adds the time before the 0.5 cap below. After a 2 s hitch, the repaint timer gains
        // 2 s while RunFrame sees only 0.5 s.
        ZenmevelGUIManager.Instance.DeltaTimeSinceLastRepaint += Game.Instance.GameDeltaTime;

        //make sure we don't run slowly.
        if (Game.Instance.GameDeltaTime > 0.5f) //1.0f is too much
            Game.Instance.GameDeltaTime = 0.5f;

        try
        {
            if (willCalculateThisFrame)
                Game.Instance.RunFrame();
        }
        catch (Exception e)
        {
            LogWritten("FixedUpdate: " + e.ToString(), e.StackTrace, LogType.Error, e);
        }


        try
        {
            // The loading display is used once more than 100 items remain, and stays on until
            // LoadingItems is cleared. While it is on, LoadingItems only grows, so it holds the
            // largest remaining count seen. Example: remaining goes 150, 90, 40, so LoadingItems
            // stays 150 until remaining reaches 0.
            if (Game.Instance.LoadingItems > 0 || numberOfItemsRemaining > 100)
            {
                if (Game.Instance.LoadingItems < numberOfItemsRemaining)
                    Game.Instance.LoadingItems = numberOfItemsRemaining; //prevent a jerk at the 99% complete line, which is actually extremely near the end
                if (numberOfItemsRemaining == 0)
                    Game.Instance.LoadingItems = 0; //clear it out because we're totally done, whether or not we were supposed to be done

                Game.Instance.UpdateDisplay(false);
            }
            else
            {
                Game.Instance.LoadingItems = 0;
                
                Game.Instance.UpdateDisplay(true);
            }

        }
        catch (Exception e)
        {
            LogWritten("Update: " + e.ToString(), e.StackTrace, LogType.Error, e);
        }
    }
    /// <summary>
    /// Unity calls this only after this camera has actually rendered. So this is where focus is
    /// restored and the Update-without-render counter is reset.
    /// </summary>
    void OnPostRender()
    {
        if (!HasStarted || Game.Instance == null)
        {
            Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus++;
        }
        else
        {
            //this is a bit of a hack
            if (!Game.ApplicationHasFocus)
                Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();

            Game.NumberUpdateCallsSinceLastPostRender = 0;
            Game.ApplicationHasFocus = true;
            Game.Instance.HasIssuedPauseCommandSinceFocusWasLost = false;
            DelayedRenderer.RenderAll(true);
            Lighting.Instance.RenderLightsToTexture(Game.Instance.renderer);
        }
    }
    private void ActuallyRender()
    {
        if (!Game.ApplicationHasFocus)
        {
            Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus++;
        }
        else
        {
            if (!HasStarted || Game.Instance == null) 
                return;

            //Only increment numberUpdateCallsSinceLastOnPostRender when we are rendering a frame. This is used by the super fast forward to correctly update framerate
            if (Game.NumberUpdateCallsSinceLastPostRender > 1)
            {
                //this would mean that two frames have been calculated, and we get this from the OnPostRender, 
                //so two loops and we've not shown them yet means that we're not getting any OnPostRender hooks, 
                //which is the case in the background. So kick ourselves out of the functional loop
                Game.NumberSkippedCallsWhileApplicationDoesNotHaveFocus++;
                Game.ApplicationHasFocus = false;
            }
            else
            {
                // This counter goes back to 0 only in OnPostRender. Two Updates in a row with no
                // render bring it to 2, and the next Update then treats the window as in the
                // background.
                Game.NumberUpdateCallsSinceLastPostRender++;

                
                //keep track of frames per second
                if (Game.lastUpdateSecond != DateTime.Now.Second)
                {
                    Game.lastUpdateSecond = DateTime.Now.Second;
                    for (int i = Game.FramesPerSecond.Length - 1; i > 0; i--)
                        Game.FramesPerSecond[i] = Game.FramesPerSecond[i - 1];
                    Game.FramesPerSecond[0] = 0;

                    
                }
                Game.FramesPerSecond[0]++;
                // Index 0 is the second still being counted, so it is left out of the average, and
                // so are empty seconds. Example: buckets 12, 60, 58, 0 average to (60 + 58) / 2 =
                // 59.
                float frameTotal = 0f;
                float frameEntriesCounted = 0f;
                int thisSecondTotal = 0;
                for (int i = 1; i < Game.FramesPerSecond.Length; i++) //ignore the last, as that's the current update probably
                {
                    thisSecondTotal = Game.FramesPerSecond[i];
                    if (thisSecondTotal == 0)
                        continue;
                    frameTotal += thisSecondTotal;
                    frameEntriesCounted++;
                }
                if (frameEntriesCounted > 0)
                    Game.AverageFramesPerSecond = frameTotal / frameEntriesCounted;


                //if there ever comes a functional reason that the update checks mouse input via time based deadlines,
                //then that will need to go here too.
                ZenmevelMouseInput.Instance.UpdateMouseLocationFromUpdate();

                DelayedRenderer.RenderAll(false);
            }
        }
    }


    void OnApplicationPause()
    {
    }

    void OnApplicationFocus()
    {
        Game.ApplicationHasFocus = true;
        Game.OnGUICallsSinceApplicationLastGotFocus = 0;
        Game.Instance.ClearAllInputDueToHavingRecentlyRegainedFocus();
    }



    void OnApplicationQuit()
    {
        ZenmevelDebugging.ZenmevelDebugLogSingleLine("Saving everything as we exit...", Verbosity.Silent);

        // Only single-player and server processes own the world. They save only while running, but
        // always release the file lock.
        if (Game.Instance != null && (Game.Instance.ProcessMode == ProcessMode.SinglePlayer || Game.Instance.ProcessMode == ProcessMode.MultiplayerServer) && 
            World.Instance != null)
        {
            if (Game.Instance.RunStatus == RunStatus.Running)
                World.Instance.SaveEverythingRightNow();
            World.Instance.ReleaseFilesystemLock();
        }
    }

    #endregion
}
