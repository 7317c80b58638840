/*
 * Builds the toil sequence for a worker absorbing from a Thing named by a CommandAbsorbLing. The
 * command also supplies a grid key and an age, copied into fields on init and after load. Params 0
 * and 6 treat the target as a building to step into, or fall back to walking onto the key. Other
 * params walk to touch the target and may lock it around ToilAbsorbLing. Entering the job releases
 * locks the command holds on the target, and leaving finishes the command without cleaning it.
 */
using System.Collections.Generic;
using XiaWorld;

namespace XiaWorld
{
    [Newtonsoft.Json.JsonObjectAttribute(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class JobAbsorbLing : JobBase
    {
        private Thing target;
        private int key;
        private int age;

        public JobAbsorbLing() { }

        protected override void OnInit(params object[] objs)
        {
            CommandAbsorbLing cmd = CMD as CommandAbsorbLing;
            key = cmd.targetkey;
            target = cmd.target;
            age = cmd.age;
        }

        protected override void OnAfterLoad(SaveLoad.SL_Job data)
        {
            CommandAbsorbLing cmd = CMD as CommandAbsorbLing;
            key = cmd.targetkey;
            target = cmd.target;
            age = cmd.age;
        }
        protected override void OnEnterJob(KStateQUnit unit)
        {
            if (target != null)
            {
                target.Lock.UnLockAllByOwner(CMD);
            }
        }
        protected override bool OnCheckFaildCondition()
        {
            if (target != null && !target.IsValid)
            {
                return false;
            }
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> retlist = new List<ToilBase>();


            // For these params, a null target, or a target that is the building the worker already
            // stands in, skips the building steps. The worker then walks onto the grid key, and
            // ToilAbsorbLing runs with no target.
            if (CMD.def.Param == 0 || CMD.def.Param == 6)
            {

                int workindex = 0;
                if (target != null && Worker.InBuilding != target)
                {
                    // The target is cast to BuildingThing without a check, so a non-null target
                    // here is expected to be a building. The free work-slot index is shared by the
                    // lock, walk and jump toils.
                    BuildingThing bt = target as BuildingThing;
                    workindex = bt.CheckWorkSpace();
                    retlist.Add(new ToilLockWorkSpace(bt, workindex));
                    retlist.Add(ToilGoto.GotoThing(target, g_emPathEndMode.Touch, workindex));
                    retlist.Add(new ToilJump2Building(bt, workindex));
                }
                else
                {
                    retlist.Add(ToilGoto.GotoGrid(key, g_emPathEndMode.OnPos));
                }
                retlist.Add(new ToilAbsorbLing());
            }
            else
            {
                // The target is locked only when it is not the worker, is not a building, and
                // Param is not 1.
                if (CMD.def.Param != 1 && target != Worker && target.ThingType != g_emThingType.Building)
                {
                    retlist.Add(new ToilLockThing(target, 1));
                }
                retlist.Add(ToilGoto.GotoThing(target, g_emPathEndMode.Touch, 0, true).SetMinDis(1f).SetMoveLock(true));
                // Only Param 1 holds the target facing the worker in a seated animation while
                // absorbing.
                if (CMD.def.Param == 1)
                {
                    retlist.Add(new ToilFaceIdle(target.ID, Worker.ID, 99999, TFMgr.Get("被吸灵"), false,  "dazuo"));
                }

                retlist.Add(new ToilAbsorbLing(target));

                // The trailing ToilLockThing with the extra true flag is queued under the same
                // conditions, and also requires Param not to be 10. For example, Param 10 on a
                // non-building item gets the first lock but not this one.
                if (CMD.def.Param != 1 && CMD.def.Param != 10 && target != Worker && target.ThingType != g_emThingType.Building)
                {
                    retlist.Add(new ToilLockThing(target, 1, true));
                }
            }
            return retlist;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            CMD.FinishCommand(cleancommand: false);
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {

        }

        public override string GetDesc()
        {
            var magic = PracticeMgr.Instance.GetMagicDef((string)CMD.WorkParam3);

            return magic.DisplayName;
        }
    }

}
