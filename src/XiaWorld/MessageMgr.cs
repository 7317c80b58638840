/*
 * Keeps the game's message log. Message definitions come from the NpcUIEvent table. Each posted
 * message is filed by its attribute's removal type and type key, mirrored in the ordered
 * m_mapLevelMsg list, and later moved into a capped history of removed messages. AddMessage goes
 * through an Add*MoveMessage helper and CheckMessageType, which handles duplicates, and then
 * OnAddMessage may change world speed and refreshes Wnd_MessageBox. Messages leave by timer in
 * Step, by explicit Remove calls, or when every NPC they name raises MessageRemoveEven, and
 * in-fight messages also drive the normal and boss fight music flags. Init must run before any
 * other call, because the nested types read Instance.
 */
using System.Collections.Generic;
using System;
using XiaWorld;
using System.Collections;

namespace XiaWorld
{
    /// <summary>
    /// Exposes the class to Lua scripts through XLua's LuaCallCSharp attribute.
    /// </summary>
    [XLua.LuaCallCSharp]
    public class MessageMgr : IManagerModule
    {
        /// <summary>
        /// How urgent a message is. Tip, Notice and Warning set the auto-expiry timer in
        /// AddAutoMoveMessage, and Notice and Warning decide which NPC tip list a message joins.
        /// Other has no timer case.
        /// </summary>
        public enum Message_ImportanceLevel
        {
            Tip,
            Notice,
            Warning,
            Other,
        }

        /// <summary>
        /// How a message leaves the active lists; values are cast straight from the RemoveType
        /// table column. Remove, at 1000, serves only as the m_mapMsgDatas key for the removed
        /// history, and AddMessage's switch does not handle it.
        /// </summary>
        public enum Message_RemoveType
        {
            Auto, Condition, Lookover, Chain, Remove = 1000,
        }

        /// <summary>
        /// Chooses how CheckMessageType treats a new message when its type list already holds one
        /// with the same attribute; each case is described on that method.
        /// </summary>
        public enum Message_SameType
        {
            SameR_DiffA, Add, Refresh
        }

        /// <summary>
        /// Read by OnAddMessage. None leaves speed alone; Pause, value 1, calls Pause(false) and
        /// then ChangeSpeed(0); each Lv value passes its number minus one to ChangeSpeed.
        /// </summary>
        public enum Message_WorldSpeed
        {
            None, Pause, Lv1, Lv2, Lv3
        }

        public enum Message_LocationType
        {
            None, Happen, Obj, SelectObj
        }

        /// <summary>
        /// One posted message: its attribute ID, the IDs of the things it names, its text
        /// parameters, and its expiry and removal state.
        /// </summary>
        public class MessageData
        {
            /// <summary>
            /// IDs of the things the message names. Their names fill placeholder {0} in SetDesc,
            /// and the lists are compared when looking for duplicates or removals.
            /// </summary>
            public List<int> _ThingID = new List<int>();
            /// <summary>
            /// The part of _ThingID whose NPCs have raised MessageRemoveEven; once its count equals
            /// _ThingID's count, the message is removed.
            /// </summary>
            public List<int> _RemoveThingID = new List<int>();
            public string _Param;
            /// <summary>
            /// Seconds left before an Auto message expires, counted down in CheckAutoRemove.
            /// </summary>
            public float _RemoveTime;

            /// <summary>
            /// Index into the attribute's _ContentBran that supplies the {2} placeholder; -1 means
            /// no branch text.
            /// </summary>
            public int _BranNum = -1;
            public int _TKey;

            /// <summary>
            /// Set when the message moves into the removed history, or when a chain header is
            /// closed; Load uses it to decide which list a saved message goes back into.
            /// </summary>
            public bool _IsRemove;

            /// <summary>
            /// Key into m_mapMsgArtb; 0 is the chain-event header attribute.
            /// </summary>
            public int _AttributID = -1;

            public bool _IsNew = true;
            /// <summary>
            /// World.TolSecond when the message was added or removed; GetTimeDes shows the time
            /// elapsed since then.
            /// </summary>
            public float _Time;
            /// <summary>
            /// Caller-supplied number that RemoveMessageByOther matches against.
            /// </summary>
            public int _Other;

            public bool _IsNewChain = true;

            /// <summary>
            /// Cached rendered text. SetDesc fills it, and AddMessage and AddChainEventMessage
            /// rewrite it on every add.
            /// </summary>
            public string _Desc;

            public bool _OnlyBox;

            public string _Icon;

            /// <summary>
            /// For chain headers, the chain event group ID; Load uses it as the dictionary key when
            /// refiling the header.
            /// </summary>
            public int _ChainEventGroup = 0;

            /// <summary>
            /// Set by AddChainEventMessage from the latest event's attribute, or to Tip when the
            /// event has no attribute.
            /// </summary>
            public Message_ImportanceLevel _Level;

            /// <summary>
            /// Steps appended in order by AddChainEventMessage; OnAddMessage reads the last one to
            /// pick the world speed.
            /// </summary>
            public List<ChainEventData> _ChainEvents = new List<ChainEventData>();


            /// <summary>
            /// Builds _Desc through SetDesc when it is empty. When descMax is set and _Desc plus
            /// descSup exceed _massageDesMaxLenght, it cuts _Desc so the total fits and puts '...'
            /// before descSup. With the limit 9, a 12-character _Desc and an empty descSup keep 9
            /// characters plus '...'. An 8-character _Desc with a 3-character descSup gives a total
            /// of 11, so 2 characters are cut: 6 characters, then '...', then descSup.
            /// </summary>
            public string GetDesc(string descSup = "", bool descMax = true)
            {
                if (string.IsNullOrEmpty(_Desc))
                {
                    SetDesc();
                }

                string desc = _Desc;

                if (descMax)
                {
                    int dsplength = descSup.Length + _Desc.Length;
                    if (dsplength > MessageMgr.Instance._massageDesMaxLenght)
                    {
                        int subLength = dsplength - MessageMgr.Instance._massageDesMaxLenght;
                        desc = string.Format("{0}...{1}", _Desc.Substring(0, _Desc.Length - subLength), descSup);
                    }
                }

                return desc;
            }

            /// <summary>
            /// Fills _Desc from the attribute's _Content pattern. With things, {0} is their names
            /// joined by '、' (things ThingMgr no longer finds are left out), {1} is _Param and {2}
            /// is the branch text. Without things, {0} is _Param and {1} is null. The attribute for
            /// _AttributID must be loaded, because its fields are read directly.
            /// </summary>
            public void SetDesc()
            {
                MessageAttribute data = MessageMgr.Instance.GetMessageAttribute(_AttributID);

                string con = null;
                if (_BranNum >= 0)
                {
                    // A branch index past the end of _ContentBran is logged, and {2} stays null.
                    if (_BranNum >= data._ContentBran.Length)
                        KLog.Err(string.Format(TFMgr.Get("消息属性{0}存在问题"), data._Content));
                    else
                        con = data._ContentBran[_BranNum];
                }
                if (_ThingID.Count > 0)
                {
                    List<string> names = new List<string>();
                    foreach (int id in _ThingID)
                    {
                        Thing t = ThingMgr.Instance.FindThingByID(id);
                        if (t != null)
                            names.Add(t.GetName());
                    }
                    string thingName = string.Join("、", names.ToArray());
                    _Desc = string.Format(data._Content, thingName, _Param, con);
                }
                else
                    _Desc = string.Format(data._Content, _Param, null, con);

            }

            /// <summary>
            /// 直接设置内容
            /// </summary>
            /// <param name="desc"></param>
            public void SetDesc(string desc)
            {
                _Desc = desc;
            }

            /// <summary>
            /// 完整的内容
            /// </summary>
            /// <param name="descSup"></param>
            /// <returns></returns>
            public string GetWholeContext(string descSup = "", bool descMax = true)
            {
                // Uses the same truncation as GetDesc, but on the attribute's _WholeContent. That
                // text is shared by every message with this attribute and uses neither _Param nor
                // things. descSup is appended whether or not the text is cut.
                MessageAttribute data = MessageMgr.Instance.GetMessageAttribute(_AttributID);

                string desc = data._WholeContent + descSup;

                if (descMax)
                {
                    int dsplength = descSup.Length + data._WholeContent.Length;
                    if (dsplength > MessageMgr.Instance._massageDesMaxLenght)
                    {
                        int subLength = dsplength - MessageMgr.Instance._massageDesMaxLenght;
                        desc = string.Format("{0}...{1}", data._WholeContent.Substring(0, data._WholeContent.Length - subLength), descSup);
                    }
                }

                return desc;
            }

            /// <summary>
            /// Formats the time elapsed since _Time with GameDefine.Time2String and puts it into
            /// the localized '[{0}前]' pattern.
            /// </summary>
            public string GetTimeDes()
            {
                string timeStr = GameDefine.Time2String(World.Instance.TolSecond - _Time, true);
                return string.Format(TFMgr.Get("[{0}前]"), timeStr);
            }
            public MessageData CopyValues(bool copyremove = true)
            {
                MessageMgr.MessageData messageData = new MessageData();

                messageData._AttributID = this._AttributID;
                messageData._BranNum = this._BranNum;
                messageData._Desc = this._Desc;
                messageData._IsRemove = this._IsRemove;
                messageData._Other = this._Other;
                messageData._Param = this._Param;
                messageData._RemoveTime = this._RemoveTime;
                messageData._ThingID = new List<int>(_ThingID);
                messageData._TKey = this._TKey;
                // copyremove decides whether the removed-thing IDs are carried over as a list of
                // their own.
                if (copyremove)
                    messageData._RemoveThingID = new List<int>(_RemoveThingID);
                return this;
            }

            /// <summary>
            /// Produces the same text SetDesc would for the given attribute, branch, things and
            /// parameter, without needing a MessageData; AddChainEventMessage uses it to describe a
            /// chain step. Thing IDs are collected and then each is looked up again through
            /// ThingMgr, so things missing there are left out of the names.
            /// </summary>
            public static string GetDesc(int msgid, int branNum, List<Thing> things, string param)
            {
                string desc = string.Empty;
                List<int> thingIDs = new List<int>();
                MessageAttribute atrb = MessageMgr.Instance.GetMessageAttribute(msgid);
                if (things != null)
                {
                    foreach (Thing thing in things)
                    {
                        thingIDs.Add(thing.ID);
                    }
                }
                string con = null;
                if (branNum >= 0)
                {
                    if (branNum >= atrb._ContentBran.Length)
                        KLog.Err(string.Format(TFMgr.Get("消息属性{0}存在问题"), atrb._Content));
                    else
                        con = atrb._ContentBran[branNum];
                }
                if (thingIDs.Count > 0)
                {
                    List<string> names = new List<string>();
                    foreach (int id in thingIDs)
                    {
                        Thing t = ThingMgr.Instance.FindThingByID(id);
                        if (t != null)
                            names.Add(t.GetName());
                    }
                    string thingName = string.Join("、", names.ToArray());
                    desc = string.Format(atrb._Content, thingName, param, con);
                }
                else
                    desc = string.Format(atrb._Content, param, null, con);
                return desc;
            }
        }

        /// <summary>
        /// One step in a chain event: when it happened, its date text, its demand text, and the
        /// group and message IDs it came from.
        /// </summary>
        public class ChainEventData
        {
            public float _Time;
            public string _TimeStr;
            public string _ChainDemandTXT;
            public int _EventGroupID = -1;
            public int _EventID = -1;
        }

        /// <summary>
        /// One row of the message table, shared by every message with that ID.
        /// </summary>
        public class MessageAttribute
        {
            /// <summary>
            /// ID 0 is reserved for the chain header built in InitChianEvent; the table loader
            /// skips rows with ID 0.
            /// </summary>
            public int _ID = -1;
            public string _Content;
            public string _WholeContent;
            public string _TipDesc;
            /// <summary>
            /// Groups attributes. It is the key of the per-type lists in each removal dictionary,
            /// and it falls back to the ID's string when the column is blank, so rows with the same
            /// Type share one list.
            /// </summary>
            public string _Type;
            public int _TypeLevel;
            public Message_ImportanceLevel _ImportanceLevel;
            public bool _IsShowNpcTips;
            /// <summary>
            /// Picks the add helper in AddMessage and the dictionary in m_mapMsgDatas where
            /// messages of this attribute live.
            /// </summary>
            public Message_RemoveType _RemoveType;
            public Message_LocationType _LocationType;
            public Message_WorldSpeed _WorldSpeed;
            public Message_SameType _SameType;
            public bool _IsOpen;
            public string _Icon;

            public string _Desc;

            /// <summary>
            /// Branch texts split from the Content column; empty when Content has no branch
            /// section.
            /// </summary>
            public string[] _ContentBran = new string[0];
        }

        public MessageMgr()
        {

        }

        /// <summary>
        /// Set in Init and cleared in Destroy. The nested MessageData methods and GetMessageInfo
        /// read it, so they need Init to have run.
        /// </summary>
        public static MessageMgr Instance { get; private set; }

        /// <summary>
        /// 地图上有普通的敌对生物
        /// </summary>
        private bool inFightN;

        /// <summary>
        /// Normal-fight flag. Assigning the value it already has does nothing. A change plays the
        /// bgmF track or stops background music, but only when the boss count is not positive, so
        /// boss music is never replaced from here.
        /// </summary>
        public bool InFightN
        {
            get
            {
                return inFightN;
            }

            set
            {
                if (inFightN == value)
                    return;

                inFightN = value;

                if (inFightB > 0)
                    return;

                if (value)
                    GameWatch.Instance.PlayBGM("bgmF");
                else
                    GameWatch.Instance.StopBGM();
            }
        }

        private int inFightB;

        /// <summary>
        /// 世界中是否存在首领级生物
        /// </summary>
        public int InFightB
        {
            get
            {
                return inFightB;
            }
            // Any positive value plays bossF. Zero or less stops music only when inFightN is
            // false. Unlike InFightN, every assignment runs, even when the value is unchanged.
            set
            {
                inFightB = value;

                if (value > 0)
                    GameWatch.Instance.PlayBGM("bossF");
                else
                {
                    if (!inFightN)
                        GameWatch.Instance.StopBGM();
                }
            }
        }

        /// <summary>
        /// 描述长度
        /// </summary>
        public int _massageDesMaxLenght = 9;

        /// <summary>
        /// 消息属性
        /// </summary>
        public Dictionary<int, MessageAttribute> m_mapMsgArtb = new Dictionary<int, MessageAttribute>();

        /// <summary>
        /// 等级消息数据
        /// </summary>
        public List<MessageData> m_mapLevelMsg = new List<MessageData>();

        /// <summary>
        /// 消息数据集合
        /// </summary>
        public Dictionary<Message_RemoveType, Dictionary<string, List<MessageData>>> m_mapMsgDatas = new Dictionary<Message_RemoveType, Dictionary<string, List<MessageData>>>();

        /// <summary>
        /// Each of these maps a _Type key to that type's active messages; Init registers them in
        /// m_mapMsgDatas under their removal type.
        /// </summary>
        private Dictionary<string, List<MessageData>> _AutoMessageDatas = new Dictionary<string, List<MessageData>>();
        private Dictionary<string, List<MessageData>> _ConditionMessageDatas = new Dictionary<string, List<MessageData>>();
        private Dictionary<string, List<MessageData>> _LookoverMessageDatas = new Dictionary<string, List<MessageData>>();
        /// <summary>
        /// Chain lists are keyed by chain event group ID rather than _Type, and each holds one
        /// header message at index 0.
        /// </summary>
        private Dictionary<string, List<MessageData>> _ChainEventMessageDatas = new Dictionary<string, List<MessageData>>();

        /// <summary>
        /// Cap on the removed history. AddRemoveMessage drops the oldest entry once the cap is
        /// reached, and Load stops adding at it.
        /// </summary>
        private int RemoveMessageMaxCount = 50;
        /// <summary>
        /// Removed history, kept as a single list under the key '-1' that Init creates; it is
        /// registered under Remove so that scans of active lists can skip it.
        /// </summary>
        private Dictionary<string, List<MessageData>> _RemoveMessageDatas = new Dictionary<string, List<MessageData>>();

        /// <summary>
        /// NPC消息数据
        /// </summary>
        private Dictionary<int, Dictionary<Message_ImportanceLevel, List<MessageData>>> _NpcMessageHead = new Dictionary<int, Dictionary<Message_ImportanceLevel, List<MessageData>>>();

        /// <summary>
        /// 特殊处理静态数据
        /// </summary>
        private Dictionary<int, List<MessageData>> _SpecialHandleDatas = new Dictionary<int, List<MessageData>>();

        public static bool UseOldMessage = false;



        /// <summary>
        /// Loads the attributes first, so GetMessageAttribute works for any later call. The chain
        /// header attribute 0 is added after the table; the table skips ID 0, so the two do not
        /// clash.
        /// </summary>
        public override void Init()
        {
            Instance = this;

            InitMessageAttribute();
            InitChianEvent();

            m_mapMsgDatas[Message_RemoveType.Auto] = _AutoMessageDatas;
            m_mapMsgDatas[Message_RemoveType.Condition] = _ConditionMessageDatas;
            m_mapMsgDatas[Message_RemoveType.Remove] = _RemoveMessageDatas;
            m_mapMsgDatas[Message_RemoveType.Lookover] = _LookoverMessageDatas;
            m_mapMsgDatas[Message_RemoveType.Chain] = _ChainEventMessageDatas;

            _RemoveMessageDatas["-1"] = new List<MessageData>();
        }

        /// <summary>
        /// Attribute 0 is built in code rather than read from the table. Its removal type is Chain
        /// and its level is Other, and chain headers use it.
        /// </summary>
        private void InitChianEvent()
        {
            MessageAttribute attribute = new MessageAttribute();
            attribute._ID = 0;
            attribute._Type = "0";
            attribute._RemoveType = Message_RemoveType.Chain;
            attribute._ImportanceLevel = Message_ImportanceLevel.Other;
            m_mapMsgArtb[attribute._ID] = attribute;
        }

        #region 基础方式增加信息，删除信息

        /// <summary>
        /// ModsMgr loads the NpcUIEvent table and hands it, with its flag and file path, to
        /// LoadMessageAttributeTable.
        /// </summary>
        private void InitMessageAttribute()
        {
            ModsMgr.Instance.LoadTable("Settings/Ui/NpcUIEvent", new Action<KTabObject, string, string>(LoadMessageAttributeTable), null);
        }

        /// <summary>
        /// Reads rows 3 through tab.Row inclusive. A row with ID 0 is skipped. A row that throws is
        /// logged with its file path and row number and then skipped, so one bad row does not stop
        /// the rest. An ID already in m_mapMsgArtb keeps its first entry.
        /// </summary>
        private void LoadMessageAttributeTable(KTabObject tab, string flag, string filepath)
        {
            for (int i = 3; i <= tab.Row; i++)
            {
                try
                {
                    MessageAttribute atrb = new MessageAttribute();
                    atrb._ID = tab.GetValue<int>(i, "ID", 0);
                    if (atrb._ID == 0)
                        continue;

                    atrb._WholeContent = tab.GetValue<string>(i, "WholeContent", null);
                    atrb._TipDesc = tab.GetValue<string>(i, "TipDesc", null);
                    atrb._Type = tab.GetValue<string>(i, "Type", null);
                    atrb._TypeLevel = tab.GetValue<int>(i, "TypeLevel", 0);
                    if (string.IsNullOrEmpty(atrb._Type))
                        atrb._Type = atrb._ID.ToString();
                    atrb._ImportanceLevel = (Message_ImportanceLevel)tab.GetValue<int>(i, "ImportanceLevel", 0);

                    // Any value of 1 or more turns on NPC tips.
                    atrb._IsShowNpcTips = tab.GetValue<int>(i, "IsShowNpcTips", 0) >= 1;

                    atrb._RemoveType = (Message_RemoveType)tab.GetValue<int>(i, "RemoveType", 0);
                    atrb._WorldSpeed = (Message_WorldSpeed)tab.GetValue<int>(i, "WorldSpeed", 0);

                    atrb._SameType = (Message_SameType)tab.GetValue<int>(i, "SameType", 0);

                    atrb._LocationType = (Message_LocationType)tab.GetValue<int>(i, "LocationType", 0);

                    atrb._Icon = tab.GetValue<string>(i, "Icon", null);

                    atrb._Desc = tab.GetValue<string>(i, "Desc", null);

                    string content = tab.GetValue<string>(i, "Content", null);

                    // Content is cut at '_'. Piece 1 becomes the branch list, further cut at '/',
                    // and its place is taken by the {2} placeholder; the other pieces are joined
                    // unchanged. For pieces A, x/y and B, _Content becomes A{2}B and _ContentBran
                    // holds x and y, so branch 1 renders y.
                    string[] str = DataTools_l.GetStringForSymbols(content, new char[] { '_' });
                    if (str.Length > 1)
                    {
                        atrb._ContentBran = DataTools_l.GetStringForSymbols(str[1], new char[] { '/' });
                    }

                    string store = null;
                    for (int j = 0; j < str.Length; j++)
                    {
                        if (j == 1)
                        {
                            store += "{2}";
                            continue;
                        }
                        store += str[j];
                    }
                    atrb._Content = store;

                    if (!m_mapMsgArtb.ContainsKey(atrb._ID))
                        m_mapMsgArtb[atrb._ID] = atrb;
                }
                catch (Exception e)
                {
                    KLog.Err(filepath + "\nROW:" + i + "\n" + e.ToString());
                }
            }
        }

        /// <summary>
        /// Each step only advances the Auto message timers.
        /// </summary>
        public override void Step(float dt)
        {
            base.Step(dt);

            CheckAutoRemove(dt);
        }

        /// <summary>
        /// Counts every Auto message's _RemoveTime down by dt divided by
        /// UnityEngine.Time.timeScale; with dt 0.2 and timeScale 2 it drops by 0.1. The first
        /// expired message in a list moves to history, and the loop then leaves that list because
        /// RemoveAt shifts the items. The rest of that list waits for the next Step, so at most one
        /// message per type expires per step.
        /// </summary>
        private void CheckAutoRemove(float dt)
        {
            if (_AutoMessageDatas.Count == 0)
                return;

            foreach (KeyValuePair<string, List<MessageData>> keypair in _AutoMessageDatas)
            {
                for (int i = 0; i < keypair.Value.Count; i++)
                {
                    keypair.Value[i]._RemoveTime = keypair.Value[i]._RemoveTime - (dt / UnityEngine.Time.timeScale);
                    if (keypair.Value[i]._RemoveTime <= 0)
                    {
                        MessageData data = keypair.Value[i];
                        keypair.Value.RemoveAt(i);
                        data._Time = World.Instance.TolSecond;
                        AddRemoveMessage(data);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Moves a message into history. If history already holds RemoveMessageMaxCount entries,
        /// the oldest is first dropped from both history and m_mapLevelMsg. The message is taken
        /// off each named NPC's tip list, stamped with the current time, marked removed and moved
        /// to the end of m_mapLevelMsg; Remove then Add keeps it from being listed twice. The
        /// message box is then refreshed. Callers must take the message out of its active list
        /// themselves.
        /// </summary>
        private void AddRemoveMessage(MessageData data)
        {
            if (_RemoveMessageDatas["-1"].Count >= RemoveMessageMaxCount)
            {
                m_mapLevelMsg.Remove(_RemoveMessageDatas["-1"][0]);
                _RemoveMessageDatas["-1"].RemoveAt(0);
            }
            foreach (int id in data._ThingID)
            {
                // The attribute is looked up by indexer, so the ID must exist in m_mapMsgArtb or
                // the lookup throws.
                MessageAttribute atrb = m_mapMsgArtb[data._AttributID];
                if (_NpcMessageHead.ContainsKey(id) && atrb._IsShowNpcTips)
                {
                    List<MessageData> datas;
                    if (_NpcMessageHead[id].TryGetValue(atrb._ImportanceLevel, out datas))
                        datas.Remove(data);
                }
            }

            data._Time = World.Instance.TolSecond;
            data._IsRemove = true;
            m_mapLevelMsg.Remove(data);
            m_mapLevelMsg.Add(data);
            _RemoveMessageDatas["-1"].Add(data);

            Wnd_MessageBox.Instance.UpdateMessage();
        }

        /// <summary>
        /// Adds one step to chain event group chainEventID. The first call for a group creates a
        /// header MessageData with attribute 0 and puts it in the chain lists and m_mapLevelMsg;
        /// later calls reuse that header. Each call appends a ChainEventData, sets the target key,
        /// and replaces the thing IDs only when things is given. It then rewrites the header's
        /// text, icon and level from msgid's attribute, or sets the text from param alone when
        /// msgid is 0 or less. Returns null in teach or build mode.
        /// </summary>
        public MessageData AddChainEventMessage(int chainEventID, int msgid, string demand = null, int targetkey = 0, int other = 0, List<Thing> things = null, string param = null, int brannum = -1)
        {
            if (GameMain.Instance.TeachMode || World.Instance.GameMode == g_emGameMode.Build)
                return null;
            MessageData data = null;
            MessageAttribute atrb = null;
            if (msgid > 0)
                atrb = m_mapMsgArtb[msgid];

            List<MessageData> datas = null;
            if (!_ChainEventMessageDatas.TryGetValue(chainEventID.ToString(), out datas))
            {
                datas = new List<MessageData>();
                _ChainEventMessageDatas[chainEventID.ToString()] = datas;
                data = new MessageData();
                data._AttributID = 0;
                data._ChainEventGroup = chainEventID;
                datas.Add(data);
                m_mapLevelMsg.Add(data);
            }

            ChainEventData chainEvent = new ChainEventData();
            chainEvent._EventGroupID = chainEventID;
            chainEvent._EventID = msgid;
            chainEvent._Time = World.Instance.TolSecond;
            chainEvent._ChainDemandTXT = demand;

            // The date text adds 246 to YearCount, takes the season name from
            // GameDefine.sessontxt, and shows YearDayCount modulo 28 plus one as the day.
            chainEvent._TimeStr = string.Format(TFMgr.Get("天苍{0}年 {1} 第{2}日"),
                World.Instance.YearCount + 246, GameDefine.sessontxt[(int)World.Instance.Weather.GetSeason()], World.Instance.YearDayCount % 28 + 1);

            // From here on, data is the group's header, whether it was just created or found.
            data = datas[0];

            if (things != null)
            {
                data._ThingID.Clear();
                foreach (Thing thing in things)
                {
                    data._ThingID.Add(thing.ID);
                }
            }

            data._TKey = targetkey;

            data._ChainEvents.Add(chainEvent);

            if (data != null)
            {
                data._IsNew = true;
                data._Other = other;
                data._Icon = atrb != null ? atrb._Icon : null;
                data._Level = atrb != null ? atrb._ImportanceLevel : Message_ImportanceLevel.Tip;
                if (atrb != null)
                    data.SetDesc(MessageData.GetDesc(msgid, brannum, things, param));
                else
                    data.SetDesc(param);
                AddSpecialMessage(data);

                OnAddMessage(data);
            }

            return data;
        }

        /// <summary>
        /// Closes a chain. The header is marked removed and moved to the end of m_mapLevelMsg, but
        /// it stays in the chain dictionary and is not added to the removed history, so a later
        /// AddChainEventMessage for the same group appends to it again. Unknown groups are ignored,
        /// as are teach and build modes.
        /// </summary>
        public void RemoveChainEventMessage(int chainEventID)
        {
            if (GameMain.Instance.TeachMode || World.Instance.GameMode == g_emGameMode.Build)
                return;
            Dictionary<string, List<MessageData>> datas = null;
            if (!m_mapMsgDatas.TryGetValue(Message_RemoveType.Chain, out datas))
            {
                return;
            }

            List<MessageData> messages = null;
            if (!datas.TryGetValue(chainEventID.ToString(), out messages))
            {
                return;
            }

            messages[0]._IsRemove = true;

            m_mapLevelMsg.Remove(messages[0]);
            m_mapLevelMsg.Add(messages[0]);

            Wnd_MessageBox.Instance.UpdateMessage();
        }

        /// <summary>
        /// Posts message msgid. The attribute's removal type picks the helper that builds and files
        /// the MessageData. Its icon, other value and text are then set, in-fight messages are
        /// recorded for the music flags, and OnAddMessage adjusts speed and refreshes the box.
        /// Returns null when GameMain or World is missing, in teach or build mode, for Chain or
        /// Remove types, or when the helper fails. msgid must be a loaded attribute, because atrb
        /// is read without a null check.
        /// </summary>
        public MessageData AddMessage(int msgid, List<Thing> things = null, string param = null, int brannum = -1, int targetkey = 0, int other = 0)
        {
            if (GameMain.Instance == null || World.Instance == null)
                return null;
            if (GameMain.Instance.TeachMode || World.Instance.GameMode == g_emGameMode.Build)
                return null;
            MessageData data = null;

            MessageAttribute atrb = GetMessageAttribute(msgid);

            switch (atrb._RemoveType)
            {
                case Message_RemoveType.Auto:
                    data = AddAutoMoveMessage(atrb, things, param, brannum, targetkey);
                    break;
                case Message_RemoveType.Condition:
                    data = AddConditionMoveMessage(atrb, things, param, brannum, targetkey);
                    break;
                case Message_RemoveType.Lookover:
                    data = AddLookOverMoveMessage(atrb, things, param, brannum, targetkey);
                    break;
                default:
                    break;
            }

            // When CheckMessageType kept an earlier duplicate, the returned data sits in no list,
            // but it still gets its text set and still goes through AddSpecialMessage and
            // OnAddMessage.
            if (data != null)
            {
                data._Icon = m_mapMsgArtb[msgid]._Icon;
                data._Other = other;
                data.SetDesc();
                AddSpecialMessage(data);

                OnAddMessage(data);
            }

            return data;
        }

        /// <summary>
        /// 移除
        /// </summary>
        public void RemoveMessage(int msgid, List<Thing> things = null)
        {
            // Works on the list for msgid's removal type and _Type key. That list can hold other
            // attributes that share the same Type, and those are removed too. With things, only
            // messages whose thing IDs DataTools_l.ContrastTwoList reports as matching are
            // removed; without things, the whole list is.
            MessageAttribute atrb = GetMessageAttribute(msgid);
            Dictionary<string, List<MessageData>> datas = null;
            if (!m_mapMsgDatas.TryGetValue(atrb._RemoveType, out datas))
            {
                return;
            }

            List<MessageData> messages = null;
            if (!datas.TryGetValue(atrb._Type, out messages))
            {
                return;
            }

            List<int> removes = new List<int>();
            List<int> thingIDs = new List<int>();
            if (things != null)
            {
                thingIDs.Clear();
                removes.Clear();
                foreach (Thing thing in things)
                {
                    thingIDs.Add(thing.ID);
                }

                // Matches go to history first while their indexes are collected. They are then
                // removed from the highest index down so the lower indexes stay valid; for indexes
                // 1 and 3, index 3 goes first, then 1.
                for (int i = 0; i < messages.Count; i++)
                {
                    if (DataTools_l.ContrastTwoList(messages[i]._ThingID, thingIDs))
                    {
                        messages[i]._Time = World.Instance.TolSecond;
                        AddRemoveMessage(messages[i]);
                        removes.Add(i);
                    }
                }
                for (int k = removes.Count - 1; k >= 0; k--)
                {
                    messages.RemoveAt(removes[k]);
                }
            }
            else
            {
                for (int i = 0; i < messages.Count; i++)
                {
                    messages[i]._Time = World.Instance.TolSecond;
                    AddRemoveMessage(messages[i]);
                }
                messages.Clear();
            }
        }

        public void RemoveMessageByOther(int msgid, int other = 0)
        {
            // Uses the same lookup as RemoveMessage but filters on _Other; other 0 removes every
            // message in the type list. After each RemoveAt, i steps back so the item that moved
            // into slot i is checked.
            MessageAttribute atrb = GetMessageAttribute(msgid);
            Dictionary<string, List<MessageData>> datas = null;
            if (!m_mapMsgDatas.TryGetValue(atrb._RemoveType, out datas))
            {
                return;
            }

            List<MessageData> messages = null;
            if (!datas.TryGetValue(atrb._Type, out messages))
            {
                return;
            }

            if (other != 0)
            {
                List<int> removes = new List<int>();
                for (int i = 0; i < messages.Count; i++)
                {
                    if (messages[i]._Other == other)
                    {
                        messages[i]._Time = World.Instance.TolSecond;
                        AddRemoveMessage(messages[i]);
                        messages.RemoveAt(i);
                        i--;
                    }
                }
            }
            else
            {
                for (int i = 0; i < messages.Count; i++)
                {
                    messages[i]._Time = World.Instance.TolSecond;
                    AddRemoveMessage(messages[i]);
                    messages.RemoveAt(i);
                    i--;
                }
            }
        }

        public void RemoveMessage(MessageData messageData)
        {
            // Removes one known message: it goes to history and is taken out of the list for its
            // attribute's removal type and Type. If that dictionary or list is missing, nothing
            // happens, not even the move to history.
            MessageAttribute atrb = GetMessageAttribute(messageData._AttributID);

            Dictionary<string, List<MessageData>> datas = null;
            if (!m_mapMsgDatas.TryGetValue(atrb._RemoveType, out datas))
            {
                return;
            }

            List<MessageData> messages = null;
            if (!datas.TryGetValue(atrb._Type, out messages))
            {
                return;
            }

            messageData._Time = World.Instance.TolSecond;

            AddRemoveMessage(messageData);
            messages.Remove(messageData);
        }

        /// <summary>
        /// Only messages with the MsgInFight attribute are kept, under their attribute ID, in
        /// _SpecialHandleDatas. Adding one sets InFightN, and CheckThingConditionRemoveSpecial
        /// clears it through DoSpecial once that list is empty.
        /// </summary>
        private void AddSpecialMessage(MessageData message)
        {
            if (message._AttributID == (int)(g_MsgTables.MsgInFight))
            {
                List<MessageData> datas = null;
                if (!_SpecialHandleDatas.TryGetValue(message._AttributID, out datas))
                {
                    datas = new List<MessageData>();
                    _SpecialHandleDatas.Add(message._AttributID, datas);
                }
                InFightN = true;
                datas.Add(message);
            }
        }

        /// <summary>
        /// Takes the world speed from the attribute; for a chain header it uses the attribute of
        /// the latest chain step instead, when that step's ID is not -1. Value 1 calls
        /// Pause(false), and any value of 1 or more calls ChangeSpeed with the value minus one, so
        /// Lv2 (3) gives ChangeSpeed(2). Then stamps _Time and refreshes the message box.
        /// </summary>
        private void OnAddMessage(MessageData messageData)
        {
            MessageAttribute atrb = m_mapMsgArtb[messageData._AttributID];


            int speed = 0;
            if (atrb._RemoveType == Message_RemoveType.Chain)
            {
                if (messageData._ChainEvents[messageData._ChainEvents.Count - 1]._EventID > -1)
                    speed = (int)m_mapMsgArtb[messageData._ChainEvents[messageData._ChainEvents.Count - 1]._EventID]._WorldSpeed;
            }
            else
                speed = (int)atrb._WorldSpeed;


            if (speed == 1)
            {
                MainManager.Instance.Pause(false);
            }

            if (speed >= 1)
            {
                MainManager.Instance.ChangeSpeed(speed - 1);
            }

            messageData._Time = World.Instance.TolSecond;

            Wnd_MessageBox.Instance.UpdateMessage();
        }

        /// <summary>
        /// 获得自动类型过时信息
        /// </summary>
        /// <param name="msgatrb"></param>
        /// <param name="things"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private MessageData AddAutoMoveMessage(MessageAttribute msgatrb, List<Thing> things, string param, int brannum, int targetkey = 0)
        {
            // Builds an Auto message, subscribes CheckThingConditionRemove to each NPC among
            // things, and sets the timer by importance: Tip 5, Notice 10, Warning 15. Other keeps
            // 0, so it expires on the next Step. The message is filed through CheckMessageType.
            // Any exception is logged and null is returned.
            MessageData data = new MessageData();
            try
            {
                data._AttributID = msgatrb._ID;
                if (things != null)
                {
                    foreach (Thing thing in things)
                    {
                        data._ThingID.Add(thing.ID);
                        if (thing is Npc)
                        {
                            (thing as Npc).MessageRemoveEven += CheckThingConditionRemove;
                        }
                    }
                }
                data._Param = param;
                data._BranNum = brannum;
                data._TKey = targetkey;

                switch (msgatrb._ImportanceLevel)
                {
                    case Message_ImportanceLevel.Tip:
                        data._RemoveTime = 5;
                        break;
                    case Message_ImportanceLevel.Notice:
                        data._RemoveTime = 10;
                        break;
                    case Message_ImportanceLevel.Warning:
                        data._RemoveTime = 15;
                        break;
                }

                CheckMessageType(_AutoMessageDatas, data);
            }
            catch (Exception e)
            {
                KLog.Err(string.Format(TFMgr.Get("加载自动过期信息有问题！报错：{0}"), e.Message));
                data = null;
            }

            return data;
        }

        /// <summary>
        /// 获得条件类型过时信息
        /// </summary>
        /// <param name="msgatrb"></param>
        /// <param name="things"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private MessageData AddConditionMoveMessage(MessageAttribute msgatrb, List<Thing> things, string param, int brannum, int targetkey = 0)
        {
            // Works like the Auto helper but sets no timer, so a Condition message leaves only
            // through a Remove call or when all of its NPCs raise MessageRemoveEven.
            MessageData data = new MessageData();
            try
            {
                data._AttributID = msgatrb._ID;
                if (things != null)
                {
                    foreach (Thing thing in things)
                    {
                        data._ThingID.Add(thing.ID);
                        if (thing is Npc)
                        {
                            (thing as Npc).MessageRemoveEven += CheckThingConditionRemove;
                        }
                    }
                }
                data._Param = param;
                data._BranNum = brannum;
                data._TKey = targetkey;


                CheckMessageType(_ConditionMessageDatas, data);
            }
            catch (Exception e)
            {
                KLog.Err(string.Format(TFMgr.Get("加载条件过期信息有问题！报错：{0}"), e.Message));
                data = null;
            }

            return data;
        }

        /// <summary>
        /// 获得查看以后类型过时信息
        /// </summary>
        /// <param name="msgatrb"></param>
        /// <param name="things"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private MessageData AddLookOverMoveMessage(MessageAttribute msgatrb, List<Thing> things, string param, int brannum, int targetkey = 0)
        {
            // Works like the Condition helper but files the message in the Lookover lists.
            MessageData data = new MessageData();
            try
            {
                data._AttributID = msgatrb._ID;
                if (things != null)
                {
                    foreach (Thing thing in things)
                    {
                        data._ThingID.Add(thing.ID);
                        if (thing is Npc)
                        {
                            ((thing as Npc)).MessageRemoveEven += CheckThingConditionRemove;
                        }
                    }
                }
                data._Param = param;
                data._BranNum = brannum;
                data._TKey = targetkey;


                CheckMessageType(_LookoverMessageDatas, data);
            }
            catch (Exception e)
            {
                KLog.Err(string.Format(TFMgr.Get("加载查看移除信息有问题！报错：{0}"), e.Message));
                data = null;
            }

            return data;
        }


        /// <summary>
        /// Runs when an NPC raises MessageRemoveEven. After the in-fight check, it walks every
        /// active list except history and records the thing as gone in each message that names it;
        /// a message whose every thing is recorded is removed. For things 5 and 7, the event for 5
        /// only records 5, and the event for 7 brings both counts to 2 and removes the message.
        /// Removals are collected and carried out after each list is scanned, because RemoveMessage
        /// changes that list.
        /// </summary>
        public void CheckThingConditionRemove(object NpcObject)
        {
            Thing thing = NpcObject as Thing;
            List<MessageData> removes = new List<MessageData>();

            CheckThingConditionRemoveSpecial(NpcObject);

            foreach (KeyValuePair<Message_RemoveType, Dictionary<string, List<MessageData>>> keypair in m_mapMsgDatas)
            {
                if (keypair.Key == Message_RemoveType.Remove)
                    continue;
                foreach (KeyValuePair<string, List<MessageData>> keypair2 in keypair.Value)
                {
                    for (int i = 0; i < keypair2.Value.Count; i++)
                    {
                        if (keypair2.Value[i]._ThingID.Contains(thing.ID) && !keypair2.Value[i]._RemoveThingID.Contains(thing.ID))
                        {
                            keypair2.Value[i]._RemoveThingID.Add(thing.ID);
                        }
                        // The Count > 0 test keeps messages without things from matching on 0
                        // equals 0.
                        if (keypair2.Value[i]._ThingID.Count > 0 && keypair2.Value[i]._ThingID.Count == keypair2.Value[i]._RemoveThingID.Count)
                        {
                            removes.Add(keypair2.Value[i]);
                        }
                    }
                    if (removes.Count != 0)
                    {
                        foreach (MessageData removeMsg in removes)
                        {
                            RemoveMessage(removeMsg);
                        }
                        removes.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Records gone things the same way for the in-fight lists, but a finished message is only
        /// dropped from _SpecialHandleDatas and does not go to history. Whenever a list is empty
        /// after its scan, DoSpecial runs for its key.
        /// </summary>
        public void CheckThingConditionRemoveSpecial(object NpcObject)
        {
            Thing thing = NpcObject as Thing;
            List<MessageData> removes = new List<MessageData>();

            foreach (KeyValuePair<int, List<MessageData>> keypair2 in _SpecialHandleDatas)
            {
                for (int i = 0; i < keypair2.Value.Count; i++)
                {
                    if (keypair2.Value[i]._ThingID.Contains(thing.ID) && !keypair2.Value[i]._RemoveThingID.Contains(thing.ID))
                    {
                        keypair2.Value[i]._RemoveThingID.Add(thing.ID);
                    }
                    if (keypair2.Value[i]._ThingID.Count == keypair2.Value[i]._RemoveThingID.Count)
                    {
                        removes.Add(keypair2.Value[i]);
                    }
                }
                if (removes.Count != 0)
                {
                    foreach (MessageData removeMsg in removes)
                    {
                        keypair2.Value.Remove(removeMsg);
                    }
                }
                if (keypair2.Value.Count == 0)
                    DoSpecial(keypair2.Key);
            }
        }

        /// <summary>
        /// 特殊处理
        /// </summary>
        /// <param name="id"></param>
        private void DoSpecial(int id)
        {
            // Only MsgInFight has special handling: clearing InFightN, which stops normal fight
            // music unless a boss count is active.
            if (id == (int)(g_MsgTables.MsgInFight))
            {
                InFightN = false;
            }
        }

        /// <summary>
        /// 获取NPC显示情况
        /// </summary>
        /// <param name="npc"></param>
        /// <returns></returns>
        public int GetNpcTipsShow(Thing npc)
        {
            // Returns a flag sum: 1 when the NPC has Notice tips, plus 2 when it has Warning tips.
            // So 3 means both, and 0 means neither or no entry. The lists it reads are created
            // together by SetNpcTips.
            int change = 0;

            Dictionary<Message_ImportanceLevel, List<MessageData>> datas = null;

            if (_NpcMessageHead.TryGetValue(npc.ID, out datas))
            {
                if (datas[Message_ImportanceLevel.Notice].Count > 0)
                {
                    change++;
                }
                if (datas[Message_ImportanceLevel.Warning].Count > 0)
                {
                    change += 2;
                }
            }

            return change;
        }

        /// <summary>
        /// 获取NPC显示情况
        /// </summary>
        /// <param name="npc"></param>
        /// <returns></returns>
        public string GetNpcMsgs(Npc npc)
        {
            // Lists the NPC's tip messages one per line with [color] markup: Warning first in red,
            // then Notice in orange, then Tip in white. Each is cut to the length limit by
            // GetDesc.
            Dictionary<Message_ImportanceLevel, List<MessageData>> datas = null;
            string c = string.Empty;

            if (_NpcMessageHead.TryGetValue(npc.ID, out datas))
            {
                if (datas != null)
                {
                    foreach (MessageData data in datas[Message_ImportanceLevel.Warning])
                    {
                        c += string.Format("[color=#FF0000]{0}[/color]\n", data.GetDesc(string.Empty, true));
                    }
                    foreach (MessageData data in datas[Message_ImportanceLevel.Notice])
                    {
                        c += string.Format("[color=#D17300]{0}[/color]\n", data.GetDesc(string.Empty, true));
                    }
                    foreach (MessageData data in datas[Message_ImportanceLevel.Tip])
                    {
                        c += string.Format("[color=#FFFFFF]{0}[/color]\n", data.GetDesc(string.Empty, true));
                    }
                }
            }

            return c;

        }

        /// <summary>
        /// Files a new message in messageDataDic under its attribute's Type, creating the list if
        /// needed, according to the attribute's SameType. SameR_DiffA adds it unless a message with
        /// the same attribute and matching things (ContrastTwoList) is present, in which case that
        /// one is flagged new instead. Add always adds. Refresh adds only if no message with the
        /// same attribute is in the list, and otherwise leaves the list unchanged. Each added
        /// message also joins m_mapLevelMsg and the NPC tips.
        /// </summary>
        private void CheckMessageType(Dictionary<string, List<MessageData>> messageDataDic, MessageData data)
        {
            MessageAttribute atrb = GetMessageAttribute(data._AttributID);
            List<MessageData> datas = null;

            if (!messageDataDic.TryGetValue(atrb._Type, out datas))
            {
                datas = new List<MessageData>();
                messageDataDic[atrb._Type] = datas;
            }

            bool isSame = false;

            switch (atrb._SameType)
            {
                case Message_SameType.SameR_DiffA:
                    for (int i = 0; i < datas.Count; i++)
                    {
                        if (datas[i]._AttributID != data._AttributID)
                            continue;
                        if (DataTools_l.ContrastTwoList(datas[i]._ThingID, data._ThingID))
                        {
                            isSame = true;
                            datas[i]._IsNew = true;
                            break;
                        }
                    }

                    if (!isSame)
                    {
                        datas.Add(data);
                        m_mapLevelMsg.Add(data);
                        data._IsNew = true;
                        SetNpcTips(data);
                    }

                    break;
                case Message_SameType.Add:
                    datas.Add(data);
                    data._IsNew = true;
                    m_mapLevelMsg.Add(data);
                    SetNpcTips(data);
                    break;
                case Message_SameType.Refresh:
                    for (int i = 0; i < datas.Count; i++)
                    {
                        if (datas[i]._AttributID == data._AttributID)
                        {
                            isSame = true;
                            break;
                        }
                    }

                    if (!isSame)
                    {
                        datas.Add(data);
                        m_mapLevelMsg.Add(data);
                        data._IsNew = true;
                        SetNpcTips(data);
                    }

                    break;
            }

        }

        /// <summary>
        /// When the attribute shows NPC tips, creates each named NPC's Notice, Warning and Tip
        /// lists on first use and adds the message to the Notice or Warning list that matches its
        /// level; Tip and Other messages are not added here. Things not found or not Npc are
        /// skipped.
        /// </summary>
        private void SetNpcTips(MessageData data)
        {
            MessageAttribute atrb = m_mapMsgArtb[data._AttributID];
            if (atrb._IsShowNpcTips)
            {
                foreach (int id in data._ThingID)
                {
                    Thing thing = ThingMgr.Instance.FindThingByID(id);
                    if (thing is Npc)
                    {
                        Dictionary<Message_ImportanceLevel, List<MessageData>> datas = null;
                        if (!_NpcMessageHead.TryGetValue(thing.ID, out datas))
                        {
                            datas = new Dictionary<Message_ImportanceLevel, List<MessageData>>();
                            datas[Message_ImportanceLevel.Notice] = new List<MessageData>();
                            datas[Message_ImportanceLevel.Warning] = new List<MessageData>();
                            datas[Message_ImportanceLevel.Tip] = new List<MessageData>();
                            _NpcMessageHead[thing.ID] = datas;
                        }

                        if (atrb._ImportanceLevel == Message_ImportanceLevel.Notice || atrb._ImportanceLevel == Message_ImportanceLevel.Warning)
                            datas[atrb._ImportanceLevel].Add(data);
                    }
                }
            }
        }
        #endregion

        #region 存储读取
        /// <summary>
        /// Clears Instance; the lists are left as they are.
        /// </summary>
        public override void Destroy()
        {
            Instance = null;
        }

        /// <summary>
        /// Stores into data.NMsg every message in m_mapLevelMsg, active and removed, through
        /// CopyValues, together with the in-fight special messages and both fight flags.
        /// </summary>
        public override void Save(XiaWorld.SaveLoad.SL_GAME data)
        {
            data.NMsg = new SaveLoad.SL_NMSGS();
            SaveLoad.SL_NMSGS saveData = data.NMsg;
            saveData.data = new List<MessageData>();
            foreach (MessageData levelMsg in m_mapLevelMsg)
            {
                saveData.data.Add(levelMsg.CopyValues(true));
            }
            saveData.specialHandleDatas = new List<MessageData>();
            foreach (KeyValuePair<int, List<MessageData>> keyPair in _SpecialHandleDatas)
            {
                foreach (MessageData messageData in keyPair.Value)
                {
                    saveData.specialHandleDatas.Add(messageData.CopyValues(true));
                }
            }
            saveData.inFightB = inFightB;
            saveData.inFightN = inFightN;
        }

        /// <summary>
        /// Rebuilds the lists from a save. Removed messages refill history up to
        /// RemoveMessageMaxCount. Active ones are filed under their attribute's removal type and
        /// Type, or for chains under the chain group ID, and appended to m_mapLevelMsg in saved
        /// order. In-fight messages then go through AddSpecialMessage, which sets InFightN, so the
        /// saved inFightN value is not read; InFightB is restored through its setter, so the music
        /// follows. Every saved attribute ID must exist in m_mapMsgArtb. NPC events and tips are
        /// set by ShowAll, not here.
        /// </summary>
        public override IEnumerator Load(SaveLoad.SL_GAME Sdata)
        {
            SaveLoad.SL_NMSGS readData = Sdata.NMsg;
            if (readData == null)
                yield break;
            if (readData.data == null)
                yield break;

            foreach (MessageData data in readData.data)
            {
                MessageAttribute atrb = m_mapMsgArtb[data._AttributID];
                if (data._IsRemove)
                {
                    if (_RemoveMessageDatas["-1"].Count < RemoveMessageMaxCount)
                    {
                        _RemoveMessageDatas["-1"].Add(data);
                        m_mapLevelMsg.Add(data);
                    }
                    continue;
                }
                List<MessageData> datas = null;
                // Indexing m_mapMsgDatas needs the removal type to be one of those Init
                // registered.
                if (!m_mapMsgDatas[atrb._RemoveType].TryGetValue(atrb._Type, out datas))
                {
                    datas = new List<MessageData>();
                    if (atrb._RemoveType != Message_RemoveType.Chain)
                        m_mapMsgDatas[atrb._RemoveType][atrb._Type] = datas;
                    else
                        m_mapMsgDatas[atrb._RemoveType][data._ChainEventGroup.ToString()] = datas;
                }
                datas.Add(data);
                m_mapLevelMsg.Add(data);
            }
            if (readData.specialHandleDatas == null)
                yield break;
            foreach (MessageData data in readData.specialHandleDatas)
            {
                AddSpecialMessage(data.CopyValues(true));
            }
            InFightB = readData.inFightB;
        }

        /// <summary>
        /// Removes some saved messages that no longer apply, only for saves whose LoadVersion is at
        /// or below the thresholds shown. The objects in readData.data are the ones Load filed, so
        /// RemoveMessage finds them in the active lists.
        /// </summary>
        public override void AfterLoad2(SaveLoad.SL_GAME Sdata)
        {
            base.AfterLoad2(Sdata);

            SaveLoad.SL_NMSGS readData = Sdata.NMsg;
            if (readData == null)
                return;
            if (readData.data == null)
                return;

            //移动队这几个重复的都给清了比较好兼容
            foreach (MessageData data in readData.data)
            {
                // A MsgBagMoveError message is removed when its first thing is found and its AtG
                // or IsValid is false; reading _ThingID[0] needs the message to name at least one
                // thing.
                if (data._AttributID == (int)(g_MsgTables.MsgBagMoveError) && GameWatch.Instance.LoadVersion <= 0.94951f)
                {
                    Thing t = ThingMgr.Instance.FindThingByID(data._ThingID[0]);
                    if (t != null)
                    {
                        if (!t.AtG || !t.IsValid)
                        {
                            RemoveMessage(data);
                        }
                    }
                }

                // Messages with attribute IDs from MsgClearCount through MsgGetHelpCount are
                // removed when their first thing is an NPC whose IsDisciple is true.
                if (data._AttributID >= (int)(g_MsgTables.MsgClearCount) && data._AttributID <= (int)(g_MsgTables.MsgGetHelpCount) && GameWatch.Instance.LoadVersion <= 0.9511f)
                {
                    Thing t = ThingMgr.Instance.FindThingByID(data._ThingID[0]);
                    if (t != null && t is Npc && (t as Npc).IsDisciple)
                    {
                        RemoveMessage(data);
                    }
                }
            }
        }

        /// <summary>
        /// After a load, subscribes CheckThingConditionRemove to every NPC named by any message,
        /// rebuilds NPC tips for the messages not yet removed, refreshes the message box and logs a
        /// debug line.
        /// </summary>
        public void ShowAll()
        {
            foreach (MessageData data in m_mapLevelMsg)
            {
                foreach (int id in data._ThingID)
                {
                    Thing thing = ThingMgr.Instance.FindThingByID(id);
                    if (thing is Npc)
                    {
                        (thing as Npc).MessageRemoveEven += CheckThingConditionRemove;
                    }
                }
                if (!data._IsRemove)
                    SetNpcTips(data);
            }
            Wnd_MessageBox.Instance.UpdateMessage();
            KLog.Dbg(TFMgr.Get("加载历史消息"));
        }

        #endregion

        /// <summary>
        /// Gives a null attribute and key for an unknown ID. Otherwise the key is the attribute ID
        /// followed by each thing ID with no separator, so attribute 12 with things 3 and 45 gives
        /// "12345".
        /// </summary>
        public static void GetMessageInfo(MessageData data, out MessageAttribute attribute, out string key)
        {
            if (!Instance.m_mapMsgArtb.TryGetValue(data._AttributID, out attribute))
            {
                attribute = null;
                key = null;
                return;
            }
            attribute = Instance.m_mapMsgArtb[data._AttributID];

            key = data._AttributID.ToString();

            if (data._ThingID != null)
            {
                foreach (int id in data._ThingID)
                {
                    key = key + id.ToString();
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown ID; callers that read fields from the result need an ID that
        /// was loaded.
        /// </summary>
        public MessageAttribute GetMessageAttribute(int id)
        {
            MessageAttribute att = null;
            m_mapMsgArtb.TryGetValue(id, out att);
            return att;
        }
    }
}
