/*
 * Sends an NPC to the grid of the command's owner NPC and idles there for 5 seconds. When the job
 * completed, it unequips everything from the target and finishes the command. The target is saved
 * by ID and looked up again on load.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobSeachNpc : JobBase
	{
		private Npc Target;

		public JobSeachNpc()
		{
		}

		protected override void OnInit(params object[] objs)
		{
			Target = (CMD.OwnerThing as Npc);
			GException.G_Assert(Target != null, null);
		}

		protected override void OnGetSaveData(SL_Job data)
		{
			// The target's ID is stored in nP1; OnAfterLoad casts the found thing back to Npc.
			data.nP1 = Target.ID;
		}

		protected override void OnAfterLoad(SL_Job data)
		{
			Target = (ThingMgr.Instance.FindThingByID(data.nP1) as Npc);
		}

		protected override bool OnCheckFaildCondition()
		{
			return true;
		}

		protected override List<ToilBase> GetToilList()
		{
			return new List<ToilBase>
			{
				ToilGoto.GotoGrid(Target.Key, g_emPathEndMode.Touch, null),
				new ToilIdle(5f, false, TFMgr.Get("搜索"), "gain", false, 0f)
			};
		}

		protected override void OnLeaveJob(KStateQUnit unit)
		{
			if (base.Did && CMD != null)
			{
				Target.Equip.UnEquipAll(true);
				CMD.FinishCommand(false, false);
			}
		}

		protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
		{
		}
	}
}
