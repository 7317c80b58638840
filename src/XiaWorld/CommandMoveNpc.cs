/*
 * CommandMoveNpc reports its Target grid as GridKey and is findable only when the base
 * CheckTouchPath gives a nonzero Touch path and the base Command check passes. OnInit expects the
 * target grid as a boxed int in objs[0].
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[Newtonsoft.Json.JsonObject(MemberSerialization.OptIn)]
	public class CommandMoveNpc : Command
	{
		public CommandMoveNpc()
		{
		}
		public override int GridKey
		{
			get
			{
				return this.Target;
			}
		}
		protected override bool CouldBeFind(Npc npc)
		{
			int num = base.CheckTouchPath(npc, null, g_emPathEndMode.Touch);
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
		protected override void OnInit(params object[] objs)
		{
			this.Target = (int)objs[0];
		}
		[JsonProperty]
		public int Target;
	}
}
