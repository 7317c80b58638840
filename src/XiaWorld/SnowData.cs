using Newtonsoft.Json;
using UnityEngine;

namespace XiaWorld
{
    /// <summary>
    /// The snow on the map, in units where 120 shows deep snow and 200 freezes water to ice. It
    /// lies as deep over all open ground (none at hot points): it grows while it snows at or below
    /// 1°C, and melts faster the warmer it is. In the game it also draws the snow; here only its
    /// depth is kept (and saved with the map).
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SnowData
    {
        public const float MaxSnow = 300f;

        [JsonProperty]
        float m_fLevel;

        int m_nWidth;
        int m_nHeight;

        public void Init(int width, int height)
        {
            m_nWidth = width;
            m_nHeight = height;
            m_fLevel = 0f;
        }

        /// <summary>After a load: the size again; the depth came with the map.</summary>
        public void LoadInit(int width, int height)
        {
            m_nWidth = width;
            m_nHeight = height;
        }

        /// <summary>The depth at key (0 at a hot point); raw gives the exact amount, else whole units.</summary>
        public float GetSnow(int key, bool raw = false)
        {
            Map map = World.Instance != null ? World.Instance.map : null;
            if (map != null && map.IsHotPoint(key))
            {
                return 0f;
            }
            return raw ? m_fLevel : Mathf.Floor(m_fLevel);
        }

        public void Step(float dt)
        {
            World world = World.Instance;
            if (world == null || world.map == null || world.Weather == null)
            {
                return;
            }
            float temperature = world.map.GetGlobleTemperature();
            if (temperature <= 1f)
            {
                if (world.Weather.CurWeather == g_emWeatherKind.Snow)
                {
                    m_fLevel += (world.Weather.CurWeatherWeight > 0.4f ? 1f : 0.5f) * dt;
                }
            }
            else
            {
                m_fLevel -= Mathf.Max(0.5f, (temperature - 1f) * 0.2f) * dt;
            }
            m_fLevel = Mathf.Clamp(m_fLevel, 0f, MaxSnow);
        }

        public void Destroy()
        {
            m_fLevel = 0f;
        }
    }
}
