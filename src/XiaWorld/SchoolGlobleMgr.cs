/*
 * Keeps a registry of schools keyed by integer ID and of Tang mastery definitions keyed by name,
 * both filled once in Init and then served by lookup methods. Schools come from mod tables, then a
 * language table patches their text fields, and player-created schools are appended under
 * generated IDs. Both maps are static, so they outlive an instance and are rebuilt only when empty
 * or when a settings reload is flagged.
 */
using System;
using System.Collections.Generic;
using XLua;

namespace XiaWorld
{
	[LuaCallCSharp(GenFlag.No)]
	public class SchoolGlobleMgr : IManagerModule
	{
		/// <summary>
		/// Set in Init and cleared in Destroy; callers reach the loaded data through it.
		/// </summary>
		public static SchoolGlobleMgr Instance;
        
		/// <summary>
		/// Static: survives Destroy, so a later Init keeps the old entries unless ReloadSettings is
		/// set.
		/// </summary>
		private static Dictionary<int, SchoolData> m_mapSchoools;

		/// <summary>
		/// Holds the definitions as loaded; parent merging happens per lookup in GetTangMasteryDef.
		/// </summary>
		private static Dictionary<string, TangMasteryDef> m_mapTangMasteryDefs;

		public SchoolGlobleMgr()
		{
		}

		public override bool PreInit
		{
			get
			{
				return true;
			}
		}

		public override string Desc
		{
			get
			{
				return TFMgr.Get("\u5929\u4e0b\u95e8\u6d3e");
			}
		}

		/// <summary>
		/// Instance is assigned before loading so the manager is reachable as soon as Init returns.
		/// </summary>
		public override void Init()
		{
			Instance = this;
			LoadSchools();
			InitTangDef();
		}

		public override void Destroy()
		{
			Instance = null;
		}

        /// <summary>
        /// Returns a fresh copy of the keys, so callers can change the list without touching the
        /// map.
        /// </summary>
        public List<string> GetTangMasteryName()
        {
            List<string> list = new List<string>();
            list.AddRange(m_mapTangMasteryDefs.Keys);
            return list;
        }

        public int RandomSchool()
        {
            var enumerator = m_mapSchoools.GetEnumerator();
            // Draws a 1-based position; e.g. with 4 schools and a draw of 3, MoveNext runs three
            // times and Current is the third entry in dictionary order.
            var count = World.RandomRange(1, m_mapSchoools.Count + 1);
            for (int i = 0; i < count; i++)
            { enumerator.MoveNext(); }
            return enumerator.Current.Key;

        }

        public string GetSchoolName(int id)
		{
			if (id == 0)
			{
				return null;
			}
			// ID -1 stands for the player's own school, but only once SchoolMgr reports it
			// created; otherwise -1 falls through to the normal map lookup.
			if (id == -1 && SchoolMgr.Instance.Created)
			{
				return SchoolMgr.Instance.Name;
			}
			SchoolData schoolData = GetSchoolData(id);
			if (schoolData != null)
			{
				return schoolData.Name;
			}
			return null;
		}

		public g_emPrestigeRank GetSchoolPrestigeRank(int id)
		{
			if (id == 0)
			{
				return g_emPrestigeRank.None;
			}
			if (id == -1 && SchoolMgr.Instance.Created)
			{
				return SchoolMgr.Instance.PrestigeRank;
			}
			SchoolData schoolData = GetSchoolData(id);
			if (schoolData != null)
			{
				return schoolData.Rank;
			}
			return g_emPrestigeRank.None;
		}

		private void InitTangDef()
		{
			// Reloads only when the map is unset or a settings reload is requested.
			if (m_mapTangMasteryDefs == null || GameWatch.Instance.ReloadSettings)
			{
				m_mapTangMasteryDefs = new Dictionary<string, TangMasteryDef>();
				ModsMgr.Instance.LoadXmlDefs<TangMasteryDefs>("Settings/Tang", delegate(TangMasteryDefs defs, string flag)
				{
					foreach (TangMasteryDef tangMasteryDef in (defs).Defs)
					{
						// A later file defining the same Name replaces the earlier definition.
						if (m_mapTangMasteryDefs.ContainsKey(tangMasteryDef.Name))
						{
							m_mapTangMasteryDefs[tangMasteryDef.Name] = tangMasteryDef;
						}
						else
						{
							m_mapTangMasteryDefs.Add(tangMasteryDef.Name, tangMasteryDef);
						}
					}
				}, "*.xml", null);
				// Applies language text to the loaded definitions after all XML files are read.
				ModsMgr.Instance.DoXmlDefsLanguage<TangMasteryDef>("Settings/Tang", m_mapTangMasteryDefs);
				KLog.Log(KLogLevel.NONE, "Load Tangdef Count:" + m_mapTangMasteryDefs.Count, new object[0]);
			}
		}

		public TangMasteryDef GetTangMasteryDef(string name)
		{
			// Asserts the name exists before indexing.
			GException.G_Assert(m_mapTangMasteryDefs.ContainsKey(name), name);
			TangMasteryDef tangMasteryDef = m_mapTangMasteryDefs[name];
			if (!tangMasteryDef._Init)
			{
				TangMasteryDef _Base = TangMasteryDef._Base;
				if (!string.IsNullOrEmpty(tangMasteryDef.Parent))
				{
					// Resolves the parent recursively, so a chain B→A merges A over _Base first,
					// then B over that result; a definition without Parent merges over _Base
					// directly.
					_Base = GetTangMasteryDef(tangMasteryDef.Parent);
				}
				tangMasteryDef = GameUlt.InheritClass<TangMasteryDef>(tangMasteryDef, _Base, null);
				tangMasteryDef._Init = true;
			}
			return tangMasteryDef;
		}

		private void LoadSchools()
		{
			if (m_mapSchoools == null || GameWatch.Instance.ReloadSettings)
			{

				m_mapSchoools = new Dictionary<int, SchoolData>();
                ModsMgr.Instance.LoadTable("Settings/World/Schools/", delegate (KTabObject tab, string index, string filepath)
                {
                    KTabObject ktabObject = tab;
                    // Data rows begin at row 3; earlier rows are skipped.
                    for (int num9 = 3; num9 <= ktabObject.Row; num9++)
                    {
                        try
                        {
                            SchoolData schoolData2 = new SchoolData();
                            schoolData2.ID = ktabObject.GetValue<int>(num9, "ID", 0);
                            // Rows with a missing or zero ID are skipped, since 0 means "no
                            // school" to the lookups.
                            if (schoolData2.ID == 0)
                            {
                                continue;
                            }
                            schoolData2.Level = ktabObject.GetValue<g_emSchoolLevel>(num9, "Level", g_emSchoolLevel.None);
                            schoolData2.Name = ktabObject.GetValue<string>(num9, "Name");
                            schoolData2.Desc = ktabObject.GetValue<string>(num9, "Desc");
                            schoolData2.Rank = ktabObject.GetValue<g_emPrestigeRank>(num9, "Rank", g_emPrestigeRank.None);
                            schoolData2.GLevel = ktabObject.GetValue<int>(num9, "GLevel", 0);
                            schoolData2.Gong = ktabObject.GetValue<string>(num9, "Gong");
                            schoolData2.Miji = ktabObject.GetValue<string>(num9, "Miji");
                            schoolData2.GMaster = ktabObject.GetValue<string>(num9, "GrandMaster");
                            // Indexer assignment lets a later table row overwrite an earlier
                            // school with the same ID.
                            m_mapSchoools[schoolData2.ID] = schoolData2;
                        }
                        catch (Exception ex)
                        {
                            // A bad row is logged with its file and row number, and loading
                            // continues with the next row.
                            KLog.Err(string.Concat(new object[] { filepath, "\nROW:", num9, "\n", ex.ToString() }), new object[0]);
                        }
                    }
                });

                KTabObject ktabObject2 = ModsMgr.Instance.OpenTableLanguage("Settings/World/Schools.txt", null);
                if (ktabObject2 != null)
				{
					for (int num10 = 3; num10 <= ktabObject2.Row; num10++)
					{
						try
						{
							int value = ktabObject2.GetValue<int>(num10, "ID", 0);
							if (value == 0)
							{
								continue;
							}
							SchoolData schoolData = null;
							if (m_mapSchoools.TryGetValue(value, out schoolData))
							{
								// The current value is passed as the default, so a column the
								// language table does not supply keeps the text loaded from the
								// mod tables.
								schoolData.Name = ktabObject2.GetValue<string>(num10, "Name", schoolData.Name);
								schoolData.Desc = ktabObject2.GetValue<string>(num10, "Desc", schoolData.Desc);
								schoolData.Gong = ktabObject2.GetValue<string>(num10, "Gong", schoolData.Gong);
								schoolData.GMaster = ktabObject2.GetValue<string>(num10, "GrandMaster", schoolData.GMaster);
							}
						}
						catch (Exception ex2)
						{
							KLog.Err("Settings/World/Schools.txt\nROW:" + num10 + "\n" + ex2.ToString(), new object[0]);
						}
					}
				}
				if (GlobleDataMgr.Instance.PlayerSchools != null)
				{
					// Player schools get IDs counting up from 100000 in enumeration order, e.g.
					// 100000, 100001, overwriting any table school that already uses those IDs.
					int num11 = 100000;
					using (Dictionary<string, SchoolData>.Enumerator enumerator = GlobleDataMgr.Instance.PlayerSchools.GetEnumerator())
					{
                        
						while (enumerator.MoveNext())
						{
							KeyValuePair<string, SchoolData> keyValuePair = enumerator.Current;
							// Each player school's Desc is rebuilt from a localized template with
							// its GMaster as the argument.
							keyValuePair.Value.Desc = string.Format(TFMgr.Get("\u7531{0}\u5efa\u7acb\u7684\u65b0\u5174\u4fee\u4ed9\u95e8\u6d3e\uff0c\u52bf\u529b\u5f3a\u52b2\u4e14\u8fd8\u5728\u6210\u957f\u3002"), keyValuePair.Value.GMaster);
							m_mapSchoools[num11++] = keyValuePair.Value;
                            
                        }
					}
				}
			}
		}

		public void AddNewSchool(int id, SchoolData data)
		{
			// Inserts or replaces; the entry is lost on the next reload, which rebuilds the map.
			m_mapSchoools[id] = data;
		}

		public SchoolData GetSchoolData(int id)
		{
			// Returns null for an unknown ID instead of throwing.
			SchoolData result = null;
			m_mapSchoools.TryGetValue(id, out result);
			return result;
		}
	}
}
