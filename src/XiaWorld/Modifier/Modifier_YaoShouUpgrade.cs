//妖兽变异（死亡自动升级变异）
using Newtonsoft.Json;
using XiaWorld;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization.OptIn)]
    public class Modifier_YaoShouUpgrade: ModifierBase
    {

        protected override void OnLeave()
        {
            base.OnLeave();

            // Leaving raises the owner's elite level by one, after the base leave logic runs.
            Mgr.me.IncreaseEliteLevel(1);
        }
    }
}
