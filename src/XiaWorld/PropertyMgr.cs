/*
 * Loads property definitions from mod XML under "Settings/Property" into static maps keyed by name
 * and by the name's hash code. It computes an NPC's property value from the definition's base
 * value, times weights from base stats, body functions, skills, other properties, mood, practice
 * stage and luck, then applies additive and percentage modifiers and clamps the result. GetDef
 * merges a definition with its Parent or PropertyDef._Base the first time it is requested. Init
 * must run before lookups, since it sets Instance and fills the maps. The maps are static and
 * survive Destroy; they are rebuilt only when empty or when GameWatch asks for a settings reload.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// 角色属性管理器
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class PropertyMgr : IManagerModule
    {
        /// <summary>
        /// Static, so definitions loaded once are shared by later PropertyMgr instances.
        /// </summary>
        public static Dictionary<string, PropertyDef> s_mapProperties = null;
        /// <summary>
        /// Keyed by string.GetHashCode of the name; both GetDef overloads read from this map.
        /// </summary>
        static Dictionary<int, PropertyDef> s_mapProperties_Int = null;
        /// <summary>
        /// Names of definitions with GenerateRandom above 0, each listed once, for RandomProperty.
        /// </summary>
        static List<string> lisRandomlist = new List<string>();
        /// <summary>
        /// Reverse map from name hash to name, used by HashCode2PName.
        /// </summary>
        static Dictionary<int, string> s_PropertyHashCode2Name = null;

        public PropertyMgr()
        {
        }

        public static PropertyMgr Instance { get; private set; }

        public Dictionary<string, PropertyDef> m_mapProperties
        {
            get { return s_mapProperties; }
        }

        public override void Init()
        {
            Instance = this;
            // The maps are rebuilt on the first Init or when a settings reload is requested.
            if (s_mapProperties == null || GameWatch.Instance.ReloadSettings)
            {
                s_mapProperties = new Dictionary<string, PropertyDef>();
                lisRandomlist.Clear();
                s_mapProperties.Clear();
                // Called for each loaded definitions set with its mod flag; a later definition
                // with the same name replaces an earlier one, so a mod can override a base
                // property.
                ModsMgr.Instance.LoadXmlDefs<PropertyDefs>("Settings/Property", (races, flag) =>
                {
                    foreach (var item in races.Defs)
                    {
                        item.FromMod = flag;
                        if (s_mapProperties.ContainsKey(item.Name))
                            s_mapProperties[item.Name] = item;
                        else
                            s_mapProperties.Add(item.Name, item);

                        if (item.GenerateRandom > 0 && !lisRandomlist.Contains(item.Name))
                            lisRandomlist.Add(item.Name);
                    }
                });
                // Applies language data to the loaded definitions by name.
                ModsMgr.Instance.DoXmlDefsLanguage<PropertyDef>("Settings/Property", s_mapProperties);
                KLog.Log(KLogLevel.Debug, "Load Properties Count:" + s_mapProperties.Count);
                s_PropertyHashCode2Name = new Dictionary<int, string>();
                s_mapProperties_Int = new Dictionary<int, PropertyDef>();
                Dictionary<int, string> tmp = new Dictionary<int, string>();
                foreach (var kvp in m_mapProperties)
                {
                    // If two names share a hash, the later one wins in both hash maps, and the
                    // clash is logged against the first name, which tmp keeps.
                    var hashCode = kvp.Key.GetHashCode();
                    s_mapProperties_Int[hashCode] = kvp.Value;
                    s_PropertyHashCode2Name[hashCode] = kvp.Key;
                    if (tmp.ContainsKey(hashCode))
                    {
                        Debug.LogErrorFormat("Property HashConflict: {0} {1}", kvp.Key, tmp[hashCode]);
                    }
                    else
                    {
                        tmp[hashCode] = kvp.Key;
                    }
                }
            }
        }
        public override bool PreInit
        {
            get
            {
                return true;
            }
        }
        public string HashCode2PName(int hsCode)
        {
            string n = null;
            // Returns null for an unknown hash.
            s_PropertyHashCode2Name.TryGetValue(hsCode, out n);
            return n;
        }
        /// <summary>
        /// 获取指定的角色属性定义
        /// </summary>
        public PropertyDef GetDef(int name)
        {
            // Asserts the hash is known before indexing the map.
            GException.G_Assert(s_mapProperties_Int.ContainsKey(name));
            PropertyDef data = s_mapProperties_Int[name];
            // A definition not yet marked _Init is merged through GameUlt.InheritClass with its
            // Parent's definition, resolved recursively by this method, or with PropertyDef._Base
            // when it has no Parent.
            if (!data._Init)
            {
                PropertyDef baseData = PropertyDef._Base;
                if (!string.IsNullOrEmpty(data.Parent))
                {
                    baseData = GetDef(data.Parent);
                }
                data = GameUlt.InheritClass(data, baseData);
                data._Init = true;
            }
            return data;
        }

        public override string Desc
        {
            get
            {
                return TFMgr.Get("角色属性数据");
            }
        }

        public PropertyDef GetDef(string name)
        {
            // Hashes the name the same way Init keyed s_mapProperties_Int.
            return GetDef(name.GetHashCode());
        }

        /// <summary>
        /// 获取属性影响文本
        /// </summary>
        public string GetPropertyEffectDesc(string name, Npc npc, bool notitile = false)
        {
            var desc = string.Empty;
            var def = GetDef(name);

            //功能特性
            if (def.Functions != null)
            {
                for (int i = 0; i < def.Functions.Count; i++)
                {
                    // The heading is added once, before the first body function, unless notitile
                    // is set.
                    if (!notitile && desc == string.Empty)
                        desc += TFMgr.Get("\n[color=#9e6404]受以下状态影响:[/color]");

                    var item = def.Functions[i];
                    var value = npc.PropertyMgr.GetBodyFunction(item.Name);
                    // A body function at 0.99 or below is shown in red with a leading minus.
                    if (value <= 0.99f)
                    {
                        desc += string.Format("\n <font color='#FF0000'>-{0}</font>", GameDefine.GetBasePropertyName(item.Name));
                        continue;
                    }
                    desc += string.Format("\n {0}", GameDefine.GetBasePropertyName(item.Name));
                }
            }
            //情绪特性
            if (def.MoodWeight != null)
            {
                var item = def.MoodWeight;
                // The weight is shown as a whole percent; for example 0.25 prints as 25%.
                desc += string.Format(TFMgr.Get("\n情绪影响:\n {0:N0}%"), item.Weight * 100);
            }
            //境界影响
            if (def.PracticeStage != null)
            {
                var item = def.PracticeStage;
                desc += string.Format(TFMgr.Get("\n境界影响:\n {0:N0}%"), item.Weight * 100);
            }

            return desc;
        }

        //赋予属性词条加成描述
        public string GetPropertyAddtionDesc(string name, Npc npc, float addv = 0f, float addp = 0f, float baddv = 0f, float baddp = 0f)
        {
            PropertyDef def = GetDef(name);

            // For "AddP" properties with a non-zero addp, addp itself is formatted with
            // DisplayValue; "+" is prefixed only when it is not negative, since a negative number
            // carries its own minus.
            if (addp != 0 && name.EndsWith("AddP"))
            {
                return string.Format("{2}{1}  {0}", string.IsNullOrEmpty(def.DisplayName) ? def.Name : def.DisplayName, string.Format(def.DisplayValue, addp), addp >= 0 ? "+" : string.Empty);
            }

            // Otherwise, any percentage or base modifier is turned into the absolute change it
            // makes, so the text shows a plain amount.
            if (addp != 0f || baddv != 0f || baddp != 0f)
            {
                float vbs = 0f;
                if (!string.IsNullOrEmpty(def.BaseValueS) && npc != null)
                {
                    vbs = npc.PropertyMgr.GetBaseProperty(def.BaseValueS);
                }
                else
                {
                    vbs = def.BaseValue;
                }

                var propertyExData = npc != null ? npc.PropertyMgr.GetGetPropertyData(name) : null;
                if (propertyExData == null)
                    addv += (vbs + baddv) * (1 + baddp) * addp;
                else
                {
                    // With NPC data, value0 is the current value from the NPC's accumulated
                    // modifiers, and addv becomes the new value minus value0. With vbs 10, no
                    // existing modifiers and addp 0.2, that is 10 × 1.2 − 10 = 2. No weights or
                    // clamp from GetProperty enter this figure.
                    float value0 = ((vbs + propertyExData.basev) * (1 + propertyExData.basep) + propertyExData.addv) * (1 + propertyExData.addp);
                    addv = ((vbs + baddv + propertyExData.basev) * (1 + baddp + propertyExData.basep) + propertyExData.addv + addv) * (1 + propertyExData.addp + addp) - value0;
                }
            }
            return string.Format("{2}{1}  {0}", string.IsNullOrEmpty(def.DisplayName) ? def.Name : def.DisplayName, string.Format(def.DisplayValue, addv), addv >= 0 ? "+" : string.Empty);
        }

        /// <summary>
        /// Returns 0 when there is no NPC or it has no PropertyMgr.
        /// </summary>
        float GetProperty(PropertyDef def, Npc npc, float addv, float addp, float basev, float basep)
        {
            if (npc == null) return 0;

            var propertyMgr = npc.PropertyMgr;
            if (propertyMgr == null) return 0;

            float baseValue = 0f;
            if (!string.IsNullOrEmpty(def.BaseValueS))
            {
                baseValue = propertyMgr.GetBaseProperty(def.BaseValueS);
            }
            else
            {
                baseValue = def.BaseValue;
            }

            //五维影响 0~1 for i
            float totalFiveWeight = 1f;
            if (def.FiveBase != null)
            {
                float weight = 1f;
                for (int i = 0; i < def.FiveBase.Count; ++i)
                {
                    var data = def.FiveBase[i];
                    float value = propertyMgr.BaseData.GetValue(data.Name);
                    weight += data.GetValue((int)value);
                    weight -= data.Weight;
                }
                totalFiveWeight *= weight;
            }

            //功能属性影响 0~1 for i
            if (def.Functions != null)
            {
                float weight = 1f;
                for (int i = 0; i < def.Functions.Count; ++i)
                {
                    var data = def.Functions[i];
                    float value = propertyMgr.GetBodyFunction(data.Name);
                    if (data.Name == g_emNpcBasePropertyType.Pain)
                    {
                        // Pain is divided by the NPC's PainTolerance property before weighting.
                        value /= propertyMgr.GetProperty("PainTolerance", false, false);
                    }
                    // Example: Weight 0.5 and a body function of 0.8 give 1 + 0.4 − 0.5 = 0.9.
                    weight += value * data.Weight;
                    weight -= data.Weight;
                }
                totalFiveWeight *= weight;
            }

            //技能影响 0~1 for i
            if (def.Skills != null)
            {
                float weight = 1f;
                for (int i = 0; i < def.Skills.Count; ++i)
                {
                    var data = def.Skills[i];
                    int lv = propertyMgr.SkillData.GetSkillLevel(data.Name);
                    weight += data.GetValue(lv);
                    weight -= data.Weight;
                }
                totalFiveWeight *= weight;
            }

            //属性影响 0~1 for i
            if (def.Properties != null)
            {
                float weight = 1f;
                for (int i = 0; i < def.Properties.Count; ++i)
                {
                    var data = def.Properties[i];
                    weight += propertyMgr.GetProperty(data.NameHash, false, false) * data.Weight;
                    weight -= data.Weight;
                }
                totalFiveWeight *= weight;
            }

            //属性修正影响 可任意小数 for i
            if (def.ParallelProperties != null)
            {
                for (int i = 0; i < def.ParallelProperties.Count; ++i)
                {
                    var data = def.ParallelProperties[i];
                    // Each parallel property multiplies the total by its value times Weight, so
                    // this factor is not kept in 0–1.
                    totalFiveWeight *= propertyMgr.GetProperty(data.Name, false, false) * data.Weight;
                }
            }

            //情绪影响 0~1
            if (def.MoodWeight != null)
            {
                var data = def.MoodWeight;
                // The mood value is truncated to an int for the curve lookup.
                totalFiveWeight *= data.GetValue((int)npc.PropertyMgr.MoodData.RealMoodValue);
            }

            //境界影响 0~1
            if (def.PracticeStage != null)
            {
                var data = def.PracticeStage;
                totalFiveWeight *= data.GetValue(npc.PropertyMgr.Practice.LogicStage);
            }

            //幸运
            if (def.LuckWeight != 0)
            {
                // Scales the total down by 1 − |LuckWeight|, then adds Luck/10 × LuckWeight. With
                // LuckWeight 0.2, total 1 and Luck 5, the result is 0.8 + 0.1 = 0.9.
                totalFiveWeight *= (1f - Mathf.Abs(def.LuckWeight));
                totalFiveWeight += propertyMgr.BaseData.GetValue(g_emNpcBasePropertyType.Luck) / 10f * def.LuckWeight;
            }

            // Example: baseValue 10, total weight 0.9, AddValue 1, basep 0, basev 0, addp 0.1 and
            // addv 0 give (9 + 1) × 1.1 = 11, then clamped to [MinValue, MaxValue].
            var vlaue = Mathf.Clamp(((baseValue * totalFiveWeight + def.AddValue) * (1 + basep) + basev) * (1 + addp) + addv, def.MinValue, def.MaxValue);
            return vlaue;
        }

        /// <summary>
        /// 获取经过计算的属性数值
        /// </summary>
        public float GetProperty(string name, Npc npc, float addv = 0f, float addp = 0f, float basev = 0f, float basep = 0f)
        {
            var def = GetDef(name);
            return GetProperty(def, npc, addv, addp, basev, basep);
        }

        public float GetProperty(int name, Npc npc, float addv = 0f, float addp = 0f, float basev = 0f, float basep = 0f)
        {
            var def = GetDef(name);
            return GetProperty(def, npc, addv, addp, basev, basep);
        }

        public string RandomProperty(int seed = 0)
        {
            // A non-zero seed uses its own System.Random, so the pick comes from that sequence
            // rather than the world's random source.
            if (seed != 0)
            {
                System.Random r = new System.Random(seed);
                // The loop bound calls World.RandomRange again on each check, so the number of
                // discarded draws varies between calls with the same seed.
                for (int i = 0; i < World.RandomRange(0, 3); i++)
                {
                    r.Next();
                }
                return lisRandomlist[r.Next(0, lisRandomlist.Count)];
            }
            // Seed 0 picks from the world's random source.
            return lisRandomlist[World.RandomRange(0, lisRandomlist.Count)];
        }
        /// <summary>
        /// Debug输出该角色的所有属性的信息
        /// </summary>
        public string GetNpcPropertyDebug(Npc npc)
        {
            var pm = npc.PropertyMgr;
            string str = string.Empty;
            foreach (var item in s_mapProperties)
            {
                // Each value comes from the NPC's own PropertyMgr, one line per loaded definition.
                var v = pm.GetProperty(item.Key, false, false);
                str += string.Format("{0}:{1}\n", item.Key, v);
            }
            return str;
        }

        public override void Destroy()
        {
            // Only Instance is cleared; the static maps stay for the next Init.
            Instance = null;
        }
    }
}
