/*
 * Loads terrain definitions from Settings/TerrainDef into a static table and resolves each one on
 * first lookup. Resolving merges the definition over its parent chain and builds its tag data;
 * Sand is cached as the fallback for unknown names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace XiaWorld
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class TerrainMgr : IManagerModule
    {
        public static TerrainMgr Instance;
        public override string Desc
        {
            get
            {
                return TFMgr.Get("大地与土壤");
            }
        }
        public static TerrainDef Sand = null;
        /// <summary>
        /// Static, so it outlives instances; Init reloads it only when it is null or a settings
        /// reload is requested.
        /// </summary>
        private static Dictionary<string, TerrainDef> m_mapTerrainDefs;
        public override bool PreInit
        {
            get
            {
                return true;
            }
        }
        public override void Init()
        {
            Instance = this;
            if (m_mapTerrainDefs == null || GameWatch.Instance.ReloadSettings)
            {
                KLog.Log(KLogLevel.Normal, "Load TerrainDef");
                m_mapTerrainDefs = new Dictionary<string, TerrainDef>();
                ModsMgr.Instance.LoadXmlDefs<TerrainDefs>("Settings/TerrainDef", delegate (TerrainDefs defs, string flag)
                {
                    foreach (var i in defs.Terrains)
                    {
                        m_mapTerrainDefs[i.Name] = i;
                    }
                }, "*.xml");
                ModsMgr.Instance.DoXmlDefsLanguage("Settings/TerrainDef", m_mapTerrainDefs);
                KLog.Log(KLogLevel.Normal, "Load TerrainDef Count:" + m_mapTerrainDefs.Count);
                // Resolved through GetTerraniDef, so Sand's own parent chain is merged here.
                Sand = GetTerraniDef("Sand");
            }

        }
        /// <summary>
        /// Unknown names log a warning and return Sand. A definition without a Parent inherits from
        /// TerrainDef._Base. Otherwise the parent is resolved first, recursively, and merged in,
        /// and the definition's Tags are copied into new TagData.
        /// </summary>
        public TerrainDef GetTerraniDef(string name)
        {
            TerrainDef def = null;
            if (!m_mapTerrainDefs.TryGetValue(name, out def))
            {
                KLog.Warn("cant find terrain:{0}", name);
                return Sand;
            }

            if (def._Init == false)
            {
                var parentDef = TerrainDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))
                {
                    parentDef = GetTerraniDef(def.Parent);
                }
                def = GameUlt.InheritClass(def, parentDef);
                def.TagData = new TagData(null);
                if (def.Tags != null && def.Tags.Count > 0)
                {
                    foreach (var tagDef in def.Tags)
                    {
                        def.TagData.SetTag(tagDef.Name, tagDef.Level);
                    }
                }
                def._Init = true;
            }
            return def;
        }

        /// <summary>
        /// Clears Sand and Instance; the static definition table is kept.
        /// </summary>
        public override void Destroy()
        {
            Sand = null;
            Instance = null;
        }
    }
}
