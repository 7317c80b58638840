using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using FairyGUI;
using Newtonsoft.Json;
using Steamworks;
using UnityEngine;
using XiaWorld;

/// <summary>
/// Knows the mods and reads the game's settings through them. The game's own Data folder is the
/// base mod; the others are the folders under the user folder's Mods, what the custom editor
/// saved (saves/CreateReincarnation) and the subscribed workshop items (Steam, WeGame), each with
/// an Info.json. Which mods are active and in what order is kept in GlobleDataMgr.WorkShopInfos
/// (saved in the user folder); OtherWorld mods are active whenever they are there. Settings are
/// read from the base first and then from each active mod in its order, so a later mod adds to or
/// overrides what came before; language files come from Language/{language}/ beside them.
/// </summary>
public class ModsMgr
{
    /// <summary>
    /// A mod: what its Info.json says, where it lies, and what the workshop tells about it.
    /// </summary>
    public class ModData
    {
        public string Name;
        public string DisplayName;
        public string ID = "0";
        public string Author;
        public ulong uAuthor;
        public string Desc;
        public string IncreasedDesc;
        public float Version;
        public float GameVersion;
        public List<string> Tags = new List<string>();
        public bool IsInsideCreat;

        [JsonIgnore]
        public string Path;
        [JsonIgnore]
        public bool Local;
        [JsonIgnore]
        public bool IsInstall;
        [JsonIgnore]
        public bool IsValid;
        [JsonIgnore]
        public bool IsActive;
        [JsonIgnore]
        public bool Enable;
        [JsonIgnore]
        public int Sort;
        [JsonIgnore]
        public int Index;
        [JsonIgnore]
        public int ShareLevel;
        [JsonIgnore]
        public string PreviewLoacl;
        [JsonIgnore]
        public string PreviewUrl;
        [JsonIgnore]
        public string Url;
        [JsonIgnore]
        public ulong SubNum;
        [JsonIgnore]
        public uint IsSub;
        [JsonIgnore]
        public int MyVote;
        [JsonIgnore]
        public ulong Vote;
        [JsonIgnore]
        public ulong Voteplay;
        [JsonIgnore]
        public uint UpdateTime;
        [JsonIgnore]
        public string LocalVersion;
        [JsonIgnore]
        public string OnlineVersion;

        /// <summary>The workshop id (0 for a mod that was never shared).</summary>
        [JsonIgnore]
        public ulong uID
        {
            get
            {
                ulong id;
                ulong.TryParse(ID, out id);
                return id;
            }
        }

        /// <summary>The key of the mod tables: the hash of Name + ID + (Local ? 1 : 0).</summary>
        [JsonIgnore]
        public int Modhash
        {
            get { return (Name + ID + (Local ? 1 : 0)).GetHashCode(); }
        }

        /// <summary>Vote holds 5 per up vote and 2 per down vote, Voteplay the voters: the mean, 2..5.</summary>
        [JsonIgnore]
        public float Score
        {
            get { return Voteplay == 0 ? 0f : (float)Math.Round((double)Vote / Voteplay, 1); }
        }

        public static ModData GetWorkShopInfoClone(ModData data)
        {
            ModData clone = (ModData)data.MemberwiseClone();
            clone.Tags = data.Tags == null ? new List<string>() : new List<string>(data.Tags);
            return clone;
        }
    }

    const string BaseName = "Base";

    static ModsMgr s_instance;

    public static ModsMgr Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new ModsMgr();
            }
            return s_instance;
        }
    }

    /// <summary>Set by Init; clear it to make the next Init look for the mods again.</summary>
    public bool inited;

    /// <summary>While set, no mod is active: only the base is read.</summary>
    public bool close;

    /// <summary>Every mod found, the base too, by Modhash.</summary>
    public Dictionary<int, ModData> AllMods = new Dictionary<int, ModData>();

    ModData m_cBase;
    List<ModData> m_lisActive = new List<ModData>();
    List<string> m_lisMsg = new List<string>();

    public void Init()
    {
        if (inited)
        {
            return;
        }
        inited = true;
        AllMods.Clear();
        m_lisActive.Clear();

        m_cBase = NewBase();
        AllMods[m_cBase.Modhash] = m_cBase;

        string local = GFileUtil.LocateFile("Mods");
        if (Directory.Exists(local))
        {
            foreach (string dir in Directory.GetDirectories(local).OrderBy(d => d, StringComparer.Ordinal))
            {
                AddMod(dir, true, null);
            }
        }
        // What the custom editor saved: a local mod of its own (moved here from Mods/ once).
        string created = GFileUtil.LocateFile("saves/CreateReincarnation");
        if (Directory.Exists(created))
        {
            AddMod(created, true, null);
        }
        if (GameWatch.Instance != null && GameWatch.Instance.gmod == GameWatch.GMode.ST)
        {
            PublishedFileId_t[] items = new PublishedFileId_t[SteamUGC.GetNumSubscribedItems()];
            SteamUGC.GetSubscribedItems(items, (uint)items.Length);
            foreach (PublishedFileId_t item in items)
            {
                ulong size;
                string folder;
                uint stamp;
                if (SteamUGC.GetItemInstallInfo(item, out size, out folder, 1000u, out stamp) && Directory.Exists(folder))
                {
                    AddMod(folder, false, item.m_PublishedFileId.ToString());
                }
            }
        }
        if (GameWatch.Instance != null && GameWatch.Instance.gmod == GameWatch.GMode.WG && RailManager.Initialized)
        {
            foreach (string folder in WeGameUserSpeceDown.Instance.GetItemInstallFolderList())
            {
                if (Directory.Exists(folder))
                {
                    AddMod(folder, false, null);
                }
            }
        }

        // The saved choice (enabled, order) of each mod; entries saved under an older key are
        // found again by their folder.
        Dictionary<int, GlobleDataMgr.ModData> saved = GlobleDataMgr.Instance != null ? GlobleDataMgr.Instance.WorkShopInfos : null;
        foreach (ModData mod in AllMods.Values)
        {
            if (mod == m_cBase)
            {
                continue;
            }
            GlobleDataMgr.ModData choice = null;
            if (saved != null && !saved.TryGetValue(mod.Modhash, out choice))
            {
                foreach (KeyValuePair<int, GlobleDataMgr.ModData> pair in saved.ToList())
                {
                    if (pair.Value != null && pair.Value.local == mod.Local && SamePath(pair.Value.path, mod.Path))
                    {
                        choice = pair.Value;
                        saved.Remove(pair.Key);
                        saved[mod.Modhash] = choice;
                        break;
                    }
                }
            }
            if (choice != null)
            {
                mod.Enable = choice.enble;
                mod.Sort = choice.sort;
            }
            else
            {
                mod.Sort = int.MaxValue;
            }
            // OtherWorld content (the editor's persons and stories) is never listed to be ticked:
            // it is active whenever it is there.
            bool otherWorld = mod.Tags.Contains(WorkShopTag.OtherWorld.ToString());
            mod.IsActive = !close && (mod.Enable || otherWorld) && mod.IsValid;
            if (mod.IsActive)
            {
                m_lisActive.Add(mod);
            }
        }
        m_lisActive.Sort((a, b) => a.Sort != b.Sort ? a.Sort.CompareTo(b.Sort) : string.CompareOrdinal(a.Name, b.Name));
        m_lisActive.Insert(0, m_cBase);
        KLog.Log(KLogLevel.Default, "Mods found:{0} active:{1}", AllMods.Count - 1, m_lisActive.Count - 1);
    }

    static ModData NewBase()
    {
        ModData data = new ModData();
        data.Name = BaseName;
        data.DisplayName = BaseName;
        data.Path = GFileUtil.DataFolder;
        data.Local = true;
        data.IsInstall = true;
        data.IsValid = true;
        data.IsActive = true;
        data.Enable = true;
        data.Sort = -1;
        return data;
    }

    void AddMod(string dir, bool local, string id)
    {
        ModData mod = null;
        string info = System.IO.Path.Combine(dir, "Info.json");
        try
        {
            if (File.Exists(info))
            {
                mod = JsonConvert.DeserializeObject<ModData>(File.ReadAllText(info, Encoding.UTF8));
            }
        }
        catch (Exception e)
        {
            KLog.Err("Mod {0}: {1}", dir, e.Message);
            m_lisMsg.Add(string.Format(TFMgr.Get("模组{0}的信息文件有误，未能读取。"), System.IO.Path.GetFileName(dir)));
        }
        bool valid = mod != null;
        if (mod == null)
        {
            mod = new ModData();
        }
        if (string.IsNullOrEmpty(mod.Name))
        {
            mod.Name = System.IO.Path.GetFileName(dir.TrimEnd('/', '\\'));
        }
        if (string.IsNullOrEmpty(mod.DisplayName))
        {
            mod.DisplayName = mod.Name;
        }
        if (id != null)
        {
            mod.ID = id;
        }
        if (string.IsNullOrEmpty(mod.ID))
        {
            mod.ID = "0";
        }
        if (mod.Tags == null)
        {
            mod.Tags = new List<string>();
        }
        if (mod.Desc == null)
        {
            mod.Desc = string.Empty;
        }
        mod.Path = dir.Replace('\\', '/');
        mod.Local = local;
        mod.IsInstall = true;
        mod.IsValid = valid;
        string preview = System.IO.Path.Combine(dir, "Preview.png");
        mod.PreviewLoacl = File.Exists(preview) ? preview.Replace('\\', '/') : null;
        AllMods[mod.Modhash] = mod;
    }

    static bool SamePath(string a, string b)
    {
        if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
        {
            return false;
        }
        return string.Equals(a.Replace('\\', '/').TrimEnd('/'), b.Replace('\\', '/').TrimEnd('/'), StringComparison.Ordinal);
    }

    /// <summary>
    /// The base and the active mods, in reading order. Before Init (GameWatch reads its font
    /// before the user data that says which mods are active) only the base is read.
    /// </summary>
    List<ModData> Active
    {
        get
        {
            if (!inited)
            {
                if (m_cBase == null)
                {
                    m_cBase = NewBase();
                }
                return new List<ModData> { m_cBase };
            }
            return m_lisActive;
        }
    }

    string Flag(ModData mod)
    {
        return mod == m_cBase ? null : mod.Name;
    }

    /// <summary>The path of name in the mod, its parts matched without regard to case as GFileUtil does.</summary>
    static string Join(ModData mod, string name)
    {
        string rel = name.Replace('\\', '/').TrimStart('/');
        return GFileUtil.FindIgnoringCase(mod.Path, rel) ?? System.IO.Path.Combine(mod.Path, rel);
    }

    /// <summary>Language/{language}/name, or null while the game speaks the language of its data.</summary>
    static string LanguageName(string name)
    {
        string language = TFMgr.Instance.Language;
        if (string.IsNullOrEmpty(language) || language == "cn")
        {
            return null;
        }
        return string.Format("Language/{0}/{1}", language, name.Replace('\\', '/').TrimStart('/'));
    }

    /// <summary>
    /// The files that name stands for in one mod: the file itself, name with the pattern's
    /// extension, or the matching files of the folder name and its subfolders.
    /// </summary>
    static List<string> Files(ModData mod, string name, string pattern)
    {
        List<string> files = new List<string>();
        string full = Join(mod, name);
        if (Directory.Exists(full))
        {
            files.AddRange(Directory.GetFiles(full, pattern, SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal));
        }
        else if (File.Exists(full))
        {
            files.Add(full);
        }
        else
        {
            string ext = System.IO.Path.GetExtension(pattern);
            if (!string.IsNullOrEmpty(ext) && ext != ".*" && File.Exists(full + ext))
            {
                files.Add(full + ext);
            }
        }
        return files;
    }

    /// <summary>The file's path relative to the mod, to match a language file with its original.</summary>
    static string Relative(ModData mod, string file)
    {
        return System.IO.Path.GetRelativePath(mod.Path, file).Replace('\\', '/');
    }

    static T ReadXml<T>(string file) where T : class
    {
        try
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (XmlReader reader = XmlReader.Create(file, settings))
            {
                return serializer.Deserialize(reader) as T;
            }
        }
        catch (Exception e)
        {
            KLog.Err("Load xml {0}: {1}", file, e.ToString());
            return null;
        }
    }

    static KTabObject ReadTable(string file, Encoding encoding)
    {
        return KTabReader.Open(file, encoding ?? Encoding.UTF8);
    }

    /// <summary>
    /// Reads every file of the folder (or the file) path as T, from the base and each active mod
    /// in order, and hands each on with its mod's name (null for the base). With onlyMod set, only
    /// that mod's files are read.
    /// </summary>
    public void LoadXmlDefs<T>(string path, Action<T, string> callback, string pattern = "*.xml", string onlyMod = null) where T : class
    {
        foreach (ModData mod in Active.ToList())
        {
            if (onlyMod != null && mod.Name != onlyMod)
            {
                continue;
            }
            foreach (string file in Files(mod, path, pattern))
            {
                T defs = ReadXml<T>(file);
                if (defs != null)
                {
                    callback(defs, Flag(mod));
                }
            }
        }
    }

    /// <summary>Reads the file name (not a folder) as T from the base and each active mod.</summary>
    public void LoadXmlDefsByName<T>(string name, Action<T, string> callback) where T : class
    {
        foreach (ModData mod in Active.ToList())
        {
            string file = Join(mod, name);
            if (File.Exists(file))
            {
                T defs = ReadXml<T>(file);
                if (defs != null)
                {
                    callback(defs, Flag(mod));
                }
            }
        }
    }

    /// <summary>Reads the language files of path (Language/{language}/path) as T.</summary>
    public void LoadXmlDefsLanguage<T>(string path, Action<T, string> callback, string pattern = "*.xml") where T : class
    {
        string lang = LanguageName(path);
        if (lang == null)
        {
            return;
        }
        LoadXmlDefs(lang, callback, pattern);
    }

    /// <summary>
    /// Reads the files of path as T, each from its language version where the language has one.
    /// </summary>
    public void LoadXmlDefsLanguageOveride<T>(string path, Action<T, string> callback, string pattern = "*.xml") where T : class
    {
        foreach (ModData mod in Active.ToList())
        {
            foreach (string file in Files(mod, path, pattern))
            {
                T defs = ReadXml<T>(LanguageFile(mod, file));
                if (defs != null)
                {
                    callback(defs, Flag(mod));
                }
            }
        }
    }

    /// <summary>The language version of a mod's file where it has one, else the file.</summary>
    static string LanguageFile(ModData mod, string file)
    {
        string lang = LanguageName(Relative(mod, file));
        if (lang != null)
        {
            string translated = Join(mod, lang);
            if (File.Exists(translated))
            {
                return translated;
            }
        }
        return file;
    }

    /// <summary>
    /// Puts the texts of the language files of path (XmlTexts, by def name) into the defs of map.
    /// </summary>
    public void DoXmlDefsLanguage<T>(string path, Dictionary<string, T> map) where T : class
    {
        LoadXmlDefsLanguage<XmlTexts>(path, (texts, flag) =>
        {
            foreach (XiaWorld.XmlText text in texts.texts)
            {
                T def;
                if (text != null && text.Name != null && map.TryGetValue(text.Name, out def))
                {
                    GameUlt.FillText<T>(def, text);
                }
            }
        });
    }

    /// <summary>
    /// Reads every table (*.txt) of the folder (or the file) path from the base and each active
    /// mod: callback(table, mod name or null, file).
    /// </summary>
    public void LoadTable(string path, Action<KTabObject, string, string> callback, Encoding encoding = null)
    {
        foreach (ModData mod in Active.ToList())
        {
            foreach (string file in Files(mod, path, "*.txt"))
            {
                callback(ReadTable(file, encoding), Flag(mod), file);
            }
        }
    }

    /// <summary>Reads the language tables of path (Language/{language}/path).</summary>
    public void LoadTableLanguage(string path, Action<KTabObject, string, string> callback, Encoding encoding = null)
    {
        string lang = LanguageName(path);
        if (lang == null)
        {
            return;
        }
        LoadTable(lang, callback, encoding);
    }

    /// <summary>Reads the tables of path, each from its language version where there is one.</summary>
    public void LoadTableLanguageOveride(string path, Action<KTabObject, string, string> callback, Encoding encoding = null)
    {
        foreach (ModData mod in Active.ToList())
        {
            foreach (string file in Files(mod, path, "*.txt"))
            {
                string use = LanguageFile(mod, file);
                callback(ReadTable(use, encoding), Flag(mod), use);
            }
        }
    }

    /// <summary>The language version of the table file, from the last mod that has one; else null.</summary>
    public KTabObject OpenTableLanguage(string file, Encoding encoding = null)
    {
        string lang = LanguageName(file);
        string path = lang == null ? null : FindLast(lang, false);
        return path == null ? null : ReadTable(path, encoding);
    }

    /// <summary>The table file from the last mod that has it, in the language version where there is one.</summary>
    public KTabObject OpenTableLanguageOveride(string file, Encoding encoding = null)
    {
        string path = FindLanguageOveride(file);
        return path == null ? null : ReadTable(path, encoding);
    }

    /// <summary>The text of the file from the last mod that has it, in its language version where there is one.</summary>
    public string OpenTextLanguageOveride(string file)
    {
        string path = FindLanguageOveride(file);
        return path == null ? null : File.ReadAllText(path, Encoding.UTF8);
    }

    string FindLanguageOveride(string file)
    {
        string lang = LanguageName(file);
        string path = lang == null ? null : FindLast(lang, false);
        return path ?? FindLast(file, false);
    }

    /// <summary>The file from the last active mod (or the base) that has it, else null.</summary>
    string FindLast(string name, bool anyExtension)
    {
        List<ModData> active = Active;
        for (int i = active.Count - 1; i >= 0; i--)
        {
            string full = Join(active[i], name);
            if (File.Exists(full))
            {
                return full.Replace('\\', '/');
            }
            if (anyExtension)
            {
                string dir = System.IO.Path.GetDirectoryName(full);
                if (Directory.Exists(dir))
                {
                    string found = Directory.GetFiles(dir, System.IO.Path.GetFileName(full) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
                    if (found != null)
                    {
                        return found.Replace('\\', '/');
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The full path of name from the last active mod that has it; with tryExtensions, name may
    /// also lack its extension (as Resources names do). Null when no mod has it.
    /// </summary>
    public string GetFilePathOnly(string name, bool tryExtensions)
    {
        return FindLast(name, tryExtensions);
    }

    /// <summary>The full path of name (with or without its extension), or null.</summary>
    public string GetFileExist(string name)
    {
        return FindLast(name, true);
    }

    /// <summary>As GetFileExist, as a file URL for WWW.</summary>
    public string GetFilePathExiset(string name)
    {
        string path = FindLast(name, true);
        return path == null ? null : "file://" + path;
    }

    /// <summary>
    /// Hands each file of folder matching pattern in each active mod (not the base) to callback
    /// with the mod's name.
    /// </summary>
    public void GetFiles(string folder, Action<string, string> callback, string pattern = "*.*")
    {
        foreach (ModData mod in Active.ToList())
        {
            if (mod == m_cBase)
            {
                continue;
            }
            string full = Join(mod, folder);
            if (!Directory.Exists(full))
            {
                continue;
            }
            foreach (string file in Directory.GetFiles(full, pattern, SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                callback(file.Replace('\\', '/'), mod.Name);
            }
        }
    }

    /// <summary>Adds the game's UI package and each active mod's UI packages (UI/*.bytes).</summary>
    public void LoadUIPackage()
    {
        UIPackage.AddPackage("UI/InGame");
        foreach (ModData mod in Active.ToList())
        {
            if (mod == m_cBase)
            {
                continue;
            }
            string ui = Join(mod, "UI");
            if (!Directory.Exists(ui))
            {
                continue;
            }
            foreach (string file in Directory.GetFiles(ui, "*.bytes").OrderBy(f => f, StringComparer.Ordinal))
            {
                string desc = file.Substring(0, file.Length - ".bytes".Length);
                UIPackage.AddPackage(desc.Replace('\\', '/'));
            }
        }
    }

    /// <summary>Clones of the found mods (not the base), by Modhash, for windows to edit freely.</summary>
    public Dictionary<int, ModData> GetModsForIDClone()
    {
        if (!inited)
        {
            Init();
        }
        Dictionary<int, ModData> mods = new Dictionary<int, ModData>();
        foreach (KeyValuePair<int, ModData> pair in AllMods)
        {
            if (pair.Value != m_cBase)
            {
                mods[pair.Key] = ModData.GetWorkShopInfoClone(pair.Value);
            }
        }
        return mods;
    }

    public ModData GetModForID(int modhash)
    {
        ModData mod;
        AllMods.TryGetValue(modhash, out mod);
        return mod;
    }

    /// <summary>The found mod of that name (an active one first), or null.</summary>
    public ModData FindMod(string name)
    {
        if (!inited)
        {
            Init();
        }
        ModData found = null;
        foreach (ModData mod in AllMods.Values)
        {
            if (mod != m_cBase && mod.Name == name && (found == null || (mod.IsActive && !found.IsActive)))
            {
                found = mod;
            }
        }
        return found;
    }

    /// <summary>
    /// Compares a save's mod list with the active mods: match is false when one of the save's
    /// mods is not active now or an active mod is not in the save. Returns the lines that tell so,
    /// for the save's tooltip.
    /// </summary>
    public string CheckMods(List<string> mods, out bool match)
    {
        match = true;
        List<string> active = Active.Where(m => m != m_cBase).Select(m => m.Name).ToList();
        List<string> saved = mods ?? new List<string>();
        StringBuilder text = new StringBuilder();
        foreach (string name in saved)
        {
            if (!active.Contains(name))
            {
                match = false;
                text.Append("\n[color=#ff0000]").Append(string.Format(TFMgr.Get("缺少模组:{0}"), name)).Append("[/color]");
            }
        }
        foreach (string name in active)
        {
            if (!saved.Contains(name))
            {
                match = false;
                text.Append("\n[color=#ff0000]").Append(string.Format(TFMgr.Get("存档未使用模组:{0}"), name)).Append("[/color]");
            }
        }
        return text.ToString();
    }

    /// <summary>Shows, once, what went wrong while the mods were read.</summary>
    public void ShowMsg()
    {
        if (m_lisMsg.Count == 0)
        {
            return;
        }
        string msg = string.Join("\n", m_lisMsg);
        m_lisMsg.Clear();
        Wnd_Message.Show(msg, 1);
    }
}
