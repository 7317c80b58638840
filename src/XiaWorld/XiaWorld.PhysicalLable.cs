/*
 * XML root for physical label definitions; each label has a name, a list of effects, each an
 * attribute-only record of kind plus Addv and Addp values, and a list of damage entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using XiaWorld.Fight;

namespace XiaWorld
{
    [XmlRoot("PhysicalLables")]
    public class PhysicalLableDefs
    {
        /// <summary>
        /// Entries are read from "Lable" elements inside "List".
        /// </summary>
        [XmlArray("List"), XmlArrayItem("Lable")]
        public List<PhysicalLableDef> Lables = new List<PhysicalLableDef>();
    }

    public class PhysicalLableDef
    {
        [XmlAttribute]
        public string Name;

        [XmlArray("Effects"), XmlArrayItem("li")]
        public List<LableEffect> Effects;

        [XmlArray("Damages"), XmlArrayItem("li")]
        public List<NpcDamagePackUnit> Damages;

        public class LableEffect
        {
            [XmlAttribute]
            public g_emFaBaoP Kind;
            [XmlAttribute]
            public float Addv;
            [XmlAttribute]
            public float Addp;
        }
    }
}
