using UnityEngine;
using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// The pastime itself: for the fun's duration the npc plays its animation and its Fun need
    /// fills at the fun's efficiency, less the more tired of this kind of fun it is; a fun that
    /// teaches a skill gives experience meanwhile. It ends early when the need is full, and adds
    /// to the tiredness of its kind at the end. The fun is saved by its ID in the npc's funs.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilGetFun : ToilBase
    {
        /// <summary>
        /// Seconds a fun lasts when its def names no duration.
        /// </summary>
        private const float DefaultDuration = 60f;
        /// <summary>
        /// Fun need gained per second at efficiency 1.
        /// </summary>
        private const float FunPerSecond = 0.5f;
        /// <summary>
        /// Tiredness added to the fun's kind each time it is done.
        /// </summary>
        private const float TiredAdd = 0.075f;

        [JsonProperty]
        private int FunID;
        [JsonProperty]
        private float Duration;

        private FunBase fun;
        private string ani;

        public ToilGetFun()
        {
        }

        /// <summary>
        /// The sky being watched is the job's to tell (JobLookAtSky shows it); the step itself is
        /// the same for every sky.
        /// </summary>
        public ToilGetFun(FunBase fb, g_emFunLookSkyType looktype)
        {
            fun = fb;
            FunID = fb != null ? fb.ID : 0;
        }

        private FunDef Def
        {
            get
            {
                return fun != null ? fun.FunDef : null;
            }
        }

        public override string ToilAnimation
        {
            get
            {
                if (ani == null)
                {
                    ani = string.Empty;
                    if (Def != null && !string.IsNullOrEmpty(Def.Animation))
                    {
                        string[] anis = Def.Animation.Split(',');
                        ani = anis[World.RandomRange(0, anis.Length)];
                    }
                }
                return ani;
            }
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            fun = FunID > 0 ? npc.Fun.GetFunBase(FunID) : null;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            if (Def == null)
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            Duration = Def.Duration > 0f ? Def.Duration : DefaultDuration;
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            FunDef def = Def;
            float efficiency = def.Efficiency > 0f ? def.Efficiency : 1f;
            float tired = string.IsNullOrEmpty(def.FunType) ? 0f : npc.Fun.GetTired(def.FunType);
            // Tiredness runs from -0.2 (fresh) to 0.85 (worn out): fresh fun gives 1.2 times, worn
            // out fun 0.15 times.
            float gain = FunPerSecond * efficiency * (1f - tired) * dt;
            float value = npc.Needs.AddNeedValue(g_emNeedType.Fun, gain);
            if (def.AddExp > 0f && def.AddExpSkill != g_emNpcSkillType.None)
            {
                npc.PropertyMgr.SkillData.AddSkillExp(def.AddExpSkill, def.AddExp * dt);
            }
            SetProgress(unit.keeptime / Duration);
            if (unit.keeptime >= Duration || value >= 100f)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            ani = null;
            FunDef def = Def;
            if (def != null && !string.IsNullOrEmpty(def.FunType) && unit.keeptime > 0f)
            {
                npc.Fun.AddTired(def.FunType, TiredAdd * Mathf.Clamp01(unit.keeptime / Mathf.Max(1f, Duration)));
            }
        }

        public override string GetDesc()
        {
            if (Def != null && !string.IsNullOrEmpty(Def.Desc))
            {
                return Def.Desc;
            }
            return TFMgr.Get("娱乐");
        }

        public override string GetToilKey()
        {
            return "getfun";
        }
    }
}
