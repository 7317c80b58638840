/*
 * CommandMoveTo stores the target grid from objs[0] and is findable whenever the npc has an OnPos
 * path there; the base Command check is not consulted.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[Newtonsoft.Json.JsonObject(MemberSerialization.OptIn)]
	public class CommandMoveTo : Command
	{
		public CommandMoveTo()
		{
		}
		protected override bool CouldBeFind(Npc npc)
		{
			return npc.map.CheckPath(npc, this.target, g_emPathEndMode.OnPos, false, true) > 0;
		}
		protected override void OnInit(params object[] objs)
		{
			this.target = (int)objs[0];
		}
		[JsonProperty]
		public int target;
	}
}
