/*
 * Tracks in-game alert notices. Definitions are read from a tab table and looked up by id. Live
 * notices are grouped by owner thing id, with -1 when there is no thing, and then by the
 * definition's Type, so each owner has one slot per type. AddMsg decides whether a new notice
 * refreshes, replaces or yields to the one in its slot. DoAddMsg and DoRemoveMsg change the maps,
 * while OnAddMsg and OnRemoveMsg keep per-owner good/bad counts in step and Wnd_GameMain shows,
 * updates or drops the matching entry. Instance is set in Init and cleared in Destroy.
 */
using System;
using System.Collections.Generic;

namespace XiaWorld
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class MsgMgr : IManagerModule
    {
        /// <summary>
        /// MsgData.GetDesc reads definitions through this, so descriptions can only be built while
        /// a manager is initialised.
        /// </summary>
        public static MsgMgr Instance { get; private set; }

        /// <summary>
        /// Ids of notices (rows of Settings/Ui/NpcUIEvent.txt) that the code names through MsgKey;
        /// clear of the literal ids the code passes (1 to 57) and of g_emMsgType's (60 to 65).
        /// </summary>
        public static class MsgKey
        {
            /// <summary>An npc has turned demon.</summary>
            public const int HM_DemonTips = 70;
        }

        public override bool PauseUpdate { get { return true; } }

        /// <summary>
        /// Definitions keyed by ID; a later table row with the same ID overwrites an earlier one.
        /// </summary>
        private Dictionary<int, MsgDef> mapMsgDefs = new Dictionary<int, MsgDef>();
        /// <summary>
        /// Owner id (-1 when no thing) to Type to live notice; a Type key holds at most one notice
        /// per owner, so a new notice of the same type replaces it or yields.
        /// </summary>
        private Dictionary<int, Dictionary<string, MsgData>> mapMsgs = new Dictionary<int, Dictionary<string, MsgData>>();
        /// <summary>
        /// Two counters per owner: [0] counts notices whose Kind is below 1, [1] those with Kind 1
        /// or more; the entry is dropped once both reach zero.
        /// </summary>
        private Dictionary<int, int[]> map_NpcMsgCount = new Dictionary<int, int[]>();
        /// <summary>
        /// Ids appended by each AddMsg that gets past its checks; with checkfram set, an id already
        /// listed is not added again.
        /// </summary>
        private List<int> FrameAdd = new List<int>();
        public MsgMgr()
        {

        }

        public override void Init()
        {
            Instance = this;
        }

        /// <summary>
        /// Clears the UI entries first, then drops the owner's whole slot map and count entry at
        /// once instead of decrementing per notice.
        /// </summary>
        public void RemoveMsgByThing(Thing npc)
        {
            Dictionary<string, MsgData> dic = null;
            if (mapMsgs.TryGetValue(npc.ID, out dic))
            {
                foreach (var kv in dic)
                {
                    Wnd_GameMain.Instance.RemoveMsg(kv.Value);
                }
            }
            mapMsgs.Remove(npc.ID);
            map_NpcMsgCount.Remove(npc.ID);
        }
        /// <summary>
        /// Returns the stored array itself, so changes to it change the counts; null when the owner
        /// has no counted notices.
        /// </summary>
        public int[] CheckNpcMsgCount(Thing npc)
        {
            int[] npc_msg = null;
            map_NpcMsgCount.TryGetValue(npc.ID, out npc_msg);

            return npc_msg;
        }




        /// <summary>
        /// Each row from 3 through reader.Row inclusive becomes one definition. Rows with ID 0 are
        /// skipped, and a row that throws is logged with its row number and skipped, so loading
        /// goes on. A blank Type falls back to the ID as text, giving that definition a slot of its
        /// own: ID 12 gets Type "12". A flag column counts as true when its value is 1 or more.
        /// </summary>
        private void InitDef()
        {
            string path = GFileUtil.LocateFile("Settings/Ui/NpcUIEvent.txt");
            string strtable = GFileUtil.ReadTXT(path.Replace("\\", "/"), true);
            KTabObject reader = KTabReader.OpenString(strtable, System.Text.Encoding.UTF8);
            for (int i = 3; i <= reader.Row; i++)
            {
                try
                {
                    MsgDef def = new MsgDef();
                    def.ID = reader.GetValue<int>(i, "ID");
                    if (def.ID == 0) continue;
                    def.Title = reader.GetValue<string>(i, "Title");
                    def.Desc = reader.GetValue<string>(i, "Desc");
                    def.Kind = reader.GetValue<int>(i, "Kind");
                    def.Level = reader.GetValue<int>(i, "Level");
                    def.Type = reader.GetValue<string>(i, "Type");
                    if (string.IsNullOrEmpty(def.Type))
                    {
                        def.Type = def.ID.ToString();
                    }
                    def.AutoRemove = reader.GetValue<int>(i, "AutoRemove") >= 1;
                    def.SpeedSlow = reader.GetValue<int>(i, "SpeedSlow") >= 1;
                    def.Pop = reader.GetValue<int>(i, "Pop") >= 1;
                    def.Alone = reader.GetValue<int>(i, "Alone") >= 1;

                    mapMsgDefs[def.ID] = def;
                }
                catch (Exception e)
                {
                    KLog.Err(path + "\nROW:" + i + "\n" + e.ToString());
                }
            }
            //Mod或扩展
            var langreader = ModsMgr.Instance.OpenTableLanguage("Settings/Ui/NpcUIEvent.txt", System.Text.Encoding.UTF8);
            // When a language table exists, it overwrites only Title and Desc of ids already
            // loaded; ids not in the base table are ignored.
            if (langreader != null)
            {

                for (int i = 3; i <= langreader.Row; i++)
                {
                    try
                    {
                        int id = langreader.GetValue<int>(i, "ID");
                        if (id == 0) continue;
                        MsgDef def = null;
                        if (mapMsgDefs.TryGetValue(id, out def))
                        {
                            def.Title = langreader.GetValue<string>(i, "Title");
                            def.Desc = langreader.GetValue<string>(i, "Desc");
                        }
                    }
                    catch (Exception e)
                    {
                        KLog.Err("Settings/Ui/NpcUIEvent.txt" + "\nROW:" + i + "\n" + e.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// The slot is found by the definition's Type, so whatever notice holds it is removed even
        /// if its id differs: with ids 5 and 6 both of Type "A", RemoveMsg(6) removes a live notice
        /// 5.
        /// </summary>
        public void RemoveMsg(int id, Thing npc = null)
        {
            int tid = npc != null ? npc.ID : -1;
            var def = GetMsgDef(id);
            Dictionary<string, MsgData> dic = null;
            if (!mapMsgs.TryGetValue(tid, out dic))
            {
                return;
            }
            MsgData data = null;
            if (!dic.TryGetValue(def.Type, out data))
            {
                return;
            }
            DoRemoveMsg(data);
            Wnd_GameMain.Instance.RemoveMsg(data);
        }
        /// <summary>
        /// Same as RemoveMsg but takes the slot key directly instead of looking it up through a
        /// definition.
        /// </summary>
        public void RemoveMsgByType(string type, Thing npc = null)
        {
            int tid = npc != null ? npc.ID : -1;
            Dictionary<string, MsgData> dic = null;
            if (!mapMsgs.TryGetValue(tid, out dic))
            {
                return;
            }
            MsgData data = null;
            if (!dic.TryGetValue(type, out data))
            {
                return;
            }
            DoRemoveMsg(data);
            Wnd_GameMain.Instance.RemoveMsg(data);
        }

        /// <summary>
        /// Each notice is re-added under the new owner with its id, param and tkey through AddMsg,
        /// so its slot and level rules apply and a re-add can be refused; the old owner's notices
        /// are then all removed.
        /// </summary>
        public void ChangeMsgOwner(Thing from, Thing to)
        {
            Dictionary<string, MsgData> dic = null;
            if (mapMsgs.TryGetValue(from.ID, out dic))
            {
                foreach (var kv in dic)
                {
                    AddMsg(kv.Value.id, to, kv.Value.param, kv.Value.tkey);
                }
            }
            RemoveMsgByThing(from);
        }

        /// <summary>
        /// Does nothing in teach mode or build mode, and asserts that the id has a definition.
        /// </summary>
        public void AddMsg(int id, Thing npc = null, string param = null, int targetkey = 0, bool updateold= true, bool checkfram = false)
        {
            if (GameMain.Instance.TeachMode || World.Instance.GameMode == g_emGameMode.Build)
                return;
            if (checkfram && FrameAdd.Contains(id))
                return;
            MsgDef def = GetMsgDef(id);
            GException.G_Assert(def != null);
            int tid = npc != null ? npc.ID : -1;
            Dictionary<string, MsgData> dic = null;
            if (!mapMsgs.TryGetValue(tid, out dic))
            {
                dic = new Dictionary<string, MsgData>();
                mapMsgs[tid] = dic;
            }
            // Non-Alone notices compete for their type slot. Same id and param means a refresh of
            // owner and tkey only, with no event. A live notice of higher Level blocks the new
            // one: level 3 held, level 2 added, and the new one is dropped. With equal or lower
            // level, the old notice is removed first.
            if (!def.Alone)
            {
                //同类型消息检测
                MsgData typedata = null;
                if (!dic.TryGetValue(def.Type, out typedata))
                {
                    // A fresh slot has id 0, which DoAddMsg treats as empty and fills without a
                    // removal.
                    typedata = new MsgData();
                    dic[def.Type] = typedata;
                }
                else
                {
                    if (typedata.id == id && typedata.param == param)
                    {
                        if (npc != null)
                            typedata.tid = npc.ID;
                        typedata.tkey = targetkey;
                        if(updateold)
                            Wnd_GameMain.Instance.UpdateMsg(typedata);
                        return;
                    }
                    if (typedata.id != 0)
                    {
                        MsgDef defe = GetMsgDef(typedata.id);
                        if (defe.Level > def.Level)
                        {
                            return;
                        }
                        // This frees the slot, so DoAddMsg creates a new MsgData instead of
                        // reusing this one.
                        DoRemoveMsg(typedata);
                    }
                }
            }

            FrameAdd.Add(id);
            //添加新消息
            DoAddMsg(tid, id, param, targetkey);

            // Fires only for a new or replacing notice, not for the refresh path above.
            EventMgr.Instance.EventTrigger(g_emEvent.AddMsg, npc, id);
        }
        /// <summary>
        /// Builds one line per notice, ending in a newline: red for Kind 1 or more, listed first,
        /// then orange for the rest. Returns an empty string when the npc has none.
        /// </summary>
        public string GetNpcMsgs(Npc npc)
        {
            List<MsgData> evts = new List<MsgData>();
            List<MsgData> evts1 = new List<MsgData>();
            Dictionary<string, MsgData> dic = null;
            string msgs = string.Empty;
            if (mapMsgs.TryGetValue(npc.ID, out dic))
            {
                if (dic != null)
                {
                    foreach (var kv in dic)
                    {
                        var def = GetMsgDef(kv.Value.id);
                        if (def.Kind >= 1)
                        {
                            evts.Add(kv.Value);
                        }
                        else
                        {
                            evts1.Add(kv.Value);
                        }
                    }
                    foreach (var item in evts)
                    {
                        msgs += string.Format("[color=#FF0000]{0}[/color]\n", item.GetDesc());
                    }
                    foreach(var item in evts1)
                    {
                        msgs += string.Format("[color=#D17300]{0}[/color]\n", item.GetDesc());
                    }
                }
            }
            return msgs;
        }
        public void LookAllMsg(Npc npc)
        {
            Dictionary<string, MsgData> dic = null;
            if (!mapMsgs.TryGetValue(npc.ID, out dic))
            {
                return;
            }
            // A copy is walked because LookMsg can remove entries from the dictionary during the
            // loop.
            List<MsgData> tmps = new List<MsgData>();
            foreach (var kv in dic)
            {
                tmps.Add(kv.Value);
            }
            foreach (var kv in tmps)
            {
                // cleanui is false, so the notices leave the maps but their UI entries stay.
                LookMsg(kv, false);
            }
        }



        /// <summary>
        /// Removes the notice's slot under its own tid, drops the owner map once it is empty and
        /// decrements the counts; the UI entry is left to the caller.
        /// </summary>
        private void DoRemoveMsg(MsgData data)
        {
            MsgDef def = GetMsgDef(data.id);

            if (mapMsgs.ContainsKey(data.tid))
            {
                mapMsgs[data.tid].Remove(def.Type);
                if (mapMsgs[data.tid].Count == 0)
                {
                    mapMsgs.Remove(data.tid);
                }
            }
            OnRemoveMsg(data);
        }
        /// <summary>
        /// An existing MsgData in the slot is reused, so its old notice is uncounted and its UI
        /// entry removed before the same object gets the new contents. t is reset to 0. Pop
        /// definitions are shown with the error sound for Kind 1 or more and the info sound
        /// otherwise.
        /// </summary>
        private void DoAddMsg(int npcid, int id, string param = null, int tkey = 0)
        {
            MsgDef def = GetMsgDef(id);

            Dictionary<string, MsgData> dic = null;
            if (!mapMsgs.TryGetValue(npcid, out dic))
            {
                dic = new Dictionary<string, MsgData>();
                mapMsgs[npcid] = dic;
            }
            MsgData data = null;
            if (!dic.TryGetValue(def.Type, out data))
            {
                data = new MsgData();
                dic[def.Type] = data;
            }
            else if (data.id != 0)
            {
                OnRemoveMsg(data);
                Wnd_GameMain.Instance.RemoveMsg(data);
            }
            data.tid = npcid;
            data.id = id;
            data.param = param;
            data.t = 0;
            data.tkey = tkey;
            OnAddMsg(data);
            if (def.Pop)
            {
                Wnd_GameMain.Instance.AddMsg(data);
                //播放HUD提示声音
                if (def.Kind >= 1)
                {
                    GameWatch.Instance.PlayUIAudio("Sound/UI/errorpop");
                }
                else
                {
                    GameWatch.Instance.PlayUIAudio("Sound/UI/infopop");
                }
            }
        }

        private void OnAddMsg(MsgData data)
        {
            int[] npc_msg = null;
            if (!map_NpcMsgCount.TryGetValue(data.tid, out npc_msg))
            {
                npc_msg = new int[2];
                map_NpcMsgCount[data.tid] = npc_msg;
            }
            MsgDef def = GetMsgDef(data.id);
            // Kind 2 counts as bad (index 1); Kind 0 or a negative Kind counts as good (index 0).
            npc_msg[def.Kind >= 1 ? 1 : 0]++;
            if (def.SpeedSlow)
            {
                MainManager.Instance.ChangeSpeed(1);
            }
        }
        private void OnRemoveMsg(MsgData data)
        {
            int[] npc_msg = null;
            if (!map_NpcMsgCount.TryGetValue(data.tid, out npc_msg))
            {
                // An owner without a counter entry is left as is, so a count never goes below zero
                // through a missing entry.
                return;
            }
            MsgDef def = GetMsgDef(data.id);
            npc_msg[def.Kind >= 1 ? 1 : 0]--;
            if (npc_msg[0] == 0 && npc_msg[1] == 0)
            {
                map_NpcMsgCount.Remove(data.tid);
            }
        }

        /// <summary>
        /// Returns null for an id with no definition.
        /// </summary>
        public MsgDef GetMsgDef(int id)
        {
            MsgDef def = null;
            mapMsgDefs.TryGetValue(id, out def);
            return def;
        }




        /// <summary>
        /// Button 0 moves the camera: a positive tkey wins over the owner. Otherwise the owner is
        /// found by tid, selected unless the UI is in individual-command mode, and the camera goes
        /// to its key. Button 1 marks the notice as read, and other values do nothing.
        /// </summary>
        public void ClickItem(MsgData data, int bnt)
        {
            if (bnt == 0)
            {

                if (data.tkey > 0)
                {
                    MapCamera.Instance.LookKey(data.tkey);
                }
                else if (data.tid > 0)
                {
                    Thing t = ThingMgr.Instance.FindThingByID(data.tid);
                    if (t != null)
                    {
                        if (UILogicMgr.Instance.GetCurMode().Mode != g_emUILogicMode.IndividualCommand)
                        {
                            UILogicMode_Select.Instance.SelectThing(t);
                        }

                        MapCamera.Instance.LookKey(t.Key);
                    }

                }
            }
            else if (bnt == 1)
            {
                LookMsg(data);
            }


        }
        /// <summary>
        /// Only AutoRemove definitions are removed on look; with cleanui false the UI entry is left
        /// for the caller.
        /// </summary>
        public void LookMsg(MsgData data, bool cleanui = true)
        {
            MsgDef def = GetMsgDef(data.id);
            if (def.AutoRemove)
            {
                DoRemoveMsg(data);
            }
            if (cleanui && def.AutoRemove)
            {
                Wnd_GameMain.Instance.RemoveMsg(data);
            }
        }


        public void Render(float dt)
        {

        }

        /// <summary>
        /// Re-sends to the UI only the notices whose owner id is 0 or less, which includes the -1
        /// no-thing bucket.
        /// </summary>
        public void ShowAll()
        {
            foreach (var kv in mapMsgs)
            {
                if (kv.Key <= 0)
                {
                    foreach (var kv2 in kv.Value)
                    {
                        Wnd_GameMain.Instance.AddMsg(kv2.Value);
                    }
                }
            }
        }

        public override void Destroy()
        {
            Instance = null;
        }


        /// <summary>
        /// One table row. Type is the slot key, Level is the priority inside a slot and Alone skips
        /// the slot contest in AddMsg. Pop shows the notice in the UI, AutoRemove clears it when
        /// looked at and SpeedSlow calls ChangeSpeed(1) when it is added.
        /// </summary>
        public class MsgDef
        {
            /// <summary>
            /// Where an alert counts for its character (MsgMgr.CheckNpcMsgCount): Kind 0 is a good
            /// (orange) alert, Kind 1 and up a bad (red) one.
            /// </summary>
            public enum Kinds
            {
                Good = 0,
                Bad = 1,
            }

            public int ID;
            public string Title;
            public string Desc;
            public string Type;
            public bool Pop;
            public int Level;
            public int Kind;
            public bool Alone;
            public bool AutoRemove;

            public bool SpeedSlow;
            public MsgDef()
            {
            }
        }

        /// <summary>
        /// A live notice. tid is the owner id or -1, id the definition ID, param the text for the
        /// title format, and tkey the map key the camera moves to when positive.
        /// </summary>
        public class MsgData
        {
            public int tid;
            public int id;
            public string param;
            public float t;
            public int tkey;
            public string Flag;

            public MsgData()
            {
            }

            /// <summary>
            /// With a positive owner, formats Title with the owner's name as {0} and param as {1};
            /// otherwise param is {0}. Passing true appends a newline and the definition's Desc.
            /// </summary>
            public string GetDesc(bool desc = false)
            {
                MsgDef def = MsgMgr.Instance.GetMsgDef(id);
                if (tid > 0)
                {
                    Thing t = ThingMgr.Instance.FindThingByID(tid);
                    return string.Format(def.Title, t.GetName(), param) + (desc ? "\n" + def.Desc : string.Empty);
                }
                else
                {
                    return string.Format(def.Title, param) + (desc ? "\n" + def.Desc : string.Empty);
                }
            }
        }

    }//class
}
