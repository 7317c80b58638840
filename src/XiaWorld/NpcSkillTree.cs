/*
 * Loads skill tree definitions from XML settings into static maps shared by every instance. It
 * links each tree's layers into a prerequisite chain, indexes tree names by Gong, and resolves
 * parent inheritance lazily in GetDef. Init rebuilds only when the defs map is null or settings
 * are being reloaded, so later instances reuse the loaded maps.
 */
namespace XiaWorld
{
    using System.Collections.Generic;

    public class NpcSkillTree
    {
        public static Dictionary<string, List<string>> m_mapGong2Tree;
        public NpcSkillTree()
        {
            Init();
        }

        /// <summary>
        /// Returns the shared list itself, or null for an unknown Gong, so a caller's edits to the
        /// list change the index.
        /// </summary>
        public List<string> GetGongTree(string name)
        {
            List<string> trees = null;
            NpcSkillTree.m_mapGong2Tree.TryGetValue(name, out trees);
            return trees;
        }

        public void Init()
        {
            if (NpcSkillTree.m_mapNpcSkillTreeDefs == null || GameWatch.Instance.ReloadSettings)
            {
                NpcSkillTree.m_mapNpcSkillTreeDefs = new Dictionary<string, NpcSkillTreeDef>();
                NpcSkillTree.m_mapGong2Tree = new Dictionary<string, List<string>>();

                // Mod loading can deliver the same Name more than once, and a later def replaces
                // the earlier one. FromMod records the flag passed with its batch.
                ModsMgr.Instance.LoadXmlDefs<NpcSkillTreeDefs>("Settings/Practice/Tree", delegate (NpcSkillTreeDefs races, string flag)
                {
                    foreach (NpcSkillTreeDef nrd in races.Defs)
                    {
                        nrd.FromMod = flag;
                        if (!NpcSkillTree.m_mapNpcSkillTreeDefs.ContainsKey(nrd.Name))
                        {
                            NpcSkillTree.m_mapNpcSkillTreeDefs.Add(nrd.Name, nrd);
                        }
                        else
                        {
                            NpcSkillTree.m_mapNpcSkillTreeDefs[nrd.Name] = nrd;
                        }
                    }
                });

                //后处理
                foreach (string cur in NpcSkillTree.m_mapNpcSkillTreeDefs.Keys)
                {
                    NpcSkillTreeDef treeDef = GetDef(cur);
                    if ((treeDef != null) && (treeDef.Layers != null))
                    {
                        // Chains prerequisites: for tree T with Layers A then B, A's PreUnit gets
                        // T and B's PreUnit gets A, appended to any list that is already there.
                        string text = cur;
                        for (int i = 0; i < treeDef.Layers.Count; i++)
                        {
                            NpcSkillTreeDef layerDef = GetDef(treeDef.Layers[i]);
                            if (layerDef.PreUnit == null)
                            {
                                layerDef.PreUnit = new List<string>();
                            }
                            layerDef.PreUnit.Add(text);
                            text = layerDef.Name;
                        }
                    }
                }

                // Language data is applied only after all defs are loaded and linked.
                ModsMgr.Instance.DoXmlDefsLanguage<NpcSkillTreeDef>("Settings/Practice/Tree", NpcSkillTree.m_mapNpcSkillTreeDefs);

                // Every def in the map, layer defs included, is filed under its Gong, and GetDef
                // runs inheritance on it first.
                foreach (var entry in NpcSkillTree.m_mapNpcSkillTreeDefs)
                {
                    NpcSkillTreeDef def = GetDef(entry.Key);
                    List<string> list2 = null;
                    if (!NpcSkillTree.m_mapGong2Tree.TryGetValue(def.Gong, out list2))
                    {
                        list2 = new List<string>();
                        NpcSkillTree.m_mapGong2Tree[def.Gong] = list2;
                    }
                    list2.Add(def.Name);

                }
            }
        }

        /// <summary>
        /// Returns null and logs an error for an unknown name. On first access a def inherits from
        /// its Parent, resolved recursively through this method, or from NpcSkillTreeDef._Base when
        /// Parent is empty. _Init is then set on the result so the merge is not redone.
        /// </summary>
        public NpcSkillTreeDef GetDef(string name)
        {
            if (!NpcSkillTree.m_mapNpcSkillTreeDefs.ContainsKey(name))
            {
                KLog.Err("cant find treedef:" + name);
                return null;
            }

            NpcSkillTreeDef def = NpcSkillTree.m_mapNpcSkillTreeDefs[name];
            if (def._Init == false)
            {
                NpcSkillTreeDef parentDef = NpcSkillTreeDef._Base;

                if (!string.IsNullOrEmpty(def.Parent))
                {
                    parentDef = GetDef(def.Parent);
                }

                def = GameUlt.InheritClass(def, parentDef);
                def._Init = true;
            }
            return def;
        }
        /// <summary>
        /// Starts null, so the first Init call always loads; it is shared statically alongside
        /// m_mapGong2Tree.
        /// </summary>
        public static Dictionary<string, NpcSkillTreeDef> m_mapNpcSkillTreeDefs = null;
    }
}
