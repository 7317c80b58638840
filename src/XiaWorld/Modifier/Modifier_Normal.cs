/*
 * A modifier that does nothing on enter, leave or step; ModifierDef._Base uses it as the default
 * ClassName.
 */
using XiaWorld;
using Newtonsoft.Json;

namespace XiaWorld.Modifier
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class Modifier_Normal : ModifierBase
    {
        protected override void OnEnter()
        {
            
        }
        protected override void OnLeave()
        {   

        }

        protected override void OnStep(float dt)
        {
        }

        
    }

    
}
