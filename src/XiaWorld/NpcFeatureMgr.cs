/*
 * Loads NPC feature definitions from settings and mods into a static map and keeps the names of
 * Normal-type features for random picks. Each definition is resolved against its parent on first
 * lookup. Loading runs on the first construction or on a settings reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XiaWorld;

namespace XiaWorld
{
    public class NpcFeatureMgr
    {
		static Dictionary<string, NpcFeatureDef> m_mapFeatureDefs = null;
		static List<string> m_lisNormalFeatures;

		public NpcFeatureMgr()
		{
			if (m_mapFeatureDefs == null || GameWatch.Instance.ReloadSettings)
			{
				m_mapFeatureDefs = new Dictionary<string, NpcFeatureDef>();
				m_lisNormalFeatures = new List<string>();
				ModsMgr.Instance.LoadXmlDefs<NpcFeatureDefs>("Settings/Npc/Features", (NpcFeatureDefs races, string flag) =>
				{
					foreach (var def in races.Defs)
					{
						def.Flag = flag;
						if (!string.IsNullOrEmpty(flag))
						{
							def.IsMod = 1;
						}
						// A duplicate replaces the stored def only when it has a flag. Its name
						// leaves the Normal list either way and returns if this def is Normal, so
						// the list follows the last loaded def's type without duplicates.
						if (!m_mapFeatureDefs.ContainsKey(def.Name))
						{
							m_mapFeatureDefs.Add(def.Name, def);
						}
						else
						{
							if (!string.IsNullOrEmpty(def.Flag))
							{
								m_mapFeatureDefs[def.Name] = def;
							}
							m_lisNormalFeatures.Remove(def.Name);
						}
						if (def.Type == g_emFeatureType.Normal)
						{
							m_lisNormalFeatures.Add(def.Name);	
						}
					}
				});
				//替换掉语言表里的值
				ModsMgr.Instance.DoXmlDefsLanguage<NpcFeatureDef>("Settings/Npc/Features", m_mapFeatureDefs);
			}
		}

		public Dictionary<string, NpcFeatureDef> GetMapFeatureDefs()
		{
			// Returns a new dictionary holding the same def objects, so adding or removing keys
			// leaves the shared map untouched.
			return new Dictionary<string, NpcFeatureDef>(m_mapFeatureDefs);
		}
		public NpcFeatureDef GetDef(string name)
		{
			NpcFeatureDef def = null;
			if (!m_mapFeatureDefs.TryGetValue(name, out def))
			{
				KLog.Warn("cant find feature:{0}", name);
				return GetDef("SYS_LOST");
			}
			// Inheritance is resolved once: the parent chain by recursion, or the shared base def
			// when Parent is empty.
			if (def != null && !def._Init)
			{
				NpcFeatureDef parentDef = NpcFeatureDef._Base;
				if (!String.IsNullOrEmpty(def.Parent))
				{
					parentDef = GetDef(def.Parent);
				}
				def = GameUlt.InheritClass(def, parentDef);
				def._Init = true;
			}
			return def;
		}

		public string GetRandomFeature()
		{
			if (m_lisNormalFeatures.Count > 0)
			{
				return m_lisNormalFeatures[World.RandomRange(0, m_lisNormalFeatures.Count)];
			}
			return null;
		}

		/// <summary>
		/// Logs one tab-separated line per Normal feature: name, display name, its modifier's
		/// BaseFive, comma-joined mutex names, and description.
		/// </summary>
		public void DebugPrint()
		{
			string ststr = string.Empty;
			foreach (var name in m_lisNormalFeatures)
			{
				var def = GetDef(name);
				var mutex = string.Empty;
				if (def.Mutex != null)
				{
					foreach (var m in def.Mutex)
					{
						if (string.IsNullOrEmpty(mutex))
						{
							mutex = m;
						}
						else
						{
							mutex += "," + m;
						}
					}
				}
				ststr += string.Format("{0}\t{1}\t{2}\t{3}\t{4}\n",
						def.Name, def.DisplayName, def.ModifierDef != null ? def.ModifierDef.BaseFive : string.Empty,
						mutex, def.Desc
				);
			}
			Debug.Log(ststr);
		}
    }
}
