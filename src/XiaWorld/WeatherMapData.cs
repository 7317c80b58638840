/*
 * Tracks a map's season, weather, light and temperature state and drives the sun, plant, snow and
 * sound visuals from it. Init derives the season boundaries from the biome, and ChangeDay rebuilds
 * the daily light, temperature and day-length curves. The game-time Update eases the sun toward
 * the current hour, and the real-time Step retires expired or unbound weathers and rolls thunder
 * strikes. BeginWeather and the expiry path in Step keep the active Weathers list, the map
 * property deltas and the render settings in step, and UpdateShow rebuilds every render setting
 * from that list each time it changes.
 */
using UnityEngine;
using System.Collections.Generic;
using DigitalRuby.WeatherMaker;
using Newtonsoft.Json;


namespace XiaWorld
{
    /// <summary>
    /// Opt-in serialization: only Weathers and LastBGM are saved, so everything else must be
    /// rebuilt by LoadInit after loading.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WeatherMapData
    {
        /// <summary>
        /// One active weather entry; having no opt-in attribute, its public fields are all
        /// serialized with the Weathers list.
        /// </summary>
        public class WeatherData
        {
            /// <summary>
            /// Grouping key; BeginWeather lets at most one entry of a given kind exist, defaulting
            /// to the name when the definition has no kind.
            /// </summary>
            public string Kind;
            public string Name;
            /// <summary>
            /// In world total seconds; StopWeather and ClearAllWeather set it to 1 so the next Step
            /// treats it as expired.
            /// </summary>
            public float EndTime;
            /// <summary>
            /// Id of the thing that keeps this weather alive; 0 means unbound and time-limited.
            /// </summary>
            public int Bind;
            /// <summary>
            /// Stack of fallback binds: when the bound thing is gone, Step pops the last id into
            /// Bind.
            /// </summary>
            public List<int> ExBind;
            /// <summary>
            /// Per map property, the amount added so far by IncreateMapProperty, so
            /// RemoveIncreateMapProperty can subtract it exactly.
            /// </summary>
            public Dictionary<int, float> mapProperty;
            /// <summary>
            /// Per map property, the growth per second (the definition's SpeedPerDay divided by
            /// 600).
            /// </summary>
            public Dictionary<int, float> mapPSpeed;
            
        }
        /// <summary>
        /// Daily temperature shape from 0 to 1 over the 24 hours, rebuilt in ChangeDay.
        /// </summary>
        public AnimationCurve TCurue;
        /// <summary>
        /// Daily light shape from 0 to 1 over the 24 hours, rebuilt in ChangeDay.
        /// </summary>
        public AnimationCurve LCurue;
        /// <summary>
        /// Daylight length in hours over the days of the year, rebuilt in ChangeDay.
        /// </summary>
        public AnimationCurve DCurue;
        /// <summary>
        /// Yearly warmth from 0 to 1 over the days of the year, built in Init; it drives TopTemp
        /// and the sun's yaw.
        /// </summary>
        public AnimationCurve MTCurue;

        private Map map;
        private World world;
        private BiomeDef biomde { get { return map.Biomedef; } }
        /// <summary>
        /// Peak temperature of the current day, set in ChangeDay; GetBaseTemperature subtracts up
        /// to 10 from it.
        /// </summary>
        private float TopTemp;


        private float m_fLight;
        private float m_fTemperature;
        /// <summary>
        /// Frame number of the last light calculation; GetLight recomputes at most once per world
        /// frame.
        /// </summary>
        private int m_nFrameUpdateLight;
        private int m_nFrameUpdateTemp;
        

        /// <summary>
        /// Sunrise and sundown hours for the current day, set in ChangeDay and used for day/night
        /// windows everywhere else.
        /// </summary>
        private float m_fSunRise;
        private float m_fSunDown;



        [JsonProperty] public List<WeatherData> Weathers = new List<WeatherData>();
        public g_emWeatherKind CurWeather;
        public float CurWeatherWeight;
        /// <summary>
        /// Thunder strength of the last active thunder weather, 0 when none; Step uses it for
        /// lightning strike odds.
        /// </summary>
        public float ThunderValue;

        /// <summary>
        /// World total second when the last background track started, saved so the BGM interval
        /// survives a reload.
        /// </summary>
        [JsonProperty] private float LastBGM;
        private string SoundKey = string.Empty;
        /// <summary>
        /// Interval between background tracks; the initial value 31 disables BGM in UpdateSound
        /// until LoadInit reads the real setting.
        /// </summary>
        public float BGMPlayTime = 31f;
        /// <summary>
        /// Hour the displayed time is pulled toward, or -1 for none; UpdateShow takes it from the
        /// active weathers.
        /// </summary>
        public float LockHour = -1f;

        /// <summary>
        /// Year and season boundaries in days, counted from spring at day 0 in the order spring,
        /// summer, autumn, winter.
        /// </summary>
        public int YearLength { get; private set; }
        public int SpringStart { get; private set; }
        public int SummerStart { get; private set; }
        public int AutumnStart { get; private set; }
        public int WinterStart { get; private set; }

        /// <summary>
        /// Scratch list reused by Step so weathers are removed after the loop rather than while
        /// iterating Weathers.
        /// </summary>
        List<WeatherData> endlist = new List<WeatherData>();
        /// <summary>
        /// True until the first Update, which snaps the noon color to its target instead of easing.
        /// </summary>
        bool first = true;

        /// <summary>
        /// Snow change accumulated across frames until it exceeds 0.001, then applied at once.
        /// </summary>
        float snowchange = 0;
        /// <summary>
        /// Summer night firefly effect, spawned at night and recycled by day in Update.
        /// </summary>
        GameObject firefly;

        /// <summary>
        /// Load path: Init rebuilds the derived state, UpdateShow rebuilds visuals from the
        /// deserialized Weathers, and temphour is snapped to the real hour so the sun does not
        /// sweep from hour 0 after loading.
        /// </summary>
        public void LoadInit(Map m)
        {
            Init(m);
            UpdateShow();
            if (GameWatch.Instance.LoadVersion > 0f && GameWatch.Instance.LoadVersion == 0.9495f)
            {
                MessageMgr.Instance.RemoveMessage(MessageShowKind.Hot);
                MessageMgr.Instance.RemoveMessage(MessageShowKind.Cold);
            }
            temphour = world.DayHour;
            BGMPlayTime = GameWatch.Instance.GetBGMPlayTime();
        }

        /// <summary>
        /// Must run before ChangeDay and TranslateSeasonDefToDay, both of which read the season
        /// starts and YearLength set here.
        /// </summary>
        public void Init(Map m)
        {
            map = m;
            world = map.World;
            // Example with four 10-day seasons: YearLength 40, SummerStart 10, AutumnStart 20,
            // WinterStart 30.
            YearLength = biomde.Seasons.Spring.Length +
                        biomde.Seasons.Autumn.Length +
                        biomde.Seasons.Summer.Length +
                        biomde.Seasons.Winter.Length;
            SpringStart = 0;
            SummerStart = SpringStart + biomde.Seasons.Spring.Length;
            AutumnStart = SummerStart + biomde.Seasons.Summer.Length;
            WinterStart = AutumnStart + biomde.Seasons.Autumn.Length;
          
            

            // 地区的基础温度曲线
            MTCurue = new AnimationCurve();
            // Warmth starts at 0.2, peaks at 1 mid-summer (day 15 in the 10-day example), bottoms
            // at 0 mid-winter (day 35) and returns to 0.2 so the year wraps smoothly.
            MTCurue.AddKey(0, 0.2f);
            MTCurue.AddKey(SummerStart + biomde.Seasons.Summer.Length/2, 1f);
            MTCurue.AddKey(WinterStart + biomde.Seasons.Winter.Length / 2, 0f);
            MTCurue.AddKey(YearLength, 0.2f);

            // Built after YearLength is known, since the table has one column per day of the year.
            ElemSeasonLingShaGrowPerSec = TranslateSeasonDefToDay(GameDefine.mapSeasonLingSha);

        }



        /// <summary>
        /// 1天变化一次
        /// </summary>
        public void ChangeDay()
        {
            // Daylight hours: 10.3 at day 0 and at year end so the curve wraps, 12 at spring
            // start, 15 mid-summer and 10 mid-winter.
            DCurue = new AnimationCurve();

            

            DCurue.AddKey(0, 10.3f);//大寒
            
            DCurue.AddKey(SpringStart, 12f);

            DCurue.AddKey(SummerStart + biomde.Seasons.Summer.Length / 2, 15f);

            DCurue.AddKey(WinterStart + biomde.Seasons.Winter.Length / 2, 10f);//冬至
            DCurue.AddKey(YearLength, 10.3f);

            float S = DCurue.Evaluate(world.YearDayCount);

            // Centers daylight on noon; with S = 12, sunrise is 6 and sundown 18.
            m_fSunRise = 12 - S / 2f;
            m_fSunDown = 12 + S / 2f;

            // Light is 0 until an hour before sunrise, peaks at noon and is back to 0 two hours
            // after sundown; with sunrise 6 and sundown 18 the keys are 5, 12 and 20.
            LCurue = new AnimationCurve();
            LCurue.AddKey(0f, 0.0f);
            LCurue.AddKey(m_fSunRise - 1, 0.0f);
            LCurue.AddKey(12, 1f);
            LCurue.AddKey(m_fSunDown + 2, 0.0f);
            LCurue.AddKey(24f, 0.0f);

            TCurue = new AnimationCurve();

            // Midnight temperature value shared by hour 0 and hour 24 so the curve is continuous
            // across days; with sunrise 6, y = 4 / 10 = 0.4.
            float y = (m_fSunRise - 2) / (16f - m_fSunRise);

            TCurue.AddKey(0, y);
            // Coldest point two hours before sunrise, warmest at 14.
            TCurue.AddKey(m_fSunRise - 2, 0f);
            TCurue.AddKey(14, 1f);
            TCurue.AddKey(24f, y);


            float tmin = biomde.Weather.TempTopMin;
            float tmax = biomde.Weather.TempTopMax;

            // During the biome's protected early years both ends of the temperature range are
            // raised.
            if (world.YearCount < biomde.Weather.ProtectYear)
            {
                tmin += biomde.Weather.ProtectTempMinAdd;
                tmax += biomde.Weather.ProtectTempMaxAdd;
            }

            // Mathf.Lerp clamps its factor, so TopTemp stays between tmin and tmax.
            TopTemp = Mathf.Lerp(tmin, tmax, MTCurue.Evaluate(world.YearDayCount));

            // The curves above are still built on day 0 and day 1; only the hot and cold alerts
            // are skipped.
            if (world.DayCount <= 1) return;

            var season = GetSeason();
            // Remaining fraction of the season, 1 at its start falling toward 0, so sv <= 0.3 is
            // the last 30% of autumn.
            var sv = GetSeasonV();
            if (season == g_emSeason.Autumn && sv <= 0.3f)
            {
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(38, null, null, 0, false, false);
                }
                else
                {
                    MessageMgr.Instance.AddMessage(MessageShowKind.Cold, null, null);
                }
            }
            else if (season == g_emSeason.Winter)
            {
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.RemoveMsg(38);
                }
                else
                {
                    MessageMgr.Instance.RemoveMessage(MessageShowKind.Cold);
                }
            }
            // The hot alert shows during the first 30% of summer (sv >= 0.7) and is removed for
            // the rest of summer.
            if (season == g_emSeason.Summer)
            {
                if (sv >= 0.7f)
                {
                    if (MessageMgr.UseOldMessage)
                    {
                        MsgMgr.Instance.AddMsg(39, null, null, 0, false, false);
                    }
                    else
                    {
                        MessageMgr.Instance.AddMessage(MessageShowKind.Hot, null, null);
                    }
                }
                else
                {
                    if (MessageMgr.UseOldMessage)
                    {
                        MsgMgr.Instance.RemoveMsg(39);
                    }
                    else
                    {
                        MessageMgr.Instance.RemoveMessage(MessageShowKind.Hot);
                    }
                }
            }
        }

        /// <summary>
        /// 植物凋零度
        /// </summary>
        /// <returns></returns>
        public float GetAutumnWitherValue()
        {
            // Returns the fraction of autumn elapsed, in seconds at 600 per day, and 0 outside
            // autumn.
            int day = world.YearDayCount;
            //秋天
            if (day >= AutumnStart && day < WinterStart) {
                float a = (world.YearSecond - (AutumnStart * 10 * 60f)) / (biomde.Seasons.Autumn.Length * 10 * 60f);
                return a;
            }
            return 0f;
        }
        
        /// <summary>
        /// Called from Update each frame: sets leaf amount by season and moves snow cover on
        /// plants, buildings and roofs.
        /// </summary>
        void UpdateSesson()
        {
            var season = GetSeason();
            int day = world.YearDayCount;
            //秋天
            if (season == g_emSeason.Autumn)
            {
                // Elapsed fraction of autumn; leaves shrink from 1 toward 0 as autumn passes.
                float a = (world.YearSecond - (AutumnStart * 10 * 60f)) / (biomde.Seasons.Autumn.Length * 10 * 60f);
                RenderPool.Instance.SetPlantLeaf(1 -a, true);
            }
            //春天
            if (season == g_emSeason.Spring)
            {
                // Leaves regrow over the first 20% of spring, then stay at 1 because of the clamp.
                float a = (world.YearSecond - (SpringStart * 10 * 60f)) / (biomde.Seasons.Spring.Length * 10 * 60f * 0.2f);
                a = Mathf.Clamp(a, 0f, 1f);
                RenderPool.Instance.SetPlantLeaf(a);
            }
            //冬天
            if (season == g_emSeason.Winter)
            {
                RenderPool.Instance.SetPlantLeaf(0, true);
            }
            //雪
            float sc =  (1.0f / 600) * (map.World.Weather.CurWeatherWeight > 0.4f ? 2 : 1) * Time.deltaTime;
            snowchange += sc;
            if (Mathf.Abs(snowchange) > 0.001f)
            {
                // At 1 degree or below snow only builds while it is snowing; above 1 it melts at
                // twice the build rate.
                if (map.GetGlobleTemperature() <= 1.0f)
                {
                    if (CurWeather == g_emWeatherKind.Snow)
                    {
                        RenderPool.Instance.AddPlantSnow(snowchange);
                        RenderPool.Instance.AddBuildingSnow(snowchange);
                        RenderPool.Instance.AddRoofSnow(snowchange);
                    }
                }
                else
                {
                    RenderPool.Instance.AddPlantSnow(-snowchange * 2);
                    RenderPool.Instance.AddBuildingSnow(-snowchange * 2);
                    RenderPool.Instance.AddRoofSnow(-snowchange * 2);
                }

                // Reset even when cold and not snowing, so those frames add no snow.
                snowchange = 0f;
            }
        }

        
        /// <summary>
        /// Switches ambient sound only when the season or day/night state changes, and starts a
        /// background track when the interval has passed.
        /// </summary>
        public void UpdateSound()
        {
           
            var season = GetSeason();
            float hour = world.DayHour;
            bool daytime = true;

            // Night here is from two hours after sundown to two hours before sunrise, the same
            // window as the Moon and Star sky types.
            if ((hour > m_fSunDown + 2 || hour < m_fSunRise - 2))
            {
                daytime = false;
            }
            // Combined key such as season name plus "True"; comparing it to SoundKey stops the
            // sound restarting every call.
            string soundkey = season.ToString() + daytime;

            if (SoundKey != soundkey)
            {
                SoundKey = soundkey;
                var seasondata = GetSeasonDatas(season);

                if (daytime && !string.IsNullOrEmpty(seasondata.DaySound))
                {
                    GameWatch.Instance.PlayUnder2(seasondata.DaySound);
                }
                else if ((!daytime && !string.IsNullOrEmpty(seasondata.NightSound)))
                {
                    GameWatch.Instance.PlayUnder2(seasondata.NightSound);
                }
                else
                {
                    GameWatch.Instance.PlayUnder2(null);
                }
            }

            // The interval is BGMPlayTime * 60 world seconds, and no track starts while another is
            // playing or loading.
            if (BGMPlayTime != 31f &&  !GameMain.Instance.TeachMode && world.TolSecond - LastBGM >= BGMPlayTime * 10 * 60 / 10 && !GameWatch.Instance.IsPlayingBGM() && !GameWatch.Instance.IsLoadingBGM())
            {
                LastBGM = world.TolSecond;
                var bgm = biomde.BGM;

                // In the first ten days index 0 is never picked because the lower bound is 1.
                string songs = bgm[World.RandomRange(world.DayCount < 10 ? 1 : 0, bgm.Count)];

                GameWatch.Instance.PlayBGM(songs, false, false);
            }
        }

        BiomeSeasonData GetSeasonDatas(g_emSeason season)
        {
            switch(season)
            {
                case g_emSeason.Spring:
                    return biomde.Seasons.Spring;
                case g_emSeason.Summer:
                    return biomde.Seasons.Summer;
                case g_emSeason.Winter:
                    return biomde.Seasons.Winter;
                case g_emSeason.Autumn:
                    return biomde.Seasons.Autumn;
            }

            // Unreachable for the four seasons above.
            return null;
        }

        /// <summary>
        /// Precipitation decides the sky type directly, and any other weather gives Room; with
        /// clear weather one type is picked at random from a pool that grows at sunrise, sundown
        /// and night.
        /// </summary>
        public g_emFunLookSkyType GetFunLookSkyType()
        {
            if(CurWeather == g_emWeatherKind.Rain)
            {
                return g_emFunLookSkyType.Rain;
            }
            else if (CurWeather == g_emWeatherKind.Snow)
            {
                return g_emFunLookSkyType.Snow;
            }
            else if (CurWeather != g_emWeatherKind.None)
            {
                return g_emFunLookSkyType.Room;
            }

            List<g_emFunLookSkyType> list = new List<g_emFunLookSkyType>() { g_emFunLookSkyType.Sky, g_emFunLookSkyType.Room, g_emFunLookSkyType.Cloud };

            float hour = world.DayHour;


            if (hour > m_fSunRise && hour < m_fSunRise + 1f)
            {
                list.Add(g_emFunLookSkyType.SunRise);
            }

            if (hour > m_fSunDown && hour < m_fSunDown + 1f)
            {
                list.Add(g_emFunLookSkyType.SunDown);
            }

            if (hour > m_fSunDown + 2 || hour < m_fSunRise - 2)
            {
                list.Add(g_emFunLookSkyType.Moon);

                list.Add(g_emFunLookSkyType.Star);
                
            }
            

            return list[World.RandomRange(0, list.Count)];
        }

        /// <summary>
        /// 获取当前季节
        /// </summary>
        /// <returns></returns>
        public g_emSeason GetSeason()
        {
            // Days at or past WinterStart, including day YearLength, count as winter.
            int day = world.YearDayCount;
            if(day >= SpringStart && day < SummerStart)
            {
                return g_emSeason.Spring;
            }
            else if (day >= SummerStart && day < AutumnStart)
            {
                return g_emSeason.Summer;
            }
            else if (day >= AutumnStart && day < WinterStart)
            {
                return g_emSeason.Autumn;
            }
            else
            {
                return g_emSeason.Winter;
            }
        }

        /// <summary>
        /// 得到当前季节剩余天数
        /// </summary>
        /// <returns></returns>
        public int GetSeasonDays()
        {
            // Days left until the next season start; in winter the count runs to YearLength.
            int dayYear = world.YearDayCount;
            g_emSeason season = GetSeason();
            switch (season)
            {
                case g_emSeason.Spring:
                    return SummerStart - dayYear;
                case g_emSeason.Summer:
                    return AutumnStart - dayYear;
                case g_emSeason.Autumn:
                    return WinterStart - dayYear;
                case g_emSeason.Winter:
                    return YearLength - dayYear;
            }
            return 0;
        }

        /// <summary>
        /// 得到当前季节进度v1-0
        /// </summary>
        /// <returns></returns>
        public float GetSeasonV()
        {
            int dayYear = world.YearDayCount;
            g_emSeason season = GetSeason();
            switch (season)
            {
                case g_emSeason.Spring:
                    // Remaining fraction: in the 10-day example, day 3 of spring gives (10 - 3) /
                    // 10 = 0.7.
                    return (SummerStart - dayYear) * 1.0f / biomde.Seasons.Spring.Length;
                case g_emSeason.Summer:
                    return (AutumnStart - dayYear) * 1.0f / biomde.Seasons.Summer.Length;
                case g_emSeason.Autumn:
                    return (WinterStart - dayYear) * 1.0f / biomde.Seasons.Autumn.Length;
                case g_emSeason.Winter:
                    return (YearLength - dayYear) * 1.0f / biomde.Seasons.Winter.Length;
            }
            return 1f;
        }

        /// <summary>
        /// Displayed hour eased toward the real or locked hour by Update; light and sun angle read
        /// this rather than the real hour.
        /// </summary>
        float temphour;

        public float GetLight()
        {
            // Cached per world frame so repeated calls in one frame reuse the result.
            if (m_nFrameUpdateLight != world.FrameCount)
            {
                float hour = world.DayHour;
                hour = temphour;
                float v = LCurue.Evaluate(hour);

                // Divided by 0.33 so light reaches SunMax once the curve is at a third of its
                // peak, since the lerp clamps above 1.
                v /= 0.33f;

                m_fLight = Mathf.Lerp(biomde.Weather.SunMin, biomde.Weather.SunMax, v);

                m_nFrameUpdateLight = world.FrameCount;
            }

            // Scaled by the map's light bonus and never below 0.
            return Mathf.Max(0f, m_fLight * (1f + map.GetMapProperty(g_emMapProperty.LightAddP)));
        }

        /// <summary>
        /// TopTemp - 10 at the coldest hour and TopTemp at 14, cached per world frame like
        /// GetLight.
        /// </summary>
        public float GetBaseTemperature()
        {
            if (m_nFrameUpdateTemp != world.FrameCount)
            {
                m_fTemperature = Mathf.Lerp(-10, 0f, TCurue.Evaluate(world.DayHour)) + TopTemp;
                m_nFrameUpdateTemp = world.FrameCount;
            }

            return m_fTemperature;
        }

        /// <summary>
        /// Builds the per-second growth rates from the definition's map effects and zeroes the
        /// matching accumulators; with no map effects both dictionaries are null.
        /// </summary>
        void CreateMapPropertySpeed(WeatherData data)
        {
            var def = GameEventMgr.Instance.GeWeatherDef(data.Name);
            if (def.MapEffect == null)
            {
                data.mapPSpeed = null;
                data.mapProperty = null;
                return;
            }
            foreach(var mapdef in def.MapEffect)
            {
                if(mapdef.SpeedPerDay != 0)
                {
                    if(data.mapPSpeed == null)
                    {
                        data.mapPSpeed = new Dictionary<int, float>();
                    }

                    // Effects on the same property are summed; dividing by 600 turns a per-day
                    // speed into per-second.
                    int pindex = (int)mapdef.Name;

                    if (data.mapPSpeed.ContainsKey(pindex))
                    {
                        data.mapPSpeed[pindex] += mapdef.SpeedPerDay / 600;
                    }
                    else
                    {
                        data.mapPSpeed[pindex] = mapdef.SpeedPerDay / 600;
                    }
                }
            }

            // Accumulators exist only when some effect has a nonzero speed, so mapProperty null
            // also means no growth.
            if (data.mapPSpeed != null && data.mapPSpeed.Count > 0)
            {
                data.mapProperty = new Dictionary<int, float>();
                foreach (var p in data.mapPSpeed)
                {
                    data.mapProperty[p.Key] = 0f;
                }
            }
        }

        /// <summary>
        /// Adds one step of growth to both the map and the accumulator so the exact total can be
        /// removed later.
        /// </summary>
        void IncreateMapProperty(WeatherData data, float dt)
        {
            if (data.mapProperty == null)
            {
                return;
            }
            foreach (var p in data.mapPSpeed)
            {
                float add = p.Value * dt;
                data.mapProperty[p.Key] += add;
                map.AddMapProperty((g_emMapProperty)p.Key, add);
            }
        }


        /// <summary>
        /// Reverses everything IncreateMapProperty added, then resets the accumulators to 0 so a
        /// second call subtracts nothing.
        /// </summary>
        void RemoveIncreateMapProperty(WeatherData data)
        {
            if (data.mapProperty == null)
            {
                return;
            }
            foreach (var p in data.mapProperty)
            {
                map.AddMapProperty((g_emMapProperty)p.Key, -p.Value);
            }
            foreach (var p in data.mapPSpeed)
            {
                data.mapProperty[p.Key] = 0f;
            }
        }

        /// <summary>
        /// 现实时间
        /// </summary>
        /// <param name="dt"></param>
        public void Step(float dt)
        {
            // Runs before expiry so rain and snow follow the current temperature.
            WeatherChange();
            for (int i = 0;i < Weathers.Count;i++)
            {
                var wd = Weathers[i];
                if (world.TolSecond >= wd.EndTime)
                {
                    endlist.Add(wd);
                    continue;
                }

                // A bound weather ignores nothing but its end time; it also ends when its thing is
                // missing, not on the ground or a dead Npc and no fallback bind is left.
                if(wd.Bind > 0)
                {
                    bool done = false;
                    while (true)
                    {
                        Thing t = ThingMgr.Instance.FindThingByID(wd.Bind);
                        if (t == null || !t.AtG || (t.ThingType == g_emThingType.Npc && (t as Npc).IsDeath))
                        {
                            // Pops fallback binds last-in first-out and retries until one is valid
                            // or none remain.
                            if (wd.ExBind != null && wd.ExBind.Count > 0)
                            {
                                int ecount = wd.ExBind.Count;
                                wd.Bind = wd.ExBind[ecount - 1];
                                wd.ExBind.RemoveAt(ecount - 1);
                                continue;
                            }
                            else
                            {
                                done = true;
                                break;
                            }
                        }

                        break;
                    }

                    if (done)
                    {
                        endlist.Add(wd);
                        continue;
                    }
                }
                else
                {
                    // Only unbound weathers grow their map properties over time.
                    IncreateMapProperty(wd, dt);
                }
            }


            // Each ended weather is unapplied and its growth removed before it leaves the list;
            // UpdateShow then runs once for the whole batch.
            if(endlist.Count > 0)
            {
                foreach(var data in endlist)
                {
                    var def = GameEventMgr.Instance.GeWeatherDef(data.Name);
                    UnApplyWeather(def);

                    RemoveIncreateMapProperty(data);
                    Weathers.Remove(data);
                }

                endlist.Clear();
                UpdateShow();
                EventMgr.Instance.EventTrigger(g_emEvent.WeatherUpdate);
            }

            // After day 10, each Step rolls a strike with odds from 0.00001 to 0.0001 scaled by
            // thunder strength, and strikes only a point not inside a Room area.
            if (world.DayCount > 10 && ThunderValue > 0 && World.RandomRate(Mathf.Lerp(0.00001f, 0.0001f, ThunderValue)))
            {
               int gridid = World.Instance.map.GetRandomWalkAbleKeyinLifeArea();

               var room = AreaMgr.Instance.CheckArea(gridid, "Room");

                if (room == null)
                {
                    map.StrikePoint(gridid, 100f, 0.2f);
                }
            }
            UpdateSound();
        }

        /// <summary>
        /// Moves an hour forward around the 24-hour clock by maxspeed, stopping at target. Example:
        /// cur 23.5, target 1, speed 0.6 wraps to 0.1; the next call with speed 1 reaches 1.1 and
        /// is clamped to 1. If a step wraps past 24 while target was ahead of cur, it snaps to
        /// target.
        /// </summary>
        float HourMoveTo(float cur, float target, float maxspeed)
        {
            float oldc = cur;
            bool big = target < cur ? true : false;
            cur += maxspeed;
            bool up = cur >= 24;
            cur %= 24f;
            if(big && up)
            {
                if(cur > target)
                {
                    cur = target;
                }
            }
            if(!big && !up)
            {
                if(cur > target)
                {
                    cur = target;
                }
            }
            if(up && !big)
            {
                cur = target;
            }

            return cur;
        }

        /// <summary>
        /// 游戏时间
        /// </summary>
        public void Update(float dt)
        {
            // Nothing here runs when day/night is disabled or the world has not started.
            if (GameMain.Instance.NoDayNight || !World.Instance.IsStart)
            {
                return;
            }

            float hour = world.DayHour;

            if (LockHour >= 0)
            {
                // Moves 5 * dt hours per call toward the locked hour when a weather sets one,
                // otherwise toward the real hour.
                temphour = HourMoveTo(temphour, LockHour, 5 * dt);
            }
            else
            {
                temphour = HourMoveTo(temphour, hour, 5 * dt);
            }

            hour = temphour;
            var v = LCurue.Evaluate(hour);

            Color tcolor = MapRender.Instance.NoonTargetColor;
            tcolor.a = 1f;
            // Noon color eases 0.5% per call toward the weather's target color, snapping on the
            // first call.
            if (MapRender.Instance.NoonColor != tcolor)
            {
                if (first)
                {
                    MapRender.Instance.NoonColor = tcolor;
                }
                else
                {
                    MapRender.Instance.NoonColor = Color.Lerp(MapRender.Instance.NoonColor, tcolor, 0.005f);
                }
            }


            Color rise = MapRender.Instance.MorningColor;
            Color down = MapRender.Instance.NoonColor;

            // Sign of the sun's tilt: positive before noon, negative after, so the sun sweeps from
            // one side to the other.
            float a = 1;
            if (hour > 12)
            {
                a = -1;
            }
            
            // Between sunrise and sundown the light blends from night to noon color; outside it
            // stays the night color.
            if(hour < m_fSunDown && hour > m_fSunRise)
            {
                rise = MapRender.Instance.NightColor;
                down = MapRender.Instance.NoonColor;

                if(firefly != null)
                {
                    ResourceLoader.Inst.Recycle(firefly);
                    firefly = null;
                }
            }
            else
            {
                if (firefly == null && GetSeason() == g_emSeason.Summer)
                {
                    firefly = EffectPool.Instance.GetEffect(100000, GridMgr.Inst.Grid2Pos(World.RandomRange(1, GridMgr.Inst.GridCount)));
                }
                rise = MapRender.Instance.NightColor;
                down = MapRender.Instance.NightColor;
            }
            

            // At zero light the sun lies at 90 degrees with a yaw up to 90 set by yearly warmth;
            // at full light it points straight down.
            MapRender.Instance.SunLight.transform.eulerAngles = Vector3.Lerp(new Vector3(90, Mathf.Lerp(0, 90f, MTCurue.Evaluate(world.YearDayCount)), 0f) * a, Vector3.zero, v);

            if (v < 0.001f)
            {
                MapRender.Instance.SunLight.gameObject.SetActive(false);
            }
            else
            {
                MapRender.Instance.SunLight.gameObject.SetActive(true);
            }
            MapRender.Instance.SunLight.color = Color.Lerp(rise, down, v);
            MapRender.Instance.ShadowLight.color = MapRender.Instance.SunLight.color;
            UpdateSesson();
            first = false;
        }

        /// <summary>
        /// Swaps rain and snow in the renderer at the 1-degree threshold; UpdateShow resets this
        /// from the weather definitions on the next change.
        /// </summary>
        void WeatherChange()
        {
            if(MapRender.Instance.WeatherMaker.Precipitation == WeatherMakerPrecipitationType.Rain)
            {
                if(map.GetGlobleTemperature() <= 1)
                {
                    MapRender.Instance.WeatherMaker.Precipitation = WeatherMakerPrecipitationType.Snow;
                    CurWeather = g_emWeatherKind.Snow;
                }
            }else if(MapRender.Instance.WeatherMaker.Precipitation == WeatherMakerPrecipitationType.Snow)
            {
                if (map.GetGlobleTemperature() > 1)
                {
                    MapRender.Instance.WeatherMaker.Precipitation = WeatherMakerPrecipitationType.Rain;
                    CurWeather = g_emWeatherKind.Rain;
                }
            }
        }

        /// <summary>
        /// Marks every weather with this name as expired; the removal happens in the next Step.
        /// </summary>
        public void StopWeather(string name)
        {
            foreach(var wd in Weathers)
            {
                if(wd.Name == name)
                {
                    wd.EndTime = 1f;
                }
            }
        }

        /// <summary>
        /// With checkDispel, weathers whose definition has CantDispel above 0 are left running.
        /// </summary>
        public void ClearAllWeather(bool checkDispel = false)
        {
            foreach(var wd in Weathers)
            {
                if (checkDispel)
                {
                    var def = GameEventMgr.Instance.GeWeatherDef(wd.Name);

                    if (def != null && def.CantDispel > 0)
                    {
                        continue;
                    }
                }
                wd.EndTime = 1f;
            }
        }

        public bool CheckWeatherExist(string name)
        {
            var wd = Weathers.Find((data) =>
            {
                return data.Name == name;
            });

            if(wd != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks season, temperature range and that no weather of the same kind is active; it does
        /// not start the weather.
        /// </summary>
        public bool CheckWeatherHappen(string name)
        {
            WeatherDef def = GameEventMgr.Instance.GeWeatherDef(name);

            if (def == null)
            {
                return false;
            }

            if (def.Season != null && !def.Season.Contains(GetSeason()))
            {
                return false;
            }

            float temp = map.GetGlobleTemperature();

            if(temp < def.TempMin)
            {
                return false;
            }

            if(temp > def.TempMax)
            {
                return false;
            }
            string kind = def.Kind == null ? def.Name : def.Kind;
            var wd = Weathers.Find((data) =>
            {
                return data.Kind == kind;
            });

            if (wd != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts a weather, or extends or replaces an active one of the same kind. With bind &gt;
        /// 0 it lasts until the bound things are gone, not for a random duration.
        /// </summary>
        public bool BeginWeather(string name, bool over = false, int bind = 0, bool didnow = false,Npc caster = null)
        {
            WeatherDef def = GameEventMgr.Instance.GeWeatherDef(name);

            if (def == null)
            {
                return false;
            }

            // didnow skips the season check.
            if (!didnow && def.Season != null && !def.Season.Contains(GetSeason()))
            {
                return false;
            }

            string kind = string.IsNullOrEmpty(def.Kind) ? def.Name : def.Kind;
            //分类
            var wd = Weathers.Find((data) =>
            {
                if(data == null)
                {
                    return false;
                }

                return data.Kind == kind;
            });

            // The show-add event fires only when the visible weather kind would change and this
            // weather is not already running.
            if(CurWeather != def.ShowKind && !CheckWeatherExist(name))
            {
                EventMgr.Instance.FightDriverEventTrigger(g_emFightDriverEvent.WeatherShowAdd, null, 0, 0, def.ShowKind.ToString(), null, caster);
            }

            if (wd != null)
            {
                WeatherDef tdef = GameEventMgr.Instance.GeWeatherDef(wd.Name);
                // An active weather with CantOver blocks every new weather of its kind, including
                // itself.
                if (tdef.CantOver > 0)
                {
                    //无法顶替
                    return false;
                }



                if (wd.Name == name)
                {
                    // Same weather again: a bound request on a bound entry adds a fallback bind,
                    // an unbound request just extends; a bound request on an unbound entry falls
                    // through to replacement.
                    bool changed = false;
                    if (bind > 0 && wd.Bind > 0)
                    {
                        if (wd.ExBind == null) { wd.ExBind = new List<int>(); }
                        wd.ExBind.Add(bind);
                        changed = true;
                    }
                    else if (bind == 0)
                    {
                        changed = true;
                    }

                    if (changed)
                    {
                        // End time is only pushed later, never earlier; durations are in days,
                        // times 600 seconds.
                        wd.EndTime = Mathf.Max(wd.EndTime, World.Instance.TolSecond + World.RandomRange(def.DurationMin, def.DurationMax) * 10 * 60);
                        return true;
                    }
                    
                }

                //替换优先级
                if (!over && bind == 0)
                {
                    return false;
                }
                if (tdef.DispelLevel > def.DispelLevel)
                {
                    return false;
                }

                if(tdef.IgnoreDispel != null && tdef.IgnoreDispel.Contains(def.Name))
                {
                    return false;
                }

                // Old growth is removed before unapplying so the map properties return to their
                // values without it.
                RemoveIncreateMapProperty(wd);

                UnApplyWeather(GameEventMgr.Instance.GeWeatherDef(wd.Name), caster);
                Weathers.Remove(wd);
            }

            ApplyWeather(def, caster);
            WeatherData data = new WeatherData()
            {
                Bind = bind,
                Name = name,
                EndTime = bind > 0 ? 100000000 : World.Instance.TolSecond + World.RandomRange(def.DurationMin, def.DurationMax) * 10 * 60,
                Kind = kind
            };

            CreateMapPropertySpeed(data);
            Weathers.Add(data);
            UpdateShow();
            EventMgr.Instance.EventTrigger(g_emEvent.WeatherUpdate);
            return true;
        }

        /// <summary>
        /// Maps a day of the year to a position from 0 up to 8, counted from day 10. With
        /// YearLength 40: day 10 gives 0, day 30 gives 4, day 0 wraps to 30 and gives 6. Days
        /// before 10 stay in range only when YearLength exceeds 10.
        /// </summary>
        public float GetSeasonPoint(float cday = -1)
        {
            //大寒 正月初五
            float c = cday >= 0 ? cday : world.YearDayCount * 1f;
            float cq = 10;
            c = c - cq;
            float v = YearLength / 8f;

            if (c < 0) c = YearLength + c;
            //从大寒开始
            float at = c / v;
            return at;
        }

        /// <summary>
        /// Applies the fixed part of a weather: map property values, modifiers on the player's
        /// active Wisdom Npcs present now, an event and an optional object, then refreshes visuals.
        /// </summary>
        void ApplyWeather(WeatherDef def, Npc caster = null)
        {
            if(def.MapEffect != null)
            {
                foreach(var e in def.MapEffect)
                {
                    map.AddMapProperty(e.Name, e.Value);
                }
            }

            if (!string.IsNullOrEmpty(def.Modifier))
            {
                var list = map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
                foreach (Npc npc in list)
                {
                    npc.AddModifier(def.Modifier);
                }
            }

            if (def.Event > 0)
            {
                GameEventMgr.Instance.TriggerEvent(def.Event, null);
            }
            if (!string.IsNullOrEmpty(def.Mod))
            {
                ResourceLoader.Inst.NewGameObjectAsync(def.Mod, null);
            }
            UpdateShow();

            EventMgr.Instance.FightDriverEventTrigger(g_emFightDriverEvent.WeatherAdd, null, 0, 0, def.Name, null, caster);
        }

        /// <summary>
        /// Reverses the map values and modifiers of ApplyWeather; it does not undo the event or the
        /// created object.
        /// </summary>
        void UnApplyWeather(WeatherDef def,Npc caster = null)
        {
            if (def.MapEffect != null)
            {
                foreach (var e in def.MapEffect)
                {
                    map.AddMapProperty(e.Name, -e.Value);
                }
            }

            if (!string.IsNullOrEmpty(def.Modifier))
            {
                var list = map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
                foreach (Npc npc in list)
                {
                    npc.RemoveModifier(def.Modifier);
                }
            }

            EventMgr.Instance.FightDriverEventTrigger(g_emFightDriverEvent.WeatherRemove, null, 0, 0, def.Name, null, caster);

            GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.WeatherEnd, 0, def.Name);
        }

        /// <summary>
        /// Resets every weather visual to its default, then replays the active weathers in list
        /// order, so for lock hour, sun color and shown kind the last matching entry wins.
        /// </summary>
        void UpdateShow()
        {
            MapRender.Instance.NoonTargetColor = MapRender.Instance.NoonColorBak;
            MapRender.Instance.WeatherMaker.Precipitation = WeatherMakerPrecipitationType.None;
            MapRender.Instance.WeatherMaker.PrecipitationIntensity = 0f;
            MapRender.Instance.WeatherMaker.LightningScript.LightningIntervalTimeRange.Maximum = 0f;
            MapRender.Instance.WeatherMaker.LightningScript.LightningIntervalTimeRange.Minimum = 0f;
            MapRender.Instance.WeatherMaker.LightningScript.EnableLightning = false;
            CurWeather = g_emWeatherKind.None;
            ThunderValue = 0f;
            LockHour = -1f;
            foreach (var wd in Weathers)
            {
                var def = GameEventMgr.Instance.GeWeatherDef(wd.Name);

                if (def.LockHour >= 0)
                {
                    LockHour = def.LockHour;
                }

                if (def.SunColor != Color.clear)
                {
                    MapRender.Instance.NoonTargetColor = def.SunColor;
                }

                if (def.ShowKind != g_emWeatherKind.None)
                {
                    CurWeather = def.ShowKind;
                }

               

                if(def.ShowKind != g_emWeatherKind.None)
                {
                    if (def.ShowKind == g_emWeatherKind.Rain)
                    {
                        MapRender.Instance.WeatherMaker.Precipitation = WeatherMakerPrecipitationType.Rain;
                        CurWeather = g_emWeatherKind.Rain;
                    }
                    else if (def.ShowKind == g_emWeatherKind.Snow)
                    {
                        MapRender.Instance.WeatherMaker.Precipitation = WeatherMakerPrecipitationType.Snow;
                        CurWeather = g_emWeatherKind.Snow;
                    }
                    else if (def.ShowKind == g_emWeatherKind.Hail)
                    {
                        MapRender.Instance.WeatherMaker.Precipitation = WeatherMakerPrecipitationType.Hail;
                        CurWeather = g_emWeatherKind.Hail;
                    }
                    else if (def.ShowKind == g_emWeatherKind.SandMist)
                    {
                        MapRender.Instance.WeatherMaker.Precipitation = WeatherMakerPrecipitationType.SandMist;
                        CurWeather = g_emWeatherKind.SandMist;
                    }

                    MapRender.Instance.WeatherMaker.PrecipitationIntensity = def.ShowWeight;
                    CurWeatherWeight = def.ShowWeight;
                }


                if (def.Thunder > 0)
                {
                    MapRender.Instance.WeatherMaker.LightningScript.EnableLightning = true;
                    // Stronger thunder shortens the lightning interval: Thunder 0.5 gives a range
                    // of 1.65 to 3.3.
                    float ds = Mathf.Lerp(3, 0.3f, def.Thunder);
                    MapRender.Instance.WeatherMaker.LightningScript.LightningIntervalTimeRange.Minimum = ds;
                    MapRender.Instance.WeatherMaker.LightningScript.LightningIntervalTimeRange.Maximum = ds * 2f;
                    

                    ThunderValue = def.Thunder;
                }

                
            }
            
            // Plant wind follows precipitation intensity, 0 when nothing falls.
            RenderPool.Instance.SetPlantWind(MapRender.Instance.WeatherMaker.PrecipitationIntensity * 8);
        }

        /// <summary>
        /// Rows are element kinds, columns days 0 to YearLength; built in Init.
        /// </summary>
        float[,] ElemSeasonLingShaGrowPerSec = null;

        /// <summary>
        /// 得到特定季节特定元素的灵沙增加量
        /// </summary>
        public float GetSeasonLingShaIncreaseSpeed(g_emElementKind elemKind, int nDayOfYear)
        {
            // Element kinds start at 1, hence the minus one; nDayOfYear must lie from 0 to
            // YearLength.
            return ElemSeasonLingShaGrowPerSec[(int)elemKind - 1, nDayOfYear];
        }

        /// <summary>
        /// Expands 9 points per element into one value per day by linear interpolation between
        /// neighbouring points, placed by GetSeasonPoint.
        /// </summary>
        public float[,] TranslateSeasonDefToDay(float[,] seasonDef)
        {
            long elemcount = seasonDef.GetLongLength(0);
            long dayOfYear = seasonDef.GetLongLength(1);

            GException.G_Assert(dayOfYear == 9, null);

            float[,] ret = new float[elemcount, YearLength + 1];

            for(int day = 0; day <= YearLength; day ++)
            {
                // GetSeasonPoint stays below 8, so hereint + 1 is at most 8, the last of the 9
                // columns the assert requires.
                float here = GetSeasonPoint(day);
                int hereint = (int)here;
                float herev = here - hereint;
                for(int elem = 0; elem < elemcount; elem ++)
                {
                    //插值
                    float valuehere = Mathf.Lerp(seasonDef[elem, hereint], seasonDef[elem, hereint + 1], herev);
                    ret[elem, day] = valuehere;
                }
            }
            return ret;
        }
    }
}
