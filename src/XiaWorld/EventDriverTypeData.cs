using System.Xml.Serialization;

namespace XiaWorld
{
    /// <summary>
    /// One kind of event a driver (EventDriverDef.Types) fires: its weight in the daily pick, the
    /// days it is held back at the start (ProtectTime), the least and most days between two of it,
    /// and the school level that unlocks it. The custom difficulty may change the day values.
    /// </summary>
    public class EventDriverTypeData
    {
        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public string DisplayName;

        [XmlAttribute]
        public string Desc;

        [XmlAttribute]
        public float Weight;

        [XmlAttribute]
        public float ProtectTime;

        [XmlAttribute]
        public float IntervalMin;

        [XmlAttribute]
        public float IntervalMax;

        [XmlAttribute]
        public int UnLockLevel;
    }
}
