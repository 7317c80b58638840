/*
 * Plays effect 100005 at the owner's Pos every 6 seconds of accumulated step time. dd is not
 * serialized under OptIn, so it restarts from zero after a load.
 */
using Newtonsoft.Json;
using XiaWorld;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class Modifier_SysNewYear : ModifierBase
    {
        private float dd;
        protected override void OnEnter()
        {
            
        }
        protected override void OnLeave()
        {
            
        }

        protected override void OnStep(float dt)
        {
            dd += dt;
            if (dd >= 6)
            {
                EffectPool.Instance.GetEffect(100005, Mgr.me.Pos, 5);
                dd = 0;
            }
        }
    }

    
}
