/*
 * Loads NPC experience definitions into a static map shared by every instance, and resolves each
 * definition against its parent on first lookup. RandomNpcExperiences rolls experiences for an NPC
 * within a point budget, drawing through RandomExperience and recording picks through the NPC's
 * PropertyMgr. DoExperience is static and hands out a definition's contents on the current world
 * map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XiaWorld;

public class NpcExperienceMgr
{

	public static Dictionary<string, NpcExperienceDef> s_mapcExperienceDefs = null;

	public NpcExperienceMgr()
	{
		// Parsing runs only on the first construction or on a settings reload; later instances
		// reuse the static map.
		if (s_mapcExperienceDefs == null || GameWatch.Instance.ReloadSettings)
		{
			s_mapcExperienceDefs = new Dictionary<string, NpcExperienceDef>();
			ModsMgr.Instance.LoadXmlDefs<NpcExperienceDefs>("Settings/Npc/Experience", (NpcExperienceDefs races, string flag) =>
			{
				foreach (var def in races.Defs)
				{
					def.Flag = flag;
					if (!string.IsNullOrEmpty(flag))
					{
						def.IsMod = 1;
					}
					// A duplicate name replaces the stored def only when the stored one came with
					// a flag; a stored def loaded with an empty flag stays.
					if (!s_mapcExperienceDefs.ContainsKey(def.Name))
					{
						s_mapcExperienceDefs.Add(def.Name, def);
					}
					else if (!string.IsNullOrEmpty(s_mapcExperienceDefs[def.Name].Flag))
					{
						s_mapcExperienceDefs[def.Name] = def;
					}
				}
			});

			ModsMgr.Instance.DoXmlDefsLanguage("Settings/Npc/Experience", s_mapcExperienceDefs);
		}
	}

	public Dictionary<string, NpcExperienceDef> m_mapcExperienceDefs { get { return s_mapcExperienceDefs; } }

	public NpcExperienceDef GetDef(string name)
	{
		NpcExperienceDef def = null;
		// An unknown name logs a warning and falls back to the SYS_LOST def.
		if (!s_mapcExperienceDefs.TryGetValue(name, out def))
		{
			KLog.Warn("cant find NpcExperienceDef:{0}", name);
			return GetDef("SYS_LOST");
		}
		// Inheritance is resolved once per def: the parent chain is resolved first by recursion,
		// or the shared base def is used when Parent is empty.
		if (!def._Init)
		{
			NpcExperienceDef parentDef = NpcExperienceDef._Base;
			if (!String.IsNullOrEmpty(def.Parent))
			{
				parentDef = GetDef(def.Parent);
			}
			def = GameUlt.InheritClass(def, parentDef);
			def._Init = true;
		}
		return def;
	}

	/// <summary>
	/// The first pick is one G3 def costing no more than the budget, and with vip set
	/// negative-point defs are excluded. It is added only when noG3 is false and PropertyMgr
	/// accepts it.
	/// </summary>
	public void RandomNpcExperiences(Npc npc, int point, bool vip = false, bool noG3 = false)
	{
		//保底一个g3
		var sys = RandomExperience(def =>
		{
			if (def.Point > point)
			{
				return false;
			}
			if (vip && def.Point < 0)
			{
				return false;
			}
			return true;
		}, "G3");
		if (sys != null && !noG3 && npc.PropertyMgr.CheckExperienceVaild(sys.Name))
		{
			npc.PropertyMgr.AddExperience(sys.Name);
			point -= sys.Point;
		}
		// The lambda captures point, so each draw sees the remaining budget. Example: a budget of
		// 5 and a G3 costing 2 leave 3; a 3-point def then ends the loop at 0. A negative Point
		// raises the budget, and the loop also stops when no def passes.
		while (point > 0)
		{
			var exp = RandomExperience(def =>
			{
				if (def.Point > point || def.Hide > 0)
				{
					return false;
				}
				if (npc.PropertyMgr.ExperienceList.Contains(def))
				{
					return false;
				}
				if (!npc.PropertyMgr.CheckExperienceVaild(def.Name))
				{
					return false;
				}
				if (noG3 && def.Group == "G3")
				{
					return false;
				}
				return true;
			});
			if (exp == null)
			{
				break;
			}
			npc.PropertyMgr.AddExperience(exp.Name);
			point -= exp.Point;
		}
	}

	/// <summary>
	/// With a group, every def of that group passing Check is gathered and one is drawn uniformly;
	/// this path calls Check without a null test, so a group call needs a Check. Without a group,
	/// the first passing entry from a random start is returned, or null after Count tests.
	/// </summary>
	NpcExperienceDef RandomExperience(Func<NpcExperienceDef, bool> Check = null, string group = null)
	{
		if (!string.IsNullOrEmpty(group))
		{
			List<NpcExperienceDef> defs = new List<NpcExperienceDef>();
			foreach (var kv in s_mapcExperienceDefs)
			{
				if (kv.Value.Group == group && Check(kv.Value))
				{
					defs.Add(kv.Value);
				}
			}
			if (defs.Count == 0)
			{
				return null;
			}
			return defs[World.RandomRange(0, defs.Count)];
		}

		// The enumerator is advanced a random number of steps to set the start; with four entries
		// and a draw of 3, entries are tested third, fourth, first, second.
		var enumerator = s_mapcExperienceDefs.GetEnumerator();
		var count = World.RandomRange(1, s_mapcExperienceDefs.Count + 1);
		for (var i = 0; i < count; i++)
		{
			enumerator.MoveNext();
		}
		for (var i = 0; i < s_mapcExperienceDefs.Count; i++)
		{
			var def = enumerator.Current;
			if (Check == null || Check(def.Value))
			{
				return def.Value;
			}
			if (!enumerator.MoveNext())
			{
				enumerator = s_mapcExperienceDefs.GetEnumerator();
				enumerator.MoveNext();
			}
		}
		return null;
	}



	public static void DoExperience(Npc npc, NpcExperienceDef def)
	{

		if (def.Equips != null)
		{
			foreach (var item in def.Equips)
			{
				var i = ItemRandomMachine.RandomItem(item.Name, item.Stuff, item.MinRate, item.MaxRate, item.Quality);
				if (i != null)
				{
					npc.EquipItem(i);
				}
			}
		}
		if (def.Items != null)
		{
			foreach (var item in def.Items)
			{
				var count = item.Count;
				var name = item.Name;
				// A count of zero or less means one full stack, the item's MaxStack.
				if (count <= 0)
				{
					count = ThingMgr.Instance.GetDef(g_emThingType.Item, name).MaxStack;
				}
				World.Instance.map.DropItems(name, item.Stuff, count, World.Instance.map.BornCenter, true, true, addq: item.Quality);
			}
		}
		if (def.Gongs != null)
		{
			foreach (var name in def.Gongs)
			{
				SchoolMgr.Instance.UnLockGong(name);
			}
		}
		if (def.Esoterics != null)
		{
			foreach (var name in def.Esoterics)
			{
				var esoteric=ThingMgr.Instance.AddSysEsotericaItem(key: 0, id: name, map: World.Instance.map);
				if (esoteric != null)
				{
					World.Instance.map.DropItem(esoteric, World.Instance.map.BornCenter, true);
				}
			}
		}
	}
}
