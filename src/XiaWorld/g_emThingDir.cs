/*
 * Names thing directions; None is 0, Up to Left are 1 to 4, and All is 5.
 */
namespace XiaWorld
{
    public enum g_emThingDir
    {
        None,
        Up,
        Right,
        Down,
        Left,
        All = 5
    }
}
