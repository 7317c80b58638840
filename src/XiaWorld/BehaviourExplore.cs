/*
 * Runs when an Explore command is in range: the NPC first makes sure it carries one directly
 * edible food and one directly drinkable water, fetching each with JobObtainThing, and only then
 * gets JobExplore. Next to this, Check starts a coroutine that scans cells around the command for
 * one that is walkable and reachable, then writes the chosen key into the command's WorkParam0.
 * Check does not wait for that scan; it picks its job straight away.
 */
using System.Collections;
using System.Collections.Generic;

namespace XiaWorld
{
	public class BehaviourExplore : BehaviourBase
	{
		public BehaviourExplore(g_emBehaviourKind kind, g_emBehaviourWorkKind workkind, int MPriority) : base(kind, workkind, MPriority)
		{
		}

		/// <summary>
		/// Walks offsets around the command's cell in the order of baseAround50 and stops at the
		/// first cell whose path search returns a non-empty path. WorkParam0 keeps 0 when no cell
		/// gets that far.
		/// </summary>
		private static IEnumerable FindPath(Command CMD, Npc npc)
		{
			int r = 15;
			int okey = CMD.GridKey;
			List<int> path = null;
			int tkey = 0;
			int dis = int.MaxValue;
			List<int[]> baseAround = GridMgr.Inst.baseAround50;
			// tol limits the scan to a (2r+1) square of offsets: with r = 15 that is 31 × 31 = 961
			// entries, and the loop also stops at the end of the offset list.
			int tol = (r * 2 + 1) * (r * 2 + 1);
			int[] P = GridMgr.Inst.Key2P(okey);
			for (int i = 0; i < baseAround.Count && i < tol; i++)
			{
				int nodeX = P[0] + baseAround[i][0];
				int nodeY = P[1] + baseAround[i][1];
				int node = GridMgr.Inst.P2Key(nodeX, nodeY);
				// Offsets that P2Key maps to -1 are skipped.
				if (node != -1)
				{
					if (npc.map.CheckGridWalkAble(node))
					{
						// The cheap CheckPath test gates the full PathFind. The lambda tells
						// PathFind whether each visited cell is in the dark, and the yield after
						// each search spreads the work across fixed updates.
						if (npc.map.CheckPath(npc.Key, node, g_emPathEndMode.OnPos) > 0)
						{
							path = npc.map.PathFind(npc.Key, node, false, false, (int x, int y) => npc.map.IsInDark(GridMgr.Inst.P2Key(x, y)));
							yield return new KWaitForFixedUpdate(1);
						}
					}
					if (path != null)
					{
						if (path.Count != 0)
						{
							// The last path entry is its end cell; negative keys are not taken.
							int ttkey = path[path.Count - 1];
							if (ttkey >= 0)
							{
								int dis2 = GridMgr.Inst.sqrDistance(okey, tkey);
								if (dis2 < dis)
								{
									tkey = ttkey;
									dis = dis2;
								}
							}
							// Only the first cell in offset order with a non-empty path is used.
							break;
						}
					}
				}
			}
			CMD.WorkParam0 = tkey;
			yield break;
		}

		public override JobBase Check(Npc npc, int seachr = 10000, bool tryfind = false)
		{
			JobBase jobBase = null;
			Command command = CommandMgr.Instance.FindCommand("Explore", npc.Key, seachr, npc, null, null, false, false, true);
			JobBase result;
			if (command == null)
			{
				result = jobBase;
			}
			else
			{
				KCoroutine.StartCoroutine(BehaviourExplore.FindPath(command, npc));
				// Counts bag food with EatDirectable > 0; need = 1 - count, so 0 carried gives
				// need 1, while any food carried gives 0 or less and skips the fetch.
				int tol = npc.Bag.GetItemCountByTag("Food", 0, 9999, (ItemThing t) => t.def.Item.Food != null && t.def.Item.Food.EatDirectable > 0);
				int need = 1 - tol;
				if (need > 0)
				{
					// The second JobObtainThing argument pairs with the source: 0 with an item, 1
					// with a building, 2 with a terrain key.
					ItemThing item = npc.map.Things.FindItem(npc, 9999, null, 0, true, "Food", 0, 9999, (ItemThing t) => t.def.Item.Food != null && t.def.Item.Food.EatDirectable > 0, false);
					if (item != null)
					{
						jobBase = JobMgr.Instance.CreateJob("JobObtainThing", command, new object[]
						{
							false,
							0,
							item,
							need
						});
						result = jobBase;
						return result;
					}
				}
				// Water follows the same pattern, with the Water tag and the same EatDirectable
				// filter.
				tol = npc.Bag.GetItemCountByTag("Water", 0, 9999, (ItemThing t) => t.def.Item.Food != null && t.def.Item.Food.EatDirectable > 0);
				need = 1 - tol;
				if (need > 0)
				{
					// A WaterTank within 100 counts only if it holds at least one Item_Water;
					// other matching buildings always count.
					BuildingThing bdt = npc.map.Things.FindBuilding(npc, 100, "Water", 0, true, true, 0, 9999, delegate(BuildingThing bd)
					{
						if (bd.def.Name == "WaterTank")
						{
							int ivt = bd.Bag.GetItemCount("Item_Water", null, 0, 9999, 0, true);
							if (ivt == 0)
							{
								return false;
							}
						}
						return true;
					}, null, true);
					ItemThing item2 = null;
					if (bdt == null)
					{
						// A loose water item is looked for only when no building was found.
						item2 = npc.map.Things.FindItem(npc, 9999, null, 0, false, "Water", 0, 9999, (ItemThing t) => t.def.Item.Food != null && t.def.Item.Food.EatDirectable > 0, false);
					}
					int tkey = 0;
					if (item2 == null)
					{
						// The terrain search runs whenever no water item was found, even if a
						// building was, and looks for water cells that are not in the dark.
						tkey = npc.map.Terrain.FindTerrain(npc.Key, ((TerrainDef t, int node) => t.IsWater && !World.Instance.map.IsInDark(node)), g_emPathEndMode.OnPos, 0, 0);
					}
					// Candidates are tried in the order building, terrain, item, and each later
					// assignment replaces jobBase. So an item wins over terrain and terrain over a
					// building; when item2 is found, tkey stays 0, the terrain branch runs, and
					// the item branch then replaces it.
					if (bdt != null)
					{
						jobBase = JobMgr.Instance.CreateJob("JobObtainThing", command, new object[]
						{
							false,
							1,
							bdt,
							need
						});
					}
					if (tkey >= 0)
					{
						jobBase = JobMgr.Instance.CreateJob("JobObtainThing", command, new object[]
						{
							false,
							2,
							tkey,
							need
						});
					}
					if (item2 != null)
					{
						jobBase = JobMgr.Instance.CreateJob("JobObtainThing", command, new object[]
						{
							false,
							0,
							item2,
							need
						});
					}
					if (jobBase != null)
					{
						result = jobBase;
						return result;
					}
				}
				// Reached when nothing is lacking or nothing could be fetched.
				jobBase = JobMgr.Instance.CreateJob("JobExplore", command, new object[0]);
				result = jobBase;
			}
			return result;
		}
	}
}
