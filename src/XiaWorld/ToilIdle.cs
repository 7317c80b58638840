using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Stands still for a time playing an animation. With loop set it starts over instead of
    /// ending, so only the job can end it; with sleep set the npc sleeps meanwhile.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilIdle : ToilBase
    {
        [JsonProperty]
        private float Duration;
        [JsonProperty]
        private bool Loop;
        [JsonProperty]
        private string Desc;
        [JsonProperty]
        private string Ani;
        [JsonProperty]
        private bool Sleep;
        /// <summary>
        /// The least time the idle lasts, whatever the duration says.
        /// </summary>
        [JsonProperty]
        private float MinTime;
        [JsonProperty]
        private float Elapsed;

        public ToilIdle()
        {
        }

        public ToilIdle(float t, bool loop = false, string desc = null, string ani = null, bool sleep = false, float mintime = 0f)
        {
            Duration = t;
            Loop = loop;
            Desc = desc;
            Ani = ani;
            Sleep = sleep;
            MinTime = mintime;
        }

        public override string ToilAnimation
        {
            get
            {
                return string.IsNullOrEmpty(Ani) ? "Idle" : Ani;
            }
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            Elapsed = 0f;
            if (Sleep)
            {
                npc.IsSleeping = true;
            }
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            Elapsed += dt;
            float len = Duration > MinTime ? Duration : MinTime;
            if (len > 0f)
            {
                SetProgress(Elapsed / len);
            }
            if (Elapsed >= len)
            {
                if (Loop)
                {
                    Elapsed = 0f;
                    return;
                }
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            if (Sleep)
            {
                npc.IsSleeping = false;
            }
        }

        public override string GetDesc()
        {
            return string.IsNullOrEmpty(Desc) ? TFMgr.Get("发呆") : Desc;
        }
    }
}
