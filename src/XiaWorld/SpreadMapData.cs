using System.Collections.Generic;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// What spreads over the map's grids (fire): a power per grid for each g_emSpreadKind, 0 where
    /// there is none. Each second a fire grows on what burns there (up to MaxPower) and may catch
    /// the four grids round it that hold something that burns; with nothing to burn, or in the
    /// rain, it dies down. Every change raises g_emEvent.SpreadChange (kind, key, power). Saved in
    /// the map's record (SL_Map.Spread).
    /// </summary>
    public class SpreadMapData
    {
        public const int MaxPower = 3;

        int m_nWidth;
        int m_nHeight;
        Dictionary<int, int>[] m_aryPower;
        float m_fTick;

        public void Init(int width, int height)
        {
            m_nWidth = width;
            m_nHeight = height;
            m_aryPower = new Dictionary<int, int>[(int)g_emSpreadKind.Count];
            for (int i = 0; i < m_aryPower.Length; i++)
            {
                m_aryPower[i] = new Dictionary<int, int>();
            }
        }

        public int GetSpreadPower(int key, g_emSpreadKind kind)
        {
            int power;
            return m_aryPower[(int)kind].TryGetValue(key, out power) ? power : 0;
        }

        /// <summary>How many grids hold that kind.</summary>
        public int GetSpreadCount(g_emSpreadKind kind)
        {
            return m_aryPower[(int)kind].Count;
        }

        /// <summary>Sets the power at key (0 takes it away) and tells of the change.</summary>
        public void SetSpread(int key, g_emSpreadKind kind, int power, bool notify = true)
        {
            if (kind == g_emSpreadKind.None || kind == g_emSpreadKind.Count)
            {
                return;
            }
            int old = GetSpreadPower(key, kind);
            if (power <= 0)
            {
                m_aryPower[(int)kind].Remove(key);
                power = 0;
            }
            else
            {
                m_aryPower[(int)kind][key] = System.Math.Min(power, MaxPower);
            }
            if (notify && old != power && EventMgr.Instance != null)
            {
                EventMgr.Instance.EventTrigger(g_emEvent.SpreadChange, null, kind, key, power);
            }
        }

        /// <summary>Fire of that power at key (0 puts it out); notify tells the map (which orders it put out).</summary>
        public void AddFireAtKey(int key, int power = 1, bool notify = true)
        {
            SetSpread(key, g_emSpreadKind.Fire, power, notify);
        }

        static bool Burnable(Map map, int key)
        {
            List<Thing> things = map.Things.GetThingsAtGrid(key);
            if (things == null)
            {
                return false;
            }
            foreach (Thing t in things)
            {
                if (t != null && t.AtG && t.def.Flammability != null && t.Flammability > 0f)
                {
                    return true;
                }
            }
            return false;
        }

        public void Step(float dt)
        {
            m_fTick += dt;
            if (m_fTick < 1f)
            {
                return;
            }
            m_fTick -= 1f;
            Map map = World.Instance != null ? World.Instance.map : null;
            Dictionary<int, int> fire = m_aryPower[(int)g_emSpreadKind.Fire];
            if (map == null || fire.Count == 0)
            {
                return;
            }
            bool rain = World.Instance.Weather != null && World.Instance.Weather.CurWeather == g_emWeatherKind.Rain;
            foreach (KeyValuePair<int, int> pair in new List<KeyValuePair<int, int>>(fire))
            {
                int key = pair.Key;
                int power = pair.Value;
                if (rain || !Burnable(map, key))
                {
                    if (World.RandomRate(rain ? 0.5f : 0.2f))
                    {
                        SetSpread(key, g_emSpreadKind.Fire, power - 1);
                    }
                    continue;
                }
                if (power < MaxPower && World.RandomRate(0.2f))
                {
                    SetSpread(key, g_emSpreadKind.Fire, power + 1);
                }
                foreach (int next in GridMgr.Inst.GetFourWay(key))
                {
                    if (next < 0 || fire.ContainsKey(next) || !GridMgr.Inst.KeyVaild(next))
                    {
                        continue;
                    }
                    if (World.RandomRate(0.05f * power) && Burnable(map, next))
                    {
                        SetSpread(next, g_emSpreadKind.Fire, 1);
                    }
                }
            }
        }

        public void GetSaveData(SL_Map data)
        {
            data.Spread = new Dictionary<g_emSpreadKind, Dictionary<int, float>>();
            for (int i = 0; i < m_aryPower.Length; i++)
            {
                Dictionary<int, float> cells = new Dictionary<int, float>();
                foreach (KeyValuePair<int, int> pair in m_aryPower[i])
                {
                    if (pair.Value > 0)
                    {
                        cells[pair.Key] = pair.Value;
                    }
                }
                if (cells.Count > 0)
                {
                    data.Spread[(g_emSpreadKind)i] = cells;
                }
            }
        }

        public void LoadSaveData(SL_Map data)
        {
            if (data == null || data.Spread == null)
            {
                return;
            }
            foreach (KeyValuePair<g_emSpreadKind, Dictionary<int, float>> kind in data.Spread)
            {
                if ((int)kind.Key < 0 || (int)kind.Key >= m_aryPower.Length || kind.Value == null)
                {
                    continue;
                }
                foreach (KeyValuePair<int, float> pair in kind.Value)
                {
                    if (pair.Value > 0)
                    {
                        m_aryPower[(int)kind.Key][pair.Key] = (int)pair.Value;
                    }
                }
            }
        }
    }
}
