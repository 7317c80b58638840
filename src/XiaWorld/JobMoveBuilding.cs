/*
 * Moves a building, or an already-packed building box item, to the position of the thing named by
 * the command's MoveToID. For a building, the worker walks to it and packs it during a timed idle;
 * on success the building is picked up and a box item carrying its ID goes into the worker's hand.
 * For an item, the worker locks the box and picks it up. Both paths then walk to the target thing,
 * and the "Put" step removes that thing, places the packed building at its key and rotation, and
 * removes the box. Building and Item are saved as nP1 and nP2 and looked up again after load.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;


namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMoveBuilding : JobBase
    {

        BuildingThing Building;
        ItemThing Item;
        
        public JobMoveBuilding()
        {
        }

        protected override void OnInit(params object[] objs)
        {
            // OwnerThing is cast both ways; each field is null when the owner is not of that type.
            Building = CMD.OwnerThing as BuildingThing;
            Item = CMD.OwnerThing as ItemThing;
        }

        protected override void OnGetSaveData(SL_Job data)
        {
            // Only IDs are saved; OnAfterLoad treats a value above 0 as present and resolves it
            // again.
            if(Building != null)
            {
                data.nP1 = Building.ID;
            }
            if(Item != null)
            {
                data.nP2 = Item.ID;
            }
        }
        protected override void OnAfterLoad(SL_Job data)
        {
            if(data.nP1 > 0)
            {
                Building = ThingMgr.Instance.FindThingByID(data.nP1) as BuildingThing;
            }
            if(data.nP2 > 0)
            {
                Item = ThingMgr.Instance.FindThingByID(data.nP2) as ItemThing;
            }
        }
        protected override bool OnCheckFaildCondition()
        {
            // Returns false when the destination thing no longer exists or is not valid.
            Thing th = ThingMgr.Instance.FindThingByID((CMD as CommandMoveBuilding).MoveToID);
            if(th == null || !th.IsValid)
            {
                return false;
            }
            return true;
        }

        protected override List<ToilBase> GetToilList()
        {
			List<ToilBase> tlist = new List<ToilBase>();

            if(Building != null)
            {
                tlist.Add(ToilGoto.GotoThing(Building));
                // Packing time defaults to 5 and otherwise is WorkToMake divided by work
                // efficiency times BuildingRemoveSpeed; for example, 60 / (1.5 × 2) = 20.
                float timerate = 5;
                if(Building.def.Building.BeMade != null)
                {
                    timerate = Building.def.Building.BeMade.WorkToMake / (Worker.GetWorkEfficiency(this) * Worker.GetProperty("BuildingRemoveSpeed"));
                }
                tlist.Add(new ToilIdle(timerate, false, TFMgr.Get("打包建筑"), "assemble", false){Flag = "Pick"});
            }
            if(Item != null)
            {
                // The box is locked, reached with the move lock set, locked again with the final
                // flag, and then one unit is picked up.
                tlist.Add(new ToilLockThing(Item));
                tlist.Add(ToilGoto.GotoGrid(Item.Key).SetMoveLock(true));
                tlist.Add(new ToilLockThing(Item, 0, true));
                tlist.Add(new ToilPickUp(Item, 1));
            }
            // The destination is looked up again by ID, so its current position is used.
            Thing th = ThingMgr.Instance.FindThingByID((CMD as CommandMoveBuilding).MoveToID);
            tlist.Add(ToilGoto.GotoThing(th));
            tlist.Add(new ToilSetupBuilding((CMD as CommandMoveBuilding).MoveToID){Flag = "Put"});

            return tlist;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            if(state == g_emJobToilState.Succeeded)
            {
                if(toil.Flag == "Pick")
                {
                    NeedCMD = false;
                    Building.PickUp();

                    // The new box records the building's ID in PackBuilding; the "Put" step uses
                    // that ID to find the building, and the box's name is the building's name plus
                    // a packing suffix.
                    ItemThing iit = ThingMgr.Instance.AddItemThing(0, "Item_BuildingBox", Worker.map);
                    iit.PackBuilding = Building.ID;
                    iit.SetName(Building.GetName() + TFMgr.Get("打包"));
                    Worker.PickItem(iit);
                }
                else if(toil.Flag == "Put")
                {
                    //must get new position!
                    Thing th = ThingMgr.Instance.FindThingByID((CMD as CommandMoveBuilding).MoveToID);
                    // The target key is read before the destination thing is picked up and
                    // removed.
                    int nTargetKey = th.Key;
                    th.PickUp();
                    ThingMgr.Instance.RemoveThing(th, true, false);

                    // The building is found through the PackBuilding ID of the box in the worker's
                    // hand, then takes the destination's direction and key.
                    BuildingThing bt = ThingMgr.Instance.FindThingByID(Worker.ItemInHand.PackBuilding) as BuildingThing;
                    bt.Rot(th.Dir);
                    bt.SetPostion(nTargetKey, false, true, true);
                    if(bt.Helper != null)
                    {
                        bt.Helper.OnPutDown();
                    }
                    if(bt.AtRoom != null)
                    {
                        bt.View.EnterRoom();
                    }
                    bt.QuitWaitMove();

                    // PackBuilding is cleared before the box is removed, leaving the placed
                    // building with no box pointing to it.
                    ItemThing iit = Worker.PutDownItem();
                    iit.PackBuilding = 0;
                    ThingMgr.Instance.RemoveThing(iit, false, false);
                }
            }
        }
        protected override void OnLeaveJob(KStateQUnit unit)
        {
            // The command is finished on every leave, whether or not the job completed.
            if(CMD != null)
            {
                CMD.FinishCommand();
            }
        }
    };
}
