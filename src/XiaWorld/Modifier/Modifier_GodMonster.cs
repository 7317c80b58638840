/*
 * When this modifier leaves a thing that is not the player's, it gives that thing the
 * FLAG_ANIMAL_LEAVEMAP special flag with value 1; entering and stepping do nothing.
 */
using XiaWorld;
using Newtonsoft.Json;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class Modifier_GodMonster : ModifierBase
    {
        protected override void OnEnter()
        {   

        }
        protected override void OnLeave()
        {
            if (!this.Mgr.me.IsPlayerThing)
                this.Mgr.me.AddSpecialFlag(g_emNpcSpecailFlag.FLAG_ANIMAL_LEAVEMAP, 1);
        }

        protected override void OnStep(float dt)
        {
            
        }
    }
}
