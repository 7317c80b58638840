/*
 * Describes races for XML serialization: a RaceDefs root holds a list of RaceDef entries, which
 * hold pregnancy settings, fight parts with drop lists and conditions, and many numeric settings.
 * Numeric fields that the XML leaves out keep their int.MinValue or float.MinValue defaults, which
 * sets them apart from any value actually written. The static _Base instance holds concrete values
 * for many of those fields. GetPart and GetBaseProperties look up parts and base stats on a loaded
 * definition.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using XiaWorld;

namespace XiaWorld
{
    public class RacePregnant
    {
        public string PregnantItem;
        /// <summary>
        /// Each numeric field starts at its type's MinValue, which remains when the XML leaves the
        /// element out.
        /// </summary>
        public float PregnantTime = float.MinValue;
        public float PregnantInterval = float.MinValue;
        public float PregnantRate = float.MinValue;
        public int MinBirthCount = int.MinValue;
        public int MaxBirthCount = int.MinValue;
    }

    /// <summary>
    /// Name is read from an XML attribute, and the lists are read from li child elements.
    /// </summary>
    public class RacePart
    {
        [XmlAttribute]
        public string Name;
        public string Local;
        public string DisplayName;
        public string ThingName;
        public float Ling;
        public string Modifier;
        public string FightModifier;

        [XmlArrayItem("li")]
        public List<DropItemData> DropItems;

        /// <summary>
        /// Each condition holds a name and a Min to Max range, all read from attributes.
        /// </summary>
        public class Condtion
        {
            [XmlAttribute]
            public string Name;
            [XmlAttribute]
            public float Min;
            [XmlAttribute]
            public float Max;
        }
        [XmlArrayItem("li")]
        public List<Condtion> Condtions;
    }

    public class RaceDef
    {
        /// <summary>
        /// This field and _Init carry XmlIgnore, so the serializer never reads or writes them.
        /// </summary>
        [XmlIgnore]
        public string FromMod;

        [XmlIgnore]
        public bool _Init;

        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;
        public string Template;
        public string Mod;
        public string DisplayName;
        public string NormalAttack;
        public string MaleName;
        public string FemaleName;
        public string Body;
        public string NameGeneratorPrefix;
        public string NameGeneratorMaleSuffix;
        public string NameGeneratorFemaleSuffix;
        public g_emNpcRaceType RaceType;
        public string FightDriver;
        public string PartBrokenEffect;
        public ThingColliderData Collider;
        /// <summary>
        /// Lists named with XmlArray read their entries from li children of that element name, so
        /// Products fills raceProducts.
        /// </summary>
        [XmlArray("BreedingLikeTame"), XmlArrayItem("li")]
        public List<string> BreedingLikeTame;
        [XmlArray("Products"), XmlArrayItem("li")]
        public List<RaceProduct> raceProducts;
        [XmlElement("RacePregnant")]
        public RacePregnant racePregnant;
        [XmlArray("EliteDrops")]
        [XmlArrayItem("Drop")]
        public List<RaceEliteDrop> EliteDrops;
        public string JYRace;
        public string RebornRace;

        [XmlArray("FreeAni"), XmlArrayItem("li")]
        public List<string> FreeAni;

        public string Flag;
        public string HitBip;
        public string CastBip;
        [XmlArrayItem("li")]
        public List<RaceBaseFiveData> BaseFive;

        [XmlArray("SlaughterItems"), XmlArrayItem("li")]
        public List<DropItemData> SlaughterItems;

        [XmlArrayItem("li")]
        public List<RacePropertyData> BaseP;
        /// <summary>
        /// Ignored by the serializer. The serialized form of the base properties is the BaseP list.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, string> BaseProperties;
        [XmlArrayItem("li")]
        public List<RacePart> FightParts;
        public string Modifier;
        public string FightModifier;

        [XmlArrayItem("li")]
        public List<string> Preloading;


        /// <summary>
        /// Like the fields below, int.MinValue here means the XML gave no value.
        /// </summary>
        public int KeepModColor = int.MinValue;
        public int HerdAnimal = int.MinValue;
        public int HasGenders = int.MinValue;
        public int HasEquip = int.MinValue;
        public int ChildhoodAge = int.MinValue;
        public int AdultAge = int.MinValue;
        public int EventAge = int.MinValue;
        public int AutoAniSpeed = int.MinValue;

        public float GenerateMinAge = float.MinValue;
        public float GenerateMaxAge = float.MinValue;
        public float YearSkillPoint = float.MinValue;
        public int HasLing = int.MinValue;
        public int ForbidFly = int.MinValue;
        public int LingKill = int.MinValue;
        public int NoLingering = int.MinValue;
        public int Revive = int.MinValue;

        public float WarningRange = float.MinValue;
        public float StrikeBack = float.MinValue;
        public int WinterHide = int.MinValue;
        public float FreeLength = float.MinValue;
        public int LeaveBody = int.MinValue;

        /// <summary>
        /// Returns the first fight part whose Name matches exactly, or null when none does.
        /// FightParts has to be non-null.
        /// </summary>
        public RacePart GetPart(string name)
        {
            return FightParts.Find((p) =>
            {
                return p.Name == name;
            });
        }
        /// <summary>
        /// Returns null when BaseFive is missing or no entry matches the sex with the age inside
        /// the inclusive AgeMin..AgeMax range. The first match wins. Its comma-separated ValueText
        /// is parsed in order, so "5,6,7" becomes [5, 6, 7], and a token that is not an integer
        /// makes int.Parse throw.
        /// </summary>
        public int[] GetBaseProperties(g_emNpcSex sex, int age)
        {
            if (BaseFive == null)
                return null;

            var data = BaseFive.Find((p) =>
            {
                return p.Sex == sex && age >= p.AgeMin && age <= p.AgeMax;
            });
            if (data == null)
                return null;

            string[] tokenstring = data.ValueText.Split(new char[] { ',' });
            int[] res = new int[tokenstring.Length];
            for (var i = 0; i < tokenstring.Length; ++i)
            {
                res[i] = int.Parse(tokenstring[i]);
            }

            return res;
        }

        /// <summary>
        /// Concrete values for many of the MinValue fields, with the NpcBase template, gender
        /// support and a generated age range of 14 to 50.
        /// </summary>
        public static RaceDef _Base = new RaceDef()
        {
            Template = "NpcBase",
            KeepModColor = 0,
            LeaveBody = 1,
            HasLing = 0,
            FreeLength = 0,
            WinterHide = 0,
            AutoAniSpeed = 1,
            Revive = 0,
            StrikeBack = 1,
            WarningRange = 0,
            HerdAnimal = 0,
            HasGenders = 1,
            HasEquip = 0,
            GenerateMinAge = 14,
            GenerateMaxAge = 50,
            ForbidFly = 0,
            LingKill = 0,
            NoLingering = 0
        };
    }
    /// <summary>
    /// Matches a document shaped as RaceDefs containing List, with one RaceDef element per race.
    /// </summary>
    [XmlRoot("RaceDefs")]
    public class RaceDefs
    {
        [XmlArray("List"), XmlArrayItem("RaceDef")]
        public List<RaceDef> Defs = new List<RaceDef>();
    }
}
