/*
 * Holds two modifiers. Modifier_Jiangling cuts its Duration to 1 once the owner's LingV is 1 or
 * less. When it leaves, it plays effect 100003 at the owner's ViewPos, posts a spirit-over message
 * and calls PickUp on the owner. Modifier_JieNanHuangu damages a random bone of the owner every
 * 300 seconds of step time.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using XiaWorld;

namespace XiaWorld.Modifier
{
	[JsonObject(MemberSerialization = MemberSerialization.OptIn)]
	public class Modifier_Jiangling : ModifierBase
	{

		protected override void OnEnter()
		{
			
		}
		protected override void OnLeave()
		{
			EffectPool.Instance.GetEffect(100003, Mgr.me.ViewPos, 10);
			// MessageMgr.UseOldMessage chooses between the old MsgMgr call and the newer
			// MessageMgr message.
			if (MessageMgr.UseOldMessage) MsgMgr.Instance.AddMsg(55, null, Mgr.me.GetName(), Mgr.me.Key,true);
            else  MessageMgr.Instance.AddMessage((int)MsgId.SpiritOver, new List<Thing>() { Mgr.me }, Mgr.me.GetName(),1, Mgr.me.Key);
			Mgr.me.PickUp();
		}

        protected override void OnStep(float dt)
        {
            // This is repeated on every step while LingV stays at or below 1.
            if (Mgr.me.LingV <= 1) Duration = 1;
        }

    }

    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class Modifier_JieNanHuangu : ModifierBase
    {
        [JsonProperty]
        private float t = 999999;
        protected override void OnEnter()
        {
            
        }
        protected override void OnLeave()
        {
            
        }

        protected override void OnStep(float dt)
        {
            t += dt;
            if (t >= 300)
            {
                t = 0;
                // If no bone part is found, the timer still resets and nothing is damaged.
                var bone = Mgr.me.PropertyMgr.BodyData.RandomPart(g_emBodyPartKind.Bone);  
                if (bone != null)
                {
                    Mgr.me.PropertyMgr.BodyData.AddDamage(bone,"JieNanHuangu", World.RandomRange(0.1f, 0.5f));
                }
            }
        }

    }
}
