/*
 * Describes art items for XML loading: an ArtItems root holds ArtItem elements under List, and
 * each has a Name attribute and li children.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    public class ArtItemDef
    {
        [XmlAttribute]
        public string Name;

        /// <summary>
        /// Each li entry is one work with Name, Desc, Mod and NewItem attributes.
        /// </summary>
        [XmlArrayItem("li")]
        public List<ArtItemData> List = new List<ArtItemData>();


        public class ArtItemData
        {
            [XmlAttribute]
            public string Name;   //作品名
            [XmlAttribute]
            public string Desc;   //作品描述
            [XmlAttribute]
            public string Mod;
            [XmlAttribute]
            public string NewItem;
        }
    }

    [XmlRoot("ArtItems")]
    public class ArtItemDefs
    {
        [XmlArray("List"), XmlArrayItem("ArtItem")]
        public List<ArtItemDef> Arts = new List<ArtItemDef>();

    }
}
