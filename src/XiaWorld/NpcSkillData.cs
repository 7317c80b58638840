/*
 * Holds an NPC's skills as units keyed by skill type, each with a base level, two level bonuses, a
 * Love value, progress Exp and a ban switch. Only JsonProperty members are saved, so Mgr must be
 * set through Init before AddSkillExp or GetSkillEvaluate, which read properties and the owning
 * NPC through it. The Add methods create a unit on demand. AddBase, Addion and AddionOver rescale
 * Exp so that the fraction of progress toward the next level is kept. Banned or missing skills
 * read as level 0, Love 0 and a zero evaluation.
 */
namespace XiaWorld
{
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using UnityEngine;

    [JsonObject(MemberSerialization.OptIn)]
    public class NpcSkillData
    {
        [JsonObject(MemberSerialization.OptIn)]
        public class NpcSkillUnit
        {
            [JsonProperty]
            public g_emNpcSkillType Type;

            [JsonProperty]
            public int BaseLevel;

            [JsonProperty]
            public int Love;

            [JsonProperty]
            public float Exp;

            [JsonProperty]
            public bool Ban;

            [JsonProperty]
            public int Addv;

            [JsonProperty]
            public int Addv2;

            /// <summary>
            /// BaseLevel plus Addv is clamped to 0..MAX_SKILLLEVEL, then Addv2 is added unclamped.
            /// Only Addv2 can lift the level past the cap, and a negative Addv2 can bring it below
            /// zero.
            /// </summary>
            public int Level
            {
                get
                {
                    return Mathf.Clamp(this.BaseLevel + this.Addv, 0, GameDefine.MAX_SKILLLEVEL) + Addv2;
                }
            }


            public float MaxExp
            {
                get
                {
                    return GetMaxExp(Level);
                }
            }

            /// <summary>
            /// Each level costs (l+1)*1000, doubled when l+1 is a multiple of 5: l=3 gives 4000,
            /// l=4 gives 10000 and l=9 gives 20000.
            /// </summary>
            public static float GetMaxExp(int l)
            {
                float maxExp = (l + 1) * 1000f;
                if ((l + 1) % 5 == 0)
                    maxExp *= 2;
                return maxExp;
            }

            /// <summary>
            /// The progress fraction is taken before the change and reapplied after. With Exp 2000
            /// at level 3 (MaxExp 4000) the fraction is 0.5, and rising to level 4 (MaxExp 10000)
            /// sets Exp to 5000.
            /// </summary>
            public void AddBase(int v)
            {
                float expFraction = this.Exp / (float)MaxExp;
                this.BaseLevel = Mathf.Clamp(this.BaseLevel += v, 0, GameDefine.MAX_SKILLLEVEL);
                this.Exp = expFraction * MaxExp;
            }

            /// <summary>
            /// Addv itself is not clamped; the clamp happens only inside Level.
            /// </summary>
            public void Addion(int v)
            {
                float expFraction = this.Exp / (float)MaxExp;
                this.Addv += v;
                this.Exp = expFraction * MaxExp;
            }

            /// <summary>
            /// Addv2 also raises the ceiling checked by AddExp and reported by GetSkillMaxLevel.
            /// </summary>
            public void AddionOver(int v)
            {
                float expFraction = this.Exp / (float)MaxExp;
                this.Addv2 += v;
                this.Exp = expFraction * MaxExp;
            }

            /// <summary>
            /// Gives no exp once the clamped part of Level reaches the cap, and returns true only
            /// on a level-up. At most one level is gained per call; any excess stays in Exp for the
            /// next call.
            /// </summary>
            public bool AddExp(float v)
            {
                if (this.Level >= GameDefine.MAX_SKILLLEVEL + Addv2)
                    return false;
                this.Exp += v;
                if ((double)this.Exp >= MaxExp)
                {
                    this.Exp -= MaxExp;
                    ++this.BaseLevel;
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Not serialized, so it is null after loading until Init runs.
        /// </summary>
        private NpcPropertyMgr Mgr;

        [JsonProperty]
        private Dictionary<g_emNpcSkillType, NpcSkillUnit> m_mapSkills = new Dictionary<g_emNpcSkillType, NpcSkillUnit>();

        public NpcSkillData()
        {
        }

        public void Init(NpcPropertyMgr mgr)
        {
            this.Mgr = mgr;
        }

        /// <summary>
        /// Re-clamps BaseLevel and Love after loading while keeping each unit's progress fraction.
        /// Love needs this because AddSkillLove skips its clamp during creation.
        /// </summary>
        public void FixSkillData()
        {
            foreach (var entry in this.m_mapSkills)
            {
                float expFraction = entry.Value.Exp / (float)entry.Value.MaxExp;
                entry.Value.BaseLevel = Mathf.Clamp(entry.Value.BaseLevel, 0, GameDefine.MAX_SKILLLEVEL);
                entry.Value.Love = Mathf.Clamp(entry.Value.Love, 0, 2);
                entry.Value.Exp = expFraction * entry.Value.MaxExp;
            }
        }

        public NpcSkillUnit GetSkill(g_emNpcSkillType type)
        {
            NpcSkillUnit unit;
            if (!this.m_mapSkills.TryGetValue(type, out unit))
                return null;
            return unit;
        }

        /// <summary>
        /// Ban hides the level without changing it, and unbanning restores it.
        /// </summary>
        public int GetSkillLevel(g_emNpcSkillType type)
        {
            NpcSkillUnit unit;
            if (!this.m_mapSkills.TryGetValue(type, out unit))
                return 0;
            if (unit.Ban)
                return 0;
            return unit.Level;
        }

        /// <summary>
        /// Ignores Ban, so a banned skill still reports the cap plus its Addv2.
        /// </summary>
        public int GetSkillMaxLevel(g_emNpcSkillType type)
        {
            int maxLevel = GameDefine.MAX_SKILLLEVEL;
            NpcSkillUnit unit;
            if (!this.m_mapSkills.TryGetValue(type, out unit))
                return maxLevel;
            maxLevel += unit.Addv2;
            return maxLevel;
        }

        public int GetSkillLove(g_emNpcSkillType type)
        {
            NpcSkillUnit unit;
            if (!this.m_mapSkills.TryGetValue(type, out unit))
                return 0;
            if (unit.Ban)
                return 0;
            return unit.Love;
        }

        /// <summary>
        /// With oncreate, Love is left unclamped here, to be bounded later by FixSkillData.
        /// </summary>
        public void AddSkillLove(g_emNpcSkillType type, int v, bool oncreate = false)
        {
            NpcSkillUnit unit;
            if (!this.m_mapSkills.TryGetValue(type, out unit))
            {
                unit = new NpcSkillUnit();
                unit.Type = type;
                this.m_mapSkills[type] = unit;
            }

            unit.Love += v;
            if (!oncreate)
                unit.Love = Mathf.Clamp(unit.Love, 0, 2);
        }

        public void AddSkillBaseLevel(g_emNpcSkillType type, int v, bool oncreate = false)
        {
            NpcSkillUnit unit;
            if (!this.m_mapSkills.TryGetValue(type, out unit))
            {
                unit = new NpcSkillUnit();
                unit.Type = type;
                this.m_mapSkills[type] = unit;
            }

            // The creation path clamps directly and does not rescale Exp, unlike AddBase.
            if (oncreate)
            {
                unit.BaseLevel += v;
                unit.BaseLevel = Mathf.Clamp(unit.BaseLevel, 0, GameDefine.MAX_SKILLLEVEL);
            }
            else
            {
                unit.AddBase(v);
            }
        }

        public void AddSkillLevelAddion(g_emNpcSkillType type, int v)
        {
            NpcSkillUnit unit;
            if (!this.m_mapSkills.TryGetValue(type, out unit))
            {
                unit = new NpcSkillUnit();
                unit.Type = type;
                this.m_mapSkills[type] = unit;
            }

            unit.Addion(v);
        }

        public void AddSkillLevelOverAddion(g_emNpcSkillType type, int v)
        {
            NpcSkillUnit unit;
            if (!this.m_mapSkills.TryGetValue(type, out unit))
            {
                unit = new NpcSkillUnit();
                unit.Type = type;
                this.m_mapSkills[type] = unit;
            }

            unit.AddionOver(v);
        }


        /// <summary>
        /// A skill with no unit is left alone, so a ban cannot be set ahead of creation; pass false
        /// to lift a ban.
        /// </summary>
        public void BanSkill(g_emNpcSkillType type, bool b = true)
        {
            NpcSkillUnit unit;
            if (!this.m_mapSkills.TryGetValue(type, out unit))
                return;
            unit.Ban = b;
        }

        public void AddSkillExp(g_emNpcSkillType type, float v)
        {
            NpcSkillUnit unit;
            if (!this.m_mapSkills.TryGetValue(type, out unit) || unit.Ban || v == 0f)
                return;
            // Love 1 gives 1.4x, Love 2 gives 3x, and the result is then scaled by the NPC's
            // IntelligenceSkillEXPConstant property. For example, v=10 at Love 2 with a constant
            // of 1.5 adds 45.
            float expMultiplier = 1f;
            if (unit.Love == 1)
                expMultiplier = 1.4f;
            if (unit.Love == 2)
                expMultiplier = 3f;
            expMultiplier *= this.Mgr.GetProperty("IntelligenceSkillEXPConstant", false, false);
            // A level-up notice is sent only for player NPCs, through whichever message system is
            // active, and only non-visitor disciples also get the achievement check with the new
            // level.
            if (unit.AddExp(v * expMultiplier) && this.Mgr.me.IsPlayerThing)
            {
                if (MessageMgr.UseOldMessage)
                {
                    MsgMgr.Instance.AddMsg(40, Mgr.me, GameDefine.GetSkillName(type, this.Mgr.me.Rank == g_emNpcRank.Disciple), 0, true, false);
                }
                else
                {
                    MessageMgr.Instance.AddMessage(32, new List<Thing>() { Mgr.me }, GameDefine.GetSkillName(type, this.Mgr.me.Rank == g_emNpcRank.Disciple), -1, 0, 0);
                }
                if (Mgr.me.IsDisciple && Mgr.me.IsPlayerThing && !Mgr.me.IsVistor)
                {
                    GameWatch.Instance.Achievement.CheckAchievement(g_emAchievementCountKind.DSkillLevel, GetSkillLevel(type), type.ToString());
                }
            }
        }

        /// <summary>
        /// x holds SkillAbility_&lt;type&gt; and y holds MaxSkillAbility_&lt;type&gt;, both read
        /// from the NPC's properties by the enum name.
        /// </summary>
        public UnityEngine.Vector2 GetSkillEvaluate(g_emNpcSkillType type)
        {
            NpcSkillUnit unit;
            if (!this.m_mapSkills.TryGetValue(type, out unit) || unit.Ban)
                return UnityEngine.Vector2.zero;
            string maxAbilityProperty = string.Format("MaxSkillAbility_{0}", type);
            string abilityProperty = string.Format("SkillAbility_{0}", type);

            return new UnityEngine.Vector2(this.Mgr.GetProperty(abilityProperty, false, false), this.Mgr.GetProperty(maxAbilityProperty, false, false));
        }
    }
}
