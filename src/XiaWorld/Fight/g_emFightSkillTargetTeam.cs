/*
 * Names the team a skill targets: None, Enemy or Friendly.
 */
namespace XiaWorld.Fight
{
    public enum g_emFightSkillTargetTeam
    {
        None,
        Enemy,
        Friendly
    }
}
