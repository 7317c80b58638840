/*
 * Describes plant-specific definition data read from XML: growth timing, textures for each visual
 * state, temperature, ling, fertility and element ranges, and wild clustering. ElementNeed and
 * LingTex are nested blocks. Numeric fields keep their minimum value when absent, and
 * PlantData._Base supplies defaults for a few of them.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld
{

    public class LingTex
    {
        public string GrowTex1;
        public string HarvestTex0;
        public string HarvestTex1;
        public string HarvestTex2;
    }

    /// <summary>
    /// One required element range. The kind, Min and Max all come from attributes of a single
    /// element.
    /// </summary>
    public class ElementNeed
    {
        [XmlAttribute()]
        public g_emElementKind ElementKind;

        [XmlAttribute()]
        public float Min;

        [XmlAttribute()]
        public float Max;
    }

    public class PlantData
    {
        [XmlAttribute()]
        public g_emPlantKind Kind;              //植物种类（树/灌木/草/藤）

        public string RipedTexPath;             //成熟贴图

        public string HarvestedTexPath;         //已收获贴图

        public string LeaflessTexPath;          //无叶贴图

        public string SnowedTexPath;            //下雪贴图

        public string GlowTexPath;              //有光贴图

        public LingTex TexLing;                 //气值对应贴图

        public g_emTerrainType SowPlaceKind;    //种植土地种类

        public string SowPlaceTag;              //种植土地属性

        public string SowRenderTags;            //撒播覆盖方式

        /// <summary>
        /// In the XML this list is written as the ElementNeed element with li children, not as
        /// ElementRange.
        /// </summary>
        [XmlArray("ElementNeed")]
        [XmlArrayItem("li")]
        public System.Collections.Generic.List<ElementNeed> ElementRange;  //元素属性要求

        public string JiaoGanModifierGT0;

        public string JiaoGanModifierLT0;

        public int CanMakeRoom = int.MinValue;  //可围合成房间

        public int WildClusterSizeRangemin = int.MinValue;  //野生植物生成个数区间(异常/变异灵花野生个数)

        public int WildClusterSizeRangemax = int.MinValue;

        /// <summary>
        /// XmlSerializer writes it as a nested element with x, y and z children. It defaults to
        /// zero here and to (2.3, 3, 3) in _Base.
        /// </summary>
        public Vector3 SnowRenderData = Vector3.zero;   //下雪贴图渲染参数

        public int WildClusterRadius = int.MinValue;    //聚集半径

        public float VisualSizeMin = float.MinValue;    //表现大小

        public float VisualSizeMax = float.MinValue;

        public int SowWork = int.MinValue;              //种植工作量

        public float LifespanFraction = float.MinValue; //生命长短系数

        public float GrowDays = float.MinValue;         //生长成熟天数

        public float HarvestDays = float.MinValue;      //持续可收获天数

        public int ReproduceRadius = int.MinValue;      //撒播半径

        public int RestBegin = int.MinValue;            //休眠开始月份

        public int RestEnd = int.MinValue;              //休眠结束月份

        public int WitherAble = int.MinValue;           //可枯萎

        public int WitherDestroy = int.MinValue;        //完全枯萎后移除

        public int DeciduousLeafInAutumn = int.MinValue;    //含有落叶效果

        public int NoDisappear = int.MinValue;          //不在夜晚隐藏

        /// <summary>
        /// The temperature and ling limits are whole numbers, unlike the fertility limits below,
        /// which are floats.
        /// </summary>
        public int TempMin = int.MinValue;              //最小温度

        public int TempMax = int.MinValue;              //最大温度

        public int LingMin = int.MinValue;              //最小气值

        public int LingMax = int.MinValue;              //最大气值

        public float FertilityMin = float.MinValue;     //最小肥力

        public float FertilityMax = float.MinValue;     //最大肥力

        public int GrowGlowMin = int.MinValue;          //生长发光强度最小

        public int GrowGlowMax = int.MinValue;          //生长发光强度最大

        public float WindEffect = float.MinValue;       //风力表现

        public float LingShaSpeed = float.MinValue;     //产煞速率

        public float YunYangInterval = float.MinValue;  //渊阳间隔年月

        public int LingZhiR = int.MinValue;             //灵植辐射范围

        public float BaseLingCost = float.MinValue;     //基础耗气量

        public float LingShaSpeedCoefficient = float.MinValue;  //灵煞系数

        /// <summary>
        /// In these defaults, DeciduousLeafInAutumn is on, LingShaSpeedCoefficient is 1, and the
        /// other listed values are 0 or off. Growth days, ranges and radii stay at the minimum
        /// value.
        /// </summary>
        public static PlantData _Base = new PlantData
        {
            NoDisappear = 0,
            WindEffect = 0f,
            CanMakeRoom = 0,
            DeciduousLeafInAutumn = 1,
            SnowRenderData = new Vector3(2.3f, 3f, 3f),
            LingShaSpeed = 0f,
            YunYangInterval = 0f,
            LingZhiR = 0,
            BaseLingCost = 0f,
            LingShaSpeedCoefficient = 1f
        };
    }
}
