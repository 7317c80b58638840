/*
 * A thing step that lowers T by each tick's dt, returns emDestroyThing once T reaches zero or
 * below, and otherwise returns emContinue.
 */
using Newtonsoft.Json;

namespace XiaWorld.ThingStep
{
    [JsonObject(MemberSerialization.OptIn)]
    public class AutoDestroyStep : ThingStep<Thing>
    {
        [JsonProperty] public float T = 0;

        public AutoDestroyStep()
        {
        }

        public override ThingStepRes OnStep(Thing t, float dt)
        {
            T -= dt;
            if (T <= 0) return ThingStepRes.emDestroyThing;
            return ThingStepRes.emContinue;
        }
    }
}
