/*
 * Names skill shapes, from None (0) to Buff (5), by position.
 */
namespace XiaWorld.Fight
{
    public enum g_emSkillShape
    {
        None,
        Missile,
        Single,
        Aoe,
        Link,
        Buff
    }
}
