using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 装备: a person answers the EquipItem order on himself: he walks to the item if it lies on
    /// the ground, picks it up and puts it on in the cell it fits. The order ends with the job.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobEquipItem : JobBase
    {
        /// <summary>Set once the toils are laid out; a job that found nothing to do ends at once.</summary>
        [JsonProperty]
        private bool Ready;

        public JobEquipItem()
        {
        }

        private ItemThing Item
        {
            get
            {
                CommandEquipItem cmd = CMD as CommandEquipItem;
                return cmd != null ? ThingMgr.Instance.FindThingByID(cmd.ItemId) as ItemThing : null;
            }
        }

        protected override bool OnCheckFaildCondition()
        {
            if (!Ready)
            {
                return false;
            }
            ItemThing item = Item;
            return item != null && item.IsValid;
        }

        protected override List<ToilBase> GetToilList()
        {
            Ready = false;
            ItemThing item = Item;
            if (item == null || !item.IsValid || Worker.CheckEquipCell(item) == g_emEquipType.None)
            {
                return null;
            }
            List<ToilBase> list = new List<ToilBase>();
            if (item.AtG)
            {
                list.Add(new ToilLockThing(item, 1));
                list.Add(ToilGoto.GotoGrid(item.Key, g_emPathEndMode.Touch));
                list.Add(new ToilLockThing(item, 1, true));
            }
            list.Add(new ToilPickUp(item, 1, 0));
            list.Add(new ToilIdle(1f, false, TFMgr.Get("装备"), "assemble").SetFlag("Equip"));
            Ready = true;
            return list;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (state != g_emJobToilState.Succeeded || toil.Flag != "Equip")
            {
                return;
            }
            ItemThing item = Worker.ItemInHand;
            if (item == null)
            {
                return;
            }
            // Emptying the hand puts the item in his bag, where it is put on from.
            Worker.PickItem(null);
            Worker.EquipItem(item);
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (CMD != null)
            {
                CMD.FinishCommand();
            }
        }
    }
}
