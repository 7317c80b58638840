/*
 * Runs a timed mining job on one PlantThing. OnEnterToil checks the mine and turns the worker
 * toward it. Each OnStepToil adds time to Elapsed, reports progress and takes away mine health in
 * proportion. OnLeaveToil grants harvest and drops only when the work finished with the mine still
 * valid, then removes the mine. Only MineID and Elapsed are saved, and OnAfterLoad finds the mine
 * again by its ID.
 */
using UnityEngine;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Digs out a mine (a plant-like thing in the rock): the work takes the mine's drop work over
    /// the worker's efficiency, wears the mine down meanwhile, and yields its harvest and drops
    /// when done.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilMine : ToilBase
    {
        /// <summary>
        /// Saved in place of the object reference; it is 0 when the toil was built with a null
        /// mine.
        /// </summary>
        [JsonProperty]
        private int MineID;
        [JsonProperty]
        private float Elapsed;

        private PlantThing mine;

        public ToilMine()
        {
        }

        public ToilMine(PlantThing p)
        {
            mine = p;
            MineID = p != null ? p.ID : 0;
        }

        public override string ToilAnimation
        {
            get
            {
                return "CutStone";
            }
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            mine = ThingMgr.Instance.FindThingByID(MineID) as PlantThing;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            // With no valid mine at entry, the toil ends unsuccessful, so OnLeaveToil grants
            // nothing.
            if (mine == null || !mine.IsValid)
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            Elapsed = 0f;
            npc.Face2Pos(mine.Pos);
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            if (mine == null || !mine.IsValid)
            {
                unit.IsFinished = true;
                // This is marked done even though the mine is gone; OnLeaveToil's own validity
                // check then skips the yields.
                m_bDid = true;
                return;
            }
            Elapsed += dt;
            // Work time is DropWork over efficiency, never below 1. For example, DropWork 60 at
            // efficiency 2 gives 30, and at efficiency 120 it gives 0.5, raised to 1.
            float num = Mathf.Max(1f, mine.def.Harvest.DropWork / npc.GetWorkEfficiency(Job));
            SetProgress(Elapsed / num);
            // Each step removes dt/num of MaxHp, so over the full work about MaxHp in total is
            // taken. With num 30, a 0.5 step removes 1/60 of MaxHp.
            mine.AddHealth(-(dt / num) * mine.MaxHp, g_emDamageSource.Work);
            if (Elapsed >= num)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            if (!m_bDid || mine == null || !mine.IsValid)
            {
                return;
            }
            // Both yields are scaled by 1 + DropAddp of the current driver; DropAddp 0.2 gives
            // 1.2.
            mine.DoHarvest(npc, true, 1f + GameEventMgr.Instance.GetCurDriver().DropAddp);
            mine.DoDrop(npc, true, 1f + GameEventMgr.Instance.GetCurDriver().DropAddp);
            // The mine is removed only after both yields have been taken from it.
            ThingMgr.Instance.RemoveThing(mine);
            Job.DoLoveJob();
        }

        public override string GetToilKey()
        {
            return "mine";
        }

        public override string GetDesc()
        {
            return mine != null ? string.Format(TFMgr.Get("采掘:{0}"), mine.GetName()) : TFMgr.Get("采掘");
        }
    }
}
