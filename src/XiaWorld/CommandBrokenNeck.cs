/*
 * A grid-anchored command at targetkey that may also hold a building, passed as the second init
 * argument, by locking it and storing its ID. OnFinished looks the building up again to release
 * the lock, so a destroyed building is skipped. CouldBeFind checks the optional building's
 * validity and free workspace. It then requires every ItemCost of the worker's current neck to be
 * found in its bag or, failing that, on the map.
 */
using XiaWorld;
using Newtonsoft.Json;
namespace XiaWorld
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class CommandBrokenNeck : Command
	{
		[JsonProperty]
		public int targetkey;
		[JsonProperty]
		public int buildingID;
		public CommandBrokenNeck()
		{
		}
		public override int IconGridKey => targetkey;
		public override int GridKey => targetkey;

		protected override void OnInit(params object[] objs)
		{
			targetkey = (int)objs[0];
			if (objs[1] != null)
			{
				Thing b = objs[1] as Thing;
				buildingID = b.ID;
				b.Lock.Lock(this, 1);
			}
		}
		protected override void OnFinished(bool did)
		{
			Thing thing = ThingMgr.Instance.FindThingByID(buildingID);
			if (thing != null)
			{
				thing.Lock.UnLockAllByOwner(this);
			}
		}
		protected override bool CouldBeFind(Npc npc)
		{
			bool b = base.CouldBeFind(npc);
			if (!b)
				return false;

			if (buildingID != 0)
			{
				BuildingThing building = (ThingMgr.Instance.FindThingByID(buildingID) as BuildingThing);
				if (building == null || !building.IsValid)
				{
					// Clearing buildingID makes later checks ignore a building that is gone.
					buildingID = 0;
				}
				else
				{
					// A worker already in the building returns true at once, skipping the item
					// cost search below.
					if (npc.InBuilding == building)
					{
						return true;
					}
					if (building.CheckWorkSpace(true) <= 0)
					{
						return false;
					}

				}
			}

			GongStageNeck neck = npc.PropertyMgr.Practice.CurNeck;

			foreach(var cost in neck.ItemCost)
            {
				int i;
				ItemThing f = npc.Bag.FindItem(cost.name,1,out i, false, cost.tag, cost.minlevel, cost.maxlevel);
				if (f == null)
				{
					//决定在岛上搜索一个
					f = npc.map.Things.FindItem(npc, 9999, cost.name, 0, true, cost.tag, cost.minlevel, cost.maxlevel, null, false);
					// A single cost found in neither the bag nor the map makes the whole command
					// unfindable.
					if (f == null)  //没找到
						return false;

				}

			}
			
			return true;
		}
	}
}
