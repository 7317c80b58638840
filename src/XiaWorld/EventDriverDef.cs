/*
 * Holds the XML-loaded settings of each event driver, read from an EventDrivers root with Driver
 * items inside List. Each numeric field keeps float.MinValue when its element is absent. The
 * static _Base instance gives a concrete value to each numeric field and has _Init set.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
    public class EventDriverDef
    {
        /// <summary>
        /// The serializer skips _Init. In the shown code, only _Base sets it.
        /// </summary>
        [XmlIgnore] public bool _Init;
        /// <summary>
        /// Parent and Name are read as attributes of the Driver element. The other fields are read
        /// as child elements.
        /// </summary>
        [XmlAttribute]public string Parent;
        [XmlAttribute]public string Name;
        public string DisplayName;
        /// <summary>
        /// float.MinValue is the value each of these floats keeps when its element is missing, so
        /// it differs from any ordinary setting.
        /// </summary>
        public float AverageTimePerEvent = float.MinValue;
        public float BlankWeight = float.MinValue;
        public float ThunderAddion = float.MinValue;
        public float DoubleRate = float.MinValue;
        public float TripleRate = float.MinValue;
        public float GoldAddtion = float.MinValue;
        public float TreeExpAddtion = float.MinValue;

        public float GrowAddp = float.MinValue;
        public float DropAddp = float.MinValue;
        public float BaseMood = float.MinValue;

        public string MindStateMoods;

        public float WorkAddp = float.MinValue;
        public float PracticeAddp = float.MinValue;

        public float MapExploringAddp = float.MinValue;

        /// <summary>
        /// 战斗难度系数，默认为1
        /// </summary>
        public float FightDifficultCoefficient = float.MinValue;

        /// <summary>
        /// A shared default instance with every numeric setting filled in: zero for each bonus and
        /// rate, 2 for AverageTimePerEvent and 1 for the fight coefficient.
        /// </summary>
        public static EventDriverDef _Base = new EventDriverDef()
        {
            _Init = true,
            AverageTimePerEvent = 2,
            BlankWeight = 0,
            DoubleRate = 0f,
            TripleRate = 0f,
            ThunderAddion = 0,
            GoldAddtion = 0,
            TreeExpAddtion = 0,
            GrowAddp = 0,
            DropAddp = 0,
            BaseMood = 0,
            WorkAddp = 0,
            PracticeAddp = 0,
            MapExploringAddp = 0,
            FightDifficultCoefficient = 1f,
        };

        /// <summary>
        /// Each entry is read from a Type element inside a Types element.
        /// </summary>
        [XmlArrayItem("Type")] public List<EventDriverTypeData> Types;
    }

    [XmlRoot("EventDrivers")]
    public class EventDriverDefs
    {
        /// <summary>
        /// Starts empty, so a file without drivers yields an empty list rather than null.
        /// </summary>
        [XmlArray("List"), XmlArrayItem("Driver")] public List<EventDriverDef> Drivers = new List<EventDriverDef>();
    }
}
