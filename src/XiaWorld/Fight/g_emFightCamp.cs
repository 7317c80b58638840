/*
 * Names fight camps; None (0) is the default for an unset camp.
 */
namespace XiaWorld.Fight
{
    public enum g_emFightCamp
    {
        None,
        Player,
        Friend,
        Enemy
    }
}
