/*
 * Decides whether an npc may take a production order and records which produce kind the order is
 * for. For a building owner the order is refused while an attached drive machine is not Driving,
 * when CheckWorkSpace reports no room, or when the npc can reach no walkable touch grid. For any
 * other owner only an OnPos path to its grid matters, and the base Command check is never
 * consulted.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[Newtonsoft.Json.JsonObject(MemberSerialization.OptIn)]
	public class CommandMakeItem : Command
	{
		public CommandMakeItem()
		{
		}
		protected override bool CouldBeFind(Npc npc)
		{
			bool flag = OwnerThing.ThingType == g_emThingType.Building;
			if (flag)
			{
				BuildingThing buildingThing = (BuildingThing)OwnerThing;
				bool flag2 = buildingThing.DriveMachine != null && !buildingThing.DriveMachine.Driving;
				if (flag2)
				{
					return false;
				}
				bool flag3 = buildingThing.CheckWorkSpace(true) <= 0;
				if (flag3)
				{
					return false;
				}
				// RefiningDan work stays with the npc whose ID is recorded as Maker of the
				// building's first produce entry.
				bool flag4 = this.ProduceKind == g_emProduceKind.RefiningDan && buildingThing.ProduceMachine.m_lisProduceList[0].Maker != npc.ID;
				if (flag4)
				{
					return false;
				}
				bool flag5 = buildingThing.GetWalkAbleTouchGrid(npc.Key, false, true, true) == 0;
				if (flag5)
				{
					return false;
				}
			}
			else
			{
				bool flag6 = npc.map.CheckPath(npc, OwnerThing.Key, g_emPathEndMode.OnPos, false, true) == 0;
				if (flag6)
				{
					return false;
				}
			}
			return true;
		}
		protected override void OnInit(params object[] objs)
		{
			// objs[0] must be a boxed g_emProduceKind; the assert fails on an empty argument list.
			GException.G_Assert(objs.Length > 0, null);
			this.ProduceKind = (g_emProduceKind)objs[0];
		}
		[JsonProperty]
		public g_emProduceKind ProduceKind;
	}
}
