/*
 * Counts, per map cell, how many times each of five element kinds has been placed there, and
 * summarises a cell as a bitmask. Counts are created on the first SetElement. A kind set twice
 * needs two RemoveElement calls before it leaves the mask.
 */
using UnityEngine;
using XiaWorld;

namespace XiaWorld
{
    public class ElementMapData
    {
        /// <summary>
        /// 水火土木金各元素数量
        /// </summary>
        public class FoulsData
        {
            /// <summary>
            /// 5：水火土木金
            /// </summary>
            public int[] Fouls = new int[5];
        }

        /// <summary>
        /// 水火土木金数量
        /// </summary>
        private GridManagerEx<FoulsData> m_cFouls;

        public ElementMapData(int size)
        {
            m_cFouls = new GridManagerEx<FoulsData>();
        }

        private Map map
        {
            get { return World.Instance.map; }
        }

        public void SetElement(int key, g_emElementKind kind)
        {
            FoulsData fd = m_cFouls.GetGridData(key);
            if (fd == null)
            {
                fd = new FoulsData();
                m_cFouls.SetGridData(key, fd);
            }

            // Kind values 1–5 map to slots 0–4.
            fd.Fouls[(int) kind - 1]++;
        }

        public void RemoveElement(int key, g_emElementKind kind)
        {
            FoulsData fd = m_cFouls.GetGridData(key);
            if (fd != null)
            {
                fd.Fouls[(int) kind - 1]--;
            }
        }

        public int GetElement(int key)
        {
            FoulsData fd = m_cFouls.GetGridData(key);
            if (fd == null)
            {
                return 0;
            }

            int re = 0;
            for (int i = 0; i < fd.Fouls.Length; i++)
            {
                if (fd.Fouls[i] > 0)
                {
                    // Slot i sets bit i + 1, that is bit n for kind n, which is what CheckElement
                    // tests. Counts {0,2,0,0,1} give bits 2 and 5, so 36.
                    re |= 1 << (i + 1);
                }
            }

            return re;
        }

        public bool CheckElement(int value, g_emElementKind kind)
        {
            return (value & (1 << (int) kind)) > 0;
        }
    }
}
