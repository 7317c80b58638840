/*
 * Loads biome definitions from XML and plant groups from tables into static dictionaries shared by
 * every instance. They are rebuilt only on the first Init or when settings are reloaded.
 * GetBiomenDef resolves a biome's inheritance through its Parent chain, ending at BiomeDef._Base,
 * when it is first requested. GetPlantFromGroup looks plants up by group and area and falls back
 * to the current map's biome lists. RandTranslator samples a function into a fixed table of values
 * scaled to 0..1 and draws from it at random.
 */
using System.Collections.Generic;
using UnityEngine;
namespace XiaWorld
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class BiomenMgr : IManagerModule
    {
        public static BiomenMgr Instance = null;
        private static Dictionary<string, BiomeDef> m_mapBiomenDefs = null;   // biomenName->BiomenDef
        private static Dictionary<string, Dictionary<string, List<string>>> m_mapPlantGroup = null; // group->area->plantKeys
        public override bool PreInit
        {
            get
            {
                return true;
            }
        }
        public override string Desc
        {
            get { return TFMgr.Get("自然与环境"); }
        }
        public override void Init()
        {
            Instance = this;
            if(m_mapBiomenDefs == null || GameWatch.Instance.ReloadSettings)
            {
                m_mapBiomenDefs = new Dictionary<string, BiomeDef>();
                KLog.Log(KLogLevel.Dbg, "Load BiomenDef");
                ModsMgr.Instance.LoadXmlDefs<BiomeDefs>("Settings/Biomes", (biomes, flag) =>
                {
                    foreach (BiomeDef def in biomes.Biomes)
                    {
                        // A later definition with a name already seen replaces the earlier one, so
                        // the last loaded definition wins.
                        if (!m_mapBiomenDefs.ContainsKey(def.Name))
                            m_mapBiomenDefs.Add(def.Name, def);
                        else
                            m_mapBiomenDefs[def.Name] = def;
                    }
                });
                KLog.Log(KLogLevel.Dbg, "Load BiomenDef Count:" + m_mapBiomenDefs.Count);
                // Plant groups are rebuilt only inside this block, together with the biome
                // definitions.
                InitPlantGroups();
            }
        }

        private void InitPlantGroups()
        {
            m_mapPlantGroup = new Dictionary<string, Dictionary<string, List<string>>>();
            ModsMgr.Instance.LoadTable("Settings/PlantGroups", (tab, flag, filepath) =>
            {
                // Rows start at 3. Rows missing Group, Area or Name are skipped, and a name
                // already in its area is not added again. A failing row is logged with its file
                // and row number.
                for (int i = 3; i <= tab.Row; i++)
                {
                    try
                    {
                        string group = tab.GetValue<string>(i, "Group");
                        string area = tab.GetValue<string>(i, "Area");
                        string name = tab.GetValue<string>(i, "Name");
                        if (string.IsNullOrEmpty(group) || string.IsNullOrEmpty(area) || string.IsNullOrEmpty(name))
                            continue;
                        Dictionary<string, List<string>> groupLs = null;
                        if(!m_mapPlantGroup.TryGetValue(group, out groupLs))
                        {
                            groupLs = new Dictionary<string, List<string>>();
                            m_mapPlantGroup[group] = groupLs;
                        }
                        List<string> areaLs = null;
                        if(!groupLs.TryGetValue(area, out areaLs))
                        {
                            areaLs = new List<string>();
                            groupLs[area] = areaLs;
                        }
                        if (!areaLs.Contains(name))
                            areaLs.Add(name);
                    }
                    catch (System.Exception ex)
                    {
                        KLog.Err(filepath + "\nROW:" + i + "\n" + ex.ToString());
                    }
                }
            });
        }
        public List<string> GetPlantFromGroup(string Group, string Area)
        {
            List<string> ls = null;
            Dictionary<string, List<string>> dic = null;
            // An empty group falls back to "Normal". When no list exists for the area, "Plant" and
            // "DisciplePlant" fall back to the current map biome's lists and any other area
            // returns null. The stored list itself is returned.
            if (string.IsNullOrEmpty(Group))
                Group = "Normal";
            if (m_mapPlantGroup.TryGetValue(Group, out dic))
            {
                dic.TryGetValue(Area, out ls);
            }
            if(ls==null)
            {
                if (Area == "Plant")
                    return WorldMgr.Instance.curWorld.map.Biomedef.PlantAble;
                else if (Area == "DisciplePlant")
                    return WorldMgr.Instance.curWorld.map.Biomedef.DisciplePlantAble;
            }
            return ls;
        }
        public BiomeDef GetBiomenDef(string name)
        {
            GException.G_Assert(m_mapBiomenDefs.ContainsKey(name), name);
            BiomeDef ret = m_mapBiomenDefs[name];
            // The parent is resolved first through this same method. For a chain A → B → base, B
            // is merged with the base before A is merged with the result.
            if (!ret._Init)
            {
                BiomeDef defParent = BiomeDef._Base;
                if (!string.IsNullOrEmpty(ret.Parent))
                    defParent = GetBiomenDef(ret.Parent);
                ret = GameUlt.InheritClass<BiomeDef>(ret, defParent);
                ret._Init = true;
            }
            return ret;
        }
        public override void Destroy()
        {
            Instance = null;
        }
    }
    class RandTranslator
    {
        const int L = 100;
        /// <summary>
        /// Samples func at 100 evenly spaced points from xMin to xMax inclusive: i = 0 gives xMin
        /// and i = 99 gives xMax.
        /// </summary>
        public float[] ary = new float[100];
        public RandTranslator(System.Func<float, float> func, float xMin, float xMax)
        {
            float getMin = float.MaxValue;
            float getMax = float.MinValue;
            for (int i = 0; i < L; i++)
            {
                float t = Mathf.Lerp(xMin, xMax, i / (float)(L - 1));
                float v = func.Invoke(t);
                ary[i] = v;
                getMin = Mathf.Min(v, getMin);
                getMax = Mathf.Max(v, getMax);
            }
            // A flat function would make the range zero, so every entry is set to 0.5 instead of
            // dividing by it.
            if(getMin == getMax)
            {
                for (int i = 0; i < L; i++)
                {
                    ary[i] = 0.5f;
                }
            }
            else
            {
                // Scales each sample into [0,1]. With samples between 2 and 6, a sample of 4
                // becomes (4 − 2) / 4 = 0.5.
                float getW = getMax - getMin;
                // 整理到 [0,1]
                for (int i = 0; i < L; i++)
                {
                    float v = ary[i];
                    ary[i] = (v - getMin) / getW;
                }
            }
        }

        /// <summary>
        /// Returns the stored value at a random index, so the spread of results follows the shape
        /// of func over its range rather than being uniform.
        /// </summary>
        public float Rand()
        {
            int i = World.RandomRange(0, L);
            return ary[i];
        }
    }
}
