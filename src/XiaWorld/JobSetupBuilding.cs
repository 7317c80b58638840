using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// 安置建筑: a worker answers the MoveBuilding order on a packed building (an item whose
    /// PackBuilding names the building): he fetches the box, carries it to the place the player
    /// chose (the order's MoveToID, a stand-in building there), sets it up and the packed
    /// building stands there in the stand-in's place.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobSetupBuilding : JobBase
    {
        /// <summary>Set once the toils are laid out; a job that found nothing to do ends at once.</summary>
        [JsonProperty]
        private bool Ready;

        public JobSetupBuilding()
        {
        }

        private Thing Target
        {
            get
            {
                CommandMoveBuilding cmd = CMD as CommandMoveBuilding;
                return cmd != null ? ThingMgr.Instance.FindThingByID(cmd.MoveToID) : null;
            }
        }

        protected override bool OnCheckFaildCondition()
        {
            if (!Ready)
            {
                return false;
            }
            Thing th = Target;
            return th != null && th.IsValid;
        }

        protected override List<ToilBase> GetToilList()
        {
            Ready = false;
            ItemThing item = CMD != null ? CMD.OwnerThing as ItemThing : null;
            Thing th = Target;
            if (item == null || item.PackBuilding <= 0 || th == null)
            {
                return null;
            }
            List<ToilBase> list = new List<ToilBase>();
            if (Worker.ItemInHand != item)
            {
                list.Add(new ToilLockThing(item));
                list.Add(ToilGoto.GotoGrid(item.Key, g_emPathEndMode.Touch));
                list.Add(new ToilLockThing(item, 0, true));
                list.Add(new ToilPickUp(item, 1));
            }
            list.Add(ToilGoto.GotoThing(th));
            list.Add(new ToilSetupBuilding(th.ID).SetFlag("Put"));
            Ready = true;
            return list;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if (state != g_emJobToilState.Succeeded || toil.Flag != "Put")
            {
                return;
            }
            ItemThing box = Worker.ItemInHand;
            Thing th = Target;
            BuildingThing bt = box != null ? ThingMgr.Instance.FindThingByID(box.PackBuilding) as BuildingThing : null;
            if (th == null || bt == null)
            {
                return;
            }
            // The stand-in's cell and facing go to the packed building, which takes its place.
            int key = th.Key;
            th.PickUp();
            ThingMgr.Instance.RemoveThing(th, true, false);
            bt.Rot(th.Dir);
            bt.SetPostion(key, false, true, true);
            if (bt.Helper != null)
            {
                bt.Helper.OnPutDown();
            }
            if (bt.AtRoom != null)
            {
                bt.View.EnterRoom();
            }
            bt.QuitWaitMove();
            ItemThing iit = Worker.PutDownItem();
            iit.PackBuilding = 0;
            ThingMgr.Instance.RemoveThing(iit, false, false);
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (CMD != null && Did)
            {
                CMD.FinishCommand();
            }
        }
    }
}
