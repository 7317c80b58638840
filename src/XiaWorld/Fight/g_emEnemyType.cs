/*
 * Names an enemy type: None, Attacker or Joiner, numbered 0 to 2.
 */
namespace XiaWorld.Fight
{
    public enum g_emEnemyType
    {
        None,
        Attacker,
        Joiner
    }
}
