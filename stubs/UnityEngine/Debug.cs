// Stands in for Unity: UnityEngine.Debug and LogType; messages go to Application.logMessageReceived(Threaded),
// to Player.log in the user folder, and errors also to standard error.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Debug
    {
        private static readonly object s_Lock = new object();

        /// <summary>
        /// Always false here, whereas Unity answers true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => false;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);

        public static void Assert(bool condition)
        {
            if (!condition) Write(LogType.Assert, "Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) Write(LogType.Assert, message);
        }

        /// <summary>
        /// This and the other Draw calls below draw nothing, and Break does not pause, unlike
        /// Unity, where the lines show in the Scene view and Break pauses the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void Break() { }

        private static void Write(LogType type, object message)
        {
            string text;
            string stack;
            if (message is Exception e)
            {
                text = e.GetType().Name + ": " + e.Message;
                stack = e.StackTrace ?? "";
            }
            else
            {
                text = message == null ? "Null" : message.ToString();
                stack = type == LogType.Log ? "" : Environment.StackTrace;
            }
            lock (s_Lock)
            {
                try
                {
                    File.AppendAllText(Path.Combine(UnityPlayer.UserFolder, "Player.log"), "[" + type + "] " + text + Environment.NewLine
                        + (type == LogType.Exception ? stack + Environment.NewLine : ""));
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
                if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
                    Console.Error.WriteLine("[" + type + "] " + text + (type == LogType.Exception ? Environment.NewLine + stack : ""));
            }
            Application.RaiseLog(text, stack, type);
        }
    }
}
