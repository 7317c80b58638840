/*
 * Handles a Plant command on a space. It equips a sickle when one is missing and available, clears
 * an unsuitable plant with JobCutoff, and otherwise returns JobPlant.
 */
using System.Collections.Generic;

namespace XiaWorld
{
	public class BehaviourPlant : BehaviourBase
	{
		public BehaviourPlant(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase result;
			JobBase jobBase = null;
			Command command = CommandMgr.Instance.FindCommand("Plant", npc.Key, seachr, npc, null, null, false, false, true);
			if (command == null)
			{
				result = jobBase;
			}
			else
			{
				// The command's owner is used as a SpaceThing whose ParentArea is an AreaPlant.
				SpaceThing st = command.OwnerThing as SpaceThing;
				// A space whose current thing is locked yields no job.
				if (st.CurThing != null && st.CurThing.Lock.IsLocked)
				{
					result = jobBase;
				}
				else
				{
					if (npc.Equip.FindTool("Item_SysSickle") == null)
					{
						ItemThing sysSickle = npc.map.Things.FindItem(npc, 9999, "Item_SysSickle", 0, false, null, 0, 9999, null, false);
						if (sysSickle != null && npc.CheckEquipCell(sysSickle) != default(g_emEquipType))
						{
							Command cmd = npc.AddCommand("EquipItem", new object[]
							{
								sysSickle
							});
							jobBase = JobMgr.Instance.CreateJob("JobEquipItem", cmd, new object[0]);
							result = jobBase;
							return result;
						}
					}
					// The existing plant is cut if it is not the area's PlantName, is dead, or is
					// past Seed_4th. A living plant of the right name at Seed_4th or earlier
					// stays, and JobPlant runs.
					if (st.CurThing != null && (st.CurThing.def.Name != (st.ParentArea as AreaPlant).PlantName || !(st.CurThing as PlantThing).IsAlive || (st.CurThing as PlantThing).PlantState > g_emPlantState.Seed_4th))
					{
						jobBase = JobMgr.Instance.CreateJob("JobCutoff", null, new object[]
						{
							new List<PlantThing>
							{
								st.CurThing as PlantThing
							},
							true
						});
						result = jobBase;
					}
					else
					{
						jobBase = JobMgr.Instance.CreateJob("JobPlant", command, new object[0]);
						result = jobBase;
					}
				}
			}
			return result;
		}
	}
}
