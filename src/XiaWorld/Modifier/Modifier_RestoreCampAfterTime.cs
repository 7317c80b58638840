/*
 * Adds a time limit to the kill-on-controller-leave modifier. OnEnter records StartTimeD, Refresh
 * sets EndTimeD to StartTimeD plus InControlTime, and OnStep cuts Duration to 1 once world time
 * passes EndTimeD. Leaving restores the owner's camp.
 */
using XiaWorld;
using Newtonsoft.Json;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn), XLua.LuaCallCSharp]
    public class Modifier_RestoreCampAfterTime : Modifier_KillSelfWhenContollerLeave
    {
        //真实的时间SecondD
        [JsonProperty]
        public double StartTimeD;
        [JsonProperty]
        public float InControlTime;

        [JsonIgnore]
        double EndTimeD;

        protected override void OnEnter()
        {
            base.OnEnter();
            this.StartTimeD = World.Instance.TolSecondD;
        }
        protected override void OnLeave()
        {
            base.OnLeave();
            this.Mgr.me.RestoreCamp();
        }

        protected override void OnStep(float dt)
        {
            base.OnStep(dt);
            // Example: StartTimeD 100 and InControlTime 30 give EndTimeD 130, so a step at 131
            // sets Duration to 1. A negative InControlTime never triggers this.
            if (World.Instance.TolSecondD > EndTimeD && InControlTime >= 0)
            {
                Duration = 1;
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            this.EndTimeD = StartTimeD + InControlTime;
        }
    }


}
