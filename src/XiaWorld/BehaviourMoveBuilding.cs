/*
 * Prepares a building move or setup. It first clears the target footprint of live plants, cutting
 * them and equipping an axe when one is available, and of loose items, carrying them out. Only
 * when the footprint is clear does it create JobMoveBuilding or JobSetupBuilding.
 */
using System.Collections.Generic;

namespace XiaWorld
{
	public class BehaviourMoveBuilding : BehaviourBase
	{
		public BehaviourMoveBuilding(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase jobBase = null;
			CommandMoveBuilding command = CommandMgr.Instance.FindCommand("MoveBuilding", npc.Key, seachr, npc, null, null, false, false, true, false) as CommandMoveBuilding;
			JobBase result;
			if (command == null)
			{
				result = jobBase;
			}
			else
			{
				// MoveToID names the destination building; the check returns no job if it is not
				// found as a BuildingThing.
				BuildingThing bt = ThingMgr.Instance.FindThingByID(command.MoveToID) as BuildingThing;
				if (bt == null)
				{
					result = jobBase;
				}
				else
				{
					// Each obstacle cell is checked first for a live plant whose lock FreeCount is
					// exactly 1. Only cells without such a plant are checked for items, and items
					// are ignored for virtual buildings.
					List<int> keys = bt.GetObstacleKeys();
					List<PlantThing> plants = null;
					List<ItemThing> items = null;
					for (int i = 0; i < keys.Count; i++)
					{
						PlantThing plant = npc.map.Things.GetThingAtGrid(keys[i], g_emThingType.Plant) as PlantThing;
						if (plant != null && plant.Lock.FreeCount == 1 && plant.IsAlive)
						{
							if (plants == null)
							{
								plants = new List<PlantThing>();
							}
							plants.Add(plant);
						}
						else if (!bt.IsVirtualBuilding)
						{
							ItemThing item = npc.map.Things.GetItemAtGrid(keys[i]);
							if (item != null)
							{
								// Any item with FreeCount 0 or less blocks the whole move, and
								// null is returned.
								if (item.FreeCount <= 0)
								{
									return null;
								}
								if (items == null)
								{
									items = new List<ItemThing>();
								}
								items.Add(item);
							}
						}
					}
					// Plants are handled before items, so items are carried out on a later check,
					// after no live plant remains.
					if (plants != null)
					{
						if (npc.Equip.FindTool("Item_SysAxe") == null)
						{
							ItemThing item2 = npc.map.Things.FindItem(npc, 9999, "Item_SysAxe", 0, false, null, 0, 9999, null, false);
							if (item2 != null && npc.CheckEquipCell(item2) != default(g_emEquipType))
							{
								Command cmd = npc.AddCommand("EquipItem", new object[]
								{
									item2
								});
								jobBase = JobMgr.Instance.CreateJob("JobEquipItem", cmd, new object[0]);
								result = jobBase;
								return result;
							}
						}
						jobBase = JobMgr.Instance.CreateJob("JobCutoff", null, new object[]
						{
							plants,
							true
						});
						result = jobBase;
					}
					else if (items != null)
					{
						jobBase = JobMgr.Instance.CreateJob("JobCarryOut", null, new object[]
						{
							items
						});
						result = jobBase;
					}
					else
					{
						// With a clear footprint, a Building owner means a move; any other owner
						// means a fresh setup.
						if (command.OwnerThing.ThingType == g_emThingType.Building)
						{
							jobBase = JobMgr.Instance.CreateJob("JobMoveBuilding", command, new object[0]);
						}
						else
						{
							jobBase = JobMgr.Instance.CreateJob("JobSetupBuilding", command, new object[0]);
						}
						result = jobBase;
					}
				}
			}
			return result;
		}
	}
}
