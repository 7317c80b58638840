// Stands in for Unity: UnityEngine.Screen, Resolution, Cursor, QualitySettings, SystemInfo (a fixed 1920x1080 screen unless set).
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
        private static int s_Width = 1920;
        private static int s_Height = 1080;

        public static int width => s_Width;
        public static int height => s_Height;
        public static float dpi => 96f;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static int sleepTimeout { get; set; }
        public static Resolution currentResolution => new Resolution { width = s_Width, height = s_Height, refreshRate = 60 };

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
        }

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
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class QualitySettings
    {
        private static int s_Level = 3;
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;
        public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int GetQualityLevel() => s_Level;
        public static void SetQualityLevel(int index) => s_Level = index;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_Level = index;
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
