/*
 * Results of a thing step; with no None member, the default is emContinue.
 */
namespace XiaWorld.ThingStep
{
    public enum ThingStepRes
    {
        emContinue,
        emDestroySelf,
        emDestroyThing
    }
}
