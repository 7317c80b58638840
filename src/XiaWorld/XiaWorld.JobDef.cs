/*
 * XML root listing job definitions; each job has a name attribute, a driver class name, display
 * text and an optional list of damage entries.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld {
    [XmlRoot("JobDefs")]
    public class JobDefs {
        /// <summary>
        /// An empty list by default, so a file without entries still yields a usable object.
        /// </summary>
        [XmlArray("List"), XmlArrayItem("JobDef")]
        public List<JobDef> Defs = new List<JobDef>();
    }

    public class JobDef {
        [XmlAttribute]
        public string Name;

        public string DriverClass;

        public string DisplayName;
        public string Desc;

        [XmlArray("Damages"), XmlArrayItem("li")]
        public List<NpcDamagePackUnit> Damages;
    }
}
