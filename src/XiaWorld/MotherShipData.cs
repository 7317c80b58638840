/*
 * Describes one kind of game thing as XmlSerializer reads it, and collects many of them under a
 * ThingDefs root. Name, Parent, Type and Disable are XML attributes, and the optional per-kind
 * blocks such as Item, Plant or Building are child elements. Any child element that no field
 * claims lands in Params, which GetParam searches by name. Numeric fields keep their type's
 * minimum value when absent, and the static _Base instance holds filled-in defaults.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld
{
    public class ThingDef
    {
        [XmlIgnore]
        public string FromMod;

        [XmlIgnore]
        public bool _Init;

        [XmlAttribute]
        public string Name;		//名字

        [XmlAttribute]
        public string Parent;	//父类

        [XmlAttribute]
        public g_emThingType Type;	//类别

        public string ClassName;    //类名

        [XmlArray("Tags")]
        [XmlArrayItem("Tag")]
        public List<TagDef> Tags;

        [XmlElement("Color")]
        public string ColorTxt;		//颜色

        public string TexPath;		//贴图路径

        public string ModPath;		//模型路径

        public string Desc;			//描述

        [XmlElement("ThingName")]
        public string _ThingName;
        
        public g_emElementKind ElementKind;		//元素

        public string FilthLeaving;	//清理掉落

        public string BindWeather;	//绑定功能

        public string BindModifier;	//绑定表现

        public FlammabilityData Flammability;	//可燃

        public ItemData Item;

        public PlantData Plant;

        public BuildingData Building;

        public NpcData Npc;

        public LingData Ling;

        public ElementData Element;

        public HarvestData Harvest;

        public LightData Light;

        public HeatData Heat;

        public AuraData Fertility;

        [XmlArrayItem("li")]
        public List<MenuData> StoryBnts;

        public g_emColliderKind ColliderKind;

        public ThingColliderData Collider;

        public EggBirthCondition EggCondition;

        [XmlIgnore]
        public Color Color { get { return GameUlt.HtmlString2Color(ColorTxt); } }

        [XmlAttribute]
        public int Disable = int.MinValue;//禁用

        public int Rate = int.MinValue;//稀有
        
        public int MaxStack = int.MinValue;	//堆叠数

        public int TileID = int.MinValue;	//贴图

        public float TexScale = float.MinValue;	//贴图缩放

        public float ModScale = float.MinValue;	//模型缩放

        public int NoElementKind = int.MinValue;//无属性

        public int SelectAble = int.MinValue;	//被选中
        public int VisualAble = int.MinValue;//可见
        public int CastShadow = int.MinValue;	//产生阴影

        public Vector2 ShadowSize = Vector2.zero;//阴影尺寸

        public float VisionRadius = float.MinValue;	//视觉半径

        public int Beauty = int.MinValue;       //美感

        public int UseHitPoints = int.MinValue;	//有体力

        public int MaxHitPoints = int.MinValue;	//最大体力值

        public int GrowAble = int.MinValue;	//生长
        
        public float LingMin = float.MinValue;          //最小气值

        public float LingMax = float.MinValue;        //最大气值

        public int BlockLight = int.MinValue;	//阻挡光照

        public int BlockMissile = int.MinValue; //阻挡破坏

        public int FrameStep = int.MinValue;	//步进帧率


        /// <summary>
        /// Receives each child element that no field matches. It starts as an empty array rather
        /// than null.
        /// </summary>
        [XmlAnyElement()]
        public XmlElement[] Params = new XmlElement[0];

        public int KeepModelColor = int.MinValue;  //保持模型颜色
        
        /// <summary>
        /// Returns def when there are no params or no element with this exact, case-sensitive name.
        /// Otherwise the inner text of the first match is converted by GameUlt.String2Value, with
        /// def passed along. For example, given &lt;Speed&gt;3&lt;/Speed&gt;,
        /// GetParam&lt;int&gt;("Speed", 1) hands "3" to the converter, while a missing Speed
        /// element yields 1.
        /// </summary>
        public T GetParam<T>(string name, T def = default(T))
        {
            if (Params == null || Params.Length == 0)
                return def;

            for (int i = 0; i < Params.Length; ++i)
            {
                if (Params[i].Name == name)
                {
                    string val = Params[i].InnerText;
                    return GameUlt.String2Value<T>(val, def);
                }
            }

            return def;
        }

        public string GetTexPath(int index = -1)
        {
            return GameDefine.GetFixedPath(TexPath, index);
        }

        /// <summary>
        /// Not serialized itself. Reads fall back to Name when the ThingName element is null or
        /// empty, and writes go to _ThingName.
        /// </summary>
        [XmlIgnore]
        public string ThingName
        {
            get
            {
                if (string.IsNullOrEmpty(_ThingName))
                    return Name;
                return _ThingName;
            }
            set
            {
                _ThingName = value;
            }
        }

        /// <summary>
        /// Default instance. UseHitPoints is not set here and keeps its minimum value, while
        /// MaxHitPoints defaults to 100 and ShadowSize to (1, 2).
        /// </summary>
        public static ThingDef _Base = new ThingDef {
            Type = g_emThingType.None,
            KeepModelColor = 0,
            Disable = 0, 
            Rate = 1,
            TexScale = 1f,
            ModScale = 5f,
            NoElementKind = 0,
            MaxStack = 1,
            TileID = 0,
            SelectAble = 1, 
            VisualAble = 1,
            GrowAble = 0,
            CastShadow = 0,
            Beauty = 0,
            LingMax = 0f,
            MaxHitPoints = 100, 
            ColorTxt = "FFFFFFFF", 
            BlockLight = 0,
            VisionRadius = 0f,
            BlockMissile = 0,
            LingMin = 0f,
            FrameStep = 0,
            ShadowSize = new Vector2(1f, 2f)
        };
    }

    /// <summary>
    /// Maps &lt;ThingDefs&gt;&lt;List&gt;&lt;ThingDef/&gt;&lt;/List&gt;&lt;/ThingDefs&gt;. The list
    /// starts empty, so a file without a List element yields no definitions rather than null.
    /// </summary>
    [XmlRoot("ThingDefs")]
    public class ThingDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("ThingDef")]
        public List<ThingDef> Defs = new List<ThingDef>();
    }


}
