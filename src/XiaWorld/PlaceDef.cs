/*
 * Place definitions read from XML under a Places root holding a List of Place elements.
 * MapStoryMgr reads DisplayName, Produce, HighProduce, Secrets and Children when it sets up a
 * story at a place.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace XiaWorld
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class PlaceDef
    {
        [XmlIgnore]
        public bool _Init;

        /// <summary>
        /// Concrete defaults, Scale 1 and the other numbers 0, in contrast to the MinValue
        /// initialisers below.
        /// </summary>
        public static PlaceDef _Base = new PlaceDef() { Bang = 0, Flipping = 0, Level = 0, Scale = 1, School = 0, UnLocked = 0, ExploreNum = 0 } ;

        [XmlAttributeAttribute]
        public string Parent;

        [XmlAttributeAttribute]
        public string Name;

        public string DisplayName;

        public string Desc;

        public PlaceLocation Location;

        public string Icon;

        [XmlArrayItem("li")]
        public List<string> Children;

        /// <summary>
        /// Secret IDs tied to this place, handed to story scripts as PlaceSecrets.
        /// </summary>
        [XmlArrayItem("li")]
        public List<int> Secrets;

        /// <summary>
        /// Numeric fields start at MinValue rather than 0, so a value left unset stays
        /// distinguishable from an explicit 0.
        /// </summary>
        public int Bang = int.MinValue;

        public int School = int.MinValue;

        public int UnLocked = int.MinValue;

        public int Flipping = int.MinValue;

        public int Level = int.MinValue;

        public float Scale = float.MinValue;
        [XmlArrayItem("li")]
        public List<PlaceEventTag> Events;

        [XmlArrayItem("li")]
        public List<DropItemData> Produce;

        [XmlArrayItem("li")]
        public List<DropItemData> HighProduce;

        public int ExploreNum = int.MinValue;      // 默认探索事件数

        [XmlArrayItem("li")]
        public List<string> Links;

        public class PlaceLocation
        {
            [XmlAttributeAttribute]
            public int X;
            [XmlAttributeAttribute]
            public int Y;
        }

        /// <summary>
        /// Pairs one explore kind with its Rate.
        /// </summary>
        public class PlaceEventTag
        {
            [XmlAttributeAttribute]
            public g_emExploreKind Name;
            [XmlAttributeAttribute]
            public float Rate;
        }
    }

    [XmlRootAttribute("Places")]
    public class PlaceDefs
    {
        [XmlArray("List"), XmlArrayItem("Place")]
        public List<PlaceDef> Places = new List<PlaceDef>();
    }
}
