/*
 * Defines the XML shapes read for modifier definitions: a ModifierDefs root whose List element
 * holds Modifier entries. Each ModifierDef has attribute fields, child-element fields and li-item
 * lists of properties, skills, damages, materials, map properties and effect bindings. Numeric
 * fields start at their type's MinValue instead of zero, while _Base carries concrete defaults.
 * GetSimpleDesc turns BaseFive, Properties and Skills into display lines, scaling the first two by
 * Scale.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{


    public class MapPropertyData
    {
        [XmlAttribute]
        public g_emMapProperty Name;
        [XmlAttribute]
        public float Value;
    }

    /// <summary>
    /// GetSimpleDesc multiplies all four values by Scale before handing them to
    /// GetPropertyAddtionDesc.
    /// </summary>
    public class ModifierPropertyData
    {
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public float AddV;
        [XmlAttribute]
        public float AddP;
        [XmlAttribute]
        public float BAddV;
        [XmlAttribute]
        public float BAddP;

    }

    /// <summary>
    /// GetSimpleDesc lists each nonzero Level, Exp and LevelOver without applying Scale.
    /// </summary>
    public class ModifierSkillData
    {
        [XmlAttribute]
        public g_emNpcSkillType Name;
        [XmlAttribute]
        public int Level;
        [XmlAttribute]
        public int LevelOver;
        [XmlAttribute]
        public float Exp;
    }

    public class ModifierDamageData
    {
        /// <summary>
        /// Bip001 UpperArm.R
        /// </summary>
        [XmlAttribute]
        public string Part;
        /// <summary>
        /// Normal_Hunt
        /// </summary>
        [XmlAttribute]
        public string Damage;
        /// <summary>
        /// 0-1
        /// </summary>
        [XmlAttribute]
        public float Value = 1;
    }

    public class MaterialData
    {
        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public float Value;

        [XmlAttribute]
        public string Color;
    }

    public class EffectBind
    {
        [XmlAttribute]
        public string Bip;
        [XmlAttribute]
        public string Path;
    }

    /// <summary>
    /// Modifier定义
    /// </summary>
    public class ModifierDef
    {
        /// <summary>
        /// DisplayName goes through TFMgr.Get once, during static initialization, so it keeps
        /// whatever language was active when ModifierDef was first used.
        /// </summary>
        public static ModifierDef _Base = new ModifierDef()
        {
            Hair = 0,
            DisplayName = TFMgr.Get("一个Modifier"),
            ClassName = "Modifier_Normal",
            MaxStack = 1,
            ModScale = 0,
            Display = 0,
            _Init = true,
            NoFog = 0,
            Icon = ModifierDefine.DEFAULT_ICON,
        };


        [XmlIgnore]
        public string FromMod = null;

        [XmlIgnore]
        public bool _Init = false;

        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;
        /// <summary>
        /// Fields without XmlAttribute are read from child elements named after the field.
        /// </summary>
        public int MaxStack = int.MinValue;
        [XmlAttribute]
        public g_emModifierType Type;
        public float Duration = float.MinValue;
        public string ClassName;

        public string LuaClassName;

        /// <summary>The buff bar's icon (ModifierDefine names the special ones).</summary>
        public string Icon;

        public string DisplayName;

        public string Desc;

        public string DurationProperty;
        public string EndModifier;

        public int Display = int.MinValue;

        /// <summary>
        /// Each list is an element with li children, for example &lt;Properties&gt;&lt;li
        /// Name="..." AddV="1"/&gt;&lt;/Properties&gt;.
        /// </summary>
        [XmlArrayItem("li")]
        public List<EffectBind> EffectBind;

        public float ModScale = float.MinValue;

        public int NoFog = int.MinValue;

        public int Hair = int.MinValue;

        public string BaseFive;
        [XmlArrayItem("li")]
        public List<ModifierPropertyData> Properties;
        [XmlArrayItem("li")]
        public List<ModifierSkillData> Skills;

        [XmlArrayItem("li")]
        public List<g_emBehaviourWorkKind> BanJobs;

        [XmlArrayItem("li")]
        public List<string> BanBodyParts;

        [XmlArrayItem("li")]
        public List<string> Modifiers;

        [XmlArrayItem("li")]
        public List<ModifierDamageData> Damages;

        [XmlArrayItem("li")]
        public List<string> Moods;

        [XmlArrayItem("li")]
        public List<string> GiveFavours;

        [XmlArrayItem("li")]
        public List<string> GetFavours;

        [XmlArrayItem("li")]
        public List<g_emNpcSpecailFlag> SpecialFlags;

        [XmlArrayItem("li")]
        public List<string> GlobleModifiers;

        [XmlArrayItem("li")]
        public List<g_emWorldFlag> WorldFlags;

        [XmlArrayItem("li")]
        public List<MaterialData> MaterialDatas;

        [XmlArrayItem("li")]
        public List<MapPropertyData> MapProperties;

        public string NpcModPath;


        [XmlIgnore()] 
        public string FromFeature = null;

        [XmlIgnore()]
        public string FromExperience = null;

        public List<string> GetSimpleDesc(float Scale = 1)
        {
            List<string> ret = new List<string>();
            if (!string.IsNullOrEmpty(this.BaseFive))
            {
                // BaseFive is a comma-separated float list in which position i is cast to
                // g_emNpcBasePropertyType. Example: "0,2.5,-1" with Scale 2 skips index 0, then
                // gives "+" name1 "  5.0" and name2 "  -2.0".
                var ss = BaseFive.Split(','); 
                for (int i = 0; i < ss.Length;i++)
                {
                    // InvariantCulture makes '.' the decimal separator whatever the locale; text
                    // that is not a number makes float.Parse throw.
                    var value = float.Parse(ss[i], System.Globalization.CultureInfo.InvariantCulture);
                    if (value != 0)
                    {
                        // The "+" sign is chosen from the unscaled value.
                        ret.Add(string.Format("{0}{1}  {2:F1}", value >= 0 ? "+" : string.Empty, GameDefine.GetBasePropertyName((g_emNpcBasePropertyType)i), value * Scale));

                    }
                }
            }
            if (this.Properties != null)
            {
                for (int i = 0; i < this.Properties.Count; i++)
                {
                    var p = this.Properties[i];
                    ret.Add(PropertyMgr.Instance.GetPropertyAddtionDesc(p.Name, null, p.AddV * Scale, p.AddP * Scale, p.BAddV * Scale, p.BAddP * Scale));
                }
            }


            if (this.Skills != null)
            {
                for (int i = 0; i < this.Skills.Count; i++)
                {
                    var p = this.Skills[i];
                    if (p.Level != 0)
                        ret.Add(string.Format(TFMgr.Get("{0}{1}  {2}等级"), p.Level >= 0 ? "+" : string.Empty, p.Level, GameDefine.GetSkillName(p.Name)));
                    if (p.Exp != 0)
                        ret.Add(string.Format(TFMgr.Get("{0}{1}  {2}经验"), p.Exp >= 0 ? "+" : string.Empty, p.Exp, GameDefine.GetSkillName(p.Name)));
                    if (p.LevelOver != 0)
                        ret.Add(string.Format(TFMgr.Get("{0}{1}  {2}等级(提高上限)"), p.LevelOver >= 0 ? "+" : string.Empty, p.LevelOver, GameDefine.GetSkillName(p.Name)));
                }
            }
            return ret;
        }
    }

    [XmlRoot("ModifierDefs")]
    public class ModifierDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Modifier")]
        public List<ModifierDef> Defs;
    }


    

}
