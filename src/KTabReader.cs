using System.IO;
using System.Text;

/// <summary>
/// Opens tab-separated tables (see KTabObject) from a file or from text already read.
/// </summary>
public static class KTabReader
{
    /// <summary>Opens a table file: a full path or a game name found through GFileUtil.</summary>
    public static KTabObject Open(string path, Encoding encoding = null)
    {
        string file = GFileUtil.LocateFile(path);
        if (!File.Exists(file))
        {
            KLog.Warn("Table not found: {0}", path);
            return new KTabObject(null);
        }
        return new KTabObject(File.ReadAllText(file, encoding ?? Encoding.UTF8));
    }

    public static KTabObject OpenString(string text, Encoding encoding = null)
    {
        return new KTabObject(text);
    }
}
