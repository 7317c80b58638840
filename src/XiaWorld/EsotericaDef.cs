/*
 * Describes esoterica for XML loading under an Esotericas root, with Esoterica items inside List.
 * Skills, dans, places, secrets, flags, magics, spells, buildings, Mutex and PreNeed are each read
 * from li children. Int fields start at int.MinValue when omitted, while _Base holds concrete
 * values such as Exp 500 and Difficulty 1. IsSysEsoterica and GetEffectDesc are virtual, and here
 * they return true and the fixed EffectDesc.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    public class EsotericaDef
    {
        [XmlIgnore]
        public string FromMod;
        [XmlIgnore]
        public bool _Init;

        public int StarLevel = int.MinValue;

        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;

        public string Icon;
        public string DisplayName;
        public string Desc;
        public int Hide = int.MinValue;

        public string EffectDesc;   // 效果描述

        public g_emElementKind Element;
        public g_emEsotericaType Type;

        /// <summary>
        /// Holds eight paths indexed by the numeric value of Type; the first and last paths are the
        /// same.
        /// </summary>
        [XmlIgnore]
        private static string[] NormalIcons = { "res/Sprs/ui/icon_jichu", "res/Sprs/ui/icon_yujian", "res/Sprs/ui/icon_shufa", "res/Sprs/ui/icon_huti", "res/Sprs/ui/icon_liandan", "res/Sprs/ui/icon_lianqi", "res/Sprs/ui/icon_shentong", "res/Sprs/ui/icon_jichu" };
        [XmlArrayItem("li")]
        public List<string> Skills;
        [XmlArrayItem("li")]
        public List<string> Dans;
        [XmlArrayItem("li")]
        public List<string> Places;
        [XmlArrayItem("li")]
        public List<int> Secrets;
        [XmlArrayItem("li")]
        public List<g_emNpcSpecailFlag> Flags;
        [XmlArrayItem("li")]
        public List<string> Magics;
        [XmlArrayItem("li")]
        public List<string> Spells;
        [XmlArrayItem("li")]
        public List<string> Buildings;
        [XmlArrayItem("li")]
        public List<string> Mutex; //冲突
        [XmlArrayItem("li")]
        public List<string> PreNeed; //需要某个前置功法先学会
        public string Modifier;
        /// <summary>
        /// GLevel defaults to Qi when the XML omits it.
        /// </summary>
        public g_emGongStageLevel GLevel = g_emGongStageLevel.Qi;
        public int Exp = int.MinValue;
        public virtual bool IsSysEsoterica
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Ignores data and npc and returns the EffectDesc text read from XML.
        /// </summary>
        public virtual string GetEffectDesc(EsotericaData data,Npc npc = null)
        {
            return EffectDesc;
        }

        public int Difficulty = int.MinValue;
        public int Level = int.MinValue;
        /// <summary>
        /// A non-empty Icon wins; otherwise Type picks the icon, so a Type whose value is 4 gives
        /// icon_liandan. Type values outside 0 to 7 would index past the array.
        /// </summary>
        public string GetIcon()
        {
            if (!string.IsNullOrEmpty(Icon))
                return Icon;

            return NormalIcons[(int)this.Type];
        }


        public static EsotericaDef _Base = new EsotericaDef()
        {
            MyTreasure = 0,
            StarLevel = 0,
            Difficulty = 1,
            Hide = 0,
            Exp = 500,
            Level = 0
        };

        /// <summary>
        /// Although declared after _Base, this field still ends up 0 there, because instance field
        /// initializers run in the constructor before the object initializer assigns values.
        /// </summary>
        public int MyTreasure = int.MinValue;


    }

    [XmlRoot("Esotericas")]
    public class EsotericaDefs
    {
        [XmlArray("List"), XmlArrayItem("Esoterica")]
        public List<EsotericaDef> datas = new List<EsotericaDef>();
    }
}
