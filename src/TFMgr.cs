/*
 * Translates text keys into the selected language and falls back to returning the key itself.
 * ReadLanguage reads language.txt once to get the language, a dictionary path and a UI file path.
 * GetValue returns keys unchanged for "cn". For any other language, Lua lookups load the
 * per-language story files through Init and C# lookups load the dictionary path through PerInit.
 * Both loaders write into the same KV table, which is keyed by the hash of the key text.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using XLua;

/// <summary>
/// 多语言
/// </summary>
[LuaCallCSharp]
public class TFMgr {
    /// <summary>
    /// Shared instance behind the static Get and LuaGet helpers.
    /// </summary>
    public static TFMgr Instance = new TFMgr();

    /// <summary>
    /// "cn" is the default and makes GetValue hand back every key unchanged.
    /// </summary>
    string selectLanguage = "cn";
    /// <summary>
    /// Maps key.GetHashCode() to the translated text, so lookups compare hashes rather than the key
    /// strings.
    /// </summary>
    private Dictionary<int, string> KV = new Dictionary<int, string>();
    /// <summary>
    /// Taken from the second line of language.txt; only PerInit reads it.
    /// </summary>
    string dicPath;

    public string UIFilePath { get; set; }

    /// <summary>
    /// init guards Init, perinit guards PerInit and readlag guards ReadLanguage, so each one runs
    /// its body only once until a flag is reset.
    /// </summary>
    bool init = false;
    bool perinit = false;
    bool readlag = false;

    public void Init() {
        if (init) return;

        ReadLanguage();
        // Cleared before loading; entries PerInit already added are reloaded on the next C#
        // lookup.
        KV.Clear();
        perinit = false;

        // For "cn" nothing is loaded, but init is still set so later calls return at once.
        if (selectLanguage == "cn") {
            init = true;
            return;
        }

        foreach (var file in StringDictionaryName) {
            var path = ModsMgr.Instance.GetFilePathOnly($"Language/{Language}/{file}.txt", false);

            if (string.IsNullOrEmpty(path))
                continue;

            var tab = KTabReader.Open(path, Encoding.UTF8);

            // Rows 2 through tab.Row inclusive are read as data; row 1 is never read as an entry.
            for (int i = 2; i <= tab.Row; i++) {
                try {
                    var k = tab.GetValue<string>(i, "Key");
                    var v = tab.GetValue<string>(i, "Value");

                    // Literal backslash-n and backslash-t in the file become real newline and tab
                    // characters in both key and value, so keys match source strings that contain
                    // them.
                    k = k.Replace("\\n", "\n");
                    k = k.Replace("\\t", "\t");

                    v = v.Replace("\\n", "\n");
                    v = v.Replace("\\t", "\t");
                    // A later row or file with the same key hash overwrites the earlier value.
                    KV[k.GetHashCode()] = v;
                } catch (System.Exception ex) {
                    // A bad row is logged and skipped, and the remaining rows still load.
                    KLog.Err(ex.ToString());
                }

            }
        }
        init = true;
    }

    /// <summary>
    /// If dicPath is empty or the file is absent, nothing is loaded, yet perinit is still set and
    /// no retry happens until Init resets it.
    /// </summary>
    void PerInit() {
        if (perinit) return;
        ReadLanguage();
        if (!string.IsNullOrEmpty(dicPath) && File.Exists(dicPath)) {
            var tab = KTabReader.Open(dicPath, Encoding.UTF8);

            for (int i = 2; i <= tab.Row; i++) {
                try {
                    var k = tab.GetValue<string>(i, "Key");
                    var v = tab.GetValue<string>(i, "Value");

                    k = k.Replace("\\n", "\n");
                    k = k.Replace("\\t", "\t");

                    v = v.Replace("\\n", "\n");
                    v = v.Replace("\\t", "\t");
                    KV[k.GetHashCode()] = v;
                } catch (System.Exception ex) {
                    KLog.Err(ex.ToString());
                }

            }
        }
        perinit = true;
    }

    /// <summary>
    /// Rebuilds LagDefs from Language/Config.xml through the ModsMgr callback; a later def with the
    /// same Name replaces an earlier one.
    /// </summary>
    public void InitLanguages() {
        LagDefs.Clear();
        ModsMgr.Instance.LoadXmlDefsByName<LanguageDefs>("Language/Config.xml", (defs, flag) => {
            foreach (var item in defs.Defs) {
                LagDefs[item.Name] = item;
                KLog.Dbg("Find Language:{0}", item.Name);
            }
        });
    }

    void ReadLanguage() {
        if (readlag) return;
        var ret = GFileUtil.ReadTXT("language.txt");
        // A missing or empty file selects "cn" and leaves dicPath and UIFilePath as they were.
        if (string.IsNullOrEmpty(ret)) {
            selectLanguage = "cn";
        } else {
            // Line feeds are removed and the text is split on '\r', so the file must use CRLF
            // endings. A path whose line is missing is left empty.
            ret = ret.Replace("\n", string.Empty);
            // Example: "en\r\nA\r\nB\r\n" becomes "en\rA\rB\r", which splits into en, A, B and an
            // empty string.
            var rets = ret.Split('\r');
            selectLanguage = rets[0];
            dicPath = rets.Length > 1 ? rets[1] : null;
            this.UIFilePath = rets.Length > 2 ? rets[2] : null;
        }
        readlag = true;
    }

    /// <summary>
    /// Writes language.txt as three lines: the language, the CodeDictionary result and the UIText
    /// result. In memory only selectLanguage changes; KV, dicPath and the init flags are left
    /// alone.
    /// </summary>
    public void SetLanguage(string l) {
        var dic = ModsMgr.Instance.GetFileExist($"Language/{l}/CodeDictionary.txt");
        var ui = ModsMgr.Instance.GetFileExist($"Language/{l}/UIText.xml");
        var path = GFileUtil.LocateFile("language.txt");
        StreamWriter sw = new StreamWriter(path);
        // CRLF line endings match ReadLanguage, which splits on '\r'.
        sw.NewLine = "\r\n";
        sw.WriteLine(l);
        sw.WriteLine(dic);
        sw.WriteLine(ui);
        sw.Close();
        selectLanguage = l;
    }

    /// <summary>
    /// C# callers go through PerInit; LuaGet goes through Init instead.
    /// </summary>
    public static string Get(string key) {
        return Instance.GetValue(key);
    }

    public static string LuaGet(string key) {
        return Instance.GetValue(key, true);
    }

    /// <summary>
    /// Base names of the files Init loads from Language/&lt;Language&gt;/.
    /// </summary>
    static string[] StringDictionaryName = new[] { "MapStoryDictionary" };

    public string Language {
        get { return selectLanguage; }
    }

    public Dictionary<string, LanguageDefs.LanguageDef> LagDefs = new Dictionary<string, LanguageDefs.LanguageDef>();

    /// <summary>
    /// Reads the language first, then loads the table that matches the caller (lua chooses Init).
    /// Returns the key itself when no entry matches.
    /// </summary>
    public string GetValue(string key, bool lua = false) {
        ReadLanguage();
        if (Language == "cn") {
            return key;
        } else {
            if (lua) Init();
            else PerInit();

            string value = null;
            if (KV.TryGetValue(key.GetHashCode(), out value)) return value;
        }
        return key;
    }
}
