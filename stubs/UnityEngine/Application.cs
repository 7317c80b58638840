// Stands in for Unity: UnityEngine.Application (version, folders, quitting, log events).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        LinuxPlayer = 13,
        LinuxEditor = 16,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        /// <summary>A plain number: the game reads it as a float.</summary>
        public static string version { get; set; } = "1.0";
        public static string productName => "XiaWorld";
        public static string companyName => "";
        public static string unityVersion => "2018.4.0f1";
        public static string identifier => "";

        public static string dataPath => UnityPlayer.DataFolder.Replace('\\', '/');
        public static string persistentDataPath => UnityPlayer.UserFolder.Replace('\\', '/');
        public static string streamingAssetsPath => Path.Combine(UnityPlayer.DataFolder, "StreamingAssets").Replace('\\', '/');
        public static string temporaryCachePath => Path.Combine(UnityPlayer.UserFolder, "Temp").Replace('\\', '/');

        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static bool isFocused => true;
        public static bool isMobilePlatform => false;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        /// <summary>
        /// Always Simplified Chinese, whereas Unity reports the operating system's language.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.ChineseSimplified;

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        /// <summary>Asks to quit: when the frame is over OnApplicationQuit runs on every behaviour; unless one cancels, UnityPlayer.QuitRequested is set.</summary>
        public static void Quit() => UnityPlayer.Quit();
        /// <summary>
        /// The exit code is ignored here, while Unity passes it on as the process's exit code.
        /// </summary>
        public static void Quit(int exitCode) => UnityPlayer.Quit();

        public static void CancelQuit() => UnityPlayer.CancelQuit();

        /// <summary>Opens nothing here: a link is only logged.</summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        internal static void RaiseQuitting() => quitting?.Invoke();

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4,
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
    }
}
