/*
 * Names weapon kinds, from None (0) through Double (5).
 */
namespace XiaWorld
{
    public enum g_emWeaponKind
    {
        None,
        Sword,
        Spear,
        Glove,
        Bow,
        Double
    }
}
