/*
 * Describes area types for XML loading, read as AreaType items inside a List element, with Parent,
 * Name and Class taken from attributes. The three int flags start at int.MinValue when the XML
 * leaves them out, while the static _Base instance holds IsStorage 0 and IsSingle 1 and leaves
 * IsPlant at int.MinValue.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    public class AreaTypeDef
    {
        [XmlIgnore]
        public bool _Init;
        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string Class;

        public string AreaType;

        public int IsStorage = -2147483648;
        public int IsPlant = -2147483648;
        public int IsSingle = -2147483648;

        public static AreaTypeDef _Base = new AreaTypeDef()
        {
            IsStorage = 0,
            IsSingle = 1,
        };

    }
    public class AreaTypeDefs
    {
        [XmlArray("List"), XmlArrayItem("AreaType")]
        public List<AreaTypeDef> types = new List<AreaTypeDef>();

    }
}
