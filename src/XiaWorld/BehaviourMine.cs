/*
 * Takes a Mine command near the NPC and returns JobMine. If the NPC has no Item_SysPickaxe
 * equipped and one lies on the map with a fitting equip cell, it returns a JobEquipItem for the
 * pickaxe instead.
 */
namespace XiaWorld
{
	public class BehaviourMine : BehaviourBase
	{
		public BehaviourMine(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase jobBase = null;
			Command command = CommandMgr.Instance.FindCommand("Mine", npc.Key, seachr, npc, null, null, false, false, true, false);
			JobBase result;
			if (command == null)
			{
				result = jobBase;
			}
			else
			{
				// If no usable pickaxe is found, mining goes ahead without the tool.
				if (npc.Equip.FindTool("Item_SysPickaxe") == null)
				{
					ItemThing item = npc.map.Things.FindItem(npc, 9999, "Item_SysPickaxe", 0, false, null, 0, 9999, null, false);
					if (item != null && npc.CheckEquipCell(item) != default(g_emEquipType))
					{
						Command cmd = npc.AddCommand("EquipItem", new object[]
						{
							item
						});
						jobBase = JobMgr.Instance.CreateJob("JobEquipItem", cmd, new object[0]);
						result = jobBase;
						return result;
					}
				}
				jobBase = JobMgr.Instance.CreateJob("JobMine", command, new object[0]);
				result = jobBase;
			}
			return result;
		}
	}
}
