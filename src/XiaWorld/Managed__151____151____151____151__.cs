/*
 * More XML-bound definition types: tags, item groups, drop and harvest tables, element and ling
 * auras, skill and cost requirements, and egg hatching conditions. As in the other data classes,
 * many numeric fields default to MinValue, and a static _Base instance holds the concrete values
 * where the class has one. Only DropItemData and HarvestData carry logic, a debug string and a tag
 * lookup.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace XiaWorld {
    public class TagDef {
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public int Level;
    }
    public class ItemGroup {
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public int Count;
        [XmlAttribute]
        public string Stuff;

        [XmlAttribute]
        public int MinRate;
        /// <summary>
        /// MaxRate defaults to 12 and Quality to -1 when the attributes are missing.
        /// </summary>
        [XmlAttribute]
        public int MaxRate = 12;
        [XmlAttribute]
        public float Quality = -1;
    }
    public class DropItemData
    {
        public string ThingDef;
        public string Stuff;
        public ActionCondition Condition;
        /// <summary>
        /// Count and Rate default to 1.
        /// </summary>
        public int Count = 1;
        public float Rate = 1;

        /// <summary>
        /// Joins the four fields with dashes, a null Stuff becoming empty and Rate printed to two
        /// decimals; ThingDef "Wood", Stuff null, Count 3, Rate 0.5 gives "Wood--3-0.50".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}-{1}-{2}-{3:F2}", ThingDef, Stuff ?? string.Empty, Count, Rate);
        }
    }
    public class HarvestData
    {
        /// <summary>
        /// Only HarvestWork, DropWork and LogValueMin are set here; HarvestValueMin and
        /// HarvestFailable keep MinValue.
        /// </summary>
        public static HarvestData _Base = new HarvestData() { HarvestWork = 1, DropWork = 1, LogValueMin = 0 };
        /// <summary>
        /// Four separate drop tables, each read from its own element whose entries are "li" nodes.
        /// </summary>
        [XmlArray("HarvestItems"), XmlArrayItem("li")]
        public List<DropItemData> HarvestItems;
        [XmlArray("DropItems"), XmlArrayItem("li")]
        public List<DropItemData> DropItems;
        [XmlArray("HighHarvestItems"), XmlArrayItem("li")]
        public List<DropItemData> HighHarvestItems;
        [XmlArray("HighDropItems"), XmlArrayItem("li")]
        public List<DropItemData> HighDropItems;

        public int HarvestWork = int.MinValue;
        public int DropWork = int.MinValue;
        public float HarvestValueMin = float.MinValue;
        public float LogValueMin = float.MinValue;

        public string LinkStory;

        public int HarvestFailable = int.MinValue;

        [XmlArray("HarvestTag"), XmlArrayItem("li")]
        public List<g_emHarvestTag> HarvestTag;

        /// <summary>
        /// Returns false when no HarvestTag list was loaded, so a missing element reads as "no
        /// tags" rather than throwing.
        /// </summary>
        public bool CheckHarvestTag(g_emHarvestTag tag)
        {
            if (HarvestTag == null)
            {
                return false;
            }
            return HarvestTag.Contains(tag);
        }
    }

    public class ElementData
    {
        /// <summary>
        /// Kind is not set here, so it keeps the enum's default value.
        /// </summary>
        public static ElementData _Base = new ElementData()
        {
            Value = 0,
            Radius = 1,
            Failing = 1,
            FailRadius = 0,
        };
        public g_emElementKind Kind;
        public float Value = float.MinValue;

        public int Radius = int.MinValue;

        public float Failing = float.MinValue;
        public int FailRadius = int.MinValue;
    }

    public class LingData
    {
        /// <summary>
        /// LvUpNeedLing is the one LingData field not given a value here and remains int.MinValue.
        /// </summary>
        public static LingData _Base = new LingData()
        {
            LingSource = 0,
            LingNum = 0,
            AddionLing = 0,
            Attenuation = 0,
            Absorption = 0,
            Accommodate = 1,
            AddionRadius = 1,
            AddionFailing = 1,
            AddionFailRadius = 0,
            SkipSelf = 0,
        };

        public float AddionLing = float.MinValue;
        public int AddionRadius = int.MinValue;
        public float AddionFailing = float.MinValue;
        public int AddionFailRadius = int.MinValue;
        public float Attenuation = float.MinValue;
        public float Absorption = float.MinValue;
        public float Accommodate = float.MinValue;
        public float LingSource = float.MinValue;
        public int LingNum = int.MinValue;
        public int LvUpNeedLing = int.MinValue;
        public int SkipSelf = int.MinValue;
    }

    public class BaseSkillData
    {
        [XmlAttribute]
        public string name;
        [XmlAttribute]
        public int level;
    }

    public class StuffData
    {
        [XmlAttribute]
        public g_emItemLable name;
    }

    public class ItemCostData
    {
        [XmlAttribute]
        public string name;
        [XmlAttribute]
        public string tag;
        [XmlAttribute]
        public int minlevel;
        /// <summary>
        /// maxlevel defaults to 9999 and count to 1.
        /// </summary>
        [XmlAttribute]
        public int maxlevel = 9999;
        [XmlAttribute]
        public int count = 1;
    }


    /// <summary>
    /// Every range bound starts at int.MinValue, and this class has no _Base object.
    /// </summary>
    public class EggBirthCondition
    {
        public g_emElementKind ElementKind;
        public int TempMin = int.MinValue;
        public int TempMax = int.MinValue;
        public int LingMin = int.MinValue;
        public int LingMax = int.MinValue;
        public int LightMin = int.MinValue;
        public int LightMax = int.MinValue;
        public float ElementPower = float.MinValue;
    }
}
