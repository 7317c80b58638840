/*
 * Moves an item or NPC named by a move-thing command to the command's owner thing, then hands the
 * result to the command definition's Lua script. OnPreStart and OnAfterLoad both cache the command
 * and split moveItem into it or npc, because these fields are not serialized and GetToilList reads
 * cs. Successful toils flagged "Reach", "PutDownNpc" or "MoveEnd" call MoveEnd, which runs the
 * SParam script only when one is set. GetDesc shows SParam2 when it is present.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld.SaveLoad;


namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class JobMoveThingTo : JobBase
    {
        /// <summary>
        /// These cached fields are not marked JsonProperty and are rebuilt from the command in
        /// OnPreStart and OnAfterLoad.
        /// </summary>
        ItemThing it;
        Npc npc;
        CommandMoveThingTo cs;
        
        public JobMoveThingTo()
        {
        }

        protected override void OnPreStart(Npc npc)
        {
            base.OnPreStart(npc);
            cs = CMD as CommandMoveThingTo;
			Thing th = cs.moveItem;
            it = th as ItemThing;
            this.npc = th as Npc;
        }

        protected override void OnAfterLoad(SL_Job data)
        {
            base.OnAfterLoad(data);
            cs = CMD as CommandMoveThingTo;
			Thing th = cs.moveItem;
            it = th as ItemThing;
            this.npc = th as Npc;
        }

        protected override List<ToilBase> GetToilList()
        {
			Thing moveItem = cs.moveItem;
			Thing owernThing = cs.OwnerThing;
			// With nothing to move, the worker only walks to the owner thing; the "MoveEnd" flag
			// still triggers the script, with a null moveItem.
			if (moveItem == null)
			{
                return new List<ToilBase>(){ToilGoto.GotoThing(owernThing, g_emPathEndMode.Touch, 0).SetFlag("MoveEnd")};
			}
			switch (moveItem.ThingType)
			{
			case g_emThingType.Item:
				it = moveItem as ItemThing;
				if (it.FreeCount <= 0)
				{
					// An item with no free count, or a thing that is neither an item nor an NPC,
					// makes this return null rather than a list.
					return null;
				}
				break;
			case g_emThingType.Npc:
				npc = moveItem as Npc;
				break;
			default:
				return null;
			}
			int sTargetId = cs.STargetId;
			int Need = cs.Need;
			List<ToilBase> tlist = new List<ToilBase>();
			switch (moveItem.ThingType)
			{
			case g_emThingType.Item:
            {
				// Takes the smaller of the requested count and the free count; for example, Need
				// 10 with 4 free gives 4.
				int c = Mathf.Min(Need, it.FreeCount);
				tlist.Add(new ToilLockThing(it, c, false));
				tlist.Add(ToilGoto.GotoThing(it));
				tlist.Add(new ToilLockThing(it, c, true));
				tlist.Add(new ToilPickUp(it, c){Flag = "PickUp"});
                // The item is dropped when the "Reach" toil succeeds, in OnToilFinish, not by a
                // toil of its own.
                tlist.Add(ToilGoto.GotoThing(owernThing).SetFlag("Reach"));
				break;
            }
			case g_emThingType.Npc:
				tlist.Add(new ToilLockThing(npc, 0, false));
				tlist.Add(ToilGoto.GotoThing(npc));
				tlist.Add(new ToilLockThing(npc, 0, true));
				tlist.Add(new ToilPickUpNpc(npc){Flag = "PickUp"});
				tlist.Add(ToilGoto.GotoThing(owernThing));
				tlist.Add(new ToilPickUpNpc(npc, true){Flag = "PutDownNpc"});
				break;
			}
            return tlist;
        }

        protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
        {
            base.OnToilFinish(toil, state);
            // The steps below run only for successful toils, after the base handler.
            if(state != g_emJobToilState.Succeeded) return;

            switch(toil.Flag)
            {
                case "PutDownNpc":
                {
                    // The NPC's key is read after it has been put down at the owner thing.
                    Npc moveNpc = cs.moveItem as Npc;
                    MoveEnd(moveNpc, moveNpc.Key, toil.GetActor());
                    break;
                }
                case "Reach":
                {
                    Npc moveNpc = toil.GetActor();
                    // The carried item is taken from the worker's hand and dropped on the worker's
                    // cell, and that cell is passed to the script.
                    var item = moveNpc.PutDownItem();
                    moveNpc.map.DropItem(item, moveNpc.Key);
                    MoveEnd(item, moveNpc.Key, moveNpc);
                    break;
                }
                case "MoveEnd":
                {
                    Npc moveNpc = toil.GetActor();
                    MoveEnd(null, moveNpc.Key, moveNpc);
                    break;
                }
            }
        }

        private void MoveEnd(Thing moveItem, int key, Npc npc)
        {
            // With no SParam script, reaching the destination has no further effect.
            if(string.IsNullOrEmpty(CMD.def.SParam))
            {
                return;
            }
            // The script receives the moved thing, the cell key and the command's owner thing
            // under the names "moveItem", "key" and "it".
            LuaMgr.Instance.NpcDoLua(npc, CMD.def.SParam, new Dictionary<string, object>()
            {
                {"moveItem", moveItem},
                {"key", key},
                {"it", CMD.OwnerThing},
            });
        }
        protected override void OnLeaveJob(KStateQUnit unit)
        {
            if(CMD != null && Did)
            {
                CMD.FinishCommand();
            }
        }


        public override string GetDesc()
        {
            // Uses the base description unless the command definition sets SParam2.
            if(CMD == null || string.IsNullOrEmpty(CMD.def.SParam2))
            {
                return base.GetDesc();
            }
            return CMD.def.SParam2;
        }
    };
}
