/*
 * Drives an NPC's construction work on a BuildingThing. Entering marks the building as being built
 * and turns the NPC to face it. Each step adds work scaled by work efficiency times
 * ConstructionSpeed, reports the building's BuildPercentage as progress, and succeeds when
 * building.Build returns true. Leaving rolls for injury, grants Building skill experience from the
 * accumulated Workload, and returns an unfinished building to WaitBuild. The building is saved by
 * ID in nP1 and looked up again after load.
 */
using UnityEngine;
using XiaWorld.SaveLoad;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilBuild : ToilBase
    {
        private BuildingThing building;
        [JsonProperty]
        private float Workload = 0;
        /// <summary>
        /// World time of the last re-check for a better job. It limits those checks to once every 5
        /// seconds.
        /// </summary>
        private float newjobT = 0f;

        public ToilBuild() { }
        public ToilBuild(BuildingThing _building)
        {

            building = _building;
        }

        public override string ToilAnimation
        {
            get
            {
                // There is a 50% chance of CutStone, and only for buildings without a FillTarrain.
                // Otherwise the animation is wakeng.
                if(World.RandomRate(0.5f) && string.IsNullOrEmpty(building.def.Building.FillTarrain))
                {
                    return "CutStone";
                }
                return "wakeng";
            }
        }

        protected override void OnGetSaveData(SL_Toil data)
        {
            if(building != null)
            {
                data.nP1 = building.ID;
            }
        }

        private int loadtempID;
        /// <summary>
        /// Only the ID is kept here, because the thing may not exist yet. OnAfterLoad resolves it.
        /// </summary>
        protected override void OnLoadSaveData(SL_Toil data)
        {
            loadtempID = data.nP1;
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            building = ThingMgr.Instance.FindThingByID(loadtempID) as BuildingThing;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            building.ChangeState(g_emBuildingState.Building);
            npc.view.Face2Pos(building.ViewPos, false);
        }
        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // After 48 seconds in this unit, every 5 or more seconds of world time, the NPC checks
            // whether a job with a lower BehavioursSort is available and stops building if one is.
            // m_bDid is not set on that path.
            if(unit.keeptime > 48f && World.Instance.TolSecond - newjobT >= 5f)
            {
                newjobT = World.Instance.TolSecond;

                var newjob = npc.JobEngine.TryFindJob();
                if(newjob != null && newjob.BehavioursSort < this.Job.BehavioursSort)
                {
                    unit.IsFinished = true;
                    return;
                }

                if (World.RandomRate(0.5f) && string.IsNullOrEmpty(building.def.Building.FillTarrain))
                {
                    npc.PlayAnimation("CutStone", true);
                }
                else
                {
                    npc.PlayAnimation("wakeng", true);
                }
            }


            float workEfficiency = npc.GetWorkEfficiency(Job) * npc.GetProperty("ConstructionSpeed");
            // For example, an efficiency of 1.5 over a dt of 0.2 adds 0.3.
            Workload += workEfficiency * dt;
            SetProgress(building.BuildPercentage);

            if (building.Build(workEfficiency, dt, 1f))
            {
                unit.IsFinished = true;
                m_bDid = true;
                // Finishing also rolls for injury: first ConstructSuccessChance, then five times
                // ConstructInjuredChance. For example, 0.02 becomes a 0.1 chance.
                if (World.RandomRate(npc.GetProperty("ConstructSuccessChance")))//建造成功率
                {
                    if (World.RandomRate(npc.GetProperty("ConstructInjuredChance") * 5f))//施工受伤
                    {
                        this.Job.RandomDamage();
                    }
                }
                return;
            }
        }
        protected override void OnLeaveToil(KStateQUnit unit)
        {
            // This injury roll happens on every leave, whether the toil succeeded or was
            // interrupted.
            if (World.RandomRate(npc.GetProperty("ConstructInjuredChance")))//施工受伤计算
            {
                Job.RandomDamage();
            }

            float a = 1;
            a = npc.GetProperty("WorkKindEXPContent_Build");
            // For example, a WorkKindEXPContent_Build of 0.5 with a Workload of 40 grants 20
            // experience.
            npc.PropertyMgr.SkillData.AddSkillExp(g_emNpcSkillType.Building,a* Workload);
            // A building that is still under construction is handed back to WaitBuild so that
            // another job can continue it.
            if (building.BuildingState == g_emBuildingState.Building)
            {
                building.ChangeState(g_emBuildingState.WaitBuild);
            }

            Job.DoLoveJob();
        }
        public override string GetToilKey()
        {
            return "build";
        }

        public override string GetDesc()
        {
            return string.Format(TFMgr.Get("建造:{0}"), building.GetName());
        }

        protected override void OnNpcStoryTrigger()
        {
            NpcMgr.Instance.TriggerNpcStory("Build", npc, null, building.GetName());
        }
    }
}
