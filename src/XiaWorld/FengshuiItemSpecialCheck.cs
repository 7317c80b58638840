/*
 * Decides whether the room holding an item meets one FengshuiItemSpecial condition. Check rejects
 * an item that is null, fails IsValid or AtG, or has no room, and then switches on data.Kind. The
 * owner cases read the room's owner list. The count cases tally buildings, terrain grids or
 * element relations, and the rest read ling values or the room's fengshui counters. Numeric bounds
 * come from fParam1 and fParam2 and are inclusive, and string parameters name an enum value, a
 * building, a terrain or a tag. The first failed test returns false, and a Kind that matches no
 * case passes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
	public static class FengshuiItemSpecialCheck
	{
		public static bool Check(ItemThing item, FengshuiItemSpecial data)
		{
			if (item == null || !item.IsValid || !item.AtG || item.AtRoom == null)
			{
				return false;
			}
			AreaRoom atRoom = item.AtRoom;
			// Each case either returns false on a failed bound or breaks to the shared return
			// true, so an unrecognised Kind applies no test at all.
			switch (data.Kind)
			{
			case "OwnerGongStageLevel":
			{
				List<Npc> owners = atRoom.m_lisOwner;
				// A room with no owners fails every owner case except OwnerSumAge and OwnerCount,
				// which judge an empty room by their bounds.
				if (owners.Count == 0)
				{
					return false;
				}
				// The defaults span None to God2, so an empty sParam leaves that side open; the
				// test relies on the enum's declared order.
				g_emGongStageLevel minLevel = g_emGongStageLevel.None;
				g_emGongStageLevel maxLevel = g_emGongStageLevel.God2;
				if (!string.IsNullOrEmpty(data.sParam1))
				{
					minLevel = GameUlt.String2Enum<g_emGongStageLevel>(data.sParam1);
				}
				if (!string.IsNullOrEmpty(data.sParam2))
				{
					maxLevel = GameUlt.String2Enum<g_emGongStageLevel>(data.sParam2);
				}
				foreach (Npc owner in owners)
				{
					// Null owner entries are skipped, so a list that holds only nulls passes this
					// case and the other per-owner cases below.
					if (owner == null)
					{
						continue;
					}
					g_emGongStageLevel level = owner.PropertyMgr.Practice.GongStateLevel;
					if (level < minLevel || level > maxLevel)
					{
						return false;
					}
				}
				break;
			}
			case "OwnerRank":
			{
				List<Npc> owners = atRoom.m_lisOwner;
				if (owners.Count == 0)
				{
					return false;
				}
				// With no sParam1, every owner must be Normal rank; in all cases every owner must
				// have the one named rank.
				g_emNpcRank rank = g_emNpcRank.Normal;
				if (!string.IsNullOrEmpty(data.sParam1))
				{
					rank = GameUlt.String2Enum<g_emNpcRank>(data.sParam1);
				}
				foreach (Npc owner in owners)
				{
					if (owner == null)
					{
						continue;
					}
					if (owner.Rank != rank)
					{
						return false;
					}
				}
				break;
			}
			case "OwnerIsVistor":
			{
				List<Npc> owners = atRoom.m_lisOwner;
				if (owners.Count == 0)
				{
					return false;
				}
				foreach (Npc owner in owners)
				{
					if (owner == null)
					{
						continue;
					}
					// A single owner who is not a visitor fails the room.
					if (!owner.IsVistor)
					{
						return false;
					}
				}
				break;
			}
			case "OwnerAge":
			{
				List<Npc> owners = atRoom.m_lisOwner;
				if (owners.Count == 0)
				{
					return false;
				}
				float minAge = data.fParam1;
				float maxAge = data.fParam2;
				foreach (Npc owner in owners)
				{
					if (owner == null)
					{
						continue;
					}
					// Example: with fParam1 20 and fParam2 60, owners aged 25 and 61 fail because
					// 61 > 60; an age of exactly 60 would pass.
					if (owner.Age > maxAge || owner.Age < minAge)
					{
						return false;
					}
				}
				break;
			}
			case "OwnerSumAge":
			{
				// There is no empty-room check here, so an ownerless room sums to 0 and passes
				// when fParam1 ≤ 0 ≤ fParam2; ages 30 and 45 give 75, which passes bounds of 50 to
				// 100.
				float sumAge = 0f;
				List<Npc> owners = atRoom.m_lisOwner;
				float minSum = data.fParam1;
				float maxSum = data.fParam2;
				if (owners.Count > 0)
				{
					foreach (Npc owner in owners)
					{
						if (owner == null)
						{
							continue;
						}
						sumAge += owner.Age;
					}
				}
				if (sumAge < minSum || sumAge > maxSum)
				{
					return false;
				}
				break;
			}
			case "OwnerSex":
			{
				List<Npc> owners = atRoom.m_lisOwner;
				if (owners.Count == 0)
				{
					return false;
				}
				// Mode 1 requires every owner to count as male, and mode 2 requires at least one
				// male and one female; any other value only needs a non-empty owner list.
				float sexMode = data.fParam1;
				int maleCount = 0;
				int femaleCount = 0;
				foreach (Npc owner in owners)
				{
					if (owner == null)
					{
						continue;
					}
					g_emNpcSex sex = owner.Sex;
					// A male whose Genitals part is broken is counted as sex None for this test.
					if (sex == g_emNpcSex.Male && owner.PropertyMgr.BodyData.PartIsBroken("Genitals"))
					{
						sex = g_emNpcSex.None;
					}
					if (sexMode == 1f && sex != g_emNpcSex.Male)
					{
						return false;
					}
					if (sex == g_emNpcSex.Male)
					{
						maleCount++;
					}
					else if (sex == g_emNpcSex.Female)
					{
						femaleCount++;
					}
					else if (sexMode == 2f)
					{
						maleCount++;
						femaleCount++;
					}
				}
				if (sexMode == 2f)
				{
					if (maleCount == 0 || femaleCount == 0)
					{
						return false;
					}
				}
				break;
			}
			case "OwnerCount":
			{
				float minCount = data.fParam1;
				float maxCount = data.fParam2;
				// Count includes null entries, unlike the per-owner cases above.
				int count = atRoom.m_lisOwner.Count;
				if (count < minCount || count > maxCount)
				{
					return false;
				}
				break;
			}
			case "BuildingCount":
			{
				float minCount = data.fParam1;
				float maxCount = data.fParam2;
				string buildingName = data.sParam1;
				string buildingTag = data.sParam2;
				int count = 0;
				foreach (Thing thing in atRoom.m_lisThingsInRoom)
				{
					if (thing != null && thing.ThingType == g_emThingType.Building)
					{
						// A name match is checked first, so a building that matches both the name
						// and the tag counts once; if both parameters are empty, nothing counts.
						if (!string.IsNullOrEmpty(buildingName) && thing.def.Name == buildingName)
						{
							count++;
						}
						else if (!string.IsNullOrEmpty(buildingTag) && thing.TagData.CheckTag(buildingTag) > 0)
						{
							count++;
						}
						// Counting stops once the count passes maxCount, because the result is
						// already a failure.
						if (count > maxCount)
						{
							break;
						}
					}
				}
				if (count < minCount || count > maxCount)
				{
					return false;
				}
				break;
			}
			case "TerrainCount":
			{
				float minCount = data.fParam1;
				float maxCount = data.fParam2;
				string terrainName = data.sParam1;
				string terrainTag = data.sParam2;
				int count = 0;
				foreach (int grid in atRoom.m_lisGrids)
				{
					// Each entry of m_lisGrids is a grid index looked up on the item's map; grids
					// with no terrain are skipped.
					TerrainDef terrain = item.map.Terrain.GetTerrain(grid);
					if (terrain != null)
					{
						if (!string.IsNullOrEmpty(terrainName) && terrain.Name == terrainName)
						{
							count++;
						}
						else if (!string.IsNullOrEmpty(terrainTag) && terrain.TagData.CheckTag(terrainTag) > 0)
						{
							count++;
						}
						if (count > maxCount)
						{
							break;
						}
					}
				}
				if (count < minCount || count > maxCount)
				{
					return false;
				}
				break;
			}
			case "ElementBorn":
			{
				float minCount = data.fParam1;
				float maxCount = data.fParam2;
				int count = 0;
				foreach (Thing thing in atRoom.m_lisThingsInRoom)
				{
					if (thing != null && thing.ThingType == g_emThingType.Building && thing.ElementKind != g_emElementKind.None)
					{
						// ElementBornMap is indexed by the building's element, and a building
						// counts when the mapped value equals the item's own element.
						if (GameDefine.ElementBornMap[(int)thing.ElementKind] == (int)item.ElementKind)
						{
							count++;
						}
						if (count > maxCount)
						{
							break;
						}
					}
				}
				if (count < minCount || count > maxCount)
				{
					return false;
				}
				break;
			}
			case "ElementContrary":
			{
				float minCount = data.fParam1;
				float maxCount = data.fParam2;
				int count = 0;
				foreach (Thing thing in atRoom.m_lisThingsInRoom)
				{
					if (thing != null && thing.ThingType == g_emThingType.Building && thing.ElementKind != g_emElementKind.None)
					{
						if (GameDefine.ElementContraryMap[(int)thing.ElementKind] == (int)item.ElementKind)
						{
							count++;
						}
						if (count > maxCount)
						{
							break;
						}
					}
				}
				if (count < minCount || count > maxCount)
				{
					return false;
				}
				break;
			}
			case "ElementSame":
			{
				float minCount = data.fParam1;
				float maxCount = data.fParam2;
				int count = 0;
				foreach (Thing thing in atRoom.m_lisThingsInRoom)
				{
					if (thing != null && thing.ThingType == g_emThingType.Building)
					{
						// Unlike the born and contrary cases, buildings with element None are not
						// filtered out, so they count when the item's element is also None.
						if (thing.ElementKind == item.ElementKind)
						{
							count++;
						}
						if (count > maxCount)
						{
							break;
						}
					}
				}
				if (count < minCount || count > maxCount)
				{
					return false;
				}
				break;
			}
			case "LingValue":
			{
				float minLing = data.fParam1;
				float maxLing = data.fParam2;
				// Reads the item's own LingV, whereas GridLingValue below reads the map's ling at
				// the item's cell Key.
				float lingV = item.LingV;
				if (lingV < minLing || lingV > maxLing)
				{
					return false;
				}
				break;
			}
			case "GridLingValue":
			{
				float minLing = data.fParam1;
				float maxLing = data.fParam2;
				float ling = item.map.GetLing(item.Key);
				if (ling < minLing || ling > maxLing)
				{
					return false;
				}
				break;
			}
			case "BuildingFengshui":
			{
				// The defaults span None to Worst, and both bounds compare by enum order.
				g_emFengshuiRank minRank = g_emFengshuiRank.None;
				g_emFengshuiRank maxRank = g_emFengshuiRank.Worst;
				if (!string.IsNullOrEmpty(data.sParam1))
				{
					minRank = GameUlt.String2Enum<g_emFengshuiRank>(data.sParam1);
				}
				if (!string.IsNullOrEmpty(data.sParam2))
				{
					maxRank = GameUlt.String2Enum<g_emFengshuiRank>(data.sParam2);
				}
				foreach (Thing thing in atRoom.m_lisThingsInRoom)
				{
					if (thing != null && thing.ThingType == g_emThingType.Building)
					{
						BuildingThing building = thing as BuildingThing;
						// NoFengshui exempts a building only from the lower bound; the upper bound
						// applies to every building in the room.
						if ((building.def.Building.NoFengshui == 0 && building.FengShui < minRank) || building.FengShui > maxRank)
						{
							return false;
						}
					}
				}
				break;
			}
			case "BuildingCountFengshui":
			{
				float minCount = data.fParam1;
				float maxCount = data.fParam2;
				// Without sParam1, the counted rank is None; each building found is cast to
				// BuildingThing to read its FengShui.
				g_emFengshuiRank rank = g_emFengshuiRank.None;
				int count = 0;
				if (!string.IsNullOrEmpty(data.sParam1))
				{
					rank = GameUlt.String2Enum<g_emFengshuiRank>(data.sParam1);
				}
				foreach (Thing thing in atRoom.m_lisThingsInRoom)
				{
					if (thing != null && thing.ThingType == g_emThingType.Building && (thing as BuildingThing).FengShui == rank)
					{
						count++;
						if (count > maxCount)
						{
							break;
						}
					}
				}
				if (count < minCount || count > maxCount)
				{
					return false;
				}
				break;
			}
			case "FengshuiItemCount":
			{
				float minCount = data.fParam1;
				float maxCount = data.fParam2;
				// The room's LastFengshuiItem collection size is the value being bounded.
				if (atRoom.LastFengshuiItem.Count < minCount || atRoom.LastFengshuiItem.Count > maxCount)
				{
					return false;
				}
				break;
			}
			case "TongLingFengshuiItemCount":
			{
				float minCount = data.fParam1;
				float maxCount = data.fParam2;
				if (atRoom.TongLingFengshuiItemCount < minCount || atRoom.TongLingFengshuiItemCount > maxCount)
				{
					return false;
				}
				break;
			}
			}
			return true;
		}
	}
}
