/*
 * Keeps an NPC's list of recreation activities and a tiredness value per activity type. Picking an
 * activity favours the least tired type, and tiredness slowly recovers over time. Tiredness is
 * clamped to [-0.2, 0.85], and a type with no entry reads as -0.2. The tiredness map is saved and
 * restored through SL_Npc.Funs.
 */
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    public class NpcFun
    {
        /// <summary>
        /// Countdown to the next decay tick: first after 0.1 s, then every 1 s.
        /// </summary>
        float tt = 0.1f;
        public void GetSaveData(SL_Npc data)
        {
            foreach(var p in m_mapTired)
            {
                data.Funs.Add(p.Key, p.Value);
            }
        }
        public void AfterLoad(SL_Npc data)
        {
            if (data.Funs == null)
                return;
            foreach (var item in data.Funs)
            {
                m_mapTired[item.Key] = item.Value;
                // Keys lists the types that Step decays; loaded entries must join it or they would
                // never recover.
                Keys.Add(item.Key);
            }
        }
        public NpcFun(Npc n)
        {
            npc = n;
        }

        public Npc npc { get; private set; }
        private int sID = 1;
        Dictionary<string, float> m_mapTired = new Dictionary<string, float>();
        List<FunBase> m_lisFuns = new List<FunBase>();
        /// <summary>
        /// Types present in m_mapTired; Step walks this list rather than the dictionary.
        /// </summary>
        List<string> Keys = new List<string>();

        public void AddFun(string name)
        {
            var fun = FunDefine.Instance.CreateFun(name);
            // IDs start at 1 and rise per instance, so GetFunBase can find a fun by ID.
            fun.ID = sID++;
            m_lisFuns.Add(fun);
        }

        public FunBase GetFunBase(int id)
        {
            return m_lisFuns.Find((f) => f.ID == id);
        }

        public float GetTired(string typename)
        {
            float value = -0.2f;
            if (!m_mapTired.TryGetValue(typename, out value))
                value = -0.2f;
            return value;
        }

        public void AddTired(string typename, float value)
        {
            var oldvalue = GetTired(typename);
            // Example: 0.8 + 0.2 = 1.0 is clamped to 0.85.
            oldvalue = Mathf.Clamp(oldvalue + value, -0.2f, 0.85f);
            m_mapTired[typename] = oldvalue;
            if(!Keys.Contains(typename))
                Keys.Add(typename);
        }

        public JobBase GetFun(out FunBase fun, bool nobuilding = false)
        {
            fun = null;
            // Random tie-break values are drawn once before sorting, so every comparison during
            // the sort sees the same order for equally tired funs.
            var tieOrder = new Dictionary<FunBase, float>();
            foreach (var r in m_lisFuns)
                tieOrder[r] = World.RandomRange(0f, 1f);
            m_lisFuns.Sort((FunBase fun1, FunBase fun2) => {
                float ft1 = GetTired(fun1.FunDef.FunType);
                float ft2 = GetTired(fun2.FunDef.FunType);
                if (ft1 == ft2)
                    return tieOrder[fun1].CompareTo(tieOrder[fun2]);
                return ft1.CompareTo(ft2);
            });
            // Tries funs from least to most tired; the first one that yields a job wins and is
            // returned through fun.
            for(int i = 0; i < m_lisFuns.Count; ++i)
            {
                var f = m_lisFuns[i];
                //需要建筑的内容
                if (nobuilding && !string.IsNullOrEmpty(f.FunDef.NeedBuilding))
                    continue;
                var job = f.TryGetJob(npc);
                if(job != null)
                {
                    fun = f;
                    return job;
                }
            }
            return null;
        }

        public void Step(float dt)
        {
            if(tt > 0f)
            {
                tt -= dt;
                if(tt <= 0)
                {
                    // Each tick lowers every tracked type by 0.001, so 0.5 falls to 0.4 after
                    // about 100 seconds, and it never drops below -0.2.
                    tt = 1;
                    foreach(var key in Keys)
                        m_mapTired[key] = Mathf.Clamp(m_mapTired[key] - 0.001f, -0.2f, 0.85f);
                }
            }
        }
    }
}
