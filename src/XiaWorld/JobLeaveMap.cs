/*
 * Makes an NPC leave the map, with an optional robbery on the way. When OnInit gets true as its
 * first argument, the toil list may first send the NPC to an outdoor building to set it on fire.
 * It then tries to send the NPC to an outdoor item to lock and pick up. In every case the list
 * ends with a walk to a reachable map-edge cell, the NPC's born cell, or an idle step.
 * OnToilFinish reacts to the flagged toils by starting the fire or sending messages, and
 * OnLeaveJob removes the NPC when the job was done and releases any item lock it still holds.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobLeaveMap : JobBase
    {
        /// <summary>
        /// Saved ID of the building chosen for the fire step; OnToilFinish looks the building up by
        /// this ID when the "Fire" toil succeeds.
        /// </summary>
        [JsonProperty]
        int BuildingId;
        /// <summary>
        /// Saved ID of the item chosen for the robbery, left at 0 when none was chosen; OnLeaveJob
        /// uses a nonzero value to release the worker's lock on that item.
        /// </summary>
        [JsonProperty]
        int ItemID;
        /// <summary>
        /// Not marked JsonProperty, so under opt-in serialization it is not saved; it is false
        /// unless OnInit receives true as its first argument.
        /// </summary>
        bool Rob;
        
        public JobLeaveMap()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            Rob = false;
            // The robbery flag is optional; with no arguments Rob stays false and the NPC only
            // walks out.
            if (objs.Length > 0)
            {
                Rob = (bool)objs[0];
            }
        }

        protected override bool OnCheckFaildCondition()
        {
            // The result is false exactly when the worker cannot act, and true otherwise.
            if (!Worker.CanDoAction) return false;
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
            List<ToilBase> tlist = new List<ToilBase>();
            
            if(Rob)
            {
                // Two separate 30% rolls apply: this one gates the whole fire search, and the
                // filter below rolls again for each candidate building.
                if(World.RandomRate(0.3f))
                {
                    //find fire building
                    BuildingThing bth = Worker.map.Things.FindBuilding(Worker, 20, null, 0, false, false, 0, 9999, (BuildingThing b)=>{
                        // Only buildings with no room qualify, and each candidate must also pass
                        // its own 30% roll.
                        return b.AtRoom == null && World.RandomRate(0.3f);
                    });
                    if(bth != null)
                    {
                        BuildingId = bth.ID;
                        tlist.Add(ToilGoto.GotoThing(bth).SetFlag("Fire"));
                    }
                }

                // The item search runs whenever Rob is true, whether or not a fire target was
                // found; it skips items inside a room and items whose "_StoneBox" tag check
                // returns a positive value.
                ItemThing iit = Worker.map.Things.FindItem(Worker, 100, null, 0, true, "_Rate", 0, 9999, (ItemThing it)=>{
                    return it.AtRoom == null && it.TagData.CheckTag("_StoneBox") <= 0;
                });
                if(iit != null)
                {
                    ItemID = iit.ID;
                    // The amount is the smallest of 30, the item's free count and the worker's
                    // carry capacity; for example, a free count of 50 and a capacity of 12 give
                    // 12. It is locked immediately, so the count is reserved before any toil runs.
                    int need = Mathf.Min(30, iit.FreeCount, Worker.GetCarryCount(iit.def));
                    iit.Lock.Lock(Worker, need);
                    tlist.Add(ToilGoto.GotoGrid(iit.Key).SetFlag("RobingItem"));
                    // The NPC idles at the item before locking it again with the final flag set
                    // and picking up the same reserved count.
                    tlist.Add(new ToilIdle(5, false, TFMgr.Get("犹豫不决"), "ksLRDL", false));
                    tlist.Add(new ToilLockThing(iit, need, true));
                    tlist.Add(new ToilPickUp(iit, need){Flag = "RobItem"});
                }
            }

            int toKey = 0;
            
            // The exit row or column is drawn between 30% and 60% of the grid size; for example, a
            // size of 100 gives the bounds 30 and 60.
            int start = World.RandomRange((int)(GridMgr.Inst.Size * 0.3f), (int)(GridMgr.Inst.Size * 0.6f));
            // The loop visits all four map sides, starting at a random side and wrapping around;
            // for example, first = 2 visits sides 2, 3, 0 and 1.
            int first = World.RandomRange(0, 4);
            for(int i = 0; i < 4; ++i)
            {
                int dir = first + i;
                if(dir >= 4)
                {
                    dir -= 4;
                }
                int key = 0;
                switch(dir)
                {
                    // Sides 0 and 1 fix the first coordinate at 0 or Size - 1, and sides 2 and 3
                    // fix the second. The other coordinate is start + i, so it shifts by one cell
                    // per side.
                    case 0:
                        key = GridMgr.Inst.P2Key(0, start + i);
                        break;
                    case 1:
                        key = GridMgr.Inst.P2Key(GridMgr.Inst.Size - 1, start + i);
                        break;
                    case 2:
                        key = GridMgr.Inst.P2Key(start + i, 0);
                        break;
                    case 3:
                        key = GridMgr.Inst.P2Key(start + i, GridMgr.Inst.Size - 1);
                        break;
                }
                // The callback records a cell that has a path for the worker and returns false,
                // and returns true for other cells. The outer loop does not break, so a later side
                // with a reachable cell overwrites the one found on an earlier side.
                GridMgr.Inst.DoAroundKey(key, 3, (int index, int node)=>{
                    if(Worker.map.CheckPath(Worker, node, g_emPathEndMode.OnPos) > 0)
                    {
                        toKey = node;
                        return false;
                    }
                    return true;
                });
            }
            // A key of 0 counts as "not found". FogFind is turned off on the goto toil after it is
            // added.
            if(toKey > 0)
            {
                var tgt = ToilGoto.GotoGrid(toKey, g_emPathEndMode.OnPos);
                tlist.Add(tgt);
                tgt.FogFind = false;
            }
            else
            {
                // With no reachable edge cell, the NPC falls back to its born cell; if that cell
                // has no path either, an idle toil using the digging animation ends the list.
                toKey = Worker.BornGrid;
                if(Worker.map.CheckPath(Worker, toKey, g_emPathEndMode.OnPos) > 0)
                {
                    var tgt = ToilGoto.GotoGrid(toKey, g_emPathEndMode.OnPos);
                    tlist.Add(tgt);
                    tgt.FogFind = false;
                }
                else
                {
                    tlist.Add(new ToilIdle(5, false, TFMgr.Get("挖地离开"), "wakeng", false));
                }
            }

            return tlist;
        }

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // A completed job removes the NPC: bDaNeng NPCs go through SpNpcMgr's escape, and all
            // others are destroyed.
            if(Did)
            {
                if(Worker.bDaNeng)
                {
                    SpNpcMgr.Instance.SpNpcEscape(Worker);
                }
                else
                {
                    Worker.DestroySelf();
                }
            }
            // This runs whether or not the job finished, so an interrupted robbery still frees the
            // count locked in GetToilList.
            if(ItemID != 0)
            {
                Thing iit = ThingMgr.Instance.FindThingByID(ItemID);
                if(iit != null)
                {
                    iit.Lock.UnLockAllByOwner(Worker);
                }
            }
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            // Only toils that succeeded trigger the side effects below.
            if(state == g_emJobToilState.Succeeded)
            {
                if(toil.Flag == "Fire")
                {
                    // The building is looked up by its saved ID, and the fire is added only if it
                    // still exists.
                    Thing th = ThingMgr.Instance.FindThingByID(BuildingId);
                    if(th != null)
                    {
                        Worker.map.Spread.AddFireAtKey(th.Key);
                    }
                }
                else if(toil.Flag == "RobingItem")
                {
                    // UseOldMessage selects between the two message systems; each call passes the
                    // worker as its subject.
                    if(MessageMgr.UseOldMessage)
                    {
                        MsgMgr.Instance.AddMsg(53, Worker, null);
                    }
                    else
                    {
                        MessageMgr.Instance.AddMessage(10, new List<Thing>{Worker});
                    }
                }
                else if(toil.Flag == "RobItem")
                {
                    // The robbery message is sent only if the worker is actually holding an item,
                    // and it includes that item's name.
                    if(Worker.ItemInHand != null)
                    {
                        if(MessageMgr.UseOldMessage)
                        {
                            MsgMgr.Instance.AddMsg(44, Worker, Worker.ItemInHand.GetName());
                        }
                        else
                        {
                            MessageMgr.Instance.AddMessage(11, new List<Thing>{Worker}, Worker.ItemInHand.GetName());
                        }
                    }
                }
            }
        }
    };
}
