/*
 * Installs a building. The NPC works toward a fixed workload of 5 divided by its construction
 * efficiency, while the building's view plays and advances a build animation. After 48 units of
 * keeptime, the toil searches at most every 5 world seconds for a job with a lower BehavioursSort
 * and yields to it, otherwise refreshing the work animation. On leave, the NPC may be injured and
 * gains Building experience from the accumulated Workload, and the build animation is removed.
 * Only the building ID is saved; after load the reference is resolved again, and the animation is
 * restored if the toil was running.
 */
using UnityEngine;
using XiaWorld.SaveLoad;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilSetupBuilding : ToilBase
    {
        BuildingThing building;

        /// <summary>
        /// Efficiency-weighted work done so far. It is saved so the experience granted on leave
        /// survives a reload.
        /// </summary>
        [JsonProperty]
        float Workload;
        /// <summary>
        /// World time of the last job search. It is not saved, so it restarts at 0 after loading.
        /// </summary>
        float newjobT = 0;
        public ToilSetupBuilding()
        { }

        public ToilSetupBuilding(int _buildingid)
        {
            building = (ThingMgr.Instance.FindThingByID(_buildingid) as BuildingThing);
        }
        public override string ToilAnimation
        {
            get
            {
                if (World.RandomRate(0.5f))
                    return "CutStone";
                return "wakeng";
            }
        }

        protected override void OnGetSaveData(SL_Toil data)
        {
            data.nP1 = building.ID;
        }

        protected override void OnLoadSaveData(SL_Toil data)
        { }

        protected override void OnAfterLoad(SL_Toil data)
        {
            building = (ThingMgr.Instance.FindThingByID(data.nP1) as BuildingThing);
            if (State == g_emJobToilState.Runing)
                building.View.CreateBuildAni();
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            building.View.CreateBuildAni();
            npc.view.Face2Pos(building.ViewPos, false);
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {

            if (building == null || !building.IsValid)
            {
                // A vanished building ends the toil without success.
                m_bDid = false;
                unit.IsFinished = true;
                return;
            }
            if(unit.keeptime > 48f &&  World.Instance.TolSecond - newjobT>=5f)
            {
                newjobT = World.Instance.TolSecond;
                JobBase job = npc.JobEngine.TryFindJob();
                if(job!=null && job.BehavioursSort < Job.BehavioursSort)
                {
                    unit.IsFinished = true;
                    return;
                }
                if (World.RandomRate(0.5f))
                    npc.PlayAnimation("CutStone", true);
                else
                    npc.PlayAnimation("wakeng", true);
            }
            // Efficiency is recomputed every step, so the target duration moves if the NPC's
            // properties change mid-toil.
            float efficience = npc.GetWorkEfficiency(Job) * npc.GetProperty("ConstructionSpeed");
            Workload += efficience * dt;
            float workload = 5f;
            // Example: efficiency 2 needs 5 / 2 = 2.5 units of keeptime, so progress at keeptime 1
            // is 0.4.
            SetProgress(unit.keeptime / (workload / efficience));
            building.View.UpdateBuildAnis(unit.keeptime / (workload / efficience));
            if (unit.keeptime >= workload / efficience)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            // The injury roll and experience apply even to an interrupted toil, since m_bDid is
            // not checked here.
            if (World.RandomRate(npc.GetProperty("ConstructInjuredChance")))
                Job.RandomDamage();
            float extEXP = 1f;

            extEXP = npc.GetProperty("WorkKindEXPContent_Build");

            npc.PropertyMgr.SkillData.AddSkillExp(g_emNpcSkillType.Building, extEXP * Workload);

            Job.DoLoveJob();
            if (building != null && building.View != null)
                building.View.DestoruAni(0.5f);
        }

        public override string GetDesc()
        {
            return string.Format(TFMgr.Get("安装建筑:{0}"), building.GetName());
        }

        public override string GetToilKey()
        {
            return "setupbuilding";
        }
    }
}
