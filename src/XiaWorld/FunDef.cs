/*
 * Describes fun activities for XML loading under a Funs root, with Fun items inside List.
 * Duration, Efficiency and AddExp start at float.MinValue when the XML omits them. _Base sets only
 * AddExp to 0 and _Init to true, leaving Duration and Efficiency at float.MinValue.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    public class FunDef
    {
        [XmlIgnore]
        public bool _Init;

        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string Class;
        /// <summary>
        /// The type is read from the FunType attribute.
        /// </summary>
        [XmlAttribute]
        public string FunType;//type是寰宇关键字

        public g_emNpcSex SexNeed;

        public string NeedBuilding;
        public string Desc;

        public float Duration = float.MinValue;
        public float Efficiency = float.MinValue;
        public float AddExp = float.MinValue;

        public g_emNpcSkillType AddExpSkill;

        public g_emFunProduceType Produce;
        public string Animation;

        public static FunDef _Base = new FunDef()
        {
            _Init = true,
            AddExp = 0,
        };
    }

    [XmlRoot("Funs")]
    public class FunDefs
    {
        [XmlArray("List"), XmlArrayItem("Fun")]
        public List<FunDef> Funs = new List<FunDef>();
    }
}
