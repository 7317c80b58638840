/*
 * Walk types; with no None member, the default is Obstacle.
 */
namespace XiaWorld
{
    public enum g_emWalkType
    {
        Obstacle,
        Walkable
    }
}
