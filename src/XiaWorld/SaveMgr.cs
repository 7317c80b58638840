using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Assets.USecurity;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Writes and reads the save files in saves/ of the user folder. A file is the head (the JSON
    /// of a SaveHead, AES-encrypted, as GameUlt.GetFileHead reads it), one NUL byte, then the body:
    /// the JSON of the saved data as UTF-8.
    /// </summary>
    public class SaveMgr : IManagerModule
    {
        /// <summary>
        /// What the load lists show without reading the whole file: version, time, mode and mods.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class SaveHead
        {
            /// <summary>
            /// The file's name without ".save"; set by the reader, since a file can be renamed.
            /// </summary>
            public string file;

            /// <summary>
            /// The game version that wrote the save; -1 marks a file whose head can't be read.
            /// </summary>
            [JsonProperty]
            public float V;

            /// <summary>
            /// When it was saved, in a form DateTime.Parse reads back.
            /// </summary>
            [JsonProperty]
            public string U;

            [JsonProperty]
            public g_emGameMode M;

            /// <summary>
            /// The names of the mods active when it was saved.
            /// </summary>
            [JsonProperty]
            public List<string> Ms;
        }

        const string HeadKey = "<SAVE_HEAD_KEY>";

        /// <summary>
        /// Separates the head from the body; the reader stops the head at it.
        /// </summary>
        const byte HeadEnd = 0;

        public static SaveMgr Instance { get; private set; }

        public SaveMgr()
        {
            Instance = this;
        }

        public override string Desc
        {
            get { return TFMgr.Get("存档"); }
        }

        public override void Init()
        {
            Instance = this;
        }

        public override void Destroy()
        {
            Instance = null;
        }

        public static string GetSavePath(string name)
        {
            return GFileUtil.LocateFile(string.Format("/saves/{0}.save", name));
        }

        /// <summary>
        /// Writes js as the save NAME; without a name it goes to the autosave slot index
        /// ("AutoSave1".."AutoSave5", as GlobleDataMgr numbers them). txt also writes the bare
        /// JSON beside it as NAME.txt, the form LoadFromTxt reads. async writes the file on a
        /// worker thread while GameWatch.Saving stays raised; otherwise it is written before
        /// returning.
        /// </summary>
        public void Save(string js, string name, int index, g_emGameMode mode, bool txt, bool async)
        {
            if (string.IsNullOrEmpty(name))
            {
                name = "AutoSave" + index;
            }
            SaveHead head = new SaveHead();
            head.V = GameWatch.AppVersion;
            head.U = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            head.M = mode;
            head.Ms = new List<string>();
            if (ModsMgr.Instance != null)
            {
                foreach (var mod in ModsMgr.Instance.AllMods.Values)
                {
                    // The game's own data counts as a mod that is always active; the load lists
                    // compare only the others (CheckMods), and FindMod finds only those.
                    if (mod.IsActive && ModsMgr.Instance.FindMod(mod.Name) == mod)
                    {
                        head.Ms.Add(mod.Name);
                    }
                }
            }
            string path = GetSavePath(name);
            string headtxt = AES.Encrypt(JsonConvert.SerializeObject(head), HeadKey);
            if (!async)
            {
                Write(path, headtxt, js, txt);
                return;
            }
            GameWatch.Instance.Saving = true;
            Task.Run(() =>
            {
                try
                {
                    Write(path, headtxt, js, txt);
                }
                catch (Exception e)
                {
                    KLog.Err(e.ToString());
                }
                finally
                {
                    GameWatch.Instance.Saving = false;
                }
            });
        }

        static void Write(string path, string headtxt, string js, bool txt)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                byte[] hb = Encoding.UTF8.GetBytes(headtxt);
                fs.Write(hb, 0, hb.Length);
                fs.WriteByte(HeadEnd);
                byte[] bb = Encoding.UTF8.GetBytes(js);
                fs.Write(bb, 0, bb.Length);
            }
            if (txt)
            {
                File.WriteAllText(Path.ChangeExtension(path, ".txt"), js, Encoding.UTF8);
            }
        }

        /// <summary>
        /// Reads the save NAME, or gives null when there is none. skipErrors passes over the parts
        /// that no longer read (for old saves, of which only some parts are wanted); maxDepth is
        /// how deeply the saved JSON may nest. The names of the mods it was saved with are left in
        /// GameWatch.TempMods for the failure message.
        /// </summary>
        public static T Load<T>(string name, bool skipErrors, int maxDepth) where T : class
        {
            string path = GetSavePath(name);
            if (!File.Exists(path))
            {
                KLog.Err("No save: " + path);
                return null;
            }
            int len;
            SaveHead head = GameUlt.GetFileHead(path, out len);
            if (head.Ms != null && head.Ms.Count > 0)
            {
                GameWatch.Instance.TempMods = string.Join("\n", head.Ms);
            }
            byte[] all = File.ReadAllBytes(path);
            // The body starts after the head and its separator byte.
            string js = Encoding.UTF8.GetString(all, len + 1, all.Length - len - 1);
            return Deserialize<T>(js, skipErrors, maxDepth);
        }

        /// <summary>
        /// Reads saved data given as bare JSON (a save's body, as the bundled tutorial save is).
        /// </summary>
        public T LoadFromTxt<T>(string txt) where T : class
        {
            return Deserialize<T>(txt, false, 2000);
        }

        static T Deserialize<T>(string js, bool skipErrors, int maxDepth) where T : class
        {
            JsonSerializerSettings set = GameWatch.JsonSetting;
            JsonSerializerSettings s = new JsonSerializerSettings();
            s.NullValueHandling = set.NullValueHandling;
            s.ReferenceLoopHandling = set.ReferenceLoopHandling;
            s.DefaultValueHandling = set.DefaultValueHandling;
            s.Converters = set.Converters;
            s.MaxDepth = maxDepth;
            if (skipErrors)
            {
                s.Error = (sender, args) =>
                {
                    KLog.Warn("Skip: " + args.ErrorContext.Path + " " + args.ErrorContext.Error.Message);
                    args.ErrorContext.Handled = true;
                };
            }
            return JsonConvert.DeserializeObject<T>(js, s);
        }
    }
}
