/*
 * Defines the classes that XmlSerializer fills from game setting files: bodies and their part
 * trees, damage, NPCs, experiences, favour, features, moods, relations, skill-tree nodes, stories
 * and race data. Most def classes carry Name and Parent attributes, an _Init flag kept out of XML,
 * and a static _Base instance. _Base holds concrete values for fields that otherwise start at
 * int.MinValue or float.MinValue. Each *Defs class is a root wrapper whose XmlRoot, XmlArray and
 * XmlArrayItem names fix the file layout. A few defs add small lookups over their own loaded data.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XiaWorld
{
    /// <summary>
    /// One health-function entry of a body part, read entirely from attributes. Value and Group
    /// stay 0 and null when their attributes are absent.
    /// </summary>
    public class HealthFunctionData
    {
        [XmlAttribute]
        public g_emHealthFunction Kind;
        [XmlAttribute]
        public float Value;

        [XmlAttribute]
		public string Group;

	}

    /// <summary>
    /// Node of a body-part tree; Parts nests child BodyPartDef elements to any depth. Rate and
    /// Deadly start at MinValue, while _Base gives 0 for both.
    /// </summary>
    public class BodyPartDef
    {
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public g_emBodyPartKind Kind;
        [XmlAttribute]
        public string DisplayName;

        [XmlAttribute]
        public float Rate = float.MinValue;
        [XmlAttribute]
        public int Deadly = int.MinValue;

        [XmlAttribute]
        public g_emEquipType EquipType;

        /// <summary>
        /// With XmlArrayItem alone, the list element takes the field name, so the XML reads
        /// &lt;Links&gt;&lt;li&gt;..&lt;/li&gt;&lt;/Links&gt;. Function and Parts follow the same
        /// shape.
        /// </summary>
        [XmlArrayItem("li")]
        public List<string> Links;
        [XmlArrayItem("li")]
        public List<HealthFunctionData> Function;

        [XmlArrayItem("li")]
        public List<BodyPartDef> Parts;

        public static BodyPartDef _Base = new BodyPartDef { Rate = 0, Deadly = 0 };
    }
    public class BodyDefGroupDef
    {
        public class BodyDefGroupDefValue
        {
		    [XmlAttribute]
			public g_emHealthFunction Kind;

		    [XmlAttribute]
			public float MaxValue;
		}
        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public float MaxValue;
    }

    /// <summary>
    /// Whole body definition; Part holds the root of the part tree as a child element, and Groups
    /// is read from &lt;Groups&gt;&lt;Group .../&gt;&lt;/Groups&gt;.
    /// </summary>
    public class BodyDef
    {
        [XmlIgnore]
        public bool _Init = false;
        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;
        
        [XmlArrayItem("Group")]
        public List<BodyDefGroupDef> Groups;

        public BodyPartDef Part;

        /// <summary>
        /// Unlike the other _Base instances, this one sets nothing, so every field keeps its
        /// declared default, including _Init false.
        /// </summary>
        public static BodyDef _Base = new BodyDef();
    }

    /// <summary>
    /// Maps a file shaped
    /// &lt;BodyDefs&gt;&lt;List&gt;&lt;BodyDef&gt;..&lt;/BodyDef&gt;&lt;/List&gt;&lt;/BodyDefs&gt;.
    /// Defs starts empty, so a file without a List element still yields an empty list rather than
    /// null.
    /// </summary>
    [XmlRoot("BodyDefs")]
    public class BodyDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("BodyDef")]
        public List<BodyDef> Defs = new List<BodyDef>();
    }

    /// <summary>
    /// One entry of a damage pack. Rate keeps its initializer of 1 when the attribute is missing,
    /// because XmlSerializer only assigns attributes that are present.
    /// </summary>
    public class NpcDamagePackUnit
    {
        [XmlAttribute]
        public g_emBodyPartKind PartKind;
        [XmlAttribute]
        public string PartName;

        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public float Rate = 1f;

        [XmlAttribute]
        public string DescTags;
    }

    public class ItemEquptData{
        [XmlAttribute]
        public string name;
        [XmlAttribute]
        public float addv;
        [XmlAttribute]
        public float addp;
    }

    /// <summary>
    /// Damage definition whose non-attribute fields are read as child elements, such as
    /// &lt;Pain&gt;0.5&lt;/Pain&gt;. The float fields start at float.MinValue.
    /// </summary>
    public class NpcDamageDef
    {
        [XmlIgnore]
        public bool _Init = false;
        [XmlAttribute]
        public string Parent;

        [XmlAttribute]
        public string Name;

        public g_emDamageLable Lable;

        public string DisplayName;

        public string Previous;

        public string Next;

        public float TreatConstant = float.MinValue;

        public float ValueMin = float.MinValue;
        public float ValueMax = float.MinValue;

        public float Pain = float.MinValue;
        public float Trend = float.MinValue;

        /// <summary>
        /// Already marked _Init; it supplies TreatConstant 1, Trend 0, Pain 0, a value range from 0
        /// to 1, and Lable None.
        /// </summary>
        public static NpcDamageDef _Base = new NpcDamageDef {
            _Init = true,  
            TreatConstant = 1f, Trend = 0f, Pain = 0f, 
            ValueMin = 0f, ValueMax = 1f,
            Lable = g_emDamageLable.None };
    }

    [XmlRoot("DamageDefs")]
    public class NpcDamageDefs
    {
        /// <summary>
        /// Defs has no initializer, so it is null, not empty, when the List element is absent.
        /// NpcExperienceDefs, NpcFeatureDefs, NpcRelationDefs and NpcSkillTreeDefs behave the same
        /// way.
        /// </summary>
        [XmlArray("List"),XmlArrayItem("Damage")]
        public List<NpcDamageDef> Defs;
    }

    /// <summary>
    /// Only identity is mapped: the Parent and Name attributes, plus the runtime _Init flag.
    /// </summary>
    public class NpcDef
	{
        [XmlIgnore]
        public bool _Init = false;
        [XmlAttribute]
        public string Parent;

        [XmlAttribute]
        public string Name;
    }

    [XmlRoot("NpcDefs")]
    public class NpcDefs
    {
        [XmlArray("List"), XmlArrayItem("NpcDef")]
        public List<NpcDef> Defs= new List<NpcDef>();
    }

    /// <summary>
    /// Background experience of an NPC. When its embedded ModifierDef child is present,
    /// ModifierMgr.GetDefFromExperience merges it into a generated modifier def named "_E_" plus
    /// Name.
    /// </summary>
    public class NpcExperienceDef
    {
		[XmlIgnore]
		public bool _Init = false;
        [XmlAttribute]
		public string Parent;

        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string Group;

        public string DisplayName;
		public string Desc;
		public int Point = int.MinValue;

        public ModifierDef ModifierDef;
        public int NpcSlot = int.MinValue;

        /// <summary>
        /// IsMod and Flag have no MinValue default, so an absent element leaves them at 0 and null.
        /// </summary>
        public int IsMod;
        public string Flag;

        [XmlArray("Equips"), XmlArrayItem("li")]
        public List<ItemGroup> Equips;
        [XmlArray("Items"), XmlArrayItem("li")]
        public List<ItemGroup> Items;

        [XmlArray("Gongs"), XmlArrayItem("li")]
        public List<string> Gongs;
        [XmlArray("Esoterics"), XmlArrayItem("li")]
        public List<string> Esoterics;
        [XmlArray("Mutex"), XmlArrayItem("li")]
        public List<string> Mutex;

        public int Hide = int.MinValue;
        public int Recommend = int.MinValue;

        /// <summary>
        /// Supplies 0 for Hide, Point, NpcSlot and Recommend, and marks _Base itself as _Init.
        /// </summary>
        public static NpcExperienceDef _Base = new NpcExperienceDef { Hide = 0, Point = 0, NpcSlot = 0, Recommend = 0, _Init = true };
    }

    [XmlRoot("Experiences")]
    public class NpcExperienceDefs
    {
        [XmlArray("List"), XmlArrayItem("Experience")]
        public List<NpcExperienceDef> Defs;
    }

    /// <summary>
    /// Favour definition whose value can select a nested layer through GetRealDef.
    /// </summary>
    public class NpcFavourDef
    {
        public enum emFacourType
        {
            None,   //无效好感
            Normal, //公开好感
            Opinion,//看法
            Trigger, //触发器好感
            Event,   //会产生事件的触发器
        }

        [XmlIgnore]
        public bool _Init = false;

        [XmlAttribute]
        public string Parent;

        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public emFacourType Type;

        /// <summary>
        /// Each layer is a full NpcFavourDef read recursively, but GetRealDef consults only its
        /// RangeMin and RangeMax.
        /// </summary>
        [XmlArray("Layers"), XmlArrayItem("li")]
        public List<NpcFavourDef> Layers;

        public string DisplayName;
        public string Desc;

        public string Trigger;
        public g_emEvent Event;

        [XmlArray("MutexFeatures"), XmlArrayItem("li")]
        public List<string> MutexFeatures;

        /// <summary>
        /// RangeMin and RangeMax default to 0 when absent, so a layer with neither attribute
        /// matches only the value 0.
        /// </summary>
        [XmlAttribute]
        public int RangeMin;

        [XmlAttribute]
        public int RangeMax;

        public int HideInUI = int.MinValue;
        public int RecordBeFavour = int.MinValue;
        public int Value = int.MinValue;
        public int MaxStack = int.MinValue;
        public float Duration = float.MinValue;
        public float Opinions = float.MinValue;

        /// <summary>
        /// Type falls back to Normal here, whereas an unset enum field would hold None, its first
        /// member.
        /// </summary>
        public static NpcFavourDef _Base = new NpcFavourDef { RecordBeFavour = 0, Value = 0, Type = emFacourType.Normal };

        /// <summary>
        /// Scans Layers in list order and returns the first layer whose inclusive range holds the
        /// value, so overlapping layers resolve to the earlier one. With no layers, or no match, it
        /// returns the def itself. For example, with layers [-100,-1] and [0,50], value 0 gives the
        /// second layer and value 80 gives this def.
        /// </summary>
        public NpcFavourDef GetRealDef(float   value)
        {
            if (Layers == null || Layers.Count == 0)
            {
                return this;
            }

            for (int i = 0;  i < Layers.Count; i++)
            {
                NpcFavourDef def = Layers[i];
                if (value >= def.RangeMin && value <= def.RangeMax)
                {
                    return def;
                }
            }

            return this;
        }
    }

    [XmlRoot("FavourDefs")]
    public class NpcFavourDefs
    {
        [XmlArray("List"), XmlArrayItem("Favour")]
        public List<NpcFavourDef> Defs = new List<NpcFavourDef>();
    }

    public class NpcFeatureMoodBranch
    {
        /// <summary>
        /// 情绪替换,Old->New,当Old情绪生成时，实际生成的是New情绪
        /// </summary>
		[XmlAttribute]
		public string Old;

		[XmlAttribute]
		public string New;
	}
    /// <summary>
    /// Trait definition. When its ModifierDef child is set, ModifierMgr.GetDefFromFeature layers it
    /// over a generated "_F_" plus Name modifier def and caches the result under that name.
    /// </summary>
    public class NpcFeatureDef
    {
        [XmlIgnore]
        public bool _Init = false;

        [XmlAttribute]
        public string Parent;

        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public g_emFeatureType Type;

        public string ClassName;

        public string DisplayName;
        public string Desc;
        public ModifierDef ModifierDef;

        public int HideInUI = int.MinValue;
        public int NoHair = int.MinValue;

        [XmlArray("PlaceUnlock"),XmlArrayItem("li")]
        public List<string> PlaceUnlock;

        /// <summary>
        /// Unlike the string lists around it, SecretUnlock holds integers, so each &lt;li&gt; must
        /// parse as an int or deserialization fails.
        /// </summary>
        [XmlArray("SecretUnlock"), XmlArrayItem("li")]
        public List<int> SecretUnlock;

        [XmlArray("Mutex"), XmlArrayItem("li")]
        public List<string> Mutex;

        [XmlArray("Opposition"), XmlArrayItem("li")]
        public List<string> Opposition;

        [XmlArray("Close"), XmlArrayItem("li")]
        public List<string> Close;
        [XmlArray("BanRelations"), XmlArrayItem("li")]
        public List<string> BanRelations;

        [XmlArray("MoodBranch"), XmlArrayItem("li")]
        public List<NpcFeatureMoodBranch> MoodBranch;

        public int IsMod;
        public string Flag;
        public g_emNpcSex SexNeed;

        /// <summary>
        /// DisplayName is translated through TFMgr.Get only once, when this static field is first
        /// initialized.
        /// </summary>
        public static NpcFeatureDef _Base = new NpcFeatureDef { NoHair =0,
            DisplayName = TFMgr.Get("一个特性"), ClassName= "Fueture_Normal",
            HideInUI = 0, _Init = true};
    }

    [XmlRoot("FeatureDefs")]
    public class NpcFeatureDefs
    {
        [XmlArray("List"), XmlArrayItem("Feature")]
        public List<NpcFeatureDef> Defs;
    }

    /// <summary>
    /// Mood definition whose stacking, value, duration, chance and Deepen fields start at MinValue;
    /// _Base holds concrete values for each.
    /// </summary>
    public class NpcMoodDef
    {
        [XmlIgnore]
        public bool _Init = false;

        [XmlAttribute]
        public string Parent;

        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string Group;

        [XmlArray("MutexFeatures"), XmlArrayItem("li")]
        public List<string> MutexFeatures;

        public string DisplayName;
        public string Desc;
        public string StoryDesc;

        public int MaxStack = int.MinValue;
        public float StackRatio = float.MinValue;

        public float HappenChance = float.MinValue;
        public int Value = int.MinValue;
        public float Duration = float.MinValue;

        public float Deepen = float.MinValue;
        public int DeeponMax = int.MinValue;

        /// <summary>
        /// Gives DeeponMax 3, MaxStack 1 and StackRatio 1, plus 0 for Value, Duration, HappenChance
        /// and Deepen. Unlike most _Base instances, it leaves _Init false.
        /// </summary>
        public static NpcMoodDef _Base = new NpcMoodDef {  DeeponMax = 3, MaxStack =1, Value = 0, Duration = 0, HappenChance = 0, StackRatio =1, Deepen =0 };
    }

    [XmlRoot("MoodDefs")]
    public class NpcMoodDefs
    {
        [XmlArray("List"), XmlArrayItem("Mood")]
        public List<NpcMoodDef> Defs = new List<NpcMoodDef>();
    }

    /// <summary>
    /// One relation link; RemoveWay keeps the value 2 when its attribute is absent.
    /// </summary>
    public class NpcRelationLinkData
    {
        [XmlAttribute]
        public string From;
        [XmlAttribute]
        public string To;
        [XmlAttribute]
        public int RemoveWay = 2;
    }

    /// <summary>
    /// Relation definition with female and male display names, each of which may be a comma pair
    /// that GetRelationName chooses from.
    /// </summary>
    public class NpcRelationDef
    {
        public enum em_RelationSingleType
        {
            None,
            Only,           //如果只有1个，则直接使用，如嫡传弟子
            SexOnly,        //如果只有1个同性的，则直接使用，如义父
        }
        [XmlIgnore]
        public bool _Init = false;

        [XmlAttribute]
        public string Parent;

        [XmlAttribute]
        public string Name;

        /// <summary>
        /// The Opposite attribute is bound to this field while the Opposite property is XmlIgnore,
        /// so the serializer sees only one member for that name.
        /// </summary>
        [XmlAttribute("Opposite")]
        public string m_Opposite;

        public string DisplayNameF;

        public string DisplayNameM;

        /// <summary>
        /// Falls back to Name, so a relation without an Opposite attribute is its own opposite; for
        /// example, a def named A with none set returns A.
        /// </summary>
        [XmlIgnore]
        public string Opposite
        {
            get {
                if(!string.IsNullOrEmpty(m_Opposite)){
                    return m_Opposite;
                }
                return Name;
            }
        }

        [XmlArrayItem("li")]
        public List<NpcRelationLinkData> Links;

        public string Favour;

        public int AgeMin = int.MinValue;
        public int AgeOffsetMin = int.MinValue;
        public int AgeOffsetMax = int.MinValue;

        [XmlArray("FitRelation"), XmlArrayItem("li")]
        public List<string> FitRelation;

        [XmlArray("BanRelation"), XmlArrayItem("li")]
        public List<string> BanRelation;

        public int OppositeSex = int.MinValue;

        public float InCache = float.MinValue;
        public int Practice = int.MinValue;

        public float ChangeName = float.MinValue;

        public int AutoGentrate = int.MinValue;
        public NpcRelationDef.em_RelationSingleType SingleType;

        public int Hide = int.MinValue;
        public int FailInLove = int.MinValue;

        public string Flag;

        /// <summary>
        /// Decides seniority before picking the name. When Practice is above 0, other counts as old
        /// if its apprentice index is lower than me's; otherwise other counts as old if its Age
        /// exceeds me's. For example, Practice 1 with other's index 2 and me's index 5 gives old
        /// true.
        /// </summary>
        public string GetRelationName(Npc me, Npc other)
        {
            return GetRelationName(me, other.Sex, Practice>0 ? other.PropertyMgr.Practice.GetApprenticeIndex() < me.PropertyMgr.Practice.GetApprenticeIndex() : other.Age > me.Age);
        }
        /// <summary>
        /// Uses DisplayNameF for the female sex and DisplayNameM for any other. A name without a
        /// comma is returned whole; otherwise old picks the first part and not-old the second, so
        /// "X,Y,Z" with old false gives "Y".
        /// </summary>
        public string GetRelationName(Npc me, g_emNpcSex sex, bool old)
        {
            var name = sex == g_emNpcSex.Female ? DisplayNameF : DisplayNameM;
            var arr = name.Split(',');
            if (arr.Length == 1)
            {
                return name;
            }
            else
            if(old)
            {
                return arr[0];
            }
            else
            {
                return arr[1];
            }
        }

        /// <summary>
        /// Supplies AgeMin 6, age offsets from -5 to 5, SingleType None and 0 for the remaining
        /// flags, and marks _Base as _Init.
        /// </summary>
        public static NpcRelationDef _Base = new NpcRelationDef
        {
            Practice = 0, InCache = 0, AutoGentrate = 0, SingleType = em_RelationSingleType.None,
            ChangeName = 0, OppositeSex = 0,
            AgeMin = 6,AgeOffsetMin= -5, AgeOffsetMax = 5,
            Hide = 0, FailInLove = 0,
            _Init = true
        };
    }

    [XmlRoot("RelationDefs")]
    public class NpcRelationDefs
    {
        [XmlArray("List"), XmlArrayItem("Relation")]
        public List<NpcRelationDef> Defs;
    }

    /// <summary>
    /// Skill-tree node; FromMod and _Init are runtime-only, and FiveBase is parsed on demand by
    /// GetFiveBaseNeed.
    /// </summary>
    public class NpcSkillTreeDef
    {
        [XmlIgnore]
        public string FromMod;
        [XmlIgnore]
        public bool _Init = false;

        [XmlAttribute]
        public string Parent;

        [XmlAttribute]
        public string Name;

        [XmlAttribute]
        public string Gong;
        public string Esoterica;

        public string DisplayName;
        public g_emGongStageLevel Level;

        public float LingMax = float.MinValue;

        public int GoldLevel = int.MinValue;

        public int GodCount = int.MinValue;


        public int Index = int.MinValue;

        public string Line; //线ID

        [XmlArrayItem("li")]
        public List<string> PreUnit;

        [XmlArrayItem("li")]
        public List<string> MutexUnit;
        [XmlArray("Skills"), XmlArrayItem("li")]
        public List<ModifierSkillData> Skills;

        public int DaoHang = int.MinValue;

        public string FiveBase;

        [XmlArray("Layers"), XmlArrayItem("li")]
        public List<string> Layers;
     
        /// <summary>
        /// Cache for GetFiveBaseNeed; it stays null until the first call.
        /// </summary>
        [XmlIgnore]
        int[] aFiveBase = null;

        /// <summary>
        /// Builds a five-slot array once and returns that same array on later calls, so every
        /// caller shares it. FiveBase is split on commas and each part is parsed in order into
        /// slots starting at 0. Slots without a value stay 0, and a null or empty FiveBase gives
        /// all zeros. For example, "3,0,2" yields [3,0,2,0,0].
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
                for (int i=0; i < sArr.Length; i++)
                {
                    aFiveBase[i] = int.Parse(sArr[i]);
                }
            }

            return aFiveBase;
        }

        /// <summary>
        /// Marks itself _Init and gives 0 for GoldLevel, LingMax, GodCount, Index and DaoHang.
        /// </summary>
        public static NpcSkillTreeDef _Base = new NpcSkillTreeDef {  
            _Init = true,  GoldLevel = 0, LingMax = 0, GodCount =0, Index = 0, DaoHang = 0 };
    }

    /// <summary>
    /// Root layout is
    /// &lt;SkillTree&gt;&lt;List&gt;&lt;Node&gt;..&lt;/Node&gt;&lt;/List&gt;&lt;/SkillTree&gt;.
    /// </summary>
    [XmlRoot("SkillTree")]
    public class NpcSkillTreeDefs
    {
        [XmlArray("List"), XmlArrayItem("Node")]
        public List<NpcSkillTreeDef> Defs;
    }

    /// <summary>
    /// Story definition listing weighted StoryData events; the def-level Rate starts at
    /// float.MinValue and is 1 in _Base.
    /// </summary>
    public class NpcStoryDef
    {
        [XmlIgnore]
        public bool _Init = false;

        [XmlAttribute]
        public string Parent;

        [XmlAttribute]
        public string Name;

        /// <summary>
        /// Each event entry's Rate keeps the value 1 when its attribute is absent, and JustHot
        /// stays 0.
        /// </summary>
        public class StoryData
        {
		    [XmlAttribute]
		    public string MapStory;

		    [XmlAttribute]
		    public string Story;

		    [XmlAttribute]
		    public g_emNpcRank Rank;

		    [XmlAttribute]
		    public float Rate = 1;

            [XmlAttribute]
            public int JustHot;

        }

        [XmlArray("Events"),XmlArrayItem("li")]
        public List<StoryData> Events;

        public float Rate = float.MinValue;

        public static NpcStoryDef _Base = new NpcStoryDef { Rate = 1 };
    }

    [XmlRoot("NpcStories")]
    public class NpcStoryDefs
    {
        [XmlArray("List"), XmlArrayItem("Story")]
        public List<NpcStoryDef> Defs = new List<NpcStoryDef>();
    }

    /// <summary>
    /// Both Name and Value are read as attribute strings, with no conversion at this level.
    /// </summary>
    public class RacePropertyData
    {
		[XmlAttribute]
		public string Name;

		[XmlAttribute]
		public string Value;
    }
    /// <summary>
    /// ValueText takes the element's own text through XmlText, while the age bounds and sex come
    /// from attributes. Absent age bounds remain int.MinValue.
    /// </summary>
    public class RaceBaseFiveData
    {
        [XmlAttribute]
        public int AgeMin = int.MinValue;
        [XmlAttribute]
        public int AgeMax = int.MinValue;


        [XmlAttribute]
        public g_emNpcSex Sex;

        [XmlText]
        public string ValueText;

    }
    /// <summary>
    /// Per-sex product data with Sex as a child element; ProductItems uses &lt;li&gt; entries, and
    /// ProductTime stays float.MinValue when absent.
    /// </summary>
    public class RaceProduct
    {
        public g_emNpcSex Sex;

        [XmlArray("ProductItems"), XmlArrayItem("li")]
        public List<DropItemData> ProductItems;

        public float ProductTime = float.MinValue;

    }

    /// <summary>
    /// MinJinJie and MaxJinJie default to 0 when absent, and DropItems is read from an element
    /// named Items rather than from its field name.
    /// </summary>
    public class RaceEliteDrop
    {
        [XmlAttribute]
        public int MinJinJie;

        [XmlAttribute]
        public int MaxJinJie;

        [XmlArray("Items"),XmlArrayItem("li")]
        public List<DropItemData> DropItems;
    }
}
