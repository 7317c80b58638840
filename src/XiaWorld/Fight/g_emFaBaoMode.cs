/*
 * Names a fabao mode; None is 0, so default values mean no mode.
 */
namespace XiaWorld.Fight
{
    public enum g_emFaBaoMode
    {
        None,
        Jie,
        Practice,
        Zhen,
        Boss
    }
}
