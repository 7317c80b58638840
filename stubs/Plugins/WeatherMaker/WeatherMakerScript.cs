// Stands in for DigitalRuby's WeatherMaker: holds the precipitation and lightning settings the game
// sets; no weather is drawn.
namespace DigitalRuby.WeatherMaker
{
    public enum WeatherMakerPrecipitationType
    {
        None,
        Rain,
        Snow,
        Hail,
        Sleet,
        SandMist,
        Custom,
    }

    public struct RangeOfFloats
    {
        public float Minimum;
        public float Maximum;
    }

    public class WeatherMakerThunderAndLightningScript : UnityEngine.MonoBehaviour
    {
        public bool EnableLightning;
        public RangeOfFloats LightningIntervalTimeRange;
    }

    public class WeatherMakerScript : UnityEngine.MonoBehaviour
    {
        public WeatherMakerPrecipitationType Precipitation = WeatherMakerPrecipitationType.None;
        public float PrecipitationIntensity;
        public WeatherMakerThunderAndLightningScript LightningScript = new WeatherMakerThunderAndLightningScript();
    }
}
