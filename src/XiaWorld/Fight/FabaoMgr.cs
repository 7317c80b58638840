/*
 * Keeps each fabao active in battle, keyed by ID, and indexes those IDs by fight camp. CreateFaBao
 * and CreateJieCloud register new ones. Step advances the valid ones, then unindexes, destroys and
 * drops the invalid ones after the loop. Save writes valid fabaos, Load restores only the ID
 * counter, and AfterLoad rebuilds the fabaos once things are loaded. AfterLoad then resolves
 * targets in a second pass, so a fabao may target one listed after it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.SaveLoad;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 战斗中法宝
    /// </summary>
    public class FabaoMgr
    {
        /// <summary>
        /// Next ID to hand out; the create methods take it whenever they are given an ID of 0 or
        /// less.
        /// </summary>
        private int MID = 1;
        private Dictionary<int, FabaoBase> m_mapFabaos = new Dictionary<int, FabaoBase>();
        /// <summary>
        /// Camp to fabao IDs; jie clouds are filed under Enemy whatever their owner's camp.
        /// </summary>
        private Dictionary<g_emFightCamp, List<int>> m_mapCamp2Fabaos = new Dictionary<g_emFightCamp, List<int>>();
        /// <summary>
        /// Scratch list reused every Step, because m_mapFabaos cannot be changed while the foreach
        /// walks it.
        /// </summary>
        private List<int> removelist = new List<int>();
        public FabaoMgr()
        {
        }
        public void Init()
        {

        }
        /// <summary>
        /// Packs a target into one int: positive is the target body's bound thing ID, negative is
        /// minus a fabao ID, and AfterLoad treats 0 as no target.
        /// </summary>
        public void Save(SL_GAME data)
        {
            data.Fabao = new SL_FABAOS();
            foreach (var kv in m_mapFabaos)
            {
                if (!kv.Value.IsVaild)
                {
                    continue;
                }
                SL_FABAOS.SL_FABAO fabao = new SL_FABAOS.SL_FABAO();
                fabao.ID = kv.Key;
                // Stored as x, y and Height.
                fabao.Pos = new float[] { kv.Value.Pos.x, kv.Value.Pos.y, kv.Value.Height };
                fabao.Owner = kv.Value.Owner.ID;
                fabao.Item = kv.Value.FromItem.ID;
                fabao.State = kv.Value.State;
                fabao.Mode = kv.Value.Mode;
                fabao.Cloud = kv.Value.CloudDamage;
                if (kv.Value.Target != null)
                {
                    if (kv.Value.Target.FB_Type == g_emFaBaoTargetType.FightBody)
                    {
                        fabao.Target = (kv.Value.Target as FightBody).BindThing.ID;
                    }
                    else
                    {
                        fabao.Target = -(kv.Value.Target as FabaoBase).ID;
                    }
                }
                data.Fabao.Fabaos.Add(fabao);
            }
            // The counter is saved so that IDs handed out after loading do not repeat saved ones.
            data.Fabao.MID = MID;
        }

        /// <summary>
        /// Restores only the counter; fabaos need loaded things, so AfterLoad rebuilds them.
        /// </summary>
        public IEnumerator Load(SL_GAME data)
        {
            if (data.Fabao != null)
            {
                MID = data.Fabao.MID;
            }
            yield break;
        }

        public void AfterLoad(SL_GAME data)
        {
            if (data.Fabao != null && data.Fabao.Fabaos != null)
            {
                foreach (var fabao in data.Fabao.Fabaos)
                {
                    FabaoBase nfabao = null;
                    // Entries whose item is gone are skipped. If the owner is gone, the ID is also
                    // taken off the item's fight list so the item stops counting as fighting.
                    ItemThing item = ThingMgr.Instance.FindThingByID(fabao.Item) as ItemThing;
                    if (item == null)
                    {
                        continue;
                    }
                    var owner = ThingMgr.Instance.FindThingByID(fabao.Owner);
                    if (owner == null)
                    {
                        item.Fabao.RemoveFightID(fabao.ID);
                        continue;
                    }
                    if (fabao.Mode == g_emFaBaoMode.Jie)
                    {
                        nfabao = CreateJieCloud(item, owner as Npc, fabao.ID);
                    }
                    else
                    {
                        // Recreated with the saved ID so that the item's FightIDs and saved target
                        // values still match.
                        nfabao = CreateFaBao(item, owner, fabao.ID, fabao.Mode);
                    }
                    // Height is kept apart, so z is set to 0 here.
                    nfabao.SetPos(new Vector3(fabao.Pos[0], fabao.Pos[1], 0));
                    nfabao.Height = fabao.Pos[2];
                    nfabao.State = fabao.State;
                    nfabao.CloudDamage = fabao.Cloud;
                }

                // Second pass: every fabao exists now, so fabao targets can be found.
                foreach (var fabao in data.Fabao.Fabaos)
                {
                    if (fabao.Target == 0)
                    {
                        continue;
                    }
                    FabaoBase nfabao = GetFaBao(fabao.ID);
                    if (nfabao == null)
                    {
                        continue;
                    }
                    if (fabao.Target > 0)
                    {
                        var thing = ThingMgr.Instance.FindThingByID(fabao.Target);
                        if (thing != null)
                        {
                            nfabao.SetTarget(thing.FightBody);
                        }
                    }
                    else
                    {
                        // Negative values are restored as the fabao with ID -Target.
                        nfabao.SetTarget(FightMgr.Instance.FabaoMgr.GetFaBao(-fabao.Target));
                    }
                }
            }

        }
        /// <summary>
        /// Returns the live list, or null for a camp that has never had a fabao.
        /// </summary>
        public List<int> GetFabaosByCamp(g_emFightCamp camp)
        {
            List<int> fabaos = null;
            m_mapCamp2Fabaos.TryGetValue(camp, out fabaos);
            return fabaos;
        }
        public FabaoBase GetFaBao(int id)
        {
            FabaoBase b = null;
            m_mapFabaos.TryGetValue(id, out b);
            return b;
        }

        /// <summary>
        /// Invalid fabaos are collected during the loop and removed afterwards. A jie cloud comes
        /// off the Enemy list, where CreateJieCloud filed it; others come off their own camp's
        /// list.
        /// </summary>
        public void Step(float dt)
        {
            foreach (var kv in m_mapFabaos)
            {
                var fabao = kv.Value;
                if (!fabao.IsVaild)
                {
                    removelist.Add(kv.Key);
                    continue;
                }
                kv.Value.Step(dt);
            }
            foreach (var item in removelist)
            {
                if (m_mapFabaos[item].IsJieCloud)
                {
                    m_mapCamp2Fabaos[g_emFightCamp.Enemy].Remove(item);
                }
                else
                {
                    m_mapCamp2Fabaos[m_mapFabaos[item].Camp].Remove(item);
                }
                m_mapFabaos[item].Destroy();
                m_mapFabaos.Remove(item);
            }
            removelist.Clear();
        }
        /// <summary>
        /// A positive ID (the load path) is used as given; otherwise the next MID is taken. The map
        /// entry for that ID is overwritten and the ID is appended to the owner's camp list.
        /// </summary>
        public FabaoBase CreateFaBao(ItemThing item, Thing owner, int ID = 0, g_emFaBaoMode mode = g_emFaBaoMode.None, Vector3? beginpos = null)
        {
            FabaoBase nfabao = new FabaoBase();
            nfabao.Init((ID > 0 ? ID : MID++), item, owner, mode, beginpos);
            m_mapFabaos[nfabao.ID] = nfabao;
            List<int> campfabaos = null;
            if (!m_mapCamp2Fabaos.TryGetValue(owner.Camp, out campfabaos))
            {
                campfabaos = new List<int>();
                m_mapCamp2Fabaos[owner.Camp] = campfabaos;
            }
            campfabaos.Add(nfabao.ID);
            return nfabao;
        }
        /// <summary>
        /// Like CreateFaBao, but forces Jie mode and always files the ID under the Enemy camp.
        /// </summary>
        public FabaoBase CreateJieCloud(ItemThing item, Npc owner, int ID = 0)
        {
            FabaoBase nfabao = new FabaoBase();
            nfabao.Init((ID > 0 ? ID : MID++), item, owner, g_emFaBaoMode.Jie, null);
            m_mapFabaos[nfabao.ID] = nfabao;
            List<int> campfabaos = null;
            if (!m_mapCamp2Fabaos.TryGetValue(g_emFightCamp.Enemy, out campfabaos))
            {
                campfabaos = new List<int>();
                m_mapCamp2Fabaos[g_emFightCamp.Enemy] = campfabaos;
            }
            campfabaos.Add(nfabao.ID);
            return nfabao;
        }
        public void Destroy()
        {

        }
    }
}
