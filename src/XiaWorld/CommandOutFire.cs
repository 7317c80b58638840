/*
 * Firefighting order on a grid: it becomes removable once fire spread power at GridKey is zero or
 * less, and CouldBeFind picks how the npc will get water. After the base check and a Touch path to
 * the owner, WorkParam2 gets a source code: 4 for a Disciple, 3 for an npc with the OutFireCount
 * flag, 1 with the building in WorkParam1, 2 with the terrain key in WorkParam1, or 0 when nothing
 * is found.
 */
using Newtonsoft.Json;

namespace XiaWorld
{
	[Newtonsoft.Json.JsonObject(MemberSerialization.OptIn)]
	public class CommandOutFire : Command
	{
		public CommandOutFire()
		{
		}
		protected override bool CheckRemoveAble()
		{
			return World.Instance.map.Spread.GetSpreadPower(this.GridKey, g_emSpreadKind.Fire) <= 0;
		}
		protected override bool CouldBeFind(Npc npc)
		{
			bool flag = !base.CouldBeFind(npc);
			bool result;
			if (flag)
			{
				result = false;
			}
			else
			{
				int num = npc.world.map.CheckPath(npc, OwnerThing.Key, g_emPathEndMode.Touch, false, true);
				bool flag2 = num == 0;
				if (flag2)
				{
					result = false;
				}
				else
				{
					int num2 = 0;
					this.WorkParam1 = null;
					// Each test runs only while no code is set, so the first match in this order
					// wins.
					bool flag3 = num2 == 0 && npc.Rank == g_emNpcRank.Disciple;
					if (flag3)
					{
						num2 = 4;
					}
					bool flag4 = num2 == 0 && npc.CheckSpecialFlag(g_emNpcSpecailFlag.OutFireCount) > 0;
					if (flag4)
					{
						num2 = 3;
					}
					bool flag5 = num2 == 0;
					if (flag5)
					{
						// The search runs around the fire's GridKey; a WaterTank counts only while
						// its bag holds Item_Water, other Water buildings always count.
						BuildingThing value = npc.map.Things.FindBuilding(npc, 5, "Water", this.GridKey, true, true, 0, 9999, delegate(BuildingThing bd)
						{
							bool flag9 = bd.def.Name == "WaterTank";
							if (flag9)
							{
								int itemCount = bd.Bag.GetItemCount("Item_Water", null, 0, 9999, 0, true);
								bool flag10 = itemCount == 0;
								if (flag10)
								{
									return false;
								}
							}
							return true;
						}, null, true);
						bool flag6 = value != null;
						if (flag6)
						{
							num2 = 1;
							this.WorkParam1 = value;
						}
					}
					bool flag7 = num2 == 0;
					if (flag7)
					{
						// The tile must be water and not dark; any positive key counts as found.
						int num3 = npc.map.Terrain.FindTerrain(npc.Key, (TerrainDef t, int node) => t.IsWater && !World.Instance.map.IsInDark(node, true), g_emPathEndMode.OnPos, 0, 5, 0);
						bool flag8 = num3 > 0;
						if (flag8)
						{
							num2 = 2;
							this.WorkParam1 = num3;
						}
					}
					// Code 0 still returns true, so the order stays findable without a water
					// source.
					this.WorkParam2 = num2;
					result = true;
				}
			}
			return result;
		}
		protected override void OnInit(params object[] objs)
		{
		}
	}
}
