/*
 * Holds the XML-mapped story definitions, the helper object that story Lua scripts reach through
 * the global "story", and the secret definitions and live secret records. MapStoryMgr fills
 * MapStoryDef from XML and SecretDef from a table. For each trigger it copies a story's drop and
 * damage caches, plus place data, into a fresh StoryLuaHelper. The helper's methods resolve the
 * attached SecretData back to things in the world, or remove it from the manager.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace XiaWorld
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class MapStoryDef
    {
        /// <summary>
        /// Marks that parent inheritance has already been applied by MapStoryMgr.GetStoryDef. It is
        /// excluded from XML, so every loaded definition starts uninitialised.
        /// </summary>
        [XmlIgnore]
        public bool _Init;

        /// <summary>
        /// Inheritance source for stories whose Parent is empty.
        /// </summary>
        public static MapStoryDef _Base = new MapStoryDef();

        [XmlAttributeAttribute]
        public string Name;

        [XmlAttributeAttribute]
        public string Parent;

        /// <summary>
        /// Groups stories for MapStoryMgr.RandomStory. A later definition with the same Name moves
        /// the name into its own Kind's list.
        /// </summary>
        public g_emExploreKind Kind;

        public string DisplayName;

        public string Desc;

        /// <summary>
        /// Fallback Lua that runs when the chosen option has no OKResult or the story has no
        /// options. GlobleNOResult plays the same role for the failure branch.
        /// </summary>
        public string GlobleOKResult;
        public string GlobleNOResult;

        [XmlArrayItem("li")]
        public List<MapStorySelection> Selections;

        [XmlArrayItem("li")]
        public List<NpcDamagePackUnit> DamageCache;

        [XmlArrayItem("li")]
        public List<DropItemData> ItemCache;
        [XmlArrayItem("li")]
        public List<DropItemData> ItemCache2;
        [XmlArrayItem("li")]
        public List<DropItemData> ItemCache3;
        [XmlArrayItem("li")]
        public List<DropItemData> ItemCache4;
        [XmlArrayItem("li")]
        public List<DropItemData> ItemCache5;

        /// <summary>
        /// One player choice. Condition is Lua whose boolean result picks OKResult or NOResult.
        /// DisplayCondition is Lua that hides the option when it returns false.
        /// </summary>
        public class MapStorySelection
        {
            public string Display;
            public string Tip;
            public string Condition;
            public string DisplayCondition;
            public string OKResult;
            public string NOResult;
        }
    }

    [XmlRootAttribute("Stories")]
    public class MapStoryDefs
    {
        [XmlArray("List"), XmlArrayItem("Story")]
        public List<MapStoryDef> Stories = new List<MapStoryDef>();
    }

    /// <summary>
    /// Exposed to Lua as the "story" global while option display conditions run, and also handed to
    /// the selection window.
    /// </summary>
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]
    public class StoryLuaHelper
    {
        public int School;
        public string Place;

        public List<NpcDamagePackUnit> DamageCache;

        public List<DropItemData> ItemCache;
        public List<DropItemData> ItemCache2;
        public List<DropItemData> ItemCache3;
        public List<DropItemData> ItemCache4;
        public List<DropItemData> ItemCache5;

        public List<DropItemData> PlaceProduce;
        public List<DropItemData> PlaceHighProduce;
        public List<int> PlaceSecrets;
        public List<string> PlaceChildren;

        public SecretData Secret;

        public object target;

        /// <summary>
        /// Removes the attached secret from the manager and then forgets it, so a second call does
        /// nothing.
        /// </summary>
        public void FinishSecret()
        {
            if (Secret != null)
            {
                MapStoryMgr.Instance.RemoveSecret(Secret);
                if (World.Instance.NewBee && Secret.ID == 39)
                    TeachMgr.Instance.FinishTask(16);

                Secret = null;
            }
        }

        /// <summary>
        /// Returns 0 when the place has no school or no school data is found.
        /// </summary>
        public int GetPlaceSchoolRank()
        {
            if(School > 0)
            {
                var schoolData = SchoolGlobleMgr.Instance.GetSchoolData(this.School);

                if (schoolData != null)
                    return (int)schoolData.Rank;
            }

            return 0;
        }

        /// <summary>
        /// A Bind above 0 is the ID of a thing tied to the secret. Nothing happens when Bind is 0
        /// or the thing no longer exists.
        /// </summary>
        public void RemoveBindItem()
        {
            if(Secret != null && Secret.Bind > 0)
            {
                var thing = ThingMgr.Instance.FindThingByID(Secret.Bind);

                if(thing != null)
                {
                    ThingMgr.Instance.RemoveThing(thing, false, false);
                }
            }
        }

        public NpcLuaHelper GetBindNpc()
        {
            if (Secret != null && Secret.Bind > 0)
            {
                var thing = ThingMgr.Instance.FindThingByID(Secret.Bind);

                if (thing is Npc)
                {
                    var npc = thing as Npc;

                    return npc.LuaHelper;
                }
            }

            return null;
        }

        public Thing GetBindThing()
        {
            if (Secret != null && Secret.Bind > 0)
            {
                var thing = ThingMgr.Instance.FindThingByID(Secret.Bind);

                return thing;
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetBindNpc, but through DoBind instead of Bind.
        /// </summary>
        public NpcLuaHelper GetDoingNpc()
        {
            if (Secret != null && Secret.DoBind > 0)
            {
                var thing = ThingMgr.Instance.FindThingByID(Secret.DoBind);

                if (thing is Npc)
                {
                    var npc = thing as Npc;

                    return npc.LuaHelper;
                }
            }

            return null;
        }
    }

    public class SecretDef
    {
        public int ID;
        public string Name;

        public string Story;
        /// <summary>
        /// May list several places separated by '|'. One unlocked place is picked when the secret
        /// is added.
        /// </summary>
        public string Place;

        public bool Auto;
        /// <summary>
        /// Begin is stored one less than the table value and compared with World.DayCount. Duration
        /// and Interval are multiplied by 600 before being compared with World.TolSecond.
        /// </summary>
        public float Begin;
        public float Duration;
        public float Interval;

        public string Desc;
        public string EndDesc;

        public bool Once;
        public bool Hide;
    }

    /// <summary>
    /// A live secret, saved with the game. End is 0 when it never expires; Bind and DoBind are
    /// thing IDs, with 0 meaning none.
    /// </summary>
    public class SecretData
    {
        public string Place;

        public int ID;
        public float End;

        public int Bind;
        public int DoBind;
    }
}
