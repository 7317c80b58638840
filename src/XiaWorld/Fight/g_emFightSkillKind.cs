/*
 * Names fight skill kinds; Count follows the seven kinds and equals 8.
 */
namespace XiaWorld.Fight
{
    public enum g_emFightSkillKind
    {
        None,
        Damage,
        Health,
        Fabao,
        Skill,
        Sheild,
        Script,
        Buff,
        Count
    }
}
