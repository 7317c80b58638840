/*
 * Terrain definitions read from XML, plus a helper subtype for mine terrain. TerrainDef holds
 * display text and colors, flag and number fields with MinValue defaults and concrete values in
 * _Base, and element entries. The few derived members turn color text into Color values, the
 * render layer into a coarse layer and the terrain type into flag tests.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld {
    [XmlRoot("TerrainDefs")]
    public class TerrainDefs {
        [XmlArray("List"), XmlArrayItem("TerrainDef")]
        public List<TerrainDef> Terrains = new List<TerrainDef>();
    }

    /// <summary>
    /// Pairs a mine name with the ground terrain under it; the constructor marks it Abstract and
    /// puts it on render layer 0.
    /// </summary>
    public class TerrainMineHelper : TerrainDef {
        public string Mine;
        public TerrainDef Ground;

        public TerrainMineHelper() {
            this.RenderLayer = 0;
            Abstract = true;
        }
    }
    public class TerrainDef {
        [XmlIgnore]
        public bool _Init;

        /// <summary>
        /// Fertility and Beauty are not set here and stay at MinValue.
        /// </summary>
        public static TerrainDef _Base = new TerrainDef() {
            AddionLing = 0,
            Attenuation = 0,

            DustPower = 0,
            OverLayer = 0,
            RenderLayer = 0,
            PathCost = 1,
            NextBase = 0,
            TiledID = 0,
            IsFloor = 0,
            IsSnowed = 1f,
            BasePracticeEffectiveness = 1f,
            PracticeEffectiveness = 0.6f,
            ColorTxt = "FFFFFFFF",
            MiniColorTxt = "FFFFFFFF",
        };

        /// <summary>
        /// Not read from XML; only code sets it.
        /// </summary>
        [XmlIgnore]
        public bool Abstract;

        [XmlAttribute]
        public string Parent;

        [XmlAttribute]
        public string Name;
        [XmlArray("Tags"), XmlArrayItem("Tag")]
        public List<TagDef> Tags;

        [XmlIgnore]
        public TagData TagData;

        public string DisplayName;
        
        public string OutFix;

        [XmlElement("Color")]
        public string ColorTxt;

        [XmlElement("MiniColor")]
        public string MiniColorTxt;

        public g_emTerrainType TerrainType;

        public string StoryDesc;

        [XmlArray("Elements"), XmlArrayItem("li")]
        public List<TerrainElement> Elements;

        public int OverLayer = int.MinValue;
        public int RenderLayer = int.MinValue;
        public int TiledID = int.MinValue;
        public int IsFloor = int.MinValue;

        public int NextBase = int.MinValue;
        public int PathCost = int.MinValue;
        public float Fertility = float.MinValue;

        public int DustPower = int.MinValue;
        public float IsSnowed = float.MinValue;
        public float BasePracticeEffectiveness = float.MinValue;
        public float PracticeEffectiveness = float.MinValue;

        public int Beauty = int.MinValue;

        public float AddionLing = float.MinValue;
        public float Attenuation = float.MinValue;

        /// <summary>
        /// Both colors are parsed from their text on every read, not cached.
        /// </summary>
        [XmlIgnore]
        public Color Color { get { return GameUlt.HtmlString2Color(ColorTxt); } }

        [XmlIgnore]
        public Color MiniColor { get
            {
                return GameUlt.HtmlString2Color(MiniColorTxt);
            } }

        /// <summary>
        /// Integer division groups render layers in tens: 25 gives 2, 9 gives 0.
        /// </summary>
        public int GetLayer ()
        {
            return RenderLayer / 10;
        }

        /// <summary>
        /// True when TerrainType shares any bit with the mask 12, that is with the bit values 4 and
        /// 8.
        /// </summary>
        public bool IsWater
        {
            get { 
                return (12 & (int)TerrainType) > 0;
            }
        }

        /// <summary>
        /// True when t and TerrainType share any flag bit, so a t that combines several types
        /// passes if any one of them matches.
        /// </summary>
        public bool CheckVaild(g_emTerrainType t)
        {
            return (t & TerrainType) > 0;
        }

        public class TerrainElement
        {
            [XmlAttribute]
            public g_emElementKind Kind;
            [XmlAttribute]
            public float Power;
        }
    }
}
