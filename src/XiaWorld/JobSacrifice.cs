/*
 * Carries an offering, either an item stack or an NPC, to the target named by the
 * CommandSacrifice, then calls the target's Lua Sacrifice_Thing. GetToilList picks the item or NPC
 * route from the owner's type. OnToilFinish reacts to the flagged toils. OnLeaveJob finishes the
 * command on success or restores its icon otherwise. OnAfterLoad rebuilds cs, it and npc from CMD.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XiaWorld;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobSacrifice : JobBase
	{
		private ItemThing it;

		private Npc npc;

		private CommandSacrifice cs;

		public JobSacrifice()
		{
		}

		protected override void OnPreStart(Npc npc)
		{
			base.OnPreStart(npc);
			// Caches the cast command, because GetToilList reads STargetId and Need from it.
			cs = (CMD as CommandSacrifice);
		}

		protected override void OnAfterLoad(SL_Job data)
		{
			base.OnAfterLoad(data);
			cs = (CMD as CommandSacrifice);
			Thing ownerThing = CMD.OwnerThing;
			it = (ownerThing as ItemThing);
			npc = (ownerThing as Npc);
		}

		protected override List<ToilBase> GetToilList()
		{
			Thing ownerThing = CMD.OwnerThing;
			switch (ownerThing.ThingType)
			{
			case g_emThingType.Item:
				it = (ownerThing as ItemThing);
				// With no free items left, null is returned instead of a toil list.
				if (it.FreeCount <= 0)
				{
					return null;
				}
				break;
			case g_emThingType.Npc:
				npc = (ownerThing as Npc);
				break;
			default:
				// Owners that are neither items nor NPCs give no toils.
				return null;
			}
			int sTargetId = cs.STargetId;
			int need = cs.Need;
			Thing thing = ThingMgr.Instance.FindThingByID(sTargetId);
			List<ToilBase> list = new List<ToilBase>();
			switch (ownerThing.ThingType)
			{
			case g_emThingType.Item:
			{
				// Takes at most what is needed: Need 10 with 4 free gives 4.
				int count = Mathf.Min(need, it.FreeCount);
				list.Add(new ToilLockThing(it, count, false, null, false));
				list.Add(ToilGoto.GotoThing(it, g_emPathEndMode.Touch, 0, false, null));
				list.Add(new ToilLockThing(it, count, true, null, false));
				list.Add(new ToilPickUp(it, count, 0, false, false).SetFlag("PickUp"));
				list.Add(ToilGoto.GotoThing(thing, g_emPathEndMode.Touch, 0, false, null));
				// The "Reach" flag makes OnToilFinish drop the carried item here and call
				// Sacrifice_Thing.
				list.Add(new ToilIdle(5f, false, null, "ketou", false, 0f).SetFlag("Reach"));
				break;
			}
			case g_emThingType.Npc:
				list.Add(new ToilLockThing(npc, 0, false, null, false));
				list.Add(ToilGoto.GotoThing(npc, g_emPathEndMode.Touch, 0, false, null));
				list.Add(new ToilLockThing(npc, 0, true, null, false));
				list.Add(new ToilPickUpNpc(npc, false).SetFlag("PickUp"));
				list.Add(ToilGoto.GotoThing(thing, g_emPathEndMode.Touch, 0, false, null));
				// Puts the NPC down at the target before the kneeling idle flagged "PutDownNpc".
				list.Add(new ToilPickUpNpc(npc, true));
				list.Add(new ToilIdle(5f, false, null, "ketou", false, 0f).SetFlag("PutDownNpc"));
				break;
			}
			return list;
		}

		protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
		{
			base.OnToilFinish(toil, state);
			// Only successful toils trigger effects.
			if (state != g_emJobToilState.Succeeded)
			{
				return;
			}
			switch (toil.Flag)
			{
			case "PutDownNpc":
			{
				Npc thing2 = CMD.OwnerThing as Npc;
				Thing thing3 = ThingMgr.Instance.FindThingByID(cs.STargetId);
				if (thing3 != null && thing3.luaclass != null)
				{
					thing3.luaclass.CallFunctionNoRs<Thing, int>("Sacrifice_Thing", thing2, thing2.Key);
				}
				break;
			}
			case "Reach":
			{
				Npc actor = toil.GetActor();
				// The carried item is put down and dropped on the actor's grid, then passed to
				// Sacrifice_Thing with that grid.
				ItemThing itm = actor.PutDownItem(0);
				actor.map.DropItem(itm, actor.Key, true, true, false, false, 0f, false);
				Thing thing = ThingMgr.Instance.FindThingByID(cs.STargetId);
				if (thing != null && thing.luaclass != null)
				{
					thing.luaclass.CallFunctionNoRs<Thing, int>("Sacrifice_Thing", itm, actor.Key);
				}
				break;
			}
			case "PickUp":
				// The icon is removed once the offering is picked up; OnLeaveJob sets it again if
				// the job did not complete.
				CMD.RemoveIcon();
				break;
			}
		}

		protected override void OnLeaveJob(KStateQUnit unit)
		{
			if (CMD != null)
			{
				if (base.Did)
				{
					CMD.FinishCommand(false, false);
				}
				else
				{
					CMD.SetIcon();
				}
			}
		}
	}
}
