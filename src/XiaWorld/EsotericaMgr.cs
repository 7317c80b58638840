/*
 * Manages cultivation manuals of two sorts: fixed system manuals loaded from XML, and random
 * manuals generated from templates read out of a tab-separated table. Templates, the per-type
 * template lists and the system definitions live in static dictionaries shared across instances.
 * m_mapEsoterica holds each concrete manual keyed by its Name and is saved and loaded together
 * with the MID counter. Generation picks a template, rolls level, experience, element and value,
 * builds a display name from localized name tables and registers the result. EsotericaFinish later
 * applies a manual's effect to an NPC. Init must load templates and system definitions before any
 * lookup or generation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using XiaWorld.Fight;


//秘籍管理器
namespace XiaWorld
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class EsotericaMgr : IManagerModule
    {
        //秘籍(模版)类型连接
        static Dictionary<g_emEsotericaType, List<string>> m_mapTemplateTypeLink;
        //系统秘籍
        static Dictionary<string, EsotericaDef> m_mapSysEsoterica;

        /// <summary>
        /// Templates keyed by their table ID with a leading underscore. RandomTemplate draws from
        /// it either directly or through the per-type name lists.
        /// </summary>
        static Dictionary<string, EsotericaTemplateData> m_mapTemplates = null;

        //实例
        public static EsotericaMgr Instance { get; private set; }

        /// <summary>
        /// Concrete manuals by Name. Generated ones use the MID string and system ones use their
        /// definition name.
        /// </summary>
        Dictionary<string, EsotericaData> m_mapEsoterica = new Dictionary<string, EsotericaData>();

        /// <summary>
        /// Counter behind generated names. It is incremented before use, so the first generated
        /// manual is "100001". It is saved and restored so names continue after a load.
        /// </summary>
        int MID = 100000;
        public override bool PreInit { get { return true; } }

        // UI名
        public override string Desc { get { return TFMgr.Get("功法秘籍"); } }

        //初始化
        public override void Init()
        {
            Instance = this;
            InitTemplates();
            InitSystemEsoterica();
        }

        //! 获取模版秘籍
        public EsotericaDef GetEsotericaTemplate(string ID)
        {
            // Lookup order: first a system definition without the fallback, then a template, and
            // finally the Esoterica_SYS_LOST system definition if neither exists.
            EsotericaDef esotericaDef = GetEsotericaDef(ID, false);
            if (esotericaDef == null)
            {
                EsotericaTemplateData esotericaTemplateData = null;
                if (!m_mapTemplates.TryGetValue(ID, out esotericaTemplateData))
                {
                    esotericaDef = GetEsotericaDef("Esoterica_SYS_LOST", true);
                }
                else
                {
                    esotericaDef = esotericaTemplateData;
                }
            }
            return esotericaDef;
        }

        //从配置文件中初始化
        void InitTemplates()
        {
            // Built once per process unless ReloadSettings forces a rebuild, which also resets the
            // per-type lists.
            if (m_mapTemplates == null || GameWatch.Instance.ReloadSettings)
            {
                m_mapTemplates = new Dictionary<string, EsotericaTemplateData>();
                m_mapTemplateTypeLink = new Dictionary<g_emEsotericaType, List<string>>();
                string str = GFileUtil.LocateFile("Settings/Esoterica/EsotericaLables.txt");
                string tAB = GFileUtil.ReadTXT(str.Replace("\\", "/"), trimBLANK: true);
                KTabObject xlsInfo = KTabReader.OpenString(tAB, Encoding.UTF8);
                // Data rows start at row 3, and a row whose ID is empty is skipped.
                for (int i = 3; i <= xlsInfo.Row; i++)
                {
                    try
                    {
                        EsotericaTemplateData esotericaTemplateData = new EsotericaTemplateData();
                        esotericaTemplateData.Name = xlsInfo.GetValue<string>(i, "ID", null);
                        if (string.IsNullOrEmpty(esotericaTemplateData.Name))
                        {
                            continue;
                        }
                        // The stored key is the ID with a leading underscore. This is the TID that
                        // generated manuals carry.
                        esotericaTemplateData.Name = "_" + esotericaTemplateData.Name;
                        esotericaTemplateData.Type = xlsInfo.GetValue(i, "Type", g_emEsotericaType.None);
                        esotericaTemplateData.Kind = xlsInfo.GetValue(i, "Kind", g_emEsotericaUnitKind.None);
                        esotericaTemplateData.PName = xlsInfo.GetValue<string>(i, "Name");
                        // Any positive IsAddV makes EsotericaFinish put the value into the first
                        // amount of ModifierProperty instead of the second.
                        esotericaTemplateData.IsAddv = xlsInfo.GetValue(i, "IsAddV", 0) > 0;
                        esotericaTemplateData.Desc = xlsInfo.GetValue<string>(i, "Desc");
                        esotericaTemplateData.MidNames = xlsInfo.GetValue<string>(i, "MidName").Split(',');
                        esotericaTemplateData.GLevel = xlsInfo.GetValue<g_emGongStageLevel>(i, "GLevel");
                        esotericaTemplateData._Init = true;
                        string text = xlsInfo.GetValue<string>(i, "Value", null);
                        if (!string.IsNullOrEmpty(text))
                        {
                            esotericaTemplateData.Values = new List<float>();
                            // The Value column holds numbers separated by '|', parsed with
                            // invariant culture into Values in column order.
                            string[] array = text.Split('|');
                            string[] array2 = array;
                            foreach (string s in array2)
                            {
                                esotericaTemplateData.Values.Add(float.Parse(s, System.Globalization.CultureInfo.InvariantCulture));
                            }
                        }
                        m_mapTemplates[esotericaTemplateData.Name] = esotericaTemplateData;
                        // The per-type lists record template names for each type; RandomTemplate
                        // picks from them when a type is given.
                        if (!m_mapTemplateTypeLink.ContainsKey(esotericaTemplateData.Type))
                        {
                            m_mapTemplateTypeLink[esotericaTemplateData.Type] = new List<string>();
                        }
                        m_mapTemplateTypeLink[esotericaTemplateData.Type].Add(esotericaTemplateData.Name);
                    }
                    catch (Exception ex)
                    {
                        // A failing row is logged with its row number, and loading goes on with
                        // the next row.
                        KLog.Err(str + "\nROW:" + i + "\n" + ex);
                    }
                }
                // A language table with the same layout, when present, overrides Desc and MidNames
                // of templates already loaded. IDs that are not in the main table are ignored.
                KTabObject kTabObject = ModsMgr.Instance.OpenTableLanguage("Settings/Esoterica/EsotericaLables.txt", Encoding.UTF8);
                if (kTabObject != null)
                {
                    for (int j = 3; j <= kTabObject.Row; j++)
                    {
                        try
                        {
                            string text2 = kTabObject.GetValue<string>(j, "ID", null);
                            if (string.IsNullOrEmpty(text2))
                            {
                                continue;
                            }
                            text2 = "_" + text2;
                            EsotericaTemplateData value = null;
                            if (m_mapTemplates.TryGetValue(text2, out value))
                            {
                                // A missing Desc keeps the current text as the default.
                                value.Desc = kTabObject.GetValue(j, "Desc", value.Desc);
                                string value2 = kTabObject.GetValue<string>(j, "MidName");
                                value.MidNames = value2.Split(',');
                            }
                        }
                        catch (Exception ex2)
                        {
                            KLog.Err(str + "\nROW:" + j + "\n" + ex2);
                        }
                    }
                }
            }
        }

        //初始化系统本身的秘籍
        void InitSystemEsoterica()
        {
            Instance = this;
            if (m_mapSysEsoterica == null || GameWatch.Instance.ReloadSettings)
            {
                KLog.Log(KLogLevel.Normal, "Load EsotericaDef");
                m_mapSysEsoterica = new Dictionary<string, EsotericaDef>();
                // A later mod file overrides an earlier definition with the same Name, and each
                // definition records its source in FromMod. The language pass then localizes the
                // final set.
                ModsMgr.Instance.LoadXmlDefs("Settings/Esoterica", delegate (EsotericaDefs biomes, string flag)
                {
                    foreach (EsotericaDef data in biomes.datas)
                    {
                        data.FromMod = flag;
                        if (!m_mapSysEsoterica.ContainsKey(data.Name))
                        {
                            m_mapSysEsoterica.Add(data.Name, data);
                        }
                        else
                        {
                            m_mapSysEsoterica[data.Name] = data;
                        }
                    }
                }, "*.xml");
                ModsMgr.Instance.DoXmlDefsLanguage("Settings/Esoterica", m_mapSysEsoterica);
                KLog.Log(KLogLevel.Normal, "Load EsotericaDef Count:" + m_mapSysEsoterica.Count);
            }
        }

        //! 获取系统秘籍
        public EsotericaDef GetEsotericaDef(string name, bool protecte = true)
        {
            EsotericaDef value = null;
            if (!m_mapSysEsoterica.TryGetValue(name, out value))
            {
                // With protecte set, an unknown name logs a warning and yields the
                // Esoterica_SYS_LOST definition; without it the result is null.
                if (protecte)
                {
                    KLog.Warn("cant find esotericadef:{0}", name);
                    return GetEsotericaDef("Esoterica_SYS_LOST");
                }
                return null;
            }
            // Definitions are resolved on first lookup. Each inherits from its Parent through a
            // recursive lookup, or from _Base.
            if (value != null && !value._Init)
            {
                EsotericaDef esotericaDef = EsotericaDef._Base;
                if (!string.IsNullOrEmpty(value.Parent))
                {
                    esotericaDef = GetEsotericaDef(value.Parent);
                }
                value = GameUlt.InheritClass(value, esotericaDef);
                value._Init = true;
            }
            return value;
        }

        //! 完成秘籍
        /// <param name="npc"></param>
        /// <param name="id"></param>
        /// <param name="msg"></param>
        /// <param name="check"></param>
        public void EsotericaFinish(Npc npc, string id, bool msg = true, bool check = true)
        {
            // With check set, returns at once if the NPC's practice already lists this id, so
            // nothing is applied twice.
            if (npc.PropertyMgr.Practice != null && check && npc.PropertyMgr.Practice.EsotericaList != null && npc.PropertyMgr.Practice.EsotericaList.Contains(id))
            {
                return;
            }

            // GetEsoterica returns null for an unknown id, so the id must already be registered in
            // m_mapEsoterica.
            EsotericaData esoterica = GetEsoterica(id);
            EsotericaDef def = GetEsotericaTemplate(esoterica.TID);
            if (!def.IsSysEsoterica)
            {
                //学习后将找到数加一
                if (!esoterica.Learned)
                {
                    // The school's found-manual count rises only the first time a template manual
                    // is learned.
                    SchoolMgr.Instance.AddSchoolData(g_emSchoolData.FoundEsoterica, 1);
                }
                esoterica.Learned = true;
                // Experience stored per NPC is cleared once the manual is learned.
                esoterica.NpcExp?.Clear();
            }
            float basePropertyValueCoe = 1f;
            // The manual's element relation to the NPC's gong element scales the numeric effect.
            // Born doubles it, Contrary halves it, and any other relation leaves the factor at 1,
            // so a Value of 10 becomes 20 under Born.
            if (esoterica.Element > g_emElementKind.None)
            {
                g_emElementRelation g_EmElementRelation = GameDefine.CheckElementRelation(esoterica.Element, npc.PropertyMgr.Practice.Gong.ElementKind);
                if (g_EmElementRelation == g_emElementRelation.Born)
                {
                    basePropertyValueCoe = 2f;
                }
                else if (g_EmElementRelation == g_emElementRelation.Contrary)
                {
                    basePropertyValueCoe = 0.5f;
                }
                else if (g_EmElementRelation == g_emElementRelation.Same)
                {
                    basePropertyValueCoe = 1f;
                }
            }

            if (!def.IsSysEsoterica)
            {
                EsotericaTemplateData et = def as EsotericaTemplateData;
                // The template kind decides the effect. Only Property, SkillExp and FiveBase use
                // Value and the element factor.
                switch (et.Kind)
                {
                    case g_emEsotericaUnitKind.Property:
                        // IsAddv decides which of the first two ModifierProperty amounts receives
                        // the value.
                        if (et.IsAddv)
                            npc.PropertyMgr.ModifierProperty(et.PName, esoterica.Value * basePropertyValueCoe, 0f, 0f, 0f);
                        else
                            npc.PropertyMgr.ModifierProperty(et.PName, 0f, esoterica.Value * basePropertyValueCoe, 0f, 0f);
                        break;
                    case g_emEsotericaUnitKind.SkillExp:
                        // Here and for Flag and FiveBase, PName must be an exact enum member name,
                        // since Enum.Parse throws otherwise.
                        g_emNpcSkillType skillType = (g_emNpcSkillType)System.Enum.Parse(typeof(g_emNpcSkillType), et.PName);
                        npc.PropertyMgr.SkillData.AddSkillExp(skillType, esoterica.Value * basePropertyValueCoe);
                        break;
                    case g_emEsotericaUnitKind.Flag:
                        g_emNpcSpecailFlag flag = (g_emNpcSpecailFlag)System.Enum.Parse(typeof(g_emNpcSpecailFlag), et.PName);
                        npc.AddSpecialFlag(flag);
                        break;
                    case g_emEsotericaUnitKind.FiveBase:
                        {
                            g_emNpcBasePropertyType baset = (g_emNpcBasePropertyType)System.Enum.Parse(typeof(g_emNpcBasePropertyType), et.PName);
                            npc.PropertyMgr.BaseData.AddAddion(baset, esoterica.Value * basePropertyValueCoe);
                        }
                        break;
                    case g_emEsotericaUnitKind.FightSkill:
                        // Fight-skill manuals carry the skill definition name in SValue. Dan and
                        // Spell manuals pass the manual's own Name.
                        npc.FightBody.AddSkill(esoterica.SValue, false);
                        break;
                    case g_emEsotericaUnitKind.Dan:
                        npc.PropertyMgr.Practice.LearnDanFormulas(esoterica.Name);
                        break;
                    case g_emEsotericaUnitKind.Spell:
                        npc.PropertyMgr.Practice.LearnSpell(esoterica.Name);
                        break;
                }
            }
            else
            {
                // For system manuals, the item drop needs msg set, a player-owned NPC and a
                // positive MyTreasure. The NPC must also be on the map, male, and have a Genitals
                // body part with integrity above zero.
                if (msg && npc.IsPlayerThing && def.MyTreasure > 0)//送宝贝
                {
                    if (npc != null && npc.AtG)
                    {
                        if (npc.Sex == g_emNpcSex.Male)//只送男人
                        {
                            if (npc.PropertyMgr != null && npc.PropertyMgr.BodyData != null && npc.PropertyMgr.BodyData.GetPart("Genitals") != null && npc.PropertyMgr.BodyData.GetPart("Genitals").Integrity > 0)
                            {
                                ItemThing itemThing = ItemRandomMachine.RandomItem("Item_Baobeier", null, 0, 12);
                                if (itemThing != null)
                                {
                                    itemThing.SetName(npc.GetName() + TFMgr.Get("的宝贝"));
                                    // Integer RandomRange excludes its top, so Rate falls between
                                    // 3 and 9.
                                    itemThing.Rate = World.RandomRange(3, 10);
                                    npc.map.DropItem(itemThing, npc.Key, true);
                                }
                            }
                        }
                    }
                }
                // Each non-null list on the definition is applied in turn: skills, dan formulas,
                // places, secrets, special flags, magics, spells and buildings, followed by the
                // optional modifier.
                if (def.Skills != null)
                {
                    foreach (var item in def.Skills)
                    {
                        npc.FightBody.AddSkill(item, false);
                    }
                }
                if (def.Dans != null)
                {
                    foreach (var item in def.Dans)
                    {
                        npc.PropertyMgr.Practice.LearnDanFormulas(item);
                    }
                }
                if (def.Places != null)
                {
                    foreach (var item in def.Places)
                    {
                        PlacesMgr.Instance.UnLockPlace(item);
                    }
                }
                if (def.Secrets != null)
                {
                    foreach (var item in def.Secrets)
                    {
                        MapStoryMgr.Instance.AddSecret(item, false);
                    }
                }
                if (def.Flags != null)
                {
                    foreach (var item in def.Flags)
                    {
                        npc.AddSpecialFlag(item);
                    }
                }
                if (def.Magics != null)
                {
                    foreach (var item in def.Magics)
                    {
                        npc.PropertyMgr.Practice.AddMagic(item);
                    }
                }
                if (def.Spells != null)
                {
                    foreach (var item in def.Spells)
                    {
                        npc.PropertyMgr.Practice.LearnSpell(item);
                    }
                }
                if (def.Buildings != null)
                {
                    foreach (var item in def.Buildings)
                    {
                        SchoolMgr.Instance.UnLockBuilding(item);
                    }
                }
                if (!string.IsNullOrEmpty(def.Modifier))
                {
                    npc.AddModifier(def.Modifier, 1f);
                }
            }

            //显示获得了什么秘籍
            if (npc.IsPlayerThing && msg)
            {
                // Shown only for player-owned NPCs when msg is set. The text fills in the NPC's
                // name, the manual's name and the definition's effect description.
                Wnd_Message.Show(string.Format(TFMgr.Get("{0}习得[{1}]\n[color=#D06508]{2}[/color]"), npc.GetName(),
                    esoterica.DisplayName, def.GetEffectDesc(esoterica)), 1, null, true, TFMgr.Get("秘籍"));
            }

            //秘籍改变事件
            EventMgr.Instance.EventTrigger(g_emEvent.EsotericaChanged, npc);
            // Both events fire on every call that gets past the early return, whatever msg is.
            // LearnEsoterica also passes the manual's Name.
            EventMgr.Instance.EventTrigger(g_emEvent.LearnEsoterica, npc, esoterica.Name);
        }

        //! npc 能否研究 id 秘籍
        /// <param name="id"></param>
        /// <param name="npc"></param>
        public bool CanLearnEsoterica(string id, Npc npc)
        {
            // Unknown ids cannot be learned. Otherwise the NPC's gong stage must be at least the
            // manual's GLevel.
            EsotericaData esotericaData = GetEsoterica(id);
            if (esotericaData == null)
            {
                return false;
            }
            if (npc.PropertyMgr.Practice.GongStateLevel < esotericaData.GLevel)
            {
                return false;
            }
            return true;
        }

        //! 根据id获取秘籍数据
        public EsotericaData GetEsoterica(string id)
        {
            EsotericaData value = null;
            m_mapEsoterica.TryGetValue(id, out value);
            return value;
        }

        //! 移除秘籍
        public void RemoveEsoterica(string id)
        {
            EsotericaData esoterica = GetEsoterica(id);
            // Only unlearned manuals are removed, and learned ones are left in place. A removed
            // fight-skill manual also drops its generated skill definition.
            if (!esoterica.Learned)
            {
                m_mapEsoterica.Remove(id);
                EsotericaTemplateData t = GetEsotericaTemplate(esoterica.TID) as EsotericaTemplateData;
                if (t.Kind == g_emEsotericaUnitKind.FightSkill)
                {
                    FightMgr.Instance.SkillTemplate.RemoveDef(esoterica.SValue);
                }
            }
        }

        //! 生成一个在高斯正态分布范围内的随机数值
        int RandomNumberInNormalDistribution(float expect, float variance, float min, float max)
        {
            // Draws from the normal distribution, rounds up, and redraws until the result lies in
            // min..max. With expect 6 and variance 2, a draw of 5.3 becomes 6 and is kept, while
            // 13.1 becomes 14 and is redrawn when max is 12.
            int randomNum = Mathf.CeilToInt(World.RandomNumberInNormalDistribution(expect, variance));
            // 此处做范围限制, 数值在min至max之间
            while (randomNum < min || randomNum > max)
            {
                randomNum = Mathf.CeilToInt(World.RandomNumberInNormalDistribution(expect, variance));
            }
            return randomNum;
        }

        //! 保存游戏
        public override void Save(SaveLoad.SL_GAME data)
        {
            // Saves every registered manual, both generated and system, along with MID.
            data.Esoterica = new SaveLoad.SL_ESOTERICAL();
            foreach (var item in m_mapEsoterica)
            {
                data.Esoterica.Data.Add(item.Value);
            }
            data.Esoterica.ID = MID;
        }

        //! 加载游戏
        public override IEnumerator Load(SaveLoad.SL_GAME data)
        {
            if (data.Esoterica != null && data.Esoterica.Data != null)
            {
                foreach (var item in data.Esoterica.Data)
                {
                    // Entries are added by Name to the current map. MID is restored so new names
                    // follow the saved ones.
                    m_mapEsoterica.Add(item.Name, item);
                }
                MID = data.Esoterica.ID;
            }
            return base.Load(data);
        }

        //!加载后
        public override void AfterLoad(SaveLoad.SL_GAME data)
        {
        }

        //! 随机一个秘籍模版
        EsotericaTemplateData RandomTemplate(g_emEsotericaType t = g_emEsotericaType.None)
        {
            // Without a type the pick is uniform over all templates. end lies in 1..Count and the
            // enumerator is advanced that many times, so with 5 templates an end of 3 lands on the
            // third key.
            if (t == g_emEsotericaType.None)
            {
                Dictionary<string, EsotericaTemplateData>.KeyCollection.Enumerator x = m_mapTemplates.Keys.GetEnumerator();
                int end = World.RandomRange(1, m_mapTemplates.Keys.Count + 1);
                for (int i = 0; i < end; ++i)
                {
                    x.MoveNext();
                }

                return m_mapTemplates[x.Current];
            }
            else
            {
                // With a type the pick is uniform over that type's list, so the type must have at
                // least one template.
                List<string> l = m_mapTemplateTypeLink[t];
                return m_mapTemplates[l[World.RandomRange(0, l.Count)]];
            }
        }

        public string[] GetFightSkillMidName(FightSkillDef skilldef)
        {

            // Row index in the SkillMid table. Damage uses row 1 for missiles and row 2 otherwise.
            // Fabao, Skill, Health and Sheild use rows 3, 5, 7 and 9 for radius 0 and the next row
            // up otherwise. Any other kind reads row 0.
            int i = 0;
            if (skilldef.Kind == g_emFightSkillKind.Damage)
            {
                if (skilldef.Shape == g_emSkillShape.Missile)
                    i = 1;
                else i = 2;
            }
            else if (skilldef.Kind == g_emFightSkillKind.Fabao)
            {
                if (skilldef.Radius == 0)
                    i = 3;
                else i = 4;
            }
            else if (skilldef.Kind == g_emFightSkillKind.Skill)
            {
                if (skilldef.Radius == 0)
                    i = 5;
                else i = 6;
            }
            else if (skilldef.Kind == g_emFightSkillKind.Health)
            {
                if (skilldef.Radius == 0)
                    i = 7;
                else i = 8;
            }
            else if (skilldef.Kind == g_emFightSkillKind.Sheild)
            {
                if (skilldef.Radius == 0)
                    i = 9;
                else i = 10;
            }

            // Each name table is opened on first use and kept in these fields for later calls.
            if (SkillMid == null)
                SkillMid = ModsMgr.Instance.OpenTableLanguageOveride("Settings/Display/EsotericaName/SkillMid.txt");
            string[] mid = SkillMid.GetValue<string>(i, 1).Split(',');
            // The first entry is overwritten by the second. Because RandomName picks middle names
            // from index 0 up, it returns the second entry twice as often and never the original
            // first one.
            mid[0] = mid[1];
            return mid;
        }

        KTabObject ElementPrefix;
        KTabObject GongPrefix;
        KTabObject StoryPrefix;
        KTabObject Suffix;
        KTabObject SkillSuffix;
        KTabObject SkillMid;
        public string RandomName(g_emElementKind element, int glevel, g_emEsotericaType type, string[] midnames, g_emEsotericaUnitKind eskind)
        {

            string prefix = string.Empty;

            //前缀
            if (glevel >= 4)
            {
                // Prefixes apply only from gong level 4. A roll of 1, 2 or 3 picks the element,
                // gong or story prefix. Element 0 starts the roll at 2, so it never uses the
                // element table.
                switch (World.RandomRange(element == 0 ? 2 : 1, 4))
                {
                    case 1:
                        if (ElementPrefix == null)
                            ElementPrefix = ModsMgr.Instance.OpenTableLanguageOveride("Settings/Display/EsotericaName/ElementPrefix.txt");
                        string[] names = ElementPrefix.GetValue<string>((int)element, 1).Split(',');
                        // Prefix and suffix lists skip index 0 because RandomRange starts at 1
                        // here.
                        prefix = names[World.RandomRange(1, names.Length)];
                        break;
                    case 2:
                        if (GongPrefix == null)
                            GongPrefix = ModsMgr.Instance.OpenTableLanguageOveride("Settings/Display/EsotericaName/GongPrefix.txt");
                        // The gong prefix row is (glevel + 0.5) / 3, truncated and clamped to
                        // 1..4. Level 4 reads row 1, 7 reads row 2, 10 reads row 3 and 12 reads
                        // row 4.
                        int index = Mathf.Clamp((int)((glevel + 0.5f) / 3.0f), 1, 4);
                        names = GongPrefix.GetValue<string>(index, 1).Split(',');
                        prefix = names[World.RandomRange(1, names.Length)];
                        break;
                    case 3:
                        if (StoryPrefix == null)
                        {
                            StoryPrefix = ModsMgr.Instance.OpenTableLanguageOveride("Settings/Display/EsotericaName/StoryPrefix.txt");
                        }
                        names = StoryPrefix.GetValue<string>(1, 1).Split(',');
                        prefix = names[World.RandomRange(1, names.Length)];
                        // Story prefixes may hold the placeholders [FNAME], [LNAME] and [NAME].
                        // They are filled from a random human name of a random sex.
                        g_emNpcSex sex = (g_emNpcSex)World.RandomRange(1, 3);
                        string fname = NpcMgr.Instance.GetRandomPrefixName("Human", sex);
                        string lname = NpcMgr.Instance.GetRandomSuffixName("Human", sex);
                        prefix = prefix.Replace("[FNAME]", fname);
                        prefix = prefix.Replace("[LNAME]", lname);
                        prefix = prefix.Replace("[NAME]", fname + lname);
                        break;
                }
            }


            //中间部分
            string mid = string.Empty;
            if (midnames != null)
            {
                // The middle part is picked from all entries, index 0 included. When midnames is
                // null the middle part stays empty.
                mid = midnames[World.RandomRange(0, midnames.Length)];
            }

            //后缀
            string suffix = string.Empty;
            // About 80% of names get a suffix. Fight-skill manuals use the skill suffix table.
            if (World.RandomRate(0.8f))
            {
                if (eskind == g_emEsotericaUnitKind.FightSkill)
                {
                    if (SkillSuffix == null)
                        SkillSuffix = ModsMgr.Instance.OpenTableLanguageOveride("Settings/Display/EsotericaName/SkillSuffix.txt");
                    string[] na = SkillSuffix.GetValue<string>(1, 1).Split(',');
                    suffix = na[World.RandomRange(1, na.Length)];
                }
                else
                {
                    if (Suffix == null)
                        Suffix = ModsMgr.Instance.OpenTableLanguageOveride("Settings/Display/EsotericaName/Suffix.txt");
                    //泛用秘籍不带类型后缀Tag
                    if (World.RandomRate(0.3f))
                        type = g_emEsotericaType.None;
                    // The suffix row is the type value plus 1. After the 30% roll forces None, the
                    // row for None is used instead.
                    string[] names = Suffix.GetValue<string>((int)type + 1, 1).Split(',');
                    suffix = names[World.RandomRange(1, names.Length)];
                }
            }

            // Any part may be empty, so a level-3 name that misses the suffix roll is just the
            // middle part.
            return prefix + mid + suffix;
        }

        //! 获取系统秘籍
        public EsotericaData GetSysEsoterica(string name)
        {

            // Returns the registered entry if one exists. Otherwise it builds one from the system
            // definition, marked as system and learned with TID equal to its name, and registers
            // it under that name.
            EsotericaData esoterica = GetEsoterica(name);
            if (esoterica != null)
            {
                return esoterica;
            }
            EsotericaDef def = GetEsotericaDef(name);

            if (def == null)
            {
                GException.G_Assert(false, name);
                return null;
            }

            esoterica = new EsotericaData();
            esoterica.Name = name;
            esoterica.IsSys = true;
            esoterica.Element = def.Element;
            esoterica.Exp = def.Exp;
            esoterica.Difficulty = def.Difficulty;
            esoterica.LvL = def.Level;
            esoterica.GLevel = def.GLevel;
            esoterica.Learned = true;
            esoterica.TID = name;
            esoterica.DisplayName = def.DisplayName;


            m_mapEsoterica[esoterica.Name] = esoterica;

            return esoterica;
        }

        //! 随机一个秘籍
        public EsotericaData RandomEsoterica(int glevel, g_emEsotericaType type = g_emEsotericaType.None)
        {
            EsotericaData esoterica = new EsotericaData();
            esoterica.Name = (++MID).ToString();

            EsotericaTemplateData t = RandomTemplate(type);

            // Element starts as a random value from 1 to 5. Fight-skill manuals replace it with
            // the generated skill's element.
            esoterica.Element = (g_emElementKind)World.RandomRange(1, 6);

            int gLevel = 0;

            // A template with a fixed stage takes its level from that stage. Otherwise the level
            // is sampled around glevel with variance 2, kept within 1..12 and then mapped to a
            // stage.
            if (t.GLevel != g_emGongStageLevel.None)
            {
                esoterica.GLevel = t.GLevel;
                gLevel = GameDefine.RandomGLevelFromGongLevel(esoterica.GLevel);
            }
            else
            {
                gLevel = RandomNumberInNormalDistribution(glevel, 2, 1, 12);
                esoterica.GLevel = GameDefine.GetGongStageLevel(gLevel);
            }

            if (t.Kind == g_emEsotericaUnitKind.FightSkill)
            {
                // Builds a new fight skill at this level, names the manual from the skill's
                // mid-name row, and writes that name back onto the skill definition.
                FightSkillDef skilldef = FightMgr.Instance.SkillTemplate.RandomNewDef(gLevel);
                esoterica.SValue = skilldef.Name;
                esoterica.DisplayName = skilldef.DisplayName;
                esoterica.Element = skilldef.Element;
                esoterica.DisplayName = RandomName(esoterica.Element, gLevel, t.Type, GetFightSkillMidName(skilldef), t.Kind);
                skilldef.DisplayName = esoterica.DisplayName;
            }

            // Experience is 500 times a roll from 5 up to, but not including, 5 * gLevel + 10. At
            // gLevel 3 that is 500 times 5..24, so 2500 to 12000.
            esoterica.Exp = 500 * World.RandomRange(5, 5 * gLevel + 10);
            // Difficulty is gLevel / 3 rounded up and clamped to 1..3. Level 2 gives 1, level 4
            // gives 2, and level 7 or above gives 3.
            esoterica.Difficulty = Mathf.Clamp(Mathf.CeilToInt(gLevel / 3.0f), 1, 3);

            esoterica.TID = t.Name;
            if (t.Kind != g_emEsotericaUnitKind.FightSkill)
            {
                esoterica.DisplayName = RandomName(esoterica.Element, gLevel, t.Type, t.MidNames, t.Kind);
            }

            if (t.Kind == g_emEsotericaUnitKind.Property || t.Kind == g_emEsotericaUnitKind.SkillExp || t.Kind == g_emEsotericaUnitKind.FiveBase)
            {
                // The upper bound of the level roll depends on gLevel: 12 from 1, 15 from 5, 16
                // from 9, and 7 below 1. The roll 0..max is mapped through EsotericaRandomLevel to
                // the level stored in LvL.
                int max = 7;
                if (gLevel >= 9)
                {
                    max = 16;
                }
                else if (gLevel >= 5)
                {
                    max = 15;
                }
                else if (gLevel >= 1)
                {
                    max = 12;
                }
                int rand = GameDefine.GetValueByMap(GameDefine.EsotericaRandomLevel, World.RandomRange(0, max + 1));
                // Value is the template's number for that level, changed at random by between -30%
                // and +30%.
                esoterica.Value = t.GetValue(rand) * (1 + World.RandomRange(-0.3f, 0.3f));
                esoterica.LvL = rand;
            }
            else if (t.Kind == g_emEsotericaUnitKind.FightSkill)
            {
                // Fight-skill manuals carry Value 0, and all other kinds carry 1.
                esoterica.Value = 0;
            }
            else
            {
                esoterica.Value = 1;
            }



            // MID.ToString() equals the Name set above, so the entry is keyed by its own name.
            m_mapEsoterica[MID.ToString()] = esoterica;

            return esoterica;
        }

        /// 随机一个秘籍
        /// <param name="namePrefix">名前缀</param>
        /// <param name="elementKind">五行值</param>
        /// <param name="type">秘籍类型</param>
        /// <param name="valueCoe">属性系数</param>
        /// <param name="difficulty">难度</param>
        /// <param name="gongLevel">功法等级</param>
        public EsotericaData RandomEsoterica(string namePrefix, g_emElementKind elementKind, g_emEsotericaType type = g_emEsotericaType.None, float valueCoe = 2, int difficulty = 1, g_emGongStageLevel gongLevel = g_emGongStageLevel.None, string valueDesc = null)
        {
            string displayName = namePrefix;
            int level = 5;
            int gongStageLevelIndex = 3;
            int exp = 0;
            EsotericaData esoterica = new EsotericaData();
            esoterica.Name = (++MID).ToString();
            EsotericaTemplateData t = RandomTemplate(type);

            // This overload avoids fight-skill templates. It rerolls up to three times from all
            // templates, then takes a Dan-type template if the last pick is still a fight skill.
            for (int i = 3; t.Kind == g_emEsotericaUnitKind.FightSkill && i > 0; --i)
            {
                t = RandomTemplate();
            }
            if (t.Kind == g_emEsotericaUnitKind.FightSkill)
            {
                t = RandomTemplate(g_emEsotericaType.Dan);
            }

            esoterica.Element = elementKind;
            // Element, stage, difficulty and name prefix come from the caller, and experience
            // stays 0.
            esoterica.GLevel = gongLevel;
            esoterica.Exp = exp;
            esoterica.Difficulty = difficulty;
            esoterica.TID = t.Name;
            // The display name is the caller's prefix plus a random middle name from the template.
            esoterica.DisplayName = displayName + t.MidNames[World.RandomRange(0, t.MidNames.Length)];
            esoterica.ValueDesc = valueDesc;

            if (t.Kind == g_emEsotericaUnitKind.Property || t.Kind == g_emEsotericaUnitKind.SkillExp || t.Kind == g_emEsotericaUnitKind.FiveBase)
            {
                // Value is the template's level-3 number times valueCoe, with LvL fixed at 5 and
                // no random spread.
                esoterica.Value = t.GetValue(gongStageLevelIndex) * valueCoe;
                esoterica.LvL = level;
            }
            else
            {
                esoterica.Value = 1;
            }


            m_mapEsoterica[MID.ToString()] = esoterica;
            return esoterica;
        }

        //! Mng销毁
        public override void Destroy()
        {
            // The static tables stay loaded; only the instance reference is cleared.
            Instance = null;
        }
    }

}
