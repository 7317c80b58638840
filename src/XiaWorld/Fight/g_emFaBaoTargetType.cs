/*
 * Names what a fabao target is: None, FightBody or FaBao.
 */
namespace XiaWorld.Fight
{
    public enum g_emFaBaoTargetType
    {
        None,
        FightBody,
        FaBao
    }
}
