/*
 * Has an NPC take down a BuildingThing while playing CutStone. The time the work needs comes from
 * the building's WorkToMake, divided by efficiency times BuildingRemoveSpeed and capped at 30
 * seconds. DoDismantle runs on leave only if that time fully passed. The building is saved by ID
 * in nP1 and looked up again after load.
 */
using UnityEngine;
using XiaWorld.SaveLoad;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilDismantle : ToilBase
    {
        private BuildingThing m_cBuilding;
        private int loadtempID;
        public ToilDismantle() { }
        public ToilDismantle(BuildingThing building)
        {
            m_cBuilding = building;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            npc.view.Face2Pos(m_cBuilding.ViewPos, true);
        }

        protected override void OnGetSaveData(SL_Toil data)
        {
            data.nP1 = m_cBuilding.ID;
        }
        protected override void OnLoadSaveData(SL_Toil data)
        {
            loadtempID = data.nP1;
        }
        protected override void OnAfterLoad(SL_Toil data)
        {
            m_cBuilding = ThingMgr.Instance.FindThingByID(loadtempID) as BuildingThing;
        }
        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // For example, a WorkToMake of 120 with an efficiency of 1 and a BuildingRemoveSpeed
            // of 2 gives 60, which the cap lowers to 30 seconds.
            float num = m_cBuilding.def.Building.BeMade.WorkToMake / (npc.GetWorkEfficiency(Job) 
                * npc.GetProperty("BuildingRemoveSpeed"));
            if (num > 30)
            {
                num = 30;
            }
            SetProgress(unit.keeptime / num);
            if (unit.keeptime >= num)
            {
                unit.IsFinished = true;
                m_bDid = true;
                return;
            }
        }
        protected override void OnLeaveToil(KStateQUnit unit)
        {
            // An interrupted dismantle leaves the building untouched.
            if (m_bDid)
            {
                m_cBuilding.DoDismantle();
            }
        }
        public override string GetDesc()
        {
            return string.Format(TFMgr.Get("拆除:{0}"), m_cBuilding.GetName());
        }
        public override string GetToilKey()
        {
            return "dismantle";
        }

        public override string ToilAnimation
        {
            get
            {
                return "CutStone";
            }
        }
    }
}
