using Newtonsoft.Json;
using XiaWorld.SaveLoad;

namespace XiaWorld
{
    /// <summary>
    /// Feeds the item in the worker's hands to a npc who cannot eat by himself: a few seconds
    /// facing him, then he eats one of it (its food, water and effects count for him) and the
    /// worker remembers it.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ToilFeed : ToilBase
    {
        /// <summary>
        /// Seconds the feeding takes.
        /// </summary>
        private const float FeedTime = 5f;

        [JsonProperty]
        private int TargetID;

        private Npc target;

        public ToilFeed()
        {
        }

        public ToilFeed(Npc t)
        {
            target = t;
            TargetID = t != null ? t.ID : 0;
        }

        public override string ToilAnimation
        {
            get
            {
                return "assemble";
            }
        }

        protected override void OnAfterLoad(SL_Toil data)
        {
            target = ThingMgr.Instance.FindThingByID(TargetID) as Npc;
        }

        protected override void OnEnterToil(KStateQUnit unit)
        {
            if (target == null || !target.IsValid || npc.ItemInHand == null)
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            npc.Face2Pos(target.Pos);
        }

        protected override void OnStepToil(float dt, KStateQUnit unit)
        {
            if (target == null || !target.IsValid || target.IsCorpse || npc.ItemInHand == null)
            {
                unit.IsFinished = true;
                m_bDid = false;
                return;
            }
            SetProgress(unit.keeptime / FeedTime);
            if (unit.keeptime >= FeedTime)
            {
                unit.IsFinished = true;
                m_bDid = true;
            }
        }

        protected override void OnLeaveToil(KStateQUnit unit)
        {
            ItemThing item = npc.ItemInHand;
            if (!m_bDid || item == null || target == null)
            {
                return;
            }
            string name = item.GetName();
            bool isfood = item.def.Item.Food == null || item.def.Item.Food.Nutrition > 0f;
            target.EatItem(item, npc);
            // One is eaten; the rest stays in the worker's hands (the last one leaves them empty).
            item.SubCount(1);
            npc.AddMemery(string.Format(isfood ? TFMgr.Get("喂{0}吃了{1}") : TFMgr.Get("喂{0}喝了{1}"), target.Name, name));
        }

        public override string GetToilKey()
        {
            return "feed";
        }

        public override string GetDesc()
        {
            return target != null ? string.Format(TFMgr.Get("喂食:{0}"), target.GetName()) : TFMgr.Get("喂食");
        }
    }
}
