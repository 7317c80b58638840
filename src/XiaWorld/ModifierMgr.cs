/*
 * Loads modifier definitions from XML into a dictionary that every instance shares, resolves
 * parent inheritance on lookup, and builds modifier objects by reflection from each def's
 * ClassName. Feature and experience defs get generated entries, prefixed "_F_" and "_E_", which
 * are added to the same dictionary on first request. Live modifiers get IDs from a counter and are
 * kept in a registry; Save writes that registry out, and Load replaces it together with the
 * counter. Init must run before any lookup, since it sets Instance and fills the dictionary.
 */
using System;
using XiaWorld.SaveLoad;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using XiaWorld.Modifier;

namespace XiaWorld
{
    public class ModifierMgr : IManagerModule
    {
        /// <summary>
        /// Next ID to hand out. It starts at 1, so RegisterModifier can treat an ID of 0 as not yet
        /// registered.
        /// </summary>
        private int MID = 1;

        Dictionary<int, ModifierBase> m_mapModifiers = new Dictionary<int, ModifierBase>();
        Dictionary<string, ModifierHelper> mapModifierScripts = new Dictionary<string, ModifierHelper>();

        /// <summary>
        /// Static, so loaded defs outlive a manager instance and are reused by the next Init unless
        /// GameWatch asks for a settings reload.
        /// </summary>
        static Dictionary<string, ModifierDef> m_mapModifierDefs = null;

        public ModifierMgr() : base()
        {
        }

        public static ModifierMgr Instance { get; private set; }
        public override bool PreInit { get { return true;  } }

        public override string Desc { get { return TFMgr.Get("天道影响"); } }

        public override void Init()
        {
            Instance = this;

            if (m_mapModifierDefs == null || GameWatch.Instance.ReloadSettings)
            {
                m_mapModifierDefs = new Dictionary<string, ModifierDef>();
                // Defs read later overwrite earlier ones with the same name, and each def records
                // the flag passed in for its source.
                ModsMgr.Instance.LoadXmlDefs<ModifierDefs>("Settings/Modifiers", (races, flag)=>
                {
                    foreach (var  def  in races.Defs )
                    {
                        def.FromMod = flag;
                        if (!m_mapModifierDefs.ContainsKey(def.Name))
                        {
                            m_mapModifierDefs.Add(def.Name, def);
                        }
                        else
                        {
                            m_mapModifierDefs[def.Name] = def;
                        }

                        // Tracks the highest numeric suffix among FSZhenWu_ names. For example,
                        // "FSZhenWu_12" gives Substring(9) "12" and raises FSZhenWuCount to 12 if
                        // it is lower. A suffix that fails to parse yields 0 and changes nothing.
                        if (def.Name.StartsWith("FSZhenWu_"))
                        {
                            int count = 0;
                            int.TryParse(def.Name.Substring(9), out count);
                            FSZhenWuCount = Math.Max(count, FSZhenWuCount);
                        }

                    }
                });
                // Called once after every file is merged, with the same path and the full
                // dictionary.
                ModsMgr.Instance.DoXmlDefsLanguage<ModifierDef>("Settings/Modifiers", m_mapModifierDefs);
            }
        }

        /// <summary>
        /// Logs and returns null for an unknown name. On a def's first lookup, it is merged with
        /// its parent (found by name through this same method) or with ModifierDef._Base when
        /// Parent is empty, and the result is flagged _Init. Chains resolve recursively: for C with
        /// Parent B and B with Parent A, A is merged with _Base first, then B with A, then C with
        /// B.
        /// </summary>
        public ModifierDef GetDef(string name)
        {
            ModifierDef def = null;
            if (!m_mapModifierDefs.TryGetValue(name, out def))
            {
                KLog.Err("cant find modifier " + name);
                return null;
            }

            if (def._Init == false)
            {
                ModifierDef parent = ModifierDef._Base;
                if (!string.IsNullOrEmpty(def.Parent))
                {
                    parent = GetDef(def.Parent);
                }

                def = GameUlt.InheritClass<ModifierDef>(def, parent);
                def._Init = true;
            }

            return def;
        }

        /// <summary>
        /// Highest FSZhenWu_ suffix seen while loading; RandomFSItemModifier reads it.
        /// </summary>
        static int FSZhenWuCount = 0;

        /// <summary>
        /// Looks up "_F_" plus the feature name and returns that entry if it exists. Otherwise it
        /// builds a fresh def that inherits from FeatureModifierBase, names it and tags it with the
        /// feature. If the feature has its own ModifierDef, that is merged over the fresh def as
        /// the child. The result is stored, so later calls return the same object.
        /// </summary>
        public ModifierDef GetDefFromFeature(NpcFeatureDef feature)
        {
            string name = "_F_" + feature.Name;
            ModifierDef def;
            if (m_mapModifierDefs.TryGetValue(name, out def))
            {
                return def;
            }

            def = new ModifierDef();
            def = GameUlt.InheritClass<ModifierDef>(def, GetDef("FeatureModifierBase"));
            def.Name = name;
            def.FromFeature = feature.Name;
            if (feature.ModifierDef != null)
            {
                def = GameUlt.InheritClass<ModifierDef>(feature.ModifierDef, def);
            }
            m_mapModifierDefs[name] = def;

            return def;
        }

        /// <summary>
        /// Relies on FSZhenWuCount having been set by Init. With names up to FSZhenWu_5, the range
        /// passed to RandomRange is 1 to 4.
        /// </summary>
        public string RandomFSItemModifier()
        {
            return "FSZhenWu_" + World.RandomRange(1, FSZhenWuCount - 1);
        }

        /// <summary>
        /// Same scheme as GetDefFromFeature, with the "_E_" prefix and ExperienceModifierBase as
        /// the base.
        /// </summary>
        public ModifierDef GetDefFromExperience(NpcExperienceDef experience)
        {
            string name = "_E_" + experience.Name;
            ModifierDef def;
            if (m_mapModifierDefs.TryGetValue(name, out def))
            {
                return def;
            }

            def = new ModifierDef();
            def = GameUlt.InheritClass<ModifierDef>(def, GetDef("ExperienceModifierBase"));
            def.Name = name;
            def.FromExperience = experience.Name;

            if (experience.ModifierDef != null)
            {
                def = GameUlt.InheritClass<ModifierDef>(experience.ModifierDef, def);
            }
            m_mapModifierDefs[name] = def;

            return def;
        }

        /// <summary>
        /// Returns null for an unknown name. Otherwise the class is resolved as XiaWorld.Modifier
        /// plus ClassName, ignoring case and throwing if it is missing; for example, ClassName
        /// "Foo" resolves to XiaWorld.Modifier.Foo. The object is then created through its
        /// parameterless constructor and initialized from the def.
        /// </summary>
        public ModifierBase NewModifier(string name)
        {
            ModifierDef def = GetDef(name);
            if (def == null)
            {
                return null;
            }

            Type classType = Type.GetType("XiaWorld.Modifier." + def.ClassName, true, true);
            ModifierBase modifier = (ModifierBase)Activator.CreateInstance(classType);
            modifier.Init(def);

            return modifier;
        }

        /// <summary>
        /// Resolves and builds the class the same way as NewModifier(string), with the def taken
        /// from GetDefFromFeature.
        /// </summary>
        public ModifierBase NewModifier(NpcFeatureDef feature)
        {
            ModifierDef def = GetDefFromFeature(feature);
            Type classType = Type.GetType("XiaWorld.Modifier." + def.ClassName, true, true);
            ModifierBase modifier = (ModifierBase)Activator.CreateInstance(classType);
            modifier.Init(def);
            return modifier;
        }
        public ModifierBase NewModifier(NpcExperienceDef experience)
        {
            ModifierDef def = GetDefFromExperience(experience);
            Type classType = Type.GetType("XiaWorld.Modifier." + def.ClassName, true, true);
            ModifierBase modifier = (ModifierBase)Activator.CreateInstance(classType);
            modifier.Init(def);
            return modifier;
        }

        /// <summary>
        /// Releases each script in mapModifierScripts, then clears Instance, which stays null until
        /// the next Init.
        /// </summary>
        public override void Destroy()
        {
            foreach (var pair in mapModifierScripts)
            {
                pair.Value.Destory();
            }
            mapModifierScripts.Clear();

            Instance = null;
        }

        /// <summary>
        /// Creates and initializes a new helper on every call; nothing is cached here.
        /// </summary>
        public ModifierHelper GetModifierScript(string name)
        {
            ModifierHelper script = null;
            script = new ModifierHelper();
            script.Init(name);
            return script;
        }

        /// <summary>
        /// Writes only modifiers whose Mgr is set, under their existing IDs. It also stores MID, so
        /// IDs issued after loading continue above every saved ID.
        /// </summary>
        public override void Save(SL_GAME data)
        {
            data.Modifier = new SL_MODIFIERS();
            data.Modifier.data = new Dictionary<int,ModifierBase>();
            foreach (var pair in m_mapModifiers)
            {
                if (pair.Value.Mgr != null)
                {
                    data.Modifier.data.Add(pair.Key, pair.Value);
                }
            }
            data.Modifier.id = MID;
        }

        /// <summary>
        /// Replaces the registry with the loaded dictionary and restores the counter; the coroutine
        /// finishes on its first step.
        /// </summary>
        public override IEnumerator Load(SL_GAME data)
        {
            m_mapModifiers = data.Modifier.data;
            MID = data.Modifier.id;
            yield break;
        }

        public override void AfterLoad(SL_GAME data)
        {
        }


        /// <summary>
        /// A positive ID marks a modifier as already registered, so a second call does nothing.
        /// Otherwise the post-increment hands out the current counter: with MID 7, the modifier
        /// gets 7 and MID becomes 8.
        /// </summary>
        public void RegisterModifier(ModifierBase modifier)
        {
            if (modifier.ID > 0)
            {
                return;
            }

            modifier.ID = MID++;
            m_mapModifiers[modifier.ID] = modifier;
        }

        /// <summary>
        /// Ignores null. An ID that is not in the registry is simply not found, and no error is
        /// raised.
        /// </summary>
        public void UnRegisterModifier(ModifierBase modifier)
        {
            if (modifier != null)
            {
                m_mapModifiers.Remove(modifier.ID);
            }
        }

        /// <summary>
        /// Returns null when no modifier has that ID.
        /// </summary>
        public ModifierBase FindByID(int id)
        {
            ModifierBase modifier = null;
            m_mapModifiers.TryGetValue(id, out modifier);
            return modifier;
        }
    }
}
