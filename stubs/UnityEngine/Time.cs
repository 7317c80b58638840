// Stands in for Unity: UnityEngine.Time, advanced by UnityPlayer.Frame.
namespace UnityEngine
{
    /// <summary>
    /// Clock advanced only by UnityPlayer.Frame; unlike Unity, maximumDeltaTime and
    /// captureFramerate are stored but never applied, and smoothDeltaTime is deltaTime with no
    /// smoothing.
    /// </summary>
    public static class Time
    {
        private static float s_Time, s_Delta, s_UnscaledTime, s_UnscaledDelta, s_FixedTime, s_Realtime;
        private static float s_TimeScale = 1f;
        private static float s_FixedDelta = 0.02f;
        private static int s_FrameCount;
        private static bool s_InFixed;
        internal static float s_LevelLoadTime;

        public static float time => s_InFixed ? s_FixedTime : s_Time;
        public static float deltaTime => s_InFixed ? s_FixedDelta : s_Delta;
        public static float unscaledTime => s_UnscaledTime;
        public static float unscaledDeltaTime => s_UnscaledDelta;
        public static float fixedTime => s_FixedTime;
        public static float fixedUnscaledTime => s_FixedTime;
        public static float fixedDeltaTime { get => s_FixedDelta; set => s_FixedDelta = value > 0.0001f ? value : 0.0001f; }
        public static float smoothDeltaTime => s_Delta;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float realtimeSinceStartup => s_Realtime;
        public static float timeSinceLevelLoad => s_Time - s_LevelLoadTime;
        public static int frameCount => s_FrameCount;
        public static bool inFixedTimeStep => s_InFixed;
        public static int captureFramerate { get; set; }

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        internal static void Advance(float frame)
        {
            s_FrameCount++;
            s_UnscaledDelta = frame;
            s_UnscaledTime += frame;
            s_Realtime += frame;
            s_Delta = frame * s_TimeScale;
            s_Time += s_Delta;
        }

        internal static void BeginFixed()
        {
            s_FixedTime += s_FixedDelta;
            s_InFixed = true;
        }

        internal static void EndFixed() => s_InFixed = false;

        internal static void ResetAll()
        {
            s_Time = s_Delta = s_UnscaledTime = s_UnscaledDelta = s_FixedTime = s_Realtime = s_LevelLoadTime = 0f;
            s_TimeScale = 1f;
            s_FixedDelta = 0.02f;
            s_FrameCount = 0;
            s_InFixed = false;
        }
    }
}
