using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 战斗驱动器定义集合
    /// </summary>
    [XmlRoot("FightDriverDefs")]
    public class FightDriverDefs
    {
        /// <summary>
        /// 驱动器定义列表
        /// </summary>
        [XmlArray("List")]
        [XmlArrayItem("Driver")]
        public List<FightDriverDef> drivers = new List<FightDriverDef>();
    }
}
