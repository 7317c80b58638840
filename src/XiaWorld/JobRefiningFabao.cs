/*
 * The worker carries the item named by CommandRefiningFabao.ItemId to the building whose ID is
 * CMD.WorkParam, refines inside it, and jumps out. OnEnterJob releases the command's locks on the
 * item so the toil list can lock it again. OnLeaveJob runs whether or not the job completed: it
 * finishes the command, drops whatever the worker carries on its own tile, and jumps the worker
 * out of the building.
 */
using System.Collections.Generic;

namespace XiaWorld
{
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobRefiningFabao : JobBase
    {
        protected override void OnInit(params object[] objs)
        {
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            var item = ThingMgr.Instance.FindThingByID((CMD as CommandRefiningFabao).ItemId) as ItemThing;
            if(item != null)
            {
                // Releases every lock this command holds on the item, so the ToilLockThing steps
                // below can take it again.
                item.Lock.UnLockAllByOwner(CMD);
            }
        }

        protected override List<ToilBase> GetToilList()
        {
            var building = ThingMgr.Instance.FindThingByID(CMD.WorkParam) as BuildingThing;

            var workspace = building.CheckWorkSpace();

            var item = ThingMgr.Instance.FindThingByID((CMD as CommandRefiningFabao).ItemId) as ItemThing;
            // Order: lock the item, lock a workspace, walk to the item, lock again with the extra
            // flag, pick up one, walk to the workspace, jump in, refine, then jump out with a null
            // building.
            return new List<ToilBase>
            { 
                new ToilLockThing(item,1),
                new ToilLockWorkSpace(building, workspace),
                ToilGoto.GotoGrid(item.Key, g_emPathEndMode.Touch),
                new ToilLockThing(item,1,true),
                new ToilPickUp(item,1),
                ToilGoto.GotoThing(building, g_emPathEndMode.Touch, workspace),
                new ToilJump2Building(building, workspace),
                new ToilRefining(),
                new ToilJump2Building(null, 0, true)
            };
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (CMD != null)
            {
                CMD.FinishCommand(false, false);
            }

            
            // Slot 0 is put down and dropped at the worker's key, so after an interruption the
            // carried item ends up on the ground.
            ItemThing item = Worker.PutDownItem(0);
            if (item != null)
            {
                Worker.map.DropItem(item, Worker.Key);
            }
            Worker.JumpOutFromBuilding();
        }
    }
}
