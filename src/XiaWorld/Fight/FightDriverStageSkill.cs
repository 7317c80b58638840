using System;
using System.Xml.Serialization;

namespace XiaWorld.Fight
{
    /// <summary>
    /// 战斗驱动器阶段技能
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class FightDriverStageSkill
    {
        /// <summary>
        /// 技能类型
        /// </summary>
        public enum SkillType : int
        {
            Normal = 0,
            Event = 1,
            Check = 2,
        }

        /// <summary>
        /// 技能名称
        /// </summary>
        [XmlAttribute]
        public string Name;

        /// <summary>
        /// 冷却名称（可选，用于多个技能共享CD）
        /// </summary>
        [XmlAttribute]
        public string CDName;

        /// <summary>
        /// 技能类型
        /// </summary>
        [XmlAttribute]
        public SkillType Type;

        /// <summary>
        /// 权重（随机释放概率）
        /// </summary>
        [XmlAttribute]
        public float Rate;

        /// <summary>
        /// 冷却时间（秒）
        /// </summary>
        [XmlAttribute]
        public float CoolDown;

        /// <summary>
        /// State内保护时间，State开始后多久内不释放技能
        /// </summary>
        [XmlAttribute]
        public float ProtectTime;

        /// <summary>
        /// 字符串参数1
        /// </summary>
        [XmlAttribute]
        public string sParam1;

        /// <summary>
        /// 字符串参数2
        /// </summary>
        [XmlAttribute]
        public string sParam2;

        /// <summary>
        /// 浮点参数1
        /// </summary>
        [XmlAttribute]
        public float fParam1;

        /// <summary>
        /// 浮点参数2
        /// </summary>
        [XmlAttribute]
        public float fParam2;

        /// <summary>
        /// 技能开始的等待时间
        /// </summary>
        [XmlAttribute]
        public float Wait;

        /// <summary>
        /// 释放技能的战斗部位类型，见FightPart
        /// </summary>
        [XmlAttribute]
        public string FightPart;

        /// <summary>
        /// 阶段索引
        /// </summary>
        [XmlIgnore]
        public int stage;

        /// <summary>
        /// 技能索引
        /// </summary>
        [XmlIgnore]
        public int index;

        /// <summary>
        /// 获取冷却名称
        /// </summary>
        /// <returns>冷却名称或技能名称</returns>
        public string GetCDName()
        {
            // Skills that share a CDName share one cooldown; otherwise the cooldown is kept per
            // Name.
            if (string.IsNullOrEmpty(CDName))
            {
                return Name;
            }
            return CDName;
        }
    }
}
