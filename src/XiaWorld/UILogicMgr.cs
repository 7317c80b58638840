using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using FairyGUI;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 界面逻辑管理
    /// Holds the map's input mode: one UILogicMode_* per g_emUILogicMode, the current one plus the
    /// global mode (always on: camera, hotkeys, right click). Also keeps the UI tables that the modes
    /// and windows read: the main menu lists, help topics, mini help tips and the teacher's talks,
    /// and the one instance of each window class.
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class UILogicMgr : IManagerModule
    {
        public static UILogicMgr Instance { get; private set; }

        public override bool PauseUpdate { get { return true; } }

        Dictionary<g_emUILogicMode, UILogicModeBase> m_mapModes = new Dictionary<g_emUILogicMode, UILogicModeBase>();
        UILogicModeBase m_GlobalMode;
        UILogicModeBase m_CurMode;
        /// <summary>
        /// The mode to go back to when the current one turns back; set when a mode is entered with
        /// keep.
        /// </summary>
        UILogicModeBase m_LastMode;

        /// <summary>
        /// Kind (the top menu) → Type (its tab) → entries, in file order.
        /// </summary>
        public Dictionary<string, Dictionary<string, List<UIMainMenuListDef_Data>>> MainMenuListDatas = new Dictionary<string, Dictionary<string, List<UIMainMenuListDef_Data>>>();

        List<UIHelpDef> m_lisHelps = new List<UIHelpDef>();
        Dictionary<int, MiniHelpDef> m_mapMiniHelps = new Dictionary<int, MiniHelpDef>();
        Dictionary<int, string> m_mapTeacherTalks = new Dictionary<int, string>();

        static Dictionary<Type, Window> s_mapWindows = new Dictionary<Type, Window>();

        public bool UIHide { get; private set; }

        public UILogicMgr()
        {
            Instance = this;
        }

        /// <summary>
        /// The one instance of a world's window class, made the first time it is asked for while a
        /// world is there (its GameMain, not being torn down); null while none is. The windows end
        /// with the world (Destroy).
        /// </summary>
        public static T GetWindow<T>() where T : Window, new()
        {
            Window w;
            if (!s_mapWindows.TryGetValue(typeof(T), out w) || w == null)
            {
                if (GameMain.Instance == null || GameMain.Instance.Destorying || MainManager.Instance == null || MainManager.Instance.Destroying)
                {
                    return null;
                }
                w = new T();
                s_mapWindows[typeof(T)] = w;
            }
            return (T)w;
        }

        public override void Init()
        {
            Instance = this;
            m_mapModes.Clear();
            m_mapModes[g_emUILogicMode.Select] = new UILogicMode_Select();
            m_mapModes[g_emUILogicMode.Command] = new UILogicMode_Command();
            m_mapModes[g_emUILogicMode.Build] = new UILogicMode_Build();
            m_mapModes[g_emUILogicMode.Area] = new UILogicMode_Area();
            m_mapModes[g_emUILogicMode.IndividualCommand] = new UILogicMode_IndividualCommand();
            m_mapModes[g_emUILogicMode.MagicCommand] = new UILogicMode_MagicCommand();
            m_mapModes[g_emUILogicMode.Lua] = new UILogicMode_Lua();
            m_GlobalMode = new UILogicMode_Global();
            // A world starts in Select: the modes and hotkeys ask the current mode without a null check.
            m_CurMode = m_mapModes[g_emUILogicMode.Select];
            m_LastMode = null;
            LoadMainList();
            LoadHelps();
            LoadMiniHelps();
            LoadTeacherTalks();
        }

        static T ReadXml<T>(string file) where T : class
        {
            string path = GFileUtil.LocateFile(file);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            using (var reader = new StringReader(File.ReadAllText(path)))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        void LoadMainList()
        {
            MainMenuListDatas.Clear();
            var defs = ReadXml<UIMainMenuListDefs>("Settings/Ui/MainList.xml");
            if (defs == null || defs.Datas == null)
            {
                return;
            }
            foreach (var d in defs.Datas)
            {
                Dictionary<string, List<UIMainMenuListDef_Data>> types;
                if (!MainMenuListDatas.TryGetValue(d.Kind ?? string.Empty, out types))
                {
                    types = new Dictionary<string, List<UIMainMenuListDef_Data>>();
                    MainMenuListDatas[d.Kind ?? string.Empty] = types;
                }
                List<UIMainMenuListDef_Data> list;
                if (!types.TryGetValue(d.Type ?? string.Empty, out list))
                {
                    list = new List<UIMainMenuListDef_Data>();
                    types[d.Type ?? string.Empty] = list;
                }
                if (!string.IsNullOrEmpty(d.Display))
                {
                    d.Display = TFMgr.Get(d.Display);
                }
                list.Add(d);
            }
        }

        void LoadHelps()
        {
            m_lisHelps.Clear();
            var defs = ReadXml<UIHelpDefs>("Settings/Ui/Help.xml");
            if (defs != null && defs.Datas != null)
            {
                m_lisHelps.AddRange(defs.Datas);
            }
        }

        /// <summary>
        /// Tab table Settings/Ui/MiniHelp.txt: ID, Txt, Link, Voice, Pic; data from row 3.
        /// </summary>
        void LoadMiniHelps()
        {
            m_mapMiniHelps.Clear();
            string path = GFileUtil.LocateFile("Settings/Ui/MiniHelp.txt");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return;
            }
            KTabObject reader = KTabReader.OpenString(GFileUtil.ReadTXT(path, true), System.Text.Encoding.UTF8);
            for (int i = 3; i <= reader.Row; i++)
            {
                var def = new MiniHelpDef();
                def.ID = reader.GetValue<int>(i, "ID");
                if (def.ID == 0) continue;
                def.Txt = TFMgr.Get(reader.GetValue<string>(i, "Txt"));
                def.Link = reader.GetValue<string>(i, "Link");
                def.Voice = reader.GetValue<string>(i, "Voice");
                def.Pic = reader.GetValue<string>(i, "Pic");
                m_mapMiniHelps[def.ID] = def;
            }
        }

        /// <summary>
        /// Tab table Settings/Ui/Teacher.txt: ID, Txt; data from row 3. Ids from 10000 are the
        /// mysterious teacher's fixed lines, lower ids his random ones.
        /// </summary>
        void LoadTeacherTalks()
        {
            m_mapTeacherTalks.Clear();
            string path = GFileUtil.LocateFile("Settings/Ui/Teacher.txt");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return;
            }
            KTabObject reader = KTabReader.OpenString(GFileUtil.ReadTXT(path, true), System.Text.Encoding.UTF8);
            for (int i = 3; i <= reader.Row; i++)
            {
                int id = reader.GetValue<int>(i, "ID");
                if (id == 0) continue;
                m_mapTeacherTalks[id] = TFMgr.Get(reader.GetValue<string>(i, "Txt"));
            }
        }

        public string GetTeacherData(int id)
        {
            string s;
            if (m_mapTeacherTalks.TryGetValue(id, out s))
            {
                return s;
            }
            return GameDefine.RandomTalk();
        }

        public string GetRandomTeacher()
        {
            var list = new List<string>();
            foreach (var kv in m_mapTeacherTalks)
            {
                if (kv.Key < 10000)
                {
                    list.Add(kv.Value);
                }
            }
            if (list.Count == 0)
            {
                return GameDefine.RandomTalk();
            }
            return list[World.RandomRange(0, list.Count)];
        }

        public UIHelpDef GetHelpDef(string name)
        {
            return m_lisHelps.Find(h => h.Name == name);
        }

        /// <summary>
        /// The topics under a topic; with no name, the top topics (those with no Root).
        /// </summary>
        public List<UIHelpDef> GetHelpChildren(string name = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                return m_lisHelps.FindAll(h => string.IsNullOrEmpty(h.Root));
            }
            return m_lisHelps.FindAll(h => h.Root == name);
        }

        /// <summary>
        /// A tab of a menu is shown when one of its entries is unlocked at the school's level.
        /// </summary>
        public bool CheckBuildKindUnlock(string kind, string type)
        {
            Dictionary<string, List<UIMainMenuListDef_Data>> types;
            List<UIMainMenuListDef_Data> list;
            if (!MainMenuListDatas.TryGetValue(kind, out types) || !types.TryGetValue(type, out list))
            {
                return false;
            }
            foreach (var d in list)
            {
                if (d.Unlock <= 0 || d.Unlock <= SchoolMgr.Instance.UnLockLevel)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows a tip once: a tip already seen (GlobleDataMgr) is shown again only when force is
        /// set. Unknown ids show nothing.
        /// </summary>
        public void ShowMiniHelp(int id, bool force = false)
        {
            MiniHelpDef def;
            if (!m_mapMiniHelps.TryGetValue(id, out def))
            {
                return;
            }
            bool seen = GlobleDataMgr.Instance != null && GlobleDataMgr.Instance.CheckMiniHelp(id);
            if (seen && !force)
            {
                return;
            }
            if (!seen && GlobleDataMgr.Instance != null)
            {
                GlobleDataMgr.Instance.SetMiniHelp(id);
            }
            KLog.Dbg("MiniHelp {0}: {1}", id, def.Txt);
        }

        public UILogicModeBase GetCurMode()
        {
            return m_CurMode;
        }

        /// <summary>
        /// Leaves the current mode and enters the asked one with objs (see each mode's OnModeEnter).
        /// data is the menu entry that chose it (its icon shows at the mouse). With keep, turning
        /// back from the new mode returns to the one left. None leaves every mode.
        /// </summary>
        public void ChangeMode(g_emUILogicMode mode, UIMainMenuListDef_Data data = null, bool keep = false, params object[] objs)
        {
            UILogicModeBase next = null;
            if (mode != g_emUILogicMode.None && !m_mapModes.TryGetValue(mode, out next))
            {
                return;
            }
            // The modes a ReplayCommandChangeMode carries (a build with no name repeats the last one).
            if (mode == g_emUILogicMode.Select || mode == g_emUILogicMode.Command || mode == g_emUILogicMode.Area || mode == g_emUILogicMode.Build && objs != null && objs.Length > 0)
            {
                ReplayMgr.Instance.RecordCMD(new ReplayCommandChangeMode(mode, objs));
            }
            UILogicModeBase old = m_CurMode;
            if (old != null)
            {
                old.OnModeLeave();
            }
            m_LastMode = keep ? old : null;
            m_CurMode = next;
            if (next != null)
            {
                next.icon = data != null ? data.Icon : null;
                next.OnModeEnter(objs ?? new object[0]);
            }
        }

        /// <summary>
        /// Right click: the mode may refuse (TurnBack false); else back to the kept mode or Select.
        /// </summary>
        public void TurnBack()
        {
            if (m_CurMode != null && !m_CurMode.TurnBack())
            {
                return;
            }
            if (m_LastMode != null)
            {
                UILogicModeBase last = m_LastMode;
                m_CurMode.OnModeLeave();
                m_CurMode = last;
                m_LastMode = null;
                return;
            }
            ChangeMode(g_emUILogicMode.Select);
        }

        /// <summary>
        /// Hides or shows the whole interface; with no argument it flips.
        /// </summary>
        public void HideOrShowUI(bool? show = null)
        {
            bool s = show ?? UIHide;
            UIHide = !s;
            if (GRoot.inst != null)
            {
                GRoot.inst.visible = s;
            }
        }

        int CurKey()
        {
            if (UI_WorldLayer.Instance == null)
            {
                return 0;
            }
            return UI_WorldLayer.Instance.MouseGridKey;
        }

        public void OnMapClick(Vector3 pos, int key, int bnt)
        {
            m_GlobalMode?.OnClickMap(pos, key, bnt);
            m_CurMode?.OnClickMap(pos, key, bnt);
        }

        public void OnMapDragBegin(Vector3 pos, int key, int bnt)
        {
            m_GlobalMode?.OnDragBegin(pos, key, bnt);
            m_CurMode?.OnDragBegin(pos, key, bnt);
        }

        public void OnMapDraging(Vector3 pos, int key, int bnt)
        {
            m_GlobalMode?.OnDraging(pos, key, bnt);
            m_CurMode?.OnDraging(pos, key, bnt);
        }

        public void OnMapDragEnd(Vector3 pos, int key, int bnt)
        {
            m_GlobalMode?.OnDragEnd(pos, key, bnt);
            m_CurMode?.OnDragEnd(pos, key, bnt);
        }

        public override void Step(float dt)
        {
            // The global mode reads the world layer, which MainManager.Run opens only once the
            // world (or a save) is loaded; until then it is not stepped.
            if (UI_WorldLayer.Instance == null)
            {
                return;
            }
            int key = CurKey();
            m_GlobalMode?.OnUpdate(key, dt);
            if (m_CurMode != null)
            {
                m_CurMode.OnUpdate(key, dt);
                m_CurMode.OnModeStep(key, dt);
            }
        }

        public override void Destroy()
        {
            if (m_CurMode != null)
            {
                m_CurMode.OnModeLeave();
            }
            foreach (var m in m_mapModes.Values)
            {
                m.OnDestroy();
            }
            m_GlobalMode?.OnDestroy();
            m_mapModes.Clear();
            m_CurMode = null;
            m_LastMode = null;
            UIHide = false;
            foreach (var w in s_mapWindows.Values)
            {
                w.Dispose();
            }
            s_mapWindows.Clear();
        }
    }
}
