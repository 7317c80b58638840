/*
 * Reacts to NPC events raised through EventMgr for the player's side. The constructor subscribes
 * six handlers and Destroy unsubscribes the same six, so the two lists must stay in step. Each day
 * tick takes 1000 ZhuJi from every active non-disciple Wisdom NPC unless a one-day flag spares it.
 * Deaths, expulsions and defections give each other active Wisdom NPC a mood chosen by its
 * strongest relation to the affected NPC, and a death also rewards or blames the killer. Placing
 * an NPC fires FristMeet both ways for each new pair, and that handler seeds relation data and
 * first favours from Lua triggers, the school master, features and shared backstories.
 */
using System;
using System.Collections.Generic;
namespace XiaWorld
{
    public class NpcEvent
    {
        /// <summary>
        /// Fetched once in the constructor and reused by Destroy and OnNpcPutDown, so registration,
        /// removal and the FristMeet triggers all go through the same manager.
        /// </summary>
        EventMgr eventMgr;

        public NpcEvent()
        {
            eventMgr = MainManager.GetManager<EventMgr>();
            eventMgr.RegisterEvent(g_emEvent.NpcPutDown, OnNpcPutDown);
            eventMgr.RegisterEvent(g_emEvent.FristMeet, OnNpcFristMeet);
            eventMgr.RegisterEvent(g_emEvent.NpcDeath, OnNpcDeath);
            eventMgr.RegisterEvent(g_emEvent.NpcBeKick, OnNpcBeKick);
            eventMgr.RegisterEvent(g_emEvent.NpcDefection, OnNpcDefection);
            eventMgr.RegisterEvent(g_emEvent.DayChange, OnDayChange);
        }

        /// <summary>
        /// Call this before dropping the object: it removes each handler the constructor
        /// registered, and any event added there needs a matching removal here.
        /// </summary>
        public void Destroy()
        {
            eventMgr.RemoveEvent(g_emEvent.NpcPutDown, OnNpcPutDown);
            eventMgr.RemoveEvent(g_emEvent.FristMeet, OnNpcFristMeet);
            eventMgr.RemoveEvent(g_emEvent.NpcDeath, OnNpcDeath);
            eventMgr.RemoveEvent(g_emEvent.NpcBeKick, OnNpcBeKick);
            eventMgr.RemoveEvent(g_emEvent.NpcDefection, OnNpcDefection);
            eventMgr.RemoveEvent(g_emEvent.DayChange, OnDayChange);
        }

        //修为
        private void OnDayChange(Thing t, Object[] objs)
        {
            // The day tick carries no NPC of its own, so the NPCs come from the world map rather
            // than from t; dead, invalid and Disciple-rank NPCs are skipped.
            foreach (Npc n in World.Instance.map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom))
            {
                if (n.IsDeath || !n.IsValid || n.Rank == g_emNpcRank.Disciple)
                    continue;
                // FLAG_BASEPRACTICE spares one day only: when set it is cleared instead of
                // deducting, so the next tick takes the 1000 again unless the flag is set anew.
                if (!n.HasSpecialFlag(g_emNpcSpecailFlag.FLAG_BASEPRACTICE))
                    n.PropertyMgr.Practice.AddZhuJi(-1000);
                else
                    n.SubSpecialFlag(g_emNpcSpecailFlag.FLAG_BASEPRACTICE);
            }
        }

        //死亡
        private void OnNpcDeath(Thing t, Object[] objs)
        {
            // Only player-side deaths are handled, and t is then cast to Npc with no null check,
            // so this event must carry an Npc.
            if (!t.IsPlayerThing)
                return;
            Npc npc = t as Npc;
            // KongMing is set only for Wisdom-race deaths that are neither puppets nor zombies.
            if (npc.Race.RaceType == g_emNpcRaceType.Wisdom && !npc.IsPuppet&&!npc.IsZombie)
                npc.world.KongMing = true;
            // A visitor killed by a player NPC adds 150 to BadScore. LastHit is looked up only
            // when positive, and the lookup can still give null if that thing no longer exists.
            // Unlike the reward below, puppet or zombie killers count here.
            if (npc.IsVistor)
            {
                if (npc.FightBody.LastHit > 0)
                {
                    Npc h = (ThingMgr.Instance.FindThingByID(npc.FightBody.LastHit)) as Npc;
                    if (h != null && h.IsPlayerThing)
                    {
                        SchoolMgr.Instance.BadScore += 150;
                    }
                }
            }

            // The tree-exp reward applies to any dead player thing, visitor or not, but only to a
            // player killer that is neither puppet nor zombie.
            if (npc.FightBody.LastHit > 0)
            {
                Npc h = (ThingMgr.Instance.FindThingByID(npc.FightBody.LastHit)) as Npc;
                if (h != null && h.IsPlayerThing&&!h.IsPuppet&&!h.IsZombie)
                {
                    // The reward is read from a table indexed by the dead NPC's GongStateLevel,
                    // and the AddTreeExp call is made on the killer's practice data.
                    h.PropertyMgr.Practice.AddTreeExp(GameDefine.TREEEXP_KILL[(int)npc.PropertyMgr.Practice.GongStateLevel]);
                }
            }
            // Disciple-rank deaths stop here: KongMing, BadScore and the killer reward above still
            // apply, but no observer gets a mood or a grudge.
            if (npc.Rank == g_emNpcRank.Disciple)
                return;
            foreach (Npc n in t.map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom))
            {
                if (n.IsDeath || !n.IsValid || n == npc)
                    continue;
                string name = string.Empty;
                string mood = string.Empty;
                bool pdown = true;
                // GetMaxRelationLevel gives the strongest tier n holds toward the dead NPC and
                // names the relation def behind it. pdown stays true only for family, friend,
                // fancy, lover and Practice1, the tiers that also make the killer a personal
                // enemy; Practice2, Enemy and the default only set a mood.
                switch (n.PropertyMgr.RelationData.GetMaxRelationLevel(npc, out name))
                {
                    case g_emRelationLevel.Family2:
                    case g_emRelationLevel.Family1:
                        mood = "Death6";
                        break;
                    case g_emRelationLevel.Friend:
                        mood = "Death3";
                        break;
                    case g_emRelationLevel.Fancy:
                    case g_emRelationLevel.Lover:
                        mood = "Death4";
                        break;
                    case g_emRelationLevel.Practice1:
                        mood = "Death8";
                        break;
                    case g_emRelationLevel.Practice2:
                        pdown = false;
                        mood = "Death2";
                        break;
                    case g_emRelationLevel.Enemy:
                        pdown = false;
                        mood = "Death7";
                        break;
                    default:
                        pdown = false;
                        mood = "Death1";
                        break;
                }
                // The tag is the dead NPC's name, prefixed with the relation's name as seen from n
                // when a relation def was named; with no relation it is the bare name.
                string tag = npc.GetName();
                if (!string.IsNullOrEmpty(name))
                {
                    NpcRelationDef rd = NpcMgr.Instance.GetRelationDef(name);
                    tag = rd.GetRelationName(n, npc) + tag;
                }
                n.AddMood(mood, tag);
                // 仇敌
                if (pdown && npc.FightBody.LastHit > 0)
                {
                    // The killer is looked up again for each observer. It must be Wisdom race but
                    // need not be a player NPC, so an outside killer also becomes a PersonalEnemy,
                    // and the favour entry carries the same tag as the mood.
                    Npc h = (ThingMgr.Instance.FindThingByID(npc.FightBody.LastHit)) as Npc;
                    if (h != null && h.Race.RaceType == g_emNpcRaceType.Wisdom)
                    {
                        n.PropertyMgr.RelationData.AddRelationShip(h, "PersonalEnemy");
                        n.PropertyMgr.RelationData.AddFavour(h, "PersonalEnemy", tag);
                    }
                }
            }
        }

        //驱逐
        private void OnNpcBeKick(Thing t, Object[] objs)
        {
            // Uses the same tier lookup and tag building as OnNpcDeath, but expulsion only adds a
            // mood, with no grudge and no dissatisfaction.
            if (!t.IsPlayerThing)
                return;
            Npc npc = t as Npc;
            // Expelling a Disciple-rank NPC gives no other NPC a mood.
            if (npc.Rank == g_emNpcRank.Disciple)
                return;
            foreach (Npc n in t.map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom))
            {
                if (n.IsDeath || !n.IsValid || n == npc)
                    continue;
                string name = string.Empty;
                string mood = string.Empty;
                switch (n.PropertyMgr.RelationData.GetMaxRelationLevel(npc, out name))
                {
                    case g_emRelationLevel.Family2:
                    case g_emRelationLevel.Family1:
                        mood = "Kick5";
                        break;
                    case g_emRelationLevel.Friend:
                        mood = "Kick3";
                        break;
                    case g_emRelationLevel.Fancy:
                    case g_emRelationLevel.Lover:
                        mood = "Kick4";
                        break;
                    case g_emRelationLevel.Practice1:
                        mood = "Kick6";
                        break;
                    case g_emRelationLevel.Practice2:
                        mood = "Kick2";
                        break;
                    case g_emRelationLevel.Enemy:
                        mood = "Kick7";
                        break;
                    default:
                        mood = "Kick1";
                        break;
                }
                string tag = npc.GetName();
                if (!string.IsNullOrEmpty(name))
                {
                    NpcRelationDef rd = NpcMgr.Instance.GetRelationDef(name);
                    tag = rd.GetRelationName(n, npc) + tag;
                }
                n.AddMood(mood, tag);

            }
        }

        //脱离
        private void OnNpcDefection(Thing t, Object[] objs)
        {
            if (!t.IsPlayerThing)
                return;
            Npc npc = t as Npc;
            if (npc.Rank == g_emNpcRank.Disciple)
                return;
            foreach (Npc n in t.map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom))
            {
                if (n.IsDeath || !n.IsValid || n == npc)
                    continue;
                string name = string.Empty;
                string mood = string.Empty;
                // Defection also raises dissatisfaction by tier: 15 for family, fancy or lover, 10
                // for a friend, none for an enemy and 1 otherwise. Practice1 and Practice2 have no
                // case here, so they fall to the default with Defection1 and +1.
                switch (n.PropertyMgr.RelationData.GetMaxRelationLevel(npc, out name))
                {
                    case g_emRelationLevel.Family2:
                    case g_emRelationLevel.Family1:
                        mood = "Defection2";
                        n.AddDissatisfaction(15);
                        break;
                    case g_emRelationLevel.Friend:
                        n.AddDissatisfaction(10);
                        mood = "Defection3";
                        break;
                    case g_emRelationLevel.Fancy:
                    case g_emRelationLevel.Lover:
                        n.AddDissatisfaction(15);
                        mood = "Defection4";
                        break;
                    case g_emRelationLevel.Enemy:
                        mood = "Defection5";
                        break;
                    default:
                        n.AddDissatisfaction(1);
                        mood = "Defection1";
                        break;
                }
                string tag = npc.GetName();
                if (!string.IsNullOrEmpty(name))
                {
                    NpcRelationDef rd = NpcMgr.Instance.GetRelationDef(name);
                    tag = rd.GetRelationName(n, npc) + tag;
                }
                n.AddMood(mood, tag);
            }
        }

        /// <summary>
        /// Runs when a player NPC is placed. Each other active Wisdom player NPC is checked, and
        /// dead or invalid ones are not filtered out here.
        /// </summary>
        private void OnNpcPutDown(Thing t, Object[] objs)
        {
            if (!t.IsPlayerThing)
                return;
            Npc npc = t as Npc;
            foreach (Npc n in t.map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom))
            {
                if (n == npc)
                    continue;
                // Only npc's side is checked. Because OnNpcFristMeet initializes relation data on
                // both NPCs, a pair that npc already has data for is skipped on later placements.
                if (npc.PropertyMgr.RelationData.GetRelationData(n) == null)
                {
                    // Two triggers are needed because favours flow only from the event's NPC
                    // toward objs[0]. The first call gives npc its view of n, and the second gives
                    // n its view of npc.
                    eventMgr.EventTrigger(g_emEvent.FristMeet, npc, n);
                    eventMgr.EventTrigger(g_emEvent.FristMeet, n, npc);
                }
               
            }
            // The map-wide modifiers are applied to the placed NPC once, after all of its
            // meetings.
            World.Instance.map.ApplyGlobleModifier(npc);
        }

        /// <summary>
        /// t is the NPC forming opinions and objs[0] is the one it meets. Relation data is
        /// initialized on both sides, but every favour added below goes only from npc toward
        /// hisNpc.
        /// </summary>
        private void OnNpcFristMeet(Thing t, object[] objs)
        {
            if (!t.IsPlayerThing)
                return;
            Npc hisNpc = (Npc)objs[0];
            Npc npc = t as Npc;
            if (npc == hisNpc)
                return;
            npc.PropertyMgr.RelationData.InitRelationData(hisNpc);
            hisNpc.PropertyMgr.RelationData.InitRelationData(npc);
            // Each favour def of Trigger type runs its Lua script as npc, with him bound to
            // hisNpc's Lua helper. The result is unboxed as bool, so the script must return a
            // boolean, and true adds that favour.
            foreach (var item in NpcMgr.Instance.m_mapFavourDefs)
            {
                NpcFavourDef Fvdef = NpcMgr.Instance.GetFavourDef(item.Key);
                if (Fvdef.Type == NpcFavourDef.emFacourType.Trigger)
                {
                    var b = LuaMgr.Instance.NpcDoLuaWithResult(npc, Fvdef.Trigger,
                       new Dictionary<string, object>() { { "him", hisNpc.LuaHelper } });
                    if ((bool)b)
                    {
                        npc.PropertyMgr.RelationData.AddFavour(hisNpc, Fvdef.Name);
                    }
                }
            }

            //特性区分
            if (SchoolMgr.Instance.MasterID > 0)
            {
                // This favour goes toward the master, not hisNpc. It is added again on each first
                // meeting npc has while MasterID is positive and the master can be found.
                Npc master = (ThingMgr.Instance.FindThingByID(SchoolMgr.Instance.MasterID)) as Npc;
                if (master != null)
                {
                    npc.AddFavour(master, "Favour_School_ZhangMen");
                }
            }
            // Features name other features in Opposition and Close. Each named feature that hisNpc
            // also has adds one favour entry carrying that feature's display name, so two matches
            // give two entries.
            foreach (NpcFeatureDef df in npc.PropertyMgr.FeatureList)
            {
                if (df.Opposition != null)
                {
                    for (int i = 0; i < df.Opposition.Count; i++)
                    {
                        NpcFeatureDef def = NpcMgr.Instance.FeatureMgr.GetDef(df.Opposition[i]);
                        if (hisNpc.PropertyMgr.FeatureList.Contains(def))
                        {
                            npc.PropertyMgr.RelationData.AddFavour(hisNpc, "FeatureOpposition", def.DisplayName);
                        }
                    }

                }

                if (df.Close != null)
                {
                    for (int i = 0; i < df.Close.Count; i++)
                    {
                        NpcFeatureDef def = NpcMgr.Instance.FeatureMgr.GetDef(df.Close[i]);
                        if (hisNpc.PropertyMgr.FeatureList.Contains(def))
                        {
                            npc.PropertyMgr.RelationData.AddFavour(hisNpc, "FeatureClose", def.DisplayName);
                        }
                    }

                }
            }
            // Every pair of non-null backstory entries that compare equal adds a SameBackstory
            // favour named after the backstory.
            foreach (NpcBackstoryData data in npc.PropertyMgr.BackStory)
            {
                if (data == null)
                    continue;
                foreach (NpcBackstoryData data2 in hisNpc.PropertyMgr.BackStory)
                {
                    if (data2 == null)
                        continue;
                    if (data == data2)
                    {
                        npc.PropertyMgr.RelationData.AddFavour(hisNpc, "SameBackstory", data.Name);
                    }
                }
            }

        }
    }
}
