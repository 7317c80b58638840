/*
 * Names weather kinds, from None (0) through Sun (6).
 */
namespace XiaWorld
{
    public enum g_emWeatherKind
    {
        None,
        Rain,
        Snow,
        Hail,
        SandMist,
        Clear,
        Sun
    }
}
