/*
 * Simulates a field of ling over the grid. Each cell's value decays on every update, and a cell
 * with a surplus pours part of it into lower neighbours; things and disciple NPCs on those
 * neighbours draw some off. Source cells are pinned by AddLingSource and ignore AddLing. UpdateLQ
 * processes cells in slices with a cursor that persists between calls, paints each visited cell
 * into MapRender's ling texture, and uploads the texture after each full sweep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LingMapData : SLClassDataAddion<SL_LingData>
    {
        /// <summary>
        /// 灵气2
        /// </summary>
        public class LQData
        {
            /// <summary>
            /// 是否是源头
            /// </summary>
            public bool issource = false;

            /// <summary>
            /// 灵气值
            /// </summary>
            public float Value = 0;

            /// <summary>
            /// The value a source cell was pinned to; a source decays only while its Value is above
            /// this.
            /// </summary>
            public float SValue;
        }

        private Map _map;
        private Map map
        {
            get
            {
                if (_map == null)
                {
                    _map = World.Instance.map;
                }

                return _map;
            }
        }
        
        /// <summary>
        /// AddLing, AddLingSource and the spreading step create cells here on demand.
        /// </summary>
        public GridManagerEx<LQData> m_cLQ;

        /// <summary>
        /// New source ids are ++mid, so they start at 1; mid and m_mapSource are the members opted
        /// into JSON serialization.
        /// </summary>
        [JsonProperty] private int mid;
        [JsonProperty] private Dictionary<int, List<int>> m_mapSource = new Dictionary<int, List<int>>();

        /// <summary>
        /// Ids of NPCs that already absorbed during the current sweep, so each disciple draws at
        /// most once per sweep.
        /// </summary>
        private List<int> m_lisNpcGetLing = new List<int>();

        /// <summary>
        /// Set after the first complete sweep. From then on only lit cells are repainted, and in
        /// teach mode updates stop.
        /// </summary>
        private bool fristShow = false;
        /// <summary>
        /// Index of the last processed cell; -1 means the next call starts a sweep at cell 0.
        /// </summary>
        private int curPoint = -1;
        private float m_fUpdateTime = 0;
        private float m_fLastUpdateTime = 0.2f;


        private int lingLoop = 0;

        private int scale = 1;

        public LingMapData()
        {
        }

        /// <summary>
        /// Replaces the grid with an empty one; LoadSaveData relies on this to discard old cells.
        /// </summary>
        public void Init(int w, int h)
        {
            m_cLQ = new GridManagerEx<LQData>();
        }

        public List<int> GetAllLing()
        {
            return m_cLQ.GetExistDataKeys();
        }

        public void Step(float dt)
        {
        }

        public float GetLing(int key)
        {
            LQData lq = m_cLQ.GetGridData(key);
            if (lq == null)
            {
                return 0;
            }

            return lq.Value;
        }
        
        /// <summary>
        /// Only clears the source flag on the group's cells, so their values start decaying; the
        /// group stays in m_mapSource. An unknown id throws KeyNotFoundException.
        /// </summary>
        public void RemoveLingSource(int id)
        {
            List<int> list = m_mapSource[id];
            for (int i = 0; i < list.Count; i++)
            {
                int key = list[i];
                LQData lq = m_cLQ.GetGridData(key);
                lq.issource = false;
            }
        }

        public void AddLing(int key, float v)
        {
            LQData lq = m_cLQ.GetGridData(key);
            if (lq == null)
            {
                lq = new LQData();
                m_cLQ.SetGridData(key, lq);
            }

            if (!lq.issource)
            {
                lq.Value += v;
            }
        }


        public int AddLingSource(List<int> keys, float value)
        {
            m_mapSource[++mid] = keys;
            for (int i = 0; i < keys.Count; i++)
            {
                int key = keys[i];
                GridMgr.Inst.Key2P(key, out int x, out int z);
                x /= scale;
                z /= scale;
                key = GridMgr.Inst.P2Key(x, z, false);
                LQData data = m_cLQ.GetGridData(key);
                if (data == null)
                {
                    data = new LQData();
                    m_cLQ.SetGridData(key, data);
                }

                data.Value = value;
                data.SValue = value;
                data.issource = true;
            }

            return mid;
        }
        
        /// <summary>
        /// With GridCount 10000 and Count 100, calls 1–100 cover cells 0–9999 and call 101 wraps at
        /// once. On wrapping it stores the summed dt as the last sweep time, resets the cursor,
        /// bumps lingLoop, clears the NPC list and uploads the texture.
        /// </summary>
        public void UpdateLQ(float dt, int Count = 100, bool justdraw = false)
        {
            if (GameMain.Instance.TeachMode && fristShow)
                return;
            m_fUpdateTime += dt;

            for (int i = 0; i < Count; i++)
            {
                ++curPoint;

                if (curPoint >= GridMgr.Inst.GridCount)
                {
                    m_fLastUpdateTime = m_fUpdateTime;
                    m_fUpdateTime = 0;
                    curPoint = -1;
                    lingLoop++;
                    break;
                }

                UpdateLingUnit(curPoint, false, 1f, justdraw);
            }

            if (curPoint == -1)
            {
                m_lisNpcGetLing.Clear();
                fristShow = true;
                MapRender.Instance.GetLingTex().Apply();
            }
        }

        /// <summary>
        /// Copies the keys first, because updating a cell can create neighbour cells and change the
        /// collection. With justmake, ling spreads without absorption and nothing is painted.
        /// </summary>
        public void UpdateAll(bool justmake, float scale = 1f)
        {
            var keys = m_cLQ.GetExistDataKeys();
            int[] keyList = new int[keys.Count];
            keys.CopyTo(keyList);
            foreach (var i in keyList)
            {
                UpdateLingUnit(i, justmake);
            }
        }

        /// <summary>
        /// Decays the cell, spreads to its neighbours, then paints it. justdraw skips the first two
        /// steps; justmake skips absorption and painting.
        /// </summary>
        private void UpdateLingUnit(int dkey, bool justmake = false, float scale = 1f, bool justdraw = false)
        {
            LQData data = m_cLQ.GetGridData(dkey);
            if (data == null)
            {
                return;
            }

            if (!justdraw)
            {
                if (!data.issource || data.SValue < data.Value)
                {
                    // Below 2500 the loss is the larger of 0.1 and 1%: 100 becomes 99, 5 becomes
                    // 4.9.
                    if (data.Value < 2500) // 危险值
                    {
                        data.Value = Mathf.Min(data.Value - 0.1f, data.Value * 0.99f);
                    }
                    else
                    {
                        // At 2500 the factor is 0.99, giving 2475, which matches the lower branch.
                        // At 5000 it is 0.99 × 2^-0.8239 ≈ 0.559, giving about 2796.
                        float x = data.Value / 2500;
                        float y = -0.82390875f;
                        float z = 0.99f * Mathf.Pow(x, y);
                        data.Value = z * data.Value;
                    }

                    if (data.Value < 0) data.Value = 0;
                }

                // The surplus is the value minus any positive LingAddion effect, with the
                // creation-time ramp applied.
                float maxValue = data.Value - Mathf.Max(0, map.Effect.GetEffect(dkey, g_emMapEffectKind.LingAddion,
                    0, true));

                // Returning here also skips the painting below, so the cell keeps its old pixel.
                if (maxValue < 1)
                {
                    return;
                }

                List<int> list = GridMgr.Inst.GetNeighbor(dkey);
                for (int i = 0; i < list.Count; i++)
                {
                    int lkey = list[i];
                    LQData ld = m_cLQ.GetGridData(lkey);
                    if (ld == null)
                    {
                        ld = new LQData();
                        m_cLQ.SetGridData(lkey, ld);
                    }

                    float ldv = ld.Value - map.Effect.GetEffect(lkey, g_emMapEffectKind.LingAddion, 0, true);
                    if (ldv < maxValue)
                    {
                        float lmv = 0;
                        float cmv = maxValue - ldv;

                        // Flow for a gap cmv: 20 gives about 15.4, 10 gives 6.25, 2 gives 2^0 / 5
                        // = 0.2, 1 gives 0.2, and below 0.4 there is no flow.
                        if (cmv >= 15.6f)
                        {
                            lmv = cmv / 1.3f;
                        }
                        else if (cmv >= 2.4f)
                        {
                            lmv = cmv / 1.6f;
                        }
                        else if (cmv >= 1.8f)
                        {
                            lmv = Mathf.Pow(2, cmv * 5 - 10) / 5;
                        }
                        else if (cmv >= 0.4f)
                        {
                            lmv = 0.2f;
                        }
                        else
                        {
                            lmv = 0;
                        }

                        lmv *= scale;

                        // temp sums the attenuation that cuts the inflow, and absord sums what
                        // absorbers take out; both stay zero in justmake mode.
                        float temp = 0f;
                        float absord = 0f;
                        if (!justmake)
                        {
                            
                            float lldv = ld.Value;
                            List<Thing> tlist = map.Things.GetThingsAtGrid(lkey);
                            if (tlist != null)
                            {
                                foreach (var t in tlist)
                                {
                                    if (t == null || t.def == null || !t.AtG || t.Attenuation <= 0 || t.Absorption <= 0 || t.Accommodate <= 0) continue;
                                    if (!t.IsValid || !t.CheckWorkingAfterPutdown()) continue;
                                    temp += t.Attenuation;

                                    if (lldv > 0)
                                    {
                                        // Example: lldv 100, LingV / Accommodate 50, TempRate 0,
                                        // Absorption 1 gives min(100, 50 × 0.004) = 0.2. Each
                                        // absorber lowers lldv for the next.
                                        float tvv = Mathf.Min(lldv,
                                            Mathf.Max(lldv - t.LingV / t.Accommodate, t.TempRate) * t.Absorption *
                                            0.004f);

                                        lldv -= tvv;
                                        absord += tvv;
                                        t.AddLing(tvv);
                                        t.RecordAddLingByLingMap(tvv, lingLoop);
                                    }

                                    // A second share is based on the flow itself and is not
                                    // subtracted from the cell.
                                    float pvv = lmv * t.Attenuation * t.Absorption * 0.01f;
                                    t.AddLing(pvv);
                                    t.RecordAddLingByLingMap(pvv, lingLoop);
                                }
                            }

                            List<Npc> npcList = map.Things.GetNpcByKey(lkey);
                            if (npcList != null)
                            {
                                foreach (var npc in npcList)
                                {
                                    if (!npc.IsAbsorbLing || lldv <= 0f ||
                                        npc.Rank != g_emNpcRank.Disciple || npc.IsDeath ||
                                        npc.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_NOLING) ||
                                        m_lisNpcGetLing.Contains(npc.ID))
                                        continue;
                                    m_lisNpcGetLing.Add(npc.ID);
                                    // Lerp clamps its factor, so an element power of -2 or less
                                    // gives 1, 0 gives 2, and 2 or more gives 3.
                                    float elementPower = Mathf.Lerp(1f, 3f,
                                        npc.map.GetElementPower(npc.Key,
                                            npc.PropertyMgr.Practice.Gong.ElementKind) / 4 + 0.5f);
                                    // Example: lldv 100, elementPower 2, LingAbsorbSpeed 1 takes
                                    // 100 × 2 / 40 × 4 = 20 from the cell; the NPC gets 20 / 16
                                    // plus 0.02% of its MaxLing.
                                    float lsm = Mathf.Max(lldv * elementPower / 40f, 0f);
                                    lsm *= npc.GetProperty("LingAbsorbSpeed");
                                    lsm *= 4;
                                    if (lsm < 0f)
                                    {
                                        continue;
                                    }

                                    lldv -= lsm;
                                    absord += lsm;
                                    npc.DynamicAddLing(lsm / (16) + npc.MaxLing * 0.0002f);
                                }
                            }

                            TerrainDef terr = map.Terrain.GetTerrain(lkey);

                            if (terr.Attenuation > 0)
                            {
                                temp += terr.Attenuation;
                            }
                        }

                        // Example: lmv 10, temp 0.3, absord 2 adds 10 × 0.7 − 2 = 5. A temp of 1
                        // or more blocks all inflow. The giving cell is not reduced by lmv and
                        // loses value only through decay.
                        ld.Value = Mathf.Max(0, ld.Value + lmv * Mathf.Max(1 - temp, 0) - absord);
                    }
                }
            }

            if (!justmake)
            {
                if (!fristShow || map.IsInLight(dkey))
                {
                    float ling = map.GetLing(dkey);

                    Color c = Color.clear;
                    GridMgr.Inst.Key2P(dkey, out int x, out int z);
                    // Alpha is min(200, ling) / 500, so it tops out at 0.4; ling 100 gives 0.2.
                    c.a = Mathf.Min(200, ling) / 500;
                    MapRender.Instance.GetLingTex().SetPixel(x, z, c);
                }
            }
        }

        public void UpdateRender(bool clear = false)
        {
            if (clear)
            {
                MapRender.Instance.GetTilemap(g_emTileMapType.Ling).IsVisible = false;
                return;
            }

            MapRender.Instance.UpdateLingTex();
            MapRender.Instance.GetTilemap(g_emTileMapType.Ling).IsVisible = true;
        }

        #region Save

        /// <summary>
        /// Values are truncated to ints, so fractions are lost and a cell below 1 is saved as 0.
        /// </summary>
        public override SL_LingData GetSaveData()
        {
            SL_LingData lingdt = new SL_LingData();
            lingdt.Size = map.Size;
            var keys = m_cLQ.GetExistDataKeys();
            foreach (int key in keys)
            {
                LQData lq = m_cLQ.GetGridData(key);
                if (lq != null)
                {
                    if (lq.issource)
                    {
                        lingdt.Source.Add(key);
                    }

                    lingdt.Value.Add(new int[] {key, (int) lq.Value, (int) lq.SValue});
                }
            }

            return lingdt;
        }

        /// <summary>
        /// Returns the stored key with the highest map.GetLing, the first one on ties, or 0 when no
        /// cells are stored.
        /// </summary>
        public int GetMaxPoint()
        {
            var keys = m_cLQ.GetExistDataKeys();
            float maxvv = -999999;
            int maxkey = 0;
            foreach (int key in keys)
            {
                float vv = map.GetLing(key);
                if (vv > maxvv)
                {
                    maxvv = vv;
                    maxkey = key;
                }
            }

            return maxkey;
        }

        /// <summary>
        /// Cells saved at 0 or less are dropped, and values are capped at 2500. Entries with only
        /// two numbers give a source an SValue of min(value, 200); non-source cells keep SValue 0.
        /// </summary>
        public override void LoadSaveData(SL_LingData data)
        {
            Init(data.Size, data.Size);

            foreach (var tmp in data.Value)
            {
                int tv = tmp[1];
                int tkey = tmp[0];
                if (tv > 0)
                {
                    LQData lq = new LQData();
                    if (tv > 2500)
                    {
                        tv = 2500;
                    }

                    lq.Value = tv;
                    if (data.Source.Contains(tkey))
                    {
                        lq.issource = true;
                    }

                    if (lq.issource)
                    {
                        if (tmp.Length > 2)
                        {
                            lq.SValue = tmp[2];
                        }
                        else
                        {
                            lq.SValue = Mathf.Min(tv, 200);
                        }
                    }

                    m_cLQ.SetGridData(tkey, lq);
                }
            }
        }

        public void AfterLoad()
        {
            // Sweeps from the cursor to the end of the grid in draw-only mode, so values stay as
            // loaded while the texture is repainted and uploaded.
            UpdateLQ(0, 9999999, true);
        }

        #endregion
    }
}
