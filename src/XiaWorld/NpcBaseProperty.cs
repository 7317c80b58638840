using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// A character's base properties (g_emNpcBasePropertyType): the five bases (perception,
    /// physique, charisma, intelligence, luck) and the body functions (pain, consciousness,
    /// meridians, movement, operation, feeling). Each has a base value and additions (a flat part
    /// and a percent part) from backstories, esoterica and modifiers; a body function is further
    /// limited by the state of the body parts that serve it (NpcBodyData). Saved with the
    /// character.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class NpcBaseProperty
    {
        [JsonProperty]
        Dictionary<int, float> m_mapBase = new Dictionary<int, float>();
        [JsonProperty]
        Dictionary<int, float> m_mapAddV = new Dictionary<int, float>();
        [JsonProperty]
        Dictionary<int, float> m_mapAddP = new Dictionary<int, float>();

        Npc me;

        public void Init(Npc npc)
        {
            me = npc;
        }

        public void SetBaseValue(g_emNpcBasePropertyType type, float value)
        {
            m_mapBase[(int)type] = value;
        }

        /// <summary>Adds v to the flat part and p to the percent part of the property.</summary>
        public void AddAddion(g_emNpcBasePropertyType type, float v, float p = 0f)
        {
            float old;
            m_mapAddV.TryGetValue((int)type, out old);
            m_mapAddV[(int)type] = old + v;
            m_mapAddP.TryGetValue((int)type, out old);
            m_mapAddP[(int)type] = old + p;
        }

        /// <summary>
        /// (base + flat) × (1 + percent); a body function is then taken down by the body's damages
        /// (pain added to). desc, when given, gets the parts of the value.
        /// </summary>
        public float GetValue(g_emNpcBasePropertyType type, StringBuilder desc = null)
        {
            float b, v, p;
            m_mapBase.TryGetValue((int)type, out b);
            m_mapAddV.TryGetValue((int)type, out v);
            m_mapAddP.TryGetValue((int)type, out p);
            float value = (b + v) * (1f + p);
            if (desc != null)
            {
                desc.AppendFormat("{0}: {1:F2} + {2:F2} ({3:P0})\n", type, b, v, p);
            }
            if (type > g_emNpcBasePropertyType._FUNCTIONBEGIN && type < g_emNpcBasePropertyType.Count && me != null && me.PropertyMgr != null && me.PropertyMgr.BodyData != null)
            {
                g_emHealthFunction kind = (g_emHealthFunction)((int)type - (int)g_emNpcBasePropertyType._FUNCTIONBEGIN);
                float body = me.PropertyMgr.BodyData.GetFunction(kind);
                value = kind == g_emHealthFunction.Pain ? value + body : value * body;
                if (desc != null)
                {
                    desc.AppendFormat("{0}: {1:F2}\n", TFMgr.Get("身体"), body);
                }
            }
            return Mathf.Max(0f, value);
        }
    }
}
