/*
 * Names how missiles are shot; with no None member, the default is Order.
 */
namespace XiaWorld.Fight
{
    public enum g_emMissileShootMode
    {
        Order,
        Random
    }
}
