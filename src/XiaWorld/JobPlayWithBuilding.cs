/*
 * Sends an NPC to a building to take fun from it: lock a work space, walk there, jump in, run the
 * FunBase, then jump out. The building comes from the first init argument and is saved and
 * restored by ID.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobPlayWithBuilding : JobBase
	{
		private BuildingThing build;

		/// <summary>
		/// When positive, used as the FunBase ID instead of CMD.WorkParam1; OnInit resets it to 0.
		/// </summary>
		public int FunID;

		public JobPlayWithBuilding()
		{
		}

		protected override void OnInit(params object[] objs)
		{
			FunID = 0;
			build = (objs[0] as BuildingThing);
		}

		protected override bool OnCheckFaildCondition()
		{
			// The job fails once the building is missing or invalid.
			if (build == null || !build.IsValid)
			{
				return false;
			}
			return true;
		}

		protected override void OnGetSaveData(SL_Job data)
		{
			if (build != null)
			{
				// Only the ID is saved; OnAfterLoad looks it up, and a missing thing leaves build
				// null, which fails the job.
				data.nP1 = build.ID;
			}
		}

		protected override void OnAfterLoad(SL_Job data)
		{
			build = (ThingMgr.Instance.FindThingByID(data.nP1) as BuildingThing);
		}

		protected override List<ToilBase> GetToilList()
		{
			FunBase funBase = base.Worker.Fun.GetFunBase((FunID > 0) ? FunID : ((int)CMD.WorkParam1));
			List<ToilBase> list = new List<ToilBase>();
			int num = build.CheckWorkSpace(false);
			list.Add(new ToilLockWorkSpace(build, num, false));
			list.Add(ToilGoto.GotoThing(build, g_emPathEndMode.Touch, num, false, null).SetMinDis(0.5f));
			list.Add(new ToilJump2Building(build, num, false));
			list.Add(new ToilGetFun(funBase, g_emFunLookSkyType.None));
			// Jumps out of the building, with a null target and suffix 0.
			list.Add(new ToilJump2Building((BuildingThing)null, 0, true));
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
