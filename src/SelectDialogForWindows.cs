// Stands in for the Windows file dialog (the system's open-file dialog), which can't be shown here.
using System;
using System.IO;

/// <summary>
/// The game's call into the Windows file dialog. No dialog can be shown here: the dialog is answered
/// from the path the Player was given, NextAnswer (used once), or else the XIAWORLD_OPEN_FILE
/// environment variable; with neither it is cancelled.
/// </summary>
public class SelectDialogForWindows
{
    private const int OFN_FILEMUSTEXIST = 0x00001000;

    /// <summary>The path the next dialog answers with; cleared when a dialog takes it.</summary>
    public static string NextAnswer;

    /// <summary>Fills ofn.file and ofn.fileTitle with the answer; false when cancelled or the answer doesn't fit the request.</summary>
    public static bool GetFileName([System.Runtime.InteropServices.In, System.Runtime.InteropServices.Out] OpenFileName ofn)
    {
        string answer = NextAnswer;
        NextAnswer = null;
        if (string.IsNullOrEmpty(answer))
        {
            answer = Environment.GetEnvironmentVariable("XIAWORLD_OPEN_FILE");
        }
        if (string.IsNullOrEmpty(answer) || ofn == null)
        {
            return false;
        }
        if ((ofn.flags & OFN_FILEMUSTEXIST) != 0 && !File.Exists(answer))
        {
            return false;
        }
        if (!MatchesFilter(ofn.filter, answer))
        {
            return false;
        }
        ofn.file = answer;
        ofn.fileTitle = Path.GetFileName(answer);
        return true;
    }

    /// <summary>The filter is pairs of "description\0patterns"; a pattern list is like "*.png;*.jpg".</summary>
    private static bool MatchesFilter(string filter, string path)
    {
        if (string.IsNullOrEmpty(filter))
        {
            return true;
        }
        string[] parts = filter.Split('\0');
        string ext = Path.GetExtension(path);
        bool any = false;
        for (int i = 1; i < parts.Length; i += 2)
        {
            foreach (string pattern in parts[i].Split(';'))
            {
                string p = pattern.Trim();
                if (p.Length == 0)
                {
                    continue;
                }
                any = true;
                if (p == "*.*" || p == "*" || (p.StartsWith("*.") && string.Equals(p.Substring(1), ext, StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }
            }
        }
        return !any;
    }
}
