using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 战斗驱动器定义
    /// </summary>
    public class FightDriverDef
    {
        /// <summary>
        /// 是否已初始化
        /// </summary>
        [XmlIgnore]
        public bool _Init = false;

        /// <summary>
        /// 父类名称
        /// </summary>
        [XmlAttribute]
        public string Parent;

        /// <summary>
        /// 驱动器名称
        /// </summary>
        [XmlAttribute]
        public string Name;

        /// <summary>
        /// 死亡时释放的技能
        /// </summary>
        public string DieSkill;

        /// <summary>
        /// 进入战斗时释放的技能
        /// </summary>
        public string EnterSkill;

        /// <summary>
        /// 驱动器阶段列表
        /// </summary>
        [XmlArrayItem("li")]
        public List<FightDriverStage> Stages;

        /// <summary>
        /// 基础驱动器（所有驱动器的父类）
        /// </summary>
        public static FightDriverDef _Base = new FightDriverDef
        {
            DieSkill = "normal_die"
        };
    }
}
