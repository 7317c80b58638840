// Stands in for Unity: UnityEngine.Screen, Resolution, Cursor, QualitySettings, SystemInfo (a 1920x1080 screen unless set).
// As the Unity player does, the screen's size and mode and the quality level start from the player's prefs
// (Screenmanager Resolution Width/Height, Screenmanager Fullscreen mode, UnityGraphicsQuality); a size or mode set is kept there.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3,
    }

    public static class Screen
    {
        private const string WidthKey = "Screenmanager Resolution Width", HeightKey = "Screenmanager Resolution Height", ModeKey = "Screenmanager Fullscreen mode";
        private static int s_Width;
        private static int s_Height;
        private static bool s_FullScreen;
        private static bool s_Restored;

        /// <summary>The size and mode the player's prefs keep, read at the first use after a start.</summary>
        private static void Restore()
        {
            if (s_Restored) return;
            s_Restored = true;
            s_Width = PlayerPrefs.GetInt(WidthKey, 1920);
            s_Height = PlayerPrefs.GetInt(HeightKey, 1080);
            s_FullScreen = PlayerPrefs.GetInt(ModeKey, (int)FullScreenMode.Windowed) != (int)FullScreenMode.Windowed;
        }

        /// <summary>Drops the size and mode in memory: the next use reads them from the prefs again.</summary>
        internal static void Forget() => s_Restored = false;

        public static int width { get { Restore(); return s_Width; } }
        public static int height { get { Restore(); return s_Height; } }
        /// <summary>
        /// Always 96 in this stub, unlike Unity, which reports the display's DPI.
        /// </summary>
        public static float dpi => 96f;
        public static bool fullScreen
        {
            get { Restore(); return s_FullScreen; }
            set
            {
                Restore();
                s_FullScreen = value;
                PlayerPrefs.SetInt(ModeKey, (int)(value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed));
            }
        }
        /// <summary>
        /// Kept apart from fullScreen here; in Unity setting either one changes the other.
        /// </summary>
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static int sleepTimeout { get; set; }
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

        /// <summary>
        /// A fixed list here, unlike Unity, which lists the display's modes.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1024, height = 768, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
            PlayerPrefs.SetInt(WidthKey, width);
            PlayerPrefs.SetInt(HeightKey, height);
        }

        /// <summary>
        /// The refresh rate is ignored here, unlike Unity, which asks the display for it.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2,
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1,
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which changes the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class QualitySettings
    {
        private static int? s_Level;
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;
        public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int GetQualityLevel() => s_Level ?? (s_Level = PlayerPrefs.GetInt("UnityGraphicsQuality", 3)).Value;
        public static void SetQualityLevel(int index) => s_Level = index;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_Level = index;

        /// <summary>Drops the level in memory: the next use reads it from the prefs again.</summary>
        internal static void Forget() => s_Level = null;
    }

    public static class SystemInfo
    {
        public static int maxTextureSize => 16384;
        public static int systemMemorySize => 16384;
        public static int graphicsMemorySize => 4096;
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static string deviceUniqueIdentifier => "local";
        public static string deviceName => System.Environment.MachineName;
        public static int processorCount => System.Environment.ProcessorCount;
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor { get; set; } = Color.white;
        public static Color ambientLight { get; set; } = Color.white;
        public static bool fog { get; set; }
    }

    /// <summary>Remote settings from the service: none here, so every key answers its default.</summary>
    public static class RemoteSettings
    {
        public static void ForceUpdate() { }
        public static bool GetBool(string key) => false;
        public static bool GetBool(string key, bool defaultValue) => defaultValue;
        public static int GetInt(string key) => 0;
        public static int GetInt(string key, int defaultValue) => defaultValue;
        public static float GetFloat(string key) => 0f;
        public static float GetFloat(string key, float defaultValue) => defaultValue;
        public static string GetString(string key) => "";
        public static string GetString(string key, string defaultValue) => defaultValue;
        public static bool HasKey(string key) => false;
    }
}
