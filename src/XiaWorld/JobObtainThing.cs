/*
 * Gets water or an item for an NPC in one of three modes chosen by type: 0 picks up a given item,
 * 1 draws from a building, and 2 walks to a terrain cell. OnInit reads the removecmd flag, the
 * type, the target and the count from its arguments. For the non-item modes, the list ends in a
 * ToilDo that calls the static _OnToilDo with the reserved item IDs in P1 and the count in P2.
 * That method either splits the locked water items of a WaterTank into the NPC's bag or adds new
 * water items. The command is finished on leave only when the job was done and removecmd is set.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobObtainThing : JobBase
    {
        /// <summary>
        /// 0 means an item, 1 a building and 2 a terrain key; any other value takes the non-item
        /// branch with no goto toil.
        /// </summary>
        int type;
        ItemThing item;
        BuildingThing building;
        int terrain;
        int count;
        bool removecmd;
        public JobObtainThing()
        {
        }

        /// <summary>
        /// Arguments are read in the order removecmd, type, target and count; the target is cast to
        /// match the type and is ignored for other types.
        /// </summary>
        protected override void OnInit(params object[] objs)
        {
            type = 0;
            item = null;
            building = null;
            terrain = 0;
            count = 0;
            removecmd = (bool)objs[0];
            type = (int)objs[1];
            if (this.type == 0)
            {
                item = (ItemThing)objs[2];
            }
            else if (this.type == 1)
            {
                building = (BuildingThing)objs[2];
            }
            else if (this.type == 2)
            {
                terrain = (int)objs[2];
            }
            count = (int)objs[3];
        }
        protected override bool OnCheckFaildCondition()
        {
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            int needCount = this.count;

            List<ToilBase> tlist = new List<ToilBase>();
            if (this.type == 0)
            {
                // Only up to the item's free count is locked and picked up; for example, count 8
                // with 5 free gives 5.
                needCount = UnityEngine.Mathf.Min(this.count, this.item.FreeCount);
                tlist.Add(new ToilLockThing(item, needCount));
                var tgg = ToilGoto.GotoThing(this.item);
                tlist.Add(tgg);
                tgg.SetFogFind(true);
                tlist.Add(new ToilLockThing(item, needCount, true));
                tlist.Add(new ToilPickUp(this.item, needCount, 0, true, false));
            }
            else
            {
                int workIndex = 0;
                float sec = 10;
                List<ItemThing> oList = null;
                if (this.type == 1)
                {
                    workIndex = this.building.CheckWorkSpace();
                    // A workspace index of 0 fails the assertion.
                    GException.G_Assert(workIndex > 0);
                    // A WaterTank takes 2 time units instead of 10 and draws from its own bag.
                    if (this.building.def.Name == "WaterTank")
                    {
                        sec = 2;
                        int needc = 0;
                        // needc reports the shortfall; for example, a request of 10 with needc 3
                        // leaves 7 to lock.
                        oList = this.building.Bag.FindItem("Item_Water", needCount, out needc);
                        GException.G_Assert(oList != null);
                        int hadCount = needCount;
                        if (needc > 0)
                        {
                            hadCount -= needc;
                        }
                        // needCount is reduced to the available amount, so the ToilDo count
                        // matches what was locked.
                        needCount = hadCount;
                        // Locks are spread across the found stacks; for example, 7 over stacks of
                        // 5 and 5 locks 5 and then 2.
                        for (int i = 0; i < oList.Count; ++i)
                        {
                            int have = UnityEngine.Mathf.Min(oList[i].FreeCount, hadCount);
                            tlist.Add(new ToilLockThing(oList[i], have));
                            hadCount -= have;
                            if (hadCount <= 0) break;
                        }
                    }
                    // The workspace is locked after any water locks, for every building.
                    tlist.Add(new ToilLockWorkSpace(this.building, workIndex));
                }
                if (this.type == 2)
                {
                    var tgg = ToilGoto.GotoGrid(this.terrain);
                    tlist.Add(tgg);
                    tgg.SetFogFind(true);
                }
                if (this.type == 1)
                {
                    var tgg = ToilGoto.GotoThing(this.building, g_emPathEndMode.Touch, workIndex);
                    tlist.Add(tgg);
                    tgg.SetFogFind(true);
                    tlist.Add(new ToilJump2Building(this.building, workIndex));
                }

                // The ID list exists only for the WaterTank path; otherwise P1 wraps null.
                List<int> outids = null;
                if (oList != null)
                {
                    outids = new List<int>();
                    foreach (var one in oList)
                    {
                        outids.Add(one.ID);
                    }
                }
                tlist.Add(new ToilDo("_OnToilDo", sec, TFMgr.Get("打水"), "gain"){P1 = ExParam.Create(outids), P2 = ExParam.Create(needCount)});
            }
            return tlist;
        }

        public static void _OnToilDo(ToilDo data, bool did)
        {
            Npc npc = data.npc;
            var JobObtainThing = data.Job as JobObtainThing;
            // Uses the same WaterTank test as GetToilList, so the items in P1 match the locks
            // taken there.
            if(JobObtainThing.type == 1 && JobObtainThing.building.def.Name == "WaterTank")
            {
                List<int> items = data.P1.GetOtherValue<List<int>>();
                int needCount = data.P2.Get<int>();
                for(int i = 0; i < items.Count; ++i)
                {
                    var th = ThingMgr.Instance.FindThingByID(items[i]);
                    // The amount returned by UnLockAllByOwner is split off the stack and moved
                    // through the hand into the bag; the loop stops once the count is met.
                    int have = th.Lock.UnLockAllByOwner(data.npc);
                    var tt = (th as ItemThing).Split(have);
                    npc.PickItem(tt);
                    npc.MoveItemInHand2Bag();
                    needCount -= have;
                    if(needCount <= 0) break;
                }
            }
            else
            {
                // For other buildings and for terrain, water of the P2 count is added to the bag,
                // then picked into the hand and moved back to the bag.
                ItemThing gg = npc.Bag.AddItem("Item_Water", data.P2.Get<int>());
                npc.PickItem(gg);
                npc.MoveItemInHand2Bag();
            }
        }
        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
        }
        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // removecmd lets the caller keep the command alive after a completed job.
            if(Did && CMD != null &&this.removecmd)
            {
                CMD.FinishCommand();
            }
        }
    };
}
