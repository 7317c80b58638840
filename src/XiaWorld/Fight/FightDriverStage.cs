using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 战斗驱动器阶段定义
    /// </summary>
    public class FightDriverStage
    {
        /// <summary>
        /// 阶段名称
        /// </summary>
        [XmlAttribute]
        public string Name;

        /// <summary>
        /// 阶段技能列表
        /// </summary>
        [XmlArrayItem("li")]
        public List<FightDriverStageSkill> Skills;
    }
}
