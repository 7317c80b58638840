/*
 * Builds randomly generated human NPCs for a recruitment window and sets up their starting
 * relationships. An instance keeps a slot array. The constructor fills each slot through the
 * instance RandomNpc, links every NPC with MakeRelation, fires a first-meet event for each ordered
 * pair and hands itself to Wnd_NpcGentrate. Slots can later be added, rerolled, removed or placed
 * on the current map. The static RandomNpc wraps _RandomNpc, which seeds the shared World random
 * generator and derives the NPC from that seed, rerolling when the age does not fit.
 */
using UnityEngine;
using System.Collections.Generic;
using XiaWorld;
using System.Linq;
using System.Runtime.CompilerServices;
namespace XiaWorld
{
    public class NpcRandomMechine
    {
        /// <summary>
        /// One NPC per slot. The instance RandomNpc writes its result into the slot it is given,
        /// and MakeRelation reads the whole array.
        /// </summary>
        public Npc[] npcs;
        bool isfrist;

        public NpcRandomMechine(int count, bool frist = false)
        {
            isfrist = frist;

            npcs = new Npc[count];
            // The return value can be dropped because RandomNpc stores the NPC into npcs[i]
            // itself. Every slot is filled before the next loop because MakeRelation walks the
            // entire array.
            for (int i = 0; i < count; i++)
            {
                var npc = RandomNpc(i);
            }
            for (int i = 0; i < count; i++)
            {
                MakeRelation(i, npcs, true);
            }

            // Fires FristMeet for every ordered pair, so each pair gets the event in both
            // directions and each NPC also gets it paired with itself.
            for (int i = 0; i < count; i++)
            {
                for (int j = 0; j < count; j++)
                {
                    EventMgr.Instance.EventTrigger(g_emEvent.FristMeet, npcs[i], npcs[j]);
                }
            }
            // The window learns whether this is the first generation and then receives this
            // instance as its data source.
            Wnd_NpcGentrate.Instance.ShowOrUpdate(frist);

            Wnd_NpcGentrate.Instance.InitData(this);
        }

        /// <summary>
        /// 新增slot
        /// </summary>
        public void AddNpcSlot()
        {
            // Grows the array by one, copying the existing NPCs, and generates the new last slot
            // with makerelation set. That links it to the others and fires its first-meet events;
            // the new slot is still null, so nothing is removed first.
            var newnpcs = new Npc[npcs.Length+1];
            for(int i = 0;i< npcs.Length; i++)
            {
                newnpcs[i] = npcs[i];
            }
            npcs = newnpcs;
            var npc = RandomNpc(newnpcs.Length - 1,true);
        }

        /// <summary>
        /// Drops the last slot and needs at least one, since the new array is one shorter. When
        /// that slot holds an NPC, every NPC's relationships and favour toward it are cleared
        /// before ThingMgr removes it.
        /// </summary>
        public void RemoveNpcSlot()
        {
            var newnpcs = new Npc[npcs.Length - 1];
            for (int i = 0; i < newnpcs.Length; i++)
            {
                newnpcs[i] = npcs[i];
            }
            int removei = (npcs.Length - 1);
            if (npcs[removei] != null)
            {
                for (int i = 0; i < npcs.Length; i++)
                {
                    Npc npc = npcs[i];
                    npc.PropertyMgr.RelationData.RemoveNpcRelationShip(npcs[removei]);
                    npc.PropertyMgr.RelationData.RemoveNpcFavour(npcs[removei]);
                }
                ThingMgr.Instance.RemoveThing(npcs[removei]);
            }
            npcs = newnpcs;
        }

        /// <summary>
        /// Places each slot's NPC at a random birth grid on the current world map, in the player
        /// camp.
        /// </summary>
        public void PutDownAllNpc()
        {
            for (int i = 0; i < npcs.Length; i++)
            {
                NpcMgr.Instance.AddNpc(npcs[i], WorldMgr.Instance.curWorld.map.RandomBronGrid(), WorldMgr.Instance.curWorld.map, XiaWorld.Fight.g_emFightCamp.Player);
            }
        }   

        
        /// <summary>
        /// Rolls relationships from list[index] toward every other valid NPC in list, then
        /// recomputes love rivalries across the whole list. When both NPCs are reincarnated and the
        /// data names a relation, that relation is used. Otherwise a relation is drawn at random
        /// and kept only if neither side's features ban it and, for Spouse, neither side's
        /// reincarnation data reserves that role for someone else. Relations are added through
        /// npc's relation data.
        /// </summary>
        public static void MakeRelation(int index, Npc[] list = null, bool begin = false)
        {
            Npc npc = list[index];

            for (int i = 0; i < list.Length; i++)
            {
                Npc tager = list[i];
                if (npc == tager) continue;
                if (!tager.IsValid) continue;

                if (begin)
                {
                    npc.PropertyMgr.RelationData.AddFavour(tager, "BeginTogether");
                    tager.PropertyMgr.RelationData.AddFavour(npc, "BeginTogether");
                }
                // A relation from reincarnation data replaces the random roll, and the loop moves
                // on to the next target. If the data has no entry for tager's ID, the random roll
                // still runs.
                if (npc.Reaincarnate > 0 && tager.Reaincarnate > 0)
                {
                    var rdata = NpcMgr.Instance.GetReincarnateDataByID(npc.Reaincarnate);

                    string relationname = null;
                    if (rdata.Relations.TryGetValue(tager.Reaincarnate, out relationname))
                    {
                        npc.PropertyMgr.RelationData.AddRelationShip(tager, relationname);
                        continue;
                    }
                }

                NpcRelationDef random = NpcMgr.Instance.RandomRelation(npc, tager, 0.02f);
                // npc is checked against the relation's Name and tager against its Opposite, so a
                // ban on either side drops the roll.
                if (random == null || CheckFeatureRelation(npc, random.Name) || CheckFeatureRelation(tager, random.Opposite))
                {
                    continue;
                }
                bool makevaild = true;
                // A Spouse roll is rejected when either NPC's reincarnation data pins Spouse to a
                // different reincarnate ID. Example: npc's data maps ID 7 to Spouse but tager's
                // Reaincarnate is 3, so makevaild becomes false and nothing is added.
                if (random.Name == "Spouse")
                {
                    if(npc.Reaincarnate > 0)
                    {
                        var rdata = NpcMgr.Instance.GetReincarnateDataByID(npc.Reaincarnate);
                        if (rdata.Relations != null)
                        {
                            foreach (var ele in rdata.Relations)
                            {
                                if (ele.Value == random.Name)
                                {
                                    if (ele.Key != tager.Reaincarnate)
                                    {
                                        makevaild = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    if (makevaild && tager.Reaincarnate > 0)
                    {
                        var rdata = NpcMgr.Instance.GetReincarnateDataByID(tager.Reaincarnate);
                        if (rdata.Relations != null)
                        {
                            foreach (var ele in rdata.Relations)
                            {
                                if (ele.Value == random.Name)
                                {
                                    if (ele.Key != npc.Reaincarnate)
                                    {
                                        makevaild = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                if (makevaild)
                {
                    npc.PropertyMgr.RelationData.AddRelationShip(tager, random.Name);
                }
            }

            //修正关系
            for (int i = 0; i < list.Length; i++)
            {
                // Runs over every ordered pair in the list, not just index, so each call rebuilds
                // rivalries for all NPCs. Invalid NPCs on either side are skipped.
                for (int j = 0; j < list.Length; j++)
                {
                    Npc npc1 = list[i];
                    if (!npc1.IsValid) continue;

                    Npc npc2 = list[j];
                    if (!npc2.IsValid) continue;

                    // RivalInlove is cleared first and added back below only while it still holds,
                    // so rivalries from earlier calls that no longer apply disappear.
                    npc1.PropertyMgr.RelationData.RemoveRelationShip(npc2, "RivalInlove");

                    var fancys = npc1.PropertyMgr.RelationData.GetRelationShipNpcs("Fancy");
                    if (fancys != null && fancys.Count > 0)
                    {
                        //查看Npc2是否有fancy

                        List<Npc> hadfancy = new List<Npc>();
                        var ff2 = npc2.PropertyMgr.RelationData.GetRelationShipNpcs("Fancy");
                        if (ff2 != null)
                        {
                            hadfancy.AddRange(ff2);
                        }

                        var ff3 = npc2.PropertyMgr.RelationData.GetRelationShipNpcs("Lover");
                        if (ff3 != null)
                        {
                            hadfancy.AddRange(ff3);
                        }

                        var ff4 = npc2.PropertyMgr.RelationData.GetRelationShipNpcs("Spouse");
                        if (ff4 != null)
                        {
                            hadfancy.AddRange(ff4);
                        }
                        


                        // npc1 becomes a rival of npc2 when anyone npc1 fancies is fancied by npc2
                        // or is npc2's lover or spouse. Example: A fancies C and C is B's lover,
                        // so A gets RivalInlove toward B. One match is enough, hence the break.
                        foreach (var ele in fancys)
                        {

                            if (hadfancy.Contains(ele))
                            {
                                npc1.PropertyMgr.RelationData.AddRelationShip(npc2, "RivalInlove");
                                break;
                            }
                        }
                    }
                }
            }

        }
        /// <summary>
        /// 随机生成Npc
        /// </summary>
        public Npc RandomNpc(int index, bool makerelation = false, g_emNpcSex sex = g_emNpcSex.None, int seed = 0, bool experience = false, string pname = null, string sname = null, bool comenpc = false, bool NoG3 = false)
        {
            // Generates the NPC for slot index, replaces any NPC already there, and returns the
            // new one. The World generator is seeded from seed, or from a fresh Unity random value
            // when seed is 0. For a comenpc with reincarnation data, that data's seed takes over.
            // At the end the generator is reseeded with wordseed.
            KLog.Dbg("{0}{1}:{2}", pname, sname, seed);
            // Drawn from UnityEngine.Random before the World generator is seeded, so it does not
            // depend on seed.
            int wordseed = Random.Range(-10000000, 10000000);

            if (seed != 0)
            {
                World.SetRandomSeed(seed);
            }
            else
            {
                seed = Random.Range(-999999999, 999999999);
                World.SetRandomSeed(seed);
            }
            // Before the slot is reused, every NPC drops relationships and favour toward the old
            // occupant, and ThingMgr then removes it.
            if (npcs[index] != null)
            {
                for (int i = 0; i < npcs.Length; i++)
                {
                    Npc npc = npcs[i];
                    npc.PropertyMgr.RelationData.RemoveNpcRelationShip(npcs[index]);
                    npc.PropertyMgr.RelationData.RemoveNpcFavour(npcs[index]);
                }
                ThingMgr.Instance.RemoveThing(npcs[index]);
            }

            Npc npctem = RandomNpc("Human", sex, seed, null, pname, sname, comenpc);

            ReincarnateData reincarnate = null;
            if (comenpc)
            {
                reincarnate = NpcMgr.Instance.GetReincarnateDataByName(pname + sname, sex);
                if (reincarnate != null)
                {
                    seed = reincarnate.Seed;

                }
            }
            // Reseeding here makes the clothing rolls depend only on seed, or on the reincarnation
            // seed when one was found, and not on how many draws generation used.
            World.SetRandomSeed(seed);
            // A top goes to every female NPC and to anyone when the base temperature is 25 or
            // less; otherwise the chance is 0.8. Trousers are always equipped, and reincarnation
            // data, when present, supplies the clothing stuff.
            if (npctem.Sex == g_emNpcSex.Female || npctem.world.Weather.GetBaseTemperature() <= 25 || World.RandomRate(0.8f))
            {
                npctem.EquipItem(ItemRandomMachine.RandomItem(g_emItemLable.Clothes, 0, 12, 0, npctem.world.Weather.GetSeason(), reincarnate != null ? reincarnate.ClothesStuff : null));
            }
            npctem.EquipItem(ItemRandomMachine.RandomItem(g_emItemLable.Trousers, 0, 12, 0, npctem.world.Weather.GetSeason(), reincarnate != null ? reincarnate.ClothesStuff : null));
            npctem.SetCamp(XiaWorld.Fight.g_emFightCamp.Player);

            // Stored before MakeRelation below, which reads the new NPC from npcs[index].
            npcs[index] = npctem;
            if (experience)
            {
                // The experience budget is 5 plus the LeadExperienceAddtion property. Each fixed
                // experience from reincarnation data spends its def's Point, and only a positive
                // remainder is spent at random. Example: an addition of 2 gives 7; fixed
                // experiences worth 3 and 2 leave 2.
                int topoint2 = 5 + (int)npctem.GetProperty("LeadExperienceAddtion");
                if (reincarnate != null)
                {
                    if (reincarnate.Experiences.Count > 0)
                    {
                        foreach (var element in reincarnate.Experiences)
                        {
                            if (string.IsNullOrEmpty(element)) continue;
                            var def = NpcMgr.Instance.ExperienceMgr.GetDef(element);
                            if(def != null)
                            {
                                npctem.PropertyMgr.AddExperience(element);
                                topoint2 -= def.Point;
                            }
                        }
                    }
                }
                if (topoint2 > 0)
                {
                    NpcMgr.Instance.ExperienceMgr.RandomNpcExperiences(npctem, topoint2, reincarnate != null, NoG3);
                }
            }
            // Links the new NPC to the rest and fires first-meet both ways with every slot, its
            // own included.
            if (makerelation)
            {
                MakeRelation(index, npcs, true);

                for (int i = 0; i < npcs.Length; i++)
                {
                    EventMgr.Instance.EventTrigger(g_emEvent.FristMeet, npctem, npcs[i]);
                    EventMgr.Instance.EventTrigger(g_emEvent.FristMeet, npcs[i], npctem);
                }
            }

            if(seed != 0)
            {
                World.SetRandomSeed(wordseed);
            }
            return npctem;
        }

        /// <summary>
        /// Returns true as soon as any of the NPC's features lists name in BanRelations. An NPC
        /// with no features bans nothing.
        /// </summary>
        public static bool CheckFeatureRelation(Npc npc, string name)
        {
            for (int i = 0; i < npc.PropertyMgr.FeatureList.Count; i++)
            {
                var def = npc.PropertyMgr.FeatureList[i];
                if (def.BanRelations != null)
                {
                    if (def.BanRelations.Contains(name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Creates a father and a mother of the NPC's race whose ages fit the Parent relation, then
        /// logs their names. Either may be null when the age-constrained reroll gives up.
        /// </summary>
        public static void RandomParent(Npc npc)
        {
            var def = NpcMgr.Instance.GetRelationDef("Parent");

            // The window runs from the larger of AgeMin and npc.Age + AgeOffsetMin to the smaller
            // of 100 and npc.Age + AgeOffsetMax. Example: AgeMin 16, offsets 18 and 40 and a child
            // aged 20 give 38 to 60.
            Vector2 ageRange = new Vector2(def.AgeMin, 100);

            ageRange.x = Mathf.Max(ageRange.x, npc.Age + def.AgeOffsetMin);
            ageRange.y = Mathf.Min(ageRange.y, npc.Age + def.AgeOffsetMax);

            Npc father = NpcRandomMechine.RandomNpc(npc.RaceDefName, g_emNpcSex.Male, age:ageRange);
            Npc mom = NpcRandomMechine.RandomNpc(npc.RaceDefName, g_emNpcSex.Female, age:ageRange);

            KLog.Dbg("F:" + father?.GetName());
            KLog.Dbg("M:" + mom?.GetName());


        }

        /// <summary>
        /// 生成Npc
        /// </summary>
        public static Npc RandomNpc(string race, g_emNpcSex sex = g_emNpcSex.None, int seed = 0, Vector2? age = null, string pname = null, string sname = null, bool comenpc = false, int school = 0, ReincarnateData reincarnate = null)
        {
            // Reincarnation data comes from the argument when given. Otherwise, for a comenpc, it
            // is looked up by full name and sex. When found, its seed replaces seed.
            ReincarnateData usedrein = null;
            if(reincarnate != null)
            {
                usedrein = reincarnate;
            }
            else if (comenpc)
            {
                usedrein = NpcMgr.Instance.GetReincarnateDataByName(pname + sname, sex);
            }

            if (usedrein != null)
            {
                seed = usedrein.Seed;
            }

            var npc = _RandomNpc(race, sex, seed, pname, sname, comenpc, usedrein);

            int etimes = 0;

            // Rerolls only when no reincarnation data is used. It rerolls while the age reaches
            // MaxAge or falls outside the optional age window. The rejected NPC is removed and a
            // new seed is drawn from the World generator.
            while (usedrein == null && (npc.PropertyMgr.Age >= npc.PropertyMgr.GetProperty("MaxAge") ||
                (age.HasValue && (npc.PropertyMgr.Age < age.Value.x || npc.PropertyMgr.Age > age.Value.y))))
            {
                Debug.LogError("Random More");
                seed = World.RandomRange(-999999999, 999999999);
                ThingMgr.Instance.RemoveThing(npc);
                npc = null;

                etimes++;
                // With an age window, the loop returns null once the reroll count passes 20;
                // without one there is no limit.
                if (age != null && etimes > 20) return null;
                npc = _RandomNpc(race, sex, seed, pname, sname, comenpc);
            }

            npc.SchoolID = school;

            return npc;
        }

        /// <summary>
        /// Draws max(count, 10) candidates, sorts them by a stat score and returns count of them
        /// from a level-dependent start. Each pick may instead become a reincarnated NPC, with
        /// chance reincarnate. Candidates left out of the result are removed from ThingMgr.
        /// </summary>
        public static List<Npc> RandomBestNpcs(string race, int count, int level = 0, float reincarnate = 0)
        {
            List<Npc> npcs = new List<Npc>();
            for (int i = 0; i < Mathf.Max(count, 10); i++)
            {
                npcs.Add(RandomNpc(race));
            }
            try
            {
                // Sorts in ascending order of the sum of Perception, Physique, Charisma,
                // Intelligence and Luck plus (50 - Age) / 2, so later positions hold stronger,
                // younger candidates. Example: stats summing to 20 at age 30 score 30.
                npcs.Sort((n1, n2) =>
                {
                    return (n1.PropertyMgr.Perception +
                        n1.PropertyMgr.Physique +
                        n1.PropertyMgr.Charisma +
                        n1.PropertyMgr.Intelligence +
                        n1.PropertyMgr.Luck + (50 - n1.Age) / 2f).CompareTo(n2.PropertyMgr.Perception +
                        n2.PropertyMgr.Physique +
                        n2.PropertyMgr.Charisma +
                        n2.PropertyMgr.Intelligence +
                        n2.PropertyMgr.Luck + (50 - n2.Age) / 2f);
                });

                level = Mathf.Clamp(level, 0, 10);
                // The level, clamped to 0–10, is the start index, capped at Count - 1 - count.
                // Example: count 3 with 10 candidates caps it at 6, so level 8 takes positions 6,
                // 7 and 8. When count is 10 or more the cap is negative, Mathf.Clamp returns it,
                // and Max brings the start back to 0.
                int index = Mathf.Max(0, Mathf.Clamp(level, 0, npcs.Count - 1 - count));
                List<Npc> resStuff = new List<Npc>();
                for (int i = index; i < index + count; i++)
                {
                    // A replaced pick is recorded as seen in the world and generated from the
                    // reincarnation data's names and sex. The candidate it replaces is removed
                    // below because it is not in the result.
                    if(World.RandomRate(reincarnate))
                    {
                        var rdata = NpcMgr.Instance.RandomReincarnateData(true);
                        if(rdata != null)
                        {
                            World.Instance.AddReincarnateSee(rdata.ID);
                            resStuff.Add(RandomNpc(race, rdata.Sex, 0, null, rdata.LastName, rdata.FristName, true));
                            continue;
                        }
                    }
                    resStuff.Add(npcs[i]);
                }




                for (int i = 0; i < npcs.Count; i++)
                {
                    if (!resStuff.Contains(npcs[i]))
                    {
                        ThingMgr.Instance.RemoveThing(npcs[i]);
                    }
                }
                return resStuff;
            }catch (System.Exception e)
            {
                // On any exception every drawn candidate is removed and null is returned.
                KLog.Err(e.ToString());
                for (int i = 0; i < npcs.Count; i++)
                {
                    ThingMgr.Instance.RemoveThing(npcs[i]);
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the NPC for a reincarnation ID straight through _RandomNpc, without the age
        /// reroll, and returns null for an unknown ID. Seed 0 is passed, so _RandomNpc draws a
        /// fresh seed.
        /// </summary>
        public static Npc MakeReincarnateNpc(int id)
        {
            var rdata = NpcMgr.Instance.GetReincarnateDataByID(id);
            if (rdata == null) return null;
            return _RandomNpc("Human", rdata.Sex, 0, rdata.LastName, rdata.FristName, true, rdata);
        }
        /// <summary>
        /// 生成Npc
        /// </summary>
        static Npc _RandomNpc(string race, g_emNpcSex sex = g_emNpcSex.None
            , int seed = 0, string pname = null, string sname = null, bool comenpc = false, ReincarnateData Reincarnate = null)
        {
            // Builds one NPC from seed and stores the seed on it. The World generator is seeded
            // once here, so every later World draw in this method follows from it, and a seed of 0
            // is first replaced with a Unity random value. Reincarnation data overrides age, hair,
            // beard, backstories, features, body type and color. Backstories, features and skills
            // are set only for Wisdom races.
            if (seed == 0)
            {
                seed = Random.Range(-999999999, 999999999);
            }
            World.SetRandomSeed(seed);

            RaceDef useracedef = NpcMgr.Instance.GetRaceDef(race);

            Npc newpc = ThingMgr.Instance.AddEmptyNpcThing(useracedef.Template);
            newpc.Seed = seed;
            newpc.InitNpc(useracedef, true, false, true, sex);
            newpc.ComeNpc = comenpc;
            newpc.PropertyMgr.ChangeName(pname, sname);

            if(Reincarnate != null)
            {
                newpc.Reaincarnate = Reincarnate.ID;
                if(Reincarnate.Age > 0)
                {
                    newpc.PropertyMgr.Age = Reincarnate.Age;
                }
                if(Reincarnate.Hair > 0)
                {
                    newpc.HairID = Reincarnate.Hair;
                }
                if (Reincarnate.Beard > 0)
                {
                    newpc.HuziID = Reincarnate.Beard;
                }
                // A Beard of -1 removes the beard, and 0 keeps the generated one.
                if(Reincarnate.Beard == -1)
                {
                    newpc.HuziID = 0;
                }
            }

            if (useracedef.RaceType == g_emNpcRaceType.Wisdom)
            {
                
                // The childhood story comes from the reincarnation data when set, otherwise at
                // random for sex and race. A story of another grade is swapped for story -1.
                if (newpc.PropertyMgr.Age >= useracedef.ChildhoodAge)
                {
                    NpcBackstoryData backstoryData = null;
                    if(Reincarnate != null && Reincarnate.BackStory1 > 0)
                    {
                        backstoryData = NpcMgr.Instance.GetStory(Reincarnate.BackStory1);
                    }
                    if (backstoryData == null)
                    {
                        backstoryData = NpcMgr.Instance.GetRandomStory(g_emBackstoryGrades.Childhood, newpc.PropertyMgr.Sex, newpc.PropertyMgr.Race);
                    }
                    if (backstoryData.Grades != g_emBackstoryGrades.Childhood)
                    {
                        backstoryData = NpcMgr.Instance.GetStory(-1);
                    }
                    newpc.PropertyMgr.EffectStory(backstoryData, true);
                }


                if (newpc.PropertyMgr.Age >= useracedef.AdultAge)
                {
                    //能力，关系。。设定
                    NpcBackstoryData backstoryData = null;
                    if (Reincarnate != null && Reincarnate.BackStory2 > 0)
                    {
                        backstoryData = NpcMgr.Instance.GetStory(Reincarnate.BackStory2);
                    }
                    if (backstoryData == null)
                    {
                        backstoryData = NpcMgr.Instance.GetRandomStory(g_emBackstoryGrades.Adult, newpc.PropertyMgr.Sex, newpc.PropertyMgr.Race);
                    }
                    // An adult story of another grade becomes null rather than a default story,
                    // and EffectStory receives that null.
                    if (backstoryData.Grades != g_emBackstoryGrades.Adult)
                    {
                        backstoryData = null;
                    }
                    newpc.PropertyMgr.EffectStory(backstoryData, true);
                }
                if(Reincarnate != null  && Reincarnate.BackStory3 > 0)
                {
                    var backstoryData = NpcMgr.Instance.GetStory(Reincarnate.BackStory3);
                    if (backstoryData != null)
                    {
                        if (backstoryData.Grades != g_emBackstoryGrades.Event)
                        {
                            backstoryData = null;
                        }
                        newpc.PropertyMgr.EffectStory(backstoryData, true);
                    }
                }

                // Features aim at three in total: lastfeature is 3 minus those the stories gave,
                // and each fixed feature from reincarnation data spends one. Remaining slots roll
                // at 0.15 * i, so three slots give rates 0, 0.15 and 0.3.
                int lastfeature = 3 - newpc.PropertyMgr.FeatureList.Count;
                if(Reincarnate != null && Reincarnate.Features.Count > 0)
                {
                    foreach(var feature in Reincarnate.Features)
                    {
                        if (string.IsNullOrEmpty(feature)) continue;
                        newpc.PropertyMgr.AddFeature(feature);
                        lastfeature--;
                    }
                }
                if (lastfeature > 0)
                {
                    for (int i = 0; i < lastfeature; i++)
                    {
                        if (World.RandomRate(0.15f * i))
                        {
                            newpc.PropertyMgr.AddFeature(NpcMgr.Instance.FeatureMgr.GetRandomFeature());
                        }
                    }
                }

                //天赋设定

                var skillData = newpc.PropertyMgr.SkillData;

                // Sew, Smithing and Handwork entries with a positive value are only counted here.
                // When all three are counted, the whole Manual skill is banned.
                var damap2 = newpc.PropertyMgr.BanJobMap;
                int stimesban = 0;
                foreach (var ele in damap2)
                {
                    if (ele.Value > 0)
                    {
                        if(ele.Key == g_emBehaviourWorkKind.Sew ||
                            ele.Key == g_emBehaviourWorkKind.Smithing || 
                            ele.Key == g_emBehaviourWorkKind.Handwork)
                        {
                            stimesban++;
                            continue;
                        }
                    }
                    if (GameDefine.BehaviourLinkSkill.TryGetValue(ele.Key, out var skilltype))
                    {
                        //不能执行的职业ban掉相关技能
                        skillData.BanSkill(skilltype, true);
                    }
                }

                if (stimesban >= 3)
                {
                    skillData.BanSkill(g_emNpcSkillType.Manual, true);
                }

                skillData.FixSkillData();


                // Collects the skills from Manual through Barrier that exist and are not banned.
                // Loves, points and experience below go only to these.
                List<g_emNpcSkillType> validlist = new List<g_emNpcSkillType>();
                for (g_emNpcSkillType elet = g_emNpcSkillType.Manual; elet <= g_emNpcSkillType.Barrier; elet++)
                {
                    var skill = skillData.GetSkill(elet);
                    if (skill == null || skill.Ban)
                    {
                        continue;
                    }
                    validlist.Add(skill.Type);
                }
                if (validlist.Count > 0)
                {
                    // Skill loves: a count from RandomRange(1, 3) of love-1 picks, then a count
                    // from RandomRange(0, 3) of love-2 picks. Each is drawn uniformly from the
                    // valid list, so a skill can be picked more than once.
                    int shate1 = World.RandomRange(1, 3);
                    for (int i = 0; i < shate1; i++)
                    {
                        var st = validlist[World.RandomRange(0, validlist.Count)];
                        if (skillData.GetSkill(st).Ban)
                        {
                            i--;
                            continue;
                        }
                        skillData.AddSkillLove(st, 1);
                    }
                    int shate2 = World.RandomRange(0, 3);
                    for (int i = 0; i < shate2; i++)
                    {
                        var st = validlist[World.RandomRange(0, validlist.Count)];
                        if (skillData.GetSkill(st).Ban)
                        {
                            i--;
                            continue;
                        }
                        skillData.AddSkillLove(st, 2);
                    }
                }


                //法宝设定几率有武器/防具
                for (g_emNpcSkillType elet = g_emNpcSkillType.Fabao; elet <= g_emNpcSkillType.Barrier; elet++)
                {
                    // Each skill from Fabao through Barrier independently gets a love with chance
                    // 0.3. Of those, 0.35 become love 2 (about 0.105 overall) and the rest love 1.
                    if (World.RandomRate(0.3f))
                    {
                        if (World.RandomRate(0.35f))
                        {
                            skillData.AddSkillLove(elet, 2);
                        }
                        else
                        {
                            skillData.AddSkillLove(elet, 1);
                        }
                    }
                }

                //基础属性设定
                int baseaddx = World.RandomRange(0, 6);
                for (int i = 0; i < baseaddx; i++)
                {
                    // Adds single points to base properties picked at random, a count drawn from
                    // RandomRange(0, 6). A pick that lands on a property at 10 or more adds
                    // nothing.
                    g_emNpcBasePropertyType type = (g_emNpcBasePropertyType)World.RandomRange(0, 5);
                    if (newpc.PropertyMgr.BaseData.GetValue(type) < 10)
                    {
                        newpc.PropertyMgr.BaseData.AddAddion(type, 1, 0);
                    }
                }


                //技艺等级设定
                int ap = Mathf.FloorToInt((30 + useracedef.YearSkillPoint * Mathf.Min(newpc.PropertyMgr.Age, 40)) * newpc.GetProperty("IntelligenceSkillEXPConstant"));
                // ap, set just above, is the skill-point pool: (30 + YearSkillPoint * min(Age,
                // 40)) * IntelligenceSkillEXPConstant, floored. Example: YearSkillPoint 0.5, age
                // 20 and constant 1.2 give 48. Every loved skill takes one point first, and the
                // rest go to valid skills drawn uniformly.
                Dictionary<g_emNpcSkillType, int> finalskill = new Dictionary<g_emNpcSkillType, int>();
                for (int i = 0; i < validlist.Count; i++)
                {
                    int lv = skillData.GetSkillLove(validlist[i]);
                    if (lv > 0)
                    {
                        finalskill[validlist[i]] = 1;
                        ap--;
                    }
                }
                while (ap > 0)
                {
                    var st = validlist[World.RandomRange(0, validlist.Count)];
                    if (finalskill.ContainsKey(st))
                    {
                        finalskill[st]++;
                    }
                    else
                    {
                        finalskill[st] = 1;
                    }
                    ap--;
                }
                // Points become base level by love: love 0 keeps them, love 1 multiplies by 1.4
                // and floors, and love 2 triples, all capped at 10. Example: 4 points give 4, 5
                // and 10.
                foreach (var ele in finalskill)
                {
                    var love = skillData.GetSkillLove(ele.Key);

                    if (love == 0)
                    {
                        skillData.AddSkillBaseLevel(ele.Key, Mathf.Min(ele.Value, 10));
                    }
                    else if (love == 1)
                    {
                        skillData.AddSkillBaseLevel(ele.Key, Mathf.Min(Mathf.FloorToInt(ele.Value * 1.4f), 10));
                    }
                    else if (love == 2)
                    {
                        skillData.AddSkillBaseLevel(ele.Key, Mathf.Min(Mathf.FloorToInt(ele.Value * 3), 10));
                    }
                }

                //熟练度设定
                for (int i = 0; i < validlist.Count; i++)
                {
                    var usedskill = skillData.GetSkill(validlist[i]);
                    // Starting experience is a random amount up to 80% of each valid skill's
                    // MaxExp.
                    usedskill.Exp = World.RandomRange(0, usedskill.MaxExp * 0.8f);
                }

                //最简技能补0

                for (var i = g_emNpcSkillType.Fabao; i < g_emNpcSkillType._Count; i++)
                {
                    skillData.AddSkillBaseLevel(i, 0);
                }

            }


            newpc.BodyType = g_emNpcBodyType.Normal;
            // Body rolls run for every race and later ones override earlier ones. Physique 5+ may
            // give Strong (0.6) and color 2 (0.5), anyone may turn Big (0.1), females get color 1
            // (0.5), males color 1 (0.2), and males with Physique 2 or less color 3 (0.3).
            // Reincarnation values other than Normal body type or color 0 replace the results.
            if (newpc.PropertyMgr.Physique >= 5 && World.RandomRate(0.6f))
            {
                newpc.BodyType = g_emNpcBodyType.Strong;
            }
            if (newpc.PropertyMgr.Physique >= 5 && World.RandomRate(0.5f))
            {
                newpc.BodyColor = 2;
            }
            if (World.RandomRate(0.1f))
            {
                newpc.BodyType = g_emNpcBodyType.Big;
            }

            if (newpc.Sex == g_emNpcSex.Female && World.RandomRate(0.5f))
            {
                newpc.BodyColor = 1;
            }

            if (newpc.Sex == g_emNpcSex.Male && World.RandomRate(0.2f))
            {
                newpc.BodyColor = 1;
            }

            if (newpc.Sex == g_emNpcSex.Male && newpc.PropertyMgr.Physique <= 2 && World.RandomRate(0.3f))
            {
                newpc.BodyColor = 3;
            }
            if(Reincarnate != null)
            {
                if(Reincarnate.BodyType !=  g_emNpcBodyType.Normal)
                {
                    newpc.BodyType = Reincarnate.BodyType;
                }
                if (Reincarnate.BodyColor > 0)
                {
                    newpc.BodyColor = Reincarnate.BodyColor;
                }
            }

            newpc.PropertyMgr.RelationData.InitCache(true);

            // A comenpc without a third backstory gets an event story picked by ID from the fixed
            // range passed to RandomRange, applied with false where the other stories pass true.
            if (comenpc && newpc.PropertyMgr.BackStory[2] == null)
            {
                newpc.PropertyMgr.EffectStory(NpcMgr.Instance.GetStory(World.RandomRange(100002,100007)), false);
            }


            return newpc;
        }
    }
}
