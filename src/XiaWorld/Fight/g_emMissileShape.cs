/*
 * Names missile shapes; with no None member, the default is Point.
 */
namespace XiaWorld.Fight
{
    public enum g_emMissileShape
    {
        Point,
        Line,
        Circle
    }
}
