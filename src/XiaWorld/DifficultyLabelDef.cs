/*
 * Describes difficulty labels for XML loading under a DifficultyLabel root, with Label items
 * inside List. Each label has display text, a Default that starts at int.MinValue, and li entries
 * giving Name, Value and Desc attributes. _Base sets Default to 0 and _Init to true.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    public class DifficultyLabelDef
    {
        [XmlIgnore]
        public bool _Init;
        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;

        public string DisplayName;
        public string Desc;
        public int Default = int.MinValue;
        [XmlArrayItem("li")]
        public List<ValueData> Values;
        /// <summary>
        /// Value is kept as a string, so whoever reads it must parse it to the type it needs.
        /// </summary>
        public class ValueData
        {
            [XmlAttribute]
            public string Name;
            [XmlAttribute]
            public string Value;
            [XmlAttribute]
            public string Desc;
        }

        public static DifficultyLabelDef _Base = new DifficultyLabelDef()
        {
            Default = 0,
            _Init = true,
        };
    }
    [XmlRoot("DifficultyLabel")]
    public class DifficultyLabelDefs
    {
        [XmlArray("List"), XmlArrayItem("Label")]
        public List<DifficultyLabelDef> Labels = new List<DifficultyLabelDef>();

    }
}
