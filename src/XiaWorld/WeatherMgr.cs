/*
 * Describes weather types as read by XmlSerializer. WeatherDefs is the root, with a List element
 * of Weather entries, each one a WeatherDef. Numeric fields start at their type's minimum value,
 * so a value missing from the XML can be told apart from one that was given. _Base holds a
 * complete set of defaults.
 */
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.Modifier;
using XiaWorld.SaveLoad;
using System.Xml.Serialization;

namespace XiaWorld
{
    public class WeatherDef
    {
        [XmlIgnore]
        public bool _Init;

        #region Static
        /// <summary>
        /// Defaults: durations of 1, an unlimited temperature range, no thunder, and LockHour -1.
        /// _Init is already true.
        /// </summary>
        public static WeatherDef _Base = new WeatherDef()
        {
            _Init = true,
            CantOver = 0,
            CantDispel = 0,
            Event = 0,
            DispelLevel = 0,
            LockHour = -1f,
            SunColorTxt = "00000000",
            DurationMin = 1f,
            DurationMax = 1f,
            Thunder = 0f,
            ShowWeight = 0f,
            TempMin = -1000f,
            TempMax = 1000f
        };
        #endregion

        public WeatherDef()
        {
        }

        #region Xml
        [XmlAttribute]
        public string Parent;

        [XmlAttribute]
        public string Name;
        public string DisplayName;
        public string Icon;
        public string Kind;
        public string ClassName;
        public string Modifier;
        public string Mod;
        public string StoryDesc;

        [XmlElement("SunColor")]
        public string SunColorTxt;

        /// <summary>
        /// MinValue is a marker for "not set in XML", not a real duration or temperature.
        /// </summary>
        public float DurationMin = float.MinValue;
        public float DurationMax = float.MinValue;
        public float TempMin = float.MinValue;
        public float TempMax = float.MinValue;
        public float Thunder = float.MinValue;
        public float ShowWeight = float.MinValue;
        public float LockHour = float.MinValue;
        public int Event = int.MinValue;
        public int CantOver = int.MinValue;
        public int CantDispel = int.MinValue;
        public int DispelLevel = int.MinValue;

        /// <summary>
        /// Each season is written as an li element.
        /// </summary>
        [XmlArrayItem("li")]
        public List<g_emSeason> Season;

        public g_emWeatherKind ShowKind;
        [XmlArrayItem("li")]
        public List<WeatherEffect> MapEffect;

        public class WeatherEffect
        {
            [XmlAttribute]
            public g_emMapProperty Name;
            [XmlAttribute]
            public float Value;
            [XmlAttribute]
            public float SpeedPerDay;
        }

        [XmlArrayItem("li")]
        public List<string> IgnoreDispel;
        #endregion

        #region Read
        /// <summary>
        /// Parses SunColorTxt on every read, with no caching.
        /// </summary>
        [XmlIgnore]
        public Color SunColor
        {
            get
            {
                return GameUlt.HtmlString2Color(SunColorTxt);
            }
        }
        #endregion
    }

    [XmlRoot("Weathers")]
    public class WeatherDefs
    {
        [XmlArray("List")]
        [XmlArrayItem("Weather")]
        public List<WeatherDef> Weathers = new List<WeatherDef>();
    }
}
