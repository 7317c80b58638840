/*
 * Sends a worker toward the building that issued the command when an alarm is raised, then keeps
 * it idle for a random duration between 8 and 12. GetToilList picks the destination. With a 60
 * percent chance it uses a random walkable grid inside the building's connected room. Otherwise,
 * or when that pick fails, it uses a walkable grid touching the building itself. The save, load,
 * lock and event hooks are empty and the class declares no fields, so the job keeps no state of
 * its own.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// 紧急警报，敲铃铛
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JobAlarmbell : JobBase
    {
        public JobAlarmbell()
        {
        }

        protected override void OnInit(params object[] objs)
        {
        }


        protected override void OnGetSaveData(SL_Job data)
        {
        }

        protected override void OnAfterLoad(SL_Job data)
        {
        }

        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        /// <summary>
        /// Asks the map for a walkable grid touching okey, as seen from the worker's grid. When the
        /// map reports zero or below, it falls back to okey itself, so callers always get a target.
        /// </summary>
        public int GetWalkAbleTouchGrid(int okey)
        {
            int res = Worker.map.GetWalkAbleTouchGrid(Worker.Key, okey);
            if (res <= 0)
            {
                res = okey;
            }
            return res;
        }


        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> list = new List<ToilBase>();
            BuildingThing b = CMD.OwnerThing as BuildingThing;

            int pos = 0;
            if (b.AtRoom != null && b.AtRoom.IsConnected && World.RandomRate(0.6f))
            {
                pos = b.AtRoom.RandomGridWableAble(Worker);
                if (pos > 0)
                {
                    list.Add(ToilGoto.GotoGrid(pos));
                }
            }
            if (pos <= 0)
            {
                pos = GetWalkAbleTouchGrid(CMD.OwnerThing.Key);
                list.Add(ToilGoto.GotoGrid(pos, g_emPathEndMode.OnPos).SetMoveLock(true).SetMinDis(World.RandomRange(0f, 0.5f)));
            }
            list.Add(new ToilIdle(World.RandomRange(8f, 12f), false, TFMgr.Get("不安")));
            return list;
        }

        protected override void LockCommand()
        {
        }
        protected override void UnLockCommand()
        {
        }


        protected override void OnEnterJob(KStateQUnit unit)
        {
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if (Did)
            {
            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }
    }
}
