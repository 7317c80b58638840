/*
 * XML-serialisable property definitions, rooted at a Properties element holding a List of Property
 * entries. Each definition carries skill, five-base, function and property entries whose numbers
 * come from PropertyDataBase.GetValue, either a linear formula or a comma-separated table indexed
 * by level. Definitions have Parent and _Init fields, with _Base supplying default values.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    /// <summary>
    /// Per-level number read from XML: the attributes Base, Addion and Weight, or a comma-separated
    /// list as the element text.
    /// </summary>
    public class PropertyDataBase
    {
        [XmlAttribute]
        public float Base;
        [XmlAttribute]
        public float Addion;
        [XmlAttribute]
        public float Weight = 1;
        [XmlText]
        public string ValueTxt;
        [XmlIgnore]
        float[] Values;
        /// <summary>
        /// Without ValueTxt the result is linear: Base 10, Addion 2, level 3 and Weight 1 give 16.
        /// With a list, the text is parsed once into Values and cached. Levels past the end reuse
        /// the last entry, so "1,2,5" at level 4 gives 5 × Weight.
        /// </summary>
        public float GetValue(int level)
        {
            if (string.IsNullOrEmpty(ValueTxt))
            {
                return (Base + level * Addion) * Weight;
            }
            if (Values==null)
            {
                string[] vts = ValueTxt.Split(',');
                Values = new float[vts.Length];
                for (int i = 0; i < vts.Length; i++)
                {
                    // Parsed with the invariant culture, so '.' is always the decimal separator.
                    Values[i] = float.Parse(vts[i], System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            if (level>= Values.Length)
            {
                return Values[Values.Length - 1] * Weight;
            }
            return Values[level] * Weight;

        }
    }
    public class PropertySkillData: PropertyDataBase
    {
        [XmlAttribute]
        public g_emNpcSkillType Name;
        
    }
    public class PropertyFiveBaseData : PropertyDataBase
    {
        [XmlAttribute]
        public g_emNpcBasePropertyType Name;

    }
    public class PropertyFunctionData : PropertyDataBase
    {
        [XmlAttribute]
        public g_emNpcBasePropertyType Name;

    }
    public class PropertyPropertyData : PropertyDataBase
    {
        [XmlAttribute]
        public string Name;
        [XmlIgnore]
        bool _Hs = false;
        [XmlIgnore]
        int _NameHsCode;
        /// <summary>
        /// The hash of Name is computed on first read and cached; changing Name afterwards does not
        /// update it.
        /// </summary>
        [XmlIgnore]
        public int NameHash {
            get
            {
                if (!_Hs)
                {
                    _NameHsCode = Name.GetHashCode();
                    _Hs = true;
                }
                return _NameHsCode;
            }
        }
    }
    public class PropertyDef
    {
        [XmlIgnore]
        public string FromMod;

        [XmlIgnore]
        public bool _Init = false;
        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;
        public string DisplayName;
        public string DisplayValue;
        public string Desc;
        public float BaseValue;
        public string BaseValueS;
        [XmlArrayItem("li")]
        public List<PropertySkillData> Skills;
        [XmlArrayItem("li")]
        public List<PropertyFiveBaseData> FiveBase;
        [XmlArrayItem("li")]
        public List<PropertyFunctionData> Functions;
        [XmlArrayItem("li")]
        public List<PropertyPropertyData> Properties;
        [XmlArrayItem("li")]
        public List<PropertyPropertyData> ParallelProperties;
        /// <summary>
        /// These fields start at MinValue placeholders; _Base below holds concrete defaults for
        /// them.
        /// </summary>
        public int ShowInUI = int.MinValue;
        public int GenerateRandom = int.MinValue;
        public float AddValue = float.MinValue;
        public float LuckWeight = float.MinValue;
        public float MinValue = float.MinValue;
        public float MaxValue = float.MinValue;
        /// <summary>
        /// Already flagged _Init, so it serves as a finished root with no Parent to resolve.
        /// </summary>
        public static PropertyDef _Base = new PropertyDef()
        {
            GenerateRandom = 0,
            DisplayValue = "{0}",
            ShowInUI = 0,
            AddValue = 0,
            LuckWeight = 0,
            MinValue = -100000,
            MaxValue = 100000,
            _Init = true
        };
        public PropertyDataBase MoodWeight;
        public PropertyDataBase PracticeStage;
    }
    [XmlRoot("Properties")]
    public class PropertyDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Property")]
        public List<PropertyDef> Defs;
    }
}
