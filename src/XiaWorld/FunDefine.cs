/*
 * Loads every FunDef from the Settings/Fun XML of the game and its mods into a static map shared
 * by all instances. This happens only on the first Init or when settings reload is on. GetDef
 * resolves inheritance on first lookup by merging a def with its parent, itself resolved the same
 * way, or with FunDef._Base. CreateFun builds the FunBase by reflection and always sets its
 * FunDef.
 */
using System;
using System.Collections.Generic;

namespace XiaWorld
{
    /// <summary>
    /// The leisure activities (FunDef, from Settings/Fun): loads them, fills each from its Parent or
    /// FunDef._Base on first use, and makes the FunBase of a def (its Class, when it names a
    /// FunBase subclass in XiaWorld).
    /// </summary>
    public class FunDefine
    {
        public static FunDefine Instance { get; private set; }

        static Dictionary<string, FunDef> s_mapFunDefs;

        public Dictionary<string, FunDef> FunDefs
        {
            get { return s_mapFunDefs; }
        }

        public void Init()
        {
            Instance = this;
            // The map is static, so a later Init keeps the loaded defs unless a reload is asked
            // for.
            if (s_mapFunDefs == null || GameWatch.Instance.ReloadSettings)
            {
                s_mapFunDefs = new Dictionary<string, FunDef>();
                ModsMgr.Instance.LoadXmlDefs<FunDefs>("Settings/Fun", (defs, flag) =>
                {
                    foreach (FunDef def in defs.Funs)
                    {
                        // A later file's def of the same name replaces the earlier one.
                        s_mapFunDefs[def.Name] = def;
                    }
                });
                ModsMgr.Instance.DoXmlDefsLanguage<FunDef>("Settings/Fun", s_mapFunDefs);
                KLog.Log(KLogLevel.Debug, "Load FunDefs Count:" + s_mapFunDefs.Count);
            }
        }

        public FunDef GetDef(string name)
        {
            FunDef def;
            if (!s_mapFunDefs.TryGetValue(name, out def))
            {
                KLog.Warn("cant find fun:{0}", name);
                return null;
            }
            if (!def._Init)
            {
                FunDef baseD = FunDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))
                {
                    // A named parent that is missing logs its own warning in the nested lookup,
                    // and the base def is used instead.
                    baseD = GetDef(def.Parent) ?? FunDef._Base;
                }
                def = GameUlt.InheritClass<FunDef>(def, baseD);
                def._Init = true;
            }
            return def;
        }

        public FunBase CreateFun(string name)
        {
            FunDef def = GetDef(name);
            FunBase fun = null;
            if (def != null && !string.IsNullOrEmpty(def.Class))
            {
                // The class is looked up in the XiaWorld namespace, ignoring case and without
                // throwing when absent; a type that is not a FunBase counts as missing.
                Type type = Type.GetType("XiaWorld." + def.Class, false, true);
                if (type != null && typeof(FunBase).IsAssignableFrom(type))
                {
                    fun = (FunBase)Activator.CreateInstance(type);
                }
                else
                {
                    KLog.Warn("fun {0}: no class {1}", name, def.Class);
                }
            }
            if (fun == null)
            {
                fun = new FunBase();
            }
            fun.FunDef = def ?? FunDef._Base;
            return fun;
        }
    }
}
