/********************************************************************
	purpose:	NPC的需求系统：
				各个Need都有自己的数值、RealValue、Level。
*********************************************************************/

using System.Collections.Generic;
using UnityEngine;
using XiaWorld;
using XLua;

/************************************************************************/
//npc需求
namespace XiaWorld
{
    /// 类名：NpcNeeds
    /// 描述： NPC的需要,由多个需求构成
    [LuaCallCSharp(GenFlag.No)]
    public class NpcNeeds
    {
        /// <summary>
        /// Needs are keyed by the int value of their g_emNeedType, so each type holds at most one
        /// need. AddNeed replaces an existing entry of the same type.
        /// </summary>
        public Dictionary<int, NeedBase> m_mapNeeds = new Dictionary<int, NeedBase>();
        public NpcNeeds(Npc npc)
        {
            Me = npc;
        }

        public Npc Me { get; private set; }

        /// <summary>
        /// Uses the plain indexer, so asking for a type that was never added throws
        /// KeyNotFoundException, unlike the TryGetValue accessors below.
        /// </summary>
        public NeedBase GetNeed(g_emNeedType t)
        {
            var v = m_mapNeeds[(int)t];
            return v;
        }

        /// <summary>
        /// Saves only the raw Value of each need, not RealValue or Level.
        /// </summary>
        public void GetSaveData(XiaWorld.SaveLoad.SL_Npc data)
        {
            foreach (var item in m_mapNeeds)
            {
                data.Needs.Add((g_emNeedType)item.Key, item.Value.Value);
            }
        }
        /// <summary>
        /// Loaded values go through ChangeValue, so each is capped at the need's upper range. A
        /// saved type with no matching need throws.
        /// </summary>
        public void AfterLoad(XiaWorld.SaveLoad.SL_Npc data)
        {
            if (data.Needs == null)
                return;
            foreach (var item in data.Needs)
            {
                m_mapNeeds[(int)item.Key].ChangeValue(item.Value);
            }
        }

        public void AddNeed(NeedBase need)
        {
            m_mapNeeds[(int)need.NeedType] = need;
        }

        /// <summary>
        /// Adds the delta to the raw Value through ChangeValue and returns the result. Only the
        /// upper bound is applied here: a FoodNeed at 150 plus 20 ends at 160. A missing type
        /// returns 0, and a zero delta returns the current value unchanged.
        /// </summary>
        public float AddNeedValue(g_emNeedType type, float value)
        {
            NeedBase need;
            if (!m_mapNeeds.TryGetValue((int)type, out need))
            {
                return 0f;
            }

            if (value == 0f)
            {
                return need.Value;
            }
            float af = need.Value + value;
            need.ChangeValue(af);
            return need.Value;
        }

        /// <summary>
        /// A missing type reads as 100. Otherwise RealValue is returned, which can differ from
        /// Value, as in MindStateNeed.
        /// </summary>
        public float GetNeedValue(g_emNeedType type)
        {
            NeedBase need;
            if (!m_mapNeeds.TryGetValue((int)type, out need))
            {
                return 100f;
            }
            return need.RealValue;
        }
        public int GetNeedLevel(g_emNeedType type)
        {
            NeedBase need;
            if (!m_mapNeeds.TryGetValue((int)type, out need))
            {
                return 0;
            }
            return need.GetLevel();
        }

        /// <summary>
        /// Advances every registered need by the same dt.
        /// </summary>
        public void Step(float dt)
        {
            foreach (var item in m_mapNeeds)
            {
                item.Value.Step(dt);
            }
        }


    }
}
