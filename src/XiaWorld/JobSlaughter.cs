/*
 * Walks an NPC to the command's owner NPC, kills it if it is not already a corpse, then slaughters
 * the corpse. The command is finished when the job completed.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobSlaughter : JobBase
	{
		public JobSlaughter()
		{
		}

		protected override void OnInit(params object[] objs)
		{
		}

		protected override bool OnCheckFaildCondition()
		{
			return true;
		}

		protected override List<ToilBase> GetToilList()
		{
			List<ToilBase> list = new List<ToilBase>();
			list.Add(ToilGoto.GotoThing(CMD.OwnerThing, g_emPathEndMode.Touch, 0, false, TFMgr.Get("前往")));
			// The kill step is added only for a living target, so ToilSlaughter is given a corpse.
			if (!(CMD.OwnerThing as Npc).IsCorpse)
			{
				list.Add(new ToilDo("_Kill", 1.1f, TFMgr.Get("击杀"), "kszdpugong4"));
			}
			list.Add(new ToilSlaughter(CMD.OwnerThing as Npc));
			return list;
		}

		public static void _Kill(ToilDo data, bool did)
		{
			// The target is reached through the toil's job command, since this static callback has
			// no job instance.
			Npc npc = data.Job.CMD.OwnerThing as Npc;
			npc.ChangeToCorpse(false);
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
