/*
 * Holds the stats a material gives to whatever it is the main stuff of, as read from XML. Numeric
 * fields that the XML leaves out keep their type's minimum value, and _Base holds an instance with
 * defaults filled in. Colors are stored as text and turned into Color values on each read. The two
 * helper methods scale a base cost or a base work time by the material's multipliers.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace XiaWorld
{
    public class ItemDataBeMaterial
    {
        [XmlElement("ColorWhenBeMain")]
        public string ColorWhenBeMainTxt;   //(保留)材料贴图颜色

        /// <summary>
        /// Not serialized. The text is re-parsed through GameUlt on every access, so the result is
        /// never cached.
        /// </summary>
        [XmlIgnore]
        public Color ColorWhenBeMain { get { return GameUlt.HtmlString2Color(ColorWhenBeMainTxt); } }

        [XmlElement("ColorWhenBeFloor")]
        public string ColorWhenBeFloorTxt;  //(保留)材料贴图铺砖颜色

        [XmlIgnore]
        public Color ColorWhenBeFloor { get { return GameUlt.HtmlString2Color(ColorWhenBeFloorTxt); } }

        [XmlElement("ColorWhenBeRoof")]
        public string ColorWhenBeRoofTxt;  //(保留)材料贴图屋顶颜色

        [XmlIgnore]
        public Color ColorWhenBeRoof { get { return GameUlt.HtmlString2Color(ColorWhenBeRoofTxt); } }

        public string NamePrefix;       //名称前缀

        public string StuffTexPath;     //材料贴图数据表

        public float CostMultiplier = float.MinValue;      //材料消耗倍数

        /// <summary>
        /// Rounds up: a bcost of 5 with a CostMultiplier of 1.5 gives 7.5, which is returned as 8.
        /// CostMultiplier needs a real value here, such as the 1 in _Base.
        /// </summary>
        public int GetCostCount(int bcost) { return Mathf.CeilToInt(bcost * CostMultiplier); }

        /// <summary>
        /// Uses WorktoMakeRate when isitem is true and WorktoBuildRate otherwise. For example,
        /// btime 10 with a rate of 1.5 gives 15.
        /// </summary>
        public float GetMakeTime(float btime, bool isitem = true)
        {
            if (isitem)
                return btime * WorktoMakeRate;
            return btime * WorktoBuildRate;
        }

        public float AttackSpeedWhenBeMain = float.MinValue;    //(装备-攻速)

        public float LingShieldWhenBeMain = float.MinValue;     //(装备-防护罩(加上去的防护盾数值)

        public float BurningPointWhenBeMain = float.MinValue;   //(保留)

        public int ClothesColorID = int.MinValue;               //(保留)

        public float TemperatureMaxAddWhenBeMain = float.MinValue;  //(装备-加温度上限（提升的生存温度上限）)

        public float TemperatureMinAddWhenBeMain = float.MinValue;  //(装备-加温度下限)

        public float WorkSpeedCoefficientWhenBeMain = float.MinValue;   //(物品-工作时效率倍数)

        public float MaxHitPointsPerNum = float.MinValue;       //建筑耐久度倍数/物品擦拭次数

        public float LingNumberRate = float.MinValue;           //灵树晶灵数倍数

        public float FlammabilityWhenBeMain = float.MinValue;   //(保留)

        public int BeautyWhenBeMain = int.MinValue;             //(保留)

        public float WorktoMakeRate = float.MinValue;           //制作树木时改变工作量

        public float WorktoBuildRate = float.MinValue;          //修建时改变工作量

        public int RateWhenBeMain = int.MinValue;               //(保留)

        public int BuildingTileIDWhenBeMain = int.MinValue;     //(保留)

        public float StuffColorWeight = float.MinValue;         //(暂未实装)

        public float PracticeEffectivenessWhenBeMain = float.MinValue;  //物品-修炼效率

        public float RestEffectivenessWhenBeMain = float.MinValue;      //物品-休息效率值

        public float ElementPowerWhenBeMain = float.MinValue;       //(暂未实装)

        /// <summary>
        /// Shared default instance. Fields not listed here, such as NamePrefix, StuffTexPath,
        /// LingNumberRate and BuildingTileIDWhenBeMain, keep their null or minimum-value
        /// initializers.
        /// </summary>
        public static ItemDataBeMaterial _Base = new ItemDataBeMaterial
        {
            WorkSpeedCoefficientWhenBeMain = 1f,
            TemperatureMaxAddWhenBeMain = 0f,
            TemperatureMinAddWhenBeMain = 0f,
            ElementPowerWhenBeMain = 0f,
            StuffColorWeight = 0f,
            ClothesColorID = 1,
            BurningPointWhenBeMain = 0f,
            MaxHitPointsPerNum = 1f,
            FlammabilityWhenBeMain = 1f,
            BeautyWhenBeMain = 0,
            AttackSpeedWhenBeMain = 0f,
            WorktoMakeRate = 1f,
            WorktoBuildRate = 1f,
            ColorWhenBeMainTxt = "FFFFFFFF",
            CostMultiplier = 1f,
            RateWhenBeMain = 0,
            PracticeEffectivenessWhenBeMain = 0f,
            RestEffectivenessWhenBeMain = 0f,
            LingShieldWhenBeMain = 0f,
        };
    }
}
