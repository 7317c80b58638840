using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's log: each line goes to the Unity console (Debug.Log*, which also feeds the in-game
/// console) and to a log file under the user folder, each sink with its own level threshold.
/// Lines for the file are buffered and written out by Update (once a frame) and UnInitialize.
/// </summary>
public static class KLog
{
    static bool s_bConsole = true;
    static KLogLevel s_eConsoleLevel = KLogLevel.All;
    static bool s_bFile;
    static KLogLevel s_eFileLevel = KLogLevel.All;
    static bool s_bTime;
    static string s_strFile;
    static readonly StringBuilder s_cBuffer = new StringBuilder();
    static readonly object s_lock = new object();

    public static string LogFile
    {
        get { return s_strFile; }
    }

    /// <summary>
    /// name names the log file (name.log), folder is the folder under the user folder that holds
    /// it. The previous run's log is kept as name_last.log. withTime prefixes each line with the
    /// time of day.
    /// </summary>
    public static void SimpleInit(string name, string folder, bool console, KLogLevel consoleLevel, bool file, KLogLevel fileLevel, bool withTime)
    {
        s_bConsole = console;
        s_eConsoleLevel = consoleLevel;
        s_bFile = file;
        s_eFileLevel = fileLevel;
        s_bTime = withTime;
        if (!file)
        {
            return;
        }
        try
        {
            string dir = GFileUtil.LocateFile(folder);
            Directory.CreateDirectory(dir);
            s_strFile = Path.Combine(dir, name + ".log");
            if (File.Exists(s_strFile))
            {
                File.Copy(s_strFile, Path.Combine(dir, name + "_last.log"), true);
            }
            File.WriteAllText(s_strFile, string.Format("{0} {1}\n", name, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
        }
        catch (Exception e)
        {
            s_bFile = false;
            UnityEngine.Debug.LogError("KLog: " + e.Message);
        }
    }

    /// <summary>Writes the buffered lines to the log file.</summary>
    public static void Update()
    {
        string text;
        lock (s_lock)
        {
            if (s_cBuffer.Length == 0 || s_strFile == null)
            {
                return;
            }
            text = s_cBuffer.ToString();
            s_cBuffer.Clear();
        }
        try
        {
            File.AppendAllText(s_strFile, text);
        }
        catch (Exception)
        {
        }
    }

    public static void UnInitialize()
    {
        Update();
        s_bFile = false;
        s_strFile = null;
    }

    public static void Dbg(string format, params object[] args)
    {
        Write(KLogLevel.Dbg, format, args);
    }

    public static void Log(string format, params object[] args)
    {
        Write(KLogLevel.Log, format, args);
    }

    public static void Log(KLogLevel level, string format, params object[] args)
    {
        Write(level, format, args);
    }

    public static void Warn(string format, params object[] args)
    {
        Write(KLogLevel.Warn, format, args);
    }

    public static void Err(string format, params object[] args)
    {
        Write(KLogLevel.Error, format, args);
    }

    static bool Pass(KLogLevel level, KLogLevel threshold)
    {
        return threshold != KLogLevel.NONE && level >= threshold;
    }

    static void Write(KLogLevel level, string format, object[] args)
    {
        bool console = s_bConsole && Pass(level, s_eConsoleLevel);
        bool file = s_bFile && Pass(level, s_eFileLevel);
        if (!console && !file)
        {
            return;
        }
        string msg = format ?? "null";
        if (args != null && args.Length > 0)
        {
            try
            {
                msg = string.Format(msg, args);
            }
            catch (FormatException)
            {
                msg = msg + " " + string.Join(" ", args);
            }
        }
        if (console)
        {
            // A line written at NONE (a level no sink is set to) is a plain line, as the
            // settings' load counts are.
            if (level >= KLogLevel.Error && level != KLogLevel.NONE)
            {
                UnityEngine.Debug.LogError(msg);
            }
            else if (level == KLogLevel.Warn)
            {
                UnityEngine.Debug.LogWarning(msg);
            }
            else
            {
                UnityEngine.Debug.Log(msg);
            }
        }
        if (file)
        {
            lock (s_lock)
            {
                if (s_bTime)
                {
                    s_cBuffer.Append(DateTime.Now.ToString("HH:mm:ss.fff")).Append(' ');
                }
                s_cBuffer.Append('[').Append(LevelName(level)).Append("] ").Append(msg).Append('\n');
            }
        }
    }

    static string LevelName(KLogLevel level)
    {
        switch (level)
        {
            case KLogLevel.All: return "ALL";
            case KLogLevel.Dbg: return "DBG";
            case KLogLevel.Log: return "LOG";
            case KLogLevel.Warn: return "WARN";
            case KLogLevel.Error: return "ERR";
            case KLogLevel.Crash: return "CRASH";
            default: return level.ToString();
        }
    }
}
