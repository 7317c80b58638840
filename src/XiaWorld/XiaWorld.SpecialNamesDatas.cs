/*
 * Builds a shared table of special display names: for each food name and each stuff element, a
 * list of style names, plus one description per style. Init loads the XML files through the mod
 * manager into two static maps, and GetRandomName and GetDesc only read them, so Init must run
 * first. Every instance shares the same two maps.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;

namespace XiaWorld {
    public class SpecialNamesDatas {
        /// <summary>
        /// Food name to stuff key to style names; static, so every instance sees the same data.
        /// </summary>
        static Dictionary<string,Dictionary<string,List<string>>> m_mapNames = null;
        static Dictionary<string,string> m_mapDesc;


        public SpecialNamesDatas () {
        }

        public void Init () {
            // Rebuilds the maps on first use or when settings are being reloaded; otherwise
            // repeated calls keep the existing data.
            if (m_mapNames == null || GameWatch.Instance.ReloadSettings){
                m_mapNames = new Dictionary<string,Dictionary<string,List<string>>>();
                m_mapDesc = new Dictionary<string, string>();
                // The callback merges each SpecialNamesDefs it receives into the maps, adding to
                // existing food and stuff entries rather than replacing them.
                ModsMgr.Instance.LoadXmlDefsLanguageOveride<SpecialNamesDefs>("Settings/Display/SpecialName", (defs,flag)=>{
                    for (int i = 0; i < defs.Foods.Count; i++)
                    {
                        var e = defs.Foods[i];
                        Dictionary<string,List<string>> foods = null;
                        if (!m_mapNames.TryGetValue(e.Name, out foods)){
                            foods = new Dictionary<string, List<string>>();
                            m_mapNames[e.Name] = foods;
                        }
                        for (int j = 0; j < e.Items.Length; j++)
                        {
                            var stuff = e.Items[j];
                            // The stuff key is the XML element's tag name, not one of its
                            // attributes.
                            var stuffname = stuff.Name;
                            var enumerator = stuff.GetEnumerator();
                            List<string> names = null;
                            if (!foods.TryGetValue(stuffname,out names)){
                                names = new List<string>();
                                foods[stuffname] = names;
                            }
                            while (enumerator.MoveNext())
                            {
                                var node = enumerator.Current as XmlElement;
                                // Child nodes that are not elements, such as text or comments, are
                                // skipped.
                                if (node == null){
                                    continue;
                                }
                                var style = node.GetAttribute("Name");
                                var desc = node.GetAttribute("Desc");
                                // A style name is stored once per food and stuff pair even if
                                // listed twice.
                                if (!names.Contains(style)){
                                    names.Add(style);
                                }
                                // Descriptions are keyed by style name alone, so a later style of
                                // the same name under any food replaces the earlier description.
                                m_mapDesc[style] = desc;
                            }
                        }
                    }
                }, "*.xml");
            }
        }
        /// <summary>
        /// Returns null for a style with no stored description.
        /// </summary>
        public string GetDesc(string name){
            string desc;
            if (!m_mapDesc.TryGetValue(name, out desc)){
                return null;
            }
            return desc;
        }
        /// <summary>
        /// Returns null when the food or the stuff is unknown or the list is empty; otherwise
        /// World.RandomRange picks the list index.
        /// </summary>
        public string GetRandomName (string foodname,string stuffname) {
            Dictionary<string,List<string>> stuffs = null;
            if (!m_mapNames.TryGetValue(foodname, out stuffs)){
                return null;
            }
            List<string> names;
            if (!stuffs.TryGetValue(stuffname, out names)){
                return null;
            }
            if (names.Count == 0){
                return null;
            }
            return names[World.RandomRange(0, names.Count)];
        }
    }

    [XmlRoot("SpecialNames")]
    public class SpecialNamesDefs
    {
        [XmlArray("List"), XmlArrayItem("SpecialItem")]
        public List<SpecialNameDef> Foods = new List<SpecialNameDef>();
    }


    public class SpecialNameDef {
        [XmlAttribute]
        public string Name;
        /// <summary>
        /// XmlAnyElement collects every child element of the item, whatever its tag, which lets
        /// each stuff be named by its tag.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Items = new XmlElement[0];
    }
}
