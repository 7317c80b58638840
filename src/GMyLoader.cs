using System;
using System.IO;
using FairyGUI;

/// <summary>
/// The game's loader, registered for every GLoader: besides package urls it takes pictures from
/// files, named by "file://" urls or by game names (mod previews, screenshots, mod art), which it
/// finds through GFileUtil. Nothing is drawn here, so a found file is only checked.
/// </summary>
public class GMyLoader : GLoader
{
    /// <summary>The file the url names, once found; null when there is none.</summary>
    public string filePath { get; private set; }

    protected override void LoadExternal()
    {
        filePath = null;
        string path = url;
        if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
        {
            path = path.Substring("file://".Length);
        }
        path = GFileUtil.LocateFile(path);
        if (File.Exists(path))
        {
            filePath = path;
        }
        else
        {
            KLog.Warn("GMyLoader: no file {0}", url);
        }
    }

    protected override void FreeExternal(NTexture texture)
    {
        filePath = null;
    }
}
