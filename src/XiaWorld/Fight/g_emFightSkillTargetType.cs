/*
 * Names how a skill picks targets; with no None member, the default is Target.
 */
namespace XiaWorld.Fight
{
    public enum g_emFightSkillTargetType
    {
        Target,
        Self,
        Thing,
        AutoThing,
        Point,
        Area,
        AllNpc
    }
}
