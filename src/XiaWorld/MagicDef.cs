using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    /// <summary>
    /// A magic (神通) from Settings/Practice/Magic: what it costs, whom it may target, how it is
    /// chosen on the map, and its Lua class. Unset fields (MinValue, null, enum 0) are filled from
    /// the Parent def, or from _Base, the first time PracticeMgr.GetMagicDef hands it out.
    /// </summary>
    public class MagicDef
    {
        [XmlIgnore]
        public string FromMod;
        [XmlIgnore]
        public bool _Init;

        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;

        public string DisplayName;
        public string Desc;
        public string Icon;

        /// <summary>The Lua class that runs the magic; magics sharing one share its instance.</summary>
        public string ClassName;

        public g_emMagicKind Kind;

        /// <summary>What a spot or thing must be to be picked (flags tested with CheckTarget).</summary>
        public g_emMagicTarget Target;

        public g_emSelectMode SelectMode;

        /// <summary>The most grids one selection may cover.</summary>
        public int MaxArea = int.MinValue;

        /// <summary>The head message shown while the target is being picked.</summary>
        public string TargetDesc;

        /// <summary>The mood the target of a good magic gets (NiceThing1 when unset).</summary>
        public string TargetMood;

        /// <summary>The favour key the target gives the caster, in place of the one picked by Kind.</summary>
        public string CastFavour;

        /// <summary>The animation the caster plays.</summary>
        public string Ani;

        public float CostLing = float.MinValue;
        public float CostAge = float.MinValue;
        public float CostGong = float.MinValue;
        public float Penalty = float.MinValue;

        [XmlArrayItem("Item")]
        public List<ItemCostData> ItemCost;

        /// <summary>What a cast adds to the school's scores.</summary>
        public float ScoreBase = float.MinValue;
        public float ScoreBad = float.MinValue;
        public float ScoreGood = float.MinValue;

        /// <summary>The magic's own numbers; their meaning depends on the magic (time, rate, ...).</summary>
        public float Param1 = float.MinValue;
        public float Param2 = float.MinValue;
        public float Param3 = float.MinValue;

        /// <summary>Whether the magic's targets include all of target's flags.</summary>
        public bool CheckTarget(g_emMagicTarget target)
        {
            return (Target & target) == target && target != g_emMagicTarget.None;
        }

        /// <summary>Defaults: costs and numbers 0, a single target, no area limit.</summary>
        public static MagicDef _Base = new MagicDef()
        {
            _Init = true,
            ClassName = "Default",
            SelectMode = g_emSelectMode.Single,
            MaxArea = 9999,
            CostLing = 0,
            CostAge = 0,
            CostGong = 0,
            Penalty = 0,
            ScoreBase = 0,
            ScoreBad = 0,
            ScoreGood = 0,
            Param1 = 0,
            Param2 = 0,
            Param3 = 0,
        };
    }

    [XmlRoot("Magics")]
    public class MagicDefs
    {
        [XmlArray("List"), XmlArrayItem("Magic")]
        public List<MagicDef> Magics = new List<MagicDef>();
    }
}
