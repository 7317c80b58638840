using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Works at a producing building (a stove, a forge, a loom...) on the entry its produce list
    /// is making: each second the worker's efficiency goes into the entry, the building's produce
    /// machine counts the work and makes the thing when the entry's work is done, and the step
    /// ends with it. The building is saved by ID.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilMakeItem : ToilBase
    {
        [JsonProperty]
        private int BuildingID;

        private BuildingThing building;
        private string ani;

        public ToilMakeItem()
        {
        }

        /// <summary>
        /// The kind of making is the building's own (its produce machine knows it); the order
        /// names it to pick the workers.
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

        private bool HaveWork()
        {
            return building != null && building.IsValid && building.ProduceMachine != null && building.ProduceMachine.m_lisProduceList.Count > 0;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            if (!HaveWork())
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            if (!HaveWork())
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            float p = building.ProduceMachine.DoWork(npc, dt * npc.GetWorkEfficiency(Job));
            SetProgress(p);
            if (p >= 1f)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            ani = null;
            if (building != null && building.View != null)
            {
                building.View.OnWorkFinished(m_bDid);
            }
            if (m_bDid)
            {
                Job.DoLoveJob();
            }
        }

        public override string GetToilKey()
        {
            return "makeitem";
        }

        public override string GetDesc()
        {
            if (building != null && building.ProduceMachine != null && building.ProduceMachine.m_lisProduceList.Count > 0)
            {
                return string.Format(TFMgr.Get("制作:{0}"), building.ProduceMachine.m_lisProduceList[0].name);
            }
            return TFMgr.Get("制作");
        }
    }
}
