using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    /// <summary>
    /// A cultivation method (功法) from Settings/Practice/Gong: its element, its stages with their
    /// bottlenecks, the five-base needs and the skills it grants. Unset fields are filled from the
    /// Parent def, or from _Base, the first time PracticeMgr.GetGongDef hands it out.
    /// </summary>
    public class GongDef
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

        public g_emElementKind ElementKind;

        /// <summary>1 hides the method from the player's lists, 2 and up also from random picks.</summary>
        public int Hide = int.MinValue;

        /// <summary>The needs in Perception, Physique, Charisma, Intelligence, Luck: "a,b,c,d,e".</summary>
        public string FiveBase;

        [XmlArrayItem("Stage")]
        public List<GongStage> Stages;

        /// <summary>The gong skills (chumo, jiangdao, ...) the method grants.</summary>
        [XmlArrayItem("li")]
        public List<string> Skills;

        [XmlIgnore]
        int[] aFiveBase = null;

        /// <summary>
        /// Parses FiveBase once and caches the result; missing entries are 0. Example: "1,2" gives
        /// [1,2,0,0,0].
        /// </summary>
        public int[] GetFiveBaseNeed()
        {
            if (aFiveBase != null)
            {
                return aFiveBase;
            }
            aFiveBase = new int[5];
            if (!string.IsNullOrEmpty(FiveBase))
            {
                string[] sArr = FiveBase.Split(',');
                for (int i = 0; i < sArr.Length && i < 5; i++)
                {
                    aFiveBase[i] = int.Parse(sArr[i]);
                }
            }
            return aFiveBase;
        }

        public bool CheckSkill(string skill)
        {
            return Skills != null && Skills.Contains(skill);
        }

        /// <summary>
        /// How many stage upgrades from the first stage reach the logic level (a stage's Level):
        /// the index of the first stage at or above it, else the last stage's.
        /// </summary>
        public int GetLogic2Stage(int logicLevel)
        {
            if (Stages == null || Stages.Count == 0)
            {
                return 0;
            }
            for (int i = 0; i < Stages.Count; i++)
            {
                if (Stages[i].Level >= logicLevel)
                {
                    return i;
                }
            }
            return Stages.Count - 1;
        }

        /// <summary>Defaults: shown everywhere, no stages, no skills.</summary>
        public static GongDef _Base = new GongDef()
        {
            _Init = true,
            Hide = 0,
        };
    }

    [XmlRoot("Gongs")]
    public class GongDefs
    {
        [XmlArray("List"), XmlArrayItem("Gong")]
        public List<GongDef> Gongs = new List<GongDef>();
    }
}
