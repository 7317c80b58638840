/*
 * Loads art-item definitions from every XML file under Settings/Display/ArtItem through ModsMgr
 * into one static map keyed by Name, then applies language data to that map. The map is shared by
 * all instances and is built only on the first Init or when GameWatch.Instance.ReloadSettings is
 * set. GetData and RandomData both read the map, so Init must run before either. Each returns null
 * for an unknown name or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    public class ArtItemDatas
    {
        private static Dictionary<string,ArtItemDef> m_mapArts=null;

        public void Init()
        {
            if (m_mapArts == null||GameWatch.Instance.ReloadSettings)
            {
                // A fresh dictionary replaces the old one on reload, so entries removed from the
                // XML do not survive a reload.
                m_mapArts=new Dictionary<string, ArtItemDef>();
                ModsMgr.Instance.LoadXmlDefs<ArtItemDefs>("Settings/Display/ArtItem", (defs, f) => {
                    for(int i=0;i<defs.Arts.Count;i++)
                    {
                        var d=defs.Arts[i];
                        // Duplicate names overwrite earlier entries, so the definition loaded last
                        // wins.
                        m_mapArts[d.Name] = d;
                    }
                }, "*.xml");
                ModsMgr.Instance.DoXmlDefsLanguage<ArtItemDef>("Settings/Display/ArtItem", m_mapArts);
            }
        }

        public ArtItemDef.ArtItemData GetData(string itemname,int index)
        {
            ArtItemDef def=null;
            if (!m_mapArts.TryGetValue(itemname,out def))
                return null;
            // Valid indices run from 0 to Count-1.
            if (def.List == null || def.List.Count == 0|| index <0 || index >= def.List.Count)
                return null;
            return def.List[index];
        }
        public ArtItemDef.ArtItemData RandomData(string itemname)
        {
            ArtItemDef def = null;
            if (!m_mapArts.TryGetValue(itemname, out def))
                return null;
            if (def.List == null || def.List.Count == 0)
                return null;
            // The index comes from World.RandomRange over the list's Count, so every call may
            // return a different entry.
            return def.List[World.RandomRange(0, def.List.Count)];
        }

    }
}
