/*
 * Names spread kinds; Count follows Fire and equals 2.
 */
namespace XiaWorld
{
    public enum g_emSpreadKind
    {
        None,
        Fire,
        Count
    }
}
