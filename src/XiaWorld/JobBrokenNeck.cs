using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Breaking through a bottleneck (the npc's own BrokenNeck order): the items the neck costs
    /// that are not in the bag are fetched into it, the npc goes to the chosen cell (or into the
    /// chosen building's work space) and breaks through there. A true param takes a god neck as
    /// ascension. The order is ended with the job.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobBrokenNeck : JobBase
    {
        [JsonProperty]
        private bool God;

        public JobBrokenNeck()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            God = objs.Length > 0 && objs[0] is bool && (bool)objs[0];
        }

        protected override List<ToilBase> GetToilList()
        {
            CommandBrokenNeck cmd = CMD as CommandBrokenNeck;
            List<ToilBase> list = new List<ToilBase>();
            GongStageNeck neck = Worker.PropertyMgr.Practice.CurNeck;
            if (neck != null && neck.ItemCost != null)
            {
                foreach (ItemCostData cost in neck.ItemCost)
                {
                    int index;
                    if (Worker.Bag.FindItem(cost.name, 1, out index, false, cost.tag, cost.minlevel, cost.maxlevel) != null)
                    {
                        continue;
                    }
                    ItemThing item = Worker.map.Things.FindItem(Worker, 9999, cost.name, 0, true, cost.tag, cost.minlevel, cost.maxlevel, null, false);
                    if (item == null)
                    {
                        // Missing costs fail in the breaking step, which checks them again.
                        continue;
                    }
                    list.Add(new ToilLockThing(item, 1));
                    list.Add(ToilGoto.GotoThing(item, g_emPathEndMode.Touch));
                    list.Add(new ToilLockThing(item, 1, true));
                    list.Add(new ToilPickUp(item, 1, 1, false, true));
                }
            }

            BuildingThing building = cmd != null && cmd.buildingID > 0 ? ThingMgr.Instance.FindThingByID(cmd.buildingID) as BuildingThing : null;
            if (building != null && building.IsValid && Worker.InBuilding != building)
            {
                int workspace = building.CheckWorkSpace();
                list.Add(new ToilLockWorkSpace(building, workspace));
                list.Add(ToilGoto.GotoThing(building, g_emPathEndMode.Touch, workspace));
                list.Add(new ToilJump2Building(building, workspace));
            }
            else if (building == null && cmd != null && cmd.targetkey > 0 && cmd.targetkey != Worker.Key)
            {
                list.Add(ToilGoto.GotoGrid(cmd.targetkey, g_emPathEndMode.OnPos));
            }
            list.Add(new ToilBrokenNeck(God));
            if (building != null)
            {
                list.Add(new ToilJump2Building((BuildingThing)null, 0, true));
            }
            return list;
        }

        /// <summary>
        /// The npc counts as breaking through from the start: its neck's timer raises no second
        /// order meanwhile, and others leave it alone.
        /// </summary>
        protected override void OnEnterJob(KStateQUnit unit)
        {
            Worker.SetSpecialFlag(g_emNpcSpecailFlag.BrokenNeck, 1);
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            Worker.RemoveSpecialFlag(g_emNpcSpecailFlag.BrokenNeck);
            if (CMD != null)
            {
                CMD.FinishCommand(!Did);
            }
        }
    }
}
