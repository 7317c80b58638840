/*
 * Describes dan formulas for XML loading under a DanFormulas root, with Dan items inside List.
 * Numeric fields start at int.MinValue or float.MinValue when the XML leaves them out, while _Base
 * holds Normal 1, Level 0, SuccessRate 1 and Count 1. FromMod and _Init are never read from XML.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    public class DanFormulaDef
    {
        [XmlIgnore]
        public string FromMod;
        [XmlIgnore]
        public bool _Init;

        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;

        public string ItemName;

        public int Normal = int.MinValue;
        public int Level = int.MinValue;

        public float SuccessRate = float.MinValue;

        /// <summary>
        /// Count is a float, so it can hold fractional amounts.
        /// </summary>
        public float Count = float.MinValue;

        public static DanFormulaDef _Base = new DanFormulaDef()
        {
            _Init = true,
            Normal=1,
            Level=0,
            SuccessRate=1,
            Count=1,  
        };
    }

    [XmlRoot("DanFormulas")]
    public class DanFormulaDefs
    {
        [XmlArray("List"), XmlArrayItem("Dan")]
        public List<DanFormulaDef> DanFormulas = new List<DanFormulaDef>();
    }
}
