using UnityEngine;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Sows a plant on a field cell: the work takes the plant's sow work over the worker's
    /// efficiency, and a seedling of the plant stands on the cell when it is done.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilPlant : ToilBase
    {
        [JsonProperty]
        private int SpaceID;
        [JsonProperty]
        private string PlantName;

        private SpaceThing space;
        private ThingDef def;

        public ToilPlant()
        {
        }

        public ToilPlant(SpaceThing s, ThingDef d)
        {
            space = s;
            def = d;
            SpaceID = s != null ? s.ID : 0;
            PlantName = d != null ? d.Name : null;
        }

        public override string ToilAnimation
        {
            get
            {
                return "wakeng";
            }
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            space = ThingMgr.Instance.FindThingByID(SpaceID) as SpaceThing;
            def = string.IsNullOrEmpty(PlantName) ? null : ThingMgr.Instance.GetDef(g_emThingType.Plant, PlantName);
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            if (space == null || !space.IsValid || def == null)
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            npc.Face2Pos(space.Pos);
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            if (space == null || !space.IsValid)
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            // A def without sow work is sown in the least time, 1 second.
            float num = Mathf.Max(1f, Mathf.Max(0, def.Plant.SowWork) / npc.GetWorkEfficiency(Job));
            SetProgress(unit.keeptime / num);
            if (unit.keeptime >= num)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            if (!m_bDid || space == null || !space.IsValid)
            {
                return;
            }
            // A living plant of the same kind already there (another worker was quicker) is left
            // as it is.
            PlantThing cur = space.map.Things.GetThingAtGrid(space.Key, g_emThingType.Plant) as PlantThing;
            if (cur != null && cur.IsValid)
            {
                if (cur.def == def && cur.IsAlive)
                {
                    return;
                }
                ThingMgr.Instance.RemoveThing(cur);
            }
            ThingMgr.Instance.AddPlantThing(space.Key, def.Name, space.map);
            Job.DoLoveJob();
        }

        public override string GetToilKey()
        {
            return "plant";
        }

        public override string GetDesc()
        {
            return def != null ? string.Format(TFMgr.Get("种植:{0}"), def.ThingName) : TFMgr.Get("种植");
        }
    }
}
