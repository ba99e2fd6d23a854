// Stand-in for the Unity engine (UnityEngine): Application, Time, Debug and the log callback, Screen,
// SystemInfo and QualitySettings. No window is opened; the screen is 1024x768 until SetResolution.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        WindowsWebPlayer = 5,
        WindowsEditor = 7,
        LinuxPlayer = 13
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }

    public sealed class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static LogCallback logCallback;

        public static bool isEditor { get { return false; } }
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

        /// <summary>The player build for the operating system this runs on.</summary>
        public static RuntimePlatform platform
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        /// <summary>Set by Quit; whoever runs the frame loop ends it when this is true.</summary>
        public static bool QuitRequested { get; private set; }

        public static void Quit()
        {
            // Unity's Quit ends the player, but here it only sets QuitRequested and execution
            // continues.
            QuitRequested = true;
        }

        /// <summary>Only one handler is kept: registering again replaces it.</summary>
        public static void RegisterLogCallback(LogCallback handler)
        {
            logCallback = handler;
        }

        internal static void CallLogCallback(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logCallback;
            if (handler != null)
                handler(condition, stackTrace, type);
        }
    }

    public sealed class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log); }

        public static void LogException(Exception exception)
        {
            Application.CallLogCallback(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        private static void Write(object message, LogType type)
        {
            // Unity also writes the message to its console and player log, but here it only
            // reaches the registered callback, if there is one.
            Application.CallLogCallback(message == null ? "Null" : message.ToString(), new StackTrace(2, true).ToString(), type);
        }
    }

    public sealed class Time
    {
        /// <summary>
        /// Unity's Time.time stays fixed through a frame, at the frame's start time, but here each
        /// read gives a fresh clock value.
        /// </summary>
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>Seconds since the engine started.</summary>
        public static float time { get { return (float)clock.Elapsed.TotalSeconds; } }

        /// <summary>Seconds the last frame took; whoever runs the frame loop sets it each frame.</summary>
        public static float deltaTime { get; set; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
    }

    public sealed class Screen
    {
        private static Resolution current = new Resolution { width = 1024, height = 768, refreshRate = 60 };

        public static int width { get { return current.width; } }
        public static int height { get { return current.height; } }
        public static bool fullScreen { get; set; }
        public static bool showCursor { get; set; } = true;
        public static Resolution currentResolution { get { return current; } }

        /// <summary>With no monitor attached, the one mode offered is the current one.</summary>
        public static Resolution[] resolutions { get { return new Resolution[] { current }; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen, 0);
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // In Unity the new resolution takes effect only after the current frame ends, but here
            // it applies at once.
            current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : current.refreshRate };
            fullScreen = fullscreen;
        }
    }

    public sealed class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    /// <summary>The machine as the engine reports it when running without a graphics device.</summary>
    public sealed class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVendor { get { return ""; } }
        public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int graphicsPixelFillrate { get { return -1; } }
        public static int graphicsShaderLevel { get { return 0; } }
        public static bool supportsImageEffects { get { return false; } }
        public static bool supportsRenderTextures { get { return false; } }
        public static bool supportsShadows { get { return false; } }
        public static bool supportsVertexPrograms { get { return false; } }
    }
}
