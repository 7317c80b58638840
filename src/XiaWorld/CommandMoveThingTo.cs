/*
 * Tracks a request to move the thing with ID STargetId to the owner thing, optionally reserved for
 * the npc DoNpcId, and decides which npc may take it. The moveItem reference is not serialized:
 * OnInit and OnAfterLoad look it up by ID and hook its destroy event, and OnTargetDestory clears
 * both ID and reference so later checks skip the item.
 */
using System;
using Newtonsoft.Json;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class CommandMoveThingTo : Command
	{
		public CommandMoveThingTo()
		{
		}
		protected override void OnInit(params object[] objs)
		{
			base.OnInit(objs);
			// Arguments are positional: the target ID and Need are read only when at least two
			// entries exist, DoNpcId only with a third; Convert.ToInt32 accepts any convertible
			// boxed value.
			bool flag = objs.Length >= 2;
			if (flag)
			{
				this.STargetId = Convert.ToInt32(objs[0]);
				this.Need = Convert.ToInt32(objs[1]);
				this.moveItem = ThingMgr.Instance.FindThingByID(this.STargetId);
			}
			bool flag2 = objs.Length >= 3;
			if (flag2)
			{
				this.DoNpcId = Convert.ToInt32(objs[2]);
			}
			bool flag3 = this.moveItem != null;
			if (flag3)
			{
				// Unsubscribing before subscribing keeps a single handler even when init or load
				// runs again.
				this.moveItem.EventOnDestroy -= this.OnTargetDestory;
				this.moveItem.EventOnDestroy += this.OnTargetDestory;
			}
			// A non-Actable owner is made Actable, since CommandMgr's searches skip non-Actable
			// owners unless DisCheckAct is set.
			bool flag4 = !this.OwnerThing.Actable;
			if (flag4)
			{
				this.OwnerThing.SetActable(true);
			}
		}
		protected override bool CouldBeFind(Npc npc)
		{
			bool flag = !this.CheckThing(this.OwnerThing, npc);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = this.moveItem != null && !this.CheckThing(this.moveItem, npc);
				if (flag2)
				{
					result = false;
				}
				else
				{
					// Rejects an npc that would be moving itself.
					bool flag3 = (object)this.moveItem == (object)npc;
					if (flag3)
					{
						result = false;
					}
					else
					{
						bool flag4 = this.DoNpcId > 0 && npc.ID != this.DoNpcId;
						if (flag4)
						{
							result = false;
						}
						else
						{
							// Without a reserved npc, disciples never take the order.
							bool flag5 = this.DoNpcId <= 0 && npc.IsDisciple;
							result = (!flag5 && base.CouldBeFind(npc));
						}
					}
				}
			}
			return result;
		}
		private bool CheckThing(Thing thing, Npc npc)
		{
			bool flag = thing == null;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				// A thing must be on the ground (AtG) and have a nonzero OnPos path from the npc.
				bool flag2 = !thing.AtG;
				if (flag2)
				{
					result = false;
				}
				else
				{
					int num = base.CheckTouchPath(npc, thing, g_emPathEndMode.OnPos);
					bool flag3 = num == 0;
					if (flag3)
					{
						result = false;
					}
					else
					{
						result = true;
					}
				}
			}
			return result;
		}
		public override void OnAfterLoad()
		{
			base.OnAfterLoad();
			this.moveItem = ThingMgr.Instance.FindThingByID(this.STargetId);
			bool flag = this.moveItem != null;
			if (flag)
			{
				this.moveItem.EventOnDestroy -= this.OnTargetDestory;
				this.moveItem.EventOnDestroy += this.OnTargetDestory;
			}
		}
		private void OnTargetDestory(Thing thing)
		{
			this.STargetId = 0;
			this.moveItem = null;
		}
		public Thing moveItem { get; private set; }
		[JsonProperty]
		public int STargetId;
		[JsonProperty]
		public int Need;
		[JsonProperty]
		public int DoNpcId;
	}
}
