namespace XiaWorld
{
    using System.Text;
    using Newtonsoft.Json;
    using UnityEngine;

    /// <summary>
    /// A character's base properties, one slot per g_emNpcBasePropertyType: the five attributes
    /// (0 to 4, around 0 to 10) and the health functions (6 to 11). Each slot has a base value
    /// (from the race, reset for the functions on every Init), an addition (backstories,
    /// modifiers, pills; taken off again by adding the negative) and an addition over the floor,
    /// the way NpcSkillData keeps Addv and Addv2. Only members marked [JsonProperty] are saved,
    /// so Init must be called after loading.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class NpcBaseProperty
    {
        [JsonProperty]
        private float[] m_arrBase = new float[(int)g_emNpcBasePropertyType.Count];

        [JsonProperty]
        private float[] m_arrAddion = new float[(int)g_emNpcBasePropertyType.Count];

        [JsonProperty]
        private float[] m_arrAddionOver = new float[(int)g_emNpcBasePropertyType.Count];

        public Npc me { get; private set; }

        public NpcBaseProperty()
        {
        }

        /// <summary>Binds the owner; arrays from an older save with fewer slots are widened.</summary>
        public void Init(Npc npc)
        {
            me = npc;
            m_arrBase = Widen(m_arrBase);
            m_arrAddion = Widen(m_arrAddion);
            m_arrAddionOver = Widen(m_arrAddionOver);
        }

        private static float[] Widen(float[] values)
        {
            int count = (int)g_emNpcBasePropertyType.Count;
            if (values != null && values.Length >= count)
            {
                return values;
            }
            float[] ret = new float[count];
            if (values != null)
            {
                values.CopyTo(ret, 0);
            }
            return ret;
        }

        /// <summary>
        /// Base plus addition, not below 0, plus the addition over. With desc, the parts are
        /// written into it.
        /// </summary>
        public float GetValue(g_emNpcBasePropertyType type, StringBuilder desc = null)
        {
            int i = (int)type;
            if (i < 0 || i >= m_arrBase.Length)
            {
                return 0;
            }
            float value = Mathf.Max(0, m_arrBase[i] + m_arrAddion[i]) + m_arrAddionOver[i];
            if (desc != null)
            {
                desc.AppendFormat(TFMgr.Get("{0}: 基础{1:F1} 加成{2:F1} 额外{3:F1}\n"), GameDefine.GetBasePropertyName(type), m_arrBase[i], m_arrAddion[i], m_arrAddionOver[i]);
            }
            return value;
        }

        public void SetBaseValue(g_emNpcBasePropertyType type, float value)
        {
            int i = (int)type;
            if (i < 0 || i >= m_arrBase.Length)
            {
                return;
            }
            m_arrBase[i] = value;
        }

        /// <summary>Adds v to the addition and over to the part counted past the floor of 0.</summary>
        public void AddAddion(g_emNpcBasePropertyType type, float v, float over = 0)
        {
            int i = (int)type;
            if (i < 0 || i >= m_arrAddion.Length)
            {
                return;
            }
            m_arrAddion[i] += v;
            m_arrAddionOver[i] += over;
        }
    }
}
