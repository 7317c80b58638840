using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// Gathers a ripe plant that has a Harvest order (BehaviourHarvest): the worker claims it,
    /// walks up to it, works its HarvestWork and takes its harvest (DoHarvest drops the crop on
    /// the ground and the plant grows again, or withers if it does so after a harvest); the order
    /// ends. The plant comes from CMD.OwnerThing in OnInit and is not saved.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobHarvest : JobBase
    {
        private PlantThing Plant;

        public JobHarvest()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            Plant = CMD.OwnerThing as PlantThing;
            // The order's owner must be a PlantThing.
            GException.G_Assert(Plant != null);
        }

        protected override bool OnCheckFaildCondition()
        {
            return Plant != null && Plant.IsValid;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            list.Add(new ToilLockThing(Plant, 1, false, null, false));
            list.Add(ToilGoto.GotoThing(Plant, g_emPathEndMode.Touch));
            // The work is the plant's HarvestWork at the worker's efficiency, a second at least.
            float time = Mathf.Max(1f, Plant.def.Harvest.HarvestWork / Worker.GetWorkEfficiency(this));
            list.Add(new ToilDo("_Harvest", time, string.Format(TFMgr.Get("收获:{0}"), Plant.GetName()),
                Plant.def.Plant.Kind == g_emPlantKind.HighPlant ? "kswork" : "gain"));
            return list;
        }

        private static void _Harvest(ToilDo data, bool did)
        {
            JobHarvest job = data.Job as JobHarvest;
            if (!did || job.Plant == null || !job.Plant.IsValid)
            {
                return;
            }
            job.Plant.DoHarvest(data.npc, true, 1f + GameEventMgr.Instance.GetCurDriver().DropAddp);
            job.DoLoveJob();
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did && CMD != null)
            {
                CMD.FinishCommand();
            }
        }
    }
}
