/*
 * Tracks how one NPC relates to other NPCs through several linked stores. Named relationships are
 * kept both as name→NPC lists and as an NPC→name index. Favour records hold timed labels and are
 * keyed by the other NPC's ID, and a reverse "be favoured" list is kept as well. Further stores
 * hold per-partner affinity and cooldown data, plus a cache of relative names, some invented, used
 * for text. Adding or removing a relationship keeps both maps, the name cache and favour in step,
 * then follows the def's Links into the other NPC's instance, recursing. Interactions roll a kind
 * from GameDefine weight tables and apply favour, mood and experience on both sides, and Step ages
 * favour labels about once per game second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XiaWorld.SaveLoad;
using Newtonsoft.Json;

namespace XiaWorld
{
	//表态记录，对于某个角色而言，对另外一个所有角色长期的态度
	public class NpcRelation
	{
		/// <summary>
		/// Mgr is the owning property manager; Mgr.me is the NPC whose point of view every map in
		/// this object describes.
		/// </summary>
		public NpcRelation(NpcPropertyMgr mgr)
		{
			Mgr = mgr;
		}

		/// <summary>
		/// Writes interaction, favour and name-cache collections into a fresh save block on data,
		/// then, for wisdom-race owners only, relationship and be-favour lists as NPC ID lists.
		/// AfterLoad reads the same shape back.
		/// </summary>
		public void GetSaveData(SL_NpcPropertyMgr data)
		{
			SL_NpcRelatiomData rdd = new SL_NpcRelatiomData();
			data.RelationData = rdd;
			// These three are assigned by reference, so the save block points at the live
			// collections of this object.
			rdd.Interactive = NpcInteractiveList;
			rdd.Relation = m_mapRelations;
			rdd.Cache = m_mapNameCache;

            // Non-wisdom owners stop here, so only the three shared collections are written for
            // them.
            if (Mgr.me.Race.RaceType != g_emNpcRaceType.Wisdom)
                return;

                foreach (var kv in m_mapRelationShips)
                {
                    // Each relation name gets a list even when all its NPCs are filtered out, so
                    // the name still appears in the save.
                    rdd.Ships[kv.Key] = new List<int>();
                    for (int i = 0; i < kv.Value.Count; i++)
                    {
                        var npc = kv.Value[i];
                        // Invalid NPCs and non-wisdom NPCs are left out of the saved IDs, which
                        // AfterLoad then never sees.
                        if (npc.IsValid && npc.Race.RaceType == g_emNpcRaceType.Wisdom)
                            rdd.Ships[kv.Key].Add(npc.ID);
                    }
                }

                foreach (var kv in m_mapBeFavour)
                {
                    rdd.BeFavour[kv.Key] = new List<int>();
                    for (int i = 0; i < kv.Value.Count; i++)
                    {
                        var npc = kv.Value[i];
                        if (npc.IsValid && npc.Race.RaceType == g_emNpcRaceType.Wisdom)
                            rdd.BeFavour[kv.Key].Add(npc.ID);
                    }
                }
        }

		/// <summary>
		/// Owner whose me, Age, PrefixName, properties, skills and mood data are read throughout.
		/// </summary>
		NpcPropertyMgr Mgr;

		/// <summary>
		/// Relation name to the NPCs this owner holds that relation with; GetRelationShipNpcs hands
		/// out these lists directly, and BeRobBody can take the whole map from another instance.
		/// </summary>
		public Dictionary<string, List<Npc>> m_mapRelationShips = new Dictionary<string, List<Npc>>();

		//关系到关系人的索引
		Dictionary<Npc, List<string>> m_mapRelationShipByNpc = new Dictionary<Npc, List<string>>();

		/// <summary>
		/// Favour name to the NPCs that hold a label of that name toward this owner, filled by
		/// other instances through AddBeFavour when the favour def has RecordBeFavour above zero.
		/// </summary>
		Dictionary<string, List<Npc>> m_mapBeFavour = new Dictionary<string, List<Npc>>();

		/// <summary>
		/// Keyed by the other NPC's ID: the cached affinity K from GetRelationK and the nexttime
		/// before which a new interaction with that NPC is held back.
		/// </summary>
		Dictionary<int, NpcInteractiveData> NpcInteractiveList = new Dictionary<int, NpcInteractiveData>();

		/// <summary>
		/// Keyed by the other NPC's ID: favour record with base value and stacked labels, aged by
		/// Step.
		/// </summary>
		public Dictionary<int, NpcRelationData> m_mapRelations = new Dictionary<int, NpcRelationData>();

		/// <summary>
		/// Wipes this owner's favour, relationships and name cache, then asks every other active
		/// player wisdom NPC to drop its records of this owner through CleanNpcMask; NPCs outside
		/// that list keep theirs.
		/// </summary>
		public void Reborn()
		{
			RemoveAllFavour();
			RemoveAllRelationShip();

            var list = World.Instance.map.Things.GetPlayerActiveNpcs(g_emNpcRaceType.Wisdom);
            if (list != null)
            {
                foreach (var npc in list)
                {
                    // Each other active player wisdom Npc drops its stale relations to this Npc.
                    if (npc != Mgr.me)
                        npc.PropertyMgr.RelationData.CleanNpcMask(Mgr.me);
                }
            }
        }

        /// <summary>
        /// Fills the name cache with invented relatives for wisdom owners. For each relation def
        /// whose InCache is above zero and whose AgeMin the owner has reached, a RandomRate roll
        /// with InCache decides whether entries are made. If it hits, the opposite def is used,
        /// skipped when a feature rule already covers it. Parent gives a fixed father and mother
        /// pair, other defs a random number of entries. With clear false, new entries are appended
        /// to whatever is already cached.
        /// </summary>
        public void InitCache(bool clear = true)
        {
            if (Mgr.me.Race.RaceType != g_emNpcRaceType.Wisdom)
                return;

            if (clear)
            {
                m_mapNameCache.Clear();
            }
            float tempAge = Mgr.Age;
            // Becomes true once a Spouse entry is produced; defs are visited in m_mapRelationDefs
            // enumeration order, so a Child def met before Spouse is skipped.
            bool haveMen = false;
            foreach (var kv in NpcMgr.Instance.m_mapRelationDefs)
            {
                //可能是需要概率出生亲友的称呼存储到缓存里
                NpcRelationDef def = NpcMgr.Instance.GetRelationDef(kv.Key);
                if (def.InCache > 0f)
                {
                    if (tempAge >= def.AgeMin)
                    {
                        if (World.RandomRate(def.InCache))
                        {
                            // With no Opposite the def itself is kept; otherwise the def is
                            // replaced before any name checks below.
                            if (!string.IsNullOrEmpty(def.Opposite))
                                def = NpcMgr.Instance.GetRelationDef(def.Opposite);

                            //转化为反义才缓存
                            if (NpcRandomMechine.CheckFeatureRelation(Mgr.me, def.Name))
                                continue;

                            if (def.Name == "Spouse")
                            {
                                haveMen = true;
                            }

                            if (haveMen == false && def.Name == "Child")
                            {
                                continue;
							}
							// An owner with Reaincarnate above zero gets no invented parents.
							if (Mgr.me.Reaincarnate > 0 && def.Name == "Parent")
							{
								continue;
							}

							// Parent always yields exactly two entries: a father carrying the
							// owner's own PrefixName and a mother with a random prefix and suffix;
							// continue skips the count loop below.
							if (def.Name == "Parent")
                            {
                                string r2 = NpcMgr.Instance.GetRandomSuffixName(Mgr.me.RaceDefName, g_emNpcSex.Male);
                                string p2 = Mgr.me.PropertyMgr.PrefixName; 
                                m_mapNameCache.Add(new NpcRelationCache { R = def.Name, PName = p2, SName = r2, Sex = g_emNpcSex.Male });

                                r2 = NpcMgr.Instance.GetRandomSuffixName(Mgr.me.RaceDefName, g_emNpcSex.Female);
                                p2 = NpcMgr.Instance.GetRandomPrefixName(Mgr.me.RaceDefName, g_emNpcSex.Female);
                                m_mapNameCache.Add(new NpcRelationCache { R = def.Name, PName = p2, SName = r2, Sex = g_emNpcSex.Female });
                                continue;

                            }
                            // Ceiling of InCache, for example 0.3 gives 1 and 2.5 gives 3; the
                            // loop limit is a fresh World.RandomRange(1, c + 1) draw on every
                            // pass, so the count of entries varies with each comparison.
                            var c = Mathf.CeilToInt(def.InCache);
                            for (int i = 0; i < World.RandomRange(1, c + 1); i++)
                            {
                                g_emNpcSex wantSex = g_emNpcSex.None;
                                // Opposite-sex defs take the sex other than the owner's; the
                                // comparison means an owner whose Sex is not Male gets Male here.
                                if (def.OppositeSex > 0)
                                {
                                    wantSex = Mgr.me.Sex == g_emNpcSex.Male ? g_emNpcSex.Female : g_emNpcSex.Male;
                                }

                                // Otherwise the sex is cast from a random integer draw.
                                if (wantSex == g_emNpcSex.None)
                                    wantSex = (g_emNpcSex)World.RandomRange(1, 3);

                                var r = NpcMgr.Instance.GetRandomSuffixName(Mgr.me.RaceDefName, wantSex);
                                var p = NpcMgr.Instance.GetRandomPrefixName(Mgr.me.RaceDefName, wantSex);

                                // A child takes the owner's prefix when the owner is male, else
                                // the cached spouse's prefix if a Spouse entry exists, else keeps
                                // its random prefix.
                                if (def.Name == "Child")
                                {
                                    if (Mgr.me.Sex == g_emNpcSex.Male)
                                    {
                                        //孩子姓父亲的姓
                                        p = Mgr.me.PropertyMgr.PrefixName;
                                    }
                                    else
                                    {
                                        NpcRelationCache spouseCache = m_mapNameCache.Find(cache => (cache.R == "Spouse"));
                                        if (spouseCache != null)
                                        {
                                            p = spouseCache.PName;
                                        }
                                        
                                    }
                                }
                                else if (World.RandomRate(def.ChangeName))//冠父姓
                                {
                                    p = Mgr.me.PropertyMgr.PrefixName;
                                }
                                // Y stays 0 unless the def allows a negative age offset, in which
                                // case it is a random draw; GetRandomRelationName passes Y <= 0
                                // into the title lookup.
                                int youngRate = 0;
                                if (def.AgeOffsetMin < 0)
                                {
                                    youngRate = World.RandomRange(0, 2);
                                }
                                m_mapNameCache.Add(new NpcRelationCache { R = def.Name, PName = p, SName = r, Sex = wantSex, Y = youngRate});
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Rebuilds both relationship maps from saved ID lists, skipping IDs that no longer resolve
		/// to an Npc, and rebuilds the be-favour lists the same way. It then adopts the saved
		/// interaction, favour and cache collections. Non-wisdom owners return at once, keeping
		/// what the constructor set.
		/// </summary>
		public void AfterLoad(SL_NpcPropertyMgr data)
		{
            if (Mgr.me.Race.RaceType != g_emNpcRaceType.Wisdom)
                return;

            SL_NpcRelatiomData rdd = data.RelationData;
			if (rdd != null)
			{

                foreach (var kv in rdd.Ships)
                {
                    m_mapRelationShips[kv.Key] = new List<Npc>();
                    foreach (var i in kv.Value)
                    {
                        Npc npc = ThingMgr.Instance.FindThingByID(i) as Npc;
                        if (npc == null)
                            continue;

                        m_mapRelationShips[kv.Key].Add(npc);
                        // The NPC→name index is rebuilt alongside the forward map so
                        // GetRelationShip and RemoveRelationShip find the same pairs.
                        if (!m_mapRelationShipByNpc.ContainsKey(npc))
                            m_mapRelationShipByNpc[npc] = new List<string>();

                        m_mapRelationShipByNpc[npc].Add(kv.Key);
                    }
                    
                }

                foreach (var kv in rdd.BeFavour)
                {
                    m_mapBeFavour[kv.Key] = new List<Npc>();
                    foreach (var i in kv.Value)
                    {
                        Npc npc = ThingMgr.Instance.FindThingByID(i) as Npc;
                        if (npc == null)
                            continue;

                        m_mapBeFavour[kv.Key].Add(npc);
                    }

                }

                // These replace the current collections outright with whatever the save block
                // holds.
                NpcInteractiveList = rdd.Interactive;
                m_mapRelations = rdd.Relation;
                m_mapNameCache = rdd.Cache;
            }
            // A save without a cache leaves it null here; an empty list is put in place because
            // GetNameCacheData and others call Find on it.
            if (m_mapNameCache == null)
                m_mapNameCache = new List<NpcRelationCache>();
		}
		//消除态度
		public void RemoveAllFavour()
		{
			m_mapRelations.Clear();
            // Only this owner's maps are cleared; be-favour lists held by other NPCs that name
            // this owner are left as they are.
            m_mapBeFavour.Clear();
        }

		//消除所有关系
		public void RemoveAllRelationShip()
		{
            // The name cache is cleared too, so invented relatives vanish together with real
            // relations.
            m_mapRelationShips.Clear();
            m_mapRelationShipByNpc.Clear();

            m_mapNameCache.Clear();
		}
		/// <summary>
		/// Drops npc from every relation list and from the index, without touching favour, the name
		/// cache or Links; empty lists stay in the map under their names.
		/// </summary>
		public void RemoveNpcRelationShip(Npc npc)
		{
			foreach (var kv in m_mapRelationShips)
			{
				kv.Value.Remove(npc);
			}
			m_mapRelationShipByNpc.Remove(npc);
		}

		/// <summary>
		/// Removes the whole favour record for npc by ID and removes npc from every be-favour list.
		/// </summary>
		public void RemoveNpcFavour(Npc npc)
		{
			m_mapRelations.Remove(npc.ID);
			foreach (var kv in m_mapBeFavour)
			{
				kv.Value.Remove(npc);
			}
		}


		/// <summary>
		/// "SELF" yields a new one-element list holding the owner; an unknown name yields null; any
		/// other name returns the live stored list, so changes made to it change this object.
		/// </summary>
		public List<Npc> GetRelationShipNpcs(string r)
		{
			if (r == "SELF")
				return new List<Npc> { Mgr.me };
			List<Npc> array = null;
			m_mapRelationShips.TryGetValue(r, out array);
			return array;
		}

        /// <summary>
        /// True only when the top level is Family1, Family2 or Lover; Fancy, Friend, practice ties
        /// and School do not count.
        /// </summary>
        public bool IsFamily(Npc target)
        {
			var level = GetMaxRelationLevel(target, out var rname);
			if (level == g_emRelationLevel.Family2 || level == g_emRelationLevel.Lover || level == g_emRelationLevel.Family1)
				return true;
			return false;
        }

        /// <summary>
        /// Scans the relation names held toward target and keeps the highest g_emRelationLevel by
        /// numeric enum order, reporting the first name that reached that level. Names not listed
        /// in the switch are ignored. For example, with Friend then Brother, the result is
        /// whichever of Friend and Family1 is numerically larger.
        /// </summary>
        public g_emRelationLevel GetMaxRelationLevel(Npc target, out string relationname)
        {
			relationname = null;
			var list = GetRelationShip(target);
            // With no index entry for target this returns None at once, before the same-camp
            // School fallback below is reached.
            if (list == null)
                return g_emRelationLevel.None;
			g_emRelationLevel emRelation = g_emRelationLevel.None;
			foreach (var rname in list)
			{
				switch (rname)
				{
					case "Spouse":
					case "Lover":
						if (emRelation < g_emRelationLevel.Lover)
                        {
							emRelation = g_emRelationLevel.Lover;
							relationname = rname;
						}
							
						break;
					case "Fancy":
                        if (emRelation < g_emRelationLevel.Fancy)
                        {
                            emRelation = g_emRelationLevel.Fancy;
                            relationname = rname;
                        }
						break;
					case "Child":
					case "Brother":
					case "Parent":
						if (emRelation < g_emRelationLevel.Family1)
                        {
							emRelation = g_emRelationLevel.Family1;
							relationname = rname;
						}
						break;
					case "GodChild":
					case "GodParent":
					case "BiaoBrother":
						if (emRelation < g_emRelationLevel.Family2)
                        {
							emRelation = g_emRelationLevel.Family2;
							relationname = rname;
						}
						break;
					case "Friend":
						if (emRelation < g_emRelationLevel.Friend)
                        {
							emRelation = g_emRelationLevel.Friend;
							relationname = rname;
						}
						break;
					case "PracticeMaster":
					case "PracticeChild":
					case "PracticeMasterMaster":
					case "PracticeBrother":
						if (emRelation < g_emRelationLevel.Practice1)
                        {
							emRelation = g_emRelationLevel.Practice1;
							relationname = rname;
						}
						break;
					case "PracticeChildChild":
					case "PracticeOtherMaster":
					case "PracticeOtherChild":
					case "PracticeOtherMasterMaster":
					case "PracticeOtherChildChild":
						if (emRelation < g_emRelationLevel.Practice2)
						{
							emRelation = g_emRelationLevel.Practice2;
							relationname = rname;
                        }
						break;
					case "PersonalEnemy":
						if (emRelation < g_emRelationLevel.Enemy)
						{
							emRelation = g_emRelationLevel.Enemy;
							relationname = rname;
						}
						break;
				}
			}
			// School is given only when nothing matched and both share a Camp; relationname stays
			// null in that case.
			if ( emRelation == g_emRelationLevel.None && target.Camp == Mgr.me.Camp)
			{
				emRelation = g_emRelationLevel.School;
			}

			return emRelation;
		}


		/// <summary>
		/// Uses GetRelationShipNpcs, so "SELF" is true only for the owner and unknown names are
		/// false.
		/// </summary>
		public bool IsRelationShipWith(string r, Npc npc)
		{
			List<Npc> array = GetRelationShipNpcs(r);
			if (array == null)
				return false;
			return array.Contains(npc);
		}

		/// <summary>
		/// Computes the affinity K toward him once and caches it in NpcInteractiveList; an entry
		/// that already exists, for instance one made by InteractiveToNpc, is returned with
		/// whatever K it holds. K is clamped to 0..1 and shortens interaction cooldowns as it
		/// rises.
		/// </summary>
		public float GetRelationK(Npc him)
		{
			NpcInteractiveData relationK = null ;
			if (!NpcInteractiveList.TryGetValue(him.ID, out relationK))
			{
				relationK = new NpcInteractiveData();
				// Start from the mean SocialInclination. Example: 0.4 and 0.6 give 0.5; one shared
				// feature adds 0.1 to reach 0.6, and one opposed feature takes 0.2 to end at 0.4.
				relationK.K = (Mgr.GetProperty("SocialInclination") + him.GetProperty("SocialInclination")) / 2;
				//计算技能偏好一样的增加的好感
				for (g_emNpcSkillType kind = g_emNpcSkillType.Fight; kind <= g_emNpcSkillType.SocialContact; ++kind)
				{
					NpcSkillData.NpcSkillUnit skill = Mgr.me.PropertyMgr.SkillData.GetSkill(kind);
					NpcSkillData.NpcSkillUnit skill2 = him.PropertyMgr.SkillData.GetSkill(kind);
					// The loop covers every enum value from Fight through SocialContact; each
					// skill kind where both have the same positive Love adds 0.1.
					if (skill != null && skill2 != null && skill.Love > 0 && skill.Love == skill2.Love)
					{
						relationK.K += 0.1f;
					}
				}

				foreach (var fea in Mgr.me.PropertyMgr.FeatureList)
				{
					if (him.PropertyMgr.FeatureList.Contains(fea))
					{
						relationK.K += 0.1f;
					}
				}

				foreach (var fea in Mgr.me.PropertyMgr.FeatureList)
				{
					// Each Opposition feature of the owner found on him costs 0.2, and each Close
					// feature found on him adds 0.2, counted once per listed name.
					if (fea.Opposition != null)
                    {
						for (int i = 0; i < fea.Opposition.Count; i++)
						{
							NpcFeatureDef def = NpcMgr.Instance.FeatureMgr.GetDef(fea.Opposition[i]);
							if (him.PropertyMgr.FeatureList.Contains(def))
							{
								relationK.K -= 0.2f;
							}
						}
					}
					if (fea.Close != null)
					{
						for (int i = 0; i < fea.Close.Count; i++)
						{
							NpcFeatureDef def = NpcMgr.Instance.FeatureMgr.GetDef(fea.Close[i]);
							if (him.PropertyMgr.FeatureList.Contains(def))
							{
								relationK.K += 0.2f;
							}
						}
					}
				}


				relationK.K = Mathf.Clamp(relationK.K, 0, 1);
				NpcInteractiveList[him.ID] = relationK;
			}

			return relationK.K;
		}

		/// <summary>
		/// Relative names shown in text. R is compared against relation names, and PName and SName
		/// are joined after the title. Seed 0 marks an entry not yet claimed by a real NPC when
		/// free lookups are used; ID links an entry to a real NPC for CleanNpcMask.
		/// </summary>
		public List<NpcRelationCache> m_mapNameCache = new List<NpcRelationCache>();

		/// <summary>
		/// Removes only the first entry matching relation and both name parts; duplicates beyond
		/// that stay.
		/// </summary>
		public void RemoveNameCacheData(string name, string pname, string sname)
		{
			NpcRelationCache cache = m_mapNameCache.Find(data =>(data.R == name && data.PName == pname && data.SName == sname));
			if (cache != null)
				m_mapNameCache.Remove(cache);

		}

		/// <summary>
		/// Looks up the first entry by sex and relation, restricted to Seed 0 entries when free is
		/// true, and overwrites names, ID, Seed and Y in place. With no match it appends a new
		/// entry. So a real relative with free true claims an invented slot, or sits beside already
		/// claimed ones when none is free.
		/// </summary>
		public void AddOrEditorNameCacheData(g_emNpcSex sex, string name, string pname, string sname, int seed = 0, int id = 0, bool young = false, bool free = false)
		{
			var cache = GetNameCacheData( sex ,name , free);
			if (cache == null)
				m_mapNameCache.Add(new NpcRelationCache { Sex = sex, R = name, PName = pname, SName = sname, ID = id, Seed = seed, Y = young? 1:0 });
            else {
					cache.PName = pname;
					cache.SName = sname;
					cache.ID = id;
					cache.Seed = seed;
					cache.Y = young ? 1 : 0;
			}
		}

		/// <summary>
		/// Sex None matches any sex; free limits the match to entries whose Seed is 0.
		/// </summary>
		public NpcRelationCache GetNameCacheData( g_emNpcSex sex, string name ,bool free = false)
		{
			return m_mapNameCache.Find(data => ((sex==g_emNpcSex.None || data.Sex == sex) && data.R == name && (!free || data.Seed == 0)));
		}

        /// <summary>
        /// After the owner's prefix changes, rewrites the male Parent entry and, for a male owner,
        /// the first female and first male Child entries so they carry the new PrefixName.
        /// </summary>
        public void ChangePName()
        {
            var mcache = GetNameCacheData( g_emNpcSex.Male , "Parent");
            if (mcache != null)
            {
                mcache.PName = Mgr.PrefixName;
            }
            if (Mgr.me.Sex == g_emNpcSex.Male)
            {
                var fcache = GetNameCacheData( g_emNpcSex.Female , "Child", false);
                if (fcache != null)
                {
                    fcache.PName = Mgr.PrefixName;
                }
                var mcache2 = GetNameCacheData(g_emNpcSex.Male, "Child");
                if (mcache2 != null)
                {
                    mcache2.PName = Mgr.PrefixName;
                }
            }
        }

		//添加对于某个角色的关系
		public void AddRelationShip(Npc npc, string name)
		{
			// Records relation name toward npc, and only when both are wisdom race, npc is not the
			// owner and the name is not empty or "SELF". It then updates the name cache, spouse
			// inference, rivals, the index, a possible surname change and favour. Finally it
			// spreads linked relations through def.Links, which may call back into this method on
			// both sides.
			if (npc == Mgr.me || name == "SELF")
				return;
			if (Mgr.me.Race.RaceType != g_emNpcRaceType.Wisdom)
				return;
			if (npc.Race.RaceType != g_emNpcRaceType.Wisdom)
				return;

			if (string.IsNullOrEmpty(name))
				return;

			NpcRelationDef def = NpcMgr.Instance.GetRelationDef(name);
			List<Npc> array = null;
			if (!m_mapRelationShips.TryGetValue(def.Name, out array))
			{
				array = new List<Npc>();
				m_mapRelationShips[def.Name] = array;
			}
			// A pair already present stops here; this guard is also what ends the mutual recursion
			// through Links once both sides hold the relation.
			if (array.Contains(npc))
				return;

            // For SexOnly defs, an existing cache entry for npc's sex with a nonzero Seed already
            // belongs to a real NPC, so a second holder of that sex is refused.
            if(def.SingleType == NpcRelationDef.em_RelationSingleType.SexOnly)
            {
                NpcRelationCache cache = GetNameCacheData(npc.Sex, name);
                if (cache != null && cache.Seed != 0)
                {
                    return;
                }
            }

            if (def.Hide <= 0)
            {
				// free is true so an invented Seed 0 slot of this sex is taken over first; young
				// is set when npc is younger than the owner.
				AddOrEditorNameCacheData(npc.Sex, name, npc.PropertyMgr.PrefixName, npc.PropertyMgr.SuffixName, npc.Seed, npc.ID, npc.Age < Mgr.Age, true);
			}

            // Adding a parent: if the owner already caches a parent of the other sex, that entry
            // is written into npc's cache as npc's Spouse of that sex, unless npc already has such
            // a spouse entry.
            if (name == "Parent")
            {
                var reCache = GetNameCacheData((npc.Sex == g_emNpcSex.Male ? g_emNpcSex.Female : g_emNpcSex.Male), "Parent");
                if (reCache != null)
                {
                    var sp = npc.PropertyMgr.RelationData.GetNameCacheData( (npc.Sex == g_emNpcSex.Male ? g_emNpcSex.Female : g_emNpcSex.Male), "Spouse");
                    if (sp != null)
                    {
                        reCache = sp;
                    }
                    else
                        npc.PropertyMgr.RelationData.AddOrEditorNameCacheData( (npc.Sex == g_emNpcSex.Male ? g_emNpcSex.Female : g_emNpcSex.Male), "Spouse", reCache.PName, reCache.SName, reCache.Seed, reCache.ID);
                }

            }

            // Love-type relations make everyone npc has marked with "FancyFlag" see the owner as a
            // rival.
            if (name == "Lover" || name == "Spouse" || name == "Fancy")
            {
                MakeRivalInLove(npc);
            }

			if(!m_mapRelationShipByNpc.ContainsKey(npc))
			{
				m_mapRelationShipByNpc[npc] = new List<string>();
			}
			m_mapRelationShipByNpc[npc].Add(name);

			// Male owners may pass their prefix to npc with probability ChangeName, except when
			// npc is ComeNpc or AtG.
			if (def.ChangeName>0 && World.RandomRate(def.ChangeName) && Mgr.me.Sex == g_emNpcSex.Male)
			{
				if (!npc.ComeNpc && !npc.AtG)
					npc.PropertyMgr.ChangeName(Mgr.me.PropertyMgr.PrefixName, null);
			}
			// npc enters the relation list only after the cache, rival and index steps, so the
			// Links below already see it.
			array.Add(npc);

            // The favour label carries the relation's display name as its extra text.
            if (!string.IsNullOrEmpty(def.Favour))
            {
                AddFavour(npc, def.Favour , def.GetRelationName(Mgr.me, npc));
            }

			// For each link From→To: each NPC the owner holds as From gets To toward it in npc's
			// data, and each NPC that npc holds as To gets From from the owner. Example: if the
			// owner holds A as From, npc records A under To.
			if (def.Links != null)
				for (int i = 0; i < def.Links.Count; i++)
				{
					var rlinkdefa = def.Links[i];

					var list = GetRelationShipNpcs(rlinkdefa.From);
					if(list != null)
					{
						for (int n = 0; n < list.Count; n++)
						{
							npc.PropertyMgr.RelationData.AddRelationShip(list[n], rlinkdefa.To);
						}
					}

					list = npc.PropertyMgr.RelationData.GetRelationShipNpcs(rlinkdefa.To);
					if(list != null)
					{
						for (int n = 0; n < list.Count; n++)
						{
							AddRelationShip(list[n], rlinkdefa.From);
						}
					}
				}

		}

        /// <summary>
        /// Every valid, living NPC in him's "FancyFlag" list records the owner under "RivalInlove".
        /// </summary>
        private void MakeRivalInLove(Npc him)
        {
            var list = him.PropertyMgr.RelationData.GetRelationShipNpcs("FancyFlag");
            if (list == null)
                return;

            foreach (var npc in list)
            {
                if (npc.IsValid && !npc.IsDeath)
                {
                    npc.PropertyMgr.RelationData.AddRelationShip(Mgr.me, "RivalInlove");
                }
            }
        }

        /// <summary>
        /// Returns the live index list of relation names toward npc, or null when none was ever
        /// added.
        /// </summary>
        public List<string> GetRelationShip(Npc npc)
		{
			List<string> result = null;
			m_mapRelationShipByNpc.TryGetValue(npc, out result);
			return result;
		}

		/// <summary>
		/// Adds Fancy toward target through the normal AddRelationShip checks.
		/// </summary>
		public void FailinLove(Npc target)
		{
            AddRelationShip(target, "Fancy");
        }
        //对于某个角色取消关系
        public void RemoveRelationShip(Npc npc, string name)
		{
			// Reverses AddRelationShip for one name: removes one favour label, the cache entry,
			// the index name and the list entry, then follows Links. A RemoveWay of 0 skips a
			// link, any other value removes the From→To side on npc, and 2 also removes the
			// reverse side from the owner. Unlike adding, no race checks are made.
			if (npc == Mgr.me || name == "SELF")
				return;

			NpcRelationDef def = NpcMgr.Instance.GetRelationDef(name);
			List<Npc> array = null;
			// An absent name gets an empty list created and stored before the membership check
			// returns.
			if (!m_mapRelationShips.TryGetValue(def.Name, out array))
			{
				array = new List<Npc>();
				m_mapRelationShips[def.Name] = array;
			}
			if (!array.Contains(npc))
				return;
			if (!string.IsNullOrEmpty(def.Favour))
				RemoveFavour(npc, def.Favour);
			if (def.Hide <= 0)
				RemoveNameCacheData(name, npc.PropertyMgr.PrefixName, npc.PropertyMgr.SuffixName);
			// The index entry for npc is looked up directly, so it must exist; it does whenever
			// npc is in the list through AddRelationShip or AfterLoad.
			m_mapRelationShipByNpc[npc].Remove(name);

			array.Remove(npc);
			if (def.Links != null)
				for (int i = 0; i < def.Links.Count; i++)
				{
					var rlinkdefa = def.Links[i];
					if (rlinkdefa.RemoveWay == 0)
						continue;
					var list = GetRelationShipNpcs(rlinkdefa.From);
					if(list != null)
					{
						for (int n = 0; n < list.Count; n++)
						{
							npc.PropertyMgr.RelationData.RemoveRelationShip(list[n], rlinkdefa.To);
						}
					}
					if(rlinkdefa.RemoveWay == 2)
					{
						list = npc.PropertyMgr.RelationData.GetRelationShipNpcs(rlinkdefa.To);
						if(list != null)
						{
							for (int n = 0; n < list.Count; n++)
							{
								RemoveRelationShip(list[n], rlinkdefa.From);
							}
						}
					}
				}
		}


		/// <summary>
		/// Game time mark used by Step; it is set with up to one second of random jitter so many
		/// NPCs do not all update on the same frame.
		/// </summary>
		float lastupdate = 0f;

		/// <summary>
		/// Ages favour for player-owned NPCs roughly once per second. Labels with a positive
		/// Duration expire once KeepTime reaches Duration*600. Labels with Duration 0 are summed
		/// into AddValue, and the others into CurValue, which drifts BaseValue. Records whose NPC
		/// is gone are dropped.
		/// </summary>
		public void Step(float dt)
		{
			if (!Mgr.me.IsPlayerThing)
				return;

			if (World.Instance.TolSecond-lastupdate < 1f)
				return;

            // The passed dt is replaced by time since the mark. Example: an update at 10 with
            // jitter 0.4 sets the mark to 10.4; the next runs once TolSecond reaches 11.4, with dt
            // about 1.0.
            dt = World.Instance.TolSecond -lastupdate;

            lastupdate = World.Instance.TolSecond + World.RandomRange(0f, 1f);
            

            foreach (var kv in m_mapRelations)
            {
                var kt = ThingMgr.Instance.FindThingByID(kv.Key);

                // Records for vanished things are queued and removed after the loop, since
                // m_mapRelations cannot change while it is enumerated.
                if(kt == null || kv.Value == null)
                {
                    lisNpcRemove.Add(kv.Key);
                    continue;
                }

                float valueAdd = 0f;
                float valueCur = 0f;

                foreach (var data in kv.Value.FavourLables)
                {
                    for (int i = 0; i < data.Value.Count; i++)
                    {
                        var label = data.Value[i];
                        if (label == null)
                            continue;

                        label.KeepTime += dt;
                        // Example: Duration 2 expires once KeepTime reaches 1200; a negative
                        // Duration never expires and counts into valueCur.
                        if ((label.def.Duration > 0 && label.KeepTime >= label.def.Duration*600))
                        {
                            lisRemove.Add(label);
                            continue;
                        }
                        // GetRealDef picks the def variant for the current favour Value, so a
                        // label's strength can depend on the standing favour.
                        var def = label.def.GetRealDef(kv.Value.Value);
                        if (label.def.Duration == 0)
                            valueAdd += def.Value;
                        else 
                            valueCur += def.Value;
                    }
                    // lisRemove is a shared scratch list, emptied only after removals were made
                    // for this favour name.
                    for (int i = 0; i < lisRemove.Count; i++)
                    {
                        data.Value.Remove(lisRemove[i]);
                    }

                    // An empty label list releases the other NPC's be-favour entry; this runs on
                    // every Step while the list stays empty.
                    if (data.Value.Count == 0)
                    {
                        NpcFavourDef def = NpcMgr.Instance.GetFavourDef(data.Key);
                        if (def != null && def.RecordBeFavour > 0)
                            kv.Value.npc.Get<Npc>().PropertyMgr.RelationData.RemoveBeFavour(Mgr.me , def.Name);
                    }
                    if (lisRemove.Count>0)
					{
                        EventMgr.Instance.EventTrigger(g_emEvent.ModifierFavour, Mgr.me);
                        lisRemove.Clear();
                    }
                }

                kv.Value.AddValue = valueAdd;
                kv.Value.CurValue = valueCur;

                // Only timed labels move BaseValue. Example: valueCur 10, rate 1 and dt 1 add
                // 0.012 per update, and BaseValue is clamped to -100..100.
                kv.Value.BaseValue = Mathf.Clamp(kv.Value.BaseValue + valueCur * 0.0012f * Mgr.me.GetProperty("FavourChangeSpeedRate")*dt, -100, 100);
            }

            if (lisNpcRemove.Count > 0)
            {
                foreach (var id in lisNpcRemove)
                {
                    m_mapRelations.Remove(id);
                }
                lisNpcRemove.Clear();
            }
        }

        /// <summary>
        /// Scratch lists kept between calls so Step can collect removals while enumerating.
        /// </summary>
        List<NpcRelationData.FavourLable> lisRemove = new List<NpcRelationData.FavourLable>();
        List<int> lisNpcRemove = new List<int>();

        /// <summary>
        /// Null for the owner itself or when no favour record exists toward npc.
        /// </summary>
        public NpcRelationData GetRelationData(Npc npc)
        {
            if (npc == Mgr.me)
                return null;

			NpcRelationData record = null;

			if (!m_mapRelations.TryGetValue(npc.ID, out record))
				return null;

			return record;
		}

        /// <summary>
        /// Creates the list for name on first use and never adds the same NPC twice.
        /// </summary>
        public void AddBeFavour(Npc him, string name)
        {
            List<Npc> recordLState = null;
            if (!m_mapBeFavour.TryGetValue(name, out recordLState))
            {
                recordLState = new List<Npc>();
                m_mapBeFavour[name] = recordLState;
            }
            if (!recordLState.Contains(him))
                recordLState.Add(him);
        }

        /// <summary>
        /// Missing names are ignored; removing an absent NPC leaves the list unchanged.
        /// </summary>
        public void RemoveBeFavour(Npc him, string name)
        {
            List<Npc> recordLState = null;
            if (!m_mapBeFavour.TryGetValue(name, out recordLState))
                return;

            recordLState.Remove(him);
        }

        /// <summary>
        /// Removes the oldest label of that name toward him, the one at index 0. When the last one
        /// goes, the other NPC's be-favour entry is released, then ModifierFavour fires; with no
        /// record, no name or an empty list nothing fires.
        /// </summary>
        public void RemoveFavour(Npc him, string name)
		{
			NpcRelationData record = null;

			if (!m_mapRelations.TryGetValue(him.ID, out record))
				return;

			List<NpcRelationData.FavourLable> recordLState = null;
			if (!record.FavourLables.TryGetValue(name, out recordLState))
				return;

			if (recordLState.Count == 0)
				return;

			recordLState.RemoveAt(0);
            if (recordLState.Count == 0)
            {
                NpcFavourDef def = NpcMgr.Instance.GetFavourDef(name);
                if (def.RecordBeFavour > 0)
                    record.npc.Get<Npc>().PropertyMgr.RelationData.RemoveBeFavour(Mgr.me, def.Name);

            }

            EventMgr.Instance.EventTrigger(g_emEvent.ModifierFavour, Mgr.me);
		}

        /// <summary>
        /// Removes one specific label; the be-favour release and ModifierFavour event happen even
        /// when the label was not in the list.
        /// </summary>
        public void RemoveFavour(Npc him, NpcRelationData.FavourLable lable)
        {
            NpcRelationData record = null;

            if (!m_mapRelations.TryGetValue(him.ID, out record))
                return;

            List<NpcRelationData.FavourLable> recordLState = null;
            if (!record.FavourLables.TryGetValue(lable.def.Name, out recordLState))
                return;


            recordLState.Remove(lable);
            if (recordLState.Count == 0)
            {
                NpcFavourDef def = lable.def;
                if (def.RecordBeFavour > 0)
                    record.npc.Get<Npc>().PropertyMgr.RelationData.RemoveBeFavour(Mgr.me, def.Name);

            }

            EventMgr.Instance.EventTrigger(g_emEvent.ModifierFavour, Mgr.me);
        }

        //获取社会交往等级
        public int GetSocialContactLevel(Npc him)
		{
			// Bands favour Value into levels: 50 and above gives 2, 20 up to 50 gives 1, -20 up to
			// 20 gives 0, -50 up to -20 gives -1, and lower gives -2. No record counts as 0.
			// SocialContactLevelAddValue is then added and the sum clamped to -3..3; for example
			// 35 with +1 gives 2.
			int level = 0;
			float value = 0;

			NpcRelationData record = GetRelationData(him);
			if (record != null)
				value = record.Value;

			if (value >= 50)
			{
				level = 2;
			}
			else if (value < 50 && value >= 20)
			{
				level = 1;
			}
			else if (value < 20 && value >= -20)
			{
				level = 0;
			}
			else if(value < -20 && value >= -50)
			{
				level = -1;
			}
			else
			{
				level = -2;
			}

			level = (int)Mathf.Clamp(level + Mgr.GetProperty("SocialContactLevelAddValue"), -3, 3);
			return level;
		}

        /// <summary>
        /// Combines the two race values as mine*10 + his: 22 when both are 2, 2 when mine is 0 and
        /// his is 2, 0 when both are 0. Any other pair returns false, and the first two branches
        /// report true whatever they did.
        /// </summary>
        public bool InteractiveToNpc(Npc him, int happenlevel = 0)
        {
            g_emNpcRaceType me = Mgr.me.Race.RaceType;
            g_emNpcRaceType he = him.Race.RaceType;
            int fromTo = ((int)me) * 10 + (int)he;
            switch (fromTo)
            {
                case 22:
                    InteractiveToNpc_WisdomToWisdom(him, happenlevel);
                    return true;
                case 2:
                    InteractiveToNpc_AnimalToWisdom(him, happenlevel);
                    return true;
                case 0:
                    return InteractiveToNpc_AnimalToAnimal(him, happenlevel);
            }
            return false;
        }

        /// <summary>
        /// Breeding check between two NPCs of the same race def; true means handled and false means
        /// refused.
        /// </summary>
        private bool InteractiveToNpc_AnimalToAnimal(Npc him, int happenlevel)
        {
            Npc me = Mgr.me;

            if (me.IsBrPregnant)
                return true;

            if (him.RaceDefName != me.RaceDefName)
                return false;
            // A race without pregnancy data, or an owner not yet adult, ends with true and no
            // effect.
            if (him.Race.racePregnant == null || him.Race.racePregnant.PregnantTime <= 0 || me.Age < me.Race.AdultAge)
                return true;

            if (him.Age < him.Race.AdultAge)
                return false;

            // Roles come from sex; two of the same sex, or a sex outside Male and Female, leave a
            // role empty and refuse.
            Npc male = null;
            Npc female = null;
            switch (him.Sex)
            {
                case g_emNpcSex.Male:
                    male = him;
                    break;
                case g_emNpcSex.Female:
                    female = him;
                    break;
            }
            switch (me.Sex)
            {
                case g_emNpcSex.Male:
                    male = me;
                    break;
                case g_emNpcSex.Female:
                    female = me;
                    break;
            }
            if (male == null || female == null)
                return false;

            // An already pregnant female, or one whose NextCanPregnantTime lies ahead, blocks
            // breeding; it counts as handled only when she is the owner.
            if (female.IsBrPregnant || (female.npcPregnant != null && female.npcPregnant.NextCanPregnantTime > World.Instance.TolSecondD))
            {
                if (female == me)
                    return true;
                return false;
            }

            // Chance is the race PregnantRate plus the map bonus. Example: 0.3 skips with
            // probability 0.7, while 1 or more always proceeds to pregnancy.
            float pregnantRate = female.Race.racePregnant.PregnantRate + World.Instance.map.GetMapProperty(g_emMapProperty.AnimalPregnantRate);
            if (pregnantRate < 1 && World.RandomRate(1 - pregnantRate))
                return true;

            if (female.npcPregnant == null)
                female.npcPregnant = new Npc.Pregnant();

            female.npcPregnant.IsPregnant = true;
            female.npcPregnant.PregnantTime = World.Instance.TolSecondD;

            EventMgr.Instance.EventTrigger(g_emEvent.ThingUpdate, female);
            return true;
        }

        /// <summary>
        /// The cooldown is stored in the other NPC's interaction list under this owner's ID. A
        /// race-specific story, when defined, wins with probability roughly r.Rate/(r.Rate+l.Rate),
        /// otherwise the generic story runs.
        /// </summary>
        private void InteractiveToNpc_AnimalToWisdom(Npc him, int happenlevel)
        {
            if (!him.PropertyMgr.RelationData.CheckInteractiveCD(Mgr.me))
                return;

            String npc_story_def = "WisdomWithAnimal_Story_" + Mgr.me.RaceDefName;
            if (NpcMgr.Instance.HasNpcStoryDef(npc_story_def))
            {
                NpcStoryDef r = NpcMgr.Instance.GetNpcStoryDef(npc_story_def);
                NpcStoryDef l = NpcMgr.Instance.GetNpcStoryDef("WisdomWithAnimal_Story");
                if (World.RandomRange(0,r.Rate+l.Rate)<=r.Rate)
                {
                    NpcMgr.Instance.TriggerNpcStory(npc_story_def, him, Mgr.me,null,false,true);
                }else
                    NpcMgr.Instance.TriggerNpcStory("WisdomWithAnimal_Story", him, Mgr.me , null, false,  true);
            }
            else
            {
                NpcMgr.Instance.TriggerNpcStory("WisdomWithAnimal_Story", him, Mgr.me,null,false, true);
            }
            him.PropertyMgr.RelationData.AddInteractiveCD(Mgr.me);
        }

        /// <summary>
        /// Next allowed time is the current game second plus 3600 plus up to 100 random.
        /// </summary>
        private void AddInteractiveCD(Npc him)
        {
            NpcInteractiveData inData = null;
            if (!NpcInteractiveList.TryGetValue(him.ID, out inData))
            {
                inData = new NpcInteractiveData();
                NpcInteractiveList[him.ID] = inData;
            }

            inData.nexttime = him.world.TolSecond + 3600 + World.RandomRange(0f, 100f);
        }

        /// <summary>
        /// An NPC with no entry yet may interact at once.
        /// </summary>
        private bool CheckInteractiveCD(Npc him)
        {
            NpcInteractiveData inData = null;
            if (!NpcInteractiveList.TryGetValue(him.ID, out inData))
            {
                return true;
            }

            return him.world.TolSecond >= inData.nexttime;
        }

        /// <summary>
        /// One social encounter from the owner toward him. With happenlevel 0 it respects the
        /// cooldown; a nonzero happenlevel skips it and picks the weight row. Existing love ties
        /// try their own tables first, and success ends the encounter. Otherwise a normal kind is
        /// rolled on both sides, and then a fight, a talk job and a new crush may follow.
        /// Exceptions are logged, not rethrown.
        /// </summary>
        private void InteractiveToNpc_WisdomToWisdom(Npc him, int happenlevel)
        {

            try
            {
                if (him == null)
                return;

                if (happenlevel == 0)
                {
                    // The entry is created with nexttime 0, which passes the check;
                    // InteractiveToNpc then only arms the cooldown on this first pass.
                    NpcInteractiveData inData = null;
                    if (!NpcInteractiveList.TryGetValue(him.ID, out inData))
                    {
                        inData = new NpcInteractiveData();
                        NpcInteractiveList[him.ID] = inData;
                    }

					if (him.world.TolSecond < inData.nexttime)
                    {
                        return;
                    }
                    
                }
                var lvl = GetSocialContactLevel(him);

                List<string> relationshiplist = GetRelationShip(him);
                bool loveint = true;
                if (relationshiplist != null)
                {
                    if (relationshiplist.Contains("Fancy"))
                    {
                        loveint = false;
                        var success = LikeInteractive(lvl, him);
						if (success)
						{
                            return;
                        }
                            
                    }
                    if (relationshiplist.Contains("Lover") || relationshiplist.Contains("Spouse"))
                    {
                        loveint = false;
                        var success = LoverInteractive(lvl, him);
                        if (success)
                        {
                            return;
                        }
                    }

                }

				// Weighted pick: a draw in 0..100 is compared with running sums. Example: row
				// [30,50,20] with draw 65 stops at the second bucket, index 1, giving kind 2. A
				// row summing below the draw yields None and returns.
				float[] frequencyBase = GameDefine.SocialContactRate[happenlevel != 0 ? happenlevel : lvl];

                float val = World.RandomRange(0f, 100f);
                float cur = 0;
                g_emNpcInteractiveKind kind = g_emNpcInteractiveKind.None;
                for (int i = 0; i < frequencyBase.Length; i++)
                {
                    cur += frequencyBase[i];
                    if (cur >= val)
                    {
                        kind = (g_emNpcInteractiveKind)(i + 1);
                        break;
                    }
                }

                if (kind == g_emNpcInteractiveKind.None)
                    return;

                // Both sides record the same kind; the other NPC's call passes be = true.
                InteractiveToNpc(him, kind);
                him.PropertyMgr.RelationData.InteractiveToNpc(Mgr.me, kind, null, true);
                bool fighted = false;
                // Base fight chance is taken by kind value, nonzero only for values 5 and 6, plus
                // the larger FightingProbabilityAddValue of the two.
                float[] fightR = new float[] { 0, 0, 0, 0, 0, 0.003f, 0.01f, 0 };
                if (World.RandomRate(fightR[(int)kind] +  Mathf.Max(Mgr.GetProperty("FightingProbabilityAddValue"), him.GetProperty("FightingProbabilityAddValue"))))
                {
                    FightToNpc(him, kind);
                    him.PropertyMgr.RelationData.FightToNpc(Mgr.me, kind);
                    fighted = true;
                }

                // A talk job starts for both only when each is idle or on JobFree and their Keys
                // differ.
                if (him.JobEngine.CurJob == null || (him.JobEngine.CurJob.jobdef != null && him.JobEngine.CurJob.jobdef.Name == "JobFree"))
                {
                    if (Mgr.me.JobEngine.CurJob == null || (Mgr.me.JobEngine.CurJob.jobdef != null && Mgr.me.JobEngine.CurJob.jobdef.Name == "JobFree"))
                        if (Mgr.me.Key != him.Key)
                        {
                            Mgr.me.JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobTalk", null,  new object[] { him , fighted}));
                            him.JobEngine.BeginJob(JobMgr.Instance.CreateJob("JobTalk", null,  new object[] { Mgr.me , fighted}));
						}
                }

                // Same-sex pairs leave with probability 0.99, and any pair that already has a love
                // tie leaves here.
                if ((Mgr.me.Sex == him.Sex && World.RandomRate(0.99f)) || !loveint)
                {
                    return;
                }


                if (Mgr.me.Age < 14 || him.Age < 14)
                    return;

                // Any existing relation whose def has FailInLove at zero or below rules out a new
                // crush.
                if (relationshiplist != null)
                {
                    foreach (var r in relationshiplist)
                    {
                        NpcRelationDef defr = NpcMgr.Instance.GetRelationDef(r);
                        if (defr.FailInLove <= 0)
                        {
                            return;
                        }
                    }
                }

                // Lerp clamps its factor, so levels at or below 0 add nothing. Example: level 3,
                // Charisma 5 and LoveRate 0 give 0.0005 + 0.005 = 0.0055.
                float failRate = Mathf.Lerp(0, 0.0005f, (float)(lvl * 1f) / (3f))
                                + World.Instance.map.GetMapProperty(g_emMapProperty.LoveRate)
                                + him.PropertyMgr.Charisma * 0.001f;

                // Any Fancy, Spouse or Lover key in the owner's map divides the chance by 1000,
                // even when that name's list has since become empty.
                if (m_mapRelationShips.ContainsKey("Fancy") || m_mapRelationShips.ContainsKey("Spouse") || m_mapRelationShips.ContainsKey("Lover"))
                {
                    failRate /= 1000;
                }

                // A hit adds Fancy toward him, a FailInLove mood, an achievement and a message in
                // whichever message system is active.
                if (World.RandomRate(failRate))
                {
                    AddRelationShip(him, "Fancy");
                    Mgr.me.AddMood("FailInLove", him.GetName());
                    GameWatch.Instance.Achievement.UnLockAchievement(2013);
                    if (MessageMgr.UseOldMessage)
                    {
                        MsgMgr.Instance.AddMsg(18, Mgr.me, him.GetName(), 0);
                    }
                    else
                    {
                        MessageMgr.Instance.AddMessage(15, new List<Thing>() { Mgr.me }, him.GetName());
                    }

                }
            }catch(Exception ex)
            {
                KLog.Err(ex.ToString());
            }



        }

        /// <summary>
        /// Same weighted pick over LoverSocialContactRate, with kinds offset so index 0 becomes
        /// kind value 13; false when no bucket is reached, letting the caller fall back to the
        /// normal table.
        /// </summary>
        public bool LoverInteractive(int level ,Npc him)
        {
			float val = World.RandomRange(0f, 100f);

            float[] frequencyBase = GameDefine.LoverSocialContactRate[level];

            float cur = 0;
            g_emNpcInteractiveKind kind = g_emNpcInteractiveKind.None;
            for (int i = 0; i < frequencyBase.Length; i++)
            {
                cur += frequencyBase[i];
                if (cur >= val)
                {
                    kind = (g_emNpcInteractiveKind)(i + 1 + 12);
                    break;
                }
            }

            if (kind == g_emNpcInteractiveKind.None)
                return false;

            InteractiveToNpc(him, kind);
            him.PropertyMgr.RelationData.InteractiveToNpc(Mgr.me, kind, null, true);
            return true;
        }

        /// <summary>
        /// Like LoverInteractive but over LikeSocialContactRate, with index 0 mapping to kind value
        /// 9; a Declaration result runs the confession logic below.
        /// </summary>
        public bool LikeInteractive(int level, Npc him)
        {
            float val = World.RandomRange(0f, 100f);

            float[] frequencyBase = GameDefine.LikeSocialContactRate[level];

            float cur = 0;
            g_emNpcInteractiveKind kind = g_emNpcInteractiveKind.None;
            for (int i = 0; i < frequencyBase.Length; i++)
            {
                cur += frequencyBase[i];
                if (cur >= val)
                {
                    kind = (g_emNpcInteractiveKind)(i + 1 + 8);
                    break;
                }
            }

            if (kind == g_emNpcInteractiveKind.None)
                return false;
            if (kind == g_emNpcInteractiveKind.Declaration)
            {
                string ex = string.Empty;

                // failRate is the chance the declaration is accepted, since acceptance runs when
                // the roll hits. Example: levels 2 and 1 give 3/6 = 0.5, so 0.05 plus LoveRate.
                float failRate = Mathf.Lerp(0, 0.1f, (float)(level + him.PropertyMgr.RelationData.GetSocialContactLevel(Mgr.me)) / 6f)
                                + World.Instance.map.GetMapProperty(g_emMapProperty.LoveRate);
                var hisRelationShip = him.PropertyMgr.RelationData.GetRelationShip(Mgr.me);
                if (hisRelationShip != null && hisRelationShip.Contains("Fancy"))
                {
                    failRate = 1;
                }

                // The feature check comes after the mutual-fancy check, so it overrides it and
                // forces refusal.
                if (NpcRandomMechine.CheckFeatureRelation(Mgr.me, "Lover") || NpcRandomMechine.CheckFeatureRelation(him, "Lover"))
                {
                    failRate = 0;
                }

                GameWatch.Instance.Achievement.UnLockAchievement(2014);
                // On acceptance both sides drop Fancy and the owner adds Lover, which can spread
                // through that def's Links; stories, message and achievement follow.
                if (World.RandomRate(failRate))
                {
                    Mgr.me.AddMood("SocialContact15", him.GetName());
                    him.AddMood("SocialContact15", Mgr.me.GetName());
                    RemoveRelationShip(him, "Fancy");
                    him.PropertyMgr.RelationData.RemoveRelationShip(Mgr.me, "Fancy");
                    AddRelationShip(him, "Lover" );

                    NpcMgr.Instance.TriggerNpcStory("Social_DeclarationSucceed", Mgr.me, him , null, true);
                    NpcMgr.Instance.TriggerNpcStory("Social_BeDeclarationSucceed", him, Mgr.me, null, true);

                    if (MessageMgr.UseOldMessage)
                    {
                        MsgMgr.Instance.AddMsg(19, Mgr.me, him.GetName(), 0);
                    }
                    else
                    {
                        MessageMgr.Instance.AddMessage(17, new List<Thing>() { Mgr.me }, him.GetName(), 0);
                    }
                    GameWatch.Instance.Achievement.UnLockAchievement(2015);
                    ex = TFMgr.Get("同意");
                }
                else
                {
                    NpcMgr.Instance.TriggerNpcStory("Social_DeclarationFailed", Mgr.me, him, null, true);
                    NpcMgr.Instance.TriggerNpcStory("Social_BeDeclarationFailed", him, Mgr.me, null, true);
                    GameWatch.Instance.Achievement.UnLockAchievement(2016);

                    if (MessageMgr.UseOldMessage)
                    {
                        MsgMgr.Instance.AddMsg(27, Mgr.me, him.GetName(), 0);
                    }
                    else
                    {
                        MessageMgr.Instance.AddMessage(17, new List<Thing>() { Mgr.me }, him.GetName(),1 );
                    }

                    Mgr.me.AddMood("SocialContact14", him.GetName());

                    ex = TFMgr.Get("拒绝");

					// After a refusal the owner gives up the crush with probability 0.2.
					if (World.RandomRate(0.2f))
                    {
						RemoveRelationShip(him, "Fancy");
                        if (MessageMgr.UseOldMessage)
                        {
                            MsgMgr.Instance.AddMsg(52, Mgr.me, him.GetName(), 0);
                        }
                        else
                        {
                            MessageMgr.Instance.AddMessage(16, new List<Thing>() { Mgr.me }, him.GetName());
                        }
                    }
                }

            
                // The owner records Declaration with the localized reply, and the target records
                // BeDeclaration with the same text.
                InteractiveToNpc(him, kind, ex);
                him.PropertyMgr.RelationData.InteractiveToNpc(Mgr.me, g_emNpcInteractiveKind.BeDeclaration, ex, true);


            }
            else
            {
                // Other like-table kinds pass "1" as the extra text on the target's side only.
                InteractiveToNpc(him, kind);
                him.PropertyMgr.RelationData.InteractiveToNpc(Mgr.me, kind, "1", true);
            }

            return true;
        }

        /// <summary>
        /// Builds a title plus prefix and suffix from a random cache entry, picked with an integer
        /// range that excludes the count; null when the cache is empty.
        /// </summary>
        public string GetRandomRelationName()
        {
            if (m_mapNameCache.Count == 0)
                return null;

            NpcRelationCache cache = m_mapNameCache[UnityEngine.Random.Range(0, m_mapNameCache.Count)];

            NpcRelationDef def = NpcMgr.Instance.GetRelationDef(cache.R);

            return def.GetRelationName( Mgr.me, cache.Sex ,cache.Y<=0) + cache.PName + cache.SName;
        }


        public void FightToNpc(Npc him, g_emNpcInteractiveKind fromkind)
        {
            // The indexer requires an interaction entry for him; WisdomToWisdom calls this only
            // after InteractiveToNpc has created entries on both sides.
            NpcInteractiveData record = NpcInteractiveList[him.ID];

            NpcInteractiveData herecord = NpcInteractiveList[him.ID];
            


            NpcMgr.Instance.TriggerNpcStory("Social_Fight", Mgr.me, him);

            string favour = string.Empty;
            string mood = string.Empty;

            // Each base kind maps to its own fight favour and mood name; kinds not listed leave
            // both empty.
            switch (fromkind)
            {
                case g_emNpcInteractiveKind.Talk:
                    favour = "AfterTalkFight";
                    mood = "AfterTalkFight";
                    break;
                case g_emNpcInteractiveKind.SayHello:
                    favour = "SayHiFight";
                    mood = "SayHiFight";
                    break;
                case g_emNpcInteractiveKind.Quarrel:
                    favour = "QuarrelFight";
                    mood = "QuarrelFight";
                    break;
                case g_emNpcInteractiveKind.Neglect:
                    favour = "NeglectFight";
                    mood = "NeglectFight";
                    break;
                case g_emNpcInteractiveKind.Insult:
                    favour = "InsultFight";
                    mood = "InsultFight";
                    break;
                case g_emNpcInteractiveKind.DeepTalk:
                    favour = "DeepTalkFight";
                    mood = "DeepTalkFight";
                    break;
            }

            AddFavour(him, favour);
            Mgr.MoodData.AddMood(mood, him.Name);
        }

        /// <summary>
        /// Records one interaction on the owner's side. The first call for a partner only arms
        /// nexttime at up to 100 seconds ahead and applies nothing. Later calls set a cooldown
        /// shortened by affinity K, then apply favour, mood, a story and social skill experience
        /// for the kind.
        /// </summary>
        private void InteractiveToNpc(Npc him , g_emNpcInteractiveKind kind , string ex = null , bool be = false)
        {
            if (kind == g_emNpcInteractiveKind.None)
                return;

            NpcInteractiveData record = null;
            if (!NpcInteractiveList.TryGetValue(him.ID, out record))
            {
                record = new NpcInteractiveData();
                NpcInteractiveList[him.ID] = record;
            }

            NpcInteractiveData herecord = NpcInteractiveList[him.ID];
            if (herecord.nexttime == 0)
            {
                herecord.nexttime = him.world.TolSecond + World.RandomRange(0f,100f);
                return;
            }

            // Example: K 0.5 and multiplier 1 give 0.10335, so about 62 seconds after scaling by
            // 600; K 1 gives 12 seconds and K 0 about 112.
            float cd = (0.02f + 0.1667f* ( 1-GetRelationK(him) )) * World.RandomRange(0.5f,1.5f);
            herecord.nexttime = him.world.TolSecond + (float)(cd * 600);

            string favour = string.Empty;
            string mood = string.Empty;
            float socialEXP = 0;

            switch (kind)
            {
                case g_emNpcInteractiveKind.Talk:
                    favour = "AfterTalk";
                    mood = "AfterTalk";
                    socialEXP = Mgr.GetProperty("WorkKindEXPValue_Talk");
                    break;
                case g_emNpcInteractiveKind.SayHello:
                    favour = "SayHi";
                    mood = "SayHi";
                    socialEXP = Mgr.GetProperty("WorkKindEXPValue_SayHi");
                    break;
                case g_emNpcInteractiveKind.Quarrel:
                    favour = "Quarrel";
                    mood = "Quarrel";
                    break;
                case g_emNpcInteractiveKind.Neglect:
                    favour = "Neglect";
                    mood = "Neglect";
                    break;
                case g_emNpcInteractiveKind.Insult:
                    favour = "Insult";
                    mood = "Insult";
                    break;
                case g_emNpcInteractiveKind.DeepTalk:
                    favour = "DeepTalk";
                    mood = "DeepTalk";
                    socialEXP = Mgr.GetProperty("WorkKindEXPValue_DeepTalk");
                    break;
                case g_emNpcInteractiveKind.Declaration:
                    socialEXP = Mgr.GetProperty("WorkKindEXPValue_Love");
                    break;
                case g_emNpcInteractiveKind.BeDeclaration:
                    favour = "BeDeclaration";
                    break;
                case g_emNpcInteractiveKind.Amuse:
                    if (be)
                        favour = "AmuseME";
                    break;
                case g_emNpcInteractiveKind.Intimacy:
                    mood = "SocialContact9";
                    break;
                case g_emNpcInteractiveKind.Tenderness:
                    mood = "SocialContact9";
                    break;
            }

            // Declarations trigger their own stories in LikeInteractive, so they are excluded from
            // the "Social_" story name built here.
            if(kind != g_emNpcInteractiveKind.Declaration && kind != g_emNpcInteractiveKind.BeDeclaration)
                NpcMgr.Instance.TriggerNpcStory("Social_" + kind.ToString(), Mgr.me, him, null, true);

            if (!string.IsNullOrEmpty(favour))
                AddFavour(him, favour);

            if (!string.IsNullOrEmpty(mood))
                Mgr.MoodData.AddMood(mood, him.Name);


            // Experience is added even when it is 0 for kinds without a configured value.
            Mgr.SkillData.AddSkillExp(g_emNpcSkillType.SocialContact, socialEXP);

			if(Mgr.me.view != null)
				Mgr.me.view.AddTalk(false);
        }

        /// <summary>
        /// Null when no interaction with that ID has happened.
        /// </summary>
        public NpcInteractiveData GetInteractiveData(int id )
        {
            NpcInteractiveData record = null;
            NpcInteractiveList.TryGetValue(id, out record);
            return record;
        }

        /// <summary>
        /// Creates an empty favour record toward him if none exists; an existing record is left
        /// unchanged.
        /// </summary>
        public void InitRelationData(Npc him)
        {
            NpcRelationData record = null;
            if (!m_mapRelations.TryGetValue(him.ID, out record))
            {
                record = new NpcRelationData();
                record.npc = ExParam.Create(him);
                m_mapRelations[him.ID] = record;
            }
        }

        /// <summary>
        /// Adds one label of favour name toward him and returns it. It returns null for the owner,
        /// when him has a feature listed in MutexFeatures, or when MaxStack labels of that name
        /// already exist; with MaxStack 2, the third call returns null. The first label of a name
        /// registers the owner in him's be-favour list.
        /// </summary>
        public NpcRelationData.FavourLable AddFavour(Npc him, string name, string extxt = null)
        {
            if (him == Mgr.me)
                return null;
            

            NpcFavourDef def = NpcMgr.Instance.GetFavourDef(name);
            if(def.MutexFeatures != null && def.MutexFeatures.Count > 0)
            {
                if(him.PropertyMgr.FeatureList.Exists(deff => def.MutexFeatures.Contains(deff.Name)))
                {
                    return null;
                }
            }
            NpcRelationData record = null;
            if (!m_mapRelations.TryGetValue(him.ID, out record))
            {
                record = new NpcRelationData();
                record.npc = ExParam.Create(him);
                m_mapRelations[him.ID] = record;
            }
            List<NpcRelationData.FavourLable> recordLState = null;
            if (!record.FavourLables.TryGetValue(name, out recordLState))
            {
                recordLState = new List<NpcRelationData.FavourLable>();
                record.FavourLables[name] = recordLState;
            }
            if (recordLState.Count >= def.MaxStack)
            {
                return null;
            }
            var lablex = new NpcRelationData.FavourLable();
			lablex.def = def;
            lablex.KeepTime = 0;
            lablex.npc = ExParam.Create(him);
            lablex.ExTxt = extxt;
            recordLState.Add(lablex);

            if (recordLState.Count == 1)
            {
                if (def.RecordBeFavour > 0)
                    him.PropertyMgr.RelationData.AddBeFavour(Mgr.me, name);
            }
            EventMgr.Instance.EventTrigger(g_emEvent.ModifierFavour, Mgr.me);
            return lablex;
        }

        /// <summary>
        /// Takes over another instance's relationships. One relation favour label per held NPC is
        /// dropped, then the other instance's two maps are adopted by reference, so both objects
        /// share them afterward. Favour is then re-added for each adopted relation; the name cache
        /// and interaction data stay as they were.
        /// </summary>
        public void BeRobBody(NpcRelation from)
        {
            foreach (var kv in m_mapRelationShips)
            {
                NpcRelationDef def = NpcMgr.Instance.GetRelationDef(kv.Key);

                if (!string.IsNullOrEmpty(def.Favour))
                {
                    foreach (var him in kv.Value)
                    {
                        RemoveFavour(him, def.Favour);
                    }
                }
            }
            m_mapRelationShips.Clear();
            m_mapRelationShipByNpc.Clear();

            m_mapRelationShips = from.m_mapRelationShips;
            m_mapRelationShipByNpc = from.m_mapRelationShipByNpc;

            foreach (var kv in m_mapRelationShips)
            {
                NpcRelationDef def = NpcMgr.Instance.GetRelationDef(kv.Key);

                if (!string.IsNullOrEmpty(def.Favour))
                {
                    foreach (var him in kv.Value)
                    {
                        AddFavour(him, def.Favour , def.GetRelationName(Mgr.me, him));
                    }
                }
            }
        }

        /// <summary>
        /// Removes every trace of npc from this owner's data: relationships and index, the favour
        /// record, cache entries linked by ID and be-favour lists.
        /// </summary>
        public void CleanNpcMask(Npc npc)
		{
            RemoveNpcRelationShip(npc);
            // Favour records are keyed by ID.
            m_mapRelations.Remove(npc.ID);
            m_mapNameCache.RemoveAll(data => data.ID == npc.ID);
            foreach (var kv in m_mapBeFavour)
            {
                kv.Value.Remove(npc);
            }
            foreach (var cache in m_mapNameCache)
            {
                if(cache.ID == npc.ID)
                {
                    cache.ID = 0;
                }
            }
            
        }

        /// <summary>
        /// Returns the timed label sum from the last Step, not the combined Value; 0 when no record
        /// exists.
        /// </summary>
        public float GetCurFavour(Npc him)
        {
            NpcRelationData record = null;

            if (!m_mapRelations.TryGetValue(him.ID, out record))
                return 0f;

            return record.CurValue;
        }

        #region    Data

        /// <summary>
        /// Favour toward one NPC; only fields marked JsonProperty take part in JSON, which the save
        /// block carries through m_mapRelations.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
		public class NpcRelationData
		{


			[JsonProperty]
			public ExParam npc;
			[JsonProperty]
			public float BaseValue;
			[JsonProperty]
			public float CurValue;
			[JsonProperty]
			public float AddValue;
			[JsonProperty]
			public Dictionary<string, List<FavourLable>> FavourLables = new Dictionary<string, List<FavourLable>>();

            /// <summary>
            /// Permanent labels add straight on top of BaseValue, for example 90 + 20 clamped to
            /// 100.
            /// </summary>
            public float Value
			{
				get
				{
					return Mathf.Clamp( BaseValue + AddValue, -100, 100);
				}
			}

			/// <summary>
			/// One stacked instance of a favour def toward an NPC; Step grows KeepTime and drops it
			/// when its Duration runs out.
			/// </summary>
			public class FavourLable
			{
                public ExParam npc;
				public NpcFavourDef def;
				public float KeepTime;
                public string ExTxt;
			}
		}


        /// <summary>
        /// Entry in m_mapNameCache; Seed and ID are 0 for invented relatives and are filled when a
        /// real NPC claims the slot.
        /// </summary>
        public class NpcRelationCache
        {
            public string R;
            public string PName;
            public string SName;
			public g_emNpcSex Sex;
			public int Y;
            public int Seed;
            public int ID;
        }

        /// <summary>
        /// Per-partner data keyed by ID in NpcInteractiveList: K from GetRelationK and nexttime in
        /// game seconds.
        /// </summary>
        public class NpcInteractiveData
        {
            public float K;
            public float nexttime;

        }

		#endregion // Data
	}


}
