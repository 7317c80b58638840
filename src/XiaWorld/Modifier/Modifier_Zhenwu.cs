/*
 * Links its owner to a fengshui item: entry adds SHUN_FSZhenWu for a positive Scale or NI_FSZhenWu
 * otherwise, and leaving calls AddModifier for the same name with false and -1. Each step ends the
 * modifier by setting Duration to 0.01 if the item ID is not positive, the item is gone or off the
 * ground, or its FengshuiActive state no longer matches the sign of Scale.
 */
using Newtonsoft.Json;
using XiaWorld;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Modifier_Zhenwu : ModifierBase
    {
        [JsonProperty("I")]
        public int FSItemID;

        protected override void OnEnter()
        {
            Mgr.me.AddModifier(Scale > 0 ? "SHUN_FSZhenWu" : "NI_FSZhenWu", 1);
        }

        protected override void OnLeave()
        {
            Mgr.me.AddModifier(Scale > 0 ? "SHUN_FSZhenWu" : "NI_FSZhenWu", 1, false, -1);
        }

        protected override void OnStep(float dt)
        {
            if (FSItemID > 0)
            {
                //风水物品不在地上则丢弃buff
                ItemThing item = ThingMgr.Instance.FindThingByID(FSItemID) as ItemThing;
                if (item == null || !item.AtG)
                {
                    Duration = 0.01f; //直接结束
                    return;
                }

                //增加风水气运
                if (Scale > 0 && !item.FengshuiActive)
                {
                    Duration = 0.01f;
                    return;
                }

                //减少风水气运
                if (Scale <= 0 && item.FengshuiActive)
                {
                    Duration = 0.01f;
                    return;
                }
            }
            else
            {
                Duration = 0.01f;
                return;
            }
        }
    }
}
