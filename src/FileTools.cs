using System;
using System.IO;
using System.Text;

/// <summary>
/// File helpers for the mod and creation folders.
/// </summary>
public static class FileTools
{
    /// <summary>Deletes a folder with everything in it; a missing folder is fine.</summary>
    public static void DeleDirectory(string path)
    {
        if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
        {
            return;
        }
        try
        {
            Directory.Delete(path, true);
        }
        catch (Exception e)
        {
            KLog.Err("DeleDirectory {0}: {1}", path, e.Message);
        }
    }

    /// <summary>Deletes a file; returns whether a file was deleted.</summary>
    public static bool DeleFile(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }
        path = path.Replace('\\', '/');
        if (!File.Exists(path))
        {
            return false;
        }
        try
        {
            File.Delete(path);
            return true;
        }
        catch (Exception e)
        {
            KLog.Err("DeleFile {0}: {1}", path, e.Message);
            return false;
        }
    }

    /// <summary>
    /// Writes content as UTF-8 into folder/fileName (a mod's Info.json by default), making the
    /// folder first. Returns an empty string on success, else the error's message.
    /// </summary>
    public static string Write(string content, string folder, string fileName = "Info.json")
    {
        try
        {
            folder = folder.Replace('\\', '/');
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, fileName), content ?? string.Empty, new UTF8Encoding(false));
            return string.Empty;
        }
        catch (Exception e)
        {
            return e.Message;
        }
    }
}
