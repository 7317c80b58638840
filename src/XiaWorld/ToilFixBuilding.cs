/*
 * A job step that faces the building and then adds health each frame until the building is at full
 * health. It fails if the building is missing or becomes invalid. The building is saved by ID and
 * found again after loading, and a finished repair calls the job's DoLoveJob on leaving.
 */
using UnityEngine;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Mends a damaged building back to full health, at the worker's construction speed.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilFixBuilding : ToilBase
    {
        [JsonProperty]
        private int BuildingID;

        private BuildingThing building;

        public ToilFixBuilding()
        {
        }

        public ToilFixBuilding(BuildingThing b)
        {
            building = b;
            BuildingID = b != null ? b.ID : 0;
        }

        public override string ToilAnimation
        {
            get
            {
                return "kswork";
            }
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            building = ThingMgr.Instance.FindThingByID(BuildingID) as BuildingThing;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            if (building == null || !building.IsValid)
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            npc.Face2Pos(building.Pos);
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            if (building == null || !building.IsValid)
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            // Ten health a second at efficiency and speed 1.
            float fix = 10f * dt * npc.GetWorkEfficiency(Job) * Mathf.Max(0.1f, npc.GetProperty("ConstructionSpeed"));
            building.AddHealth(fix);
            // A building with no max health shows full progress, which also avoids dividing by
            // zero.
            SetProgress(building.MaxHp > 0f ? building.Hp / building.MaxHp : 1f);
            if (building.Hp >= building.MaxHp)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            if (m_bDid)
            {
                Job.DoLoveJob();
            }
        }

        public override string GetDesc()
        {
            return TFMgr.Get("修理");
        }
    }
}
