using Newtonsoft.Json;

namespace XiaWorld
{
    /// <summary>
    /// Sitting in practice: the gong's stage value grows by NpcPractice.DoPractice each step while
    /// the practice need is spent. It lasts a random 480 to 720 seconds, or until the practice
    /// need is back at the Normal level.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilPractice : ToilBase
    {
        [JsonProperty]
        float keeptime;

        public ToilPractice() { }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            keeptime = World.RandomRange(0.8f, 1.2f) * 600f;
            npc.PropertyMgr.Practice.SetBehavourKind(g_emPracticeBehaviourKind.Practice);
            npc.PlayAnimation("dazuo", true);
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            if (npc.Needs.GetNeedLevel(g_emNeedType.Practice) >= (int)g_emTryStudyLimitNeedLevel.Normal)
            {
                unit.IsFinished = true;
                m_bDid = true;
                return;
            }
            npc.PropertyMgr.Practice.DoPractice(dt);
            npc.Needs.AddNeedValue(g_emNeedType.Practice, -npc.PropertyMgr.Practice.GetPracticeCost() * dt);
            SetProgress(unit.keeptime / keeptime);
            if (unit.keeptime >= keeptime)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        public override string GetToilKey()
        {
            return "practice";
        }

        public override string GetDesc()
        {
            return TFMgr.Get("修炼");
        }
    }
}
