/*
 * Runs a job that brings food or water to the Npc that owns the command. OnInit reads isfood from
 * objs[0], the source mode from WorkParam2, and the source from WorkParam1: an item, a terrain
 * grid key or a building, depending on the mode. GetToilList then chains toils: lock the source,
 * walk there, produce or take one item, pick it up, walk to the Npc and hand it over with
 * ToilFeed. Negative modes only pretend to feed: the worker walks to a grid and idles, and
 * OnToilFinish raises the Npc's need directly. OnLeaveJob closes the command when it is an eat
 * command.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobFeedHim : JobBase
    {
        private ItemThing item;
        private int where = 0; // 0. 从地上捡，1. 从背包拿,2从地形拿  3.从建筑取
        private int terrainkey;
        private BuildingThing building;
        public bool isfood = true; /// 是否为食物，否则是水
        public JobFeedHim()
        {
        }

        /// <summary>
        /// Resets all source fields first, so only the field that matches the current mode is set.
        /// The cast of objs[0] to bool throws if the first argument is missing or not a bool.
        /// </summary>
        protected override void OnInit(params object[] objs)
        {
            this.item = null;
            this.terrainkey = 0;
            this.building = null;
            this.isfood = (bool)objs[0];
            this.where = (int)this.CMD.WorkParam2;
            // Negative modes keep WorkParam1 as a grid key, which the fake-feed toils walk to.
            if (where < 0) //虚假喂食
            {
                this.terrainkey = (int)this.CMD.WorkParam1;
            }
            else if (this.where < 2)
            {

                this.item = (this.CMD.WorkParam1 as ItemThing);
            }
            else if  (where == 2)
            {
                //地形喂食
                this.terrainkey = (int)this.CMD.WorkParam1;
            }
            else if(where==3)
            {
                this.building = (BuildingThing)this.CMD.WorkParam1;
            }
        }

        /// <summary>
        /// Returns false once the fed Npc has become a corpse.
        /// </summary>
        protected override bool OnCheckFaildCondition()
        {
            Npc nPC = this.CMD.OwnerThing as Npc;
            return !nPC.IsCorpse;
        }

        protected override List<ToilBase> GetToilList()
        {
            // Any negative mode other than -1 or -2 makes GetFakeFeedToilList return null.
            if(where <0)
            {
                return GetFakeFeedToilList(where);
            }
            List<ToilBase> list = new List<ToilBase>();
            int iTerrain = -1;
            if (this.where < 2)
            {
                list.Add(new ToilLockThing(this.item, 1));
            }
            else if (where == 3)
            {
                // The building must report a free workspace index above zero. That index is locked
                // and later passed to GotoThing and ToilJump2Building.
                iTerrain = building.CheckWorkSpace();
                GException.G_Assert(iTerrain > 0);
                list.Add(new ToilLockWorkSpace(building, iTerrain));
                // A WaterTank supplies existing water from its own bag rather than creating it.
                // The found item is stored in item, so the lock and pickup steps below also run
                // for this mode.
                if (building.def.Name == "WaterTank")
                {
                    int numLeft = 0;
                    List<ItemThing> ii = building.Bag.FindItem("Item_Water", 1, out numLeft, true);
                    GException.G_Assert(ii != null);
                    item = ii[0];
                    list.Add(new ToilLockThing(ii[0] as ItemThing, 1));
                }
            }

            if (this.where == 0)
            {
                list.Add(ToilGoto.GotoGrid(this.item.Key, g_emPathEndMode.Touch));
            }

            if(this.where == 2)
            {
                list.Add(ToilGoto.GotoGrid(this.terrainkey, g_emPathEndMode.OnPos));
                // The string names the static _OnToilDo1 below, which puts a new mud or water item
                // into the worker's bag and picks it up.
                list.Add(new ToilDo("_OnToilDo1", 1f, this.isfood ? TFMgr.Get("挖土") : TFMgr.Get("打水"), "gain"));
            }
            if (this.where == 3)
            {
                list.Add(ToilGoto.GotoThing(building, g_emPathEndMode.Touch,iTerrain));
                list.Add(new ToilJump2Building(building, iTerrain));
                list.Add(new ToilDo("_OnToilDo2", 2f, this.isfood ? TFMgr.Get("挖土") : TFMgr.Get("打水"), "gain"));
                // Passing null with the true flag ends the jump into the building after the work
                // toil.
                list.Add(new ToilJump2Building(null, 0, true));

            }
            // Item is set only for modes 0 and 1 and for a WaterTank. For mode 2 and for other
            // buildings, the item comes from the ToilDo callback instead.
            if (this.item != null)
            {

                list.Add(new ToilLockThing(this.item, 1, true));
                list.Add(new ToilPickUp(this.item, 1, 0).SetFlag("PickUp"));
            }
            list.Add(ToilGoto.GotoThing(this.CMD.OwnerThing, g_emPathEndMode.Touch));
                    
           
            list.Add(new ToilFeed(this.CMD.OwnerThing as Npc));
            return list;
        }

        /// <summary>
        /// Builds a walk-then-idle list for 5 seconds. The flag on the idle toil tells OnToilFinish
        /// whether food or water is added.
        /// </summary>
        List<ToilBase> GetFakeFeedToilList(int where)
        {
            List<ToilBase> list = null;
            switch (where)
            {
                case -1:
                    list = new List<ToilBase>();
                    list.Add(ToilGoto.GotoGrid(terrainkey, g_emPathEndMode.Touch));
                    list.Add(new ToilIdle(5f, false, TFMgr.Get("喂食"), "assemble").SetFlag("FakeFeedFood"));
                    break;
                case -2:
                    list = new List<ToilBase>();
                    list.Add(ToilGoto.GotoGrid(terrainkey, g_emPathEndMode.Touch));
                    list.Add(new ToilIdle(5f, false, TFMgr.Get("喂水"), "assemble").SetFlag("FakeFeedWater"));
                    break;
            }
            return list;
        }

        protected override void OnEnterJob(KStateQUnit unit)
        {
            if (this.item != null)
            {
                // Releases locks this command already holds on the item before its toils lock it
                // again.
                this.item.Lock.UnLockAllByOwner(this.CMD);
            }
          
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            // Failed or interrupted toils give nothing. Only the fake-feed flags act here, each
            // adding 100 to the Npc's Food or Water need and a memory to the worker.
            if (state != g_emJobToilState.Succeeded)
            {
                return;
            }
            Npc npc = this.CMD.OwnerThing as Npc;
            switch(toil.Flag)
            {  
                case "FakeFeedFood":
                    npc.Needs.AddNeedValue(g_emNeedType.Food, 100f);
                    Worker.AddMemery(string.Format(TFMgr.Get("喂{0}吃了东西"),npc.Name) );
                    break;
                case "FakeFeedWater":
                    npc.Needs.AddNeedValue(g_emNeedType.Water, 100f);
                    Worker.AddMemery(string.Format(TFMgr.Get("喂{0}喝了水"), npc.Name));
                    break;
            }
        }

        public static void _OnToilDo1(ToilDo data, bool did)
        {
            Npc npc = data.npc;
            JobFeedHim jobFeedHim = data.Job as JobFeedHim;
            ItemThing item = npc.Bag.AddItem(jobFeedHim.isfood ? "Item_GuanyinMud" : "Item_Water");
            npc.PickItem(item);
        }

        /// <summary>
        /// Used by building mode. Food is always created as mud, while water is created only when
        /// the building is not a WaterTank, since the tank's own water was already locked for
        /// pickup.
        /// </summary>
        public static void _OnToilDo2(ToilDo data, bool did)
        {
            Npc npc = data.npc;
            JobFeedHim jobFeedHim = data.Job as JobFeedHim;
            if (jobFeedHim.isfood)
            {
                ItemThing item = npc.Bag.AddItem("Item_GuanyinMud");
                npc.PickItem(item);
            }
            else if (jobFeedHim.building.def.Name != "WaterTank")
            {
                ItemThing item = npc.Bag.AddItem("Item_Water");
                npc.PickItem(item);
            }
        }

        /// <summary>
        /// Same outcome as _OnToilDo2, but reads the job's own fields and uses Worker instead of
        /// the toil's npc.
        /// </summary>
        protected void _OnToilDo(ToilDo data, bool did)
        {
            Npc npc = Worker;
            if (this.isfood)
            {
                ItemThing item = npc.Bag.AddItem("Item_GuanyinMud");
                npc.PickItem(item);
            }
            else if (building.def.Name != "WaterTank") 
            {
                ItemThing item = npc.Bag.AddItem("Item_Water");
                npc.PickItem(item);
            }
        }

        

        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // Only commands of type CommandEatItem are finished here, and only after the job
            // actually did its work.
            if (this.Did && this.CMD != null && (CMD is CommandEatItem))
            {
                this.CMD.FinishCommand();
            }
        }
    }
}
