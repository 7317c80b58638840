/*
 * Decides when an npc may move the owner thing to the building whose ID is MoveToID, and removes
 * that destination when the command ends. A building owner must have no workers, no lock and a
 * walkable touch grid; an item owner needs a Touch path; owners of other types get no reachability
 * test. The destination must exist, be a valid BuildingThing and offer a walkable touch grid
 * before the base check runs.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[Newtonsoft.Json.JsonObject(MemberSerialization.OptIn)]
	public class CommandMoveBuilding : Command
	{
		public CommandMoveBuilding()
		{
		}
		protected override bool CouldBeFind(Npc npc)
		{
			bool flag = OwnerThing.ThingType == g_emThingType.Building;
			if (flag)
			{
				BuildingThing buildingThing = OwnerThing as BuildingThing;
				bool flag2 = buildingThing.WorkerCount > 0 || buildingThing.Lock.IsLocked;
				if (flag2)
				{
					return false;
				}
				bool flag3 = buildingThing.GetWalkAbleTouchGrid(npc.Key, false, true, true) == 0;
				if (flag3)
				{
					return false;
				}
			}
			else
			{
				bool flag4 = OwnerThing.ThingType == g_emThingType.Item;
				if (flag4)
				{
					bool flag5 = npc.map.CheckPath(npc, OwnerThing.Key, g_emPathEndMode.Touch, false, true) <= 0;
					if (flag5)
					{
						return false;
					}
				}
			}
			BuildingThing buildingThing2 = ThingMgr.Instance.FindThingByID(this.MoveToID) as BuildingThing;
			bool flag6 = buildingThing2 == null || !buildingThing2.IsValid || buildingThing2.GetWalkAbleTouchGrid(npc.Key, false, true, true) == 0;
			return !flag6 && base.CouldBeFind(npc);
		}
		protected override void OnInit(params object[] objs)
		{
			// objs[0] must be a boxed int; base.OnInit then receives the same arguments.
			this.MoveToID = (int)objs[0];
			base.OnInit(objs);
		}
		/// <summary>
		/// The command becomes removable once the destination thing is gone or invalid.
		/// </summary>
		protected override bool CheckRemoveAble()
		{
			Thing thing = ThingMgr.Instance.FindThingByID(this.MoveToID);
			bool flag = thing == null || !thing.IsValid;
			return flag;
		}
		/// <summary>
		/// Whether or not the move was done, a destination that still exists is removed, and a
		/// building owner leaves its waiting state through QuitWaitMove.
		/// </summary>
		protected override void OnFinished(bool did)
		{
			Thing thing = ThingMgr.Instance.FindThingByID(this.MoveToID);
			bool flag = thing != null;
			if (flag)
			{
				ThingMgr.Instance.RemoveThing(thing, true, false);
				bool flag2 = OwnerThing.ThingType == g_emThingType.Building;
				if (flag2)
				{
					(OwnerThing as BuildingThing).QuitWaitMove();
				}
			}
		}
		[JsonProperty]
		public int MoveToID;
	}
}
