using UnityEngine;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Makes the first task of a producing building (a stove, a forge, a loom...): the work is the
    /// item's WorkToMake times the task's count, done at the worker's efficiency. When it is done
    /// the task's materials are taken from the building's bag, the things made are dropped at the
    /// building to be carried off, and the task leaves the queue (the building then asks for the
    /// next one's materials). The building is saved by ID, the work done with the step.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilMakeItem : ToilBase
    {
        [JsonProperty]
        private int BuildingID;
        [JsonProperty]
        private float WorkDone;

        private BuildingThing building;
        private string ani;

        public ToilMakeItem()
        {
        }

        /// <summary>
        /// The kind of making is the building's own; the order names it to pick the workers.
        /// </summary>
        public ToilMakeItem(BuildingThing b, g_emProduceKind kind)
        {
            building = b;
            BuildingID = b != null ? b.ID : 0;
        }

        /// <summary>
        /// One of the building's work animations, picked once per step.
        /// </summary>
        public override string ToilAnimation
        {
            get
            {
                if (ani == null)
                {
                    ani = "assemble";
                    if (building != null && !string.IsNullOrEmpty(building.def.Building.WorkAnimation))
                    {
                        string[] anis = building.def.Building.WorkAnimation.Split(',');
                        ani = anis[World.RandomRange(0, anis.Length)];
                    }
                }
                return ani;
            }
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            building = ThingMgr.Instance.FindThingByID(BuildingID) as BuildingThing;
        }

        private BuildingProduce.BuildingProduceData Task
        {
            get
            {
                if (building == null || !building.IsValid || building.ProduceMachine == null || building.ProduceMachine.m_lisProduceList.Count == 0)
                {
                    return null;
                }
                return building.ProduceMachine.m_lisProduceList[0];
            }
        }

        /// <summary>
        /// The work the task takes: at least 1 for each thing made.
        /// </summary>
        private static float WorkNeed(BuildingProduce.BuildingProduceData task)
        {
            ThingBeMadeData made = task.thingDef.Item != null ? task.thingDef.Item.BeMade : null;
            float work = made != null ? made.WorkToMake : 0f;
            return Mathf.Max(1f, work) * Mathf.Max(1, task.Count);
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            if (Task == null)
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            WorkDone = 0f;
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            BuildingProduce.BuildingProduceData task = Task;
            if (task == null)
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            WorkDone += dt * npc.GetWorkEfficiency(Job);
            float need = WorkNeed(task);
            SetProgress(WorkDone / need);
            if (WorkDone >= need)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            ani = null;
            BuildingProduce.BuildingProduceData task = Task;
            if (m_bDid && task != null)
            {
                ThingBeMadeData made = task.thingDef.Item != null ? task.thingDef.Item.BeMade : null;
                if (made != null && made.CostItems != null)
                {
                    foreach (ItemCostData cost in made.CostItems)
                    {
                        building.Bag.CostItem(cost.name, Mathf.RoundToInt(cost.count * task.Count), cost.tag, cost.minlevel, cost.maxlevel);
                    }
                }
                building.map.DropOriginalItems(task.thingDef.Name, Mathf.RoundToInt(task.Count), building.Key, true, true);
                building.ProduceMachine.m_lisProduceList.Remove(task);
                Job.DoLoveJob();
            }
            if (building != null && building.View != null)
            {
                building.View.OnWorkFinished(m_bDid);
            }
        }

        public override string GetToilKey()
        {
            return "makeitem";
        }

        public override string GetDesc()
        {
            BuildingProduce.BuildingProduceData task = Task;
            return task != null ? string.Format(TFMgr.Get("制作:{0}"), task.name) : TFMgr.Get("制作");
        }
    }
}
