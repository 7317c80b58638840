/*
 * Waits for Duration seconds and then calls, by reflection, the static method named act on the
 * job's runtime type, passing this toil and whether it finished. A Duration of 0 finishes the toil
 * as soon as it is entered, and the method still runs on leave. Animation and description come
 * from the constructor arguments.
 */
using System.Reflection;
using XiaWorld.SaveLoad;
using Newtonsoft.Json;

namespace XiaWorld
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilDo : ToilBase
    {
        [JsonProperty]
        public ExParam P1, P2, P3;
        [JsonProperty]
        private string act;
        [JsonProperty]
        private float Duration;
        [JsonProperty]
        private string Desc;

        [JsonProperty]
        private string Ani;
        public ToilDo() { }

        public ToilDo(string actname, float t = 0f, string dec = null,string ani = null)
        {
            act = actname;
            Duration = t;
            Desc = dec;
            Ani = ani;
        }

        public override string ToilAnimation
        {
            get
            {
                return Ani;
            }
        }
        protected override void OnGetSaveData(SL_Toil data)
        {
            // Only act goes into the SL data. The other fields rely on JSON serialization.
            data.sP1 = act;
        }
        protected override void OnLoadSaveData(SL_Toil data)
        {
            act = data.sP1;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            if (Duration == 0f)
            {
                unit.IsFinished = true;
                m_bDid = true;
                return;
            }
        }
        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            // unit.keeptime is the time elapsed in this unit, so this ends the toil once Duration
            // has passed.
            if (unit.keeptime >= Duration)
            {
                unit.IsFinished = true;
                m_bDid = true;
                return;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            if (!string.IsNullOrEmpty(act))
            {
                try
                {
                    // Public and non-public static methods are both searched. The Job argument is
                    // ignored as the target of a static call. A missing method makes Invoke throw,
                    // and the catch logs it.
                    var method = Job.GetType().GetMethod(act, BindingFlags.Static
                   | BindingFlags.Public | BindingFlags.NonPublic);

                    method.Invoke(Job, new object[] { this, m_bDid });
                }
                catch (System.Exception ex)
                {
                    KLog.Err(ex.ToString());
                }
            }

        }


        public override string GetDesc()
        {
            return Desc;
        }
    }
}
