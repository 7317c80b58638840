/*
 * Each instance serves one produce kind. It picks a MakeItem command of that kind and wraps it in
 * JobMakeItem.
 */
namespace XiaWorld
{
	public class BehaviourMakeItem : BehaviourBase
	{
		/// <summary>
		/// Set once in the constructor and compared against each command's ProduceKind.
		/// </summary>
		private g_emProduceKind Kind;

		public BehaviourMakeItem(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority, g_emProduceKind makekind) : base(kind, workkind, MPriority)
		{
			this.Kind = makekind;
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase jobBase = null;
			// The filter keeps commands of this Kind. The second delegate gives building-owned
			// commands ProducePriority × -10000 (priority 2 gives -20000) and any other command 0.
			Command command = CommandMgr.Instance.FindCommand("MakeItem", npc.Key, seachr, npc, (Command c) => (c as CommandMakeItem).ProduceKind == this.Kind, delegate(Command c)
			{
				int result;
				if (c.OwnerThing != null)
				{
					if (c.OwnerThing.ThingType == g_emThingType.Building)
					{
						BuildingThing bt = c.OwnerThing as BuildingThing;
						result = bt.def.Building.ProducePriority * -10000;
						return result;
					}
				}
				result = 0;
				return result;
			}, false, false, true);
			JobBase result2;
			if (command == null)
			{
				result2 = jobBase;
			}
			else
			{
				jobBase = JobMgr.Instance.CreateJob("JobMakeItem", command, new object[0]);
				result2 = jobBase;
			}
			return result2;
		}
	}
}
