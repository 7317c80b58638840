/*
 * Describes biomes for XML loading. A BiomeDef gathers render layers, weather ranges, need rates,
 * disease lists, plant, animal and special placements, seasonal weather and sounds, music and
 * plantable lists. Most numbers start at float.MinValue or int.MinValue when the XML omits them,
 * while the static _Base instances carry concrete values. BiomeRenderLayer.GetParam finds one
 * extra child element by name and converts its text through GameUlt.String2Value.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;

namespace XiaWorld
{
    public class BiomeRenderLayer
    {
        public string Texture0;
        public string Texture1;
        public string Texture2;
        public string Texture3;
        /// <summary>
        /// XmlAnyElement gathers every child element that no named field maps, so layers can carry
        /// extra parameters without new fields.
        /// </summary>
        [XmlAnyElement]
        public XmlElement[] Params = new XmlElement[0];
        /// <summary>
        /// Scans Params in order and converts the text of the first element whose name matches, so
        /// a later duplicate is never read. A null or empty Params, or no match, returns def; for
        /// example, GetParam&lt;float&gt;("Scale", 1f) on a layer without a Scale element gives 1.
        /// </summary>
        public T GetParam<T>(string name, T def = default(T))
        {
            if (Params == null || Params.Length == 0)
                return def;

            for (int i = 0; i < Params.Length; i++)
            {
                if(Params[i].Name == name)
                {
                    string s = Params[i].InnerText;
                    return GameUlt.String2Value<T>(s, def);
                }
            }
            return def;
        }
    }

    public class BiomePlantData
    {
        public g_emBiomePlaceType Type;
        public string PlantName;
        public float Param;
        public int LoveLing = 1;//爱心
    }

    public class BiomeAnimalData
    {
        public string AnimalName;
        /// <summary>
        /// Terrains stays null when the element is absent, because no initializer is given.
        /// </summary>
        [XmlArrayItem("li")]
        public List<string> Terrains;
        public int ClusterRadius = 1;
        public int ClusterCount = 1;
        public int Count = 1;
        public int LoveLing = 1;//爱心
    }
    public class BiomeWeatherData
    {
        /// <summary>
        /// Every weather field starts at float.MinValue when the XML omits it.
        /// </summary>
        public float ProtectYear = float.MinValue;
        public float ProtectTempMinAdd = float.MinValue;
        public float ProtectTempMaxAdd = float.MinValue;
        public float TempTopMin = float.MinValue;
        public float TempTopMax = float.MinValue;
        public float SunMin = float.MinValue;
        public float SunMax = float.MinValue;
        public float TempOffset = float.MinValue;

        /// <summary>
        /// _Base assigns all eight weather fields, for example a TempTopMin of -20 and a TempTopMax
        /// of 35.
        /// </summary>
        public static BiomeWeatherData _Base = new BiomeWeatherData()
        {
            ProtectTempMinAdd = 0f,
            ProtectTempMaxAdd = 0f,
            ProtectYear = 1,
            TempTopMin = -20,
            TempTopMax = 35,
            TempOffset = 10,
            SunMin = 10,
            SunMax = 100,
        };
    }


    public class BiomeNeedData
    {
        /// <summary>
        /// SubSpeed is read from li children into an array and stays null when omitted.
        /// </summary>
        [XmlArrayItem("li")]
        public float[] SubSpeed;
        public string Damage;
    }
    public class BiomeNeedDatas
    {
        public BiomeNeedData Food;
        public BiomeNeedData Water;
        public BiomeNeedData Rest;
        public BiomeNeedData Fun;
    }

    public class BiomeSeasonWeatherData
    {
        [XmlAttribute]
        public g_emWeatherKind Kind;
        [XmlAttribute]
        public float Rate;
        [XmlAttribute]
        public float Thunder;
        /// <summary>
        /// Weight falls back to 0.5 and Duration to 1 when their attributes are missing.
        /// </summary>
        [XmlAttribute]
        public float Weight = 0.5f;
        [XmlAttribute]
        public float Duration = 1;
    }

    public class BiomeSeasonData
    {
        /// <summary>
        /// Length is int.MinValue when the attribute is absent.
        /// </summary>
        [XmlAttribute]
        public int Length = int.MinValue;
        public string DaySound;
        public string NightSound;
        [XmlArrayItem("li")]
        public List<BiomeSeasonWeatherData> Weathers;
    }
    public class BiomeSeasonsDatas
    {
        public BiomeSeasonData Spring;
        public BiomeSeasonData Summer;
        public BiomeSeasonData Autumn;
        public BiomeSeasonData Winter;
    }

    public class BiomeSpecialData
    {
        public g_emBiomePlaceType Type;
        public string Source;
        public string Name;
        /// <summary>
        /// Param is int.MinValue unless the XML sets it.
        /// </summary>
        public int Param = int.MinValue;
    }

    public class BiomeEnvironmentDisease
    {
        [XmlArrayItem("li")]
        public List<NpcDamagePackUnit> Base;
        [XmlArrayItem("li")]
        public List<NpcDamagePackUnit> HighTemp;
        [XmlArrayItem("li")]
        public List<NpcDamagePackUnit> LowTemp;
    }

    /// <summary>
    /// Pairs a Race attribute with a Rate attribute.
    /// </summary>
    public class JYLocateRate
    {
        [XmlAttribute]
        public string Race;
        [XmlAttribute]
        public float Rate;
    }
    public class BiomeJYLocate
    {
        [XmlAttribute("Terrain")]
        public g_emTerrainType TerrainType;
        /// <summary>
        /// XmlElement without XmlArray makes the JY entries repeat directly inside the element,
        /// with no wrapping list element.
        /// </summary>
        [XmlElement("JY")]
        public List<JYLocateRate> JY;
    }
    public class BiomeDef
    {
        [XmlArrayItem("li")]
        public List<ItemGroup> BeginItem;
        [XmlArrayItem("li")]
        public List<ItemGroup> BeginItem2;
        public float PlantReproduce = float.MinValue;
        public BiomeRenderLayer BurshLayer1;
        public BiomeRenderLayer BurshLayer2;
        public BiomeWeatherData Weather;
        public BiomeNeedDatas Needs;
        public BiomeEnvironmentDisease EnvironmentDisease;
        /// <summary>
        /// Plants and Animals use their own wrapper and item names instead of li, such as a Plants
        /// element holding Plant items.
        /// </summary>
        [XmlArray("Plants")]
        [XmlArrayItem("Plant")]
        public List<BiomePlantData> Plants;
        public BiomeSeasonsDatas Seasons;
        [XmlArray("Specials")]
        [XmlArrayItem("Special")]
        public List<BiomeSpecialData> Specials;
        public string PlantGroup;
        [XmlArray("Animals")]
        [XmlArrayItem("Animal")]
        public List<BiomeAnimalData> Animals;
        [XmlArrayItem("li")]
        public List<string> BGM;
        [XmlArrayItem("li")]
        public List<string> PlantAble;
        [XmlArrayItem("li")]
        public List<string> DisciplePlantAble;


        /// <summary>
        /// XmlIgnore keeps _Init out of the XML, so it is only set in code, as in _Base.
        /// </summary>
        [XmlIgnore]
        public bool _Init;

        [XmlAttribute]
        public string Parent;
        [XmlAttribute]
        public string Name;
        /// <summary>
        /// Each JYLocate element sits directly in the biome element and becomes one list entry.
        /// </summary>
        [XmlElement("JYLocate")]
        public List<BiomeJYLocate> JYLocate;

        /// <summary>
        /// _Base only sets PlantReproduce to 0.5 and _Init to true, and leaves every list and
        /// sub-object null.
        /// </summary>
        public static BiomeDef _Base = new BiomeDef()
        {
            PlantReproduce = 0.5f,
            _Init = true,
        };
    }

    public class BiomeDefs
    {
        [XmlArray("List"), XmlArrayItem("Biome")]
        public List<BiomeDef> Biomes = new List<BiomeDef>();

    }
}
