/*
 * Plain data classes that XmlSerializer fills from definition files: item-making requirements,
 * flammability, light and heat auras, and interaction menu entries. Most numeric fields start at
 * float.MinValue or int.MinValue instead of a usable number, and a static _Base instance on each
 * class holds the concrete values. LightData and HeatData inherit the aura fields from AuraData
 * and add one field each.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace XiaWorld {
    /// <summary>
    /// Requirement lists for an action; each element carries a name and a level. A list stays null
    /// when its XML element is absent.
    /// </summary>
    public class ActionCondition {
        [XmlArray("Skills"), XmlArrayItem("Skill")]
        public List<BaseSkillData> SkillRequirements;

        [XmlArray("Researchs"), XmlArrayItem("Research")]
        public List<BaseSkillData> ResearchRequirements;
    }

    public class ThingBeMadeData {
        /// <summary>
        /// Gives only Quality and InheritStuffTileID concrete values; WorkToMake and CostStuffCount
        /// stay at MinValue even in _Base.
        /// </summary>
        public static ThingBeMadeData _Base = new ThingBeMadeData() {
            Quality = 0,
            InheritStuffTileID = 0,
        };
        public string ArtDesc;

        public ActionCondition Condition;

        [XmlArray("StuffCategories"), XmlArrayItem("Stuff")]
        public List<StuffData> StuffCategories;

        public float WorkToMake = float.MinValue;
        public float Quality = float.MinValue;

        [XmlArray("CostItems"), XmlArrayItem("Item")]
        public List<ItemCostData> CostItems;
        public int InheritStuffTileID = int.MinValue;

        public int CostStuffCount = int.MinValue;
    }

    public class FlammabilityData
    {
        /// <summary>
        /// BurningPoint is the only non-zero default.
        /// </summary>
        public static FlammabilityData _Base = new FlammabilityData() {
            Flammability = 0,
            FlameSpawnChance = 0,
            BurningPoint = 100,
        };
        public string FlameSpawnThingDef;

        public float Flammability = float.MinValue;
        public float FlameSpawnChance = float.MinValue;
        public float BurningPoint = float.MinValue;
    }

    public class LightData : AuraData
    {
        /// <summary>
        /// This object is separate from AuraData._Base and sets every inherited field again;
        /// Failing is 0.8 here against 0.7 in the other two aura bases.
        /// </summary>
        public static LightData _Base = new LightData()
        {
            Value = 0,
            Radius = 9999,
            FailRadius = 1,
            Failing = 0.8f,
            Color = "FFFFFFFF",
            SkipSelf = 0,
        };
        public string Color;
    }

    public class HeatData : AuraData
    {
        /// <summary>
        /// Adds RoomValue, which is zero in this base.
        /// </summary>
        public static HeatData _Base = new HeatData()
        {
            Value = 0,
            Radius = 9999,
            RoomValue = 0,
            Failing = 0.7f,
            FailRadius = 1,
            SkipSelf = 0,
        };
        public float RoomValue = float.MinValue;
    }

    public class AuraData
    {
        public static AuraData _Base = new AuraData() {
            Value = 0,
            Radius = 9999,
            Failing = 0.7f,
            FailRadius = 1,
            SkipSelf = 0
        };
        public float Value = float.MinValue;

        public int Radius = int.MinValue;

        public float Failing = float.MinValue;
        public int FailRadius = int.MinValue;

        public int SkipSelf = int.MinValue;
    }

    public class MenuData
    {
        /// <summary>
        /// Every field of MenuData maps to an XML attribute rather than a child element.
        /// </summary>
        [XmlAttribute]
        public string Ani;
        [XmlAttribute]
        public string Place;
        [XmlAttribute]
        public string Icon;
        [XmlAttribute]
        public int Appoint;
        [XmlAttribute]
        public string Script;
        [XmlAttribute]
        public string Name = TFMgr.Get("交互");
        [XmlAttribute]
        public string Desc = TFMgr.Get("与这个物体交互");
        [XmlAttribute]
        public string Story = "sys_noreaction";
        /// <summary>
        /// Cost is 5 unless the attribute sets it.
        /// </summary>
        [XmlAttribute]
        public float Cost = 5;
    }
}
