using System.Collections.Generic;
using System;
using System.ComponentModel;

namespace XiaWorld
{
    ///心法学习道具
    public class EsotericLearnData
    {
        /// <summary>心法ID</summary>
        public string Id;
        /// <summary>所需经验</summary>
        public int NeedExp;
    }
    
    public class EsotericaTemplateData : EsotericaDef
    {
        /// <summary>心法解释</summary>
        public g_emEsotericaUnitKind Kind;
        public string PName;
        public List<float> Values;
        public bool IsAddv;
        public string[] MidNames;

        /// <summary>
        /// A level past the end of the list reuses the last value. A null list gives 0.
        /// </summary>
        public float GetValue(int level)
        {
            if (Values == null)
                return 0;
            return Values[UnityEngine.Mathf.Min(Values.Count - 1, level)];
        }

        public override bool IsSysEsoterica { get { return false; } }

        static Dictionary<int, string> ValueDesc = new Dictionary<int, string>()
        {
            { 0,TFMgr.Get("少量的")},
            { 1,TFMgr.Get("较多的")},
            { 2,TFMgr.Get("大量的")},
            { 3,TFMgr.Get("巨量的")},        };

        /// <summary>
        /// An explicit ValueDesc takes precedence. Otherwise the level picks a qualitative word,
        /// and levels beyond 3 get an empty string.
        /// </summary>
        private string GetValueDesc(EsotericaData data)
        {
            if (!string.IsNullOrEmpty(data.ValueDesc))
                return data.ValueDesc;
            string tmp = null;
            if (!ValueDesc.TryGetValue(data.LvL, out tmp))
                tmp = string.Empty;

            return tmp;
        } 
        public override string GetEffectDesc(EsotericaData data,Npc npc = null)
        {
            int level = data.LvL;
            float value = data.Value;
            if (Kind == g_emEsotericaUnitKind.Property)
            {
                PropertyDef pd = PropertyMgr.Instance.GetDef(PName);
                return $"{GetValueDesc(data)}{(string.IsNullOrEmpty(Desc) ? pd.DisplayName : Desc)}";
            }
            else if (Kind == g_emEsotericaUnitKind.SkillExp)
            {
                // PName must exactly match an enum member name, or Enum.Parse throws.
                var kind = (g_emNpcSkillType)Enum.Parse(typeof(g_emNpcSkillType), PName);
                return string.Format(TFMgr.Get("{0}{1}经验"), GetValueDesc(data), GameDefine.GetSkillName(kind, true));
            }
            else if (Kind == g_emEsotericaUnitKind.Flag)
            {
                return Desc;
            }
            else if (Kind == g_emEsotericaUnitKind.Dan)
            {
                return string.Format(TFMgr.Get("获得配方：{0}"), Desc);
            }
            else if (Kind == g_emEsotericaUnitKind.Spell)
            {
                return string.Format(TFMgr.Get("习得符咒：{0}"), Desc);
            }
            else if (Kind == g_emEsotericaUnitKind.FiveBase)
            {
                var fpp = (g_emNpcBasePropertyType)Enum.Parse(typeof(g_emNpcBasePropertyType), PName);
                return string.Format(TFMgr.Get("{0:F1}点{1}"), value, GameDefine.GetBasePropertyName(fpp));

            }
            else if (Kind == g_emEsotericaUnitKind.FightSkill)
            {
                return TFMgr.Get("(技能)") + Fight.FightDefine.GetSkillDesc(data.SValue,npc);
            }

            return Desc;

        }


    }

    /// <summary>
    /// 心法实体类
    /// </summary>
    public class EsotericaData
    {
        /// <summary>
        /// 心法名
        /// </summary>
        public string Name;
        /// <summary>
        /// 心法装备ATTExp
        /// </summary>
        public g_emGongStageLevel GLevel = g_emGongStageLevel.Qi;
        /// <summary>
        /// 显示名
        /// </summary>
        public string DisplayName;
        /// <summary>
        /// 数值亲切化
        /// </summary>
        public string ValueDesc;
        /// <summary>
        /// 类型
        /// </summary>
        public g_emEsotericaType Type;
        /// <summary>
        /// 属性
        /// </summary>
        public g_emElementKind Element;
        /// <summary>
        /// 经验
        /// </summary>
        public int Exp;
        /// <summary>
        /// 心法ID
        /// </summary>
        public string TID;
        /// <summary>
        /// 字符串属性
        /// </summary>
        public string SValue;
        /// <summary>
        /// 数值属性
        /// </summary>
        public float Value;
        /// <summary>
        /// 等级
        /// </summary>
        public int LvL;
        /// <summary>
        /// 已领悟
        /// </summary>
        public bool Learned;
        public int Difficulty = 1;
        //每个npc学时间
        public Dictionary<int, float> NpcExp;
        public bool IsSys;
        [Newtonsoft.Json.JsonIgnore()]
        public string Desc
        {
            get
            {
                if (!string.IsNullOrEmpty(TID))
                {
                    var def = EsotericaMgr.Instance.GetEsotericaTemplate(TID);
                    return def.Desc;
                }
                return null;
            }
        }

        public int GetRealDifficulty(g_emElementKind gongElement)
        {
            int oType = 0;
            return _GetRealDifficulty(gongElement, ref oType);
        }
        public int _GetRealDifficulty(g_emElementKind gongElement, ref int t)
        {
            t = 0;
            // This early return already covers the undefined and same-element cases, so within
            // this method t stays 0 for them.
            if (gongElement == g_emElementKind.None ||
                Element == g_emElementKind.None ||
                gongElement == Element)
                return Difficulty;
            int diff = Difficulty;
            if (Element == g_emElementKind.None) //心法无属性
            {
                if (gongElement == g_emElementKind.None)
                    t = 0; //无
                else
                {
                    // Multiplies by 1.5 and truncates toward zero. Example: 5 becomes 7.
                    diff = (int)(Difficulty * 1.5f);
                    t = 3;
                } //归元
            }
            else if (gongElement == g_emElementKind.None || gongElement == Element) //功法无属性,或者是同根同源
            {
                t = 0; //无克制属性
            }
            else
            {
                g_emElementRelation relation1 = GameDefine.CheckElementRelation(gongElement, Element);
                g_emElementRelation relation2 = GameDefine.CheckElementRelation(Element, gongElement);
                if (relation1 == g_emElementRelation.Born || relation2 == g_emElementRelation.Born)
                {
                    t = 1;
                    // A generating relation in either direction makes it easier, rounded to
                    // nearest. Example: 5 gives 4.25, which rounds to 4.
                    diff = (int)(Difficulty * 0.75f + .5f);
                } //相生
                else if (relation1 == g_emElementRelation.Contrary || relation2 == g_emElementRelation.Contrary)
                {
                    t = 2;
                    // An overcoming relation in either direction triples it. Example: 5 becomes
                    // 15.
                    diff = (int)(Difficulty * 3f + .5f);
                } //相克
            }
            return diff;
        }
        public string GetRealDifficultyDesc(g_emElementKind gongElement)
        {
            int oType = 0;
            var diff = _GetRealDifficulty(gongElement, ref oType);
            // t is 0 when the elements have no relation, so only the plain number is shown.
            if(oType ==0)
            {
                return diff.ToString();
            }
            switch (oType)
            {
                case 0:
                    return diff.ToString();
                case 1:
                    return string.Format(TFMgr.Get("{0}→[color=#009900]{1}(相生)[/color]"), Difficulty, diff);
                case 2:
                    return string.Format(TFMgr.Get("{0}→[color=#990000]{1}(相克)[/color]"), Difficulty, diff);
                case 3:
                    return string.Format(TFMgr.Get("{0}→[color=#999900]{1}(归元)[/color]"), Difficulty, diff);
                default:
                    return diff.ToString();
            }
        }
        /// <summary>
        /// Accumulates learning exp per NPC id and returns the new total. The first call creates
        /// the entry with exp.
        /// </summary>
        public float NpcLearnIt(int npcid, float exp)
        {
            if (NpcExp == null)
            {
                NpcExp = new Dictionary<int, float>();
            }
            if (!NpcExp.ContainsKey(npcid))
            {
                NpcExp[npcid] = exp;
            }
            else
            {
                NpcExp[npcid] += exp;
            }
            return NpcExp[npcid];
        }
        public float GetNpcExp(int npcid)
        {
            if (NpcExp == null)
            {
                return 0;
            }
            float tmp = 0f;
            NpcExp.TryGetValue(npcid, out tmp);
            return tmp;
        }
    }
}
