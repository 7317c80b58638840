/*
 * Has an NPC plant at the command owner's grid. It locks any plant already there, walks onto the
 * grid, cuts that plant, then plants the def named by the CommandPlant. The command is finished
 * only when the job completed.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld;

namespace XiaWorld
{
	[JsonObject(MemberSerialization.OptIn)]
	public class JobPlant : JobBase
	{
		public JobPlant()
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
			// An existing plant is locked before walking and cut before planting; with none, both
			// steps are skipped.
			Thing plantThing = CMD.OwnerThing.map.Things.GetThingAtGrid(CMD.OwnerThing.Key, g_emThingType.Plant);
			if (plantThing != null)
			{
				list.Add(new ToilLockThing(plantThing, 1, false, null, false));
			}
			list.Add(ToilGoto.GotoGrid(CMD.OwnerThing.Key, g_emPathEndMode.OnPos, null).SetMoveLock(true));
			if (plantThing != null)
			{
				list.Add(new ToilLockThing(plantThing, 1, true, null, false));
				list.Add(new ToilCutoff((PlantThing)plantThing, true));
			}
			// CMD is cast to CommandPlant; its PlantName selects the plant def.
			CommandPlant commandPlant = CMD as CommandPlant;
			ThingDef def = ThingMgr.Instance.GetDef(g_emThingType.Plant, commandPlant.PlantName);
			list.Add(new ToilPlant((SpaceThing)CMD.OwnerThing, def));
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
