/*
 * CommandMine is findable only when the npc has a nonzero Touch path to the owner's grid and the
 * base Command check also passes; the path test runs first.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[Newtonsoft.Json.JsonObject(MemberSerialization.OptIn)]
	public class CommandMine : Command
	{
		public CommandMine()
		{
		}
		protected override bool CouldBeFind(Npc npc)
		{
			int num = npc.world.map.CheckPath(npc, OwnerThing.Key, g_emPathEndMode.Touch, false, true);
			bool flag = num == 0;
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = !base.CouldBeFind(npc);
				if (flag2)
				{
					result = false;
				}
				else
				{
					result = true;
				}
			}
			return result;
		}
	}
}
