//访客
using Newtonsoft.Json;
using DG.Tweening;
using XiaWorld;
using XiaWorld.Fight;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Modifier_Vistor : ModifierBase
    {
        [JsonProperty]
        public bool Join;

        protected override void OnEnter()
        {

        }

        protected override void OnLeave()
        {
            // A visitor that joined keeps its rank and camp. Any other visitor becomes a friendly
            // joiner with no bed and its fog unit switched off, the same release the teacher
            // modifier performs.
            if (Join) //加入则正常处理
            {
                return;
            }

            Mgr.me.ChangeRank(g_emNpcRank.Joiner, true, true, true);
            Mgr.me.SetCamp(g_emFightCamp.Friend);
            Mgr.me.SetBed(null);

            if (Mgr.me.view != null)
            {
                Mgr.me.view.fogunit.enabled = false;
            }
        }

        protected override void OnStep(float dt)
        {
        }
    }
}
