/*
 * Runs the breeding loop for player-camp animals. On each interval step it scans a bounded slice
 * of the NPC list, lets each eligible animal drop timed products and queues birth jobs for
 * pregnancies that are due. GiveBirth takes a mother whose pregnancy has ended and either spawns
 * live young through DoBirthNewAnimal or drops a gestating egg item through DoBirthNewAnimalEgg.
 * RandScaleTime randomizes product and pregnancy durations around the race's base times. Init must
 * run first because it creates that random source and sets Instance. CheckEggBirthCondition is a
 * standalone test of a map cell's temperature, light, ling and element power against an egg's
 * limits.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;


namespace XiaWorld
{
    [XLua.LuaCallCSharp(XLua.GenFlag.No)]

    public class BreedingMgr : IManagerModule_LoopInterval
    {

        /// <summary>
        /// Random source built in Init from Mathf.Sin over 0 to 3.1415926. RandScaleTime reads it
        /// for every duration roll.
        /// </summary>
        RandTranslator sinRander;
        public static BreedingMgr Instance = null;
        public override float LoopInterval
        {
            get
            {
                return 50f;
            }
        }

        public BreedingMgr()
        {
        }
        public override void Destroy()
        {

        }
        public override void Init()
        {
            sinRander = new RandTranslator(Mathf.Sin, 0, 3.1415926f);
            Instance = this;
        }
        //动物培育核心算法，判断1.生产  2.怀孕/生蛋  
        int lastindex = 0;
        /// <summary>
        /// Cap on qualifying animals handled per step. NPCs rejected by the filters do not count
        /// toward it.
        /// </summary>
        const int max_runnpc_in_step = 50;

        public override void OnStep(float dt)
        {
            var npcs = ThingMgr.Instance.NpcList;
            int NpcCount = npcs.Count;
            int isRunned = 0;
            List<Npc> birthlist = null;


            // The list can shrink between steps, so a stale start index is reset to 0 before the
            // wrapping walk.
            if (this.lastindex >= NpcCount)
            {
                this.lastindex = 0;
            }

            for (int i = 0; i < NpcCount; i++)
            {
                // Walks the list once, starting at lastindex and wrapping. Example with 120 NPCs
                // that all qualify: one step handles 0..49 and stores 50, the next handles 50..99
                // and stores 100, and the third handles 100..119 then 0..29 and stores
                // (49+100+1)%120 = 30.
                var npc = npcs[(i + this.lastindex) % NpcCount];

                if (!npc.IsValid) continue;
                if (!npc.AtG) continue;
                if (npc.Camp != Fight.g_emFightCamp.Player) continue;
                if (npc.Race.RaceType != g_emNpcRaceType.Animal) continue;
                if (npc.BrAnimalData == null) continue;

                TryProduct(npc);

                // Births are only gathered here and started after the scan, so no job is begun
                // inside the loop.
                if (CheckBirth(npc))
                {
                    if (birthlist == null)
                    {
                        birthlist = new List<Npc>();
                    }
                    birthlist.Add(npc);
                }
                isRunned += 1;

                if (isRunned >= max_runnpc_in_step)
                {
                    // The next step resumes at the NPC after the last one handled. If the cap is
                    // never reached, lastindex keeps its old value.
                    this.lastindex = (i + this.lastindex + 1) % NpcCount;
                    break;
                }
            }
            if (birthlist != null)
            {
                NpcCount = birthlist.Count;
                for (int i = 0; i < NpcCount; i++)
                {
                    StartGiveBirthJob(birthlist[i]);
                }
            }
        }
        private float RandScaleTime(float dur)
        {
            // Multiplies dur by (r - 0.5) * 0.6 + 1, where r comes from sinRander. If r lies in
            // 0..1 the factor spans 0.7 to 1.3; for example r = 0.75 gives 1.15, so a 1000-second
            // base becomes 1150.
            return ((sinRander.Rand() - 0.5f) * 0.6f + 1) * dur;
        }

        void TryProduct(Npc npc)
        {
            var prod = npc.Race.raceProducts;
            if (prod == null) return;
            if (!npc.CanDoAction) return;
            // npcProducts runs parallel to the race's product list by index and is created on
            // first use.
            var npcProducts = npc.npcProducts;
            if (npcProducts == null)
            {
                npcProducts = new List<Npc.Product>();
                npc.npcProducts = npcProducts;
            }

            int count = prod.Count;
            double tickSec = World.Instance.TolSecondD;

            // Only missing entries are added, so existing timers are kept when the race lists more
            // products. New timers start at the current time.
            for (int i = npcProducts.Count; i < count; i++)
            {
                Npc.Product p = new Npc.Product();
                p.LastProductTime = tickSec;
                p.durProduct = RandScaleTime(prod[i].ProductTime);
                npcProducts.Add(p);
            }


            for (int i = 0; i < count; i++)
            {
                var p = prod[i];
                var startp = npcProducts[i];
                // A product fires once more than durProduct seconds have passed. With
                // LastProductTime 500 and durProduct 1150 it fires at any TolSecondD above 1650.
                if (tickSec - startp.LastProductTime <= startp.durProduct) continue; //没到产蛋时间

                // The sex filter runs after the time check, so an entry for the other sex never
                // resets its timer.
                if (p.Sex != g_emNpcSex.None && p.Sex != npc.Sex) continue; //性别检查

                // Each drop restarts the timer and rolls a fresh duration, so intervals vary from
                // drop to drop.
                startp.LastProductTime = tickSec;
                startp.durProduct = RandScaleTime(p.ProductTime);
                if(p.ProductItems != null)
                {
                    npc.map.DropItems(p.ProductItems, npc, npc.Key);
                }
            }
        }
        bool CheckBirth(Npc npc)
        {
            if (!npc.CanDoAction) return false;
            if (npc.npcPregnant == null) return false;
            if (!npc.npcPregnant.IsPregnant) return false;
            // A zero or negative durPregnant means no duration has been rolled yet, so one is
            // drawn here from the race's PregnantTime.
            if (npc.npcPregnant.durPregnant <= 0.0f) npc.npcPregnant.durPregnant = RandScaleTime(npc.Race.racePregnant.PregnantTime);
            // The pregnancy is due once the time elapsed since PregnantTime reaches the rolled
            // duration. Races with a PregnantItem pass as soon as they are pregnant, and their
            // rolled duration is handed on to the egg instead.
            return World.Instance.TolSecondD - npc.npcPregnant.PregnantTime >= npc.npcPregnant.durPregnant || !string.IsNullOrEmpty(npc.Race.racePregnant.PregnantItem);
        }

        void StartGiveBirthJob(Npc npc)
        {
            // The job receives the race's PregnantItem, which stays empty for races that bear live
            // young.
            var j = JobMgr.Instance.CreateJob("JobBAnimalGiveBirth", null, npc.Race.racePregnant.PregnantItem);
            npc.JobEngine.BeginJob(j);
        }

        public void GiveBirth(Npc npc)
        {
            // Ends the pregnancy and sets the earliest next pregnancy to now plus the race's
            // PregnantInterval.
            GException.G_Assert(npc.npcPregnant != null);
            npc.npcPregnant.IsPregnant = false;
            npc.npcPregnant.NextCanPregnantTime = World.Instance.TolSecondD + npc.Race.racePregnant.PregnantInterval;
            var birthItem = npc.Race.racePregnant.PregnantItem;
            // RandomRange excludes its upper bound, hence the +1: MinBirthCount 1 and
            // MaxBirthCount 3 yield 1, 2 or 3.
            int count = World.RandomRange(npc.Race.racePregnant.MinBirthCount, npc.Race.racePregnant.MaxBirthCount + 1); //range [x, y)   y is exclusive
            // Live births spawn count newborns at the mother's cell. The egg path drops a single
            // item and does not use count.
            if (string.IsNullOrEmpty(birthItem))
                {
                    for (int i = count - 1; i >= 0; i--)
                    {
                        DoBirthNewAnimal(npc.RaceDefName, npc.Key, npc.map);
                    }
                }
            else
            {
                DoBirthNewAnimalEgg(npc, birthItem);
            }
            // Rolls the duration for the next pregnancy now, so the fallback roll in CheckBirth is
            // only needed when none exists.
            npc.npcPregnant.durPregnant = RandScaleTime(npc.Race.racePregnant.PregnantTime);

            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, npc);
        }

        public void DoBirthNewAnimal(string raceDefName, int   key, Map map)
        {
            var newBorn = ThingMgr.Instance.AddNpc(raceDefName, key, map, Fight.g_emFightCamp.Player);
            // Age starts at 1/365 plus a random offset from -1/366 up to 0.5, so even the lowest
            // start stays just above zero.
            newBorn.PropertyMgr.Age = 1.0f / 365.0f / 1.0f + World.RandomRange(-1.0f / 366.0f, 0.5f);
            newBorn.ChangeToBreedingAnimal(Fight.g_emFightCamp.Player);

        }
        /// <summary>
        /// 动物（npc类型）多胎怀孕并生成蛋
        /// </summary>
        /// <param name="npc"></param>
        /// <param name="birthItem"></param>
        public void DoBirthNewAnimalEgg(Npc npc, string birthItem)
        {
            // Creates one egg item on the mother's map, prefixes its name with the translated
            // brood label and drops it at her cell.
            var iter = ThingMgr.Instance.AddItemThing(0, birthItem, npc.map, 1,false);
            iter.SetName(TFMgr.Get("一窝孕育中的") + iter.GetName());
            npc.map.DropItem(iter, npc.Key);
            // The egg step carries the race to hatch and the mother's rolled pregnancy duration.
            iter.AddStep(new ThingStep.EggBirthStep
            {
                RaceDefName = npc.RaceDefName,
                PregnentTime = npc.npcPregnant.durPregnant
            });
            iter.SetNoStackFlag(0);
            // Registers a BirthMe command on the egg, tagged with the mother's ID and race.
            var c = CommandMgr.Instance.AddCommand("BirthMe", iter, npc.ID, npc.RaceDefName);
            c.DisCheckAct = true;
        }
        /// <summary>
        /// 动物（蛋类）多胎怀孕并生成蛋
        /// </summary>
        /// <param name="race"></param>
        /// <param name="key"></param>
        /// <param name="birthItem"></param>
        public void DoBirthNewAnimalEgg(string race,int key, string birthItem)
        {
            // An unknown race returns without creating anything.
            var raceDef = NpcMgr.Instance.GetRaceDef(race);
            if (raceDef == null)
                return;
            var map = World.Instance.map;
            var iter = ThingMgr.Instance.AddItemThing(0, birthItem, map, 1, false);
            iter.SetName(TFMgr.Get("一窝孕育中的") + iter.GetName());
            map.DropItem(iter, key);
            // Without a mother, the egg takes the race's base PregnantTime unscaled, lands on
            // World.Instance.map, and its command carries ID 0.
            iter.AddStep(new ThingStep.EggBirthStep
            {
                RaceDefName = race,
                PregnentTime = raceDef.racePregnant.PregnantTime
            });
            iter.SetNoStackFlag(0);
            var c = CommandMgr.Instance.AddCommand("BirthMe", iter, 0, race);
            c.DisCheckAct = true;
        }

        #region 条件检查
        /// <summary>
        /// A null condition returns false. All other limits are inclusive, and the element test is
        /// skipped when ElementKind is None.
        /// </summary>
        public static bool CheckEggBirthCondition(EggBirthCondition c, int key, Map map)
        {
            if (c == null)
                return false;

            var temperature = map.GetTemperature(key);
            if (temperature < c.TempMin || temperature > c.TempMax)
                return false;

            var light = map.GetLight(key);
            if (light < c.LightMin || light > c.LightMax)
                return false;

            var ling = map.GetLing(key);
            if (ling < c.LingMin || ling > c.LingMax)
                return false;

            if (c.ElementKind != g_emElementKind.None && map.GetElementPower(key, c.ElementKind) < c.ElementPower)
                return false;
            return true;
        }

        #endregion  条件检查
    }
}
