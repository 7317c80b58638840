/*
 * Keeps, for each map cell, numeric effects indexed by g_emMapEffectKind. Each effect holds a base
 * value, flat and percentage modifiers, a creation time and a list of area sources.
 * AddEffectSource walks outward from a centre and puts one shared MapEffectSourceData object into
 * every cell it reaches. RemoveEffectSource replays the same walk to take it out. GetEffect and
 * GetEffectMax pass the cell's MapEffectData to GetValue or GetMaxValue, which combine these
 * parts. Cell entries are created on first write, and no method here removes them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace XiaWorld
{
    public class EffectMapData
    {
        /// <summary>
        /// Cell key → dictionary keyed by (int)kind. Writers create both levels on demand; readers
        /// treat a missing level as no effect.
        /// </summary>
        private GridManagerEx<Dictionary<int, MapEffectData>> GMDEffect;

        public EffectMapData(int w, int h)
        {
            GMDEffect = new GridManagerEx<Dictionary<int, MapEffectData>>();
        }

        private Map map
        {
            get { return World.Instance.map; }
        }

        /// <summary>
        /// Returns null without touching any cell when value is zero or maxR is not positive.
        /// Otherwise every visited cell gets the same source object, so each cell's strength comes
        /// later from the source's own GetValue; curEffect here only decides where the spread
        /// stops. realR ends as the radius of the last cell the callback saw. skipkey leaves the
        /// centre cell out.
        /// </summary>
        public MapEffectSourceData AddEffectSource(int key, g_emMapEffectKind kind, float value, float failing,
            int failr = 1, int maxR = 9999, float createtime = 0, bool skipkey = false)
        {
            if (value == 0 || maxR <= 0)
                return null;

            MapEffectSourceData source = new MapEffectSourceData()
                {value = value, key = key, kind = kind, failing = failing, r = maxR, failr = failr};
            int curR = 0;
            GridMgr.Inst.DoAroundKey(key, 50, (int i, int node) =>
            {
                // Turns the visit index i into a radius: i = 0 gives -0.5, bumped to 0.1, so curR
                // 1; i = 8 gives about 0.91, curR 1; i = 9 gives exactly 1, bumped to 1.1, so curR
                // 2; i = 25 gives curR 3. The 0.1 bump makes each odd square start the next
                // radius.
                float r = (Mathf.Sqrt(i) - 1) / 2;
                if (r < 0)
                {
                    r = 0.1f;
                }
                else if (r % 1 == 0)
                {
                    r += 0.1f;
                }

                curR = Mathf.CeilToInt(r);
                float curEffect = value;
                if (curR >= failr)
                {
                    // Example: value 10, failing 0.5, failr 1 gives 5 at curR 1, 2.5 at 2, 1.25 at
                    // 3, 0.625 at 4 and 0.3125 at 5.
                    curEffect = value * Mathf.Pow(failing, curR - failr + 1);
                }

                // The callback answers false past maxR or once the strength has shrunk below 0.5
                // in magnitude (above -0.5 for a negative value); in the example above that
                // happens at curR 5.
                if (curR > maxR || (value > 0 && curEffect < 0.5f) || (value < 0 && curEffect > -0.5f))
                {
                    return false;
                }

                if (!(skipkey && node == key))
                    AddEffectSource(node, source, createtime);

                return true;
            });
            source.realR = curR;
            return source;
        }

        /// <summary>
        /// Rebuilds the cutoff from the fields stored on the source and replays the walk, so it
        /// reaches the cells AddEffectSource reached. The two cutoff rules must stay identical, or
        /// cells keep stale references. skipkey is not stored, so the centre is always tried;
        /// removing an absent item from a List changes nothing.
        /// </summary>
        public void RemoveEffectSource(MapEffectSourceData source)
        {
            int key = source.key;
            float value = source.value;
            int maxR = source.r;
            float failing = source.failing;
            int failr = source.failr;
            GridMgr.Inst.DoAroundKey(key, 50, (int i, int node) =>
            {
                int curR = 0;
                float r = (Mathf.Sqrt(i) - 1) / 2;
                if (r < 0)
                {
                    r = 0.1f;
                }
                else if (r % 1 == 0)
                {
                    r += 0.1f;
                }

                curR = Mathf.CeilToInt(r);
                float curEffect = value;
                if (curR >= failr)
                {
                    curEffect = value * Mathf.Pow(failing, curR - failr + 1);
                }


                if (curR > maxR || (value > 0 && curEffect < 0.5f) || (value < 0 && curEffect > -0.5f))
                {
                    return false;
                }

                RemoveEffectSource(node, source);
                return true;
            });
        }

        /// <summary>
        /// Overwrites the base value, whereas AddEffectBase adds to it.
        /// </summary>
        public void SetEffectBase(int key, g_emMapEffectKind kind, float value)
        {
            Dictionary<int, MapEffectData> effectlist = GMDEffect.GetGridData(key);
            if (effectlist == null)
            {
                effectlist = new Dictionary<int, MapEffectData>();
                GMDEffect.SetGridData(key, effectlist);
            }

            MapEffectData epdata;
            if (!effectlist.TryGetValue((int) kind, out epdata))
            {
                epdata = new MapEffectData();
                effectlist[(int) kind] = epdata;
            }

            epdata.basevalue = value;
        }

        private void AddEffectSource(int key, MapEffectSourceData source, float createtime = 0)
        {
            Dictionary<int, MapEffectData> effectlist = GMDEffect.GetGridData(key);
            if (effectlist == null)
            {
                effectlist = new Dictionary<int, MapEffectData>();
                GMDEffect.SetGridData(key, effectlist);
            }

            MapEffectData epdata;
            if (!effectlist.TryGetValue((int) source.kind, out epdata))
            {
                epdata = new MapEffectData();
                effectlist[(int) source.kind] = epdata;
            }

            // While WorldMgr reports loading, creattime is not overwritten and keeps what it held.
            if (!WorldMgr.Instance.IsLoading)
                epdata.creattime = createtime;
            epdata.effectsource.Add(source);
        }

        private void RemoveEffectSource(int key, MapEffectSourceData source)
        {
            Dictionary<int, MapEffectData> effectlist = GMDEffect.GetGridData(key);
            if (effectlist == null)
            {
                return;
            }

            MapEffectData epdata;
            if (!effectlist.TryGetValue((int) source.kind, out epdata))
            {
                return;
            }

            epdata.effectsource.Remove(source);
        }

        public void AddEffectBase(int key, g_emMapEffectKind kind, float value)
        {
            Dictionary<int, MapEffectData> effectlist = GMDEffect.GetGridData(key);
            if (effectlist == null)
            {
                effectlist = new Dictionary<int, MapEffectData>();
                GMDEffect.SetGridData(key, effectlist);
            }

            MapEffectData epdata;
            if (!effectlist.TryGetValue((int) kind, out epdata))
            {
                epdata = new MapEffectData();
                effectlist[(int) kind] = epdata;
            }

            epdata.basevalue += value;
        }

        public float GetEffectBase(int key, g_emMapEffectKind kind)
        {
            Dictionary<int, MapEffectData> effectlist = GMDEffect.GetGridData(key);
            if (effectlist == null)
            {
                return 0;
            }

            MapEffectData epdata;
            if (!effectlist.TryGetValue((int) kind, out epdata))
            {
                return 0f;
            }

            return epdata.basevalue;
        }

        /// <summary>
        /// With leave set the amounts are subtracted, so a later call with the same addv, addp and
        /// leave = true cancels an earlier one. Calling with the default zero amounts only
        /// refreshes creattime.
        /// </summary>
        public void AddEffect(int key, g_emMapEffectKind kind, float addv = 0, float addp = 0, bool leave = false,
            float createtime = 0)
        {
            Dictionary<int, MapEffectData> effectlist = GMDEffect.GetGridData(key);
            if (effectlist == null)
            {
                effectlist = new Dictionary<int, MapEffectData>();
                GMDEffect.SetGridData(key, effectlist);
            }

            MapEffectData epdata;
            if (!effectlist.TryGetValue((int) kind, out epdata))
            {
                epdata = new MapEffectData();
                effectlist[(int) kind] = epdata;
            }

            if (!leave)
            {
                epdata.addv += addv;
                epdata.addp += addp;
            }
            else
            {
                epdata.addv -= addv;
                epdata.addp -= addp;
            }

            if (!WorldMgr.Instance.IsLoading)
                epdata.creattime = createtime;
        }

        public MapEffectData GetEffectData(int key, g_emMapEffectKind kind)
        {
            Dictionary<int, MapEffectData> effectlist = GMDEffect.GetGridData(key);
            if (effectlist == null)
            {
                return null;
            }

            MapEffectData epdata;
            if (!effectlist.TryGetValue((int) kind, out epdata))
            {
                return null;
            }

            return epdata;
        }

        public float GetEffect(int key, g_emMapEffectKind kind, float bvalue = 0, bool checktime = false)
        {
            Dictionary<int, MapEffectData> effectlist = GMDEffect.GetGridData(key);
            if (effectlist == null)
            {
                return bvalue;
            }

            MapEffectData epdata;
            if (!effectlist.TryGetValue((int) kind, out epdata))
            {
                return bvalue;
            }

            if (epdata == null)
                return bvalue;
            bool checkroom = true;
            // Room filtering is off for LingAddion, Ling and every kind declared at or after KTD,
            // so their sources count across room boundaries.
            if (kind == g_emMapEffectKind.LingAddion || kind == g_emMapEffectKind.Ling || kind >= g_emMapEffectKind.KTD)
            {
                checkroom = false;
            }

            return epdata.GetValue(key, bvalue, checkroom, checktime);
        }

        public float GetEffectMax(int key, g_emMapEffectKind kind, float bvalue = 0)
        {
            Dictionary<int, MapEffectData> effectlist = GMDEffect.GetGridData(key);
            if (effectlist == null)
            {
                return bvalue;
            }

            MapEffectData epdata;
            if (!effectlist.TryGetValue((int) kind, out epdata))
            {
                return bvalue;
            }

            return epdata.GetMaxValue(key, bvalue);
        }

        /// <summary>
        /// One effect kind on one cell: (base + sources) × (1 + addp) + addv, optionally scaled by
        /// a ramp on creattime.
        /// </summary>
        public class MapEffectData
        {
            public float basevalue;
            public float addv;
            public float addp;
            public float creattime;
            public List<MapEffectSourceData> effectsource = new List<MapEffectSourceData>();

            public MapEffectData()
            {
            }

            public float GetValue(int tkey, float bvalue = 0, bool checkroom = true, bool checktime = false)
            {
                // A non-zero bvalue replaces basevalue rather than adding to it; zero cannot be
                // requested explicitly.
                if (bvalue == 0)
                    bvalue = basevalue;

                AreaBase tgarea = null;
                if (checkroom)
                    tgarea = AreaMgr.Instance.CheckArea(tkey, "Room");

                for (int i = 0; i < effectsource.Count; i++)
                {
                    if (effectsource[i] == null)
                        continue;
                    
                    // A source counts only if the area at its centre cell is the same object as
                    // the target's; the comparison is by reference, so two null lookups also
                    // match.
                    if (!checkroom 
                        || AreaMgr.Instance.CheckArea(effectsource[i].key, "Room") == tgarea)
                    {
                        bvalue += effectsource[i].GetValue(tkey);
                    }
                }

                if (!checktime)
                {
                    // Example: base 10, sources summing to 5, addp 0.2, addv 3 gives 15 × 1.2 + 3
                    // = 21.
                    return bvalue * (1 + addp) + addv;
                }
                else
                {
                    // Mathf.Lerp clamps its factor to 0–1, so strength rises linearly to full over
                    // 3000 units of TolSecond after creattime; 1500 later it is half.
                    return (bvalue * (1 + addp) + addv) *
                           Mathf.Lerp(0f, 1f, (World.Instance.TolSecond - creattime) / 3000f);
                }
            }

            /// <summary>
            /// Keeps the largest of the base and each same-room source's value instead of their
            /// sum, then applies the modifiers without a time ramp; room filtering is always on.
            /// </summary>
            public float GetMaxValue(int tkey, float bvalue = 0)
            {
                if (bvalue == 0)
                    bvalue = basevalue;
                AreaBase tgarea = AreaMgr.Instance.CheckArea(tkey, "Room");

                for (int i = 0; i < effectsource.Count; i++)
                {
                    AreaBase area = AreaMgr.Instance.CheckArea(effectsource[i].key, "Room");
                    if (area == tgarea)
                    {
                        bvalue = Mathf.Max(effectsource[i].GetValue(tkey), bvalue);
                    }
                }

                return bvalue * (1 + addp) + addv;
            }
        }
    }
}
