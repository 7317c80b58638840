/*
 * CommandIamDemon is findable by an npc only when the base Command check accepts that npc and its
 * HealthState is Normal; any other health state hides the order from it.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[Newtonsoft.Json.JsonObject(MemberSerialization.OptIn)]
	public class CommandIamDemon : Command
	{
		public CommandIamDemon()
		{
		}
		protected override bool CouldBeFind(Npc npc)
		{
			bool flag = base.CouldBeFind(npc);
			bool result;
			if (!flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = npc.HealthState != g_emNpcHealthState.Normal;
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
