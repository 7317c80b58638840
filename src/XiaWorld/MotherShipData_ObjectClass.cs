/*
 * Holds smaller XML blocks of an item definition: rotting, drug, elixir and food data, plus an
 * empty NPC block. Numeric fields keep their type's minimum value when the XML leaves them out.
 * RotData, ElixirData and FoodData provide _Base instances with defaults, while DrugData has none.
 */
using System.Xml.Serialization;

namespace XiaWorld
{
    public class RotData
    {
        public float RotSpeed = float.MinValue;//腐烂的速度

        public string DestroyThing;//腐烂后的产物

        public float DaysToRotStart = float.MinValue;//多少天开始腐烂

        public float TempMin = float.MinValue;//低温多久开始腐烂

        public float LingMax = float.MinValue;//暴露在灵气多久后开始腐烂

        /// <summary>
        /// DestroyThing and DaysToRotStart get no default here, so they stay null or at the minimum
        /// value.
        /// </summary>
        public static RotData _Base = new RotData
        {
            RotSpeed = 0f,
            TempMin = 10f,
            LingMax = 0f
        };
    }

    public class DrugData
    {
        public float Value = float.MinValue;

        public float Duration = float.MinValue;

        [XmlArrayItem("li")]
        public System.Collections.Generic.List<g_emBodyPartKind> Parts;
    }

    public class ElixirData
    {
        //修为效果
        public float Ling = float.MinValue;

        public float ZhuJi = float.MinValue;

        //耐受力
        public float Fesistance = float.MinValue;

        //体质
        public int BodyType = int.MinValue;

        //提升命树修为
        public int TreeExp = int.MinValue;

        //仅弟子
        public int DiscipleOnly = int.MinValue;

        //持续生命
        public int Lingering = int.MinValue;

        //重塑血肉
        public int Reborn = int.MinValue;

        //回复数值
        public float RecoveryValue = float.MinValue;

        //回复时长
        public float RecoveryDuration = float.MinValue;

        [XmlArrayItem("li")]
        public System.Collections.Generic.List<g_emDamageLable> RecoveryLable;

        //负面效果表现
        public string Modifier;

        //效果脚本
        public string Script;

        /// <summary>
        /// Fesistance defaults to 1 and the other listed values to 0. RecoveryValue and
        /// RecoveryDuration keep the minimum value.
        /// </summary>
        public static ElixirData _Base = new ElixirData
        {
            Lingering = 0,
            Reborn = 0,
            DiscipleOnly = 0,
            ZhuJi = 0f,
            Fesistance = 1f,
            Ling = 0f,
            BodyType = 0,
            TreeExp = 0
        };
    }

    public class FoodData
    {
        public string Modifier;

        public int EatDirectable = int.MinValue;

        public int Nutrition = int.MinValue;

        public int Water = int.MinValue;

        public int PracticeNutrition = int.MinValue;

        public int FunAddion = int.MinValue;

        [XmlArrayItem("li")]
        public System.Collections.Generic.List<string> Moods;

        [XmlArrayItem("li")]
        public System.Collections.Generic.List<NpcDamagePackUnit> Damages;

        /// <summary>
        /// EatDirectable defaults to 1, and the other listed counts default to 0.
        /// </summary>
        public static FoodData _Base = new FoodData
        {
            PracticeNutrition = 0,
            EatDirectable = 1,
            Nutrition = 0,
            FunAddion = 0,
            Water = 0
        };
    }

    /// <summary>
    /// Has no members, so an &lt;Npc&gt; element deserializes to an empty instance and only the
    /// block's presence carries information.
    /// </summary>
    public class NpcData
    {
    }
}
