/*
 * Lets an NPC rest, moving it first to a bed or a room when WorkParam0 is below 3 and HealthState
 * is 0. A valid own bed comes first. Player Wisdom-race NPCs without one look for a shareable
 * Sleep building, or fall back to a random Room grid if no bed can be reached. ToilTakeRest is
 * always the last toil, so with no destination the NPC rests where it stands.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobTakeRest : JobBase
	{
		public JobTakeRest()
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
			if ((int)CMD.WorkParam0 < 3 && (int)base.Worker.HealthState == 0)
			{
				Thing thing = null;
				if (base.Worker.MyBed != null && base.Worker.MyBed.IsValid)
				{
					thing = base.Worker.MyBed;
				}
				else if (base.Worker.IsPlayerThing && base.Worker.Race.RaceType == g_emNpcRaceType.Wisdom)
				{
					// Only Sleep buildings where HaveFreeOwner holds and CanShareThisBed returns
					// more than 0 for this worker qualify.
					thing = base.Worker.map.Things.FindBuilding(base.Worker, 1000, "Sleep", 0, true, true, 0, 9999, (BuildingThing t) => t.HaveFreeOwner() && GameDefine.CanShareThisBed(t, base.Worker) > 0, null, false);
				}
				if (thing != null)
				{
					(thing as BuildingThing).FixBed();
				}
				// The bed is used only if a walkable touch grid exists and CheckWorkSpace(true) is
				// positive; otherwise player Wisdom NPCs try a Room grid.
				if (thing != null && (thing as BuildingThing).GetWalkAbleTouchGrid(base.Worker.Key, false, true, true) > 0 && (thing as BuildingThing).CheckWorkSpace(true) > 0)
				{
					BuildingThing buildingThing = (BuildingThing)thing;
					int num = buildingThing.CheckWorkSpace(false);
					// -1 after the positive check above is asserted as an error, and no route
					// toils are added.
					if (num != -1)
					{
						list.Add(new ToilLockWorkSpace(buildingThing, num, false));
						list.Add(ToilGoto.GotoThing(thing, g_emPathEndMode.Touch, num, false, null));
						list.Add(new ToilJump2Building(buildingThing, num, false));
					}
					else
					{
						GException.G_Assert(false, "bed error");
					}
				}
				else if (base.Worker.IsPlayerThing && base.Worker.Race.RaceType == g_emNpcRaceType.Wisdom)
				{
					int num2 = AreaMgr.Instance.RandomAreaSpace("Room", base.Worker, true);
					// 0 means no Room grid was found; the grid must also pass CheckKeyStayOK.
					if (num2 != 0 && base.Worker.CheckKeyStayOK(num2))
					{
						list.Add(ToilGoto.GotoGrid(num2, g_emPathEndMode.OnPos, null));
					}
				}
			}
			list.Add(new ToilTakeRest());
			return list;
		}

		protected override void OnEnterJob(KStateQUnit unit)
		{
			// Releases the worker's locks on any EatFood command before resting.
			Command command = base.Worker.CheckCommandSingle("EatFood", false);
			if (command != null)
			{
				command.UnLockAllByOwner(base.Worker);
			}
		}

		protected override void OnLeaveJob(KStateQUnit unit)
		{
			// Runs whatever the outcome, so an NPC that jumped into a bed is taken out of it.
			base.Worker.JumpOutFromBuilding(false);
		}

		protected override void OnToilFinish(ToilBase toil, g_emJobToilState state)
		{
		}
	}
}
