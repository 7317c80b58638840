using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Finds the game's files. Game data is read from the Data folder (Application.dataPath); what
/// the game writes (saves, screenshots, logs, the mod work folder, language.txt and other user
/// data) lives in the user folder (Application.persistentDataPath). Mod files are found through
/// ModsMgr, which its callers use for them.
/// </summary>
public static class GFileUtil
{
    /// <summary>First path parts that always name something the game writes.</summary>
    static readonly string[] s_arrUserRoots = { "saves", "screenshot", "logs", "mods" };

    public static string DataFolder
    {
        get { return Application.dataPath; }
    }

    public static string UserFolder
    {
        get { return Application.persistentDataPath; }
    }

    /// <summary>
    /// Turns a game name such as "Settings/World/Achievement.txt" or "/saves/a.save" into a full
    /// path. Rooted paths come back unchanged. Written things resolve into the user folder; other
    /// names take the user folder's copy when one was written there, else the Data folder's, and
    /// the user folder when neither exists (a file about to be written).
    /// </summary>
    public static string LocateFile(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return UserFolder;
        }
        string rel = name.Replace('\\', '/');
        if (IsRooted(rel))
        {
            return rel;
        }
        rel = rel.TrimStart('/');
        if (rel.Length == 0)
        {
            return UserFolder;
        }
        string user = Path.Combine(UserFolder, rel);
        string first = rel.Split('/')[0].ToLowerInvariant();
        if (Array.IndexOf(s_arrUserRoots, first) >= 0)
        {
            return user;
        }
        if (File.Exists(user) || Directory.Exists(user))
        {
            return user;
        }
        string data = FindIgnoringCase(DataFolder, rel);
        if (data != null)
        {
            return data;
        }
        // A file about to be written: its folder is made, as the install folder always had it.
        Directory.CreateDirectory(Path.GetDirectoryName(user));
        return user;
    }

    /// <summary>
    /// The game was made on a file system that ignores case ("Settings/NPC" finds "Settings/Npc"),
    /// so a name is matched folder by folder without regard to case; null when nothing fits.
    /// </summary>
    public static string FindIgnoringCase(string root, string rel)
    {
        string path = root;
        foreach (string part in rel.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string next = Path.Combine(path, part);
            if (!File.Exists(next) && !Directory.Exists(next))
            {
                next = Directory.Exists(path) ? Array.Find(Directory.GetFileSystemEntries(path),
                    e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase)) : null;
                if (next == null)
                {
                    return null;
                }
            }
            path = next;
        }
        return path;
    }

    static bool IsRooted(string path)
    {
        // "/saves/x" is a game name, not a rooted path: a full path starts with a drive letter or
        // with a folder that exists at the file system's root.
        if (path.Length >= 2 && path[1] == ':')
        {
            return true;
        }
        if (!path.StartsWith("/", StringComparison.Ordinal))
        {
            return false;
        }
        int end = path.IndexOf('/', 1);
        string top = end < 0 ? path : path.Substring(0, end);
        return top.Length > 1 && Directory.Exists(top);
    }

    /// <summary>
    /// Reads a text file (a full path or a game name). trimBLANK drops the byte order mark and
    /// the blank lines and spaces at both ends. A missing file gives an empty string.
    /// </summary>
    public static string ReadTXT(string path, bool trimBLANK = false)
    {
        string file = LocateFile(path);
        if (!File.Exists(file))
        {
            KLog.Warn("File not found: {0}", path);
            return string.Empty;
        }
        string txt = File.ReadAllText(file, Encoding.UTF8);
        if (trimBLANK)
        {
            txt = txt.TrimStart('\uFEFF').Trim(' ', '\r', '\n');
        }
        return txt;
    }

    /// <summary>
    /// Reads a file's bytes (a full path or a game name); a missing file gives null, logged when
    /// logMissing is set.
    /// </summary>
    public static byte[] ReadBytes(string path, bool logMissing = true)
    {
        string file = LocateFile(path);
        if (!File.Exists(file))
        {
            if (logMissing)
            {
                KLog.Warn("File not found: {0}", path);
            }
            return null;
        }
        return File.ReadAllBytes(file);
    }
}
