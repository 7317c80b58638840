namespace XiaWorld
{
    using System.Collections.Generic;

    public class NpcSkillTree
    {
        /// <summary>
        /// Shared by all instances; keyed by technique name, each list holding the names of the
        /// trees that belong to it.
        /// </summary>
        public static Dictionary<string, List<string>> m_mapGong2Tree;
        public NpcSkillTree()
        {
            Init();
        }

        public List<string> GetGongTree(string name)
        {
            List<string> rer = null;
            NpcSkillTree.m_mapGong2Tree.TryGetValue(name, out rer);
            return rer;
        }

        public void Init()
        {
            // Tables are static and are rebuilt only on first use or when settings are reloaded.
            if (NpcSkillTree.m_mapNpcSkillTreeDefs == null || GameWatch.Instance.ReloadSettings)
            {
                NpcSkillTree.m_mapNpcSkillTreeDefs = new Dictionary<string, NpcSkillTreeDef>();
                NpcSkillTree.m_mapGong2Tree = new Dictionary<string, List<string>>();

                ModsMgr.Instance.LoadXmlDefs<NpcSkillTreeDefs>("Settings/Practice/Tree", delegate (NpcSkillTreeDefs races, string flag)
                {
                    foreach (NpcSkillTreeDef nrd in races.Defs)
                    {
                        nrd.FromMod = flag;
                        // A def whose name is already loaded is replaced, so the last one loaded
                        // wins.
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
                foreach (var rer in NpcSkillTree.m_mapGong2Tree)
                {
                    foreach (string cur in rer.Value)
                    {
                        NpcSkillTreeDef rer2 = GetDef(cur);
                        if ((rer2 != null) && (rer2.Layers != null))
                        {
                            string text = cur;
                            for (int i = 0; i < rer2.Layers.Count; i++)
                            {
                                NpcSkillTreeDef rer3 = GetDef(rer2.Layers[i]);
                                // Each layer gets the previous layer, or the tree itself for the
                                // first one, added as a prerequisite.
                                if (rer3.PreUnit == null)
                                {
                                    rer3.PreUnit = new List<string>();
                                }
                                rer3.PreUnit.Add(text);
                                text = rer3.Name;
                            }
                        }
                    }
                }

                ModsMgr.Instance.DoXmlDefsLanguage<NpcSkillTreeDef>("Settings/Practice/Tree", NpcSkillTree.m_mapNpcSkillTreeDefs);

                // Groups every def under its Gong after language data is applied; GetDef also
                // resolves inheritance on the way.
                foreach (var rer in NpcSkillTree.m_mapNpcSkillTreeDefs)
                {
                    NpcSkillTreeDef rer2 = GetDef(rer.Key);
                    List<string> list2 = null;
                    if (!NpcSkillTree.m_mapGong2Tree.TryGetValue(rer2.Gong, out list2))
                    {
                        list2 = new List<string>();
                        NpcSkillTree.m_mapGong2Tree[rer2.Gong] = list2;
                    }
                    list2.Add(rer2.Name);

                }
            }
        }

        /// <summary>
        /// Resolves Parent inheritance once and caches it with _Init; a def with no parent inherits
        /// from _Base. An unknown name is logged and gives null.
        /// </summary>
        public NpcSkillTreeDef GetDef(string name)
        {
            if (!NpcSkillTree.m_mapNpcSkillTreeDefs.ContainsKey(name))
            {
                KLog.Err("cant find treedef:" + name);
                return null;
            }

            NpcSkillTreeDef rer = NpcSkillTree.m_mapNpcSkillTreeDefs[name];
            if (rer._Init == false)
            {
                NpcSkillTreeDef rer2 = NpcSkillTreeDef._Base;

                if (!string.IsNullOrEmpty(rer.Parent))
                {
                    rer2 = GetDef(rer.Parent);
                }

                // InheritClass's result is returned but not stored back into the dictionary; only
                // the stored def gets the _Init mark.
                rer = GameUlt.InheritClass(rer, rer2);
                rer._Init = true;
            }
            return rer;
        }
        public static Dictionary<string, NpcSkillTreeDef> m_mapNpcSkillTreeDefs = null;
    }
}
