/*
 * Simulates one plant on the map: each OnStep turns the cell's temperature, ling, fertility,
 * light, season and element readings into a GrowOffset, and CalcStepInfo reduces that to either
 * withering or a growth efficiency. Growth raises GrowProgress to 100, then HarvestProgress to
 * 100, and both progress values feed the texture, scale, story and drop logic. DoHarvest and
 * DoDrop turn progress into items through map.DropItems and take ling from the plant. The View is
 * created lazily in OnDraw, so every visual update first checks that it exists. A plant switched
 * by ChangeToLingPlant also owns an AreaLingPlant, a LingShaValue kept in -100..100, YunYang
 * feeding with its cooldown, and one-shot stories.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using XLua;
using XiaWorld.ThingStep;
using XiaWorld.SaveLoad;

namespace XiaWorld
{


    /// <summary>
    /// XLua exposes the class to Lua, and Json.NET runs in opt-in mode. Only members marked
    /// JsonProperty go through JSON; the core progress values travel in the SL_Plant float array
    /// instead.
    /// </summary>
    [LuaCallCSharp(GenFlag.No)]
    [JsonObject(MemberSerialization.OptIn)]
    public class PlantThing : Thing
    {
        /// <summary>
        /// Does no setup. m_fGrowValue and m_fHarvestValue stay zero until OnInit computes them, so
        /// a plant that has not been through OnInit cannot advance.
        /// </summary>
        public PlantThing()
        {

        }
        /// <summary>
        /// Fixes the thing type as Plant and the facing as Down; plants never take another
        /// direction.
        /// </summary>
        public PlantThing(Map _map) : base(g_emThingType.Plant, _map, g_emThingDir.Down)
        {


        }

        /// <summary>
        /// Ripeness on a 0..100 scale. IsRiped tests 100, and GetHarvestValue compares it against
        /// HarvestValueMin scaled by 100.
        /// </summary>
        public float HarvestProgress { get; set; } = 0;
        /// <summary>
        /// Growth on a 0..100 scale. A fresh plant starts at 5; reaching 100 sets m_bGrowUp and
        /// starts ripening.
        /// </summary>
        public float GrowProgress { get; set; } = 0;
        /// <summary>
        /// Written only on non-withering steps, from CalcStepInfo's rest result, and restored from
        /// save slot 2.
        /// </summary>
        public bool IsRest { get; private set; }
        //收获物是灵草
        private bool IsLingTex
        {
            // When the def carries TexLing textures, LingTexIdx picks the staged texture instead
            // of the ripe and normal paths.
            get { return def.Plant.TexLing != null; }
        }
        //是否成熟了
        public bool IsRiped { get { return HarvestProgress >= 100; } }

        /// <summary>
        /// Set in OnInit when the def has no Plant block or GrowAble is not positive; OnStep then
        /// returns at once and GetHarvestValue reports 1.
        /// </summary>
        public bool GrowDisable { get; private set; }

        public PlantView View { get; private set; }

        /// <summary>
        /// Multiplies both growth rates in GrowPlant. It is updated only on steps that neither
        /// wither nor rest, and CutRemove zeroes it.
        /// </summary>
        public float GrowEfficiency { get; private set; }

        /// <summary>
        /// Bit flags. OnStep resets the value to None every step before UpdateWitherReason ORs in
        /// the current causes, so it never carries causes from earlier steps.
        /// </summary>
        public g_emPlantWitherReason WitherReason { get; private set; }

        private bool seasonWither { get { return (WitherReason & g_emPlantWitherReason.Sesson) != 0; } }

        /// <summary>
        /// Maps growth to a 0..10 element level: GrowProgress 5 gives 3 + 0 = 3, 45 gives 3 + 4 =
        /// 7, and anything from 70 up clamps to 10.
        /// </summary>
        public int GrowProgresLevel { get { return Mathf.Clamp(3 + (int)(GrowProgress / 10), 0, 10); } }

        /// <summary>
        /// Countdown set from LifespanFraction * 600 on a fresh init. When it runs out, m_bGoingDie
        /// makes a wither down to zero growth remove the plant.
        /// </summary>
        private float m_fLifespan;
        /// <summary>
        /// Reproduction countdown, armed at GrowDays * 600 * 0.5 the first time the plant ripens
        /// and only decremented while Riped.
        /// </summary>
        private float m_fReproduceTime;
        /// <summary>
        /// Backing field. OnLoadSaveData writes it directly, bypassing the PlantState setter's
        /// texture flag; OnAfterLoad then forces the texture instead.
        /// </summary>
        private g_emPlantState m_cPlantState;
        /// <summary>
        /// True once growth has reached 100. It switches GrowPlant from raising GrowProgress to
        /// raising HarvestProgress, and withering or WitherHide clears it.
        /// </summary>
        private bool m_bGrowUp = false;
        private bool m_bGoingDie = false;

        /// <summary>
        /// Staged texture index from 0 to 4, computed in CheckGrowAndHarvest and read by GetLingTex
        /// and UpdateSize.
        /// </summary>
        [JsonProperty] private int LingTexIdx;
        /// <summary>
        /// Set when PlantState changes or when withering drops the plant below harvestable; OnStep
        /// and UpdateTex consume and clear it.
        /// </summary>
        private bool needUpdateTex;
        /// <summary>
        /// Progress added per unit of dt at efficiency 1. With HarvestDays * 600 units of dt, 100 /
        /// (HarvestDays * 600) adds up to the full 100.
        /// </summary>
        private float m_fHarvestValue;
        private float m_fGrowValue;

        /// <summary>
        /// The setter ignores a repeated value, so needUpdateTex is raised only on a real state
        /// change.
        /// </summary>
        public g_emPlantState PlantState
        {
            get { return m_cPlantState; }
            private set
            {
                if (m_cPlantState == value)
                    return;

                needUpdateTex = true;
                m_cPlantState = value;
            }
        }

        /// <summary>
        /// Relies on the numeric order of g_emPlantState: any state at or below Wither counts as
        /// alive.
        /// </summary>
        public bool IsAlive
        {
            get { return PlantState <= g_emPlantState.Wither; }
        }

        public override bool IsHide
        {
            get { return PlantState == g_emPlantState.Hide; }
        }

        /// <summary>
        /// Slot order must match OnLoadSaveData exactly. Nine slots are allocated and indices 0..7
        /// are filled, so slot 8 stays 0. Booleans are stored as 1 or 0 and the state as its
        /// integer value.
        /// </summary>
        protected override void OnGetSaveData(SL_Thing rs)
        {
            rs.Plant = new SL_Plant();
            rs.Plant.P = new float[9];
            //注意这里修改后，需要处理加载时的兼容
            rs.Plant.P[0] = HarvestProgress;
            rs.Plant.P[1] = GrowProgress;
            rs.Plant.P[2] = IsRest ? 1 : 0;
            rs.Plant.P[3] = m_fLifespan;
            rs.Plant.P[4] = m_fReproduceTime;
            rs.Plant.P[5] = (int)m_cPlantState;
            rs.Plant.P[6] = m_bGrowUp ? 1 : 0;
            rs.Plant.P[7] = m_bGoingDie ? 1 : 0;
        }

        /// <summary>
        /// Reads the slots by index and restores booleans by comparing with 1. The growth rates are
        /// not stored here; OnInit recomputes them from the def.
        /// </summary>
        protected override void OnLoadSaveData(SL_Thing rs)
        {
            HarvestProgress = rs.Plant.P[0];
            GrowProgress = rs.Plant.P[1];
            IsRest = rs.Plant.P[2] == 1;
            m_fLifespan = rs.Plant.P[3];
            m_fReproduceTime = rs.Plant.P[4];
            m_cPlantState = (g_emPlantState)rs.Plant.P[5];
            m_bGrowUp = rs.Plant.P[6] == 1;
            m_bGoingDie = rs.Plant.P[7] == 1;
        }
        /// <summary>
        /// GrowAddP is a fractional bonus that multiplies efficiency by (1 + GrowAddP) and, while
        /// positive, stops any wither. GrowAddKeep counts down in OnStep and clears both at zero.
        /// </summary>
        [JsonProperty] public float GrowAddP;
        [JsonProperty] public float GrowAddKeep;
        [JsonProperty] public bool GlowPlant;
        [JsonProperty] public float Age;
        /// <summary>
        /// Time the ling plant has spent withering without a break. -1 marks that the wither
        /// message has already been sent for this spell.
        /// </summary>
        private float witherlasttime;
        /// <summary>
        /// Wither result of the previous step. OnStep_LingPlant reads it to stop LingSha gain, and
        /// OnStep compares it to detect changes.
        /// </summary>
        private bool lastWither;
        /// <summary>
        /// Last texture given to the View, so UpdateTex can skip a redundant ChangeMainSpr.
        /// </summary>
        private string lasttex;

        /// <summary>
        /// With check on, each value only rises: current 0.5/100 and a call with (0.3, 200) leave
        /// GrowAddP at 0.5 and raise GrowAddKeep to 200. With check off, both are overwritten and
        /// can drop.
        /// </summary>
        public void SetGrowEffectAddP(float v, float t, bool check = true)
        {
            if (!check || v > GrowAddP)
                GrowAddP = v;
            if (!check || t > GrowAddKeep)
                GrowAddKeep = t;
        }
        #region Lingplant
        /// <summary>
        /// Clamped to -100..100 by AddLingSha. It scales this plant's map auras in
        /// GetEffectSourceValue and its growth efficiency in CalcStepInfo.
        /// </summary>
        [JsonProperty] public float LingShaValue;
        [JsonProperty] public bool bLingPlant;
        /// <summary>
        /// Area ID saved through JSON. OnAfterLoad resolves it back into areaLingPlant, and
        /// RemoveLingPlantArea sets it to 0.
        /// </summary>
        [JsonProperty] public int LingPlantAreaID;
        [JsonProperty] public float YunYangLingShaSpeed;
        /// <summary>
        /// World time, in TolSecond terms, at which the current YunYang ends. It also anchors the
        /// cooldown in CanYunYang.
        /// </summary>
        [JsonProperty] public float YunYangLingShaSpeedStopTime;
        [JsonProperty] public bool InYunYang;
        [JsonProperty] public PlantYunYangTargetInfo YunYangTargetInfo;
        [JsonProperty] public float GrowSpeedDownByYunYang;
        /// <summary>
        /// Stories already fired with setFlag. TriggerLingStory skips any name listed here, making
        /// them one-shot per plant.
        /// </summary>
        [JsonProperty] public List<string> StoryFlag;
        [JsonProperty] public DayCheck DayC;
        /// <summary>
        /// Not serialized; rebuilt from LingPlantAreaID after load or set by ChangeToLingPlant.
        /// </summary>
        public AreaLingPlant areaLingPlant;
        #endregion

        #region step

        /// <summary>
        /// Returns 0 for unripe or dead plants, otherwise a value in HarvestValueMin..1. Example:
        /// Min 0.6 and progress 80 give threshold 60 and t = (80 - 60) / 40 = 0.5, so Lerp(0.6, 1,
        /// 0.5) = 0.8. Progress below 60 gives 0.
        /// </summary>
        public float GetHarvestValue()       //收获完成度
        {
            if (!IsAlive)
                return 0;
            if (GrowDisable)
                return 1;
            if (HarvestProgress < (def.Harvest.HarvestValueMin * 100))
                return 0;
            if (def.Harvest.HarvestValueMin >= 1)
                return 1;

            return Mathf.Lerp(def.Harvest.HarvestValueMin, 1, (HarvestProgress - def.Harvest.HarvestValueMin * 100) / ((1 - def.Harvest.HarvestValueMin) * 100));
        }

        /// <summary>
        /// Returns null for burnt plants, defs without harvest items, or unripe plants. Otherwise
        /// it drops the items, resets ripening and may turn the plant into a stub through
        /// CutRemove.
        /// </summary>
        public List<ItemThing> DoHarvest(Npc npc, bool needcarry = true, float addfix = 1)
        {
            if (PlantState == g_emPlantState.FireDie)
                return null;

            if (def.Harvest.HarvestItems == null)
                return null;
            // Used only as the unripe gate; the drops below call GetHarvestValue again.
            float xs = GetHarvestValue();
            if (xs == 0)
                return null;

            // Ling plants ignore the caller's addfix multiplier.
            if (bLingPlant)
            {
                addfix = 1f;
                GameWatch.Instance.Achievement.UnLockAchievement(2046);
            }


            //push For 高阶收获
            float getLing = LingV * 0.8f * 0.67f * GetHarvestValue();
            // High items go first and carry the same getLing as the main drop; ling is subtracted
            // only once, below.
            if (GlowPlant && def.Harvest.HighHarvestItems != null)
                map.DropItems(def.Harvest.HighHarvestItems, npc, Key, GetHarvestValue() * addfix, needcarry, needcarry, getLing);

            if (def.Harvest == null)
                return null;

            List<ItemThing> rs = null;
            // Example: LingV 100 at harvest value 1 removes 100 * 0.8 * 0.67 = 53.6 ling.
            AddLing(-getLing);


            //push For 主产物
            rs = map.DropItems(def.Harvest.HarvestItems, npc, Key, GetHarvestValue() * addfix, needcarry, needcarry, getLing);
            // m_bGrowUp stays set, so the next GrowPlant ripens again from 0 instead of regrowing.
            HarvestProgress = 0;
            PlantState = g_emPlantState.Growing;

            // A plant destroyed on harvest becomes a stub or is removed in the same call.
            if (def.Plant.WitherDestroy > 0)//收获后枯萎
                CutRemove();

            // Refreshes the staged ling texture for the reset progress, then pushes the texture to
            // the View.
            CheckGrowAndHarvest();
            UpdateTex();

            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this);
            return rs;
        }

        /// <summary>
        /// Keeps the burnt plant on the map in FireDie. In that state OnStep only rolls for
        /// respawn, DoHarvest returns null and DoDrop halves its yield.
        /// </summary>
        public void FireRemove()
        {
            PlantState = g_emPlantState.FireDie;
            SetElement(true, 1f);
            SetMapEffectAura_NoElement(true);
            ChangeBeauty(-10);                      //失去灵华的烧焦植物，降低美值

            View.FireRemove();
        }

        /// <summary>
        /// During loading, or when the plant has grown past 50 and has a harvested texture, it
        /// stays as a HarvestedDie stub with progress reset and obstacles and ling area cleared.
        /// Otherwise it is removed outright. OnStep ignores stubs.
        /// </summary>
        public void CutRemove()
        {
            // Saved stubs have GrowProgress 0, so only the IsLoading test can keep them when
            // OnAfterLoad reapplies this method.
            if (WorldMgr.Instance.IsLoading || (GrowProgress > 50 && !string.IsNullOrEmpty(def.Plant.HarvestedTexPath)))
            {
                PlantState = g_emPlantState.HarvestedDie;
                if (View != null)
                {
                    View.MainSpr.sortingLayerName = "PlantLow";
                    View.ShowGlow(true);
                    View.TrunOffLight();
                }
                WitherReason = g_emPlantWitherReason.None;
                GrowEfficiency = 0;
                GrowProgress = 0;
                HarvestProgress = 0;
                CheckGrowAndHarvest();
                UpdateTex();
                // The stub stops blocking movement, light, missiles and fog.
                RemoveObstacle();
                SetLightObstacle(true);
                SetMissileObstacle(true);
                SetFogObstacle(true);
                SetElement(true, 1f);
                SetMapEffectAura_NoElement(true);
                RemoveLingPlantArea();
            }
            else
            {
                ThingMgr.Instance.RemoveThing(this, false);
            }
        }
        /// <summary>
        /// Forces texture and size because lasttex is empty after load. It replays the stub and
        /// burnt states to restore their visuals and obstacles, then rebinds the ling area; the
        /// as-cast leaves areaLingPlant null when the ID is 0 or not found.
        /// </summary>
        protected override void OnAfterLoad(SL_Thing data)
        {
            UpdateTex(true);
            UpdateSize(true);  
            if (PlantState == g_emPlantState.HarvestedDie)
            {
                CutRemove();
            }
            if (PlantState == g_emPlantState.FireDie)
            {
                FireRemove();
            }
            ShowRoof();
            areaLingPlant = AreaMgr.Instance.FindAreaByID(LingPlantAreaID) as AreaLingPlant;

        }
        /// <summary>
        /// Key is read before any death handling so the flame spawn lands on this plant's cell. A
        /// fire-killed HighPlant that is not already a stub stays as a burnt FireDie plant instead
        /// of going through base death.
        /// </summary>
        protected override void OnDeath(g_emDamageSource source)
        {
            int key = Key;
            if (source == g_emDamageSource.Fire)
            {
                if (def.Plant.Kind == g_emPlantKind.HighPlant && PlantState != g_emPlantState.HarvestedDie)
                {
                    FireRemove(); //死亡后，释放灵气
                }
                else
                {
                    base.OnDeath(source);
                }
                // Runs for every fire death, whichever branch above was taken, when the def names
                // a spawn thing and the chance roll passes.
                if (def.Flammability != null && !string.IsNullOrEmpty(def.Flammability.FlameSpawnThingDef) && World.RandomRate(def.Flammability.FlameSpawnChance))//燃烧产物
                {
                    ItemThing item = ItemRandomMachine.RandomItem(def.Flammability.FlameSpawnThingDef);
                    if (item != null)
                        map.DropItem(item, key);
                }
            }
            else
            {
                base.OnDeath(source);
            }
        }

        /// <summary>
        /// Fires the linked story even when nothing drops. Yield scales with growth rather than
        /// ripeness: GrowProgress 60 gives xs = 0.6.
        /// </summary>
        public List<ItemThing> DoDrop(Npc npc, bool needcarry = true, float addfix = 1)
        {
            if (def.Harvest == null)
                return null;
            if (!string.IsNullOrEmpty(def.Harvest.LinkStory))
            {
                MapStoryMgr.Instance.TriggerStorySelection(def.Harvest.LinkStory, npc, "_InMap");
            }
            // A fresh plant starts at GrowProgress 5, so one that has not grown past 6 yields
            // nothing.
            if (GrowProgress <= 6) //7要比6多，6是灵草生成，7是图纸。
                return null;
            // Complements DoHarvest: with LingV 100, harvest value 0 removes 80, and value 1
            // removes (100 - 67) * 0.8 = 26.4, which together with a harvest's 53.6 also makes 80.
            float getLing = (LingV - LingV * 0.67f * GetHarvestValue()) * 0.8f;
            float xs = GrowProgress / 100f;
            if (GlowPlant && def.Harvest.HighDropItems != null)
                map.DropItems(def.Harvest.HighDropItems, npc, Key, xs * addfix, needcarry, needcarry, getLing);

            if (def.Harvest.DropItems == null)
                return null;

            // The fire halving applies only to normal drops; high drops above were already made at
            // full addfix.
            if (PlantState == g_emPlantState.FireDie)
                addfix *= 0.5f;
            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, this);
            AddLing(-getLing);

            return map.DropItems(def.Harvest.DropItems, npc, Key, xs * addfix, needcarry, needcarry, getLing);
        }

        /// <summary>
        /// Computes the per-dt growth rates from the def on every init, including loads. Fresh
        /// growable plants start at growth 5, resting, in Growing. Non-growable plants start fully
        /// grown and Riped. The lifespan is armed only on a fresh init, because loads restore it
        /// from slot 3.
        /// </summary>
        public override void OnInit(ThingDef def, bool load = false)
        {
            GrowDisable = def.Plant == null || def.GrowAble <= 0;
            if (!GrowDisable)
            {
                if (def.Plant.HarvestDays > 0)
                    m_fHarvestValue = 100 / (def.Plant.HarvestDays * 600);
                if (def.Plant.GrowDays > 0)
                    m_fGrowValue = 100 / (def.Plant.GrowDays * 600);

                if (!load)
                {
                    HarvestProgress = 0;
                    GrowProgress = 5;
                    IsRest = true;
                    PlantState = g_emPlantState.Growing;
                }
            }
            else if (!load)
            {
                m_bGrowUp = true;
                PlantState = g_emPlantState.Riped;
                HarvestProgress = 100;
                GrowProgress = 100;
            }

            if (!load && !GrowDisable && def.Plant.LifespanFraction > 0)
                m_fLifespan = def.Plant.LifespanFraction * 600;
        }

        /// <summary>
        /// Plants that can form room walls trigger a room recheck of their cell when picked up.
        /// </summary>
        protected override void OnPickUp()
        {
            if (def.Plant.CanMakeRoom > 0)
            {
                map.CheckRoom(Key, false);
            }
            if (View != null)
            {
                View.PickUp();
            }
        }

        /// <summary>
        /// Clears the tile (ID -1) when every neighbour cell holds a Mine plant, and otherwise
        /// draws def.TileID. An empty neighbour list makes 0f / 0 NaN, which is not 1, so the tile
        /// is drawn.
        /// </summary>
        public void UpdateMineShadow()
        {
            if (def.TileID == 0)
                return;

            var ls = GridMgr.Inst.GetNeighbor(Key);
            int cnt = 0;
            for (int i = 0; i < ls.Count; ++i)
            {
                int key = ls[i];
                PlantThing thing = map.Things.GetThingAtGrid(key, g_emThingType.Plant) as PlantThing;
                if (thing != null && thing.def.Plant.Kind == g_emPlantKind.Mine)
                    cnt++;
            }
            if (cnt * 1f / ls.Count == 1)
            {
                MapRender.Instance.SetTileData(g_emTileMapType.PlantBuilding, Key, 0, -1, g_emThingDir.Down);

            }
            else
            {
                MapRender.Instance.SetTileData(g_emTileMapType.PlantBuilding, Key, 0, def.TileID, g_emThingDir.Down);
            }
        }

        /// <summary>
        /// Returns 0 for plants without autumn leaf drop. Otherwise Lerp maps the clamped autumn
        /// value from +30 down to -80; 0.5 gives -25, and a negative result counts toward wither
        /// only when WitherAble is set.
        /// </summary>
        private float CheckSessonOffset()
        {
            if (def.Plant.DeciduousLeafInAutumn == 0)
                return 0;
            var witherScale = world.Weather.GetAutumnWitherValue();
            return Mathf.Lerp(30, -80, witherScale);
        }

        /// <summary>
        /// Hide makes OnStep's wither branch return at once. When conditions recover, GrowPlant
        /// sees m_bGrowUp false and sets Growing again, so the plant regrows from its current
        /// GrowProgress.
        /// </summary>
        public void WitherHide()
        {
            PlantState = g_emPlantState.Hide;
            m_bGrowUp = false;
            CommandMgr.Instance.RemoveCommandByThing(this, null);
            UpdateTex();
        }

        /// <summary>
        /// Acts only when the element level changed: SetElement is called with true for the old
        /// level times 0.1 and with false for the new one, for example 0.3 then 0.4 going from
        /// level 3 to 4.
        /// </summary>
        private void UpdateElement(int old)
        {
            if (old == GrowProgresLevel)
                return;
            SetElement(true, old * 0.1f);
            SetElement(false, GrowProgresLevel * 0.1f);
        }

        /// <summary>
        /// One step's environmental readings. Negative ling, fertility, element or season values
        /// and a temperature distance above 3 are the wither triggers.
        /// </summary>
        struct GrowOffset
        {
            public float tempoffset;
            public float lingoffset;
            public float fertilityoffset;
            public float lightoffset;
            public float sessonoffset;
            public float elementoffset;
            public bool linglack;
        }

        GrowOffset CalcGrowOffset()
        {
            GrowOffset g = new GrowOffset();
            g.tempoffset = CheckTemperatureOffset();
            g.lingoffset = CheckLingOffset();
            g.fertilityoffset = CheckFertilityOffset();
            g.lightoffset = CheckLightOffset();
            g.sessonoffset = CheckSessonOffset();
            g.elementoffset = CheckElementPowerOffset();
            // True for a ling plant with no ling left while its cost speed is still positive.
            g.linglack = bLingPlant && LingV == 0 && LzLingCostSpeed > 0;
            return g;
        }


        /// <summary>
        /// Three outcomes: wither, rest, or a growth efficiency. Example on good conditions: temp
        /// 1, fertility 1, ling 40, light 10, element 0.5 and no bonus give 0.67 * 1 * 1.4 * 1.1 *
        /// 2 ≈ 2.06. A bad reading held off by GrowAddP falls back to 0.3 * (1 + GrowAddP).
        /// </summary>
        private void CalcStepInfo(ref GrowOffset g, out bool wither, out bool isRest, out float growEfficiency)
        {
            wither = false;
            isRest = false;
            growEfficiency = 0;
            bool growOffsetInfo0 = (g.tempoffset > 3 || g.lingoffset < 0 || g.fertilityoffset < 0 || g.elementoffset < 0
              || (def.Plant.WitherAble > 0 && g.sessonoffset < 0)
              || g.linglack
              );

            // Any positive GrowAddP suppresses withering whatever the readings.
            wither = (GrowAddP <= 0) && growOffsetInfo0;

            // A nonzero debug value overrides the outcome: positive forces wither, negative
            // forbids it.
            int debugWither = WorldDebugValue.WitherV;
            if (debugWither != 0)
                wither = debugWither > 0;

            if (wither)
                return;

            // Resting is suppressed while a timed growth bonus is still running.
            isRest = (CheckRestTime() && GrowAddKeep <= 0);
            if (wither)
                growEfficiency = 0;
            else if (growOffsetInfo0)//唯一能驱动的，保底3成。
                growEfficiency = 0.3f * (1 + GrowAddP);
            else
                growEfficiency = Mathf.Max((1 - g.tempoffset * 0.33f) * g.fertilityoffset * (1 + g.lingoffset * 0.01f) * (1 + g.lightoffset * 0.01f) * (1 + 2 * g.elementoffset), 0.1f) * (1 + GrowAddP);

            if (growEfficiency < 0)
                growEfficiency = 0;

            // Scales by the current GameEventMgr driver's GrowAddp on top of everything above.
            growEfficiency *= (1 + GameEventMgr.Instance.GetCurDriver().GrowAddp);//天灾补正

            // LingSha 0 multiplies by 0.4, +100 by 0.2 and -100 by 0.6; YunYang then slows growth
            // by its fraction, for example 0.15 keeps 85%.
            if (bLingPlant)
            {
                growEfficiency *= (2 - LingShaValue * 0.01f) * 0.2f;
                growEfficiency *= 1f - GrowSpeedDownByYunYang;
            }

        }
        /// <summary>
        /// Uses the same tests as the wither check in CalcStepInfo, so the flags name what
        /// triggered it. The linglack flag is kept too.
        /// </summary>
        private void UpdateWitherReason(ref GrowOffset g)
        {
            if (g.tempoffset > 3)
                WitherReason |= g_emPlantWitherReason.Temp;
            if (g.lingoffset < 0)
                WitherReason |= g_emPlantWitherReason.Ling;
            if (g.fertilityoffset < 0)
                WitherReason |= g_emPlantWitherReason.Fertility;
            if (g.sessonoffset < 0 && def.Plant.WitherAble > 0)
                WitherReason |= g_emPlantWitherReason.Sesson;
            if (g.elementoffset < 0)
                WitherReason |= g_emPlantWitherReason.Element;
            if (g.linglack)
                WitherReason |= g_emPlantWitherReason.LingLack;
        }

        /// <summary>
        /// Returns 1 when the step ended early (pinned at minimum, hidden or removed) so OnStep
        /// skips further updates, and 0 otherwise. The loss rate grows with how far the worst
        /// reading is off: rate 0.01, temp 5 and worst offset -50 give 0.01 * 55 / 5 = 0.11 per dt,
        /// never less than the ling cost speed / 1000.
        /// </summary>
        private int WitherPlant(ref GrowOffset g, float dt)
        {
            int ret = 1;
            needUpdateTex = false;
            int LastExpect = GrowProgresLevel;
            float delta = m_fGrowValue * (g.tempoffset - Mathf.Min(g.lingoffset, g.fertilityoffset, g.sessonoffset, g.elementoffset)) / 5 * dt;
            delta = Mathf.Max(LzLingCostSpeed / 1000, delta);

            // Harvestable plants lose only ripeness, at twice the rate, and never lose growth;
            // once ripeness is 0 withering does nothing more to them.
            if (m_fHarvestValue > 0)
            {
                if (HarvestProgress > 0)
                {
                    var harvestExpect = GetHarvestValue();
                    HarvestProgress = Mathf.Clamp(HarvestProgress - 2 * delta, 0, 100);
                    // Crossing below HarvestValueMin changes the texture from ripe back to normal,
                    // so a refresh is requested.
                    if (harvestExpect > 0 && GetHarvestValue() == 0)//枯萎导致成熟变不成熟
                    {
                        needUpdateTex = true;
                    }
                }
            }
            else if (GrowProgress > 0)
            {
                m_bGrowUp = false;
                GrowProgress -= delta;
                if (GrowProgress <= 0)
                {
                    GrowProgress = 0;
                    // NoDisappear plants are held just above zero instead of dying.
                    if (def.Plant.NoDisappear > 0)
                    {
                        GrowProgress = 0.01f;
                        CheckGrowAndHarvest();
                        return ret;
                    }
                    // Reaching zero kills only plants past their lifespan, lacking ling, or marked
                    // WitherDestroy; others stay at 0 and keep withering on later steps.
                    if ((m_bGoingDie || g.lingoffset < 0 || def.Plant.WitherDestroy > 0))
                    {
                        // A season wither hides the plant half of the time instead of removing it.
                        if (seasonWither && World.RandomRate(0.5f)) // 冬天不能枯死。,后续要加到数据表里
                            WitherHide();
                        else
                            ThingMgr.Instance.RemoveThing(this, false);
                        CheckGrowAndHarvest();
                        return ret;
                    }
                }
                UpdateElement(LastExpect);
                UpdateSize();
            }
            else
            {
                // Growth was already at or below zero on entry, so the plant is removed.
                ThingMgr.Instance.RemoveThing(this, false);
            }

            ret = 0;

            CheckGrowAndHarvest();
            return ret;
        }
        /// <summary>
        /// Two phases, switched by m_bGrowUp: growth to 100 in Growing, then ripening to 100 in
        /// Riping and Riped. Non-harvestable plants go straight to Riped once grown.
        /// </summary>
        private void GrowPlant(float dt)
        {
            if (m_bGrowUp)
            {
                if (m_fHarvestValue > 0 && HarvestProgress <= 100)
                {
                    PlantState = g_emPlantState.Riping;
                    HarvestProgress = Mathf.Min(100, HarvestProgress + m_fHarvestValue * GrowEfficiency * dt);
                    if (HarvestProgress == 100)
                    {
                        PlantState = g_emPlantState.Riped;
                        // The reproduction timer is armed only when it is zero, so later harvests
                        // keep the running countdown.
                        if (m_fReproduceTime == 0)
                            m_fReproduceTime = def.Plant.GrowDays * 600 * 0.5f;
                    }
                }
                else
                {
                    PlantState = g_emPlantState.Riped;
                }
            }
            else if (GrowProgress <= 100)
            {
                int LastExpect = GrowProgresLevel;
                PlantState = g_emPlantState.Growing;
                GrowProgress = Mathf.Min(100, GrowProgress + m_fGrowValue * GrowEfficiency * dt);
                if (GrowProgress == 100)
                {
                    PlantState = g_emPlantState.Riping;
                    m_bGrowUp = true;
                }
                UpdateElement(LastExpect);
            }
            else
            {
                PlantState = g_emPlantState.Growing;
            }

            CheckGrowAndHarvest();
        }

        /// <summary>
        /// Index priority is ripeness before growth: ripe gives 4, half ripe 3, fully grown 2, half
        /// grown 1, and else 0. The texture changes only when the index changes.
        /// </summary>
        public void CheckGrowAndHarvest()
        {
            UpdateGrowAndHarvestStory(); //故事
            if (IsLingTex)
            {
                int nLingTexIdx = 0;
                if (HarvestProgress >= 100)
                {
                    nLingTexIdx = 4;
                }
                else if (HarvestProgress >= 50)
                {
                    nLingTexIdx = 3;
                }
                else if (GrowProgress >= 100)
                {
                    nLingTexIdx = 2;
                }
                else if (GrowProgress >= 50)
                {
                    nLingTexIdx = 1;
                }
                if (nLingTexIdx != LingTexIdx)
                {
                    LingTexIdx = nLingTexIdx;
                    UpdateTex();
                }
            }
        }
        /// <summary>
        /// Order per step: skip inactive plants, tick timers, run the ling-plant economy, compute
        /// offsets, then wither, rest, heal or grow, and finally reproduction.
        /// </summary>
        protected override void OnStep(float dt)
        {
            if (!AtG || GrowDisable || PlantState == g_emPlantState.HarvestedDie)
                return;
            if (PlantState == g_emPlantState.FireDie)
            {
                // A burnt plant has a 0.001 chance per step, in spring only, of being replaced by
                // a fresh plant of the same def on the same cell; the key is read before removal.
                if (World.RandomRate(0.001f) && world.Weather.GetSeason() == g_emSeason.Spring)
                {
                    int key = Key;
                    ThingMgr.Instance.RemoveThing(this, false);
                    ThingMgr.Instance.AddPlantThing(key, def.Name, map);
                }
                return;
            }

            // When the timed bonus runs out, the bonus value is cleared with it.
            if (GrowAddKeep > 0)
            {
                GrowAddKeep -= dt;
                if (GrowAddKeep <= 0)
                {
                    GrowAddKeep = 0;
                    GrowAddP = 0;
                }
            }
            if (m_fLifespan > 0)
            {
                m_fLifespan -= dt;
                if (m_fLifespan <= 0)
                {
                    m_bGoingDie = true;
                }
            }
            // Runs before the offsets so linglack sees this step's ling cost speed and remaining
            // ling.
            OnStep_LingPlant(dt);
            GrowOffset growOffset = CalcGrowOffset();
            CalcStepInfo(ref growOffset, out bool Wither, out bool isrest, out float growEfficiency);
            if (bLingPlant)
            {
                // The wither message is sent once a spell has lasted over 10 time units; -1 then
                // stops the timer until the plant recovers.
                if (lastWither)
                {
                    if (witherlasttime >= 0)
                        witherlasttime += dt;
                }
                else
                {
                    witherlasttime = 0;
                }
                if (witherlasttime > 10 && Wither)
                {
                    MessageMgr.Instance.AddMessage(54, new List<Thing> { this });
                    witherlasttime = -1;
                }
            }
            // When the wither state flips, the area refresh runs with WitherReason set to Temp or
            // None; it is cleared again right after.
            if (lastWither != Wither && areaLingPlant != null)
            {
                WitherReason = Wither ? g_emPlantWitherReason.Temp : g_emPlantWitherReason.None;
                areaLingPlant.RefreshNpcPrativeModifier();
            }
            WitherReason = g_emPlantWitherReason.None;


            lastWither = Wither;


            // Once per DayCheck period, a healthy ling plant has a 5% story chance.
            if (bLingPlant && DayC.Check(1) && !Wither)
                TriggerLingStory("Story_LingZhi_Chance", rate: 0.05f);

            if (Wither)
            {
                // Hidden plants stay hidden while the bad conditions last.
                if (PlantState == g_emPlantState.Hide)
                    return;
                UpdateWitherReason(ref growOffset);
                // Plants without WitherAble skip this block and still reach the size, texture and
                // reproduction updates below, with no progress change.
                if (def.Plant.WitherAble > 0)
                {
                    PlantState = g_emPlantState.Wither;
                    if (WitherPlant(ref growOffset, dt) == 1)
                    {
                        return;
                    }
                    if (needUpdateTex)
                        UpdateTex();
                    return;
                }
            }
            else
            {
                // Resting keeps progress, efficiency and timers below frozen for this step.
                IsRest = isrest;
                if (isrest)
                    return;
                GrowEfficiency = growEfficiency;
                // Damaged plants below HighPlant kind heal 0.1 HP per dt instead of growing, which
                // relies on the enum order of g_emPlantKind.
                if (def.Plant.Kind < g_emPlantKind.HighPlant && Hp < MaxHp)
                {
                    Hp += 0.1f * dt;
                    if (Hp >= MaxHp)
                        View.FireRest();
                }
                else
                    GrowPlant(dt);
            }
            UpdateSize();
            if (needUpdateTex)
                UpdateTex();

            // Runs only for ripe plants with a reproduce radius, and spring doubles the countdown
            // speed. On expiry the timer re-arms and the roll succeeds about PlantReproduce * 100
            // percent of the time, for example 30% at 0.3.
            if (m_fReproduceTime > 0 && PlantState == g_emPlantState.Riped && def.Plant.ReproduceRadius > 0)
            {
                m_fReproduceTime -= dt * (world.Weather.GetSeason() == g_emSeason.Spring ? 2 : 1);
                if (m_fReproduceTime <= 0)
                {
                    m_fReproduceTime = def.Plant.GrowDays * 600 * 0.5f;
                    if (World.RandomRange(0, 100) < (map.Biomedef.PlantReproduce * 100))
                        DoReproduce();
                }
            }
        }



        /// <summary>
        /// The local def below is a TerrainDef shadowing the plant's field, so plant settings are
        /// read through this.def.
        /// </summary>
        private void DoReproduce()
        {
            var situation = map.Terrain.RandomTerrain(Key, null, false, 1, this.def.Plant.ReproduceRadius);
            if (!GridMgr.Inst.KeyVaild(situation))
                return;
            TerrainDef def = map.Terrain.GetTerrain(situation);
            if (def == null) return;
            if (!def.CheckVaild(this.def.Plant.SowPlaceKind) || def.Fertility <= 0 || !def.TagData.CheckTagString(this.def.Plant.SowPlaceTag))
            {
                return;
            }
            PlantThing thingAtGrid = map.Things.GetThingAtGrid(situation, g_emThingType.Plant) as PlantThing;
            // A dead or hidden plant on the target cell is replaced, while a living visible one
            // blocks the spread.
            if (thingAtGrid != null)
            {
                if (!(thingAtGrid.IsAlive && !thingAtGrid.IsHide))
                    ThingMgr.Instance.RemoveThing(thingAtGrid, false);//新策略：取代现有的.
                else
                    return;//放不了
            }

            ThingMgr.Instance.AddPlantThing(situation, this.def.Name, map);
        }

        /// <summary>
        /// Below LingMin the result is -50, a wither trigger. Otherwise it maps into 0..80, for
        /// example LingMin 10, LingMax 50 and ling 30 give 40; Lerp clamps values above LingMax to
        /// 80.
        /// </summary>
        private float CheckLingOffset()
        {
            float ling = map.GetLing(Key);
            if (ling < def.Plant.LingMin)
                return -50;

            return Mathf.Lerp(0, 80, (ling - def.Plant.LingMin) / (def.Plant.LingMax - def.Plant.LingMin));
        }

        /// <summary>
        /// The raw fertility is returned and multiplies efficiency directly. -50 marks fertility
        /// too low and -300 unsuitable terrain.
        /// </summary>
        private float CheckFertilityOffset()
        {
            float fertility = map.GetFertility(Key);
            if (fertility < def.Plant.FertilityMin)
                return -50;
            if (!map.Terrain.GetTerrain(Key).CheckVaild(def.Plant.SowPlaceKind))
                return -300;
            return fertility;
        }

        /// <summary>
        /// Distance outside the comfortable range, 0 inside it; TempMin 10 at temperature 5 gives
        /// 5, and anything above 3 triggers wither.
        /// </summary>
        private float CheckTemperatureOffset()
        {
            float temp = map.GetTemperature(Key);
            if (temp < def.Plant.TempMin)
            {
                return def.Plant.TempMin - temp;
            }

            if (temp > def.Plant.TempMax)
            {
                return temp - def.Plant.TempMax;
            }
            return 0;
        }

        /// <summary>
        /// Light bonus in 0..20; Lerp clamps light outside GrowGlowMin..GrowGlowMax to the ends.
        /// </summary>
        private float CheckLightOffset()
        {
            float light = map.GetLight(Key);
            return Mathf.Lerp(0, 20, (light - def.Plant.GrowGlowMin) / (def.Plant.GrowGlowMax - def.Plant.GrowGlowMin));
        }
        /// <summary>
        /// Any element outside its Min..Max range returns -50 at once. Otherwise each need adds its
        /// fractional position, 1 when Min equals Max, and the sum is averaged: needs at 1 and 0.5
        /// give 0.75.
        /// </summary>
        private float CheckElementPowerOffset()
        {
            float v = 0;
            var range = def.Plant.ElementRange;
            if (range == null) return v;
            for (int i = range.Count - 1; i >= 0; --i)
            {
                ElementNeed need = range[i];
                var tcCnt = map.GetElementPower(Key, need.ElementKind);
                if (tcCnt < need.Min || tcCnt > need.Max)
                    return -50;
                if (need.Max == need.Min)
                    v += 1;
                else
                    v += (tcCnt - need.Min) / (need.Max - need.Min);
            }
            v /= range.Count;
            return v;
        }

        /// <summary>
        /// Either bound set to 0 is ignored. With RestBegin 20 and RestEnd 6, hours from 20 up and
        /// from 6 down are rest time.
        /// </summary>
        private bool CheckRestTime()
        {
            if (def.Plant.RestBegin > 0 && world.DayHour >= def.Plant.RestBegin)
            {
                return true;
            }
            if (def.Plant.RestEnd > 0 && world.DayHour <= def.Plant.RestEnd)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region View

        /// <summary>
        /// Does nothing without a View. Hide clears the sprite and the cache; every other state
        /// picks a path and falls back to def.TexPath. The unchanged-texture shortcut is skipped
        /// when must is true.
        /// </summary>
        public void UpdateTex(bool must = false)
        {
            if (View == null)
                return;
            needUpdateTex = false;
            if (PlantState == g_emPlantState.Hide)
            {
                View.ChangeMainSpr(null);
                lasttex = null;
                return;
            }
            string tex = null;
            switch (PlantState)
            {
                case g_emPlantState.Riped:
                    if (IsLingTex)
                    {
                        tex = GetLingTex();
                    }
                    else if (GetHarvestValue() > 0)
                    {
                        tex = def.Plant.RipedTexPath;
                    }
                    else
                    {
                        tex = def.TexPath;
                    }
                    break;
                case g_emPlantState.HarvestedDie:
                    tex = def.Plant.HarvestedTexPath;
                    break;
                case g_emPlantState.Wither:
                    if (GetHarvestValue() > 0)
                    {
                        tex = def.Plant.RipedTexPath;
                    }
                    break;
                default:
                    if (IsLingTex)
                        tex = GetLingTex();
                    break;
            }
            if (string.IsNullOrEmpty(tex))
                tex = def.TexPath;
            if (!must && tex == lasttex)
                return;
            View.ChangeMainSpr(tex);
            lasttex = tex;
        }

        private string GetNormalTex()
        {
            string tex = null;
            switch (PlantState)
            {
                case g_emPlantState.Riped:
                    if (GetHarvestValue() > 0)
                    {
                        tex = def.Plant.RipedTexPath;
                    }
                    break;
                case g_emPlantState.HarvestedDie:
                    tex = def.Plant.HarvestedTexPath;
                    break;
                case g_emPlantState.Wither:
                    if (GetHarvestValue() > 0)
                    {
                        tex = def.Plant.RipedTexPath;
                    }
                    break;
            }
            return tex;
        }

        /// <summary>
        /// Index 0 returns null, so UpdateTex falls back to def.TexPath.
        /// </summary>
        private string GetLingTex()
        {
            //将枚举改为数字，主要是防止默认为0的问题。
            string tex = null;
            switch (LingTexIdx)
            {
                case 1:
                    tex = def.Plant.TexLing.GrowTex1;
                    break;
                case 2:
                    tex = def.Plant.TexLing.HarvestTex0;
                    break;
                case 3:
                    tex = def.Plant.TexLing.HarvestTex1;
                    break;
                case 4:
                    tex = def.Plant.TexLing.HarvestTex2;
                    break;
                default: //idx为0
                    break;
            }
            return tex;
        }

        /// <summary>
        /// With ling textures the scale follows growth only for indexes 0 and 1 and is 1
        /// afterwards. Otherwise a grown, non-withering plant keeps its scale unless must is set.
        /// Example: size 0.5..1 at growth 50 gives 0.75.
        /// </summary>
        public void UpdateSize(bool must = false)
        {
            if (View == null)
                return;
            if (IsLingTex)
            {
                if (LingTexIdx <= 1)
                {
                    View.SetScale(Mathf.Lerp(def.Plant.VisualSizeMin, def.Plant.VisualSizeMax, GrowProgress / 100f));
                }
                else
                {
                    View.SetScale(1);
                }
                if (def.CastShadow > 0)
                    CastOrCleanShadow();
            }
            else
            {
                if (m_bGrowUp && PlantState != g_emPlantState.Wither && !must)
                    return;
                View.SetScale(Mathf.Lerp(def.Plant.VisualSizeMin, def.Plant.VisualSizeMax, GrowProgress / 100f));
                if (def.CastShadow > 0)
                    CastOrCleanShadow();
            }
        }

        /// <summary>
        /// Tile-based plants write tile data and colour and also get a View. Texture-based plants
        /// get a View with colour, sorting layer and hide flags set only here, followed by size,
        /// texture and position. Either branch builds the View only when none exists.
        /// </summary>
        public override void OnDraw(bool frist)
        {
            if (Key > 0)
            {
                if (def.TileID != 0)
                {
                    MapRender.Instance.SetTileData(g_emTileMapType.PlantBuilding, Key, LastRenderKey, def.TileID, g_emThingDir.Down);
                    if (def.Plant.Kind == g_emPlantKind.Mine)
                    {
                        MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingTop, Key, LastRenderKey, def.TileID, g_emThingDir.Down);

                        MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingEdge, Key, LastRenderKey, 550 - 589, g_emThingDir.Down);

                    }
                    if (def.Color != Color.white)
                    {
                        MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuilding, Key, LastRenderKey, def.Color);
                        if (def.Plant.Kind == g_emPlantKind.Mine)
                            MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Key, LastRenderKey, def.Color);
                    }


                    if (View == null)
                    {
                        var modelPath = "Plant/PlantTemplate";
                        var obj = ResourceLoader.Inst.NewGameObject(modelPath);
                        obj.transform.SetParent(MapRender.Instance.ThingRoot.transform);
                        View = obj.GetComponent<PlantView>();

                        View.Init(this);
                    }
                }

                if (!string.IsNullOrEmpty(def.TexPath))
                {
                    if (View == null)
                    {
                        var modelPath = "Plant/PlantTemplate";
                        var obj = ResourceLoader.Inst.NewGameObject(modelPath);
                        obj.transform.SetParent(MapRender.Instance.ThingRoot.transform);
                        View = obj.GetComponent<PlantView>();

                        View.Init(this);

                        obj.hideFlags = HideFlags.DontSave;

                        if (def.Color != Color.white)
                        {
                            View.ChangeMainSprColor(def.Color);
                        }
                        if (def.Plant.Kind == g_emPlantKind.HighPlant)
                            View.MainSpr.sortingLayerName = "PlantHigh";
                        if (def.Plant.Kind == g_emPlantKind.LowPlant)
                            View.MainSpr.sortingLayerName = "PlantLow";
                    }

                    UpdateSize();
                    UpdateTex();
                    View.SetPostion(Pos);

                    View.ShowGlow(false);
                }


            }
        }

        /// <summary>
        /// Entering or leaving a room forces a texture refresh past the lasttex cache.
        /// </summary>
        protected override void OnEnterRoom(AreaRoom room)
        {
            UpdateTex(true);
        }

        protected override void OnLeaveRoom()
        {
            UpdateTex(true);
        }
        /// <summary>
        /// Clears the tiles written in OnDraw and destroys the View, so the next OnDraw rebuilds
        /// it.
        /// </summary>
        public override void OnClearDraw()
        {
            if (Key > 0)
            {
                if (def.TileID != 0)
                {
                    MapRender.Instance.SetTileData(g_emTileMapType.PlantBuilding, Key, LastRenderKey, 0, g_emThingDir.Down);
                    MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuilding, Key, 0, Color.white);
                    if (def.Plant.Kind == g_emPlantKind.Mine)
                    {
                        MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingTop, Key, LastRenderKey, 0, g_emThingDir.Down);
                        MapRender.Instance.SetTileData(g_emTileMapType.PlantBuildingEdge, Key, LastRenderKey, 0, g_emThingDir.Down);
                        MapRender.Instance.SetTileColor(g_emTileMapType.PlantBuildingTop, Key, 0, Color.white);
                    }
                }
                if (View != null)
                {
                    ResourceLoader.Destroy(View.gameObject);
                    View = null;
                }

            }
        }

        #endregion

        /// <summary>
        /// On a plant-area space cell that already holds something, this plant removes itself;
        /// otherwise it is put into the space.
        /// </summary>
        protected override void OnPutToGround()
        {
            if (SpaceThing == null)
            {
                SpaceThing space = map.Things.GetThingAtGrid(Key, g_emThingType.Space) as SpaceThing;
                if (space != null && space.ParentArea.def.IsPlant > 0)
                {
                    if (space.CurThing != null)
                    {
                        ThingMgr.Instance.RemoveThing(this, false);
                        return;
                    }
                    space.PutInThing(this);
                }
            }
        }

        /// <summary>
        /// With clean set, the previously recorded obstacle cells are used so removal reaches the
        /// cells that were shadowed. Plants without obstacle cells shadow only their own key,
        /// scaled by growth like UpdateSize.
        /// </summary>
        public override void CastOrCleanShadow(bool clean = false)
        {
            var ls = GetObstacle();
            if (clean)
                ls = m_lisLastObstacle;
            var sz = def.ShadowSize * (Mathf.Lerp(def.Plant.VisualSizeMin, def.Plant.VisualSizeMax, GrowProgress / 100f));

            if (ls == null || ls.Count == 0)
            {
                if (!clean)
                    MapRender.Instance.Shadow.AddGridShadow(Key, ID, sz.x, sz.y);
                else
                    MapRender.Instance.Shadow.RemoveGridShadow(Key, ID);
            }
            else
            {
                for (int i = 0; i < ls.Count; ++i)
                {
                    if (!clean)
                        MapRender.Instance.Shadow.AddGridShadow(ls[i], ID, sz.x, sz.y);
                    else
                        MapRender.Instance.Shadow.RemoveGridShadow(ls[i], ID);
                }
            }
        }

        public override string GetDebugLog()
        {
            return base.GetDebugLog() +
                string.Format("\nState:{0} Rest:{4} HarvestProgress:{1} GrowProgress:{2} GrowFx:{3}", PlantState, HarvestProgress, GrowProgress, GrowEfficiency, IsRest);
        }

        /// <summary>
        /// The counter starts at the interval value and is reset to 0 after each cache refresh in
        /// OnStep_LingPlant.
        /// </summary>
        private const float update_cache_interval = 60f;
        float update_cache_t = update_cache_interval;
        private PlantLuaHelper _LuaHelper;

        /// <summary>
        /// Created on first use and handed to Lua with every story this plant triggers.
        /// </summary>
        public PlantLuaHelper LuaHelper
        {
            get
            {
                if (_LuaHelper == null)
                {
                    _LuaHelper = new PlantLuaHelper(this);
                }
                return _LuaHelper;
            }
        }

        #region LingPlant

        public float LingPlantAddvSpeed;
        public float WeatherSpeed { get; private set; }
        public float AreaElemPowerAverage { get; private set; }
        public float JiaoGanIncreaseSpeed { get; private set; }
        public float LzLingCostSpeed { get; private set; }

        /// <summary>
        /// A ling plant without an area logs and skips the whole step. The cached speeds refresh on
        /// the interval, the remaining work runs every step. Example cost: BaseLingCost 0.01 at
        /// growth 100, ripeness 0 and LingSha 0 gives 0.01 * 201 * 1.75 ≈ 3.52 per dt.
        /// </summary>
        private void OnStep_LingPlant(float dt)
        {
            if (!bLingPlant)
            {
                return;
            }
            AreaLingPlant area = areaLingPlant;
            if (area == null)
            {
                Debug.LogError("Plant:" + GetName());
                return;
            }
            if (KTV.KMiscUtil.NeedUpdate(update_cache_interval, dt, ref update_cache_t))
            {
                float time = world.TolSecond;
                // An expired YunYang is ended here, so it can overrun its stop time by up to one
                // cache interval.
                if (InYunYang && time > YunYangLingShaSpeedStopTime)
                {
                    InYunYang = false;
                    GrowSpeedDownByYunYang = 0;
                    YunYangLingShaSpeed = 0;
                    TriggerLingStory("Story_LingZhi_YunYangEnd", rate: 1f);
                }
                WeatherSpeed = GetLingShaWeatherIncreaseSpeed() * 0.0005f;
                AreaElemPowerAverage = area.GetAreaElementPowerAverage() * 0.001f;
                LzLingCostSpeed = def.Plant.BaseLingCost * (1 + 2 * GrowProgress + 4 * HarvestProgress) * (1.75f - 0.01f * LingShaValue);
                update_cache_t = 0;
            }



            LingPlantAddvSpeed = 0;
            JiaoGanIncreaseSpeed = area.JiaoGanNpcLingShaIncreaseSpeed;

            LingPlantAddvSpeed += def.Plant.LingShaSpeed;
            LingPlantAddvSpeed += YunYangLingShaSpeed;
            LingPlantAddvSpeed += WeatherSpeed;
            LingPlantAddvSpeed += world.Weather.GetSeasonLingShaIncreaseSpeed(ElementKind, world.YearDayCount);
            LingPlantAddvSpeed += AreaElemPowerAverage;
            LingPlantAddvSpeed += JiaoGanIncreaseSpeed;
            LingPlantAddvSpeed *= def.Plant.LingShaSpeedCoefficient;
            // A plant that withered on the previous step gains no LingSha but still pays its ling
            // cost.
            if (lastWither)
            {
                LingPlantAddvSpeed = 0;
            }
            AddLingSha(LingPlantAddvSpeed * dt);
            AddLing(-LzLingCostSpeed * dt);
        }

        /// <summary>
        /// At LingSha exactly 0 values pass unchanged. Fertility at +50 scales by 1.5, while at -50
        /// it scales by -2 and flips sign. Temperature scales from 1.5 toward 0.5 as LingSha rises
        /// to 100.
        /// </summary>
        public override float GetEffectSourceValue(g_emMapEffectKind kind, float value)// 气候  
        {
            if (bLingPlant && LingShaValue != 0)
            {
                switch (kind)
                {
                    case g_emMapEffectKind.Fertility://肥力
                        if (LingShaValue > 0)
                            value *= (1 + LingShaValue * 0.01f);
                        else
                            value *= (-1 + LingShaValue * 0.02f);
                        break;
                    case g_emMapEffectKind.Tempture://温度
                        value *= (1.5f - LingShaValue * 0.01f);
                        break;
                    case g_emMapEffectKind.LingAddion:
                        if (LingShaValue > 0)
                            value *= (1 + LingShaValue * 0.02f);
                        else
                            value *= (-1 + LingShaValue * 0.03f);
                        break;
                }
            }
            return value;
        }
        //同一个格子，还是要刷新的
        public void ResetMapEffectAura_LingSha()
        {
            // The three aura kinds scaled in GetEffectSourceValue; AddLingSha resets them when
            // LingSha changes sign.
            g_emMapEffectKind[] keys = new g_emMapEffectKind[] { g_emMapEffectKind.Fertility, g_emMapEffectKind.Tempture, g_emMapEffectKind.LingAddion };
            ResetMapEffectAura(keys);
        }

        /// <summary>
        /// Returns 0 when either side has no element: 2 for Born, 1 for Same, -1 for no relation
        /// and -2 for Contrary.
        /// </summary>
        public float GetElemCoe(g_emElementKind otherKind)
        {
            if (ElementKind == g_emElementKind.None || otherKind == g_emElementKind.None)
            {
                return 0;
            }
            var kind = GameDefine.CheckElementRelation(ElementKind, otherKind);

            switch (kind)
            {
                case g_emElementRelation.Born: return 2;
                case g_emElementRelation.Contrary: return -2;
                case g_emElementRelation.Same: return 1;
                case g_emElementRelation.None: return -1;
                default: return 0;
            }
        }
        /// <summary>
        /// Both stories are flagged, so each fires at most once per plant even though this runs on
        /// every progress check.
        /// </summary>
        private void UpdateGrowAndHarvestStory()
        {
            if (GrowProgress >= 100)
            {
                TriggerLingStory("Story_LingZhi_Grow", setFlag: true);
            }
            if (HarvestProgress >= 100)
            {
                TriggerLingStory("Story_LingZhi_Ripe", setFlag: true);
            }
        }

        /// <summary>
        /// The rate roll happens before the flag check. Only setFlag stories are recorded, so
        /// unflagged ones can fire repeatedly, and the flag is added before the selection is
        /// triggered.
        /// </summary>
        private void TriggerLingStory(string story, bool setFlag = false, float rate = 1f)
        {
            if (!bLingPlant)
            {
                return;
            }
            if (!World.RandomRate(rate))
            {
                return;
            }
            if (StoryFlag != null && StoryFlag.Contains(story))
            {
                return;
            }
            if (setFlag)
            {
                if (StoryFlag == null)
                {
                    StoryFlag = new List<string>();
                }
                StoryFlag.Add(story);
            }
            MapStoryMgr.Instance.TriggerStorySelection(story, null, null, null, null, LuaHelper, GetLingPlantStoryExtxt());
        }


        /// <summary>
        /// HENAME is null when no YunYang target has been recorded.
        /// </summary>
        public Dictionary<string, string> GetLingPlantStoryExtxt()
        {
            return new Dictionary<string, string>
            {
                ["[NAME]"] = GetName(),
                ["[HENAME]"] = YunYangTargetInfo == null ? null : YunYangTargetInfo.Name,
            };
        }
        /// <summary>
        /// Sums each element's map bonus weighted by its relation to this plant, so opposed
        /// elements subtract.
        /// </summary>
        public float GetLingShaWeatherIncreaseSpeed()
        {
            float velocity = 0;
            //~类是减益，+类事增益
            velocity += map.GetMapProperty(g_emMapProperty.JinAddP) * GetElemCoe(g_emElementKind.Jin);
            velocity += map.GetMapProperty(g_emMapProperty.MuAddP) * GetElemCoe(g_emElementKind.Mu);
            velocity += map.GetMapProperty(g_emMapProperty.ShuiAddP) * GetElemCoe(g_emElementKind.Shui);
            velocity += map.GetMapProperty(g_emMapProperty.HuoAddP) * GetElemCoe(g_emElementKind.Huo);
            velocity += map.GetMapProperty(g_emMapProperty.TuAddP) * GetElemCoe(g_emElementKind.Tu);
            return velocity;
        }

        /// <summary>
        /// Clamps to -100..100. Auras are reset only when the value crosses between negative and
        /// non-negative, and the achievement unlock repeats on every call that leaves the value at
        /// an end.
        /// </summary>
        public void AddLingSha(float delta)
        {
            bool changeMapEffect = LingShaValue >= 0;
            LingShaValue += delta;
            LingShaValue = Mathf.Clamp(LingShaValue, -100, 100);
            bool newChangeMapEffect = LingShaValue >= 0;
            if (changeMapEffect != newChangeMapEffect)
            {
                ResetMapEffectAura_LingSha();
            }
            if (LingShaValue == 100 || LingShaValue == -100)
            {
                TriggerLingStory("Story_LingZhi_LingSha", setFlag: true);

                GameWatch.Instance.Achievement.UnLockAchievement(2047);
            }
        }

        /// <summary>
        /// Items must have free count and lie outside any bag, NPCs must not be alive, and every
        /// other thing type is refused.
        /// </summary>
        public bool CanYunYang(Thing thing)
        {
            if (thing == null)
            {
                return false;
            }
            switch (thing.ThingType)
            {
                case g_emThingType.Item:
                    {
                        ItemThing item = thing as ItemThing;
                        if (item.FreeCount <= 0)
                        {
                            return false;
                        }
                        if (item.InWhoseBag > 0)
                        {
                            return false;
                        }
                        break;
                    }
                case g_emThingType.Npc:
                    {
                        Npc npc = thing as Npc;
                        if (npc.IsAlive)
                        {
                            return false;
                        }
                        break;
                    }
                default:
                    return false;

            }
            return true;
        }
        /// <summary>
        /// Blocks feeding during YunYang and until YunYangInterval has passed since the last stop
        /// time: a stop at 1000 with interval 600 reopens it at 1600.
        /// </summary>
        public bool CanYunYang()
        {
            if (!bLingPlant)
            {
                return false;
            }
            float time = world.TolSecond;
            if (InYunYang)
            {
                return false;
            }

            if (YunYangLingShaSpeedStopTime > 0 && time < YunYangLingShaSpeedStopTime + def.Plant.YunYangInterval)
                return false;
            return true;    
        }

        /// <summary>
        /// plus comes from a disciple's stage or an item's Rate and is at least 1. Speed uses
        /// integer division: plus 3 gives 5 + 9 / 5 = 6, so a Born element gives 2 * 6 * 0.0001 =
        /// 0.0012. A non-disciple NPC keeps element None and so gives speed 0.
        /// </summary>
        public void LingPlantYunYang(Thing thing)
        {
            if (thing == null) return;
            int plus = 0;
            g_emElementKind kind = g_emElementKind.None;
            switch (thing.ThingType)
            {
                case g_emThingType.Npc:
                    Npc npc = thing as Npc;
                    if (npc.IsDisciple)
                    {
                        kind = npc.PropertyMgr.Practice.Gong.ElementKind;
                        plus = npc.PropertyMgr.Practice.LogicStage;
                    }
                    else
                    {
                        plus = 0;
                    }
                    if (npc.IsCorpse && npc.IsPlayerThing)
                        world.AddMood2AllPlayerNpc("NotBury", thing.GetName());
                    // Feeding a player-side smart-race NPC has a 90% chance of a bad mood for all
                    // player NPCs; any other NPC gives a good mood instead.
                    if (npc.IsPlayerThing && npc.IsSmartRace)
                    {
                        if (World.RandomRate(0.9f))
                            world.AddMood2AllPlayerNpc("TerribleThing6", null);
                    }
                    else
                        world.AddMood2AllPlayerNpc("NiceThing2", thing.GetName());

                    break;
                case g_emThingType.Item:
                    kind = thing.ElementKind;
                    plus = thing.Rate;
                    break;
                default:
                    break;
            }
            plus = Mathf.Max(1, plus);

            InYunYang = true;
            YunYangLingShaSpeed = GetElemCoe(kind) * (5 + plus * plus / 5) * 0.0001f;


            if (YunYangTargetInfo == null)
                YunYangTargetInfo = new PlantYunYangTargetInfo();
            YunYangTargetInfo.Name = thing.GetName();
            YunYangTargetInfo.DefName = thing.def.Name;
            YunYangTargetInfo.ElementKind = (int)kind;
            YunYangTargetInfo.Rate = plus;
            // Ling recorded for a single unit, since only one unit is consumed below.
            YunYangTargetInfo.LingV = thing.LingV / thing.Count;
            if (thing.def.Item != null && thing.def.Item.Elixir != null)
            {
                YunYangTargetInfo.LingV += thing.def.Item.Elixir.Ling;
            }
            float time = World.Instance.TolSecond;

            try
            {
                // Duration comes from the Lua function; if the lookup or call throws, the fallback
                // is (3 + plus / 2) * 600, for example 2400 for plus 3.
                LuaFunction getDuration = LuaMgr.Instance.Env.Global.GetInPath<LuaFunction>("GameUlt.GetYunYangDuration");
                var a = getDuration.Call(thing.def.Name, plus);
                YunYangLingShaSpeedStopTime = time + Convert.ToSingle(a[0]);
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.ToString());
                YunYangLingShaSpeedStopTime = time + (3 + plus / 2) * 600;
            }



            // Slows growth by 5% per plus, for example 15% at plus 3, until the YunYang ends.
            GrowSpeedDownByYunYang = 0.05f * plus;

            //飞灵气特效
            switch (thing.ElementKind)
            {
                case g_emElementKind.Jin:
                case g_emElementKind.Mu:
                case g_emElementKind.Huo:
                case g_emElementKind.Shui:
                case g_emElementKind.Tu:
                    // The line takes this plant's element colour whenever the fed thing has one of
                    // the five elements.
                    FlyLineRender.Fly(thing.Pos, Pos, 0.2f, GameDefine.GetElementColor(ElementKind), null, null, null, "Effect/System/FlyLine");
                    break;
                default:
                    FlyLineRender.Fly(thing.Pos, Pos, 0.2f, null, null, null, "Effect/System/FlyLine");
                    break;
            }

            thing.SubCount(1);

            TriggerLingStory("Story_LingZhi_YunYangBegin", rate: 0.05f);
        }

        /// <summary>
        /// Does nothing if already a ling plant. It builds the area, links plant and area both
        /// ways, fills the radius LingZhiR, grants 1000 ling and registers the plant;
        /// LingPlantAreaID lets OnAfterLoad relink after a save.
        /// </summary>
        public void ChangeToLingPlant()
        {
            if (bLingPlant)
            {
                return;
            }
            bLingPlant = true;
            GameWatch.Instance.Achievement.UnLockAchievement(2045);
            ClearRoomAtObstacle();
            areaLingPlant = AreaMgr.Instance.CreateArea("LingPlant", Key, map) as AreaLingPlant;
            LingPlantAreaID = areaLingPlant.ID;
            areaLingPlant.plant = this;
            areaLingPlant.PlantID = ID;
            DayC = new DayCheck();
            GridMgr.Inst.DoAroundKey(Key, def.Plant.LingZhiR, delegate (int i, int nodeKey)
            {
                areaLingPlant.AddGrid(nodeKey);
                return true;
            });
            AddLing(1000);
            ThingMgr.Instance.RecordLingPlant(this);

        }
        /// <summary>
        /// Net ling gain shown for the plant, minus its own running cost.
        /// </summary>
        public override float GetAddLingSpeed()
        {
            return base.GetAddLingSpeed() - LzLingCostSpeed;
        }
        public override string GetNameSuffix()
        {
            if (InYunYang && LingPlantAreaID > 0)
            {
                // Remaining YunYang time divided by 600, floored and never below 0.
                return string.Format(TFMgr.Get("蕴养中，剩余:{0}天"), Mathf.Max(0, Mathf.FloorToInt((YunYangLingShaSpeedStopTime - world.TolSecond) / 600)));
            }
            return base.GetNameSuffix();
        }

        /// <summary>
        /// Marks the obstacle cells, or only the plant's own cell, as the range, plus any workspace
        /// cells; deselecting clears the whole overlay layer.
        /// </summary>
        public override void OnSelected(bool select = true)
        {
            if (select)
            {
                Color cLingPlantArea = new Color(0, 1, 0, 0.5f);
                Color cLzArea = Color.yellow;
                Color cWorkSpace = new Color(1, 1, 1, 0.5f);
                MapRender.Instance.CleanTileData(g_emTileMapType.BuildingShow);
                List<int> sites = GetObstacle();
                if (sites != null && sites.Count > 0)
                {
                    foreach (int key in sites)
                    {
                        MapRender.Instance.SetTileData(g_emTileMapType.BuildingShow, key, 0, 2, g_emThingDir.Down, cLingPlantArea);  //灵草范围
                    }
                }
                else
                {
                    MapRender.Instance.SetTileData(g_emTileMapType.BuildingShow, Key, 0, 2, g_emThingDir.Down, cLingPlantArea);  //灵草范围
                }

                if (ColliderData != null)
                {
                    foreach (Vector2 offset in ColliderData.Workspaces)
                    {
                        int key = ColliderData.GetKey(Key, offset);
                        MapRender.Instance.SetTileData(g_emTileMapType.BuildingShow, key, 0, 3, g_emThingDir.Down, cWorkSpace);  //需求区
                    }
                }
            }
            else
            {
                MapRender.Instance.CleanTileData(g_emTileMapType.BuildingShow);
            }
            IsSelected = select;


        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveLingPlantArea();
            ThingMgr.Instance.RemoveLingPlant(this);
        }

        /// <summary>
        /// Zeroing the ID makes later calls such as CutRemove followed by OnDestroy do nothing;
        /// bLingPlant stays true.
        /// </summary>
        private void RemoveLingPlantArea()
        {
            if (!bLingPlant) return;
            if (LingPlantAreaID == 0) return;
            AreaLingPlant la = AreaMgr.Instance.FindAreaByID(LingPlantAreaID) as AreaLingPlant;
            if (la != null)
                la.RemoveAllGrid();
            LingPlantAreaID = 0;
        }

        #endregion
    }
}
