/*
 * A sacrifice command that names a target thing by STargetId and a Need count, both saved. OnInit
 * and OnAfterLoad look the target up and subscribe OnTargetDestory, which clears both the ID and
 * the reference when the target is destroyed. It becomes removable once the target is gone or its
 * NeedSarifice flag is 0.
 */
using System;
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class CommandSacrifice: Command
	{
		[JsonProperty]
		public int STargetId;
		[JsonProperty]
		public int Need;
		//目标物品，
		private Thing target = null;
		public CommandSacrifice()
		{
		}
		protected override void OnInit(params object[] objs)
		{
			base.OnInit(objs);
			STargetId = Convert.ToInt32(objs[0]);
			Need =  Convert.ToInt32(objs[1]);
			this.target = ThingMgr.Instance.FindThingByID(STargetId);
			if (this.target != null)
			{
				// Removing the handler before adding it keeps exactly one subscription, even if
				// init and load both run on the same target.
				this.target.EventOnDestroy -= OnTargetDestory;
				this.target.EventOnDestroy += OnTargetDestory;
			}
			if (!OwnerThing.Actable)
			{
				OwnerThing.SetActable(true);
			}
		}

        protected override bool CouldBeFind(Npc npc)
		{
			// The owner must be on the map and not being picked. The worker must not be the
			// command's owner, and the target must still exist.
			if (!this.OwnerThing.AtG)
				return false;
			if (this.m_nOwnerID == npc.ID)
				return false;
			if (this.target == null)
				return false;
			if (this.OwnerThing.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_BEPICK))
				return false;
			// The worker needs a path onto the owner's position and a reachable touch grid next to
			// the target.
			int haspath = CheckTouchPath(npc, this.OwnerThing, g_emPathEndMode.OnPos);
			if (haspath == 0)
				return false;
			if (this.target.GetWalkAbleTouchGrid(npc.Key, false, true) == 0)
				return false;
			return base.CouldBeFind(npc);
		}

		public override void OnAfterLoad()
		{
			base.OnAfterLoad();
			this.target = ThingMgr.Instance.FindThingByID(this.STargetId);
			if (this.target != null)
			{
				this.target.EventOnDestroy -= OnTargetDestory;
				this.target.EventOnDestroy += OnTargetDestory;
			}
		}
		protected override bool CheckRemoveAble()
		{
			return this.target == null || this.target.CheckSpecialFlag(g_emNpcSpecailFlag.NeedSarifice) == 0;
		}
		void OnTargetDestory(Thing thing)
		{
			STargetId = 0;
			this.target = null;
		}
	}
}
