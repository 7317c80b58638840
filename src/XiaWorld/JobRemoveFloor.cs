/*
 * Walks an NPC next to the command's grid and removes its floor, finishing the command when the
 * job completed. OnInit asserts that the command's owner is a SpaceThing.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobRemoveFloor : JobBase
	{
		private SpaceThing space;

		public JobRemoveFloor()
		{
		}

		protected override void OnInit(params object[] objs)
		{
			space = (CMD.OwnerThing as SpaceThing);
			GException.G_Assert(space != null, null);
		}

		protected override bool OnCheckFaildCondition()
		{
			return true;
		}

		protected override List<ToilBase> GetToilList()
		{
			List<ToilBase> list = new List<ToilBase>();
			list.Add(ToilGoto.GotoGrid(space.Key, g_emPathEndMode.Touch, null));
			list.Add(new ToilRemoveFloor(space.Key));
			return list;
		}

		protected override void OnLeaveJob(KStateQUnit unit)
		{
			if (base.Did && CMD != null)
			{
				CMD.FinishCommand(false, false);
			}
		}

		protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
		{
		}
	}
}
